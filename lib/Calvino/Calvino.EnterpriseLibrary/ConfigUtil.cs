using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Calvino.EnterpriseLibrary
{
    public static class ConfigUtil
    {
        /// <summary>
        /// The section of a config file beside the program (its name in any case, as the callers spell it both ways).
        /// </summary>
        public static AppSettingsSection GetConfigFileSection(string configFileName, string sectionName)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string path = Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), configFileName, StringComparison.OrdinalIgnoreCase))
                          ?? Path.Combine(folder, configFileName);
            var map = new ExeConfigurationFileMap { ExeConfigFilename = path };
            return (AppSettingsSection)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection(sectionName);
        }
    }
}
