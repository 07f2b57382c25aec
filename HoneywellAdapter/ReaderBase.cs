/*
 * Adapts the Honeywell decoding component to ReaderBase. One shared instance owns a
 * DecodeComponent, which listens to the trigger key, and a DecodeAssembly, which is used for
 * symbology settings and LEDs. Initialize builds the component and then turns on every supported
 * symbology. After that, each successful decode is turned from its code id into a Symbology and
 * passed to the static barcode processor. The timeout and sound settings are kept in fields, so
 * values set while the component does not exist are applied when it is next built.
 */
namespace BraroLin.Barcode.HoneywellAdapter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using HandHeldProducts.Embedded.Decoding;
    using BraroLin.Common.ActiveSync;
    using BraroLin.Barcode.Honeywell;

    public class HoneywellDolphin7600 : ReaderBase
    {
        /// <summary>
        /// Exists only while scanning is enabled. It is created and disposed by EnableScanning.
        /// </summary>
        private DecodeComponent dc;
        /// <summary>
        /// Created by Initialize and never released. Symbology calls and SetLed dereference it, so
        /// they need Initialize to have run first.
        /// </summary>
        private DecodeAssembly da;
        private  Container mContainer;

        /// <summary>
        /// Static. Every GetInstance call overwrites it, even when the instance already exists.
        /// </summary>
        private static IBarcodeProcessor _barcodeProcessor;

        public enum LedSelect
        {
            RightRed = 0,
            RightGreen = 1,
            LeftRed = 2,
            LeftGreen = 3,
            RightOrange = 4,
            LeftOrange = 5
        }

        private HoneywellDolphin7600Symbologies mobjSymbologies;
        private static HoneywellDolphin7600 mobjInstance;
        /// <summary>
        /// Cached so the setting can be applied to each new decode component.
        /// </summary>
        private GoodReadSoundMode mSoundMode = GoodReadSoundMode.On;
        /// <summary>
        /// Null until TimeOut is set. When null, the component keeps its own default timeout.
        /// </summary>
        private int? mScanTimeout;
        /// <summary>
        /// Maps this library's symbologies to the configurator's enum. Only keys listed here count
        /// as supported, and any other key makes the enable methods throw.
        /// </summary>
        private static Dictionary<Symbology, SymbologyConfigurator.Symbologies> mdicWBLToHW = new Dictionary<Symbology, SymbologyConfigurator.Symbologies>()
        {
            {Symbology.Codabar, SymbologyConfigurator.Symbologies.Codabar},
            {Symbology.Code11, SymbologyConfigurator.Symbologies.Code11},
            {Symbology.Code128, SymbologyConfigurator.Symbologies.Code128},
            {Symbology.Code32, SymbologyConfigurator.Symbologies.Code32},
            {Symbology.Code2of5, SymbologyConfigurator.Symbologies.Code2of5},
            {Symbology.Code39, SymbologyConfigurator.Symbologies.Code39},
            {Symbology.Code93, SymbologyConfigurator.Symbologies.Code93},
            {Symbology.Ean128, SymbologyConfigurator.Symbologies.GS1_128},
            {Symbology.Ean13, SymbologyConfigurator.Symbologies.Ean13},
            {Symbology.Ean8, SymbologyConfigurator.Symbologies.Ean8},
            {Symbology.Interleaved2of5, SymbologyConfigurator.Symbologies.Interleaved2of5},
            {Symbology.Telepen, SymbologyConfigurator.Symbologies.Telepen},
            {Symbology.UPCA, SymbologyConfigurator.Symbologies.Upca},
            {Symbology.UPCE, SymbologyConfigurator.Symbologies.Upce},
            {Symbology.RSS14, SymbologyConfigurator.Symbologies.GS1DataBar14Omnidirectional},
            {Symbology.Plessey, SymbologyConfigurator.Symbologies.Plessey},
            {Symbology.MSI, SymbologyConfigurator.Symbologies.Msi},
            {Symbology.QR, SymbologyConfigurator.Symbologies.Qr}
        };
        /// <summary>
        /// Maps the decoder's one-character code ids to symbologies. The keys are case-sensitive,
        /// so "d" and "D" map to different entries. Any id not listed here is reported as
        /// Symbology.None.
        /// </summary>
        private static Dictionary<string, Symbology> mdicHWIDToWBL = new Dictionary<string, Symbology>()
        {
            {"a", Symbology.Codabar},
            {"h", Symbology.Code11},
            {"j", Symbology.Code128},
            {"<", Symbology.Code32},
            {"b", Symbology.Code39},
            {"i", Symbology.Code93},
            {"I", Symbology.Ean128},
            {"d", Symbology.Ean13},
            {"D", Symbology.Ean8},
            {"e", Symbology.Interleaved2of5},
            {"g", Symbology.MSI},
            {"n", Symbology.Plessey},
            {"s", Symbology.QR},
            {"y", Symbology.RSS14},
            {"f", Symbology.Code2of5},
            {"t", Symbology.Telepen},
            {"c", Symbology.UPCA},
            {"E", Symbology.UPCE}
        };

        

        public HoneywellDolphin7600()
        {
            this.mobjSymbologies = new HoneywellDolphin7600Symbologies(this);
        }

        /// <summary>
        /// Returns one shared instance for the whole process. The processor argument replaces the
        /// stored one on every call, so the most recent caller receives all decodes.
        /// </summary>
        public static ReaderBase GetInstance(IBarcodeProcessor barcodeProcessor)
        {
            _barcodeProcessor = barcodeProcessor;

            if (mobjInstance == null)
            {
                mobjInstance = new HoneywellDolphin7600();
            }
            return mobjInstance;
        }

        /// <summary>
        /// Order matters. EnableScanning must run first, so that dc exists for the 9700 LED
        /// setting, and da must exist before the loop, because enabling a symbology goes through
        /// da.
        /// </summary>
        public override void Initialize(ReaderType readerType)
        {

            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7600.Initialize");
   
            EnableScanning(true);

            if (da == null)
            {
                da = new DecodeAssembly();
            }

            // Tries every enum value from 0 to 104. Values that are not defined are skipped, and
            // values above 104 are never enabled here. For example, Symbology.Telepen is enabled
            // if it is defined in that range.
            for (int i = 0; i <= 104; i++)
            {
                if (Enum.IsDefined(typeof(Symbology), i))
                {
                    ISymbology symbology = Symbologies[(Symbology)i];

                    if (symbology.Supported)
                    {
                        symbology.Enabled = true;
                    }
                }
            }

            if (DolphinHHP.GetModelNum() == 9700)
            {
                dc.LEDsOnDecode = false;
            }

            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7600.Initialize - выход");
        }
    

        /// <summary>
        /// Passing true when dc already exists, or false when it does not, does nothing, so
        /// repeated calls are harmless.
        /// </summary>
        private void EnableScanning(bool fEnable)
        {
            if (fEnable && this.dc == null)
            {
                this.mContainer = new System.ComponentModel.Container();

                //Normally, the code that this Wizard generates will use (this) as the
                //IContainer argument to the DecodeComponent constructor.
                //But when this code is used with CF.net VS.net gives an error because the
                //Object Wizard does not allow the use of a System.Windows.Forms.Control
                this.dc = new HandHeldProducts.Embedded.Decoding.DecodeComponent(this.mContainer);
                this.dc.AimerDelay = 0;
                // Applies the cached settings, so a GoodReadSound or TimeOut value set while
                // scanning was off takes effect now.
                this.dc.SoundOnDecode = mSoundMode == GoodReadSoundMode.On;
                if (mScanTimeout.HasValue)
                    this.dc.ScanTimeout = mScanTimeout.Value;
                if (DolphinHHP.GetModelNum() == 7600 || DolphinHHP.GetModelNum() == 9700)
                {
                    this.dc.DecodeMode = HandHeldProducts.Embedded.Decoding.DecodeAssembly.DecodeModes.LevelSensitive;
                }

                this.dc.ScanKey = HandHeldProducts.Embedded.Decoding.DecodeComponent.ScanKeys.Key3;
                this.dc.ScanKeyOperation = HandHeldProducts.Embedded.Decoding.DecodeComponent.ScanKeyOptions.None;
                if (DolphinHHP.GetModelNum() == 7600 || DolphinHHP.GetModelNum() == 9700)
                {
                    this.dc.ScanningLightsMode = HandHeldProducts.Embedded.Decoding.DecodeAssembly.ScanningLightsModes.Off;
                }     

                // Without this handler, decodes would still happen but no barcode would reach the
                // processor.
                this.dc.DecodeEvent += new HandHeldProducts.Embedded.Decoding.DecodeComponent.DecodeEventHandler(this.dc_DecodeEvent);
            }
            else if (!fEnable && this.dc != null)
            {
                // Removing the handler with a new delegate works, because delegates with the same
                // target and method compare as equal.
                this.dc.DecodeEvent -= new HandHeldProducts.Embedded.Decoding.DecodeComponent.DecodeEventHandler(this.dc_DecodeEvent);
                this.dc.Dispose();
                this.dc = null;
            }
        }

        private void dc_DecodeEvent(object sender, DecodeAssembly.DecodeEventArgs e)
        {
            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7600.dc_DecodeEvent");
            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7600.dc_DecodeEvent: Message='{0}', Code='{1}', ResultCode={2}", e.Message,e.CodeId, e.ResultCode);

            // Failed or cancelled decodes are only logged.
            if (e.ResultCode == DecodeAssembly.ResultCodes.SUCCESS)
            {
                Symbology pSymb;
                

                // An unknown code id still sends the data on, tagged Symbology.None.
                if (!mdicHWIDToWBL.TryGetValue(e.CodeId, out pSymb))
                {
                    pSymb = Symbology.None;
                }

           _barcodeProcessor.BeginProcessBarcode(e.Message, pSymb);           
          
            }
            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7600.dc_DecodeEvent - выход");
        }

        public override void Terminate()
        {
            // Only the decode component is released. da and the cached settings stay, so
            // Initialize can be called again.
            this.EnableScanning(false);
        }

        public override bool Supports(ReaderOptions Option)
        {
            throw new NotImplementedException();
        }

        public override string SerialNumber
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Scanning Mode
        /// </summary>
        /// <remarks>
        /// Not Implemented
        /// </remarks>
        public override ScanMode ScanMode
        {
            get { return ScanMode.Raster; }
            set { }
        }

        public override ISymbologies Symbologies
        {
            get
            {
                return mobjSymbologies;
            }
        }

        /// <summary>
        /// The getter prefers the live component's value. When there is no component, it falls back
        /// to the cached value, or to zero if none was set.
        /// </summary>
        public override TimeSpan TimeOut
        {
            get
            {
                 if (dc != null)
                     return TimeSpan.FromMilliseconds(dc.ScanTimeout);
                 return mScanTimeout.HasValue ? TimeSpan.FromMilliseconds(mScanTimeout.Value) : TimeSpan.Zero;
            }
            set
            {
                 // The fraction of a millisecond is cut off by the cast. For example, 1.5007 s
                 // becomes 1500 ms.
                 mScanTimeout = (int)value.TotalMilliseconds;
                 if (dc != null)
                     dc.ScanTimeout = mScanTimeout.Value;
            }
        }

        public override bool TestIfTerminalIsSupported()
        {
            return true;
        }

        public override TerminalManufacturer Manufacturer
        {
            get { return TerminalManufacturer.Honeywell; }
        }

        public override TerminalModel Model
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Disabling destroys the decode component rather than pausing it. Enabling builds it again
        /// with the cached settings.
        /// </summary>
        public override void EnableTrigger(bool bEnable)
        {
            EnableScanning(bEnable);
        }

        public override GoodReadSoundMode GoodReadSound
        {
            get
            {
                return mSoundMode;
            }
            set
            {
                mSoundMode = value;
                // When no component exists, the value is only cached and is applied at the next
                // EnableScanning(true).
                if (this.dc != null)
                    this.dc.SoundOnDecode = mSoundMode == GoodReadSoundMode.On;
            }
        }

        /// <summary>
        /// Needs da, so it throws if called before Initialize. The model number chooses the LED
        /// code: for example, model 9950 uses 1, 6500 uses 2, and any model not listed keeps 3.
        /// </summary>
        public override void SetLed(bool isOn)
        {
            HandHeldProducts.Embedded.Hardware.Device _dev = da.Device;
            int ledcode = 3; //RearRightGreen
            if (DolphinHHP.GetModelNum() == 9951 || DolphinHHP.GetModelNum() == 9950)
                ledcode = 1; //RearLeftGreen    
            if (DolphinHHP.GetModelNum() == 9700)
                ledcode = 1; //RearLeftGreen 
            if (DolphinHHP.GetModelNum() == 6000)
                ledcode = 2; //RearRightRed 
            if (DolphinHHP.GetModelNum() == 6500)
                ledcode = 2; //RearRightRed 

            _dev.SetLED((HandHeldProducts.Embedded.Hardware.Device.LedColor)ledcode, isOn ? 1 : 0);
        }

        internal bool  IsSymbologyEnabled(Symbology symbology)
        {
            return da.IsSymbologyEnabled(mdicWBLToHW[symbology]);
        }

        /// <summary>
        /// Turning a symbology on also reads its volatile configuration (flags, minimum and maximum
        /// length), adds SendCheckCharacter and writes it back. Turning it off leaves that
        /// configuration as it is.
        /// </summary>
        internal void EnableSymbology(Symbology symbology, bool value)
        {
            SymbologyConfigurator.Symbologies hwsymb = mdicWBLToHW[symbology];
            da.EnableSymbology(hwsymb, value);
            if (value) {
                using (var config = new SymbologyConfigurator(hwsymb))
                {
                    config.Mask = SymbologyConfigurator.BitMasks.Flags | SymbologyConfigurator.BitMasks.MinLength | SymbologyConfigurator.BitMasks.MaxLength;
                    config.ReadConfig(DecodeAssembly.SetupTypes.Volatile);
                    config.Flags |= SymbologyConfigurator.SymbologyFlags.SendCheckCharacter;
                    config.WriteConfig();
                }
             }
        }

        /// <summary>
        /// QR is reported as unsupported on models 6000, 6500, 9950 and 9951, even though it is in
        /// the map. Every other symbology is supported exactly when the mapping has it.
        /// </summary>
        internal bool SupportsSymbology(Symbology symbology)
        {
            if (symbology == Symbology.QR)
                switch (DolphinHHP.GetModelNum()) { 
                    case 6000:
                    case 6500:
                    case 9950:
                    case 9951:
                        return false;
            }

            return mdicWBLToHW.ContainsKey(symbology);
        }
    }
}
