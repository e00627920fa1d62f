/*
 * Registers the file-compare add-on with the host. It exposes one menu item and one list-view
 * column, and returns null for windows and toolbar items. When the host supplies the database, one
 * comparer is created and handed to both parts, so results loaded through the menu's dialog are
 * what the column displays.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;

namespace IXRIRIO.View4.FileCompareAddOn
{
    /// <summary>
    /// Implementation of the IAddOn.
    /// </summary>
    public class CFileCompareAddOn : ITV4AddOn
    {
        private CTroFileComparer m_comparer;
        public IList<IAddOnWindow> addOnWindows { get { return null; } }

        private CLoadCompareFilesMenuItem m_ctrlLoadCompareFilesMenuItem = new CLoadCompareFilesMenuItem();


        private CFileCompareListViewColumn m_ctrlFileCompareListViewColumn = new CFileCompareListViewColumn();

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                // A new array is built on each read, but it always wraps the same menu item
                // instance created with the add-on.
                return new IAddOnMenuItem[]
                {
                    m_ctrlLoadCompareFilesMenuItem,
                 };
            }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return null;
            }
        }

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                return new IAddOnListViewColumn[]
                {
                    m_ctrlFileCompareListViewColumn,
                };
            }
        }


        public void setDatabase(IBaseDatabase a_database)
        {
            // Each setDatabase call replaces the comparer. Until the first call, the column's
            // comparer and database are null, and getColumnValue and its change handlers read
            // both.
            m_comparer = new CTroFileComparer(a_database);
            m_ctrlLoadCompareFilesMenuItem.setDatabase(a_database);
            m_ctrlFileCompareListViewColumn.setDatabase(a_database);
            m_ctrlLoadCompareFilesMenuItem.setComparer(m_comparer);
            // The database is passed first because setComparer subscribes to comparer changes, and
            // that handler uses the column's database and remote control.
            m_ctrlFileCompareListViewColumn.setComparer(m_comparer);
        }

        public void setOtherSettings(System.Collections.Generic.Dictionary<string, string> a_otherSettings)
        {
        }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted()
        {
        }

    }
}
