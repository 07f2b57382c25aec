/*
 * Connects the shared ReaderBase contract to an HHP DecodeControl for a terminal model.
 * GetInstance returns one shared reader and remembers the processor. Initialize then configures
 * and connects the control, subscribes dc_DecodeEvent and enables each mapped symbology, and
 * successful decodes are translated from their code-ID string and forwarded. Enabling and querying
 * symbologies goes through the control's own methods, with a SymbologyConfig write only to add
 * CheckTransmit; per-symbology option flags are not exposed. Terminate releases the control, after
 * which most members throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using HHP.PDTDevice;
using HHP.DataCollection.Decoding;
using HHP.DataCollection.PDTDecoding;
using BraroLin.Terminal;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.HoneywellAdapter
{
    /// <summary>
    /// Singleton reader whose connected state is whether dc is non-null.
    /// </summary>
    public class HoneywellDolphin7850 : ReaderBase
    {
        DecodeControl dc = null;
        /// <summary>
        /// Replaced on every GetInstance call, so decodes go to the most recently supplied
        /// processor.
        /// </summary>
        static IBarcodeProcessor _barcodeProcessor = null;
        private HoneywellDolphin7850Symbologies mobjSymbologies;
        private static HoneywellDolphin7850 mobjInstance = null;

        public HoneywellDolphin7850()
        {
            mobjSymbologies = new HoneywellDolphin7850Symbologies(this);
        }

        /// <summary>
        /// Maps shared Symbology values to scanner SymIDs. The helper methods index it directly, so
        /// it also defines which symbologies may be passed to them.
        /// </summary>
        static Dictionary<Symbology, SymID> mdicWBLToHW = new Dictionary<Symbology, SymID>();
        /// <summary>
        /// Maps the decode code-ID string to a Symbology. EAN128 appears here but not in
        /// mdicWBLToHW, so it can be reported but not enabled or queried.
        /// </summary>
        static Dictionary<string, Symbology> mdicHWIDToWBL = new Dictionary<string, Symbology>();

        /// <summary>
        /// Filled once before first use. These tables have no QRCode or DataMatrix entries, so this
        /// reader neither enables nor recognises those symbologies.
        /// </summary>
        static HoneywellDolphin7850()
        {
            mdicWBLToHW[Symbology.Codabar] = SymID.Codabar;
            mdicWBLToHW[Symbology.Code11] = SymID.Code11;
            mdicWBLToHW[Symbology.Code128] = SymID.Code128;
            mdicWBLToHW[Symbology.Code32] = SymID.Code32;
            mdicWBLToHW[Symbology.Code39] = SymID.Code39;
            mdicWBLToHW[Symbology.Code93] = SymID.Code93;
            mdicWBLToHW[Symbology.EAN13] = SymID.EAN13;
            mdicWBLToHW[Symbology.EAN8] = SymID.EAN8;
            mdicWBLToHW[Symbology.IATA2of5] = SymID.IATA2of5;
            mdicWBLToHW[Symbology.I2of5] = SymID.Int2of5;
            mdicWBLToHW[Symbology.MSI] = SymID.MSI;
            mdicWBLToHW[Symbology.Plessey] = SymID.Plessey;
            mdicWBLToHW[Symbology.Telepen] = SymID.Telepen;
            mdicWBLToHW[Symbology.UPCA] = SymID.UPCA;
            mdicWBLToHW[Symbology.UPCE] = SymID.UPCE0;
            mdicWBLToHW[Symbology.GS1DataBar] = SymID.RSS;

            mdicHWIDToWBL["a"] = Symbology.Codabar;
            mdicHWIDToWBL["h"] = Symbology.Code11;
            mdicHWIDToWBL["j"] = Symbology.Code128;
            mdicHWIDToWBL["<"] = Symbology.Code32;
            mdicHWIDToWBL["b"] = Symbology.Code39;
            mdicHWIDToWBL["i"] = Symbology.Code93;
            mdicHWIDToWBL["I"] = Symbology.EAN128;
            mdicHWIDToWBL["d"] = Symbology.EAN13;
            mdicHWIDToWBL["D"] = Symbology.EAN8;
            mdicHWIDToWBL["e"] = Symbology.I2of5;
            mdicHWIDToWBL["g"] = Symbology.MSI;
            mdicHWIDToWBL["n"] = Symbology.Plessey;
            mdicHWIDToWBL["y"] = Symbology.GS1DataBar;
            mdicHWIDToWBL["f"] = Symbology.IATA2of5;
            mdicHWIDToWBL["t"] = Symbology.Telepen;
            mdicHWIDToWBL["c"] = Symbology.UPCA;
            mdicHWIDToWBL["E"] = Symbology.UPCE;
        }

        /// <summary>
        /// Sets the processor on every call but builds the reader only once; the returned object
        /// still needs Initialize.
        /// </summary>
        public static ReaderBase GetInstance(IBarcodeProcessor barcodeProcessor)
        {
            _barcodeProcessor = barcodeProcessor;
            if (mobjInstance == null)
            {
                mobjInstance = new HoneywellDolphin7850();
            }
            return mobjInstance;
        }
        /// <summary>
        /// The early return keeps repeated calls from subscribing the handler twice. The enabling
        /// loop comes after dc is assigned because the helpers it reaches throw while dc is null.
        /// </summary>
        public override void Initialize(ReaderType readerType)
        {
            if (dc != null)
            {
                return;
            }

            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7850.Initialize");
            dc = new DecodeControl();
            dc.AutoScan = true;
            dc.AutoSounds = true;
            dc.LightsMode = ScanLightsMode.OnAlways;
            dc.ScanTimeout = 5000;
            dc.TriggerKey = TriggerKeyEnum.Both;
            dc.DecodeEvent += new DecodeBase.DecodeEventHandler(dc_DecodeEvent);
            dc.Connect();

            // единожды включить все известные сканеру символики
            for (int i = 0; i <= (int)Symbology.EAN2; ++i)
            {
                // Visits integers 0 through the value of EAN2, skipping values the enum does not
                // define.
                if (!Enum.IsDefined(typeof(Symbology), i)) continue;
                ISymbology symb = Symbologies[(Symbology)i];
                // This check is required: the helpers index mdicWBLToHW directly and would throw
                // KeyNotFoundException for an unmapped symbology.
                if (!symb.Supported)
                    continue;
                symb.Enabled = true;
            }
            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7850.Initialize - выход");
        }
        /// <summary>
        /// Forwards only successful decodes; an unknown code ID is passed on as Symbology.Unknown
        /// rather than dropped.
        /// </summary>
        void dc_DecodeEvent(object sender, DecodeBase.DecodeEventArgs e)
        {
            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7850.dc_DecodeEvent");
            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7850.dc_DecodeEvent: Message='{0}', Code='{1}', ResultCode={2}", e.DecodeResults.pchMessage, e.DecodeResults.chCodeID, e.DecodeResults.rResult);
            if (e.DecodeResults.rResult == Result.Success)
            {
                Symbology symb;
                if (!mdicHWIDToWBL.TryGetValue(e.DecodeResults.chCodeID, out symb))
                {
                    symb = Symbology.Unknown;
                }
                _barcodeProcessor.BeginProcessBarcode(e.DecodeResults.pchMessage, symb);
            }
            LocalLog.Debug("HoneywellAdapter.HoneywellDolphin7850.dc_DecodeEvent - выход");
        }
        /// <summary>
        /// No-op when disconnected. The new delegate removes the earlier subscription because
        /// delegates to the same method and target compare equal. Clearing dc allows a later
        /// Initialize to build a new control.
        /// </summary>
        public override void Terminate()
        {
            if (dc != null)
            {
                dc.DecodeEvent -= new DecodeBase.DecodeEventHandler(dc_DecodeEvent);
                dc.Disconnect();
                dc.Dispose();
                dc = null;
            }
        }
        public override bool Supports(ReaderOptions Option)
        {
            throw new NotImplementedException();
        }
        public override string SerialNumber
        {
            get { throw new NotImplementedException(); }
        }
        public override ScanMode ScanMode
        {
            get
            {
                return ScanMode.Async;
            }
            // The setter ignores the value; the getter always reports Async.
            set
            {
                return;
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
        /// Converts to and from integer milliseconds. The setter truncates, so 1.7 s becomes 1700
        /// and 0.4 ms becomes 0.
        /// </summary>
        public override TimeSpan TimeOut
        {
            get
            {
                if (dc == null)
                {
                    throw new ObjectDisposedException("DecodeControl");
                }
                return TimeSpan.FromMilliseconds(dc.ScanTimeout);
            }
            set
            {
                if (dc == null)
                {
                    throw new ObjectDisposedException("DecodeControl");
                }
                dc.ScanTimeout = (int)(value.TotalMilliseconds);
            }
        }
        public override bool TestIfTerminalIsSupported()
        {
            return true;
        }
        public override TerminalManufacturer Manufacturer
        {
            get
            {
                return TerminalManufacturer.Honeywell;
            }
        }

        public override TerminalModel Model
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// false clears the trigger keys and turns AutoScan off; true restores the values
        /// Initialize sets.
        /// </summary>
        public override void EnableTrigger(bool bEnable)
        {
            if (this.dc == null)
            {
                throw new ObjectDisposedException("DecodeControl");
            }
            dc.TriggerKey = bEnable ? TriggerKeyEnum.Both : TriggerKeyEnum.None;
            dc.AutoScan = bEnable;
        }

        private GoodReadSoundMode mSoundMode = GoodReadSoundMode.Automatic;
        /// <summary>
        /// The getter returns the cached mode even when disconnected. The setter maps Automatic to
        /// speaker output and any other mode to mute.
        /// </summary>
        public override GoodReadSoundMode GoodReadSound
        {
            get
            {
                return mSoundMode;
            }
            set
            {
                if (dc == null)
                {
                    throw new ObjectDisposedException("DecodeControl");
                }
                mSoundMode = value;
                dc.AutoSounds = (mSoundMode == GoodReadSoundMode.Automatic);
                dc.AudioMode = dc.AutoSounds ? AudioDevice.Speaker : AudioDevice.Mute;
            }
        }
        #region подсветка
        /// <summary>
        /// Uses Led1 through UtilMethods, without dc, so it works regardless of connection state.
        /// </summary>
        public override void SetLed(bool isOn)
        {
            UtilMethods.SetLedStatus(UtilMethods.LedSelect.Led1, isOn ? UtilMethods.LedFlags.On : UtilMethods.LedFlags.Off);
        }
        #endregion подсветка

        #region вспомогательные методы-обертки
        /// <summary>
        /// Delegates to the control. The dictionary indexer throws KeyNotFoundException for an
        /// unmapped symbology instead of returning false.
        /// </summary>
        internal bool IsSymbologyEnabled(Symbology symbology)
        {
            if (dc == null)
            {
                throw new ObjectDisposedException("DecodeControl");
            }
            return dc.IsSymbologyEnabled(mdicWBLToHW[symbology]);
        }
        /// <summary>
        /// The control switches the symbology first. Only when enabling is the current setup read
        /// back with all mask bits and CheckTransmit added, so disabling leaves that flag
        /// untouched. Errors from either step reach the caller.
        /// </summary>
        internal void EnableSymbology(Symbology symbology, bool value)
        {
            if (dc == null)
            {
                throw new ObjectDisposedException("DecodeControl");
            }
            SymID symID = mdicWBLToHW[symbology];
            dc.EnableSymbology(symID, value);
            if (value)
            {
                using (SymbologyConfig cfg = new SymbologyConfig(symID))
                {
                    cfg.mask = BitMask.All;
                    cfg.ReadConfig(SetupType.Current);
                    cfg.flags |= SymFlags.CheckTransmit;
                    cfg.WriteConfig();
                }
            }
        }
        /// <summary>
        /// Uses only the static table, so it works without a connection and is the guard callers
        /// need before Enabled.
        /// </summary>
        internal bool SupportsSymbology(Symbology symbology)
        {
            return mdicWBLToHW.ContainsKey(symbology);
        }
        #endregion вспомогательные методы-обертки
    }

    /// <summary>
    /// Creates a new wrapper on every access; wrappers hold no settings of their own.
    /// </summary>
    internal class HoneywellDolphin7850Symbologies : ISymbologies
    {
        private HoneywellDolphin7850 mOwner;
        public ISymbology this[Symbology symbology]
        {
            get
            {
                return new HoneywellDolphin7850Symbology(mOwner, symbology);
            }
        }
        internal HoneywellDolphin7850Symbologies(HoneywellDolphin7850 Owner)
        {
            mOwner = Owner;
        }
    }

    /// <summary>
    /// Forwards Supported and Enabled to the reader, so Enabled throws while disconnected or for an
    /// unmapped symbology. Options always reads as None and discards writes.
    /// </summary>
    internal class HoneywellDolphin7850Symbology : ISymbology
    {
        private HoneywellDolphin7850 mOwner;
        private Symbology mSymbology;
        internal HoneywellDolphin7850Symbology(HoneywellDolphin7850 Owner, Symbology Symbology)
        {
            mOwner = Owner;
            mSymbology = Symbology;
        }

        #region ISymbology Members
        public bool Supported
        {
            get { return mOwner.SupportsSymbology(mSymbology); }
        }
        public bool Enabled
        {
            get { return mOwner.IsSymbologyEnabled(mSymbology); }
            set { mOwner.EnableSymbology(mSymbology, value); }
        }
        public SymbologyFlags Options
        {
            get { return SymbologyFlags.None; }
            set { }
        }

        #endregion
    }
}
