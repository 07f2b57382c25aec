using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;
using BraroLin.TeldeLin.Mobile.Client.Services;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using ScannerService = BraroLin.TeldeLin.Mobile.Client.Services.BarcodeScannerService.BarcodeScannerService;

namespace BraroLin.TeldeLin.Mobile.Client
{
    internal static class Program
    {
        /// <summary>
        /// Шаг загрузки приложения, выполняемый заставкой.
        /// </summary>
        internal sealed class Initializer
        {
            public Initializer(string displayText, Action action)
            {
                DisplayText = displayText;
                Action = action;
            }

            public string DisplayText { get; private set; }

            public Action Action { get; private set; }
        }

        public static readonly ILog Log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Сессия пользователя на сервере.
        /// </summary>
        public static SessionDto Session { get; set; }

        [STAThread]
        private static void Main()
        {
            // Exceptions reaching the AppDomain are only logged. Exceptions on the UI thread go to
            // ShowUnhandledExceptionMessage instead.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Log.Fatal("Необработанная ошибка", e.ExceptionObject as Exception);
            Application.ThreadException += (sender, e) => Utils.ShowUnhandledExceptionMessage(e.Exception);
            try
            {
                var splashForm = new SplashForm();
                // Заставка начинает загрузку по Activated; без оконного менеджера (Xvfb) окно не становится
                // активным, и событие поднимается здесь
                splashForm.Shown += (sender, e) =>
                    {
                        // The check skips this when the splash is already active, so Activated is
                        // not raised twice. The reflection call invokes the protected OnActivated,
                        // which raises Activated.
                        if (Form.ActiveForm != splashForm)
                            typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic)
                                .Invoke(splashForm, new object[] { EventArgs.Empty });
                    };
                Application.Run(splashForm);
            }
            finally
            {
                // Services are stopped even when Run throws. The inner catch keeps a stop error
                // from replacing the original exception and lets the final log line be written.
                try
                {
                    ServiceLocator.StopServices();
                }
                catch (Exception ex)
                {
                    Log.Error("Ошибка остановки служб", ex);
                }
                Log.Info("Приложение завершено");
            }
        }

        /// <summary>
        /// Шаги загрузки: журнал, сканер, настройки, контроль батареи.
        /// </summary>
        public static Initializer[] GetInitializers()
        {
            // The steps run in array order. Logging comes first so later steps can write to the
            // log.
            return new[]
                {
                    new Initializer("журнал", () =>
                        {
                            ServiceLocator.AddServiceAndStart("Logging", new LoggingService());
                            Log.InfoFormat("Запуск приложения, версия {0}", Utils.AppVersion);
                        }),
                    // Папка настроек - во флэш-памяти терминала, которую определяет ридер, поэтому сканер - раньше настроек
                    new Initializer("сканер штрихкодов", () => ServiceLocator.AddServiceAndStart("BarcodeScanner", new ScannerService())),
                    new Initializer("настройки", Settings.Read),
                    new Initializer("контроль батареи", () => ServiceLocator.AddServiceAndStart("LowBatteryAlert", new LowBatteryAlert()))
                };
        }

        /// <summary>
        /// Устанавливает часовой пояс и время терминала по серверу.
        /// </summary>
        public static void SynchronizeTime()
        {
            try
            {
                TimeSettings timeSettings;
                using (var serverAccess = new ServerAccess("синхронизации времени"))
                    timeSettings = serverAccess.Service.GetTimeSettings();

                var serverZone = new TimeZoneInfomation(timeSettings);
                var currentZone = new TimeZoneInfomation();
                Win32.GetTimeZoneInformation(ref currentZone);
                // The time zone is written before the clock because SetLocalTime interprets the
                // time in the current zone. RegFlushKey writes the changed registry key to
                // storage.
                if (serverZone != currentZone)
                {
                    Log.InfoFormat("Установка часового пояса {0}", timeSettings.StandardName);
                    Win32.SetTimeZoneInformation(ref serverZone);
                    Win32.RegFlushKey(Win32.Consts.HKEY_LOCAL_MACHINE);
                }

                var time = new SystemTime(new TimeTransitionDate { AbsoluteDate = timeSettings.CurrentTime });
                Win32.SetLocalTime(ref time);
                Log.InfoFormat("Время синхронизировано с сервером: {0}", timeSettings.CurrentTime);
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so startup goes on. The zone may already
                // have been changed when setting the time fails.
                Log.Error("Ошибка синхронизации времени", ex);
            }
        }
    }
}
