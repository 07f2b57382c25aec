// Заменитель 1С:Предприятия: данные информационной базы (справочники и документы), которые хранятся в файле XML
// из объектов OneEsInterop; база читается при подключении и записывается после каждого изменения.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace OneEs
{
    [XmlRoot("OneEsData", Namespace = ExternalProcessor.XmlNamespace)]
    [XmlType(Namespace = ExternalProcessor.XmlNamespace)]
    public class OneEsData
    {
        public List<UserItem> Users = new List<UserItem>();
        public List<CompanyItem> Companies = new List<CompanyItem>();
        public List<EGAISCompanyItem> EgaisCompanies = new List<EGAISCompanyItem>();
        public List<PartnerItem> Partners = new List<PartnerItem>();
        public List<ContragentGroup> ContragentGroups = new List<ContragentGroup>();
        public List<ContragentItem> Contragents = new List<ContragentItem>();
        public List<ContractItem> Contracts = new List<ContractItem>();
        public List<ShopItem> Shops = new List<ShopItem>();
        public List<StorageItem> Storages = new List<StorageItem>();
        public List<NomenclatureGroup> NomenclatureGroups = new List<NomenclatureGroup>();
        public List<NomenclatureItem> Nomenclatures = new List<NomenclatureItem>();
        /// <summary>
        /// Единицы измерения (базовые, без владельца)
        /// </summary>
        public List<PackageItem> Units = new List<PackageItem>();
        /// <summary>
        /// Упаковки по владельцу-номенклатуре
        /// </summary>
        [XmlElement("Packages")]
        public List<OwnedList<PackageItem>> Packages = new List<OwnedList<PackageItem>>();
        public List<CharacteristicItem> Characteristics = new List<CharacteristicItem>();
        public List<BarcodeRecord> Barcodes = new List<BarcodeRecord>();
        [XmlElement("ExtraInfo")]
        public List<OwnedList<ExtraInfoItem>> ExtraInfo = new List<OwnedList<ExtraInfoItem>>();
        [XmlElement("Picture")]
        public List<Picture> Pictures = new List<Picture>();
        public List<PriceKindItem> PriceKinds = new List<PriceKindItem>();
        public List<PriceItem> Prices = new List<PriceItem>();
        public List<WeightMaskItem> WeightMasks = new List<WeightMaskItem>();
        public List<WeightCodeItem> WeightCodes = new List<WeightCodeItem>();
        public List<DocTypeItem> DocumentTypes = new List<DocTypeItem>();
        [XmlElement("Document")]
        public List<DocumentRecord> Documents = new List<DocumentRecord>();

        [XmlIgnore]
        public string FileName;

        /// <summary>
        /// Время изменения файла, прочитанного или записанного этим сеансом
        /// </summary>
        [XmlIgnore]
        public System.DateTime FileTime;

        public static OneEsData Load(string fileName)
        {
            var fileTime = File.GetLastWriteTimeUtc(fileName);
            using (var stream = File.OpenRead(fileName))
            {
                var data = (OneEsData)new XmlSerializer(typeof(OneEsData)).Deserialize(stream);
                data.FileName = fileName;
                data.FileTime = fileTime;
                return data;
            }
        }

        public void Save()
        {
            var temp = FileName + ".tmp";
            using (var stream = File.Create(temp))
                new XmlSerializer(typeof(OneEsData)).Serialize(stream, this);
            File.Copy(temp, FileName, true);
            File.Delete(temp);
            FileTime = File.GetLastWriteTimeUtc(FileName);
        }

        /// <summary>
        /// Перечитывает файл, изменённый другим сеансом: как 1С показывает сеансу изменения, сделанные другими
        /// </summary>
        public void Refresh()
        {
            if (File.GetLastWriteTimeUtc(FileName) == FileTime)
                return;
            var data = Load(FileName);
            foreach (var field in typeof(OneEsData).GetFields())
                field.SetValue(this, field.GetValue(data));
        }
    }

    /// <summary>
    /// Подчинённые элементы номенклатуры
    /// </summary>
    [XmlType(Namespace = ExternalProcessor.XmlNamespace)]
    public class OwnedList<T>
    {
        [XmlAttribute]
        public string Nomenclature;
        [XmlElement("Item")]
        public List<T> Items = new List<T>();
    }

    /// <summary>
    /// Картинка номенклатуры
    /// </summary>
    [XmlType(Namespace = ExternalProcessor.XmlNamespace)]
    public class Picture
    {
        [XmlAttribute]
        public string Nomenclature;
        [XmlText(DataType = "base64Binary")]
        public byte[] Data;
    }

    /// <summary>
    /// Документ: шапка, шапка приходной накладной (если документ создан как приход) и табличные части
    /// </summary>
    [XmlType(Namespace = ExternalProcessor.XmlNamespace)]
    public class DocumentRecord
    {
        public DocumentItem Header;
        public DocIncomeHeader Income;
        [XmlElement("Table")]
        public List<DocumentTable> Tables = new List<DocumentTable>();
    }

    [XmlType(Namespace = ExternalProcessor.XmlNamespace)]
    public class DocumentTable
    {
        [XmlAttribute]
        public string Name;
        [XmlElement("Row")]
        public List<DocumentRow> Rows = new List<DocumentRow>();
    }
}
