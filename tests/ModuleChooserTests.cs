using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.View4ModuleChooser;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// CVersionXMLParser: the name and versions that the module chooser offers, read from the
    /// module database of an installed module and its language file. Shares the static
    /// CSettingsManager.settingsProvider with the settings tests, so it runs in their collection.
    /// </summary>
    [Collection("CSettingsManager")]
    public class ModuleChooserTests : IDisposable
    {
        /// <summary>
        /// A new directory for each test, so the module files of tests never mix.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Installation with one module whose database lies in the test directory.
        /// </summary>
        private class CModuleInstallation : ITV4SettingsProvider
        {
            private readonly string m_strDirectory;

            public CModuleInstallation(string a_strDirectory)
            {
                m_strDirectory = a_strDirectory;
            }

            public string[] getInstalledModulesFullKeys()
            {
                return new string[] { "Fam\\Mod" };
            }

            public string getModuleDirectory(string a_strModuleFullKey, bool a_bSearchCurrentUserAlso)
            {
                return m_strDirectory;
            }

            public string getModuleDatabaseName(string a_strModuleFullKey)
            {
                return "Mod.xml";
            }

            public IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey)
            {
                return new List<CAddOnDesc>();
            }
        }

        public ModuleChooserTests()
        {
            Directory.CreateDirectory(m_strDir);
            // This replaces the static provider for every user, so the tests run in the shared
            // collection and never in parallel with the settings tests.
            CSettingsManager.settingsProvider = new CModuleInstallation(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        private void writeModule(bool a_bWithLanguageFile)
        {
            File.WriteAllText(Path.Combine(m_strDir, "Mod.xml"),
                "<TurboDataSet>" +
                "<Table Name=\"_Main\"><Column Name=\"ID\"/><Column Name=\"Value\"/>" +
                "<Row><Item>ModuleKey</Item><Item>Mod</Item></Row>" +
                "<Row><Item>ModuleName</Item><Item>strModuleName</Item></Row></Table>" +
                "<Table Name=\"_Versions\"><Column Name=\"Nr\"/><Column Name=\"Name\"/><Column Name=\"Released\"/>" +
                "<Row><Item>1</Item><Item>strVersion1</Item><Item>1</Item></Row>" +
                "<Row><Item>2</Item><Item>strVersion2</Item><Item>0</Item></Row>" +
                "<Row><Item>3</Item><Item>strVersion3</Item></Row></Table>" +
                "</TurboDataSet>");
            // The language file is found by the database name followed by "_Languages.xml".
            if (a_bWithLanguageFile)
            {
                File.WriteAllText(Path.Combine(m_strDir, "Mod_Languages.xml"),
                    "<TurboDataSet><Table Name=\"Strings\"><Column Name=\"ID\"/><Column Name=\"deu\"/><Column Name=\"eng\"/>" +
                    "<Row><Item>strModuleName</Item><Item>Stellungsregler</Item><Item>Positioner</Item></Row>" +
                    "<Row><Item>strVersion1</Item><Item>Version 1</Item><Item>Version 1</Item></Row>" +
                    "<Row><Item>strVersion2</Item><Item>Version 2 (neu)</Item><Item>Version 2 (new)</Item></Row>" +
                    "</Table></TurboDataSet>");
            }
        }

        [Fact]
        public void readsTranslatedNameAndVersionsOfTheModule()
        {
            writeModule(true);

            CVersionXMLParser parser = new CVersionXMLParser("Fam\\Mod", "deu");

            Assert.Equal("Stellungsregler", parser.translatedModuleName);
            Assert.True(parser.languageSupported);
            Assert.Equal(new int[] { 1, 2, 3 }, new int[] { parser.versionInfos[0].version, parser.versionInfos[1].version, parser.versionInfos[2].version });
            Assert.Equal("Version 2 (neu)", parser.versionInfos[1].translatedVersionName);
            // A version without "Released" entry counts as released.
            Assert.Equal(new bool[] { true, false, true }, new bool[] { parser.versionInfos[0].isReleased, parser.versionInfos[1].isReleased, parser.versionInfos[2].isReleased });
            // An id the language file lacks is shown as it is.
            Assert.Equal("strVersion3", parser.versionInfos[2].translatedVersionName);
        }

        [Fact]
        public void languageMissingInTheLanguageFileIsNotSupportedAndFallsBackToEnglish()
        {
            writeModule(true);

            // "fra" has no column in the language file, so the English texts are shown.
            CVersionXMLParser parser = new CVersionXMLParser("Fam\\Mod", "fra");

            Assert.False(parser.languageSupported);
            Assert.Equal("Positioner", parser.translatedModuleName);
        }

        [Fact]
        public void moduleWithoutLanguageFileSupportsEveryLanguage()
        {
            writeModule(false);

            // Without a language file, ids are shown as they stand and any language counts as
            // supported.
            CVersionXMLParser parser = new CVersionXMLParser("Fam\\Mod", "fra");

            Assert.True(parser.languageSupported);
            Assert.Equal("strModuleName", parser.translatedModuleName);
        }

        [Fact]
        public void missingModuleDatabaseThrows()
        {
            // No module was written, so the database file is missing.
            Assert.ThrowsAny<IOException>(() => new CVersionXMLParser("Fam\\Mod", "deu"));
        }
    }
}
