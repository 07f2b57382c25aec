/*
 * Holds the XML-attribute record for one platform entry: id, name, prog id, an IsApp flag and the
 * app major version kept as text.
 */
using System.Xml.Serialization;

namespace BraroLin.TeldeLin.ServerConfiguration.ConfigurationList
{
    public class OneEsPlatform
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("progId")]
        public string ProgId { get; set; }
        [XmlAttribute("isApp")]
        public bool IsApp { get; set; }
        [XmlAttribute("appVersionMajor")]
        public string AppVersionMajor { get; set; }
    }
}
