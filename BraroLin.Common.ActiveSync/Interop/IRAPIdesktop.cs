using BraroLin.Common.ActiveSync.Interop;
using System;
using System.Runtime.InteropServices;

namespace BraroLin.Common.ActiveSync.Interop
{
	/// <summary>
	/// Описывает операции RAPIdesktop объекта.
	/// </summary>
	[Guid("5F2E4B51-3BCB-457e-8C46-D54D13C8E74A"), ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IRAPIDesktop
	{
		/// <summary>
		/// Функция IRAPIDesktop::FindDevice идентифицирует мобильное устройство идентифицирущимся по его GUID.
		/// Возвращает значение IRAPIDevice интерфейса.
		/// </summary>
		/// <param name="DeviceID">Идентификатор устанавливающий непосредственно устройство к GUID.</param>
		/// <param name="Flags">Блокировка поиска устройства.</param>
		/// <returns>S_OK если успешна.</returns>
		Object FindDevice([ComAliasName("REFGUID"), Out, In, MarshalAs(UnmanagedType.LPStruct)] ref Guid DeviceID, RAPI_GETDEVICEOPCODE Flags);

		/// <summary>
		/// Возвращает значение IRAPIEnumDevices интерфейса, который можно запросить у устройства обеспечения.
		/// </summary>
		/// <returns>Перечислитель доступных устройств.</returns>
		IRAPIEnumDevices EnumDevices();

		/// <summary>
		/// Регистрация наблюдателя.
		/// </summary>
		/// <param name="Sink">IRAPIDesktop интерфейс.</param>
		/// <returns>Идентификатор наблюдателя.</returns>
		IntPtr Advise([In] IRAPISink Sink);

		/// <summary>
		/// Удаление наблюдателя.
		/// <param name="Context">Идентификатор наблюдателя.</param>
		/// </summary>
		void UnAdvise(IntPtr Context);
	}
}
