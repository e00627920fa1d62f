/*
 * Keeps a per-user folder tree of directory nodes of type CUserTreeDirectoryType.singelton inside
 * the shared tree table, and saves and loads that tree as XML files. Events from
 * m_applicationRemoteControl drive its lifetime. At startup it loads the recent file list, the
 * fixed-tree configuration and the default tree for the current version. Before a version change
 * it saves the tree and removes it, and afterwards it either restores the snapshot or loads the
 * new version's tree. On window close it writes the tree to a per-version file in the user folder.
 * A combobox merges the fixed trees of the current version with up to three recent files, and
 * picking an entry loads it; m_bInProgramInternalRecentTreeComboboxSelectionChanged mutes that
 * reaction while the code changes the selection itself. Drag and drop, context menus, the Insert
 * key and command bindings add, rename, delete, cut and paste folders, and most of them are
 * refused in online mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.CommonTreeAddOn;

namespace IXRIRIO.View4.UserTreeAddOn
{
    /// <summary>
    /// Interaktionslogik für CUserTreeControl.xaml
    /// </summary>
    public partial class CUserTreeControl : CCommonBaseTreeControl
    {
        /// <summary>
        /// Entries that are chosen as m_ctrlRecentTreeCombobox selections: the current version's
        /// fixed trees, then an optional Separator, then the recent files. Because a Separator is
        /// mixed in with CFileNameEntry objects, the element type is Object, and code that walks
        /// the list must type-check each item.
        /// </summary>
        ObservableCollection<Object> m_combinedRecentTreesList = new ObservableCollection<object>();
        public IList<Object> combinedRecentTreesList
        {
            get { return m_combinedRecentTreesList; }
        }
        /// <summary>
        /// Every row of the fixed-tree configuration for all versions, with file names relative to
        /// the module directory; rebuildCombinedRecentTreeList filters them by the current version.
        /// </summary>
        private List<CFileNameEntry> m_fixedTreeFileNames = new List<CFileNameEntry>();
        /// <summary>
        /// Recent files as absolute paths, oldest first, capped at MAX_RECENT_FILES_COUNT; reloaded
        /// from a per-version isolated-storage file by loadRecentFileList.
        /// </summary>
        private List<CFileNameEntry> m_rectentTreeFileNames = new List<CFileNameEntry>();
        /// <summary>
        /// Maps a version number to its default fixed tree. When several rows of one version are
        /// marked Default, the last one read wins.
        /// </summary>
        private Dictionary<int, CFileNameEntry> m_defaultFixedTreeFileNameEntry = new Dictionary<int, CFileNameEntry>();
        /// <summary>
        /// Translates the display texts of fixed entries; null until a configuration file with a
        /// _Language table has been read.
        /// </summary>
        private CWPFLanguageResourceManager m_fixedTreeEntryRM = null;
        //---------------------------------------------------------------------------------------
        private void rebuildCombinedRecentTreeList()
        {
            // The flag stays set for the whole rebuild, so the Clear and the reset of SelectedItem
            // below do not make the selection handler load a tree or prompt to save.
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
            m_combinedRecentTreesList.Clear();
            foreach (CFileNameEntry fileEntry in m_fixedTreeFileNames)
            {
                // Only fixed trees of the current version are offered. For example, rows for
                // versions 1 and 2 with current version 2 add only the version 2 rows.
                if (fileEntry.version == m_database.versionTable.currentVersionNr)
                {
                    m_combinedRecentTreesList.Add(fileEntry);
                }
            }
            // The separator appears only when both groups have entries. Two fixed trees and one
            // recent file give four items: fixed, fixed, Separator, recent; with no matching fixed
            // tree, only the recent files are listed.
            if (m_combinedRecentTreesList.Count > 0 && m_rectentTreeFileNames.Count > 0)
            {
                m_combinedRecentTreesList.Add(new Separator());
            }
            foreach (CFileNameEntry fileEntry in m_rectentTreeFileNames)
            {
                m_combinedRecentTreesList.Add(fileEntry);
            }
            // The list was rebuilt with new objects, so the old selection is dropped; callers that
            // need a selection set it again afterwards.
            m_ctrlRecentTreeCombobox.SelectedItem = null;
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
        }
        /// <summary>
        /// Used by updateRecentFileListWithNewFile; a fourth added file pushes out the oldest one.
        /// </summary>
        private const int MAX_RECENT_FILES_COUNT = 3;
        /// <summary>
        /// Snapshot of the user tree taken in the version-changing handler. The not-changed handler
        /// loads it back, and the changed handler discards it.
        /// </summary>
        private CTurboDataSet m_versionChangingBackupDataSet;
        //---------------------------------------------------------------------------------------
        public override void setDatabase(IBaseDatabase a_database)
        {
            // The base call comes first; the subscriptions after it are made with += on each call,
            // so calling setDatabase again adds a second set of handlers.
            base.setDatabase(a_database);
            //---------------------------------------
            m_applicationRemoteControl.versionChangingEvent += new EventHandler(m_applicationRemoteControl_versionChangingEvent);
            m_applicationRemoteControl.versionNotChangedEvent += new EventHandler(m_applicationRemoteControl_versionNotChangedEvent);
            m_applicationRemoteControl.versionChangedEvent += new EventHandler(m_applicationRemoteControl_versionChangedEvent);
            m_applicationRemoteControl.appStartedEvent += new EventHandler(m_applicationRemoteControl_appStartedEvent);
            m_applicationRemoteControl.isOnlineModeChangedEvent += new EventHandler(m_applicationRemoteControl_isOnlineModeChangedEvent);
            m_applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(m_applicationRemoteControl_allChangedEvent);
            //----------------------------------------
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);

        }

        //---------------------------------------------------------------------------------------
        void m_applicationRemoteControl_appStartedEvent(object sender, EventArgs e)
        {
            // The order matters. The recent list must be loaded before loadFixTreeConfig, which
            // ends with rebuildCombinedRecentTreeList, so that both groups are in the combined
            // list before loading the default tree looks up the stored combobox selection in it.
            loadRecentFileList();
            loadFixTreeConfig();
            loadDefaultUserTreeForCurrentVersion(true);
        }
        //---------------------------------------------------------------------------------------
        void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            // m_fixedTreeEntryRM stays null when no configuration file exists or reading it failed
            // before the manager was created.
            if (m_fixedTreeEntryRM != null)
            {
                m_fixedTreeEntryRM.setLanguage(m_database.language);
            }
        }
        //---------------------------------------------------------------------------------------
        private void loadFixTreeConfig()
        {
            // The configuration sits beside the module as "<moduleName>_fixedTreeConfig.xml"; for
            // a module named M this is "M_fixedTreeConfig.xml" in ModuleDirectory.
            string moduleDir = m_database.getAdditionalValue("ModuleDirectory") as string;
            string xmlFileName = System.IO.Path.Combine(moduleDir, m_database.moduleName + "_fixedTreeConfig.xml");
            // A missing file is not an error: no fixed trees are added, but the combined list is
            // still rebuilt at the end.
            if (File.Exists(xmlFileName))
            {
                try
                {
                    CTurboDataSet readingDataSet = new CTurboDataSet();
                    readingDataSet.readXml(xmlFileName);
                    CTurboDataTable languageTable = readingDataSet.getTable("_Language");
                    // Each structural check throws a plain Exception, which the catch below shows
                    // in a dialog; these checks run before any row is read, so a malformed file
                    // adds no entries.
                    if (languageTable == null)
                    {
                        throw new Exception("Missing Table _Language in " + xmlFileName);
                    }
                    m_fixedTreeEntryRM = new CWPFLanguageResourceManager(languageTable);
                    m_fixedTreeEntryRM.setLanguage(m_database.language);

                    CTurboDataTable fixedTreesTable = readingDataSet.getTable("FixedTrees");
                    if (fixedTreesTable == null)
                    {
                        throw new Exception("Missing Table FixedTrees in " + xmlFileName);
                    }
                    if (!fixedTreesTable.containsColumn("ID"))
                    {
                        throw new Exception("Missing ID column in " + xmlFileName);
                    }
                    if (!fixedTreesTable.containsColumn("FileName"))
                    {
                        throw new Exception("Missing FileName column in " + xmlFileName);
                    }
                    if (!fixedTreesTable.containsColumn("Default"))
                    {
                        throw new Exception("Missing Default column in " + xmlFileName);
                    }
                    if (!fixedTreesTable.containsColumn("Version"))
                    {
                        throw new Exception("Missing Version column in " + xmlFileName);
                    }
                    // Each row becomes a non-recent entry that shares the language manager.
                    // FileName is kept relative and is joined with ModuleDirectory only when the
                    // tree is loaded.
                    for (int rowIndex = 0; rowIndex < fixedTreesTable.rowCount; rowIndex++)
                    {
                        CFileNameEntry newFileNameEntry = new CFileNameEntry(m_fixedTreeEntryRM);
                        newFileNameEntry.isRecentFileNameEntry = false;
                        newFileNameEntry.fullFileName = fixedTreesTable.getItem("FileName", rowIndex);
                        // int.Parse throws on a non-numeric Version; the catch shows the error,
                        // and the rows read before it stay in both collections.
                        newFileNameEntry.version = int.Parse(fixedTreesTable.getItem("Version", rowIndex));
                        // Only the exact text "True" marks a default; any other value, including
                        // other casings, is treated as not default.
                        if (fixedTreesTable.getItem("Default", rowIndex) == "True")
                        {
                            m_defaultFixedTreeFileNameEntry[newFileNameEntry.version] = newFileNameEntry;
                        }
                        m_fixedTreeFileNames.Add(newFileNameEntry);
                    }
                }
                catch (Exception exception)
                {
                    // After the error is shown, execution goes on to the rebuild, so whatever was
                    // read up to the failure is still offered.
                    CHandledExceptionDlg.show(exception);
                }
            }
            rebuildCombinedRecentTreeList();
        }
        //---------------------------------------------------------------------------------------

        void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            // In online mode the user tree cannot be replaced or exported, so New, Open and Save
            // As are disabled together and enabled again when online mode ends.
            m_ctrlNewButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
            m_ctrlOpenButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
            m_ctrlSaveAsButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
        }
        //----------------------------------------------------------------------------------------
        protected override void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // When an earlier handler has already cancelled the close, nothing is saved, because
            // the window stays open.
            if (e.Cancel)
            {
                return;
            }
            CTurboDataSet dataset = new CTurboDataSet();
            m_applicationRemoteControl.saveVirtualTreeToDataset(dataset, CUserTreeDirectoryType.singelton);
            // The tree is always written to the per-version default file in the user folder, which
            // is the file loadDefaultUserTreeForCurrentVersion(true) looks for first on the next
            // start.
            string filePath = System.IO.Path.Combine(getUserFolderPath(), getDefaultFileName());
            try
            {
                // An IOException is swallowed so that closing goes on; other exceptions from
                // saving are not caught here.
                dataset.saveXml(filePath);
            }
            catch (IOException)
            {
            }
            // The combobox selection and the recent list are stored under the current version,
            // matching the keys the restore and load methods read.
            saveRecentTreeComboboxSelection();
            saveRecentFileList();
        }
        //----------------------------------------------------------------------------------------
        void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
        {
            // The change went through, so the snapshot is no longer needed. The recent list is
            // reloaded because its storage file name contains the new version number, and the
            // combined list is rebuilt for the new version's fixed trees.
            m_versionChangingBackupDataSet = null;
            loadRecentFileList();
            rebuildCombinedRecentTreeList();
            // true makes the user's own saved file for the new version take precedence over the
            // fixed default.
            loadDefaultUserTreeForCurrentVersion(true);
        }
        //----------------------------------------------------------------------------------------
        private string getUserFolderPath()
        {
            return m_applicationRemoteControl.localModuleFilesPath;
        }
        //----------------------------------------------------------------------------------------
        void loadDefaultMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Only when the user saved or agreed to discard the current tree is it removed and
            // replaced by the shipped default; false skips the user's own file.
            if (checkSave())
            {
                deleteUserTree();
                loadDefaultUserTreeForCurrentVersion(false);
            }
        }

        //----------------------------------------------------------------------------------------
        private void loadDefaultUserTreeForCurrentVersion(bool a_bLoadOwnFile)
        {
            string fileName = "";
            bool bOwnFile = false;
            if (a_bLoadOwnFile)
            {
                bOwnFile = true;
                fileName = System.IO.Path.Combine(getUserFolderPath(), getDefaultFileName());
            }
            CFileNameEntry useEntry = null;
            // When a_bLoadOwnFile is false, fileName is still empty, so the fallback branch is
            // always taken.
            if (!File.Exists(fileName))
            {
                // useEntry is set only on this path, which is what later decides whether a fixed
                // entry gets selected in the combobox.
                if (m_defaultFixedTreeFileNameEntry.ContainsKey(m_database.versionTable.currentVersionNr))
                {
                    useEntry = m_defaultFixedTreeFileNameEntry[m_database.versionTable.currentVersionNr];
                    fileName = System.IO.Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, useEntry.fullFileName);
                    
                }
                else
                {
                    fileName = System.IO.Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, getDefaultFileName());
                }
            }
            //---------------------
            if (File.Exists(fileName))
            {
                try
                {
                    CTurboDataSet dataset = new CTurboDataSet();
                    dataset.readXml(fileName, false);
                    // The data is added to whatever user tree exists; the menu path removes the
                    // old tree with deleteUserTree before calling this.
                    m_applicationRemoteControl.loadVirtualTreeFromDataset(dataset, CUserTreeDirectoryType.singelton);
                }
                catch (Exception ex)
                {
                     (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(ex);
                }
            }
            // Pushes the tree changes to the listeners before the combobox is touched.
            m_applicationRemoteControl.fireEvents();
            // A fixed default that was loaded is shown as selected; the flag stops the selection
            // handler from loading the same file a second time.
            if (useEntry!=null)
          { m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
            m_ctrlRecentTreeCombobox.SelectedItem = useEntry;
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
          }
            // When the own file was requested, the registry-stored selection for this version is
            // applied, even if the own file was missing and a fallback was loaded.
            if (bOwnFile)
            {
               restoreRecentTreeComboboxSelection();
                
           }
     
       }
       //---------------------------------------------------------------------------------------
        private string getDefaultFileName()
        {
            // Per-version file name; module "M" at version 2 gives "M_v2_UserTree.TroUserTree".
            // Because it reads the current version, calls made before a version switch produce the
            // old version's name.
            return m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr.ToString() + "_UserTree.TroUserTree";
        }
        //----------------------------------------------------------------------------------------
        void m_applicationRemoteControl_versionNotChangedEvent(object sender, EventArgs e)
        {
            // Puts back the tree that the version-changing handler removed. This depends on that
            // handler having run first and filled the snapshot.
            m_applicationRemoteControl.loadVirtualTreeFromDataset(m_versionChangingBackupDataSet, CUserTreeDirectoryType.singelton);
            m_versionChangingBackupDataSet = null;
        }
        //----------------------------------------------------------------------------------------
        void m_applicationRemoteControl_versionChangingEvent(object sender, EventArgs e)
        {
            // The snapshot serves two purposes: it is written to the outgoing version's default
            // file, and it is kept in memory in case the version does not change after all.
            m_versionChangingBackupDataSet = new CTurboDataSet();
            m_applicationRemoteControl.saveVirtualTreeToDataset(m_versionChangingBackupDataSet, CUserTreeDirectoryType.singelton);
            // getDefaultFileName still uses the old version number here, so the tree is saved
            // under the version being left.
            String filePath = System.IO.Path.Combine(getUserFolderPath(), getDefaultFileName());
            // Exceptions from this write are not caught in this handler, unlike the save on window
            // close.
            m_versionChangingBackupDataSet.saveXml(filePath);
            saveRecentTreeComboboxSelection();
            saveRecentFileList();
            // Removing the tree comes last, after all saving, so the next version starts without
            // the old version's folders.
            deleteUserTree();
        }

        #region directory drag and drop
        //----------------------------------------------------------------------------------------
        private DateTime m_DragDropExpandTime = DateTime.MinValue;
        /// <summary>
        /// Tree item waiting to be expanded automatically while something is dragged over it;
        /// m_DragDropExpandTime holds when the hover began, and DateTime.MinValue means nothing is
        /// pending.
        /// </summary>
        private TreeViewItem m_DragDropExpandItem;
        /// <summary>
        /// Item whose background is currently highlighted as a drop target, so removeHoverItem can
        /// reset it.
        /// </summary>
        private TreeViewItem m_hoverTreeViewItem;
        /// <summary>
        /// Hover time in milliseconds before a collapsed item under the drag cursor expands.
        /// </summary>
        private const int EXPEND_SUB_DIRECTORY_TIME = 1000;
        /// <summary>
        /// Height in pixels of the bands at the top and bottom of the tree that scroll it during a
        /// drag.
        /// </summary>
        private const int SCROLL_AREA_SIZE = 20;
        //----------------------------------------------------------------------------------------
        protected override void directoryChangedTimerCallback(object a_sender, EventArgs a_args)
        {
            // The base timer tick is reused to check the pending auto-expand. For example, a hover
            // that began 1.2 s before a tick expands the item on that tick, and the pending state
            // is then cleared.
            base.directoryChangedTimerCallback(a_sender, a_args);
            //-----------------------
            if (m_DragDropExpandItem != null)
            {
                if ((DateTime.Now - m_DragDropExpandTime).TotalMilliseconds > EXPEND_SUB_DIRECTORY_TIME)
                {
                    m_DragDropExpandTime = DateTime.MinValue;
                    m_DragDropExpandItem.IsExpanded = true;
                    m_DragDropExpandItem = null;
                }
        }
        }
        //----------------------------------------------------------------------------------------
        void m_ctrlTree_Dragging(object sender, DragEventArgs e)
        {
            // Handles dragging over the tree outside any item, where a drop goes under the root.
            // It starts from None and allows Copy only for an offline drag of a node list.
            e.Effects = DragDropEffects.None;
            // Only data whose first format holds a List<IBaseTreeNode> is accepted; anything else
            // gives null and stays None.
            List<IBaseTreeNode> dropData = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            if ((dropData != null) && (!m_applicationRemoteControl.isOnlineMode))
            {
                e.Effects = DragDropEffects.Copy;
                // Every dragged node must be a directory that has a parent; a single parameter, or
                // the root itself, refuses the whole drop.
                foreach (IBaseTreeNode dropCandidate in dropData)
                {
                    if (dropCandidate.treeItemType != TTreeItemTypes.cDirectory)
                    {
                        e.Effects = DragDropEffects.None;
                        break;
                    }
                    if (dropCandidate.parentTreeNode == null)
                    {
                        e.Effects = DragDropEffects.None;
                        break;
                    }
                }
            }
            // Scrolling is checked even when the drop is refused, so the user can still reach
            // other parts of the tree.
            checkTreeDraggingScrolling(e);
            e.Handled = true;
        }
        //----------------------------------------------------------------------------------------
        void TreeViewItem_Dragging(object sender, DragEventArgs e)
        {
            // The previous highlight is cleared first, because the item under the cursor may have
            // changed since the last event.
            removeHoverItem();
            List<IBaseTreeNode> dropData = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            if ((dropData != null) && (!m_applicationRemoteControl.isOnlineMode))
            {
                e.Effects = DragDropEffects.Copy;
                // e.Source may be an inner element of the item's template; findTreeViewItem climbs
                // to the TreeViewItem that holds it.
                TreeViewItem parentTreeViewItem = findTreeViewItem(e.Source as DependencyObject);
                if (parentTreeViewItem != null)
                {
                    //----------------------------
                    //is the cursor far away from drag node?
                    if (parentTreeViewItem != m_DragDropExpandItem)
                    {
                        // The timer restarts only when the cursor moves to a different item. A
                        // collapsed item with children starts a new hover timer, while an expanded
                        // or empty item cancels any pending expand.
                        if (parentTreeViewItem.HasItems && !parentTreeViewItem.IsExpanded)
                        {
                            m_DragDropExpandItem = parentTreeViewItem;
                            m_DragDropExpandTime = DateTime.Now;
                        }
                        else
                        {
                            m_DragDropExpandItem = null;
                            m_DragDropExpandTime = DateTime.MinValue;
                        }
                    }
                    //---------------------------
                    //check for not allowed drop
                    foreach (IBaseTreeNode dropCandidate in dropData)
                    {
                        // Only directories can create a cycle, so parameters skip the ancestor
                        // check; a folder dropped onto itself or its own descendant refuses the
                        // drop.
                        if ((dropCandidate.treeItemType == TTreeItemTypes.cDirectory)&&(dropTargetIsInSource(parentTreeViewItem.Tag as ITV4DirectoryTreeNode, dropCandidate as ITV4DirectoryTreeNode)))
                        {
                            e.Effects = DragDropEffects.None;
                            break;
                        }
                    }
                    //-------------------------------------
                    //set hover TreeViewItem color
                    m_hoverTreeViewItem = parentTreeViewItem;
                    // Vertical gradient from the bottom (StartPoint y=1) to the top, window colour
                    // at both edges and a light blue band between 45% and 55%, so the target shows
                    // a soft horizontal stripe.
                    parentTreeViewItem.Background = new LinearGradientBrush(new GradientStopCollection(new GradientStop[]{
						new GradientStop(SystemColors.WindowColor,0),
						new GradientStop(Colors.LightBlue,0.45),
						new GradientStop(Colors.LightBlue,0.55),
						new GradientStop(SystemColors.WindowColor,1),
					})) {
                        StartPoint = new Point(0, 1),
                        EndPoint = new Point(0, 0)
                    };
                }
            }
            else
            {
                // Foreign data or online mode refuses the drop without highlighting anything.
                e.Effects = DragDropEffects.None;
            }
            checkTreeDraggingScrolling(e);
            e.Handled = true;
        }

        //----------------------------------------------------------------------------------------
        private void checkTreeDraggingScrolling(DragEventArgs a_args)
        {
            // The pointer position is measured relative to the tree so it can be compared with
            // ActualHeight.
            Point pos = a_args.GetPosition(m_ctrlTree);

            ScrollViewer scrollViewer = m_ctrlTree.getVisualChildByType(typeof(ScrollViewer)) as ScrollViewer;
            int horScrollBarHeight = 0;
            if (scrollViewer.ComputedHorizontalScrollBarVisibility != Visibility.Collapsed)
            {
                // When the horizontal scrollbar is shown, the bottom band moves up by 18 pixels so
                // it lies above the bar.
                horScrollBarHeight = 18;
            }
            if (pos.Y > m_ctrlTree.ActualHeight - SCROLL_AREA_SIZE-horScrollBarHeight && scrollViewer != null)
            {
                // Scrolls down by how far the pointer is inside the bottom band. With ActualHeight
                // 300 and no horizontal bar, the band starts at 280, and a pointer at y=290
                // scrolls by 290-300+20 = 10 pixels.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (pos.Y-m_ctrlTree.ActualHeight+SCROLL_AREA_SIZE+horScrollBarHeight));
                // Blocks the UI thread for 50 ms after each scroll step, which limits how fast
                // repeated drag events scroll.
                Thread.Sleep(50);
            }
            if (pos.Y < SCROLL_AREA_SIZE && scrollViewer != null)
            {
                // Scrolls up by how deep the pointer is inside the top band; a pointer at y=5
                // scrolls up 20-5 = 15 pixels.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (SCROLL_AREA_SIZE - pos.Y));
                Thread.Sleep(50);
            }
        }
        //-------------------------------------------------------------------------------------
        private bool dropTargetIsInSource(ITV4DirectoryTreeNode a_dropTargetNode, ITV4DirectoryTreeNode a_dropSourceNode)
        {
            // Walks up from the drop target to the root. Returns true when the dragged folder is
            // the target or an ancestor of it, because a folder cannot be dropped into its own subtree.
            // The loop ends at the root, whose parent is null.
            if (a_dropTargetNode == a_dropSourceNode)
            {
                return true;
            }
            while (a_dropTargetNode.parentTreeNode != null)
            {
                // Worked case: for target C below B below root A, dragging B matches on the first
                // step up, while dragging a sibling of B reaches A and returns false.
                a_dropTargetNode = a_dropTargetNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode;
                if (a_dropTargetNode == a_dropSourceNode)
                {
                    return true;
                }
            }
            return false;
        }
        //----------------------------------------------------------------------------------------
        void TreeViewItem_PreviewDragLeave(object sender, DragEventArgs e)
        {
            // Leaving an item removes its highlight and cancels its pending expand, so a quick
            // pass over a collapsed folder never opens it.
            removeHoverItem();
            m_DragDropExpandTime = DateTime.MinValue;
            m_DragDropExpandItem = null;
            e.Handled = true;
        }
        //----------------------------------------------------------------------------------------
        private void removeHoverItem()
        {
            if (m_hoverTreeViewItem != null)
            {
                // ClearValue drops the local background, so the item returns to its styled or
                // inherited background rather than to a fixed colour.
                m_hoverTreeViewItem.ClearValue(Control.BackgroundProperty);
                m_hoverTreeViewItem = null;
            }
        }
        //----------------------------------------------------------------------------------------
        void TreeViewItem_Drop(object sender, DragEventArgs e)
        {
            removeHoverItem();
            List<IBaseTreeNode> dropData = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            TreeViewItem parentTreeViewItem = findTreeViewItem(e.Source as DependencyObject);
            if (parentTreeViewItem == null)
            {
                // A drop whose source is not inside any TreeViewItem is left unhandled here.
                return;
            }
            ITV4DirectoryTreeNode userDirectoryBaseTreeNode = parentTreeViewItem.Tag as ITV4DirectoryTreeNode;
            // Nodes are copied only into folders whose directory has individualFlag; for other
            // folders nothing is added, but the events still fire.
            if (userDirectoryBaseTreeNode.treeItemDirectory.individualFlag)
            {
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(userDirectoryBaseTreeNode, dropData, CUserTreeDirectoryType.singelton);
            }
            m_applicationRemoteControl.fireEvents();
            // Marking the drop handled keeps routed handlers higher in the element tree that
            // ignore handled events, such as the tree's own drop handler, from adding the nodes a
            // second time under the root.
            e.Handled = true;
        }
        //----------------------------------------------------------------------------------------
        void m_ctrlTree_Drop(object sender, DragEventArgs e)
        {
            List<IBaseTreeNode> dropData = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            // A drop on empty tree space puts the dragged nodes, with their sub parameters,
            // directly under the root as user-tree nodes.
            m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode, dropData, CUserTreeDirectoryType.singelton);
            m_applicationRemoteControl.fireEvents();
            e.Handled = true;
        }
        #endregion drop
        //----------------------------------------------------------------------------------------

        protected override void updatedLanguage()
        {
            base.updatedLanguage();
            // After the base update, every text of this control is translated again through m_rm.
            m_rm.translateControl(this);
        }

        /// <summary>
        /// Limits the shared tree to this add-on's nodes: directories must have the singelton type,
        /// and parameters count only when their parent directory has it. Any other node type is
        /// accepted. A parameter's parent is cast directly, so it must be an ITV4DirectoryTreeNode.
        /// </summary>
        protected override bool isItemPartOfTree(IBaseTreeNode a_Node)
        {
            if (a_Node.treeItemType == TTreeItemTypes.cDirectory && ((ITV4DirectoryTreeNode)a_Node).directoryType != CUserTreeDirectoryType.singelton)
            {
                return false;
            }
            if(a_Node.treeItemType == TTreeItemTypes.cParameter && ((ITV4DirectoryTreeNode)a_Node.parentDirectoryTreeNode).directoryType != CUserTreeDirectoryType.singelton)
            {
                return false;
            }

            return true;
        }
        //----------------------------------------------------------------------------------------
        private static readonly Guid GUID = new Guid("B86C19F6-7CE2-45c8-9D55-7FDEF2BDBF1C");
        public override Guid guid
        {
            get { return GUID; }
        }
        public override int order
        {
            get { return 110; }
        }
        //----------------------------------------------------------------------------------------
        protected override void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The base builds its menu first; this method appends a separator and the folder
            // items, so the base items stay at the top.
            base.ContextMenu_Opened(sender, e);
            ContextMenu senderAsContextMenu = (ContextMenu)e.Source;
            // The menu's DataContext is the CTreeViewEntry of the clicked item, and its treeNode
            // is the folder the commands act on.
            ITV4DirectoryTreeNode dt = ((CTreeViewEntry)senderAsContextMenu.DataContext).treeNode;
            senderAsContextMenu.Items.Add(new Separator());
            MenuItem deleteDirectoryMenuItem = new MenuItem()
            {
                Header = m_rm.getString("strDeleteFolderMenuItem"),
                Command = ApplicationCommands.Delete,
            };
            MenuItem addDirectoryMenuItem = new MenuItem()
            {
                Header = m_rm.getString("m_ctrlAddRootMenuItem.Header"),
                Tag = dt,
                IsEnabled = false,
            };
            if (!m_applicationRemoteControl.isOnlineMode)
            {
                if (dt.treeItemDirectory.individualFlag)
                {
                    addDirectoryMenuItem.IsEnabled = true;
                }
            }
            addDirectoryMenuItem.Click += new RoutedEventHandler(addFolderMenuItem_Click);
            MenuItem renameRootMenuItem = new MenuItem()
            {
                Header = m_rm.getString("strRenameFolderMenuItem"),
                Command = CEditableTextBlock.renameCommand,
            };
            senderAsContextMenu.Items.Add(addDirectoryMenuItem);
            senderAsContextMenu.Items.Add(deleteDirectoryMenuItem);
            senderAsContextMenu.Items.Add(renameRootMenuItem);
            //--------------------------------------------
            CContextMenuPopupEventArgs args = new CContextMenuPopupEventArgs(senderAsContextMenu, TContextMenuPopupSource.customPopup);
            args.cancelPopup = false;
            args.addOnName = "UserTreeAddOn";
            args.popupSituation = dt;
            // Listeners of the remote control may change the menu; if one of them sets
            // cancelPopup, the open is aborted by throwing NotSupportedException.
            m_applicationRemoteControl.onContextMenuPopup(this, args);
            if (args.cancelPopup)
            {
                throw new NotSupportedException();
            }
        }
        //-------------------------------------------------------------------------------------
        void RootContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            //--------------------------------------------
            ContextMenu senderAsContextMenu = (ContextMenu)e.Source;
            // The root menu is cleared and built again on every open, so its enabled states always
            // reflect the current mode and files.
            senderAsContextMenu.Items.Clear();
            MenuItem addDirectoryMenuItem = new MenuItem()
            {
                Header = m_rm.getString("m_ctrlAddRootMenuItem.Header"),
                IsEnabled = false,
            };
            if (!m_applicationRemoteControl.isOnlineMode)
            {
                addDirectoryMenuItem.IsEnabled = true;
            }
            addDirectoryMenuItem.Click += new RoutedEventHandler(m_ctrlAddRootMenuItem_Click);
            MenuItem loadDefaultMenuItem = new MenuItem()
            {
                Header = m_rm.getString("m_ctrlLoadDefaultMenuItem.Header"),
                IsEnabled = false,
            };
            if (!m_applicationRemoteControl.isOnlineMode)
            {
                String FilePath;
                // Load Default is enabled only when the file it would load exists, chosen the same
                // way as loadDefaultUserTreeForCurrentVersion(false): the version's fixed default,
                // or else the default file name in ModuleDirectory.
                if (m_defaultFixedTreeFileNameEntry.ContainsKey(m_database.versionTable.currentVersionNr))
                {
                    FilePath = System.IO.Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, m_defaultFixedTreeFileNameEntry[m_database.versionTable.currentVersionNr].fullFileName);
                }
                else
                {
                    FilePath = System.IO.Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, getDefaultFileName());
                }
                    if (System.IO.File.Exists(FilePath))
                {
                    loadDefaultMenuItem.IsEnabled = true;
                }
            }
            loadDefaultMenuItem.Click += new RoutedEventHandler(loadDefaultMenuItem_Click);
            //----------------------------------------
            senderAsContextMenu.Items.Add(addDirectoryMenuItem);
            senderAsContextMenu.Items.Add(new Separator());
            senderAsContextMenu.Items.Add(loadDefaultMenuItem);
            //--------------------------------------------
            CContextMenuPopupEventArgs args = new CContextMenuPopupEventArgs(senderAsContextMenu, TContextMenuPopupSource.customPopup);
            args.cancelPopup = false;
            args.addOnName = "UserTreeAddOn";
            // A null popupSituation tells listeners that the menu belongs to the tree root rather
            // than to a folder.
            args.popupSituation = null;
            m_applicationRemoteControl.onContextMenuPopup(this, args);
            if (args.cancelPopup)
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// The folder created last, remembered until CEditableTextBlock_Loaded finds its text block
        /// and opens it for renaming.
        /// </summary>
        private ITV4DirectoryTreeNode m_lastCreatedDirectory;
        void addFolderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The node comes from the Tag set when the context menu was built.
            IBaseDirectoryTreeNode dt = ((MenuItem)e.Source).Tag as IBaseDirectoryTreeNode;
            addSubFolder(dt);
        }
        private void addSubFolder(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            // This guard is repeated here because addSubFolder is also reached from the Insert
            // key, where no menu state was checked.
            if (a_directoryTreeNode.treeItemDirectory.individualFlag && !m_applicationRemoteControl.isOnlineMode)
            {
                m_lastCreatedDirectory = m_applicationRemoteControl.createVirtualDirectory(a_directoryTreeNode, CUserTreeDirectoryType.singelton);
                // Events are fired before the folder is opened, so the new node has its tree item
                // when it gets selected.
                m_applicationRemoteControl.fireEvents();
                m_applicationRemoteControl.openDirectory(m_lastCreatedDirectory);
            }
        }
        //-------------------------------------------------------------------------------------
        void m_ctrlAddRootMenuItem_Click(object sender, RoutedEventArgs e)
        {
            addRootFolder();
        }
        //-------------------------------------------------------------------------------------
        private void addRootFolder()
        {
            if (!m_applicationRemoteControl.isOnlineMode)
            {
                // Root folders need no individualFlag check; only online mode blocks them.
                m_lastCreatedDirectory = m_applicationRemoteControl.createVirtualDirectory(m_database.currentTreeTable.rootNode, CUserTreeDirectoryType.singelton);
                m_applicationRemoteControl.fireEvents();
                m_applicationRemoteControl.openDirectory(m_lastCreatedDirectory);
            }
        }
        //-------------------------------------------------------------------------------------
        private TreeViewItem findTreeViewItem(DependencyObject a_depObject)
        {
            // Returns the element itself when it already is a TreeViewItem; otherwise it climbs
            // visual parents, and it returns null when the top is reached without one.
            while (!(a_depObject is TreeViewItem))
            {
                a_depObject = VisualTreeHelper.GetParent(a_depObject);
                if (a_depObject == null)
                {
                    return null;
                }
            }
            return (TreeViewItem)a_depObject;
        }

        //----------------------------------------------------------------------------------------
        void CEditableTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs for every editable text block that loads; it does nothing unless a folder was
            // just created.
            if (m_lastCreatedDirectory==null)
            {
                return;
            }
            TreeViewItem tvItem = findTreeViewItem(sender as DependencyObject);
            if (tvItem == null)
            {
                return;
            }
            // Only the text block of the folder just created enters edit mode. The marker is then
            // cleared, so later loads of other blocks are left alone.
            if (tvItem.Tag == m_lastCreatedDirectory)
            {
                CEditableTextBlock block = sender as CEditableTextBlock;
                block.isInEditMode = true;
                m_lastCreatedDirectory = null;
            }
        }

        //----------------------------------------------------------------------------------------
        void CEditableTextBlock_KeyUp(object sender, KeyEventArgs e)
        {
            CEditableTextBlock block = sender as CEditableTextBlock;
            // While a name is being edited, the key is marked handled and Insert is not treated as
            // a command.
            if (block.isInEditMode)
            {
                e.Handled = true;
                return;
            }
            TreeViewItem tvItem = findTreeViewItem(block);
            if (tvItem == null)
            {
                return;
            }
            // Insert on a folder's text block creates a subfolder of that folder; handling it here
            // keeps the tree-level handler from acting on the same key.
            if (e.Key == Key.Insert)
            {
                addSubFolder(tvItem.Tag as IBaseDirectoryTreeNode);
                e.Handled = true;
            }
        }
        //----------------------------------------------------------------------------------------
        void m_ctrlUserTree_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Insert)
            {
                // With a selected item the new folder goes below it; with no selection it goes
                // under the root.
                if (m_ctrlTree.SelectedItem!=null)
                {
                    addSubFolder((m_ctrlTree.SelectedItem as TreeViewItem).Tag as IBaseDirectoryTreeNode);
                }
                else
                {
                    addRootFolder();
                }
            }
        }
        //----------------------------------------------------------------------------------------
        void RenameCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode tv4DirectoryTreeNode = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                // Rename is allowed only for a selected user-tree folder while offline; other
                // directories and parameters are not renamed here.
                if (tv4DirectoryTreeNode != null && tv4DirectoryTreeNode.directoryType == CUserTreeDirectoryType.singelton && !m_applicationRemoteControl.isOnlineMode)
                {
                    e.CanExecute = true;
                }
            }
        }
        //----------------------------------------------------------------------------------------
        void RenameCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ITV4DirectoryTreeNode userDirectoryBaseTreeNode = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
            // m_directoryTreeNodesDict maps nodes to their tree items; a selected node missing
            // from it makes this lookup throw.
            TreeViewItem userDirectoryTreeViewItem = m_directoryTreeNodesDict[userDirectoryBaseTreeNode];
            m_selectedTreeViewItemBeforeContextMenu = null;
            // The folder is opened first, then its text block is switched to edit mode.
            m_applicationRemoteControl.openDirectory(userDirectoryBaseTreeNode);
            (userDirectoryTreeViewItem.getVisualChildByName("m_ctrlEditableTextBlock") as CEditableTextBlock).isInEditMode = true;
        }
        //----------------------------------------------------------------------------------------
        void m_ctrlUserTree_endEdit(object sender, RoutedEventArgs e)
        {
            // A finished rename is pushed to the listeners.
            m_applicationRemoteControl.fireEvents();
        }
        //----------------------------------------------------------------------------------------
        private static readonly TimeSpan EDIT_CLICK_TIME = new TimeSpan(0, 0, 0, 0, 500);
        private DateTime m_LastClickTime = DateTime.MinValue;

        /// <summary>
        /// remove last click time when selection is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            base.m_ctrlTree_SelectedItemChanged(sender, e);
            // A new selection starts counting again, so a click that only selects an item never
            // counts as the first click of a rename.
            m_LastClickTime = DateTime.MinValue;
        }

        /// <summary>
        /// check for edit
        /// </summary>
        /// <param name="e"></param>
        protected override void TreeViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.TreeViewItem_MouseLeftButtonDown(sender, e);
            TreeViewItem item = sender as TreeViewItem;
            // Only clicks on the folder that is already current can lead to renaming; clicks on
            // other items stay ordinary selections.
            if (item.Tag != m_applicationRemoteControl.currentDirectory)
            {
                //---------------------------
                return;
            }
            if (m_applicationRemoteControl.isOnlineMode)
            {
                return;
            }
            // Example: a click at t=0 records the time; a click at t=0.7 s is past 500 ms and
            // opens edit mode; a click at t=0.3 s only records the new time, so a double click
            // never renames.
            if (m_LastClickTime == DateTime.MinValue)
            {
                m_LastClickTime = DateTime.Now;
            }
            else
            {
                if (DateTime.Now - m_LastClickTime > EDIT_CLICK_TIME)
                {
                    CEditableTextBlock block = item.getVisualChildByName("m_ctrlEditableTextBlock")as CEditableTextBlock;
                    block.isInEditMode = true;
                    m_LastClickTime = DateTime.MinValue;
                }
                else
                {
                    m_LastClickTime = DateTime.Now;
                }
            }

        }

        //----------------------------------------------------------------------------------------
        void DeleteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is allowed only for a selected user-tree folder whose directory has
            // individualFlag, and only offline.
            e.CanExecute = false;
            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode tv4DirectoryTreeNode = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                if (tv4DirectoryTreeNode.directoryType == CUserTreeDirectoryType.singelton)
                {
                    if (tv4DirectoryTreeNode.treeItemDirectory.individualFlag)
                    {
                        if (!m_applicationRemoteControl.isOnlineMode)
                        {
                            e.CanExecute = true;
                        }
                    }
                }
            }
        }
        //----------------------------------------------------------------------------------------
        void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode tv4DirectoryTreeNode = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                if (tv4DirectoryTreeNode.directoryType == CUserTreeDirectoryType.singelton)
                {
                    // The base's pending directory-change state is cleared before deleting.
                    m_lastDirectoryChanged = null;
                    m_lastDirectoryChangedTime = DateTime.MinValue;
                    m_bDirectoryChangedDelayedByContextMenu = false;
                    deleteFolder(tv4DirectoryTreeNode);
                }
            }
            // Events fire even when no user folder was deleted.
            m_applicationRemoteControl.fireEvents();
        }
        //----------------------------------------------------------------------------------------
        private void deleteFolder(ITV4DirectoryTreeNode a_directoryTreeNode)
        {
            // The parent folder is opened first. If that fails, the folder is not deleted, so the
            // current directory never points at a removed node.
            if (!m_applicationRemoteControl.openDirectory(a_directoryTreeNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode))
            {
                return;
            }
            m_applicationRemoteControl.deleteVirtualTreeNode(a_directoryTreeNode);
        }
        //----------------------------------------------------------------------------------------
        void CutCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rules as Delete, because Cut deletes the selected folder.
            e.CanExecute = false;
            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode tv4DirectoryTreeNode = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                if (tv4DirectoryTreeNode.directoryType == CUserTreeDirectoryType.singelton)
                {
                    if (tv4DirectoryTreeNode.treeItemDirectory.individualFlag)
                    {
                        if (!m_applicationRemoteControl.isOnlineMode)
                        {
                            e.CanExecute = true;
                        }
                    }
                }
            }
        }
        //----------------------------------------------------------------------------------------
        void CutCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Copying runs before deleting so the clipboard holds the folder before it is removed;
            // the delete then checks the selection and fires the events.
            base.CopyCommandBinding_Executed(sender, e);
            DeleteCommandBinding_Executed(sender, e);
        }
        //----------------------------------------------------------------------------------------
        void PasteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is offered whenever the clipboard holds nodes.
            e.CanExecute = m_applicationRemoteControl.clipboardData.Count > 0;
        }
        //----------------------------------------------------------------------------------------
        void PasteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode tv4DirectoryTreeNode = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                // The clipboard nodes are added below the selected folder, or under the root when
                // nothing is selected.
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(tv4DirectoryTreeNode, m_applicationRemoteControl.clipboardData, CUserTreeDirectoryType.singelton);
            }
            else
            {
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode, m_applicationRemoteControl.clipboardData, CUserTreeDirectoryType.singelton);
            }
            m_applicationRemoteControl.fireEvents();
        }
        //----------------------------------------------------------------------------------------
        private void m_ctrlNewButton_Click(object sender, RoutedEventArgs e)
        {
            // The New button empties the user tree only after checkSave allows it.
            if (checkSave())
            {
                deleteUserTree();
                m_applicationRemoteControl.fireEvents();
            }
        }

        private bool isUserTreeEmpty()
        {
            // Only direct children of the root are checked. A tree with only parameters at the
            // top, or with directories of other types, counts as empty.
            for (int loopChild = 0; loopChild < m_database.currentTreeTable.rootNode.childNodes.Count; loopChild++)
            {
                IBaseTreeNode child = m_database.currentTreeTable.rootNode.childNodes[loopChild];
                if (child.treeItemType == TTreeItemTypes.cDirectory && ((ITV4DirectoryTreeNode)child).directoryType == CUserTreeDirectoryType.singelton)
                {
                    return false;
                }
            }
            return true;
        }

        private void deleteUserTree()
        {
            // If the current directory belongs to the user tree, the root is opened first, so the
            // current directory is not left on a node about to be removed.
            if (m_applicationRemoteControl.currentDirectory != null && m_applicationRemoteControl.currentDirectory.directoryType == CUserTreeDirectoryType.singelton)
            {
                m_applicationRemoteControl.openDirectory(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode);
            }
            for (int loopChild = 0; loopChild < m_database.currentTreeTable.rootNode.childNodes.Count; loopChild++)
            {
                IBaseTreeNode child = m_database.currentTreeTable.rootNode.childNodes[loopChild];
                if (child.treeItemType == TTreeItemTypes.cDirectory && ((ITV4DirectoryTreeNode)child).directoryType == CUserTreeDirectoryType.singelton)
                {
                    // Only top-level user-tree directories are removed here.
                    m_applicationRemoteControl.deleteVirtualTreeNode(child);
                    // The index steps back on the assumption that the delete removed the child
                    // from childNodes, so the next child now sits at the same index. With children
                    // [U1, P, U2], U1 goes at index 0, P is then checked at 0, and U2 is removed
                    // at 1.
                    loopChild--;
                }
            }
         }


        //----------------------------------------------------------------------------------------
        void m_ctrlOpenButton_Click(object sender, RoutedEventArgs e)
        {
            if (!checkSave())
            {
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            string ressource = m_rm.getString("strTroUserTreeFilesFilter");
            // The dialog shows only *.TroUserTree files, with a translated description before the
            // pattern.
            openFileDialog.Filter = ressource + "|*.TroUserTree";
            if (openFileDialog.ShowDialog() == true)
            {
                CTurboDataSet readTable = new CTurboDataSet();
                CTurboDataSet oldData = null;
                try
                {
                    // The file is read before the current tree is touched, so a file that cannot
                    // be read leaves the tree as it was.
                    readTable.readXml(openFileDialog.FileName, false);
                    oldData = new CTurboDataSet();
                    // A snapshot of the current tree is taken before it is replaced, so a failed
                    // load can be undone in the catch below.
                    m_applicationRemoteControl.saveVirtualTreeToDataset(oldData, CUserTreeDirectoryType.singelton);
                    deleteUserTree();
                    m_applicationRemoteControl.loadVirtualTreeFromDataset(readTable, CUserTreeDirectoryType.singelton);
                    m_applicationRemoteControl.fireEvents();
                    // A file opened successfully becomes the newest recent entry and is selected.
                    updateRecentFileListWithNewFile(openFileDialog.FileName);
                }
                catch (Exception exception)
                {
                    // TargetInvocationException wrappers are removed so the message box shows the
                    // inner cause.
                    while (exception is TargetInvocationException && exception.InnerException != null)
                    {
                        exception = exception.InnerException;
                    }
                    (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(
                        m_rm.getString("strErrorLoadFile"), exception.Message, m_rm.getString("strError"),
                        ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                    try
                    {
                        // The old tree is restored only when the failure came after the snapshot
                        // was taken and the snapshot holds data; errors during this restore are
                        // ignored.
                        if (oldData != null && oldData.tableCount > 0)
                        {
                            deleteUserTree();
                            m_applicationRemoteControl.loadVirtualTreeFromDataset(oldData, CUserTreeDirectoryType.singelton);
                        }
                    }
                    catch
                    {
                    }
                    m_applicationRemoteControl.fireEvents();
                }
            }
        }
        //----------------------------------------------------------------------------------------
        private void updateRecentFileListWithNewFile(string fileName)
        {
            //store recently used files
            CFileNameEntry recentEntry = new CFileNameEntry(null);
            // The entry is built as a recent entry with an absolute path; the fixed-tree language
            // manager is not needed for it.
            recentEntry.fullFileName = fileName;
            recentEntry.isRecentFileNameEntry = true;
            // Contains and Remove use CFileNameEntry's Equals, so an existing equal entry is moved
            // to the end instead of being listed twice.
            if (m_rectentTreeFileNames.Contains(recentEntry))
            {
                m_rectentTreeFileNames.Remove(recentEntry);
            }
            m_rectentTreeFileNames.Add(recentEntry);
            // Example: [a,b,c] plus b gives [a,c,b]; then adding d gives [a,c,b,d], and
            // RemoveAt(0) trims it to [c,b,d].
            if (m_rectentTreeFileNames.Count > MAX_RECENT_FILES_COUNT)
            {
                m_rectentTreeFileNames.RemoveAt(0);
            }
            rebuildCombinedRecentTreeList();
            // The rebuild cleared the selection, so the new entry is selected with the flag set;
            // this selection does not reload the file.
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
            m_ctrlRecentTreeCombobox.SelectedItem = recentEntry;
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
        }
        //----------------------------------------------------------------------------------------
        private bool m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
        //----------------------------------------------------------------------------------------
        void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            // Ignored while the code is changing the combobox itself, for example during
            // fireEvents(true) in the selection handler.
            if (m_bInProgramInternalRecentTreeComboboxSelectionChanged)
            {
                return;
            }
            // After a rebuild caused by a database change, the tree no longer matches a file, so
            // the selection is cleared; checkSave then prompts again before the tree is discarded.
            if (e.rebuildAllByDatabaseChange)
            {
                m_ctrlRecentTreeCombobox.SelectedItem = null;
            }
        }

        #region menu items
        //----------------------------------------------------------------------------------------
        void m_ctrlSaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            saveAs();
        }
        //----------------------------------------------------------------------------------------
        private bool saveAs()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The dialog suggests the per-version default file name.
            saveFileDialog.FileName = getDefaultFileName();
            string ressource = m_rm.getString("strTroUserTreeFilesFilter");
            saveFileDialog.Filter = ressource + "|*.TroUserTree";
            if (saveFileDialog.ShowDialog() == true)
            {
                CTurboDataSet dataset = new CTurboDataSet();
                try
                {
                    m_applicationRemoteControl.saveVirtualTreeToDataset(dataset, CUserTreeDirectoryType.singelton);
                    // The file is written before the recent list changes, so a failed write does
                    // not add the file as a recent entry.
                    dataset.saveXml(saveFileDialog.FileName);
                    //store recently used files
                    updateRecentFileListWithNewFile(saveFileDialog.FileName);
                    return true;
                }
                catch (Exception exception)
                {
                    (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(
                                    m_rm.getString("strErrorSaveFile"), exception.Message, m_rm.getString("strError"),
                                    ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                }

            }
            // False means the dialog was cancelled or the save failed; checkSave passes this on to
            // stop the action that asked for the save.
            return false;
        }
        //----------------------------------------------------------------------------------------
        /// <summary>
        /// checks if the user tree has to be saved in order to discard all changes
        /// returns true if save could be executed and the current user tree can be overwritten
        /// returns false if save was canceled or could not be finished successfully
        /// </summary>
        /// <returns></returns>
        private bool checkSave(bool a_bIgnoreSelection=false)
        {
            // The prompt appears only for a non-empty tree that is not marked as coming from a
            // file, either because no combobox entry is selected or because a_bIgnoreSelection
            // forces it.
            if ((!isUserTreeEmpty()) && ((m_ctrlRecentTreeCombobox.SelectedItem == null) || a_bIgnoreSelection))
            {
                ProviderMessageBoxResultEx result = (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(m_rm.getString("strCheckSave"), m_rm.getString("strCheckSaveDesc"),
                                 m_database.getAdditionalValue("ApplicationTitle").ToString(), new string[] { m_rm.getString("strSaveButton"), m_rm.getString("strDontSaveButton"), m_rm.getString("strCancelButton") }, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, null, null);
                // Button1 saves and returns saveAs's result, Button2 discards, and Button3
                // cancels. Any other result reaches the final return and allows the action.
                if (result == ProviderMessageBoxResultEx.Button1)
                {
                    return saveAs();
                }
                else if (result == ProviderMessageBoxResultEx.Button2)
                {
                    return true;
                }
                else if (result == ProviderMessageBoxResultEx.Button3)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion menu items
        //------------------------------------------------------------------------------------

        protected override void onTreeViewItemExpanded(object sender, RoutedEventArgs e)
        {
            // Expanding or collapsing an item clears any first click, so toggling a folder between
            // two clicks never starts a rename.
            m_LastClickTime = DateTime.MinValue;
        }

        /// <summary>
        /// Same reset as on expand.
        /// </summary>
        protected override void onTreeViewItemCollapsed(object sender, RoutedEventArgs e)
        {
            m_LastClickTime = DateTime.MinValue;
        }
        //------------------------------------------------------------------------------------
        private void m_ctrlRecentTreeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections set by the code itself leave here at once, so they neither prompt nor
            // load anything.
            if (m_bInProgramInternalRecentTreeComboboxSelectionChanged)
            {
                return;
            }
            if (m_ctrlRecentTreeCombobox.SelectedItem != null )
            {
                // The prompt comes only when the selection goes from no entry to one entry.
                // Switching from one file entry to another skips it, because the current tree is
                // then treated as belonging to a file.
                if (e.AddedItems.Count == 1 && (e.RemovedItems == null || e.RemovedItems.Count == 0))
                {
                    if (!checkSave(true))
                    {
                        // On Cancel the selection is cleared and the current tree stays as it is;
                        // clearing it re-enters this handler, which then stops at the null check.
                        m_ctrlRecentTreeCombobox.SelectedItem = null;
                        return;
                    }
                }
                // The selection is stored under the current version before the file is loaded.
                saveRecentTreeComboboxSelection();

                CFileNameEntry entry = (CFileNameEntry)m_ctrlRecentTreeCombobox.SelectedItem;
                string fileName;
                // Recent entries hold absolute paths; fixed entries are relative to
                // ModuleDirectory.
                if (entry.isRecentFileNameEntry)
                {
                    fileName = entry.fullFileName;
                }
                else
                {
                    fileName = System.IO.Path.Combine( m_database.getAdditionalValue("ModuleDirectory").ToString() , entry.fullFileName);
                }
                if (File.Exists(fileName))
                {
                    try
                    {
                        CTurboDataSet dataset = new CTurboDataSet();
                        // The file is read before the current tree is removed, so a file that
                        // cannot be read leaves the tree as it was.
                        dataset.readXml(fileName, false);
                        deleteUserTree();
                        m_applicationRemoteControl.loadVirtualTreeFromDataset(dataset, CUserTreeDirectoryType.singelton);
                    }
                    catch (Exception exception)
                    {
                        (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(exception);
                    }
                }
                // The events run with the flag set, so the all-changed handler does not clear the
                // selection. Afterwards entry is set back as the selection, and this handler
                // ignores that change.
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
                m_applicationRemoteControl.fireEvents(true);
                m_ctrlRecentTreeCombobox.SelectedItem=entry;
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
            }
        }
        //------------------------------------------------------------------------------------
        private void saveRecentTreeComboboxSelection()
        {
            // Stores the selection in a per-module key under HKEY_CURRENT_USER, created if it is
            // missing. The value name is the version number and the data is the entry's
            // fullFileName, or an empty string when nothing is selected.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + m_database.getAdditionalValue("ModuleFullKey")?.ToString() + "\\AddOns\\UserTreeAddOn");
            string fileName = "";
            if (m_ctrlRecentTreeCombobox.SelectedItem != null)
            {
                fileName = ((CFileNameEntry)m_ctrlRecentTreeCombobox.SelectedItem).fullFileName;
            }
            key.SetValue(m_database.versionTable.currentVersionNr.ToString(), fileName);
            key.Close();
        }
        //------------------------------------------------------------------------------------
        private void restoreRecentTreeComboboxSelection()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + m_database.getAdditionalValue("ModuleFullKey")?.ToString() + "\\AddOns\\UserTreeAddOn");
            // OpenSubKey returns null when nothing was ever saved, and the combobox then keeps its
            // current selection.
            if (key == null)
            {
                return;
            }
            string recentTreeFileName = key.GetValue(m_database.versionTable.currentVersionNr.ToString()) as string;
            key.Close();
            // The stored name is matched against the file entries of the combined list, so only
            // entries offered for this version can be selected. Separators are skipped, and when
            // several entries match, the last one stays selected.
            foreach (object selectableEntry in m_combinedRecentTreesList)
            {
                if (selectableEntry is CFileNameEntry && ((CFileNameEntry)selectableEntry).fullFileName == recentTreeFileName)
                {
                    m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
                    m_ctrlRecentTreeCombobox.SelectedItem = selectableEntry;
                    m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
                }
            }
        }
        //------------------------------------------------------------------------------------
        private void saveRecentFileList()
        {
            try
            {
                // The list lives in isolated storage scoped to the user and the assembly, under a
                // file name that includes the module key and the version.
                IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                // FileMode.Create replaces any earlier list, so the stored file always matches
                // m_rectentTreeFileNames, one path per line, oldest first.
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(getRecentFilesFileName(), FileMode.Create, FileAccess.Write, isoStore);
                StreamWriter writer = new StreamWriter(isoStream);
                foreach(CFileNameEntry entry in m_rectentTreeFileNames)
                {
                    writer.WriteLine(entry.fullFileName);
                }
                writer.Close();
            }
            catch (Exception e)
            {
                // Failures are only traced, so they never block closing or a version change.
                Trace.WriteLine(e.ToString());
            }
        }

        private void loadRecentFileList()
        {
            // The list is cleared first, so when no file exists for this version (FileMode.Open
            // throws) the list stays empty and the error is ignored.
            m_rectentTreeFileNames.Clear();
            try
            {
                IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(getRecentFilesFileName(), FileMode.Open, FileAccess.Read, isoStore);
                StreamReader reader = new StreamReader(isoStream);
                string fileName;
                while ((fileName = reader.ReadLine()) != null)
                {
                    // Lines are added in file order, which keeps the oldest-first order that
                    // updateRecentFileListWithNewFile relies on when trimming.
                    m_rectentTreeFileNames.Add(new CFileNameEntry(null) { fullFileName = fileName, isRecentFileNameEntry = true });
                }
                reader.Close();
            }
            catch (Exception)
            {
            }
        }

        private string getRecentFilesFileName()
        {
            // Backslashes in the module key become underscores, and the version is appended. A key
            // "A\B" at version 4 gives "RecentUserTrees_A_B4.txt".
            return "RecentUserTrees_" + ( (string)m_database.getAdditionalValue("ModuleFullKey")).Replace("\\", "_") + m_database.versionTable.currentVersionNr.ToString() + ".txt";
        }
    }
}
