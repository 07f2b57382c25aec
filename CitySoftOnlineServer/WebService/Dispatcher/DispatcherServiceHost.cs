using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.RecurrentOperations;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Dispatcher
{
    /// <summary>
    /// Хост веб-сервиса диспетчера (https, адреса и привязка — в файле конфигурации программы).
    /// Экземпляры <see cref="DispatcherService"/> берут из хоста модель, обработку 1С и периодические операции.
    /// </summary>
    internal class DispatcherServiceHost : ServiceHost
    {
        /// <summary>
        /// Service instances read these four objects through the host. They are set only here and
        /// never replaced.
        /// </summary>
        public DispatcherServiceHost(OnlineModel model, IExternalProcessor processor,
            RecurrentOperationManager recurrentOperationManager, SynchronizeDataOperation synchronizeDataOperation)
            : base(typeof(DispatcherService))
        {
            Model = model;
            ExternalProcessor = processor;
            RecurrentOperationManager = recurrentOperationManager;
            SynchronizeDataOperation = synchronizeDataOperation;

            // Mono берёт из атрибутов класса сервиса только ServiceBehaviorAttribute: прочие поведения сервиса (проверка авторизации) добавляются здесь
            foreach (IServiceBehavior behavior in typeof(DispatcherService).GetCustomAttributes(typeof(IServiceBehavior), true))
            {
                // Description.Behaviors is keyed by type and rejects a second behavior of the same
                // type, so a type that is already present (as on .NET, where the attributes are
                // read) is not added again.
                if (!Description.Behaviors.Contains(behavior.GetType()))
                {
                    Description.Behaviors.Add(behavior);
                }
            }
        }

        public OnlineModel Model { get; private set; }
        public IExternalProcessor ExternalProcessor { get; private set; }
        public RecurrentOperationManager RecurrentOperationManager { get; private set; }
        public SynchronizeDataOperation SynchronizeDataOperation { get; private set; }

        /// <summary>
        /// Mono: ServiceHost.Open оставляет в потоке окружающую транзакцию, с которой в этом потоке не работает база данных.
        /// </summary>
        protected override void OnOpened()
        {
            base.OnOpened();
            // Cleared after base.OnOpened, so the opening thread no longer carries the transaction
            // when control returns to the caller.
            System.Transactions.Transaction.Current = null;
        }

        /// <summary>
        /// HttpListener в Mono берёт сертификат https не из хранилища, а из файлов &lt;порт&gt;.cer и &lt;порт&gt;.pvk
        /// в ApplicationData/.mono/httplistener: записывает туда сертификат сервера.
        /// </summary>
        protected override void OnOpening()
        {
            base.OnOpening();

            var certificate = Credentials.ServiceCertificate.Certificate;
            // There is nothing to write without a service certificate, or when not running on
            // Mono. The Mono.Runtime type exists only on Mono.
            if (certificate == null || Type.GetType("Mono.Runtime") == null)
            {
                return;
            }

            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            Directory.CreateDirectory(dir);
            // One .cer/.pvk pair is written per https base address, named by port. Two addresses
            // on the same port rewrite the same files.
            foreach (var address in BaseAddresses)
            {
                if (address.Scheme != Uri.UriSchemeHttps)
                {
                    continue;
                }

                File.WriteAllBytes(Path.Combine(dir, address.Port + ".cer"), certificate.Export(X509ContentType.Cert));
                // Only an RSA key held by RSACryptoServiceProvider fits this cast. Any other key
                // type throws here and aborts opening. The exported blob includes the private
                // part.
                byte[] blob = ((RSACryptoServiceProvider)certificate.PrivateKey).ExportCspBlob(true);
                using (var writer = new BinaryWriter(File.Create(Path.Combine(dir, address.Port + ".pvk"))))
                {
                    // Заголовок PVK без шифрования
                    writer.Write(0xb0b5f11eu);
                    // After the magic: reserved 0, key type 1, encryption flag 0 and salt length
                    // 0. Then come the blob length and the blob itself.
                    writer.Write(0u);
                    writer.Write(1u);
                    writer.Write(0u);
                    writer.Write(0u);
                    writer.Write((uint)blob.Length);
                    writer.Write(blob);
                }
            }
        }
    }
}
