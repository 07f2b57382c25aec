using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;
using Xunit;

namespace CitySoftOnlineServer.Tests
{
    /// <summary>
    /// Печать ценников через веб-сервис терминалов: шаблоны из папки Templates сервера, цены и доп. сведения — из заменителя 1С.
    /// </summary>
    [Collection("Server")]
    public class PrintingTests : IDisposable
    {
        private readonly ChannelFactory<IIxbeNiaOnlineService> _factory;
        private readonly IIxbeNiaOnlineService _service;
        private readonly Guid _sessionId;

        /// <summary>
        /// Each test gets its own session, but the server and its users are shared by the "Server"
        /// collection.
        /// </summary>
        public PrintingTests(ServerFixture server)
        {
            // Доступ и пароль терминальному пользователю даёт диспетчер
            using (var dispatcher = new DispatcherServiceClient("127.0.0.1", null, x => x.Thumbprint == server.Thumbprint))
            {
                // The name matches the CN and subjectAltName of the certificate that ServerFixture
                // issues.
                dispatcher.SetServiceDnsName("dispatcher-test");
                dispatcher.Authorize(null);
                // Single fails unless the fresh base holds exactly one user with this login.
                var user = dispatcher.GetUsers().Single(x => x.Login == "Кладовщик");
                user.Enabled = true;
                dispatcher.UpdateUser(user);
                dispatcher.SetUserPassword(user, "1");
            }

            _factory = new ChannelFactory<IIxbeNiaOnlineService>(new BasicHttpBinding(), "http://127.0.0.1:8765/CitySoftOnline/");
            _service = _factory.CreateChannel();
            _sessionId = _service.Authorize("printing-test", "Кладовщик", "1", null, "1.4.36.1052").SessionId;
        }

        /// <summary>
        /// Abort rather than Close, so disposal cannot throw and hide a test's own failure.
        /// </summary>
        public void Dispose()
        {
            ((ICommunicationObject)_service).Abort();
            _factory.Abort();
        }

        [Fact]
        public void TemplatesAreListedForEachPrinterType()
        {
            Assert.Contains(_service.GetPrintingTemplates(_sessionId, PrinterType.Zebra), x => x.Id == "Zebra58x40" && x.PrinterLanguage == PrinterLanguage.Zpl);
            Assert.Contains(_service.GetPrintingTemplates(_sessionId, PrinterType.Tsc), x => x.Id == "Tsc58x40" && x.PrinterLanguage == PrinterLanguage.Tspl);
            // The list must be filtered by printer type, not just contain the matching template.
            Assert.DoesNotContain(_service.GetPrintingTemplates(_sessionId, PrinterType.Tsc), x => x.PrinterType != PrinterType.Tsc);
        }

        [Fact]
        public void PricesComeFromOneEsForThePriceKinds()
        {
            var kinds = _service.GetPriceKinds(_sessionId);
            var retail = kinds.Single(x => x.Name == "Розничная");
            var purchase = kinds.Single(x => x.Name == "Закупочная");

            // The second price kind fills SecondPrice. Tests that pass null get only Price.
            var milk = _service.GetPriceTagInfoByBarcode(_sessionId, "4600000000017", retail, purchase);
            Assert.Equal("Молоко 3,2% 1 л", milk.Nomenclature.Name);
            Assert.Equal(89.90m, milk.Price);
            Assert.Equal(61.00m, milk.SecondPrice);

            // Цена задана для характеристики «Размер L»; для «Размер M» берётся цена номенклатуры без характеристики
            var large = _service.GetPriceTagInfoByBarcode(_sessionId, "4600000000048", retail, null);
            var medium = _service.GetPriceTagInfoByBarcode(_sessionId, "4600000000031", retail, null);
            // The characteristic from the barcode lookup selects its own price (500). Without one,
            // the nomenclature price (450) is used.
            Assert.Equal(500m, _service.GetPriceTagInfo(_sessionId, large.Nomenclature, large.Characteristic, large.Package, retail, null).Price);
            Assert.Equal(450m, _service.GetPriceTagInfo(_sessionId, medium.Nomenclature, medium.Characteristic, medium.Package, retail, null).Price);
        }

        [Fact]
        public void PriceTagIsRenderedInThePrinterLanguage()
        {
            var retail = _service.GetPriceKinds(_sessionId).Single(x => x.Name == "Розничная");
            var fields = new PriceTagFieldsDto(_service.GetPriceTagInfoByBarcode(_sessionId, "4600000000017", retail, null));

            var zebra = _service.GetPrintingTemplates(_sessionId, PrinterType.Zebra).Single(x => x.Id == "Zebra58x40");
            // Each template has its own output encoding: the Zebra one is decoded as UTF-8, the
            // Tsc one as code page 1251.
            var zpl = Encoding.UTF8.GetString(_service.RenderPriceTagTemplate(_sessionId, zebra, fields));
            Assert.StartsWith("^XA\r\n^CI28", zpl);
            Assert.Contains("^FDМолоко 3,2% 1 л^FS", zpl);
            // Prices are formatted with a comma separator and "руб.", e.g. 89.90 becomes "89,90
            // руб.".
            Assert.Contains("^FD89,90 руб.^FS", zpl);
            Assert.Contains("^FD4600000000017^FS", zpl);

            var tsc = _service.GetPrintingTemplates(_sessionId, PrinterType.Tsc).Single(x => x.Id == "Tsc58x40");
            var tspl = Encoding.GetEncoding(1251).GetString(_service.RenderPriceTagTemplate(_sessionId, tsc, fields));
            Assert.Contains("\"Молоко 3,2% 1 л\"", tspl);
            Assert.Contains("\"89,90 руб.\"", tspl);
        }

        [Fact]
        public void TemplatesAddedWhileRunningAreLoadedAndTheirErrorsReported()
        {
            var broken = Path.Combine("Templates", "Broken.xml");
            var shelfLife = Path.Combine("Templates", "ShelfLife.xml");
            try
            {
                // The unknown field should make the server reject this template on load, so it
                // never appears in the list.
                File.WriteAllText(broken, TemplateText("Broken", "{NoSuchField}"));
                // Доп. сведение номенклатуры из 1С; у номенклатуры без него шаблон падает при формировании
                File.WriteAllText(shelfLife, TemplateText("ShelfLife", "{this[\"Срок годности\"]}"));

                PrintingTemplateDto[] templates = null;
                // Polls up to 60 × 500 ms = 30 s for the running server to pick up the files.
                // Broken is written first, so its absence is checked only after ShelfLife has
                // appeared.
                for (var i = 0; i < 60 && (templates == null || !templates.Any(x => x.Id == "ShelfLife")); i++)
                {
                    Thread.Sleep(500);
                    templates = _service.GetPrintingTemplates(_sessionId, PrinterType.Zebra);
                }
                Assert.Contains(templates, x => x.Id == "Zebra58x40");
                Assert.DoesNotContain(templates, x => x.Id == "Broken");
                var template = templates.Single(x => x.Id == "ShelfLife");

                var retail = _service.GetPriceKinds(_sessionId).Single(x => x.Name == "Розничная");
                var milk = new PriceTagFieldsDto(_service.GetPriceTagInfoByBarcode(_sessionId, "4600000000017", retail, null));
                // TemplateText sets encoding 1251, so the rendered bytes are decoded with that
                // code page.
                Assert.Equal("^XA^FD10 суток^FS^XZ", Encoding.GetEncoding(1251).GetString(_service.RenderPriceTagTemplate(_sessionId, template, milk)));

                var wine = new PriceTagFieldsDto(_service.GetPriceTagInfoByBarcode(_sessionId, "4600000000055", retail, null));
                // This nomenclature lacks the property, so rendering must fail with a fault, not
                // return partial output.
                var fault = Assert.Throws<FaultException>(() => _service.RenderPriceTagTemplate(_sessionId, template, wine));
                Assert.Equal(FaultCodes.TemplateRenderError, fault.Code.Name);
                Assert.StartsWith("Ошибка формирования шаблона «ShelfLife»", fault.Message);
            }
            finally
            {
                // The added templates are removed so that other tests sharing this server do not
                // see them. File.Delete does not throw for a missing file.
                File.Delete(broken);
                File.Delete(shelfLife);
            }
        }

        /// <summary>
        /// Builds a minimal Zebra template with encoding 1251 that uses id as both id and name.
        /// CDATA lets braces and quotes in data pass unescaped.
        /// </summary>
        private static string TemplateText(string id, string data)
        {
            return "<template xmlns=\"http://dorromex.ru/citysoft/schemas/PrintingTemplate.xsd\"><description><id>" + id + "</id><name>" + id +
                "</name><encoding>1251</encoding><printer type=\"Zebra\" /></description><data><![CDATA[^XA^FD" + data + "^FS^XZ]]></data></template>";
        }
    }
}
