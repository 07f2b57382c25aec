/*
 * Describes one document type entry as XML attributes: boolean behaviour flags plus a nullable
 * fill mode that round-trips through a string attribute. The constructor applies each
 * DefaultValueAttribute by reflection, so a fresh or deserialized item starts from those defaults.
 * Clone gives the shallow copies that OneEsConfigurationFile adds to inheriting tables.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using BraroLin.IxbeNiaOnline.Common;

namespace BraroLin.TeldeLin.ServerConfiguration.ConfigurationList
{
    [Serializable]
    public class DocumentTypeItem : ICloneable
    {
        [XmlAttribute("id")]
        public DocumentType Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("writeCompleted")]
        [DefaultValue(true)]
        public bool WriteCompleted { get; set; }
        [XmlAttribute("keepCompleted")]
        [DefaultValue(false)]
        public bool KeepCompleted { get; set; }
        [XmlAttribute("askForFillMode")]
        [DefaultValue(false)]
        public bool AskForFillMode { get; set; }
        
        /// <summary>
        /// Null means no default fill mode; its XML text form is handled by DefaultFillModeString.
        /// </summary>
        public DocumentFillMode? DefaultFillMode { get; set; }

        [XmlAttribute("defaultFillMode")]
        public string DefaultFillModeString
        {
            get { return (DefaultFillMode != null) ? DefaultFillMode.ToString() : null; }
            // Parsing ignores case; null or empty text gives null, and an unknown name throws.
            set { DefaultFillMode = !String.IsNullOrEmpty(value) ? (DocumentFillMode)Enum.Parse(typeof(DocumentFillMode), value, true) : default(DocumentFillMode?); }
        }
        [XmlAttribute("hasFactQtyColumn")]
        [DefaultValue(false)]
        public bool HasFactQtyColumn { get; set; }
        [XmlAttribute("archiveFinished")]
        [DefaultValue(false)]
        public bool ArchiveFinished { get; set; }
        
        public DocumentTypeItem()
        {
            // Если в атрибутах класса есть классы DefaultValueAttribute, выставляем эти значения, чтобы выполнять приведение типов.
            foreach (var propInfo in this.GetType().GetProperties())
            {
                var attr = propInfo.GetCustomAttributes(typeof (DefaultValueAttribute), true).FirstOrDefault() as
                           DefaultValueAttribute;
                if (attr != null)
                    propInfo.SetValue(this, attr.Value, null);
            }
        }

        public DocumentTypeItem Clone()
        {
            // MemberwiseClone copies each property's backing field into a new item, so adding or
            // replacing items in one table's list does not change the other table's list.
            return (DocumentTypeItem) MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
