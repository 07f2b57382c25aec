using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using BraroLin.TeldeLin.Mobile.Client;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;
using BraroLin.TeldeLin.Mobile.Client.Forms.Inventory;
using BraroLin.TeldeLin.Mobile.Client.Services;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using TeldeLin.Mobile.Client.Tests.Server;
using Xunit;

namespace TeldeLin.Mobile.Client.Tests
{
    /// <summary>
    /// Инвентаризация: штрихкод товара, которого нет в документе (окна выбора и сообщения закрываются сами).
    /// </summary>
    [Collection("Сканер терминала")]
    public class InventoryFormTests : IDisposable
    {
        private readonly ServiceHost _host;
        private readonly MemoryAppender _log = new MemoryAppender();

        public InventoryFormTests()
        {
            string url;
            _host = FakeMobileService.Open(new FakeMobileService(), out url);
            ServiceLocator.AddService("BarcodeScanner", new ApplicationFormTests.Scanner());
            Settings.ServerList = new List<ServerWrapper>();
            Settings.WebServiceAddress = url;
            Program.Session = new SessionDto { SessionId = FakeMobileService.Session.ToString(), User = new UserDto() };
            BasicConfigurator.Configure(_log);
        }

        public void Dispose()
        {
            _host.Close();
        }

        [Fact]
        public void LineNotFoundIsWarnedForNoCharacteristicAndForNomenclatureWithoutCharacteristics()
        {
            Settings.IsSinglePieceEntry = true;
            using (var form = new InventoryForm(new DocumentDto()))
            using (var closer = new Timer { Interval = 50 })
            {
                // Выбирается первая строка списка ("без характеристики"), сообщения закрываются
                closer.Tick += (s, e) =>
                {
                    foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != form && !f.InvokeRequired).ToList())
                    {
                        var list = dialog as ListForm;
                        if (list != null)
                            list.SelectedItem = list.ItemList[0];
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                closer.Start();
                typeof(InventoryForm).GetField("_line", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(form, new ClientWatchableObject<DocumentLineDto>(new DocumentLineDto { Id = FakeMobileService.LineId.ToString(), Nomenclature = new NomenclatureDto { Name = "Молоко" } }, null));
                var barcodeField = (InputField)typeof(InventoryForm).GetField("_barcodeField", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

                foreach (var barcode in new[] { "char", "4600000000017" })
                    barcodeField.RaiseInputted(new InputtedEventArgs { Source = InputSources.Keyboard, Text = barcode });
            }

            var events = _log.GetEvents().Where(e => e.LoggerName == "InventoryForm" || e.LoggerName == typeof(Program).FullName).ToList();
            Assert.DoesNotContain(events, e => e.Level >= Level.Error);
            Assert.Contains(events, e => e.Level == Level.Warn && e.RenderedMessage.StartsWith("Не найдена строка"));
        }
    }
}
