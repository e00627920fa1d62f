using IXRIRIO.CommonWPFControls;
using IXRIRIO.StandardTrovis5007_TV4;

namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// The texts of the module's windows and messages, from its language file beside the program.
    /// </summary>
    class CStaticLanguage
    {
        private static readonly CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("Trovis5007_TV4_Languages.xml");

        static CStaticLanguage()
        {
            // the tank and medium logic of 016 takes its texts from the same file
            CMediaResources.init(m_rm);
        }

        public static CWPFLanguageResourceManager rm
        {
            get { return m_rm; }
        }
    }
}
