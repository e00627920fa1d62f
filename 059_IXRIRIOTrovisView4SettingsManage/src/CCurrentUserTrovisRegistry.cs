using System;
using IXRIRIO.PureBaseTools;
using Microsoft.Win32;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// Class for read/writing the TROVIS-VIEW 4 (IXRIRIO style) view registry for the current user.
    /// </summary>
    internal class CCurrentUserTrovisRegistry
    {
        /// <summary>
        /// Both paths sit under HKEY_CURRENT_USER. Nightly builds rewrite them in getRegistryKey so
        /// that their settings stay separate.
        /// </summary>
        private const string CURRENT_USER_TROVIS_SETTINGS_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Settings";
        private const string CURRENT_USER_TROVIS_MODULES_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules";

        /// <summary>
        /// Gets or sets the language default.
        /// </summary>
        /// <value>
        /// The language default.
        /// </value>
        public string languageDefault {
            get { return readLanguageDefault(); }
            set { writeLanguageDefault(value); }
        }

        /// <summary>
        /// Gets or sets the last used module.
        /// </summary>
        /// <value>
        /// The last used module.
        /// </value>
        public string lastUsedModule {
            get { return readLastUsedModule(); }
            set { writeLastUsedModule(value); }
        }

        /// <summary>
        /// Gets a registry (sub)key from the registry.
        /// </summary>
        /// <param name="a_RegistryKey">The registry handle.</param>
        /// <param name="a_bOpenWriteable">if set to <c>true</c> then the registry opened for writing.</param>
        /// <returns>Opened registry key if existing, otherwise null.</returns>
        private static RegistryKey getRegistryKey(TCurrentUserTrovisRegistryKeys a_RegistryKey, Boolean a_bOpenWriteable)
        {
            // definition of registry name
            string strCurrentUserTrovisRegistry = null;
            // An enum value without a case leaves the path null.
            switch (a_RegistryKey) {
                case TCurrentUserTrovisRegistryKeys.Modules:
                    strCurrentUserTrovisRegistry = CURRENT_USER_TROVIS_MODULES_REGISTRY;
                    break;
                case TCurrentUserTrovisRegistryKeys.Settings:
                    strCurrentUserTrovisRegistry = CURRENT_USER_TROVIS_SETTINGS_REGISTRY;
                    break;
            }

            // add nightly to the registry path
            if (BetaVersionAttribute.isNightlyBuildAppDomain()) {
                // Example: "...\Trovis 6661 TROVIS-VIEW 4\Settings" becomes "...\Trovis 6661
                // TROVIS-VIEW 4 Nightly\Settings".
                strCurrentUserTrovisRegistry = strCurrentUserTrovisRegistry.Replace("TROVIS-VIEW 4", "TROVIS-VIEW 4 Nightly");
            }
            
            // open current user registry
            RegistryKey CurrentUserRegistry = Registry.CurrentUser;
            RegistryKey SubKey = CurrentUserRegistry.OpenSubKey(strCurrentUserTrovisRegistry, a_bOpenWriteable);
            // A missing key is created, even for read access. CreateSubKey opens it writable, so
            // callers get a key rather than null in the normal case, and a plain read leaves the
            // key behind.
            if (SubKey == null) {
                SubKey = CurrentUserRegistry.CreateSubKey(strCurrentUserTrovisRegistry);
            }
            return SubKey;
        }

        /// <summary>
        /// Writes the string after opening/create the registry key.
        /// </summary>
        /// <param name="a_strLanguage">The string value that should be written into registry.</param>
        private static void writeLanguageDefault(string a_strLanguage)
        {
            RegistryKey SubKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, true);
            // The value is stored as a string. The caller owns the handle until Close.
            SubKey.SetValue("LanguageDefault", a_strLanguage);
            SubKey.Close();
        }

        /// <summary>
        /// Reads the last used language string after opening the registry key.
        /// </summary>
        /// <returns>The last used language string, otherwise null.</returns>
        private static string readLanguageDefault()
        {
            RegistryKey SubKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, false);
            object RegistryValue = SubKey.GetValue("LanguageDefault");
            SubKey.Close();
            // Returns null when the value is absent. A value of a non-string registry type makes
            // this cast throw InvalidCastException.
            return (string)RegistryValue;
        }

        /// <summary>
        /// Writes the string after opening/create the registry key.
        /// </summary>
        /// <param name="a_strModule">The string value that should be written into registry.</param>
        private static void writeLastUsedModule(string a_strModule)
        {
            RegistryKey SubKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, true);
            // The value name is case-insensitive in the registry, but it is kept identical to the
            // reader's.
            SubKey.SetValue("lastUsedModule", a_strModule);
            SubKey.Close();
        }

        /// <summary>
        /// Reads the last used module string after opening the registry key.
        /// </summary>
        /// <returns>The last used module string, otherwise null.</returns>
        private static string readLastUsedModule()
        {
            RegistryKey SubKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, false);
            object RegistryValue = SubKey.GetValue("lastUsedModule");
            SubKey.Close();
            return (string)RegistryValue;
        }

        /// <summary>
        /// Write the user level password string after opening/create the registry key.
        /// </summary>
        /// <param name="a_strModuleRegistryKey">The module registry key.</param>
        /// <param name="a_nUserLevel">The user level.</param>
        /// <param name="a_strPassword">The user level password that should be written into registry.</param>
        internal void writeUserLevelPassword(string a_strModuleRegistryKey, int a_nUserLevel, String a_strPassword)
        {
            RegistryKey ModuleKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
            // The module subkey sits below Modules and is created on demand.
            // a_strModuleRegistryKey may contain backslashes to reach nested keys.
            RegistryKey ModuleSubKey = ModuleKey.OpenSubKey(a_strModuleRegistryKey, true);
            if (ModuleSubKey == null) {
                ModuleSubKey = ModuleKey.CreateSubKey(a_strModuleRegistryKey);
            }
            // One value per level. For example, user level 2 is stored under the name "Level2".
            ModuleSubKey.SetValue("Level" + a_nUserLevel.ToString(), a_strPassword);
            ModuleKey.Close();
            ModuleSubKey.Close();
        }

        /// <summary>
        /// Gets the user level password string after opening from registry.
        /// </summary>
        /// <param name="a_strModuleRegistryKey">The module registry key.</param>
        /// <param name="a_nUserLevel">The user level.</param>
        /// <returns>Password string if existing, otherwise null.</returns>
        internal String readUserLevelPassword(string a_strModuleRegistryKey, int a_nUserLevel)
        {
            RegistryKey ModuleKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
            // The read path never creates the module subkey. A missing subkey or value yields
            // null.
            RegistryKey SubKey = ModuleKey.OpenSubKey(a_strModuleRegistryKey);
            if (SubKey == null) {
                ModuleKey.Close();
                return null;
            }
            object RegistryValue = SubKey.GetValue("Level" + a_nUserLevel.ToString());
            if (RegistryValue == null) {
                ModuleKey.Close();
                SubKey.Close();
                return null;
            }
            ModuleKey.Close();
            SubKey.Close();
            // ToString accepts any stored registry type, not only strings.
            return RegistryValue.ToString();
        }

        /// <summary>
        /// Gets the filename format string after opening from registry.
        /// </summary>
        /// <param name="a_strModuleRegistryKey">The module registry key.</param>
        /// <param name="a_strVersion">Full version string (e.g. 2.0.0.11).</param>
        /// <returns>If existing a filename format string, otherwise null.</returns>
        internal String readFilenameFormatString(String a_strModuleRegistryKey, String a_strVersion)
        {
            RegistryKey ModuleKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
            RegistryKey SubKey = ModuleKey.OpenSubKey(a_strModuleRegistryKey);
            if (SubKey == null) {
                ModuleKey.Close();
                return null;
            }
            object RegistryValue = SubKey.GetValue("strFilenameFormat_V" + a_strVersion);
            if (RegistryValue == null) {
                ModuleKey.Close();
                SubKey.Close();
                return null;
            }
            ModuleKey.Close();
            SubKey.Close();
            return RegistryValue.ToString();
        }

        /// <summary>
        /// Write the filename format string after opening/create the registry key.
        /// </summary>
        /// <param name="a_strModuleRegistryKey">The module registry key.</param>
        /// <param name="a_strVersion">Full version string (e.g. 2.0.0.11).</param>
        /// <param name="a_strFilenameFormat">The filename format string.</param>
        internal void writeFilenameFormatString(String a_strModuleRegistryKey, String a_strVersion, String a_strFilenameFormat)
        {
            RegistryKey ModuleKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
            RegistryKey ModuleSubKey = ModuleKey.OpenSubKey(a_strModuleRegistryKey, true);
            if (ModuleSubKey == null) {
                ModuleSubKey = ModuleKey.CreateSubKey(a_strModuleRegistryKey);
            }
            ModuleSubKey.SetValue("strFilenameFormat_V" + a_strVersion, a_strFilenameFormat);
            ModuleKey.Close();
            ModuleSubKey.Close();
        }

        /// <summary>
        /// Gets registry setting if the filename format should read from/stored to registry.
        /// </summary>
        /// <param name="a_strModuleRegistryKey">The module registry key.</param>
        /// <returns>true if the filename format should read, false otherwise, and null if it do not exist.</returns>
        internal Boolean? readFilenameFormatEnabled(String a_strModuleRegistryKey)
        {
            RegistryKey ModuleKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
            RegistryKey SubKey = ModuleKey.OpenSubKey(a_strModuleRegistryKey);
            if (SubKey == null) {
                ModuleKey.Close();
                return null;
            }
            object RegistryValue = SubKey.GetValue("enableFilenameFormat");
            if (RegistryValue == null) {
                ModuleKey.Close();
                SubKey.Close();
                return default(Boolean?);
            }
            ModuleKey.Close();
            SubKey.Close();
            // The writer stores 0 or 1 as a DWORD. Any nonzero value counts as enabled. A value of
            // another registry type makes the unboxing cast throw InvalidCastException.
            return (Int32)RegistryValue != 0;
        }

        /// <summary>
        /// Write the registry setting if the filename format should read from/stored to registry.
        /// </summary>
        /// <param name="a_strModuleRegistryKey">The module registry key.</param>
        /// <param name="a_bEnabled">if set to <c>true</c> use registry filename format setting.</param>
        internal void writeFilenameFormatEnabled(String a_strModuleRegistryKey, Boolean a_bEnabled)
        {
            RegistryKey ModuleKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
            RegistryKey ModuleSubKey = ModuleKey.OpenSubKey(a_strModuleRegistryKey, true);
            if (ModuleSubKey == null) {
                ModuleSubKey = ModuleKey.CreateSubKey(a_strModuleRegistryKey);
            }
            // The flag is written as an Int32, so SetValue stores a DWORD, which is what
            // readFilenameFormatEnabled unboxes.
            Int32 nEnabled = 0;
            if (a_bEnabled) {
                nEnabled = 1;
            }
            ModuleSubKey.SetValue("enableFilenameFormat", nEnabled);
            ModuleKey.Close();
            ModuleSubKey.Close();
        }

        /// <summary>
        /// Gets the module directory from the current user registry.
        /// </summary>
        /// <param name="a_strModuleKey">The module key.</param>
        /// <returns></returns>
        internal string readModuleDirectory(string a_strModuleKey)
        {
            RegistryKey currentUser = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
            if (currentUser != null) {
                try {
                    // A missing module subkey returns null without reading "Directory".
                    RegistryKey SubKey = currentUser.OpenSubKey(a_strModuleKey);
                    if (SubKey == null) {
                        return null;
                    }
                    object RegistryValue = SubKey.GetValue("Directory");
                    currentUser.Close();
                    SubKey.Close();
                    return (string)RegistryValue;
                }
                catch (NullReferenceException) {
                    return null;
                }
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Gets the module database name from the current user registry.
        /// </summary>
        /// <param name="a_strModuleKey">The module key.</param>
        /// <returns></returns>
        internal string readModuleDatabaseName(string a_strModuleKey)
        {
            RegistryKey currentUser = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
            if (currentUser != null) {
                try {
                    RegistryKey SubKey = currentUser.OpenSubKey(a_strModuleKey);
                    if (SubKey == null) {
                        return null;
                    }
                    object RegistryValue = SubKey.GetValue("Database");
                    currentUser.Close();
                    SubKey.Close();
                    return (string)RegistryValue;
                }
                catch (NullReferenceException) {
                    return null;
                }
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Write the registry setting of the last user level used within the given module.
        /// </summary>
        /// <param name="a_strModuleRegistryKey">The module registry key.</param>
        /// <param name="a_nUserLevel">User level that was used the last time.</param>
        internal void writeLastUserLevel(string a_strModuleRegistryKey, int a_nUserLevel)
        {
            RegistryKey ModuleKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
            RegistryKey ModuleSubKey = ModuleKey.OpenSubKey(a_strModuleRegistryKey, true);
            if (ModuleSubKey == null) {
                ModuleSubKey = ModuleKey.CreateSubKey(a_strModuleRegistryKey);
            }
            // Stored as an Int32, so the registry holds a DWORD that readLastUserLevel recognizes.
            ModuleSubKey.SetValue("LastUserLevel", a_nUserLevel);
            ModuleKey.Close();
            ModuleSubKey.Close();
        }

        /// <summary>
        /// Read the registry setting of the last user level used and logged in within the given module.
        /// </summary>
        /// <param name="a_strModuleRegistryKey">The module registry key.</param>
        /// <returns>If existing the last user level used,otherwise null.</returns>
        internal int? readLastUserLevel(string a_strModuleRegistryKey)
        {
            // A using statement accepts a null resource, so a missing subkey is disposed without
            // error.
            using (RegistryKey ModuleKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false))
            using (RegistryKey SubKey = ModuleKey.OpenSubKey(a_strModuleRegistryKey)) {
                if (SubKey == null) {
                    return default(int?);
                }
                object value = SubKey.GetValue("LastUserLevel");
                // Any value that is not a DWORD is treated as absent instead of throwing.
                return (value is int) ? (int?)value : null;
            }
        }
    }
}
