/*
 * Restarts the terminal through the Windows CE kernel. IOCTL codes are built once at type
 * initialization from HAL function numbers, and both reset methods pass them to KernelIoControl
 * with no input or output buffers. A hard reset runs only on Unitech terminals and on readers of
 * type LXE; any other terminal gets an exception.
 */
using System;
using System.Runtime.InteropServices;
using BraroLin.Barcode;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Terminal.Hardware
{
    /// <summary>
    /// Управление питанием устройства
    /// </summary>
    public static class PowerManager
    {
        #region "native" constants

        private static readonly int POWER_STATE_RESET = 0x800000;
        private const uint FILE_DEVICE_HAL = 0x00000101;
        private const uint METHOD_BUFFERED = 0;
        private const uint FILE_ANY_ACCESS = 0;

        #endregion

        /// <summary>
        /// Each code is packed per CTL_CODE; for example, IOCtlCode(0xF) gives (0x101 &lt;&lt; 16)
        /// | (0 &lt;&lt; 14) | (0xF &lt;&lt; 2) | 0 = 0x0101003C.
        /// </summary>
        private static readonly uint IOCTL_HAL_REBOOT = IOCtlCode(0xF);
        private static readonly uint IOCTL_COLD_BOOT_4017 = IOCtlCode(4017);
        private static readonly uint IOCTL_COLD_BOOT_40017 = IOCtlCode(40017);

        #region DllImportAttribute

        [DllImport("coredll", EntryPoint = "SetCleanRebootFlag")]
        private static extern void SetCleanRebootFlag();

        [DllImport("coredll", EntryPoint = "SetSystemPowerState")]
        private static extern bool SetSystemPowerState(string psState, int StateFlags, int Options);

        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        private static extern int KernelIoControl(uint dwIoControlCode, IntPtr InData, int InDataSize, IntPtr OutData,
            int nOutDataSize, IntPtr lpBytesReturned);

        #endregion

        /// <summary>
        /// Программный рестарт
        /// </summary>
        public static void DoSoftReset()
        {
            // The return value is not checked, so a rejected request returns without an exception.
            KernelIoControl(IOCTL_HAL_REBOOT, IntPtr.Zero, 0, IntPtr.Zero, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Программный хард-рестарт
        /// </summary>
        public static void DoHardReset()
        {
            if (BraroLin.Barcode.BarcodeReader.CurrentReader.Manufacturer == TerminalManufacturer.Unitech)
            {
                // Both cold-boot codes are sent in turn, and the result of neither call is
                // checked.
                KernelIoControl(IOCTL_COLD_BOOT_4017, IntPtr.Zero, 0, IntPtr.Zero, 0, IntPtr.Zero);
                KernelIoControl(IOCTL_COLD_BOOT_40017, IntPtr.Zero, 0, IntPtr.Zero, 0, IntPtr.Zero);
            }
            else if (BarcodeReader.CurrentReader is Barcode.Honeywell.LXE)
            {
                ((Barcode.Honeywell.LXE)BarcodeReader.CurrentReader).DoHardReset();
            }
            else
            {
                throw new Exception("Холодная перезагрузка не поддерживается на этом терминале.");
            }
        }

        #region Функции построения IOCTL-кодов из CTL_CODE-документации

        private static uint CtlCode(uint deviceType, uint access, uint function, uint method)
        {
            // Bit layout: device type from bit 16, access from bit 14, function from bit 2, and
            // the transfer method in the low two bits.
            return (deviceType << 16) | (access << 14) | (function << 2) | method;
        }

        private static uint IOCtlCode(uint function)
        {
            return CtlCode(FILE_DEVICE_HAL, FILE_ANY_ACCESS, function, METHOD_BUFFERED);
        }

        #endregion
    }
}
