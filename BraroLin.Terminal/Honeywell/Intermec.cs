/*
 * Supports an Intermec terminal by forwarding reader members to a class loaded by reflection from
 * HoneywellAdapter.dll. The model number comes from a HAL KernelIoControl request and is cached
 * statically. Only code 0x01010020 (CK3X) maps to an adapter class, IntermecCk3X.
 * TestIfTerminalIsSupported and GetModelNum are answered locally; the other members go through
 * GetAdapter, which throws when no adapter can be created.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using BraroLin.Terminal.Hardware;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Honeywell
{
    /// <summary>
    /// Supports of one of the Intermec mobile terminals.
    /// </summary>
    public class Intermec : ReaderBase
    {
        private const uint FileDeviceHal = 0x00000101;
        private const uint MethodBuffered = 0;
        private const uint FileAnyAccess = 0;
        /// <summary>
        /// Function 0x901 gives (0x101 &lt;&lt; 16) | (0x901 &lt;&lt; 2) = 0x01012404.
        /// </summary>
        private const uint IoctlHalHhpGetMfgModelNum = (FileDeviceHal << 16) | (FileAnyAccess << 14) | (0x901 << 2) | MethodBuffered;

        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        static extern bool KernelIoControl(
            uint dwIoControlCode, IntPtr inData, int inDataSize,
            [In, Out] ref int outData, int nOutDataSize, ref int lpBytesReturned);

        internal static ReaderBase Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The adapter instance and its assembly are shared statically and created on first use.
        /// </summary>
        private static ReaderBase _adaptedReader = null;
        private static Assembly _adapter = null;
        /// <summary>
        /// Cached model number; 0 means unknown and triggers a new query.
        /// </summary>
        private static int _modelNum;

        private static ReaderBase GetAdapter()
        {
            if (_adaptedReader != null) return _adaptedReader;
            try
            {
                if (_adapter == null)
                {
                    string oFile = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                    oFile = Path.Combine(Path.GetDirectoryName(oFile), "HoneywellAdapter.dll");
                    _adapter = Assembly.LoadFrom(oFile);
                }

                string className = "BraroLin.Barcode.HoneywellAdapter";
                int modelNum = GetModelNum();
                // Any other model throws NotSupportedException. The catch below swallows it, so
                // GetAdapter ends with FileNotFoundException even when the DLL exists.
                switch (modelNum)
                {
                    case 0x01010020: //CK3X
                        className += ".IntermecCk3X"; break;
                    default: throw new NotSupportedException();
                }

                Type cls = _adapter.GetType(className, true);
                MethodInfo met = cls.GetMethod("GetInstance");
                object obj = met.Invoke(null, new object[] { BarcodeReader.BarcodeProcessor });
                _adaptedReader = (ReaderBase)obj;
                // The adapter is cached before this test runs and the test's result is ignored, so
                // an exception here still leaves the adapter in use.
                _adaptedReader.TestIfTerminalIsSupported();
            }
            catch (Exception) { }
            if (_adaptedReader == null) throw new System.IO.FileNotFoundException("HoneywellAdapter.dll not found.");
            return _adaptedReader;
        }

        public override void Initialize(ReaderType readerType)
        {
            GetAdapter().Initialize(readerType);
        }

        public override void Terminate()
        {
            GetAdapter().Terminate();
        }

        /// <summary>
        /// Feature support is taken entirely from the adapter.
        /// </summary>
        public override bool Supports(ReaderOptions pOption)
        {
            return GetAdapter().Supports(pOption);
        }

        public override string SerialNumber
        {
            get { return GetAdapter().SerialNumber; }
        }

        public override Reader[] Readers
        {
            get { return GetAdapter().Readers; }
        }

        public override ScanMode ScanMode
        {
            get { return GetAdapter().ScanMode; }
            set { GetAdapter().ScanMode = value; }
        }

        public override ISymbologies Symbologies
        {
            get { return GetAdapter().Symbologies; }
        }

        public override bool TestIfTerminalIsSupported()
        {
            string oemInfo = Util.GetOemInfo().ToLower();
            // The OEM string must contain intermec in any letter case, and the model number must
            // then be the CK3X code.
            if (oemInfo.IndexOf("intermec", StringComparison.InvariantCultureIgnoreCase) < 0) return false;

            int modelNum = GetModelNum();
            switch (modelNum)
            {
                case 0x01010020: return true; //CK3X
                default: return false;
            }
        }

        public static int GetModelNum()
        {
            if (_modelNum == 0)
            {
                int dwModelNum = Marshal.SizeOf(typeof(int));
                // A successful call that returns anything other than 4 bytes resets the value to
                // 0, so the next call queries again.
                if (KernelIoControl(IoctlHalHhpGetMfgModelNum, IntPtr.Zero, 0,
                    ref _modelNum, dwModelNum, ref dwModelNum) && dwModelNum != Marshal.SizeOf(typeof(int))) _modelNum = 0;
            }

            return _modelNum;
        }

        public override TerminalManufacturer Manufacturer
        {
            get { return GetAdapter().Manufacturer; }
        }

        public override TerminalModel Model
        {
            get { return GetAdapter().Model; }
        }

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
                // The library's own good-read sound plays only for InternalWinBarcodeLibSound;
                // other modes turn it off.
                BarcodeReader.PlayInternalGoodReadSound = (value == GoodReadSoundMode.InternalWinBarcodeLibSound);
            }
        }

        public override void SetLed(bool isOn)
        {
            GetAdapter().SetLed(isOn);
        }

        /// <summary>
        /// The single shared instance exposed through Instance.
        /// </summary>
        private static readonly Intermec _instance = new Intermec();

    }
}
