/*
 * Detects Honeywell Dolphin terminals and forwards most reader work to a model-specific class
 * loaded by reflection from HoneywellAdapter.dll, which is looked up next to this assembly. The
 * model number comes from a HAL KernelIoControl call, with an OEM-info fallback, and is cached in
 * a static field. GetAdapter maps that number to an adapter class name, creates the class through
 * its static GetInstance method and caches the result. SerialNumber, Supports,
 * TestIfTerminalIsSupported, GetModelNum and Model are answered here without the adapter, while
 * the other members delegate to it. One shared instance is exposed through Instance.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;
using BraroLin.Terminal.Hardware;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Honeywell
{
    /// <summary>
    /// Honeywell Dolphin.
    /// </summary>
    public class DolphinHHP : ReaderBase
    {
        #region Internal members

        /// <summary>
        /// This is getter of Singleton
        /// </summary>
        internal static ReaderBase Instance
        {
            get { return mobjInstance; }
        }

        #endregion

        #region Private members

        // This is Singleton
        private static DolphinHHP mobjInstance = new DolphinHHP();

        /// <summary>
        /// Native layout of the system information record filled by USI_GetSysInfo. The SizeConst
        /// values fix each array's marshaled length, 308 bytes in all, and must match the native
        /// record field by field. Only ucSerialNumberRO is read here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSINFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucDeviceName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucManufactureID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucPartNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucConfigNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] ucSerialNumberMB;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] ucSerialNumberRO;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] ucSerialNumberRW;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucManufactureDate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] ucMicroPVer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] ucBootloaderVer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] ucOSVer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] ucIPLVer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucBTMACAddress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucWiFiMACAddresss;
        }

        /// <summary>
        /// Parts of a HAL control code, combined below in the standard Windows layout. The device
        /// type starts at bit 16, access is at bits 14-15, the function number starts at bit 2, and
        /// the transfer method is in bits 0-1.
        /// </summary>
        private const uint FILE_DEVICE_HAL = 0x00000101;
        private const uint METHOD_BUFFERED = 0;
        private const uint FILE_ANY_ACCESS = 0;

        /// <summary>
        /// For example, function 2310 gives (0x101 &lt;&lt; 16) | (2310 &lt;&lt; 2) = 0x01010000 |
        /// 0x2418 = 0x01012418.
        /// </summary>
        private const uint IOCTL_HAL_HHP_GET_MFG_SERIAL_NUM_EX = (FILE_DEVICE_HAL << 16) | (FILE_ANY_ACCESS << 14) | (2310 << 2) | METHOD_BUFFERED;
        private const uint IOCTL_HAL_HHP_GET_MFG_SERIAL_NUM = (FILE_DEVICE_HAL << 16) | (FILE_ANY_ACCESS << 14) | (2301 << 2) | METHOD_BUFFERED;
        private const uint IOCTL_HAL_HHP_GET_MFG_MODEL_NUM = (FILE_DEVICE_HAL << 16) | (FILE_ANY_ACCESS << 14) | (2305 << 2) | METHOD_BUFFERED;

        /// <summary>
        /// Overload for requests that return a byte buffer, such as the serial number.
        /// </summary>
        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        static extern bool KernelIoControl(
            uint dwIoControlCode, IntPtr InData, int InDataSize,
            [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] OutData, int nOutDataSize, ref int lpBytesReturned);

        /// <summary>
        /// Overload for requests that return a single int, such as the model number.
        /// </summary>
        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        static extern bool KernelIoControl(
            uint dwIoControlCode, IntPtr InData, int InDataSize,
            [In, Out] ref int OutData, int nOutDataSize, ref int lpBytesReturned);
        /// <summary>
        /// Cached model number. 0 means not yet found, so GetModelNum queries again on the next
        /// call.
        /// </summary>
        private static int _modelNum = 0;

        [DllImport("VADOne_API.dll")]
        public static extern int USI_GetSysInfo(ref SYSINFO sysinfo);

        // GetAdapter
        private static ReaderBase mobjAdapter;
        
        // Assembly HWAdapter
        private static Assembly masmHWAdapter;

        /// <summary>
        /// Serial number cached after the first read, including an empty result, so the hardware is
        /// queried once per instance.
        /// </summary>
        private string mstrSerialNumber;

        // Here method GetAdapter
        private ReaderBase GetAdapter()
        {
            // The adapter is static and shared; once created it is reused for every call.
            if (mobjAdapter == null)
            {
                try
                {
                    if (masmHWAdapter == null)
                    {
                        // The adapter DLL is looked up in the folder of the running assembly's
                        // main module.
                        string strFileName = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                        strFileName = Path.Combine(Path.GetDirectoryName(strFileName), "HoneywellAdapter.dll");
                        masmHWAdapter = Assembly.LoadFrom(strFileName);
                    }
                    string className = "BraroLin.Barcode.HoneywellAdapter.HoneywellDolphin";
                    int modelNum = GetModelNum();
                    // Several models share an adapter class. For example, model 9700 becomes 7600,
                    // so the class name ends in HoneywellDolphin7600. 7900 and 9500 use 7850, and
                    // 6500 uses 7600 on Windows Mobile and 6100 otherwise.
                    if (modelNum == 9951 || modelNum == 9950 || modelNum == 9900 || modelNum == 9700 || modelNum == 6000 || (modelNum == 6500 && SystemInfo.IsWindowsMobile))
                    {
                        modelNum = 7600; //HoneywellDolphin7600
                    }
                    if (modelNum == 7900 || modelNum == 9500)
                    {
                        modelNum = 7850; //HoneywellDolphin7850
                    }
                    if (modelNum == 6500 && !SystemInfo.IsWindowsMobile) modelNum = 6100;
                    // The 60S, 70E and 6110 models all use the 70E class, whatever their number.
                    if (this.Model == TerminalModel.HoneywellDolphin60S ||
                       this.Model == TerminalModel.HoneywellDolphin70E ||
                       this.Model == TerminalModel.HoneywellDolphin6110)
                        className += "70E";
                    else
                        className += modelNum;
                    Type theType = masmHWAdapter.GetType(className, true);
                    MethodInfo theMethod = theType.GetMethod("GetInstance");
                    // GetInstance is called as a static method, with the shared barcode processor
                    // as its only argument.
                    object result = theMethod.Invoke(null, new object[] { BarcodeReader.BarcodeProcessor });
                    mobjAdapter = (ReaderBase)result;
                    // mobjAdapter is assigned before this test and the test's result is not
                    // checked, so an exception thrown here still leaves the adapter cached and
                    // returned.
                    mobjAdapter.TestIfTerminalIsSupported();
                }
                catch (Exception)
                {
                }
            }
            // Any failure in loading, class lookup or creation is swallowed above and reported
            // here as a missing file. The next call retries from the start and reuses an assembly
            // that is already loaded.
            if (mobjAdapter == null)
            {
                throw new System.IO.FileNotFoundException("HoneywellAdapter.dll not found.");
            }
            return mobjAdapter;
        }

        #endregion

        #region Internal members

        /// <summary>
        /// Takes in an reader object to attempt to initialize.
        /// </summary>
        /// <param name="readerType">type of reader to initialize.</param>
        public override void Initialize(ReaderType readerType)
        {
            GetAdapter().Initialize(readerType);
        }

        public override void Terminate()
        {
            GetAdapter().Terminate();
        }

        /// <summary>
        /// Determines if a terminal supports a particular feature.
        /// </summary>
        /// <param name="Option">requested feature</param>
        /// <returns>true if feature is supported</returns>
        public override bool Supports(ReaderOptions Option)
        {
            // Answered here rather than by the adapter; any option not listed is reported as
            // unsupported.
            switch (Option)
            {
                case ReaderOptions.SerialNumber:
                case ReaderOptions.Symbologies:
                case ReaderOptions.TimeOut:
                case ReaderOptions.Led:
                    return true;
                case ReaderOptions.Vibrate:
                    // Vibration is reported only for the 70E and 60S models.
                    switch (this.Model)
                    {
                        case TerminalModel.HoneywellDolphin70E:
                        case TerminalModel.HoneywellDolphin60S:
                            return true;
                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Gets the unit's serial number.
        /// </summary>
        public override string SerialNumber
        {
            get 
            {
                if (mstrSerialNumber != null) return mstrSerialNumber;

                // The 6000 reads the read-only serial field of the system information record;
                // other models use the HAL control codes.
                if (this.Model == TerminalModel.HoneywellDolphin6000)
                {
                    SYSINFO sysInfo = new SYSINFO();
                    USI_GetSysInfo(ref sysInfo);
                    mstrSerialNumber = Util.GetStringFromBytes(sysInfo.ucSerialNumberRO, sysInfo.ucSerialNumberRO.Length);
                }
                else
                {
                    byte[] value = new byte[48];
                    int byteCountReturned = 0;
                    // The extended request is tried first, and the older one only if it fails. If
                    // both fail, byteCountReturned is set to 0, so the result is an empty string.
                    if (KernelIoControl(IOCTL_HAL_HHP_GET_MFG_SERIAL_NUM_EX, IntPtr.Zero, 0, value, value.Length, ref byteCountReturned) == false)
                        if (KernelIoControl(IOCTL_HAL_HHP_GET_MFG_SERIAL_NUM, IntPtr.Zero, 0, value, value.Length, ref byteCountReturned) == false)
                            byteCountReturned = 0;
                    // The returned bytes are decoded as UTF-16, so the 48-byte buffer holds up to
                    // 24 characters.
                    mstrSerialNumber = Encoding.Unicode.GetString(value, 0, byteCountReturned);
                }
                
                // Both paths pass through Util.TrimZero before the value is cached.
                mstrSerialNumber = Util.TrimZero(mstrSerialNumber);

                return mstrSerialNumber;
            }
        }

        /// <summary>
        /// Get list of readers.
        /// </summary>
        public override Reader[] Readers
        {
            get { return GetAdapter().Readers; }
        }

        /// <summary>
        /// Gets or sets the scan mode used when depressing the scan button.
        /// </summary>
        public override ScanMode ScanMode
        {
            get { return GetAdapter().ScanMode; }
            set { GetAdapter().ScanMode = value; }
        }

        /// <summary>
        /// Vibrates the device.
        /// </summary>
        /// <param name="interval">The interval.</param>
        public override void Vibrate(TimeSpan interval)
        {
            GetAdapter().Vibrate(interval);
        }

        public override ISymbologies Symbologies
        {
            get { return GetAdapter().Symbologies; }
        }

        public override TimeSpan TimeOut
        {
            get { return GetAdapter().TimeOut; }
            set { GetAdapter().TimeOut = value; }
        }

        /// <summary>
        /// Tests if terminal is supported.
        /// </summary>
        /// <returns><code>true</code> if is supported, <code>false</code> otherwise.</returns>
        public override bool TestIfTerminalIsSupported()
        {
            // Checks run in this order: the decoder DLL must be present, the OEM string must match
            // a known name or contain d6000, the serial number must be non-empty, and finally the
            // model number must be a known one.
            string fileName = "\\Windows\\decoder.dll";
            if (!File.Exists(fileName))
            {
                return false;
            }
            // The OEM string is lower-cased first, which is why every listed name is written in
            // lower case.
            string oemInfo = Util.GetOemInfo().ToLower();
            if (oemInfo != "hhp" && oemInfo != "d7600" && oemInfo != "hand held products" && oemInfo != "handheld products" && oemInfo != "honeywell" && oemInfo != "70e black, honeywell" && oemInfo != "60s. honeywell" && oemInfo != "6110, honeywell" && oemInfo.IndexOf("d6000") < 0)
            {
                return false;
            }
            // Reading SerialNumber here also fills its cache.
            if (string.IsNullOrEmpty(this.SerialNumber))
            {
                return false;
            }
            int modelNum = GetModelNum();
            switch (modelNum)
            {
                case 6000:
                case 6100:
                case 6500:
                case 7600:
                case 7850:
                case 7900:
                case 9500:
                case 9700:
                case 9900:
                case 9950:
                case 9951:
                // These three codes are the values that Model compares in decimal form.
                case 0x20733036: // DX060S
                case 0x20653037: // DX070E
                case 0x30313136: // DX06110
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the model num (mainly for internal use).
        /// </summary>
        public static int GetModelNum()
        {
            // A 0 result is not treated as found, so later calls try again.
            if (_modelNum == 0)
            {
                int dwModelNum = Marshal.SizeOf(typeof(int));
                // A successful call that returns anything other than 4 bytes is treated as no
                // answer.
                if (KernelIoControl(IOCTL_HAL_HHP_GET_MFG_MODEL_NUM, IntPtr.Zero, 0, ref _modelNum, dwModelNum, ref dwModelNum) && dwModelNum != Marshal.SizeOf(typeof(int))) 
                    _modelNum = 0;
                if (_modelNum == 0)
                {
                    // Fallback when the HAL gives no model number: an OEM string containing d6000
                    // means model 6000.
                    string oemInfo = Util.GetOemInfo().ToLower();
                    if (oemInfo.IndexOf("d6000") >= 0) _modelNum = 6000;
                }
            }
            return _modelNum;
        }

        public override TerminalManufacturer Manufacturer
        {
            get { return GetAdapter().Manufacturer; }
        }

        public override TerminalModel Model
        {
            get 
            {
                int modelNum = GetModelNum();
                try
                {
                    if (modelNum == 6500 && global::BraroLin.Terminal.Hardware.SystemInfo.IsWindowsMobile)
                    {
                        return TerminalModel.HoneywellDolphin6500WM;
                    }
                    // 544419894, 543502391 and 808530230 are 0x20733036, 0x20653037 and 0x30313136
                    // written in decimal, the same codes accepted by TestIfTerminalIsSupported.
                    if (modelNum == 544419894)
                    {
                        return TerminalModel.HoneywellDolphin60S;
                    }
                    if (modelNum == 543502391)
                    {
                        return TerminalModel.HoneywellDolphin70E;
                    }
                    if (modelNum == 808530230)
                    {
                        return TerminalModel.HoneywellDolphin6110;
                    }
                    // Other numbers map by name; for example, 7600 becomes
                    // TerminalModel.HoneywellDolphin7600. A number with no matching enum member
                    // makes Enum.Parse throw, and the catch turns that into Unknown.
                    TerminalModel terminalModel = (TerminalModel)Enum.Parse(typeof(TerminalModel), "HoneywellDolphin" + modelNum, false);
                    return terminalModel;
                }
                catch
                {
                }
                return TerminalModel.Unknown;
            }
        }

        /// <summary>
        /// Activates the scanner device
        /// </summary>
        /// <param name="enable"><code>true</code> to enable the scanner</param>
        public override void EnableTrigger(bool enable)
        {
            GetAdapter().EnableTrigger(enable);
        }

        public override GoodReadSoundMode GoodReadSound
        {
            get { return GetAdapter().GoodReadSound; }
            set
            {
                GetAdapter().GoodReadSound = value;
                // The library plays its own good-read sound only when this mode is chosen; any
                // other mode switches it off.
                BarcodeReader.PlayInternalGoodReadSound = (value == GoodReadSoundMode.InternalWinBarcodeLibSound);
            }
        }

        public override void SetLed(bool isOn)
        {
            GetAdapter().SetLed(isOn);
        }

        public override void SetBacklight(bool isOn)
        {
            GetAdapter().SetBacklight(isOn);
        }

        #endregion

    }
}
