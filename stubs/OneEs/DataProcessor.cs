// Заменитель 1С:Предприятия: функции внешней обработки над данными базы (OneEsData).
// Как и обработка 1С, функции принимают и возвращают XML объектов OneEsInterop; пустая строка - "Неопределено".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace OneEs
{
    public class DataProcessor
    {
        /// <summary>
        /// Тип документа, который создаёт WriteDocIncome, если в шапке тип не указан
        /// </summary>
        public const string IncomeTypeName = "ПриобретениеТоваровУслуг";

        private readonly OneEsData _base;

        /// <summary>
        /// Данные базы с изменениями других сеансов
        /// </summary>
        private OneEsData _data
        {
            get
            {
                _base.Refresh();
                return _base;
            }
        }

        internal DataProcessor(OneEsData data)
        {
            _base = data;
        }

        private static string ToXml<T>(T value)
        {
            if (value == null)
                return "";
            var writer = new StringWriter();
            new XmlSerializer(typeof(T), ExternalProcessor.XmlNamespace).Serialize(writer, value);
            return writer.ToString();
        }

        private static T FromXml<T>(string xml)
        {
            return (T)new XmlSerializer(typeof(T), ExternalProcessor.XmlNamespace).Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// Отбор: пустой отбор пропускает всё
        /// </summary>
        private static bool Match(string filter, string value)
        {
            return string.IsNullOrEmpty(filter) || filter == value;
        }

        private static bool Same(string a, string b)
        {
            return (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b)) || a == b;
        }

        private DocumentRecord FindDocument(string typeName, string reference)
        {
            var document = _data.Documents.FirstOrDefault(x => x.Header.Reference == reference && Match(typeName, x.Header.TypeName));
            if (document == null)
                throw new Exception(string.Format("Документ {0} {1} не найден", typeName, reference));
            return document;
        }

        private DocumentTable FindTable(DocumentRecord document, string tableName)
        {
            var table = document.Tables.FirstOrDefault(x => Match(tableName, x.Name));
            if (table == null)
                throw new Exception(string.Format("У документа {0} нет табличной части {1}", document.Header.Number, tableName));
            return table;
        }

        private static string NewVersion()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        private DocumentRecord NewDocument(string typeName)
        {
            var type = _data.DocumentTypes.FirstOrDefault(x => x.TypeName == typeName);
            if (type == null)
                throw new Exception(string.Format("Тип документа {0} не поддерживается", typeName));
            int number;
            var last = _data.Documents.Where(x => x.Header.TypeName == typeName)
                .Select(x => int.TryParse(x.Header.Number, out number) ? number : 0)
                .DefaultIfEmpty(0).Max();
            var document = new DocumentRecord
            {
                Header = new DocumentItem
                {
                    Reference = Guid.NewGuid().ToString(),
                    Date = DateTime.Now,
                    Number = (last + 1).ToString("D6"),
                    Version = NewVersion(),
                    TypeName = typeName,
                },
            };
            foreach (var tableName in type.TableNames ?? new string[0])
                document.Tables.Add(new DocumentTable { Name = tableName });
            _data.Documents.Add(document);
            return document;
        }

        public string GetUsers() { return ToXml(_data.Users); }
        public string GetCompanies() { return ToXml(_data.Companies); }
        public string GetEgaisCompanies() { return ToXml(_data.EgaisCompanies); }
        public string GetPartners() { return ToXml(_data.Partners); }
        public string GetShops() { return ToXml(_data.Shops); }
        public string GetPriceKinds() { return ToXml(_data.PriceKinds); }
        public string GetWeightMasks() { return ToXml(_data.WeightMasks); }
        public string GetWeightGoodsCodeList() { return ToXml(_data.WeightCodes); }
        public string GetContragentGroups(string parentRef) { return ToXml(_data.ContragentGroups.Where(x => Match(parentRef, x.ParentRef)).ToList()); }
        public string GetContragents(string groupRef, string partnerRef) { return ToXml(_data.Contragents.Where(x => Match(groupRef, x.GroupRef) && Match(partnerRef, x.PartnerRef)).ToList()); }
        public string GetContracts(string contractorRef, string companyRef) { return ToXml(_data.Contracts.Where(x => Match(contractorRef, x.ContragentRef) && Match(companyRef, x.CompanyRef)).ToList()); }
        public string GetStorages(string companyRef, string shopRef) { return ToXml(_data.Storages.Where(x => Match(companyRef, x.CompanyRef) && Match(shopRef, x.ShopRef)).ToList()); }
        public string GetNomenclatureGroups(string parentRef) { return ToXml(_data.NomenclatureGroups.Where(x => Match(parentRef, x.ParentRef)).ToList()); }
        public string GetNomenclatures(string groupRef) { return ToXml(_data.Nomenclatures.Where(x => Match(groupRef, x.GroupRef)).ToList()); }
        public string GetCharacteristics(string nomenclatureRef) { return ToXml(_data.Characteristics.Where(x => Match(nomenclatureRef, x.Owner)).ToList()); }
        public string GetCharacteristic(string reference) { return ToXml(_data.Characteristics.FirstOrDefault(x => x.Reference == reference)); }
        public string GetBarcodes(string barcode) { return ToXml(_data.Barcodes.Where(x => Match(barcode, x.Barcode)).ToList()); }
        public string GetExtraInfo(string nomenclatureRef) { return ToXml(_data.ExtraInfo.Where(x => x.Nomenclature == nomenclatureRef).SelectMany(x => x.Items).ToList()); }

        /// <summary>
        /// Страница штрихкодов, следующих по порядку за lastBarcode
        /// </summary>
        public string GetBarcodesPage(string lastBarcode, int pageSize)
        {
            return ToXml(_data.Barcodes
                .Where(x => lastBarcode == null || string.CompareOrdinal(x.Barcode, lastBarcode) > 0)
                .OrderBy(x => x.Barcode, StringComparer.Ordinal)
                .Take(pageSize)
                .ToList());
        }

        /// <summary>
        /// Упаковки номенклатуры вместе с единицами измерения; без отбора - все
        /// </summary>
        public string GetPackages(string nomenclatureRef)
        {
            return ToXml(_data.Units.Concat(_data.Packages
                .Where(x => Match(nomenclatureRef, x.Nomenclature))
                .SelectMany(x => x.Items)).ToList());
        }

        public string GetNomenclaturePicture(string nomenclatureRef)
        {
            var picture = _data.Pictures.FirstOrDefault(x => x.Nomenclature == nomenclatureRef);
            return picture != null ? Convert.ToBase64String(picture.Data) : "";
        }

        /// <summary>
        /// priceDate is ignored and the first matching price is returned, whereas prices in 1C are
        /// read as of a date.
        /// </summary>
        public string GetNomenclaturePrice(object priceDate, string priceKindRef, string nomenclatureRef, string characteristicRef)
        {
            return ToXml(_data.Prices.FirstOrDefault(x => x.PriceKind == priceKindRef && x.Nomenclature == nomenclatureRef
                && Same(x.Characteristic, characteristicRef)));
        }

        /// <summary>
        /// Номенклатура по акцизной марке из строк документов
        /// </summary>
        public string GetExciseMarkNomenclature(string mark)
        {
            var row = _data.Documents.SelectMany(x => x.Tables).SelectMany(x => x.Rows)
                .FirstOrDefault(x => new[] { x.ExcisePlanList, x.ExciseFactList }
                    .Any(list => list != null && list.ExciseStamp != null && list.ExciseStamp.Any(stamp => stamp.Mark == mark)));
            return row != null ? ToXml(_data.Nomenclatures.FirstOrDefault(x => x.Reference == row.NomenclatureRef)) : "";
        }

        public void AddBarcode(string barcode, string nomenclatureRef, string characteristicRef, string packageRef)
        {
            if (!_data.Nomenclatures.Any(x => x.Reference == nomenclatureRef))
                throw new Exception(string.Format("Номенклатура {0} не найдена", nomenclatureRef));
            _data.Barcodes.RemoveAll(x => x.Barcode == barcode && x.NomenclatureRef == nomenclatureRef
                && Same(x.CharacteristicRef, characteristicRef) && Same(x.PackageRef, packageRef));
            _data.Barcodes.Add(new BarcodeRecord { Barcode = barcode, NomenclatureRef = nomenclatureRef, CharacteristicRef = characteristicRef, PackageRef = packageRef });
            _data.Save();
        }

        /// <summary>
        /// Типы документов, доступные пользователю (без пользователя - все)
        /// </summary>
        public string GetDocumentTypes(string userLogin)
        {
            if (!string.IsNullOrEmpty(userLogin) && !_data.Users.Any(x => string.Equals(x.Name, userLogin, StringComparison.CurrentCultureIgnoreCase)))
                throw new Exception(string.Format("Пользователь {0} не найден", userLogin));
            return ToXml(_data.DocumentTypes);
        }

        public string GetDocuments(string typeName, DateTime beginDate, DateTime endDate)
        {
            return ToXml(_data.Documents.Select(x => x.Header)
                .Where(x => x.TypeName == typeName && x.Date >= beginDate && x.Date <= endDate)
                .ToList());
        }

        public string GetDocumentLines(string synonym, string typeName, string tableName, string reference)
        {
            return ToXml(FindTable(FindDocument(typeName, reference), tableName).Rows);
        }

        /// <summary>
        /// Блокировка документа: документ, изменённый после чтения (другая версия), не блокируется
        /// </summary>
        public void LockDocument(string typeName, string reference, string version)
        {
            var document = FindDocument(typeName, reference);
            if (!string.IsNullOrEmpty(version) && version != document.Header.Version)
                throw new Exception(string.Format("Документ {0} изменён другим пользователем", document.Header.Number));
        }

        /// <summary>
        /// Снятие блокировки: заменитель блокирует документы только проверкой версии, снимать нечего
        /// </summary>
        public void UnlockDocument(string typeName, string reference)
        {
        }

        /// <summary>
        /// Запись собранных строк в табличную часть документа
        /// </summary>
        public void WriteDocumentLines(string synonym, string typeName, string tableName, string reference, string linesXml)
        {
            var document = FindDocument(typeName, reference);
            var table = FindTable(document, tableName);
            table.Rows = FromXml<List<DocumentRow>>(linesXml);
            document.Header.Version = NewVersion();
            _data.Save();
        }

        public string WriteNewDocument(string typeName)
        {
            var document = NewDocument(typeName);
            _data.Save();
            return ToXml(document.Header);
        }

        /// <summary>
        /// Создание приходной накладной по шапке
        /// </summary>
        public string WriteDocIncome(string headerXml)
        {
            var header = FromXml<DocIncomeHeader>(headerXml);
            var document = NewDocument(header.TypeName ?? IncomeTypeName);
            if (header.Date != null)
                document.Header.Date = header.Date.Value;
            header.Reference = document.Header.Reference;
            header.Date = document.Header.Date;
            header.Number = document.Header.Number;
            header.Version = document.Header.Version;
            header.TypeName = document.Header.TypeName;
            document.Income = header;
            _data.Save();
            return ToXml(header);
        }

        public void DeleteDocIncome(string reference)
        {
            DeleteDocument(null, reference);
        }

        public void DeleteDocument(string typeName, string reference)
        {
            _data.Documents.Remove(FindDocument(typeName, reference));
            _data.Save();
        }
    }
}
