// Заглушка SDK Terminal.API (терминалы Pegaso: декодер DcdAPI, параметры Param, UnitAPI).
// Устройства нет: параметры декодера хранятся в памяти, сканирований не происходит.
using System;
using System.Collections.Generic;

namespace Terminal.API
{
	public enum CodeId
	{
		Unknown, Code39, Standard25, Industrial25, Interleaved25, Codabar, Code93, Code128, UpcA, UpcE, Ean13, Ean8,
		Upca2_Addons, Upca5_Addons, Upce2_Addons, Upce5_Addons, Msi, Rss14, RssLimited, RssExpanded, Composite,
		Qrcode, Datamatrix, Aztec, Maxicode, Pdf417
	}

	public enum UnitModel
	{
		Unknown, Gryphon_I, Gryphon_I_GFS, Gryphon_D, Gryphon_70key, Xp1, Xp1_101key, Xp1_70key_10line, Xp1_44key_5line,
		Falcon, Falcon2, Bt400, Joyce, Halo, Ls70, Ls95, MemorX, MemorX_FlatScreen, RfTerm, Sapphire
	}

	public enum DcdDeviceCap { Scanner }
	public enum DcdRequestType { Barcode }
	public enum DcdInputType { Wedge, Event }
	public enum DcdTriggerId { Trigger1, Trigger2, TriggerDecode0, TriggerDecode1, TriggerDecode2 }
	public enum DispBacklight { Off, On }

	public class DcdEventArgs : EventArgs
	{
		public int RequestID;
	}

	public delegate void DcdScanned(object sender, DcdEventArgs e);

	public class DcdHandle : IDisposable
	{
		public DcdHandle(DcdDeviceCap cap)
		{
			Cap = cap;
		}

		public DcdDeviceCap Cap { get; private set; }

		public string ReadString(int requestId, ref CodeId codeId)
		{
			throw new InvalidOperationException("Нет считанных данных для запроса " + requestId);
		}

		public void Dispose() { }
	}

	public class DcdEvent : IDisposable
	{
		public DcdEvent(DcdHandle handle, DcdRequestType requestType)
		{
			Handle = handle;
			RequestType = requestType;
		}

		public DcdHandle Handle { get; private set; }
		public DcdRequestType RequestType { get; private set; }
		public bool IsListening { get; private set; }

		public event DcdScanned Scanned;

		public void StartScanListener() { IsListening = true; }
		public void StopScanListener() { IsListening = false; }
		public void Dispose() { IsListening = false; }
	}

	public static class DcdAPI
	{
		private static readonly Dictionary<int, int> Params = new Dictionary<int, int>();
		private static readonly Dictionary<DcdTriggerId, DcdInputType> Triggers = new Dictionary<DcdTriggerId, DcdInputType>();
		private static DcdInputType wedge = DcdInputType.Wedge;

		public static void SetParam(int code, int value) { Params[code] = value; }

		public static int GetParam(int code)
		{
			int value;
			return Params.TryGetValue(code, out value) ? value : 0;
		}

		public static void SetTriggerType(DcdTriggerId trigger, DcdInputType input) { Triggers[trigger] = input; }

		public static void SetWedge(DcdInputType input, bool save) { wedge = input; }
	}

	public static class Param
	{
		public const int CODE39_ENABLE = 1;
		public const int I25_ENABLE = 2;
		public const int S25_ENABLE = 3;
		public const int CODE128_ENABLE = 4;
		public const int MSI_ENABLE = 5;
		public const int CODE93_ENABLE = 6;
		public const int CODABAR_ENABLE = 7;
		public const int UPCA_ENABLE = 8;
		public const int UPCE0_ENABLE = 9;
		public const int EAN13_ENABLE = 10;
		public const int EAN8_ENABLE = 11;
		public const int RSS14_ENABLE = 12;
		public const int RSS_LIMIT_ENABLE = 13;
		public const int RSS_EXP_ENABLE = 14;
		public const int QRCODE_ENABLE = 15;
		public const int DATAMATRIX_ENABLE = 16;
		public const int AZTEC_ENABLE = 17;
		public const int MAXICODE_ENABLE = 18;
		public const int PDF417_ENABLE = 19;

		private const int SEND_CODE_ID = 100;
		private const int EAN13_SEND_CHECK = 101;
		private const int EAN13_SEND_SYS = 102;
		private const int UPCA_SEND_CHECK = 103;
		private const int UPCA_SEND_SYS = 104;
		private const int UPCA_TO_EAN13 = 105;
		private const int BEEPER_VOLUME = 106;

		public static void SetSendCodeId(int value) { DcdAPI.SetParam(SEND_CODE_ID, value); }
		public static void SetEAN13SendCheck(int value) { DcdAPI.SetParam(EAN13_SEND_CHECK, value); }
		public static int GetEAN13SendCheck() { return DcdAPI.GetParam(EAN13_SEND_CHECK); }
		public static void SetEAN13SendSys(int value) { DcdAPI.SetParam(EAN13_SEND_SYS, value); }
		public static int GetEAN13SendSys() { return DcdAPI.GetParam(EAN13_SEND_SYS); }
		public static void SetUPCASendCheck(int value) { DcdAPI.SetParam(UPCA_SEND_CHECK, value); }
		public static int GetUPCASendCheck() { return DcdAPI.GetParam(UPCA_SEND_CHECK); }
		public static void SetUPCASendSys(int value) { DcdAPI.SetParam(UPCA_SEND_SYS, value); }
		public static int GetUPCASendSys() { return DcdAPI.GetParam(UPCA_SEND_SYS); }
		public static void SetUPCAToEAN13(int value) { DcdAPI.SetParam(UPCA_TO_EAN13, value); }
		public static int GetUPCAToEAN13() { return DcdAPI.GetParam(UPCA_TO_EAN13); }
		public static void SetBeeperVolume(int value) { DcdAPI.SetParam(BEEPER_VOLUME, value); }
	}

	public static class UnitAPI
	{
		public static DispBacklight Backlight { get; private set; }

		public static UnitModel UnitGetModel() { return UnitModel.Unknown; }

		public static void DispBkltEnable(DispBacklight state) { Backlight = state; }
	}
}
