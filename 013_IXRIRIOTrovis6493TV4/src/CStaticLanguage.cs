/*
 * Holds one shared language resource manager for this device, created from its language file by
 * the static constructor before rm is first read.
 */
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.Trovis6493_TV4
{
    class CStaticLanguage
    {
    #region Fields
        private static CWPFLanguageResourceManager m_rm;
    #endregion
    #region Constructor
        static CStaticLanguage()
        {
            m_rm = new CWPFLanguageResourceManager("Trovis6493_TV4_Languages.xml");
        }
    #endregion
    #region Properties

        public static CWPFLanguageResourceManager rm
        {
            get { return m_rm; }
        }
    #endregion
    }
}
