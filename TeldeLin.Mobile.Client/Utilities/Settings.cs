/*
 * Holds the client's settings in static properties and moves them between two XML files. Read
 * takes defaults from the application config at Utils.ConfigPath, then loads the user settings
 * file on internal flash, and Save writes the current values back to that file. Both files keep
 * values as key/value attributes under configuration/appSettings, read by GetValue and written by
 * SetValue. The settings file also has a serverList section that fills ServerList. Setting
 * WebServiceAddress marks which ServerList entry is current, so the list must exist first, and
 * Read must run before Save because Read sets the settings file path.
 */
#region Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.Terminal.Hardware;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace BraroLin.TeldeLin.Mobile.Client.Utilities
{
    /// <summary>
    /// Настройки приложения
    /// </summary>
    internal static class Settings
    {
        #region Поля
        /// <summary>
        /// Full path of the per-device settings file; it stays null until the first Read builds it,
        /// and Save writes to it.
        /// </summary>
        private static string _settingsPath;
        #endregion

        #region Свойства

        /// <summary>
        /// Адрес веб сервиса по умолчанию
        /// </summary>
        public static string DefaultWebServiceAddress { get; private set; }

        private static string _webServiceAddress;
        /// <summary>
        /// Адрес Web-сервиса
        /// </summary>
        public static string WebServiceAddress
        {
            get { return _webServiceAddress; }

            // Marks one ServerList entry as current: all flags are cleared, then the first entry
            // whose IpAddress equals the host that ConnectionManager.GetServerHost takes from the
            // new address is flagged. ServerList must be non-null here, which is why Read creates
            // it before any assignment.
            set
            {
                _webServiceAddress = value;

                ServerList.ForEach(s => s.IsCurrentServer = false);

                string currentServerAddress = ConnectionManager.GetServerHost(_webServiceAddress);

                ServerWrapper serverWrapper = ServerList.FirstOrDefault(s => s.IpAddress == currentServerAddress);
                if (serverWrapper != null)
                {
                    serverWrapper.IsCurrentServer = true;
                }
                else
                {
                    // An address with no matching entry gets a new entry named after its host.
                    // Unlike entries loaded from the file, it does not set InServerList, and Save
                    // writes only entries with InServerList true.
                    ServerList.Add(new ServerWrapper
                    {
                        IpAddress = currentServerAddress, 
                        ServerName = currentServerAddress, 
                        IsCurrentServer = true
                    });
                }
            }
        }

        /// <summary>
        /// Адрес, на который клиент обнаружения посылает запросы (пусто - широковещательный)
        /// </summary>
        public static string DiscoveryAddress { get; private set; }

        /// <summary>
        /// Адрес:порт заменителя Bluetooth-принтера (stubs/BluetoothPrinter), которому идёт печать вне Windows CE
        /// </summary>
        public static string PrinterStandInAddress { get; private set; }

        /// <summary>
        /// Имя устройства печати
        /// </summary>
        public static string PrintingDeviceName { get; set; }

        /// <summary>
        /// Адрес устройства печати
        /// </summary>
        public static string PrintingDeviceAddress { get; set; }

        /// <summary>
        /// Тип принтера
        /// </summary>
        public static PrinterType PrinterType { get; set; }

        /// <summary>
        /// Идентификатор печатного шаблона
        /// </summary>
        public static string PrintingTemplateId { get; set; }

        /// <summary>
        /// Идентификатор первого типа цены
        /// </summary>
        public static string PrintingPriceKindId { get; set; }

        /// <summary>
        /// Идентификатор второго типа цены
        /// </summary>
        public static string PrintingSecondPriceKindId { get; set; }

        /// <summary>
        /// Single piece entry
        /// </summary>
        public static bool IsSinglePieceEntry { get; set; }

        /// <summary>
        /// Scan excise mark group
        /// </summary>
        public static bool IsScanOfExciseMarkGroup { get; set; }
        
        /// <summary>
        /// Scan excise mark only
        /// </summary>
        public static bool IsScanOfExciseMarkOnly { get; set; }

        /// <summary>
        /// Список серверов
        /// </summary>
        public static List<ServerWrapper> ServerList { get; set; }

        #endregion

        #region Методы

        /// <summary>
        /// Чтение настроек
        /// </summary>
        public static void Read()
        {
            // The application config must contain configuration/appSettings; otherwise the chained
            // Element calls return null and reading fails with an exception.
            XDocument doc = XDocument.Load(Utils.ConfigPath);
            XElement root = doc.Element("configuration").Element("appSettings");

            // для инициализация при создании нового файла настроек
            DefaultWebServiceAddress = (string)GetValue(root, "WebServiceAddress");
            // Casting a missing attribute to string yields null, so absent keys leave these
            // properties null rather than throwing.
            DiscoveryAddress = (string)GetValue(root, "DiscoveryAddress");
            PrinterStandInAddress = (string)GetValue(root, "PrinterStandInAddress");

            #region Инициализация путей

            // The path is built once and reused by later Read and Save calls.
            if (string.IsNullOrEmpty(_settingsPath))
            {
                _settingsPath = Path.Combine(DeviceInformation.InternalFlashDir, Consts.AppName + Consts.ConfigFileExtension);
            }

            string settingsDirectory = Path.GetDirectoryName(_settingsPath);

            // The directory is created so that Save can write the file later even when it does not
            // exist yet.
            if (!Directory.Exists(settingsDirectory))
            {
                Directory.CreateDirectory(settingsDirectory);
            }

            #endregion

            // A fresh list on every Read drops entries from an earlier call. It must exist before
            // WebServiceAddress is assigned below or in LoadDefaults.
            ServerList = new List<ServerWrapper>();

            if (File.Exists(_settingsPath))
            {
                XDocument settingsDoc = XDocument.Load(_settingsPath);
                XElement settingsRoot = settingsDoc.Element("configuration").Element("appSettings");
                // serverList is optional; a file without it yields an empty list before the
                // address is applied.
                XElement serverListRoot = settingsDoc.Element("configuration").Element("serverList");

                if (serverListRoot != null)
                {
                    // Each child of serverList becomes one entry flagged InServerList, whatever
                    // its element name; missing attributes become null strings.
                    foreach (XElement serverElement in serverListRoot.Elements())
                    {
                        ServerList.Add(new ServerWrapper
                        {
                            ServerName = (string) serverElement.Attribute("ServerName"),
                            IpAddress = (string) serverElement.Attribute("IpAddress"),
                            DataBaseType = (string) serverElement.Attribute("DataBaseType"), 
                            InServerList = true
                        });
                    }
                }

                // Assigned after the server list is filled, so the setter flags the stored entry
                // for this host instead of appending a second one.
                WebServiceAddress = (string)GetValue(settingsRoot, "WebServiceAddress");
                PrintingDeviceName = (string)GetValue(settingsRoot, "PrintingDeviceName");
                PrintingDeviceAddress = (string)GetValue(settingsRoot, "PrintingDeviceAddress");
                PrintingTemplateId = (string)GetValue(settingsRoot, "PrintingTemplateId");
                PrintingPriceKindId = (string)GetValue(settingsRoot, "PrintingPriceKindId");
                PrintingSecondPriceKindId = (string)GetValue(settingsRoot, "PrintingSecondPriceKindId");

                string printerTypeValue = (string)GetValue(settingsRoot, "PrinterType");
                // Enum.Parse ignores case here and throws on null, empty or unknown text. In that
                // case PrinterType keeps its earlier value and the printer address is set to
                // empty.
                try
                {
                    PrinterType = (PrinterType)Enum.Parse(typeof(PrinterType), printerTypeValue, true);
                }
                catch (Exception)
                {
                    PrintingDeviceAddress = string.Empty;
                }

                // The bool cast throws on a null attribute, so each flag is read only when its key
                // is present; otherwise it keeps its current value.
                XAttribute isSinglePieceEntryAttribute = GetValue(settingsRoot, "IsSinglePieceEntry");
                if (isSinglePieceEntryAttribute != null)
                {
                    IsSinglePieceEntry = (bool) isSinglePieceEntryAttribute;
                }

                XAttribute isScanOfExciseMarkGroupAttribute = GetValue(settingsRoot, "IsScanOfExciseMarkGroup");
                if (isScanOfExciseMarkGroupAttribute != null)
                {
                    IsScanOfExciseMarkGroup = (bool) isScanOfExciseMarkGroupAttribute;
                }

                XAttribute isScanOfExciseMarkOnlyAttribute = GetValue(settingsRoot, "IsScanOfExciseMarkOnly");
                if (isScanOfExciseMarkOnlyAttribute != null)
                {
                    IsScanOfExciseMarkOnly = (bool)isScanOfExciseMarkOnlyAttribute;
                }

            }
            else
            {
                // Without a settings file, only the web service address is set, from the default
                // read above, so the server list then holds just that one host.
                LoadDefaults();
            }
        }

        /// <summary>
        /// Сохранение настроек
        /// </summary>
        public static void Save()
        {
            XDocument doc;

            // Loading the existing file keeps any other entries it contains. A new skeleton with
            // empty appSettings and serverList is made only when there is no file.
            if (File.Exists(_settingsPath))
            {
                doc = XDocument.Load(_settingsPath);
            }
            else
            {
                doc = new XDocument(new XElement("configuration", new XElement("appSettings"), new XElement("serverList")));
            }

            XElement root = doc.Element("configuration").Element("appSettings");

            // обязательные параметры
            SetValue(root, "WebServiceAddress", WebServiceAddress);
            // Null strings become empty so these keys stay in the file. Only WebServiceAddress can
            // be null, and SetValue then removes its key.
            SetValue(root, "PrintingDeviceName", PrintingDeviceName ?? string.Empty);
            SetValue(root, "PrintingDeviceAddress", PrintingDeviceAddress ?? string.Empty);
            SetValue(root, "PrintingTemplateId", PrintingTemplateId ?? string.Empty);
            SetValue(root, "PrintingPriceKindId", PrintingPriceKindId ?? string.Empty);
            SetValue(root, "PrintingSecondPriceKindId", PrintingSecondPriceKindId ?? string.Empty);
            SetValue(root, "PrinterType", PrinterType.ToString() ?? string.Empty);
            // Booleans are passed as objects and SetValue stores their XML text form, which the
            // bool cast in Read accepts.
            SetValue(root, "IsSinglePieceEntry", IsSinglePieceEntry);
            SetValue(root, "IsScanOfExciseMarkOnly", IsScanOfExciseMarkOnly);
            SetValue(root, "IsScanOfExciseMarkGroup", IsScanOfExciseMarkGroup);

            XElement serverListRoot = doc.Element("configuration").Element("serverList");

            // The old serverList is dropped and rebuilt from scratch, so servers removed from
            // ServerList or not flagged InServerList disappear from the file. The new section goes
            // at the end of configuration.
            if (serverListRoot != null)
            {
                doc.Element("configuration").Element("serverList").Remove();
            }

            serverListRoot = new XElement("serverList");

            foreach (ServerWrapper server in ServerList.Where(s => s.InServerList))
            {
                // ServerName and IpAddress must be non-null here, since an XAttribute cannot be
                // built with a null value; DataBaseType falls back to empty.
                serverListRoot.Add(new XElement("server",
                                                new XAttribute("ServerName", server.ServerName),
                                                new XAttribute("IpAddress", server.IpAddress),
                                                new XAttribute("DataBaseType", server.DataBaseType ?? string.Empty)));
            }
            
            doc.Element("configuration").Add(serverListRoot);

            // Output is indented UTF-8, and XmlWriter.Create overwrites the file at _settingsPath,
            // which is null until Read has run.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.UTF8;

            using (XmlWriter writer = XmlWriter.Create(_settingsPath, settings))
            {
                doc.Save(writer);
            }
        }

        /// <summary>
        /// Получение определённого параметра из разметки
        /// </summary>
        /// <param name="appSettings"> Разметка </param>
        /// <param name="key"> Ключ поиска определённого параметра для получения </param>
        private static XAttribute GetValue(XElement appSettings, string key)
        {
            // Matches children of any element name by their key attribute and returns the value
            // attribute of the first match. It returns null when no key matches or the match has
            // no value attribute. For example, for key PrinterType it finds the add element with
            // key="PrinterType".
            return
                (from x in appSettings.Elements() where (string)x.Attribute("key") == key select x.Attribute("value")).FirstOrDefault();
        }

        /// <summary>
        /// Изменение значения определённого параметра
        /// </summary>
        /// <param name="appSettings"> Разметка </param>
        /// <param name="key"> Ключ поиска определённого параметра для изменения </param>
        /// <param name="value"> Новое значение параметра </param>
        private static void SetValue(XElement appSettings, string key, object value)
        {
            // Only the first element with this key is changed; a duplicate key further down keeps
            // its old value.
            XElement element = appSettings.Elements().FirstOrDefault(x => (string)x.Attribute("key") == key);

            if (element != null)
            {
                // A null value removes the entry, while a non-null value replaces the text of its
                // value attribute.
                if (value != null)
                {
                    element.Attribute("value").SetValue(value);
                }
                else
                {
                    element.Remove();
                }
            }
            else
            {
                // New keys are appended as add elements at the end of appSettings; a null value
                // for an absent key changes nothing.
                if (value != null)
                {
                    element = new XElement("add", new XAttribute("key", key), new XAttribute("value", value));
                    appSettings.Add(element);
                }
            }
        }

        /// <summary>
        /// Загрузка настроек по умолчанию
        /// </summary>
        private static void LoadDefaults()
        {
            // Goes through the WebServiceAddress setter, so the default host also becomes the
            // current ServerList entry.
            WebServiceAddress = DefaultWebServiceAddress;
        }
        #endregion
    }
}
