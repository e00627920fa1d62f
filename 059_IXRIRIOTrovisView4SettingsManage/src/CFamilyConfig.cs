using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// Configuration class for a family. This class provides some settings from a individual xml file.
    /// </summary>
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    internal class CFamilyConfig
    {
        /// <summary>
        /// CTurboDataSet defined in xml file
        /// </summary>
        private CTurboDataTable modulesTable;

        /// <summary>
        /// Path where the directory of the trovis view install directory is located. 
        /// Mostly "...\IXRIRIO\Trovis 6661 TROVIS-VIEW 5\" 
        /// or "...\IXRIRIO\Trovis 6661 TROVIS-VIEW 5 Nightly\"
        /// </summary>
        private string m_strPath;

        /// <summary>
        /// All three dictionaries are keyed by the short module key or language column, not by the
        /// "Family\ModuleKey" full key.
        /// </summary>
        private Dictionary<string, string> m_databaseDict;
        private Dictionary<string, string> m_directoryDict;
        private Dictionary<string, string> m_translatedFamilyNames;

        /// <summary>
        /// Initializes the <see cref="CFamilyConfig"/> class.
        /// </summary>
        static CFamilyConfig()
        {
            // Families are discovered once, on first access to the type.
            processFamilies();
        }

        /// <summary>
        /// Processes the families.
        /// </summary>
        private static void processFamilies()
        {
            Dictionary<string, string> dictFamilyToPath = new Dictionary<string, string>();

            // The local files path comes first. Because only the first path found for a family
            // name is kept, a local FamilyConfig overrides one in the install directories.
            List<string> paths = new List<string> {CWindowsSettingsManagerProvider.trovisViewLocalFilesPath};

            // get all directories where configurations could be
            string trovisViewInstallPath = CWindowsSettingsManagerProvider.trovisViewInstallPath;

            if (Assembly.GetEntryAssembly().FullName.Contains("View4Startup")) {
                // trovisViewInstallPath = "...\IXRIRIO\Trovis 6661 TROVIS-VIEW 5\" or "...\IXRIRIO\Trovis 6661 TROVIS-VIEW 5 Nightly\"
                // path should be "...\IXRIRIO\Trovis 6661 TROVIS-VIEW 5\View4" or "...\IXRIRIO\Trovis 6661 TROVIS-VIEW 5\View4Nightly"
                if (BetaVersionAttribute.isNightlyBuildAppDomain()) {
                    if (trovisViewInstallPath.EndsWith(@"View4\View4Startup", StringComparison.Ordinal)) {
                        paths.Add(Path.Combine(Directory.GetParent(trovisViewInstallPath).FullName, "View4"));
                    }
                    else {
                        // The filter tests the full directory path, so "Nightly" anywhere in it
                        // counts, not only in the last folder name.
                        paths.AddRange(Directory.GetParent(trovisViewInstallPath).GetDirectories().Select(d => d.FullName).Where(d => d.Contains("Nightly")));
                    }

                }
                else {
                    paths.AddRange(Directory.GetParent(trovisViewInstallPath).GetDirectories().Select(d => d.FullName).Where(d => !d.Contains("Nightly")));
                }
            }
            else {
                paths.Add(trovisViewInstallPath);
            }

            // Paths that do not exist are skipped silently.
            foreach (string path in paths.Where(s => Directory.Exists(s))) {
                foreach (string filename in Directory.GetFiles(path, "FamilyConfig_*.xml").Select(s => Path.GetFileNameWithoutExtension(s))) {
                    // For example, "FamilyConfig_Alpha.xml" yields the family name "Alpha".
                    string name = filename.Substring("FamilyConfig_".Length);

                    if (!dictFamilyToPath.ContainsKey(name)) {
                        dictFamilyToPath.Add(name, path);
                    }
                }
            }

            // now initialize the families
            families = dictFamilyToPath.ToDictionary(kvp => kvp.Key, kvp => new CFamilyConfig(kvp.Key, kvp.Value));

            foreach (CFamilyConfig familyConfig in families.Values) {
                familyConfig.init();
            }
        }

        /// <summary>
        /// Gets the families.
        /// </summary>
        internal static Dictionary<string, CFamilyConfig> families { get; private set; }

        /// <summary>
        /// Gets the module keys.
        /// </summary>
        public IEnumerable<string> moduleKeys { get; private set; } = new string[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="CFamilyConfig"/> class.
        /// </summary>
        /// <param name="a_strName">Name.</param>
        /// <param name="a_strPath">Path.</param>
        private CFamilyConfig(string a_strName, string a_strPath)
        {
            name = a_strName;
            m_strPath = a_strPath;

            string configurationPath = Path.Combine(a_strPath, "FamilyConfig_" + name + ".xml");

            // Ordinal prefix test: the family counts as local only when its path starts exactly
            // with the local files path.
            usesLocalPathConfig = a_strPath.StartsWith(CWindowsSettingsManagerProvider.trovisViewLocalFilesPath, StringComparison.Ordinal);

            // load family config
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(configurationPath);

            // populate tables
            modulesTable = ds.getTable("_Modules");

            // A duplicate ModuleKey row makes ToDictionary throw ArgumentException, failing the
            // type initializer.
            m_databaseDict = modulesTable.rows.ToDictionary(row => row["ModuleKey"], row => row["Database"]);
            m_directoryDict = modulesTable.rows.ToDictionary(row => row["ModuleKey"], row => row["Directory"]);

            CTurboDataTable familyNameTable = ds.getTable("_Languages");

            m_translatedFamilyNames = new Dictionary<string, string>();

            foreach (string columnName in familyNameTable.columns) {
                if (columnName != "ID") {
                    // Translations come from the _Languages row whose ID is "ModuleKey", one
                    // column per language. First throws if that row is missing.
                    m_translatedFamilyNames.Add(columnName, familyNameTable.rows.First(r => r["ID"] == "ModuleKey")[columnName]);
                }
            }

            familyAddOns = CAddOnDesc.loadAddOnConfigs(ds);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        internal void init()
        {
            if (modulesTable == null) {
                return;
            }

            // Only rows whose module configuration file exists become modules. Keys are full keys
            // such as "Alpha\Mod1".
            modules = modulesTable.rows.Where(
                    row => {
                        bool exists;
                        return File.Exists(CModuleConfig.getModuleConfigPath(name + @"\" + row["ModuleKey"], out exists));
                    }
                ).ToDictionary(row => name + @"\" + row["ModuleKey"], row => new CModuleConfig(name + @"\" + row["ModuleKey"]));

            // create modulekeys from existing configurations
            moduleKeys = modules.Select(m => m.Key.Substring(name.Length + 1));
        }

        /// <summary>
        /// Gets the modules.
        /// </summary>
        public Dictionary<string, CModuleConfig> modules { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [uses local path configuration].
        /// </summary>
        public bool usesLocalPathConfig { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string name { get; }

        /// <summary>
        /// Gets the module full keys.
        /// </summary>
        public IEnumerable<string> moduleFullKeys {
            get {
                return modules.Select(m => m.Key);
            }
        }

        /// <summary>
        /// Gets the name of the database for a given module.
        /// </summary>
        public string getDatabaseName(string a_strModuleKey)
        {
            // Takes the short module key, such as "Mod1", and throws KeyNotFoundException for an
            // unknown key.
            return m_databaseDict[a_strModuleKey];
        }

        /// <summary>
        /// Gets the directory for a given modules.
        /// </summary>
        public string getDirectory(string a_strModuleKey)
        {
            // A rooted path is used as is. A relative one is resolved against the directory that
            // holds this FamilyConfig file.
            if (Path.IsPathRooted(m_directoryDict[a_strModuleKey])) {
                return m_directoryDict[a_strModuleKey];
            }

            return Path.Combine(m_strPath, m_directoryDict[a_strModuleKey]);
        }

        /// <summary>
        /// Gets the name of the translated family.
        /// </summary>
        public string getTranslatedFamilyName(string a_strLanguage)
        {
            if (m_translatedFamilyNames.ContainsKey(a_strLanguage)) {
                return m_translatedFamilyNames[a_strLanguage];
            }

            // Falls back to the "eng" column, and throws KeyNotFoundException if that is missing
            // too.
            return m_translatedFamilyNames["eng"];
        }

        /// <summary>
        /// Configurations for add on defined on family level (combination of application level settings and family level settings).
        /// </summary>
        internal IEnumerable<CAddOnDesc> familyAddOns { get; private set; }
    }
}
