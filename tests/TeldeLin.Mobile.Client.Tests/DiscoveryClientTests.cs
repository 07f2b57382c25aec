using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using Xunit;

namespace TeldeLin.Mobile.Client.Tests
{
    public class DiscoveryClientTests
    {
        [Fact]
        public void FindsServerAnsweringOnServicePortAndBuildsItsUrl()
        {
            // Port 0 gives a free loopback port, which is the port the client is started with.
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)server.Client.LocalEndPoint).Port;
                // These Settings properties are static and set through reflection. They stay
                // changed for other tests in the same process.
                typeof(Settings).GetProperty("DiscoveryAddress").SetValue(null, "127.0.0.1");
                typeof(Settings).GetProperty("DefaultWebServiceAddress").SetValue(null, "http://127.0.0.1:8765/CitySoftOnline/");

                // Сервер по протоколу DiscoveryServer: на запрос - ответ отправителю
                new Thread(() =>
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        // Any other request ends the thread without a reply. The client then never
                        // finds the server, and WaitOne fails after 10 seconds.
                        if (Encoding.UTF8.GetString(server.Receive(ref from)) != "CitySoftOnline.Discover")
                            return;
                        // The reply is a header line followed by key=value lines, separated by \n.
                        // HostName and DataBaseType must be parsed from it.
                        var reply = Encoding.UTF8.GetBytes("CitySoftOnline.Server\nHostName=sklad-1\nDataBaseType=УТ 11");
                        server.Send(reply, reply.Length, from);
                    }) { IsBackground = true }.Start();

                var found = new ManualResetEvent(false);
                DiscoveryServiceHost host = null;
                using (var client = new DiscoveryClient())
                {
                    client.ServerFound += (sender, e) => { host = e.Host; found.Set(); };
                    client.Start(port, TimeSpan.FromSeconds(1));
                    Assert.True(found.WaitOne(TimeSpan.FromSeconds(10)));
                }

                Assert.Equal("sklad-1", host.HostName);
                Assert.Equal("УТ 11", host.DataBaseType);
                // The address is the endpoint the reply came from: loopback and the server's port.
                Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), host.Address);
                // ConnectionForm: URL и хранимый адрес сервера - из host.Address.Address, порт - из адреса по умолчанию
                Assert.Equal("http://127.0.0.1:8765/CitySoftOnline/", ConnectionManager.GetServerUrl(host.Address.Address.ToString()));
            }
        }
    }
}
