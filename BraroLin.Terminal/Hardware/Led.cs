/*
 * Drives a terminal LED in two ways. SetLed forwards to the current barcode reader only when that
 * reader reports LED support, and otherwise does nothing. NLedSetDevice fills an
 * NLED_SETTINGS_INFO with an LED index and an on/off value and hands it to the coredll
 * NLedSetDevice call under the settings info id.
 */
using System.Runtime.InteropServices;

namespace BraroLin.Terminal.Hardware
{
    public static class Led
    {
        const int NLED_COUNT_INFO_ID = 0;

        enum LedState
        {
            Off = 0,
            On = 1,
            Blink = 2
        }

        struct NLED_SETTINGS_INFO
        {
            public int LedNum;
            public int OffOnBlink;
            public int TotalCycleTime;
            public int OnTime;
            public int OffTime;
            public int MetaCycleOn;
            public int MetaCycleOff;
        }

        const int NLED_SETTINGS_INFO_ID = 2;
        const int NLED_SUPPORTS_INFO_ID = 1;

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool NLedSetDevice(int nID, ref NLED_SETTINGS_INFO pOutput);

        public static void SetLed(bool isOn)
        {
            if (BraroLin.Barcode.BarcodeReader.CurrentReader.Supports(BraroLin.Barcode.ReaderOptions.Led))
            {
                BraroLin.Barcode.BarcodeReader.CurrentReader.SetLed(isOn);
            }
        }

        public static void NLedSetDevice(int ledNum, bool enable)
        {
            NLED_SETTINGS_INFO led = new NLED_SETTINGS_INFO();

            led.LedNum = ledNum;
            // OffOnBlink 1 means on and 0 means off; blink (2) is not produced here and the cycle
            // timing fields stay zero.
            led.OffOnBlink = enable ? 1 : 0;

            NLedSetDevice(NLED_SETTINGS_INFO_ID, ref led);
        }
    }
}
