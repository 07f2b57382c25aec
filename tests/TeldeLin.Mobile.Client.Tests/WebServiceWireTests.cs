using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using TeldeLin.Mobile.Client.Tests.Server;
using Xunit;
using MobileDocumentType = BraroLin.IxbeNiaOnline.Common.DocumentType;

namespace TeldeLin.Mobile.Client.Tests
{
    /// <summary>
    /// Прокси терминала (Reference.cs) против контракта сервера (MobileServiceLibrary) на basicHttp.
    /// </summary>
    public class WebServiceWireTests : IDisposable
    {
        private readonly FakeMobileService _service = new FakeMobileService();
        private readonly ServiceHost _host;
        private readonly string _url;

        public WebServiceWireTests()
        {
            _host = FakeMobileService.Open(_service, out _url);
        }

        public void Dispose()
        {
            _host.Close();
        }

        [Fact]
        public void CallsReachTheServerContractAndResultsComeBack()
        {
            using (var access = new ServerAccess("проверки", _url))
            {
                var users = access.Service.GetUsers();
                Assert.Equal("ivanov", users.Single().Login);
                Assert.True(users[0].CanAppendBarcode);

                var nomenclatureId = Guid.NewGuid().ToString();
                var line = access.Service.GetLine(FakeMobileService.Session.ToString(),
                                                  new NomenclatureDto { Id = nomenclatureId, Name = "Молоко" }, null,
                                                  new PackageDto { Id = Guid.NewGuid().ToString(), Name = "шт" }).Line;
                Assert.Equal(nomenclatureId, _service.LastNomenclature.Id.ToString());
                Assert.Equal("Молоко", _service.LastNomenclature.Name);
                Assert.Equal(FakeMobileService.LineId.ToString(), line.Id);
                Assert.Equal(2.5m, line.FactQty);
                Assert.Equal(4m, line.GivenQty);
                Assert.Equal("шт", line.Package.Name);

                DocumentState state;
                bool stateSpecified;
                access.Service.GetDocumentState(FakeMobileService.Session.ToString(), out state, out stateSpecified);
                Assert.True(stateSpecified);
                Assert.Equal(DocumentState.OverdeliveryLines, state);

                var done = new ManualResetEvent(false);
                WatchableObject changed = null;
                access.Service.BeginGetObjectChange(FakeMobileService.Session.ToString(), new DiscrepancyLines { Id = Guid.NewGuid().ToString() },
                                                    25, true, ar => { changed = access.Service.EndGetObjectChange(ar); done.Set(); }, null);
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                var discrepancies = Assert.IsType<DiscrepancyLines>(changed);
                Assert.Equal(7, discrepancies.TotalDiscrepancyLineCount);
                Assert.Equal(1m, discrepancies.Lines.Single().FactQty);
            }
        }

        [Fact]
        public void DocumentListRequestCarriesRangeAndSearchTextAsSelectDocumentFormBuildsIt()
        {
            var today = new DateTime(2026, 3, 15);
            var filter = new SelectDocumentForm.DocumentFilter(new DateRange(DateRange.RangeType.Week, today)) { Text = " 00012 " };
            using (var access = new ServerAccess("проверки", _url))
            {
                var result = filter.GetDocuments(access.Service, FakeMobileService.Session.ToString(), DocumentType.BarcodeCollection,
                                                 new DocumentTypeNameDto { TypeName = "ПересчетТоваров" });
                Assert.Equal("00012", result.TopDocuments.Single().Number);
                Assert.Equal(new object[] { MobileDocumentType.BarcodeCollection, new DateTime(2026, 3, 9), today.AddDays(1).AddTicks(-1), "00012", "", "ПересчетТоваров" },
                             _service.LastDocumentsRequest);

                // Поиск по отправителю за период без границ
                filter.ByCargoSender = true;
                filter.Range = new DateRange(null, null);
                filter.GetDocuments(access.Service, FakeMobileService.Session.ToString(), DocumentType.Acceptance, null);
                Assert.Equal(new object[] { MobileDocumentType.Acceptance, DateTime.MinValue, DateTime.MaxValue, "", "00012", null },
                             _service.LastDocumentsRequest);
            }
        }

        [Fact]
        public void InvalidSessionFaultIsRecognised()
        {
            using (var access = new ServerAccess("проверки", _url))
            {
                var exception = Record.Exception(() => access.Service.GetLine(Guid.NewGuid().ToString(), new NomenclatureDto { Id = Guid.NewGuid().ToString() }, null, null));
                Assert.NotNull(exception);
                Assert.True(FaultCodes.IsInvalidSession(exception));
            }
        }
    }
}
