using System;
using System.Runtime.InteropServices;

namespace BraroLin.Common.ActiveSync.Interop
{
	/// <summary>
	/// Сведения об устройстве, возвращаемые IRAPIDevice.GetDeviceInfo.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RAPI_DEVICEINFO
	{
		/// <summary>
		/// Sequential layout: field order and types must match what the native GetDeviceInfo
		/// writes.
		/// </summary>
		public Guid DeviceId;
		public int OsVersionMajor;
		public int OsVersionMinor;
		[MarshalAs(UnmanagedType.BStr)]
		public string Name;
		[MarshalAs(UnmanagedType.BStr)]
		public string Platform;
	}

	/// <summary>
	/// Сведения о соединении, возвращаемые IRAPIDevice.GetConnectionInfo.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RAPI_CONNECTIONINFO
	{
		/// <summary>
		/// Each address is an inline block of exactly 128 bytes, the size of a SOCKADDR_STORAGE.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public byte[] ipaddr;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public byte[] hostIpaddr;
		public RAPI_CONNECTIONTYPE connectionType;
	}

	/// <summary>
	/// Создание COM-объекта RAPIDesktop (rapi2). Под Mono COM нет: если в appSettings задано
	/// имя типа .NET ("RapiDesktopType"), создается он.
	/// </summary>
	internal static class RapiComFactory
	{
		internal static IRAPIDesktop CreateDesktop()
		{
			// A missing or empty setting selects the COM object. Otherwise the named type must
			// implement IRAPIDesktop and have a public parameterless constructor.
			string typeName = System.Configuration.ConfigurationManager.AppSettings["RapiDesktopType"];
			if (string.IsNullOrEmpty(typeName))
				return new RAPIDesktop();
			// With throwOnError true, an unknown type name throws here instead of passing null to
			// CreateInstance.
			return (IRAPIDesktop)Activator.CreateInstance(Type.GetType(typeName, true));
		}
	}

	internal partial class RAPISession
	{
		[DllImport("rapi.dll")]
		internal static extern int CeRapiGetVersion();
	}

	/// <summary>
	/// Функции kernel32, нужные для работы с буферами RAPI.
	/// </summary>
	internal static class API
	{
		[DllImport("kernel32.dll")]
		internal static extern IntPtr LocalFree(IntPtr hMem);
	}
}

namespace BraroLin.Common.ActiveSync
{
	/// <summary>
	/// Режим поиска каталогов на устройстве.
	/// </summary>
	public enum SearchOption
	{
		TopFolderOnly,
		AllFolders
	}

	public partial class RAPI
	{
		/// <summary>
		/// Возвращает размер файла на устройстве.
		/// </summary>
		public uint CeGetFileSize(IntPtr hFile, out int FileSizeHigh)
		{
			// Zeroed because the session takes it by ref. It receives the high 32 bits; the return
			// value holds the low 32.
			FileSizeHigh = 0;
			return _session.CeGetFileSize(hFile, ref FileSizeHigh);
		}

		/// <summary>
		/// Закрывает дескриптор объекта на устройстве.
		/// </summary>
		public bool CeCloseHandle(IntPtr hObject)
		{
			return _session.CeCloseHandle(hObject);
		}
	}
}
