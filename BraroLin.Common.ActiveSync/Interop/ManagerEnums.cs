using System;

namespace BraroLin.Common.ActiveSync.Interop
{
	/// <summary>
	/// Type of RAPI connection.
	/// </summary>
	public enum RAPI_CONNECTIONTYPE
	{
		/// <summary>
		/// USB.
		/// </summary>
		RAPI_CONNECTION_USB,
		/// <summary>
		/// IR.
		/// </summary>
		RAPI_CONNECTION_IR,
		/// <summary>
		/// Serial.
		/// </summary>
		RAPI_CONNECTION_SERIAL,
		/// <summary>
		/// Network.
		/// </summary>
		RAPI_CONNECTION_NETWORK
	}

	/// <summary>
	/// Это конечный статус устройства, который вам необходимо фактически иметь перед вызовом RAPI на устройстве.
	/// </summary>
	internal enum RAPI_DEVICESTATUS
	{
		/// <summary>
		/// RAPI подключение к устройству отключены.
		/// </summary>
		RAPI_DEVICE_DISCONNECTED,
		/// <summary>
		/// RAPI подключение к устройству включены.
		/// </summary>
		RAPI_DEVICE_CONNECTED
	}

	/// <summary>
	/// RAPI Get Device option flags.
	/// </summary>
	internal enum RAPI_GETDEVICEOPCODE
	{
		/// <summary>
		/// Неблокирующий режим.
		/// </summary>
		RAPI_GETDEVICE_NONBLOCKING,
		/// <summary>
		/// Блокирующий режим.
		/// </summary>
		RAPI_GETDEVICE_BLOCKING
	}

	/// <summary>
	/// Различные типы реестра.
	/// </summary>
	internal enum RegType
	{
		/// <summary>
		/// Пустое значение.
		/// </summary>
		REG_NONE = 0,
		/// <summary>
		/// Строковые значение заканчивается символом NULL.
		/// </summary>
		REG_SZ = 1,
		/// <summary>
		/// 32-разрядное число.
		/// </summary>
		REG_DWORD = 4,
		/// <summary>
		/// Произвольный формат двоичных данных.
		/// </summary>
		REG_BINARY = 3
	}

	/// <summary>
	/// Процесс запуска флаги.
	/// </summary>
	internal enum ProcessCreationFlags
	{
		/// <summary>
		/// Нет специальных флагов.
		/// </summary>
		None = 0x00000000,
		/// <summary>
		/// Сама программа означает отладчика.
		/// </summary>
		DEBUG_PROCESS = 0x00000001,
		/// <summary>
		/// Текущая программа отладчика.
		/// </summary>
		DEBUG_ONLY_THIS_PROCESS = 0x00000002,
		/// <summary>
		/// Процесс создан в приостановленном состоянии, потока не возобновить до тех пор, пока ResumeThread не называется.
		/// </summary>
		CREATE_SUSPENDED = 0x00000004,
		/// <summary>
		/// Новый образ программы не будет иметь консоль.
		/// </summary>
		CREATE_NEW_CONSOLE = 0x00000010
	}
}
