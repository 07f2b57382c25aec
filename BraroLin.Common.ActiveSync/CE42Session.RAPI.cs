using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using BraroLin.Common.ActiveSync.Interop;

namespace BraroLin.Common.ActiveSync
{
    partial class CE42Session
    {
        /// <summary>
        /// Функции rapi.dll (ActiveSync для устройств Windows CE 4.2, у которых нет сессий rapi2).
        /// </summary>
        static class RAPI
        {
            /// <summary>
            /// CeRapiInit must succeed before any other call here, and CeRapiUninit ends the
            /// connection.
            /// </summary>
            const string Dll = "rapi.dll";

            [DllImport(Dll)] internal static extern int CeRapiInit();
            [DllImport(Dll)] internal static extern int CeRapiUninit();
            /// <summary>
            /// CeGetLastError returns the device-side error of the last failed call. CeRapiGetError
            /// reports failures of the RAPI link itself.
            /// </summary>
            [DllImport(Dll)] internal static extern int CeGetLastError();
            [DllImport(Dll)] internal static extern int CeRapiGetError();
            /// <summary>
            /// Frees buffers that RAPI allocates, such as the arrays from CeFindAllFiles and the
            /// output of CeRapiInvoke.
            /// </summary>
            [DllImport(Dll)] internal static extern int CeRapiFreeBuffer(IntPtr Buffer);

            /// <summary>
            /// CharSet.Unicode is used because Windows CE exposes only wide-character APIs. Returns
            /// INVALID_HANDLE_VALUE rather than zero when nothing is found; a valid handle is
            /// closed with CeFindClose.
            /// </summary>
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern IntPtr CeFindFirstFile(string FileName, ref CE_FIND_DATA FindData);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeFindNextFile(IntPtr FoundFile, ref CE_FIND_DATA FindData);
            [DllImport(Dll)] internal static extern bool CeFindClose(IntPtr FoundFile);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeFindAllFiles(string Path, FindAllFilesFlags Flags, ref int FoundCount, ref IntPtr ppFindDataArray);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern int CeGetFileAttributes(string FileName);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeSetFileAttributes(string FileName, int FileAttrib);

            /// <summary>
            /// FileMode and FileShare values match the Win32 creation-disposition and share flags,
            /// except FileMode.Append, which has no Win32 counterpart. Failure returns
            /// INVALID_HANDLE_VALUE.
            /// </summary>
            [DllImport(Dll, CharSet = CharSet.Unicode)]
            internal static extern IntPtr CeCreateFile(string lpFileName, DesiredAccess dwDesiredAccess, FileShare dwShareMode,
                IntPtr lpSecurityAttributes, FileMode dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);
            /// <summary>
            /// Returns true with zero bytes read at end of file.
            /// </summary>
            [DllImport(Dll)] internal static extern bool CeReadFile(IntPtr hFile, byte[] Buffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, IntPtr lpOverlapped);
            [DllImport(Dll)] internal static extern bool CeWriteFile(IntPtr hFile, byte[] Buffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, IntPtr lpOverlapped);
            [DllImport(Dll)] internal static extern bool CeCloseHandle(IntPtr hObject);
            /// <summary>
            /// SeekOrigin values 0–2 match FILE_BEGIN, FILE_CURRENT and FILE_END. The high 32 bits
            /// of the distance go in and come back through the ref argument.
            /// </summary>
            [DllImport(Dll)] internal static extern int CeSetFilePointer(IntPtr hFile, int Distance, ref int lpDistanceToMoveHigh, SeekOrigin MoveMethod);
            [DllImport(Dll)] internal static extern bool CeSetEndOfFile(IntPtr hFile);
            /// <summary>
            /// The size is high &lt;&lt; 32 | low. For example, high 1 and low 0 give 4294967296
            /// bytes.
            /// </summary>
            [DllImport(Dll)] internal static extern uint CeGetFileSize(IntPtr hFile, ref int FileSizeHigh);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeCreateDirectory(string PathName, IntPtr SecurityAttributes);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeRemoveDirectory(string PathName);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeMoveFile(string ExistingFileName, string NewFileName);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeCopyFile(string ExistingFileName, string NewFileName, bool bFailIfExists);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeDeleteFile(string FileName);

            [DllImport(Dll, CharSet = CharSet.Unicode)]
            internal static extern int CeCreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes,
                IntPtr lpThreadAttributes, bool bInheritHandles, ProcessCreationFlags dwCreationFlags, IntPtr lpEnvironment,
                IntPtr lpCurrentDirectory, IntPtr lpStartupInfo, ref PROCESS_INFORMATION lpProcessInformation);

            /// <summary>
            /// These registry functions return a Win32 error code, 0 on success, rather than a
            /// BOOL.
            /// </summary>
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern int CeRegOpenKeyEx(IntPtr hKey, string lpszSubKey, int dwReserved, int samDesired, ref IntPtr phkResult);
            [DllImport(Dll, CharSet = CharSet.Unicode)]
            internal static extern int CeRegEnumKeyEx(IntPtr hKey, int dwIndex, StringBuilder lpName, out int lpcbName, IntPtr lpReserved,
                IntPtr lpClass, IntPtr lpcbClass, IntPtr lpftLastWriteTime);
            [DllImport(Dll, CharSet = CharSet.Unicode)]
            internal static extern int CeRegCreateKeyEx(IntPtr hKey, string lpszSubKey, int dwReserved, IntPtr lpszClass, int fdwOptions,
                int samDesired, IntPtr lpSecurityAttributes, ref IntPtr phkResult, ref CreateKeyDisposition lpdwDisposition);
            [DllImport(Dll)] internal static extern int CeRegCloseKey(IntPtr hKey);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern int CeRegDeleteKey(IntPtr hKey, string lpszSubKey);
            [DllImport(Dll, CharSet = CharSet.Unicode)]
            internal static extern int CeRegEnumValue(IntPtr hKey, int dwIndex, StringBuilder lpszValueName, out int lpcbValueName,
                IntPtr lpReserved, IntPtr lpType, IntPtr lpData, IntPtr lpcbData);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern int CeRegDeleteValue(IntPtr hKey, string lpszValueName);
            [DllImport(Dll)]
            internal static extern int CeRegQueryInfoKey(IntPtr hKey, IntPtr lpClass, IntPtr lpcbClass, IntPtr lpReserved,
                out int lpcSubKeys, IntPtr lpcbMaxSubKeyLen, IntPtr lpcbMaxClassLen, out int lpcValues, IntPtr lpcbMaxValueNameLen,
                IntPtr lpcbMaxValueLen, IntPtr lpcbSecurityDescriptor, IntPtr lpftLastWriteTime);
            /// <summary>
            /// lpcbData is in/out: the buffer size going in, and the number of bytes stored coming
            /// out.
            /// </summary>
            [DllImport(Dll, CharSet = CharSet.Unicode)]
            internal static extern int CeRegQueryValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved, ref RegType lpType,
                byte[] lpData, ref int lpcbData);
            [DllImport(Dll, CharSet = CharSet.Unicode)]
            internal static extern int CeRegSetValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved, RegType lpType,
                byte[] lpIntData, int cbData);

            [DllImport(Dll)] internal static extern bool CeGetStoreInformation(ref STORE_INFORMATION lpsi);
            [DllImport(Dll, CharSet = CharSet.Unicode)] internal static extern bool CeSHCreateShortcut(string lpszShortcut, string lpszTarget);

            /// <summary>
            /// With a null stream pointer the call runs in block mode. ppOutput is allocated by
            /// RAPI and must be freed with CeRapiFreeBuffer.
            /// </summary>
            [DllImport(Dll, CharSet = CharSet.Unicode)]
            internal static extern int CeRapiInvoke(string DllPath, string pFunctionName, int cbInput, byte[] pInput,
                out int pcbOutput, out IntPtr ppOutput, IntPtr ppIRAPIStream, int dwReserved);
        }
    }
}
