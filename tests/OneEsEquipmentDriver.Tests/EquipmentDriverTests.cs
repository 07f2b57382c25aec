using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.OneEs.OneEsEquipmentDriver.ComTypes;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver;
using DispatcherTestServer;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Xunit;

namespace OneEsEquipmentDriver.Tests
{
    public class EquipmentDriverTests
    {
        [Fact]
        public void DescribesItselfToOneEs()
        {
            IIxbeNiaOnlineEquipmentDriver driver = new IxbeNiaOnlineEquipmentDriver();

            Assert.Equal(VersionConsts.VersionString, driver.GetVersion());

            string name, description, equipmentType, downloadUrl;
            int interfaceRevision;
            bool integrationLibrary, mainDriverInstalled;
            Assert.True(driver.GetDescription(out name, out description, out equipmentType, out interfaceRevision, out integrationLibrary, out mainDriverInstalled, out downloadUrl));
            Assert.Equal("ТерминалСбораДанных", equipmentType);

            string parameters, actions;
            Assert.True(driver.GetParameters(out parameters));
            // EqupimentType is spelled as the driver publishes it. The names are sorted so that
            // the order of declaration does not matter.
            Assert.Equal(new[] { "ClearTablesAfterDownload", "EqupimentType", "Password", "ServerAddress", "UserLogin" },
                XDocument.Parse(parameters).Descendants("Parameter").Select(p => (string)p.Attribute("Name")).OrderBy(n => n));
            Assert.True(driver.GetAdditionalActions(out actions));
            Assert.Equal("ClearTable", XDocument.Parse(actions).Descendants("Action").Single().Attribute("Name").Value);
        }

        [Fact]
        public void LastErrorHoldsTheFailedCallUntilTheNextCallSucceeds()
        {
            IIxbeNiaOnlineEquipmentDriver driver = new IxbeNiaOnlineEquipmentDriver();
            string error;

            // Uploading to the terminal always fails, and the reason is kept for GetLastError.
            Assert.False(driver.UploadTable("TSD-1", "<Table/>", ""));
            driver.GetLastError(out error);
            Assert.Equal("Выгрузка данных на ТСД не поддерживается.", error);

            // неизвестные параметр и действие драйвер пропускает
            Assert.True(driver.SetParameter("Unknown", "value"));
            Assert.True(driver.DoAdditionalAction("Unknown"));
            driver.GetLastError(out error);
            Assert.Equal(string.Empty, error);
        }

        [Fact]
        public void PasswordIsNotWrittenToTheLog()
        {
            IIxbeNiaOnlineEquipmentDriver driver = new IxbeNiaOnlineEquipmentDriver();
            var log = new MemoryAppender();
            // The appender goes on the root logger so that it sees every event. It is removed in
            // finally so that it does not keep collecting events after this test.
            var root = ((Hierarchy)LogManager.GetRepository()).Root;
            root.AddAppender(log);
            try
            {
                Assert.True(driver.SetParameter("Password", "пароль-диспетчера"));

                // At least one event must be logged; otherwise the absence of the password would
                // prove nothing.
                Assert.NotEmpty(log.GetEvents());
                Assert.DoesNotContain(log.GetEvents(), x => x.RenderedMessage.Contains("пароль-диспетчера"));
            }
            finally
            {
                root.RemoveAppender(log);
            }
        }

        /// <summary>
        /// A null barcode gives a line with no barcode, which the download then refuses.
        /// </summary>
        private static LineAndBarcode Line(string name, string barcode, decimal fact)
        {
            var unit = new PackageDto { Id = Guid.NewGuid(), Name = "шт" };
            return new LineAndBarcode
            {
                Line = new DocumentLineDto { FactQty = fact, Nomenclature = new NomenclatureDto { Id = Guid.NewGuid(), Name = name, Unit = unit }, Package = unit },
                Barcode = barcode == null ? null : new BarcodeDto { BarcodeText = barcode }
            };
        }

        [Fact]
        public void DownloadsCollectedBarcodesAsTableAndClearsThemOnTheServer()
        {
            var service = new TestDispatcherService
            {
                User = new UserDto { Login = "user", ActiveSession = new SessionDto { DeviceId = "TSD-1" } },
                VirtualDocument = new DocumentDto { Id = Guid.NewGuid(), Users = new UserDto[0] },
                Lines = new[] { Line("Молоко", "4600000000017", 2.5m), Line("Хлеб", "4600000000024", 0m), Line("Сыр", "4600000000031", 3m) }
            };
            using (var server = new TestDispatcherServer(service))
            {
                // The driver reaches the dispatcher through the static Global.Client, so the
                // client is set before the driver is created.
                Global.Client = server.CreateClient();
                IIxbeNiaOnlineEquipmentDriver driver = new IxbeNiaOnlineEquipmentDriver();
                string deviceId, table, error;
                Assert.True(driver.SetParameter("UserLogin", "user"));
                Assert.True(driver.SetParameter("ClearTablesAfterDownload", true));
                Assert.True(driver.Open(out deviceId));
                Assert.Equal("TSD-1", deviceId);

                Assert.True(driver.DownloadTable(deviceId, out table));
                // The quantity is parsed with the invariant culture so that 2.5 reads the same on
                // any machine.
                var records = XDocument.Parse(table).Root.Elements("Record")
                    .Select(r => r.Attribute("BarCode").Value + "=" + decimal.Parse(r.Attribute("Quantity").Value, CultureInfo.InvariantCulture)).ToArray();
                // The line with zero quantity is left out of the table.
                Assert.Equal(new[] { "4600000000017=2.5", "4600000000031=3" }, records);
                // With ClearTablesAfterDownload set, the virtual document is deleted on the server
                // after the download.
                Assert.Equal(new[] { service.VirtualDocument.Id }, service.Deleted);

                // другой ТСД и строка без штрихкода — отказ с объяснением
                Assert.False(driver.DownloadTable("TSD-2", out table));
                service.Lines = new[] { Line("Сыр", null, 1m) };
                Assert.False(driver.DownloadTable(deviceId, out table));
                driver.GetLastError(out error);
                // The error names the offending nomenclature in quotes.
                Assert.Contains("\"Сыр\"", error);

                Assert.True(driver.Close(deviceId));
            }
        }
    }
}
