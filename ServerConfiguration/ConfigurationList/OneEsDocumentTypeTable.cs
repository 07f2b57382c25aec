/*
 * Gives the XML shape of a document type table: an id, an optional base table id whose missing
 * entries OneEsConfigurationFile copies in, and documentType elements directly under the table.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BraroLin.IxbeNiaOnline.Common;

namespace BraroLin.TeldeLin.ServerConfiguration.ConfigurationList
{
    [Serializable]
    public class OneEsDocumentTypeTable
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlAttribute("baseId")]
        public string BaseId { get; set; }
        [XmlElement("documentType")]
        public List<DocumentTypeItem> DocumentTypes { get; set; }
    }
}
