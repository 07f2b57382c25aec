/*
 * Drives the barcode reader of a MobileBase DS5 terminal through two native libraries and feeds
 * decoded scans into the application's barcode processing. A single shared Ds5 instance opens the
 * reader in Initialize, gives the driver the handle of a hidden message window, and releases
 * everything in Terminate. Each decode arrives as a window message: ScannerMessageWindow reads the
 * device symbology from WParam and the text from LParam, maps the symbology to the application's
 * Symbology and passes both to BarcodeReader.BarcodeProcessor. Symbology state is not cached here;
 * SymbologiesDs5 and SymbologyDs5 wrap a Symbology and forward every Enabled read or write through
 * Ds5 to the driver, translating with the same mapping table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.WindowsCE.Forms;
using System.IO;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.MobileBase
{
    /// <summary>
    /// Singleton reader for the DS5; the private constructor and static Instance mean one message
    /// window and one mapping table serve the whole process.
    /// </summary>
    public class Ds5 : ReaderBase
    {
        #region DsDataDefined
        /// <summary>
        /// Scan outcome codes passed to the sound-setting imports; the numeric values belong to the
        /// native interface.
        /// </summary>
        private enum ScanResult
        {
            ScanFail = 0,
            ScanSuccess = 1
        }

        /// <summary>
        /// Feedback modes the sound-type imports accept; the values must match the native library.
        /// </summary>
        private enum SoundType
        {
            Mute = 0,
            Sound = 1,
            Vibration = 2,
            SoundAndVibration = 3
        }

        /// <summary>
        /// Key-mapping modes taken by DSAPIKeyMapping_RegisterKeyA and
        /// DSAPIKeyMapping_UnregisterKeyA.
        /// </summary>
        private enum KeyMode
        {
            VKeyMode = 1,
            FKeyMode = 2,
            AKeyMode = 3
        }

        /// <summary>
        /// Device symbology codes exchanged with DS_BarcodeWrapper.dll, both as arguments and as
        /// the out value read from a message WParam; renumbering a member would change which
        /// symbology the driver reports or enables. UNKNOWN_TYPE has no entry in the mapping, so it
        /// reaches the processor as Symbology.Unknown.
        /// </summary>
        internal enum Ds5BarcodeType
        {
            AustraliaPost = 0,
            Aztec = 1,
            BooklandEan = 2,
            Bpo = 3,
            CanadaPost = 4,
            ChinaPost = 5,
            Codabar = 6,
            Codablock = 7,
            Code11 = 8,
            Code128 = 9,
            Code128Emultion = 10,
            Code16K = 11,
            Code32 = 12,
            Code32Paraf = 13,
            Code39 = 14,
            Code49 = 15,
            Code93 = 16,
            CompositeCcab = 17,
            CompositeCcc = 18,
            CompositeTlc39 = 19,
            CompositeCode = 20,
            CouponCode = 21,
            DataMatrix = 22,
            Discrete2Of5 = 23,
            DutchPost = 24,
            Ean128 = 25,
            Ean13 = 26,
            Ean132Supps = 27,
            Ean135Supps = 28,
            Ean8 = 29,
            Gs1128 = 30,
            Gs1Databar14 = 31,
            Gs1DatabarExpanded = 32,
            Gs1DatabarLimited = 33,
            Gs1DatabarOmnidirectional = 34,
            Hanxin = 35,
            IDTag = 36,
            Interleaved2of5 = 37,
            ISBT128 = 38,
            JapanPost = 39,
            KoreanPost = 40,
            Matrix2of5 = 41,
            MaxiCode = 42,
            MESA = 43,
            MicroPDF = 44,
            MicroQR = 45,
            MSI = 46,
            OCR = 47,
            NetherlandKIX = 48,
            Mx25 = 49,
            NEC2OF5 = 50,
            PDF417 = 51,
            Planet = 52,
            Plessey = 53,
            PosiCode = 54,
            Postals = 55,
            Postnet = 56,
            QR = 57,
            RSS = 58,
            RSS14 = 59,
            RSSExpanded = 60,
            RSSLimited = 61,
            Straight2of5 = 62,
            Straight2of5_IATA = 63,
            Straight2of5_Industrial = 64,
            Telepen = 65,
            TriopticCode39 = 66,
            TLC39 = 67,
            UKPostal = 68,
            UPCA = 69,
            UPCA_2Supps = 70,
            UPCA_5Supps = 71,
            UPCE0 = 72,
            UPCE0_2Supps = 73,
            UPCE0_5Supps = 74,
            UPCE1 = 75,
            UPCE1_2Supps = 76,
            UPCE1_5Supps = 77,
            UPUFICS = 78,
            US_Postal1 = 79,
            US_Postnet = 80,
            USPlanet = 81,
            USPSS4CB = 82,
            UNKNOWN_TYPE = -1
        }

        /// <summary>
        /// Model codes returned by DSAPIGetModel; DsTypeError marks a failed query.
        /// </summary>
        private enum DsModelType
        {
            DsTypeError = -1,
            Ds3 = 1,
            Ds7 = 2,
            Ds31 = 3,
            Ds5 = 4,
        }
        /// <summary>
        /// Reader hardware codes returned by DSAPIGetBarcodeType.
        /// </summary>
        private enum DsReaderType
        {
            Unknown = -1,
            Scanner = 0,
            Imager = 1,
            ImagerGen6 = 2,
            ImagerSe4500 = 3,
            ScannerN4313 = 4,
            ImagerSe4750 = 5,
            MaxReader = 6,
        }

        /// <summary>
        /// Return codes of the DS_BarcodeWrapper.dll imports; Initialize is the one place that
        /// checks one, against Success.
        /// </summary>
        private enum MbResult
        {
            /// <summary>
            /// 成功
            /// </summary>
            Success = 1,
            /// <summary>
            /// 失败
            /// </summary>
            Err = -1,
            /// <summary>
            /// 参数错误
            /// </summary>
            ErrParameter = -2,
            /// <summary>
            /// 摄像还未预览
            /// </summary>
            ErrNotPreviewing = -3,
            /// <summary>
            /// 摄像还未预览暂停
            /// </summary>
            ErrNotPreviewpause = -4,
            /// <summary>
            /// 摄像机正在预览
            /// </summary>
            ErrPreviewing = -5,
            /// <summary>
            /// 摄像机已经打开
            /// </summary>
            ErrOpened = -6,
            /// <summary>
            /// 摄像机未打开
            /// </summary>
            ErrNotopened = -7,
            /// <summary>
            /// 打开相机失败
            /// </summary>
            ErrOemopenfail = -8,
            /// <summary>
            /// 关闭相机失败
            /// </summary>
            ErrOemclosefail = -9,
            /// <summary>
            /// 相机正被使用
            /// </summary>
            ErrUsingCamera = -10,
            /// <summary>
            /// 相机响应失败
            /// </summary>
            ErrCameraresponsefail = -11,
            /// <summary>
            /// 内存不足
            /// </summary>
            ErrLackMemory = -12,
            /// <summary>
            /// 不支持的摄像头类型
            /// </summary>
            ErrNotSupport = -13,
            /// <summary>
            /// 驱动程序未加载
            /// </summary>
            ErrDriverNotLoad = -50,
            /// <summary>
            /// 调用驱动失败
            /// </summary>
            ErrIoctl = -51,
            /// <summary>
            /// 连接扫描器失败
            /// </summary>
            ErrAttachScanner = -52,
            /// <summary>
            /// 解码过程中发生错误
            /// </summary>
            ErrOnDecording = -53,
            /// <summary>
            /// 解码回调触发失败
            /// </summary>
            ErrOnCapture = -54,
        }

        /// <summary>
        /// Carries one decoded string for the native callback, marshalled as a pointer to a
        /// platform character string.
        /// </summary>
        private struct DsBarcode
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string Barcode;
        }

        /// <summary>
        /// Signature the driver takes in DSBarcodeSetCallback; this class receives its decodes
        /// through ScannerMessageWindow.
        /// </summary>
        private delegate void DsCallBack(DsBarcode pDecodingData);

        /// <summary>
        /// Per-key flags for the DS7 scan-key imports; it crosses P/Invoke by value or by ref, so
        /// field order must match the native struct.
        /// </summary>
        private struct Ds7Scankey
        {
            public bool RightUp;
            public bool RightDown;
            public bool LeftUp;
            public bool LeftDown;
            public bool NaviUp;
            public bool NaviDown;
            public bool NaviLeft;
            public bool NaviRight;
        }

        /// <summary>
        /// Per-key flags for the DS3 scan-key imports, which this class uses on the DS5; Initialize
        /// sets all four to true and Terminate sets them to false.
        /// </summary>
        private struct Ds3Ds5Scankey
        {
            public bool Left;
            public bool Right;
            public bool Middle;
            public bool Trigger;
        }

        /// <summary>
        /// Message id that WndProc treats as a decoded barcode.
        /// </summary>
        private const int WmWcebarcode = 1124;
        /// <summary>
        /// Message id that WndProc recognises and lets pass without action.
        /// </summary>
        private const int WmWcummonScan = 1125;
        #endregion

        #region DsBarcodeFunction
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeClose();
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeGetDS3ScanKey(ref Ds3Ds5Scankey pDs3Key);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeGetDS7ScanKey(ref Ds7Scankey pDs7Key);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeGetSoundPath(ScanResult enResult, StringBuilder strPath);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeGetSoundType(ref ScanResult enResult, ref SoundType enType);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeGetTimeOut(ref int nTimeout);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeOpen();
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeScanStart();
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeScanStop();
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetCallback(DsCallBack callback);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetDS3ScanKey(Ds3Ds5Scankey pDs3Key);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetDS7ScanKey(Ds7Scankey pDs7Key);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetEnable(bool bEnable);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetSoundPath(ScanResult enResult, string strPath);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetSoundType(ScanResult enResult, SoundType enType);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetTimeOut(int nTimeout);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetWindow(IntPtr hWnd);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeGetBarcodeSetting(StringBuilder setting);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeSetSymbologyEnable(Ds5BarcodeType pSymbology, bool pEnable);
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeGetSymbologyEnable(Ds5BarcodeType enSymbology, ref bool bEnable);
        /// <summary>
        /// Extracts the device symbology carried in the WParam of a barcode message.
        /// </summary>
        [DllImport("DS_BarcodeWrapper.dll")]
        private static extern MbResult DSBarcodeGetSymbologyFromMsgWParam(IntPtr wParam, out Ds5BarcodeType enBarcodeType);

        /// <summary>
        /// Terminal-level functions from DS_CommonAPI.dll; SetLed calls into this set.
        /// </summary>
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPIBarcodeTraySCANKeyEnable(int nVKey, bool bEnable);
        [DllImport("DS_CommonAPI.dll")]
        private static extern DsReaderType DSAPIGetBarcodeType();
        [DllImport("DS_CommonAPI.dll")]
        private static extern DsModelType DSAPIGetModel();
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPIGetRFPower(ref bool pbPwrState);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPIGetWLANPower(ref bool pbPwrState);
        [DllImport("DS_CommonAPI.dll")]
        private static extern void DSAPIKeyMapping_Flush();
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPIKeyMapping_RegisterKey(int nVKey, int nVKeyNew);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPIKeyMapping_RegisterKeyA(KeyMode enKeyMode, int nIndex, byte btKeyCode);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPIKeyMapping_UnregisterKey(int nVKey);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPIKeyMapping_UnregisterKeyA(KeyMode enKeyMode, int nIndex);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPISetCameraFlashOnOff(bool bOn);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPISetFrontLEDOnOff(bool bOn);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPISetRFPower(bool bPwrOn);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPISetVibrator(int nTime);
        [DllImport("DS_CommonAPI.dll")]
        private static extern bool DSAPISetWLANPower(bool bPwrOn);

        /// <summary>
        /// When the buffer is null or too small, the call writes the required byte count to size,
        /// which SerialNumber uses to allocate for its second call.
        /// </summary>
        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern int GetAdaptersInfo(byte[] info, ref uint size);


        /// <summary>
        /// Hidden window whose handle Initialize gives the driver; the decoded-barcode messages are
        /// delivered to it.
        /// </summary>
        private readonly ScannerMessageWindow _wnd;
        /// <summary>
        /// True between a successful Initialize and Terminate; it makes both calls idempotent and
        /// lets TestIfTerminalIsSupported skip its checks.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Created during type initialization, so the message window and mapping are built once, on
        /// first use of Ds5.
        /// </summary>
        private static readonly Ds5 Ds5Instance = new Ds5();
        /// <summary>
        /// Cached result of SerialNumber; it stays null when the adapter query fails, so the next
        /// read queries again.
        /// </summary>
        private string _serialNumber;


        /// <summary>
        /// Returned to every caller of Symbologies; it holds nothing beyond a back-reference to
        /// this instance.
        /// </summary>
        private readonly ISymbologies _symbologies;
        /// <summary>
        /// The single translation between device and application symbology codes: WndProc looks up
        /// by key, and IsSymbologyEnabled and EnableSymbology scan it by value. Every value is
        /// distinct, so the reverse scan finds at most one key.
        /// </summary>
        private readonly Dictionary<Ds5BarcodeType, Symbology> _symbologiesMapping;

        public static Ds5 Instance
        {
            get { return Ds5Instance; }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain a reader.
        /// </summary>
        private Ds5()
        {
            _wnd = new ScannerMessageWindow(this);
            _symbologies = new SymbologiesDs5(this);
            // Device types without an entry here, such as UPCE1 or QR, still decode but are
            // reported as Symbology.Unknown.
            _symbologiesMapping = new Dictionary<Ds5BarcodeType, Symbology>
                {
                    {Ds5BarcodeType.Code11, Symbology.Code11},
                    {Ds5BarcodeType.Code32, Symbology.Code32},
                    {Ds5BarcodeType.Code39, Symbology.Code39},
                    {Ds5BarcodeType.Code128, Symbology.Code128},
                    {Ds5BarcodeType.Ean8, Symbology.EAN8},
                    {Ds5BarcodeType.Ean13, Symbology.EAN13},
                    {Ds5BarcodeType.Ean128, Symbology.EAN128},
                    {Ds5BarcodeType.UPCA, Symbology.UPC_A},
                    {Ds5BarcodeType.UPCE0, Symbology.UPC_E},
                    {Ds5BarcodeType.RSS14, Symbology.RSS14},
                    {Ds5BarcodeType.RSSLimited, Symbology.RSSLimited},
                    {Ds5BarcodeType.RSSExpanded, Symbology.RSSExpanded},
                    {Ds5BarcodeType.Telepen, Symbology.Telepen},
                    {Ds5BarcodeType.Interleaved2of5, Symbology.Interleaved25},
                    {Ds5BarcodeType.Codabar, Symbology.Codabar},
                    {Ds5BarcodeType.MSI, Symbology.MSI},
                    {Ds5BarcodeType.Plessey, Symbology.Plessey},
                    {Ds5BarcodeType.BooklandEan, Symbology.BooklandEAN},
                };
        }

        /// <summary>
        /// Receives the driver's posted messages and turns the barcode ones into calls on the
        /// barcode processor.
        /// </summary>
        private class ScannerMessageWindow : MessageWindow
        {
            private readonly Ds5 _ds5;

            public ScannerMessageWindow(Ds5 ds5)
            {
                _ds5 = ds5;
            }

            protected override void WndProc(ref Message msg)
            {
                switch (msg.Msg)
                {
                    case WmWcebarcode:
                        Ds5BarcodeType barcodeType;
                        DSBarcodeGetSymbologyFromMsgWParam(msg.WParam, out barcodeType);
                        // LParam points to the barcode text, read as a null-terminated UTF-16
                        // string while the message is being handled.
                        var barcode = Marshal.PtrToStringUni(msg.LParam);
                        Symbology symbology;
                        // For example Ds5BarcodeType.UPCA becomes Symbology.UPC_A, while
                        // Ds5BarcodeType.QR has no entry and becomes Symbology.Unknown.
                        if (!_ds5._symbologiesMapping.TryGetValue(barcodeType, out symbology))
                        {
                            symbology = Symbology.Unknown;
                        }

                        // Hands the text and the mapped symbology to the shared processor.
                        BarcodeReader.BarcodeProcessor.BeginProcessBarcode(barcode, symbology);
                        break;
                    case WmWcummonScan:
                        break;
                }

                // Every message, including the two matched above, still reaches the default window
                // procedure.
                base.WndProc(ref msg);
            }
        }
        #endregion



        /// <summary>
        /// The open must succeed before the other calls; a failed open throws and leaves
        /// _initialized false, so a later call tries again. The enable, scan-key and window calls
        /// ignore their result codes. Registering _wnd.Hwnd is what routes decodes into WndProc.
        /// </summary>
        public override void Initialize(ReaderType readerType)
        {
            if (_initialized) return;

            var result = DSBarcodeOpen();
            if (result != MbResult.Success) throw new Exception("Ошибка при инициализации устройства!");
            DSBarcodeSetEnable(true);
            var ds3Key = new Ds3Ds5Scankey { Left = true, Middle = true, Right = true, Trigger = true };
            DSBarcodeSetDS3ScanKey(ds3Key);
            DSBarcodeSetWindow(_wnd.Hwnd);
            _initialized = true;
        }
        /// <summary>
        /// Undoes Initialize step by step: scan keys off, reader disabled, window handle cleared so
        /// no more messages arrive, then the driver closed. Returns at once when not initialized.
        /// </summary>
        public override void Terminate()
        {
            if (!_initialized) return;

            var ds3Key = new Ds3Ds5Scankey { Left = false, Middle = false, Right = false, Trigger = false };
            DSBarcodeSetDS3ScanKey(ds3Key);
            DSBarcodeSetEnable(false);
            DSBarcodeSetWindow(IntPtr.Zero);
            DSBarcodeClose();
            _initialized = false;
        }

        /// <summary>
        /// Five options report true; any other option reports false.
        /// </summary>
        public override bool Supports(ReaderOptions pOption)
        {
            switch (pOption)
            {
                case ReaderOptions.SerialNumber:
                case ReaderOptions.Vibrate:
                case ReaderOptions.Symbologies:
                case ReaderOptions.TimeOut:
                case ReaderOptions.Led:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Built lazily from the adapter data returned by GetAdaptersInfo: a 32-bit byte count at
        /// offset 400 says how many bytes from offset 404 are formatted as hex.
        /// </summary>
        public override string SerialNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_serialNumber))
                {
                    uint adapterSize = 0;
                    // The first call only sizes the buffer; afterwards adapterSize holds the
                    // required length.
                    GetAdaptersInfo(null, ref adapterSize);
                    var info = new byte[adapterSize];
                    var result = GetAdaptersInfo(info, ref adapterSize);
                    // Any non-zero result leaves _serialNumber unset, and the getter returns null.
                    if (result == 0)
                    {
                        // With a count of 3 and bytes 0A 1B 2C, BitConverter.ToString gives
                        // 0A-1B-2C and the Replace below yields 0A1B2C.
                        int length = BitConverter.ToInt32(info, 400);
                        _serialNumber = BitConverter.ToString(info, 404, length);
                        _serialNumber = _serialNumber.Replace("-", "");
                    }
                }

                return _serialNumber;
            }
        }

        /// <summary>
        /// Once initialized it returns true without checking. Otherwise the OEM string must contain
        /// Ds5 in any letter case, then DS_BarcodeWrapper.dll and DS_CommonAPI.dll must both exist
        /// in the directory of this assembly's first module.
        /// </summary>
        public override bool TestIfTerminalIsSupported()
        {
            if (_initialized) return true;
            var oem = Util.GetOemInfo();
            if (oem.IndexOf("Ds5", StringComparison.CurrentCultureIgnoreCase) < 0) return false;
            var dirName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            if (string.IsNullOrEmpty(dirName))
                return false;

            var dllName = Path.Combine(dirName, "DS_BarcodeWrapper.dll");
            if (!File.Exists(dllName)) return false;

            dllName = Path.Combine(dirName, "DS_CommonAPI.dll");
            return File.Exists(dllName);
        }

        public override TerminalManufacturer Manufacturer
        {
            get { return TerminalManufacturer.MobileBase; }
        }

        public override TerminalModel Model
        {
            get { return TerminalModel.MobileBaseDs5; }
        }

        /// <summary>
        /// Passes straight to the driver without checking _initialized.
        /// </summary>
        public override void EnableTrigger(bool pEnable)
        {
            DSBarcodeSetEnable(pEnable);
        }

        /// <summary>
        /// Always reports the terminal's standard sound; assigned values are discarded.
        /// </summary>
        public override GoodReadSoundMode GoodReadSound
        {
            get { return GoodReadSoundMode.StandardTerminalSound; }
            set { }
        }

        /// <summary>
        /// Milliseconds in both directions: setting 2.5 seconds sends 2500, and reading back 2500
        /// gives 2.5 seconds. The getter's local starts at 0 and stays 0 unless the driver writes
        /// it.
        /// </summary>
        public override TimeSpan TimeOut
        {
            get
            {
                var timeout = 0;
                DSBarcodeGetTimeOut(ref timeout);
                return TimeSpan.FromMilliseconds(timeout);
            }
            set
            {
                DSBarcodeSetTimeOut((int)value.TotalMilliseconds);
            }
        }

        public override void Vibrate(TimeSpan interval)
        {
            DSAPISetVibrator(1000);
        }

        /// <summary>
        /// Switches the terminal's front LED; the result is ignored.
        /// </summary>
        public override void SetLed(bool isOn)
        {
            DSAPISetFrontLEDOnOff(isOn);
        }

        public override ISymbologies Symbologies
        {
            get { return _symbologies; }
        }

        /// <summary>
        /// Reverse lookup in _symbologiesMapping; a symbology with no entry keeps the Code39
        /// default, so the driver is asked about Code39 instead.
        /// </summary>
        internal bool IsSymbologyEnabled(Symbology symbology)
        {
            var dsSymbology = Ds5BarcodeType.Code39;
            foreach (var pair in _symbologiesMapping)
            {
                if (pair.Value == symbology)
                {
                    dsSymbology = pair.Key;
                    break;
                }
            }
            // Reports false unless the driver sets the flag.
            var enabled = false;
            DSBarcodeGetSymbologyEnable(dsSymbology, ref enabled);
            return enabled;
        }

        /// <summary>
        /// Same reverse lookup and Code39 default as IsSymbologyEnabled, then the flag is written;
        /// the result code is ignored.
        /// </summary>
        internal void EnableSymbology(Symbology symbology, bool bEnable)
        {
            var dsSymbology = Ds5BarcodeType.Code39;
            foreach (var pair in _symbologiesMapping)
            {
                if (pair.Value == symbology)
                {
                    dsSymbology = pair.Key;
                    break;
                }
            }
            DSBarcodeSetSymbologyEnable(dsSymbology, bEnable);
        }
    }


    /// <summary>
    /// Indexer view of the symbologies; each access creates a new SymbologyDs5, because the enabled
    /// state is read from and written to the driver.
    /// </summary>
    internal class SymbologiesDs5 : ISymbologies
    {
        private readonly Ds5 _parent;

        internal SymbologiesDs5(Ds5 pParent)
        {
            _parent = pParent;
        }

        #region ISymbologies Members

        public ISymbology this[Symbology index]
        {
            get { return new SymbologyDs5(_parent, index); }
        }
        #endregion
    }

    /// <summary>
    /// Pairs the reader with one Symbology; each Enabled read or write goes to the device.
    /// </summary>
    internal class SymbologyDs5 : ISymbology
    {
        private readonly Ds5 _parent;
        private readonly Symbology _symbology;

        internal SymbologyDs5(Ds5 pParent, Symbology pSymbology)
        {
            _parent = pParent;
            _symbology = pSymbology;
        }

        #region ISymbology Members

        /// <summary>
        /// A fixed list of twelve symbologies, kept separately from Ds5's mapping; Enabled does not
        /// consult it.
        /// </summary>
        public bool Supported
        {
            get
            {
                switch (_symbology)
                {
                    case Symbology.Code11:
                    case Symbology.Code39:
                    case Symbology.EAN8:
                    case Symbology.EAN13:
                    case Symbology.EAN128:
                    case Symbology.UPC_A:
                    case Symbology.UPC_E:
                    case Symbology.Telepen:
                    case Symbology.Interleaved25:
                    case Symbology.Codabar:
                    case Symbology.MSI:
                    case Symbology.Plessey:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool Enabled
        {
            get { return _parent.IsSymbologyEnabled(_symbology); }
            set { _parent.EnableSymbology(_symbology, value); }
        }

        /// <summary>
        /// No per-symbology options: reads give None and writes are dropped.
        /// </summary>
        public SymbologyFlags Options
        {
            get { return SymbologyFlags.None; }
            set { }
        }
        #endregion
    }
}
