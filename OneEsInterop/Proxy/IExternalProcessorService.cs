using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace BraroLin.TeldeLin.Server.OneEsInterop.Proxy
{
    /// <summary>
    /// Контракт 32-битного прокси (OneEsInteropProxy), через который вызывается внешняя обработка 1С
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IExternalProcessorService
    {
        /// <summary>
        /// Every operation declares ExceptionFault so that errors arrive at the client as
        /// FaultException&lt;ExceptionFault&gt;, which ProxyClient.Call turns back into local
        /// exceptions. Noop does no work; WaitForProxy calls it to detect that the proxy has opened
        /// its address.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void Noop();
        /// <summary>
        /// ProxyClient calls this once, right after Noop first succeeds. If it fails, the proxy
        /// process is disposed. SessionMode.Required ties every later call on the same channel to
        /// this session.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void Connect(string progId, bool isApp, string connectionString, string externalProcessorPath, string appVersionMajor, Version appVersion);
        /// <summary>
        /// After this, ProxyClient.Dispose gives the proxy process 5 seconds to exit and kills it
        /// otherwise.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void Disconnect();
        /// <summary>
        /// While the connection is paused, the proxy reports ComConnectionIsPausedException by its
        /// type name, and ProxyClient.Call rethrows it as that exact type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void Pause();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void Resume();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void AddBarcode(string barcode, string nomenclatureRef, string characteristicRef, string packageRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void DeleteDocIncome(string reference);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void DeleteDocument(string typeName, string reference);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<BarcodeRecord> GetBarcodes(string barcode);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<BarcodeRecord> GetBarcodesPage(string lastBarcode, int pageSize);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<CharacteristicItem> GetCharacteristics(string nomenclatureRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        CharacteristicItem GetCharacteristic(string nomenclatureRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<CompanyItem> GetCompanies();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<ContractItem> GetContracts(string contractorRef, string companyRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<ContragentGroup> GetContragentGroups(string parentRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<ContragentItem> GetContragents(string groupRef, string partnerRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<DocumentRow> GetDocumentLines(string synonym, string typeName, string tableName, string reference);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<DocumentItem> GetDocuments(string typeName, DateTime beginDate, DateTime endDate);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<DocTypeItem> GetDocumentTypes(string userLogin);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<EGAISCompanyItem> GetEgaisCompanies();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        NomenclatureItem GetExciseMarkNomenclature(string mark);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<NomenclatureGroup> GetNomenclatureGroups(string parentRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        PriceItem GetNomenclaturePrice(DateTime? priceDate, string priceKindRef, string nomenclatureRef, string characteristicRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<NomenclatureItem> GetNomenclatures(string groupRef);
        /// <summary>
        /// A picture travels whole in one message, which is why the shared binding lifts message,
        /// buffer and array limits to int.MaxValue.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        byte[] GetNomenclaturePicture(string nomenclatureRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<PackageItem> GetPackages(string nomenclatureRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<PartnerItem> GetPartners();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<PriceKindItem> GetPriceKinds();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<ShopItem> GetShops();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<StorageItem> GetStorages(string companyRef, string shopRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<UserItem> GetUsers();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void LockDocument(string typeName, string reference, string version);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void UnlockDocument(string typeName, string reference);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        DocIncomeHeader WriteDocIncome(DocIncomeHeader header);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        void WriteDocumentLines(string synonym, string typeName, string tableName, string reference, DocumentRow[] resultLines);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        DocumentItem WriteNewDocument(string typeName);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<ExtraInfoItem> GetExtraInfo(string nomenclatureRef);
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<WeightMaskItem> GetWeightMasks();
        [OperationContract]
        [FaultContract(typeof(ExceptionFault))]
        List<WeightCodeItem> GetWeightGoodsCodeList();
    }
}
