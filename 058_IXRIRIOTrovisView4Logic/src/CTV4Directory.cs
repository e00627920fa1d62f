using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Directory of the program's tree. A directory may carry a screen module (SIF): its
     * data core (sif) and its GUI wrapper (sifGUI) are created on first use.
     **/
    public class CTV4Directory : CBaseDirectory, ITV4Directory
    {
        private IfSIF4DataCore m_sif;
        private CSIFWrapper m_sifGUI;

        public CTV4Directory(CBaseDatabase a_database, int a_nId)
            : base(a_database, a_nId)
        {
        }

        /// <summary>
        /// Tree node of this directory, set when the tree is built.
        /// </summary>
        public CTV4DirectoryTreeNode treeNode { get; internal set; }

        /// <summary>
        /// Data core of the screen module; null for a directory without one.
        /// The data core is created from the first part of SIFClassName ("DataCoreClass;GUIClass").
        /// </summary>
        public IfSIF4DataCore sif
        {
            get
            {
                if (m_sif == null && hasSIF) {
                    string strCoreTypeName = SIFClassName.Split(';')[0].Trim();
                    m_sif = CTV4ApplicationControlManager.logicProvider.createSIFDataCore(strCoreTypeName, SIFAssemblyName);
                    m_sif.createGUIRequestedEvent = (a_args, a_sender) => createGUI();
                    m_sif.WM_UpdateEvent = (a_args, a_sender) => dataChanged();
                    m_sif.create(getSIFItems("Create"), database);
                }
                return m_sif;
            }
        }

        /// <summary>
        /// True once the data core of the screen module was made (the screen was opened).
        /// </summary>
        public bool isSifCreated
        {
            get { return m_sif != null; }
        }

        /// <summary>
        /// The data core's data changed (WM_UpdateEvent): the program shows the values again at its
        /// next events and marks the file modified.
        /// </summary>
        private void dataChanged()
        {
            CTV4ApplicationControlManager manager = database.getAdditionalValue("ApplicationRemoteControl") as CTV4ApplicationControlManager;
            manager?.setModified();
            manager?.invalidateAll();
        }

        /// <summary>
        /// Makes the GUI of the screen module before the user opens it (the data core asked for it).
        /// </summary>
        private void createGUI()
        {
            // the wrapper makes the GUI when it is first asked for it
            IfSIF4GUI gui = (sifGUI as CGUI_SIFWrapper)?.sifGUI;
        }

        /// <summary>
        /// GUI wrapper of the screen module; null for a directory without one.
        /// </summary>
        public CSIFWrapper sifGUI
        {
            get
            {
                if (m_sifGUI == null && hasSIF) {
                    m_sifGUI = CTV4ApplicationControlManager.logicProvider.createSIFWrapper(this, database);
                }
                return m_sifGUI;
            }
        }

        /// <summary>
        /// The tree items handed to the screen module's read (see getSIFItems).
        /// </summary>
        public IList<ITreeItem> sifItems
        {
            get { return getSIFItems("Read"); }
        }
    }
}
