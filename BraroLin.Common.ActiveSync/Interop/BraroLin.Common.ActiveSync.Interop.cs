/*
 * Declares the COM interfaces, flags and marshalled structure used to reach the RAPI desktop layer
 * from managed code. IRAPIDesktop hands out an IRAPIEnumDevices and accepts an IRAPISink through
 * Advise. The enumerator yields IRAPIDevice objects, each of which can report its status and info
 * and create a session. The enums and CE_FIND_DATA mirror native constants and layouts, so their
 * numeric values and field order have to match the native side.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace BraroLin.Common.ActiveSync.Interop
{
    /// <summary>
    /// These IUnknown-based ComImport interfaces are called by vtable slot, so the method
    /// declaration order must match the native interface.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("dcbeb807-14d0-4cbd-926c-b991f4fd1b91")]
    interface IRAPIDesktop
    {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object FindDevice([In] ref Guid DeviceID, [In] RAPI_GETDEVICEOPCODE Flags);
        [return: MarshalAs(UnmanagedType.Interface)]
        IRAPIEnumDevices EnumDevices();
        /// <summary>
        /// The returned pointer-sized context identifies the registration and is the value UnAdvise
        /// takes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SysUInt)]
        IntPtr Advise([In, MarshalAs(UnmanagedType.Interface)] IRAPISink Sink);
        void UnAdvise([In, MarshalAs(UnmanagedType.SysUInt)] IntPtr Context);
    }



    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("8a0f1632-3905-4ca4-aea4-7e094ecbb9a7")]
    interface IRAPIDevice
    {
        RAPI_DEVICESTATUS GetConnectStat();
        RAPI_DEVICEINFO GetDeviceInfo();
        RAPI_CONNECTIONINFO GetConnectionInfo();
        [return: MarshalAs(UnmanagedType.Interface)]
        IRAPISession CreateSession();
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("357a557c-b03f-4240-90d8-c6c71c659bf1")]
    interface IRAPIEnumDevices
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        IRAPIDevice Next();
        void Reset();
        void Skip([In]uint cElt);
        [return: MarshalAs(UnmanagedType.Interface)]
        IRAPIEnumDevices Clone();
        int GetCount();
    }


    [Flags]
    public enum DesiredAccess : uint
    {
        GENERIC_READ = 0x80000000,
        GENERIC_WRITE = 0x40000000,
        GenericAll = 0x10000000,
        /// <summary>
        /// OpenExisting is only another name for GENERIC_READ, so both are 0x80000000.
        /// </summary>
        OpenExisting = GENERIC_READ
    }

    enum CreateKeyDisposition
    {
        REG_CREATED_NEW_KEY = 0x00000001, // New Registry Key created 
        REG_OPENED_EXISTING_KEY = 0x00000002  // Existing Key opened 
    }

    enum FindAllFilesFlags
    {
        FAF_ATTRIBUTES = 0x0001,
        FAF_CREATION_TIME = 0x0002,
        FAF_LASTACCESS_TIME = 0x0004,
        FAF_LASTWRITE_TIME = 0x0008,
        FAF_SIZE_HIGH = 0x0010,
        FAF_SIZE_LOW = 0x0020,
        FAF_OID = 0x0040,
        FAF_NAME = 0x0080,
        FAF_ATTRIB_CHILDREN = 0x1000,
        FAF_ATTRIB_NO_HIDDEN = 0x2000,
        FAF_FOLDERS_ONLY = 0x4000,
        FAF_NO_HIDDEN_SYS_ROMMODULES = 0x8000,
        FAF_GETTARGET = 0x00010000,
    }


    /// <summary>
    /// Pack = 1 removes padding, so the 64-bit times follow the 32-bit attribute field directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet=CharSet.Unicode)]
    struct CE_FIND_DATA
    {
        [MarshalAs(UnmanagedType.I4)]
        public FileAttributes dwFileAttributes;
        public Int64 ftCreationTime;
        public Int64 ftLastAccessTime;
        public Int64 ftLastWriteTime;
        private UInt32 nFileSizeHigh;
        private UInt32 nFileSizeLow;
        /// <summary>
        /// Joins the two 32-bit halves: a high part of 1 and a low part of 5 give 4294967301. The
        /// setter splits a value back into the halves the same way.
        /// </summary>
        public Int64 FileSize
        {
            get { return ((Int64)nFileSizeHigh << 32) | nFileSizeLow; }
            set { nFileSizeHigh = unchecked((UInt32)(value >> 32)); nFileSizeLow = unchecked((UInt32)value); }
        }
        public Int32 dwOID;
        /// <summary>
        /// Marshalled as an inline buffer of 260 UTF-16 characters because of CharSet.Unicode.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
        public string FileName;
    }
}
