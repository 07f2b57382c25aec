/*
 * Shows the lines of one document, fetched from the dispatcher service and sorted by line number.
 * Initialize calls RefreshLineList directly, so any error escapes to its caller. The refresh
 * command and changes to DiscrepanciesFilter go through OnRefreshLineList, which logs and shows
 * the error instead. Toggling the filter reloads from the service rather than filtering the lines
 * already shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using log4net;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Wrappers;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel
{
    class DocumentViewModel : DependencyObject
    {
        private ILog _log;
        private DocumentDto _document;
        public Guid DocumentId { get { return _document.Id; } }

        public static readonly DependencyProperty DocumentLinesProperty =
            DependencyProperty.Register("DocumentLines", typeof(ObservableCollection<DocumentLineRow>), typeof(DocumentViewModel), new PropertyMetadata(null));
        public ObservableCollection<DocumentLineRow> DocumentLines
        {
            get { return (ObservableCollection<DocumentLineRow>)GetValue(DocumentLinesProperty); }
            set { SetValue(DocumentLinesProperty, value); }
        }

        public static readonly DependencyProperty DiscrepanciesFilterProperty =
            DependencyProperty.Register("DiscrepanciesFilter", typeof(bool), typeof(DocumentViewModel), new PropertyMetadata(false, new PropertyChangedCallback(OnPropertyChanged)));
        public bool DiscrepanciesFilter
        {
            get { return (bool)GetValue(DiscrepanciesFilterProperty); }
            set { SetValue(DiscrepanciesFilterProperty, value); }
        }

        public static readonly DependencyProperty RefreshLineListCommandProperty =
            DependencyProperty.Register("RefreshLineListCommand", typeof(DelegateCommand), typeof(DocumentViewModel), new PropertyMetadata(null));
        public DelegateCommand RefreshLineListCommand
        {
            get { return (DelegateCommand)GetValue(RefreshLineListCommandProperty); }
            set { SetValue(RefreshLineListCommandProperty, value); }
        }

        public DocumentViewModel(DocumentDto document)
        {
            _log = LogManager.GetLogger("DocumentViewModel");
            _document = document;
            RefreshLineListCommand = new DelegateCommand(OnRefreshLineList, null);
        }

        public void Initialize()
        {
            RefreshLineList();
        }

        private void RefreshLineList()
        {
            // Exceptions from the service call are not caught here; callers decide whether to
            // report them.
            DocumentLineDto[] lines = ServiceConnection.Client.GetDocumentLines(_document);

            if (DiscrepanciesFilter)
                lines = lines.Where(l => l.FactQty != l.GivenQty).ToArray();

            // The collection is replaced rather than updated, so bindings receive a new instance.
            DocumentLines = new ObservableCollection<DocumentLineRow>(lines
                .OrderBy(l => l.LineNumber)
                .Select(l => new DocumentLineRow(l)));
        }

        private void OnRefreshLineList()
        {
            try
            {
                RefreshLineList();
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка при считывании списка строк документа" + this._document.Number, ex);
                MessageBox.Show(ex.Message, "Ошибка при считывании списка строк документа" + this._document.Number + "!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DocumentViewModel viewModel = sender as DocumentViewModel;
            // Only DiscrepanciesFilterProperty registers this callback, so this check passes for
            // every call it receives.
            if (e.Property == DiscrepanciesFilterProperty)
            {
                viewModel.OnRefreshLineList();
            }
        }
    }
}
