using System.IO;
using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using Xunit;

namespace CitySoftOnlineServer.Tests
{
    public class ServerStartTests : IClassFixture<ServerFixture>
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
                factory.Close();
            }
        }
    }
}
