using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using Xunit;

namespace CitySoftOnlineServer.Tests
{
    [Collection("Server")]
    public class ServerStartTests
    {
        private readonly ServerFixture _server;

        public ServerStartTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void TerminalServiceAnswersOverItsEndpoint()
        {
            var factory = new ChannelFactory<IIxbeNiaOnlineService>(new BasicHttpBinding(), "http://127.0.0.1:8765/CitySoftOnline/");
            var service = factory.CreateChannel();
            try
            {
                service.Noop();
                var info = service.GetServerInfo();
                Assert.Equal(System.Net.Dns.GetHostName(), info.HostName);
                Assert.Equal("Заменитель 1С (файл данных XML)", info.InfoBaseType);
                Assert.True(File.Exists(Path.Combine("Data", "CitySoftOnline.db")));
            }
            finally
            {
                ((ICommunicationObject)service).Abort();
                // The channel is aborted before the factory closes, so a channel the server has
                // faulted cannot throw from this block and hide a failed assertion.
                factory.Close();
            }
        }

        [Fact]
        public void DiscoveryAnswersTheAskingAddressWithHostAndDatabaseType()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // Without a timeout, a server that never answers would leave Receive blocked and
                // hang the run; with it, Receive throws after 5 seconds.
                udp.Client.ReceiveTimeout = 5000;
                var request = Encoding.UTF8.GetBytes("CitySoftOnline.Discover");
                udp.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, 8765));

                var from = new IPEndPoint(IPAddress.Any, 0);
                var reply = Encoding.UTF8.GetString(udp.Receive(ref from)).Split('\n');

                // The reply must come from the discovery port itself and be sent back to the
                // address that asked.
                Assert.Equal(8765, from.Port);
                Assert.Equal(new[] { "CitySoftOnline.Server", "HostName=" + Dns.GetHostName(), "DataBaseType=Заменитель 1С (файл данных XML)" }, reply);
            }
        }
    }
}
