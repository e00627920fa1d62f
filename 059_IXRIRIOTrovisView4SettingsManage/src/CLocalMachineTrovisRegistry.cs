using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using IXRIRIO.PureBaseTools;
using Microsoft.Win32;
using System;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// Class for read/writing the TROVIS-VIEW 4 (IXRIRIO style) view registry for the local machine.
    /// </summary>
    internal class CLocalMachineTrovisRegistry
    {
        /// <summary>
        /// This is under HKEY_LOCAL_MACHINE. Unlike the current-user class, the path has no Nightly
        /// substitution and keys are never created.
        /// </summary>
        private const string LOCAL_MACHINE_TROVIS_MODULES_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules";

        /// <summary>
        /// Gets the installed modules keys.
        /// </summary>
        /// <value>
        /// The installed modules keys.
        /// </value>
        public string[] installedModulesKeys {
            get { return readInstalledModulesKeys(); }
        }

        /// <summary>
        /// Gets the installed families.
        /// </summary>
        /// <value>
        /// The installed families.
        /// </value>
        public string[] installedFamilies {
            get { return readInstalledFamilies(); }
        }

        /// <summary>
        /// Gets a registry (sub)key from the registry.
        /// </summary>
        /// <param name="a_RegistryKeyPath">The enum value of the key path.</param>
        /// <param name="a_bOpenWriteable">if set to <c>true</c> [writeable registry].</param>
        /// <returns>The Key if it exists, otherwise null.</returns>
        private static RegistryKey getRegistryKey(TLocalMachineTrovisRegistryKeys a_RegistryKeyPath, bool a_bOpenWriteable)
        {
            // definition of registry name
            String strTrovisRegistry = null;
            switch (a_RegistryKeyPath) {
                case TLocalMachineTrovisRegistryKeys.Modules:
                    strTrovisRegistry = LOCAL_MACHINE_TROVIS_MODULES_REGISTRY;
                    break;
            }

            // Returns null when the key does not exist. The reader methods check for this.
            return Registry.LocalMachine.OpenSubKey(strTrovisRegistry, a_bOpenWriteable);
        }

        /// <summary>
        /// Reads the installed families from the registry.
        /// </summary>
        /// <returns>The installed families.</returns>
        private string[] readInstalledFamilies()
        {
            RegistryKey families = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
            if (families != null) {
                String[] subKeysNames = families.GetSubKeyNames();
                families.Close();
                return subKeysNames;
            }
            else {
                // null means the Modules key is missing. An existing key without subkeys gives an
                // empty array instead.
                return null;
            }
        }

        /// <summary>
        /// Reads the installed modules keys from the registry.
        /// </summary>
        /// <returns>The installed modules keys.</returns>
        private string[] readInstalledModulesKeys()
        {
            RegistryKey families = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
            if (families != null) {
                string[] subKeysNames = families.GetSubKeyNames();
                List<string> moduleKeys = new List<string>();
                foreach (string name in subKeysNames) {
                    // A family subkey that cannot be opened is skipped.
                    RegistryKey family = families.OpenSubKey(name);
                    if (family != null) {
                        foreach (string s in family.GetSubKeyNames()) {
                            // Builds "Family\Module" names, such as "Alpha\Mod1", in the same
                            // full-key format that CFamilyConfig uses.
                            moduleKeys.Add(name + @"\" + s);
                        }

                        family.Close();
                    }
                }

                families.Close();
                return moduleKeys.ToArray();
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Gets the module directory from the local machine registry.
        /// </summary>
        /// <param name="a_strModuleKey">The module key.</param>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        internal string readModuleDirectory(string a_strModuleKey)
        {
            RegistryKey localMachine = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
            if (localMachine != null) {
                try {
                    RegistryKey SubKey = localMachine.OpenSubKey(a_strModuleKey);
                    if (SubKey == null) {
                        return null;
                    }
                    object RegistryValue = SubKey.GetValue("Directory");
                    localMachine.Close();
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
        /// Gets the module database name from the local machine registry.
        /// </summary>
        /// <param name="a_strModuleKey">The module key.</param>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        internal string readModuleDatabaseName(string a_strModuleKey)
        {
            RegistryKey localMachine = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
            if (localMachine != null) {
                try {
                    RegistryKey SubKey = localMachine.OpenSubKey(a_strModuleKey);
                    // A missing module subkey makes this call throw NullReferenceException, which
                    // the catch below turns into null.
                    object RegistryValue = SubKey.GetValue("Database");
                    localMachine.Close();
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
        /// Gets the translated family name for a given family and language from the local machine registry.
        /// </summary>
        /// <param name="a_strFamily">The family.</param>
        /// <param name="a_strLanguage">The language.</param>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        internal string readTranslatedFamilyName(string a_strFamily, string a_strLanguage)
        {
            RegistryKey localMachine = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
            if (localMachine != null) {
                try {
                    RegistryKey SubKey = localMachine.OpenSubKey(a_strFamily);
                    if (SubKey != null) {
                        // The language value is looked up first, then "Family_eng". For language
                        // "eng" both lookups read the same value.
                        object name = SubKey.GetValue("Family_" + a_strLanguage);
                        if (name != null) {
                            return name.ToString();
                        }

                        name = SubKey.GetValue("Family_eng");
                        if (name != null) {
                            return name.ToString();
                        }

                        SubKey.Close();
                    }

                    localMachine.Close();
                }
                catch (NullReferenceException) {
                    return null;
                }
            }

            // Reached when the Modules key, the family subkey or both name values are missing.
            return null;
        }
    }
}
