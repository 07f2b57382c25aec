using System;
using System.Collections.Generic;

namespace BraroLin.TeldeLin.Server.OneEsInterop
{
    /// <summary>
    /// Интерфейс к внешней обработке 1С: чтение справочников и документов, запись документов
    /// </summary>
    public interface IExternalProcessor : IDisposable
    {
        /// <summary>
        /// Releases the 1C connection. ExternalProcessor also calls it from Dispose and Pause.
        /// </summary>
        void Disconnect();
        /// <summary>
        /// Between Pause and Resume, ExternalProcessor rejects every call with
        /// ComConnectionIsPausedException. Resume reconnects only when nothing is connected.
        /// </summary>
        void Pause();
        void Resume();
        void AddBarcode(string barcode, string nomenclatureRef, string characteristicRef, string packageRef);
        void DeleteDocIncome(string reference);
        void DeleteDocument(string typeName, string reference);
        /// <summary>
        /// ExternalProcessor returns an empty list from list methods when 1C sends nothing, never
        /// null.
        /// </summary>
        List<BarcodeRecord> GetBarcodes(string barcode);
        List<BarcodeRecord> GetBarcodesPage(string lastBarcode, int pageSize);
        List<CharacteristicItem> GetCharacteristics(string nomenclatureRef);
        CharacteristicItem GetCharacteristic(string nomenclatureRef);
        List<CompanyItem> GetCompanies();
        List<ContractItem> GetContracts(string contractorRef, string companyRef);
        List<ContragentGroup> GetContragentGroups(string parentRef);
        List<ContragentItem> GetContragents(string groupRef, string partnerRef);
        List<DocumentRow> GetDocumentLines(string synonym, string typeName, string tableName, string reference);
        List<DocumentItem> GetDocuments(string typeName, DateTime beginDate, DateTime endDate);
        List<DocTypeItem> GetDocumentTypes(string userLogin);
        List<EGAISCompanyItem> GetEgaisCompanies();
        NomenclatureItem GetExciseMarkNomenclature(string mark);
        /// <summary>
        /// A null parentRef asks for the root level. ExternalProcessor then appends the no-group
        /// entry keyed by LostReference.
        /// </summary>
        List<NomenclatureGroup> GetNomenclatureGroups(string parentRef);
        PriceItem GetNomenclaturePrice(DateTime? priceDate, string priceKindRef, string nomenclatureRef, string characteristicRef);
        List<NomenclatureItem> GetNomenclatures(string groupRef);
        /// <summary>
        /// ExternalProcessor returns null when 1C sends no picture.
        /// </summary>
        byte[] GetNomenclaturePicture(string nomenclatureRef);
        List<PackageItem> GetPackages(string nomenclatureRef);
        List<PartnerItem> GetPartners();
        List<PriceKindItem> GetPriceKinds();
        List<ShopItem> GetShops();
        List<StorageItem> GetStorages(string companyRef, string shopRef);
        List<UserItem> GetUsers();
        void LockDocument(string typeName, string reference, string version);
        void UnlockDocument(string typeName, string reference);
        DocIncomeHeader WriteDocIncome(DocIncomeHeader header);
        void WriteDocumentLines(string synonym, string typeName, string tableName, string reference, DocumentRow[] resultLines);
        DocumentItem WriteNewDocument(string typeName);
        List<ExtraInfoItem> GetExtraInfo(string nomenclatureRef);
        List<WeightMaskItem> GetWeightMasks();
        List<WeightCodeItem> GetWeightGoodsCodeList();
    }
}
