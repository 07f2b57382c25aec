using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace DispatcherTestServer
{
    // Сервис диспетчера для тестов: отдаёт данные, заданные тестом, и запоминает удалённые документы.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class TestDispatcherService : IDispatcherService
    {
        /// <summary>
        /// Empty arrays by default, so a test that sets nothing gets empty lists back rather than
        /// null.
        /// </summary>
        public DocumentDto[] Documents = new DocumentDto[0];
        public UserDto User;
        public DocumentDto VirtualDocument;
        public LineAndBarcode[] Lines = new LineAndBarcode[0];
        /// <summary>
        /// Ids in call order. With InstanceContextMode.Single every call goes to the instance the
        /// test created, so the test can read this list directly.
        /// </summary>
        public readonly List<Guid> Deleted = new List<Guid>();

        public void Authorize(string password) { }
        public void Noop() { }
        public UserDto[] GetUsers() { return new[] { User }; }
        public UserDto GetVirtualDocumentUser(string userLogin) { return User; }
        public void UpdateUser(UserDto userDto) { throw new NotSupportedException(); }
        public void SetUserPassword(UserDto userDto, string password) { throw new NotSupportedException(); }
        public DocumentDto[] GetDocumentsInWork() { return Documents; }
        public DocumentDto GetVirtualDocument(UserDto userDto) { return VirtualDocument; }
        public DocumentLineDto[] GetDocumentLines(DocumentDto documentDto) { throw new NotSupportedException(); }
        public LineAndBarcode[] GetDocumentLinesWithBarcodes(DocumentDto documentDto) { return Lines; }
        public void UnarchiveDocument(DocumentDto documentDto, bool clear) { throw new NotSupportedException(); }
        public void DeleteDocument(DocumentDto documentDto) { Deleted.Add(documentDto.Id); }
        public SynchronizationStatus SynchronizeNomenclature() { throw new NotSupportedException(); }
        public void PauseComConnection() { throw new NotSupportedException(); }
        public void ResumeComConnection() { throw new NotSupportedException(); }
        public WeightMaskDto[] GetWeightMasks() { throw new NotSupportedException(); }
        public void AddWeightMask(WeightMaskDto weightMaskDto) { throw new NotSupportedException(); }
        public void UpdateWeightMask(WeightMaskDto weightMaskDto) { throw new NotSupportedException(); }
        public void DeleteWeightMask(WeightMaskDto weightMaskDto) { throw new NotSupportedException(); }
    }

    // https-сервер диспетчера на 127.0.0.1 с самоподписанным сертификатом: HttpListener Mono берёт его
    // из ApplicationData/.mono/httplistener/<порт>.cer/.pvk (см. WCF.md).
    internal sealed class TestDispatcherServer : IDisposable
    {
        private readonly ServiceHost _host;
        private readonly string _cer;
        private readonly string _pvk;
        private readonly X509Certificate2 _certificate;
        private readonly int _port;

        public TestDispatcherServer(TestDispatcherService service)
        {
            // Port 0 lets the system choose a free loopback port. The probe is stopped at once so
            // the service host can bind the same port further down.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            Directory.CreateDirectory(dir);
            // The files are named after the port because Mono's HttpListener looks for the
            // certificate of each port under this name.
            _cer = Path.Combine(dir, _port + ".cer");
            _pvk = Path.Combine(dir, _port + ".pvk");
            // -r makes the certificate self-signed and -sv writes its private key. WaitForExit is
            // needed because the .cer is loaded on the next line and both files must exist before
            // the host opens the port.
            Process.Start(new ProcessStartInfo("makecert", $"-r -n \"CN=dispatcher-test\" -sv \"{_pvk}\" \"{_cer}\"") { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
            _certificate = new X509Certificate2(_cer);

            _host = new ServiceHost(service);
            _host.AddServiceEndpoint(typeof(IDispatcherService), DispatcherServiceClient.CreateBinding(), DispatcherServiceClient.GetAddress("127.0.0.1", _port));
            _host.Open();
        }

        // Клиент, доверяющий сертификату этого сервера
        public DispatcherServiceClient CreateClient()
        {
            // Only this server's certificate is accepted: the thumbprint must equal that of the
            // file generated for this port.
            return new DispatcherServiceClient("127.0.0.1", _port, c => c.Thumbprint == _certificate.Thumbprint);
        }

        public void Dispose()
        {
            // The host is closed before its certificate files are deleted. Without the deletes,
            // the files for each random port would stay in ApplicationData.
            _host.Close();
            File.Delete(_cer);
            File.Delete(_pvk);
        }
    }
}
