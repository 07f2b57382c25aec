/*
 * Loads the configuration list XML into configurations, document type tables and platforms, then
 * resolves table inheritance. Each table with a BaseId receives clones of the base entries whose
 * Id it lacks. Resolution works through a pending list shared across recursive calls, so a base
 * table is completed before a derived table copies from it, even when the base comes later in the
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace BraroLin.TeldeLin.ServerConfiguration.ConfigurationList
{
    [Serializable]
    [XmlRoot("configurations")]
    public class OneEsConfigurationFile
    {
        [XmlArray("configurationList")]
        [XmlArrayItem("configuration")]
        public List<OneEsConfiguration> Configurations { get; set; }
        
        [XmlArray("documentTypeTables")]
        [XmlArrayItem("documentTypeTable")]
        public List<OneEsDocumentTypeTable> DocumentTypeTables { get; set; }
        
        [XmlArray("platforms")]
        [XmlArrayItem("platform")]
        public List<OneEsPlatform> Platforms { get; set; }

        /// <summary>
        /// Only LoadFrom creates instances from outside the class.
        /// </summary>
        private OneEsConfigurationFile()
        {
        }

        public static OneEsConfigurationFile LoadFrom(string filename)
        {
            OneEsConfigurationFile ret;
            var serializer = new XmlSerializer(typeof(OneEsConfigurationFile));
            // FileShare.Read lets other readers open the file at the same time; a missing file
            // throws.
            using (var stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ret = (OneEsConfigurationFile)serializer.Deserialize(stream);
            }
            // Inherited entries exist only in memory after this step and are never written back to
            // the file.
            ret.CopyInheritedDocumentTypes();
            return ret;
        }

        private void CopyInheritedDocumentTypes()
        {
            _tablesToCopy = new List<OneEsDocumentTypeTable>(DocumentTypeTables);
            // Each call removes at least the table it is given, so the loop ends once every table
            // has been handled.
            while (_tablesToCopy.Any())
                CopyInheritedDocumentTypes(_tablesToCopy.First());
        }

        private List<OneEsDocumentTypeTable> _tablesToCopy;

        private void CopyInheritedDocumentTypes(OneEsDocumentTypeTable table)
        {
            // Removal doubles as the visited mark: a table already resolved, or one still being
            // resolved because of a BaseId cycle, returns at once.
            if (!_tablesToCopy.Remove(table))
                return;

            if (!String.IsNullOrEmpty(table.BaseId))
            {
                // Single throws when no table, or more than one table, has the BaseId.
                var baseTable = DocumentTypeTables.Single(x => x.Id == table.BaseId);

                // Resolving the base first makes inheritance transitive: if C bases on B and B on
                // A, B gains A's entries before C copies from B, so C ends up with entries from
                // both.
                CopyInheritedDocumentTypes(baseTable);

                foreach (var baseDocumentType in baseTable.DocumentTypes)
                {
                    // Entries already in the derived table win over base entries with the same Id.
                    if (!table.DocumentTypes.Any(x => x.Id == baseDocumentType.Id))
                        table.DocumentTypes.Add(baseDocumentType.Clone());
                }
            }
        }
    }
}
