using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Bluebird
{
    /// <summary>
    /// Терминал Bluebird Pidion (BIP-7000): сканер через BBScanner.dll, данные приходят сообщением окну.
    /// Синглетон.
    /// </summary>
    internal class Pidion : ReaderBase
    {
        /// <summary>
        /// This name is registered as a window message, so its numeric id is only known at run
        /// time.
        /// </summary>
        private const string ScanMessageName = "WM_BB_SCANDATA";

        [DllImport("BBScanner.dll", EntryPoint = "BBScannerOpen")]
        private static extern int ScannerOpen(IntPtr hWnd, int uMsg);
        [DllImport("BBScanner.dll", EntryPoint = "BBScannerClose")]
        private static extern int ScannerClose();
        [DllImport("BBScanner.dll", EntryPoint = "BBScannerSetTrigger")]
        private static extern int ScannerSetTrigger(bool enable);
        [DllImport("BBScanner.dll", EntryPoint = "BBScannerGetData")]
        private static extern int ScannerGetData([In, Out] byte[] buffer, int size);
        [DllImport("BBScanner.dll", EntryPoint = "BBScannerSetSound")]
        private static extern int ScannerSetSound(bool enable);

        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        private static extern bool KernelIoControl(uint dwIoControlCode, IntPtr InData, int InDataSize, [In, Out] byte[] OutData, int nOutDataSize, ref int lpBytesReturned);

        private const uint FILE_DEVICE_HAL = 0x00000101;
        private const uint METHOD_BUFFERED = 0;
        private const uint FILE_ANY_ACCESS = 0;
        /// <summary>
        /// 0x101 &lt;&lt; 16 | 21 &lt;&lt; 2 | 0 = 0x01010054.
        /// </summary>
        private const uint IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED);

        private static Pidion mobjInstance = new Pidion();

        private string mstrSerialNumber;
        private int WM_SCANDATA;
        private bool bolInitialized;
        private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;

        private Pidion()
        {
        }

        internal static ReaderBase Instance
        {
            get { return mobjInstance; }
        }

        public override bool TestIfTerminalIsSupported()
        {
            try
            {
                // The cheap checks (DLL file, OEM string) come before the kernel call.
                if (!File.Exists(@"\Windows\BBScanner.dll"))
                    return false;
                string oemInfo = Util.GetOemInfo().ToLower();
                if (oemInfo.IndexOf("pidion") < 0 && oemInfo.IndexOf("bluebird") < 0)
                    return false;
                byte[] buffer = new byte[256];
                // The first DWORD of the output buffer is dwSize (256), which tells the HAL how
                // much room it has.
                BitConverter.GetBytes(buffer.Length).CopyTo(buffer, 0);
                int returned = 0;
                if (!KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, buffer, buffer.Length, ref returned))
                    return false;
                // DEVICE_ID: dwSize, dwPresetIDOffset, dwPresetIDBytes, dwPlatformIDOffset, dwPlatformIDBytes
                int presetOffset = BitConverter.ToInt32(buffer, 4);
                int presetBytes = BitConverter.ToInt32(buffer, 8);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < presetBytes; i++)
                    sb.AppendFormat("{0:X2}", buffer[presetOffset + i]);
                mstrSerialNumber = sb.ToString();
                // Zero preset bytes give an empty serial, which counts as not supported.
                return mstrSerialNumber.Length > 0;
            }
            catch
            {
                return false;
            }
        }

        public override TerminalManufacturer Manufacturer
        {
            get { return TerminalManufacturer.Bluebird; }
        }

        public override TerminalModel Model
        {
            get { return TerminalModel.BluebirdPidionBIP7000; }
        }

        public override string SerialNumber
        {
            get { return mstrSerialNumber; }
        }

        public override void Initialize(ReaderType readerType)
        {
            if (bolInitialized) return;
            // The message is registered once; later Initialize calls reuse the same id.
            if (WM_SCANDATA == 0)
                WM_SCANDATA = Subclassing.RegisterWindowMessage(ScanMessageName);
            Subclassing.InitializeSubclass();
            // The hook is installed before BBScannerOpen, so scan messages find a handler from the
            // start.
            Subclassing.RegisterHook(WM_SCANDATA, OnMessage);
            CheckError("BBScannerOpen", ScannerOpen(Subclassing.WindowHandle, WM_SCANDATA));
            // The flag is set before EnableTrigger and GoodReadSound, so the sound setter actually
            // calls into the DLL.
            bolInitialized = true;
            EnableTrigger(true);
            GoodReadSound = mGoodReadSound;
        }

        public override void Terminate()
        {
            if (!bolInitialized) return;
            // The flag is cleared before closing, so a repeated Terminate returns early even if
            // BBScannerClose threw.
            bolInitialized = false;
            CheckError("BBScannerClose", ScannerClose());
            Subclassing.TerminateSubclass();
        }

        private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
        {
            byte[] buffer = new byte[4096];
            // Reads up to 4096 bytes. A result of zero or less is ignored.
            int length = ScannerGetData(buffer, buffer.Length);
            if (length > 0)
            {
                string barcode = Util.GetStringFromBytes(buffer, length);
                BarcodeReader.BarcodeProcessor.BeginProcessBarcode(barcode, Symbology.Unknown);
            }
            return IntPtr.Zero;
        }

        private static void CheckError(string functionName, int returnCode)
        {
            // Only negative codes throw. Zero and positive values pass.
            if (returnCode < 0)
                throw new Exception(string.Format("Ошибка работы со сканером штрихкодов: функция {0} вернула код ошибки {1}", functionName, returnCode));
        }

        public override bool Supports(ReaderOptions option)
        {
            return option == ReaderOptions.SerialNumber;
        }

        public override void EnableTrigger(bool enable)
        {
            CheckError("BBScannerSetTrigger", ScannerSetTrigger(enable));
        }

        public override GoodReadSoundMode GoodReadSound
        {
            get { return mGoodReadSound; }
            set
            {
                mGoodReadSound = value;
                // Before Initialize the value is only stored; Initialize applies it.
                if (bolInitialized)
                    CheckError("BBScannerSetSound", ScannerSetSound(value == GoodReadSoundMode.StandardTerminalSound));
                // The library plays its own sound only in InternalWinBarcodeLibSound mode. The
                // device beep stays on only in StandardTerminalSound mode.
                BarcodeReader.PlayInternalGoodReadSound = (value == GoodReadSoundMode.InternalWinBarcodeLibSound);
            }
        }
    }
}
