using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop
{
    /// <summary>
    /// Внешняя обработка 1С, вызываемая через COM-соединение (V8x.COMConnector) или объект приложения (V8x.Application)
    /// поздним связыванием. Функции обработки принимают и возвращают XML объектов пространства имён OneEsInterop.
    /// </summary>
    public class ExternalProcessor : IExternalProcessor
    {
        /// <summary>
        /// Пространство имён XML, в котором обработка 1С передаёт данные
        /// </summary>
        public const string XmlNamespace = "http://vendor.example/citysoft/schemas/online";

        /// <summary>
        /// Ссылка группы номенклатуры, в которую 1С собирает номенклатуру без группы
        /// </summary>
        public static readonly Guid LostReference = new Guid("0b2e6f0e-1c00-4c57-9a1e-105700000000");

        private readonly log4net.ILog _log = log4net.LogManager.GetLogger("OneEsInterop.ExternalProcessor");
        /// <summary>
        /// Guards the three COM references below. Every call, Disconnect and Resume takes it, so
        /// the 1C processor is used by one thread at a time.
        /// </summary>
        private readonly object _sync = new object();
        private readonly string _progId;
        private readonly bool _isApp;
        private readonly string _connectionString;
        private readonly string _externalProcessorPath;
        private readonly string _appVersionMajor;
        private readonly Version _appVersion;
        /// <summary>
        /// Null after Release. A null _processor is what marks the connection as paused or closed.
        /// In application mode _connection is the same object as _connector.
        /// </summary>
        private object _connector;
        private object _connection;
        private object _processor;

        public ExternalProcessor(string progId, bool isApp, string connectionString, string externalProcessorPath, string appVersionMajor, Version appVersion)
        {
            _progId = progId;
            _isApp = isApp;
            _connectionString = connectionString;
            _externalProcessorPath = externalProcessorPath;
            _appVersionMajor = appVersionMajor;
            _appVersion = appVersion;
            // A failed connection throws from the constructor, so no instance exists without a
            // processor having been created once.
            Connect();
        }

        private void Connect()
        {
            _log.DebugFormat("Подключение к 1С {0} ({1}, версия {2}): {3}, обработка {4}",
                _appVersionMajor, _isApp ? "приложение" : "COM-соединение", _appVersion, _progId, _externalProcessorPath);
            // Под Mono COM нет: ProgId может быть именем .NET-типа
            Type type = Type.GetType(_progId, false) ?? Type.GetTypeFromProgID(_progId, false);
            if (type == null)
                throw new Exception(string.Format("Не найден COM-объект 1С \"{0}\"", _progId));
            try
            {
                _connector = Activator.CreateInstance(type);
                // The application object's Connect only opens the session, so the application
                // object itself serves as the connection. The COM connector instead returns a
                // separate connection object.
                if (_isApp)
                {
                    Invoke(_connector, "Connect", BindingFlags.InvokeMethod, _connectionString);
                    _connection = _connector;
                }
                else
                {
                    _connection = Invoke(_connector, "Connect", BindingFlags.InvokeMethod, _connectionString);
                }
                // This collection is never kept in a field; the forced collection in Release frees
                // it. A null _appVersion takes the two-argument Create below.
                var processors = Invoke(_connection, "ExternalDataProcessors", BindingFlags.GetProperty);
                // Начиная с 8.2 обработка открывается с выключенным безопасным режимом
                _processor = _appVersion != null && _appVersion < new Version(8, 2)
                    ? Invoke(processors, "Create", BindingFlags.InvokeMethod, _externalProcessorPath)
                    : Invoke(processors, "Create", BindingFlags.InvokeMethod, _externalProcessorPath, false);
            }
            catch (TargetInvocationException error)
            {
                // Leaves every field null, so a later Resume starts the whole connection again.
                Release();
                // The error raised inside 1C arrives as InnerException; its message is the text 1C
                // reported.
                throw new OneEsException("Connect", error.InnerException.Message, error.InnerException);
            }
            catch (COMException error)
            {
                Release();
                throw new OneEsException("Connect", error.Message, error);
            }
        }

        /// <summary>
        /// Late binding: InvokeMember reaches COM objects through IDispatch and works the same on a
        /// .NET type loaded in place of COM.
        /// </summary>
        private static object Invoke(object target, string name, BindingFlags flags, params object[] args)
        {
            return target.GetType().InvokeMember(name, flags, null, target, args);
        }

        private object Call(string method, params object[] args)
        {
            lock (_sync)
            {
                // Checked under the lock so a concurrent Pause cannot release the processor
                // between this check and the call.
                if (_processor == null)
                    throw new ComConnectionIsPausedException("Соединение с 1С приостановлено или закрыто");
                try
                {
                    return Invoke(_processor, method, BindingFlags.InvokeMethod, args);
                }
                catch (TargetInvocationException error)
                {
                    // Unwraps the reflection wrapper so the exception carries 1C's own message
                    // together with the method name.
                    throw new OneEsException(method, error.InnerException.Message, error.InnerException);
                }
                catch (COMException error)
                {
                    throw new OneEsException(method, error.Message, error);
                }
            }
        }

        private static string ToXml<T>(T value)
        {
            var writer = new StringWriter();
            // The namespace becomes the default namespace of the document, the same one the data
            // classes declare and FromXml reads back.
            new XmlSerializer(typeof(T), XmlNamespace).Serialize(writer, value);
            return writer.ToString();
        }

        private static T FromXml<T>(object xml)
        {
            var text = xml as string;
            // A non-string result (including null) or an empty string means no object; reference
            // types come back as null.
            if (string.IsNullOrEmpty(text))
                return default(T);
            return (T)new XmlSerializer(typeof(T), XmlNamespace).Deserialize(new StringReader(text));
        }

        private List<T> CallList<T>(string method, params object[] args)
        {
            // Callers always get a list: a missing or empty answer yields an empty one.
            return FromXml<List<T>>(Call(method, args)) ?? new List<T>();
        }

        private void Release()
        {
            // Objects are released before the objects that created them.
            foreach (var item in new[] { _processor, _connection, _connector })
                if (item != null && Marshal.IsComObject(item))
                    Marshal.ReleaseComObject(item);
            _processor = _connection = _connector = null;
            // Finalizes the wrappers that were never released explicitly, such as the
            // ExternalDataProcessors collection, so 1C actually drops the session.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public void Disconnect()
        {
            lock (_sync)
            {
                _log.Debug("Отключение от 1С");
                Release();
            }
        }

        /// <summary>
        /// Освобождает соединение с 1С (например, на время обновления конфигурации)
        /// </summary>
        public void Pause()
        {
            // After Pause every call throws ComConnectionIsPausedException until Resume.
            Disconnect();
        }

        public void Resume()
        {
            lock (_sync)
            {
                // Reconnects only after Pause, Disconnect or a failed connect; a live connection
                // is left as is. Holding the lock keeps calls from seeing a half-built connection.
                if (_processor == null)
                    Connect();
            }
        }

        public void Dispose()
        {
            Disconnect();
        }

        public void AddBarcode(string barcode, string nomenclatureRef, string characteristicRef, string packageRef) { Call("AddBarcode", barcode, nomenclatureRef, characteristicRef, packageRef); }
        public void DeleteDocIncome(string reference) { Call("DeleteDocIncome", reference); }
        public void DeleteDocument(string typeName, string reference) { Call("DeleteDocument", typeName, reference); }
        public List<BarcodeRecord> GetBarcodes(string barcode) { return CallList<BarcodeRecord>("GetBarcodes", barcode); }
        public List<BarcodeRecord> GetBarcodesPage(string lastBarcode, int pageSize) { return CallList<BarcodeRecord>("GetBarcodesPage", lastBarcode, pageSize); }
        public List<CharacteristicItem> GetCharacteristics(string nomenclatureRef) { return CallList<CharacteristicItem>("GetCharacteristics", nomenclatureRef); }
        public CharacteristicItem GetCharacteristic(string nomenclatureRef) { return FromXml<CharacteristicItem>(Call("GetCharacteristic", nomenclatureRef)); }
        public List<CompanyItem> GetCompanies() { return CallList<CompanyItem>("GetCompanies"); }
        public List<ContractItem> GetContracts(string contractorRef, string companyRef) { return CallList<ContractItem>("GetContracts", contractorRef, companyRef); }
        public List<ContragentGroup> GetContragentGroups(string parentRef) { return CallList<ContragentGroup>("GetContragentGroups", parentRef); }
        public List<ContragentItem> GetContragents(string groupRef, string partnerRef) { return CallList<ContragentItem>("GetContragents", groupRef, partnerRef); }
        public List<DocumentRow> GetDocumentLines(string synonym, string typeName, string tableName, string reference) { return CallList<DocumentRow>("GetDocumentLines", synonym, typeName, tableName, reference); }
        public List<DocumentItem> GetDocuments(string typeName, DateTime beginDate, DateTime endDate) { return CallList<DocumentItem>("GetDocuments", typeName, beginDate, endDate); }
        public List<DocTypeItem> GetDocumentTypes(string userLogin) { return CallList<DocTypeItem>("GetDocumentTypes", userLogin); }
        public List<EGAISCompanyItem> GetEgaisCompanies() { return CallList<EGAISCompanyItem>("GetEgaisCompanies"); }
        public NomenclatureItem GetExciseMarkNomenclature(string mark) { return FromXml<NomenclatureItem>(Call("GetExciseMarkNomenclature", mark)); }
        public PriceItem GetNomenclaturePrice(DateTime? priceDate, string priceKindRef, string nomenclatureRef, string characteristicRef) { return FromXml<PriceItem>(Call("GetNomenclaturePrice", priceDate, priceKindRef, nomenclatureRef, characteristicRef)); }
        public List<PackageItem> GetPackages(string nomenclatureRef) { return CallList<PackageItem>("GetPackages", nomenclatureRef); }
        public List<PartnerItem> GetPartners() { return CallList<PartnerItem>("GetPartners"); }
        public List<PriceKindItem> GetPriceKinds() { return CallList<PriceKindItem>("GetPriceKinds"); }
        public List<ShopItem> GetShops() { return CallList<ShopItem>("GetShops"); }
        public List<StorageItem> GetStorages(string companyRef, string shopRef) { return CallList<StorageItem>("GetStorages", companyRef, shopRef); }
        public List<UserItem> GetUsers() { return CallList<UserItem>("GetUsers"); }
        public void LockDocument(string typeName, string reference, string version) { Call("LockDocument", typeName, reference, version); }
        public void UnlockDocument(string typeName, string reference) { Call("UnlockDocument", typeName, reference); }
        public DocIncomeHeader WriteDocIncome(DocIncomeHeader header) { return FromXml<DocIncomeHeader>(Call("WriteDocIncome", ToXml(header))); }
        /// <summary>
        /// A null resultLines throws ArgumentNullException before 1C is called.
        /// </summary>
        public void WriteDocumentLines(string synonym, string typeName, string tableName, string reference, DocumentRow[] resultLines) { Call("WriteDocumentLines", synonym, typeName, tableName, reference, ToXml(new List<DocumentRow>(resultLines))); }
        public DocumentItem WriteNewDocument(string typeName) { return FromXml<DocumentItem>(Call("WriteNewDocument", typeName)); }
        public List<ExtraInfoItem> GetExtraInfo(string nomenclatureRef) { return CallList<ExtraInfoItem>("GetExtraInfo", nomenclatureRef); }
        public List<WeightMaskItem> GetWeightMasks() { return CallList<WeightMaskItem>("GetWeightMasks"); }
        public List<WeightCodeItem> GetWeightGoodsCodeList() { return CallList<WeightCodeItem>("GetWeightGoodsCodeList"); }

        /// <summary>
        /// Группы номенклатуры; к полному списку добавляется группа номенклатуры без группы
        /// </summary>
        public List<NomenclatureGroup> GetNomenclatureGroups(string parentRef)
        {
            var groups = CallList<NomenclatureGroup>("GetNomenclatureGroups", parentRef);
            // Only the root level (null parentRef) gets the extra group, so it is listed once. Its
            // reference is LostReference, the group GetNomenclatures assigns to items without one.
            if (parentRef == null)
                groups.Add(new NomenclatureGroup { Reference = LostReference.ToString(), Name = "Без группы" });
            return groups;
        }

        /// <summary>
        /// Номенклатура; номенклатура без группы относится к группе LostReference
        /// </summary>
        public List<NomenclatureItem> GetNomenclatures(string groupRef)
        {
            var items = CallList<NomenclatureItem>("GetNomenclatures", groupRef);
            // Items with no group or the Guid.Empty group get LostReference, which matches the
            // extra group from GetNomenclatureGroups.
            foreach (var item in items)
                if (string.IsNullOrEmpty(item.GroupRef) || item.GroupRef == Guid.Empty.ToString())
                    item.GroupRef = LostReference.ToString();
            return items;
        }

        /// <summary>
        /// Картинка номенклатуры: обработка возвращает её строкой Base64
        /// </summary>
        public byte[] GetNomenclaturePicture(string nomenclatureRef)
        {
            var base64 = Call("GetNomenclaturePicture", nomenclatureRef) as string;
            // An empty answer means no picture. Malformed Base64 throws FormatException.
            return string.IsNullOrEmpty(base64) ? null : Convert.FromBase64String(base64);
        }
    }
}
