/*
 * Keeps a list of application services, which are started in registration order and stopped in
 * reverse. The last registered service that implements IBarcodeScanningService is also exposed
 * through BarcodeScanningService.
 */
using System.Collections.Generic;
using BraroLin.TeldeLin.Mobile.Client.Services.BarcodeScannerService;

namespace BraroLin.TeldeLin.Mobile.Client.Services
{

  static class ServiceLocator
  {
    private static readonly List<IApplicationService> _services = new List<IApplicationService>();

    public static IBarcodeScanningService BarcodeScanningService { get; private set; }


    public static void AddService(string serviceName, IApplicationService service)
    {
      // serviceName is not stored. A service added twice is kept twice and started twice.
      _services.Add(service);

      var barcodeService = service as IBarcodeScanningService;
      if (barcodeService != null)
        BarcodeScanningService = barcodeService;
    }

    public static void AddServiceAndStart(string serviceName, IApplicationService service)
    {
      ServiceLocator.AddService(serviceName, service);
      // The service is started at once, so a later StartServices call starts it again.
      service.Start();
    }

    public static void StartServices()
    {
      foreach (var service in _services)
      {
        service.Start();
      }
    }

    public static void StopServices()
    {
      for (var i = _services.Count -1; i >= 0 ; i--)
      {
        _services[i].Stop();
      }
    }
  }
}
