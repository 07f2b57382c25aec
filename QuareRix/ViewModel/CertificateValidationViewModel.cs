/*
 * Shows a certificate's subject and issuer through WPF bindings, and offers a command that opens
 * the standard Windows certificate dialog. The constructor copies both strings from the
 * certificate once and wraps OnShowCertificate in the command. The command's parameter is the
 * owner window, whose native handle becomes the dialog's parent. Being a DependencyObject, the
 * view model must be created and used on its owning thread.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Interop;
using log4net;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel
{
	public class CertificateValidationViewModel: DependencyObject
	{
		#region Свойства

		/// <summary>
		/// Registered with an empty-string default, so bindings show blank text instead of null
		/// before the constructor assigns the value.
		/// </summary>
		public static readonly DependencyProperty SubjectProperty =
			DependencyProperty.Register("Subject", typeof(string), typeof(CertificateValidationViewModel), new PropertyMetadata(string.Empty));

		public string Subject
		{
			get { return (string)GetValue(SubjectProperty); }
			set { SetValue(SubjectProperty, value); }
		}

		public static readonly DependencyProperty IssuerProperty =
			DependencyProperty.Register("Issuer", typeof(string), typeof(CertificateValidationViewModel), new PropertyMetadata(string.Empty));

		public string Issuer
		{
			get { return (string)GetValue(IssuerProperty); }
			set { SetValue(IssuerProperty, value); }
		}

		/// <summary>
		/// Defaults to false, so the option stays off until a bound control sets it.
		/// </summary>
		public static readonly DependencyProperty SaveCertificateProperty =
			DependencyProperty.Register("SaveCertificate", typeof(bool), typeof(CertificateValidationViewModel), new PropertyMetadata(false));

		public bool SaveCertificate
		{
			get { return (bool)GetValue(SaveCertificateProperty); }
			set { SetValue(SaveCertificateProperty, value); }
		}

		public static readonly DependencyProperty ShowCertificateCommandProperty =
			DependencyProperty.Register("ShowCertificateCommand", typeof(DelegateCommand<Window>), typeof(CertificateValidationViewModel), new PropertyMetadata(null));

		public DelegateCommand<Window> ShowCertificateCommand
		{
			get { return (DelegateCommand<Window>)GetValue(ShowCertificateCommandProperty); }
			set { SetValue(ShowCertificateCommandProperty, value); }
		}

		#endregion

		#region Поля и конструкторы

		private readonly ILog _log;
		private readonly X509Certificate2 _certificate;

		/// <summary>
		/// The certificate must not be null, because its Subject is read at once and would throw a
		/// NullReferenceException.
		/// </summary>
		public CertificateValidationViewModel(X509Certificate2 certificate)
		{
			_log = LogManager.GetLogger("CertificateValidationViewModel");

			_certificate = certificate;
			Subject = _certificate.Subject;
			Issuer = _certificate.Issuer;

			ShowCertificateCommand = new DelegateCommand<Window>(OnShowCertificate, null);
		}

		#endregion

		#region Обработчики событий

		private void OnShowCertificate(Window owner)
		{
			// Handle is IntPtr.Zero when the owner has no native window yet, for example before it
			// has been shown.
			var ownerHandle = new WindowInteropHelper(owner).Handle;
			X509Certificate2UI.DisplayCertificate(_certificate, ownerHandle);
		}

		#endregion
	}
}
