/*
 * Connects a Honeywell imager's decoder to the common reader interface. GetInstance creates one
 * shared reader, and Initialize builds the DecodeComponent and DecodeAssembly, then enables every
 * supported symbology through the Symbologies indexer. Decoded scans arrive through DecodeEvent,
 * their code id is translated by a static table, and they are passed to the most recently supplied
 * barcode processor. The per-symbology objects are thin wrappers that call back into the reader to
 * check support, read enabled state and switch decoding. Sound mode and scan timeout are kept in
 * fields, so values set before the component exists are applied when it is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using HHP.PDTDevice;
using HSM.Embedded.Decoding;
using log4net;
using BraroLin.Terminal;
using BraroLin.Common.ActiveSync;
using SymbologyFlags = BraroLin.Barcode.SymbologyFlags;

namespace BraroLin.Barcode.HoneywellAdapter
{
  /// <summary>
  /// Управление считывателем honeywell
  /// </summary>
  public class HoneywellDolphin70E : ReaderBase
  {
    /// <summary>
    /// Единственный экземпляр считывателя
    /// </summary>
    private static HoneywellDolphin70E _instance;
    /// <summary>
    /// Процессор для обработки ШК
    /// </summary>
    private static IBarcodeProcessor _barcodeProcessor;
    /// <summary>
    /// Компонента для DataCollection
    /// </summary>
    private DecodeComponent _decodeComponent;
    /// <summary>
    /// Еще одна компонента для DataCollection
    /// </summary>
    private DecodeAssembly _decodeAssembly;
    /// <summary>
    /// Passed to the DecodeComponent constructor when the component is created.
    /// </summary>
    private Container _container;
    /// <summary>
    /// Created once in the constructor and returned by Symbologies.
    /// </summary>
    private readonly HoneywellDolphin70ESymbologies _symbologies;
    /// <summary>
    /// Cached sound setting, On by default; copied to SoundOnDecode when the component is created
    /// and whenever the property is set.
    /// </summary>
    private GoodReadSoundMode _soundMode = GoodReadSoundMode.On;
    /// <summary>
    /// Timeout in milliseconds; null means it was never set, and the component's own default is
    /// then left alone.
    /// </summary>
    private int? _scanTimeout;
    /// <summary>
    /// Сопоставления символики BraroLin и декодера Honeywell
    /// </summary>
    private static readonly Dictionary<Symbology, SymbologyConfigurator.Symbologies> SymbologiesMapping =
      new Dictionary<Symbology, SymbologyConfigurator.Symbologies>();

    /// <summary>
    /// Сопоставления типов кодов
    /// </summary>
    private static readonly Dictionary<string, Symbology> SymbologyTypesMapping = new Dictionary<string, Symbology>();
    /// <summary>
    /// Сопоставление включения кодов
    /// </summary>
    private static readonly Dictionary<Symbology, Enum> EnabledSymbologiesEnumMapping =
      new Dictionary<Symbology, Enum>();

    /// <summary>
    /// Enabling one of these symbologies also rewrites its decoder configuration; the others, such
    /// as Codabar, Code39, MSI, Telepen, PDF417 and DataMatrix, are only switched on or off.
    /// </summary>
    private static readonly List<Symbology> SymbologyCanWriteConfig = new List<Symbology> {
      Symbology.Code11, Symbology.Code128, Symbology.Code32, Symbology.Code93, Symbology.UCCEAN128, Symbology.EAN13, Symbology.EAN8, Symbology.Code25InterLeaved, Symbology.Plessey, Symbology.UPCA, Symbology.UPCE, Symbology.RSS,
    };

    /// <summary>
    /// Fills three tables. SymbologiesMapping drives enabling and support checks,
    /// SymbologyTypesMapping translates the code id of a decode event, and
    /// EnabledSymbologiesEnumMapping supplies the decoder property keys that are read back to check
    /// enabled state.
    /// </summary>
    static HoneywellDolphin70E()
    {
      SymbologiesMapping[Symbology.Codabar] = SymbologyConfigurator.Symbologies.CodaBar;
      SymbologiesMapping[Symbology.Code11] = SymbologyConfigurator.Symbologies.Code11;
      SymbologiesMapping[Symbology.Code128] = SymbologyConfigurator.Symbologies.Code128;
      SymbologiesMapping[Symbology.Code32] = SymbologyConfigurator.Symbologies.Code32;
      SymbologiesMapping[Symbology.Code39] = SymbologyConfigurator.Symbologies.Code39;
      SymbologiesMapping[Symbology.Code93] = SymbologyConfigurator.Symbologies.Code93;
      SymbologiesMapping[Symbology.UCCEAN128] = SymbologyConfigurator.Symbologies.GS1_128;
      SymbologiesMapping[Symbology.EAN13] = SymbologyConfigurator.Symbologies.EAN13;
      SymbologiesMapping[Symbology.EAN8] = SymbologyConfigurator.Symbologies.EAN8;
      SymbologiesMapping[Symbology.Code25IATA] = SymbologyConfigurator.Symbologies.IATA25;
      SymbologiesMapping[Symbology.Code25InterLeaved] = SymbologyConfigurator.Symbologies.Int25;
      SymbologiesMapping[Symbology.MSI] = SymbologyConfigurator.Symbologies.MSI;
      SymbologiesMapping[Symbology.Plessey] = SymbologyConfigurator.Symbologies.Plessey;
      SymbologiesMapping[Symbology.Telepen] = SymbologyConfigurator.Symbologies.Telepen;
      SymbologiesMapping[Symbology.UPCA] = SymbologyConfigurator.Symbologies.UPCA;
      SymbologiesMapping[Symbology.UPCE] = SymbologyConfigurator.Symbologies.UPCE0;
      SymbologiesMapping[Symbology.RSS] = SymbologyConfigurator.Symbologies.RSS;
      SymbologiesMapping[Symbology.PDF417] = SymbologyConfigurator.Symbologies.PDF417;
      SymbologiesMapping[Symbology.DataMatrix] = SymbologyConfigurator.Symbologies.DataMatrix;

      // Keys are case-sensitive: "d" is EAN13 and "D" is EAN8; "e" is interleaved 2 of 5 and "E"
      // is UPCE. QR appears only here, so it can be reported from a scan but is not supported for
      // enabling.
      SymbologyTypesMapping["a"] = Symbology.Codabar;
      SymbologyTypesMapping["h"] = Symbology.Code11;
      SymbologyTypesMapping["j"] = Symbology.Code128;
      SymbologyTypesMapping["<"] = Symbology.Code32;
      SymbologyTypesMapping["b"] = Symbology.Code39;
      SymbologyTypesMapping["i"] = Symbology.Code93;
      SymbologyTypesMapping["I"] = Symbology.UCCEAN128;
      SymbologyTypesMapping["d"] = Symbology.EAN13;
      SymbologyTypesMapping["D"] = Symbology.EAN8;
      SymbologyTypesMapping["e"] = Symbology.Code25InterLeaved;
      SymbologyTypesMapping["g"] = Symbology.MSI;
      SymbologyTypesMapping["n"] = Symbology.Plessey;
      SymbologyTypesMapping["s"] = Symbology.QR;
      SymbologyTypesMapping["y"] = Symbology.RSS;
      SymbologyTypesMapping["f"] = Symbology.Code25IATA;
      SymbologyTypesMapping["t"] = Symbology.Telepen;
      SymbologyTypesMapping["c"] = Symbology.UPCA;
      SymbologyTypesMapping["E"] = Symbology.UPCE;
      SymbologyTypesMapping["r"] = Symbology.PDF417;
      SymbologyTypesMapping["w"] = Symbology.DataMatrix;

      // Values come from different enum types (linear, retail, matrix), so the table stores them
      // as Enum and passes them straight to GetDecoderProperty.
      EnabledSymbologiesEnumMapping[Symbology.Code11] = DecodeAssembly.LinearCodes.Code11;
      EnabledSymbologiesEnumMapping[Symbology.Code39] = DecodeAssembly.LinearCodes.Code39;
      EnabledSymbologiesEnumMapping[Symbology.Code128] = DecodeAssembly.LinearCodes.Code128;
      EnabledSymbologiesEnumMapping[Symbology.Code93] = DecodeAssembly.LinearCodes.Code93;
      EnabledSymbologiesEnumMapping[Symbology.Codabar] = DecodeAssembly.LinearCodes.Codabar;
      EnabledSymbologiesEnumMapping[Symbology.RSS] = DecodeAssembly.LinearCodes.RSS;
      EnabledSymbologiesEnumMapping[Symbology.MSI] = DecodeAssembly.LinearCodes.MSI;
      EnabledSymbologiesEnumMapping[Symbology.EAN13] = DecodeAssembly.RetailCodes.EAN13;
      EnabledSymbologiesEnumMapping[Symbology.EAN8] = DecodeAssembly.RetailCodes.EAN8;
      EnabledSymbologiesEnumMapping[Symbology.UCCEAN128] = DecodeAssembly.LinearCodes.GS1_128;
      EnabledSymbologiesEnumMapping[Symbology.Code25IATA] = DecodeAssembly.LinearCodes.IATA25;
      EnabledSymbologiesEnumMapping[Symbology.Code25InterLeaved] = DecodeAssembly.LinearCodes.Interleaved25;
      EnabledSymbologiesEnumMapping[Symbology.Telepen] = DecodeAssembly.LinearCodes.Telepen;
      EnabledSymbologiesEnumMapping[Symbology.UPCA] = DecodeAssembly.RetailCodes.UPCA;
      EnabledSymbologiesEnumMapping[Symbology.UPCE] = DecodeAssembly.RetailCodes.UPCE;
      EnabledSymbologiesEnumMapping[Symbology.PDF417] = DecodeAssembly.MatrixCodes.PDF417;
      EnabledSymbologiesEnumMapping[Symbology.DataMatrix] = DecodeAssembly.MatrixCodes.DataMatrix;
    }

    /// <summary>
    /// The trigger is controlled only through the scan keys and scanning lights in EnableScanning.
    /// </summary>
    public override void EnableTrigger(bool pEnable)
    {
      EnableScanning(pEnable);
    }

    public HoneywellDolphin70E()
    {
      _symbologies = new HoneywellDolphin70ESymbologies(this);
    }

    /// <summary>
    /// The processor is replaced on every call, even when the instance already exists, so decode
    /// events always go to the processor given most recently.
    /// </summary>
    public static ReaderBase GetInstance(IBarcodeProcessor barcodeProcessor)
    {
      _barcodeProcessor = barcodeProcessor;
      return _instance ?? (_instance = new HoneywellDolphin70E());
    }

    public override GoodReadSoundMode GoodReadSound
    {
      get { return _soundMode;  }
      set
      {
        _soundMode = value;
        if (_decodeComponent != null)
        {
          // Applied at once only if the component exists; otherwise EnableScanning copies the
          // cached mode when it creates the component.
          _decodeComponent.SoundOnDecode = _soundMode == GoodReadSoundMode.On;
        }
      }
    }

    public override void Initialize(ReaderType readerType)
    {
      // Already initialized. After Terminate the component is null, so a later call builds a fresh
      // one.
      if (_decodeComponent != null) return;
      LocalLog.Debug("HoneywellAdapter.HoneywellDolphin70E.Initialize");
      // Must come before the loop, because setting Enabled calls EnableSymbology, which uses
      // _decodeComponent.
      EnableScanning(true);

      if (_decodeAssembly == null)
      {
        _decodeAssembly = new DecodeAssembly();
      }

      // Включение всех доступных кодов
      for (int i = 0; i <= 104; ++i)
      {
        // Walks the integer values 0 to 104 and skips gaps in the enum; a defined value above 104
        // would never be enabled here.
        if (!Enum.IsDefined(typeof(Symbology), i))
        {
          continue;
        }
        ISymbology symbology = Symbologies[(Symbology)i];
        // For example QR is skipped, since SupportsSymbology finds it in neither table.
        if (!symbology.Supported) continue;
        symbology.Enabled = true;

      }
      LocalLog.Debug("HoneywellAdapter.HoneywellDolphin70E.Initialize - выход");
    }

    public override TerminalManufacturer Manufacturer
    {
      get { return TerminalManufacturer.Honeywell; }
    }

    public override ScanMode ScanMode
    {
      get { return ScanMode.TriggerScan; }
      // The setter ignores its value; the reader always reports trigger scanning.
      set { }
    }

    public override void SetLed(bool isOn)
    {
      // Drives LED 1 only.
      UtilMethods.SetLedStatus(UtilMethods.LedSelect.Led1, isOn ? UtilMethods.LedFlags.Led_On : UtilMethods.LedFlags.Led_Off);
    }

    public override ISymbologies Symbologies
    {
      get { return _symbologies; }
    }

    public override void Terminate()
    {
      // Unsubscribing before Dispose stops late events from reaching the handler, and setting null
      // lets Initialize rebuild the component.
      if (_decodeComponent != null)
      {
        _decodeComponent.DecodeEvent -= DecodeComponentDecodeEvent;
        _decodeComponent.Disconnect();
        _decodeComponent.Dispose();
        _decodeComponent = null;
      }
    }

    public override bool TestIfTerminalIsSupported()
    {
      return true;
    }

    /// <summary>
    /// This member, SerialNumber and Model always throw NotSupportedException, so callers must not
    /// use them with this reader.
    /// </summary>
    public override bool Supports(ReaderOptions option)
    {
      throw new NotSupportedException();
    }

    public override string SerialNumber
    {
      get { throw new NotSupportedException(); }
    }

    public override TerminalModel Model
    {
      get { throw new NotSupportedException(); }
    }

    public override TimeSpan TimeOut
    {
      get
      {
        // While the component exists, its own value is read back; otherwise the cached value is
        // used, or zero if none was set. For example, a timeout of 3 s set before Initialize reads
        // back as 3 s and reaches the component at creation.
        if (_decodeComponent != null)
          return TimeSpan.FromMilliseconds(_decodeComponent.ScanTimeout);
        return _scanTimeout.HasValue ? TimeSpan.FromMilliseconds(_scanTimeout.Value) : TimeSpan.Zero;
      }
      set
      {
        // The cast drops fractional milliseconds: 1.7 ms is stored as 1.
        _scanTimeout = (int)value.TotalMilliseconds;
        if (_decodeComponent != null)
          _decodeComponent.ScanTimeout = _scanTimeout.Value;
      }
    }

    public override void Vibrate(TimeSpan interval)
    {
      // Needs an initialized component; before Initialize or after Terminate this throws
      // NullReferenceException.
      _decodeComponent.Device.SetVibration((int)interval.TotalMilliseconds);
    }

    /// <summary>
    /// Управление сканированием
    /// </summary>
    /// <param name="pEnable"></param>
    private void EnableScanning(bool pEnable)
    {
      if (pEnable)
      {
        _container = new Container();
        // The component is created only once; later calls only turn the aimer, illumination and
        // scan keys back on.
        if (_decodeComponent == null)
        {
          _decodeComponent = new DecodeComponent(_container)
          {
            AimerDelay = 0,
            SoundOnDecode = _soundMode == GoodReadSoundMode.On,
            DecodeMode = DecodeComponent.DecodeModes.Imaging,
            ScanKeyOperation = DecodeComponent.ScanKeyOptions.LevelTriggered
          };
          _decodeComponent.DecodeEvent += DecodeComponentDecodeEvent;
          // Applies a timeout that was set before the component existed.
          if (_scanTimeout.HasValue)
            _decodeComponent.ScanTimeout = _scanTimeout.Value;
        }
        _decodeComponent.Device.AimerOn(true);
        _decodeComponent.Device.IlluminationOn(true);
        // Either scan key starts a scan.
        _decodeComponent.ScanKey = DecodeComponent.ScanKeys.Key1 | DecodeComponent.ScanKeys.Key2;
        _decodeComponent.ScanningLightsMode = DecodeComponent.ScanningLightsModes.ComponentSetting;
      }
      else
      {
        // If scanning was never enabled, there is nothing to switch off.
        if (_decodeComponent != null)
        {
          _decodeComponent.Device.AimerOn(false);
          _decodeComponent.Device.IlluminationOn(false);
          _decodeComponent.ScanKey = DecodeComponent.ScanKeys.None;
          _decodeComponent.ScanningLightsMode = DecodeComponent.ScanningLightsModes.AlwaysOff;
        }
      }
    }

    private void DecodeComponentDecodeEvent(object sender, DecodeAssembly.DecodeEventArgs e)
    {
      LocalLog.Debug("HoneywellAdapter.HoneywellDolphin70E.DecodeComponentDecodeEvent");
      LocalLog.Debug("HoneywellAdapter.HoneywellDolphin70E.DecodeComponentDecodeEvent: Message='{0}', Code='{1}', ResultCode={2}",
        e.Message, e.CodeId, e.ResultCode);
      // Only successful decodes are passed on; every other result code is only logged.
      if (e.ResultCode == DecodeAssembly.ResultCodes.DeRequestCompletedSuccess)
      {
        Symbology symbolName;
        // A code id missing from the table is still passed on, as Unknown.
        if (!SymbologyTypesMapping.TryGetValue(e.CodeId, out symbolName))
        {
          symbolName = Symbology.Unknown;
        }
        _barcodeProcessor.BeginProcessBarcode(e.Message, symbolName);
      }
      LocalLog.Debug("HoneywellAdapter.HoneywellDolphin70E.DecodeComponentDecodeEvent - выход");
    }

    internal bool IsSymbologyEnabled(Symbology symbology)
    {
      // Symbologies without a property key, such as QR, always report disabled.
      if (!EnabledSymbologiesEnumMapping.ContainsKey(symbology))
      {
        return false;
      }
      
      // Needs _decodeAssembly, which Initialize creates; only the value 1 counts as enabled.
      int result = _decodeAssembly.GetDecoderProperty(EnabledSymbologiesEnumMapping[symbology]);
      return result == 1;
    }

    internal void EnableSymbology(Symbology symbology, bool value)
    {
      // Throws KeyNotFoundException for a symbology missing from SymbologiesMapping; Initialize
      // only reaches here for supported ones.
      var d = SymbologiesMapping[symbology];
      _decodeComponent.EnableSymbology(d, value);
      // Only done when enabling; disabling leaves the stored configuration unchanged.
      if (value && SymbologyCanWriteConfig.Contains(symbology))
      {
        using (SymbologyConfigurator configurator = new SymbologyConfigurator(d))
        {
          configurator.Mask = SymbologyConfigurator.BitMasks.Active | SymbologyConfigurator.BitMasks.Length1 |
            SymbologyConfigurator.BitMasks.Length2;
          // Reads the current temporary configuration, adds AttemptToDecodeAsShort while keeping
          // the other flags, and writes it back; the using block disposes the configurator.
          configurator.ReadConfig(SymbologyConfigurator.SetupTypes.Temporary);
          configurator.Flags |= SymbologyConfigurator.SymbologyFlags.AttemptToDecodeAsShort;
          configurator.WriteConfig();
        }
      }
    }

    internal bool SupportsSymbology(Symbology symbology)
    {
      // PDF417 is also in SymbologiesMapping, so this check gives the same answer as the lookup
      // below.
      if (symbology == Symbology.PDF417) return true; //В этом аппарате PDF417 всегда поддерживается
      return SymbologiesMapping.ContainsKey(symbology);
    }
  }

  /// <summary>
  /// The indexer returns a new wrapper on every access and caches nothing; enabled state is held
  /// only by the decoder.
  /// </summary>
  class HoneywellDolphin70ESymbologies : ISymbologies
  {
    private readonly HoneywellDolphin70E _owner;

    internal HoneywellDolphin70ESymbologies(HoneywellDolphin70E pOwner)
    {
      _owner = pOwner;
    }

    public ISymbology this[Symbology symbology]
    {
      get { return new HoneywellDolphin70ESymbology(_owner, symbology); }
    }
  }

  /// <summary>
  /// Holds the reader and a symbology, and delegates every query and change to the reader.
  /// </summary>
  class HoneywellDolphin70ESymbology : ISymbology
  {
    private readonly HoneywellDolphin70E _owner;
    private readonly Symbology _symbology;

    internal HoneywellDolphin70ESymbology(HoneywellDolphin70E pOwner, Symbology pSymbology)
    {
      _owner = pOwner;
      _symbology = pSymbology;
    }

    #region ISymbology Members

    public bool Supported
    {
      get { return _owner.SupportsSymbology(_symbology); }
    }

    public bool Enabled
    {
      get { return _owner.IsSymbologyEnabled(_symbology); }
      set { _owner.EnableSymbology(_symbology, value); }
    }

    /// <summary>
    /// No per-symbology options: always None, and assignments are ignored.
    /// </summary>
    public SymbologyFlags Options
    {
      get { return SymbologyFlags.None; }
      set { }
    }

    #endregion
  }
}
