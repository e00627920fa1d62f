/*
 * Mirrors the directory nodes of the database's current tree table as a WPF tree and keeps its
 * selection in step with the application's current directory. Picking an item does not open the
 * directory at once: changeDirectoryWithDelay stores the node and a timestamp, and a 100 ms
 * polling timer opens it once 500 ms have passed. Opening a context menu holds back any pending
 * change, and closing the last menu opens that change or restores the earlier selection. Three
 * flags mark selection changes made by the code itself, so m_ctrlTree_SelectedItemChanged ignores
 * them. m_ctrlTree and m_rm must be assigned before init runs, and init must run before
 * setDatabase, which subscribes to the remote-control events and builds the first tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.CommonTreeAddOn
{
  public partial class CCommonBaseTreeControl : UserControl, IAddOnWindow, INotifyPropertyChanged
  {
    /// <summary>
    /// Every tree method and init dereference this, so it must be assigned before init is called.
    /// </summary>
    protected TreeView m_ctrlTree;
    private DispatcherTimer m_directoryTimer;
    /// <summary>
    /// Milliseconds a user selection must stay unchanged before directoryChangedTimerCallback opens
    /// it.
    /// </summary>
    protected const int DIRECTORY_CHANGE_DELAY = 500;

    /// <summary>
    /// Not assigned here; windowTitle, setLanguage and the context-menu labels all need it set
    /// before use.
    /// </summary>
    protected CWPFLanguageResourceManager m_rm;
    protected IBaseDatabase m_database;
    protected IApplicationRemoteControl m_applicationRemoteControl;
    /// <summary>
    /// When true, addTreeItems also shows nodes whose isItemVisible is false.
    /// </summary>
    private bool m_bDebugMode;
    /// <summary>
    /// Tunneling previews on the tree run before those on an item: the tree handler clears
    /// m_bValidDragStart, then the item handler sets it and records this point. A press on empty
    /// tree space therefore never starts a drag.
    /// </summary>
    private Point m_dragStartPoint;
    private bool m_bValidDragStart;

    /// <summary>
    /// Pending directory and the time it was picked; DateTime.MinValue in the time means nothing is
    /// pending, and the timer and context-menu code test for that value.
    /// </summary>
    protected ITV4DirectoryTreeNode m_lastDirectoryChanged;
    protected DateTime m_lastDirectoryChangedTime = DateTime.MinValue;

    /// <summary>
    /// Set while rebuildTree clears and refills the items, so the selection changes those steps
    /// raise are not treated as user picks.
    /// </summary>
    private bool m_bInRebuildTree = false;
    /// <summary>
    /// Maps each shown directory node to its TreeViewItem; rebuildTree replaces it whole, so
    /// entries always point at live items.
    /// </summary>
    protected Dictionary<ITV4DirectoryTreeNode, TreeViewItem> m_directoryTreeNodesDict = new Dictionary<ITV4DirectoryTreeNode, TreeViewItem>();
    /// <summary>
    /// True only inside selectCurrentDirectoryInTree, while the tree follows the application rather
    /// than the user.
    /// </summary>
    protected bool m_bExternalSelected = false;
    /// <summary>
    /// Set around selections made while opening or closing a context menu, so they open no
    /// directory.
    /// </summary>
    private bool m_bInContextMenuHandling = false;

    /// <summary>
    /// Raised in ContextMenu_Opened and lowered in ContextMenu_Closed; the restore logic runs only
    /// when it falls back to zero.
    /// </summary>
    private int m_nOpenContextMenuCount = 0;

    /// <summary>
    /// Set when a menu opens while a change is pending. The pending timestamp is then cleared so
    /// the timer stays idle, and ContextMenu_Closed opens the change instead.
    /// </summary>
    protected bool m_bDirectoryChangedDelayedByContextMenu = false;
    /// <summary>
    /// Selection to restore when the last menu closes and no directory change is pending.
    /// </summary>
    protected TreeViewItem m_selectedTreeViewItemBeforeContextMenu = null;

    /// <summary>
    /// Whether setDatabase expands the root item after the first build.
    /// </summary>
    protected bool m_bExpandTreeAtStart = true;

    /// <summary>
    /// Wires up the timer, Copy command and mouse handlers; m_ctrlTree must already exist.
    /// </summary>
    protected void init()
    {
      // 100*10*1000 ticks of 100 ns each is 1,000,000 ticks, or 100 ms. This constructor starts
      // the timer at once, so polling begins here on the control's Dispatcher.
      m_directoryTimer = new DispatcherTimer(new TimeSpan(100 * 10 * 1000), DispatcherPriority.Normal, directoryChangedTimerCallback, Dispatcher);

      m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CopyCommandBinding_Executed, CopyCommandBinding_CanExecute));

      m_ctrlTree.PreviewMouseLeftButtonDown += m_ctrlTree_PreviewMouseLeftButtonDown;
      m_ctrlTree.PreviewMouseRightButtonDown += m_ctrlTree_PreviewMouseRightButtonDown;
      m_ctrlTree.PreviewMouseUp += m_ctrlTree_PreviewMouseUp;

      m_ctrlTree.MouseMove += m_ctrlTree_MouseMove;
    }

    /// <summary>
    /// A version change forces a full rebuild and leaves the root's expansion as it was.
    /// </summary>
    private void versionTable_versionChangedEvent(object sender, EventArgs e)
    {
      rebuildTree(false, true);
    }

    /// <summary>
    /// Refreshes display names and header properties in place, without touching the item structure.
    /// </summary>
    private void viewChangeManager_listViewRebuildAndTreeVisuals(object sender, EventArgs e)
    {
      // DirectoryTreeNode get new Display Name
      foreach (ITV4DirectoryTreeNode directoryTreeNode in m_directoryTreeNodesDict.Keys)
      {
        directoryTreeNode.updateDataBinding();
      }
      // Update Tree Properties
      updateTreeProperties(m_ctrlTree.Items);
    }

    private void viewChangeManager_allChanged(object sender, IXRIRIO.TV4Interfaces.CRebuildAllEventArgs a_args)
    {
      // The event args decide whether to force the rebuild; if not forced, an unchanged structure
      // keeps the existing items.
      rebuildTree(false, a_args.rebuildAllByDatabaseChange);
    }

    protected virtual void updatedLanguage()
    {
      // Lets bindings re-read windowTitle, which reads its text from m_rm in the current language.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("windowTitle"));
    }

    public virtual Guid guid
    {
      get
      {
        // Throws on this class; only an override returns a value.
        throw new NotSupportedException();
      }
    }

#pragma warning disable CA1065 // Do not raise exceptions in unexpected locations
    public TDockSituations defaultDock { get { return TDockSituations.dockLeft; } }
#pragma warning restore CA1065 // Do not raise exceptions in unexpected locations

    public TDockSituations allowedDocking { get { return TDockSituations.dockLeft | TDockSituations.dockRight | TDockSituations.dockTop | TDockSituations.dockBottom | TDockSituations.floating | TDockSituations.multiDock; } }

    public Guid mergeWithWindow { get { return Guid.Empty; } }

    public virtual int order
    {
      get { throw new NotSupportedException(); }
    }

    public object frameworkElement { get { return this; } }

    public string windowTitle
    {
      get { return m_rm.getString("strTreeWindowTitle"); }
    }

    public TSize requestedSize { get { return new TSize(250, 400); } }

    public event EventHandler visiblityRequestedEvent;

    public event PropertyChangedEventHandler PropertyChanged;

    public Visibility isOverlayVisible
    {
      // Dereferences m_database, so this can be read only after setDatabase; it is Visible only
      // when the current main table's alarmSystem flag is set.
      get { return m_database.currentMainTable.alarmSystem ? Visibility.Visible : Visibility.Hidden; }
    }

    /// <summary>
    /// The "DebugMode" value is unboxed by a direct cast, so it must be present and a bool. The
    /// remote-control value is used at once after the as-cast, so it must implement
    /// IApplicationRemoteControl.
    /// </summary>
    public virtual void setDatabase(IBaseDatabase a_database)
    {
      m_database = a_database;
      m_bDebugMode = (bool)(m_database.getAdditionalValue("DebugMode"));
      m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
      m_applicationRemoteControl.currentDirectoryChangedEvent += m_applicationRemoteControl_currentDirectoryChangedEvent;

      m_database.languageChangedEvent += m_database_languageChangedEvent;

      m_applicationRemoteControl.versionChangedEvent += versionTable_versionChangedEvent;
      m_applicationRemoteControl.allChangedEvent += viewChangeManager_allChanged;
      m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += viewChangeManager_listViewRebuildAndTreeVisuals;

      // setLanguage already forces a rebuild. The call below then finds identical trees, takes the
      // equal branch and only refreshes properties and expands the root if asked.
      setLanguage(m_database.language);
      rebuildTree(m_bExpandTreeAtStart, false);
      // Selects the application's current directory without taking keyboard focus.
      selectCurrentDirectoryInTree(false);
    }

    private void m_database_languageChangedEvent(object sender, EventArgs e)
    {
      setLanguage(m_database.language);
    }

    private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
    {
      selectCurrentDirectoryInTree(false);
    }

    /// <summary>
    /// The language is set on m_rm first so that the title and the recreated headers read strings
    /// in the new language. A forced rebuild is needed because equal structure alone would keep the
    /// old headers.
    /// </summary>
    private void setLanguage(string a_strLanguage)
    {
      m_rm.setLanguage(a_strLanguage);
      updatedLanguage();
      rebuildTree(false, true);
    }

    protected void m_ctrlTree_Loaded(object sender, RoutedEventArgs e)
    {
      // Forced so that items built before loading are replaced by fresh ones.
      rebuildTree(false, true);

      // Connects the main window's closing to a virtual hook that derived classes can override.
      Application.Current.MainWindow.Closing += MainWindow_Closing;
    }

    protected virtual void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
    }

    /// <summary>
    /// Records which items are expanded and whether keyboard focus was on the selection, then
    /// builds a new tree off-screen. If it is not forced and matches the shown tree node for node,
    /// the shown tree is only refreshed. Otherwise the items are swapped in, the expansion is
    /// restored and the current directory is selected again.
    /// </summary>
    protected virtual void rebuildTree(bool a_bExpandRoot, bool a_bForceRebuild)
    {
      bool bIsKeyboardFocusedOnTreeItem = false;

      // Items are always TreeViewItems added directly, so SelectedItem can be cast.
      if (m_ctrlTree.SelectedItem != null && ((TreeViewItem)m_ctrlTree.SelectedItem).IsKeyboardFocusWithin)
        bIsKeyboardFocusedOnTreeItem = true;

      // Expansion is kept both by full name and by node reference, so an item reopens if either
      // its name or its node object survives the rebuild.
      HashSet<string> openTreeItemsFullNames = new HashSet<string>();
      HashSet<IBaseTreeNode> openTreeNodesFullNames = new HashSet<IBaseTreeNode>();
      getOpenTreeItems(openTreeItemsFullNames, openTreeNodesFullNames, m_ctrlTree.Items);

      IBaseTreeNode rootNode = m_database.currentTreeTable.rootNode;
      // Construct tree without connecting it to the tree control
      ItemCollection tree = new TreeView().Items;
      Dictionary<ITV4DirectoryTreeNode, TreeViewItem> newTreeViewItemDict = new Dictionary<ITV4DirectoryTreeNode, TreeViewItem>();
      addTreeItems(rootNode, tree, newTreeViewItemDict);

      // Example: if the same node objects appear in the same order at every level, the old items
      // stay and only their headers update.
      if (!a_bForceRebuild && areTreesEqual(tree, m_ctrlTree.Items))
      {
        updateTreeProperties(m_ctrlTree.Items);
        if (a_bExpandRoot)
          ((TreeViewItem)m_ctrlTree.Items[0]).IsExpanded = true;
        return;
      }

      // Set before Clear, because removing the selected item raises SelectedItemChanged.
      m_bInRebuildTree = true;
      // Remove old tree items itself
      m_ctrlTree.Items.Clear();
      // Clear internal tree node dictionary
      m_directoryTreeNodesDict.Clear();

      if (m_database == null)
      {
        m_bInRebuildTree = false;
        return;
      }

      // Move items in new tree to tree controll
      while (tree.Count > 0)
      {
        TreeViewItem item = tree.GetItemAt(0) as TreeViewItem;
        tree.RemoveAt(0);
        m_ctrlTree.Items.Add(item);
      }
      // Sync internal tree node dictionary
      m_directoryTreeNodesDict = newTreeViewItemDict;
      m_bInRebuildTree = false;
      openTreeItems(openTreeItemsFullNames, openTreeNodesFullNames, m_ctrlTree.Items);

      if (a_bExpandRoot)
        ((TreeViewItem)m_ctrlTree.Items[0]).IsExpanded = true;

      // Gives focus back to the selection only if a tree item held focus before the rebuild.
      selectCurrentDirectoryInTree(bIsKeyboardFocusedOnTreeItem);
    }

    /// <summary>
    /// Calls updateProperties on each header, depth first; every header must be a CTreeViewEntry.
    /// </summary>
    private void updateTreeProperties(ItemCollection a_treeNodes)
    {
      foreach (TreeViewItem item in a_treeNodes)
      {
        ((CTreeViewEntry)item.Header).updateProperties();
        updateTreeProperties(item.Items);
      }
    }

    /// <summary>
    /// Compares shape and Tag references recursively. Example: two roots with children [A,B] and
    /// [A,B] are equal, while [A,B] against [B,A], or one list with an extra child, is not.
    /// </summary>
    private bool areTreesEqual(ItemCollection a_tree1, ItemCollection a_tree2)
    {
      if (a_tree1.Count != a_tree2.Count) return false;

      for (int i = 0; i < a_tree1.Count; i++)
      {
        TreeViewItem t1 = a_tree1.GetItemAt(i) as TreeViewItem;
        TreeViewItem t2 = a_tree2.GetItemAt(i) as TreeViewItem;

        if (t1.Tag != t2.Tag)
          return false;

        if (!areTreesEqual(t1.Items, t2.Items))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Expands an item if its full name or its node was recorded, at any depth; every Tag must be
    /// an ITV4DirectoryTreeNode.
    /// </summary>
    private void openTreeItems(HashSet<string> a_openTreeItemsFullNameHashSet, HashSet<IBaseTreeNode> a_openTreeNodesHashSet, ItemCollection a_itemCollection)
    {
      foreach (TreeViewItem item in a_itemCollection)
      {
        string strFullName = ((ITV4DirectoryTreeNode)item.Tag).fullName;
        if (a_openTreeItemsFullNameHashSet.Contains(strFullName))
        {
          item.IsExpanded = true;
        }
        IBaseTreeNode node = item.Tag as IBaseTreeNode;
        if (a_openTreeNodesHashSet.Contains(node))
        {
          item.IsExpanded = true;
        }

        openTreeItems(a_openTreeItemsFullNameHashSet, a_openTreeNodesHashSet, item.Items);
      }
    }

    /// <summary>
    /// Recurses into collapsed items too, so expanded descendants under a collapsed parent are
    /// recorded and reopened.
    /// </summary>
    private void getOpenTreeItems(HashSet<string> a_openTreeItemsFullNameHashSet, HashSet<IBaseTreeNode> a_openTreeNodesHashSet, ItemCollection a_itemCollection)
    {
      foreach (TreeViewItem item in a_itemCollection)
      {
        if (item.IsExpanded)
        {
          string strFullName = ((ITV4DirectoryTreeNode)item.Tag).fullName;
          if (!a_openTreeItemsFullNameHashSet.Contains(strFullName))
          {
            a_openTreeItemsFullNameHashSet.Add(strFullName);
          }
          IBaseTreeNode node = item.Tag as IBaseTreeNode;
          if (!a_openTreeNodesHashSet.Contains(node))
          {
            a_openTreeNodesHashSet.Add(node);
          }
        }

        getOpenTreeItems(a_openTreeItemsFullNameHashSet, a_openTreeNodesHashSet, item.Items);
      }
    }

    /// <summary>
    /// Hides directories whose directory type is not visible in the normal tree, and parameters
    /// whose parent directory's type is not. All other node types count as part of the tree.
    /// </summary>
    protected virtual bool isItemPartOfTree(IBaseTreeNode a_Node)
    {
      if (a_Node.treeItemType == TTreeItemTypes.cDirectory && !((ITV4DirectoryTreeNode)a_Node).directoryType.isVisibleInNormalTree)
      {
        return false;
      }
      if (a_Node.treeItemType == TTreeItemTypes.cParameter && !((ITV4DirectoryTreeNode)a_Node.parentDirectoryTreeNode).directoryType.isVisibleInNormalTree)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// A node that is not visible, outside debug mode, drops its whole subtree. A node that is
    /// visible but not part of the tree gets no item, yet its children go into the same collection.
    /// Example: if root R holds hidden-type directory D with child C, C appears directly under R's
    /// item. Only directory children are followed.
    /// </summary>
    private void addTreeItems(IBaseTreeNode a_Node, ItemCollection a_itemCollection, Dictionary<ITV4DirectoryTreeNode, TreeViewItem> a_dict)
    {
      if (!m_bDebugMode && !a_Node.isItemVisible)
      {
        return;
      }

      ItemCollection itemCollection = a_itemCollection;
      if (isItemPartOfTree(a_Node))
      {
        // Create a new TreeViewItem and add it to the collection.
        TreeViewItem item = new TreeViewItem();
        // This handler opens a directory while a context menu is open; the one added below records
        // the drag start.
        item.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TreeViewItem_MouseLeftButtonDown);
        item.Header = new CTreeViewEntry(a_Node as ITV4DirectoryTreeNode);
        item.Margin = new Thickness(0, 0, 0, 1);
        item.Tag = a_Node;
        item.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(treeViewItem_PreviewMouseLeftButtonDown);

        a_itemCollection.Add(item);
        // Dictionary.Add throws if a node is reached twice.
        a_dict.Add(a_Node as ITV4DirectoryTreeNode, item);
        itemCollection = item.Items;
      }

      foreach (IBaseTreeNode childNode in a_Node.childNodes)
      {
        if (childNode.treeItemType == TTreeItemTypes.cDirectory)
        {
          addTreeItems(childNode, itemCollection, a_dict);
        }
      }
    }

    private void m_ctrlTree_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      m_bValidDragStart = false;
    }

    private void m_ctrlTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Any press anywhere in the tree first asks the application to open its main window.
      m_applicationRemoteControl.executeCommand("View4.OpenMainWindow");
    }

    private void m_ctrlTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      m_applicationRemoteControl.executeCommand("View4.OpenMainWindow");
      m_bValidDragStart = false;
    }

    private void treeViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      m_dragStartPoint = e.GetPosition(m_ctrlTree);
      m_bValidDragStart = true;
    }

    /// <summary>
    /// Starts a move drag of the selected item's node once the pointer, with the left button held,
    /// moves past the system's horizontal or vertical drag threshold from the recorded start. The
    /// dragged node is the selection, not the item under the pointer.
    /// </summary>
    private void m_ctrlTree_MouseMove(object sender, MouseEventArgs e)
    {
      if (e.LeftButton == MouseButtonState.Pressed && m_bValidDragStart)
      {
        if (Math.Abs(m_dragStartPoint.X - e.GetPosition(m_ctrlTree).X) > SystemParameters.MinimumHorizontalDragDistance
         || Math.Abs(m_dragStartPoint.Y - e.GetPosition(m_ctrlTree).Y) > SystemParameters.MinimumVerticalDragDistance)
        {
          if (m_ctrlTree.SelectedItem != null)
          {
            ITV4DirectoryTreeNode node = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
            List<IBaseTreeNode> dragNodes = new List<IBaseTreeNode> { node };
            m_applicationRemoteControl.doDragNDrop(m_ctrlTree, dragNodes, TDragOperation.move);
          }
        }
      }
    }

    /// <summary>
    /// Selection changes are handled by m_ctrlTree_SelectedItemChanged. While a context menu is
    /// open, a click on an item counts as a directory change here, unless one of the programmatic
    /// flags is set.
    /// </summary>
    protected virtual void TreeViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (m_nOpenContextMenuCount > 0)
      {
        if (m_bInRebuildTree) return;
        if (m_bExternalSelected) return;
        if (m_bInContextMenuHandling) return;

        changeDirectoryWithDelay(((TreeViewItem)sender).Tag as ITV4DirectoryTreeNode);
      }
    }

    /// <summary>
    /// Previews the node now and stamps the time; the timer opens it once the delay has passed,
    /// unless another pick restamps it first.
    /// </summary>
    private void changeDirectoryWithDelay(ITV4DirectoryTreeNode a_TV4DirectoryTreeNode)
    {
      m_lastDirectoryChanged = a_TV4DirectoryTreeNode;
      m_lastDirectoryChangedTime = DateTime.Now;
      m_applicationRemoteControl.previewOpenDirectory(m_lastDirectoryChanged);
    }

    protected virtual void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      // Skips selections made by the rebuild, by syncing to the current directory, or by the
      // context-menu handling.
      if (m_bInRebuildTree) return;
      if (m_bExternalSelected) return;
      if (m_bInContextMenuHandling) return;

      changeDirectoryWithDelay(((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode);
    }

    /// <summary>
    /// Example: a pick at t=0 with ticks every 100 ms is not yet past 500 ms at the 500 ms tick, so
    /// it opens at about the 600 ms tick. A new pick in between restarts the wait.
    /// </summary>
    protected virtual void directoryChangedTimerCallback(object a_sender, EventArgs a_args)
    {
      if (m_lastDirectoryChangedTime != DateTime.MinValue &&                            // Some change triggered the timer
          (DateTime.Now - m_lastDirectoryChangedTime).TotalMilliseconds > DIRECTORY_CHANGE_DELAY && // Change still valid
          m_applicationRemoteControl != null // Aplication remote control is properly initialized
          )
      {
        openLastDirectoryNow(true);
      }
    }

    /// <summary>
    /// If opening fails while the application still has a current directory, the tree selection
    /// goes back to that directory. The timestamp is always cleared so the timer does not open it
    /// again.
    /// </summary>
    private void openLastDirectoryNow(bool a_bFocus)
    {
      if (m_lastDirectoryChanged != null &&
          !m_applicationRemoteControl.openDirectory(m_lastDirectoryChanged) &&
          m_applicationRemoteControl.currentDirectory != null)
      {
        selectCurrentDirectoryInTree(a_bFocus);
      }
      m_lastDirectoryChangedTime = DateTime.MinValue;
    }

    private void selectCurrentDirectoryInTree(bool a_bFocus)
    {
      // Do not select if current directory is invisible (not part of tree / deactivated debug mode)
      if (m_applicationRemoteControl.currentDirectory == null) return;
      // Cleared in finally, so each early return also ends the programmatic-selection state.
      m_bExternalSelected = true;
      try
      {
        ITV4DirectoryTreeNode node = m_applicationRemoteControl.currentDirectory;

        // Deselecting first means nothing stays selected when the current directory has no item.
        if (m_ctrlTree.SelectedItem != null) ((TreeViewItem)m_ctrlTree.SelectedItem).IsSelected = false;

        // Do not select if current directory is invisible (not part of tree / deactivated debug mode)
        if (!isItemPartOfTree(node))
        {
          return;
        }

        // The node may have no item, for example when an ancestor's subtree was dropped as not
        // visible.
        if (!m_directoryTreeNodesDict.ContainsKey(node))
          return;

        // Select tree item
        m_directoryTreeNodesDict[node].IsSelected = true;

        // Expand each directory in path, but not last one
        for (ITV4DirectoryTreeNode parentNode = node.parentDirectoryTreeNode as ITV4DirectoryTreeNode;
            parentNode != null;
            parentNode = parentNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode)
        {
          if (m_directoryTreeNodesDict.ContainsKey(parentNode))
          {
            TreeViewItem item = m_directoryTreeNodesDict[parentNode];
            if (item != null)
            {
              item.IsExpanded = true;
            }
          }
        }

        // If a new directory will be shown => focus it (select must be first because changes focus otherwise)
        if (a_bFocus)
          Keyboard.Focus(m_directoryTreeNodesDict[node]);
      }
      finally
      {
        m_bExternalSelected = false;
      }
    }

    /// <summary>
    /// Returns the parent as ITV4DirectoryTreeNode, or null when there is none or it is of another
    /// type.
    /// </summary>
    private ITV4DirectoryTreeNode getParentTreeNode(ITV4DirectoryTreeNode a_treeNode)
    {
      a_treeNode = a_treeNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode;
      return a_treeNode;
    }

    /// <summary>
    /// Holds back any pending change, selects the right-clicked item without opening it, and fills
    /// the menu from the remote control's item list. The menu's DataContext must be a
    /// CTreeViewEntry whose node has an item in m_directoryTreeNodesDict, or the indexer throws.
    /// </summary>
    protected virtual void ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      m_nOpenContextMenuCount++;
      if (m_lastDirectoryChangedTime != DateTime.MinValue)
      {
        m_bDirectoryChangedDelayedByContextMenu = true;

        // Clearing the timestamp stops the timer from opening the change while the menu is open.
        m_lastDirectoryChangedTime = DateTime.MinValue;
      }

      ContextMenu contextMenu = (ContextMenu)e.Source;
      contextMenu.Items.Clear();

      ITV4DirectoryTreeNode node = ((CTreeViewEntry)contextMenu.DataContext).treeNode;

      m_selectedTreeViewItemBeforeContextMenu = m_ctrlTree.SelectedItem as TreeViewItem;
      m_bInContextMenuHandling = true;
      m_directoryTreeNodesDict[node].IsSelected = true;
      m_bInContextMenuHandling = false;

      m_applicationRemoteControl.createTreeViewContextMenuItems(node, m_applicationRemoteControl.isOnlineMode);

      foreach (CTV4ContextMenuItem item in m_applicationRemoteControl.treeViewContextMenuItems)
      {
        FrameworkElement menuEntry;
        switch (item.contextMenuType)
        {
          // Separators and the markers that begin export, trend export, print and save groups are
          // all shown as separators.
          case CTV4ContextMenuItem.TContextMenuEntryType.Separator:
          case CTV4ContextMenuItem.TContextMenuEntryType.ExportBegin:
          case CTV4ContextMenuItem.TContextMenuEntryType.ExportTrendsBegin:
          case CTV4ContextMenuItem.TContextMenuEntryType.PrintBegin:
          case CTV4ContextMenuItem.TContextMenuEntryType.SaveBegin:
            menuEntry = new Separator();
            break;
          case CTV4ContextMenuItem.TContextMenuEntryType.Read:
            MenuItem readItem = new MenuItem();
            readItem.Header = m_rm.getString("strReadContextMenuItem");
            readItem.Click += new RoutedEventHandler(m_readContextMenuClick);
            menuEntry = readItem;
            break;
          case CTV4ContextMenuItem.TContextMenuEntryType.Write:
            MenuItem writeItem = new MenuItem();
            writeItem.Header = m_rm.getString("strWriteContextMenuItem");
            writeItem.Click += new RoutedEventHandler(m_writeContextMenuClick);
            menuEntry = writeItem;
            break;

          case CTV4ContextMenuItem.TContextMenuEntryType.Default:
            MenuItem defaultItem = new MenuItem();
            defaultItem.Header = m_rm.getString("strDefaultContextMenuItem");
            defaultItem.Click += new RoutedEventHandler(m_defaultContextMenuClick);
            menuEntry = defaultItem;
            break;

          case CTV4ContextMenuItem.TContextMenuEntryType.Print:
            MenuItem printItem = new MenuItem();
            printItem.Header = m_rm.getString("strPrintContextMenuItem");
            printItem.Click += new RoutedEventHandler(m_printContextMenuClick);
            menuEntry = printItem;
            break;
          case CTV4ContextMenuItem.TContextMenuEntryType.Save:
            MenuItem saveItem = new MenuItem();
            saveItem.Header = m_rm.getString("strSaveContextMenuItem");
            saveItem.Click += new RoutedEventHandler(m_saveContextMenuClick);
            menuEntry = saveItem;
            break;
          case CTV4ContextMenuItem.TContextMenuEntryType.Export:
            MenuItem exportItem = new MenuItem();
            exportItem.Header = m_rm.getString("strExportContextMenuItem");
            exportItem.Click += new RoutedEventHandler(m_exportContextMenuClick);
            menuEntry = exportItem;
            break;

          default:
            menuEntry = new Separator();
            // continue skips the Tag, IsEnabled and Add steps below, so unknown entry types add
            // nothing to the menu.
            continue;
        }
        menuEntry.IsEnabled = item.enabled;
        // Each click handler reads the node back from this Tag.
        menuEntry.Tag = node;

        contextMenu.Items.Add(menuEntry);
      }

      // Lets other components change the menu or cancel it; a cancelled menu is collapsed, not
      // closed, and ContextMenu_Closed makes it visible again.
      CContextMenuPopupEventArgs args = new CContextMenuPopupEventArgs(contextMenu, TContextMenuPopupSource.TreeView)
      {
        cancelPopup = false,
        addOnName = "CommonTreeAddOn",
        popupSituation = node
      };
      m_applicationRemoteControl.onContextMenuPopup(this, args);

      if (args.cancelPopup)
        contextMenu.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// When the last open menu closes there are three cases. A change held back by the menu with no
    /// new pick is opened now. With no pending pick, the selection from before the menu is
    /// restored. A pick made by clicking while the menu was open is selected, focused and opened at
    /// once.
    /// </summary>
    protected virtual void ContextMenu_Closed(object sender, RoutedEventArgs e)
    {
      ContextMenu contextMenu = (ContextMenu)e.Source;
      contextMenu.Visibility = Visibility.Visible;

      m_nOpenContextMenuCount--;
      if (m_nOpenContextMenuCount == 0)
      {
        bool bDirectoryOpened = false;

        if (m_bDirectoryChangedDelayedByContextMenu && m_lastDirectoryChangedTime == DateTime.MinValue)
        {
          openLastDirectoryNow(true);
          bDirectoryOpened = true;
        }

        m_bDirectoryChangedDelayedByContextMenu = false;

        if (!bDirectoryOpened && m_selectedTreeViewItemBeforeContextMenu != null)
        {
          if (m_lastDirectoryChangedTime == DateTime.MinValue)
          {
            m_bInContextMenuHandling = true;
            m_selectedTreeViewItemBeforeContextMenu.IsSelected = true;
            m_bInContextMenuHandling = false;
          }
          else
          {
            m_bInContextMenuHandling = true;
            // m_lastDirectoryChanged must have an item here; it was set from a clicked item while
            // the menu was open.
            m_directoryTreeNodesDict[m_lastDirectoryChanged].IsSelected = true;
            m_directoryTreeNodesDict[m_lastDirectoryChanged].Focus();
            m_bInContextMenuHandling = false;

            openLastDirectoryNow(true);
          }
        }
        m_selectedTreeViewItemBeforeContextMenu = null;
      }
    }

    private void m_readContextMenuClick(object sender, RoutedEventArgs e)
    {
      ITV4DirectoryTreeNode node = ((MenuItem)e.Source).Tag as ITV4DirectoryTreeNode;
      // Starts a read of only the node this menu entry was built for.
      m_applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { node }, true, true, true, false, GUIModeHandling.MODE_BAR);
    }

    private void m_writeContextMenuClick(object sender, RoutedEventArgs e)
    {
      ITV4DirectoryTreeNode node = ((MenuItem)e.Source).Tag as ITV4DirectoryTreeNode;
      m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { node }, true, true, true, false, GUIModeHandling.MODE_BAR);
    }

    private void m_defaultContextMenuClick(object sender, RoutedEventArgs e)
    {
      ITV4DirectoryTreeNode node = ((MenuItem)e.Source).Tag as ITV4DirectoryTreeNode;
      // Resets only the menu's node to default values.
      m_applicationRemoteControl.setTreeNodesToDefault(new IBaseTreeNode[] { node });
    }

    private void m_printContextMenuClick(object sender, RoutedEventArgs e)
    {
      IBaseDirectoryTreeNode node = ((MenuItem)e.Source).Tag as IBaseDirectoryTreeNode;
      // The Tag is read as IBaseDirectoryTreeNode; a node that is not one reaches the call as
      // null.
      m_applicationRemoteControl.printDirectory(node);
    }

    private void m_saveContextMenuClick(object sender, RoutedEventArgs e)
    {
      IBaseDirectoryTreeNode node = ((MenuItem)e.Source).Tag as IBaseDirectoryTreeNode;
      m_applicationRemoteControl.saveFileAs(node);
    }

    private void m_exportContextMenuClick(object sender, RoutedEventArgs e)
    {
      IBaseDirectoryTreeNode node = ((MenuItem)e.Source).Tag as IBaseDirectoryTreeNode;
      m_applicationRemoteControl.exportFileDialog(node);
    }

    /// <summary>
    /// Copy is offered only when a node is selected whose treeItemDirectory has individualFlag set,
    /// and the application is not in online mode.
    /// </summary>
    private void CopyCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;
      if (m_ctrlTree.SelectedItem == null)
        return;

      IBaseTreeNode node = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
      if (node.treeItemDirectory.individualFlag && !m_applicationRemoteControl.isOnlineMode)
        e.CanExecute = true;
    }

    protected void CopyCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      if (m_ctrlTree.SelectedItem != null)
      {
        ITV4DirectoryTreeNode node = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
        // The application clipboard list is replaced, so after a copy it holds just the selected
        // node.
        m_applicationRemoteControl.clipboardData.Clear();
        m_applicationRemoteControl.clipboardData.Add(node);
      }
    }
    /// <summary>
    /// Empty hooks for derived classes.
    /// </summary>
    protected virtual void onTreeViewItemExpanded(object sender, RoutedEventArgs e)
    {
    }

    protected virtual void onTreeViewItemCollapsed(object sender, RoutedEventArgs e)
    {
    }
  }
}
