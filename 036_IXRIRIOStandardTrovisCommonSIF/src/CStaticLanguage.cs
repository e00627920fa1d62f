using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// The texts of the common screen modules (their data cores and their screens), from
    /// StandardTrovisCommonSIF_Languages.xml in the program folder.
    /// </summary>
    public static class CStaticLanguage
    {
        private static readonly CBaseLanguageResourceManager m_rm = new CBaseLanguageResourceManager("StandardTrovisCommonSIF_Languages.xml");

        public static CBaseLanguageResourceManager rm
        {
            get { return m_rm; }
        }
    }
}
