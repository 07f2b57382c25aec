/*
 * Upgrades an application config file in place by editing the oneEsConfiguration element under its
 * configuration root. It removes the documentListDays attribute, maps old configuration ids to new
 * ones, and sets a platform id where the old id implies one, logging each change. The document is
 * loaded with whitespace preserved and saved only when something changed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using log4net;

namespace BraroLin.TeldeLin.ServerConfiguration
{
    public static class ConfigurationTools
    {
        private static readonly ILog _log = LogManager.GetLogger("ConfigurationTools");
        public static void UpgradeConfiguration(string filename)
        {
            var changed = false;
            // PreserveWhitespace keeps the original layout when the file is saved back.
            var configurationFile = XDocument.Load(filename, LoadOptions.PreserveWhitespace);
            var configurations = configurationFile.Element("configuration");
            // Without the root or section element there is nothing to upgrade and the file is not
            // written.
            if (configurations == null)
                return;
            var config = configurations.Element("oneEsConfiguration");
            if (config == null)
                return;
            var durationAttr = config.Attribute("documentListDays");
            if (durationAttr != null)
            {
                // удалить свойство documentListDays
                _log.InfoFormat("Обновление конфигурационного файла: удалён атрибут documentListDays");
                durationAttr.Remove();
                changed = true;
            }
            var idAttr = config.Attribute("id");
            var platformIdAttr = config.Attribute("platformId");

            string newConfigurationId = null;
            string suggestedPlatformId = null;
            // A missing id casts to null and matches no case, so nothing changes; for
            // id="trade_103_82" the id becomes "trade_10_3" and platformId becomes "8_2".
            switch ((string)idAttr)
            {
                // Only the id changes here; any existing platformId is kept.
                case "trade":
                    newConfigurationId = "trade_11_3";
                    suggestedPlatformId = null;
                    break;
                case "trade_11_1_83":
                    newConfigurationId = "trade_11_1";
                    suggestedPlatformId = "8_3";
                    break;
                case "trade_11_2_83":
                    newConfigurationId = "trade_11_2";
                    suggestedPlatformId = "8_3";
                    break;
                case "trade_11_3_83":
                    newConfigurationId = "trade_11_3";
                    suggestedPlatformId = "8_3";
                    break;
                case "trade_103_82":
                    newConfigurationId = "trade_10_3";
                    suggestedPlatformId = "8_2";
                    break;
                case "trade_103_83":
                    newConfigurationId = "trade_10_3";
                    suggestedPlatformId = "8_3";
                    break;
                case "unf_16":
                    newConfigurationId = "unf_1_6";
                    suggestedPlatformId = "8_3";
                    break;
                case "retail":
                    // suggestedPlatformId is still null here, so only a missing or empty
                    // platformId is filled in, and the id "retail" itself stays.
                    if (String.IsNullOrEmpty((string)platformIdAttr) && String.IsNullOrEmpty(suggestedPlatformId))
                        suggestedPlatformId = "8_3";
                    break;
            }
            if (!String.IsNullOrEmpty(newConfigurationId))
            {
                changed = true;
                _log.InfoFormat("Обновление конфигурационного файла: код конфигурации сменен с \"{0}\" на \"{1}\"",
                    (string)idAttr, newConfigurationId);
                idAttr.Value = newConfigurationId;
            }
            // A suggested value replaces any existing platformId, so "trade_11_2_83" with
            // platformId="8_2" ends with platformId="8_3".
            if (!String.IsNullOrEmpty(suggestedPlatformId))
            {
                changed = true;
                _log.InfoFormat("Обновление конфигурационного файла: код платформы сменен с \"{0}\" на \"{1}\"",
                    (string)platformIdAttr, suggestedPlatformId);
                if (platformIdAttr != null)
                    platformIdAttr.Value = suggestedPlatformId;
                else
                {
                    // A missing attribute is created and added at the end of the element's
                    // attributes.
                    platformIdAttr = new XAttribute("platformId", suggestedPlatformId);
                    config.Add(platformIdAttr);
                }
            }
            // A second run saves nothing: new ids match no case, documentListDays is already gone,
            // and "retail" then has a platformId.
            if (changed)
                configurationFile.Save(filename);
        }
    }
}
