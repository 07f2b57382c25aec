using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary
{
    /// <summary>
    /// Клиент сервиса диспетчера. Соединение по https; сертификат сервера проверяет переданный обработчик:
    /// если он отказал, вызов завершается ошибкой.
    /// </summary>
    public class DispatcherServiceClient : ClientBase<IDispatcherService>, IDispatcherService
    {
        /// <summary>
        /// Порт сервиса диспетчера по умолчанию.
        /// </summary>
        public const int DefaultPort = 8701;

        /// <summary>
        /// Путь сервиса диспетчера на сервере.
        /// </summary>
        public const string ServicePath = "Dispatcher";

        /// <summary>
        /// Заголовок, которым каждое сообщение клиента называет его (по нему сервер помнит, что клиент прошёл Authorize:
        /// у https под Mono нет сеанса).
        /// </summary>
        public const string ClientIdHeaderName = "ClientId";
        public const string ClientIdHeaderNamespace = "http://tempuri.org/";

        // Клиенты, ждущие проверки сертификата: ServicePointManager один на процесс
        private static readonly List<DispatcherServiceClient> _clients = new List<DispatcherServiceClient>();

        private readonly Func<X509Certificate2, bool> _validateCertificate;

        static DispatcherServiceClient()
        {
            ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
        }

        /// <param name="host">Имя или адрес сервера.</param>
        /// <param name="port">Порт сервиса диспетчера; null — порт по умолчанию.</param>
        /// <param name="validateCertificate">Проверка сертификата сервера: true — доверять.</param>
        public DispatcherServiceClient(string host, int? port, Func<X509Certificate2, bool> validateCertificate)
            : base(CreateBinding(), new EndpointAddress(GetAddress(host, port)))
        {
            Endpoint.Behaviors.Add(new ClientIdBehavior());
            _validateCertificate = validateCertificate;
            lock (_clients)
            {
                _clients.Add(this);
            }
        }

        public static Uri GetAddress(string host, int? port)
        {
            return new UriBuilder(Uri.UriSchemeHttps, host, port ?? DefaultPort, ServicePath).Uri;
        }

        public static BasicHttpBinding CreateBinding()
        {
            return new BasicHttpBinding(BasicHttpSecurityMode.Transport)
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
            };
        }

        /// <summary>
        /// Задаёт DNS-имя, которым сервер представляется в своём сертификате.
        /// </summary>
        public void SetServiceDnsName(string dnsName)
        {
            Endpoint.Address = new EndpointAddress(Endpoint.Address.Uri, EndpointIdentity.CreateDnsIdentity(dnsName));
        }

        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var request = sender as WebRequest;
            DispatcherServiceClient client = null;
            lock (_clients)
            {
                _clients.RemoveAll(x => x.State == CommunicationState.Closed || x.State == CommunicationState.Faulted);
                client = request != null
                    ? _clients.FindLast(x => Uri.Compare(x.Endpoint.Address.Uri, request.RequestUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
                    : _clients.Count == 1 ? _clients[0] : null;
            }

            // Соединение не клиента диспетчера: обычная проверка
            if (client == null || certificate == null)
                return sslPolicyErrors == SslPolicyErrors.None;

            return client._validateCertificate != null
                && client._validateCertificate(certificate as X509Certificate2 ?? new X509Certificate2(certificate));
        }

        /// <summary>
        /// Добавляет к каждому сообщению клиента заголовок с идентификатором этого клиента.
        /// </summary>
        private class ClientIdBehavior : IEndpointBehavior, IClientMessageInspector
        {
            private readonly string _clientId = Guid.NewGuid().ToString();

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                clientRuntime.MessageInspectors.Add(this);
            }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            {
            }

            public void Validate(ServiceEndpoint endpoint)
            {
            }

            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                request.Headers.Add(MessageHeader.CreateHeader(ClientIdHeaderName, ClientIdHeaderNamespace, _clientId));
                return null;
            }

            public void AfterReceiveReply(ref Message reply, object correlationState)
            {
            }
        }

        #region IDispatcherService

        public void Authorize(string password)
        {
            Channel.Authorize(password);
        }

        public void Noop()
        {
            Channel.Noop();
        }

        public UserDto[] GetUsers()
        {
            return Channel.GetUsers();
        }

        public UserDto GetVirtualDocumentUser(string userLogin)
        {
            return Channel.GetVirtualDocumentUser(userLogin);
        }

        public void UpdateUser(UserDto userDto)
        {
            Channel.UpdateUser(userDto);
        }

        public void SetUserPassword(UserDto userDto, string password)
        {
            Channel.SetUserPassword(userDto, password);
        }

        public DocumentDto[] GetDocumentsInWork()
        {
            return Channel.GetDocumentsInWork();
        }

        public DocumentDto GetVirtualDocument(UserDto userDto)
        {
            return Channel.GetVirtualDocument(userDto);
        }

        public DocumentLineDto[] GetDocumentLines(DocumentDto documentDto)
        {
            return Channel.GetDocumentLines(documentDto);
        }

        public LineAndBarcode[] GetDocumentLinesWithBarcodes(DocumentDto documentDto)
        {
            return Channel.GetDocumentLinesWithBarcodes(documentDto);
        }

        public void UnarchiveDocument(DocumentDto documentDto, bool clear)
        {
            Channel.UnarchiveDocument(documentDto, clear);
        }

        public void DeleteDocument(DocumentDto documentDto)
        {
            Channel.DeleteDocument(documentDto);
        }

        public SynchronizationStatus SynchronizeNomenclature()
        {
            return Channel.SynchronizeNomenclature();
        }

        public void PauseComConnection()
        {
            Channel.PauseComConnection();
        }

        public void ResumeComConnection()
        {
            Channel.ResumeComConnection();
        }

        public WeightMaskDto[] GetWeightMasks()
        {
            return Channel.GetWeightMasks();
        }

        public void AddWeightMask(WeightMaskDto weightMaskDto)
        {
            Channel.AddWeightMask(weightMaskDto);
        }

        public void UpdateWeightMask(WeightMaskDto weightMaskDto)
        {
            Channel.UpdateWeightMask(weightMaskDto);
        }

        public void DeleteWeightMask(WeightMaskDto weightMaskDto)
        {
            Channel.DeleteWeightMask(weightMaskDto);
        }

        #endregion
    }
}
