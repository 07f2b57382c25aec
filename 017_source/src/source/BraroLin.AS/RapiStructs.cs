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
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public byte[] ipaddr;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public byte[] hostIpaddr;
		public RAPI_CONNECTIONTYPE connectionType;
	}

	/// <summary>
	/// Создание COM-объектов rapi2. Под Mono COM нет: если в appSettings задано имя типа .NET
	/// ("RapiDesktopType", "RapiSessionType"), создается он.
	/// </summary>
	internal static class RapiComFactory
	{
		internal static IRAPIDesktop CreateDesktop()
		{
			object obj = CreateConfigured("RapiDesktopType");
			return obj != null ? (IRAPIDesktop)obj : new RAPIDesktop();
		}

		internal static IRAPISession CreateSession()
		{
			object obj = CreateConfigured("RapiSessionType");
			return obj != null ? (IRAPISession)obj : new RAPISession() as IRAPISession;
		}

		private static object CreateConfigured(string key)
		{
			string typeName = System.Configuration.ConfigurationManager.AppSettings[key];
			if (string.IsNullOrEmpty(typeName))
				return null;
			return Activator.CreateInstance(Type.GetType(typeName, true));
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
