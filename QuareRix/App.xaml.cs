using System.Windows;
using System.Windows.Threading;
using log4net;
using log4net.Config;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix
{
    /// <summary>
    /// Диспетчер QuareRix: настраивает лог и открывает главное окно (подключение к серверу — в нём).
    /// </summary>
    public partial class App : Application
    {
        private ILog _log;

        /// <summary>
        /// Logging is configured before the first GetLogger call, so the startup message uses the
        /// configured appenders.
        /// </summary>
        private void OnStartup(object sender, StartupEventArgs e)
        {
            XmlConfigurator.Configure();
            _log = LogManager.GetLogger("App");
            _log.Info("Запуск QuareRix, версия " + VersionConsts.VersionString);
            new MainWindow().Show();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _log.Error("Необработанное исключение", e.Exception);
            MessageBox.Show(e.Exception.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled keeps the application running after the message box
            // instead of terminating it.
            e.Handled = true;
        }
    }
}
