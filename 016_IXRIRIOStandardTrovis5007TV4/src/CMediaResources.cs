using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common.Languages;
using IXRIRIO.StandardTrovisCommonSIF;

namespace IXRIRIO.StandardTrovis5007_TV4
{
    /// <summary>
    /// central access to resources
    /// </summary>
    public static class CMediaResources
    {
        #region Properties

        /// <summary> access to language resources </summary>
        public static CBaseLanguageResourceManager languageResourceManager
        {
            // Stays null until init is called, so strings must not be used before then.
            get;
            private set;
        }

        /// <summary> easy access to strings </summary>
        public static LanguageResourceManagerStrings languageStrings
        {
            // Set together with languageResourceManager and only once.
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// called before any other methods of this assembly
        /// </summary>
        public static void init(CBaseLanguageResourceManager a_languageResourceManager)
        {
            // language resources can be initialized once
            if(languageResourceManager == null)
            {
                // keep parameter
                languageResourceManager = a_languageResourceManager;

                // create wrapper
                languageStrings = new LanguageResourceManagerStrings(a_languageResourceManager);
            }
        }
    }
}
