/*
 * Configures log4net from the XML file at Utils.ConfigPath when started, and shuts down all
 * loggers when stopped.
 */
using System.IO;
using log4net;
using log4net.Config;
using BraroLin.TeldeLin.Mobile.Client.Utilities;

namespace BraroLin.TeldeLin.Mobile.Client.Services
{
  internal class LoggingService : IApplicationService
  {
    public void Start()
    {
      XmlConfigurator.Configure(new FileInfo(Utils.ConfigPath));
    }

    public void Stop()
    {
      LogManager.Shutdown();
    }
  }
}
