using BraroLin.Common.ActiveSync.Interop;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace BraroLin.Common.ActiveSync
{
	/// <summary>
	/// Класс-обертка для работы с устройствами Windows CE.
	/// </summary>
	public partial class RAPI
	{
		#region Переменные локального пользования

		private int _version;
		private IRAPISession _session;
		private byte[] _error;

		#endregion

		/// <summary>
		/// Создает новый экземпляр класса RAPI.
		/// </summary>
		public RAPI()
		{
			_session = new RAPISession() as IRAPISession;
			_session.CeRapiInit();
			_version = RAPISession.CeRapiGetVersion();
			_error = BitConverter.GetBytes(_session.CeRapiGetError());
		}

		#region Свойства
		/// <summary>
		/// Возвращает версию RAPI.
		/// </summary>
		public int RapiVersion
		{
			get { return _version; }
		}

		/// <summary>
		/// Возвращает текст ошибки полученный из RAPI.
		/// </summary>
		public string RapiErrorMessage
		{
			get { return BitConverter.ToString(_error); }
		} 
		#endregion

		/// <summary>
		/// Генерирует последнюю ошибку RAPI.
		/// </summary>
		public void RapiLastError()
		{
			int err = _session.CeGetLastError();
			if (err != 0)
			{
				StringBuilder msg = new StringBuilder();
				msg.Append("В результате операции возникла ошибка:" + Environment.NewLine);

				if (err == 2147942433)
				{
					throw new FileNotFoundException("Файл не найден на устройстве.");
				}

				msg.Append("вызов - ");
				msg.Append(_session.CeRapiGetError().ToString("x", CultureInfo.InvariantCulture));
				msg.Append(", системный - ");
				msg.Append(err.ToString("x", CultureInfo.InvariantCulture));

				throw new Exception(msg.ToString());
			}
		}

		#region Методы
		/// <summary>
		/// Проверяет если заданная папка на устройстве.
		/// </summary>
		/// <param name="folderName">Папка для проверки.</param>
		/// <returns><c>true</c> если папка существует на устройстве. В ином случае <c>false</c>.</returns>
		public bool DirectoryExists(string folderName)
		{
			int ret = _session.CeGetFileAttributes(folderName);
			if (ret == -1)
			{
				return false;
			}
			return ((ret & 0x10) == 0x10);
		}

		/// <summary>
		/// Проверяет если файл существует на устройстве.
		/// </summary>
		/// <param name="fileName">Файл для проверки.</param>
		/// <returns><c>true</c> если файл существует на устройстве, в ином случае <c>false</c>.</returns>
		public bool FileExists(string fileName)
		{
			int ret = _session.CeGetFileAttributes(fileName);
			return ((ret != unchecked((int)0xffffffff)) && ((ret & 0x10) != 0x10));

		}

		/// <summary>
		/// Проверяет если файл существуетна устройстве.
		/// </summary>
		/// <param name="fileName">Файл для проверки.</param>
		/// <returns></returns>
		public bool CeFileExists(string fileName)
		{
			int ret = _session.CeGetFileAttributes(fileName);
			return ((ret != unchecked((int)0xffffffff)) && ((ret & 0x10) != 0x10));
		}

		/// <summary>
		/// Копирует файл c хоста на устройство.
		/// </summary>
		/// <param name="localFileName">Источник с исходным файлом.</param>
		/// <param name="deviceFileName">Адрес на устройстве в который нужно копировать.</param>
		/// <remarks>Если папка указанная на устройстве не существует, тогда он создается.</remarks>
		public void CopyFileToDevice(string localFileName, string deviceFileName)
		{
			FileStream fs = new FileStream(localFileName, FileMode.Open, FileAccess.Read);
			if (this.FileExists(deviceFileName))
			{
				DeleteDeviceFile(deviceFileName);
			}

			string temp = deviceFileName;
			string name = "";
			while (temp.IndexOf("\\") != -1)
			{
				name += temp.Substring(0, temp.IndexOf("\\"));
				temp = temp.Substring(temp.IndexOf("\\") + 1);
				if (!DirectoryExists(name))
				{
					bool ret = _session.CeCreateDirectory(name, IntPtr.Zero);
					if (ret == false) RapiLastError();
				}
				name += "\\";
			}

			IntPtr sourceDevice = CeCreateFile(deviceFileName, DesiredAccess.GenericAll, FileShare.ReadWrite, IntPtr.Zero, FileMode.Create, 0, IntPtr.Zero);
			byte[] buffer = new byte[1024];
			while (fs.Position < fs.Length)
			{
				int number, numberRead;
				if (fs.Length - fs.Position >= 1024)
				{
					number = 1024;
				}
				else
				{
					number = (int)(fs.Length - fs.Position);
				}

				numberRead = fs.Read(buffer, 0, number);
				int numberWrote = DeviceFileWrite(sourceDevice, buffer, number);
				if (numberRead != numberWrote)
				{
					_session.CeCloseHandle(sourceDevice);
				}
			}
			CeCloseHandle(sourceDevice);
			fs.Close();
		}

		/// <summary>
		/// Копирует файл на хост.
		/// </summary>
		/// <param name="deviceFileName">Исходный файл на устройстве.</param>
		/// <param name="localFileName">Источник-приемник для копии. Если папка указанная для не существует, тогда он создается.</param>
		/// <remarks>Если папка указанная для не существует, тогда он создается.</remarks>
		public void CopyFileToHost(string deviceFileName, string localFileName)
		{
			string hostFolder = Path.GetDirectoryName(localFileName);
			if(!string.IsNullOrEmpty(hostFolder) && !Directory.Exists(hostFolder))
			{
				Directory.CreateDirectory(hostFolder);
			}

			FileStream fs = new FileStream(localFileName, FileMode.Create, FileAccess.Write);
			IntPtr handle = _session.CeCreateFile(deviceFileName, DesiredAccess.OpenExisting, FileShare.Read, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);

			if (handle != unchecked((IntPtr)((int)0xffffffff)))
			{
				int number;
				int numberOfBytesRead, hiOrder;
				byte[] buffer = new byte[1024];

				number = (int)CeGetFileSize(handle, out hiOrder);
				while (number > 0)
				{
					if (number >= 1024)
					{
						numberOfBytesRead = DeviceFileRead(handle, buffer, 1024);
					}
					else
					{
						numberOfBytesRead = DeviceFileRead(handle, buffer, number);
					}

					if (numberOfBytesRead == 0)
					{
						break;
					}

					number -= numberOfBytesRead;
					fs.Write(buffer, 0, numberOfBytesRead);
				}
				CeCloseHandle(handle);
			}
			else
			{
				fs.Close();
				File.Delete(localFileName);
				RapiLastError();
				throw new IOException("Не удалось открыть файл на устройстве: " + deviceFileName);
			}
			fs.Close();
		}

		/// <summary>
		/// Удаляет файл на устройстве.
		/// </summary>
		/// <param name="filename">Файл для удаления.</param>
		public void DeleteDeviceFile(string filename)
		{
			_session.CeDeleteFile(filename);
		}

		/// <summary>
		/// Удаляет папку на устройстве.
		/// </summary>
		/// <param name="path">Папка для удаления.</param>
		public void DeleteDeviceDirectory(string path)
		{
			_session.CeRemoveDirectory(path);
		}

		/// <summary>
		/// Получает текущие данные доступной памяти на устройстве.
		/// </summary>
		/// <returns>Структура STORE_INFORMATION с информацией о доступной памяти.</returns>
		internal STORE_INFORMATION GetStoreInformation()
		{
			STORE_INFORMATION storeInfo = new STORE_INFORMATION();
			_session.CeGetStoreInformation(ref storeInfo);
			return storeInfo;
		}

		/// <summary>
		/// Получает коллекцию каталогов на устройстве.
		/// </summary>
		/// <param name="path">Путь для поиска всех каталогов.</param>
		/// <param name="searchPattern">ШАблон поиска.</param>
		/// <param name="searchOption">Опция каталога для поиска.</param>
		/// <returns>Строковая коллекция каталогов на устройстве.</returns>
		public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption)
		{
			CE_FIND_DATA findData = new CE_FIND_DATA();
			IntPtr ptr = _session.CeFindFirstFile(path + "\\*.*", ref findData);
			if (ptr.ToInt64() == unchecked((int)0xFFFFFFFF))
			{
				RapiLastError();
			}

			Regex pattern = new Regex("^" + Regex.Escape(searchPattern == "*.*" ? "*" : searchPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
			string[] locations = new string[0];
			do
			{
				if (findData.FileName != ".." && findData.FileName != ".")
				{
					if ((findData.dwFileAttributes & FileAttributes.Directory) != FileAttributes.Directory) continue;
					int own = pattern.IsMatch(findData.FileName) ? 1 : 0;
					if (searchOption == SearchOption.AllFolders)
					{
						string[] allLocations = GetDirectories(path + "\\" + findData.FileName, searchPattern, SearchOption.AllFolders);
						Array.Resize(ref locations, locations.Length + allLocations.Length + own);
						if (own == 1) locations[locations.Length - 1] = path + "\\" + findData.FileName;
						Array.Copy(allLocations, 0, locations, locations.Length - allLocations.Length - own, allLocations.Length);
					}
					else if (own == 1)
					{
						Array.Resize(ref locations, locations.Length + 1);
						locations[locations.Length - 1] = path + "\\" + findData.FileName;
					}
				}
			} while (_session.CeFindNextFile(ptr, ref findData));
			_session.CeFindClose(ptr);

			return locations;
		}

		/// <summary>
		/// Открыват приложение или файл на устройстве.
		/// </summary>
		/// <param name="localpath">Путь загрузки приложения или файла на локальном компьютере.</param>
		/// <param name="lang">Выбор режим загрузки (по умолчанию = false).</param>
		public void LaunchOnDevice(String localpath, bool lang)
		{
			string[] path = localpath.Split('\\');
			if (lang == false)
			{
				PROCESS_INFORMATION pinfo = new PROCESS_INFORMATION();
				_session.CeCreateProcess(path[path.Length - 1], "", IntPtr.Zero, IntPtr.Zero, false, ProcessCreationFlags.None, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref pinfo);
			}
			else
			{
				int outputSize;
				IntPtr output;
				_session.CeRapiInvoke(path[path.Length - 1], "VSCP_USERRUN", 0, null, out outputSize, out output, IntPtr.Zero, 60000);
			}
		}

		public void CloseSession()
		{
			_session.CeRapiUninit();
		}
		#endregion

		#region Методы работозабора с устройством
		/// <summary>
		/// Создает новый объект устройства в Windows CE.
		/// </summary>
		/// <param name="lpFilename">Имя устройства.</param>
		/// <param name="dwDesiredAccess">Доступ к устройству - чтение, запись.</param>
		/// <param name="dwShareMode">Предоставление доступом к устройству.</param>
		/// <param name="lpSecurityAttributes">Ссылка к структуре SECURITY_ATTRIBUTES.</param>
		/// <param name="dwCreationDisposition">CreateFile подел к существующему или новому файлу.</param>
		/// <param name="dwFlagsAndAttributes">Атрибуты файла.</param>
		/// <param name="hTemplateFile">Handle к файлу.</param>
		/// <returns>Если функция успешна - открывает функцию устройства, а если нет - INVALID_HANDLE_VALUE</returns>
		public IntPtr CeCreateFile(string lpFilename, DesiredAccess dwDesiredAccess, FileShare dwShareMode, IntPtr lpSecurityAttributes, FileMode dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile)
		{
			return _session.CeCreateFile(lpFilename, dwDesiredAccess, dwShareMode, lpSecurityAttributes, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
		}

		/// <summary>
		/// Считывает данных из файла.
		/// </summary>
		/// <param name="_handle">файл дескриптора handle.</param>
		/// <param name="_buffer">традиционный указатель на буфер, который получает данные из чтения файла.</param>
		/// <param name="numberBytesToRead">Число байтов для считывания.</param>
		/// <param name="numberOfBytesRead">Аргумент: Byte-count Result.</param>
		/// <param name="lpOverlapped">A консолидация преобразованных в архив день структура.</param>
		/// <param name="errorCode">Код ошибки.</param>
		/// <returns>True, если успешна, иначе False и выводит код ошибки.</returns>
		public bool CeReadFile(IntPtr _handle, byte[] _buffer, int numberBytesToRead, out int numberOfBytesRead, IntPtr lpOverlapped, out string errorCode)
		{
			numberOfBytesRead = 0;
			bool ret = _session.CeReadFile(_handle, _buffer, numberBytesToRead, ref numberOfBytesRead, lpOverlapped);
			errorCode = ret ? string.Empty : _session.CeGetLastError().ToString(CultureInfo.InvariantCulture);
			return ret;
		}

		/// <summary>
		/// Удаляет каталог на устройстве.
		/// </summary>
		/// <param name="PathName">Удаляемый каталог.</param>
		/// <returns>True если он успешно или False в случае неудачи.</returns>
		public bool CeRemoveDirectory(string PathName)
		{
			return _session.CeRemoveDirectory(PathName);
		}

		/// <summary>
		/// Создает новый каталог на устройстве.
		/// </summary>
		/// <param name="PathName">Создаваемый каталог.</param>
		/// <param name="SecurityAttributes">Ссылка к структуре SECURITY_ATTRIBUTES.</param>
		/// <returns>True если он успешно или False в случае неудачи.</returns>
		public bool CeCreateDirectory(string PathName, IntPtr SecurityAttributes)
		{
			return _session.CeCreateDirectory(PathName, SecurityAttributes);
		} 
		#endregion

		#region Методы работы с файлами

		int DeviceFileWrite(IntPtr _handle, byte[] _buffer, int numberBytesToWrite)
		{
			int lpNumberOfBytesWritten = 0;
			bool ret = _session.CeWriteFile(_handle, _buffer, numberBytesToWrite, ref lpNumberOfBytesWritten, IntPtr.Zero);
			if (ret == false)
			{
				RapiLastError();
			}
			return (lpNumberOfBytesWritten);
		}

		int DeviceFileRead(IntPtr _handle, byte[] _buffer, int numberBytesToRead)
		{
			int lpNumberOfBytesRead = 0;
			bool ret = _session.CeReadFile(_handle, _buffer, numberBytesToRead, ref lpNumberOfBytesRead, IntPtr.Zero);
			if (ret == false)
			{
				RapiLastError();
			}
			return (lpNumberOfBytesRead);
		} 
		#endregion
	}
}
