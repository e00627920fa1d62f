using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    /// <summary>
    /// An entry in the Options menu that opens the script dialog on the shared list.
    /// </summary>
    public class CScriptingMenuItem : IAddOnMenuItem
    {
        private IList<CScriptFileDesc> m_menuScriptNames;

        private MenuItem m_ctrlMenuItem;

        /// <summary>
        /// Creates the MenuItem.
        /// </summary>
        public CScriptingMenuItem(IList<CScriptFileDesc> a_menuScriptNames)
        {
            this.m_ctrlMenuItem = new MenuItem() { Name = "m_ctrlScriptingMenuItem", Header = "Scripting..." };
            this.m_menuScriptNames = a_menuScriptNames;
            this.m_ctrlMenuItem.Click += m_ctrlMenuItem_Click;
        }

        private void m_ctrlMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal and edits the shared list directly, so there is no result to
            // check.
            var dlg = new CConfigScriptsDlg(this.m_menuScriptNames);
            dlg.ShowDialog();
        }

        /// <summary>
        /// The name of parent IAddOnMenuItem.
        /// </summary>
        public string parentMenuItemName
        {
            // This is the same parent as CSeparatorMenuItem, so the separator and this entry sit
            // in one group.
            get { return "m_ctrlOptionMenuItem"; }
        }

        /// <summary>
        /// The name of the following IAddOnMenuItem, null if this IAddOnMenuItem as last one should be inserted. 
        /// </summary>
        public string nextName
        {
            get { return null; }
        }

        /// <summary>
        /// The distance to the following IAddOnMenuItem, used if the IAddOnMenuItem with the nextName were not found.
        /// </summary>
        public int nextOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// The order for all IAddOnMenuItems with the same parent and nextName / nextOffset.
        /// </summary>
        public int order
        {
            // 3001 is one above the separator's 3000. Both have the same parent and a null
            // nextName, so these two values order them against each other.
            get { return 3001; }
        }

        /// <summary>
        /// The MenuItem control.
        /// </summary>
        public object menuItem
        {
            get { return this.m_ctrlMenuItem; }
        }
    }
}
