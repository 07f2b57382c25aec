using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace BraroLin.TeldeLin.Server.OneEsInterop.Proxy
{
    /// <summary>
    /// Внешняя обработка 1С, вызываемая через процесс OneEsInteropProxy другой разрядности
    /// </summary>
    public class ProxyClient : IExternalProcessor
    {
        /// <summary>
        /// The proxy's Program reads Address and CreateBinding from here as well, so both processes
        /// always agree on address format and limits.
        /// </summary>
        public static class Consts
        {
            /// <summary>
            /// Адрес прокси; {0} - идентификатор прокси (порт на локальном адресе)
            /// </summary>
            public const string Address = "net.tcp://127.0.0.1:{0}/OneEsInteropProxy";
            public const string ProxyFileName = "OneEsInteropProxy.exe";
            /// <summary>
            /// WaitForProxy polls every 200 ms, so this allows about 150 attempts before it gives
            /// up.
            /// </summary>
            public static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(30);
            /// <summary>
            /// Used as SendTimeout: a single call into 1C may run up to 30 minutes before the
            /// channel fails it.
            /// </summary>
            public static readonly TimeSpan CallTimeout = TimeSpan.FromMinutes(30);
            /// <summary>
            /// Used as ReceiveTimeout, which on a sessionful NetTcp channel is the idle limit. A
            /// long value keeps an unused connection from being dropped.
            /// </summary>
            public static readonly TimeSpan SessionTimeout = TimeSpan.FromDays(20);
        }

        private readonly log4net.ILog _log = log4net.LogManager.GetLogger("OneEsInterop.ProxyClient");
        private Process _process;
        private ChannelFactory<IExternalProcessorService> _factory;
        private IExternalProcessorService _channel;
        private bool _disconnected;
        private readonly object _callLock = new object();

        /// <summary>
        /// Привязка прокси: NetTcp без защиты, только на локальном адресе
        /// </summary>
        public static Binding CreateBinding()
        {
            // The client and the proxy both build their binding with this method. Security is off,
            // and Address binds to loopback only.
            var binding = new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                SendTimeout = Consts.CallTimeout,
                ReceiveTimeout = Consts.SessionTimeout,
            };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = 256;
            return binding;
        }

        public ProxyClient(string progId, bool isApp, string connectionString, string externalProcessorPath, string appVersionMajor, Version appVersion)
        {
            // Port 0 makes the OS choose a free loopback port. The listener is stopped at once,
            // and the number becomes the proxy id and its only argument.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var id = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();

            var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Consts.ProxyFileName);
            _log.DebugFormat("Запуск прокси {0} {1}", fileName, id);
            // The working directory is the proxy's own folder rather than the caller's.
            _process = Process.Start(new ProcessStartInfo(fileName, id) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(fileName) });
            _factory = new ChannelFactory<IExternalProcessorService>(CreateBinding(), new EndpointAddress(string.Format(Consts.Address, id)));
            // This raises the per-operation object graph limit to match what the proxy sets on its
            // side, so large lists can be deserialized.
            foreach (var operation in _factory.Endpoint.Contract.Operations)
            {
                var behavior = operation.Behaviors.Find<System.ServiceModel.Description.DataContractSerializerOperationBehavior>();
                if (behavior != null)
                    behavior.MaxItemsInObjectGraph = int.MaxValue;
            }
            // If this fails, Dispose stops the process, and the original exception still reaches
            // the caller.
            try
            {
                WaitForProxy();
                Call(x => x.Connect(progId, isApp, connectionString, externalProcessorPath, appVersionMajor, appVersion));
            }
            catch
            {
                // прокси без соединения с 1С не нужен
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Ожидание, пока прокси откроет свой адрес
        /// </summary>
        private void WaitForProxy()
        {
            // Each attempt creates a new channel, because a channel that failed to connect is
            // aborted and cannot be reused.
            var started = DateTime.Now;
            while (true)
            {
                try
                {
                    // под Mono канал соединяется уже при создании
                    _channel = _factory.CreateChannel();
                    _channel.Noop();
                    return;
                }
                catch (Exception error) when (error is CommunicationException || error is SocketException)
                {
                    // под Mono отказ в соединении приходит как SocketException
                    ((ICommunicationObject)_channel)?.Abort();
                    // If the process has exited, waiting longer is pointless, so its exit code is
                    // reported at once.
                    if (_process.HasExited)
                        throw new Exception(string.Format("Прокси взаимодействия с 1С завершился с кодом {0}", _process.ExitCode), error);
                    if (DateTime.Now - started > Consts.StartTimeout)
                        throw new Exception("Прокси взаимодействия с 1С не отвечает", error);
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Only faults are translated; communication errors and timeouts pass through unchanged.
        /// The paused check comes first, so that case is never turned into a OneEsException or a
        /// plain Exception.
        /// </summary>
        private T Call<T>(Func<IExternalProcessorService, T> call)
        {
            try
            {
                // Mono путает ответы одновременных вызовов по одному каналу NetTcp: вызовы идут по одному
                lock (_callLock)
                {
                    return call(_channel);
                }
            }
            catch (FaultException<ExceptionFault> fault)
            {
                if (fault.Detail.ExceptionType == typeof(ComConnectionIsPausedException).FullName)
                    throw new ComConnectionIsPausedException(fault.Detail.Message, fault);
                if (fault.Detail.OriginalMessage != null)
                    throw new OneEsException(fault.Detail.Method, fault.Detail.OriginalMessage, fault);
                throw new Exception(fault.Detail.Message, fault);
            }
        }

        private void Call(Action<IExternalProcessorService> call)
        {
            // The returned 0 only lets void calls share the generic path.
            Call(x => { call(x); return 0; });
        }

        /// <summary>
        /// Отключение от 1С; прокси после этого завершается
        /// </summary>
        public void Disconnect()
        {
            // The flag is set before the call, so a Disconnect that fails is not retried when
            // Dispose calls Disconnect again.
            if (_channel != null && !_disconnected)
            {
                _disconnected = true;
                Call(x => x.Disconnect());
            }
        }

        /// <summary>
        /// A second call does nothing, because both _channel and _process are nulled. Any error
        /// while disconnecting or closing falls back to Abort, so the process cleanup below always
        /// runs.
        /// </summary>
        public void Dispose()
        {
            if (_channel != null)
            {
                try
                {
                    Disconnect();
                    ((ICommunicationObject)_channel).Close();
                }
                catch (Exception)
                {
                    ((ICommunicationObject)_channel).Abort();
                }
                _channel = null;
            }
            if (_process != null)
            {
                // The 5000 ms wait gives the proxy time to exit on its own after Disconnect.
                if (!_process.WaitForExit(5000))
                    _process.Kill();
                _process.Dispose();
                _process = null;
            }
        }

        public void Pause() { Call(x => x.Pause()); }
        public void Resume() { Call(x => x.Resume()); }
        public void AddBarcode(string barcode, string nomenclatureRef, string characteristicRef, string packageRef) { Call(x => x.AddBarcode(barcode, nomenclatureRef, characteristicRef, packageRef)); }
        public void DeleteDocIncome(string reference) { Call(x => x.DeleteDocIncome(reference)); }
        public void DeleteDocument(string typeName, string reference) { Call(x => x.DeleteDocument(typeName, reference)); }
        public List<BarcodeRecord> GetBarcodes(string barcode) { return Call(x => x.GetBarcodes(barcode)); }
        public List<BarcodeRecord> GetBarcodesPage(string lastBarcode, int pageSize) { return Call(x => x.GetBarcodesPage(lastBarcode, pageSize)); }
        public List<CharacteristicItem> GetCharacteristics(string nomenclatureRef) { return Call(x => x.GetCharacteristics(nomenclatureRef)); }
        public CharacteristicItem GetCharacteristic(string nomenclatureRef) { return Call(x => x.GetCharacteristic(nomenclatureRef)); }
        public List<CompanyItem> GetCompanies() { return Call(x => x.GetCompanies()); }
        public List<ContractItem> GetContracts(string contractorRef, string companyRef) { return Call(x => x.GetContracts(contractorRef, companyRef)); }
        public List<ContragentGroup> GetContragentGroups(string parentRef) { return Call(x => x.GetContragentGroups(parentRef)); }
        public List<ContragentItem> GetContragents(string groupRef, string partnerRef) { return Call(x => x.GetContragents(groupRef, partnerRef)); }
        public List<DocumentRow> GetDocumentLines(string synonym, string typeName, string tableName, string reference) { return Call(x => x.GetDocumentLines(synonym, typeName, tableName, reference)); }
        public List<DocumentItem> GetDocuments(string typeName, DateTime beginDate, DateTime endDate) { return Call(x => x.GetDocuments(typeName, beginDate, endDate)); }
        public List<DocTypeItem> GetDocumentTypes(string userLogin) { return Call(x => x.GetDocumentTypes(userLogin)); }
        public List<EGAISCompanyItem> GetEgaisCompanies() { return Call(x => x.GetEgaisCompanies()); }
        public NomenclatureItem GetExciseMarkNomenclature(string mark) { return Call(x => x.GetExciseMarkNomenclature(mark)); }
        public List<NomenclatureGroup> GetNomenclatureGroups(string parentRef) { return Call(x => x.GetNomenclatureGroups(parentRef)); }
        public PriceItem GetNomenclaturePrice(DateTime? priceDate, string priceKindRef, string nomenclatureRef, string characteristicRef) { return Call(x => x.GetNomenclaturePrice(priceDate, priceKindRef, nomenclatureRef, characteristicRef)); }
        public List<NomenclatureItem> GetNomenclatures(string groupRef) { return Call(x => x.GetNomenclatures(groupRef)); }
        public byte[] GetNomenclaturePicture(string nomenclatureRef) { return Call(x => x.GetNomenclaturePicture(nomenclatureRef)); }
        public List<PackageItem> GetPackages(string nomenclatureRef) { return Call(x => x.GetPackages(nomenclatureRef)); }
        public List<PartnerItem> GetPartners() { return Call(x => x.GetPartners()); }
        public List<PriceKindItem> GetPriceKinds() { return Call(x => x.GetPriceKinds()); }
        public List<ShopItem> GetShops() { return Call(x => x.GetShops()); }
        public List<StorageItem> GetStorages(string companyRef, string shopRef) { return Call(x => x.GetStorages(companyRef, shopRef)); }
        public List<UserItem> GetUsers() { return Call(x => x.GetUsers()); }
        public void LockDocument(string typeName, string reference, string version) { Call(x => x.LockDocument(typeName, reference, version)); }
        public void UnlockDocument(string typeName, string reference) { Call(x => x.UnlockDocument(typeName, reference)); }
        public DocIncomeHeader WriteDocIncome(DocIncomeHeader header) { return Call(x => x.WriteDocIncome(header)); }
        public void WriteDocumentLines(string synonym, string typeName, string tableName, string reference, DocumentRow[] resultLines) { Call(x => x.WriteDocumentLines(synonym, typeName, tableName, reference, resultLines)); }
        public DocumentItem WriteNewDocument(string typeName) { return Call(x => x.WriteNewDocument(typeName)); }
        public List<ExtraInfoItem> GetExtraInfo(string nomenclatureRef) { return Call(x => x.GetExtraInfo(nomenclatureRef)); }
        public List<WeightMaskItem> GetWeightMasks() { return Call(x => x.GetWeightMasks()); }
        public List<WeightCodeItem> GetWeightGoodsCodeList() { return Call(x => x.GetWeightGoodsCodeList()); }
    }
}
