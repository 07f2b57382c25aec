using System;
using System.Runtime.InteropServices;
using System.IO;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.CipherLab9500PPC {
  /// <summary>
  /// Singleton driver for the reader through ReaderDll_9500PPC.dll. A setting is changed by reading
  /// the whole ReaderParam block, editing the copy and writing it back.
  /// </summary>
  internal class CPT9500PPC : ReaderBase {
 
    #region Singleton
    /// <summary>
    /// Built by the static initializer, so the symbology wrapper exists before Instance is first
    /// returned.
    /// </summary>
    private static CPT9500PPC mobjInstance = new CPT9500PPC();
    private CPT9500PPC() {
      mobjSymbologies = new ImpSymbologies9500PPC( this );
    }

    internal static CPT9500PPC Instance {
      get { return mobjInstance; }
    }
    #endregion

    #region Открытие и закрытие
    [DllImport ("ReaderDll_9500PPC.dll", EntryPoint="InitReader")]
    static extern int InitReader();
    
    [DllImport ("ReaderDll_9500PPC.dll", EntryPoint="HaltReader")]
    static extern int HaltReader(ReaderType ReaderType);

    [DllImport ("ReaderDll_9500PPC.dll", EntryPoint="GetReaderType")]
    static extern int GetReaderType();

    [DllImport ("ReaderDll_9500PPC.dll", EntryPoint="SetActiveDevice")]
    static extern int SetActiveDevice(ReaderType ReaderType);

    [DllImport ("ReaderDll_9500PPC.dll", EntryPoint="GetSerialNumber")]
    static extern int GetSerialNumber( [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferSize );

    [DllImport("ReaderDll_9500PPC.dll", EntryPoint = "SetTriggerKey")]
    static extern int SetTriggerKey([MarshalAs(UnmanagedType.Bool)] bool Key);

    /// <summary>
    /// Detects the terminal by three checks: an OS version of exactly 4.21, a \DiskOnChip directory
    /// carrying the Temporary attribute, and a non-empty serial number read from the reader. Any
    /// exception, including a missing DLL, gives false. Once initialized, it answers true without
    /// touching the reader or the cached serial.
    /// </summary>
    public override bool TestIfTerminalIsSupported() {

      if( bolInitialized )
        return true;
      try {
        System.Version ver = Environment.OSVersion.Version;
        // Major and minor must both match, so 4.20 or 5.21 are rejected.
        if( ver.Major != 4 || ver.Minor != 21 )
          return false;

        if( !Directory.Exists( @"\DiskOnChip" ) )
          return false;
        FileInfo fi = new FileInfo( @"\DiskOnChip" );
        if( (fi.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary )
          return false;

        // Unlike the later Initialize, this starts the reader only long enough to read the serial
        // and then halts it. Any negative result, W_READER_ALREADY_INIT included, throws and makes
        // the test answer false.
        int res = InitReader();
        CheckError( "InitReader", res );
        byte[] buffer = new byte[256];
        CheckError( "GetSerialNumber", GetSerialNumber( buffer, buffer.Length ) );
        _serialNumber = Util.GetStringFromBytes( buffer );
        // Команде ReaderShutdown не могу поверить, т.к. может выделить слишком много памяти => Halt
        CheckError("HaltReader", HaltReader(ReaderType.Barcode));

        // The serial stays cached in _serialNumber, which SerialNumber returns; it stays null
        // until this method has succeeded.
        return !string.IsNullOrEmpty( _serialNumber );
      }
      catch {
        return false;
      }
    }
    #endregion

    #region Неимплементнутые и просто реализованные методы и свойства
    public override TerminalManufacturer Manufacturer {
      get {
        return TerminalManufacturer.CipherLab;
      }
    }

    public override TerminalModel Model {
      get { return TerminalModel.CipherLab9500PPC; }
    }
    #endregion Неимплементнутые и просто реализованные методы

    #region Инициализация
    int WM_DECODEDATA;
    bool bolInitialized;

    /// <summary>
    /// Runs once. readerType is not used; the barcode device is always selected. A throw at any
    /// later step leaves bolInitialized false, so the next call repeats every step, including
    /// registering the hook again.
    /// </summary>
    public override void Initialize( BraroLin.Barcode.ReaderType readerType ) {
      if( bolInitialized )
        return;

      // Есть подозрение, что библиотека не поддерживает Unicode (см. документацию к SetAWMessage)
      // Поэтому найдем ее через полное имя и индексом 0
      string path = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
      path = Path.Combine( Path.GetDirectoryName( path ), "ReaderDll_9500PPC.dll" );
      // Only the copy beside this assembly is accepted.
      if( !File.Exists( path ) )
        throw new FileNotFoundException( "Файл ReaderDll_9500PPC.dll не найден." );

      // RegisterWindowMessage returns the same id for the same name across processes, so one
      // registration is enough. A zero result is tried again on the next call.
      if( WM_DECODEDATA == 0 )
        WM_DECODEDATA = Subclassing.RegisterWindowMessage( "WM_DECODEDATA" );

      Subclassing.InitializeSubclass();
      // Registered before the reader starts and the trigger is enabled, so every WM_DECODEDATA
      // reaches OnMessage.
      Subclassing.RegisterHook( WM_DECODEDATA, new WindowProcDelegate( OnMessage ) );

      // Every negative code throws, W_READER_ALREADY_INIT included.
      int res = InitReader();
      CheckError( "InitReader", res );
      res = SetActiveDevice( ReaderType.Barcode );
      CheckError( "SetActiveDevice", res );
      EnableTrigger( true );

      ReaderParam p = new ReaderParam();
      res = GetReaderSettings( ref p );
      CheckError( "GetReaderSettings", res );

      p.gsSendDecodeData = false;
      // The GoodReadSound setter later writes 2 or 0 here and never restores 3.
      p.gsGoodRead = 3;                 //3 == No Beep
      p.bcBC.gsTimeOut = 3;             //Уменьшаем таймаут сканера с 5 до 3 секунд

      res = SetReaderSettings( ref p );
      CheckError( "SetReaderSettings", res );
      bolInitialized = true;
    }

    [DllImport("ReaderDll_9500PPC.dll", EntryPoint="SetReaderSettings")]
    static extern int SetReaderSettings(ref ReaderParam Param);
    #endregion

    /// <summary>
    /// Called for each WM_DECODEDATA. The arguments are ignored and the data is pulled from the
    /// reader. Exceptions from RetrieveBarcode are not caught here.
    /// </summary>
    private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam) {
      string data;
      Symbology sym;
      RetrieveBarcode( out data, out sym );
      BarcodeReader.BarcodeProcessor.BeginProcessBarcode( data, sym );
      return IntPtr.Zero;
    }

    #region Закрытие
    /// <summary>
    /// If HaltReader fails, CheckError throws before the flag is cleared, so the reader still
    /// counts as initialized.
    /// </summary>
    public override void Terminate() {
      if( !bolInitialized )
        return;

      int retCode = HaltReader( ReaderType.Barcode );
      CheckError( "HaltReader", retCode );
      bolInitialized = false;
    }
    #endregion

    #region CheckError
    /// <summary>
    /// Negative codes are errors; zero and positive values, such as byte counts, pass. Known codes
    /// are named from ErrorCode and others are reported as unknown. A plain Exception is thrown.
    /// </summary>
    void CheckError( string FunctionName, int ReturnCode )
    {
      if( ReturnCode >= 0 )
        return;
      string errorstr;
      if( Enum.IsDefined( typeof(ErrorCode), ReturnCode ) )
        errorstr = ((ErrorCode)ReturnCode).ToString();
      else
        errorstr =  "неизвестная ошибка";

      string message = string.Format( "Ошибка работы со сканером штрихкодов: функция {0} вернула код ошибки {1} ({2})", FunctionName, ReturnCode, errorstr );
      throw new Exception( message );
    }
    #endregion
 
    #region RetrieveBarcode
    [DllImport("ReaderDll_9500PPC.dll", EntryPoint="GetDecodeData")]
    static extern int GetDecodeData( [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] Buffer, int BufferSize );
    [DllImport("ReaderDll_9500PPC.dll", EntryPoint="GetDecodeType")]
    static extern int GetDecodeType();

    internal void RetrieveBarcode( out string Barcode, out Symbology Sym ) {
      // Holds up to 4096 bytes. A negative result throws, zero gives an empty string, and a
      // positive one is the number of bytes converted.
      byte[] buffer = new byte[4096];
      int res = GetDecodeData( buffer, buffer.Length );
      CheckError("GetDecodeData", res );
      Barcode = res <= 0 ? string.Empty : Util.GetStringFromBytes( buffer, res );

      res = GetDecodeType();
      CheckError( "GetDecodeType", res );
      // The decode type is a character code compared as an int. Several codes share a symbology:
      // 74 to 76 and 97 to 99 give UPC_E, and 66 and 104 give Code32. Any unlisted code gives
      // Unknown instead of an exception.
      switch( res ) {
        case 65/*'A'*/: Sym = Symbology.Code39; break;
        case 66/*'B'*/: Sym = Symbology.Code32; break;
        case 67/*'C'*/: Sym = Symbology.FrenchPharmacode; break;
        case 68/*'D'*/: Sym = Symbology.Standard25; break;
        case 69/*'E'*/: Sym = Symbology.Interleaved25; break;
        case 71/*'G'*/: Sym = Symbology.Codabar; break;
        case 72/*'H'*/: Sym = Symbology.Code93; break;
        case 73/*'I'*/: Sym = Symbology.Code128; break;
        case 74/*'J'*/: //UPCE1
        case 75/*'K'*/: //UPCE0
        case 76/*'L'*/: Sym = Symbology.UPC_E; break;
        case 77/*'M'*/: //EAN8
        case 78/*'N'*/: //EAN8 + 2
        case 79/*'O'*/: Sym = Symbology.EAN8; break;
        case 80/*'P'*/: //EAN13
        case 81/*'Q'*/: //EAN13 + 2
        case 82/*'R'*/: Sym = Symbology.EAN13; break;
        case 83/*'S'*/: Sym = Symbology.MSI; break;
        case 84/*'T'*/: Sym = Symbology.Plessey; break;
        case 85/*'U'*/: Sym = Symbology.EAN128; break;
        case 90/*'Z'*/: Sym = Symbology.Telepen; break;
        case 91/*'['*/: Sym = Symbology.RSS14; break;
        case 92/*'\'*/: Sym = Symbology.RSSLimited; break;
        case 93/*']'*/: Sym = Symbology.RSSExpanded; break;
        case 94/*'^'*/: case 95/*'_'*/: case 96/*'`'*/: Sym = Symbology.UPC_A; break;
        case 97/*'a'*/: case 98/*'b'*/: case 99/*'c'*/: Sym = Symbology.UPC_E; break;
        case 102/*'f'*/: Sym = Symbology.BooklandEAN; break;
        case 104/*'h'*/: Sym = Symbology.Code32; break;

        default:
          Sym = Symbology.Unknown;
          break;
        }
    }
    #endregion

    #region Supports
    /// <summary>
    /// The false cases listed above default behave exactly like any unlisted option.
    /// </summary>
    public override bool Supports( ReaderOptions Option) {
      switch( Option ) {
        case ReaderOptions.SerialNumber:
        case ReaderOptions.ScanMode:
        case ReaderOptions.Vibrate:
        case ReaderOptions.Symbologies:
        case ReaderOptions.TimeOut:
          return true;

        case ReaderOptions.AlternateSerialNumber:
        case ReaderOptions.SameBarcodeTimeOut:
        case ReaderOptions.AccelerometerPresent:
        case ReaderOptions.DefaultReader:
        case ReaderOptions.PlayBuzzer:
        case ReaderOptions.LED:
        case ReaderOptions.Backlight:
        default:
          return false;
      }
    }
    #endregion

    #region ReaderSettings
    /// <summary>
    /// Each get reads the whole 401-byte block from the reader, and each set writes all of it back.
    /// ReaderParam is a struct, so a field changed on a copy has no effect until the copy is
    /// assigned back.
    /// </summary>
    ReaderParam ReaderSettings {
      get {
        ReaderParam p = new ReaderParam();
        int res = GetReaderSettings( ref p );
        CheckError( "GetReaderSettings", res );
        return p;
      }
      set {
        ReaderParam p = value;
        int res = SetReaderSettings( ref p );
        CheckError( "SetReaderSettings", res );
      }
    }
    #endregion

    [DllImport("ReaderDll_9500PPC.dll", EntryPoint="GetReaderSettings")]
    static extern int GetReaderSettings(ref ReaderParam Param);	
    
    #region ScanMode
    public override ScanMode ScanMode {
      get {
        ReaderParam p = ReaderSettings;
        return p.bcBC.gsScanMode;
      }
      set {
        // ScanMode goes to the reader as one byte, so only its low eight bits are kept.
        int m = (byte)value;
        if( m < 0 && m > 8 )
          throw new NotSupportedException( string.Format( "Режим сканирования {0} не поддерживается.", value.ToString() ) );
        ReaderParam p = ReaderSettings;
        p.bcBC.gsScanMode = value;
        ReaderSettings = p;
      }
    }
    #endregion

    #region SerialNumber
    string _serialNumber;
    public override string SerialNumber {
      get { return _serialNumber; }
    }
    #endregion

    #region Symbologies
    ImpSymbologies9500PPC mobjSymbologies;
    public override ISymbologies Symbologies {
      get { return mobjSymbologies; }
    }
    #endregion

    #region TimeOut
    public override TimeSpan TimeOut {
      get {
        ReaderParam p = ReaderSettings;
        // gsTimeOut holds whole seconds.
        return TimeSpan.FromSeconds( p.bcBC.gsTimeOut );
      }
      set {
        ReaderParam p = ReaderSettings;
        // Capped at 255 and truncated to whole seconds: 4.7 s becomes 4, and 300 s becomes 255.
        // Values under the 2 seconds named on gsTimeOut are written as they are.
        p.bcBC.gsTimeOut = (byte)Math.Min( value.TotalSeconds, 255 );
        ReaderSettings = p;
      }
    }
    #endregion

    /// <summary>
    /// Any non-zero byte counts as enabled. EAN13 and UPC_A read the same bcEAN13 flag. Symbologies
    /// without a case, BooklandEAN and Unknown among them, throw ArgumentException.
    /// </summary>
    internal bool IsSymbologyEnabled( Symbology Sym ) {
      ReaderParam p = ReaderSettings;
      switch( Sym ) {
        case Symbology.Code128: return p.bcBC.bcCode128.Enabled != 0;
        case Symbology.Code39: return p.bcBC.bcCode39.Enabled != 0;
        case Symbology.Code93: return p.bcBC.bcCode93.Enabled != 0;

        case Symbology.EAN8: return p.bcBC.bcEAN8.Enabled != 0;
        case Symbology.EAN13:
        case Symbology.UPC_A: return p.bcBC.bcEAN13.Enabled != 0;
        case Symbology.EAN128: return p.bcBC.bcEAN128.Enabled != 0;

        case Symbology.UPC_E: return p.bcBC.bcUPCE.Enabled != 0;

        case Symbology.RSS14: return p.bcBC.bcRSS14.Enabled != 0;
        case Symbology.RSSLimited: return p.bcBC.bcRSS14Lim.Enabled != 0;
        case Symbology.RSSExpanded: return p.bcBC.bcRSS14Exp.Enabled != 0;

        case Symbology.Code32: return p.bcBC.bcItPharma.Enabled != 0;
        case Symbology.FrenchPharmacode: return p.bcBC.bcFrPharma.Enabled != 0;
        case Symbology.Telepen: return p.bcBC.bcTelepen.Enabled != 0;
        case Symbology.Interleaved25: return p.bcBC.bcInter25.Enabled != 0;
        case Symbology.Standard25: return p.bcBC.bcIndust25.Enabled != 0;
        case Symbology.Codabar: return p.bcBC.bcCodabar.Enabled != 0;
        case Symbology.MSI: return p.bcBC.bcMSI.Enabled != 0;
        case Symbology.Plessey: return p.bcBC.bcPlessey.Enabled != 0;
        default: throw new ArgumentException();
      }
    }

    /// <summary>
    /// Writes 1 or 0, then writes the whole block back. Enabling or disabling UPC_A does the same
    /// to EAN13, since both use bcEAN13.
    /// </summary>
    internal void EnableSymbology( Symbology Sym, bool bEnable ) {
      ReaderParam p = ReaderSettings;
      byte b = bEnable ? (byte)1 : (byte)0;

      switch( Sym ) {
        case Symbology.Code128:
          p.bcBC.bcCode128.Enabled = b;
          break;
        case Symbology.Code39:
          p.bcBC.bcCode39.Enabled = b;
          break;
        case Symbology.Code93:
          p.bcBC.bcCode93.Enabled = b;
          break;
        case Symbology.EAN8:
          p.bcBC.bcEAN8.Enabled = b;
          break;
        case Symbology.EAN13:
        case Symbology.UPC_A:
          p.bcBC.bcEAN13.Enabled = b;
          break;
        case Symbology.EAN128:
          p.bcBC.bcEAN128.Enabled = b;
          break;
        case Symbology.UPC_E:
          p.bcBC.bcUPCE.Enabled = b;
          break;
        case Symbology.RSS14:
          p.bcBC.bcRSS14.Enabled = b;
          break;
        case Symbology.RSSLimited:
          p.bcBC.bcRSS14Lim.Enabled = b;
          break;
        case Symbology.RSSExpanded:
          p.bcBC.bcRSS14Exp.Enabled = b;
          break;
        case Symbology.Code32:
          p.bcBC.bcItPharma.Enabled = b;
          break;
        case Symbology.FrenchPharmacode:
          p.bcBC.bcFrPharma.Enabled = b;
          break;
        case Symbology.Telepen:
          p.bcBC.bcTelepen.Enabled = b;
          break;
        case Symbology.Interleaved25:
          p.bcBC.bcInter25.Enabled = b;
          break;
        case Symbology.Standard25:
          p.bcBC.bcIndust25.Enabled = b;
          break;
        case Symbology.Codabar:
          p.bcBC.bcCodabar.Enabled = b;
          break;
        case Symbology.MSI:
          p.bcBC.bcMSI.Enabled = b;
          break;
        case Symbology.Plessey:
          p.bcBC.bcPlessey.Enabled = b;
          break;
        default:
          throw new ArgumentException();
      }
      ReaderSettings = p;
    }

    #region Beeper
    [DllImport("ReaderDll_9500PPC.dll", EntryPoint="Beeper")]
    static extern int Beeper(int nMode, [In, MarshalAs(UnmanagedType.LPArray)] byte[] szPath);
    #endregion

    #region Vibrate
    [DllImport("ReaderDll_9500PPC.dll", EntryPoint="SetVibrator")]
    static extern int SetVibrator(int nMode, int nDuration);

    /// <summary>
    /// The first SetVibrator call is always made. A second follows only for a positive interval,
    /// rounded up to whole seconds: 0.3 s gives 1, and zero or negative gives none. Return codes
    /// are not checked, so failures do not throw.
    /// </summary>
    public override void Vibrate( TimeSpan interval ) {
      SetVibrator( 0, 0 );
      int duration = (int)Math.Ceiling(interval.TotalSeconds);
      if( duration > 0 )
        SetVibrator( 1, duration );
    }
    #endregion

    #region EnableTrigger
    /// <summary>
    /// The bool is marshalled as a 4-byte Win32 BOOL.
    /// </summary>
    public override void EnableTrigger( bool enable ) {
      int ret = SetTriggerKey( enable );
      CheckError("SetTriggerKey", ret );
    }
    #endregion EnableTrigger

    #region Подверсии бибилотеки
    [DllImport("ReaderDll_9500PPC.dll", EntryPoint="GetDllVer")]
    static extern int GetDllVer( [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] szSN, int size );
    #endregion

    #region KernelIoControl
    [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
    static extern int KernelIoControl_DeviceID(
      uint dwIoControlCode,
      IntPtr InData,
      int InDataSize,
      ref DEVICE_ID /* out */ OutData,
      int nOutDataSize,
      ref int lpBytesReturned );

    const uint FILE_DEVICE_HAL = 0x101;
    const uint METHOD_BUFFERED = 0;
    const uint FILE_ANY_ACCESS = 0;
    const uint IOCTL_HAL_GET_DEVICEID = 
      (((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED));

    [StructLayout(LayoutKind.Sequential)]
    struct DEVICE_ID {
      public int dwSize;
      public int dwPresetIDOffset;
      public int dwPresetIDBytes;
      public int dwPlatformIDOffset;
      public int dwPlatformIDBytes;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst=512)]
      public byte[] Data;
    }
    #endregion

    /// <summary>
    /// The getter returns the cached mode, not gsGoodRead from the reader, which Initialize leaves
    /// at 3.
    /// </summary>
    public override GoodReadSoundMode GoodReadSound {
      get {
        return mGoodReadSound;
      }
      set {
        // Cached before the device write, so a failed write still leaves the new mode stored.
        mGoodReadSound = value;
        ReaderParam p = ReaderSettings;
        if( mGoodReadSound == GoodReadSoundMode.StandardTerminalSound )
          p.gsGoodRead = 2;
        else
          p.gsGoodRead = 0;
        ReaderSettings = p;
        // Set true only for InternalWinBarcodeLibSound, and false for every other mode.
        BarcodeReader.PlayInternalGoodReadSound = mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound;
      }
    }

    private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;


    #region Перечисления структуры и пр. типы из dll
    /// <summary>
    /// CheckError throws for every negative value, warnings included, and uses these names in its
    /// message. Values missing here are reported as unknown.
    /// </summary>
    enum ErrorCode : int {
      //  translation of Error code to message string
      //	-1 ~ -50     Warnings
      W_READER_ALREADY_INIT		=	-51,	// 中文: 重復 Initial Reader

      //	-51 ~ -100   Notices
      //	-101 ~ -150  Functions calling error
      E_READER_NOT_INIT			=	-101,	// 中文: Reader 尚未 Initial
      E_READER_INIT_FAILED		=	-102,	// 中文: Reader Initial 失敗
      E_READER_BC_RESET_FAILED	=	-111,	// 中文: Reader Reset 條碼部份失敗
      E_READER_RFID_RESET_FAILED	=	-112,	// 中文: Reader Reset RFID 部份失敗
      E_READER_RESET_FAILED		=	-113,	// 中文: Reader Reset 失敗
      E_READER_GET_PARAM_FAILED	=	-121,	// 中文: Reader 取 DC 參數失敗
      E_READER_SET_PARAM_FAILED	=	-122,	// 中文: Reader 設 DC 參數失敗
      E_READER_NO_SPEC_DC_BC		=	-131,	// 中文: Reader 指定的 DC 並非 BC
      E_READER_NO_SPEC_DC_RFID	=	-132,	// 中文: Reader 指定的 DC 並非 RFID
      E_READER_NO_SPEC_DC		=	-133,	// 中文: Reader 指定的 DC 非 BC 或 RFID

      //	-151 ~ -200  Speaker Device Error
      //	-201 ~ -250  Vibration Device Error
      E_SOUND_INVALID_INDEX		=	-241,	// 中文: Reader 指定聲音不正確
      E_SOUND_INVALID_PATH		=	-242,	// 中文: Reader 指定聲音之 Path 不正確
      E_SOUND_PALY_FAILED		=	-243,	// 中文: Reader 播放聲音失敗
      E_VIBRATOR_INVALID_MODE	=	-251,	// 中文: 指定的震動模式不正確
      E_VIBRATOR_INVALID_DURATION=	-252, 	// 中文: 指定震動的時間不正確

      //	-251 ~ -300  RFID Error
      E_TAG_READ_FAILED			=	-272,	// 中文: 讀 TAG 失敗
      E_TAG_VALUE_OVER_RANGE		=	-273,	// 中文: 寫 TAG 值不正確
      E_TAG_INVALID_LENGTH		=	-274,	// 中文: TAG 長度不正確
      E_TAG_GET_DATA_FAILED		=	-275,	// 中文: 取得 TAG 資料失敗

      E_TAG_WRITE_FAILED			=	-276,	// 中文: 寫 TAG 失敗
      E_TAG_CANNOT_WRITE			=	-277,	// 中文: TAG 不能被寫
      E_TAG_NO_TAG				=	-278,	// 中文: 這範圍沒有 TAG
      E_TAG_WRITE_TIMEOUT		=	-279,	// 中文: 寫某 TAG 時時間超過系統所預設之時間
      E_TAG_CANNOT_READ			=	-280,	// 中文: TAG 不能被讀
      E_TAG_READ_TIMEOUT		=	-281,	// 中文: 讀某 TAG 時時間超過系統所預設之時間

      //	-301 ~ -350  Buffers Error
      E_BUFF_IS_TOO_SMALL		=	-300,	// 中文: Buffer 長度不足
    };

    [Flags]
      enum DCType : byte {
        OneDim      =	0x0001,	// 中文: 一維碼
        OneDimLong  =	0x0002,	// 中文: 一維碼長條
        TwoDim      =	0x0004,	// 中文: 二維碼
        RFID        =	0x0020,	// 中文: RFID
      }

    /// <summary>
    /// Passed by value as a single byte, since the enum's underlying type is byte.
    /// </summary>
    enum ReaderType : byte {
      Barcode     =	0x0007,	// 代表 BarcodeOne,BarcodeTwo,BarcodeTwoE and BarcodeThree 
      RFID        =	0x0020,	// 代表 RFID
      All         =	0x00FF,	// 代表 Barcode and RFID
    }

    enum ReadRedundancy : byte {
      No    = 0,  // 相關碼符不需反覆測試
      One   = 1,  // 相關碼符需反覆測試1次
      Two   = 2,  // 相關碼符需反覆測試2次
      Three = 3,  // 相關碼符需反覆測試3次
    }

    /// <summary>
    /// Every member is a byte, a byte array or a struct of bytes, so Pack = 1 leaves nothing to pad
    /// and the block is 401 bytes. Offsets: CtrlDCtype 0, bcBC 1 to 100, Padding1 101 to 340,
    /// gsActiveDC 341, gsPrefixCode 349, gsSuffixCode 360, Reserve 373 to 400. Any size change
    /// moves every later field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
      private struct ReaderParam {
        // Condition Control
        [MarshalAs(UnmanagedType.U1)]
        public DCType CtrlDCtype;

        // Setting and Query for Barcode
        public BARCODE bcBC;
        /// <summary>
        /// The 240 bytes between the barcode block and the common settings keep gsActiveDC at
        /// offset 341.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=240)]
        byte[] Padding1;

        // Setting and Query for RFID

        // Common Setting and Query
        [MarshalAs(UnmanagedType.U1)]
        public ReaderType gsActiveDC;                //Active DC
        public byte gsGoodRead;
        public byte gsWarningBeep;
        [MarshalAs(UnmanagedType.U1)]
        public bool gsEnaVibrator;
        public byte gsVibraDuration;
        [MarshalAs(UnmanagedType.U1)]
        public bool gsSendDecodeData;                //Send Decode Data or Only Send Buffered Data
        public byte gsAutoEnterWay;
        public byte gsAutoEnterChar;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public byte[] gsPrefixCode;                //自訂 Prefix Code
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public byte[] gsSuffixCode;                //自訂 Suffix Code
        [MarshalAs(UnmanagedType.U1)]
        public bool gsShowCodeType;
        [MarshalAs(UnmanagedType.U1)]
        public bool gsShowCodeLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
        byte[] Reserve;                                      //for future use
      }

    /// <summary>
    /// There is no StructLayout attribute, but structs default to sequential layout and all members
    /// are bytes. It therefore marshals as 100 bytes: 77 of symbology structs, four option bytes
    /// and 19 reserved.
    /// </summary>
    private struct BARCODE {
      public CODE39 bcCode39;	//9擴充參數 Code39
      public ITPHARMA bcItPharma;	//2擴充參數 Italian Pharmacode
      public FRPHARMA bcFrPharma;	//2擴充參數 French Pharmacode	= TriOptic
      public INDUST25 bcIndust25;	//7擴充參數 Industrial 2 of 5
      public INTER25 bcInter25;	//7擴充參數 "IATA 2 of 5", "Interleaved 2 of 5"
      public MATRIX25 bcMatrix25;	//7擴充參數 Matrix 2 of 5
      public CODABAR bcCodabar;	//2擴充參數 Codabar
      public MSI bcMSI;	//6擴充參數 MSI-Plessey
      public PLESSEY bcPlessey;	//3擴充參數 U.K. Plessey
      public UPCE bcUPCE;	//6擴充參數 UPC-E
      public EAN8 bcEAN8;	//5擴充參數 EAN-8
      public EAN13 bcEAN13;	//5擴充參數 UPC-A, EAN-13
      public TELEPEN bcTelepen;	//2擴充參數 Telepen
      public RSS14 bcRSS14;	//4擴充參數 UCC/EAN-128, RSS-14, RSS-14 STACKED
      public RSS14LIM bcRSS14Lim;	//4擴充參數 RSS-14 Limited
      public RSS14EXP bcRSS14Exp;	//2擴充參數 RSS-14 Expanded
      public CODE93 bcCode93;	//無擴充參數 PDF 417	= Code93	= Ponta
      public CODE128 bcCode128;	//無擴充參數 Code 128
      public EAN128 bcEAN128;	//2擴充參數 SECURE 128, EAN128	= HomeDepotBarcode

      [MarshalAs(UnmanagedType.U1)]
      public ScanMode gsScanMode;			//ScanMode
      public byte gsTimeOut;				//TimeOut（02~255 SEC）
      [MarshalAs(UnmanagedType.U1)]
      public ReadRedundancy gsReadRedundancy;		//Read Redudancy
      [MarshalAs(UnmanagedType.U1)]
      public bool gsNegativeBC;			//Decode Negative Barcode Option
      /// <summary>
      /// Brings BARCODE to 100 bytes, so the fields after it in ReaderParam keep their offsets.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst=19)]
      byte[] Reserve;				//for future use
    }

    public struct CODE39 {
      public byte Enabled;			//啟用 Code39
      public byte SendStartStop;		//包含 Start & Stop
      public byte VerifyCheck;		//啟用 Checksum Verify
      public byte SendChecksum;		//傳送 Checksum
      public byte FullASCII;		//All ASCII
    }

    public struct ITPHARMA {
      public byte Enabled;			//啟用 Italian Pharmacode
      public byte SendChecksum;		//傳送 Checksum
    }

    public struct FRPHARMA {
      public byte Enabled;			//啟用 French Pharmacode
      public byte SendChecksum;		//傳送 Checksum
    }

    public struct INDUST25 {
      public byte Enabled;			//啟用 Industrial 2 of 5
      public byte SelStartStop;			//Start/Stop 0=0009/9009, 3=77/777 5=505/5555 6=606/6666 6=707/7777
      public byte VerifyCheck;			//啟用 Checksum Verify
      public byte SendChecksum;			//傳送 Checksum
      public byte LenFormat;			//Length 0=Any Length 1=Length Within Range 2=Fix Length
      public byte LenParam1;			//Param>0	= LenMax, else LenMin
      public byte LenParam2;			//Param>0	= LenMax, else LenFixed
    }

    public struct INTER25 {
      public byte Enabled;			//啟用 "IATA 2 of 5", "Interleaved 2 of 5"
      public byte SelStartStop;			//Start/Stop 0=0009/9009, 3=77/777 5=505/5555 6=606/6666 6=707/7777
      public byte VerifyCheck;			//啟用 Checksum Verify
      public byte SendChecksum;			//傳送 Checksum
      public byte LenFormat;			//Length 0=Any Length 1=Length Within Range 2=Fix Length
      public byte LenParam1;			//Param>0	= LenMax, else LenMin
      public byte LenParam2;			//Param>0	= LenMax, else LenFixed
    }

    public struct MATRIX25 {
      public byte Enabled;			//啟用 Matrix 2 of 5
      public byte SelStartStop;			//Start/Stop 0=0009/9009, 3=77/777 5=505/5555 6=606/6666 6=707/7777
      public byte VerifyCheck;			//啟用 Checksum Verify
      public byte SendChecksum;			//傳送 Checksum
      public byte LenFormat;			//Length 0=Any Length 1=Length Within Range 2=Fix Length
      public byte LenParam1;			//Param>0	= LenMax, else LenMin
      public byte LenParam2;			//Param>0	= LenMax, else LenFixed
    }

    public struct CODABAR {
      public byte Enabled;			//啟用 Codabar
      public byte SelStartStop;			//Start/Stop 0=abcd/abcd, 1=ABCD/ABCD, 3=abcd/tn*e, 4=abcd/DC2E, 5=ABCD/DC4E
    }

    public struct MSI {
      public byte Enabled;			//啟用 MSI-Plessey
      public byte SelVerifyChecksum;		//0=無, 1=單一 Checksum, 2=Double Checksum 
      public byte SelSendCheckSum;		//0=不傳送, 1=Include Checksum, 9=真傳送 
      public byte LenFormat;			//Length 0=Any Length 1=Length Within Range 2=Fix Length
      public byte LenParam1;			//Param>0	= LenMax, else LenMin
      public byte LenParam2;			//Param>0	= LenMax, else LenFixed
    }

    public struct PLESSEY {
      public byte Enabled;			//啟用 U.K. Plessey
      public byte ConvertToUK;			//轉換成 US Plessey
      public byte SendChecksum;			//傳送 Checksum
    }

    public struct UPCE {
      public byte Enabled;			//啟用 UPC-E
      public byte ConvertToUPCA;		//轉換成 UPC-A
      public byte SendSysNumber;		//傳送 SysNumber
      public byte SendChecksum;			//傳送 Checksum
      public byte UseAddon2;			//使用 Addon 2
      public byte UseAddon5;			//使用 Addon 5
    }

    public struct EAN8 {
      public byte Enabled;			//啟用 EAN-8
      public byte SendChecksum;			//傳送 Checksum
      public byte UseAddon2;			//使用 Addon 2
      public byte UseAddon5;			//使用 Addon 5
      public byte ConvertToEAN13;		//轉換成 EAN-13
    }

    public struct EAN13 {
      public byte Enabled;			//啟用 UPC-A, EAN-13
      public byte ISBNConversion;		//啟用 BOOKLAND EAN (ISBN Format)
      public byte ISSNConversion;		//啟用 Journal EAN (ISSN Format)
      public byte SendChecksum;			//傳送 Checksum
      public byte UseAddon2;			//使用 Addon 2
      public byte UseAddon5;			//使用 Addon 5
      public byte SendUPCAsysNumber;		//傳送 UPCA SYSNumber
      public byte SendUPCAchecksum;		//傳送 UPCA CheckSum
      public byte ConvUPCAtoEAN13;		//Convert All UPCA to EAN13
    }

    public struct TELEPEN {
      public byte Enabled;			//啟用 Telepen
      public byte Format;			//Format 0=NUMERIC, 1=ASCII
    }

    public struct RSS14 {
      public byte Enabled;			//啟用 UCC/EAN-128, RSS-14, RSS-14 STACKED
      public byte SendChecksum;			//傳送 Checksum
      public byte SendAppID;			//傳送 AppID
      public byte SendCodeID;			//傳送 2D CodeID
    }

    public struct RSS14LIM {
      public byte Enabled;			//啟用 RSS-14 Limited
      public byte SendChecksum;			//傳送 Checksum
      public byte SendAppID;			//傳送 AppID
      public byte SendCodeID;			//傳送 2D CodeID
    }

    public struct RSS14EXP {
      public byte Enabled;			//啟用 RSS-14 Expanded, RSS_Expanded_With_Linear_Component
      public byte SendCodeID;			//傳送 2D CodeID
    }

    public struct CODE93 {
      public byte Enabled;			//啟用 PDF 417	= Code93	= Ponta
    }

    public struct CODE128 {
      public byte Enabled;			//啟用 Code 128
    }

    public struct EAN128 {
      public byte Enabled;			//啟用 SECURE 128	= EAN128	= HomeDepotBarcode
      public byte SendCodeID;			//傳送 2D CodeID
    }
    #endregion
  }
}
