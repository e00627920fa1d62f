using System.Collections.Generic;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// A device response code with its text per language.
    /// </summary>
    public class CResponseCode
    {
        private int[] m_nCodes;
        private Dictionary<string, string> m_texts = new Dictionary<string, string>();

        public CResponseCode(int[] a_nCodes)
        {
            m_nCodes = a_nCodes;
        }

        public int[] codes
        {
            get { return m_nCodes; }
        }

        public void setText(string a_strLanguage, string a_strText)
        {
            m_texts[a_strLanguage.ToUpperInvariant()] = a_strText;
        }

        /// <summary>
        /// The text in the language; the first text there is when the language has none.
        /// </summary>
        public string getText(string a_strLanguage)
        {
            string strText;
            if (a_strLanguage != null && m_texts.TryGetValue(a_strLanguage.ToUpperInvariant(), out strText))
            {
                return strText;
            }
            foreach (string strAny in m_texts.Values)
            {
                return strAny;
            }
            return null;
        }
    }
}
