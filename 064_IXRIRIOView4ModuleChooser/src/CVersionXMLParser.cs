using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4ModuleChooser
{
    /// <summary>
    /// Reads the name and the versions of an installed module from its module database (tables
    /// "_Main" with ModuleName and LanguageFile, and "_Versions" with Nr, Name, Released) and
    /// translates them with the module's language file ("LanguageFile" of "_Main", else
    /// "&lt;database&gt;_Languages.xml" beside the database).
    /// </summary>
    public class CVersionXMLParser
    {
        private readonly List<CVersionInfo> m_versionInfos = new List<CVersionInfo>();

        /// <summary>
        /// a_strModuleFullKey is "family\moduleKey", a_strLanguage the three-letter ISO name of the
        /// language to translate into.
        /// </summary>
        public CVersionXMLParser(string a_strModuleFullKey, string a_strLanguage)
        {
            string strDirectory = CSettingsManager.getModuleDirectory(a_strModuleFullKey, true);
            string strDatabaseFile = Path.Combine(strDirectory, CSettingsManager.getModuleDatabaseName(a_strModuleFullKey));

            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(strDatabaseFile);

            CBaseLanguageResourceManager rm = null;
            string strLanguageFile = getMainValue(ds, "LanguageFile");
            strLanguageFile = strLanguageFile.Length > 0
                ? Path.Combine(strDirectory, strLanguageFile)
                : Path.Combine(strDirectory, Path.GetFileNameWithoutExtension(strDatabaseFile) + "_Languages.xml");
            if (File.Exists(strLanguageFile))
            {
                rm = new CBaseLanguageResourceManager(strLanguageFile);
                rm.setLanguage(a_strLanguage);
            }
            // A module without language file shows its texts in every language.
            languageSupported = rm == null || rm.getAvailableLanguages().Any(c => c.ThreeLetterISOLanguageName == a_strLanguage);

            string strModuleName = getMainValue(ds, "ModuleName");
            translatedModuleName = translate(rm, strModuleName.Length > 0 ? strModuleName : a_strModuleFullKey.Split('\\').Last());

            CTurboDataTable versions = ds.getTable("_Versions");
            if (versions != null)
            {
                for (int i = 0; i < versions.rowCount; i++)
                {
                    int nVersion;
                    if (!int.TryParse(versions.getItem("Nr", i), NumberStyles.Integer, CultureInfo.InvariantCulture, out nVersion))
                    {
                        continue;
                    }
                    string strReleased = versions.containsColumn("Released") ? versions.getItem("Released", i) : "";
                    m_versionInfos.Add(new CVersionInfo
                    {
                        version = nVersion,
                        translatedVersionName = translate(rm, versions.containsColumn("Name") ? versions.getItem("Name", i) : nVersion.ToString(CultureInfo.InvariantCulture)),
                        // A version without "Released" entry counts as released.
                        isReleased = strReleased.Length == 0 || strReleased == "1" || strReleased.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase)
                    });
                }
            }
        }

        public string translatedModuleName { get; private set; }

        /// <summary>
        /// False when the module's language file lacks the language asked for.
        /// </summary>
        public bool languageSupported { get; private set; }

        public IList<CVersionInfo> versionInfos
        {
            get { return m_versionInfos; }
        }

        private static string getMainValue(CTurboDataSet a_ds, string a_strId)
        {
            CTurboDataTable main = a_ds.getTable("_Main");
            if (main == null)
            {
                return "";
            }
            for (int i = 0; i < main.rowCount; i++)
            {
                if (main.getItem("ID", i) == a_strId)
                {
                    return main.getItem("Value", i);
                }
            }
            return "";
        }

        private static string translate(CBaseLanguageResourceManager a_rm, string a_strId)
        {
            return a_rm == null ? a_strId : a_rm.getString(a_strId);
        }
    }
}
