/*
 * Keeps one process-wide WCF client to the dispatcher service. Initialize creates and authorizes
 * it with a host and password that are remembered for later. The Client property reconnects on
 * demand with those stored values whenever the client is missing or not Opened, and throws if that
 * fails. CheckCertificate is passed to the client constructor. It accepts a certificate whose
 * thumbprint was saved in the registry, or one whose simple name matches the host and whose chain
 * validates. Otherwise it asks the user in a dialog owned by Owner.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Windows;
using log4net;
using Microsoft.Win32;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Windows;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util
{
    public static class ServiceConnection
    {
        private static ILog _log;
        private static DispatcherServiceClient _client;
        private static string _host;
        private static string _password;

        public static DispatcherServiceClient Client
        {
            get
            {
                string message;
                // If Initialize has never run, _host and _password are still null and are passed
                // on as null.
                if ((_client == null || _client.State != CommunicationState.Opened) && !Initialize(_host, _password, out message))
                {
                    throw new Exception("Ошибка при переинициализации WCF-клиента: " + message);
                }

                return _client;
            }
        }

        public static Window Owner { get; set; }

        public static string ValidCertificateThumbprint
        {
            // Registry.GetValue returns null when the key is missing, and the as-cast gives null
            // for a non-string value, so in both cases no certificate counts as remembered.
            get { return Registry.GetValue(Consts.RegistryPath, "ValidCertificateThumbprint", null) as string; }
            set { Registry.SetValue(Consts.RegistryPath, "ValidCertificateThumbprint", value); }
        }

        public static string ValidCertificateCommonName
        {
            get { return Registry.GetValue(Consts.RegistryPath, "ValidCertificateCommonName", null) as string; }
            set { Registry.SetValue(Consts.RegistryPath, "ValidCertificateCommonName", value); }
        }

        static ServiceConnection()
        {
            _log = LogManager.GetLogger("ServiceConnection");
        }

        public static bool Initialize(string host, string password, out string message)
        {
            // Any previous client is aborted first, so a failed call ends with no client rather
            // than the old one.
            Deinitialize();
            _host = host;
            _password = password;
            message = null;
            try
            {
                _client = new DispatcherServiceClient(host, null, CheckCertificate);
                _client.Authorize(password);
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка подключения к серверу " + host, ex);
                message = ex.Message;
                // Clears the half-created client so the next Client access starts again from
                // scratch.
                Deinitialize();
                return false;
            }
        }

        public static bool Deinitialize()
        {
            if (_client != null)
            {
                try
                {
                    _client.Abort();
                    _client = null;
                }
                catch (Exception ex)
                {
                    _log.Error("Ошибка при деинициализации WCF-клиента", ex);
                    // If Abort throws, _client keeps its old value and false is returned.
                    return false;
                }
            }

            return true;
        }

        private static bool CheckCertificate(X509Certificate2 certificate)
        {
            string name = certificate.GetNameInfo(X509NameType.SimpleName, false);

            bool valid = false;

            if (certificate.Thumbprint == ValidCertificateThumbprint)
            {
                valid = true;
            }

            // For example, host "srv01" and a certificate named "SRV01" match because the
            // comparison ignores case. The chain is then validated in the machine context, and any
            // exception from that leaves the certificate unaccepted.
            if (!valid && string.Equals(name, _host, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    System.IdentityModel.Selectors.X509CertificateValidator.CreateChainTrustValidator(true, new X509ChainPolicy()).Validate(certificate);
                    valid = true;
                }
                catch { }
            }

            if (!valid)
            {
                CertificateValidationViewModel viewModel = new CertificateValidationViewModel(certificate);
                // ShowDialog returns a nullable bool, and a null result counts as a rejection.
                valid = new CertificateValidationWindow(viewModel) { Owner = Owner }.ShowDialog().GetValueOrDefault();

                if (valid)
                {
                    _log.Info($"Подтвержден сертификат с отпечатком {certificate.Thumbprint} и именем {name}");

                    if (viewModel.SaveCertificate)
                    {
                        _log.Info($"Сохранен сертификат с отпечатком {certificate.Thumbprint} и именем {name}");

                        // Saving the thumbprint lets the first check accept this certificate on
                        // later connections without asking again.
                        ValidCertificateThumbprint = certificate.Thumbprint;
                        ValidCertificateCommonName = name;
                    }
                }
            }

            if (valid)
            {
                // The certificate's simple name is given to the client as the service DNS name
                // whenever the certificate is accepted, whichever check accepted it.
                _client.SetServiceDnsName(name);
            }

            return valid;
        }
    }
}
