using System;
using System.Runtime.InteropServices;
using BraroLin.Common.ActiveSync.Interop;
using System.Runtime.CompilerServices;

namespace BraroLin.Common.ActiveSync.Interop
{
	#region Структуры
	/// <summary>
	/// Хранит информацию о свободном месте для структуры на устройстве.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct STORE_INFORMATION
	{
		/// <summary>
		/// Общий размер всей структуры.
		/// </summary>
		public int dwStoreSize;
		/// <summary>
		/// Размер свободного места доступного для структуры.
		/// </summary>
		public int dwFreeSize;
	}

	/// <summary>
	/// Опция создания процесса.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct PROCESS_INFORMATION
	{
		/// <summary>
		/// Хндлер.
		/// </summary>
		public IntPtr hProcess;
		/// <summary>
		/// Хэндлер для потока.
		/// </summary>
		public IntPtr hThread;
		/// <summary>
		/// Ид процесса.
		/// </summary>
		public Int32 dwProcessId;
		/// <summary>
		/// Номер потока.
		/// </summary>
		public Int32 dwThreadId;
	}
	#endregion

	#region Имена папок в устройстве
	/// <summary>
	/// Список различных типов специальных папок в устройстве.
	/// </summary>
	internal enum SpecialFolder
	{
		/// <summary>
		/// Рабочий стол.
		/// </summary>
		CSIDL_DESKTOP = 0,
		/// <summary>
		/// Internet.
		/// </summary>
		CSIDL_INTERNET = 1,
		/// <summary>
		/// Программы.
		/// </summary>
		CSIDL_PROGRAMS = 2,
		/// <summary>
		/// Элементы панели управления.
		/// </summary>
		CSIDL_CONTROLS = 3,
		/// <summary>
		/// Принтеры.
		/// </summary>
		CSIDL_PRINTERS = 4,
		/// <summary>
		/// Папка «Мои документы».
		/// </summary>
		CSIDL_PERSONAL = 5,
		/// <summary>
		/// Папка «Избранное».
		/// </summary>
		CSIDL_FAVORITES = 6,
		/// <summary>
		/// Автозагрузка.
		/// </summary>
		CSIDL_STARTUP = 7,
		/// <summary>
		/// Недавние документы.
		/// </summary>
		CSIDL_RECENT = 8,
		/// <summary>
		/// папка «Отправить», содержащая объекты, к которым могут быть переданы документы.
		/// </summary>
		CSIDL_SENDTO = 9,
		/// <summary>
		/// виртуальная папка «Корзина».
		/// </summary>
		CSIDL_BITBUCKET = 10,
		/// <summary>
		/// папка Старт меню.
		/// </summary>
		CSIDL_STARTMENU = 11,
		/// <summary>
		/// документы, относящиеся к текущему пользователю.
		/// </summary>
		CSIDL_MYDOCUMENTS = 12,
		/// <summary>
		/// Папка Моей музыки.
		/// </summary>
		CSIDL_MYMUSIC = 13,
		/// <summary>
		/// Стандартный каталог «My Videos».
		/// </summary>
		CSIDL_MYVIDEO = 14,
		/// <summary>
		/// Папка рабочего стола.
		/// </summary>
		CSIDL_DESKTOPDIRECTORY = 16,
		/// <summary>
		/// Мой компьютер.
		/// </summary>
		CSIDL_DRIVES = 17,
		/// <summary>
		/// Сетевое Подключение.
		/// </summary>
		CSIDL_NETWORK = 18,
		/// <summary>
		/// Каталог, содержащий ярлыки всех сетевых устройств
		/// </summary>
		CSIDL_NETHOOD = 19,
		/// <summary>
		/// Каталог, содержащий шрифты в системе.
		/// </summary>
		CSIDL_FONTS = 20,
		/// <summary>
		/// Шаблоны документов.
		/// </summary>
		CSIDL_TEMPLATES = 21,
		/// <summary>
		/// Папка «Меню Пуск».
		/// </summary>
		CSIDL_COMMON_STARTMENU = 22,
		/// <summary>
		/// Программы Меню Пуск.
		/// </summary>
		CSIDL_COMMON_PROGRAMS = 23,
		/// <summary>
		/// Эта папка пользователя, который всегда запускается при запуске Windows.
		/// </summary>
		CSIDL_COMMON_STARTUP = 24,
		/// <summary>
		/// Стол папка для всех пользователей.
		/// </summary>
		CSIDL_COMMON_DESKTOPDIRECTORY = 25,
		/// <summary>
		/// Данные для приложений.
		/// </summary>
		CSIDL_APPDATA = 26,
		/// <summary>
		/// Ярлыки принтеров.
		/// </summary>
		CSIDL_PRINTHOOD = 27
	}
	#endregion

	/// <summary>
	/// Расширяет объект RAPISession из 'rapi2.dll' предоставленный Microsoft.
	/// </summary>
	[ComImport, Guid("4506D99B-FA95-46B6-BDA0-F49FE430E385")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	internal partial class RAPISession : System.Object
	{
	}

	/// <summary>
	/// Расширяет объект RAPIDesktop из 'rapi2.dll' предоставленный Microsoft.
	/// </summary>
	[ComImport]
	[Guid("35440327-1517-4B72-865E-3FFE8E97002F")]
	[ClassInterface(ClassInterfaceType.None)]
	internal class RAPIDesktop : IRAPIDesktop
	{
		/// <summary>
		/// The class is ComImport, so these extern InternalCall members have no managed body: the
		/// runtime forwards each call to the created COM object through the IRAPIDesktop interface.
		/// FindDevice returns a plain Object, which callers cast to the device interface. Flags
		/// selects RAPI_GETDEVICE_BLOCKING or RAPI_GETDEVICE_NONBLOCKING.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern Object FindDevice([In]ref Guid DeviceID, [In]RAPI_GETDEVICEOPCODE Flags);

		/// <summary>
		/// The enumerator is obtained from the COM object on each call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern IRAPIEnumDevices EnumDevices();

		/// <summary>
		/// The returned context identifies this sink registration and is the only value UnAdvise
		/// accepts. The sink stays registered until UnAdvise is called with it, and its callbacks
		/// receive a raw IntPtr to the device rather than a wrapped interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern IntPtr Advise([In]IRAPISink Sink);

		/// <summary>
		/// Context must be a value previously returned by Advise on this same RAPIDesktop object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern void UnAdvise([In]IntPtr Context);
	}
}
