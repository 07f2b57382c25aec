/*
 * Contract for a barcode scanner service that is started and stopped like any application service,
 * raises BarcodeScanned for each read, and turns scanning on or off, optionally limited to special
 * barcodes.
 */
using System;
using System.Collections.Generic;
using BraroLin.Barcode;

namespace BraroLin.TeldeLin.Mobile.Client.Services.BarcodeScannerService
{
    public interface IBarcodeScanningService : IApplicationService
    {
        event EventHandler<BarcodeReadEventArgs> BarcodeScanned;

        void TurnOnScanner(bool onlySpecialBarcodeRead);

        void TurnOnScanner();

        void TurnOffScanner(bool allowToReadSpecialBarcode);

        void TurnOffScanner();

        void SetSymbologies(IDictionary<Symbology, bool> symbologies);
    }
}
