using System;
using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Screen module wrapper for a GUI framework: holds the directory's data core and creates
     * the GUI class (IfSIF4GUI) the framework-specific wrapper found.
     **/
    public abstract class CGUI_SIFWrapper : CSIFWrapper
    {
        protected IfSIF4DataCore m_IfSIFDataCore;
        protected bool m_bVisible;
        protected Type m_guiType;
        private IfSIF4GUI m_sifGUI;

        protected CGUI_SIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_appInfo)
            : base(a_Directory, a_appInfo)
        {
            CTV4Directory tv4Directory = a_Directory as CTV4Directory;
            if (tv4Directory != null) {
                m_IfSIFDataCore = tv4Directory.sif;
            }
        }

        /// <summary>
        /// The GUI of the screen module, created on first use and joined with the data core.
        /// </summary>
        public IfSIF4GUI sifGUI
        {
            get
            {
                if (m_sifGUI == null && m_guiType != null) {
                    m_sifGUI = (IfSIF4GUI)Activator.CreateInstance(m_guiType);
                    m_sifGUI.IfSIF4DataCore = m_IfSIFDataCore;
                }
                // a screen module of one class (no GUI class named) is its own GUI
                if (m_sifGUI == null && m_guiType == null) {
                    m_sifGUI = m_IfSIFDataCore as IfSIF4GUI;
                }
                return m_sifGUI;
            }
        }

        public bool isVisible
        {
            get { return m_bVisible; }
        }

        public override void updateToSIF()
        {
            if (m_IfSIFDataCore == null) {
                return;
            }
            m_IfSIFDataCore.updateToSIF(getItems("UpdateToSIF"), m_appInfo);
        }

        public override void updateFromSIF()
        {
            if (m_IfSIFDataCore == null) {
                return;
            }
            m_IfSIFDataCore.updateFromSIF(getItems("UpdateFromSIF"), m_appInfo);
        }

        /// <summary>
        /// The items of the directory for a call of the data core (see CBaseDirectory.getSIFItems).
        /// </summary>
        private IList<ITreeItem> getItems(string a_strCall)
        {
            CBaseDirectory baseDirectory = directory as CBaseDirectory;
            return baseDirectory != null ? baseDirectory.getSIFItems(a_strCall) : new List<ITreeItem>();
        }
    }
}
