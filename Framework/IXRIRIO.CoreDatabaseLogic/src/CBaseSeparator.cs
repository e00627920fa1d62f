using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The title of a separator node.
    /// </summary>
    public class CBaseSeparator : IBaseSeparator
    {
        private readonly CBaseDatabase m_database;
        private readonly string m_strNameId;
        private readonly Dictionary<string, string> m_userNames = new Dictionary<string, string>();

        public CBaseSeparator(CBaseDatabase a_database, string a_strNameId)
        {
            m_database = a_database;
            m_strNameId = a_strNameId;
        }

        public string name
        {
            get { return m_userNames.TryGetValue(m_database.language, out string strName) ? strName : m_database.translate(m_strNameId); }
        }

        /// <summary>
        /// The title in the current language; an editable title takes the one the user gives it.
        /// </summary>
        public string currentLanguageName
        {
            get { return name; }
            set
            {
                if (isNameEditable)
                {
                    m_userNames[m_database.language] = value;
                }
            }
        }

        public bool isNameEditable { get; set; }
    }
}
