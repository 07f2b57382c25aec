/*
 * Drives the scanner of a Unitech handheld through its vendor library USI.dll and the SysIOAPI.dll
 * system calls, behind the ReaderBase contract. TestIfTerminalIsSupported checks the library and
 * reads the platform name and serial from a HAL device-ID request; Model, Supports and the serial
 * decoding all depend on the platform string stored there. Initialize registers a private window
 * message with USI on a subclassed window, and every scan then arrives as that message: OnMessage
 * pulls the data through RetrieveBarcode and hands it to the shared barcode processor. Scan mode,
 * timeout and per-symbology switches are read and written as single-byte Hamster properties, each
 * call blocking for up to five seconds. Two static tables translate driver type codes to Symbology
 * and Symbology to Hamster command bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using BraroLin.Terminal.Hardware;
using log4net;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Unitech
{
	/// <summary>
	/// Singleton: the constructor is private, so callers reach the one object through Instance, and
	/// all initialization state lives in its fields.
	/// </summary>
	internal class Unitech : ReaderBase
	{
		/// <summary>
		/// Arrives in wParam of the registered message. Numbering starts at 1 and runs on, so
		/// SM_DATAREADY is 5; OnMessage acts on SM_DATAREADY alone.
		/// </summary>
		private enum ScannerMessage : uint
		{
			SM_ERROR_SYS = 1,
			SM_ERROR,
			SM_EVENT,
			SM_REPLY,
			SM_DATAREADY,
			SM_ACK,
			SM_NAK,
			SM_NOREAD,
			SM_RETRY
		}

		// Error codes available from USI_GetError()
		private enum ErrorCodes : uint
		{
			SERR_INVALID_HWND = 100,
			SERR_INVALID_MSGID,
			SERR_OPEN_SCANNER = 110,
			SERR_CHECKSUM = 120,
			SERR_DATALOST,
			SERR_BUFFEROVERFLOW,
		}

		/// <summary>
		/// Type code returned by USI_GetData. The _2SUPPS and _5SUPPS members OR 0x40 or 0x80 into
		/// their base code, e.g. BCT_EAN_13_5SUPPS = 0x0B | 0x80 = 0x8B, and the static constructor
		/// maps each such variant to its base Symbology.
		/// </summary>
		private enum BCT : UInt32
		{
			/* 1D barcodes */
			BCT_CODE_39 = 0x01,
			BCT_CODABAR = 0x02,
			BCT_CODE_128 = 0x03,
			BCT_DISCRETE_2OF5 = 0x04,
			BCT_IATA_2OF5 = 0x05,
			BCT_INTERLEAVED_2OF5 = 0x06,
			BCT_CODE_93 = 0x07,
			BCT_UPC_A = 0x08,
			BCT_UPC_A_2SUPPS = BCT_UPC_A | 0x40,
			BCT_UPC_A_5SUPPS = BCT_UPC_A | 0x80,
			BCT_UPC_E0 = 0x09,
			BCT_UPC_E0_2SUPPS = BCT_UPC_E0 | 0x40,
			BCT_UPC_E0_5SUPPS = BCT_UPC_E0 | 0x80,
			BCT_EAN_8 = 0x0A,
			BCT_EAN_8_2SUPPS = BCT_EAN_8 | 0x40,
			BCT_EAN_8_5SUPPS = BCT_EAN_8 | 0x80,
			BCT_EAN_13 = 0x0B,
			BCT_EAN_13_2SUPPS = BCT_EAN_13 | 0x40,
			BCT_EAN_13_5SUPPS = BCT_EAN_13 | 0x80,
			BCT_MSI_PLESSEY = 0x0E,
			BCT_EAN_128 = 0x0F,
			BCT_UPC_E1 = 0x10,
			BCT_UPC_E1_2SUPPS = BCT_UPC_E1 | 0x40,
			BCT_UPC_E1_5SUPPS = BCT_UPC_E1 | 0x80,
			BCT_TRIOPTIC_CODE_39 = 0x15,
			BCT_BOOKLAND_EAN = 0x16,
			BCT_COUPON_CODE = 0x17,
			/* 2D barcodes */
			BCT_PDF417 = 0x11,
			/* Other symbologies */
			BCT_STANDARD_2OF5 = 0x10A,
			BCT_MSI = 0x10B,
			BCT_CODE_32 = 0x10D,
			BCT_DELTA_CODE = 0x10E,
			BCT_LABEL_CODE = 0x10F,
			BCT_PLESSEY_CODE = 0x110,
			BCT_CODE_11_TELPEN = 0x111,
			BCT_TOSHIBA_CODE = 0x112,
		}

		/// <summary>
		/// Output buffer for IOCTL_HAL_GET_DEVICEID: five ints (20 bytes) followed by a 512-byte
		/// inline array. The offset fields count from the start of the struct, which is why
		/// DeviceID_DataOffset is subtracted before indexing Data.
		/// </summary>
		private struct DEVICE_ID
		{
			public int dwSize;
			public int dwPresetIDOffset;
			public int dwPresetIDBytes;
			public int dwPlatformIDOffset;
			public int dwPlatformIDBytes;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
			public byte[] Data;
		}

		private const byte OP_SETNEW = 0;
		private const byte OP_SETDEFAULT = 1;
		private const byte OP_READCURRENT = 2;
		private const byte OP_SPECIAL = 3;

		/// <summary>
		/// Size of the header before Data: 5 ints × 4 bytes = 20.
		/// </summary>
		private const int DeviceID_DataOffset = 20;

		private const uint FILE_DEVICE_HAL = 0x00000101;
		private const uint METHOD_BUFFERED = 0;
		private const uint FILE_ANY_ACCESS = 0;
		/// <summary>
		/// Built in the CTL_CODE layout: (0x101 &lt;&lt; 16) | (21 &lt;&lt; 2) | 0 = 0x01010000 |
		/// 0x54 = 0x01010054.
		/// </summary>
		private const uint IOCTL_HAL_GET_DEVICEID =
			(FILE_DEVICE_HAL << 16) | (FILE_ANY_ACCESS << 14) | (21 << 2) | METHOD_BUFFERED;

		#region USI wrapper methods
		[DllImport("USI.dll")]
		private static extern int USI_Register(IntPtr hWnd, int MsgID);
		[DllImport("USI.dll")]
		private static extern void USI_Unregister();
		[DllImport("USI.dll")]
		private static extern int USI_Reset();
		[DllImport("USI.dll")]
		private static extern int USI_GetError();
		/// <summary>
		/// SizeParamIndex = 1 tells the marshaller that blen gives the length of the char buffer.
		/// </summary>
		[DllImport("USI.dll")]
		private static extern int USI_GetErrorInfo(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] buff, uint blen);
		[DllImport("USI.dll")]
		private static extern uint USI_GetLastSysError(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] buff, uint blen);
		[DllImport("USI.dll")]
		private static extern void USI_GetVersion(ref uint major, ref uint minor,
			[MarshalAs(UnmanagedType.LPArray)] char[] build);
		[DllImport("USI.dll")]
		private static extern uint USI_GetScannerID();
		[DllImport("USI.dll")]
		private static extern int USI_GetData(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buff, int blen, ref uint type);
		[DllImport("USI.dll")]
		private static extern int USI_GetDataLength();
		[DllImport("USI.dll")]
		private static extern void USI_ResetData();
		[DllImport("USI.dll")]
		private static extern void USI_ReadOK();
		[DllImport("USI.dll")]
		private static extern int USI_WaitForSendEchoTO(uint timeout, ref int ack);
		[DllImport("USI.dll")]
		private static extern int USI_GetBarcodeName(uint type, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buff, uint blen);
		[DllImport("USI.dll")]
		private static extern int USI_EnableScan(int enable);
		[DllImport("USI.dll")]
		private static extern int USI_Sleep();
		[DllImport("USI.dll")]
		private static extern int USI_SaveCurrentSettings();
		[DllImport("USI.dll", CharSet = CharSet.Unicode)]
		private static extern int USI_SaveSettingsToFile([In] String filename);
		[DllImport("USI.dll", CharSet = CharSet.Unicode)]
		private static extern int USI_LoadSettingsFromFile(
			[In] String filename, int formulaOnly);
		[DllImport("USI.dll")]
		private static extern int USI_StartAutoScan(uint interval);
		[DllImport("USI.dll")]
		private static extern void USI_StopAutoScan();
		[DllImport("USI.dll")]
		private static extern int USI_IsAutoScanning();

		[DllImport("USI.dll")]
		private static extern IntPtr S2K_IsLoaded();
		[DllImport("USI.dll")]
		private static extern int S2K_IsEnabled();
		[DllImport("USI.dll")]
		private static extern int S2K_Load(int load, uint timeout);
		[DllImport("USI.dll")]
		private static extern int S2K_Enable(int enable, uint timeout);

		/// <summary>
		/// Hardware switches for the trigger, vibration motor, good-read LED and backlight;
		/// BacklightOn is internal so other classes in the assembly can call it.
		/// </summary>
		[DllImport("SysIOAPI.dll")]
		private static extern void EnableScannerTrigger(int fOn);

		[DllImport("SysIOAPI.dll")]
		private static extern void VibrationOn(int fOn);

		[DllImport("SysIOAPI.dll")]
		private static extern void GoodReadLEDOn(bool fOn);

		[DllImport("SysIOAPI.dll")]
		internal static extern void BacklightOn(bool fOn);

		[DllImport("SysIOAPI.dll")]
		private static extern void PowerOnColorLCD(bool fOn);

		/// <summary>
		/// The Get and Set forms back GetHamsterPropertyValue and SetHamsterPropertyValue, where a
		/// return of 0 is treated as failure.
		/// </summary>
		[DllImport("USI.dll")]
		private static extern int HAM_SendCommand(byte hilen, byte lolen, byte cmd, byte op, byte set);
		[DllImport("USI.dll")]
		private static extern int HAM_SendCommand1(byte cmd);
		[DllImport("USI.dll")]
		private static extern int HAM_SendCommand_Set(ushort len, byte cmd, byte op, byte set, UInt32 timeout);
		[DllImport("USI.dll")]
		private static extern int HAM_SendCommand_Get(ushort len, byte cmd, byte op, ref byte get, UInt32 timeout);

		/// <summary>
		/// KernelIoControl bound with a typed ref DEVICE_ID output; TestIfTerminalIsSupported
		/// treats a nonzero result as success.
		/// </summary>
		[DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
		private static extern int KernelIoControl_DeviceID(uint dwIoControlCode, IntPtr InData, int InDataSize,
			ref DEVICE_ID OutData, int nOutDataSize, ref int lpBytesReturned);
		#endregion

		private log4net.ILog _log = log4net.LogManager.GetLogger("BraroLin.Barcode.Unitech");
		/// <summary>
		/// Static field initializers run in textual order, so this instance is built before the two
		/// dictionaries below exist; the constructor must not touch them.
		/// </summary>
		private static Unitech mobjInstance = new Unitech();
        private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;
		private String mstrSerialNumber;
		private String mstrPlatform;
		/// <summary>
		/// Zero until the first Initialize; it is never reset, so the message and its hook are
		/// registered only once even across Terminate/Initialize cycles.
		/// </summary>
		private int WM_UNITECHMESSAGE;
		private ImpSymbologiesPA600 mobjSymbologies;
		/// <summary>
		/// One-shot timer that ends the current vibration; replaced on each Vibrate call.
		/// </summary>
		private System.Threading.Timer tmrStopVibration;
		private static Dictionary<BCT, Symbology> mdicBCTToSymbology = new Dictionary<BCT, Symbology>();
		private static Dictionary<Symbology, Byte> mdicSymbologyToCommand = new Dictionary<Symbology, Byte>();
		/// <summary>
		/// Set by Initialize and cleared by Terminate; TestIfTerminalIsSupported also returns true
		/// early while it is set.
		/// </summary>
		private Boolean mbolInitialized = false;

		private Unitech()
		{
			mobjSymbologies = new ImpSymbologiesPA600(this);
		}

		internal static Unitech Instance
		{
			get
			{
				return mobjInstance;
			}
		}

		#region Properties

		/// <summary>
		/// Succeeds once the library file exists and reports a nonzero version; the device-ID step
		/// only fills mstrPlatform and mstrSerialNumber and never turns the answer into false.
		/// </summary>
		public override Boolean TestIfTerminalIsSupported()
		{
			if (mbolInitialized == true)
				return true;

			// Проверяем наличие файла
			if (File.Exists("\\Windows\\USI.dll") == false)
				return false;

			// Запрашиваем версию библиотеки
			try
			{
				UInt32 uiMajor = 0, uiMinor = 0;
				char[] chrBuild = new char[128];
				USI_GetVersion(ref uiMajor, ref uiMinor, chrBuild);
				// A version of 0.0 counts as unsupported, and any exception from the native call
				// (missing DLL or entry point) also yields false.
				if (uiMajor == 0 && uiMinor == 0)
					return false;
			}
			catch
			{
				return false;
			}

			// Запрашиваем ИД устройства
			String strSerialNumber = String.Empty;
			try
			{
				DEVICE_ID dev = new DEVICE_ID();
				// 20 + 512 = 532 bytes, passed both as the declared size and as the output buffer
				// size.
				dev.dwSize = Marshal.SizeOf(dev);
				int bytesReturned = 0;
				if (KernelIoControl_DeviceID(
					IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, ref dev, dev.dwSize, ref bytesReturned) != 0)
				{
					Encoding enc = Encoding.Default;
					// A zero second byte of the preset ID is taken as UTF-16 text, e.g. 'A' stored
					// as 41 00; the platform name is always decoded as UTF-16.
					if (dev.Data[dev.dwPresetIDOffset - DeviceID_DataOffset + 1] == 0)
						enc = Encoding.Unicode;
					mstrPlatform = Encoding.Unicode.GetString(dev.Data,
						dev.dwPlatformIDOffset - DeviceID_DataOffset, dev.dwPlatformIDBytes);
					mstrPlatform = Util.TrimZero(mstrPlatform);
					// Model reads mstrPlatform, so the platform must be assigned before these
					// branches run.
					if (Model == TerminalModel.UnitechPA500)
					{
						// На этом устройстве серийный номер закодирован
						byte[] bytPresetID = new byte[dev.dwPresetIDBytes];
						Array.Copy(dev.Data, dev.dwPresetIDOffset - DeviceID_DataOffset,
							bytPresetID, 0, dev.dwPresetIDBytes);
						strSerialNumber = DecodePA500Serial(bytPresetID);
					}
					else if (Model == TerminalModel.UnitechHT660e)
					{
						// If every odd byte of the preset ID is zero the bytes are stepped by 2,
						// keeping only the low bytes; a trailing zero byte is dropped. Example: 12
						// 00 AB 00 gives step 2, last taken byte AB is nonzero, indices 0 and 2
						// give "12AB"; 12 34 00 gives step 1, trailing 00 dropped, giving "1234".
						int iCount = dev.dwPresetIDBytes;
						Boolean bIsEveryOtherIsZero = true;
						for (int i = 1; i < iCount; i += 2)
						{
							bIsEveryOtherIsZero &= dev.Data[dev.dwPresetIDOffset
								- DeviceID_DataOffset + i] == 0;
						}
						int iStep = bIsEveryOtherIsZero ? 2 : 1;
						if (dev.Data[dev.dwPresetIDOffset - DeviceID_DataOffset
							+ iCount - iStep] == 0)
						{
							iCount -= iStep;
						}
						String[] strArr = new String[iCount];
						for (int i = 0; i < iCount; i += iStep)
						{
							strArr[i / iStep] = dev.Data[dev.dwPresetIDOffset
								- DeviceID_DataOffset + i].ToString("X2");
						}
						// When stepping by 2 only the lower half of strArr is filled; String.Join
						// renders the null entries as empty strings.
						strSerialNumber = String.Join(null, strArr);
					}
					else
					{
						strSerialNumber = enc.GetString(dev.Data,
							dev.dwPresetIDOffset - DeviceID_DataOffset, dev.dwPresetIDBytes);
						strSerialNumber = Util.TrimZero(strSerialNumber);
						if (!String.IsNullOrEmpty(strSerialNumber))
						{
							// На этих устройствах возвращается полное значение ИД,
							// включая контрольную сумму. Оставляем первые 16 символов.
							if (Model == TerminalModel.UnitechPA968II
								|| Model == TerminalModel.UnitechPA690)
							{
								strSerialNumber = strSerialNumber.Substring(0,
									Math.Min(strSerialNumber.Length, 16));
							}
						}
					}
				}
			}
			catch
			{
			}
			// If the ioctl fails, or throws before the platform is read, mstrPlatform stays null
			// and Model reports Unknown, and the serial stays empty; the exception is swallowed
			// above.
			mstrSerialNumber = strSerialNumber;

			return true;
		}

		/// <summary>
		/// Worked example: bytes 12 40 30 → 0x12 has a nonzero low nibble and prints "12"; 0x40 has
		/// low nibble 0, shifts to 0x4 and prints "4"; 0x30 stops the loop → "124". {0:X} does not
		/// pad, so bytes below 0x10 yield one digit.
		/// </summary>
		private String DecodePA500Serial(Byte[] bytPresetID)
		{
			// На этом устройстве обычный алгоритм кодирования не пашет.
			// Алгоритм примерно такой: если младшие четыре бита байта равны нулю, сдвигаем байт на 4 бита, 
			// затем форматируем каждый байт как шестнадцатеричное.
			// Символ '0' (0х30 = 48) означает конец ИД.
			Int32 dwLength = bytPresetID.Length;
			StringBuilder sbId = new StringBuilder(dwLength * 2);
			for (int i = 0; i < dwLength; i++)
			{
				Byte value = bytPresetID[i];
				if (value == '0')
					break;
				if ((value % 16) == '\0')
					value >>= 4;
				sbId.AppendFormat(CultureInfo.CurrentCulture, "{0:X}", value);
			}
			return sbId.ToString();
		}

		#endregion

		#region ITerminal Members

		public override TerminalManufacturer Manufacturer
		{
			get
			{
				return TerminalManufacturer.Unitech;
			}
		}

		/// <summary>
		/// Recomputed on every read from the platform string, by exact case-sensitive match; a null
		/// or unlisted string gives Unknown.
		/// </summary>
		public override TerminalModel Model
		{
			get
			{ 
				switch (mstrPlatform)
				{
					case "PA600":
						return TerminalModel.UnitechPA600;
					case "PA962":
						return TerminalModel.UnitechPA962;
					case "HT660":
						return TerminalModel.UnitechHT660;
					case "HT660e":
						return TerminalModel.UnitechHT660e;
					case "PA500":
						return TerminalModel.UnitechPA500;
					case "HT680":
						return TerminalModel.UnitechHT680;
					case "PA690":
						return TerminalModel.UnitechPA690;
					case "PA968II":
						return TerminalModel.UnitechPA968II;
				}
				return TerminalModel.Unknown;
			}
		}

		/// <summary>
		/// Calling it again while initialized does nothing. It must run on the UI thread, because
		/// _invokeForm is created here and PowerTracker_PowerOn later posts work to that form's
		/// thread.
		/// </summary>
		public override void Initialize(ReaderType readerType)
		{
			if (mbolInitialized == true)
				return;

			// S2K is switched off when enabled, with 3000 passed as its timeout, before this class
			// registers for scan messages.
			if (S2K_IsEnabled() != 0)
				S2K_Enable(0, 3000);

			// Напрягаем сабклассинг для перехвата сообщения USI от библиотеки USI.dll
			Subclassing.InitializeSubclass();

			// Регистрируем сообщение
			if (WM_UNITECHMESSAGE == 0)
			{
				WM_UNITECHMESSAGE = Subclassing.RegisterWindowMessage("UnitechWindowsMessage");
				Subclassing.RegisterHook(WM_UNITECHMESSAGE, OnMessage);
			}
			// A zero result throws while mbolInitialized is still false, so a later Initialize
			// retries the registration; the subclass and hook stay in place.
			int iResult = USI_Register(Subclassing.WindowHandle, WM_UNITECHMESSAGE);
			if (iResult == 0)
				throw new Exception("Ошибка инициализации считывателя штрихкодов "
					+ "(USI_Register вернула 0).");

			// Включаем триггер сканера.
			EnableScannerTrigger(1);

			// Форма нужна для выполнения переинициализации сканера в потоке UI
			// при включении устройства (см. PowerTracker_PowerOn).
			_invokeForm = new Form();
			// The empty Invoke runs on the form's thread, so the form is usable for marshalling
			// before any power-on event arrives.
			_invokeForm.Invoke(new ThreadStart(() => { }));

			// Removing before adding keeps exactly one handler even when Initialize runs again
			// after Terminate.
			PowerTracker.PowerOn -= PowerTracker_PowerOn;
			PowerTracker.PowerOn += PowerTracker_PowerOn;
			PowerTracker.Start(false);

			mbolInitialized = true;
		}

		private Form _invokeForm;

		/// <summary>
		/// Posts to the form's thread and returns at once; the posted work blocks that thread for
		/// about two seconds in total while the reader is restarted through BarcodeReader's static
		/// Terminate/Initialize pair.
		/// </summary>
		private void PowerTracker_PowerOn()
		{
			_invokeForm.BeginInvoke((ThreadStart) delegate
			{
				Thread.Sleep(1500);	// Ждём, пока "проснётся" устройство. Без этого ничего не работает.
				BarcodeReader.TerminateReader();
				Thread.Sleep(500);
				BarcodeReader.InitializeReader();
			});
		}

		/// <summary>
		/// Undoes only the USI registration and the power handler; the trigger state, subclass,
		/// message hook and form stay as Initialize left them.
		/// </summary>
		public override void Terminate()
		{
			if (mbolInitialized == true)
			{
				// Отменяем регистрацию для USI.dll
				USI_Unregister();

                PowerTracker.PowerOn -= PowerTracker_PowerOn;

				mbolInitialized = false;
			}

		}

		#endregion

		/// <summary>
		/// Reads at most 4096 bytes; a length of 0 or less gives an empty string, and trailing
		/// CR/LF characters are removed. Type codes missing from the table, such as BCT_PDF417
		/// (0x11) or BCT_IATA_2OF5, give Symbology.Unknown.
		/// </summary>
		private void RetrieveBarcode(out String Barcode, out Symbology sym)
		{
			// Считываем данные из библиотеки
			byte[] barcode = new byte[4096];
			UInt32 dwType = 0;
			int len = USI_GetData(barcode, barcode.Length, ref dwType);
			String strBarcode = (len > 0) ? Util.GetStringFromBytes(barcode, len) : string.Empty;
			strBarcode = strBarcode.TrimEnd(new Char[] { '\r', '\n' });

			Barcode = strBarcode;

			// Определяем тип ШК
			if (mdicBCTToSymbology.TryGetValue((BCT)dwType, out sym) == false)
			{
				sym = Symbology.Unknown;
			}

			// Сообщаем библиотеке, что сообщение обработано
			if (mGoodReadSound == GoodReadSoundMode.StandardTerminalSound)
                USI_ReadOK();
		}

		/// <summary>
		/// Hook for the registered message. lParam's length is ignored because RetrieveBarcode
		/// takes the length from USI_GetData; every other wParam value is dropped, and the hook
		/// always returns zero.
		/// </summary>
		private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
		{
			/* Доки Юнитеха:
			 * wParam:SM_DATAREADY, lParam:length of data. used to receive data
			 */
			if ((int)wParam == (int)ScannerMessage.SM_DATAREADY)
			{
				string Barcode;
				Symbology sym;
				RetrieveBarcode(out Barcode, out sym);
				BarcodeReader.BarcodeProcessor.BeginProcessBarcode(Barcode, sym);
			}

			return IntPtr.Zero;
		}

		public override Boolean Supports(ReaderOptions Option)
		{
			switch (Option)
			{
				case ReaderOptions.Vibrate:
					// Checked against the raw platform string, so only PA600 reports vibration
					// support.
					return mstrPlatform == "PA600";
				case ReaderOptions.SerialNumber:
				case ReaderOptions.ScanMode:
				case ReaderOptions.Symbologies:
				case ReaderOptions.Led:
				case ReaderOptions.Backlight:
				case ReaderOptions.Config:
					return true;
				case ReaderOptions.TimeOut:
					// The four listed models report no timeout support; PA500, HT680 and any other
					// model, Unknown included, report support.
					switch (Model)
					{
						case TerminalModel.UnitechHT660:
						case TerminalModel.UnitechPA968II:
						case TerminalModel.UnitechHT660e:
						case TerminalModel.UnitechPA690:
							return false;
						case TerminalModel.UnitechPA500:
						case TerminalModel.UnitechHT680:
						default:
							return true;
					}
				default:
					return false;
			}
		}

		#region IReader Members

		public override String SerialNumber
		{
			get 
			{ 
				return mstrSerialNumber;
			}
		}

		#endregion

		/// <summary>
		/// Values 0 to 3 match the byte stored in Hamster property 24. OnePressOneScan is never
		/// written, and when read back it falls to the default and reports Laser.
		/// </summary>
		private enum UsiScanMode
		{
			Trigger, Flash, Multiscan, OnePressOneScan
		}

		public override ScanMode ScanMode
		{
			get
			{
				// The raw byte is cast directly, so any value outside the four members also
				// reports Laser.
				var Mode = (UsiScanMode) GetHamsterPropertyValue(24);
				switch (Mode)
				{
					case UsiScanMode.Trigger:
						return ScanMode.Laser;
					case UsiScanMode.Flash:
						return ScanMode.Flash;
					case UsiScanMode.Multiscan:
						return ScanMode.Alternate;
					default:
						return ScanMode.Laser;
				}
			}
			set
			{
				UsiScanMode UsiMode;
				switch (value)
				{
					case ScanMode.Alternate:
						UsiMode = UsiScanMode.Multiscan;
						break;
					case ScanMode.Laser:
						UsiMode = UsiScanMode.Trigger;
						break;
					case ScanMode.Flash:
						UsiMode = UsiScanMode.Flash;
						break;
					default:
						UsiMode = UsiScanMode.Trigger;
						break;
				}

				// A ScanMode outside the three handled values is written as Trigger (0).
				SetHamsterPropertyValue(24, (Byte)UsiMode);
			}
		}

		public override ISymbologies Symbologies
		{
			get
			{
				return mobjSymbologies;
			}
		}

		/// <summary>
		/// Length 4 and mode 2 select the byte to read; Result starts at 0xFF and is overwritten by
		/// the driver. The call blocks for up to the timeout, and a return of 0 throws.
		/// </summary>
		private Byte GetHamsterPropertyValue(Byte Cmd)
		{
			// 5 * 1000 - пытаемся получить значение в течение 5 секунд (!)
			Byte Result = 0xFF;
			int iReturnValue = HAM_SendCommand_Get(4, Cmd, /*PROPMODE_RAM*/2, ref Result, (UInt32)(5 * 1000));
			if (iReturnValue == 0)
				throw new Exception(string.Format("Сбой Hamster. HAM_SendCommand_Get(0x{0:X}) возвратила 0.", Cmd));

			return Result;
		}

		/// <summary>
		/// Uses operation 0 with the same length and timeout; a return of 0 throws, and nothing is
		/// retried.
		/// </summary>
		private void SetHamsterPropertyValue(Byte Cmd, Byte NewValue)
		{
			// 5 * 1000 - пытаемся установить значение в течение 5 секунд (!)
			int iReturnValue = HAM_SendCommand_Set(4, Cmd, /*PROPOP_SET*/0, NewValue, (UInt32)(5 * 1000));
			if (iReturnValue == 0)
				throw new Exception(string.Format("Сбой Hamster. HAM_SendCommand_Get(0x{0:X}) возвратила 0.", Cmd));
		}

		/// <summary>
		/// MSI and Plessey share command byte 0x5C, so querying or toggling either one affects the
		/// same setting. Telepen has a command byte but no BCT code maps to it, while
		/// BCT_CODE_11_TELPEN maps to Code11.
		/// </summary>
		static Unitech()
		{
			mdicBCTToSymbology[BCT.BCT_BOOKLAND_EAN] = Symbology.BooklandEAN;
			mdicBCTToSymbology[BCT.BCT_CODABAR] = Symbology.Codabar;
			mdicBCTToSymbology[BCT.BCT_CODE_11_TELPEN] = Symbology.Code11;
			mdicBCTToSymbology[BCT.BCT_CODE_128] = Symbology.Code128;
			mdicBCTToSymbology[BCT.BCT_CODE_32] = Symbology.Code32;
			mdicBCTToSymbology[BCT.BCT_CODE_39] = Symbology.Code39;
			mdicBCTToSymbology[BCT.BCT_CODE_93] = Symbology.Code93;
			mdicBCTToSymbology[BCT.BCT_DELTA_CODE] = Symbology.DeltaCode;
			mdicBCTToSymbology[BCT.BCT_EAN_128] = Symbology.EAN128;
			mdicBCTToSymbology[BCT.BCT_EAN_13] = Symbology.EAN13;
			mdicBCTToSymbology[BCT.BCT_EAN_13_2SUPPS] = Symbology.EAN13;
			mdicBCTToSymbology[BCT.BCT_EAN_13_5SUPPS] = Symbology.EAN13;
			mdicBCTToSymbology[BCT.BCT_EAN_8] = Symbology.EAN8;
			mdicBCTToSymbology[BCT.BCT_EAN_8_2SUPPS] = Symbology.EAN8;
			mdicBCTToSymbology[BCT.BCT_EAN_8_5SUPPS] = Symbology.EAN8;
			mdicBCTToSymbology[BCT.BCT_INTERLEAVED_2OF5] = Symbology.Interleaved25;
			mdicBCTToSymbology[BCT.BCT_LABEL_CODE] = Symbology.LabelCode;
			mdicBCTToSymbology[BCT.BCT_MSI] = Symbology.MSI;
			mdicBCTToSymbology[BCT.BCT_MSI_PLESSEY] = Symbology.MSI;
			mdicBCTToSymbology[BCT.BCT_STANDARD_2OF5] = Symbology.Standard25;
			mdicBCTToSymbology[BCT.BCT_UPC_A] = Symbology.UPC_A;
			mdicBCTToSymbology[BCT.BCT_UPC_A_2SUPPS] = Symbology.UPC_A;
			mdicBCTToSymbology[BCT.BCT_UPC_A_5SUPPS] = Symbology.UPC_A;
			mdicBCTToSymbology[BCT.BCT_UPC_E0] = Symbology.UPC_E;
			mdicBCTToSymbology[BCT.BCT_UPC_E0_2SUPPS] = Symbology.UPC_E;
			mdicBCTToSymbology[BCT.BCT_UPC_E0_5SUPPS] = Symbology.UPC_E;
			mdicBCTToSymbology[BCT.BCT_UPC_E1] = Symbology.UPC_E;
			mdicBCTToSymbology[BCT.BCT_UPC_E1_2SUPPS] = Symbology.UPC_E;
			mdicBCTToSymbology[BCT.BCT_UPC_E1_5SUPPS] = Symbology.UPC_E;
			mdicBCTToSymbology[BCT.BCT_PLESSEY_CODE] = Symbology.Plessey;

			mdicSymbologyToCommand[Symbology.Code39] = 0x3A;
			mdicSymbologyToCommand[Symbology.Interleaved25] = 0x41;
			mdicSymbologyToCommand[Symbology.Standard25] = 0x48;
			mdicSymbologyToCommand[Symbology.Code32] = 0x4E;
			mdicSymbologyToCommand[Symbology.Telepen] = 0x52;
			mdicSymbologyToCommand[Symbology.EAN128] = 0x55;
			mdicSymbologyToCommand[Symbology.Code128] = 0x58;
			mdicSymbologyToCommand[Symbology.MSI] = 0x5C;
			mdicSymbologyToCommand[Symbology.Plessey] = 0x5C;
			mdicSymbologyToCommand[Symbology.Code93] = 0x61;
			mdicSymbologyToCommand[Symbology.Code11] = 0x65;
			mdicSymbologyToCommand[Symbology.Codabar] = 0x6B;
			mdicSymbologyToCommand[Symbology.LabelCode] = 0x72;
			mdicSymbologyToCommand[Symbology.UPC_A] = 0x75;
			mdicSymbologyToCommand[Symbology.UPC_E] = 0x79;
			mdicSymbologyToCommand[Symbology.EAN13] = 0x7F;
			mdicSymbologyToCommand[Symbology.BooklandEAN] = 0x82;
			mdicSymbologyToCommand[Symbology.EAN8] = 0x84;
			mdicSymbologyToCommand[Symbology.DeltaCode] = 0x8D;
		}

		/// <summary>
		/// Any nonzero property byte counts as enabled; a symbology missing from the command table,
		/// e.g. Symbology.Unknown, throws NotSupportedException.
		/// </summary>
		internal Boolean IsSymbologyEnabled(Symbology Sym)
		{
			Byte Cmd;
			if (mdicSymbologyToCommand.TryGetValue(Sym, out Cmd) == false)
				throw new NotSupportedException();

			return GetHamsterPropertyValue(Cmd) != 0;
		}

		/// <summary>
		/// Writes 1 or 0 to the symbology's property. DoEvents then pumps queued window messages,
		/// including those routed to the subclassed window, between successive blocking Hamster
		/// calls.
		/// </summary>
		internal void EnableSymbology(Symbology Sym, Boolean bEnable)
		{
			Byte Cmd;
			if (mdicSymbologyToCommand.TryGetValue(Sym, out Cmd) == false)
				throw new NotSupportedException();

			SetHamsterPropertyValue(Cmd, (Byte)(bEnable ? 0x01 : 0x00));
			Application.DoEvents();
		}

		#region Timeouts

		public override TimeSpan TimeOut
		{
			get
			{
				// Property 20 maps 0 → 1 s, 1 → 3 s, 2 → 10 s; any other byte returns
				// TimeSpan.MaxValue.
				Byte bytValue = GetHamsterPropertyValue(20);
				if (bytValue == 0)
					return TimeSpan.FromSeconds(1);
				else if (bytValue == 1)
					return TimeSpan.FromSeconds(3);
				else if (bytValue == 2)
					return TimeSpan.FromSeconds(10);
					
				return TimeSpan.MaxValue;
			}
			set
			{
				// На первых версиях терминала таймаут считывания нужно было ограничивать 
				// 5 с, чтобы успешно считывать Матрицы и PDF'ы. 
				// Сейчас это не требуется.

				double dblTotalSeconds = value.TotalSeconds;

				Application.DoEvents();
			}
		}

		#endregion

		/// <summary>
		/// A zero or negative interval stops at once. Otherwise any pending timer is disposed
		/// first, so the latest call wins: Vibrate(2 s) followed by Vibrate(500 ms) stops after 500
		/// ms.
		/// </summary>
		public override void Vibrate(TimeSpan interval)
		{
			int iMilliseconds = (int)interval.TotalMilliseconds;
			if (iMilliseconds <= 0)
			{
				StopVibration(null);
				return;
			}

			if (tmrStopVibration != null)
				tmrStopVibration.Dispose();
			tmrStopVibration = new System.Threading.Timer(StopVibration, null, iMilliseconds, Timeout.Infinite);

			VibrationOn(1);
		}

		/// <summary>
		/// Reached both directly and from the timer's thread-pool callback; it clears the timer
		/// field before switching the motor off.
		/// </summary>
		private void StopVibration(Object state)
		{
			if (tmrStopVibration != null)
			{
				tmrStopVibration.Dispose();
				tmrStopVibration = null;
			}
			VibrationOn(0);
		}

		public override void EnableTrigger(Boolean enable)
		{
			EnableScannerTrigger(enable ? 1 : 0);
		}

		/// <summary>
		/// Also decides whether RetrieveBarcode acknowledges each read with USI_ReadOK.
		/// </summary>
		public override GoodReadSoundMode GoodReadSound
		{
			get
			{
				return mGoodReadSound;
			}
			set
			{
				mGoodReadSound = value;

				// Пользуемся свойством компонента Барчода. Переключение звука - получается, 
				// двух плюющихся пластмассой устройств...
				BarcodeReader.PlayInternalGoodReadSound = (mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound);
			}
		}

		#region UNITECH wrapper methods

		public override void SetLed(Boolean isOn)
		{
			GoodReadLEDOn(isOn);
		}

		public override void SetBacklight(Boolean isOn)
		{
			BacklightOn(isOn);
		}

		/// <summary>
		/// The first three bytes must read "USI" in ASCII; a file shorter than three bytes fails
		/// that check, and a missing file throws from File.Open. Settings are then loaded with
		/// formulaOnly 0 and saved with USI_SaveCurrentSettings, and a 0 from either call throws.
		/// </summary>
		public override void LoadConfig(String configFileName)
		{
			// Проверка файла на корректность. Я не уверен, что все конфиги правильные,
			// но зная об этом знании наверняка, я пытаюсь обезопасить себя...
			byte[] bytUsi = new byte[3];
			Int32 rd;
			using (FileStream fs = File.Open(configFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				rd = fs.Read(bytUsi, 0, bytUsi.Length);
			}
			if (Encoding.ASCII.GetString(bytUsi, 0, rd) != "USI")
				throw new Exception("Файл конфига сканера имеет неверный формат.");

			int iRet = USI_LoadSettingsFromFile(configFileName, 0);
			if (iRet == 0)
				throw new Exception("Ошибка загрузки конфига сканера (USI_LoadSettingsFromFile вернула 0).");

			iRet = USI_SaveCurrentSettings();
			if (iRet == 0)
				throw new Exception("Ошибка сохранения конфига сканера (USI_SaveCurrentSettings вернула 0).");
		}

		#endregion
	}

	#region HamsterSDK functions

	/// <summary>
	/// Exposes symbology settings bound to the Unitech instance passed in; the indexer builds a new
	/// ImpSymbologyPA600 on every access, so two reads never return the same object.
	/// </summary>
	internal class ImpSymbologiesPA600 : ISymbologies
	{
		private Unitech mobjParent;
		internal ImpSymbologiesPA600(Unitech Parent)
		{
			mobjParent = Parent;
		}

		#region ISymbologies Members

		public ISymbology this[Symbology index]
		{
			get
			{
				return new ImpSymbologyPA600(mobjParent, index);
			}
		}

		#endregion
	}

	#endregion
}
