using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using BraroLin.IxbeNiaOnline.Server;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.RecurrentOperations;
using BraroLin.IxbeNiaOnline.Server.WindowsService;
using BraroLin.TeldeLin.Server.OneEsInterop;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using OneEs;
using Xunit;

// Каждый сервер занимает порт 8765: классы тестов запускаются по очереди
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CitySoftOnlineServer.Tests
{
    /// <summary>
    /// Периодические операции сервера, запущенного как Program -console, со свежей базой и короткими интервалами,
    /// которые задаёт тест (в настройках запущенного сервера).
    /// </summary>
    public sealed class RecurrentOperationsTests : IDisposable
    {
        /// <summary>
        /// The 1С substitute reads this file. The fixture recopies it from Base.Original on each
        /// start, so edits made here do not carry over.
        /// </summary>
        private const string BaseFile = "Base/OneEsData.xml";
        private const string CheeseCode = "00-00000004";

        /// <summary>
        /// xUnit creates an instance per test, so each test gets its own server, fresh database and
        /// certificate.
        /// </summary>
        private readonly ServerFixture _server = new ServerFixture();
        private readonly MemoryAppender _log = new MemoryAppender();
        private readonly ChannelFactory<IIxbeNiaOnlineService> _terminal =
            new ChannelFactory<IIxbeNiaOnlineService>(new BasicHttpBinding(), "http://127.0.0.1:8765/CitySoftOnline/");

        /// <summary>
        /// The root appender receives events from every logger, including the server's.
        /// </summary>
        public RecurrentOperationsTests()
        {
            ((Hierarchy)log4net.LogManager.GetRepository()).Root.AddAppender(_log);
        }

        /// <summary>
        /// The appender is removed so its events do not pile up across tests. The server is
        /// disposed last.
        /// </summary>
        public void Dispose()
        {
            ((Hierarchy)log4net.LogManager.GetRepository()).Root.RemoveAppender(_log);
            _terminal.Abort();
            _server.Dispose();
        }

        [Fact]
        public void ChangedNomenclatureBarcodeAndPictureReachTheTerminal()
        {
            // Settings are changed on the running service's own instance, so no restart is needed.
            Field<Settings>("_settings").SynchronizeDataInterval = TimeSpan.FromSeconds(1);
            var terminal = Terminal();
            var sessionId = Authorize(terminal);

            var data = OneEsData.Load(BaseFile);
            var cheese = data.Nomenclatures.Single(x => x.Code == CheeseCode);
            cheese.Name = "Сыр твёрдый";
            cheese.Version = "2";
            data.Barcodes.Add(new BarcodeRecord { Barcode = "4600000000079", NomenclatureRef = cheese.Reference, PackageRef = cheese.UnitRef });
            // Reuses the bytes of the first picture, so the base must contain at least one.
            data.Pictures.Add(new Picture { Nomenclature = cheese.Reference, Data = data.Pictures[0].Data });
            data.Save();

            Wait(() => terminal.FindNomenclature(sessionId, null, "Сыр твёрдый", false).Length == 1);
            Wait(() => terminal.FindNomenclature(sessionId, null, "4600000000079", false).Any(x => x.IsFoundByBarcode));
            Wait(() => terminal.FindNomenclature(sessionId, null, CheeseCode, true).Any(x => x.Nomenclature.PreviewPicture != null));
        }

        [Fact]
        public void DatabaseIsBackedUpAtTheTimeOfDay()
        {
            Field<Settings>("_settings").BackupTime = DateTime.Now.TimeOfDay + TimeSpan.FromSeconds(2);

            Wait(() => _log.GetEvents().Any(x => x.RenderedMessage.StartsWith("Создана резервная копия")));

            // Data was deleted by the fixture, so exactly one backup is expected.
            AssertIsDatabase(Directory.GetFiles("Data/Backup").Single());
        }

        [Fact]
        public void FailedOperationIsLoggedAndRunsAgainWhileOthersGoOn()
        {
            Field<Settings>("_settings").SynchronizeDataInterval = TimeSpan.FromSeconds(1);
            var terminal = Terminal();
            var sessionId = Authorize(terminal);
            var processor = Field<IExternalProcessor>("_processor");

            // Pausing the processor makes synchronization fail. The backup must still run, which
            // shows that a failing operation does not hold the others.
            processor.Pause();
            Field<Settings>("_settings").BackupTime = DateTime.Now.TimeOfDay + TimeSpan.FromSeconds(2);
            Wait(() => _log.GetEvents().Any(x => x.RenderedMessage == "Ошибка при выполнении периодической операции"));
            Wait(() => _log.GetEvents().Any(x => x.RenderedMessage.StartsWith("Создана резервная копия")));

            var data = OneEsData.Load(BaseFile);
            data.Barcodes.Add(new BarcodeRecord { Barcode = "4600000000079", NomenclatureRef = data.Nomenclatures.Single(x => x.Code == CheeseCode).Reference });
            data.Save();
            // After resuming, the failed synchronization is retried and the new barcode reaches
            // the terminal.
            processor.Resume();

            Wait(() => terminal.FindNomenclature(sessionId, null, "4600000000079", false).Length == 1);
        }

        [Fact]
        public void LogLineReachesItsFileWithinTheFlushInterval()
        {
            // Single fails unless the log4net configuration has exactly one FileAppender.
            var file = (FileAppender)log4net.LogManager.GetRepository().GetAppenders().Single(x => x is FileAppender);
            var line = "Проверка сброса журнала " + Guid.NewGuid();
            log4net.LogManager.GetLogger(GetType()).Info(line);

            Wait(() =>
            {
                // FileShare.ReadWrite is required because log4net keeps the file open for writing.
                using (var reader = new StreamReader(new FileStream(file.File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return reader.ReadToEnd().Contains(line);
                }
            });
        }

        [Fact]
        public void StopBacksUpAndEndsTheOperations()
        {
            Field<Settings>("_settings").SynchronizeDataInterval = TimeSpan.FromSeconds(1);
            // With a 1 s interval, two seconds let synchronization run at least once before the
            // stop.
            Thread.Sleep(TimeSpan.FromSeconds(2));
            _server.Service.DoStop();
            // Clearing after the stop leaves only events logged after it.
            _log.Clear();

            AssertIsDatabase(Directory.GetFiles("Data/Backup").Single());
            // Three seconds span three synchronization intervals, so a new run would have shown
            // up.
            Thread.Sleep(TimeSpan.FromSeconds(3));
            // Остановка не ждёт операцию, которая уже идёт (она может ещё записать ошибку), но новые не начинаются
            Assert.DoesNotContain(_log.GetEvents(), x => x.RenderedMessage.StartsWith("Начата синхронизация"));
        }

        private T Field<T>(string name)
        {
            return (T)typeof(CitySoftOnlineWindowsService).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_server.Service);
        }

        private IIxbeNiaOnlineService Terminal()
        {
            return _terminal.CreateChannel();
        }

        /// <summary>
        /// Enables the user and sets its password directly in the model under the write lock,
        /// without the dispatcher.
        /// </summary>
        private Guid Authorize(IIxbeNiaOnlineService terminal)
        {
            var model = Field<OnlineModel>("_model");
            using (var writer = model.EnterWriteLock())
            {
                var user = model.GetUser(writer, "Кладовщик");
                model.UpdateUser(writer, user, true);
                model.SetUserPassword(writer, user, "1");
            }
            // Sends the minimum supported mobile version, so the terminal is accepted.
            return terminal.Authorize("test", "Кладовщик", "1", null, VersionConsts.MinimumMobileVersion.ToString()).SessionId;
        }

        private static void AssertIsDatabase(string path)
        {
            using (var connection = new SQLiteConnection("Data Source=" + path))
            using (var command = new SQLiteCommand("select count(*) from User", connection))
            {
                connection.Open();
                // The fresh base holds exactly two users. count(*) comes back as a boxed long,
                // hence 2L.
                Assert.Equal(2L, command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Checks every 200 ms for up to 20 s, then fails the test.
        /// </summary>
        private static void Wait(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "Не дождались выполнения операции");
                Thread.Sleep(200);
            }
        }
    }

    /// <summary>
    /// The manager alone, without a server: an operation whose GetNextRunTime throws must not block
    /// the rest.
    /// </summary>
    public class RecurrentOperationManagerTests
    {
        [Fact]
        public void OperationWhoseNextRunTimeFailsDoesNotHoldTheOthers()
        {
            using (var ran = new ManualResetEvent(false))
            using (var manager = new RecurrentOperationManager())
            {
                manager.AddOperation(new Operation(() => { throw new InvalidOperationException(); }, () => { }));
                // DateTime.MinValue makes this operation due at once.
                manager.AddOperation(new Operation(() => DateTime.MinValue, () => ran.Set()));

                Assert.True(ran.WaitOne(TimeSpan.FromSeconds(10)));
            }
        }

        private class Operation : IRecurrentOperation
        {
            private readonly Func<DateTime> _nextRunTime;
            private readonly Action _run;

            public Operation(Func<DateTime> nextRunTime, Action run)
            {
                _nextRunTime = nextRunTime;
                _run = run;
            }

            public DateTime GetNextRunTime(DateTime? lastSuccessfulRunTime)
            {
                return _nextRunTime();
            }

            public void Run()
            {
                _run();
            }
        }
    }
}
