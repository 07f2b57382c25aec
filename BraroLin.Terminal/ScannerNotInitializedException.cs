using System;

namespace BraroLin.Barcode
{
    /// <summary>
    /// Обращение к сканеру штрихкодов до вызова BarcodeReader.InitializeReader.
    /// </summary>
    public class ScannerNotInitializedException : InvalidOperationException
    {
        /// <summary>
        /// It derives from InvalidOperationException, so handlers for that type also catch it.
        /// </summary>
        public ScannerNotInitializedException()
            : base("Сканер штрихкодов не инициализирован.")
        {
        }
    }
}
