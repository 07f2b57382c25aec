using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BraroLin.Barcode.PointMobile {
    /// <summary>
    /// Функции устройства Point Mobile (PM_DeviceApi.dll): модель, серийный номер, зуммер, вибратор, светодиод, подсветка.
    /// </summary>
    internal static class DeviceApi {

        internal enum _LED_CONTROL : uint {
            LED_CONTROL_RED_OFF = 0,
            LED_CONTROL_RED_ON = 1,
            LED_CONTROL_GREEN_OFF = 2,
            LED_CONTROL_GREEN_ON = 3,
        }

        /// <summary>
        /// Sequential layout keeps the native field order of scale, volume, then millisecond, each
        /// a 32-bit unsigned value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct BUZZER_SOUND {
            public uint scale;
            public uint volume;
            public uint millisecond;
        }

        [DllImport("PM_DeviceApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern IntPtr DeviceApiInit();

        [DllImport("PM_DeviceApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DeviceApiDeinit();

        [DllImport("PM_DeviceApi.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern bool DeviceGetModelNumber(StringBuilder p, int size);

        [DllImport("PM_DeviceApi.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern bool DeviceGetSerialNumber(StringBuilder p, int size);

        /// <summary>
        /// The struct is passed by value, so the native side gets a copy and nothing is written
        /// back.
        /// </summary>
        [DllImport("PM_DeviceApi.dll", EntryPoint = "BuzzerPlay", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool aBuzzerPlay(BUZZER_SOUND sound);

        [DllImport("PM_DeviceApi.dll", EntryPoint = "VibratorOn", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool aVibratorOn(bool on);

        [DllImport("PM_DeviceApi.dll", EntryPoint = "LedSet", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool aLedSet(_LED_CONTROL control);

        [DllImport("PM_DeviceApi.dll", EntryPoint = "BacklightSetEnable", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool aBacklightSetEnable(bool enable);

        /// <summary>
        /// The out value is set even when the native call returns false, so callers must check the
        /// result before using it.
        /// </summary>
        public static bool aDeviceGetModelNumber(out string model) {
            // The buffer capacity, 256 characters, is passed as the size limit, so the native call
            // cannot be told to write past it.
            StringBuilder builder = new StringBuilder(256); // MAX_PATH
            bool result = DeviceGetModelNumber(builder, builder.Capacity);
            model = Util.TrimZero(builder.ToString());
            return result;
        }

        public static bool aDeviceGetSerialNumber(out string serialNumber) {
            StringBuilder builder = new StringBuilder(256); // MAX_PATH
            bool result = DeviceGetSerialNumber(builder, builder.Capacity);
            serialNumber = Util.TrimZero(builder.ToString());
            return result;
        }
    }
}
