/*
 * Drives the built-in barcode reader of a CipherLab 9300CE terminal through native calls into
 * ReaderDll_9300CE.dll and 9300CE_SYS.dll, and exposes it as a single ReaderBase instance.
 * TestIfTerminalIsSupported detects the terminal by reading its system info block and caches the
 * serial number from it. Initialize hooks a registered window message and starts the reader; after
 * that, each decode message makes RetrieveBarcode pull the text and type code from the driver and
 * pass them to the shared barcode processor. Scan mode, symbology switches and good-read sound go
 * through native functions that take a selector (114 to read, 119 to write) and a ref int for the
 * one setting involved. Most native return codes pass through CheckError, which turns negative
 * codes into exceptions, and Terminate halts the reader so that Initialize can run again.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using BraroLin.Common.ActiveSync;
namespace BraroLin.Barcode.CipherLab9300CE
{
	/// <summary>
	/// The constructor is private and the static field mobjInstance creates the only instance, so
	/// all state below is shared by every caller of Instance.
	/// </summary>
	internal class CPT9300CE : ReaderBase
	{
		private CPT9300CE()
		{
			// The symbology collection keeps a reference to this reader and calls back into it on
			// every Enabled read or write.
			mobjSymbologies = new ImpSymbologies9300CE(this);
		}
		internal static CPT9300CE Instance
		{
			get { return mobjInstance; }
		}

		public override bool TestIfTerminalIsSupported()
		{
			// Once Initialize has succeeded the check is skipped, and _serialNumber is only filled
			// on the path below.
			if (bolInitialized) return true;
			try
			{
				// A missing system DLL means another terminal model, so false is returned before
				// any call into that DLL.
				if (!File.Exists("\\Windows\\9300CE_SYS.dll")) return false;
				SYSINFO si;
				si = new SYSINFO();
				// GetSysInfo fills the 320-byte SYSINFO block; a negative code makes CheckError
				// throw, and the catch turns that into false, as it does any other exception,
				// including a failed DLL load.
				CheckError("GetSerialNumber", GetSysInfo(ref si));
				_serialNumber = Util.GetStringFromBytes(si.SerialNum);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public override TerminalManufacturer Manufacturer { get { return TerminalManufacturer.CipherLab; } }
		public override TerminalModel Model { get { return TerminalModel.CipherLab9300CE; } }

		public override void Initialize(BraroLin.Barcode.ReaderType readerType)
		{
			// Repeat calls after success do nothing; if any step below throws, the flag stays
			// false and the next call runs every step again.
			if (bolInitialized) return;
			// Zero means the message id has not been registered yet; the id survives Terminate, so
			// it is registered once for the instance.
			if (WM_DECODEDATA == 0)
				WM_DECODEDATA = Subclassing.RegisterWindowMessage("WM_DECODEDATA");
			// OnMessage is attached to the decode message before the reader is started and the
			// trigger enabled.
			Subclassing.InitializeSubclass();
			Subclassing.RegisterHook(WM_DECODEDATA, OnMessage);
			CheckError("InitReader", InitReader());
			// The private ReaderType enum selects the barcode engine (value 7) as the active
			// device.
			CheckError("SetActiveDevice", SetActiveDevice(ReaderType.Barcode));
			EnableTrigger(true);
			bolInitialized = true;
		}

		/// <summary>
		/// Runs for each decode message and ignores the message arguments, because the barcode text
		/// and type are pulled from the driver by RetrieveBarcode. If RetrieveBarcode throws, the
		/// exception leaves this hook and no processing is started; otherwise zero goes back to the
		/// window procedure.
		/// </summary>
		private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
		{
			string barcode;
			Symbology symbology;
			RetrieveBarcode(out barcode, out symbology);
			BarcodeReader.BarcodeProcessor.BeginProcessBarcode(barcode, symbology);
			return IntPtr.Zero;
		}

		public override void Terminate()
		{
			// HaltReader runs before the flag is cleared, so if it fails CheckError throws and the
			// reader still counts as initialized.
			if (!bolInitialized) return;
			int ret = HaltReader(ReaderType.Barcode);
			CheckError("HaltReader", ret);
			bolInitialized = false;
		}

		/// <summary>
		/// Only negative codes are errors; zero and positive values, such as the byte count from
		/// GetDecodeData, pass through. For -122 the message carries the name
		/// E_READER_SET_PARAM_FAILED, while a code with no enum member, such as -5, gets the
		/// fallback text instead of a name.
		/// </summary>
		private void CheckError(string FunctionName, int ReturnCode)
		{
			if (ReturnCode < 0)
			{
				string err;
				if (Enum.IsDefined(typeof(ErrorCode), ReturnCode)) err = ((ErrorCode)ReturnCode).ToString();
				else err = "неизвестная ошибка";
				string msg = string.Format("Ошибка работы со сканером штрихкодов: функция {0} вернула код ошибки {1} ({2})", FunctionName, ReturnCode, err);
				throw new Exception(msg);
			}
		}

		internal void RetrieveBarcode(out string Barcode, out Symbology Sym)
		{
			// GetDecodeData returns either the number of bytes written into this 4096-byte buffer
			// or a negative code that CheckError turns into an exception.
			byte[] buf = new byte[4096];
			int ret = GetDecodeData(buf, buf.Length);
			CheckError("GetDecodeData", ret);
			// A zero count gives an empty string without calling GetStringFromBytes.
			if (ret <= 0) Barcode = string.Empty; else Barcode = Util.GetStringFromBytes(buf, ret);
			ret = GetDecodeType();
			CheckError("GetDecodeType", ret);
			// Type codes are mapped by value. For example, 0x4E falls in the 0x4D to 0x4F group
			// and becomes EAN8. Both 0x42 and 0x68 become Code32, and UPC_E comes from 0x4A to
			// 0x4C as well as 0x61 to 0x63. A code with no case, such as 0x46, becomes Unknown.
			switch (ret)
			{
				case 0x41:
					Sym = Symbology.Code39;
					break;
				case 0x42:
					Sym = Symbology.Code32;
					break;
				case 0x43:
					Sym = Symbology.FrenchPharmacode;
					break;
				case 0x44:
					Sym = Symbology.Standard25;
					break;
				case 0x45:
					Sym = Symbology.Interleaved25;
					break;
				case 0x47:
					Sym = Symbology.Codabar;
					break;
				case 0x48:
					Sym = Symbology.Code93;
					break;
				case 0x49:
					Sym = Symbology.Code128;
					break;
				case 0x4A:
				case 0x4B:
				case 0x4C:
					Sym = Symbology.UPC_E;
					break;
				case 0x4D:
				case 0x4E:
				case 0x4F:
					Sym = Symbology.EAN8;
					break;
				case 0x50:
				case 0x51:
				case 0x52:
					Sym = Symbology.EAN13;
					break;
				case 0x53:
					Sym = Symbology.MSI;
					break;
				case 0x54:
					Sym = Symbology.Plessey;
					break;
				case 0x55:
					Sym = Symbology.EAN128;
					break;
				case 0x5A:
					Sym = Symbology.Telepen;
					break;
				case 0x5B:
					Sym = Symbology.RSS14;
					break;
				case 0x5C:
					Sym = Symbology.RSSLimited;
					break;
				case 0x5D:
					Sym = Symbology.RSSExpanded;
					break;
				case 0x5E:
				case 0x5F:
				case 0x60:
					Sym = Symbology.UPC_A;
					break;
				case 0x61:
				case 0x62:
				case 0x63:
					Sym = Symbology.UPC_E;
					break;
				case 0x66:
					Sym = Symbology.BooklandEAN;
					break;
				case 0x68:
					Sym = Symbology.Code32;
					break;
				default:
					Sym = Symbology.Unknown;
					break;
			}
		}

		/// <summary>
		/// Five options are reported as supported; TimeOut is not among them, which matches the
		/// TimeOut property throwing on both get and set.
		/// </summary>
		public override bool Supports(ReaderOptions Option)
		{
			switch (Option)
			{
				case ReaderOptions.SerialNumber:
				case ReaderOptions.ScanMode:
				case ReaderOptions.Vibrate:
				case ReaderOptions.Symbologies:
				case ReaderOptions.Backlight:
					return true;
				default:
					return false;
			}
		}

		public override ScanMode ScanMode
		{
			get
			{
				// Selector 114 makes the driver write the current mode into sm, and only the low
				// byte of that int is converted to ScanMode.
				int sm = (int)ScanMode.Laser;
				CheckError("UserPreferences_1D", UserPreferences_1D(114, ref sm, IntPtr.Zero, IntPtr.Zero));
				return (ScanMode)(byte)sm;
			}
			set
			{
				int sm = (int)value;
				// Only AutoOff (0) through Aiming (8) are accepted; Flash (0x1F) and Async through
				// AlwaysPeriodic (9 to 13) throw NotSupportedException before anything is sent.
				if (sm < (int)ScanMode.AutoOff || sm > (int)ScanMode.Aiming)
					throw new NotSupportedException(string.Format("Режим сканирования {0} не поддерживается.", value.ToString()));
				sm = (int)value;
				// Selector 119 writes the mode held in sm to the driver.
				CheckError("UserPreferences_1D", UserPreferences_1D(119, ref sm, IntPtr.Zero, IntPtr.Zero));
			}
		}

		public override string SerialNumber
		{
			get { return _serialNumber; }
		}

		public override ISymbologies Symbologies
		{
			get { return mobjSymbologies; }
		}

		public override TimeSpan TimeOut
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Reads the state through DoSymbologyEnabling in read mode, where the initial false is
		/// replaced by the driver's flag.
		/// </summary>
		internal bool IsSymbologyEnabled(Symbology symbology)
		{
			bool enable = false;
			DoSymbologyEnabling(true, symbology, ref enable);
			return enable;
		}

		/// <summary>
		/// In write mode DoSymbologyEnabling only reads bEnable and leaves it unchanged.
		/// </summary>
		internal void EnableSymbology(Symbology symbology, bool bEnable)
		{
			DoSymbologyEnabling(false, symbology, ref bEnable);
		}

		/// <summary>
		/// The read argument picks the selector (114 or 119) and the flag sent: 0 when reading, or
		/// 1 or 0 from bEnable when writing. Each case calls the native function that covers the
		/// symbology and uses the overload whose ref argument is in that symbology's slot; for
		/// example, EAN8 uses the first slot of EanJan_1D_SE955 and EAN13 the second. The cases are
		/// the same fifteen symbologies listed in ImpSymbology9300CE.Supported, and any other
		/// value, such as Plessey or Telepen, throws ArgumentException.
		/// </summary>
		internal void DoSymbologyEnabling(bool read, Symbology symbology, ref bool bEnable)
		{
			int rw = read ? 114 : 119;
			int flag = 0;
			if (!read) flag = bEnable ? 1 : 0;
			switch (symbology)
			{
				case Symbology.Code128:
					CheckError("Code128_1D_SE955", Code128_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.Code39:
					CheckError("Code39_1D_SE955", Code39_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.Code93:
					CheckError("Code93_1D_SE955", Code93_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.EAN8:
					CheckError("EanJan_1D_SE955", EanJan_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.EAN13:
					CheckError("EanJan_1D_SE955", EanJan_1D_SE955(rw, IntPtr.Zero, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.UPC_A:
					CheckError("Upc_1D_SE955", Upc_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.EAN128:
					CheckError("Code128_1D_SE955", Code128_1D_SE955(rw, IntPtr.Zero, ref flag, IntPtr.Zero));
					break;
				case Symbology.UPC_E:
					CheckError("Upc_1D_SE955", Upc_1D_SE955(rw, IntPtr.Zero, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.RSS14:
					CheckError("Rss_1D_SE955", Rss_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.RSSLimited:
					CheckError("Rss_1D_SE955", Rss_1D_SE955(rw, IntPtr.Zero, ref flag, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.RSSExpanded:
					CheckError("Rss_1D_SE955", Rss_1D_SE955(rw, IntPtr.Zero, IntPtr.Zero, ref flag, IntPtr.Zero));
					break;
				case Symbology.Interleaved25:
					CheckError("Interleaved2Of5_1D_SE955", Interleaved2Of5_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.Standard25:
					CheckError("Industrial2Of5_1D_SE955", Industrial2Of5_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.Codabar:
					CheckError("Codabar_1D_SE955", Codabar_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				case Symbology.MSI:
					CheckError("Msi_1D_SE955", Msi_1D_SE955(rw, ref flag, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
					break;
				default:
					throw new ArgumentException();
			}
			// The driver's flag is copied back only in read mode, and any non-zero value counts as
			// enabled.
			if (read) bEnable = (flag != 0);
		}

		public override void Vibrate(TimeSpan interval)
		{
			// The vibrator is switched off first, so a zero or negative interval only stops it.
			// Otherwise the interval is rounded up to whole seconds and sent with mode 1; for
			// example, 1.2 s becomes 2 and 0.3 s becomes 1.
			SetVibrator( 0, 0);
			int seconds = (int)Math.Ceiling(interval.TotalSeconds);
			if (seconds > 0) SetVibrator( 1, seconds);
		}

		public override void EnableTrigger(bool enable)
		{
			// A negative return makes CheckError throw; Initialize calls this with true as its
			// last native step.
			int ret = SetTriggerKey(enable);
			CheckError("SetTriggerKey", ret);
		}

		public override GoodReadSoundMode GoodReadSound
		{
			get { return mGoodReadSound; }
			set
			{
				// The field is stored before the native call, so if CheckError throws, the getter
				// already reports the new mode while PlayInternalGoodReadSound keeps its old
				// value.
				mGoodReadSound = value;
				int pmgr;
				// StandardTerminalSound and its aliases (On, Enabled, Normal, Default, Automatic)
				// send 2. Mute and InternalWinBarcodeLibSound both send 0; the latter then sets
				// the library's own sound flag on the next line instead.
				if (mGoodReadSound == GoodReadSoundMode.StandardTerminalSound) pmgr = 2; else pmgr = 0;
				CheckError("NotificationSettings", NotificationSettings(119, ref pmgr, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
				BarcodeReader.PlayInternalGoodReadSound = (mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound);
			}
		}

		public override void SetBacklight(bool isOn)
		{
			SetBacklightST(isOn);
		}

		/// <summary>
		/// Created by the static initializer when the type is first used; Instance returns this
		/// object.
		/// </summary>
		private static CPT9300CE mobjInstance = new CPT9300CE();

		private ImpSymbologies9300CE mobjSymbologies;
		/// <summary>
		/// Registered id of the decode message; it stays 0 until the first Initialize.
		/// </summary>
		private int WM_DECODEDATA;
		private bool bolInitialized;
		/// <summary>
		/// The default only records the mode; nothing is sent to the driver until the GoodReadSound
		/// setter runs.
		/// </summary>
		private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;

		/// <summary>
		/// CheckError uses Enum.IsDefined against these values and puts the matching member name in
		/// its exception text.
		/// </summary>
		private enum ErrorCode
		{
			E_READER_UNKNOWN_ERROR = 0,
			E_READER_NOT_INIT = -101,
			E_READER_INIT_FAILED = -102,
			E_NO_READER_INSTALLED = -103,
			E_READER_BC_RESET_FAILED = -111,
			E_READER_RFID_RESET_FAILED = -112,
			E_READER_RESET_FAILED = -113,
			E_READER_GET_PARAM_FAILED = -121,
			E_READER_SET_PARAM_FAILED = -122,
			E_READER_NO_SPEC_DC_BC = -131,
			E_READER_NO_SPEC_DC_RFID = -132,
			E_READER_NO_SPEC_DC = -133,
			E_SOUND_INVALID_INDEX = -241,
			E_SOUND_INVALID_PATH = -242,
			E_SOUND_PALY_FAILED = -243,
			E_VIBRATOR_INVALID_MODE = -251,
			E_VIBRATOR_INVALID_DURATION = -252,
			E_WRONG_READER_TYPE = -253,
			E_TAG_READ_FAILED = -272,
			E_TAG_VALUE_OVER_RANGE = -273,
			E_TAG_INVALID_LENGTH = -274,
			E_TAG_GET_DATA_FAILED = -275,
			E_TAG_WRITE_FAILED = -276,
			E_TAG_CANNOT_WRITE = -277,
			E_TAG_NO_TAG = -278,
			E_TAG_WRITE_TIMEOUT = -279,
			E_TAG_CANNOT_READ = -280,
			E_TAG_READ_TIMEOUT = -281,
			E_BUFF_IS_TOO_SMALL = -300,
		}

		/// <summary>
		/// Inside this class the name ReaderType means this byte enum rather than
		/// BraroLin.Barcode.ReaderType, which is why Initialize writes out the namespace of its
		/// parameter type.
		/// </summary>
		private enum ReaderType : byte
		{
			Barcode = 7,
			RFID = 32,
			All = 255,
		}

		/// <summary>
		/// Marshalled by value in sequential layout: 32 bytes skipped, 16 serial-number bytes at
		/// offset 32, then 272 more, 320 bytes in all.
		/// </summary>
		private struct SYSINFO
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			private byte[] Padding1;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] SerialNum;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 272)]
			private byte[] Padding2;
		}

		#region CipherLab Lib Imports
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int InitReader();
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int HaltReader(ReaderType ReaderType);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int GetReaderType();
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int SetActiveDevice(ReaderType ReaderType);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int GetSerialNumber([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] szSN, int size);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int SetTriggerKey([MarshalAs(UnmanagedType.Bool)] bool Key);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int GetDecodeData([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] Buffer, int BufferSize);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int GetDecodeType();
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Beeper(int nMode, [In, MarshalAs(UnmanagedType.LPArray)] byte[] szPath);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int SetVibrator(int nMode, int nDuration);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int GetDllVer([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] szSN, int size);
		[DllImport("9300CE_SYS.dll")]
		private static extern int SetBacklightST(bool isOn);
		[DllImport("9300CE_SYS.DLL")]
		private static extern int GetSysInfo(ref SYSINFO pSysInfo);
		/// <summary>
		/// Overloads of one native entry point differ only in which argument is a ref int.
		/// DoSymbologyEnabling picks the overload for the setting it reads or writes and passes
		/// IntPtr.Zero for every other argument.
		/// </summary>
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int EanJan_1D_SE955(int rw, ref int enableEanJan8, IntPtr enableEanJan13, IntPtr enableBooklandEan, IntPtr enableAddons, IntPtr addonsRedundancy, IntPtr enableEanJan8Extended, IntPtr uccCouponExtendedCode, IntPtr upcEanSecurityLevel);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int EanJan_1D_SE955(int rw, IntPtr enableEanJan8, ref int enableEanJan13, IntPtr enableBooklandEan, IntPtr enableAddons, IntPtr addonsRedundancy, IntPtr enableEanJan8Extended, IntPtr uccCouponExtendedCode, IntPtr upcEanSecurityLevel);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Code128_1D_SE955(int rw, ref int enable, IntPtr enableGS1_128, IntPtr enableISBT128);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Code128_1D_SE955(int rw, IntPtr enable, ref int enableGS1_128, IntPtr enableISBT128);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Upc_1D_SE955(int rw, ref int enableUpcA, IntPtr enableUpcE, IntPtr enableUpcE1, IntPtr enableAddons, IntPtr addonsRedundancy, IntPtr transmitUpcACheckDigit, IntPtr transmitUpcECheckDigit, IntPtr transmitUpcE1CheckDigit, IntPtr preambleUpcA, IntPtr preambleUpcE, IntPtr preambleUpcE1, IntPtr convertUpcEToA, IntPtr convertUpcE1ToA, IntPtr uccCouponExtendedCode, IntPtr upcEanSecurityLevel);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Upc_1D_SE955(int rw, IntPtr enableUpcA, ref int enableUpcE, IntPtr enableUpcE1, IntPtr enableAddons, IntPtr addonsRedundancy, IntPtr transmitUpcACheckDigit, IntPtr transmitUpcECheckDigit, IntPtr transmitUpcE1CheckDigit, IntPtr preambleUpcA, IntPtr preambleUpcE, IntPtr preambleUpcE1, IntPtr convertUpcEToA, IntPtr convertUpcE1ToA, IntPtr uccCouponExtendedCode, IntPtr upcEanSecurityLevel);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Code39_1D_SE955(int rw, ref int enable, IntPtr enableTrioptic, IntPtr convertToCode32, IntPtr prefixCode32, IntPtr checkDigitVerification, IntPtr transmitCheckDigit, IntPtr fullASCII, IntPtr length1, IntPtr length2);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Code93_1D_SE955(int rw, ref int enable, IntPtr length1, IntPtr length2);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Interleaved2Of5_1D_SE955(int rw, ref int enable, IntPtr length1, IntPtr length2, IntPtr checkDigitVerification, IntPtr transmitCheckDigit, IntPtr convertToEan13);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Industrial2Of5_1D_SE955(int rw, ref int enable, IntPtr length1, IntPtr length2);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Codabar_1D_SE955(int rw, ref int enable, IntPtr length1, IntPtr length2, IntPtr enableCLSIEditing, IntPtr enableNOTISEditing);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Msi_1D_SE955(int rw, ref int enable, IntPtr length1, IntPtr length2, IntPtr checkDigitVerification, IntPtr transmitCheckDigit, IntPtr checkDigitAlgorithm);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Rss_1D_SE955(int rw, ref int enableRss14, IntPtr enableRssLimited, IntPtr enableRssExpanded, IntPtr convertToUpcEan);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Rss_1D_SE955(int rw, IntPtr enableRss14, ref int enableRssLimited, IntPtr enableRssExpanded, IntPtr convertToUpcEan);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int Rss_1D_SE955(int rw, IntPtr enableRss14, IntPtr enableRssLimited, ref int enableRssExpanded, IntPtr convertToUpcEan);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int NotificationSettings(int rw, ref int goodRead, IntPtr enableVibrator, IntPtr vibrationTime, IntPtr ledDuration, IntPtr buzzerDuration, IntPtr buzzerFreq);
		/// <summary>
		/// UserPreferences_1D likewise has one overload per ref slot; the ScanMode property uses
		/// this first one.
		/// </summary>
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int UserPreferences_1D(int rw, ref int scanMode, IntPtr readRedundancy, IntPtr timeout);
		[DllImport("ReaderDll_9300CE.dll")]
		private static extern int UserPreferences_1D(int rw, IntPtr scanMode, IntPtr readRedundancy, ref int timeout);
		#endregion

		#region KernelDLL Imports
		[DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError=true)]
		private static extern int KernelIoControl_DeviceID(uint dwIoControlCode, IntPtr InData, int InDataSize, ref DEVICE_ID OutData, int nOutDataSize, ref int lpBytesReturned);
		private const uint FILE_DEVICE_HAL = 0x101;
		private const uint METHOD_BUFFERED = 0;
		private const uint FILE_ANY_ACCESS = 0;
		private const uint IOCTL_HAL_GET_DEVICEID = (((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED));
		private struct DEVICE_ID
		{
			// Size of this structure.
			public int dwSize;
			// For non-removable device or 0xffffffff.
			public int dwPresetIDOffset;
			public int dwPresetIDBytes;
			// Device platform ID from SDCard's manufacturer.
			public int dwPlatformIDOffset;
			public int dwPlatformIDBytes;
			// Output device ID
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
			public byte[] Data;
		}
		/// <summary>
		/// Filled only by TestIfTerminalIsSupported and returned as is by SerialNumber.
		/// </summary>
		private string _serialNumber;
		#endregion
	}
}
