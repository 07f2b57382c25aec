using System;
using System.Linq;
using System.Reflection;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel;
using DispatcherTestServer;
using Xunit;

namespace QuareRix.Tests
{
    public class DocumentListTests
    {
        [Fact]
        public void DocumentsInWorkAreSortedByDateTypeAndNumberWithProgressInPercent()
        {
            var day = new DateTime(2026, 12, 10);
            // The documents are given out of order. The expected order is by date, then type, then
            // number, so each field decides at least once.
            var service = new TestDispatcherService
            {
                Documents = new[]
                {
                    new DocumentDto { Id = Guid.NewGuid(), Number = "1", Date = day.AddDays(1), DocumentType = DocumentType.Inventory, Progress = 0 },
                    new DocumentDto { Id = Guid.NewGuid(), Number = "1", Date = day, DocumentType = DocumentType.Realization, Progress = 0 },
                    new DocumentDto { Id = Guid.NewGuid(), Number = "2", Date = day, DocumentType = DocumentType.Inventory, Progress = 0.12345 },
                    new DocumentDto { Id = Guid.NewGuid(), Number = "1", Date = day, DocumentType = DocumentType.Inventory, Progress = 1 },
                }
            };
            using (var server = new TestDispatcherServer(service))
            {
                // Подключение, которое даёт ServiceConnection.Initialize, без окна проверки сертификата (WPF)
                var client = server.CreateClient();
                client.Open();
                // The static field is set through reflection. Deinitialize at the end clears it
                // for later tests.
                typeof(ServiceConnection).GetField("_client", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, client);

                var viewModel = new DocumentListViewModel();
                viewModel.Initialize();

                Assert.Equal(new[] { "10 Inventory 1", "10 Inventory 2", "10 Realization 1", "11 Inventory 1" },
                    viewModel.DocumentList.Select(d => d.Document.Date.Day + " " + d.Document.DocumentType + " " + d.Document.Number));
                // Progress is a fraction shown as a percent with one decimal: 0.12345 gives 12.3
                // and 1 gives 100.0.
                Assert.Equal(new[] { 100.0, 12.3, 0.0, 0.0 }, viewModel.DocumentList.Select(d => d.Progress));
                ServiceConnection.Deinitialize();
            }
        }

        [Fact]
        public void OpenWithNoDocumentSelectedDoesNothing()
        {
            // No server and no Initialize: the command must return before it needs either.
            var viewModel = new DocumentListViewModel();
            var opened = false;
            viewModel.DocumentOpened += (s, e) => opened = true;

            viewModel.OpenDocumentCommand.Execute(null);

            Assert.False(opened);
        }
    }
}
