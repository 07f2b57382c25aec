using System;
using System.IO;
using System.Text;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Casio
{
    /// <summary>
    /// Терминалы Casio со сканером OBReadLib.dll (Casio MIS).
    /// Синглетон.
    /// </summary>
    internal class CasioMIS : ReaderBase
    {
        private static CasioMIS mobjInstance = new CasioMIS();

        private string mstrSerialNumber;
        private CasioImports.Model mModel = CasioImports.Model.Unknown;
        private bool bolInitialized;
        private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;

        private CasioMIS()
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
                // Both DLLs must exist before any Casio function is called.
                if (!File.Exists(@"\Windows\OBReadLib.dll") || !File.Exists(@"\Windows\SystemLib.dll"))
                {
                    return false;
                }
                int version = 0;
                int platform = 0;
                // mModel is filled only here. Model returns Unknown until this probe has run
                // successfully.
                CasioImports.SysGetModelName(ref mModel, ref version, ref platform);
                StringBuilder deviceId = new StringBuilder(64);
                CasioImports.SysGetDeviceIDCode(deviceId);
                mstrSerialNumber = Util.TrimZero(deviceId.ToString());
                // An empty device id means the terminal is not supported.
                return !string.IsNullOrEmpty(mstrSerialNumber);
            }
            catch
            {
                return false;
            }
        }

        public override TerminalManufacturer Manufacturer
        {
            get { return TerminalManufacturer.Casio; }
        }

        public override TerminalModel Model
        {
            get
            {
                switch (mModel)
                {
                    case CasioImports.Model.IT3100: return TerminalModel.CasioIT3100;
                    case CasioImports.Model.IT600: return TerminalModel.CasioIT600;
                    case CasioImports.Model.DTX11: return TerminalModel.CasioDTX11;
                    case CasioImports.Model.DTX7: return TerminalModel.CasioDTX7;
                    case CasioImports.Model.DTX30: return TerminalModel.CasioDTX30;
                    case CasioImports.Model.DTX30WM: return TerminalModel.CasioDTX30WM;
                    case CasioImports.Model.IT800WM: return TerminalModel.CasioIT800WM;
                    case CasioImports.Model.IT300: return TerminalModel.CasioIT300;
                    case CasioImports.Model.DTX8: return TerminalModel.CasioDTX8;
                    default: return TerminalModel.Unknown;
                }
            }
        }

        public override string SerialNumber
        {
            get { return mstrSerialNumber; }
        }

        public override void Initialize(ReaderType readerType)
        {
            if (bolInitialized) return;
            Subclassing.InitializeSubclass();
            // The hook is registered before OBROpen, so notifications sent to the subclass window
            // are handled.
            Subclassing.RegisterHook(CasioImports.Consts.WM_OBR_SCANNING, OnMessage);
            CheckError("OBROpen", CasioImports.OBROpen(Subclassing.WindowHandle, 0));
            CheckError("OBRSetBuffType", CasioImports.OBRSetBuffType(CasioImports.BufferMode.OBR_BUFOBR));
            // Scan notifications are sent as messages to the same window the hook was registered
            // on.
            CheckError("OBRSetScanningNotification", CasioImports.OBRSetScanningNotification(CasioImports.NotificationMode.Message, Subclassing.WindowHandle));
            // The flag is set before EnableTrigger and GoodReadSound, so the buzzer setting
            // reaches the device.
            bolInitialized = true;
            EnableTrigger(true);
            GoodReadSound = mGoodReadSound;
        }

        public override void Terminate()
        {
            if (!bolInitialized) return;
            bolInitialized = false;
            CheckError("OBRClose", CasioImports.OBRClose());
            Subclassing.TerminateSubclass();
        }

        private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
        {
            int size = 0;
            byte count = 0;
            // count is the number of pending reads; the loop drains them all in one message.
            CasioImports.OBRGetStatus(ref size, ref count);
            for (int i = 0; i < count; i++)
            {
                // Room for size plus one byte, at least two: size 0 gives 2 bytes, size 12 gives
                // 13.
                byte[] data = new byte[Math.Max(size, 1) + 1];
                int code = 0;
                byte length = 0;
                // Stops at the first failed read. Any remaining entries are not read in this
                // message.
                if (CasioImports.OBRGets(data, ref code, ref length) != (int)CasioImports.ErrorCode.OBR_OK)
                    break;
                // The length is clamped to the buffer: a reported length of 20 with a 13-byte
                // buffer yields 13 bytes, decoded with the ANSI code page.
                string barcode = Encoding.Default.GetString(data, 0, Math.Min((int)length, data.Length));
                BarcodeReader.BarcodeProcessor.BeginProcessBarcode(barcode, Symbology.Unknown);
            }
            return IntPtr.Zero;
        }

        private static void CheckError(string functionName, int returnCode)
        {
            // Any code other than OBR_OK is an error, not only negative codes.
            if (returnCode != (int)CasioImports.ErrorCode.OBR_OK)
            {
                string err;
                if (Enum.IsDefined(typeof(CasioImports.ErrorCode), returnCode)) err = ((CasioImports.ErrorCode)returnCode).ToString();
                else err = "неизвестная ошибка";
                throw new Exception(string.Format("Ошибка работы со сканером штрихкодов: функция {0} вернула код ошибки {1} ({2})", functionName, returnCode, err));
            }
        }

        public override bool Supports(ReaderOptions option)
        {
            switch (option)
            {
                case ReaderOptions.SerialNumber:
                    return true;
                default:
                    return false;
            }
        }

        public override void EnableTrigger(bool enable)
        {
            // All four triggers are enabled together, or none.
            CasioImports.ScanningKey keys = enable
                ? CasioImports.ScanningKey.LeftTrigger | CasioImports.ScanningKey.RightTrigger | CasioImports.ScanningKey.CenterTrigger | CasioImports.ScanningKey.GunTrigger
                : CasioImports.ScanningKey.None;
            CheckError("OBRSetScanningKey", CasioImports.OBRSetScanningKey(keys));
        }

        public override GoodReadSoundMode GoodReadSound
        {
            get { return mGoodReadSound; }
            set
            {
                mGoodReadSound = value;
                if (bolInitialized)
                {
                    // The device buzzer is on only in StandardTerminalSound mode.
                    CheckError("OBRSetBuzzer", CasioImports.OBRSetBuzzer(value == GoodReadSoundMode.StandardTerminalSound
                        ? CasioImports.BuzzerMode.On : CasioImports.BuzzerMode.Off));
                }
                BarcodeReader.PlayInternalGoodReadSound = (value == GoodReadSoundMode.InternalWinBarcodeLibSound);
            }
        }
    }
}
