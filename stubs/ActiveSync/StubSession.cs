// Замена сессии rapi2 (IRAPISession) над устройством StubDevice: файлы, каталоги, реестр, запуск
// программ (wceload только отмечает CAB установленным, ничего не распаковывая) и вызовы терминального агента.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using BraroLin.Common.ActiveSync.Interop;

namespace BraroLin.Stubs.ActiveSync
{
	internal class StubSession : IRAPISession
	{
		const int ERROR_FILE_NOT_FOUND = 2, ERROR_PATH_NOT_FOUND = 3, ERROR_ACCESS_DENIED = 5, ERROR_INVALID_HANDLE = 6,
			ERROR_NO_MORE_FILES = 18, ERROR_FILE_EXISTS = 80, ERROR_DIR_NOT_EMPTY = 145, ERROR_ALREADY_EXISTS = 183, ERROR_MORE_DATA = 234;
		const string InstallKey = @"Software\Apps\Microsoft Application Installer\Install";
		static readonly IntPtr Invalid = new IntPtr(-1);

		private readonly StubDevice _dev;
		private readonly Dictionary<long, object> _handles = new Dictionary<long, object>();
		private long _nextHandle = 0x100;
		private int _lastError;

		internal StubSession(StubDevice device)
		{
			_dev = device;
		}

		private IntPtr AddHandle(object obj)
		{
			long h = _nextHandle++;
			_handles.Add(h, obj);
			return new IntPtr(h);
		}

		private T Get<T>(IntPtr handle) where T : class
		{
			object obj;
			_handles.TryGetValue(handle.ToInt64(), out obj);
			return obj as T;
		}

		private bool Fail(int error)
		{
			_lastError = error;
			return false;
		}

		private FileAttributes Attr(string path)
		{
			FileAttributes attr;
			_dev.Attributes.TryGetValue(_dev.Key(path), out attr);
			return attr;
		}

		#region Управление RAPI
		public void CeRapiInit() { }
		public int CeRapiUninit() { return 0; }
		public int CeGetLastError() { return _lastError; }
		public int CeRapiGetError() { return 0; }
		public void CeRapiFreeBuffer(IntPtr Buffer) { Marshal.FreeHGlobal(Buffer); }
		#endregion

		#region Файлы и каталоги
		public IntPtr CeFindFirstFile(string FileName, ref CE_FIND_DATA FindData)
		{
			int slash = FileName.LastIndexOfAny(new char[] { '\\', '/' });
			string dir = slash < 0 ? string.Empty : FileName.Substring(0, slash);
			Regex pattern = new Regex("^" + Regex.Escape(FileName.Substring(slash + 1)).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
			string local = _dev.MapPath(dir);
			if (!Directory.Exists(local))
			{
				Fail(ERROR_PATH_NOT_FOUND);
				return Invalid;
			}
			Queue<CE_FIND_DATA> found = new Queue<CE_FIND_DATA>();
			foreach (string entry in Directory.GetFileSystemEntries(local))
			{
				string name = Path.GetFileName(entry);
				if (!pattern.IsMatch(name) && !(pattern.ToString() == "^.*\\..*$" && !name.Contains(".")))
					continue;
				CE_FIND_DATA data = new CE_FIND_DATA();
				data.FileName = name;
				data.dwFileAttributes = (FileAttributes)CeGetFileAttributes(dir + "\\" + name);
				FileSystemInfo info = Directory.Exists(entry) ? (FileSystemInfo)new DirectoryInfo(entry) : new FileInfo(entry);
				data.ftCreationTime = info.CreationTimeUtc.ToFileTimeUtc();
				data.ftLastAccessTime = info.LastAccessTimeUtc.ToFileTimeUtc();
				data.ftLastWriteTime = info.LastWriteTimeUtc.ToFileTimeUtc();
				data.FileSize = info is FileInfo ? ((FileInfo)info).Length : 0;
				found.Enqueue(data);
			}
			if (found.Count == 0)
			{
				Fail(ERROR_FILE_NOT_FOUND);
				return Invalid;
			}
			FindData = found.Dequeue();
			return AddHandle(found);
		}

		public bool CeFindNextFile(IntPtr FoundFile, ref CE_FIND_DATA FindData)
		{
			Queue<CE_FIND_DATA> found = Get<Queue<CE_FIND_DATA>>(FoundFile);
			if (found == null)
				return Fail(ERROR_INVALID_HANDLE);
			if (found.Count == 0)
				return Fail(ERROR_NO_MORE_FILES);
			FindData = found.Dequeue();
			return true;
		}

		public bool CeFindClose(IntPtr FoundFile)
		{
			return _handles.Remove(FoundFile.ToInt64()) || Fail(ERROR_INVALID_HANDLE);
		}

		public int CeGetFileAttributes(string FileName)
		{
			string local = _dev.MapPath(FileName);
			if (Directory.Exists(local))
				return (int)(FileAttributes.Directory | Attr(FileName));
			if (File.Exists(local))
			{
				FileAttributes attr = Attr(FileName);
				return (int)(attr == 0 ? FileAttributes.Archive : attr);
			}
			Fail(ERROR_FILE_NOT_FOUND);
			return -1;
		}

		public bool CeSetFileAttributes(string FileName, int FileAttrib)
		{
			if (!File.Exists(_dev.MapPath(FileName)))
				return Fail(ERROR_FILE_NOT_FOUND);
			_dev.Attributes[_dev.Key(FileName)] = (FileAttributes)FileAttrib;
			return true;
		}

		public IntPtr CeCreateFile(string lpFileName, DesiredAccess dwDesiredAccess, FileShare dwShareMode, IntPtr lpSecurityAttributes,
			FileMode dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile)
		{
			string local = _dev.MapPath(lpFileName);
			if (!Directory.Exists(Path.GetDirectoryName(local)))
			{
				Fail(ERROR_PATH_NOT_FOUND);
				return Invalid;
			}
			FileAccess access = (dwDesiredAccess & DesiredAccess.GENERIC_WRITE) != 0
				? ((dwDesiredAccess & DesiredAccess.GENERIC_READ) != 0 ? FileAccess.ReadWrite : FileAccess.Write)
				: FileAccess.Read;
			bool exists = File.Exists(local);
			if (exists && access != FileAccess.Read && (Attr(lpFileName) & FileAttributes.ReadOnly) != 0)
			{
				Fail(ERROR_ACCESS_DENIED);
				return Invalid;
			}
			if (exists && dwCreationDisposition == FileMode.CreateNew)
			{
				Fail(ERROR_FILE_EXISTS);
				return Invalid;
			}
			if (!exists && (dwCreationDisposition == FileMode.Open || dwCreationDisposition == FileMode.Truncate))
			{
				Fail(ERROR_FILE_NOT_FOUND);
				return Invalid;
			}
			if (access == FileAccess.Read && dwCreationDisposition != FileMode.Open)
				access = FileAccess.ReadWrite;
			return AddHandle(new FileStream(local, dwCreationDisposition, access, FileShare.ReadWrite));
		}

		public bool CeReadFile(IntPtr hFile, byte[] Buffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, IntPtr lpOverlapped)
		{
			FileStream fs = Get<FileStream>(hFile);
			if (fs == null || !fs.CanRead)
				return Fail(ERROR_INVALID_HANDLE);
			lpNumberOfBytesRead = fs.Read(Buffer, 0, nNumberOfBytesToRead);
			return true;
		}

		public bool CeWriteFile(IntPtr hFile, byte[] Buffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, IntPtr lpOverlapped)
		{
			FileStream fs = Get<FileStream>(hFile);
			if (fs == null || !fs.CanWrite)
				return Fail(ERROR_INVALID_HANDLE);
			fs.Write(Buffer, 0, nNumberOfBytesToWrite);
			lpNumberOfBytesWritten = nNumberOfBytesToWrite;
			return true;
		}

		public bool CeCloseHandle(IntPtr hObject)
		{
			IDisposable obj = Get<IDisposable>(hObject);
			if (obj != null)
				obj.Dispose();
			return _handles.Remove(hObject.ToInt64()) || _dev.Processes.ContainsKey(hObject.ToInt32()) || Fail(ERROR_INVALID_HANDLE);
		}

		public bool CeFindAllFiles(string Path, FindAllFilesFlags Flags, ref int FoundCount, ref IntPtr ppFindDataArray)
		{
			throw new NotSupportedException();
		}

		public int CeSetFilePointer(IntPtr hFile, int Distance, ref int lpDistanceToMoveHigh, SeekOrigin MoveMethod)
		{
			FileStream fs = Get<FileStream>(hFile);
			if (fs == null)
			{
				Fail(ERROR_INVALID_HANDLE);
				return -1;
			}
			long pos = fs.Seek(((long)lpDistanceToMoveHigh << 32) | (uint)Distance, MoveMethod);
			lpDistanceToMoveHigh = (int)(pos >> 32);
			return unchecked((int)pos);
		}

		public bool CeSetEndOfFile(IntPtr hFile)
		{
			FileStream fs = Get<FileStream>(hFile);
			if (fs == null)
				return Fail(ERROR_INVALID_HANDLE);
			fs.SetLength(fs.Position);
			return true;
		}

		public bool CeCreateDirectory(string PathName, IntPtr SecurityAttributes)
		{
			string local = _dev.MapPath(PathName);
			if (Directory.Exists(local) || File.Exists(local))
				return Fail(ERROR_ALREADY_EXISTS);
			if (!Directory.Exists(Path.GetDirectoryName(local)))
				return Fail(ERROR_PATH_NOT_FOUND);
			Directory.CreateDirectory(local);
			return true;
		}

		public bool CeRemoveDirectory(string PathName)
		{
			string local = _dev.MapPath(PathName);
			if (!Directory.Exists(local))
				return Fail(ERROR_PATH_NOT_FOUND);
			if (Directory.GetFileSystemEntries(local).Length != 0)
				return Fail(ERROR_DIR_NOT_EMPTY);
			Directory.Delete(local);
			return true;
		}

		public bool CeMoveFile(string ExistingFileName, string NewFileName)
		{
			string from = _dev.MapPath(ExistingFileName), to = _dev.MapPath(NewFileName);
			if (!File.Exists(from))
				return Fail(ERROR_FILE_NOT_FOUND);
			if (File.Exists(to))
				return Fail(ERROR_ALREADY_EXISTS);
			File.Move(from, to);
			return true;
		}

		public bool CeCopyFile(string ExistingFileName, string NewFileName, bool bFailIfExists)
		{
			string from = _dev.MapPath(ExistingFileName), to = _dev.MapPath(NewFileName);
			if (!File.Exists(from))
				return Fail(ERROR_FILE_NOT_FOUND);
			if (File.Exists(to) && bFailIfExists)
				return Fail(ERROR_FILE_EXISTS);
			File.Copy(from, to, true);
			return true;
		}

		public bool CeDeleteFile(string FileName)
		{
			string local = _dev.MapPath(FileName);
			if (!File.Exists(local))
				return Fail(ERROR_FILE_NOT_FOUND);
			if ((Attr(FileName) & FileAttributes.ReadOnly) != 0)
				return Fail(ERROR_ACCESS_DENIED);
			File.Delete(local);
			_dev.Attributes.Remove(_dev.Key(FileName));
			return true;
		}

		public uint CeGetFileSize(IntPtr hFile, ref int FileSizeHigh)
		{
			FileStream fs = Get<FileStream>(hFile);
			if (fs == null)
			{
				Fail(ERROR_INVALID_HANDLE);
				return uint.MaxValue;
			}
			FileSizeHigh = (int)(fs.Length >> 32);
			return unchecked((uint)fs.Length);
		}

		public bool CeSHCreateShortcut(string lpszShortcut, string lpszTarget)
		{
			string target = "\"" + lpszTarget + "\"";
			string local = _dev.MapPath(lpszShortcut);
			if (!Directory.Exists(Path.GetDirectoryName(local)))
				return Fail(ERROR_PATH_NOT_FOUND);
			File.WriteAllText(local, target.Length + "#" + target);
			return true;
		}

		public bool CeGetStoreInformation(ref STORE_INFORMATION lpsi)
		{
			lpsi.dwStoreSize = StubDevice.StoreSize;
			lpsi.dwFreeSize = _dev.FreeSpace;
			return true;
		}
		#endregion

		#region Процессы
		public int CeCreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes,
			bool bInheritHandles, ProcessCreationFlags dwCreationFlags, IntPtr lpEnvironment, IntPtr lpCurrentDirectory, IntPtr lpStartupInfo,
			ref PROCESS_INFORMATION lpProcessInformation)
		{
			int exitCode;
			if (_dev.Key(lpApplicationName) == @"\windows\wceload.exe")
				exitCode = WceLoad(lpCommandLine ?? string.Empty);
			else if (File.Exists(_dev.MapPath(lpApplicationName)))
				exitCode = 0;
			else
				return Fail(ERROR_FILE_NOT_FOUND) ? 1 : 0;
			int id = 0x2000 + _dev.Processes.Count;
			_dev.Processes.Add(id, exitCode);
			lpProcessInformation.hProcess = new IntPtr(id);
			lpProcessInformation.dwProcessId = id;
			return 1;
		}

		/// <summary>
		/// wceload: CAB из командной строки или из раздела Install реестра отмечается установленным
		/// (SOFTWARE\Apps\имя CAB без расширения, Instl = 1), файл-отметка - в \Windows\AppMgr.
		/// </summary>
		private int WceLoad(string cmdLine)
		{
			Dictionary<string, string> cabs = new Dictionary<string, string>();
			Match quoted = Regex.Match(cmdLine, "\"([^\"]+)\"");
			StubRegistry.Key installKey = _dev.Registry.Find(_dev.Registry.Resolve(new IntPtr(unchecked((int)0x80000002))), InstallKey, true);
			if (quoted.Success)
			{
				cabs.Add(quoted.Groups[1].Value, null);
			}
			else
			{
				foreach (var value in installKey.Values)
					cabs.Add(value.Key, Encoding.Unicode.GetString(value.Value.Value).TrimEnd('\0'));
				installKey.Values.Clear();
			}
			if (cabs.Count == 0)
				return 1;
			foreach (var cab in cabs)
			{
				string local = _dev.MapPath(cab.Key);
				if (!File.Exists(local))
					return ERROR_FILE_NOT_FOUND;
				string appId = Path.GetFileNameWithoutExtension(cab.Key.Replace('\\', '/'));
				StubRegistry.Key app = _dev.Registry.Find(_dev.Registry.Resolve(new IntPtr(unchecked((int)0x80000002))), @"SOFTWARE\Apps\" + appId, true);
				app.Values["Instl"] = new KeyValuePair<RegType, byte[]>(RegType.REG_DWORD, BitConverter.GetBytes(1));
				app.Values["CabFile"] = new KeyValuePair<RegType, byte[]>(RegType.REG_SZ, Encoding.Unicode.GetBytes(cab.Key + "\0"));
				app.Values["InstlDir"] = new KeyValuePair<RegType, byte[]>(RegType.REG_SZ, Encoding.Unicode.GetBytes((cab.Value ?? string.Empty) + "\0"));
				Directory.CreateDirectory(_dev.MapPath(@"\Windows\AppMgr"));
				File.WriteAllText(Path.Combine(_dev.MapPath(@"\Windows\AppMgr"), appId + ".dat"), cab.Key + "\r\n" + cab.Value + "\r\n" + cmdLine + "\r\n");
				if (!cmdLine.Contains("/delete 0") && (Attr(cab.Key) & FileAttributes.ReadOnly) == 0)
					File.Delete(local);
			}
			return 0;
		}
		#endregion

		#region Реестр
		public int CeRegOpenKeyEx(IntPtr hKey, string lpszSubKey, int dwReserved, int samDesired, ref IntPtr phkResult)
		{
			StubRegistry.Key parent = _dev.Registry.Resolve(hKey);
			if (parent == null)
				return ERROR_INVALID_HANDLE;
			StubRegistry.Key key = _dev.Registry.Find(parent, lpszSubKey, false);
			if (key == null)
				return ERROR_FILE_NOT_FOUND;
			phkResult = _dev.Registry.Open(key);
			return 0;
		}

		public int CeRegEnumKeyEx(IntPtr hKey, int dwIndex, StringBuilder lpName, out int lpcbName, IntPtr lpReserved, IntPtr lpClass, IntPtr lpcbClass, IntPtr lpftLastWriteTime)
		{
			throw new NotSupportedException();
		}

		public int CeRegCreateKeyEx(IntPtr hKey, string lpszSubKey, int dwReserved, IntPtr lpszClass, int fdwOptions, int samDesired, IntPtr lpSecurityAttributes,
			ref IntPtr phkResult, ref CreateKeyDisposition lpdwDisposition)
		{
			StubRegistry.Key parent = _dev.Registry.Resolve(hKey);
			if (parent == null)
				return ERROR_INVALID_HANDLE;
			bool existed = _dev.Registry.Find(parent, lpszSubKey, false) != null;
			phkResult = _dev.Registry.Open(_dev.Registry.Find(parent, lpszSubKey, true));
			lpdwDisposition = existed ? CreateKeyDisposition.REG_OPENED_EXISTING_KEY : CreateKeyDisposition.REG_CREATED_NEW_KEY;
			return 0;
		}

		public int CeRegCloseKey(IntPtr hKey)
		{
			return _dev.Registry.Close(hKey) ? 0 : ERROR_INVALID_HANDLE;
		}

		public int CeRegDeleteKey(IntPtr hKey, string lpszSubKey)
		{
			StubRegistry.Key parent = _dev.Registry.Resolve(hKey);
			int slash = lpszSubKey.LastIndexOf('\\');
			StubRegistry.Key owner = parent == null ? null : _dev.Registry.Find(parent, slash < 0 ? string.Empty : lpszSubKey.Substring(0, slash), false);
			return owner != null && owner.SubKeys.Remove(lpszSubKey.Substring(slash + 1)) ? 0 : ERROR_FILE_NOT_FOUND;
		}

		public int CeRegEnumValue(IntPtr hKey, int dwIndex, StringBuilder lpszValueName, out int lpcbValueName, IntPtr lpReserved, IntPtr lpType, IntPtr lpData, IntPtr lpcbData)
		{
			throw new NotSupportedException();
		}

		public int CeRegDeleteValue(IntPtr hKey, string lpszValueName)
		{
			StubRegistry.Key key = _dev.Registry.Resolve(hKey);
			return key != null && key.Values.Remove(lpszValueName ?? string.Empty) ? 0 : ERROR_FILE_NOT_FOUND;
		}

		public void CeRegQueryInfoKey(IntPtr hKey, IntPtr lpClass, IntPtr lpcbClass, IntPtr lpReserved, out int lpcSubKeys, IntPtr lpcbMaxSubKeyLen,
			IntPtr lpcbMaxClassLen, out int lpcValues, IntPtr lpcbMaxValueNameLen, IntPtr lpcbMaxValueLen, IntPtr lpcbSecurityDescriptor, IntPtr lpftLastWriteTime)
		{
			throw new NotSupportedException();
		}

		public int CeRegQueryValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved, ref RegType lpType, byte[] lpData, ref int lpcbData)
		{
			StubRegistry.Key key = _dev.Registry.Resolve(hKey);
			if (key == null)
				return ERROR_INVALID_HANDLE;
			KeyValuePair<RegType, byte[]> value;
			if (!key.Values.TryGetValue(lpValueName ?? string.Empty, out value))
				return ERROR_FILE_NOT_FOUND;
			lpType = value.Key;
			int size = value.Value.Length;
			if (lpData != null && lpData.Length < size)
			{
				lpcbData = size;
				return ERROR_MORE_DATA;
			}
			if (lpData != null)
				Array.Copy(value.Value, lpData, size);
			lpcbData = size;
			return 0;
		}

		public int CeRegSetValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved, RegType lpType, byte[] lpIntData, int cbData)
		{
			StubRegistry.Key key = _dev.Registry.Resolve(hKey);
			if (key == null)
				return ERROR_INVALID_HANDLE;
			byte[] data = new byte[cbData];
			Array.Copy(lpIntData, data, cbData);
			key.Values[lpValueName ?? string.Empty] = new KeyValuePair<RegType, byte[]>(lpType, data);
			return 0;
		}
		#endregion

		#region Терминальный агент
		/// <summary>
		/// Вызовы функций терминального агента (TerminalAgentLite.dll), ответы - из состояния устройства.
		/// </summary>
		public void CeRapiInvoke(string DllPath, string pFunctionName, int cbInput, byte[] pInput, out int pcbOutput, out IntPtr ppOutput, IntPtr ppIRAPIStream, int dwReserved)
		{
			pcbOutput = 0;
			ppOutput = IntPtr.Zero;
			if (!File.Exists(_dev.MapPath(DllPath)))
				throw new COMException("Библиотека не найдена на устройстве: " + DllPath, unchecked((int)0x80070002));
			byte[] output;
			switch (pFunctionName)
			{
				case "GetTerminalInfo":
					output = Encoding.Unicode.GetBytes(string.Join("\r\n", new string[] { _dev.Manufacturer, _dev.Model, _dev.SerialNumber, _dev.SerialNumber }) + "\0");
					break;
				case "GetStorageFreeSize":
					string drive = Encoding.Unicode.GetString(pInput, 0, cbInput).TrimEnd('\0');
					output = BitConverter.GetBytes(Directory.Exists(_dev.MapPath(drive)) ? _dev.FreeSpace : -1);
					break;
				case "ChangeStorageSize":
					bool checkSize = BitConverter.ToInt32(pInput, 0) != 0;
					ulong size = BitConverter.ToUInt64(pInput, 4);
					output = BitConverter.GetBytes(!checkSize || size <= (ulong)_dev.FreeSpace ? 0 : 1);
					break;
				case "IsProcessComplete":
					int exitCode;
					bool known = _dev.Processes.TryGetValue((int)BitConverter.ToUInt32(pInput, 0), out exitCode);
					output = new byte[8];
					BitConverter.GetBytes(known ? 1 : 0).CopyTo(output, 0);
					BitConverter.GetBytes(known ? exitCode : -1).CopyTo(output, 4);
					break;
				default:
					throw new COMException("Функция не найдена: " + pFunctionName, unchecked((int)0x8007007F));
			}
			pcbOutput = output.Length;
			ppOutput = Marshal.AllocHGlobal(output.Length);
			Marshal.Copy(output, 0, ppOutput, output.Length);
		}
		#endregion

		#region Не используемые библиотекой функции
		public void CeFindFirstDatabase() { throw new NotSupportedException(); }
		public void CeFindNextDatabase() { throw new NotSupportedException(); }
		public void CeOidGetInfo() { throw new NotSupportedException(); }
		public void CeCreateDatabase() { throw new NotSupportedException(); }
		public void CeOpenDatabase() { throw new NotSupportedException(); }
		public void CeDeleteDatabase() { throw new NotSupportedException(); }
		public void CeReadRecordProps() { throw new NotSupportedException(); }
		public void CeWriteRecordProps() { throw new NotSupportedException(); }
		public void CeDeleteRecord() { throw new NotSupportedException(); }
		public void CeSeekDatabase() { throw new NotSupportedException(); }
		public void CeSetDatabaseInfo() { throw new NotSupportedException(); }
		public void CeGetSystemMetrics() { throw new NotSupportedException(); }
		public void CeGetDesktopDeviceCaps() { throw new NotSupportedException(); }
		public void CeFindAllDatabases() { throw new NotSupportedException(); }
		public void CeGetSystemInfo() { throw new NotSupportedException(); }
		public void CeSHGetShortcutTarget() { throw new NotSupportedException(); }
		public void CeCheckPassword() { throw new NotSupportedException(); }
		public void CeGetFileTime() { throw new NotSupportedException(); }
		public void CeSetFileTime() { throw new NotSupportedException(); }
		public void CeGetVersionEx() { throw new NotSupportedException(); }
		public void CeGetWindow() { throw new NotSupportedException(); }
		public void CeGetWindowLong() { throw new NotSupportedException(); }
		public void CeGetWindowText() { throw new NotSupportedException(); }
		public void CeGetClassName() { throw new NotSupportedException(); }
		public void CeGlobalMemoryStatus() { throw new NotSupportedException(); }
		public void CeGetSystemPowerStatusEx() { throw new NotSupportedException(); }
		public void CeGetTempPath() { throw new NotSupportedException(); }
		public void CeGetSpecialFolderPath() { throw new NotSupportedException(); }
		#endregion
	}
}
