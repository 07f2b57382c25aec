/*
 * Shows a modal WPF dialog that asks the user whether to accept a server certificate.
 * Global.CheckCertificate creates it with the certificate, calls ShowDialog, and reads the result
 * and SaveCertificate. The subject and issuer are copied into dependency properties for display,
 * and three commands drive the buttons. Yes and No set DialogResult, which becomes the value
 * ShowDialog returns. The show command opens the system certificate viewer over this window. The
 * window is its own DataContext, so the XAML binds straight to its properties and commands.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Interop;
using log4net;

namespace BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI
{
	/// <summary>
	/// Interaction logic for CertificateValidationWindow.xaml
	/// </summary>
	public partial class CertificateValidationWindow
	{
		private readonly ILog _log;
		private readonly X509Certificate2 _certificate;

		public string Subject
		{
			get { return (string)GetValue(SubjectProperty); }
			set { SetValue(SubjectProperty, value); }
		}

		public string Issuer
		{
			get { return (string)GetValue(IssuerProperty); }
			set { SetValue(IssuerProperty, value); }
		}

		public bool SaveCertificate
		{
			get { return (bool)GetValue(SaveCertificateProperty); }
			set { SetValue(SaveCertificateProperty, value); }
		}

		public DelegateCommand ShowCertificateCommand { get; private set; }
		public DelegateCommand YesCommand { get; private set; }
		public DelegateCommand NoCommand { get; private set; }

		/// <summary>
		/// Registered as dependency properties so that bound controls see changes; SaveCertificate
		/// starts false, so the certificate is stored only if the user turns it on.
		/// </summary>
		public static readonly DependencyProperty SubjectProperty = DependencyProperty.Register("Subject", typeof(string), typeof(CertificateValidationWindow), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty IssuerProperty = DependencyProperty.Register("Issuer", typeof(string), typeof(CertificateValidationWindow), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty SaveCertificateProperty = DependencyProperty.Register("SaveCertificate", typeof(bool), typeof(CertificateValidationWindow), new PropertyMetadata(false));

		public CertificateValidationWindow(X509Certificate2 certificate)
		{
			// The commands are created before InitializeComponent, and DataContext is set last, so
			// the bindings resolve against a fully filled object.
			ShowCertificateCommand = new DelegateCommand(OnShowCertificate);
			YesCommand = new DelegateCommand(OnYes);
			NoCommand = new DelegateCommand(OnNo);

			InitializeComponent();
			_log = LogManager.GetLogger("CertificateValidationViewModel");

			_certificate = certificate;

			Subject = _certificate.Subject;
			Issuer = _certificate.Issuer;

			DataContext = this;
		}

		private void OnShowCertificate()
		{
			// The window's native handle makes the certificate viewer a child of this dialog
			// rather than a separate top-level window.
			var hwnd = new WindowInteropHelper(this).Handle;
			X509Certificate2UI.DisplayCertificate(_certificate, hwnd);
		}

		private void OnYes()
		{
			// True makes ShowDialog return true, so CheckCertificate logs the acceptance and may
			// save the certificate.
			DialogResult = true;
			Close();
		}

		private void OnNo()
		{
			// False makes ShowDialog return false, so CheckCertificate rejects the certificate
			// unless an earlier check accepted it.
			DialogResult = false;
			Close();
		}
	}
}
