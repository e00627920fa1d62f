using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.FileCompareAddOn
{
    /// <summary>
    /// File menu entry that opens the dialog for loading comparison files.
    /// </summary>
    internal class CLoadCompareFilesMenuItem : IAddOnMenuItem
    {
        private CTroFileComparer m_comparer;
        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// The MenuItem Object. Will added before each call.
        /// Example: new System.Windows.Controls.MenuItem()
        /// </summary>
        private MenuItem m_ctrlFileCompareMenuItem = new MenuItem();

        internal CLoadCompareFilesMenuItem()
        {
            //Initialized MenuItem
            m_ctrlFileCompareMenuItem.Header = "Dateivergleich...";
            // Name must stay unique among menu items because the host sorts and anchors items by
            // name.
            m_ctrlFileCompareMenuItem.Name = nameof(m_ctrlFileCompareMenuItem);
            m_ctrlFileCompareMenuItem.Click += m_ctrlMenuItem_Click;
           
        }

        private void m_ctrlMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Modal; loading takes effect through the shared comparer, whose PropertyChanged
            // updates the column.
            new CSelectFileCompareActionDialog()
            {
                comparer = m_comparer,
            }.ShowDialog();
        }

        internal void setComparer(CTroFileComparer a_comparer)
        {
            m_comparer = a_comparer;
        }

        /// <summary>
        /// The full name of the parent menu item.
        /// </summary>
        public string parentMenuItemName { get { return "m_ctrlFileMenuItem"; } }

        /// <summary>
        /// The name of the menu item to sort.
        /// Should be next menu item for example use after last item. 
        /// </summary>
        public string nextName { get { return "m_ctrlPrintFileMenuItem"; } }

        /// <summary>
        /// 0: after
        /// -1: before
        /// </summary>
        public int nextOffset { get { return -1; } }

        /// <summary>
        /// If both are 0 than sorting checks the order
        /// 0-49: Before default, 
        /// 50-99: After default,
        /// -49-0: Inclusive default, 
        /// </summary>
        public int order { get { return 5000; } }

        /// <summary>
        /// This is the object that will added to the App.xaml.cs or Page.xaml.cs (parentWindow).
        /// </summary>
        public Object menuItem { get { return m_ctrlFileCompareMenuItem; } }


        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            // The host object is stored under this key in the database; the cast throws if it is
            // another type.
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
        }
    }
}
