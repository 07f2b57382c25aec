// Заглушка SDK Symbol/Motorola (Symbol.Barcode, Display, Notification, StandardForms,
// ResourceCoordination, Exceptions). Устройств нет: списки AvailableDevices пусты, параметры
// считывателя хранятся в объекте, сканирований не происходит.
using System;
using System.Collections.Generic;

namespace Symbol
{
	public abstract class Device
	{
		public string DeviceName { get; protected set; }
		public string FriendlyName { get; protected set; }
	}
}

namespace Symbol.Exceptions
{
	public class InvalidDataTypeException : Exception
	{
		public InvalidDataTypeException(string message) : base(message) { }
	}
}

namespace Symbol.StandardForms
{
	public static class SelectDevice
	{
		/// Единственное устройство выбирается без диалога; без устройств — null.
		public static Symbol.Device Select(string title, Symbol.Device[] devices)
		{
			return devices != null && devices.Length > 0 ? devices[0] : null;
		}
	}
}

namespace Symbol.ResourceCoordination
{
	public enum AccelerometerTypes { None = 0, Present = 1 }

	public class ConfigData
	{
		public int ACCELEROMETER;
	}

	public class TerminalInfo
	{
		public ConfigData ConfigData { get; } = new ConfigData { ACCELEROMETER = (int)AccelerometerTypes.None };
	}
}

namespace Symbol.Notification
{
	public enum NotifyType { LED, Beeper, Vibrator }
	public enum NotifyState { Off, On, Cycle }

	public class Device : Symbol.Device
	{
		public static Device[] AvailableDevices { get; } = new Device[0];
		public NotifyType ObjectType { get; private set; }
	}

	public class LED : IDisposable
	{
		public LED(Device device) { }
		public NotifyState State { get; set; }
		public void Dispose() { }
	}
}

namespace Symbol.Display
{
	public enum DisplayType { Standard, Simulated }
	public enum BacklightState { Off, On }

	public class Device : Symbol.Device
	{
		public static Device[] AvailableDevices { get; } = new Device[0];
		public DisplayType DisplayType { get; private set; }
	}

	public abstract class Controller : IDisposable
	{
		public const string Title = "Выберите дисплей";

		protected Controller(Device device) { }

		public int BacklightIntensityLevels { get; } = 1;
		public int BacklightIntensityLevel { get; set; }
		public BacklightState BacklightState { get; set; }
		public void Dispose() { }
	}

	public class StandardDisplay : Controller
	{
		public StandardDisplay(Device device) : base(device) { }
	}

	public class SimulatedDisplay : Controller
	{
		public SimulatedDisplay(Device device) : base(device) { }
	}
}

namespace Symbol.Barcode
{
	public enum DecoderTypes
	{
		UNKNOWN, BOOKLAND, CODABAR, CODE11, CODE128, CODE32, CODE39, CODE93, EAN128, EAN13, EAN8, I2OF5, IATA2OF5,
		MSI, RSS14, RSSEXP, RSSLIM, UPCA, UPCE0, UPCE1
	}
	public enum Results { SUCCESS, E_SCN_READPENDING, E_SCN_READCANCELLED }
	public enum ReaderDataTypes { Text, Binary }
	public enum ReaderDataLengths { DefaultText = 2710, MaximumLabel = 7104 }
	public enum AIM_TYPE { AIM_TYPE_TRIGGER, AIM_TYPE_CONTINUOUS_READ }

	public class UPC
	{
		public enum Preambles { None, SystemChar, CountryAndSystemChars }

		public Preambles Preamble { get; set; } = Preambles.SystemChar;
		public bool ReportCheckDigit { get; set; } = true;
		public bool ConvertToUPCA { get; set; }
	}

	public class Device : Symbol.Device
	{
		public static Device[] AvailableDevices { get; } = new Device[0];
	}

	public class ReaderData : IDisposable
	{
		public ReaderData(ReaderDataTypes type, ReaderDataLengths length) { }

		public bool IsPending { get; internal set; }
		public Results Result { get; internal set; } = Results.E_SCN_READPENDING;
		public DecoderTypes Type { get; internal set; }
		public string Text { get; internal set; } = "";
		public void Dispose() { IsPending = false; }
	}

	public class LengthDecoder
	{
		public int MinimumLength { get; set; }
		public int MaximumLength { get; set; }
	}

	public class Decoders
	{
		private readonly Dictionary<DecoderTypes, bool> enabled = new Dictionary<DecoderTypes, bool>();

		public LengthDecoder I2OF5 { get; } = new LengthDecoder();
		public UPC UPCA { get; } = new UPC();
		public UPC UPCE0 { get; } = new UPC();

		public void SetEnabled(DecoderTypes type, bool value) { enabled[type] = value; }

		public bool IsEnabled(DecoderTypes type)
		{
			bool value;
			return enabled.TryGetValue(type, out value) && value;
		}
	}

	public class Actions
	{
		private readonly Reader reader;

		internal Actions(Reader reader) { this.reader = reader; }

		public bool Enabled { get; private set; }
		public void Enable() { Enabled = true; }
		public void Disable() { Enabled = false; }
		public void Read(ReaderData data) { data.IsPending = Enabled; }
		public void CancelRead(ReaderData data) { data.IsPending = false; }
		public void Flush() { }
		public void SetParameters() { }
		public void GetParameters() { }
	}

	public class Changes
	{
		public void Save() { }
	}

	public class LaserSpecific
	{
		public AIM_TYPE AimType { get; set; }
		public int SameSymbolTimeout { get; set; }
	}

	public class ReaderSpecific
	{
		public LaserSpecific LaserSpecific { get; } = new LaserSpecific();
	}

	public class ReaderParameters
	{
		public ReaderSpecific ReaderSpecific { get; } = new ReaderSpecific();
	}

	public class BeepFeedback
	{
		public int BeepTime { get; set; }
	}

	public class Feedback
	{
		public BeepFeedback Success { get; } = new BeepFeedback();
	}

	public class Parameters
	{
		public Feedback Feedback { get; } = new Feedback();
	}

	public class Reader : IDisposable
	{
		public Reader() : this("SCN1:") { }

		public Reader(Device device) : this(device.DeviceName) { }

		public Reader(string deviceName)
		{
			DeviceName = deviceName;
			Actions = new Actions(this);
		}

		public string DeviceName { get; private set; }
		public Actions Actions { get; private set; }
		public Decoders Decoders { get; } = new Decoders();
		public Changes Changes { get; } = new Changes();
		public ReaderParameters ReaderParameters { get; } = new ReaderParameters();
		public Parameters Parameters { get; } = new Parameters();

		public event EventHandler ReadNotify;

		public ReaderData GetNextReaderData()
		{
			return new ReaderData(ReaderDataTypes.Text, ReaderDataLengths.MaximumLabel);
		}

		public void Dispose() { Actions.Disable(); }
	}
}
