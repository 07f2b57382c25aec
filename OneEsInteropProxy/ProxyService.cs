/*
 * Serves IExternalProcessorService by passing each call to one IExternalProcessor that Connect
 * creates through ExternalProcessorFactory. WCF gives each client session its own instance, so a
 * session's processor is kept in that instance's field. Connect must come before the data calls,
 * and Disconnect releases the processor and stops the whole proxy process. Exceptions from the
 * processor reach the caller as ExceptionFault faults through the ErrorBehavior attribute.
 */
using BraroLin.TeldeLin.Server.OneEsInterop;
using BraroLin.TeldeLin.Server.OneEsInterop.Factory;
using BraroLin.TeldeLin.Server.OneEsInterop.Proxy;
using BraroLin.TeldeLin.Server.OneEsInteropProxy.ErrorHandling;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Windows.Forms;
namespace BraroLin.TeldeLin.Server.OneEsInteropProxy
{
    /// <summary>
    /// PerSession ties _processor to one client session; calls from another session see a
    /// different, unconnected instance.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    [ErrorBehavior(typeof(ErrorHandler))]
    internal class ProxyService : IExternalProcessorService
    {
        /// <summary>
        /// Null until Connect runs; every forwarding method below dereferences it without a check.
        /// </summary>
        private IExternalProcessor _processor;
        private log4net.ILog _log = log4net.LogManager.GetLogger("OneEsInteropProxy.ProxyService");
        public ProxyService() { }
        /// <summary>
        /// Disposes the processor when the instance is collected; the as-cast gives null when
        /// Connect never ran, so nothing is disposed then.
        /// </summary>
        ~ProxyService() { (_processor as IDisposable)?.Dispose(); }

        /// <summary>
        /// Uses no processor, so it works before Connect and only shows that the proxy answers.
        /// </summary>
        public void Noop() { _log.Debug("Noop"); }
        /// <summary>
        /// Passes every argument to the factory unchanged and fixes the fifth factory argument to
        /// false.
        /// </summary>
        public void Connect(
            string progId,
            bool isApp,
            string connectionString,
            string externalProcessorPath,
            string appVersionMajor,
            Version appVersion)
        {
            _log.Debug(">>> Connect");
            _processor = ExternalProcessorFactory.Create(
                progId,
                isApp,
                connectionString,
                externalProcessorPath,
                false,
                appVersionMajor,
                appVersion);
            _log.Debug("<<< Connect");
        }
        /// <summary>
        /// Exits the message loop in Program.Main even when no processor exists, so after this call
        /// the host closes and the process ends for every session.
        /// </summary>
        public void Disconnect()
        {
            _log.Debug(">>> Disconnect");
            if (_processor != null)
            {
                _processor.Disconnect();
                _log.Debug("Disconnect: соединение отключено.");
                _processor.Dispose();
            }
            // Exit only posts the quit request, so the closing log line below is still written and
            // the reply is still sent.
            Application.Exit();
            _log.Debug("<<< Disconnect");
        }
        /// <summary>
        /// Before Connect this and every forwarding call below throw NullReferenceException, which
        /// the error handler returns as an ExceptionFault.
        /// </summary>
        public void Pause() { _log.Debug("Pause"); _processor.Pause(); }
        public void Resume() { _log.Debug("Resume"); _processor.Resume(); }
        /// <summary>
        /// From here on each method passes its arguments to the processor method of the same name
        /// and returns its result unchanged.
        /// </summary>
        public void AddBarcode(string barcode, string nomenclatureRef, string characteristicRef, string packageRef) { _processor.AddBarcode(barcode, nomenclatureRef, characteristicRef, packageRef); }
        public void DeleteDocIncome(string reference) { _processor.DeleteDocIncome(reference); }
        public void DeleteDocument(string typeName, string reference) { _processor.DeleteDocument(typeName, reference); }
        public List<BarcodeRecord> GetBarcodes(string barcode) { return _processor.GetBarcodes(barcode); }
        /// <summary>
        /// The paging arguments are passed through as given; the proxy neither checks pageSize nor
        /// keeps a cursor between calls.
        /// </summary>
        public List<BarcodeRecord> GetBarcodesPage(string lastBarcode, int pageSize) { return _processor.GetBarcodesPage(lastBarcode, pageSize); }
        public List<CharacteristicItem> GetCharacteristics(string nomenclatureRef) { return _processor.GetCharacteristics(nomenclatureRef); }
        public CharacteristicItem GetCharacteristic(string nomenclatureRef) { return _processor.GetCharacteristic(nomenclatureRef); }
        public List<CompanyItem> GetCompanies() { return _processor.GetCompanies(); }
        public List<ContractItem> GetContracts(string contractorRef, string companyRef) { return _processor.GetContracts(contractorRef, companyRef); }
        public List<ContragentGroup> GetContragentGroups(string parentRef) { return _processor.GetContragentGroups(parentRef); }
        public List<ContragentItem> GetContragents(string groupRef, string partnerRef) { return _processor.GetContragents(groupRef, partnerRef); }
        public List<DocumentRow> GetDocumentLines(string synonym, string typeName, string tableName, string reference) { return _processor.GetDocumentLines(synonym, typeName, tableName, reference); }
        public List<DocumentItem> GetDocuments(string typeName, DateTime beginDate, DateTime endDate) { return _processor.GetDocuments(typeName, beginDate, endDate); }
        public List<DocTypeItem> GetDocumentTypes(string userLogin) { return _processor.GetDocumentTypes(userLogin); }
        public List<EGAISCompanyItem> GetEgaisCompanies() { return _processor.GetEgaisCompanies(); }
        public NomenclatureItem GetExciseMarkNomenclature(string mark) { return _processor.GetExciseMarkNomenclature(mark); }
        public List<NomenclatureGroup> GetNomenclatureGroups(string parentRef) { return _processor.GetNomenclatureGroups(parentRef); }
        /// <summary>
        /// A null priceDate is passed on as null; what it means is left to the processor.
        /// </summary>
        public PriceItem GetNomenclaturePrice(DateTime? priceDate, string priceKindRef, string nomenclatureRef, string characteristicRef) { return _processor.GetNomenclaturePrice(priceDate, priceKindRef, nomenclatureRef, characteristicRef); }
        public List<NomenclatureItem> GetNomenclatures(string groupRef) { return _processor.GetNomenclatures(groupRef); }
        public byte[] GetNomenclaturePicture(string nomenclatureRef) { return _processor.GetNomenclaturePicture(nomenclatureRef); }
        public List<PackageItem> GetPackages(string nomenclatureRef) { return _processor.GetPackages(nomenclatureRef); }
        public List<PartnerItem> GetPartners() { return _processor.GetPartners(); }
        public List<PriceKindItem> GetPriceKinds() { return _processor.GetPriceKinds(); }
        public List<ShopItem> GetShops() { return _processor.GetShops(); }
        public List<StorageItem> GetStorages(string companyRef, string shopRef) { return _processor.GetStorages(companyRef, shopRef); }
        public List<UserItem> GetUsers() { return _processor.GetUsers(); }
        /// <summary>
        /// The proxy keeps no record of locked documents; pairing LockDocument with UnlockDocument
        /// is left to the caller and the processor.
        /// </summary>
        public void LockDocument(string typeName, string reference, string version) { _processor.LockDocument(typeName, reference, version); }
        public void UnlockDocument(string typeName, string reference) { _processor.UnlockDocument(typeName, reference); }
        /// <summary>
        /// The caller gets back the header the processor returns, not the one it sent.
        /// </summary>
        public DocIncomeHeader WriteDocIncome(DocIncomeHeader header) { return _processor.WriteDocIncome(header); }
        public void WriteDocumentLines(string synonym, string typeName, string tableName, string reference, DocumentRow[] resultLines) { _processor.WriteDocumentLines(synonym, typeName, tableName, reference, resultLines); }
        public DocumentItem WriteNewDocument(string typeName) { return _processor.WriteNewDocument(typeName); }
        public List<ExtraInfoItem> GetExtraInfo(string nomenclatureRef) { return _processor.GetExtraInfo(nomenclatureRef); }
        public List<WeightMaskItem> GetWeightMasks() { return _processor.GetWeightMasks(); }
        /// <summary>
        /// As with the other calls, an empty or null list from the processor reaches the caller as
        /// it is.
        /// </summary>
        public List<WeightCodeItem> GetWeightGoodsCodeList() { return _processor.GetWeightGoodsCodeList(); }
    }
}
