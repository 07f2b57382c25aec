// Заглушка SDK HSM.Embedded (Honeywell Dolphin 70e/60s/6110): декодер без устройства.
// Настройки символик хранятся в памяти, событий считывания нет.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace HSM.Embedded.Decoding
{
	public class DecodeAssembly : IDisposable
	{
		public enum LinearCodes { Code11, Code39, Code128, Code93, Codabar, RSS, MSI, GS1_128, IATA25, Interleaved25, Telepen }
		public enum RetailCodes { EAN13, EAN8, UPCA, UPCE }
		public enum MatrixCodes { PDF417, DataMatrix }
		public enum ResultCodes { DeRequestCompletedSuccess, DeRequestNoDecode }

		public class DecodeEventArgs : EventArgs
		{
			public string Message;
			public string CodeId;
			public ResultCodes ResultCode;
		}

		internal static readonly Dictionary<Enum, int> Properties = new Dictionary<Enum, int>();

		public int GetDecoderProperty(Enum property)
		{
			int value;
			return Properties.TryGetValue(property, out value) ? value : 0;
		}

		public void Dispose() { }
	}

	public class DecodeComponent : Component
	{
		public enum DecodeModes { Standard, Imaging }
		[Flags] public enum ScanKeys { None = 0, Key1 = 1, Key2 = 2 }
		public enum ScanKeyOptions { None, LevelTriggered }
		public enum ScanningLightsModes { ComponentSetting, AlwaysOff, AlwaysOn }

		public delegate void DecodeEventHandler(object sender, DecodeAssembly.DecodeEventArgs e);
		public event DecodeEventHandler DecodeEvent;

		private static readonly Dictionary<SymbologyConfigurator.Symbologies, Enum> Properties = new Dictionary<SymbologyConfigurator.Symbologies, Enum>
		{
			{ SymbologyConfigurator.Symbologies.Code11, DecodeAssembly.LinearCodes.Code11 },
			{ SymbologyConfigurator.Symbologies.Code39, DecodeAssembly.LinearCodes.Code39 },
			{ SymbologyConfigurator.Symbologies.Code128, DecodeAssembly.LinearCodes.Code128 },
			{ SymbologyConfigurator.Symbologies.Code93, DecodeAssembly.LinearCodes.Code93 },
			{ SymbologyConfigurator.Symbologies.CodaBar, DecodeAssembly.LinearCodes.Codabar },
			{ SymbologyConfigurator.Symbologies.RSS, DecodeAssembly.LinearCodes.RSS },
			{ SymbologyConfigurator.Symbologies.MSI, DecodeAssembly.LinearCodes.MSI },
			{ SymbologyConfigurator.Symbologies.GS1_128, DecodeAssembly.LinearCodes.GS1_128 },
			{ SymbologyConfigurator.Symbologies.IATA25, DecodeAssembly.LinearCodes.IATA25 },
			{ SymbologyConfigurator.Symbologies.Int25, DecodeAssembly.LinearCodes.Interleaved25 },
			{ SymbologyConfigurator.Symbologies.Telepen, DecodeAssembly.LinearCodes.Telepen },
			{ SymbologyConfigurator.Symbologies.EAN13, DecodeAssembly.RetailCodes.EAN13 },
			{ SymbologyConfigurator.Symbologies.EAN8, DecodeAssembly.RetailCodes.EAN8 },
			{ SymbologyConfigurator.Symbologies.UPCA, DecodeAssembly.RetailCodes.UPCA },
			{ SymbologyConfigurator.Symbologies.UPCE0, DecodeAssembly.RetailCodes.UPCE },
			{ SymbologyConfigurator.Symbologies.PDF417, DecodeAssembly.MatrixCodes.PDF417 },
			{ SymbologyConfigurator.Symbologies.DataMatrix, DecodeAssembly.MatrixCodes.DataMatrix },
		};

		public DecodeComponent(IContainer container)
		{
			container.Add(this);
		}

		public ImagerDevice Device { get; } = new ImagerDevice();
		public int AimerDelay { get; set; }
		public bool SoundOnDecode { get; set; }
		public int ScanTimeout { get; set; } = 5000;
		public DecodeModes DecodeMode { get; set; }
		public ScanKeys ScanKey { get; set; }
		public ScanKeyOptions ScanKeyOperation { get; set; }
		public ScanningLightsModes ScanningLightsMode { get; set; }

		public void EnableSymbology(SymbologyConfigurator.Symbologies symbology, bool enable)
		{
			Enum property;
			if (Properties.TryGetValue(symbology, out property))
				DecodeAssembly.Properties[property] = enable ? 1 : 0;
		}

		public void Disconnect()
		{
			ScanKey = ScanKeys.None;
		}
	}

	public class ImagerDevice
	{
		public bool Aimer { get; private set; }
		public bool Illumination { get; private set; }

		public void AimerOn(bool on) { Aimer = on; }
		public void IlluminationOn(bool on) { Illumination = on; }
		public void SetVibration(int milliseconds) { }
	}

	public class SymbologyConfigurator : IDisposable
	{
		public enum Symbologies { CodaBar, Code11, Code128, Code32, Code39, Code93, GS1_128, EAN13, EAN8, IATA25, Int25, MSI, Plessey, Telepen, UPCA, UPCE0, RSS, PDF417, DataMatrix }
		[Flags] public enum BitMasks { Active = 1, Length1 = 2, Length2 = 4 }
		[Flags] public enum SymbologyFlags { None = 0, Enable = 1, AttemptToDecodeAsShort = 2 }
		public enum SetupTypes { Temporary, Default }

		private static readonly Dictionary<Symbologies, SymbologyFlags> Stored = new Dictionary<Symbologies, SymbologyFlags>();
		private readonly Symbologies symbology;

		public SymbologyConfigurator(Symbologies symbology)
		{
			this.symbology = symbology;
		}

		public BitMasks Mask { get; set; }
		public SymbologyFlags Flags { get; set; }

		public void ReadConfig(SetupTypes setupType)
		{
			SymbologyFlags flags;
			Flags = Stored.TryGetValue(symbology, out flags) ? flags : SymbologyFlags.None;
		}

		public void WriteConfig()
		{
			Stored[symbology] = Flags;
		}

		public void Dispose() { }
	}
}
