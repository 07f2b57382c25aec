/*
 * Drives the terminal's built-in barcode reader through the native 9500CE_DLL and 9500CE_SYS
 * libraries, and exposes it as one shared ReaderBase instance. TestIfTerminalIsSupported looks for
 * the library and caches the serial number. Initialize hooks a registered window message, starts
 * the reader and writes its starting settings; after that, each decode message reaches OnMessage,
 * which pulls the data out with RetrieveBarcode and hands it to the barcode processor. Option
 * properties and the symbology helpers used by ImpSymbology9500CE each read the whole native
 * ReaderParam block, change fields and write it back. CheckError turns negative native return
 * codes into exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using BraroLin.Barcode;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.CipherLab9500CE
{
	internal class CPT9500CE : ReaderBase
	{
        /// <summary>
        /// Callers here treat a negative return from these imports as an error code for CheckError
        /// and a non-negative one as a result, such as a byte count from GetDecodeData or a type
        /// character from GetDecodeType.
        /// </summary>
        [DllImport("9500CE_DLL.dll")] private static extern int InitReader();
        [DllImport("9500CE_DLL.dll")] private static extern int HaltReader(ReaderType ReaderType);
        [DllImport("9500CE_DLL.dll")] private static extern int GetReaderType();
        [DllImport("9500CE_DLL.dll")] private static extern int SetActiveDevice(ReaderType ReaderType);
        /// <summary>
        /// Fills a SYSINFO struct, so that struct's layout and size have to match what the native
        /// side writes.
        /// </summary>
        [DllImport("9500CE_SYS.DLL")] private static extern int GetSysInfo(ref SYSINFO pSysInfo);
        [DllImport("9500CE_DLL.dll")] private static extern int SetTriggerKey([MarshalAs(UnmanagedType.Bool)] bool Key);
        [DllImport("9500CE_DLL.dll")] private static extern int GetReaderSettings(ref ReaderParam Param);
        [DllImport("9500CE_DLL.dll")] private static extern int SetReaderSettings(ref ReaderParam Param);
        /// <summary>
        /// SizeParamIndex=1 takes the length of the marshalled buffer from the BufferSize argument.
        /// </summary>
        [DllImport("9500CE_DLL.dll")] private static extern int GetDecodeData([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] Buffer, int BufferSize);
        [DllImport("9500CE_DLL.dll")] private static extern int GetDecodeType();
        [DllImport("9500CE_DLL.dll")] private static extern int Beeper(int nMode, [In][MarshalAs(UnmanagedType.LPArray)] byte[] szPath);
        [DllImport("9500CE_DLL.dll")] private static extern int SetVibrator(int nMode, int nDuration);
        [DllImport("9500CE_DLL.dll")] private static extern int GetDllVer([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] szSN, int size);
        [DllImport("9500CE_SYS.dll")] private static extern int SetBacklightST(bool isOn);
		[DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
		private static extern int KernelIoControl_DeviceID( uint dwIoControlCode, IntPtr InData, int InDataSize, ref DEVICE_ID OutData, int nOutDataSize, ref int lpBytesReturned );

		private const UInt32 FILE_DEVICE_HAL = 0x00000101;
		private const UInt32 METHOD_BUFFERED = 0;
		private const UInt32 FILE_ANY_ACCESS = 0;
		/// <summary>
		/// Built the same way as the Windows CE CTL_CODE layout: (0x101 &lt;&lt; 16) | (0 &lt;&lt;
		/// 14) | (21 &lt;&lt; 2) | 0 gives 0x01010000 | 0x54 = 0x01010054.
		/// </summary>
		private const UInt32 IOCTL_HAL_GET_DEVICEID =(FILE_DEVICE_HAL<<16) | (FILE_ANY_ACCESS<<14) | (21<<2) | METHOD_BUFFERED;

		/// <summary>
		/// Created once in the constructor with a back reference to this instance, and returned
		/// unchanged by Symbologies.
		/// </summary>
		private ImpSymbologies9500CE mobjSymbologies;

        /// <summary>
        /// Zero until the first Initialize registers the message; nothing resets it, so later
        /// Initialize calls reuse the same id.
        /// </summary>
        private int WM_DECODEDATA;

		/// <summary>
		/// Set only after Initialize completes every step, and cleared only after HaltReader
		/// succeeds in Terminate; both methods return early on it, so repeated calls do no native
		/// work.
		/// </summary>
		private bool bolInitialized = false;

		/// <summary>
		/// The constructor is private and the only instance is built by the static field
		/// initializer below, so every caller shares one native reader, one settings cache and one
		/// serial number.
		/// </summary>
		private CPT9500CE()
		{
			mobjSymbologies = new ImpSymbologies9500CE( this );
		}

		private static CPT9500CE mobjInstance = new CPT9500CE();

		internal static CPT9500CE Instance
		{
			get
			{
				return mobjInstance;
			}
		}

		#region ReaderBase Members

		/// <summary>
		/// Returns true straight away once initialized. Otherwise it needs the library under
		/// \Windows and a non-empty serial from GetSysInfo. A non-zero GetSysInfo result leaves the
		/// serial as it was, so the answer is false unless an earlier call stored one.
		/// </summary>
		public override bool TestIfTerminalIsSupported()
		{
			if( bolInitialized ) return true;

            try
            {
                // Сначала смотрим, существуют ли файлы
                if( !File.Exists(@"\Windows\9500CE_DLL.dll") )
                {
                    return false;
                }

                // Теперь пытаемся получить серийный номер
                SYSINFO sysInfo = new SYSINFO();
                int result = CPT9500CE.GetSysInfo( ref sysInfo );
                if( result == 0 )
                {
                    // This cached value is the one SerialNumber returns; it stays null until this
                    // line runs with a non-empty result.
                    mstrSerialNumber = Util.GetStringFromBytes( sysInfo.SerialNum );
                }
                return !string.IsNullOrEmpty( mstrSerialNumber );
            }
            catch
            {
                // Any exception, for example a native library that fails to load, is reported as
                // an unsupported terminal instead of being thrown.
                return false;
            }
		}

		public override TerminalManufacturer Manufacturer
		{
			get
			{
				return TerminalManufacturer.CipherLab;
			}
		}

		public override TerminalModel Model
		{
			get
			{
				return TerminalModel.CipherLab9500CE;
			}
		}

		public override void Initialize( BraroLin.Barcode.ReaderType readerType )
		{
			if( bolInitialized ) return;

			// The library is accepted either beside the executing assembly's first module or in
			// \Windows. If neither exists, this throws FileNotFoundException before any native
			// call is made.
			string strCurDir = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
			strCurDir = Path.Combine( Path.GetDirectoryName( strCurDir ), "9500CE_DLL.dll" );
			if (!File.Exists(strCurDir) && !File.Exists(@"\Windows\9500CE_DLL.dll"))
			{
				throw new FileNotFoundException("Файл 9500CE_DLL.dll не найден.");
			}

            if( WM_DECODEDATA == 0 )
            {
                WM_DECODEDATA = Subclassing.RegisterWindowMessage( "WM_DECODEDATA" );
            }

			// OnMessage is hooked to the registered message id here. The reader is only started
			// after the hook is in place.
			Subclassing.InitializeSubclass();

            Subclassing.RegisterHook( WM_DECODEDATA, new WindowProcDelegate( OnMessage ) );

			// If CheckError throws at any step from here on, bolInitialized stays false, so the
			// next Initialize runs the whole sequence again, including the hook registration.
			int result = InitReader();
			CheckError( "InitReader", result );

            result = SetActiveDevice( ReaderType.Barcode );
			CheckError( "SetActiveDevice", result );

			EnableTrigger( true );

			// SetReaderSettings takes the whole block, so the current settings are read first and
			// only three fields are changed. Writing a fresh struct would overwrite every other
			// setting. After this step, TimeOut reads back as 3 seconds.
			ReaderParam param = new ReaderParam();
			result = GetReaderSettings( ref param );
			CheckError( "GetReaderSettings", result );

			param.gsSendDecodeData = false;
			param.gsGoodRead = 3;
			param.bcBC.gsTimeOut = 3;

			result = SetReaderSettings( ref param );
			CheckError( "SetReaderSettings", result );

			bolInitialized = true;
		}

        /// <summary>
        /// Runs for each decode message and ignores the message arguments. An exception thrown by
        /// RetrieveBarcode's CheckError is not caught here, so it propagates to the hook's caller.
        /// The return value is always zero.
        /// </summary>
        private IntPtr OnMessage( IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam )
        {
            string barcode;
            Symbology barcodeType;
            RetrieveBarcode(out barcode, out barcodeType);
            BarcodeReader.BarcodeProcessor.BeginProcessBarcode(barcode, barcodeType);
            return IntPtr.Zero;
        }

		public override void Terminate()
		{
			if( !bolInitialized ) return;

			// If HaltReader returns an error, CheckError throws before the flag is cleared, so the
			// instance still counts as initialized and Terminate can be called again.
			int result = HaltReader( ReaderType.Barcode );
			CheckError( "HaltReader", result );

			bolInitialized = false;
		}

		/// <summary>
		/// Non-negative codes pass silently. A negative code is named from ErrorCode when defined,
		/// so -121 gives E_READER_GET_PARAM_FAILED; otherwise a fixed unknown-error text is used.
		/// The warning value -51 is negative too, so it also throws.
		/// </summary>
		private void CheckError( string FunctionName, int ReturnCode )
		{
            if( ReturnCode >= 0 ) return;

            string strError;
            if( Enum.IsDefined( typeof(ErrorCode), ReturnCode ) )
            {
                strError = ((ErrorCode)ReturnCode).ToString();
            }
            else
            {
                strError = "неизвестная ошибка";
            }

			string strMessage = string.Format( "Ошибка работы со сканером штрихкодов: функция {0} вернула код ошибки {1} ({2})", FunctionName, ReturnCode, strError );
            throw new Exception( strMessage );
		}

        private string mstrSerialNumber;

		/// <summary>
		/// Reads up to 4096 bytes of decoded data and then asks separately for the type of the same
		/// scan. That type comes back as a character code, which the switch maps to a Symbology.
		/// </summary>
		internal void RetrieveBarcode( out string Barcode, out Symbology Sym )
		{
			byte[] bufBarcode = new byte[4096];
			int result = GetDecodeData( bufBarcode, bufBarcode.Length );
			// A negative count throws through CheckError. A zero count yields an empty string. A
			// positive count converts only that many leading bytes of the buffer.
			if( result < 0 )
			{
				CheckError( "GetDecodeData", result );
			}

			if( result <= 0 )
			{
				Barcode = string.Empty;
			}
			else
			{
				Barcode = Util.GetStringFromBytes( bufBarcode, result );
			}

			result = GetDecodeType();
			CheckError( "GetDecodeType", result );

			int code = result;
			// The int is compared by value with char constants, so a result of 73 ('I') selects
			// Code128. Several codes collapse to one value: J, K, L, a, b and c all give UPC_E,
			// and B and h both give Code32. Any code not listed gives Unknown instead of throwing.
			switch( code )
			{
				case 'A': Sym = Symbology.Code39; break;
				case 'B': Sym = Symbology.Code32; break;
				case 'C': Sym = Symbology.FrenchPharmacode; break;
				case 'D': Sym = Symbology.Standard25; break;
				case 'E': Sym = Symbology.Interleaved25; break;
				case 'G': Sym = Symbology.Codabar; break;
				case 'H': Sym = Symbology.Code93; break;
				case 'I': Sym = Symbology.Code128; break;
				case 'J': case 'K': case 'L': Sym = Symbology.UPC_E; break;
				case 'M': case 'N': case 'O': Sym = Symbology.EAN8; break;
				case 'P': case 'Q': case 'R': Sym = Symbology.EAN13; break;
				case 'S': Sym = Symbology.MSI; break;
				case 'T': Sym = Symbology.Plessey; break;
				case 'U': Sym = Symbology.EAN128; break;
				case 'Z': Sym = Symbology.Telepen; break;
				case '[': Sym = Symbology.RSS14; break;
				case '\\': Sym = Symbology.RSSLimited; break;
				case ']': Sym = Symbology.RSSExpanded; break;
				case '^': case '_': case '`': Sym = Symbology.UPC_A; break;
				case 'a': case 'b': case 'c': Sym = Symbology.UPC_E; break;
				case 'f': Sym = Symbology.BooklandEAN; break;
				case 'h': Sym = Symbology.Code32; break;
				default: Sym = Symbology.Unknown; break;
			}
		}

		#endregion

		#region IDecoder Members

		/// <summary>
		/// Only these six options report true; every other ReaderOptions value falls to false.
		/// </summary>
		public override bool Supports( ReaderOptions Option )
		{
			switch( Option )
			{
				case ReaderOptions.Backlight:
				case ReaderOptions.ScanMode:
				case ReaderOptions.SerialNumber:
				case ReaderOptions.Symbologies:
				case ReaderOptions.TimeOut:
				case ReaderOptions.Vibrate:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Every get is a fresh native read and every set writes the complete block. The option
		/// properties and symbology helpers below each make one read and at most one write per
		/// call.
		/// </summary>
		private ReaderParam ReaderSettings
		{
			get
			{
				ReaderParam param = new ReaderParam();
				int result = CPT9500CE.GetReaderSettings( ref param );
				CheckError( "GetReaderSettings", result );
				return param;
			}
			set
			{
				ReaderParam param = value;
				int result = CPT9500CE.SetReaderSettings( ref param );
				CheckError( "SetReaderSettings", result );
			}
		}

		public override ScanMode ScanMode
		{
			get
			{
				// The value is read from the reader on every access rather than being cached.
				ReaderParam param = this.ReaderSettings;
				return param.bcBC.gsScanMode;
			}
			set
			{
				int iScanMode = (byte)value;
				if( iScanMode < 0 && iScanMode > 8 )
				{
					throw new NotSupportedException( string.Format("Режим сканирования {0} не поддерживается.", value.ToString()) );
				}

				ReaderParam param = this.ReaderSettings;
				param.bcBC.gsScanMode = value;
				this.ReaderSettings = param;
			}
		}


		#endregion

		#region ISelfDecodingReader Members


		/// <summary>
		/// Null until TestIfTerminalIsSupported has stored a non-empty serial.
		/// </summary>
		public override string SerialNumber
		{
			get
			{
				return mstrSerialNumber;
			}
		}

		public override ISymbologies Symbologies
		{
			get
			{
				return mobjSymbologies;
			}
		}

		public override TimeSpan TimeOut
		{
			get
			{
				ReaderParam param = this.ReaderSettings;
				return TimeSpan.FromSeconds( param.bcBC.gsTimeOut );
			}
			set
			{
				ReaderParam param = this.ReaderSettings;
				// Math.Min caps the value at 255 seconds and the byte cast drops the fraction. For
				// example, 2.7 seconds is stored as 2 and 300 seconds as 255, so the getter
				// returns whole seconds only.
				param.bcBC.gsTimeOut = (byte)Math.Min( value.TotalSeconds, 255 );
				this.ReaderSettings = param;
			}
		}

		#endregion

		/// <summary>
		/// Any non-zero Enabled byte counts as on.
		/// </summary>
		internal bool IsSymbologyEnabled( Symbology Sym )
		{
			ReaderParam param = this.ReaderSettings;

			switch( Sym )
			{
				case Symbology.Code128: return param.bcBC.bcCode128.Enabled != 0;
				case Symbology.Code39: return param.bcBC.bcCode39.Enabled != 0;
				case Symbology.Code93: return param.bcBC.bcCode93.Enabled != 0;
				case Symbology.EAN8: return param.bcBC.bcEAN8.Enabled != 0;
				// EAN13 and UPC_A share the bcEAN13 flag, so changing one also changes what the
				// other reports.
				case Symbology.EAN13:
				case Symbology.UPC_A: return param.bcBC.bcEAN13.Enabled != 0;
				case Symbology.EAN128: return param.bcBC.bcEAN128.Enabled != 0;
				case Symbology.UPC_E: return param.bcBC.bcUPCE.Enabled != 0;
				case Symbology.RSS14: return param.bcBC.bcRSS14.Enabled != 0;
				case Symbology.RSSLimited: return param.bcBC.bcRSS14Lim.Enabled != 0;
				case Symbology.RSSExpanded: return param.bcBC.bcRSS14Exp.Enabled != 0;
				case Symbology.Code32: return param.bcBC.bcItPharma.Enabled != 0;
				case Symbology.FrenchPharmacode: return param.bcBC.bcFrPharma.Enabled != 0;
				case Symbology.Telepen: return param.bcBC.bcTelepen.Enabled != 0;
				case Symbology.Interleaved25: return param.bcBC.bcInter25.Enabled != 0;
				case Symbology.Standard25: return param.bcBC.bcIndust25.Enabled != 0;
				case Symbology.Codabar: return param.bcBC.bcCodabar.Enabled != 0;
				case Symbology.MSI: return param.bcBC.bcMSI.Enabled != 0;
				case Symbology.Plessey: return param.bcBC.bcPlessey.Enabled != 0;
				// Symbologies not listed here, such as BooklandEAN or Unknown, throw even though
				// RetrieveBarcode can report them.
				default: throw new ArgumentException();
			}
		}

		internal void EnableSymbology( Symbology Sym, bool bEnable )
		{
			ReaderParam param = this.ReaderSettings;

			// Enabled is always written as exactly 1 or 0.
			byte bValue = (bEnable ? (byte)1 : (byte)0);

			switch( Sym )
			{
				case Symbology.Code128: param.bcBC.bcCode128.Enabled = bValue; break;
				case Symbology.Code39: param.bcBC.bcCode39.Enabled = bValue; break;
				case Symbology.Code93: param.bcBC.bcCode93.Enabled = bValue; break;
				case Symbology.EAN8: param.bcBC.bcEAN8.Enabled = bValue; break;
				case Symbology.EAN13:
				case Symbology.UPC_A: param.bcBC.bcEAN13.Enabled = bValue; break;
				case Symbology.EAN128: param.bcBC.bcEAN128.Enabled = bValue; break;
				case Symbology.UPC_E: param.bcBC.bcUPCE.Enabled = bValue; break;
				case Symbology.RSS14: param.bcBC.bcRSS14.Enabled = bValue; break;
				case Symbology.RSSLimited: param.bcBC.bcRSS14Lim.Enabled = bValue; break;
				case Symbology.RSSExpanded: param.bcBC.bcRSS14Exp.Enabled = bValue; break;
				case Symbology.Code32: param.bcBC.bcItPharma.Enabled = bValue; break;
				case Symbology.FrenchPharmacode: param.bcBC.bcFrPharma.Enabled = bValue; break;
				case Symbology.Telepen: param.bcBC.bcTelepen.Enabled = bValue; break;
				case Symbology.Interleaved25: param.bcBC.bcInter25.Enabled = bValue; break;
				case Symbology.Standard25: param.bcBC.bcIndust25.Enabled = bValue; break;
				case Symbology.Codabar: param.bcBC.bcCodabar.Enabled = bValue; break;
				case Symbology.MSI: param.bcBC.bcMSI.Enabled = bValue; break;
				case Symbology.Plessey: param.bcBC.bcPlessey.Enabled = bValue; break;
				default: throw new ArgumentException();
			}

			this.ReaderSettings = param;
		}

		/// <summary>
		/// Any running vibration is stopped first, then the interval is rounded up to whole
		/// seconds: 1.2 seconds vibrates for 2. A zero or negative interval only stops it. Native
		/// return codes are not checked here.
		/// </summary>
		public override void Vibrate( TimeSpan interval )
		{
			CPT9500CE.SetVibrator( 0, 0 );
			int seconds = (int)Math.Ceiling( interval.TotalSeconds );

			if( seconds > 0 )
			{
				CPT9500CE.SetVibrator( 1, seconds );
			}
		}

		/// <summary>
		/// Initialize calls this with true. A negative result throws through CheckError.
		/// </summary>
		public override void EnableTrigger( bool enable )
		{
			int result = SetTriggerKey( enable );
			CheckError( "SetTriggerKey", result );
		}

        /// <summary>
        /// Cached on this instance and returned as is; the getter never asks the reader.
        /// </summary>
        GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;

		public override GoodReadSoundMode GoodReadSound
		{
			get
			{
				return mGoodReadSound;
			}
			set
			{
				this.mGoodReadSound = value;

				ReaderParam param = this.ReaderSettings;
                // StandardTerminalSound writes 2 into the native block and every other mode writes
                // 0.
                if( mGoodReadSound == GoodReadSoundMode.StandardTerminalSound )
				{
					param.gsGoodRead = 2;
				}
				else
				{
					param.gsGoodRead = 0;
				}
				this.ReaderSettings = param;

				// The library's own sound flag is set only for InternalWinBarcodeLibSound, so the
				// two sources are not switched on together by this setter.
				BarcodeReader.PlayInternalGoodReadSound = (mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound);
			}
		}

		public override void SetBacklight( bool isOn )
		{
			// The native return value is ignored.
			CPT9500CE.SetBacklightST(isOn);
		}

		#region Structures

		/// <summary>
		/// Marshalled field by field in declaration order as one-byte-wide fields, so reordering,
		/// adding or removing a field shifts every setting after it in the native block.
		/// </summary>
		private struct BARCODE
		{
			public CODE39 bcCode39;
			public ITPHARMA bcItPharma;
			public FRPHARMA bcFrPharma;
			public INDUST25 bcIndust25;
			public INTER25 bcInter25;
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
			/// <summary>
			/// Enum fields are forced to one byte so that each occupies a single byte in the native
			/// layout.
			/// </summary>
			[MarshalAs( UnmanagedType.U1 )] public BraroLin.Barcode.ScanMode gsScanMode;
			public byte gsTimeOut;
			[MarshalAs( UnmanagedType.U1 )] public ReadRedundancy gsReadRedundancy;
			[MarshalAs( UnmanagedType.U1 )] public bool gsNegativeBC;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 19 )] private byte[] Reserve;
		}

		/// <summary>
		/// In each per-symbology struct, Enabled is the only field this class reads or writes.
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
		/// A byte-sized enum stored in ReaderParam.CtrlDCtype.
		/// </summary>
		private enum DCType : byte
		{
			OneDim = 1,
			OneDimLong = 2,
			TwoDim = 4,
			RFID = 32,
		}

		/// <summary>
		/// A five-int header followed by a fixed 512-byte data array, matching the out parameter of
		/// KernelIoControl_DeviceID.
		/// </summary>
		private struct DEVICE_ID
		{
			public int dwSize;
			public int dwPresetIDOffset;
			public int dwPresetIDBytes;
			public int dwPlatformIDOffset;
			public int dwPlatformIDBytes;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 512 )] public byte[] Data;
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
		/// CheckError uses these names as the readable part of its exception message. Codes missing
		/// from this list are reported as unknown.
		/// </summary>
		private enum ErrorCode
		{
			// Warning
			W_READER_ALREADY_INIT = -51,
			// Error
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
		/// Passed whole by reference to GetReaderSettings and SetReaderSettings. The fixed-size
		/// padding and reserve arrays keep the field offsets and total size in step with the native
		/// struct.
		/// </summary>
		private struct ReaderParam
		{
			[MarshalAs( UnmanagedType.U1 )] public DCType CtrlDCtype;
			public BARCODE bcBC;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 240 )] private byte[] Padding1;
			[MarshalAs( UnmanagedType.U1 )] public ReaderType gsActiveDC;
			public byte gsGoodRead;
			public byte gsWarningBeep;
			[MarshalAs( UnmanagedType.U1 )] public bool gsEnaVibrator;
			public byte gsVibraDuration;
			[MarshalAs( UnmanagedType.U1 )] public bool gsSendDecodeData;
			public byte gsAutoEnterWay;
			public byte gsAutoEnterChar;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 11 )] public byte[] gsPrefixCode;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 11 )] public byte[] gsSuffixCode;
			[MarshalAs( UnmanagedType.U1 )] public bool gsShowCodeType;
			[MarshalAs( UnmanagedType.U1 )] public bool gsShowCodeLen;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 28 )] private byte[] Reserve;
		}

		/// <summary>
		/// Byte-sized so that it fits the one-byte gsActiveDC field and the HaltReader and
		/// SetActiveDevice parameters.
		/// </summary>
		private enum ReaderType : byte
		{
			Barcode = 7,
			RFID = 32,
			All = 0xFF,
		}

		/// <summary>
		/// 16 bytes of serial number followed by 92 bytes of padding, 108 bytes in all. The padding
		/// lets GetSysInfo write its full structure.
		/// </summary>
		private struct SYSINFO
		{
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 16 )] public byte[] SerialNum;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 92 )] private byte[] Padding;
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

		#endregion
	}
}
