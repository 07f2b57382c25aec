using System;
using System.Windows;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Windows;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix
{
    /// <summary>
    /// Главное окно: подключение к серверу, документы в работе и весовые маски.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly DocumentListViewModel _documentListViewModel;
        private readonly WeightMaskListViewModel _weightMaskListViewModel;

        public MainWindow()
        {
            InitializeComponent();
            // Set before any connection, so a certificate prompt raised by ServiceConnection has
            // this window as its owner.
            ServiceConnection.Owner = this;

            _documentListViewModel = new DocumentListViewModel();
            _documentListViewModel.DocumentOpened += OnDocumentOpened;
            DocumentsTab.DataContext = _documentListViewModel;

            _weightMaskListViewModel = new WeightMaskListViewModel(this);
            WeightMasksTab.DataContext = _weightMaskListViewModel;

            Loaded += OnLoaded;
            Closed += OnClosed;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A login dialog closed with false or null closes the main window. The view models
            // load only after a successful login, because their Initialize calls the server.
            if (new LoginWindow { Owner = this }.ShowDialog() != true)
            {
                Close();
                return;
            }

            _documentListViewModel.Initialize();
            _weightMaskListViewModel.Initialize();
        }

        private void OnDocumentOpened(object sender, DocumentListViewModel.DocumentEventArgs e)
        {
            var viewModel = new DocumentViewModel(e.Document);
            try
            {
                // The document rows are read before any window is shown. On failure the error is
                // reported and no window opens.
                viewModel.Initialize();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка при считывании списка строк документа " + e.Document.Number + "!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            new DocumentWindow(viewModel) { Owner = this }.Show();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            _documentListViewModel.Deinitialize();
            _weightMaskListViewModel.Deinitialize();
            // The shared client is torn down last, after both view models.
            ServiceConnection.Deinitialize();
        }
    }
}
