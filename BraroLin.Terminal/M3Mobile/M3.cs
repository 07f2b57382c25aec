/*
 * Drives the barcode scanner through Scanner.dll and M3System.dll. TestIfTerminalIsSupported
 * detects the terminal and records its model and serial number. Initialize opens the scanner,
 * hooks window messages through Subclassing and registers the scan key as a hot key, and Terminate
 * undoes all of this. Key presses and scan results arrive in OnMessage, which starts and cancels
 * reads under a lock shared with EnableTrigger and hands decoded text to
 * BarcodeReader.BarcodeProcessor.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using BraroLin.Barcode;
using BraroLin.Terminal.Hardware;
using log4net;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.M3Mobile
{
    internal class M3 : ReaderBase
    {
        #region native constants

        private const uint FILE_DEVICE_HAL = 0x00000101;
        private const uint METHOD_BUFFERED = 0;
        private const uint FILE_ANY_ACCESS = 0;
        private const uint IOCTL_HAL_GET_DEVICEID = 0x01010054;

        #endregion

        /// <summary>
        /// Created in the static constructor; the constructor is private, so Instance is the only
        /// way to reach the object.
        /// </summary>
        static readonly private M3 _instance;

        private ILog _log = log4net.LogManager.GetLogger(typeof(M3));

        private string _serialNumber;
        private ImpSymbologies _symbologies;
        private GoodReadSoundMode _goodReadSound;
        /// <summary>
        /// Set only after a successful Initialize and cleared by Terminate; while it is false,
        /// CheckInitialized makes the trigger, sound and symbology calls throw.
        /// </summary>
        private bool _initialized = false;
        private TerminalModel _model;
        /// <summary>
        /// True from SCAN_Read until data arrives, the read is cancelled or the scanner closes;
        /// while it is true no second read is started.
        /// </summary>
        private bool _readPending = false;
        private bool _triggerEnabled = true;
        /// <summary>
        /// Cleared when a read starts and set again on key release, so holding the key down starts
        /// only one read.
        /// </summary>
        private bool _triggerWasReleased = true;
        #region native messages

        private static class Consts
        {
            /// <summary>
            /// Key code registered as the trigger hot key; the WM value is used on Windows Mobile
            /// and the CE value otherwise.
            /// </summary>
            internal static readonly uint HotKeyCE = 0x85;
            internal static readonly uint HotKeyWM = 0x7D;
            /// <summary>
            /// Passed as the hot key modifier and also tested in the WM_HOTKEY lParam, where a set
            /// bit marks a key release.
            /// </summary>
            internal static readonly uint MOD_KEYUP = 0x1000;
            internal static readonly int HotKeyId = 1;
            internal static readonly int WM_HOTKEY = 0x0312;
            private static readonly int WM_APP = 0x8000;
            /// <summary>
            /// Message on which OnMessage fetches the finished scan with SCAN_GetScanData.
            /// </summary>
            internal static readonly int WM_SCAN_DATA = WM_APP + 350;
        }

        #endregion

        #region DllImportAttribute

        [DllImport("M3System.dll", EntryPoint = "SYSTEM_GetDeviceInfo")]
        private static extern int SYSTEM_GetDeviceInfo();
        [DllImport("M3System.dll")]
        private static extern bool SYSTEM_GetSerialNumber(StringBuilder szSerial);

        [DllImport("Scanner.dll", EntryPoint = "SCAN_Open")]
        private static extern bool SCAN_Open();
        [DllImport("Scanner.dll", EntryPoint = "SCAN_Read")]
        private static extern bool SCAN_Read();
        [DllImport("Scanner.dll", EntryPoint = "SCAN_ReadCancel")]
        private static extern bool SCAN_ReadCancel();
        [DllImport("Scanner.dll", EntryPoint = "SCAN_Close")]
        private static extern bool SCAN_Close();
        [DllImport("Scanner.dll", EntryPoint = "SCAN_GetScanData")]
        private static extern bool SCAN_GetScanData(StringBuilder pszBarType, StringBuilder pszBarData);
        [DllImport("Scanner.dll", EntryPoint = "SCAN_GetOption")]
        private static extern bool SCAN_GetOption(out DECODER_PARAMS pOption);
        [DllImport("Scanner.dll", EntryPoint = "SCAN_SetOption")]
        private static extern bool SCAN_SetOption(ref DECODER_PARAMS pOption);

        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        private static extern int KernelIoControl_DeviceID(uint dwIoControlCode, IntPtr InData, int InDataSize, ref DEVICE_ID OutData, int nOutDataSize, ref int lpBytesReturned);

        [DllImport("coredll")]
        private static extern uint RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);
        [DllImport("coredll")]
        private static extern uint UnregisterHotKey(IntPtr hWnd, int id);

        #endregion

        static M3()
        {
            _instance = new M3();
        }

        private M3()
        {
            _symbologies = new ImpSymbologies(this);
        }

        internal static M3 Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool TestIfTerminalIsSupported()
        {
            // A terminal already initialized counts as supported without repeating the native
            // calls.
            if (_initialized)
                return true;

            #region M3System.dll presence check

            // M3System.dll is looked for beside the executing assembly before any call into it, so
            // on other terminals detection returns false instead of failing to load the library.
            string path = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), "M3System.dll");
            if (!File.Exists(path))
                return false;

            #endregion

            #region Model detection

            int deviceInfo = SYSTEM_GetDeviceInfo();

            // Codes outside DEVICE_INFO, that is outside 0 to 8, mean an unknown device.
            if (!Enum.IsDefined(typeof(DEVICE_INFO), deviceInfo))
                return false;

            // Model numbers are offset by 1100; for example, DEVICE_M3ORANGE (2) becomes
            // TerminalModel 1102. The model is stored even if a later check fails.
            _model = (TerminalModel)(1100 + deviceInfo);

            #endregion

            #region OEM info check

            string oemInfo = Util.GetOemInfo();
            // Requires an exact, case-sensitive match of the OEM info string.
            if (oemInfo != "M3mobile")
                return false;
            #endregion

            #region Serial number

            StringBuilder sbSerialNumber = new StringBuilder(256);

            // The return value is not checked; an empty result simply fails the pattern below.
            SYSTEM_GetSerialNumber(sbSerialNumber);

            _serialNumber = sbSerialNumber.ToString();

            // Detection succeeds only for a non-empty serial made of Latin letters and digits,
            // which SerialNumber then reports.
            return Regex.IsMatch(_serialNumber, "^[0-9A-Za-z]+$");

            #endregion
        }

        public override TerminalManufacturer Manufacturer { get { return TerminalManufacturer.M3Mobile; } }
        public override TerminalModel Model { get { return _model; } }

        public override void Initialize(ReaderType readerType)
        {
            // Repeated calls do nothing. If SCAN_Open fails, the reader stays uninitialized
            // without an exception, so callers see the failure only through later CheckInitialized
            // errors.
            if (_initialized) return;

            if (!SCAN_Open()) return;

            // The subclass is set up first because the hooks and RegisterHotKey both rely on it
            // and on its WindowHandle.
            Subclassing.InitializeSubclass();
            Subclassing.RegisterHook(Consts.WM_HOTKEY, new WindowProcDelegate(this.OnMessage));
            Subclassing.RegisterHook(Consts.WM_SCAN_DATA, new WindowProcDelegate(this.OnMessage));
            RegisterHotKey(Subclassing.WindowHandle, Consts.HotKeyId, Consts.MOD_KEYUP, 
                BraroLin.Terminal.Hardware.SystemInfo.IsWindowsMobile ? Consts.HotKeyWM : Consts.HotKeyCE);

            DECODER_PARAMS option;
            // The device's own sound setting decides the initial GoodReadSoundMode. Any value
            // other than None, for example Default (0), keeps the terminal sound. Otherwise the
            // library sound is used if it is enabled globally, and scans are mute if it is not.
            SCAN_GetOption(out option);

            if (option.nSound != (int)SoundMode.None)
            {
                // Внутренний звук выключен

                BarcodeReader.PlayInternalGoodReadSound = false;

                _goodReadSound = GoodReadSoundMode.StandardTerminalSound;
            }
            else if (BarcodeReader.PlayInternalGoodReadSound)
            {
                _goodReadSound = GoodReadSoundMode.InternalWinBarcodeLibSound;
            }
            else
            {
                _goodReadSound = GoodReadSoundMode.Mute;
            }

            // The trigger starts enabled and ready for the first press in each new session.
            _triggerEnabled = true;
            _triggerWasReleased = true;
            _initialized = true;
        }

        public override void Terminate()
        {
            if (_initialized)
            {
                // A pending read is cancelled before the scanner closes, and the hot key is
                // unregistered before the subclass that owns its window handle is removed.
                SCAN_ReadCancel();
                SCAN_Close();

                UnregisterHotKey(Subclassing.WindowHandle, Consts.HotKeyId);
                Subclassing.TerminateSubclass();

                // Flags return to their starting values so Initialize can run again;
                // _triggerEnabled keeps its last value until Initialize sets it.
                _readPending = false;
                _initialized = false;
                _triggerWasReleased = true;
            }

        }

        private void CheckInitialized()
        {
            if (!_initialized)
            {
                throw new Exception("Сканер штрихкодов не инициализирован");
            }
        }

        private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
        {
            if (uMsg == Consts.WM_HOTKEY)
            {
                // A clear MOD_KEYUP bit in lParam means a press; a set bit means a release.
                bool keyDown = (((int)lParam & Consts.MOD_KEYUP) == 0);

                if (keyDown)
                {
                    // Если "мертвая" зона, то не сканируем
                    lock (this)
                    {
                        // A read starts only when the trigger is enabled, no read is pending and
                        // the key has been released since the last read started, so further press
                        // messages while the key is held are ignored.
                        if (_triggerEnabled && !_readPending && _triggerWasReleased)
                        {
                            SCAN_Read();

                            _readPending = true;
                            _triggerWasReleased = false;
                        }
                    }
                }
                else
                {
                    lock (this)
                    {
                        // Releasing the key cancels a read still in progress; the release flag is
                        // set either way.
                        if (_readPending)
                        {
                            SCAN_ReadCancel();
                            _readPending = false;
                        }
                        _triggerWasReleased = true;
                    }
                }
            }
            else if (uMsg == Consts.WM_SCAN_DATA)
            {
                lock (this)
                {
                    // The read is over once data arrives, so the next press can start a new one.
                    _readPending = false;
                }

                // Buffers are sized for 4096 data characters and 32 type characters; the reported
                // type is not used, and empty text is not passed on.
                StringBuilder bcData = new StringBuilder(4096);
                StringBuilder bcType = new StringBuilder(32);
                SCAN_GetScanData(bcType, bcData);

                string text = bcData.ToString();
                if (!string.IsNullOrEmpty(text))
                    BarcodeReader.BarcodeProcessor.BeginProcessBarcode(text, Symbology.Unknown);
            }

            return IntPtr.Zero;
        }

        public override bool Supports(ReaderOptions Option)
        {
            switch (Option)
            {
                case ReaderOptions.SerialNumber:
                    return true;
                default:
                    return false;
            }
        }

        public override string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
        }

        public override ISymbologies Symbologies
        {
            get { return _symbologies; }
        }

        /// <summary>
        /// Both symbology calls first require initialization, so Enabled on ImpSymbology throws
        /// while the scanner is closed.
        /// </summary>
        internal bool IsSymbologyEnabled(Symbology Sym)
        {
            CheckInitialized();
            return false;
        }

        internal void EnableSymbology(Symbology Sym, bool bEnable)
        {
            CheckInitialized();
        }

        /// <summary>
        /// Disabling cancels a pending read under the same lock OnMessage uses, so a scan already
        /// started is abandoned; enabling only lets the next press start a read.
        /// </summary>
        public override void EnableTrigger(bool enable)
        {
            CheckInitialized();

            lock (this)
            {
                if (!enable && _readPending)
                {
                    SCAN_ReadCancel();
                    _readPending = false;
                }
                _triggerEnabled = enable;
            }
        }


        public override GoodReadSoundMode GoodReadSound
        {
            get
            {
                CheckInitialized();
                return _goodReadSound;
            }
            set
            {
                CheckInitialized();
                _goodReadSound = value;

                DECODER_PARAMS option;
                SCAN_GetOption(out option);
                // Changes only nSound in the device options: only StandardTerminalSound turns on
                // the device beep, only InternalWinBarcodeLibSound turns on the library sound, and
                // Mute clears both.
                option.nSound = _goodReadSound == GoodReadSoundMode.StandardTerminalSound ? (int)SoundMode.Beep : (int)SoundMode.None;
                SCAN_SetOption(ref option);

                BarcodeReader.PlayInternalGoodReadSound = _goodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound;
            }
        }

        #region nested types
        private class ImpSymbologies : ISymbologies
        {
            private M3 _parent;

            internal ImpSymbologies(M3 parent)
            {
                _parent = parent;
            }

            #region ISymbologies Members

            public ISymbology this[Symbology index]
            {
                get
                {
                    return new ImpSymbology(_parent, index);
                }
            }

            #endregion
        }


        private class ImpSymbology : ISymbology
        {
            private M3 _parent;
            private Symbology _symbology;

            internal ImpSymbology(M3 parent, Symbology symbology)
            {
                _parent = parent;
                _symbology = symbology;
            }
            #region ISymbology Members

            public bool Supported
            {
                get
                {
                    // A fixed list of 19 symbologies is reported as supported without querying the
                    // scanner.
                    switch (_symbology)
                    {
                        case Symbology.Code11:
                        case Symbology.Code39:
                        case Symbology.Code93:
                        case Symbology.Code128:
                        case Symbology.EAN8:
                        case Symbology.EAN13:
                        case Symbology.EAN128:
                        case Symbology.UPC_A:
                        case Symbology.UPC_E:
                        case Symbology.Code32:
                        case Symbology.Telepen:
                        case Symbology.Standard25:
                        case Symbology.Interleaved25:
                        case Symbology.Codabar:
                        case Symbology.MSI:
                        case Symbology.Plessey:
                        case Symbology.LabelCode:
                        case Symbology.DeltaCode:
                        case Symbology.BooklandEAN:
                            return true;
                        default:
                            return false;
                    }
                }
            }

            public bool Enabled
            {
                get
                {
                    return _parent.IsSymbologyEnabled(_symbology);
                }
                set
                {
                    _parent.EnableSymbology(_symbology, value);
                }
            }

            /// <summary>
            /// Options are not exposed: reading gives None and assignments are ignored.
            /// </summary>
            public SymbologyFlags Options
            {
                get
                {
                    return SymbologyFlags.None;
                }
                set
                {
                }
            }

            #endregion
        }


        /// <summary>
        /// Passed to SCAN_GetOption and SCAN_SetOption and marshaled with the default sequential
        /// layout, so field order and types decide how the native structure is read.
        /// </summary>
        public struct DECODER_PARAMS
        {
            public bool bWindeScan;
            public bool bHighFilter;
            public bool bContinueMode;
            public bool bXmitAimID;
            public bool bVibrate;
            public int nSound;
            public int nTimeOut;
            public int nSecurityLevel;
        }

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

        /// <summary>
        /// The members are the accepted codes from SYSTEM_GetDeviceInfo, 0 to 8; their order sets
        /// the TerminalModel each one maps to.
        /// </summary>
        enum DEVICE_INFO
        {
            DEVICE_M3SKY,
            DEVICE_M3SKYSAM,
            DEVICE_M3ORANGE,
            DEVICE_M3SMARTCE,
            DEVICE_M3SMARTWM,
            DEVICE_M3T,
            DEVICE_M3ORANGEPLUS,
            DEVICE_Pos,
            DEVICE_MM3
        }

        private enum SoundMode
        {
            Default = 0,
            Beep = 1,
            None = 2
        }
        #endregion
    }
}
