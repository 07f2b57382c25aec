/*
 * Turns the scanner off when constructed and back on in Dispose, so scans are blocked for the
 * length of a using block.
 */
using System;

namespace BraroLin.TeldeLin.Mobile.Client.Services.BarcodeScannerService
{
  class ScannerTurnOffHelper : IDisposable
  {
    private readonly BarcodeScannerService _service;
    public ScannerTurnOffHelper(BarcodeScannerService service)
    {
      _service = service;
      service.TurnOffScanner();
    }

    public void Dispose()
    {
      _service.TurnOnScanner();
    }
  }
}
