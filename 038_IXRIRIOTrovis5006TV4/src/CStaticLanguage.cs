/*
 * Gives the whole program one shared language manager, built from Trovis5006_TV4_Languages.xml by
 * the static constructor before rm is first read.
 */
using IXRIRIO.CommonWPFControls;


namespace IXRIRIO.Trovis5006_TV4
{
    class CStaticLanguage
    {
        public static CWPFLanguageResourceManager rm
        {
            get
            {
                return m_rm;
            }
        }

        static CWPFLanguageResourceManager m_rm;

        static CStaticLanguage()
        {
            m_rm = new CWPFLanguageResourceManager("Trovis5006_TV4_Languages.xml");
        }
    }
}
