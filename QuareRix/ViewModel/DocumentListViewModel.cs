/*
 * Backs a list of documents in work, loaded from the dispatcher service and exposed as dependency
 * properties and commands for binding. Initialize performs the first load. Refresh, unarchive and
 * delete all go through ServiceConnection.Client and reload the whole list after a successful
 * call. Failures are logged, shown in a message box, and leave the current list unchanged. Opening
 * a document does not call the service: it raises DocumentOpened with the selected row's DTO, and
 * the subscriber decides what to show.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using log4net;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Wrappers;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel
{
    public class DocumentListViewModel : DependencyObject
    {
        private ILog _log;

        /// <summary>
        /// Replaced as a whole on each refresh rather than edited in place, so bindings see a new
        /// collection instance.
        /// </summary>
        public static readonly DependencyProperty DocumentListProperty =
            DependencyProperty.Register("DocumentList", typeof(ObservableCollection<DocumentRow>), typeof(DocumentListViewModel), new PropertyMetadata(null));
        public ObservableCollection<DocumentRow> DocumentList
        {
            get { return (ObservableCollection<DocumentRow>)GetValue(DocumentListProperty); }
            set { SetValue(DocumentListProperty, value); }
        }

        /// <summary>
        /// Read by the open, unarchive and delete handlers and by both can-execute checks. It is
        /// null when nothing is selected.
        /// </summary>
        public static readonly DependencyProperty SelectedDocumentProperty =
            DependencyProperty.Register("SelectedDocument", typeof(DocumentRow), typeof(DocumentListViewModel), new PropertyMetadata(null));
        public DocumentRow SelectedDocument
        {
            get { return (DocumentRow)GetValue(SelectedDocumentProperty); }
            set { SetValue(SelectedDocumentProperty, value); }
        }

        public static readonly DependencyProperty RefreshDocumentListCommandProperty =
            DependencyProperty.Register("RefreshDocumentListCommand", typeof(DelegateCommand), typeof(DocumentListViewModel), new PropertyMetadata(null));
        public DelegateCommand RefreshDocumentListCommand
        {
            get { return (DelegateCommand)GetValue(RefreshDocumentListCommandProperty); }
            set { SetValue(RefreshDocumentListCommandProperty, value); }
        }

        public static readonly DependencyProperty OpenDocumentCommandProperty =
            DependencyProperty.Register("OpenDocumentCommand", typeof(DelegateCommand), typeof(DocumentListViewModel), new PropertyMetadata(null));
        public DelegateCommand OpenDocumentCommand
        {
            get { return (DelegateCommand)GetValue(OpenDocumentCommandProperty); }
            set { SetValue(OpenDocumentCommandProperty, value); }
        }

        public static readonly DependencyProperty UnarchiveWithClearingCommandProperty =
            DependencyProperty.Register("UnarchiveWithClearingCommand", typeof(DelegateCommand), typeof(DocumentListViewModel), new PropertyMetadata(null));
        public DelegateCommand UnarchiveWithClearingCommand
        {
            get { return (DelegateCommand)GetValue(UnarchiveWithClearingCommandProperty); }
            set { SetValue(UnarchiveWithClearingCommandProperty, value); }
        }

        public static readonly DependencyProperty UnarchiveWithoutClearingCommandProperty =
            DependencyProperty.Register("UnarchiveWithoutClearingCommand", typeof(DelegateCommand), typeof(DocumentListViewModel), new PropertyMetadata(null));
        public DelegateCommand UnarchiveWithoutClearingCommand
        {
            get { return (DelegateCommand)GetValue(UnarchiveWithoutClearingCommandProperty); }
            set { SetValue(UnarchiveWithoutClearingCommandProperty, value); }
        }

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(DelegateCommand), typeof(DocumentListViewModel), new PropertyMetadata(null));
        public DelegateCommand DeleteCommand
        {
            get { return (DelegateCommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        /// <summary>
        /// Raised with the selected document's DTO. If no row is selected or nothing is subscribed,
        /// nothing happens.
        /// </summary>
        public event EventHandler<DocumentEventArgs> DocumentOpened;

        public DocumentListViewModel()
        {
            _log = LogManager.GetLogger("DocumentListViewModel");
            DocumentList = new ObservableCollection<DocumentRow>();
            RefreshDocumentListCommand = new DelegateCommand(OnRefreshDocumentList, null);
            OpenDocumentCommand = new DelegateCommand(OnOpenDocument, null);
            // Only the two unarchive commands get can-execute predicates. Both return true only
            // for a selected row whose document's ArchiveStatus is Archived.
            UnarchiveWithClearingCommand = new DelegateCommand(OnUnarchiveWithClearing, CanUnarchiveWithClearing);
            UnarchiveWithoutClearingCommand = new DelegateCommand(OnUnarchiveWithoutClearing, CanUnarchiveWithoutClearing);
            DeleteCommand = new DelegateCommand(OnDelete, null);
        }

        public void Initialize()
        {
            OnRefreshDocumentList();
        }

        public void Deinitialize()
        {
        }

        /// <summary>
        /// Reading ServiceConnection.Client can itself throw when reconnecting fails, and that
        /// exception is caught here as well.
        /// </summary>
        private void OnRefreshDocumentList()
        {
            DocumentDto[] documents = null;
            try
            {
                documents = ServiceConnection.Client.GetDocumentsInWork();
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка при считывании списка документов", ex);
                MessageBox.Show(ex.Message, "Ошибка при считывании списка документов!", MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning here keeps DocumentList unchanged, so a failed refresh still shows the
                // last successful result.
                return;
            }

            // Rows are sorted by date, then document type, then number, so two documents of the
            // same date and type appear in number order. Each row is a new DocumentRow, so the row
            // objects from before the refresh are not in the new collection.
            DocumentList = new ObservableCollection<DocumentRow>(documents
                .OrderBy(d => d.Date)
                .ThenBy(d => d.DocumentType)
                .ThenBy(d => d.Number)
                .Select(d => new DocumentRow(d)));
        }

        private void OnOpenDocument()
        {
            DocumentRow selected = SelectedDocument;
            if (selected == null)
                return;

            DocumentOpened?.Invoke(this, new DocumentEventArgs(selected.Document));
        }

        private void OnUnarchiveWithClearing()
        {
            try
            {
                // The flag passed here is true, and it is false in OnUnarchiveWithoutClearing.
                // That flag is the only difference between the two handlers.
                ServiceConnection.Client.UnarchiveDocument(SelectedDocument.Document, true);
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка при разархивировании документа", ex);
                MessageBox.Show(ex.Message, "Ошибка при разархивировании документа!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Reloads so the list reflects the document's new state on the server.
            OnRefreshDocumentList();
        }

        private void OnUnarchiveWithoutClearing()
        {
            try
            {
                ServiceConnection.Client.UnarchiveDocument(SelectedDocument.Document, false);
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка при разархивировании документа", ex);
                MessageBox.Show(ex.Message, "Ошибка при разархивировании документа!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            OnRefreshDocumentList();
        }

        private void OnDelete()
        {
            DocumentRow selected = SelectedDocument;
            if (selected == null)
                return;

            try
            {
                // No confirmation is requested here, so the service call is made as soon as the
                // command runs with a row selected.
                ServiceConnection.Client.DeleteDocument(selected.Document);
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка при удалении документа", ex);
                MessageBox.Show(ex.Message, "Ошибка при удалении документа!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            OnRefreshDocumentList();
        }

        private bool CanUnarchiveWithClearing()
        {
            DocumentRow selected = SelectedDocument;
            if (selected == null)
                return false;

            // The null-conditional gives null for a row without a document, which is not equal to
            // Archived, so the command stays disabled.
            return selected.Document?.ArchiveStatus == DocumentArchiveStatus.Archived;
        }

        private bool CanUnarchiveWithoutClearing()
        {
            DocumentRow selected = SelectedDocument;
            if (selected == null)
                return false;

            return selected.Document?.ArchiveStatus == DocumentArchiveStatus.Archived;
        }

        /// <summary>
        /// Carries the chosen document's DTO to DocumentOpened subscribers.
        /// </summary>
        public class DocumentEventArgs : EventArgs
        {
            public DocumentDto Document { get; set; }

            public DocumentEventArgs(DocumentDto document)
            {
                Document = document;
            }
        }
    }
}
