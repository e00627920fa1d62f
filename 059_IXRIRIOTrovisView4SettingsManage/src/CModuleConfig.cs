/*
 * Loads one module's XML configuration when an instance is built and serves its values through
 * lookup methods. The constructor finds the file through getModuleConfigPath, which prefers a copy
 * in the per-user local files folder over the one in the module directory. It then fills the
 * filename-format and password dictionaries and the setting fields from the
 * "_FilenameFormatStrings", "_Settings" and "_Levels" tables. A missing file throws
 * FileNotFoundException, so no instance exists without a loaded file.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.TrovisView4SettingsManager
{
    internal class CModuleConfig
    {
        /// <summary>
        /// Keyed by version string; stays empty when the file has no "_FilenameFormatStrings"
        /// table, so getFilenameFormatString then returns null for every version.
        /// </summary>
        private Dictionary<string, string> m_filenameFormatStringsDict = new Dictionary<string, string>();
        private Dictionary<int, string> m_userLevelPasswordDict = new Dictionary<int, string>();

        /// <summary>
        /// Stays true when "_Settings" has no "hasSCSServerDialog" row.
        /// </summary>
        private bool m_bHasSCSServerDialog = true;

        /// <summary>
        /// Stays null when "_Settings" has no "defaultUserLevel" row, which leaves the fallback to
        /// callers.
        /// </summary>
        private int? m_nDefaultUserLevel = null;

        public CModuleConfig(string a_strModuleFullKey)
        {
            moduleFullKey = a_strModuleFullKey;

            string strConfigPath = getModuleConfigPath(a_strModuleFullKey, out bool bIsLocalPath);
            usesLocalPathConfig = bIsLocalPath;
            if (File.Exists(strConfigPath))
            {
                CTurboDataSet moduleConfigDataSet = new CTurboDataSet();
                moduleConfigDataSet.readXml(strConfigPath);

                // This table is optional, while the "_Settings" and "_Levels" tables below are
                // read without a null check.
                CTurboDataTable a_filenameFormatStrings = moduleConfigDataSet.getTable("_FilenameFormatStrings");
                if (a_filenameFormatStrings != null)
                {
                    // ToDictionary throws ArgumentException if two rows share the same Version.
                    this.m_filenameFormatStringsDict = a_filenameFormatStrings.rows.ToDictionary(
                        (CTurboDataTableRow row) => row["Version"],
                        (CTurboDataTableRow row) => row["FilenameFormatString"]);
                }

                var settingsTable = moduleConfigDataSet.getTable("_Settings");

                // In "_Settings" the setting's key sits in the Value column and its value in the
                // Name column, so each lookup matches on Value and parses Name.
                this.isFilenameFormatEnabled = bool.Parse(settingsTable.rows.FirstOrDefault(row => row["Value"] == "enableFilenameFormat")["Name"]);

                var defaultUserLevelRow = settingsTable.rows.FirstOrDefault(row => row["Value"] == "defaultUserLevel");
                if (defaultUserLevelRow is not null)
                {
                    this.m_nDefaultUserLevel = int.Parse(defaultUserLevelRow["Name"]);
                }

                var hasScsServerDialogSection = settingsTable.rows.FirstOrDefault(row => row["Value"] == "hasSCSServerDialog");
                if (hasScsServerDialogSection is not null)
                {
                    this.m_bHasSCSServerDialog = bool.Parse(hasScsServerDialogSection["Name"]);
                }

                var levelsTable = moduleConfigDataSet.getTable("_Levels");

                // Level IDs are parsed as integers, and a non-numeric or repeated ID makes
                // construction throw.
                this.m_userLevelPasswordDict = levelsTable.rows.ToDictionary
                                (
                                    (CTurboDataTableRow row) => int.Parse(row["ID"]),
                                    (CTurboDataTableRow row) => row["Password"]
                                );

                moduleAddOns = CAddOnDesc.loadAddOnConfigs(moduleConfigDataSet);
            }
            else
            {
                throw new FileNotFoundException(strConfigPath);
            }
        }

        public string moduleFullKey { get; }

        public bool usesLocalPathConfig { get; }

        internal IEnumerable<CAddOnDesc> moduleAddOns { get; private set; }

        public bool isFilenameFormatEnabled { get; }

        internal static string getModuleConfigPath(string a_strModuleFullKey, out bool a_bIsLocalPath)
        {
            string[] keys = a_strModuleFullKey.Split('\\');
            // The full key is split on backslashes and its second part names the file, e.g.
            // "Fam\\Mod" gives "ModuleConfig_Mod.xml"; the first part is not used here.
            string confFileName = "ModuleConfig_" + keys[1] + ".xml";
            string strModuleDirectory = CSettingsManager.getModuleDirectory(a_strModuleFullKey, false);
            string strModuleConfig = Path.Combine(strModuleDirectory, confFileName);

            string localPathModuleConfig = Path.Combine(CWindowsSettingsManagerProvider.trovisViewLocalFilesPath, confFileName);

            string strReturnConfig = strModuleConfig;
            // A file in the local files folder wins over the one in the module directory, and the
            // out flag records which one was chosen.
            if (File.Exists(localPathModuleConfig))
            {
                strReturnConfig = localPathModuleConfig;
                a_bIsLocalPath = true;
            }
            else
            {
                a_bIsLocalPath = false;
            }

            return strReturnConfig;
        }

        public string getFilenameFormatString(string a_strVersion)
        {
            // Returns null for an unknown version instead of throwing.
            if (m_filenameFormatStringsDict.ContainsKey(a_strVersion))
            {
                return m_filenameFormatStringsDict[a_strVersion];
            }
            return null;
        }

        public string getUserLevelPassword(int a_nUserLevel)
        {
            return m_userLevelPasswordDict.ContainsKey(a_nUserLevel) ? m_userLevelPasswordDict[a_nUserLevel] : null;
        }

        public int? getDefaultUserLevel()
        {
            return this.m_nDefaultUserLevel;
        }

        public bool getHasSCSServerDialog()
        {
            return this.m_bHasSCSServerDialog;
        }
    }
}
