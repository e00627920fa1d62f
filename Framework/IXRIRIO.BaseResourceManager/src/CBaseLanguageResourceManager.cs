using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseResourceManager
{
    /// <summary>
    /// Texts of the program in several languages, read from a language file: a TurboDataSet file
    /// whose table "Strings" has the column "ID" (the string id) and one column per language,
    /// named by the three-letter ISO language name ("deu", "eng", ...).
    /// A text that the language lacks falls back to "eng", then to the first language that has it.
    /// An id that the file lacks comes back as it is, so a missing text stays visible.
    /// </summary>
    public class CBaseLanguageResourceManager
    {
        public const string TABLE_STRINGS = "Strings";
        public const string COLUMN_ID = "ID";
        public const string FALLBACK_LANGUAGE = "eng";

        private readonly Dictionary<string, Dictionary<string, string>> m_textsById = new Dictionary<string, Dictionary<string, string>>();
        private readonly List<string> m_languages = new List<string>();
        private string m_strLanguage;

        public CBaseLanguageResourceManager()
        {
            m_strLanguage = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
        }

        public CBaseLanguageResourceManager(string a_strFileName)
            : this()
        {
            loadFromXMLFile(a_strFileName);
        }

        /// <summary>
        /// The texts of a table laid out as the table "Strings" of a language file.
        /// </summary>
        public CBaseLanguageResourceManager(CTurboDataTable a_table)
            : this()
        {
            loadFromTable(a_table);
        }

        /// <summary>
        /// The language that getString answers in (three-letter ISO name).
        /// </summary>
        public string currentLanguage
        {
            get { return m_strLanguage; }
        }

        public string getLanguage()
        {
            return m_strLanguage;
        }

        /// <summary>
        /// Raised by setLanguage after the language has changed.
        /// </summary>
        public event EventHandler languageChangedEvent;

        public virtual void setLanguage(string a_strLanguage)
        {
            m_strLanguage = a_strLanguage;
            languageChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads the texts of a language file and adds them to those already loaded (an id read
        /// again takes the new texts). A name without a directory that does not exist in the
        /// working directory is looked up beside the program. A file found in neither place adds
        /// no texts, so every id then shows as it is.
        /// </summary>
        public void loadFromXMLFile(string a_strFileName)
        {
            string strPath = a_strFileName;
            if (!Path.IsPathRooted(strPath) && !File.Exists(strPath))
            {
                strPath = Path.Combine(AppContext.BaseDirectory, a_strFileName);
            }
            if (!File.Exists(strPath))
            {
                return;
            }

            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(strPath);
            CTurboDataTable table = ds.getTable(TABLE_STRINGS);
            if (table == null || !table.containsColumn(COLUMN_ID))
            {
                throw new InvalidDataException("'" + strPath + "' has no table '" + TABLE_STRINGS + "' with a column '" + COLUMN_ID + "'.");
            }
            loadFromTable(table);
        }

        /// <summary>
        /// Adds the texts of a table with the column "ID" and one column per language.
        /// </summary>
        private void loadFromTable(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn(COLUMN_ID))
            {
                throw new InvalidDataException("The table '" + a_table.name + "' has no column '" + COLUMN_ID + "'.");
            }
            List<string> languages = a_table.columns.Where(c => c != COLUMN_ID).ToList();
            foreach (string strLanguage in languages)
            {
                if (!m_languages.Contains(strLanguage))
                {
                    m_languages.Add(strLanguage);
                }
            }
            foreach (CTurboDataTableRow row in a_table.rows)
            {
                Dictionary<string, string> texts = new Dictionary<string, string>();
                foreach (string strLanguage in languages)
                {
                    texts[strLanguage] = row[strLanguage];
                }
                m_textsById[row[COLUMN_ID]] = texts;
            }
        }

        /// <summary>
        /// True when the language file holds the id.
        /// </summary>
        public bool containsString(string a_strId)
        {
            return a_strId != null && m_textsById.ContainsKey(a_strId);
        }

        /// <summary>
        /// The ids of all texts loaded.
        /// </summary>
        public IList<string> getAllDescs()
        {
            return m_textsById.Keys.ToList();
        }

        /// <summary>
        /// The text of the id in the current language.
        /// </summary>
        public string getString(string a_strId)
        {
            return getString(a_strId, m_strLanguage);
        }

        /// <summary>
        /// The text of the id in the given language. An empty or missing text falls back to
        /// "eng", then to the first language that has one.
        /// </summary>
        public string getString(string a_strId, string a_strLanguage)
        {
            Dictionary<string, string> texts;
            if (a_strId == null || !m_textsById.TryGetValue(a_strId, out texts))
            {
                return a_strId;
            }
            string strText;
            if (a_strLanguage != null && texts.TryGetValue(a_strLanguage, out strText) && !string.IsNullOrEmpty(strText))
            {
                return strText;
            }
            if (texts.TryGetValue(FALLBACK_LANGUAGE, out strText) && !string.IsNullOrEmpty(strText))
            {
                return strText;
            }
            foreach (string strLanguage in m_languages)
            {
                if (texts.TryGetValue(strLanguage, out strText) && !string.IsNullOrEmpty(strText))
                {
                    return strText;
                }
            }
            return a_strId;
        }

        /// <summary>
        /// The texts of the id in every language that has one (language, text), as a message box
        /// shows its description in the language of the user who reads the saved answer.
        /// </summary>
        public ICollection<KeyValuePair<string, string>> getEntryCollection(string a_strId)
        {
            Dictionary<string, string> texts;
            if (a_strId == null || !m_textsById.TryGetValue(a_strId, out texts))
            {
                return new List<KeyValuePair<string, string>>();
            }
            return texts.Where(t => !string.IsNullOrEmpty(t.Value)).ToList();
        }

        /// <summary>
        /// The languages of the loaded files that are known cultures.
        /// </summary>
        public List<CultureInfo> getAvailableLanguages()
        {
            List<CultureInfo> result = new List<CultureInfo>();
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            foreach (string strLanguage in m_languages)
            {
                CultureInfo ci = cultures.FirstOrDefault(c => c.ThreeLetterISOLanguageName == strLanguage);
                if (ci != null)
                {
                    result.Add(ci);
                }
            }
            return result;
        }
    }
}
