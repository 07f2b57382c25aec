/*
 * Starts the server either as a console process or as a Windows service. Logging is configured
 * before anything else, so later steps can log. In console mode the service runs until Enter is
 * pressed; otherwise ServiceBase.Run hands control to the service control manager. The service is
 * stopped in the finally block, and log4net is shut down last.
 */
namespace BraroLin.IxbeNiaOnline.Server
{
  using System;
  using System.Diagnostics;
  using System.Linq;
  using System.ServiceProcess;
  using System.Security.Principal;
  using log4net;

  using BraroLin.IxbeNiaOnline.Server.WindowsService;

  internal static class Program
  {
    private static ILog _log;
    private static string _namespaceToCut;
    private static CitySoftOnlineWindowsService _svc;

    /// <summary>
    /// Main entry point.
    /// </summary>
    private static void Main(string[] args)
    {
      log4net.Config.XmlConfigurator.Configure();
      _log = GetLogger(typeof(Program));

      AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
      // Threads in this domain get the current Windows identity as their principal.
      AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);

      try
      {
        _svc = new CitySoftOnlineWindowsService();

        // An attached debugger forces console mode even when no argument is given.
        if (Debugger.IsAttached ||
            args.Any(x => x.Equals("-console", StringComparison.InvariantCultureIgnoreCase)) ||
            args.Any(x => x.Equals("/console", StringComparison.InvariantCultureIgnoreCase)))
        { // запуск как консольное приложение для отладки
          _svc.DoStart();
          Console.WriteLine("Служба запущена как консольное приложение.");
          Console.WriteLine("Нажмите Enter для выхода.");
          Console.ReadLine();
        }
        else
        { // нормальный запуск
          ServiceBase.Run(_svc);
        }
      }
      catch (Exception ex)
      {
        // _svc is null only when the constructor threw, and then there is no service to record the
        // error.
        if (_svc != null)
        {
          _svc.WriteLastStartupError(ex);
        }
        _log.Fatal("Ошибка запуска службы", ex);
      }
      finally
      {
        if (_svc != null)
        {
          _svc.DoStop();
        }
      }

      LogManager.Shutdown();
    }


    /// <summary>
    /// The program's namespace and its trailing dot are worked out once and cut from the front of
    /// the type's full name. For example,
    /// BraroLin.IxbeNiaOnline.Server.WindowsService.CitySoftOnlineWindowsService becomes
    /// WindowsService.CitySoftOnlineWindowsService, while types from other namespaces keep their
    /// full name.
    /// </summary>
    internal static ILog GetLogger(Type type)
    {
      if (_namespaceToCut == null)
      {
        _namespaceToCut = typeof(Program).Namespace + ".";
      }

      var loggerName = type.FullName;
      if (loggerName.StartsWith(_namespaceToCut))
      {
        loggerName = loggerName.Substring(_namespaceToCut.Length);
      }

      return LogManager.GetLogger(loggerName);
    }


    /// <summary>
    /// ExceptionObject may not be an Exception, hence the message-only branches. When the runtime
    /// is terminating, the error is logged as Fatal and the service is stopped; otherwise it is
    /// only logged as Error.
    /// </summary>
    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      var exception = e.ExceptionObject as Exception;
      if (e.IsTerminating)
      {
        if (exception != null)
        {
          _log.Fatal("Unhandled exception", exception);
        }
        else
        {
          _log.Fatal("Unhandled exception");
        }

        // остановка
        if (_svc != null)
        {
          _svc.DoStop();
        }
      }
      else
      {
        if (exception != null)
        {
          _log.Error("Unhandled exception", exception);
        }
        else
        {
          _log.Error("Unhandled exception");
        }
      }
    }
  }
}
