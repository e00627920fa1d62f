using System.Collections.Generic;
using System.Windows;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// main class, which is used from TrovisView4
    /// </summary>
    public class CFirmwareUpdateAddOn : ITV4AddOn
    {
        #region variables
        /// <summary>
        /// own menu item for firmware update
        /// </summary>
        private CFirmwareUpdateMenuItem m_firmwareUpdateMenuItem;

        /// <summary>
        /// separator for own menu item
        /// </summary>
        private CSeparatorMenuItem m_separatorMenuItem = new CSeparatorMenuItem();
        #endregion variables

        #region properties
        /// <summary>
        /// return the own add on windows
        /// </summary>
        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                // Null here means the add-on offers no windows; the same applies to the toolbar
                // items and list view columns below.
                return null;
            }
        }

        /// <summary>
        /// return the own add on menu items
        /// </summary>
        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                // A new array is returned on each call, with the separator first so the entry is
                // set apart from the menu items before it. The entry is only set by setDatabase,
                // so if this is read earlier the array holds null.
                return new IAddOnMenuItem[] { m_separatorMenuItem, m_firmwareUpdateMenuItem };
            }
        }

        /// <summary>
        /// return the own add on tool bar items
        /// </summary>
        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// return the own add on list view columns
        /// </summary>
        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                return null;
            }
        }
        #endregion properties

        #region public methods

        /// <summary>
        /// set the current local database and create the own menu item with it
        /// </summary>
        /// <param name="a_database">the database</param>
        public void setDatabase(IBaseDatabase a_database)
        {
            // The menu item needs the database, so it can only be created here and not in a field
            // initializer like the separator.
            m_firmwareUpdateMenuItem = new CFirmwareUpdateMenuItem(a_database);
        }

        /// <summary>
        /// this is a informing function for setting the current settings, which are stored with a
        /// section reader manager
        /// </summary>
        /// <param name="a_otherSettings">the other settings from the section reader manager</param>
        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            // no settings needed
        }

        /// <summary>
        /// start the add on, including visual elements
        /// </summary>
        public void startAddOn()
        {
            // no starting needed
        }

        /// <summary>
        /// start addon, when all other starts are completed with GUI.
        /// </summary>
        public void startAddOnsCompleted()
        {
            // no starting needed
        }

        /// <summary>
        /// execute non gui operations
        /// </summary>
        /// <returns>returntype depends on the application the add on is used for</returns>
        public int executeNonGUIOperations()
        {
            // no non gui operations needed
            return 0;
        }
        #endregion public methods
    }
}
