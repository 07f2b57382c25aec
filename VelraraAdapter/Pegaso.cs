/*
 * Adapts a terminal's scanner library, the Terminal API, to the program's ReaderBase contract. One
 * Pegaso instance is created statically and handed out by GetInstance, which also records the
 * barcode processor that receives scans. Initialize opens the decoder handle and event and
 * subscribes decodeEvent_Scanned, and Terminate releases them in reverse order. Each scan is
 * trimmed, its code id is mapped to a Symbology, and it is passed to the processor. Symbology
 * switches and EAN13/UPCA options go through ImpSymbologiesPegaso and ImpSymbologyPegaso, which
 * cache nothing and read or write device parameters through two static lookup tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.VelraraAdapter
{
    using Terminal = global::Terminal;

    public class Pegaso : ReaderBase
    {
        /// <summary>
        /// Subscribed to decoder events. Together with decodeHandle it marks the reader as
        /// initialized, so a non-null value makes Initialize return early.
        /// </summary>
        private Terminal.API.DcdEvent decodeEvent;
        /// <summary>
        /// Decoder handle that is read from on each scan. The event object is built from it, so it
        /// is created first and disposed last.
        /// </summary>
        private Terminal.API.DcdHandle decodeHandle;

        /// <summary>
        /// Static and overwritten on every GetInstance call, so all scans go to the processor
        /// passed most recently.
        /// </summary>
        private static IBarcodeProcessor _barcodeProcessor = null;
        /// <summary>
        /// Field initializers run in textual order before the static constructor body. This
        /// instance is therefore built before the two dictionaries below exist, and the instance
        /// constructor must not touch them.
        /// </summary>
        private static Pegaso mobjInstance = new Pegaso();
        /// <summary>
        /// Only symbologies listed here can be enabled or queried. Any other symbology makes
        /// EnableSymbology and IsSymbologyEnabled throw, and makes Supported return false.
        /// </summary>
        private static Dictionary<Symbology, int> mdicSymbologyToParamCode = new Dictionary<Symbology, int>();
        /// <summary>
        /// Many-to-one mapping from device code ids to symbologies. Both Standard25 and
        /// Industrial25 give Standard25, and both the 2- and 5-digit add-on ids give the same
        /// add-on symbology.
        /// </summary>
        private static Dictionary<Terminal.API.CodeId, Symbology> mdicCodeIdToSymbology = new Dictionary<Terminal.API.CodeId, Symbology>();

        private ImpSymbologiesPegaso mobjSymbologies = null;

        /// <summary>
        /// Cached result of the Model getter. Zero means the device has not been asked yet.
        /// </summary>
        TerminalModel _model = 0;

        static Pegaso()
        {
            // Symbologies with no entry here, such as UPCA_Addon, CompositeCode and Undefined, can
            // still be reported by the scan callback but cannot be switched.
            mdicSymbologyToParamCode[Symbology.Code39] = Terminal.API.Param.CODE39_ENABLE;
            mdicSymbologyToParamCode[Symbology.Interleaved25] = Terminal.API.Param.I25_ENABLE;
            mdicSymbologyToParamCode[Symbology.Standard25] = Terminal.API.Param.S25_ENABLE;
            mdicSymbologyToParamCode[Symbology.Code128] = Terminal.API.Param.CODE128_ENABLE;
            mdicSymbologyToParamCode[Symbology.MSI] = Terminal.API.Param.MSI_ENABLE;
            mdicSymbologyToParamCode[Symbology.Code93] = Terminal.API.Param.CODE93_ENABLE;
            mdicSymbologyToParamCode[Symbology.Codabar] = Terminal.API.Param.CODABAR_ENABLE;
            mdicSymbologyToParamCode[Symbology.UPCA] = Terminal.API.Param.UPCA_ENABLE;
            mdicSymbologyToParamCode[Symbology.UPCE] = Terminal.API.Param.UPCE0_ENABLE;
            mdicSymbologyToParamCode[Symbology.EAN13] = Terminal.API.Param.EAN13_ENABLE;
            mdicSymbologyToParamCode[Symbology.EAN8] = Terminal.API.Param.EAN8_ENABLE;
            mdicSymbologyToParamCode[Symbology.RSS14] = Terminal.API.Param.RSS14_ENABLE;
            mdicSymbologyToParamCode[Symbology.RSS_Limited] = Terminal.API.Param.RSS_LIMIT_ENABLE;
            mdicSymbologyToParamCode[Symbology.RSS_Expanded] = Terminal.API.Param.RSS_EXP_ENABLE;
            mdicSymbologyToParamCode[Symbology.QR] = Terminal.API.Param.QRCODE_ENABLE;
            mdicSymbologyToParamCode[Symbology.DataMatrix] = Terminal.API.Param.DATAMATRIX_ENABLE;
            mdicSymbologyToParamCode[Symbology.Aztec] = Terminal.API.Param.AZTEC_ENABLE;
            mdicSymbologyToParamCode[Symbology.Maxicode] = Terminal.API.Param.MAXICODE_ENABLE;
            mdicSymbologyToParamCode[Symbology.PDF417] = Terminal.API.Param.PDF417_ENABLE;


            // An unrecognized code id maps to Undefined, which is also the fallback when the
            // callback meets an id missing from this table.
            mdicCodeIdToSymbology[Terminal.API.CodeId.Unknown] = Symbology.Undefined;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Code39] = Symbology.Code39;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Standard25] = Symbology.Standard25;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Industrial25] = Symbology.Standard25;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Interleaved25] = Symbology.Interleaved25;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Codabar] = Symbology.Codabar;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Code93] = Symbology.Code93;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Code128] = Symbology.Code128;
            mdicCodeIdToSymbology[Terminal.API.CodeId.UpcA] = Symbology.UPCA;
            mdicCodeIdToSymbology[Terminal.API.CodeId.UpcE] = Symbology.UPCE;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Ean13] = Symbology.EAN13;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Ean8] = Symbology.EAN8;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Upca2_Addons] = Symbology.UPCA_Addon;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Upca5_Addons] = Symbology.UPCA_Addon;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Upce2_Addons] = Symbology.UPCE_Addon;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Upce5_Addons] = Symbology.UPCE_Addon;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Msi] = Symbology.MSI;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Rss14] = Symbology.RSS14;
            mdicCodeIdToSymbology[Terminal.API.CodeId.RssLimited] = Symbology.RSS_Limited;
            mdicCodeIdToSymbology[Terminal.API.CodeId.RssExpanded] = Symbology.RSS_Expanded;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Composite] = Symbology.CompositeCode;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Qrcode] = Symbology.QR;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Datamatrix] = Symbology.DataMatrix;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Aztec] = Symbology.Aztec;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Maxicode] = Symbology.Maxicode;
            mdicCodeIdToSymbology[Terminal.API.CodeId.Pdf417] = Symbology.PDF417;
        }


        private Pegaso()
        {
            // Each instance owns one symbology collection that refers back to it for every device
            // call.
            mobjSymbologies = new ImpSymbologiesPegaso(this);
        }

        public static ReaderBase GetInstance(IBarcodeProcessor barcodeProcessor)
        {
            // The processor is stored before the shared instance is returned, so the reader should
            // be initialized only after this call.
            _barcodeProcessor = barcodeProcessor;
            return mobjInstance;
        }

        public override void Initialize(ReaderType readerType)
        {
            LocalLog.Debug("VelraraAdapter.Pegaso.Initialize");

            // A second call after a successful Initialize leaves the existing handle and event
            // untouched. Terminate nulls both fields, so Initialize can run again after it.
            if (decodeHandle != null || decodeEvent != null) {
                return;
            }

            decodeHandle = new Terminal.API.DcdHandle(Terminal.API.DcdDeviceCap.Scanner);
            Terminal.API.DcdRequestType requestType = Terminal.API.DcdRequestType.Barcode;
            decodeEvent = new Terminal.API.DcdEvent(decodeHandle, requestType);
            // The handler is attached before StartScanListener so that no scan can arrive without
            // a subscriber.
            decodeEvent.Scanned += new Terminal.API.DcdScanned(decodeEvent_Scanned);
            decodeEvent.StartScanListener();
            Terminal.API.DcdAPI.SetWedge(Terminal.API.DcdInputType.Event, false);

            // Device parameters set here: send-code-id is set to 0, and the EAN13 and UPCA
            // send-check switches to 1. After initialization, the Options getter therefore reports
            // SendChecksum for EAN13 and UPCA.
            Terminal.API.Param.SetSendCodeId(0);
            Terminal.API.Param.SetEAN13SendCheck(1);
            Terminal.API.Param.SetUPCASendCheck(1);
            LocalLog.Debug("VelraraAdapter.Pegaso.Initialize - выход");
        }

        /// <summary>
        /// Called by the decoder event for each scan. It reads the text and code id for the event's
        /// request id, then hands them to the stored barcode processor.
        /// </summary>
        private void decodeEvent_Scanned(object sender, Terminal.API.DcdEventArgs e)
        {
            LocalLog.Debug("VelraraAdapter.Pegaso.decodeEvent_Scanned");
            string barcodeText = String.Empty;
            // Passed by ref so that ReadString can fill it with the code id of the scanned
            // barcode.
            Terminal.API.CodeId codeId = new Terminal.API.CodeId();

            try
            {
                barcodeText = decodeHandle.ReadString(e.RequestID, ref codeId);
                // Removes every trailing CR and LF in any order. For example, "4006381333931\r\n"
                // becomes "4006381333931", and "ABC\n\r\n" becomes "ABC".
                barcodeText = barcodeText.TrimEnd(new Char[] { '\r', '\n' });
            }
            catch (Exception ex)
            {
                LocalLog.Debug("VelraraAdapter.Pegaso.decodeEvent_Scanned: Ошибка при получении считанного штрихкода от сканера.\r\n" + ex.ToString());
                // A failed read is logged and dropped, so the processor never sees that scan.
                return;
            }


            LocalLog.Debug("VelraraAdapter.Pegaso.decodeEvent_Scanned: Barcode='{0}', CodeId={1}", barcodeText, codeId);
            Symbology symbology; 
            // Example: a code id of Industrial25 yields Standard25. An id with no table entry
            // yields Undefined rather than an exception.
            if(!mdicCodeIdToSymbology.TryGetValue(codeId, out symbology))
            {
                symbology = Symbology.Undefined;
            }

            _barcodeProcessor.BeginProcessBarcode(barcodeText, symbology);

            LocalLog.Debug("VelraraAdapter.Pegaso.decodeEvent_Scanned - выход");
        }


        #region struct NLED_SETTINGS_INFO
        enum LedState
        {
            Off = 0,
            On = 1,
            Blink = 2
        }

        const Int32 NLED_COUNT_INFO_ID          = 0x00000000;
        const Int32 NLED_SETTINGS_INFO_ID       = 0x00000002;
        const Int32 NLED_SUPPORTS_INFO_ID       = 0x00000001;


        [StructLayout(LayoutKind.Sequential)]
        private struct NLED_SETTINGS_INFO
        {
            public Int32 LedNum;
            public Int32 OffOnBlink;
            public Int32 TotalCycleTime;
            public Int32 OnTime;
            public Int32 OffTime;
            public Int32 MetaCycleOn;
            public Int32 MetaCycleOff;
        }
        #endregion


        /// https://msdn.microsoft.com/en-us/library/windows/embedded/ms924449.aspx
        /// Function NLedSetDevice simulates an LED state change as if the LED were controlled by the OAL.
        /// Available when the peripheral application registry settings configure the NLED driver.
        /// https://msdn.microsoft.com/en-us/library/windows/embedded/ms928134.aspx
        /// Though OEMs could force either of them, if LED2 and LED3 are interface LEDs then 
        /// it is not recommended to exercise any of those two API. The actions they result in 
        /// on those interface LEDs are reserved for NDIS driver indications using NLedIndicateEvent.
        /// Peripheral Application Registry Settings
        [DllImport("coredll.dll", SetLastError = true)]
        static extern bool NLedSetDevice(Int32 nID, ref NLED_SETTINGS_INFO pOutput);



        public override void Terminate()
        {
            // The listener is stopped before the event is disposed, and the event is released
            // before the handle it was built from. Each field is nulled so that a later Initialize
            // starts fresh and a repeated Terminate does nothing.
            if (decodeEvent != null)
            {
                if (decodeEvent.IsListening)
                {
                    decodeEvent.StopScanListener();
                }
                decodeEvent.Dispose();
                decodeEvent = null;
            }

            if (decodeHandle != null)
            {
                decodeHandle.Dispose();
                decodeHandle = null;
            }
        }



        /// <summary>
        /// По наличию файлов 
        ///     \Windows\decoder.dll
        ///     \Windows\unitapi.dll
        /// </summary>
        public override bool TestIfTerminalIsSupported()
        {
            // Both library files must be present at these fixed root paths. One file alone gives
            // false.
            return File.Exists("\\Windows\\decoder.dll") && File.Exists("\\Windows\\unitapi.dll");
        }


        public override TerminalManufacturer Manufacturer
        {
            get { return TerminalManufacturer.Velrara; }
        }

        public override TerminalModel Model
        {
            get
            {
                // The model is queried from the device at most once while _model stays non-zero.
                // Later reads return the cached value.
                if (_model == 0)
                {
                    Terminal.API.UnitModel api_model = Terminal.API.UnitAPI.UnitGetModel();
                    switch (api_model)
                    {
                        case Terminal.API.UnitModel.Gryphon_I:
                        case Terminal.API.UnitModel.Xp1_101key:
                        case Terminal.API.UnitModel.Xp1_70key_10line:
                        case Terminal.API.UnitModel.Unknown:
                        case Terminal.API.UnitModel.Gryphon_70key:
                        case Terminal.API.UnitModel.Xp1:
                        case Terminal.API.UnitModel.Gryphon_D:
                        case Terminal.API.UnitModel.MemorX:
                        case Terminal.API.UnitModel.Halo:
                        case Terminal.API.UnitModel.Joyce:
                        case Terminal.API.UnitModel.Sapphire:
                        // Listed models, unlisted models and any future model id all fall to
                        // Unknown.
                        default:
                            _model = TerminalModel.Unknown;
                            break;

                        // Three different unit ids map to the same MemorX_DT model.
                        case Terminal.API.UnitModel.Xp1_44key_5line:
                        case Terminal.API.UnitModel.RfTerm: 
                        case Terminal.API.UnitModel.MemorX_FlatScreen:
                            _model = TerminalModel.MemorX_DT;
                            break;

                        case Terminal.API.UnitModel.Falcon:
                            _model = TerminalModel.Falcon_X3_plus;
                            break;

                        case Terminal.API.UnitModel.Falcon2:
                            _model = TerminalModel.Falcon_2;
                            break;

                        case Terminal.API.UnitModel.Bt400:
                            _model = TerminalModel.BT400;
                            break;


                        case Terminal.API.UnitModel.Gryphon_I_GFS:
                            _model = TerminalModel.Memor_1D;
                            break;
                        case Terminal.API.UnitModel.Ls95:
                        case Terminal.API.UnitModel.Ls70:
                            _model = TerminalModel.Memor_3_5;
                            break;
                    }
                }
                return _model;
                
            }
        }



        public override bool Supports(ReaderOptions Option)
        {
            throw new NotSupportedException();
        }


        public override string SerialNumber
        {
            get { throw new NotSupportedException(); }
        }



        public override ScanMode ScanMode
        {
            // The scan mode is reported as a fixed value, independent of what was assigned.
            get { return ScanMode.AlwaysPeriodic; }
            set {}
        }




        public override ISymbologies Symbologies
        {
            get { return mobjSymbologies; }
        }



        internal void EnableSymbology(Symbology symbology, bool value)
        {
            int paramCode;
            // Example: Symbology.CompositeCode has no parameter code, so switching it throws
            // ArgumentException. UPCE maps to the UPCE0 parameter.
            if(!mdicSymbologyToParamCode.TryGetValue(symbology, out paramCode))
            {
                throw new ArgumentException("Тип " + symbology.ToString() + " не поддерживается.");
            }

            // The device parameter is written as 1 for enabled and 0 for disabled.
            Terminal.API.DcdAPI.SetParam(paramCode, value ? 1 : 0);
        }

        internal bool IsSymbologyEnabled(Symbology mSymbology)
        {
            int paramCode;
            if (!mdicSymbologyToParamCode.TryGetValue(mSymbology, out paramCode))
            {
                throw new ArgumentException("Тип " + mSymbology.ToString() + " не поддерживается.");
            }
            // Any parameter value above zero counts as enabled. Zero or a negative value gives
            // false.
            return Terminal.API.DcdAPI.GetParam(paramCode) > 0;
        }


        /// <summary>
        /// Включить/выключить триггер
        /// </summary>
        /// <param name="bEnable">True - включить триггер</param>
        public override void EnableTrigger(bool bEnable)
        {
            // True routes all five triggers to Event input, so the scan callback receives decoder
            // events. False routes them all to Wedge input.
            Terminal.API.DcdInputType tInput = bEnable ? Terminal.API.DcdInputType.Event : Terminal.API.DcdInputType.Wedge;

            Terminal.API.DcdAPI.SetTriggerType(Terminal.API.DcdTriggerId.Trigger1, tInput);
            Terminal.API.DcdAPI.SetTriggerType(Terminal.API.DcdTriggerId.Trigger2, tInput);
            Terminal.API.DcdAPI.SetTriggerType(Terminal.API.DcdTriggerId.TriggerDecode0, tInput);
            Terminal.API.DcdAPI.SetTriggerType(Terminal.API.DcdTriggerId.TriggerDecode1, tInput);
            Terminal.API.DcdAPI.SetTriggerType(Terminal.API.DcdTriggerId.TriggerDecode2, tInput);
        }

        /// <summary>
        /// Holds the last assigned mode. It starts at Normal without any device call, so it may
        /// differ from the beeper's actual volume until the setter runs.
        /// </summary>
        private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.Normal;
        public override GoodReadSoundMode GoodReadSound
        {
            get { return mGoodReadSound; }
            set 
            {
                // The field is updated before the device call, so the getter returns the new mode
                // even if setting the volume fails.
                mGoodReadSound = value;
                if (mGoodReadSound == GoodReadSoundMode.Normal)
                {
                    // Normal sets beeper volume 1, and every other mode sets volume 0.
                    Terminal.API.Param.SetBeeperVolume(1);
                }
                else
                {
                    Terminal.API.Param.SetBeeperVolume(0);
                }
            }
        }

        public override void SetLed(bool isOn)
        {
            // The struct is zero-initialized, so only the LED number and state are meaningful. The
            // timing and meta-cycle fields stay 0.
            Pegaso.NLED_SETTINGS_INFO namsi;
            namsi = new NLED_SETTINGS_INFO();
            namsi.LedNum = 0;
            namsi.OffOnBlink = isOn ? (int)LedState.On : (int)LedState.Off;
            // The settings-info id tells the native call that the struct is an NLED_SETTINGS_INFO.
            // The Boolean result is not checked.
            NLedSetDevice(NLED_SETTINGS_INFO_ID, ref namsi);
        }

        public override void SetBacklight(bool isOn)
        {
            Terminal.API.UnitAPI.DispBkltEnable(
                isOn ? Terminal.API.DispBacklight.On : Terminal.API.DispBacklight.Off);
        }

        internal bool IsSymbologySupported(Symbology symbology)
        {
            // Support means only having an entry in the parameter table. The device is not
            // queried.
            var supports = mdicSymbologyToParamCode.ContainsKey(symbology);
            return supports;
        }
    }/*Pegaso*/



    /// <summary>
    /// Returns a fresh ImpSymbologyPegaso on each indexer access. Wrappers are cheap and stateless,
    /// so no two accesses share cached values.
    /// </summary>
    internal class ImpSymbologiesPegaso : ISymbologies
    {
        Pegaso mobjParent;
        internal ImpSymbologiesPegaso(Pegaso Parent)
        {
            mobjParent = Parent;
        }

        public ISymbology this[Symbology index]
        {
            // No range check is done here. An unsupported symbology gives a wrapper whose
            // Supported is false and whose Enabled throws.
            get { return new ImpSymbologyPegaso(mobjParent, index); }
        }
    }

    internal class ImpSymbologyPegaso : ISymbology
    {
        Pegaso mobjParent;
        Symbology _symbology;
        internal ImpSymbologyPegaso(Pegaso Parent, Symbology symbology)
        {
            mobjParent = Parent;
            _symbology = symbology;
        }

        /// <summary>
        /// Each property forwards to the parent on every access, so values always come from the
        /// device parameter tables.
        /// </summary>
        public bool Supported
        {
            get { return mobjParent.IsSymbologySupported(_symbology); }
        }

        public bool Enabled
        {
            get { return mobjParent.IsSymbologyEnabled(_symbology); }
            set { mobjParent.EnableSymbology(_symbology, value); }
        }


        public SymbologyFlags Options
        {
            get
            {
                // Only EAN13 and UPCA carry options. Every other symbology reports no flags.
                SymbologyFlags ret = 0;

                if (_symbology == Symbology.EAN13)
                {
                    // Any non-zero device value sets the matching flag.
                    if (Terminal.API.Param.GetEAN13SendCheck() != 0)
                    {
                        ret |= SymbologyFlags.SendChecksum;
                    }

                    if (Terminal.API.Param.GetEAN13SendSys() != 0)
                    {
                        ret |= SymbologyFlags.SystemDigit;
                    }
                }
                else if (_symbology == Symbology.UPCA)
                {
                    if (Terminal.API.Param.GetUPCASendCheck() != 0)
                    {
                        ret |= SymbologyFlags.SendChecksum;
                    }

                    if (Terminal.API.Param.GetUPCASendSys() != 0)
                    {
                        ret |= SymbologyFlags.SystemDigit;
                    }

                    // Only UPCA has the convert-to-EAN switch.
                    if (Terminal.API.Param.GetUPCAToEAN13() != 0)
                    {
                        ret |= SymbologyFlags.ConvertToEAN;
                    }
                }

                return ret;
            }
            set
            {
                // Every switch for the symbology is written, so a flag absent from value turns
                // that option off. Assignments to any symbology other than EAN13 or UPCA are
                // ignored.
                if (_symbology == Symbology.EAN13)
                {
                    Terminal.API.Param.SetEAN13SendCheck(((int)(value & SymbologyFlags.SendChecksum)) == 0 ? 0 : 1);
                    Terminal.API.Param.SetEAN13SendSys(((int)(value & SymbologyFlags.SystemDigit)) == 0 ? 0 : 1);
                }
                else if (_symbology == Symbology.UPCA)
                {
                    Terminal.API.Param.SetUPCASendCheck(((int)(value & SymbologyFlags.SendChecksum)) == 0 ? 0 : 1);
                    Terminal.API.Param.SetUPCASendSys(((int)(value & SymbologyFlags.SystemDigit)) == 0 ? 0 : 1);
                    // Example: assigning SendChecksum | ConvertToEAN to UPCA calls
                    // SetUPCASendCheck(1), SetUPCASendSys(0) and SetUPCAToEAN13(1).
                    Terminal.API.Param.SetUPCAToEAN13(((int)(value & SymbologyFlags.ConvertToEAN)) == 0 ? 0 : 1);
                }
            }
        }

    }/*ImpSymbologyPegaso*/





}//namespace
