// Замена терминала за ActiveSync: файловая система устройства - локальная папка, реестр - в памяти.
// Настройки (appSettings или поля StubSettings до создания ActiveSyncDesktop):
//   ActiveSyncStub.Folder   - папка устройства (относительно папки программы), по умолчанию "device";
//   ActiveSyncStub.Terminal - "производитель,модель,серийный номер,версия ОС,папка флеш-карты".
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BraroLin.Common.ActiveSync.Interop;

namespace BraroLin.Stubs.ActiveSync
{
	public static class StubSettings
	{
		public static string Folder = ConfigurationManager.AppSettings["ActiveSyncStub.Folder"] ?? "device";
		public static string Terminal = ConfigurationManager.AppSettings["ActiveSyncStub.Terminal"] ?? @"Honeywell,HoneywellDolphin6100,D6100-0001,5.0,\Honeywell";
	}

	internal class StubDevice : IRAPIDevice
	{

		/// <summary>Объем хранилища устройства, байт.</summary>
		internal const int StoreSize = 64 * 1024 * 1024;

		internal readonly string Root;
		internal readonly string Manufacturer, Model, SerialNumber, FlashCard;
		internal readonly Version OsVersion;
		internal readonly StubRegistry Registry = new StubRegistry();
		/// <summary>Атрибуты файлов, заданные на устройстве (ключ - путь в нижнем регистре).</summary>
		internal readonly Dictionary<string, FileAttributes> Attributes = new Dictionary<string, FileAttributes>();
		/// <summary>Коды завершения запущенных процессов.</summary>
		internal readonly Dictionary<int, int> Processes = new Dictionary<int, int>();
		private readonly RAPI_DEVICEINFO _info;

		internal StubDevice()
		{
			string[] t = StubSettings.Terminal.Split(',');
			Manufacturer = t[0];
			Model = t[1];
			SerialNumber = t[2];
			OsVersion = new Version(t[3]);
			FlashCard = t[4];
			Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StubSettings.Folder);
			foreach (string dir in new string[] { "Windows", "Temp", FlashCard.TrimStart('\\') })
			{
				Directory.CreateDirectory(Path.Combine(Root, dir));
			}
			Attributes[FlashCard.ToLowerInvariant()] = FileAttributes.Directory | FileAttributes.Temporary;

			_info.DeviceId = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(SerialNumber)));
			_info.OsVersionMajor = OsVersion.Major;
			_info.OsVersionMinor = OsVersion.Minor;
			_info.Name = Model;
			_info.Platform = OsVersion.Major < 5 || OsVersion.Minor == 0 ? "Windows CE" : "PocketPC";
		}

		public RAPI_DEVICESTATUS GetConnectStat()
		{
			return RAPI_DEVICESTATUS.RAPI_DEVICE_CONNECTED;
		}

		public RAPI_DEVICEINFO GetDeviceInfo()
		{
			return _info;
		}

		public RAPI_CONNECTIONINFO GetConnectionInfo()
		{
			return new RAPI_CONNECTIONINFO { ipaddr = new byte[128], hostIpaddr = new byte[128], connectionType = RAPI_CONNECTIONTYPE.RAPI_CONNECTION_USB };
		}

		public IRAPISession CreateSession()
		{
			return new StubSession(this);
		}

		/// <summary>
		/// Локальный путь для пути устройства (разделители \ и /, регистр букв не важен).
		/// </summary>
		internal string MapPath(string devicePath)
		{
			string local = Root;
			foreach (string part in devicePath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string next = Path.Combine(local, part);
				if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(local))
				{
					foreach (string entry in Directory.GetFileSystemEntries(local))
					{
						if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
						{
							next = entry;
							break;
						}
					}
				}
				local = next;
			}
			return local;
		}

		/// <summary>
		/// Ключ пути устройства для таблицы атрибутов.
		/// </summary>
		internal string Key(string devicePath)
		{
			return "\\" + string.Join("\\", devicePath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant();
		}

		internal int FreeSpace
		{
			get
			{
				long used = 0;
				foreach (string file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
				{
					used += new FileInfo(file).Length;
				}
				return (int)Math.Max(0, StoreSize - used);
			}
		}
	}
}
