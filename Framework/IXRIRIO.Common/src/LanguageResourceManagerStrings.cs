using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// The texts of a language resource manager, looked up by their id in its current language.
    /// </summary>
    public class LanguageResourceManagerStrings
    {
        private readonly CBaseLanguageResourceManager m_languageResourceManager;

        public LanguageResourceManagerStrings(CBaseLanguageResourceManager a_languageResourceManager)
        {
            m_languageResourceManager = a_languageResourceManager;
        }

        /// <summary>
        /// The text of the id; the id itself while no language file is loaded.
        /// </summary>
        public string get_LanguageString(string a_strId)
        {
            return m_languageResourceManager == null ? a_strId : m_languageResourceManager.getString(a_strId);
        }
    }
}
