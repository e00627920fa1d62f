using System.Collections.Generic;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// Access to the installation settings for the whole program. The program connects the
    /// provider at start before any setting is read.
    /// </summary>
    public static class CSettingsManager
    {
        /// <summary>
        /// The provider all settings are read from.
        /// </summary>
        public static ITV4SettingsProvider settingsProvider { get; set; }

        /// <summary>
        /// Full keys ("Family\ModuleKey") of all installed modules.
        /// </summary>
        public static string[] installedModulesKeys
        {
            get { return settingsProvider.getInstalledModulesFullKeys(); }
        }

        public static string getModuleDirectory(string a_strModuleFullKey, bool a_bSearchCurrentUserAlso)
        {
            return settingsProvider.getModuleDirectory(a_strModuleFullKey, a_bSearchCurrentUserAlso);
        }

        public static string getModuleDatabaseName(string a_strModuleFullKey)
        {
            return settingsProvider.getModuleDatabaseName(a_strModuleFullKey);
        }

        public static IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey)
        {
            return settingsProvider.getInstalledAddOns(a_strModuleFullKey);
        }
    }
}
