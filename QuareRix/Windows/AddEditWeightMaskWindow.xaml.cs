/*
 * Code-behind for a dialog that edits a weight mask through the view model it receives. The
 * constructor binds the view model and subscribes to its close request. It also fills the rich
 * text box with RTF help text taken from resources. The close handler turns the request into the
 * DialogResult. A drag handler resizes the sizable panel.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using log4net;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Properties;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Windows
{
    /// <summary>
    /// Interaction logic for AddEditWeightMaskWindow.xaml
    /// </summary>
    public partial class AddEditWeightMaskWindow : Window
	{
	    private readonly ILog _log = LogManager.GetLogger("AddEditWeightMaskWindow");

		public AddEditWeightMaskWindow(AddEditWeightMaskViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
			viewModel.CloseView += OnClose;
            // A failure to load the help text is only logged, so the dialog still opens with an
            // empty help box.
            try
            {
                var textRange = new TextRange(this.InfoRtb.Document.ContentStart, this.InfoRtb.Document.ContentEnd);
                // ASCII encoding turns each non-ASCII character of the resource into '?', so the
                // RTF must keep such characters escaped.
                using (var memoryStream = new MemoryStream(Encoding.ASCII.GetBytes(Properties.Resources.WeightMaskRules)))
                {
                    textRange.Load(memoryStream, DataFormats.Rtf);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка при чтении/отображении подсказки (правила составления весовых масок)", ex);
            }
		}

		private void OnClose(object sender, AddEditWeightMaskViewModel.WindowsEventArgs e)
		{
			// Setting DialogResult closes the window, and this works only when the window was
			// opened with ShowDialog.
			this.DialogResult = e.DialogResult;
		}

	    private void OnResizeThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
	    {
            // Example: a width of 300 dragged by -120 gives 180, which is below a MinWidth of 250,
            // so the width becomes 250.
            double yAdjustment = this.SizableContent.ActualWidth + e.HorizontalChange;
	        yAdjustment = (yAdjustment > this.SizableContent.MinWidth) ? yAdjustment : this.SizableContent.MinWidth;
	        this.SizableContent.Width = yAdjustment;
	    }

	}
}
