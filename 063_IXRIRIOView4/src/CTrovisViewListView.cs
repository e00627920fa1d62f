using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
    /// <summary>
    /// The parameter list of the main window: one row (CListViewEntry) for every visible node of
    /// the current directory, with the name, value, unit and comment columns and the columns that
    /// add-ons insert. A double click opens a directory or edits the selected parameters.
    /// </summary>
    public class CTrovisViewListView : ListView
    {
        /// <summary>
        /// Rows compare their shown values with the tree this often and raise changes for the
        /// bindings.
        /// </summary>
        private const int REFRESH_INTERVAL_MS = 500;

        private GridView m_gridView = new GridView();
        private GridViewColumn m_nameColumn;
        private GridViewColumn m_valueColumn;
        private GridViewColumn m_unitColumn;
        private GridViewColumn m_commentColumn;
        private ObservableCollection<CListViewEntry> m_entries = new ObservableCollection<CListViewEntry>();
        private List<IAddOnListViewColumn> m_addOnColumns = new List<IAddOnListViewColumn>();
        private DispatcherTimer m_refreshTimer;
        private bool m_bInSelectionUpdate;

        /// <summary>
        /// Raised after the rows of a new current directory are shown.
        /// </summary>
        public event EventHandler currentDirectoryChangeCompletedEvent;

        public CTrovisViewListView()
        {
            m_nameColumn = addColumn("name");
            m_valueColumn = addColumn("Value");
            m_unitColumn = addColumn("unit");
            m_commentColumn = addColumn("comment");
            View = m_gridView;
            ItemsSource = m_entries;
            SelectionMode = SelectionMode.Extended;
            // Rows raise their changes only while bound, so every row keeps its container.
            VirtualizingPanel.SetIsVirtualizing(this, false);

            // There is no database at design time, so nothing is subscribed.
            if (CProgramm.applicationControlManager == null)
            {
                return;
            }
            CTV4ParameterImageProvider.imgProvider.resDict = Resources;
            updateLanguage();

            CProgramm.applicationControlManager.currentDirectoryChangedEvent += applicationControlManager_currentDirectoryChangedEvent;
            CProgramm.applicationControlManager.parametersRebuildAndTreeVisualsEvent += applicationControlManager_rebuildEvent;
            CProgramm.applicationControlManager.versionChangedEvent += applicationControlManager_rebuildEvent;
            CProgramm.applicationControlManager.allChangedEvent += applicationControlManager_allChangedEvent;
            CProgramm.database.languageChangedEvent += database_languageChangedEvent;

            MouseDoubleClick += CTrovisViewListView_MouseDoubleClick;
            SelectionChanged += CTrovisViewListView_SelectionChanged;
            MouseMove += (sender, e) => CProgramm.applicationControlManager.currentHoverTreeNode = ((e.OriginalSource as DependencyObject)?.getVisualParentByType(typeof(ListViewItem)) as ListViewItem)?.Content is CListViewEntry entry ? entry.treeNode : null;
            MouseLeave += (sender, e) => CProgramm.applicationControlManager.currentHoverTreeNode = null;

            m_refreshTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(REFRESH_INTERVAL_MS), DispatcherPriority.Background, refreshTimer_Tick, Dispatcher);
        }

        /// <summary>
        /// The add-on columns by the indexer name their cells bind to (addOnColumns[name]).
        /// </summary>
        internal Dictionary<string, IAddOnListViewColumn> addOnColumnsDict { get; } = new Dictionary<string, IAddOnListViewColumn>();

        /// <summary>
        /// The column goes to the add-on's insert index, limited to the existing columns.
        /// </summary>
        internal void insertListViewColumn(IAddOnListViewColumn a_column)
        {
            int index = Math.Min(Math.Max(a_column.insertIndex, 0), m_gridView.Columns.Count);
            m_gridView.Columns.Insert(index, (GridViewColumn)a_column.column);
            addOnColumnsDict[a_column.bindingIndexerName] = a_column;
            m_addOnColumns.Add(a_column);
            a_column.refreshColumnContentEvent += addOnColumn_refreshColumnContentEvent;
        }

        internal bool containsListViewColumn(IAddOnListViewColumn a_column)
        {
            return m_addOnColumns.Contains(a_column);
        }

        internal void removeListViewColumn(IAddOnListViewColumn a_column)
        {
            a_column.refreshColumnContentEvent -= addOnColumn_refreshColumnContentEvent;
            m_gridView.Columns.Remove((GridViewColumn)a_column.column);
            addOnColumnsDict.Remove(a_column.bindingIndexerName);
            m_addOnColumns.Remove(a_column);
        }

        /// <summary>
        /// Translates the column headers and rebuilds the rows, whose texts depend on the
        /// language.
        /// </summary>
        internal void updateLanguage()
        {
            m_nameColumn.Header = CGUIResourceManager.resourceManager.getString("strColumnName");
            m_valueColumn.Header = CGUIResourceManager.resourceManager.getString("strColumnValue");
            m_unitColumn.Header = CGUIResourceManager.resourceManager.getString("strColumnUnit");
            m_commentColumn.Header = CGUIResourceManager.resourceManager.getString("strColumnComment");
            rebuild();
        }

        private GridViewColumn addColumn(string a_strPropertyName)
        {
            GridViewColumn column = new GridViewColumn() { DisplayMemberBinding = new Binding(a_strPropertyName) };
            m_gridView.Columns.Add(column);
            return column;
        }

        private void rebuild()
        {
            m_entries.Clear();
            IBaseDirectoryTreeNode directory = CProgramm.applicationControlManager.currentDirectory;
            if (directory != null)
            {
                foreach (IBaseTreeNode node in directory.getAllTreeNodesInDirectory(false))
                {
                    if (node.isItemVisible)
                    {
                        CListViewEntry entry = new CListViewEntry(CProgramm.applicationControlManager);
                        entry.listView = this;
                        entry.treeNode = node;
                        m_entries.Add(entry);
                    }
                }
            }
        }

        private void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            rebuild();
            currentDirectoryChangeCompletedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void applicationControlManager_rebuildEvent(object sender, EventArgs e)
        {
            rebuild();
        }

        private void applicationControlManager_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            rebuild();
        }

        private void database_languageChangedEvent(object sender, EventArgs e)
        {
            updateLanguage();
        }

        private void addOnColumn_refreshColumnContentEvent(object sender, EventArgs e)
        {
            foreach (CListViewEntry entry in m_entries)
            {
                entry.fireAddOnColumnsChangedEvent();
            }
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            foreach (CListViewEntry entry in m_entries)
            {
                entry.fireEventsOfCachedProperties();
            }
        }

        /// <summary>
        /// The selected rows become the selected tree nodes of the application.
        /// </summary>
        private void CTrovisViewListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bInSelectionUpdate)
            {
                return;
            }
            m_bInSelectionUpdate = true;
            try
            {
                CProgramm.applicationControlManager.currentSelectedTreeNodes.Clear();
                foreach (CListViewEntry entry in SelectedItems)
                {
                    CProgramm.applicationControlManager.currentSelectedTreeNodes.Add(entry.treeNode);
                }
            }
            finally
            {
                m_bInSelectionUpdate = false;
            }
        }

        private void CTrovisViewListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CListViewEntry entry = SelectedItem as CListViewEntry;
            if (entry == null)
            {
                return;
            }
            if (entry.treeNode is IBaseDirectoryTreeNode)
            {
                CProgramm.applicationControlManager.openDirectory((IBaseDirectoryTreeNode)entry.treeNode);
            }
            else if (entry.isEditableParameter)
            {
                CProgramm.applicationControlManager.editCurrentSelectedTreeNodes();
            }
        }
    }
}
