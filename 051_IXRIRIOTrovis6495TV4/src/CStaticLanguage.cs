/*
 * Keeps one language resource manager for the class, built from Trovis6495_TV4_Languages.xml by
 * the static constructor before the class is first used.
 */
namespace IXRIRIO.Trovis6495_TV4 {
    using IXRIRIO.BaseResourceManager;
    
    internal class CStaticLanguage {
		private static CBaseLanguageResourceManager m_rm;

		public static CBaseLanguageResourceManager rm {
			get{ return m_rm;}
		}
        
        static CStaticLanguage() {
			m_rm = new CBaseLanguageResourceManager("Trovis6495_TV4_Languages.xml");
        }
    }
}
