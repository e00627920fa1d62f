namespace IXRIRIO.TWizard.Editor
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using IXRIRIO.CommonAddOn.LinksTable;
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.PureBaseTools;
    using IXRIRIO.TV4Interfaces;
    using IXRIRIO.TWizard.DataModel;

    /// <summary>
    /// Defines the interaction logic for CEditLinksTableUserControl.xaml.
    /// </summary>
    public partial class CEditLinksTableUserControl : UserControl
    {
        #region c'tors

        /// <summary>
        /// Initializes a new instance of the <see cref="CEditLinksTableUserControl"/> class.
        /// </summary>
        public CEditLinksTableUserControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region public

        /// <summary>
        /// Inits the specified a links table.
        /// </summary>
        /// <param name="a_linksTable">Links table.</param>
        /// <param name="a_database">Database.</param>
        internal void init(CLinksTable a_linksTable, IBaseDatabase a_database)
        {
            // The list view binds directly to the given links table, so the add and delete buttons
            // edit that table in place.
            this.m_ctrlLinkListView.DataContext = a_linksTable;
            // The database must be set before any selection happens, because the selection handler
            // reads its tree and parameter tables.
            this.m_database = a_database;
        }
        #endregion

        #region private

        /// <summary>
        /// Handles the SelectionChanged event of the m_ctrlLinkListView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void m_ctrlLinkListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a single selection jumps to a node; selecting several entries or none leaves
            // the tree untouched.
            if (this.m_ctrlLinkListView.SelectedItems.Count == 1)
            {
                CLinksTableEntry t_entry = this.m_ctrlLinkListView.SelectedItem as CLinksTableEntry;

                IBaseTreeNode t_node;
                // A tree link names a node ID directly, while any other link names a parameter
                // that has to be mapped to the tree nodes showing it.
                if (t_entry.link.isTreeLink)
                {
                    // A link whose ID is missing from the current tree is ignored silently instead
                    // of throwing on the dictionary lookup.
                    if (!this.m_database.currentTreeTable.nodeDictionary.ContainsKey(t_entry.link.linkID))
                    {
                        return;
                    }
                    else
                    {
                        t_node = this.m_database.currentTreeTable.nodeDictionary[t_entry.link.linkID];
                    }
                }
                else
                {
                    if (!this.m_database.currentParameterTable.parameters.ContainsKey(t_entry.link.linkID))
                    {
                        return;
                    }
                    IList<IBaseTreeNode> t_parameterNodes = this.m_database.currentTreeTable.getParameterTreeNodes(this.m_database.currentParameterTable.parameters[t_entry.link.linkID]);
                    // A parameter that no tree node shows has nowhere to jump to, so the selection
                    // is dropped.
                    if (t_parameterNodes.Count == 0)
                    {
                        return;
                    }
                    // When several nodes show the same parameter, the first one returned is taken.
                    t_node = t_parameterNodes[0];
                }

                // The tree is driven through the remote control object kept in the database under
                // the key "ApplicationRemoteControl".
                MethodInvoker t_selectionInvoker = delegate
                {
                    IApplicationRemoteControl t_applicationRemoteControl = (IApplicationRemoteControl)this.m_database.getAdditionalValue("ApplicationRemoteControl");

                    // The parent directory is opened first so that the node can be made visible
                    // and focused inside it.
                    if (t_node.parentDirectoryTreeNode != null)
                    {
                        t_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)t_node.parentDirectoryTreeNode);
                    }

                    // The current tree selection is replaced, not extended, before the node is
                    // made visible and focused.
                    t_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                    t_applicationRemoteControl.currentSelectedTreeNodes.Add(t_node);
                    t_applicationRemoteControl.ensureVisibilityOfTreeNode(t_node);
                    t_applicationRemoteControl.focusTreeNode(t_node);
                };

                // Queued on the application dispatcher, so the tree update runs after this
                // selection event has finished.
                new CWPFInvokeWrapper(Application.Current).beginInvoke(t_selectionInvoker);
            }
        }

        /// <summary>
        /// Handles the Click event of the AddButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void m_ctrlAddButton_Click(object sender, RoutedEventArgs e)
        {
            CLinksTable t_linksTable = (CLinksTable)this.m_ctrlLinkListView.DataContext;
            CLinksTableEntry t_entry = new CLinksTableEntry();
            // The new entry starts with default values and is edited afterwards in the list.
            t_linksTable.links.Add(t_entry);
        }

        /// <summary>
        /// Handles the Click event of the m_ctrlDeleteButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Each delete button sits inside a row, so its data context is the entry of that row.
            CLinksTableEntry t_entry = ((Button)sender).DataContext as CLinksTableEntry;
            ((CLinksTable)this.m_ctrlLinkListView.DataContext).links.Remove(t_entry);
        }
        #endregion

        #region fields

        /// <summary>
        /// Database.
        /// </summary>
        private IBaseDatabase m_database;
        #endregion
    }
}
