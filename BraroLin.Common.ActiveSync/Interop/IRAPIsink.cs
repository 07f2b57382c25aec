using System;
using System.Runtime.InteropServices;

namespace BraroLin.Common.ActiveSync.Interop
{
	/// <summary>
	/// Связь обратного вызова интерфейса между RAPI и основной программой.
	/// </summary>
	[ComImport, Guid("b4fd053e-4810-46db-889b-20e638e334f0")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IRAPISink
	{
		/// <summary>
		/// Вызывает в ответ на событие соединения.
		/// </summary>
		/// <param name="pDevice">Указатель на IRAPIDevice интерфейс.</param>
		void OnDeviceConnected([In]IntPtr pDevice);

		/// <summary>
		/// Вызывает в ответ на событие отключения.
		/// </summary>
		/// <param name="pDevice">Указатель на IRAPIDevice интерфейс.</param>
		void OnDeviceDisconnected([In]IntPtr pDevice);
	}
}
