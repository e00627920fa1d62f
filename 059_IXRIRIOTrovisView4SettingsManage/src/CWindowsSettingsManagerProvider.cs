/*
 * Answers settings questions for modules and families by layering sources: a per-user registry
 * value comes first, then the family and module XML configuration held by CFamilyConfig, and for
 * families absent from that configuration the local machine registry. In nightly builds the local
 * machine registry is skipped, and lookups that would need it throw NotSupportedException. Module
 * full keys are backslash-separated, with the family first and the module second. The family part
 * indexes CFamilyConfig.families, and the whole key indexes that family's modules. Writes go only
 * to the current user registry.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TrovisView4SettingsManager
{
    public class CWindowsSettingsManagerProvider
    : ITV4SettingsProvider
    {
        /// <summary>
        /// Both registry wrappers are static, so every instance and every static member reads and
        /// writes through the same two objects.
        /// </summary>
        private static CCurrentUserTrovisRegistry m_CurrentUserTrovisRegistry = new CCurrentUserTrovisRegistry();
        private static CLocalMachineTrovisRegistry m_LocalMachineTrovisRegistry = new CLocalMachineTrovisRegistry();

        public static string languageDefault
        {
            get
            {
                return m_CurrentUserTrovisRegistry.languageDefault;
            }
            set
            {
                m_CurrentUserTrovisRegistry.languageDefault = value;
            }
        }

        public static string lastUsedModule
        {
            get { return m_CurrentUserTrovisRegistry.lastUsedModule; }
            set { m_CurrentUserTrovisRegistry.lastUsedModule = value; }
        }

        public static string trovisViewInstallPath => getTrovisViewInstallPath();

        public static string trovisViewLocalFilesPath
        {
            get
            {
                // This is the per-user local application data folder plus a fixed subfolder, and
                // getModuleConfigPath in CModuleConfig looks here first for module configuration
                // files.
                string path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                , "IXRIRIO AG\\TROVIS-VIEW 4");
                // Nightly builds get a separate folder by appending " Nightly", which keeps their
                // local files apart from those of regular builds.
                if (BetaVersionAttribute.isNightlyBuildAppDomain())
                {
                    path = path + " Nightly";
                }
                return path;
            }
        }

        /// <summary>
        /// Recomputed on every read.
        /// </summary>
        public static string[] installedModulesKeys => getInstalledModulesFullKeysInternal();

        public static string[] installedFamilies => getInstalledFamilies();

        public IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey)
        {
            return CApplicationConfig.getInstalledAddOns(a_strModuleFullKey);
        }   

        public static bool isFamilyConfigInLocalPath(string a_strModuleFullKey)
        {
            string[] keys = a_strModuleFullKey.Split('\\');
            // Throws KeyNotFoundException when the family part is not a key of
            // CFamilyConfig.families.
            return CFamilyConfig.families[keys[0]].usesLocalPathConfig;
        }

        public static bool isModuleConfigInLocalPath(string a_strModuleFullKey)
        {
            string[] keys = a_strModuleFullKey.Split('\\');
            return CFamilyConfig.families[keys[0]].modules[a_strModuleFullKey].usesLocalPathConfig;
        }

        private static string getTrovisViewInstallPath()
        {
            // Starts from the folder of the entry assembly.
            string directory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            // When running from a build output folder, the path is cut at "\bin\debug", matched
            // case-insensitively, so "X\Bin\Debug\net" becomes "X". A match at index 0 is not cut
            // because the test is > 0. The release check below runs on the already shortened path.
            int binDebugPathStart = directory.ToLowerInvariant().IndexOf("\\bin\\debug", StringComparison.Ordinal);
            if (binDebugPathStart > 0)
            {
                directory = directory.Substring(0, binDebugPathStart);
            }

            int binReleasePathStart = directory.ToLowerInvariant().IndexOf("\\bin\\release", StringComparison.Ordinal);
            if (binReleasePathStart > 0)
            {
                directory = directory.Substring(0, binReleasePathStart);
            }

            return directory;
        }

        public string[] getInstalledModulesFullKeys()
        {
            return getInstalledModulesFullKeysInternal();
        }

        private static string[] getInstalledModulesFullKeysInternal()
        {
            IEnumerable<string> moduleConfigInstalledKeys = Array.Empty<string>();
            // Collects the module keys of every configured family; on the early-return path below,
            // these are returned without Distinct.
            foreach (CFamilyConfig familyConfig in CFamilyConfig.families.Values)
            {
                moduleConfigInstalledKeys = moduleConfigInstalledKeys.Concat(familyConfig.moduleFullKeys);
            }

            // Nightly builds, and machines without a local machine module list, get only the
            // configuration keys.
            if (BetaVersionAttribute.isNightlyBuildAppDomain() || m_LocalMachineTrovisRegistry.installedModulesKeys == null)
            {
                return moduleConfigInstalledKeys.ToArray();
            }

            // Otherwise the configured keys and the registry keys are merged, and Distinct drops
            // keys present in both.
            IEnumerable<string> installedKeys = moduleConfigInstalledKeys.Concat(m_LocalMachineTrovisRegistry.installedModulesKeys).Distinct();

            return installedKeys.ToArray();
        }

        private static string[] getInstalledFamilies()
        {
            // Same layering as the module keys: registry families come first, then configured
            // ones, with duplicates removed.
            if (!BetaVersionAttribute.isNightlyBuildAppDomain() && m_LocalMachineTrovisRegistry.installedFamilies is not null)
            {
                return m_LocalMachineTrovisRegistry.installedFamilies.Concat(CFamilyConfig.families.Keys).Distinct().ToArray();
            }
            else
            {
                return CFamilyConfig.families.Keys.ToArray();
            }
        }

        public static void setUserLevelPassword(string a_strModuleFullKey, int a_nUserLevel, string a_strPassword)
        {
            m_CurrentUserTrovisRegistry.writeUserLevelPassword(a_strModuleFullKey, a_nUserLevel, a_strPassword);
        }

        public static string getUserLevelPassword(string a_strModuleFullKey, int a_nUserLevel)
        {
            string[] keys = a_strModuleFullKey.Split('\\');
            // A password stored for the current user overrides the one in the module
            // configuration, and the configured one may itself be null when the level is not
            // listed there.
            var a_strPassword = m_CurrentUserTrovisRegistry.readUserLevelPassword(a_strModuleFullKey, a_nUserLevel);
            // This lookup runs before the registry result is checked, so the family and module
            // must be configured even when a user password exists.
            var defaultPassword = CFamilyConfig.families[keys[0]].modules[a_strModuleFullKey].getUserLevelPassword(a_nUserLevel);

            if (a_strPassword != null)
            {
                return a_strPassword;
            }
            else
            {
                return defaultPassword;
            }
        }

        public static void setLastUserLevel(string a_strModuleFullKey, int a_nUserLevel)
        {
            m_CurrentUserTrovisRegistry.writeLastUserLevel(a_strModuleFullKey, a_nUserLevel);
        }

        public static int getStartupUserLevel(string a_strModuleFullKey)
        {
            // The last level written by setLastUserLevel wins; without it, getDefaultUserLevel
            // supplies the configured default or 0.
            var userLevel = m_CurrentUserTrovisRegistry.readLastUserLevel(a_strModuleFullKey);

            userLevel = userLevel ?? getDefaultUserLevel(a_strModuleFullKey);

            return userLevel.Value;
        }

        public static int getDefaultUserLevel(string a_strModuleFullKey)
        {
            string[] keys = a_strModuleFullKey.Split('\\');
            CModuleConfig moduleConfig = CFamilyConfig.families[keys[0]].modules[a_strModuleFullKey];
            int? defaultUserLevel = moduleConfig.getDefaultUserLevel();

            // A module with no "defaultUserLevel" setting starts at level 0.
            return defaultUserLevel.HasValue ? defaultUserLevel.Value : 0;
        }

        public static bool getHasSCSServerDialog(string a_strModuleFullKey)
        {
            string[] keys = a_strModuleFullKey.Split('\\');
            CModuleConfig moduleConfig = CFamilyConfig.families[keys[0]].modules[a_strModuleFullKey];
            return moduleConfig.getHasSCSServerDialog();
        }

        public string getModuleDirectory(string a_strModuleFullKey, bool a_bSearchCurrentUserAlso)
        {
            // Only when the caller asks does a directory stored for the current user override
            // everything; an empty string counts as absent.
            if (a_bSearchCurrentUserAlso)
            {
                string moduleDir = m_CurrentUserTrovisRegistry.readModuleDirectory(a_strModuleFullKey);
                if (!String.IsNullOrEmpty(moduleDir))
                    return moduleDir;
            }

            string[] keys = a_strModuleFullKey.Split('\\');
            string strFamily = keys[0];
            if (CFamilyConfig.families.ContainsKey(strFamily))
            {
                // GetFullPath turns the directory from the family configuration into an absolute
                // path, resolving relative parts against the current directory.
                return System.IO.Path.GetFullPath(CFamilyConfig.families[strFamily].getDirectory(keys[1]));
            }
            else
            {
                // Families missing from the configuration fall back to the local machine registry,
                // which is not consulted in nightly builds.
                if (!BetaVersionAttribute.isNightlyBuildAppDomain())
                    return m_LocalMachineTrovisRegistry.readModuleDirectory(a_strModuleFullKey);
                else
                    throw new System.NotSupportedException();
            }
        }

        public string getModuleDatabaseName(string a_strModuleFullKey)
        {
            // Unlike getModuleDirectory, this method always checks the current user value first.
            var moduleDatabaseName = m_CurrentUserTrovisRegistry.readModuleDatabaseName(a_strModuleFullKey);
            if (!string.IsNullOrEmpty(moduleDatabaseName))
            {
                return moduleDatabaseName;
            }

            string[] keys = a_strModuleFullKey.Split('\\');
            string strFamily = keys[0];
            if (CFamilyConfig.families.ContainsKey(strFamily))
            {
                return CFamilyConfig.families[strFamily].getDatabaseName(keys[1]);
            }

            if (!BetaVersionAttribute.isNightlyBuildAppDomain())
                return m_LocalMachineTrovisRegistry.readModuleDatabaseName(a_strModuleFullKey);
            else
                throw new System.NotSupportedException();
        }

        public static string getTranslatedFamilyName(string a_strFamily, string a_strLanguage)
        {
            if (CFamilyConfig.families.ContainsKey(a_strFamily))
            {
                return CFamilyConfig.families[a_strFamily].getTranslatedFamilyName(a_strLanguage);
            }
            else
            {
                if (!BetaVersionAttribute.isNightlyBuildAppDomain())
                    return m_LocalMachineTrovisRegistry.readTranslatedFamilyName(a_strFamily, a_strLanguage);
                else
                    throw new System.NotSupportedException();
            }
        }

        public static string getFilenameFormatString(string a_strModuleFullKey, string a_strVersion)
        {
            // A format stored for the current user and this version takes precedence. Otherwise
            // the module configuration answers, and it returns null for an unknown version.
            var currentModuleFilenameFormat = m_CurrentUserTrovisRegistry.readFilenameFormatString(a_strModuleFullKey, a_strVersion);

            if (currentModuleFilenameFormat != null)
                return currentModuleFilenameFormat;

            string[] keys = a_strModuleFullKey.Split('\\');
            var moduleConfig = CFamilyConfig.families[keys[0]].modules[a_strModuleFullKey];

            return moduleConfig.getFilenameFormatString(a_strVersion);
        }

        public static void setFilenameFormatString(string a_strModuleFullKey, string a_strVersion, string a_strFilenameFormat)
        {
            m_CurrentUserTrovisRegistry.writeFilenameFormatString(a_strModuleFullKey, a_strVersion, a_strFilenameFormat);
        }

        /// <summary>
        /// Returns whether or not the filename format function is enabled for the specified module.
        /// </summary>
        public static bool isFilenameFormatEnabled(string a_strModuleFullKey)
        {
            var isFilenameFormatEnabledInRegistry = m_CurrentUserTrovisRegistry.readFilenameFormatEnabled(a_strModuleFullKey);

            // A null result means no per-user value exists, so the module configuration's
            // "enableFilenameFormat" setting decides.
            if (isFilenameFormatEnabledInRegistry == null)
            {
                string[] keys = a_strModuleFullKey.Split('\\');
                return CFamilyConfig.families[keys[0]].modules[a_strModuleFullKey].isFilenameFormatEnabled;
            }

            // Here the value is known to be present, so GetValueOrDefault just unwraps it.
            return isFilenameFormatEnabledInRegistry.GetValueOrDefault();
        }

        /// <summary>
        /// Sets whether or not the filename format function is enabled for the specified module.
        /// </summary>
        public static void setFilenameFormatEnabled(string a_strModuleFullKey, bool a_bEnabled)
        {
            m_CurrentUserTrovisRegistry.writeFilenameFormatEnabled(a_strModuleFullKey, a_bEnabled);
        }
    }
}
