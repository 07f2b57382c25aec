// Заглушка SDK HHP.DataCollection / HHP.PDTDevice (Dolphin 7850); собранная с HONEYWELL она же
// заглушка Honeywell.DataCollection / Honeywell.PDTDevice (Dolphin 6100). Декодер без устройства:
// настройки символик хранятся в памяти, событий считывания нет.
using System;
using System.Collections.Generic;

#if HONEYWELL
namespace Honeywell.DataCollection.Decoding
#else
namespace HHP.DataCollection.Decoding
#endif
{
	public enum SymID { Codabar, Code11, Code128, Code32, Code39, Code93, EAN13, EAN8, IATA2of5, Int2of5, MSI, Plessey, Telepen, UPCA, UPCE0, UPCE1, RSS, QRCode, DataMatrix }
	public enum Result { Success, NoDecode }
	public enum ScanLightsMode { OnAlways, OffAlways }
	public enum TriggerKeyEnum { None, Left, Right, Both }
	public enum AudioDevice { Mute, Speaker }
	public enum SetupType { Current, Default }
	[Flags] public enum BitMask { None = 0, Flags = 1, Lengths = 2, All = 3 }
	[Flags] public enum SymFlags { None = 0, Enabled = 1, CheckTransmit = 2, Addenda2Digit = 4, Addenda5Digit = 8, AddendaRequired = 16 }

	public class DecodeResults
	{
		public string pchMessage;
		public string chCodeID;
		public Result rResult;
	}

	public class DecodeBase : IDisposable
	{
		public class DecodeEventArgs : EventArgs
		{
			public DecodeResults DecodeResults;
		}

		public delegate void DecodeEventHandler(object sender, DecodeEventArgs e);
		public event DecodeEventHandler DecodeEvent;

		public bool Connected { get; private set; }

		public void Connect() { Connected = true; }
		public void Disconnect() { Connected = false; }
		public void Dispose() { Disconnect(); }

		public bool IsSymbologyEnabled(SymID symID)
		{
			return (SymbologyConfig.Read(symID) & SymFlags.Enabled) != 0;
		}

		public void EnableSymbology(SymID symID, bool enable)
		{
			SymFlags flags = SymbologyConfig.Read(symID);
			SymbologyConfig.Write(symID, enable ? flags | SymFlags.Enabled : flags & ~SymFlags.Enabled);
		}
	}

	public class SymbologyConfig : IDisposable
	{
		private static readonly Dictionary<SymID, SymFlags> Stored = new Dictionary<SymID, SymFlags>();
		private readonly SymID symID;

		public BitMask mask;
		public SymFlags flags;

		public SymbologyConfig(SymID symID)
		{
			this.symID = symID;
		}

		internal static SymFlags Read(SymID symID)
		{
			SymFlags value;
			return Stored.TryGetValue(symID, out value) ? value : SymFlags.None;
		}

		internal static void Write(SymID symID, SymFlags value)
		{
			Stored[symID] = value;
		}

		public void ReadConfig(SetupType setupType)
		{
			flags = Read(symID);
		}

		public void WriteConfig()
		{
			if ((mask & BitMask.Flags) != 0)
				Write(symID, flags);
		}

		public void Dispose() { }
	}
}

#if HONEYWELL
namespace Honeywell.DataCollection.WinCE.Decoding
{
	using Honeywell.DataCollection.Decoding;
#else
namespace HHP.DataCollection.PDTDecoding
{
	using HHP.DataCollection.Decoding;
#endif

	public class DecodeControl : DecodeBase
	{
		public bool AutoScan { get; set; }
		public bool AutoSounds { get; set; }
		public AudioDevice AudioMode { get; set; }
		public ScanLightsMode LightsMode { get; set; }
		public int ScanTimeout { get; set; }
		public TriggerKeyEnum TriggerKey { get; set; }
	}
}

#if HONEYWELL
namespace Honeywell.PDTDevice
#else
namespace HHP.PDTDevice
#endif
{
	public static class UtilMethods
	{
		public enum LedSelect { Led1, Led2 }
		public enum LedFlags { Off = 0, On = 1, Led_Off = Off, Led_On = On }

		private static readonly Dictionary<LedSelect, LedFlags> Leds = new Dictionary<LedSelect, LedFlags>();

		public static void SetLedStatus(LedSelect led, LedFlags flags)
		{
			Leds[led] = flags;
		}
	}
}
