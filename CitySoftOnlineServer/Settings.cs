using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.ServerConfiguration;
using BraroLin.TeldeLin.ServerConfiguration.ConfigSections;
using BraroLin.TeldeLin.ServerConfiguration.ConfigurationList;

namespace BraroLin.IxbeNiaOnline.Server
{
  /// <summary>
  /// Настройки сервера: appSettings файла конфигурации программы, параметры подключения к 1С из
  /// <see cref="Consts.Settings.ServerConfigName"/> (секция oneEsConfiguration) и описание конфигураций 1С
  /// из файла конфигураций (appSettings ConfigurationsFile).
  /// </summary>
  internal class Settings
  {
    /// <summary>
    /// Null until Reload succeeds, so every property reading these fields throws
    /// NullReferenceException before the first Reload.
    /// </summary>
    private OneEsConfigurationSection _connection;
    private OneEsConfiguration _configuration;
    private OneEsPlatform _platform;
    private OneEsDocumentTypeTable _documentTypeTable;
    /// <summary>
    /// Starts empty, so until SetDocumentTypeNames is called lookups return null and
    /// GetDefaultTypeName faults with UnknownDocumentType.
    /// </summary>
    private List<DocumentTypeName> _documentTypeNames = new List<DocumentTypeName>();

    public Settings()
    {
      // Throws if VersionString is not in a form System.Version can parse.
      Version = new Version(VersionConsts.VersionString);
    }

    public Version Version { get; private set; }
    public string VersionDisplay { get { return Version.ToString(); } }

    public string DataFolder { get; private set; }
    public string LocalDatabasePath { get; private set; }
    public string PrintingTemplatesFolder { get; private set; }
    public int MaxDocCount { get; private set; }
    public TimeSpan SynchronizeDataInterval { get; set; }
    public TimeSpan BackupTime { get; set; }
    public string DiscoveryAddress { get; private set; }

    public string CertificateThumbprint { get { return _connection.CertificateThumbprint; } }

    public string OneEsConfigurationName { get { return _configuration.Name; } }
    public string OneEsObjectProgId { get { return _platform.ProgId; } }
    public bool OneEsObjectIsApp { get { return _platform.IsApp; } }
    public string OneEsAppVersionMajor { get { return _platform.AppVersionMajor; } }
    public Version OneEsAppVersion { get { return _connection.AppVersion; } }
    public string OneEsConnectionString { get { return _connection.ConnectionString; } }
    public bool OneEsIs64 { get { return _connection.Is64; } }
    public string OneEsExternalProcessorPath { get; private set; }
    public bool OneEsUseContractorGroups { get { return _configuration.UseContractorGroups; } }
    public bool OneEsUseContracts { get { return _configuration.UseContracts; } }
    public bool OneEsUseShops { get { return _configuration.UseShops; } }
    public bool OneEsUsePartners { get { return _configuration.UsePartners; } }
    public bool OneEsStorageIsBoundToCompany { get { return _configuration.StorageIsBoundToCompany; } }
    public bool OneEsAllowNoCharacteristic { get { return _configuration.AllowNoCharacteristic; } }

    /// <summary>
    /// Перечитывает настройки из файлов.
    /// </summary>
    public void Reload()
    {
      var appSettings = ConfigurationManager.AppSettings;
      // Relative paths are resolved against the application base directory, so the process working
      // directory does not matter. The folder is created here so later file access finds it.
      DataFolder = GetPath(appSettings["DataFolder"] ?? "Data");
      Directory.CreateDirectory(DataFolder);
      LocalDatabasePath = Path.Combine(DataFolder, appSettings["LocalDatabaseFileName"] ?? "CitySoftOnline.db");
      PrintingTemplatesFolder = GetPath(appSettings["PrintingTemplatesFolder"] ?? "Templates");
      Directory.CreateDirectory(PrintingTemplatesFolder);
      // A malformed value makes int.Parse or TimeSpan.Parse throw. Reload then stops partway,
      // keeping the properties already assigned above and the old values below.
      MaxDocCount = int.Parse(appSettings["MaxDocCount"] ?? "100");
      SynchronizeDataInterval = TimeSpan.Parse(appSettings["SynchronizeDataInterval"] ?? "00:10:00");
      BackupTime = TimeSpan.Parse(appSettings["BackupTime"] ?? "03:00:00");
      DiscoveryAddress = appSettings["DiscoveryAddress"] ?? "127.0.0.1";

      var serverConfigPath = GetPath(Consts.Settings.ServerConfigName);
      // Runs before the file is opened, so the section is read from the upgraded file.
      ConfigurationTools.UpgradeConfiguration(serverConfigPath);
      var serverConfig = ConfigurationManager.OpenMappedExeConfiguration(
        new ExeConfigurationFileMap { ExeConfigFilename = serverConfigPath }, ConfigurationUserLevel.None);
      // A missing section gives null. A section of another type makes the cast throw
      // InvalidCastException.
      _connection = (OneEsConfigurationSection)serverConfig.GetSection("oneEsConfiguration");
      if (_connection == null)
      {
        throw new ConfigurationErrorsException("В файле " + serverConfigPath + " нет секции oneEsConfiguration.");
      }

      var configurationsPath = GetPath(appSettings["ConfigurationsFile"] ?? "Configurations.xml");
      var configurations = OneEsConfigurationFile.LoadFrom(configurationsPath);
      // SingleOrDefault throws InvalidOperationException if two configurations share the same Id;
      // none gives null.
      _configuration = configurations.Configurations.SingleOrDefault(x => x.Id == _connection.ConfigurationId);
      if (_configuration == null)
      {
        throw new ConfigurationErrorsException("Конфигурация 1С " + _connection.ConfigurationId + " не описана в " + configurationsPath);
      }
      _platform = configurations.Platforms.SingleOrDefault(x => x.Id == _connection.PlatformId);
      if (_platform == null)
      {
        throw new ConfigurationErrorsException("Платформа 1С " + _connection.PlatformId + " не описана в " + configurationsPath);
      }
      // A missing document type table is not an error. An empty table is substituted, so every
      // document type gets default settings.
      _documentTypeTable = configurations.DocumentTypeTables.SingleOrDefault(x => x.Id == _configuration.DocumentTypeTableId)
        ?? new OneEsDocumentTypeTable { Id = _configuration.DocumentTypeTableId, DocumentTypes = new List<DocumentTypeItem>() };
      // An empty ExternalProcessor gives null, not the base directory.
      OneEsExternalProcessorPath = string.IsNullOrEmpty(_configuration.ExternalProcessor) ? null : GetPath(_configuration.ExternalProcessor);
    }

    /// <summary>
    /// Запоминает типы документов, поддерживаемые 1С.
    /// </summary>
    public void SetDocumentTypeNames(List<DocumentTypeName> documentTypeNames)
    {
      // The list reference is stored as-is, so later changes made through it are seen here.
      _documentTypeNames = documentTypeNames;
    }

    /// <summary>
    /// Тип документа 1С по виду документов и имени; без имени — единственный тип этого вида.
    /// </summary>
    public DocumentTypeName GetDocumentTypeName(DocumentType type, string typeName)
    {
      // With a name, the match is exact, null if nothing matches, and duplicates are not checked.
      if (!string.IsNullOrEmpty(typeName))
      {
        return _documentTypeNames.FirstOrDefault(x => x.DocumentType == type && x.TypeName == typeName);
      }
      var names = _documentTypeNames.Where(x => x.DocumentType == type).ToList();
      // No name and no type of this kind returns null. More than one is a fault, because no
      // default can be chosen.
      if (names.Count > 1)
      {
        throw new FaultException(new FaultReason(string.Format("Для вида документов {0} в 1С задано несколько типов документов.", type)),
          new FaultCode(FaultCodes.MultipleNamesForDocumentType));
      }
      return names.FirstOrDefault();
    }

    /// <summary>
    /// Имя типа документа 1С по умолчанию для вида документов.
    /// </summary>
    public string GetDefaultTypeName(DocumentType type)
    {
      var name = GetDocumentTypeName(type, null);
      if (name == null)
      {
        throw new FaultException(new FaultReason(string.Format("Вид документов {0} не поддерживается конфигурацией 1С.", type)),
          new FaultCode(FaultCodes.UnknownDocumentType));
      }
      return name.TypeName;
    }

    /// <summary>
    /// Табличная часть документа по умолчанию: единственная табличная часть его типа, а для документа,
    /// уже существующего в 1С (<paramref name="hasReference"/>), — первая из них.
    /// </summary>
    public string GetDefaultTableName(Document document, bool hasReference)
    {
      // An unknown type or one with no tables gives null. For tables ["A","B"] the result is null
      // without a reference and "A" with one.
      var tableNames = GetDocumentTypeName(document.DocumentType, document.TypeName)?.TableNames;
      if (tableNames == null || tableNames.Length == 0)
      {
        return null;
      }
      return tableNames.Length == 1 || hasReference ? tableNames[0] : null;
    }

    public DocumentFillMode? GetDefaultFillMode(DocumentType type)
    {
      // GetDocumentTypeSettings always supplies ConfigurationProperties, so this never
      // dereferences null.
      return GetDocumentTypeSettings(type).ConfigurationProperties.DefaultFillMode;
    }

    /// <summary>
    /// Настройки вида документов из таблицы типов документов конфигурации 1С.
    /// </summary>
    public DocumentTypeSettings GetDocumentTypeSettings(DocumentType type)
    {
      // A new object is built on every call. For a type missing from the table, the fallback item
      // is named after the enum value.
      return new DocumentTypeSettings
      {
        DocumentType = type,
        ConfigurationProperties = _documentTypeTable.DocumentTypes.FirstOrDefault(x => x.Id == type)
          ?? new DocumentTypeItem { Id = type, Name = type.ToString() },
      };
    }

    private static string GetPath(string path)
    {
      // If path is absolute, Combine returns it unchanged. GetFullPath resolves ".." segments.
      return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
    }
  }

  /// <summary>
  /// Настройки вида документов.
  /// </summary>
  internal class DocumentTypeSettings
  {
    public DocumentType DocumentType { get; set; }
    public DocumentTypeItem ConfigurationProperties { get; set; }
  }
}
