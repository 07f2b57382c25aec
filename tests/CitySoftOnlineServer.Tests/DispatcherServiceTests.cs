using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.Tools;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.DataAccess;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.WindowsService;
using Xunit;
using Mobile = BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using PasswordHash = BraroLin.IxbeNiaOnline.Common.Consts.PasswordHash;

namespace CitySoftOnlineServer.Tests
{
    /// <summary>
    /// Сервис диспетчера через DispatcherServiceClient (https, сертификат из LocalMachine\My) на запущенном сервере;
    /// терминал — через веб-сервис терминалов того же сервера.
    /// </summary>
    [Collection("Server")]
    public class DispatcherServiceTests : IDisposable
    {
        private const string Admin = "Администратор";
        private const string Milk = "4600000000017";
        private readonly ServerFixture _server;
        /// <summary>
        /// The terminal channel uses plain BasicHttpBinding; only the dispatcher client goes over
        /// https.
        /// </summary>
        private readonly ChannelFactory<IIxbeNiaOnlineService> _terminalFactory =
            new ChannelFactory<IIxbeNiaOnlineService>(new BasicHttpBinding(), "http://127.0.0.1:8765/CitySoftOnline/");
        private readonly IIxbeNiaOnlineService _terminal;

        /// <summary>
        /// The fixture comes from the "Server" collection, so these tests share one running server
        /// and run one at a time.
        /// </summary>
        public DispatcherServiceTests(ServerFixture server)
        {
            _server = server;
            _terminal = _terminalFactory.CreateChannel();
        }

        public void Dispose()
        {
            // Abort does not throw on a faulted channel, unlike Close, so a test that faulted the
            // channel does not also fail in Dispose.
            _terminalFactory.Abort();
        }

        private DispatcherServiceClient Dispatcher(bool authorize = true)
        {
            // The certificate callback accepts only the fixture's thumbprint.
            var client = new DispatcherServiceClient("127.0.0.1", null, c => c.Thumbprint == _server.Thumbprint);
            // Authorize(null) works only while no dispatcher password is required;
            // SetDispatcherPassword changes that.
            if (authorize)
                client.Authorize(null);
            return client;
        }

        private Mobile.SessionDto Login(string login, string password)
        {
            // "dispatcher-tests" is the device id that ActiveSession.DeviceId later reports.
            return _terminal.Authorize("dispatcher-tests", login, password, null, "1.4.36.1052");
        }

        /// <summary>Пароль и включение пользователя — через диспетчера; вход терминала без начатого документа.</summary>
        private Guid LoginAsAdmin()
        {
            // The password and Enabled are set again on every call because other tests change
            // both. A document left open earlier is cancelled so that the test starts without one.
            using (var dispatcher = Dispatcher())
            {
                var user = new UserDto { Login = Admin, Enabled = true };
                dispatcher.SetUserPassword(user, "1");
                dispatcher.UpdateUser(user);
            }
            var session = Login(Admin, "1");
            if (session.CurrentDocument != null)
                _terminal.FinishDocument(session.SessionId, session.CurrentDocument, FinishType.Cancel);
            return session.SessionId;
        }

        private static void SetDispatcherPassword(string password, bool required)
        {
            string alg, salt;
            var hash = PasswordTools.GetPasswordHash(password, out alg, out salt);
            // The settings are written straight into the server's database file; the test relies
            // on the next Authorize reading them.
            using (var db = new OnlineDataContext(Path.Combine("Data", "CitySoftOnline.db")))
            {
                foreach (var setting in new[] { Tuple.Create(PasswordHash.PasswordHashColumnName, hash), Tuple.Create(PasswordHash.PasswordHashAlgColumnName, alg),
                    Tuple.Create(PasswordHash.PasswordSaltColumnName, salt), Tuple.Create(PasswordHash.RequirePasswordColumnName, required.ToString()) })
                {
                    // Removing before adding keeps one row per key; both changes are applied by
                    // the single SaveChanges.
                    db.Settings.RemoveRange(db.Settings.Where(x => x.Key == setting.Item1));
                    db.Settings.Add(new Setting { Key = setting.Item1, Value = setting.Item2 });
                }
                db.SaveChanges();
            }
        }

        [Fact]
        public void ConnectChecksCertificateAndAuthorizeGuardsTheCalls()
        {
            // Сертификат проверяется при каждом новом соединении TLS: соединения прежних тестов закрываются
            ServicePointManager.FindServicePoint(DispatcherServiceClient.GetAddress("127.0.0.1", null)).CloseConnectionGroup(string.Empty);
            // An empty group name closes the default connection group, which these requests use.
            string seen = null;
            // The callback records the thumbprint and refuses it. The failure arrives either as a
            // CommunicationException or as a WebException with TrustFailure, so both are accepted,
            // and the error text goes into the assert message.
            var refusing = new DispatcherServiceClient("127.0.0.1", null, c => { seen = c.Thumbprint; return false; });
            var error = Record.Exception(() => refusing.Noop());
            Assert.True(error is CommunicationException || (error as WebException)?.Status == WebExceptionStatus.TrustFailure, error?.ToString());
            Assert.Equal(_server.Thumbprint, seen);
            // A refused client has failed, so it is aborted and not closed.
            refusing.Abort();

            using (var client = Dispatcher(authorize: false))
            {
                // A call made before Authorize faults with AuthorizationFailed.
                Assert.Equal(FaultCodes.AuthorizationFailed, Assert.Throws<FaultException>(() => client.GetUsers()).Code.Name);
                client.Authorize(null);
                Assert.NotEmpty(client.GetUsers());
                // другой клиент на том же соединении не авторизован
                using (var other = Dispatcher(authorize: false))
                {
                    Assert.Throws<FaultException>(() => other.Noop());
                }
            }

            // From here Authorize needs the password. The finally block turns the requirement off
            // again so that later tests can use Authorize(null).
            SetDispatcherPassword("secret", true);
            try
            {
                using (var client = Dispatcher(authorize: false))
                {
                    Assert.Equal(FaultCodes.AuthorizationFailed, Assert.Throws<FaultException>(() => client.Authorize("wrong")).Code.Name);
                    // A failed Authorize leaves the client unauthorized.
                    Assert.Throws<FaultException>(() => client.Noop());
                    client.Authorize("secret");
                    client.Noop();
                }
            }
            finally
            {
                SetDispatcherPassword("secret", false);
            }
        }

        [Fact]
        public void MistakeFaultsReachTheCallerWithTheirTextAndTheServerGoesOn()
        {
            using (var dispatcher = Dispatcher())
            {
                // Mistake faults arrive with code Sender and the server's own text; the last call
                // shows that the server still answers.
                var error = Assert.Throws<FaultException>(() => dispatcher.UnarchiveDocument(new DocumentDto { Id = Guid.NewGuid() }, false));
                Assert.Equal("Документ не найден", error.Message);
                Assert.Equal("Sender", error.Code.Name);
                error = Assert.Throws<FaultException>(() => dispatcher.GetVirtualDocumentUser("Нет-такого"));
                Assert.Equal("Пользователь \"Нет-такого\" не найден!", error.Message);
                Assert.NotEmpty(dispatcher.GetUsers());
            }
        }

        [Fact]
        public void UsersAreListedEnabledAndGivenTheTerminalPassword()
        {
            using (var dispatcher = Dispatcher())
            {
                Assert.Contains(dispatcher.GetUsers(), x => x.Login == Admin);
                var user = new UserDto { Login = Admin, Enabled = true };
                dispatcher.SetUserPassword(user, "pass");
                dispatcher.UpdateUser(user);
                // A wrong password gives null, not a fault, and a disabled user also gets null.
                Assert.Null(Login(Admin, "wrong"));
                Assert.NotNull(Login(Admin, "pass"));
                // The successful Login opened the ActiveSession that carries the device id.
                Assert.Equal("dispatcher-tests", dispatcher.GetUsers().Single(x => x.Login == Admin).ActiveSession.DeviceId);

                user.Enabled = false;
                dispatcher.UpdateUser(user);
                try
                {
                    Assert.False(dispatcher.GetUsers().Single(x => x.Login == Admin).Enabled);
                    Assert.Null(Login(Admin, "pass"));
                }
                finally
                {
                    // Admin is enabled again because the other tests log in as Admin.
                    user.Enabled = true;
                    dispatcher.UpdateUser(user);
                }
            }
        }

        [Fact]
        public void DocumentsInWorkShowProgressAndAreUnarchivedAndDeleted()
        {
            var session = LoginAsAdmin();
            using (var dispatcher = Dispatcher())
            {
                // инвентаризация по плану: прогресс; пока документ в работе, удалить его нельзя
                var inventory = _terminal.GetDocuments(session, DocumentType.Inventory, DateTime.MinValue, DateTime.MaxValue, null, null, null).TopDocuments.Single();
                // Exactly one inventory document is expected.
                _terminal.StartDocument(session, inventory, DocumentFillMode.Plan, null);
                var line = _terminal.GetBarcodesOrLine(session, Milk).Line;
                _terminal.AddQtyToLine(session, line, 4, line.Package, Guid.NewGuid());
                var inWork = dispatcher.GetDocumentsInWork().Single(x => x.Id == inventory.Id);
                Assert.Equal(DocumentType.Inventory, inWork.DocumentType);
                Assert.True(inWork.Progress > 0);
                // FactQty is checked as at least 4, so quantity already in the document does not
                // fail the test.
                Assert.True(dispatcher.GetDocumentLines(inWork).Single(x => x.Nomenclature.Name.StartsWith("Молоко")).FactQty >= 4);
                // A document in work cannot be deleted; the Cancel below releases it.
                Assert.Equal(FaultCodes.DocumentInUse, Assert.Throws<FaultException>(() => dispatcher.DeleteDocument(inWork)).Code.Name);
                _terminal.FinishDocument(session, inventory, FinishType.Cancel);

                // сбор штрихкодов: завершённый уходит в архив, диспетчер возвращает его с собранным или очищает
                var typeName = _terminal.GetDocumentTypeNames(session, DocumentType.BarcodeCollection).Single();
                // Unarchiving keeps the collected quantity when clear is false and empties it when
                // clear is true. Each document is deleted, so the next pass starts from a new one.
                foreach (var clear in new[] { false, true })
                {
                    var collection = _terminal.CreateAndStartDocument(session, new Mobile.BarcodeCollectionDocumentHeaderDto { TypeName = typeName, TableName = "Товары" });
                    line = _terminal.GetBarcodesOrLine(session, Milk).Line;
                    _terminal.AddQtyToLine(session, line, 3, line.Package, Guid.NewGuid());
                    _terminal.FinishDocument(session, collection, FinishType.Normal);
                    var archived = dispatcher.GetDocumentsInWork().Single(x => x.Id == collection.Id);
                    Assert.Equal(DocumentArchiveStatus.Archived, archived.ArchiveStatus);

                    dispatcher.UnarchiveDocument(archived, clear);
                    Assert.Equal(DocumentArchiveStatus.Available, dispatcher.GetDocumentsInWork().Single(x => x.Id == collection.Id).ArchiveStatus);
                    // 3 is the quantity added above; clearing gives 0.
                    Assert.Equal(clear ? 0 : 3, dispatcher.GetDocumentLines(archived).Sum(x => x.FactQty));

                    dispatcher.DeleteDocument(archived);
                    Assert.DoesNotContain(dispatcher.GetDocumentsInWork(), x => x.Id == collection.Id);
                }
            }
        }

        [Fact]
        public void BarcodesCollectedWithoutDocumentAreReadWithTheirBarcodes()
        {
            var session = LoginAsAdmin();
            // Barcodes collected without a document end up in a virtual document, which the
            // dispatcher reports as WeightAndBarcodeCollection.
            var collected = _terminal.CreateAndStartDocument(session, new Mobile.VirtualDocumentHeaderDto());
            var line = _terminal.GetBarcodesOrLine(session, Milk).Line;
            _terminal.AddQtyToLine(session, line, 3, line.Package, Guid.NewGuid());
            _terminal.FinishDocument(session, collected, FinishType.Normal);

            // как драйвер оборудования 1С: пользователь, его документ, строки со штрихкодами, затем удаление
            using (var dispatcher = Dispatcher())
            {
                var user = dispatcher.GetVirtualDocumentUser(Admin);
                var document = dispatcher.GetVirtualDocument(user);
                Assert.Equal(collected.Id, document.Id);
                Assert.Equal(DocumentType.WeightAndBarcodeCollection, document.DocumentType);
                var lines = dispatcher.GetDocumentLinesWithBarcodes(document);
                Assert.Equal(3, lines.Single(x => x.Barcode.BarcodeText == Milk).Line.FactQty);
                dispatcher.DeleteDocument(document);
                // After deletion GetVirtualDocument gives null, not a fault.
                Assert.Null(dispatcher.GetVirtualDocument(user));
            }
        }

        [Fact]
        public void PausedConnectionTo1CGivesTerminalsThePausedFaultAndSynchronizationReportsItsState()
        {
            LoginAsAdmin();
            using (var dispatcher = Dispatcher())
            {
                // While the connection is paused, terminal login faults with
                // ComConnectionIsPaused. Resuming in finally lets the other tests log in.
                dispatcher.PauseComConnection();
                try
                {
                    Assert.Equal(FaultCodes.ComConnectionIsPaused, Assert.Throws<FaultException>(() => Login(Admin, "1")).Code.Name);
                }
                finally
                {
                    dispatcher.ResumeComConnection();
                }
                Assert.NotNull(Login(Admin, "1"));

                // синхронизация справочников ждёт блокировку записи модели, пока тест держит блокировку чтения
                var model = (OnlineModel)typeof(CitySoftOnlineWindowsService).GetField("_model", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_server.Service);
                // While the read lock is held, synchronization waits for the write lock. The first
                // call reports Started and a later one must report AlreadyRunning; the limit of
                // 100 calls keeps the loop from running forever.
                using (model.EnterReadLock())
                {
                    Assert.Equal(SynchronizationStatus.Started, dispatcher.SynchronizeNomenclature());
                    var status = SynchronizationStatus.Started;
                    for (int i = 0; i < 100 && status == SynchronizationStatus.Started; i++)
                        status = dispatcher.SynchronizeNomenclature();
                    Assert.Equal(SynchronizationStatus.AlreadyRunning, status);
                }
            }
        }

        [Fact]
        public void WeightMasksAreEditedAndDecodeWeightBarcodes()
        {
            var session = LoginAsAdmin();
            // The weight barcodes are looked up inside an open virtual document, which is
            // cancelled at the end.
            _terminal.CreateAndStartDocument(session, new Mobile.VirtualDocumentHeaderDto());
            using (var dispatcher = Dispatcher())
            {
                // Laid over 2310004012345, the mask splits it as 23 | 1 | 0004 | 01234 | 5; the
                // asserted 1.234 is WWWWW read with three decimals.
                var classic = new WeightMaskDto { Id = Guid.NewGuid(), Name = "Весы 23", Type = WeightMaskTypeDto.Classic, MaskText = "23NCCCCWWWWWK" };
                // The regex mask is added with a placeholder and then changed, to exercise
                // UpdateWeightMask.
                var regex = new WeightMaskDto { Id = Guid.NewGuid(), Name = "Черновик", Type = WeightMaskTypeDto.Regexp, MaskText = "^$" };
                dispatcher.AddWeightMask(classic);
                dispatcher.AddWeightMask(regex);
                regex.Name = "Штучный";
                // 2410004000037 splits as 24 | node 1 | code 0004 | qty 00003 | 7, so Qty is 3.
                regex.MaskText = @"^24(?<node>\d)(?<code>\d{4})(?<qty>\d{5})\d$";
                dispatcher.UpdateWeightMask(regex);
                Assert.Contains(dispatcher.GetWeightMasks(), x => x.Id == regex.Id && x.Name == "Штучный" && x.MaskText == regex.MaskText);

                var weighed = _terminal.GetBarcodesOrLine(session, "2310004012345");
                Assert.Equal("Сыр весовой", weighed.Line.Nomenclature.Name);
                Assert.Equal(1.234m, weighed.Qty);
                Assert.Equal(3m, _terminal.GetBarcodesOrLine(session, "2410004000037").Qty);

                dispatcher.DeleteWeightMask(classic);
                dispatcher.DeleteWeightMask(regex);
                Assert.DoesNotContain(dispatcher.GetWeightMasks(), x => x.Id == classic.Id || x.Id == regex.Id);
                // With both masks deleted, the same barcode gives no details.
                Assert.Empty(_terminal.GetBarcodesOrLine(session, "2310004012345").BarcodeDetails);
            }
            _terminal.FinishDocument(session, null, FinishType.Cancel);
        }
    }
}
