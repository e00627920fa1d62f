using System.Collections.Generic;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The response codes a command can answer with.
    /// </summary>
    public class CResponseCodeTable
    {
        private string m_strName;
        private List<CResponseCode> m_codes = new List<CResponseCode>();

        public CResponseCodeTable(string a_strName)
        {
            m_strName = a_strName;
        }

        public string name
        {
            get { return m_strName; }
        }

        public List<CResponseCode> codes
        {
            get { return m_codes; }
        }

        /// <summary>
        /// The code whose values equal the given ones, null when there is none.
        /// </summary>
        public CResponseCode getMatchingResponseCode(int[] a_nValues)
        {
            // The first matching code wins, so the order of codes decides between equal entries.
            foreach (CResponseCode code in m_codes)
            {
                // Different lengths never match: {1} does not match {1, 0}.
                if (code.codes.Length != a_nValues.Length)
                {
                    continue;
                }
                bool bMatch = true;
                for (int i = 0; i < a_nValues.Length; i++)
                {
                    if (code.codes[i] != a_nValues[i])
                    {
                        bMatch = false;
                        break;
                    }
                }
                if (bMatch)
                {
                    return code;
                }
            }
            return null;
        }
    }
}
