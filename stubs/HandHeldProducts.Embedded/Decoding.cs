// Заглушка SDK HandHeldProducts.Embedded (Honeywell/HHP Dolphin 7600): декодер без устройства.
// Настройки символик хранятся в памяти, событий считывания нет.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace HandHeldProducts.Embedded.Decoding
{
	public class DecodeAssembly : IDisposable
	{
		public enum DecodeModes { Standard, LevelSensitive }
		public enum ScanningLightsModes { On, Off }
		public enum ResultCodes { SUCCESS, NO_DECODE }
		public enum SetupTypes { Volatile, NonVolatile }

		public class DecodeEventArgs : EventArgs
		{
			public string Message;
			public string CodeId;
			public ResultCodes ResultCode;
		}

		internal static readonly Dictionary<SymbologyConfigurator.Symbologies, bool> Enabled = new Dictionary<SymbologyConfigurator.Symbologies, bool>();

		public HandHeldProducts.Embedded.Hardware.Device Device { get; } = new HandHeldProducts.Embedded.Hardware.Device();

		public bool IsSymbologyEnabled(SymbologyConfigurator.Symbologies symbology)
		{
			bool enabled;
			return Enabled.TryGetValue(symbology, out enabled) && enabled;
		}

		public void EnableSymbology(SymbologyConfigurator.Symbologies symbology, bool enable)
		{
			Enabled[symbology] = enable;
		}

		public void Dispose() { }
	}

	public class DecodeComponent : Component
	{
		public enum ScanKeys { None, Key1, Key2, Key3 }
		public enum ScanKeyOptions { None, LevelTriggered }

		public delegate void DecodeEventHandler(object sender, DecodeAssembly.DecodeEventArgs e);
		public event DecodeEventHandler DecodeEvent;

		public DecodeComponent(IContainer container)
		{
			container.Add(this);
		}

		public int AimerDelay { get; set; }
		public bool SoundOnDecode { get; set; }
		public bool LEDsOnDecode { get; set; } = true;
		public int ScanTimeout { get; set; } = 5000;
		public DecodeAssembly.DecodeModes DecodeMode { get; set; }
		public ScanKeys ScanKey { get; set; }
		public ScanKeyOptions ScanKeyOperation { get; set; }
		public DecodeAssembly.ScanningLightsModes ScanningLightsMode { get; set; }
	}

	public class SymbologyConfigurator : IDisposable
	{
		public enum Symbologies { Codabar, Code11, Code128, Code32, Code2of5, Code39, Code93, GS1_128, Ean13, Ean8, Interleaved2of5, Telepen, Upca, Upce, GS1DataBar14Omnidirectional, Plessey, Msi, Qr }
		[Flags] public enum BitMasks { Flags = 1, MinLength = 2, MaxLength = 4 }
		[Flags] public enum SymbologyFlags { None = 0, Enable = 1, SendCheckCharacter = 2 }

		private static readonly Dictionary<Symbologies, SymbologyFlags> Stored = new Dictionary<Symbologies, SymbologyFlags>();
		private readonly Symbologies symbology;

		public SymbologyConfigurator(Symbologies symbology)
		{
			this.symbology = symbology;
		}

		public BitMasks Mask { get; set; }
		public SymbologyFlags Flags { get; set; }

		public void ReadConfig(DecodeAssembly.SetupTypes setupType)
		{
			SymbologyFlags flags;
			Flags = Stored.TryGetValue(symbology, out flags) ? flags : SymbologyFlags.None;
		}

		public void WriteConfig()
		{
			if ((Mask & BitMasks.Flags) != 0)
				Stored[symbology] = Flags;
		}

		public void Dispose() { }
	}
}

namespace HandHeldProducts.Embedded.Hardware
{
	public class Device
	{
		public enum LedColor { RearLeftRed, RearLeftGreen, RearRightRed, RearRightGreen }

		private readonly Dictionary<LedColor, int> leds = new Dictionary<LedColor, int>();

		public void SetLED(LedColor color, int state)
		{
			leds[color] = state;
		}
	}
}
