using BraroLin.Barcode;

namespace BraroLin.Terminal.Hardware
{
    /// <summary>
    /// Класс для управления "подсветкой сканера" (аналог LED).
    /// Управление возможно не на всех терминалах.
    /// </summary>
    public static class Backlight
    {
        /// <summary>
        /// Включить/выключить "подсветку сканера" (аналог LED).
        /// </summary>
        public static void SetBacklight(bool isOn)
        {
            // On readers without the Backlight option the call does nothing. CurrentReader throws
            // if no scanner was detected.
            if (BarcodeReader.CurrentReader.Supports(ReaderOptions.Backlight))
            {
                // используются внутренние возможности читалки штрих-кодов
                BarcodeReader.CurrentReader.SetBacklight(isOn);
            }
        }
    }
}
