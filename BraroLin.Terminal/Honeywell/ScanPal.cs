using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using log4net;
using BraroLin.Terminal.Hardware;
using System.IO;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Honeywell
{
  /// <summary>
  /// Singleton driver. TestIfTerminalIsSupported must succeed before Initialize or any symbology
  /// call, because it selects the code table and fills the reverse map.
  /// </summary>
  internal sealed class ScanPal : ReaderBase
  {
    private static Dictionary<string, TerminalModel> _knownModelNames;
    private static Dictionary<Symbology, int> _symbologyCodesIS4813;
    private static Dictionary<Symbology, int> _symbologyCodes2D;

    /// <summary>
    /// The instance is created before the tables are filled. This is harmless because the private
    /// constructor only obtains a logger.
    /// </summary>
    static ScanPal()
    {
      _instance = new ScanPal();

      _knownModelNames = new Dictionary<string, TerminalModel>();
      _knownModelNames.Add("O5100", TerminalModel.HoneywellScanPal5100);

      // Codes for the IT5300 engine. Values must be unique within a table:
      // TestIfTerminalIsSupported inverts the table with Add, and a duplicate would throw there
      // and make detection fail.
      _symbologyCodes2D = new Dictionary<Symbology, int>();
      _symbologyCodes2D.Add(Symbology.Codabar, 1);
      _symbologyCodes2D.Add(Symbology.Code11, 2);
      _symbologyCodes2D.Add(Symbology.Code32, 32);
      _symbologyCodes2D.Add(Symbology.Code39, 4);
      _symbologyCodes2D.Add(Symbology.Code93, 6);
      _symbologyCodes2D.Add(Symbology.Code128, 3);
      _symbologyCodes2D.Add(Symbology.DataMatrix, 8);
      _symbologyCodes2D.Add(Symbology.EAN13, 10);
      _symbologyCodes2D.Add(Symbology.EAN8, 9);
      _symbologyCodes2D.Add(Symbology.EAN128, 40);
      _symbologyCodes2D.Add(Symbology.Interleaved25, 11);
      _symbologyCodes2D.Add(Symbology.Standard25, 44);
      _symbologyCodes2D.Add(Symbology.LabelCode, 46);
      _symbologyCodes2D.Add(Symbology.Plessey, 34);
      _symbologyCodes2D.Add(Symbology.QR, 17);
      _symbologyCodes2D.Add(Symbology.RSS14, 18);
      _symbologyCodes2D.Add(Symbology.Telepen, 37);
      _symbologyCodes2D.Add(Symbology.UPC_A, 19);
      _symbologyCodes2D.Add(Symbology.UPC_E, 49);

      // Codes for the IS4813 engine, with the same uniqueness rule. One Symbology maps to
      // different numbers per engine; for example, Code39 is 4 on the IT5300 but 5 here.
      _symbologyCodesIS4813 = new Dictionary<Symbology, int>();
      _symbologyCodesIS4813.Add(Symbology.Codabar, 9);
      _symbologyCodesIS4813.Add(Symbology.Code11, 12);
      _symbologyCodesIS4813.Add(Symbology.Code39, 5);
      _symbologyCodesIS4813.Add(Symbology.Code93, 6);
      _symbologyCodesIS4813.Add(Symbology.Code128, 8);
      _symbologyCodesIS4813.Add(Symbology.EAN13, 4);
      _symbologyCodesIS4813.Add(Symbology.EAN8, 3);
      _symbologyCodesIS4813.Add(Symbology.RSS14, 21);
      _symbologyCodesIS4813.Add(Symbology.RSSExpanded, 23);
      _symbologyCodesIS4813.Add(Symbology.RSSLimited, 22);
      _symbologyCodesIS4813.Add(Symbology.MSI, 10);
      _symbologyCodesIS4813.Add(Symbology.Plessey, 11);
      _symbologyCodesIS4813.Add(Symbology.UPC_A, 1);
      _symbologyCodesIS4813.Add(Symbology.UPC_E, 2);
      _symbologyCodesIS4813.Add(Symbology.Telepen, 19);
      _symbologyCodesIS4813.Add(Symbology.Standard25, 14);
      _symbologyCodesIS4813.Add(Symbology.Interleaved25, 7);
    }

    #region Внутреннее состояние

    private static ScanPal _instance;
    private ILog _log;

    /// <summary>
    /// Серийный номер считывателя, определяемый по GetDeviceId в TestIfTerminalIsSupported
    /// </summary>
    private string _serialNumber;

    /// <summary>
    /// Тип считывателя
    /// </summary>
    private TerminalModel _model;

    /// <summary>
    /// Режим сканирования
    /// </summary>
    private ScanMode _scanMode = ScanMode.Laser;

    /// <summary>
    /// Режим подачи звукового сигнала "внимание"
    /// </summary>
    private GoodReadSoundMode _sound = GoodReadSoundMode.StandardTerminalSound;

    /// <summary>
    /// Инициализировано ли надлежащим образом устройство.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Соответствующий данному типу считывателя словарь, в котором ключом является
    /// элемент перечисления Symbology, а значением - код типа штрихкодов, принятый для
    /// данной модели считывателя.
    /// </summary>
    private Dictionary<Symbology, int> _symbologyCodes;

    /// <summary>
    /// Код типа штрихкодов -> тип штрихкодов.
    /// </summary>
    private Dictionary<int, Symbology> _symbologies;

    #endregion

    private ScanPal()
    {
      _log = LogManager.GetLogger(this.GetType());
    }

    internal static ScanPal Instance
    {
      get { return _instance; }
    }

    public override void Initialize(ReaderType readerType)
    {
      if (_initialized)
        return;

      // The subclass window must exist before BcdSetHWND receives its handle, and the hook is
      // registered before scanning is enabled.
      Subclassing.InitializeSubclass();
      Subclassing.RegisterHook(ScanPalImports.Consts.WM_SCANNED,
        new WindowProcDelegate(OnScannedMessage));

      ScanPalImports.BcdOpen();
      // Results are requested as user messages to the subclass window, and OnScannedMessage reads
      // them.
      ScanPalImports.BcdSetResultType(ScanPalImports.ResultType.UserMsg);
      ScanPalImports.BcdSetHWND(Subclassing.WindowHandle);
      ScanPalImports.BcdEnable(true);
      EnableTrigger(true);

      // Синхронизация внутренних переменных, определяющих режим работы считывателя,
      // с текущим состоянием используемой библиотеки. Такая необходимость возникает
      // потому, что пользовательская программа может работать непосредственно с 
      // библиотеками Honeywell, а не через BarcodeReader.

      ScanPalImports.BCD_CONFIG config = new ScanPalImports.BCD_CONFIG();
      ScanPalImports.BcdGetConfig(ref config);

      // Continuous mode is checked first, so if the library reports both it and autoscan, the mode
      // is taken as Memory.
      if (ScanPalImports.BcdGetContinuousMode())
        _scanMode = ScanMode.Memory;
      else if (config.config_bautoscan != 0)
        _scanMode = ScanMode.Repeat;
      else
        _scanMode = ScanMode.Laser;

      // Библиотеке BarcodeReader свойственно воспроизводить стандартный для терминала
      // рабочий звуковой сигнал (GoodReadSoundMode.StandardTerminalSound) при вызове
      // обработчиков события BarcodeReader.GoodRead. В случае ScanPal 5100 такое
      // поведение может быть нежелательным, поскольку библиотеки Honeywell уже издают
      // стандартный сигнал при захвате штрихкода. Теперь BarcodeReader по умолчанию
      // не воспроизводит звук. Тем не менее, состоянием этого параметра может управлять
      // приложение.
      BarcodeReader.PlayInternalGoodReadSound = false;

      // Режим "mute" возможен только, когда звук вообще отключен. Если мы ранее (до вызова
      // BarcodeReader.Initialize) отключили звук через библиотеку Honeywell, то мы должны
      // отобразить это в свойстве GoodReadSound, если оно прежде не было изменено приложением.
      // Если же уже был загружен режим отключения звука, следует его сохранить.

      if (config.config_bbeep != 0)
        _sound = GoodReadSoundMode.StandardTerminalSound;
      else if (BarcodeReader.PlayInternalGoodReadSound)
        GoodReadSound = GoodReadSoundMode.StandardTerminalSound;
      else
        _sound = GoodReadSoundMode.Mute;

      // This is set only at the end, so an exception above leaves the reader uninitialized and a
      // later call repeats the whole setup.
      _initialized = true;
    }

    public override void Terminate()
    {
      if (!_initialized)
        return;

      // Scanning is disabled before closing. Clearing _initialized afterwards makes
      // OnScannedMessage drop any WM_SCANNED still queued.
      ScanPalImports.BcdEnable(false);
      ScanPalImports.BcdClose();
      Subclassing.TerminateSubclass();
      _initialized = false;
    }

    public override bool TestIfTerminalIsSupported()
    {
      // Cheap file checks run first, before any native call is attempted.
      if (!File.Exists(@"\Windows\BCDCore.dll"))
        return false;
      if (!File.Exists(@"\Windows\UnitApi.dll"))
        return false;

      try
      {
        string oem = Util.GetOemInfo();
        if (oem != "Honeywell")
          return false; 

        // A name not found in _knownModelNames rejects the terminal, and TryGetValue then leaves
        // _model at its default value.
        StringBuilder sb = new StringBuilder(256);
        ScanPalImports.GetModelName(sb);
        if (!_knownModelNames.TryGetValue(sb.ToString(), out _model))
        {
          _log.WarnFormat("ScanPal: неизвестная модель (GetModelName): {0}", sb.ToString());
          return false;
        }

        ScanPalImports.ScannerType scannerType;
        if (!ScanPalImports.GetScannerType(out scannerType))
          return false;

        // The scanner engine decides which code table applies. Any other engine rejects the
        // terminal.
        if (scannerType == ScanPalImports.ScannerType.SCANNER_TYPE_IT5300)
          _symbologyCodes = _symbologyCodes2D;
        else if (scannerType == ScanPalImports.ScannerType.SCANNER_TYPE_IS4813)
          _symbologyCodes = _symbologyCodesIS4813;
        else
        {
          _log.ErrorFormat("На Honeywell ScanPal 5100 обнаружен неизвестный считыватель штрихкодов (код {0}).", (int)scannerType);
          return false;
        }

        // The reverse map is rebuilt on every call, so it always matches the table chosen just
        // above.
        _symbologies = new Dictionary<int, Symbology>(); 
        foreach (KeyValuePair<Symbology, int> kvp in _symbologyCodes) 
          _symbologies.Add(kvp.Value, kvp.Key);

        StringBuilder oSystemId = new StringBuilder(256);
        StringBuilder oSystemIdInter = new StringBuilder(256);
        ScanPalImports.GetDeviceId(oSystemId, oSystemId.Capacity, oSystemIdInter, oSystemIdInter.Capacity);
        // The serial number is taken from the second output buffer. An empty value rejects the
        // terminal.
        _serialNumber = oSystemIdInter.ToString();
        if (string.IsNullOrEmpty(_serialNumber))
        {
          _log.Warn("ScanPal: пустой серийный номер");
          return false;
        }
        
        return true;
      }
      catch (Exception)
      {
        // Any exception during detection, including a native library that cannot be loaded, counts
        // as "not supported".
        return false;
      }
    }

    public override TerminalManufacturer Manufacturer
    {
      get { return TerminalManufacturer.Honeywell; }
    }

    public override TerminalModel Model
    {
      get { return _model; }
    }

    public override bool Supports(ReaderOptions Option)
    {
      switch (Option)
      {
        case ReaderOptions.SerialNumber:
        case ReaderOptions.ScanMode:
        case ReaderOptions.Symbologies:
        case ReaderOptions.TimeOut:
        case ReaderOptions.Led:
        case ReaderOptions.Backlight:
        case ReaderOptions.Config:
          return true;

        default:
          return false;
      }
    }

    public override string SerialNumber
    {
      get { return _serialNumber; }
    }

    public override ScanMode ScanMode
    {
      get
      {
        return _scanMode;
      }
      set
      {
        // Any value other than Memory or Repeat is stored and applied as Laser. Each branch
        // switches the other mode off first, so continuous mode and autoscan are never requested
        // together.
        _scanMode = value;
        if (_scanMode == ScanMode.Memory)
        {
          ScanPalImports.BcdEnableAutoScan(false);
          ScanPalImports.BcdSetContinuousMode(true);
        }
        else if (_scanMode == ScanMode.Repeat)
        {
          ScanPalImports.BcdSetContinuousMode(false);
          ScanPalImports.BcdEnableAutoScan(true);
        }
        else
        {
          _scanMode = ScanMode.Laser;
          ScanPalImports.BcdSetContinuousMode(false);
          ScanPalImports.BcdEnableAutoScan(false);
        }
      }
    }

    public override ISymbologies Symbologies
    {
      get { return new ScanPalSymbologies(this); }
    }

    public override TimeSpan TimeOut
    {
      get
      {
        // Тоже самое поле config_dwtriggertimeout имеется только (!) в BCD_CONFIG, 
        // почему-то отсутствует вместе со всеми параметрами типа штрихкодов в BC_CONFIG.

        ScanPalImports.BCD_CONFIG config = new ScanPalImports.BCD_CONFIG();
        ScanPalImports.BcdGetConfig(ref config);
        // Example: a stored trigger timeout of 3000 gives 3 seconds.
        return TimeSpan.FromMilliseconds(config.config_dwtriggertimeout);
      }
      set
      {
        // Судя по коду библиотеки "old_scan_bcdcore.dll", устанавливать TimeOut 
        // в миллисекундах нужно только с помощью функции BcdSetTrigTimeout.

        ScanPalImports.BcdSetTrigTimeout((int)value.TotalMilliseconds);
      }
    }

    public override void EnableTrigger(bool enable)
    {
      ScanPalImports.BcdTriggerEnable(enable);
    }

    public override GoodReadSoundMode GoodReadSound
    {
      get
      {
        return _sound;
      }
      set
      {
        // InternalWinBarcodeLibSound is mapped to the terminal sound because the library's own
        // good-read sound is always switched off here. Only StandardTerminalSound leaves the
        // hardware beep on.
        _sound = value;
        if (_sound == GoodReadSoundMode.InternalWinBarcodeLibSound)
          _sound = GoodReadSoundMode.StandardTerminalSound;

        ScanPalImports.BcdEnableBeep(_sound == GoodReadSoundMode.StandardTerminalSound);
        BarcodeReader.PlayInternalGoodReadSound = false;
      }
    }

    public override void SetLed(bool on)
    {
      ScanPalImports.ScanLEDTurnOn(ScanPalImports.LedColor.Red,
        on ? ScanPalImports.LedStatus.On : ScanPalImports.LedStatus.Off);
    }

    public override void SetBacklight(bool on)
    {
      ScanPalImports.BacklightTurnOn(on);
    }

    public override void LoadConfig(string configFileName)
    {
      // The buffer is exactly the size of BCD_CONFIG. A shorter file throws before anything
      // reaches the scanner, and bytes past that size are ignored.
      byte[] buf = new byte[Marshal.SizeOf(typeof(ScanPalImports.BCD_CONFIG))];
      using (FileStream s = File.Open(configFileName, FileMode.Open,
        FileAccess.Read, FileShare.Read))
      {
        int count = s.Read(buf, 0, buf.Length);
        if (count != buf.Length)
          throw new Exception(string.Format("Конфигурационный файл для " +
            "ScanPal 5100 должен иметь размер {0} байт.", buf.Length));
      }
      ScanPalImports.BcdSetConfig(buf);
    }


    public void SaveConfig(string configFileName)
    {
      byte[] buf = new byte[Marshal.SizeOf(typeof(ScanPalImports.BCD_CONFIG))];
      // This writes the raw BCD_CONFIG bytes, the same size LoadConfig requires, so a saved file
      // can be loaded back. An existing file is overwritten.
      ScanPalImports.BcdGetConfig(buf);
      using (FileStream s = File.Open(configFileName, FileMode.Create,
        FileAccess.Write, FileShare.Read))
      {
        s.Write(buf, 0, buf.Length);
      }
    }

    internal IntPtr OnScannedMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
    {
      // Игнорируем сообщения, которые появились в очереди после вызова BcdClose()
      if (uMsg == ScanPalImports.Consts.WM_SCANNED && _initialized)
      {
        // Вообще-то в BarcodeReader ошибки не тестируются, поскольку это обязанность
        // библиотеки BarcodeReader. Но здесь возникает ошибка при "регулировке",
        // и пользователь должен видеть сообщение об ошибке. Очевидно, это делается
        // только в этом месте, поскольку оно связано с аппаратной спецификой.

        ScanPalImports.ERROR_BSCANNER error = (ScanPalImports.ERROR_BSCANNER)(int)lParam;
        // lParam carries the scan error code. Only an error-free scan produces a barcode; other
        // codes are dropped here.
        if (error == ScanPalImports.ERROR_BSCANNER.ERR_BSCANNER_NOERROR)
        {
          IntPtr ptr = ScanPalImports.BcdGetResult();
          if (ptr != IntPtr.Zero)
          {
            ScanPalImports.SCAN_RESULT result = (ScanPalImports.SCAN_RESULT)
              Marshal.PtrToStructure(ptr, typeof(ScanPalImports.SCAN_RESULT));
            string scanValue = result.szScanMaxValue;
            // The string comes from a fixed-size field, so the length value trims it. A length
            // larger than that string makes Substring throw.
            scanValue = scanValue.Substring(0, (int)result.unScanLength);

            Symbology sym;
            // Codes missing from the current table are still delivered, as Symbology.Unknown.
            if (!_symbologies.TryGetValue(result.barType, out sym))
              sym = Symbology.Unknown;

            // Всё, что релевантно в объекте result, уже извлечено в scanValue и sym.
            BarcodeReader.BarcodeProcessor.BeginProcessBarcode(scanValue, sym);
          }
        }
      }

      return IntPtr.Zero;
    }

    /// <summary>
    /// _symbologyCodes is null until TestIfTerminalIsSupported succeeds, so the symbology methods
    /// below require that call first.
    /// </summary>
    internal bool IsSymbologySupported(Symbology symbology)
    {
      return _symbologyCodes.ContainsKey(symbology);
    }

    /// <summary>
    /// Возвращает true, если данный тип штрихкодов разрешён для чтения.
    /// </summary>
    internal bool IsSymbologyEnabled(Symbology symbology)
    {
      // This throws for symbologies absent from the current engine's table, so callers should
      // check Supported first.
      int code;
      if (!_symbologyCodes.TryGetValue(symbology, out code))
        throw new NotSupportedException("Тип штрихкодов " + symbology + " не поддерживается.");

      return ScanPalImports.BcdIsBarcodeEnabled(code);
    }

    /// <summary>
    /// Разрешает или запрещает чтение штрихкодов данного типа.
    /// </summary>
    internal void EnableSymbology(Symbology symbology, bool enabled)
    {
      int code;
      if (!_symbologyCodes.TryGetValue(symbology, out code))
        throw new NotSupportedException("Тип штрихкодов " + symbology + " не поддерживается.");

      ScanPalImports.BcdEnableBarcode(code, enabled);
    }
  }

}
