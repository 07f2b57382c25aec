using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Velrara
{
    /// <summary>
    /// Терминалы Velrara с драйвером sedapi.dll: работа со сканером через VelraraAdapter.dll.
    /// Модель и серийный номер определяет эта библиотека.
    /// </summary>
    public class Velrara : ReaderBase
    {
        /// <summary>
        /// Byte-array overload, so the variable-length DEVICE_ID result can be read by offsets in
        /// GetDeviceId.
        /// </summary>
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
        /// 0x101 &lt;&lt; 16 = 0x1010000, plus 21 &lt;&lt; 2 = 0x54, gives 0x1010054.
        /// </summary>
        const uint IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED);    // 0x1010054

        private string mstrSerialNumber;
        /// <summary>
        /// Stays Unknown until TestIfTerminalIsSupported succeeds, because the adapter is never
        /// asked for the model.
        /// </summary>
        private TerminalModel mModel = TerminalModel.Unknown;

        private Velrara()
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
                // Only sedapi.dll is required. The adapter library is not checked until the first
                // scanner call.
                if (!File.Exists(@"\Windows\sedapi.dll"))
                {
                    return false;
                }
                // The model is read before the serial number. If GetDeviceId throws, the method
                // returns false, but mModel has already been assigned.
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
            string oem = oemInfo.ToLower().Replace(" ", string.Empty);
            if (oem.IndexOf("memorx3") >= 0) return TerminalModel.VelraraMemorX3;
            if (oem.IndexOf("skorpiox4") >= 0) return TerminalModel.VelraraSkorpioX4;
            if (oem.IndexOf("skorpiox3") >= 0) return TerminalModel.VelraraSkorpioX3;
            if (oem.IndexOf("falconx3") >= 0) return TerminalModel.VelraraFalconX3;
            if (oem.IndexOf("falcon") >= 0) return TerminalModel.VelraraFalcon4420;
            if (oem.IndexOf("skorpio") >= 0) return TerminalModel.VelraraSkorpio500;
            if (oem.IndexOf("memor") >= 0) return TerminalModel.VelraraMemorNET;
            if (oem.IndexOf("kyman") >= 0) return TerminalModel.VelraraKymanNET;
            if (oem.IndexOf("jet") >= 0) return TerminalModel.VelraraJetNET;
            if (oem.IndexOf("rhino") >= 0) return TerminalModel.VelraraRhinoNET;
            if (oem.IndexOf("viper") >= 0) return TerminalModel.VelraraViperNET;
            if (oem.IndexOf("elf") >= 0) return TerminalModel.VelraraElf;
            // A string with none of the known substrings gives Unknown.
            return TerminalModel.Unknown;
        }

        /// <summary>
        /// Device ID as uppercase hex, preset bytes first and then platform bytes. Returns an empty
        /// string when the IOCTL fails.
        /// </summary>
        private static string GetDeviceId()
        {
            byte[] buffer = new byte[256];
            int returned = 0;
            // Writes dwSize = 256 into the first four bytes, as DEVICE_ID expects the caller to
            // fill in its size.
            BitConverter.GetBytes(buffer.Length).CopyTo(buffer, 0);
            if (!KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, buffer, buffer.Length, ref returned))
            {
                return string.Empty;
            }
            // DEVICE_ID: dwSize, dwPresetIDOffset, dwPresetIDBytes, dwPlatformIDOffset, dwPlatformIDBytes
            int presetOffset = BitConverter.ToInt32(buffer, 4);
            // The offsets read from the header are counted from the start of the buffer, so they
            // index it directly.
            int presetBytes = BitConverter.ToInt32(buffer, 8);
            int platformOffset = BitConverter.ToInt32(buffer, 12);
            int platformBytes = BitConverter.ToInt32(buffer, 16);
            StringBuilder sb = new StringBuilder();
            // Example: preset bytes 0x0A, 0xFF and platform byte 0x01 give "0AFF01".
            for (int i = 0; i < presetBytes; i++)
                sb.AppendFormat("{0:X2}", buffer[presetOffset + i]);
            for (int i = 0; i < platformBytes; i++)
                sb.AppendFormat("{0:X2}", buffer[platformOffset + i]);
            return sb.ToString();
        }

        /// <summary>
        /// Same lazy load as in Pegaso, but of the VelraraAdapter.Velrara type. The cache lives in
        /// this class's own static fields, separate from Pegaso's.
        /// </summary>
        private ReaderBase GetAdapter()
        {
            if (mobjAdapter == null)
            {
                try
                {
                    if (masmDLAdapter == null)
                    {
                        // VelraraAdapter.dll должен быть в одной папке с dll библиотекой
                        string path1 = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                        path1 = Path.Combine(Path.GetDirectoryName(path1), "VelraraAdapter.dll");
                        masmDLAdapter = Assembly.LoadFrom(path1);
                    }
                    Type adapterType = masmDLAdapter.GetType("BraroLin.Barcode.VelraraAdapter.Velrara", true);
                    MethodInfo method = adapterType.GetMethod("GetInstance");
                    Object adapter = method.Invoke(null, new object[1] { BarcodeReader.BarcodeProcessor });
                    mobjAdapter = (ReaderBase)adapter;
                    // The adapter's result is ignored. An exception here leaves mobjAdapter
                    // assigned and in use.
                    mobjAdapter.TestIfTerminalIsSupported();
                }
                catch
                {
                }
            }
            // Any load, lookup or cast failure is reported as FileNotFoundException.
            if (mobjAdapter == null)
            {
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
        /// Taken from the OEM string in TestIfTerminalIsSupported, not from the adapter.
        /// </summary>
        public override TerminalModel Model
        {
            get
            {
                return mModel;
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

        public override bool Supports(ReaderOptions Option)
        {
            switch (Option)
            {
                case ReaderOptions.SerialNumber:
                case ReaderOptions.ScanMode:
                case ReaderOptions.Vibrate:
                case ReaderOptions.Symbologies:
                case ReaderOptions.TimeOut:
                case ReaderOptions.Led:
                case ReaderOptions.Config:
                    return true;
                default:
                    return false;
            }
        }

        public override string SerialNumber
        {
            get
            {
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
                this.GetAdapter().GoodReadSound = value;
                // Set after the adapter accepts the value. The library plays its own good-read
                // sound only for InternalWinBarcodeLibSound.
                BarcodeReader.PlayInternalGoodReadSound = value == GoodReadSoundMode.InternalWinBarcodeLibSound;
            }
        }

        public override void SetLed(bool isOn)
        {
            this.GetAdapter().SetLed(isOn);
        }

        public override void LoadConfig(string configFileName)
        {
            this.GetAdapter().LoadConfig(configFileName);
        }

        /// <summary>
        /// Shared by all callers of this class. They are null until the first successful GetAdapter
        /// call.
        /// </summary>
        private static Assembly masmDLAdapter = null;
        private static ReaderBase mobjAdapter = null;

        private static Velrara mobjInstance = new Velrara();
    }
}
