/*
 * Window that builds its XAML-defined content and binds it to the certificate validation view
 * model passed in.
 */
using System.Windows;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Windows
{
	public partial class CertificateValidationWindow
	{
		public CertificateValidationWindow(CertificateValidationViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
		}
	}
}
