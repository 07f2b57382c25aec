/*
 * Holds plain XML-attribute records for the configuration list. Each OneEsConfiguration carries an
 * id, a name, a document type table id and boolean feature flags. ExternalProcessorSettings holds
 * a file name and prog id pair.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace BraroLin.TeldeLin.ServerConfiguration.ConfigurationList
{
    public class ExternalProcessorSettings
    {
        [XmlAttribute("fileName")]
        public string FileName { get; set; }
        [XmlAttribute("progId")]
        public string ProgId { get; set; }
    }

    public class OneEsConfiguration
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("documentTypeTableId")]
        public string DocumentTypeTableId { get; set; }
        [XmlAttribute("useContractorGroups")]
        public bool UseContractorGroups { get; set; }
        [XmlAttribute("useContracts")]
        public bool UseContracts { get; set; }
        [XmlAttribute("useShops")]
        public bool UseShops { get; set; }
        [XmlAttribute("usePartners")]
        public bool UsePartners { get; set; }
        [XmlAttribute("storageIsBoundToCompany")]
        public bool StorageIsBoundToCompany { get; set; }
        /// <summary>
        /// Only this flag carries DefaultValue, so the serializer omits it when false, while the
        /// other bools are written whatever their value.
        /// </summary>
        [XmlAttribute("allowNoCharacteristic")]
        [DefaultValue(false)]
        public bool AllowNoCharacteristic { get; set; }
        [XmlAttribute("externalProcessor")]
        public string ExternalProcessor { get; set; }
    }
}
