using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    public partial class CScriptToolBarList : UserControl, IAddOnToolBarItem, INotifyPropertyChanged
    {
        /// <summary>
        /// These stay null until setDatabase on the add-on assigns them.
        /// </summary>
        internal IApplicationRemoteControl applicationRemoteControl { get; set; }
        internal IBaseDatabase db { get; set; }
        public IList<CScriptFileDesc> menuScriptNames { get; private set; }

        public CScriptToolBarList(IList<CScriptFileDesc> a_menuScriptNames)
        {
            this.menuScriptNames = a_menuScriptNames;
            // The toolbar binds to menuScriptNames on itself. Each script button binds name as its
            // text and filename as its tooltip.
            this.DataContext = this;
            this.InitializeComponent();
        }

        private void ExecuteScriptButton_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the row's descriptor, set by the binding in the item template.
            var desc = ((Button)sender).Tag as CScriptFileDesc;

            CPythonScriptExecuter.doWork(this.db, this.applicationRemoteControl, desc.filename);
        }

        /// <summary>
        /// The name of this IAddOnToolBarItem, which can be used as parent or next.
        /// </summary>
        public string toolBarName
        {
            // Other toolbar items may name this one as parent or next, so renaming breaks those
            // links.
            get { return "m_ctrlScrptingToolBar"; }
        }

        /// <summary>
        /// The title of the new toolbar.
        /// </summary>
        public string toolBarTitle
        {
            get { return "Scripting"; }
        }

        /// <summary>
        /// The name of the following IAddOnToolBarItem, null if this IAddOnToolBarItem as last one should be inserted. 
        /// </summary>
        public string nextName
        {
            get { return null; }
        }

        /// <summary>
        /// The distance to the following IAddOnToolBarItem, used if the IAddOnToolBarItem with the nextName were not found.
        /// </summary>
        public int nextOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// The order for all IAddOnToolBarItem with the same nextName and nextOffset.
        /// </summary>
        public int order
        {
            // Orders this toolbar among items with the same nextName and nextOffset.
            get { return 2000; }
        }

        /// <summary>
        /// The new ToolBar.
        /// </summary>
        public object toolBarItem
        {
            get { return this; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void m_ctrlDlgButton_Click(object sender, RoutedEventArgs e)
        {
            // This is the same dialog as the menu entry, on the same list. The buttons update as
            // rows change.
            var dlg = new CConfigScriptsDlg(this.menuScriptNames);
            dlg.ShowDialog();
        }
    }
}
