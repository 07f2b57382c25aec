// Замена объектов rapi2 (RAPIDesktop, перечислитель устройств, RAPIDevice) для запуска без ActiveSync:
// к "рабочему столу" всегда подключено одно устройство StubDevice. Подключается через настройку
// RapiDesktopType библиотеки BraroLin.Common.ActiveSync.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BraroLin.Common.ActiveSync.Interop;

namespace BraroLin.Stubs.ActiveSync
{
	internal class StubDesktop : IRAPIDesktop
	{
		private readonly StubDevice _device = new StubDevice();
		private readonly Dictionary<long, IRAPISink> _sinks = new Dictionary<long, IRAPISink>();
		private long _nextContext = 1;

		public object FindDevice(ref Guid DeviceID, RAPI_GETDEVICEOPCODE Flags)
		{
			if (DeviceID != _device.GetDeviceInfo().DeviceId)
				throw new COMException("Устройство не подключено", unchecked((int)0x80070490));
			return _device;
		}

		public IRAPIEnumDevices EnumDevices()
		{
			return new StubEnumDevices(new IRAPIDevice[] { _device });
		}

		// Устройство подключено раньше, чем создан "рабочий стол", событий подключения не бывает.
		public IntPtr Advise(IRAPISink Sink)
		{
			long context = _nextContext++;
			_sinks.Add(context, Sink);
			return new IntPtr(context);
		}

		public void UnAdvise(IntPtr Context)
		{
			_sinks.Remove(Context.ToInt64());
		}
	}

	internal class StubEnumDevices : IRAPIEnumDevices
	{
		private readonly IRAPIDevice[] _devices;
		private int _position;

		public StubEnumDevices(IRAPIDevice[] devices)
		{
			_devices = devices;
		}

		public IRAPIDevice Next()
		{
			if (_position >= _devices.Length)
				throw new COMException("Больше устройств нет", unchecked((int)0x80070490));
			return _devices[_position++];
		}

		public void Reset()
		{
			_position = 0;
		}

		public void Skip(uint cElt)
		{
			_position += (int)cElt;
		}

		public IRAPIEnumDevices Clone()
		{
			return new StubEnumDevices(_devices) { _position = _position };
		}

		public int GetCount()
		{
			return _devices.Length;
		}
	}
}
