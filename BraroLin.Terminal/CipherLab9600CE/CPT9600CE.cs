/*
 * Drives the CipherLab 9600CE scanner through P/Invoke into the vendor reader and system DLLs,
 * exposed as one shared instance. Initialize checks for the reader DLL, hooks the registered
 * decode window message, starts the reader and rewrites its settings. After that, each decode
 * message reaches OnMessage, which pulls data and type through RetrieveBarcode and passes them to
 * the barcode processor. Every setting property does a read-modify-write of the whole ReaderParam
 * struct through ReaderSettings, so the struct layouts at the end must match the native memory
 * layout byte for byte. Native return codes go through CheckError, which turns any negative code
 * into an exception.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.CipherLab9600CE
{
	/// <summary>
	/// Класс CPT9600CE представляет интерфейс к терминалу CipherLab 9600CE.
	/// Синглетон.
	/// </summary>
	internal class CPT9600CE : ReaderBase
	{
		/// <summary>
		/// Created once in the constructor with a back-reference to this instance; the Symbologies
		/// property hands out this same object.
		/// </summary>
		private ImpSymbologies9600CE mobjSymbologies;
		/// <summary>
		/// Registered message number for decode notifications; zero means it has not been looked up
		/// yet, so Initialize registers it only once per process.
		/// </summary>
		private int WM_DECODEDATA;
		/// <summary>
		/// Set only after every step of Initialize succeeds and cleared only after HaltReader
		/// passes CheckError; it guards Initialize and Terminate and short-circuits
		/// TestIfTerminalIsSupported.
		/// </summary>
		private bool bolInitialized;
		/// <summary>
		/// Filled by TestIfTerminalIsSupported from SYSINFO; stays null until a GetSysInfo call
		/// returns 0.
		/// </summary>
		private string mstrSerialNumber;

		/// <summary>
		/// The code treats negative returns from the reader functions as errors named in ErrorCode,
		/// and zero or more as success; callers route results through CheckError.
		/// </summary>
		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "InitReader")]
		private static extern int InitReader();

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "HaltReader")]
		private static extern int HaltReader(ReaderType ReaderType);

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "GetReaderType")]
		private static extern int GetReaderType();

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "SetActiveDevice")]
		private static extern int SetActiveDevice(ReaderType ReaderType);

		/// <summary>
		/// Fills a SYSINFO struct passed by ref; only a return of 0 is treated as success.
		/// </summary>
		[DllImport("9600CE_SYS.DLL", EntryPoint = "GetSysInfo")]
		private static extern int GetSysInfo(ref SYSINFO pSysInfo);

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "SetTriggerKey")]
		private static extern int SetTriggerKey([MarshalAs(UnmanagedType.Bool)] bool Key);

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "GetReaderSettings")]
		private static extern int GetReaderSettings(ref ReaderParam Param);

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "SetReaderSettings")]
		private static extern int SetReaderSettings(ref ReaderParam Param);

		/// <summary>
		/// SizeParamIndex = 1 tells the marshaler that BufferSize gives the array length.
		/// </summary>
		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "GetDecodeData")]
		private static extern int GetDecodeData([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] Buffer, int BufferSize);

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "GetDecodeType")]
		private static extern int GetDecodeType();

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "Beeper")]
		private static extern int Beeper(int nMode, [In, MarshalAs(UnmanagedType.LPArray)] byte[] szPath);

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "SetVibrator")]
		private static extern int SetVibrator(int nMode, int nDuration);

		[DllImport("ReaderDll_9600CE.dll", EntryPoint = "GetDllVer")]
		private static extern int GetDllVer([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] szSN, int size);

		/// <summary>
		/// The backlight and LED calls come from the system DLL rather than the reader DLL, and
		/// their callers do not check the return values.
		/// </summary>
		[DllImport("9600CE_SYS.dll", EntryPoint = "SetBacklightST")]
		private static extern int SetBacklightST([MarshalAs(UnmanagedType.I1)] bool isOn);

		[DllImport("9600CE_SYS.dll", EntryPoint = "SetLEDLight")]
		private static extern int SetLEDLight([MarshalAs(UnmanagedType.I4)] LEDLight Color, [MarshalAs(UnmanagedType.I1)] bool bONOFF);

		/// <summary>
		/// Created when the type is first used; the private constructor keeps this the only
		/// instance.
		/// </summary>
		private static CPT9600CE mobjInstance = new CPT9600CE();

		/// <summary>
		/// Инициализация всех переменных объекта.
		/// </summary>
		private CPT9600CE()
		{
			mobjSymbologies = new ImpSymbologies9600CE(this);
		}

		/// <summary>
		/// Получение ссылки на единственный экземпляр класса.
		/// </summary>
		/// <value></value>
		internal static CPT9600CE Instance
		{
			get { return mobjInstance; }
		}

		/// <summary>
		/// Decides support by probing the device. An initialized reader counts as supported;
		/// otherwise the system DLL must exist in \Windows, and GetSysInfo must return 0 with a
		/// non-empty serial number. Any exception, including a failed DLL load, yields false.
		/// </summary>
		public override bool TestIfTerminalIsSupported()
		{
			if (bolInitialized) { return true; }
			try 
			{
				if (System.IO.File.Exists("\\Windows\\9600CE_SYS.DLL"))
                {
					// Получение серийного номера терминала
					SYSINFO sinf = new SYSINFO();
					int RetVal = GetSysInfo(ref sinf);
					if (RetVal == 0) { mstrSerialNumber = Util.GetStringFromBytes(sinf.SerialNum); }
					// If GetSysInfo fails on this call, a serial number stored by an earlier
					// successful call still makes this return true.
					return !string.IsNullOrEmpty(mstrSerialNumber);
                }
            }
			catch { return false; }
			return false;
		}

		public override TerminalManufacturer Manufacturer 
		{
			get { return TerminalManufacturer.CipherLab; }
		}
		
		public override TerminalModel Model 
		{
			get { return TerminalModel.CipherLab9600CE; }
		}

		/// <summary>
		/// The parameter is the outer BraroLin.Barcode.ReaderType, because the nested private enum
		/// of the same name hides it inside this class. The hook is registered before InitReader,
		/// and bolInitialized is set only at the end, so an exception at any step leaves the object
		/// uninitialized. A later call then repeats every step, including the hook registration.
		/// </summary>
		public override void Initialize(BraroLin.Barcode.ReaderType readerType)
		{
			if (bolInitialized) { return; }
			// Проверка наличия файла ReaderDll_9600CE.dll в директории приложения
			string CurrentApplicationPath = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
			CurrentApplicationPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(CurrentApplicationPath), "ReaderDll_9600CE.dll");
			if (!System.IO.File.Exists(CurrentApplicationPath))
            {
                throw new System.IO.FileNotFoundException("Файл ReaderDll_9600CE.dll не найден.");
            }

			// Регистрация перехвата сообщения декодирования

			// Ищем номер сообщения WM_DECODEDATA
			if (WM_DECODEDATA == 0) { WM_DECODEDATA = Subclassing.RegisterWindowMessage("WM_DECODEDATA"); }
			// Подготовка перехвата сообщения
			Subclassing.InitializeSubclass();
			// Регистрация перехвата 
			Subclassing.RegisterHook(WM_DECODEDATA, new WindowProcDelegate(OnMessage));

			// инициализация сканера штрихкодов
			int RetVal = InitReader();
			CheckError("InitReader", RetVal);
			// выбор активного устройства
			RetVal = SetActiveDevice(ReaderType.Barcode);
			CheckError("SetActiveDevice", RetVal);
			// активация кнопки триггера сканера
			EnableTrigger(true);

			// чтение настроек
			ReaderParam rp = new ReaderParam();
			// Settings are read first, so that only the fields changed below differ from the
			// driver's current values when the block is written back.
			RetVal = GetReaderSettings(ref rp);
			CheckError("GetReaderSettings", RetVal);
			// запрет на передачу данных
			rp.gsSendDecodeData = false;
			// Initialize writes 3 here, a value the GoodReadSound setter never writes; that setter
			// uses only 2 or 0.
			rp.gsGoodRead = 3;
			// Whole seconds, matching the TimeOut property: 3 here reads back as 00:00:03.
			rp.bcBC.gsTimeOut = 3;
			RetVal = SetReaderSettings(ref rp);
			CheckError("SetReaderSettings", RetVal);
			// пометка об успешной инициализации
			bolInitialized = true;
		}

		/// <summary>
		/// Window-procedure hook for WM_DECODEDATA. The message parameters are not used; barcode
		/// and type are fetched from the driver instead, and the hook always returns IntPtr.Zero.
		/// </summary>
		private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
		{
			string strBarcode;
			Symbology Sym;
			RetrieveBarcode(out strBarcode, out Sym);
			BarcodeReader.BarcodeProcessor.BeginProcessBarcode(strBarcode, Sym);
			return IntPtr.Zero;
		}

		/// <summary>
		/// HaltReader runs before the flag is cleared, so if CheckError throws, the flag stays set
		/// and a later Terminate calls HaltReader again.
		/// </summary>
		public override void Terminate()
		{
			if (!bolInitialized) { return; }
			// Информация об освобождении интерфейса сканера
			int RetVal = HaltReader(ReaderType.Barcode);
			CheckError("HaltReader", RetVal);
			bolInitialized = false;
		}

		/// <summary>
		/// Zero and positive codes pass, and any negative code throws, including the warning code
		/// -51. Example: -101 gives a message naming E_READER_NOT_INIT, while -999 is not in
		/// ErrorCode and gets the generic description.
		/// </summary>
		private void CheckError(string FunctionName, int ReturnCode)
		{
			if (ReturnCode >= 0) { return; }
			// Получение описания кода ошибки
			string strDescription;
			if (Enum.IsDefined(typeof(ErrorCode), ReturnCode)) { strDescription = ((ErrorCode)ReturnCode).ToString(); }
			else { strDescription = "неизвестная ошибка"; }
			// Генерация исключения
			string strMessage = string.Format("Ошибка работы со сканером штрихкодов: функция {0} вернула код ошибки {1} ({2})", FunctionName, ReturnCode, strDescription);
			throw (new Exception(strMessage));
		}

		/// <summary>
		/// Called from OnMessage after a decode notification. The 4096-byte buffer bounds the
		/// decoded length, and the return value is used as the byte count, so 0 yields an empty
		/// string.
		/// </summary>
		internal void RetrieveBarcode(out string Barcode, out Symbology Sym)
		{
			// Получить декодированную последовательность
			byte[] BarcodeBuffer = new byte[4096];
			int RetVal = GetDecodeData(BarcodeBuffer, BarcodeBuffer.Length);
			CheckError("GetDecodeData", RetVal);
			if (RetVal > 0) { Barcode = Util.GetStringFromBytes(BarcodeBuffer, RetVal); }
			else { Barcode = string.Empty; }
			// Получить код декодируемой последовательности
			RetVal = GetDecodeType();
			CheckError("GetDecodeType", RetVal);
			// Several native codes map to one symbology: three codes each for EAN8, EAN13 and
			// UPC_A, six codes in two ranges for UPC_E, and two for Code32. BooklandEAN can be
			// reported here, although IsSymbologyEnabled and EnableSymbology reject it. Any code
			// not listed gives Unknown.
			switch (RetVal)
			{
				case 0x41: Sym = Symbology.Code39; break;
				case 0x42: Sym = Symbology.Code32; break;
				case 0x43: Sym = Symbology.FrenchPharmacode; break;
				case 0x44: Sym = Symbology.Standard25; break;
				case 0x45: Sym = Symbology.Interleaved25; break;
				case 0x47: Sym = Symbology.Codabar; break;
				case 0x48: Sym = Symbology.Code93; break;
				case 0x49: Sym = Symbology.Code128; break;
				case 0x4A:
				case 0x4B:
				case 0x4C: Sym = Symbology.UPC_E; break;
				case 0x4D:
				case 0x4E:
				case 0x4F: Sym = Symbology.EAN8; break;
				case 0x50:
				case 0x51:
				case 0x52: Sym = Symbology.EAN13; break;
				case 0x53: Sym = Symbology.MSI; break;
				case 0x54: Sym = Symbology.Plessey; break;
				case 0x55: Sym = Symbology.EAN128; break;
				case 0x5A: Sym = Symbology.Telepen; break;
				case 0x5B: Sym = Symbology.RSS14; break;
				case 0x5C: Sym = Symbology.RSSLimited; break;
				case 0x5D: Sym = Symbology.RSSExpanded; break;
				case 0x5E:
				case 0x5F:
				case 0x60: Sym = Symbology.UPC_A; break;
				case 0x61:
				case 0x62:
				case 0x63: Sym = Symbology.UPC_E; break;
				case 0x66: Sym = Symbology.BooklandEAN; break;
				case 0x68: Sym = Symbology.Code32; break;
				default: Sym = Symbology.Unknown; break;
			}
		}

		/// <summary>
		/// Логическое значение, указывающее, поддерживает устройство данную опцию
		/// </summary>
		/// <param name="Option">Опция</param>
		/// <returns></returns>
		public override bool Supports(ReaderOptions Option)
		{
			// Seven options return true; every other option returns false.
			switch (Option)
			{
				case ReaderOptions.SerialNumber:
				case ReaderOptions.ScanMode:
				case ReaderOptions.Vibrate:
				case ReaderOptions.Symbologies:
				case ReaderOptions.TimeOut:
				case ReaderOptions.Led:
				case ReaderOptions.Backlight:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Текущие настройки сканера штрихкодов.
		/// </summary>
		/// <value></value>
		/// <returns>Структура типа ReaderParam</returns>
		private ReaderParam ReaderSettings
		{
			get
			{
				ReaderParam rp = new ReaderParam();
				int RetVal = GetReaderSettings(ref rp);
				CheckError("GetReaderSettings", RetVal);
				return rp;
			}
			set
			{
				// Copied into a local because a property's value cannot be passed by ref.
				ReaderParam newSettings = value;
				int RetVal = SetReaderSettings(ref newSettings);
				CheckError("SetReaderSettings", RetVal);
			}
		}

		public override ScanMode ScanMode
		{
			get
			{
				ReaderParam Settings = this.ReaderSettings;
				// Read live from the driver on every access; nothing is cached.
				return Settings.bcBC.gsScanMode;
			}
			set
			{
				if ((byte)value < 0 && (byte)value > 8)
				{
					throw new System.NotSupportedException(string.Format("Режим сканирования {0} не поддерживается.", value.ToString()));
				}
				ReaderParam newSettings = ReaderSettings;
				newSettings.bcBC.gsScanMode = value;
				ReaderSettings = newSettings;
			}
		}

		public override string SerialNumber
		{
			get { return mstrSerialNumber; }
		}

		public override ISymbologies Symbologies
		{
			get { return mobjSymbologies; }
		}

		public override TimeSpan TimeOut
		{
			get
			{
				ReaderParam Settings = this.ReaderSettings;
				// Stored in the driver as a single byte of whole seconds.
				return TimeSpan.FromSeconds(Settings.bcBC.gsTimeOut);
			}
			set
			{
				ReaderParam newSettings = this.ReaderSettings;
				// Fractions are truncated and values above 255 are clamped: 2.7 s stores 2, and 10
				// minutes stores 255.
				newSettings.bcBC.gsTimeOut = (byte)Math.Min(value.TotalSeconds, 255);
				ReaderSettings = newSettings;
			}
		}

		/// <summary>
		/// Reads the driver settings on each call. EAN13 and UPC_A share the bcEAN13 flag, so both
		/// report the same state. Symbologies outside this switch, such as BooklandEAN or Unknown,
		/// throw ArgumentException.
		/// </summary>
		internal bool IsSymbologyEnabled(Symbology Sym)
		{
			ReaderParam rp = ReaderSettings;
			switch (Sym)
			{
				case Symbology.Code128: return rp.bcBC.bcCode128.Enabled != 0;
				case Symbology.Code39: return rp.bcBC.bcCode39.Enabled != 0;
				case Symbology.Code93: return rp.bcBC.bcCode93.Enabled != 0;
				case Symbology.EAN8: return rp.bcBC.bcEAN8.Enabled != 0;
				case Symbology.EAN13:
				case Symbology.UPC_A: return rp.bcBC.bcEAN13.Enabled != 0;
				case Symbology.EAN128: return rp.bcBC.bcEAN128.Enabled != 0;
				case Symbology.UPC_E: return rp.bcBC.bcUPCE.Enabled != 0;
				case Symbology.RSS14: return rp.bcBC.bcRSS14.Enabled != 0;
				case Symbology.RSSLimited: return rp.bcBC.bcRSS14Lim.Enabled != 0;
				case Symbology.RSSExpanded: return rp.bcBC.bcRSS14Exp.Enabled != 0;
				// Code32 is held in the bcItPharma block.
				case Symbology.Code32: return rp.bcBC.bcItPharma.Enabled != 0;
				case Symbology.FrenchPharmacode: return rp.bcBC.bcFrPharma.Enabled != 0;
				case Symbology.Telepen: return rp.bcBC.bcTelepen.Enabled != 0;
				case Symbology.Interleaved25: return rp.bcBC.bcInter25.Enabled != 0;
				case Symbology.Standard25: return rp.bcBC.bcIndust25.Enabled != 0;
				case Symbology.Codabar: return rp.bcBC.bcCodabar.Enabled != 0;
				case Symbology.MSI: return rp.bcBC.bcMSI.Enabled != 0;
				case Symbology.Plessey: return rp.bcBC.bcPlessey.Enabled != 0;
				default: throw (new ArgumentException());
			}
		}

		/// <summary>
		/// Reads the current settings, sets one Enabled byte to 1 or 0 and writes the whole struct
		/// back. Because bcEAN13 is shared, enabling UPC_A also enables EAN13, and the reverse. An
		/// unmatched symbology throws before anything is written.
		/// </summary>
		internal void EnableSymbology(Symbology Sym, bool bEnable)
		{
			ReaderParam rp = ReaderSettings;
			unchecked
			{
				byte bState = (bEnable) ? (byte)1 : (byte)0;
				switch (Sym)
				{
					case Symbology.Code128: rp.bcBC.bcCode128.Enabled = bState; break;
					case Symbology.Code39: rp.bcBC.bcCode39.Enabled = bState; break;
					case Symbology.Code93: rp.bcBC.bcCode93.Enabled = bState; break;
					case Symbology.EAN8: rp.bcBC.bcEAN8.Enabled = bState; break;
					case Symbology.EAN13:
					case Symbology.UPC_A: rp.bcBC.bcEAN13.Enabled = bState; break;
					case Symbology.EAN128: rp.bcBC.bcEAN128.Enabled = bState; break;
					case Symbology.UPC_E: rp.bcBC.bcUPCE.Enabled = bState; break;
					case Symbology.RSS14: rp.bcBC.bcRSS14.Enabled = bState; break;
					case Symbology.RSSLimited: rp.bcBC.bcRSS14Lim.Enabled = bState; break;
					case Symbology.RSSExpanded: rp.bcBC.bcRSS14Exp.Enabled = bState; break;
					case Symbology.Code32: rp.bcBC.bcItPharma.Enabled = bState; break;
					case Symbology.FrenchPharmacode: rp.bcBC.bcFrPharma.Enabled = bState; break;
					case Symbology.Telepen: rp.bcBC.bcTelepen.Enabled = bState; break;
					case Symbology.Interleaved25: rp.bcBC.bcInter25.Enabled = bState; break;
					case Symbology.Standard25: rp.bcBC.bcIndust25.Enabled = bState; break;
					case Symbology.Codabar: rp.bcBC.bcCodabar.Enabled = bState; break;
					case Symbology.MSI: rp.bcBC.bcMSI.Enabled = bState; break;
					case Symbology.Plessey: rp.bcBC.bcPlessey.Enabled = bState; break;
					default: throw (new ArgumentException());
				}
			}
			ReaderSettings = rp;
		}


		/// <summary>
		/// Включает вибрацию устройства сроком на interval.
		/// </summary>
		/// <param name="interval">Интервал вибрации</param>
		public override void Vibrate(TimeSpan interval)
		{
			// Отключить предыдущую вибрацию
			SetVibrator(0, 0);
			int duration = (int)Math.Ceiling(interval.TotalSeconds);
			if (duration > 0) { SetVibrator(1, duration); }
		}

		/// <summary>
		/// Also called by Initialize after the active device is selected; a negative return throws.
		/// </summary>
		public override void EnableTrigger(bool enable)
		{
			int RetVal = SetTriggerKey(enable);
			CheckError("SetTriggerKey", RetVal);
		}

		/// <summary>
		/// Kept only in this field. The getter never reads the driver, so it reports the default
		/// until the setter runs, even after Initialize has written gsGoodRead.
		/// </summary>
		private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;
		public override GoodReadSoundMode GoodReadSound
		{
			get
			{
				return mGoodReadSound;
			}
			// Any mode other than StandardTerminalSound sets gsGoodRead to 0. Only
			// InternalWinBarcodeLibSound turns on the library's own sound, so any other
			// non-standard mode leaves both sounds off.
			set
			{
				mGoodReadSound = value;
				ReaderParam rp = ReaderSettings;
				// включить в зависимости от значения
				if (mGoodReadSound == GoodReadSoundMode.StandardTerminalSound) { rp.gsGoodRead = 2; }
				else { rp.gsGoodRead = 0; }
				ReaderSettings = rp;
				// Отменить стандартный звук, вместо которого будет проигран стандартный из WinBarcodeLib
				BarcodeReader.PlayInternalGoodReadSound = mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound;
			}
		}

		public override void SetLed(bool isOn)
		{
			// Drives only the green LED.
			SetLEDLight(LEDLight.Green, isOn);
		}

		public override void SetBacklight(bool isOn)
		{
			SetBacklightST(isOn);
		}

		/// <summary>
		/// Native per-symbology block inside ReaderParam. Fields are laid out in declaration order,
		/// so their order and the size of every nested struct must match the driver's layout. U1
		/// marshaling keeps each enum and bool to one byte, and Reserve pads the tail with 19
		/// bytes.
		/// </summary>
		private struct BARCODE
		{
			public CODE39 bcCode39;
			public ITPHARMA bcItPharma;
			public FRPHARMA bcFrPharma;
			public INDUST25 bcIndust25;
			public INTER25 bcInter25;
			/// <summary>
			/// No Symbology value maps to bcMatrix25 in the switches, but it must stay here so the
			/// fields after it keep their offsets.
			/// </summary>
			public MATRIX25 bcMatrix25;
			public CODABAR bcCodabar;
			public MSI bcMSI;
			public PLESSEY bcPlessey;
			public UPCE bcUPCE;
			public EAN8 bcEAN8;
			public EAN13 bcEAN13;
			public TELEPEN bcTelepen;
			public RSS14 bcRSS14;
			public RSS14LIM bcRSS14Lim;
			public RSS14EXP bcRSS14Exp;
			public CODE93 bcCode93;
			public CODE128 bcCode128;
			public EAN128 bcEAN128;
			[MarshalAs(UnmanagedType.U1)]
			public ScanMode gsScanMode;
			/// <summary>
			/// Whole seconds from 0 to 255, read and written by TimeOut.
			/// </summary>
			public byte gsTimeOut;
			[MarshalAs(UnmanagedType.U1)]
			public ReadRedundancy gsReadRedundancy;
			[MarshalAs(UnmanagedType.U1)]
			public bool gsNegativeBC;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 19)]
			private byte[] Reserve;
		}

		/// <summary>
		/// Each option in these blocks is one byte; the enable switches write Enabled as 1 or 0.
		/// </summary>
		public struct CODABAR
		{
			public byte Enabled;
			public byte SelStartStop;
		}

		public struct CODE128
		{
			public byte Enabled;
		}

		public struct CODE39
		{
			public byte Enabled;
			public byte SendStartStop;
			public byte VerifyCheck;
			public byte SendChecksum;
			public byte FullASCII;
		}

		public struct CODE93
		{
			public byte Enabled;
		}

		/// <summary>
		/// One-byte value stored in CtrlDCtype at the start of ReaderParam.
		/// </summary>
		private enum DCType : byte
		{
			OneDim = 1,
			OneDimLong = 2,
			TwoDim = 4,
			RFID = 32,
		}

		public struct EAN128
		{
			public byte Enabled;
			public byte SendCodeID;
		}

		public struct EAN13
		{
			public byte Enabled;
			public byte ISBNConversion;
			public byte ISSNConversion;
			public byte SendChecksum;
			public byte UseAddon2;
			public byte UseAddon5;
			public byte SendUPCAsysNumber;
			public byte SendUPCAchecksum;
			public byte ConvUPCAtoEAN13;
		}

		public struct EAN8
		{
			public byte Enabled;
			public byte SendChecksum;
			public byte UseAddon2;
			public byte UseAddon5;
			public byte ConvertToEAN13;
		}

		/// <summary>
		/// Used only to label negative return codes in CheckError's message. A code missing here
		/// still throws, but with a generic description.
		/// </summary>
		private enum ErrorCode : int
		{
			W_READER_ALREADY_INIT = -51,
			E_READER_NOT_INIT = -101,
			E_READER_INIT_FAILED = -102,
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

		public struct FRPHARMA
		{
			public byte Enabled;
			public byte SendChecksum;
		}

		public struct INDUST25
		{
			public byte Enabled;
			public byte SelStartStop;
			public byte VerifyCheck;
			public byte SendChecksum;
			public byte LenFormat;
			public byte LenParam1;
			public byte LenParam2;
		}

		public struct INTER25
		{
			public byte Enabled;
			public byte SelStartStop;
			public byte VerifyCheck;
			public byte SendChecksum;
			public byte LenFormat;
			public byte LenParam1;
			public byte LenParam2;
		}

		public struct ITPHARMA
		{
			public byte Enabled;
			public byte SendChecksum;
		}

		/// <summary>
		/// Marshaled to SetLEDLight as a 4-byte int.
		/// </summary>
		private enum LEDLight : int
		{
			Red = 1,
			Green = 2,
		}

		public struct MATRIX25
		{
			public byte Enabled;
			public byte SelStartStop;
			public byte VerifyCheck;
			public byte SendChecksum;
			public byte LenFormat;
			public byte LenParam1;
			public byte LenParam2;
		}

		public struct MSI
		{
			public byte Enabled;
			public byte SelVerifyChecksum;
			public byte SelSendCheckSum;
			public byte LenFormat;
			public byte LenParam1;
			public byte LenParam2;
		}

		public struct PLESSEY
		{
			public byte Enabled;
			public byte ConvertToUK;
			public byte SendChecksum;
		}

		public struct RSS14
		{
			public byte Enabled;
			public byte SendChecksum;
			public byte SendAppID;
			public byte SendCodeID;
		}

		public struct RSS14EXP
		{
			public byte Enabled;
			public byte SendCodeID;
		}

		public struct RSS14LIM
		{
			public byte Enabled;
			public byte SendChecksum;
			public byte SendAppID;
			public byte SendCodeID;
		}

		private enum ReadRedundancy : byte
		{
			No = 0,
			One = 1,
			Two = 2,
			Three = 3,
		}

		/// <summary>
		/// The whole settings block exchanged by GetReaderSettings and SetReaderSettings; it is
		/// passed by ref and filled in by the driver. Padding1 and Reserve hold bytes this code
		/// never touches, but they must keep these sizes so that later fields land at the driver's
		/// offsets.
		/// </summary>
		private struct ReaderParam
		{
			[MarshalAs(UnmanagedType.U1)]
			public DCType CtrlDCtype;
			public BARCODE bcBC;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 240)]
			private byte[] Padding1;
			[MarshalAs(UnmanagedType.U1)]
			public ReaderType gsActiveDC;
			public byte gsGoodRead;
			public byte gsWarningBeep;
			[MarshalAs(UnmanagedType.U1)]
			public bool gsEnaVibrator;
			public byte gsVibraDuration;
			[MarshalAs(UnmanagedType.U1)]
			public bool gsSendDecodeData;
			public byte gsAutoEnterWay;
			public byte gsAutoEnterChar;
			/// <summary>
			/// Fixed 11-byte prefix and suffix buffers, marshaled by value inside the struct.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
			public byte[] gsPrefixCode;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
			public byte[] gsSuffixCode;
			[MarshalAs(UnmanagedType.U1)]
			public bool gsShowCodeType;
			[MarshalAs(UnmanagedType.U1)]
			public bool gsShowCodeLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
			private byte[] Reserve;
		}

		/// <summary>
		/// One-byte device selector. Barcode is passed to SetActiveDevice and HaltReader.
		/// </summary>
		private enum ReaderType : byte
		{
			Barcode = 7,
			RFID = 32,
			All = 255,
		}

		/// <summary>
		/// Only the 16-byte serial number is read. It sits after 32 bytes of padding, and the
		/// struct spans 320 bytes in total (32 + 16 + 272).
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

		public struct TELEPEN
		{
			public byte Enabled;
			public byte Format;
		}

		public struct UPCE
		{
			public byte Enabled;
			public byte ConvertToUPCA;
			public byte SendSysNumber;
			public byte SendChecksum;
			public byte UseAddon2;
			public byte UseAddon5;
		}
	}
}
