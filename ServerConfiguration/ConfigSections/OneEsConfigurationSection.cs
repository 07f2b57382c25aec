/*
 * Exposes a .NET configuration section whose attributes are read and written through the
 * ConfigurationSection indexer, keyed by their XML attribute names. Most values pass straight
 * through as strings or a bool. Two private string properties back typed wrappers: the search
 * priority is parsed into the SearchPriority enum, and the app version into System.Version.
 * ToString gives a one-line summary of part of the settings.
 */
using System;
using System.Configuration;

namespace BraroLin.TeldeLin.ServerConfiguration.ConfigSections
{
    /// <summary>
    /// Values are parsed by name from the comConnectorSearchPriority attribute, so renaming a
    /// member breaks existing config files; RegisteredNewest is used when that attribute is empty.
    /// </summary>
    public enum SearchPriority
    {
        RegisteredNewest,
        Registered,
        Newest,
        Fixed
    }

    public class OneEsConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("id")]
        public string ConfigurationId
        {
            get { return (string) this["id"]; }
            set { this["id"] = value; }
        }

        [ConfigurationProperty("connectionString")]
        public string ConnectionString
        {
            get { return (string) this["connectionString"]; }
            set { this["connectionString"] = value; }
        }

        [ConfigurationProperty("serverName")]
        public string ServerName
        {
            get { return (string) this["serverName"]; }
            set { this["serverName"] = value; }
        }

        [ConfigurationProperty("platformId")]
        public string PlatformId
        {
            get { return (string) this["platformId"]; }
            set { this["platformId"] = value; }
        }

        [ConfigurationProperty("certificateThumbprint")]
        public string CertificateThumbprint
        {
            get { return (string)this["certificateThumbprint"]; }
            set { this["certificateThumbprint"] = value; }
        }

        [ConfigurationProperty("is64")]
        public bool Is64
        {
            get { return (bool) this["is64"]; }
            set { this["is64"] = value; }
        }

        [ConfigurationProperty("comConnectorSearchPriority")]
        private string ComConnectorSearchPriorityValue
        {
            get { return (string) this["comConnectorSearchPriority"]; }
            set { this["comConnectorSearchPriority"] = value; }
        }

        /// <summary>
        /// Reads and writes go through the private string property, so the stored attribute always
        /// holds an enum name.
        /// </summary>
        public SearchPriority ComConnectorSearchPriority
        {
            get
            {
                var sp = ComConnectorSearchPriorityValue;
                var priority = SearchPriority.RegisteredNewest;
                // An empty or missing value keeps RegisteredNewest; otherwise Enum.Parse is
                // case-sensitive here, so "fixed" throws while "Fixed" gives SearchPriority.Fixed.
                if (!String.IsNullOrEmpty(sp))
                    priority = (SearchPriority) Enum.Parse(typeof(SearchPriority), ComConnectorSearchPriorityValue);
                return priority;
            }
            set
            {
                // Stores the member name, for example "Newest", which the getter parses back to
                // the same value.
                ComConnectorSearchPriorityValue = value.ToString();
            }
        }

        [ConfigurationProperty("appVersion")]
        private string AppVersionString
        {
            get { return (string) this["appVersion"]; }
            set { this["appVersion"] = value; }
        }

        public Version AppVersion
        {
            get
            {
                var versionString = AppVersionString;
                // IsNullOrEmpty covers both an absent and an empty attribute; non-empty text needs
                // two to four numeric parts, so "8.3.10" gives 8.3.10 and malformed text throws.
                return String.IsNullOrEmpty(versionString) ? null : Version.Parse(versionString);
            }
            set
            {
                // A null version writes a null string, which the getter then reports as a null
                // version.
                AppVersionString = value != null ? value.ToString() : null;
            }
        }

        public override string ToString()
        {
            // Only id, connectionString, platformId and is64 are shown; the other settings are
            // left out.
            return
                String.Format("id=\"{0}\", connectionString=\"{1}\", platformId=\"{2}\", is64={3}",
                    ConfigurationId, ConnectionString, PlatformId, Is64);
        }
    }
}
