using BraroLin.Common.ActiveSync.Interop;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace BraroLin.Common.ActiveSync.Interop
{
	/// <summary>
	/// Описывает операции IRAPISession интерфейса.
	/// </summary>
	[ComImport, Guid("76A78B7D-8E54-4C06-AC38-459E6A1AB5E3")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IRAPISession
	{

		#region Функции управления RAPI
		/// <summary>
		/// Подготовка соединения с RAPI.
		/// </summary>
		void CeRapiInit();

		/// <summary>
		/// Закрыть соединение с удаленной RAPI платформой.
		/// </summary>
		/// <returns>Возвращает S_OK в случае успеха, или EFAIL.</returns>
		[PreserveSig]
		Int32 CeRapiUninit();

		/// <summary>
		/// Возвращает последнюю системную ошибку из последнего вызова RAPI API.
		/// </summary>
		[PreserveSig]
		Int32 CeGetLastError();

		/// <summary>
		/// Сообщения об ошибках вызова RAPI.
		/// </summary>
		[PreserveSig]
		Int32 CeRapiGetError();

		/// <summary>
		/// Освобождает буфер возвращенный вызовом RAPI.
		/// </summary>
		/// <param name="Buffer">Указатель на возвращенный буфер.</param>
		void CeRapiFreeBuffer([In, ComAliasName("LPBYTE")] IntPtr Buffer);
		#endregion

		#region Файлы и Проводник функции
		/// <summary>
		/// Ищет файл или каталог в файловой системе на устройстве.
		/// </summary>
		/// <param name="FileName">Указатель на строку имени файла.</param>
		/// <param name="FindData">Указатель на структуру CE_FIND_DATA.</param>
		/// <returns>Хэндл для соответствующего поиска или -1.</returns>
		[PreserveSig]
		IntPtr CeFindFirstFile([In, MarshalAs(UnmanagedType.LPWStr)]string FileName, [In]ref CE_FIND_DATA FindData);

		/// <summary>
		/// Продолжает поиск файла, начатый вызовом CeFindFirstFile функции.
		/// </summary>
		/// <param name="FoundFile">Хэндл поиска.</param>
		/// <param name="FindData">Указатель на структуру CE_FIND_DATA.</param>
		/// <returns>true если успешно, false, если потерпел неудачу в результате чего находит отказаться.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeFindNextFile([In]IntPtr FoundFile, [In]ref CE_FIND_DATA FindData);

		/// <summary>
		/// Закрывает хэндл для поиска файлов.
		/// </summary>
		/// <param name="FoundFile">Хэндл, возвращенное функцией CeFindFirstFile.</param>
		/// <returns>true если успешно, false, если потерпел неудачу.</returns>
		[PreserveSig]
		bool CeFindClose([In] IntPtr FoundFile);

		/// <summary>
		/// Получает атрибуты файла.
		/// </summary>
		/// <param name="FileName">Указатель на строку имени файла.</param>
		/// <returns>Если функция выполнена успешно, результат представляет из себя комбинацию атрибутов файла.</returns>
		[PreserveSig]
		Int32 CeGetFileAttributes([In, MarshalAs(UnmanagedType.LPWStr)]string FileName);

		/// <summary>
		/// Устанавливает атрибуты файла.
		/// </summary>
		/// <param name="FileName">Указатель на строку имени файла.</param>
		/// <param name="FileAttrib">Атрибуты файла, чтобы установить для указанного файла. Этот параметр может иметь любую из следующих значений.</param>
		/// <returns>Если успешно, возвращает true; в противном случае если функция терпит неудачу, возвращает false.</returns>
		[PreserveSig]
		bool CeSetFileAttributes([In, MarshalAs(UnmanagedType.LPWStr)]string FileName, [In]Int32 FileAttrib);

		/// <summary>
		/// Создает новый объект устройства.
		/// </summary>
		/// <param name="lpFilename">Имя объекта устройства, который нужно будет отрыт или создан.</param>
		/// <param name="dwDesiredAccess">Доступ к устройству, чтение и/или запись.</param>
		/// <param name="dwShareMode">Доступ к объекту устройства.</param>
		/// <param name="lpSecurityAttributes">Указатель на структуру SECURITY_ATTRIBUTES.</param>
		/// <param name="dwCreationDisposition">Действие, которое нужно будет откорректировать в объекте устройства или файла существует или не существует.</param>
		/// <param name="dwFlagsAndAttributes">Атрибуты файла.</param>
		/// <param name="hTemplateFile">Хэндл для объекта устройства.</param>
		/// <returns>Хэндл - успешно, иначе IntPtr.Zero</returns>
		[PreserveSig]
		IntPtr CeCreateFile([In, MarshalAs(UnmanagedType.LPWStr)] string lpFileName, [In, MarshalAs(UnmanagedType.U4)] DesiredAccess dwDesiredAccess, [In, MarshalAs(UnmanagedType.I4)] FileShare dwShareMode, [In]IntPtr lpSecurityAttributes, [In, MarshalAs(UnmanagedType.I4)] FileMode dwCreationDisposition, [In]Int32 dwFlagsAndAttributes, [In]IntPtr hTemplateFile);

		/// <summary>
		/// Считывает данных из файла.
		/// </summary>
		/// <param name="hFile">файл дескриптора.</param>
		/// <param name="Buffer">традиционный указатель на буфер, который получает данные из чтения файла.</param>
		/// <param name="nNumberOfBytesToRead">Число байтов для считывания.</param>
		/// <param name="lpNumberOfBytesRead">Аргумент: Byte-count Result.</param>
		/// <param name="lpOverlapped">A консолидация преобразованных в архив день структура.</param>
		/// <returns>Если функция выполнена успешно, результат возвращает значение ненулевое; если функция терпит неудачу, результат равен нулю. Для получения расширенной информации об ошибках вызовите функцию CeGetLastError.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeReadFile([In]IntPtr hFile, [In, Out, MarshalAs(UnmanagedType.LPArray)]byte[] Buffer, [In]Int32 nNumberOfBytesToRead, [In, Out]ref Int32 lpNumberOfBytesRead, [In]IntPtr lpOverlapped);

		/// <summary>
		/// Записывает данных в файл.
		/// </summary>
		/// <param name="hFile">Файл дескриптора.</param>
		/// <param name="Buffer">Указатель для пишущих данных.</param>
		/// <param name="nNumberOfBytesToWrite">Число байтов для той, чтобы написать.</param>
		/// <param name="lpNumberOfBytesWritten">Byte счет Завершен.</param>
		/// <param name="lpOverlapped">Если нужно асинхронную операцию могут осуществлять записи.</param>
		/// <returns>Если функция выполнена успешно, результат возвращает значение ненулевое; если функция терпит неудачу, результат равен нулю. Для получения расширенной информации об ошибках вызовите функцию CeGetLastError.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeWriteFile([In]IntPtr hFile, [In, MarshalAs(UnmanagedType.LPArray)]byte[] Buffer, [In]Int32 nNumberOfBytesToWrite, [In, Out]ref Int32 lpNumberOfBytesWritten, [In]IntPtr lpOverlapped);

		/// <summary>
		/// Closes хэндл объекта устройства, найдено в память устройства.
		/// </summary>
		/// <param name="hObject">Дескриптор для удаления.</param>
		/// <returns>Если функция выполнена успешно, результат возвращает значение ненулевое; если функция терпит неудачу, результат равен нулю. Для получения расширенной информации об ошибках вызовите функцию CeGetLastError.</returns>
		[PreserveSig]
		bool CeCloseHandle([In] IntPtr hObject);

		/// <summary>
		/// Получает список всех файлов в файловой системе устройства.
		/// </summary>
		/// <param name="Path">Указатель на строку файла - поиска.</param>
		/// <param name="Flags">Флаги, что указывает на поисковую информацию.</param>
		/// <param name="FoundCount">Указатель на число файлов найдено. (OUT)</param>
		/// <param name="ppFindDataArray">Указатель на указатель .</param>
		/// <returns>Если функция выполнена успешно, результат возвращает значение ненулевое; если функция терпит неудачу, результат равен нулю. Для получения расширенной информации об ошибках вызовите функцию CeGetLastError.</returns>
		[PreserveSig]
		bool CeFindAllFiles([In, MarshalAs(UnmanagedType.LPWStr)] string Path, [In, MarshalAs(UnmanagedType.I4)] FindAllFilesFlags Flags, [In, Out] ref Int32 FoundCount, [In, Out] ref IntPtr ppFindDataArray);

		/// <summary>
		/// Находит первую базу данных на устройстве.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeFindFirstDatabase();

		/// <summary>
		/// Начинает поиск следующей базу данных с CeFindFirstDatabaseEx функции.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeFindNextDatabase();
		/// <summary>
		/// This slot and the stubs around it exist only to hold a vtable position. Every later
		/// member, from CeSetFilePointer to CeRapiInvoke, is called through its index, so removing
		/// or moving any stub shifts all following calls onto the wrong native function. The error
		/// flag in Obsolete turns any call into a compile error, so the stubs can stay without ever
		/// being invoked. To make one usable, replace it in place with a real signature and keep
		/// its position.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeOidGetInfo();
		/// <summary>
		/// This is a placeholder slot. It must stay between CeOidGetInfo and CeOpenDatabase to keep
		/// the later indices.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeCreateDatabase();
		/// <summary>
		/// This is a placeholder slot. Its position is part of the vtable layout that
		/// CeSetFilePointer and the later members depend on.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeOpenDatabase();
		/// <summary>
		/// This is a placeholder slot. Deleting it would move every later call one slot earlier.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeDeleteDatabase();
		/// <summary>
		/// This is a placeholder slot. Its order relative to CeWriteRecordProps must not change.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeReadRecordProps();
		/// <summary>
		/// This is a placeholder slot. It keeps CeDeleteRecord and the members after it at their
		/// indices.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeWriteRecordProps();
		/// <summary>
		/// This is a placeholder slot. It is kept for its position only.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeDeleteRecord();
		/// <summary>
		/// This is a placeholder slot. It is kept for its position only.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeSeekDatabase();
		/// <summary>
		/// This is the last placeholder before CeSetFilePointer. It must stay directly before it,
		/// or the file functions that follow shift to the wrong slots.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeSetDatabaseInfo();

		/// <summary>
		/// Перемещает указатель файла заданного устройства.
		/// </summary>
		/// <param name="hFile">Файл дескриптора устройства.</param>
		/// <param name="Distance">Число байтов, на которое необходимо переместить этот файл для указателя.</param>
		/// <param name="lpDistanceToMoveHigh">Указатель на высокий порядок 32-разрядное расстояние перемещают указатель файла.</param>
		/// <param name="MoveMethod">Начальная точка для перемещения указателя файла.</param>
		/// <returns>Если успешно, получает самый низкий порядок от 32-разрядного указатель файла; в противном случае, если функция вызывает неуспешно, возвращается значение INVALID_SET_FILE_POINTER.</returns>
		[PreserveSig]
		Int32 CeSetFilePointer([In]IntPtr hFile, [In]Int32 Distance, [In, Out] ref Int32 lpDistanceToMoveHigh, [In, MarshalAs(UnmanagedType.I4)]SeekOrigin MoveMethod);
		
		/// <summary>
		/// Устанавливает текущее положение файла конец для указанного устройства файла заданного устройства.
		/// </summary>
		/// <param name="hFile">Устройство файла дескриптора устройства.</param>
		/// <returns>Возвращает true если успешно, false в случае неудачи.</returns>
		[PreserveSig]
		bool CeSetEndOfFile([In]IntPtr hFile);

		/// <summary>
		/// Создает новый каталог устройства.
		/// </summary>
		/// <param name="PathName">Указатель на строку для названия каталога.</param>
		/// <param name="SecurityAttributes">Ссылка к структуре SECURITY_ATTRIBUTES.</param>
		/// <returns>Возвращает true если он успешно или false в случае неудачи.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeCreateDirectory([In, MarshalAs(UnmanagedType.LPWStr)]string PathName, [In]IntPtr SecurityAttributes);

		/// <summary>
		/// Удаляет существующий каталог.
		/// </summary>
		/// <param name="PathName">Указатель на строку для названия каталога.</param>
		/// <returns>Возвращает true если он успешно или false в случае неудачи.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeRemoveDirectory([In, MarshalAs(UnmanagedType.LPWStr)]string PathName);

		/// <summary>
		/// Создает новый процесс и его первичнвй поток.
		/// </summary>
		/// <param name="lpApplicationName">Точное имя модуля для загрузки только этот метод поддерживает имя.</param>
		/// <param name="lpCommandLine">Командная строка для выполнения, включая имя модуля.</param>
		/// <param name="lpProcessAttributes">lpProcessAttributes Ссылка к структуре SECURITY_ATTRIBUTES.</param>
		/// <param name="lpThreadAttributes">lpThreadAttributes Ссылка к структуре SECURITY_ATTRIBUTES.</param>
		/// <param name="bInheritHandles">Boolean, показывает называется ли новый процесс наследовать открытие ручек от вызова процесса.</param>
		/// <param name="dwCreationFlags">Любое из: CREATE_SUSPENDED, DEBUG_PROCESS, DEBUG_ONLY_THIS_PROCESS.</param>
		/// <param name="lpEnvironment">Указатель на п разрешили блок. Этот параметр зарезервирован для будущего использования. Он всегда должен быть установлен в NULL.</param>
		/// <param name="lpCurrentDirectory">Строка, которая определяет текущий рабочий каталог для процесса. Строка должна быть допустимым именем пути к каталогу и может включать в себя букву диска. Если она равна NULL, процесс будет иметь тот же каталог, что и каталог вызова процесса.</param>
		/// <param name="lpStartupInfo">Ссылка на структуру STARTUPINFO.</param>
		/// <param name="lpProcessInformation">Ссылка на структуру CE_PROCESS_INFORMATION.</param>
		/// <returns>Если успешно - возвращает TRUE, а если нет, то FALSE.</returns>
		[PreserveSig]
		Int32 CeCreateProcess(
			[In, MarshalAs(UnmanagedType.LPWStr)] string lpApplicationName,
			[In, MarshalAs(UnmanagedType.LPWStr)] string lpCommandLine,
			[In]IntPtr lpProcessAttributes,
			[In]IntPtr lpThreadAttributes,
			[In]bool bInheritHandles,
			[In, MarshalAs(UnmanagedType.I4)] ProcessCreationFlags dwCreationFlags,
			[In]IntPtr lpEnvironment,
			[In]IntPtr lpCurrentDirectory,
			[In]IntPtr lpStartupInfo,
			[In, Out] ref PROCESS_INFORMATION lpProcessInformation
		);

		/// <summary>
		/// Перемещает существующий файл или каталог, с возможностью перемещения между файловыми системами.
		/// </summary>
		/// <param name="ExistingFileName">Имя пути к существующему файлу или каталогу.</param>
		/// <param name="NewFileName">Новое имя пути к файлу или каталогу.</param>
		/// <returns>Если функция выполняется успешно, то результат отсутствует; В случае невыполнения операции используйте функцию CeGetLastError для уточнения ошибки.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeMoveFile([In, MarshalAs(UnmanagedType.LPWStr)]string ExistingFileName, [In, MarshalAs(UnmanagedType.LPWStr)]string NewFileName);

		/// <summary>
		/// Копирует существующий файл на новое имя.
		/// </summary>
		/// <param name="ExistingFileName">Имя пути к существующему файлу или каталогу.</param>
		/// <param name="NewFileName">Новое имя пути к файлу или каталогу.</param>
		/// <param name="bFailIfExists">Boolean операция копирования опция.</param>
		/// <returns>Если функция выполняется успешно, результат возвращаемого значения TRUE; В случае невыполнения операции используйте функцию CeGetLastError для уточнения ошибки.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeCopyFile([In, MarshalAs(UnmanagedType.LPWStr)]string ExistingFileName, [In, MarshalAs(UnmanagedType.LPWStr)]string NewFileName, bool bFailIfExists);

		/// <summary>
		/// Удаляет файл.
		/// </summary>
		/// <param name="FileName">Имя пути к удаляемому файлу.</param>
		/// <returns>Если функция выполняется успешно, результат возвращаемого значения TRUE; В случае невыполнения операции используйте функцию CeGetLastError для уточнения ошибки.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeDeleteFile([In, MarshalAs(UnmanagedType.LPWStr)]string FileName);

		/// <summary>
		/// Получает размер файла устройства в байтах.
		/// </summary>
		/// <param name="hFile">Файл дескриптора устройства.</param>
		/// <param name="FileSizeHigh">Указатель на переменную с высоким порядком, который получает 32-битное значение порядка высокий размер файла в байтах.</param>
		/// <returns>Если успешно, возвращает нижней порядка 32-разрядное значение порядка низкого размер файла; в противном случае, возвращает 0xFFFFFFFF.</returns>
		[PreserveSig]
		UInt32 CeGetFileSize([In]IntPtr hFile, [In, Out] ref Int32 FileSizeHigh);
		
		#endregion

		#region REGISTRY
		/// <summary>
		/// Functions to manage registry keys:
		/// </summary>
		/// <param name="hKey">Дескриптор для открытия ключей или если значение может быть одним из следующих предопределенных ручек HKEY_значения. </param>
		/// <param name="lpszSubKey">Указатель на значение строки, указывающее имя получаемой подключи.</param>
		/// <param name="dwReserved">Зарезервирован; от 0.</param>
		/// <param name="samDesired">Маска в которой указывается требуемый режим доступа к регистру.</param>
		/// <param name="phkResult">Указатель на переменную, полученную дескриптор открытого ключа. </param>
		/// <returns>Если успешно, возвращает TRUE; в противном случае этот метод идет ошибка.</returns>
		[PreserveSig]
		Int32 CeRegOpenKeyEx([In]IntPtr hKey, [In, MarshalAs(UnmanagedType.LPWStr)]string lpszSubKey, [In]Int32 dwReserved, [In]Int32 samDesired, [In, Out]ref IntPtr phkResult);

		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению, или значение может быть одним из следующих предопределенных дескрипторов.</param>
		/// <param name="dwIndex">Индекс значения имени.</param>
		/// <param name="lpName">Указатель на буфер, который получает имя подключи, заканчивающееся значением null.</param>
		/// <param name="lpcbName">Указатель на переменную, которая получает размер имени.</param>
		/// <param name="lpReserved">Резерв; Must be NULL.</param>
		/// <param name="lpClass">Указатель на буфер, который получает имя класса ключа в качестве значения с нулевым окончанием.</param>
		/// <param name="lpcbClass">Указатель на переменную, которая получает количество символов, сохраненных в буфер lpClass, исключая завершающее значение NULL .</param>
		/// <param name="lpftLastWriteTime">Указатель на структуру FILETIME, что параметр получает время последней записи для подключи.</param>
		/// <returns>Если функция успешно выполнена, то данные список ключи и значения успешно убирают. В случае неудачи – присутствует ошибка чтения.</returns>
		[PreserveSig]
		Int32 CeRegEnumKeyEx([In]IntPtr hKey, [In]Int32 dwIndex, [In,Out]StringBuilder lpName, out Int32 lpcbName, [In]IntPtr lpReserved, [In]IntPtr lpClass, [In]IntPtr lpcbClass, [In]IntPtr lpftLastWriteTime);
		
		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению, или значение может быть одним из следующих предопределенных дескрипторов.</param>
		/// <param name="lpszSubKey">Указатель на имя вновь создаваемой или открываемой подключи.</param>
		/// <param name="dwReserved">Резерв; Must be NULL.</param>
		/// <param name="lpszClass">Указатель со строковым значением, который указывает тип или класс ключа.</param>
		/// <param name="fdwOptions">Резерв; Must be NULL.</param>
		/// <param name="samDesired">Параметры полномочий для защиты ключа доступа.</param>
		/// <param name="lpSecurityAttributes">Указатель на структуру, задающую дескриптор защиты и определяющую, будет ли возвращенный дескриптор предоставлять дочерним процессам доступ на чтение и запись</param>
		/// <param name="phkResult">Указатель на переменную, полученную дескриптор открытого или созданного ключа. Этот дескриптор может быть использован стандартными функциями RegistrySet... и RegistryGet... </param>
		/// <param name="lpdwDisposition">Указатель на переменную, которая получает значения, представляющие была ли открыта или создана ключ.</param>
		/// <returns>Если функция успешно выполнена, то инструкция выполнена успешно. В случае неудачи – выполнили не полностю действия.</returns>
		[PreserveSig]
		Int32 CeRegCreateKeyEx(
			[In]IntPtr hKey, 
			[In, MarshalAs(UnmanagedType.LPWStr)]string lpszSubKey, 
			[In]Int32 dwReserved, 
			[In]IntPtr lpszClass, 
			[In]Int32 fdwOptions, 
			[In]Int32 samDesired, 
			[In]IntPtr lpSecurityAttributes, 
			[In, Out] ref IntPtr phkResult, 
			[In, Out, MarshalAs(UnmanagedType.I4)] ref CreateKeyDisposition lpdwDisposition
		);

		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению, или доступ к ключа реестра должен быть закрыт.</param>
		/// <returns>Если функция успешно выполнена, то данные в ключе закрыты. В случае неудачи – присутствует ошибка.</returns>
		[PreserveSig]
		Int32 CeRegCloseKey([In]IntPtr hKey);

		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению, или должны быть удалены из реестра.</param>
		/// <param name="lpszSubKey">Указатель на строковое значение, определяет подключи будет удалено.</param>
		/// <returns>Если функция успешно выполнена, то данные стерты успешно. В случае неудачи – присутствует ошибка.</returns>
		[PreserveSig]
		Int32 CeRegDeleteKey([In]IntPtr hKey, [In, MarshalAs(UnmanagedType.LPWStr)]string lpszSubKey);
		
		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению, или доступ к ключа реестра должен быть удален.</param>
		/// <param name="dwIndex">Индекс значения имени.</param>
		/// <param name="lpszValueName">Указатель на название ключа.</param>
		/// <param name="lpcbValueName">Указатель на количество символов, сохраненных в lpValueName буфера, который получает</param>
		/// <param name="lpReserved">Зарезервирован; Must be NULL.</param>
		/// <param name="lpType">Указатель на переменную, который получает код, указывающий тип данных значения.</param>
		/// <param name="lpData">Указатель на буфер, который получает данные.</param>
		/// <param name="lpcbData">Указатель на переменную, которая получает размер данных.</param>
		/// <returns>Если функция успешно выполнена, то присвоила каждый параметр. В случае неудачи – говорит ошибка выполнения интсрукции.</returns>
		[PreserveSig]
		int CeRegEnumValue(
			[In]IntPtr hKey, 
			[In]Int32 dwIndex,
			[In,Out]StringBuilder lpszValueName, 
			out Int32 lpcbValueName, 
			[In]IntPtr lpReserved, 
			[In]IntPtr lpType, 
			[In]IntPtr lpData, 
			[In]IntPtr lpcbData
		);

		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению, или доступ к ключа реестра должен быть удален.</param>
		/// <param name="lpszValueName">Указатель на строку, содержащую имя значения удалено.</param>
		/// <returns>Если функция успешно выполнена, то данные очищены из ключа. В случае неудачи – присутствует ошибка.</returns>
		[PreserveSig]
		Int32 CeRegDeleteValue([In]IntPtr hKey, [In, MarshalAs(UnmanagedType.LPWStr)]string lpszValueName);

		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению.</param>
		/// <param name="lpClass">Указатель на буфер, который получает имя класса ключа в качестве значения с нулевым окончанием.</param>
		/// <param name="lpcbClass">Указатель на переменную, что входе параметра задает размер буфера lpClass, а на выходе получает количество символов, сохраненных в буфер lpClass, исключая завершающее значение NULL.</param>
		/// <param name="lpReserved">Зарезервирован; Must be NULL.</param>
		/// <param name="lpcSubKeys">Указатель на переменную, которая получает общее количество подразделов.</param>
		/// <param name="lpcbMaxSubKeyLen">Указатель на переменную, которая получает длину самого длинного ключа подключи имя в байтах, исключая признак NULL-конца.</param>
		/// <param name="lpcbMaxClassLen">Указатель на переменную, которая получает длину в символах самого длинного имени строки класса среди подключей ключа, исключая завершающий знак</param>
		/// <param name="lpcValues">Указатель на переменную, которая получает количество значений в связанных с ключом.</param>
		/// <param name="lpcbMaxValueNameLen">Указатель на переменную, которая получает длину в символах значение самого длинного имени для каких-либо значений ключа, исключая завершающий знак NULL.</param>
		/// <param name="lpcbMaxValueLen">Указатель на переменную, которая получает длину в байтах самых больших данных среди значений ключа, исключая символ NULL</param>
		/// <param name="lpcbSecurityDescriptor">Указатель на переменную, что указывается параметром получает количество памяти которая нужна для дескриптора защиты</param>
		/// <param name="lpftLastWriteTime">Указатель на структуру FILETIME, что параметр получает время последней записи для ключа.</param>
		void CeRegQueryInfoKey(
			[In]IntPtr hKey,
			[In]IntPtr lpClass, 
			[In]IntPtr lpcbClass, 
			[In]IntPtr lpReserved, 
			out Int32 lpcSubKeys, 
			[In]IntPtr lpcbMaxSubKeyLen, 
			[In]IntPtr lpcbMaxClassLen, 
			out Int32 lpcValues, 
			[In]IntPtr lpcbMaxValueNameLen, 
			[In]IntPtr lpcbMaxValueLen, 
			[In]IntPtr lpcbSecurityDescriptor, 
			[In]IntPtr lpftLastWriteTime
			);

		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению.</param>
		/// <param name="lpValueName">Указатель на строковое значение, что указывает на значение для запроса.</param>
		/// <param name="lpReserved">Зарезервирован; Must be NULL.</param>
		/// <param name="lpType">Указатель на переменную, полученную код типа значения.</param>
		/// <param name="lpData">Указатель на буфер, который получает данные.</param>
		/// <param name="lpcbData">Указатель на переменную, что входе параметра задает размер буфера lpData, а на выходе получает размер возвращенных данных.</param>
		/// <returns>Если функция успешно выполнена, то данные успешно от ключа. В случае неудачи – присутствует ошибка.</returns>
		[PreserveSig]
		Int32 CeRegQueryValueEx(
			[In]IntPtr hKey, 
			[In, MarshalAs(UnmanagedType.LPWStr)]string lpValueName, 
			[In]IntPtr lpReserved,
			[In, Out, MarshalAs(UnmanagedType.I4)] ref RegType lpType,
			[In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] byte[] lpData, 
			[In, Out]ref Int32 lpcbData
		);

		/// <summary>
		/// Functions to manage registry keys
		/// </summary>
		/// <param name="hKey">Дескриптор ключа, переданный по значению, или должны быть записаны значения в реестре, или значение может быть одним из следующих предопределенных дескрипторов.</param>
		/// <param name="lpValueName">Указатель на название значения.</param>
		/// <param name="lpReserved">Резерв; Must be NULL.</param>
		/// <param name="lpType">Тип данных информации, хранящейся в этом значении.</param>
		/// <param name="lpIntData">Указатель на буфер, который включает в себя данные для значения. Буфер может быть 0, если параметр CB равно 0.</param>
		/// <param name="cbData">Размер данных, задаваемых в параметре данных.</param>
		/// <returns>Если успешно, возвращает REG_ERROR_SUCCESS; в противном случае запись не завершена.</returns>
		[PreserveSig]
		Int32 CeRegSetValueEx(
			[In]IntPtr hKey, 
			[In, MarshalAs(UnmanagedType.LPWStr)]string lpValueName, 
			[In]IntPtr lpReserved,
			[In, Out, MarshalAs(UnmanagedType.I4)] RegType lpType, 
			[In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)]byte[] lpIntData, 
			[In]Int32 cbData
		); 
		#endregion

		/// <summary>
		/// Рассказывает о памяти на устройстве Windows Mobile.
		/// </summary>
		/// <param name="lpsi">Ссылка на структуру STORE_INFORMATION.</param>
		/// <returns>Если функция выполняется успешно, результат возвращаемого значения TRUE; В случае невыполнения операции используйте функцию CeGetLastError для уточнения ошибки.</returns>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.Bool)]
		bool CeGetStoreInformation([In, Out] ref STORE_INFORMATION lpsi);
		
		#region Функции для получения разметки
		/// <summary>
		/// Получение системных метрик.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetSystemMetrics();

		/// <summary>
		/// Сбор информации по разметке.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetDesktopDeviceCaps();

		/// <summary>
		///  Найдите все базы данных на текущем связанном устройстве.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeFindAllDatabases();

		/// <summary>
		/// Сбор информации о разметке устройства.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetSystemInfo();

		/// <summary>
		/// Создает новое удаленное окно устройства ярлык.
		/// </summary>
		/// <param name="lpszShortcut">Ссылка на имя ярлыка для создания.</param>
		/// <param name="lpszTarget">Быстрый идентификатор цели для этого сочетания клавиш.</param>
		/// <returns>Если функция выполняется успешно, результат возвращаемого значения TRUE; В случае невыполнения операции используйте функцию CeGetLastError для уточнения ошибки.</returns>
		[PreserveSig]
		bool CeSHCreateShortcut([In, MarshalAs(UnmanagedType.LPWStr)]string lpszShortcut, [In, MarshalAs(UnmanagedType.LPWStr)]string lpszTarget);

		/// <summary>
		/// Функция извлечения цели в ярлык указанного ярлыока на устройстве.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeSHGetShortcutTarget();

		/// <summary>
		/// Проверяет пароль устройства.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeCheckPassword();

		/// <summary>
		/// Получает дату и время создания, последнего доступа и последней записи для файла или каталога из заданного файлового устройства.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetFileTime();

		/// <summary>
		/// Задает дату и время создания, последнего доступа и записи для файла или каталога из заданного файлового устройства.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeSetFileTime();

		/// <summary>
		/// Возвращает подробную информацию о версии операционной системы Windows CE.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetVersionEx();

		/// <summary>
		/// Возвращает идентификатор окна, который ищет в  связанных удаленных Windows CE-based платформу.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetWindow();

		/// <summary>
		/// Возвращает информацию о определенном окне, которое ищет в  связанных удаленных Windows CE-based платформу.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetWindowLong();

		/// <summary>
		/// Возвращает информацию о текущем тексте окна, которое ищет в  связанных удаленных Windows CE-based платформу.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetWindowText();

		/// <summary>
		/// Возвращает информацию о имени класса окна, которое ищет в  связанных удаленных Windows CE-based платформу.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetClassName();

		/// <summary>
		/// Получает сведения о памяти устройства.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGlobalMemoryStatus();

		/// <summary>
		/// Получает текущие состояния питания на удаленное Windows CE-based устройство.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetSystemPowerStatusEx();

		/// <summary>
		/// Извлекает путь каталога для временных файлов.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetTempPath();

		/// <summary>
		/// Получает путь к специальной папке на устройстве.
		/// </summary>
		[Obsolete("Сигнатура функции отсутствует, она описана лишь в качестве заглушки VTable.", true)]
		void CeGetSpecialFolderPath();
		#endregion

		/// <summary>
		/// Загрузка и запуск ехе файла или DLL на устройстве Windows.
		/// </summary>
		/// <param name="DllPath">Имя файла запускаемого файла.</param>
		/// <param name="pFunctionName">Точка еxeзапуска файла.</param>
		/// <param name="cbInput">Длина запускаемого файла.</param>
		/// <param name="pInput">Адрес, указывающий на буфер с входными параметрами, включают в себя запускаемый файл.</param>
		/// <param name="pcbOutput">Адрес, указывающий на DWORD, который запускамый файл записал в буфер вывода.</param>
		/// <param name="ppOutput">Адрес, указывающий на буфер, в который результат запуска запишется.</param>
		/// <param name="ppIRAPIStream">Созданный поток для связи между запускаемым исполняемым файлом и основной программой.</param>
		/// <param name="dwReserved">Зарезервировано. Обязательно 0.</param>
		void CeRapiInvoke([In, MarshalAs(UnmanagedType.LPWStr)] string DllPath, [In, MarshalAs(UnmanagedType.LPWStr)] string pFunctionName, int cbInput, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pInput, out int pcbOutput, out IntPtr ppOutput, IntPtr ppIRAPIStream, int dwReserved);
	}
}
