using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Linq;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results;
using BraroLin.IxbeNiaOnline.Server.Model;
using Xunit;

namespace CitySoftOnlineServer.Tests
{
    /// <summary>
    /// Работы веб-сервиса терминалов через его адрес из App.config, на заменителе 1С с примером базы.
    /// Пароли пользователей 1С сервер хранит у себя: их задаёт диспетчер (здесь — та же модель, что у DispatcherService).
    /// </summary>
    [Collection("Server")]
    public class TerminalServiceTests : IDisposable
    {
        private const string Admin = "Администратор";      // в 1С может добавлять штрихкоды
        private const string Keeper = "Кладовщик";          // не может
        private const string Password = "123";
        private const string Version = "1.4.36.1052";
        private static readonly Guid Inventory = new Guid("5cef2df4-02be-52ad-aa0f-63e72e7a4633");
        private static readonly Guid Realization = new Guid("e50c55bf-338b-5d0c-91fd-34e766d63b8d");
        private static readonly Guid Alcohol = new Guid("8752993d-069a-562c-aac8-b65d3aa397bf");
        private static readonly Guid Milk = new Guid("9305c501-795f-56d6-8d3c-8bd64104ef3c");
        private static readonly Guid Piece = new Guid("51f3e5ff-0959-522b-babe-93d3c0b27a1f");
        private const string WineMark = "22N00001JZ4R3QTPJ6VKFAKJ79U06020100087000000000000000000000000000000";

        private readonly ServerFixture _server;
        private readonly ChannelFactory<IIxbeNiaOnlineService> _factory;
        private readonly IIxbeNiaOnlineService _service;

        public TerminalServiceTests(ServerFixture server)
        {
            _server = server;
            // The server keeps user passwords itself, so the test sets them through the running
            // service's private model. This reflection lookup depends on the field being named
            // _model.
            var model = (OnlineModel)typeof(BraroLin.IxbeNiaOnline.Server.WindowsService.CitySoftOnlineWindowsService)
                .GetField("_model", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server.Service);
            // Both users are changed under one write lock, and the writer is handed to every model
            // call made inside it.
            using (var writer = model.EnterWriteLock())
            {
                foreach (var login in new[] { Admin, Keeper })
                {
                    var user = model.GetUser(writer, login);
                    model.UpdateUser(writer, user, true);
                    model.SetUserPassword(writer, user, Password);
                }
            }
            // 1 << 24 is 16 777 216 bytes, well above the 65 536-byte default, so larger replies
            // such as nomenclature pictures are accepted.
            _factory = new ChannelFactory<IIxbeNiaOnlineService>(new BasicHttpBinding { MaxReceivedMessageSize = 1 << 24 },
                "http://127.0.0.1:8765/CitySoftOnline/");
            _service = _factory.CreateChannel();
        }

        public void Dispose()
        {
            ((ICommunicationObject)_service).Abort();
            // Abort is used rather than Close, so a channel the server has faulted does not throw
            // during cleanup.
            _factory.Abort();
        }

        /// <summary>
        /// A session can still carry a document left open by an earlier test on the same device. It
        /// is cancelled so that every test starts with no current document.
        /// </summary>
        private SessionDto Login(string login, string device)
        {
            var session = _service.Authorize(device, login, Password, null, Version);
            Assert.NotNull(session);
            if (session.CurrentDocument != null)
                _service.FinishDocument(session.SessionId, session.CurrentDocument, FinishType.Cancel);
            return session;
        }

        /// <summary>
        /// The document must occur exactly once among the 2026 documents of its type; Single throws
        /// otherwise.
        /// </summary>
        private DocumentDto Start(Guid session, DocumentType type, Guid id, DocumentFillMode? fillMode = null)
        {
            var document = _service.GetDocuments(session, type, new DateTime(2026, 1, 1), new DateTime(2027, 1, 1), null, null)
                .TopDocuments.Single(x => x.Id == id);
            return _service.StartDocument(session, document, fillMode);
        }

        /// <summary>
        /// Fails unless the call throws a FaultException. Returns the fault code name for
        /// comparison with the FaultCodes constants.
        /// </summary>
        private static string Fault(Action call)
        {
            return Assert.ThrowsAny<FaultException>(call).Code.Name;
        }

        /// <summary>
        /// Reads the 1C substitute's XML file straight from disk to see what was written there.
        /// Single throws InvalidOperationException when the document is absent, and
        /// CreateDocumentsOnTheTerminal relies on that.
        /// </summary>
        private static XElement OneEsDocument(Guid id)
        {
            XNamespace ns = "http://vendor.example/citysoft/schemas/online";
            return XDocument.Load(Path.Combine("Base", "OneEsData.xml")).Root.Elements(ns + "Document")
                .Single(x => x.Element(ns + "Header").Element(ns + "Reference").Value == id.ToString());
        }

        [Fact]
        public void ServerInfoAndClock()
        {
            _service.Noop();
            Assert.Equal("Заменитель 1С (файл данных XML)", _service.GetServerInfo().InfoBaseType);
            var time = _service.GetTimeSettings();
            Assert.InRange(time.CurrentTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LogInAndOut()
        {
            Assert.Contains(_service.GetUsers(), x => x.Login == Keeper && x.FullName == "Иванов Иван Иванович");
            // A wrong password yields null, not a fault. An outdated client version, by contrast,
            // is refused with a fault.
            Assert.Null(_service.Authorize("job2", Keeper, "wrong", null, Version));
            Assert.Equal(FaultCodes.ObsoleteVersion, Fault(() => _service.Authorize("job2", Keeper, Password, null, "1.4.35.0")));

            var first = Login(Keeper, "job2");
            Assert.True(first.DemoMode);
            Assert.Contains(DocumentType.Inventory, first.AvailableModes);
            // Logging in again from the same device returns the same session.
            var again = Login(Keeper, "job2");
            Assert.Equal(first.SessionId, again.SessionId);
            // A login by the same user from another device invalidates the first session.
            var other = Login(Keeper, "job2-other");
            Assert.Equal(FaultCodes.InvalidSession, Fault(() => _service.GetCompanies(first.SessionId)));

            _service.FinishSession(other.SessionId);
            Assert.Equal(FaultCodes.InvalidSession, Fault(() => _service.GetCompanies(other.SessionId)));
        }

        [Fact]
        public void PickAndStartDocument()
        {
            var session = Login(Keeper, "job3").SessionId;
            Assert.Contains(_service.GetDocumentTypeNames(session, DocumentType.Inventory), x => x.TypeName == "ИнвентаризацияТоваровНаСкладе");
            var from = new DateTime(2026, 1, 1);
            var to = new DateTime(2027, 1, 1);
            var all = _service.GetDocuments(session, DocumentType.Inventory, from, to, null, null);
            Assert.Equal(1, all.TotalDocumentCount);
            Assert.Equal(0, _service.GetDocuments(session, DocumentType.Inventory, from, to, "999", null).TotalDocumentCount);
            // A range starting on 2 December 2026 no longer includes the sample inventory.
            Assert.Equal(0, _service.GetDocuments(session, DocumentType.Inventory, new DateTime(2026, 12, 2), to, null, null).TotalDocumentCount);
            Assert.Equal(1, _service.GetDocuments(session, DocumentType.AlcoholAcceptance, from, to, null, "Винзавод").TotalDocumentCount);
            Assert.Equal(0, _service.GetDocuments(session, DocumentType.AlcoholAcceptance, from, to, null, "Пивзавод").TotalDocumentCount);
            // у инвентаризации нет грузоотправителя: поиск по нему её не находит, а не падает
            Assert.Equal(0, _service.GetDocuments(session, DocumentType.Inventory, from, to, null, "Винзавод").TotalDocumentCount);

            var realization = _service.GetDocuments(session, DocumentType.Realization, from, to, "000001", null).TopDocuments.Single();
            var document = _service.StartDocument(session, realization, DocumentFillMode.Empty);
            Assert.Equal(2, document.LineCount);
            // A session has only one current document, so creating another while one of a
            // different type is open is refused.
            Assert.Equal(FaultCodes.CurrentDocumentOfDifferentType, Fault(() => _service.CreateAndStartDocument(session, new VirtualDocumentHeaderDto())));
            _service.FinishDocument(session, document, FinishType.Cancel);
        }

        [Fact]
        public void ScanAndCount()
        {
            var session = Login(Keeper, "job4").SessionId;
            _service.CreateAndStartDocument(session, new VirtualDocumentHeaderDto());
            try
            {
                var scanned = _service.GetBarcodesOrLine(session, "4600000000017");
                Assert.Equal(Milk, scanned.Line.Nomenclature.Id);
                _service.AddQtyToLine(session, scanned.Line, 2, scanned.Line.Package, Guid.NewGuid());
                var line = _service.GetLine(session, scanned.Line.Nomenclature, null, scanned.Line.Package).Line;
                // The check is made against the quantity reported by the scan, not an absolute
                // value.
                Assert.Equal(scanned.Line.FactQty + 2, line.FactQty);

                var weighed = _service.GetBarcodesOrLine(session, "2110004015005");
                // For this weight barcode, the server returns the quantity 1.5 along with the
                // line.
                Assert.Equal(1.5m, weighed.Qty);
                Assert.Equal("Сыр весовой", weighed.Line.Nomenclature.Name);

                var shirt = _service.GetBarcodesOrLine(session, "4600000000031");
                Assert.Equal(2, _service.GetNomenclatureOptions(session, shirt.Line.Nomenclature).Characteristics.Length);
                _service.AddQtyToLine(session, shirt.Line, 1, shirt.Line.Package, Guid.NewGuid());

                var bag = _service.GetBarcodesOrLine(session, "4600000000062");
                // In demo mode, adding this item is refused with DemoLimit.
                Assert.Equal(FaultCodes.DemoLimit, Fault(() => _service.AddQtyToLine(session, bag.Line, 1, bag.Line.Package, Guid.NewGuid())));
            }
            finally
            {
                _service.FinishDocument(session, null, FinishType.Cancel);
            }
        }

        [Fact]
        public void ExciseMarksAndBoxes()
        {
            var session = Login(Keeper, "job5").SessionId;
            Start(session, DocumentType.AlcoholAcceptance, Alcohol);
            try
            {
                Assert.Equal("Вино красное сухое 0,75 л", _service.GetSerialNumberNomenclature(session, WineMark).Nomenclature.Name);
                // Replacing part of the mark yields one the base does not know, and it is refused
                // rather than added.
                Assert.Equal(FaultCodes.UnknownExciseMark, Fault(() => _service.AddSerialNumber(session, null, WineMark.Replace("JZ4", "XXX"), Guid.NewGuid())));

                var box = _service.GetBoxInfo(session, "BOX-1");
                Assert.Equal("BOX-1", box.BoxNumber);
                // Processing the box adds its marks, which puts 2 on the first line. The wine mark
                // is then already present, so adding it again is a duplicate.
                _service.ProcessBox(session, box);
                Assert.Equal(2, _service.GetNextLine(session, null, Direction.Forward, FilterMode.All).Line.FactQty);
                Assert.Equal(FaultCodes.DuplicateSerialNumber, Fault(() => _service.AddSerialNumber(session, null, WineMark, Guid.NewGuid())));
            }
            finally
            {
                _service.FinishDocument(session, null, FinishType.Cancel);
            }
        }

        [Fact]
        public void FinishDocumentWritesHoldsAndCancels()
        {
            var session = Login(Keeper, "job6").SessionId;
            var document = Start(session, DocumentType.Inventory, Inventory, DocumentFillMode.Plan);
            var scanned = _service.GetBarcodesOrLine(session, "4600000000017");
            _service.AddQtyToLine(session, scanned.Line, 4, scanned.Line.Package, Guid.NewGuid());

            // Hold releases the document from the session: re-authorizing reports no current
            // document, yet the count of 4 is still there when the document is started again.
            _service.FinishDocument(session, document, FinishType.Hold);
            Assert.Null(_service.Authorize("job6", Keeper, Password, null, Version).CurrentDocument);
            var resumed = Start(session, DocumentType.Inventory, Inventory, DocumentFillMode.Plan);
            Assert.Equal(4, _service.GetLine(session, scanned.Line.Nomenclature, null, scanned.Line.Package).Line.FactQty);
            // Write puts the count into the 1C data file.
            _service.FinishDocument(session, resumed, FinishType.Write);
            Assert.Equal("4", OneEsDocument(Inventory).Descendants().First(x => x.Name.LocalName == "QuantityFact").Value);

            // записанный документ снова берётся в работу (блокировка 1С снята), отменённый не пишется в 1С
            Start(session, DocumentType.Inventory, Inventory, DocumentFillMode.Plan);
            scanned = _service.GetBarcodesOrLine(session, "4600000000017");
            _service.AddQtyToLine(session, scanned.Line, 1, scanned.Line.Package, Guid.NewGuid());
            // The cancelled extra unit never reaches the file, which still shows 4.
            _service.FinishDocument(session, null, FinishType.Cancel);
            Assert.Equal("4", OneEsDocument(Inventory).Descendants().First(x => x.Name.LocalName == "QuantityFact").Value);
        }

        [Fact]
        public void LiveUpdatesReachTheWatchingSession()
        {
            // HTTP-слушатель WCF в Mono обслуживает вызовы по одному: пока ТСД ждёт изменений, второй ТСД
            // обращается к тому же объекту веб-сервиса, что и конечная точка, напрямую
            var otherTerminal = (IIxbeNiaOnlineService)typeof(BraroLin.IxbeNiaOnline.Server.WindowsService.CitySoftOnlineWindowsService)
                .GetField("_mobileServiceInstance", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_server.Service);
            var watcher = Login(Keeper, "job7").SessionId;
            var worker = Login(Admin, "job7-admin").SessionId;
            Start(watcher, DocumentType.Inventory, Inventory, DocumentFillMode.Plan);
            Start(worker, DocumentType.Inventory, Inventory, DocumentFillMode.Plan);
            try
            {
                var line = _service.GetBarcodesOrLine(watcher, "4600000000017").Line;
                // GetObjectChange blocks for up to 30 seconds until the watched line changes. The
                // one-second delay lets the watch register before the change is made.
                var watch = Task.Run(() => _service.GetObjectChange(watcher, line, 30));
                Task.Delay(1000).Wait();
                otherTerminal.AddQtyToLine(worker, line, 3, line.Package, Guid.NewGuid());
                // The 10-second bound means a missed notification fails the test instead of
                // waiting out the full 30 seconds.
                Assert.True(watch.Wait(10000));
                Assert.Equal(line.FactQty + 3, ((DocumentLineDto)watch.Result).FactQty);

                var discrepancies = _service.GetDiscrepancyLines(watcher, 0, 10);
                var cancelled = Task.Run(() => _service.GetObjectChange(watcher, discrepancies, 30));
                Task.Delay(1000).Wait();
                // Cancelling the watch ends the waiting call early with a null result.
                otherTerminal.CancelObjectChangeWatch(watcher, discrepancies);
                Assert.True(cancelled.Wait(10000));
                Assert.Null(cancelled.Result);
            }
            finally
            {
                _service.FinishDocument(worker, null, FinishType.Cancel);
                _service.FinishDocument(watcher, null, FinishType.Cancel);
            }
        }

        [Fact]
        public void CatalogueAndLines()
        {
            var session = Login(Keeper, "job8").SessionId;
            var milk = _service.FindNomenclature(session, null, "Молоко", false).Single().Nomenclature;
            Assert.Equal(Milk, milk.Id);
            var root = _service.GetNomenclatureGroupContent(session, null, false);
            var food = root.Groups.Single(x => x.Name == "Продукты");
            Assert.Contains(_service.GetNomenclatureGroupContent(session, food, false).Nomenclatures, x => x.Nomenclature.Id == Milk);
            Assert.Contains(_service.FindNomenclature(session, food, null, false), x => x.Nomenclature.Id == Milk);
            Assert.NotEmpty(_service.GetNomenclaturePicture(session, milk, PictureSize.Large));

            Start(session, DocumentType.Realization, Realization);
            try
            {
                Assert.Equal(2, _service.GetDiscrepancyLines(session, 0, 10).TotalDiscrepancyLineCount);
                var first = _service.GetNextLine(session, null, Direction.Forward, FilterMode.All).Line;
                var second = _service.GetNextLine(session, first, Direction.Forward, FilterMode.All).Line;
                Assert.Equal(new[] { 1, 2 }, new[] { first.LineNumber, second.LineNumber });
                Assert.Equal(DocumentState.IncompleteLines, _service.GetDocumentState(session));
            }
            finally
            {
                _service.FinishDocument(session, null, FinishType.Cancel);
            }
        }

        [Fact]
        public void CreateDocumentsOnTheTerminal()
        {
            var session = Login(Keeper, "job9").SessionId;
            var company = _service.GetCompanies(session).Single();
            var partner = _service.GetPartners(session).Partners.Single(x => x.Name == "Поставщик продуктов");
            Assert.Equal(partner.Id, _service.FindPartners(session, "Поставщик").Single().Id);
            var group = _service.GetContractorGroups(session, null).Single(x => x.Name == "Поставщики");
            var contractor = _service.GetContractors(session, group, partner).Single();
            Assert.Equal(contractor.Id, _service.GetContractorGroupContent(session, group, null).Contractors.Single().Id);
            Assert.Equal(contractor.Id, _service.FindContractors(session, null, null, "Молочный").Single().Id);
            var contract = _service.GetContracts(session, company, contractor).Contracts.Single();
            var shop = _service.GetShops(session).Shops.Single();
            var storage = _service.GetStorages(session, company, shop).Single();

            var acceptance = _service.CreateAndStartDocument(session, new AcceptanceDocumentHeaderDto
            {
                Company = company, Partner = partner, Contractor = contractor, Contract = contract, Shop = shop, Storage = storage,
            });
            // Creating the acceptance writes it to the 1C file at once. Cancelling removes it
            // again, so the later lookup throws.
            Assert.Equal(contractor.Id.ToString(), OneEsDocument(acceptance.Id).Descendants().First(x => x.Name.LocalName == "ContragentRef").Value);
            _service.FinishDocument(session, acceptance, FinishType.Cancel);
            Assert.Throws<InvalidOperationException>(() => OneEsDocument(acceptance.Id));

            var typeName = _service.GetDocumentTypeNames(session, DocumentType.BarcodeCollection).Single();
            var collection = _service.CreateAndStartDocument(session, new BarcodeCollectionDocumentHeaderDto { TypeName = typeName, TableName = "Товары" });
            Assert.Equal("ПересчетТоваров", OneEsDocument(collection.Id).Descendants().First(x => x.Name.LocalName == "TypeName").Value);
            _service.FinishDocument(session, collection, FinishType.Cancel);

            var virtualDocument = _service.CreateAndStartDocument(session, new VirtualDocumentHeaderDto());
            Assert.Equal(DocumentType.VirtualDocument, virtualDocument.DocumentType);
            _service.FinishDocument(session, virtualDocument, FinishType.Cancel);
        }

        [Fact]
        public void Barcodes()
        {
            var keeper = Login(Keeper, "job10").SessionId;
            var milk = _service.FindNomenclature(keeper, null, "Молоко", false).Single().Nomenclature;
            var piece = new PackageDto { Id = Piece };
            Assert.Equal("4600000000017", _service.GetAnyBarcode(keeper, milk, null, piece).BarcodeText);

            // право добавлять штрихкоды (из 1С) сервер отдаёт терминалу, который по нему и предлагает добавить штрихкод
            Assert.Equal(new[] { true, false }, new[] { Admin, Keeper }.Select(x => _service.GetUsers().Single(u => u.Login == x).CanAppendBarcode));
            // The barcode is added by the administrator, because only that user has the right in
            // 1C.
            var admin = Login(Admin, "job10-admin").SessionId;
            Assert.Equal("4600000000079", _service.AddBarcode(admin, "4600000000079", milk, null, piece).BarcodeText);
            // The added barcode is saved into the 1C data file.
            Assert.Contains("4600000000079", File.ReadAllText(Path.Combine("Base", "OneEsData.xml")));
        }
    }
}
