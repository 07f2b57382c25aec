using System.IO;
using System.Reflection;
using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.WindowsService;
using BraroLin.TeldeLin.Server.OneEsInterop;
using BraroLin.TeldeLin.Server.OneEsInterop.Proxy;
using Xunit;

namespace CitySoftOnlineServer.Tests
{
    /// <summary>
    /// Сервер с 32-битным мостом к 1С (is64="false" в Server.config): 1С вызывается через процесс OneEsInteropProxy.
    /// </summary>
    public class OneEsBridgeTests
    {
        [Fact]
        public void TerminalWriteThroughTheBridgeServerSurvivesRestart()
        {
            // The original text is kept so the finally block can restore it, because later
            // fixtures read the same Server.config.
            var original = File.ReadAllText("Server.config");
            // The switch is written before the fixture starts the server, so the server starts
            // with the 32-bit setting.
            File.WriteAllText("Server.config", original.Replace("is64=\"true\"", "is64=\"false\""));
            var factory = new ChannelFactory<IIxbeNiaOnlineService>(new BasicHttpBinding(), "http://127.0.0.1:8765/CitySoftOnline/");
            try
            {
                using (var server = new ServerFixture())
                {
                    // With is64="false" the processor is a ProxyClient: 1С runs in the separate
                    // OneEsInteropProxy process.
                    Assert.IsType<ProxyClient>(Field<IExternalProcessor>(server, "_processor"));
                    var model = Field<OnlineModel>(server, "_model");
                    using (var writer = model.EnterWriteLock())
                    {
                        var user = model.GetUser(writer, "Кладовщик");
                        model.UpdateUser(writer, user, true);
                        model.SetUserPassword(writer, user, "1");
                    }
                    var terminal = factory.CreateChannel();
                    var session = terminal.Authorize("bridge", "Кладовщик", "1", null, "1.4.36.1052").SessionId;
                    var document = terminal.CreateAndStartDocument(session, new VirtualDocumentHeaderDto());

                    // The fixture deleted Data beforehand, so stopping must have left exactly one
                    // backup file.
                    server.Service.DoStop();
                    Assert.Single(Directory.GetFiles("Data/Backup"));
                    server.Service.DoStart();

                    // The current document returned after the restart must be the one created
                    // before the stop.
                    Assert.Equal(document.Id, terminal.Authorize("bridge", "Кладовщик", "1", null, "1.4.36.1052").CurrentDocument.Id);
                }
            }
            finally
            {
                // Abort never throws, even on a faulted factory, so the config is always restored.
                factory.Abort();
                File.WriteAllText("Server.config", original);
            }
        }

        private static T Field<T>(ServerFixture server, string name)
        {
            // The field is read by name. If the field is renamed, GetField returns null and this
            // throws NullReferenceException.
            return (T)typeof(CitySoftOnlineWindowsService).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server.Service);
        }
    }
}
