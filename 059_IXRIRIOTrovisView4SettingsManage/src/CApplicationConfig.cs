using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// Helper class that representes settings available on the application level (often kind of global settings).
    /// </summary>
    public static class CApplicationConfig
    {
        /// <summary>
        /// The type initializer loads everything once per AppDomain. If it throws, the first access
        /// to any member fails with a TypeInitializationException, and every later access fails the
        /// same way.
        /// </summary>
        static CApplicationConfig()
        {
            // load TrovisView4 application settings view View4Config.xml
            CTurboDataSet ds = new CTurboDataSet();
            // The flags are reset before parsing, so any ID missing from the file leaves its flag
            // false. isXXXXFamily is not reset here and relies on the bool default of false.
            noMaximize = false;
            isAlphaFamily = false;
            debug = false;
            hideBETAinInfoBar = false;
            stopOnlineModeOnError = false;

            // View4Config.xml is required and must sit directly in the install path. The add-on
            // list is only assigned when the file is found.
            String strTrovisView4ConfigFile = Path.Combine(CWindowsSettingsManagerProvider.trovisViewInstallPath, "View4Config.xml");
            if (File.Exists(strTrovisView4ConfigFile))
            {
                ds.readXml(strTrovisView4ConfigFile);
                processView4Config(ds);

                // process add on configs
                applicationAddOns = CAddOnDesc.loadAddOnConfigs(ds);
            }
            else
            {
                throw new Exception("Missing View4Config.xml. Path:" + strTrovisView4ConfigFile);
            }
        }

        /// <summary>
        /// Processes settings from View4Config.xml.
        /// </summary>
        /// <param name="a_ds">View4Config.xml</param>
        private static void processView4Config(CTurboDataSet a_ds)
        {
            CTurboDataTable tbl = a_ds.getTable("_View4Config");
            if (tbl != null) {
                if (tbl.containsColumn("ID") && tbl.containsColumn("Value")) {
                    for (Int32 i = 0; i < tbl.rowCount; i++) {
                        // ID is matched trimmed and case-insensitively. Unknown IDs are ignored,
                        // and a missing table or column leaves all defaults.
                        switch (tbl.getItem("ID", i).ToLowerInvariant().Trim()) {
                            case "family":
                                family = tbl.getItem("Value", i);
                                // The family flags are only ever set, never cleared. A second
                                // "family" row replaces the family string but keeps any flag
                                // already set.
                                if (family.ToLowerInvariant() == "alpha") {
                                    isAlphaFamily = true;
                                }
                                if (family.ToLowerInvariant() == "xxxx") {
                                    isXXXXFamily = true;
                                }
                                break;
                            case "debug":
                                // Value is not trimmed. Only "true" in any letter case counts as
                                // true, so " true" or "1" gives false.
                                debug = tbl.getItem("Value", i).ToLowerInvariant() == "true";
                                break;
                            case "hidebetaininfobar":
                                hideBETAinInfoBar = tbl.getItem("Value", i).ToLowerInvariant() == "true";
                                break;
                            case "nomaximize":
                                noMaximize = tbl.getItem("Value", i).ToLowerInvariant() == "true";
                                break;
                            case "stoponlinemodeonerror":
                                stopOnlineModeOnError = tbl.getItem("Value", i).ToLowerInvariant() == "true";
                                break;
                        }
                    }
                }
            }

            // we don't want to see the BETA-symbol for nightly builds, since this is our CI build
            if (BetaVersionAttribute.isNightlyBuildAppDomain()) {
                hideBETAinInfoBar = true;
            }
        }

        /// <summary>
        /// Add on configurations on this application level (mostly default ones).
        /// </summary>
        internal static IEnumerable<CAddOnDesc> applicationAddOns { get; private set; }

        /// <summary>
        /// Family name (for example "CASH_NG" or "ALPHA"). Value from View4Config.xml.
        /// </summary>
        public static String family { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [debug flag setting]. Value from View4Config.xml.
        /// </summary>
        public static Boolean debug { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to hide the BETA symbol in the info bar. Value from View4Config.xml.
        /// </summary>
        public static Boolean hideBETAinInfoBar { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is Alpha Family. Value from View4Config.xml.
        /// </summary>
        public static Boolean isAlphaFamily { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is XXXX Family. Value from View4Config.xml.
        /// </summary>
        public static Boolean isXXXXFamily { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [do not allow maximizing]. Value from View4Config.xml.
        /// </summary>
        public static Boolean noMaximize { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [stop on online mode on communication error]. Value from View4Config.xml.
        /// </summary>
        public static Boolean stopOnlineModeOnError { get; private set; }

        /// <summary>
        /// Gets the modifiable version of all add on settings (combination of system wide settings).
        /// </summary>
        /// <param name="a_strModuleFullKey">The module full key (Family\ModuleKey).</param>
        /// <returns></returns>
        internal static IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey)
        {
            Dictionary<string, CAddOnDesc> addOnDescs = new Dictionary<string, CAddOnDesc>();
            // Application add-on names must be unique, because Dictionary.Add throws
            // ArgumentException on a duplicate.
            foreach (CAddOnDesc desc in applicationAddOns) {
                addOnDescs.Add(desc.name, desc);
            }

            // The full key is "Family\ModuleKey". For "Alpha\Mod1" the family lookup uses "Alpha"
            // and the module lookup uses the whole string. Either lookup throws
            // KeyNotFoundException if absent.
            foreach (CAddOnDesc desc in CFamilyConfig.families[a_strModuleFullKey.Split('\\')[0]].familyAddOns.Concat(CFamilyConfig.families[a_strModuleFullKey.Split('\\')[0]].modules[a_strModuleFullKey].moduleAddOns)) {
                if (addOnDescs.ContainsKey(desc.name)) {
                    if(desc.assembly != null) {
                        addOnDescs[desc.name].assembly = desc.assembly;
                    }
                    if (desc.type != null) {
                        addOnDescs[desc.name].type = desc.type;
                    }
                    if (desc.versionFilter != null) {
                        addOnDescs[desc.name].versionFilter = desc.versionFilter;
                    }
                    if (desc.userLevelFilter != null) {
                        addOnDescs[desc.name].userLevelFilter = desc.userLevelFilter;
                    }
                    if (desc.isDisabled.HasValue) {
                        addOnDescs[desc.name].isDisabled = desc.isDisabled;
                    }
                    if (desc.otherSettings != null) {
                        foreach (KeyValuePair<string, string> kvp in desc.otherSettings) {
                            if (addOnDescs[desc.name].otherSettings.ContainsKey(kvp.Key)) {
                                // A null value removes an inherited key. If the key was not
                                // inherited, the null is added as an entry.
                                if (kvp.Value == null) {
                                    addOnDescs[desc.name].otherSettings.Remove(kvp.Key);
                                } else {
                                    addOnDescs[desc.name].otherSettings[kvp.Key] = kvp.Value;
                                }
                            } else {
                                addOnDescs[desc.name].otherSettings.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                } else {
                    // A name not known on an earlier layer is taken over as a whole.
                    addOnDescs.Add(desc.name, desc);
                }
            }

            // An unset isDisabled counts as enabled, so only an explicit true filters an add-on
            // out.
            return addOnDescs.Values.Where(addOn => !addOn.isDisabled.GetValueOrDefault()).ToList();
        }
    }
}
