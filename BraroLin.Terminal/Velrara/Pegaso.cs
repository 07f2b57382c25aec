/*
 * A single shared instance of this reader detects a Velrara Pegaso terminal by checking for two
 * system DLLs and reads its serial number through unitapi. Nearly every other reader member is
 * forwarded to an adapter object. That adapter is loaded by reflection from VelraraAdapter.dll in
 * this assembly's folder, then created and cached in static fields the first time it is needed.
 * When the adapter cannot be obtained, every forwarding member throws FileNotFoundException; only
 * Model catches it and falls back to a fixed model.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Velrara
{
    public class Pegaso : ReaderBase
    {
        /// <summary>
        /// Writes the serial number into the supplied StringBuilder, limited to nMaxLen characters.
        /// </summary>
        [DllImport("unitapi.dll", EntryPoint = "UnitGetSerialNumber")]
        public static extern bool UnitGetSerialNumber(StringBuilder SerialNumber, Int32 nMaxLen);

        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        private static extern int KernelIoControl_DeviceID(
            uint dwIoControlCode,
            IntPtr InData,
            int InDataSize,
            ref DEVICE_ID OutData,
            int nOutDataSize,
            ref int lpBytesReturned
        );

        const uint FILE_DEVICE_HAL = 0x00000101;
        const uint METHOD_BUFFERED = 0;
        const uint FILE_ANY_ACCESS = 0;
        /// <summary>
        /// Worked out: 0x101 &lt;&lt; 16 = 0x1010000, and 21 &lt;&lt; 2 = 0x54, so the code is
        /// 0x1010054.
        /// </summary>
        const uint IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED);    // 0x1010054

        private string mstrSerialNumber;
        private TerminalModel mModel;

        /// <summary>
        /// Private, so the only instance is the static mobjInstance returned by Instance.
        /// </summary>
        private Pegaso()
        {
        }

        internal static ReaderBase Instance
        {
            get
            {
                return mobjInstance;
            }
        }

        /// <summary>
        /// Returns false if either DLL is absent or if any step throws. On success it stores the
        /// serial number that SerialNumber later returns.
        /// </summary>
        public override bool TestIfTerminalIsSupported()
        {
            try
            {
                if (!File.Exists(@"\Windows\decoder.dll") || !File.Exists(@"\Windows\unitapi.dll"))
                {
                    return false;
                }

                StringBuilder serialNumber = new StringBuilder(256);
                // The StringBuilder's capacity of 256 is passed as the maximum length.
                UnitGetSerialNumber(serialNumber, serialNumber.Capacity);
                mstrSerialNumber = serialNumber.ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the adapter on first use and reuses it afterwards. The assembly is loaded once,
        /// and GetType with true throws if the type is missing. The static GetInstance method is
        /// invoked with BarcodeReader.BarcodeProcessor. Any failure is swallowed and leaves the
        /// adapter null, so later calls try again, reusing an assembly that already loaded.
        /// </summary>
        private ReaderBase GetAdapter()
        {
            if (mobjAdapter == null)
            {
                try
                {
                    if (masmDLAdapter == null)
                    {
                        // pegaso должен быть в одной папке с dll библиотекой
                        string path1 = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                        path1 = Path.Combine(Path.GetDirectoryName(path1), "VelraraAdapter.dll");
                        masmDLAdapter = Assembly.LoadFrom(path1);
                    }
                    Type adapterType = masmDLAdapter.GetType("BraroLin.Barcode.VelraraAdapter.Pegaso", true);
                    MethodInfo method = adapterType.GetMethod("GetInstance");
                    Object adapter = method.Invoke(null, new object[1] { BarcodeReader.BarcodeProcessor }); 
                    mobjAdapter = (ReaderBase)adapter;
                    // The adapter's own terminal test is run, but its result is not used.
                    mobjAdapter.TestIfTerminalIsSupported();
                }
                catch
                {
                }
            }
            if (mobjAdapter == null)
            {
                // This is thrown for any failure above, not only for a missing file.
                throw new FileNotFoundException("VelraraAdapter.dll not found.");
            }
            return mobjAdapter;
        }

        public override TerminalManufacturer Manufacturer
        {
            get 
            {
                return TerminalManufacturer.Velrara;             
            }
        }

        /// <summary>
        /// Falls back to VelraraPegaso if the adapter cannot be obtained or its Model throws.
        /// </summary>
        public override TerminalModel Model
        {
            get 
            {
                try
                {
                    return GetAdapter().Model;
                }
                catch
                {
                    return TerminalModel.VelraraPegaso;
                }
            }
        }

        public override void Initialize(ReaderType readerType)
        {
            this.GetAdapter().Initialize(readerType);
        }

        public override void Terminate()
        {
            this.GetAdapter().Terminate();
        }


        /// <summary>
        /// DEVICE_ID layout: five int fields followed by a 512-byte array stored inline.
        /// </summary>
        struct DEVICE_ID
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
        /// Answered here without loading the adapter: five options return true and all others
        /// false.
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
                    return true;
                default:
                    return false;
            }
        }

        public override string SerialNumber
        {
            get 
            {
                // This is null until TestIfTerminalIsSupported has succeeded.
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
        public override void Vibrate(TimeSpan interval)
        {
            this.GetAdapter().Vibrate(interval);
        }

        public override ISymbologies Symbologies
        {
            get 
            {
                return this.GetAdapter().Symbologies;
            }
        }

        public override TimeSpan TimeOut
        {
            get
            {
                return this.GetAdapter().TimeOut;
            }
            set
            {
                this.GetAdapter().TimeOut = value;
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
                // On a Memor500 the internal library sound is swapped for the standard terminal
                // sound before it is passed to the adapter. PlayInternalGoodReadSound is true only
                // when the mode finally passed is the internal one.
                GoodReadSoundMode internalMode = value;
                if (internalMode == GoodReadSoundMode.InternalWinBarcodeLibSound && mModel == TerminalModel.VelraraMemor500)
                {
                    internalMode = GoodReadSoundMode.StandardTerminalSound;
                }
                this.GetAdapter().GoodReadSound = internalMode;
                BarcodeReader.PlayInternalGoodReadSound = internalMode == GoodReadSoundMode.InternalWinBarcodeLibSound;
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

        /// <summary>
        /// Таймаут между двумя одинаковыми штрихкодами.
        /// При считывании подряд двух одинаковых штрихкодов будет возвращен только один. Второй штрихкод
        /// будет отклоняться, если меньше, чем указанное значение истечет между сканированием. 
        /// </summary>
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

        /// <summary>
        /// Static, so the loaded assembly and the adapter are shared by the whole process.
        /// </summary>
        private static Assembly masmDLAdapter = null;
        private static ReaderBase mobjAdapter = null;

        /// <summary>
        /// Created when the type is initialized; Instance returns this object.
        /// </summary>
        private static Pegaso mobjInstance = new Pegaso();
    }
}
