using System.Windows;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Windows
{
    /// <summary>
    /// Строки документа с отбором по расхождениям.
    /// </summary>
    internal partial class DocumentWindow : Window
    {
        /// <summary>
        /// The view model becomes the binding source. This constructor does not call Initialize on
        /// it.
        /// </summary>
        public DocumentWindow(DocumentViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
