using System.Collections.Generic;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// Source of the installation settings: installed modules, where a module's files are and which
    /// add-ons the program offers for a module.
    /// </summary>
    public interface ITV4SettingsProvider
    {
        /// <summary>
        /// Full keys ("Family\ModuleKey") of all installed modules.
        /// </summary>
        string[] getInstalledModulesFullKeys();

        /// <summary>
        /// Directory of the module's files (database, language file, module configuration).
        /// </summary>
        string getModuleDirectory(string a_strModuleFullKey, bool a_bSearchCurrentUserAlso);

        /// <summary>
        /// File name of the module's database within its directory.
        /// </summary>
        string getModuleDatabaseName(string a_strModuleFullKey);

        /// <summary>
        /// Add-ons enabled for the module: application, family and module configuration merged by add-on name.
        /// </summary>
        IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey);
    }
}
