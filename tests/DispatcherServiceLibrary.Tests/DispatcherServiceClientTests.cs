using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;
using Xunit;

namespace DispatcherServiceLibrary.Tests
{
    public class DispatcherServiceClientTests
    {
        [Fact]
        public void CallGoesThroughOnlyWhenTheCallbackAcceptsTheServerCertificate()
        {
            // https-сервер с самоподписанным сертификатом: HttpListener Mono берёт его из ApplicationData/.mono/httplistener/<порт>.cer/.pvk
            int port;
            // Port 0 lets the system pick a free port. The port is released at once so that
            // HttpListener can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            Directory.CreateDirectory(dir);
            var cer = Path.Combine(dir, port + ".cer");
            var pvk = Path.Combine(dir, port + ".pvk");
            // makecert writes a self-signed certificate (-r) and its private key under the names
            // HttpListener looks for on this port.
            Process.Start(new ProcessStartInfo("makecert", $"-r -n \"CN=dispatcher-test\" -sv \"{pvk}\" \"{cer}\"") { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
            var serverCertificate = new X509Certificate2(cer);

            var listener = new HttpListener();
            listener.Prefixes.Add($"https://127.0.0.1:{port}/{DispatcherServiceClient.ServicePath}/");
            listener.Start();
            // The stub answers every request with the same empty Noop reply, whatever the request
            // contains.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    var answer = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><NoopResponse xmlns=\"http://tempuri.org/\"/></s:Body></s:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            });
            try
            {
                string seen = null;
                var refusing = new DispatcherServiceClient("127.0.0.1", port, c => { seen = c.Thumbprint; return false; });
                var error = Record.Exception(() => refusing.Noop());
                // Depending on the stack, a refused certificate surfaces either as a
                // CommunicationException or as a WebException with TrustFailure. The message shows
                // the actual error.
                Assert.True(error is CommunicationException || (error as WebException)?.Status == WebExceptionStatus.TrustFailure, error?.ToString());
                // The callback must have been given the server's own certificate.
                Assert.Equal(serverCertificate.Thumbprint, seen);
                refusing.Abort();

                var accepting = new DispatcherServiceClient("127.0.0.1", port, c => c.Thumbprint == serverCertificate.Thumbprint);
                accepting.Noop();
                accepting.Close();
            }
            finally
            {
                listener.Close();
                // The certificate files are kept per port and are removed so that no pair is left
                // behind.
                File.Delete(cer);
                File.Delete(pvk);
            }
        }
    }
}
