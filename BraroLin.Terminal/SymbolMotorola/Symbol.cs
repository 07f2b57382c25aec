using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.SymbolMotorola
{
    /// <summary>
    /// Терминалы Symbol/Motorola: работа со сканером через SymbolAdapter.dll.
    /// Модель и серийный номер определяет эта библиотека.
    /// </summary>
    public class Symbol : ReaderBase
    {
        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        private static extern bool KernelIoControl(
            uint dwIoControlCode,
            IntPtr InData,
            int InDataSize,
            [In, Out] byte[] OutData,
            int nOutDataSize,
            ref int lpBytesReturned
        );

        const uint FILE_DEVICE_HAL = 0x00000101;
        const uint METHOD_BUFFERED = 0;
        const uint FILE_ANY_ACCESS = 0;
        /// <summary>
        /// 0x101 &lt;&lt; 16 = 0x1010000 and 21 &lt;&lt; 2 = 0x54; OR-ing them gives 0x1010054.
        /// </summary>
        const uint IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED);    // 0x1010054

        private string mstrSerialNumber;
        private TerminalModel mModel = TerminalModel.Unknown;

        /// <summary>
        /// Private constructor: the only instance is mobjInstance.
        /// </summary>
        private Symbol()
        {
        }

        internal static ReaderBase Instance
        {
            get
            {
                return mobjInstance;
            }
        }

        public override bool TestIfTerminalIsSupported()
        {
            try
            {
                // The terminal counts as Symbol if SCNAPI32.dll exists, or if both RcmAPI32.dll
                // and Rcm2API32.dll exist. One Rcm DLL alone is not enough.
                if (!File.Exists(@"\Windows\SCNAPI32.dll") &&
                    !(File.Exists(@"\Windows\RcmAPI32.dll") && File.Exists(@"\Windows\Rcm2API32.dll")))
                {
                    return false;
                }
                // Any exception from reading the OEM info or the device ID makes this method
                // return false, even though the DLL check passed.
                mModel = GetModel(Util.GetOemInfo());
                mstrSerialNumber = GetDeviceId();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Модель по строке OEM-информации терминала.
        /// </summary>
        internal static TerminalModel GetModel(string oemInfo)
        {
            // Upper-casing and removing spaces lets "mc 9190" match "MC9190". A null oemInfo
            // throws, which the caller's catch turns into false.
            string oem = oemInfo.ToUpper().Replace(" ", string.Empty);
            // The first match wins. Keep longer codes ahead of any shorter code they contain.
            if (oem.IndexOf("MC9190") >= 0) return TerminalModel.SymbolMC9190;
            if (oem.IndexOf("MC9090") >= 0 || oem.IndexOf("MC9000") >= 0) return TerminalModel.SymbolMC9000;
            if (oem.IndexOf("MC75") >= 0) return TerminalModel.SymbolMC75;
            if (oem.IndexOf("MC70") >= 0) return TerminalModel.SymbolMC70_WM500;
            if (oem.IndexOf("MC67") >= 0) return TerminalModel.SymbolMC67;
            if (oem.IndexOf("MC65") >= 0) return TerminalModel.SymbolMC65;
            if (oem.IndexOf("MC55") >= 0) return TerminalModel.SymbolMC55;
            if (oem.IndexOf("MC3090") >= 0) return TerminalModel.SymbolMC3090;
            if (oem.IndexOf("MC31") >= 0) return TerminalModel.SymbolMC3100_CE600;
            if (oem.IndexOf("MC3000") >= 0) return TerminalModel.SymbolMC3000_500Prof;
            if (oem.IndexOf("MC2180") >= 0) return TerminalModel.SymbolMC2180;
            if (oem.IndexOf("MC2100") >= 0) return TerminalModel.SymbolMC2100;
            if (oem.IndexOf("MC1000") >= 0) return TerminalModel.SymbolMC1000_500;
            if (oem.IndexOf("WT4090") >= 0 || oem.IndexOf("WT4000") >= 0) return TerminalModel.SymbolWT4090_500;
            // An unrecognised string gives Unknown, and TestIfTerminalIsSupported still returns
            // true.
            return TerminalModel.Unknown;
        }

        private static string GetDeviceId()
        {
            byte[] buffer = new byte[256];
            int returned = 0;
            // dwSize, the first field, is set to the full buffer length (256) before the call, as
            // the DEVICE_ID layout requires.
            BitConverter.GetBytes(buffer.Length).CopyTo(buffer, 0);
            if (!KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, buffer, buffer.Length, ref returned))
            {
                // If the call fails, the serial number is an empty string, not null.
                return string.Empty;
            }
            // DEVICE_ID: dwSize, dwPresetIDOffset, dwPresetIDBytes, dwPlatformIDOffset, dwPlatformIDBytes
            int presetOffset = BitConverter.ToInt32(buffer, 4);
            int presetBytes = BitConverter.ToInt32(buffer, 8);
            int platformOffset = BitConverter.ToInt32(buffer, 12);
            int platformBytes = BitConverter.ToInt32(buffer, 16);
            StringBuilder sb = new StringBuilder();
            // The offsets count from the start of the structure, which is also the start of
            // buffer. Preset and platform bytes are joined as two-digit upper-case hex, so 0x0A,
            // 0xFF gives "0AFF". An offset plus length past 256 throws, and the caller catches it.
            for (int i = 0; i < presetBytes; i++)
                sb.AppendFormat("{0:X2}", buffer[presetOffset + i]);
            for (int i = 0; i < platformBytes; i++)
                sb.AppendFormat("{0:X2}", buffer[platformOffset + i]);
            return sb.ToString();
        }

        /// <summary>
        /// Loads SymbolAdapter.dll by reflection on first use and keeps the adapter in a static
        /// field. Every hardware member here goes through it.
        /// </summary>
        private ReaderBase GetAdapter()
        {
            if (mobjAdapter == null)
            {
                try
                {
                    // The assembly is cached apart from the adapter, so after a failure the next
                    // call retries only the type lookup and GetInstance.
                    if (masmDLAdapter == null)
                    {
                        // SymbolAdapter.dll должен быть в одной папке с dll библиотекой
                        string path1 = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                        // The path comes from this library's own module, so the adapter must sit
                        // in the same folder.
                        path1 = Path.Combine(Path.GetDirectoryName(path1), "SymbolAdapter.dll");
                        masmDLAdapter = Assembly.LoadFrom(path1);
                    }
                    // throwOnError is true, so a missing type lands in the catch below.
                    Type adapterType = masmDLAdapter.GetType("BraroLin.Barcode.SymbolMotorola.Adapter.SymbolAdapter", true);
                    MethodInfo method = adapterType.GetMethod("GetInstance");
                    // GetInstance is static and takes BarcodeReader.BarcodeProcessor as its only
                    // argument.
                    Object adapter = method.Invoke(null, new object[1] { BarcodeReader.BarcodeProcessor });
                    mobjAdapter = (ReaderBase)adapter;
                    // The result is ignored; the adapter detects the terminal for itself.
                    mobjAdapter.TestIfTerminalIsSupported();
                }
                catch
                {
                }
            }
            // Every failure above, whatever its cause, is reported as this same
            // FileNotFoundException, and the original exception is not kept. Each later call tries
            // to load again.
            if (mobjAdapter == null)
            {
                throw new FileNotFoundException("SymbolAdapter.dll not found.");
            }
            return mobjAdapter;
        }

        public override TerminalManufacturer Manufacturer
        {
            get
            {
                return TerminalManufacturer.Symbol;
            }
        }

        public override TerminalModel Model
        {
            get
            {
                return mModel;
            }
        }

        public override void Initialize(ReaderType readerType)
        {
            // Initialize, Terminate and every delegating member throw FileNotFoundException when
            // the adapter cannot be loaded.
            this.GetAdapter().Initialize(readerType);
        }

        public override void Terminate()
        {
            this.GetAdapter().Terminate();
        }

        /// <summary>
        /// Options that return true have overrides here. Vibrate, TimeOut and Config return false,
        /// and their base versions throw NotSupportedException.
        /// </summary>
        public override bool Supports(ReaderOptions Option)
        {
            switch (Option)
            {
                case ReaderOptions.SerialNumber:
                case ReaderOptions.ScanMode:
                case ReaderOptions.Symbologies:
                case ReaderOptions.Led:
                case ReaderOptions.Backlight:
                case ReaderOptions.SameBarcodeTimeout:
                case ReaderOptions.Accelerometer:
                    return true;
                default:
                    return false;
            }
        }

        public override string SerialNumber
        {
            get
            {
                // Set only by TestIfTerminalIsSupported: null before it runs, empty if the device
                // ID call failed.
                return this.mstrSerialNumber;
            }
        }

        public override Reader[] Readers
        {
            get
            {
                return this.GetAdapter().Readers;
            }
        }

        public override ScanMode ScanMode
        {
            get
            {
                return this.GetAdapter().ScanMode;
            }
            set
            {
                this.GetAdapter().ScanMode = value;
            }
        }

        public override ISymbologies Symbologies
        {
            get
            {
                return this.GetAdapter().Symbologies;
            }
        }

        public override void EnableTrigger(bool enable)
        {
            this.GetAdapter().EnableTrigger(enable);
        }

        public override GoodReadSoundMode GoodReadSound
        {
            get
            {
                return this.GetAdapter().GoodReadSound;
            }
            set
            {
                this.GetAdapter().GoodReadSound = value;
                // The adapter is set first. If it throws, BarcodeReader's own sound flag stays
                // unchanged. Only InternalWinBarcodeLibSound turns the library sound on.
                BarcodeReader.PlayInternalGoodReadSound = value == GoodReadSoundMode.InternalWinBarcodeLibSound;
            }
        }

        public override void SetLed(bool isOn)
        {
            this.GetAdapter().SetLed(isOn);
        }

        public override void SetBacklight(bool isOn)
        {
            this.GetAdapter().SetBacklight(isOn);
        }

        public override TimeSpan SameBarcodeTimeout
        {
            get
            {
                return this.GetAdapter().SameBarcodeTimeout;
            }
            set
            {
                this.GetAdapter().SameBarcodeTimeout = value;
            }
        }

        public override bool AccelerometerPresent
        {
            get
            {
                return this.GetAdapter().AccelerometerPresent;
            }
        }

        private static Assembly masmDLAdapter = null;
        private static ReaderBase mobjAdapter = null;

        /// <summary>
        /// Created eagerly. The constructor does nothing, so creating it touches no hardware and
        /// loads no adapter.
        /// </summary>
        private static Symbol mobjInstance = new Symbol();
    }
}
