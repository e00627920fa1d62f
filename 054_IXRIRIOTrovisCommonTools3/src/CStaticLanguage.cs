/*
 * Loads one language resource manager from TrovisCommonTools3.xml in the static constructor and
 * exposes it through rm for localized strings.
 */
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisCommonTools3
{
    internal class CStaticLanguage
    {
        private static CWPFLanguageResourceManager m_rm;

        static CStaticLanguage()
        {
            m_rm = new CWPFLanguageResourceManager(@"TrovisCommonTools3.xml"); 
        }
        public static CWPFLanguageResourceManager rm
        {
            get { return m_rm; }
        }
    }
}
