/*
 * Holds a single static language resource manager, built from a fixed XML language file, which
 * callers use to set the language and look up strings.
 */
using System.Windows;
using System.Windows.Media.Effects;

using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TrovisE71Functions
{
    public class CTrovisE71LanguageManager
    {
        #region constants

        protected const string SPRACHDATENBANK_NAME             = "TrovisE71Functions_Language.xml"; 

        #endregion


        #region properties

        private static CWPFLanguageResourceManager      m_RessourceManager;

        public static CWPFLanguageResourceManager       ressourceManager { get { return m_RessourceManager; }}

        #endregion


        #region methods

        /// <summary>
        /// Runs once before the first use of ressourceManager, so every caller shares one instance.
        /// </summary>
        static CTrovisE71LanguageManager()
        {
            m_RessourceManager                          = new CWPFLanguageResourceManager(SPRACHDATENBANK_NAME);

        }
        #endregion
    }
}
