/*
 * Runs a separate process that hosts ProxyService over WCF under an address built from the id
 * given as the first argument. Main configures logging, adds the error behavior, adds one
 * IExternalProcessorService endpoint, lifts the object-graph limits, opens the host, and starts a
 * timer that flushes file logs. It then blocks in a WinForms message loop with no form until
 * ProxyService.Disconnect calls Application.Exit. Finally it closes the host and shuts down
 * logging.
 */
using BraroLin.TeldeLin.Server.OneEsInterop.Factory;
using BraroLin.TeldeLin.Server.OneEsInterop.Proxy;
using BraroLin.TeldeLin.Server.OneEsInteropProxy.ErrorHandling;
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Threading.Timer;
namespace BraroLin.TeldeLin.Server.OneEsInteropProxy
{
    internal static class Program
    {
        private static log4net.ILog _log;
        private static Timer _logFlushTimer;
        [STAThread]
        private static void Main(string[] args)
        {
            // Hooked first so exceptions on other threads, which the try block below cannot catch,
            // are still logged.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            log4net.Config.XmlConfigurator.Configure();
            _log = log4net.LogManager.GetLogger("OneEsInteropProxy");
            _log.Debug("Запуск 32-битного прокси взаимодействия с 1C...");
            _log.DebugFormat("Версия: {0}", Assembly.GetExecutingAssembly().GetName().Version);
            ServiceHost host = null;
            try
            {
                // Without an id the process logs and returns at once; the finally still runs, with
                // a null host, so nothing is closed.
                if (args == null || args.Length < 1)
                {
                    _log.Debug("Параметр не указан");
                    return;
                }
                string id = args[0];
                _log.Debug("Id: " + id);
                host = new ServiceHost(typeof(ProxyService));
                // Mono не берёт поведения службы из её атрибутов
                if (host.Description.Behaviors.Find<ErrorBehaviorAttribute>() == null)
                    host.Description.Behaviors.Add(new ErrorBehaviorAttribute(typeof(ErrorHandler)));
                var binding = ProxyClient.CreateBinding();
                // The id fills the address template from ProxyClient, so each id gets its own
                // endpoint address.
                string clientAddress = string.Format(ProxyClient.Consts.Address, id);
                ServiceEndpoint endpoint = host.AddServiceEndpoint(
                    typeof(IExternalProcessorService),
                    binding,
                    clientAddress);
                // Raises the service-wide serializer object-graph limit to int.MaxValue so large
                // lists from the processor are not rejected; if no ServiceBehaviorAttribute is
                // found, the null value is only logged.
                var behavior = host.Description.Behaviors.Find<ServiceBehaviorAttribute>();
                if (behavior?.MaxItemsInObjectGraph != int.MaxValue)
                {
                    _log.DebugFormat("serviceBehavior.MaxItemsInObjectGraph = {0}", behavior?.MaxItemsInObjectGraph);
                    if (behavior != null)
                        behavior.MaxItemsInObjectGraph = int.MaxValue;
                }

                // Each operation carries its own serializer limit as well, so each one is raised
                // too.
                foreach (var operation in endpoint.Contract.Operations)
                {
                    var operationBehavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                    if (operationBehavior?.MaxItemsInObjectGraph != int.MaxValue)
                    {
                        _log.DebugFormat("{0}: operationBehavior.MaxItemsInObjectGraph = {1}", operation.Name, operationBehavior?.MaxItemsInObjectGraph);
                        if (operationBehavior != null)
                            operationBehavior.MaxItemsInObjectGraph = int.MaxValue;
                    }
                }
                // Opening runs ErrorBehaviorAttribute.Validate; a missing ExceptionFault contract
                // throws here and is logged as fatal by the catch below.
                host.Open();
                // The first tick comes after five seconds, then one every five seconds; the static
                // field keeps the timer referenced so it is not collected.
                _logFlushTimer = new Timer(OnLogFlushTimerTick, null, Consts.LogFlushInterval, Consts.LogFlushInterval);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // With no form, this loop blocks until Application.Exit, which
                // ProxyService.Disconnect calls, while WCF serves calls on other threads.
                Application.Run();
                // Lets pending finalizers, such as ProxyService's disposing its processor, run
                // before the host closes and logging shuts down.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception exception)
            {
                _log.Fatal("Неперехваченное исключение", exception);
            }
            finally
            {
                try
                {
                    // A failure while closing is logged on its own so the stop message and log
                    // shutdown still happen.
                    host?.Close();
                }
                catch (Exception closeException)
                {
                    _log.Error("Ошибка закрытия хоста", closeException);
                }
                _log.Debug("Прокси остановлен.");
            }
            // Shutdown flushes and closes all appenders, so it comes after the last message is
            // written.
            log4net.LogManager.Shutdown();
        }
        /// <summary>
        /// Logs as Fatal when the runtime is terminating and as Error otherwise; an exception
        /// object that is not an Exception is logged without details.
        /// </summary>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            if (e.IsTerminating)
            {
                if (exception != null)
                {
                    _log.Fatal("Неперехваченное исключение", exception);
                    return;
                }

                _log.Fatal("Неперехваченное исключение");
                return;
            }

            if (exception != null)
            {
                _log.Error("Неперехваченное исключение", exception);
                return;
            }

            _log.Error("Неперехваченное исключение");
        }
        /// <summary>
        /// All exceptions are swallowed, because one escaping a timer thread would reach
        /// OnUnhandledException and end the process.
        /// </summary>
        private static void OnLogFlushTimerTick(object state)
        {
            try
            {
                FlushLogs();
            }
            catch { }
        }
        /// <summary>
        /// Flushes the writer of each file appender while holding the appender's own file lock, so
        /// the flush follows the locking model the appender is configured with.
        /// </summary>
        private static void FlushLogs()
        {
            var appenders = log4net.LogManager.GetRepository().GetAppenders();
            foreach (var appender in appenders)
            {
                if (appender is log4net.Appender.FileAppender)
                {
                    var fileAppender = (log4net.Appender.FileAppender)appender;
                    // The private stream field and its lock methods are looked up by name, so they
                    // must exist in the loaded log4net build; otherwise this throws and the timer
                    // callback swallows it.
                    var fileStream = typeof(log4net.Appender.FileAppender).GetField("m_stream", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField).GetValue(fileAppender);
                    try
                    {
                        const string acquireLockMethodName = "AcquireLock";
                        fileStream.GetType().GetMethod(acquireLockMethodName).Invoke(fileStream, new object[] { });
                        fileAppender.Writer.Flush();
                    }
                    finally
                    {
                        // The lock is released in finally so that a failed flush does not leave
                        // the file locked.
                        const string releaseLockMethodName = "ReleaseLock";
                        fileStream.GetType().GetMethod(releaseLockMethodName).Invoke(fileStream, new object[] { });
                    }
                }
            }
        }
    }
}
