using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.TrovisView4SettingsManager;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The configuration files name the installed modules, their directories, the user level
    /// passwords and the add-ons; the add-on descriptions of the program, family and module
    /// configuration are merged by name. The program's own configuration is read from the program
    /// folder; a test family is written to the user's local configuration folder, which is read first.
    /// </summary>
    [Collection(SettingsTests.COLLECTION)]
    public class SettingsTests
    {
        /// <summary>
        /// Tests that use the settings (a static provider) run one after the other.
        /// </summary>
        public const string COLLECTION = "CSettingsManager";

        /// <summary>
        /// Calling ensure runs the static constructor of CTestConfiguration first, so the test
        /// family's files exist before any test reads the settings.
        /// </summary>
        public SettingsTests()
        {
            CTestConfiguration.ensure();
        }

        [Fact]
        public void shippedConfigurationInstallsTheModuleWithItsDatabase()
        {
            // This module comes from the configuration in the program folder, not from the files
            // the tests write.
            Assert.Contains(@"Positioner\Trovis3730", CFamilyConfig.families["Positioner"].moduleFullKeys);

            string strDirectory = CSettingsManager.getModuleDirectory(@"Positioner\Trovis3730", false);
            string strDatabase = CFamilyConfig.families["Positioner"].getDatabaseName("Trovis3730");
            Assert.True(File.Exists(Path.Combine(strDirectory, strDatabase)));
            // Only the test family is written to the local folder, so the shipped family is read
            // from the program folder.
            Assert.False(CWindowsSettingsManagerProvider.isFamilyConfigInLocalPath(@"Positioner\Trovis3730"));
            Assert.Contains(CSettingsManager.getInstalledAddOns(@"Positioner\Trovis3730"), a => a.name == "SearchAddOn");
        }

        [Fact]
        public void aModuleWithoutModuleConfigurationIsNotInstalled()
        {
            // UnconfiguredModule is listed in the family's _Modules table but has no ModuleConfig
            // file, so only TestModule is installed.
            Assert.Equal(new[] { CTestConfiguration.MODULE_FULL_KEY }, CFamilyConfig.families[CTestConfiguration.FAMILY].moduleFullKeys.ToArray());
            Assert.True(CWindowsSettingsManagerProvider.isFamilyConfigInLocalPath(CTestConfiguration.MODULE_FULL_KEY));
            Assert.False(CWindowsSettingsManagerProvider.isModuleConfigInLocalPath(CTestConfiguration.MODULE_FULL_KEY));
            // The directory is the one given in the family's Directory column for the module.
            Assert.Equal(CTestConfiguration.moduleDirectory, CSettingsManager.getModuleDirectory(CTestConfiguration.MODULE_FULL_KEY, false));
        }

        [Fact]
        public void familyNamesFallBackToEnglish()
        {
            Assert.Equal("Stellungsregler", CWindowsSettingsManagerProvider.getTranslatedFamilyName("Positioner", "deu"));
            // No French name is configured, so the English one is returned.
            Assert.Equal("Positioners", CWindowsSettingsManagerProvider.getTranslatedFamilyName("Positioner", "fra"));
        }

        [Fact]
        public void moduleConfigurationGivesPasswordsAndDefaultLevel()
        {
            CModuleConfig module = CFamilyConfig.families[CTestConfiguration.FAMILY].modules[CTestConfiguration.MODULE_FULL_KEY];

            // Level 1 has a password in the module's _Levels table; level 5 has no row at all,
            // which gives null.
            Assert.Equal("0123456789ABCDEF", module.getUserLevelPassword(1));
            Assert.Null(module.getUserLevelPassword(5));
            // Without a defaultUserLevel setting the default level is 0, as the shipped module
            // shows.
            Assert.Equal(1, CWindowsSettingsManagerProvider.getDefaultUserLevel(CTestConfiguration.MODULE_FULL_KEY));
            Assert.Equal(0, CWindowsSettingsManagerProvider.getDefaultUserLevel(@"Positioner\Trovis3730"));
        }

        [Fact]
        public void addOnsAreMergedByNameAndDisabledOnesLeftOut()
        {
            IList<CAddOnDesc> addOns = CSettingsManager.getInstalledAddOns(CTestConfiguration.MODULE_FULL_KEY);

            // The test add-on is described only in the module configuration, yet it is still
            // installed.
            Assert.Contains(addOns, a => a.name == CTestConfiguration.ADDON_NAME);
            // The family lists Disabled as enabled, but the module marks it disabled, and that
            // leaves it out.
            Assert.DoesNotContain(addOns, a => a.name == "Disabled");

            CAddOnDesc logger = addOns.Single(a => a.name == "Logger");
            // The module's Assembly replaces the family's; the module's empty Type keeps the
            // family's type.
            Assert.Equal("LoggerModule", logger.assembly);
            Assert.Equal("Logger.CLoggerAddOn", logger.type);
            // An empty VersionFilter gives null; the module's "1,2" gives the levels 1 and 2.
            Assert.Null(logger.versionFilter);
            Assert.Equal(new[] { 1, 2 }, logger.userLevelFilter);
            // File is overridden by the module and Level comes from the module only.
            Assert.Equal("module.log", logger.otherSettings["File"]);
            Assert.Equal("3", logger.otherSettings["Level"]);
            // An empty value in the module removes the family's Format setting.
            Assert.False(logger.otherSettings.ContainsKey("Format"));
        }

        [Fact]
        public void eachMergeStartsFromTheConfiguration()
        {
            // Each call merges afresh, so changing a returned description must not reach the next
            // call.
            CAddOnDesc first = CSettingsManager.getInstalledAddOns(CTestConfiguration.MODULE_FULL_KEY).Single(a => a.name == "Logger");
            first.otherSettings["File"] = "changed.log";
            first.assembly = "Changed";

            CAddOnDesc second = CSettingsManager.getInstalledAddOns(CTestConfiguration.MODULE_FULL_KEY).Single(a => a.name == "Logger");
            Assert.Equal("module.log", second.otherSettings["File"]);
            Assert.Equal("LoggerModule", second.assembly);
        }

        /// <summary>
        /// Writes the test family into the local configuration folder (under a data folder of its
        /// own) before the settings are first read, and connects the settings provider.
        /// </summary>
        internal static class CTestConfiguration
        {
            public const string FAMILY = "SettingsTestFamily";
            public const string MODULE_FULL_KEY = FAMILY + @"\TestModule";
            public const string ADDON_NAME = "TestAddOn";

            /// <summary>
            /// The folder name is new on each run, so files left by earlier runs are never read.
            /// </summary>
            private static readonly string s_strDataDirectory = Path.Combine(Path.GetTempPath(), "SettingsTests_" + Guid.NewGuid().ToString("N"));

            static CTestConfiguration()
            {
                // the data folder must exist, else no local folder is found
                Directory.CreateDirectory(s_strDataDirectory);
                // This must be set before trovisViewLocalFilesPath is read, so that the local path
                // lies under this test's folder.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", s_strDataDirectory);
                string strLocalPath = CWindowsSettingsManagerProvider.trovisViewLocalFilesPath;
                moduleDirectory = Path.Combine(s_strDataDirectory, "TestModule");
                Directory.CreateDirectory(strLocalPath);
                Directory.CreateDirectory(moduleDirectory);

                // The family file is named after the family and lives in the local folder, which
                // is read first.
                File.WriteAllText(Path.Combine(strLocalPath, "FamilyConfig_" + FAMILY + ".xml"),
                    "<TurboDataSet>" +
                    table("_Modules", new[] { "ModuleKey", "Database", "Directory" },
                        new[] { "TestModule", "Test.xml", moduleDirectory },
                        new[] { "UnconfiguredModule", "Other.xml", moduleDirectory }) +
                    table("_Languages", new[] { "ID", "eng" }, new[] { "ModuleKey", "Test family" }) +
                    table("_AddOns", new[] { "Name", "Assembly", "Type", "VersionFilter", "UserLevelFilter", "IsDisabled" },
                        new[] { "Logger", "LoggerFamily", "Logger.CLoggerAddOn", "", "", "" },
                        new[] { "Disabled", "Some", "Some.CAddOn" }) +
                    table("_AddOnSettings", new[] { "AddOn", "Name", "Value" },
                        new[] { "Logger", "File", "family.log" },
                        new[] { "Logger", "Format", "text" }) +
                    "</TurboDataSet>");

                // The module configuration lives in the module's directory, not in the local
                // folder.
                File.WriteAllText(Path.Combine(moduleDirectory, "ModuleConfig_TestModule.xml"),
                    "<TurboDataSet>" +
                    table("_Settings", new[] { "Value", "Name" },
                        new[] { "enableFilenameFormat", "false" },
                        new[] { "defaultUserLevel", "1" }) +
                    table("_Levels", new[] { "ID", "Password" }, new[] { "1", "0123456789ABCDEF" }, new[] { "2", "" }) +
                    table("_AddOns", new[] { "Name", "Assembly", "Type", "VersionFilter", "UserLevelFilter", "IsDisabled" },
                        new[] { "Logger", "LoggerModule", "", "", "1,2", "" },
                        new[] { "Disabled", "", "", "", "", "true" },
                        new[] { ADDON_NAME, typeof(CTestConfiguration).Assembly.GetName().Name, typeof(AddOnLoadingTests.CTestAddOn).FullName, "", "1", "false" }) +
                    table("_AddOnSettings", new[] { "AddOn", "Name", "Value" },
                        new[] { "Logger", "File", "module.log" },
                        new[] { "Logger", "Level", "3" },
                        new[] { "Logger", "Format", "" },
                        new[] { ADDON_NAME, "Greeting", "hello" }) +
                    "</TurboDataSet>");

                // The provider is connected only after all files are written.
                CSettingsManager.settingsProvider = new CWindowsSettingsManagerProvider();
                // the family configuration is read once, now that all files exist
                Assert.NotNull(CFamilyConfig.families);
            }

            /// <summary>
            /// This is set once by the static constructor and points into the test's data folder.
            /// </summary>
            public static string moduleDirectory { get; private set; }

            /// <summary>
            /// Connects the provider again, since other tests set their own.
            /// </summary>
            public static void ensure()
            {
                // Other tests replace the static provider, so every test connects a new one before
                // it reads.
                CSettingsManager.settingsProvider = new CWindowsSettingsManagerProvider();
            }

            private static string table(string a_strName, string[] a_astrColumns, params string[][] a_rows)
            {
                // Names and items go into the XML unescaped, so they must not contain markup
                // characters. Rows are written as given, even when shorter than the column list.
                return "<Table Name=\"" + a_strName + "\">"
                    + string.Concat(a_astrColumns.Select(c => "<Column Name=\"" + c + "\"/>"))
                    + string.Concat(a_rows.Select(r => "<Row>" + string.Concat(r.Select(i => "<Item>" + i + "</Item>")) + "</Row>"))
                    + "</Table>";
            }
        }
    }
}
