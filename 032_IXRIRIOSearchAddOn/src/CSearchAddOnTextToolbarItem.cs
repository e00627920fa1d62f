/*
 * Runs incremental text search over the database's current tree, shown as a text box in the search
 * toolbar. Each edit runs a quick check over the flat node list; when nothing matches, the box
 * turns red and the button is disabled. Enter, the button or the Search command then walk the tree
 * in depth-first order from the last hit, and open the found directory or select the found node.
 * m_lastSearchTreeNode carries the position between searches and is cleared on a change of text,
 * language, version or user level, or a directory change outside a search. setDatabase must run
 * before any search, and searchAddOnButton must be set before the box initializes.
 */
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;
using System.ComponentModel;
using System;
using IXRIRIO.CoreObjects;
using System.Windows.Input;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using System.Windows.Media;
using System.Collections.Generic;

namespace IXRIRIO.SearchAddOn
{
    public class CSearchAddOnTextToolbarItem : IAddOnToolBarItem, INotifyPropertyChanged
    {
        CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("SearchAddOnLanguages.xml");
        CInfoTextBox m_ctrlTextBox;

        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_applicationRemoteControl;

        /// <summary>
        /// Last hit; null means the next search starts at the root, non-null means it continues
        /// after this node.
        /// </summary>
        private IBaseTreeNode m_lastSearchTreeNode;
        /// <summary>
        /// True when the last validation found at least one match; together with non-empty text it
        /// enables the button.
        /// </summary>
        private bool m_bSearchTextValid;
        private IMessageBoxProvider m_MessageBoxProvider;
        private String m_strAppTitle;
        /// <summary>
        /// Set while doSearch drives the application, so the directory-change handler keeps
        /// m_lastSearchTreeNode and a nested call returns at once.
        /// </summary>
        private bool m_bCurrentySearching = false;

        /// <summary>
        /// Cursor into currentTreeTable.nodeList, used only by getFastNextNode during validation.
        /// </summary>
        private int m_nGetFastNextNodeIndex;

        public CSearchAddOnButtonToolbarItem searchAddOnButton { get; set; }

        /// <summary>
        /// Optional extra text per node id, supplied through the registered
        /// SearchAddOn.RegisterSearchDict command and also matched against.
        /// </summary>
        private Dictionary<int, String> m_treeDict;

        public CSearchAddOnTextToolbarItem()
        {
            m_ctrlTextBox = new CInfoTextBox();
            m_ctrlTextBox.VerticalAlignment = VerticalAlignment.Center;
            m_ctrlTextBox.Name = "m_ctrlSearchInfoTextBox";
            m_ctrlTextBox.AcceptsReturn = false;

            m_ctrlTextBox.KeyDown += new KeyEventHandler(m_ctrlTextBox_KeyDown);
            m_ctrlTextBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            m_ctrlTextBox.Initialized += new EventHandler(m_ctrlTextBox_Initialized);
        }

        /// <summary>
        /// Relies on Application.Current.MainWindow being set at this point. Binds Search and Find
        /// on the main window so both commands work anywhere in it. The button's Click is hooked
        /// here rather than in the constructor because searchAddOnButton is only assigned after
        /// construction.
        /// </summary>
        private void m_ctrlTextBox_Initialized(object sender, EventArgs e)
        {
            Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(NavigationCommands.Search,
                                                                                   search,
                                                                                   canSearch));

            Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(ApplicationCommands.Find,
                                                                                   find,
                                                                                   canFind));

            ((Button)searchAddOnButton.toolBarItem).Click += new RoutedEventHandler(CSearchAddOnTextToolbarItem_Click);
            updateButtonState();
        }
        /// <summary>
        /// Find only moves keyboard focus into the search box; searching is left to Enter, the
        /// button or the Search command.
        /// </summary>
        private void find(object sender, ExecutedRoutedEventArgs e)
        {
             m_ctrlTextBox.Focus();
        }
        private void canFind(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void CSearchAddOnTextToolbarItem_Click(object sender, RoutedEventArgs e)
        {
            doSearch();
        }

        void canSearch(object sender, CanExecuteRoutedEventArgs e)
        {
            // Refreshes the button first so the command's availability always mirrors the button's
            // IsEnabled.
            updateButtonState();
            e.CanExecute = ((Button)searchAddOnButton.toolBarItem).IsEnabled;
        }

        private void updateButtonState()
        {
            bool bCanSearch = false;
            // Empty text always disables the button, whatever m_bSearchTextValid holds.
            if (m_ctrlTextBox.Text.Length > 0 )
            {
                bCanSearch = m_bSearchTextValid;
            }
            ((Button)searchAddOnButton.toolBarItem).IsEnabled = bCanSearch;
        }

        void m_ctrlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter is ignored while the button is disabled, that is for empty text or text
                // with no match.
                if ( ((Button)searchAddOnButton.toolBarItem).IsEnabled )
                {
                    doSearch();
                }
            }
        }

        void search(object sender, ExecutedRoutedEventArgs e)
        {
            doSearch();
        }

        void doSearch()
        {
            if (m_bCurrentySearching)
            {
                return;
            }
            // Remembers whether this was a follow-up search, to tell "no more hits" apart from "no
            // hits at all".
            bool bContinouS = m_lastSearchTreeNode != null;
            m_lastSearchTreeNode = searchInternal(m_lastSearchTreeNode, getNextNodeInOrder);
            if (m_lastSearchTreeNode == null)
            {
                if (bContinouS)
                {
                    // m_lastSearchTreeNode is now null, so the next search starts again from the
                    // root.
                    m_MessageBoxProvider.Show(m_rm.getString("strNothingMoreFound"), m_strAppTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
                    return;
                }
                else
                {
                    // A search from the root with no hit re-validates the text, which marks the
                    // box red and disables the button when the flat node list has no match either.
                    validateText(false);
                    m_MessageBoxProvider.Show(m_rm.getString("strNothingMoreFound"), m_strAppTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
                    return;
                }
            }

            // The flag stays set across openDirectory and the selection calls so the
            // currentDirectoryChangedEvent handler does not clear the hit just stored.
            m_bCurrentySearching = true;
            if (m_lastSearchTreeNode.treeItemType == TTreeItemTypes.cDirectory)
            {
                // A directory hit is opened itself; any other node is shown by opening its parent
                // directory, making it the only selected node and bringing it into view.
                m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)m_lastSearchTreeNode);
            }
            else
            {
                m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)m_lastSearchTreeNode.parentDirectoryTreeNode);
                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                m_applicationRemoteControl.currentSelectedTreeNodes.Add(m_lastSearchTreeNode);

                m_applicationRemoteControl.ensureVisibilityOfTreeNode(m_lastSearchTreeNode);
            }
            m_applicationRemoteControl.executeCommand("View4.OpenMainWindow");
            m_bCurrentySearching = false;
        }


        /// <summary>
        /// Step function returning the node after the given one, or null at the end; it lets
        /// searchInternal walk either in tree order or in list order.
        /// </summary>
        private delegate IBaseTreeNode getNextTreeNodeDelegate(IBaseTreeNode a_node);

        /// <summary>
        /// Starts at the root when a_searchTreeNode is null and always steps at least once, so the
        /// start node itself is never tested; returns the first later node that matches, or null.
        /// </summary>
        private IBaseTreeNode searchInternal(IBaseTreeNode a_searchTreeNode, getNextTreeNodeDelegate a_getNextTreeNode)
        {
            if (a_searchTreeNode == null)
            {
                a_searchTreeNode = m_database.currentTreeTable.rootNode;
            }
            do
            {
                a_searchTreeNode = a_getNextTreeNode(a_searchTreeNode);
            }
            while (a_searchTreeNode != null && !isTextInTreeNode(a_searchTreeNode));
            return a_searchTreeNode;
        }

        /// <summary>
        /// Pre-order depth-first successor: first child, else next sibling, else climb and take an
        /// ancestor's next sibling, returning null once the climb reaches the root. Example: root
        /// has children A (with child A1) and B; A1 has no child and no later sibling, so the walk
        /// climbs to A and returns B.
        /// </summary>
        private IBaseTreeNode getNextNodeInOrder(IBaseTreeNode a_TreeNode)
        {
            if (a_TreeNode.childNodes.Count > 0)
            {
                return a_TreeNode.childNodes[0];
            }
            do
            {
                // IndexOf is a linear scan, so each step costs up to the number of siblings.
                int nCurChildIndex = a_TreeNode.parentTreeNode.childNodes.IndexOf(a_TreeNode);
                nCurChildIndex++;
                if (nCurChildIndex < a_TreeNode.parentTreeNode.childNodes.Count)
                {
                    return a_TreeNode.parentTreeNode.childNodes[nCurChildIndex];
                }
                a_TreeNode = a_TreeNode.parentTreeNode;
            }
            while (a_TreeNode != m_database.currentTreeTable.rootNode);

            return null;
        }

        /// <summary>
        /// Walks nodeList by index instead of the tree, for the quick validity check. validateText
        /// sets the index to 0 and searchInternal passes the root, so the first call returns
        /// nodeList[1]; with three entries the calls return entries 1 and 2, then null once the
        /// index reaches 3. A null argument resets the index to 0.
        /// </summary>
        private IBaseTreeNode getFastNextNode(IBaseTreeNode a_TreeNode)
        {
            m_nGetFastNextNodeIndex++;
            if (a_TreeNode == null)
            {
                m_nGetFastNextNodeIndex = 0;
            }
            if (m_nGetFastNextNodeIndex >= m_database.currentTreeTable.nodeList.Count)
            {
                return null;
            }
            return m_database.currentTreeTable.nodeList[m_nGetFastNextNodeIndex];
        }

        private bool isTextInTreeNode(IBaseTreeNode a_treeNode)
        {
            if (a_treeNode == null)
            {
                return false;
            }
            // Hidden items, separators and items inside directories whose type is not searchable
            // never match.
            if (!a_treeNode.isItemVisible)
            {
                return false;
            }
            if (a_treeNode.treeItemType == TTreeItemTypes.Separator)
            {
                return false;
            }
            if (a_treeNode.parentDirectoryTreeNode != null && !((ITV4DirectoryTreeNode)a_treeNode.parentDirectoryTreeNode).directoryType.isSearchable)
            {
                return false;
            }
            
            Boolean bRes = false;
            
            if (a_treeNode.treeItemType == TTreeItemTypes.cParameter)
            {
                // A parameter matches when the box text is a case-insensitive substring of its
                // name, shortName, comment or its m_treeDict entry.
                bRes = a_treeNode.treeItemParameter.name.ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
                bRes |= a_treeNode.treeItemParameter.shortName.ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
                bRes |= a_treeNode.treeItemParameter.comment.ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
                if (m_treeDict != null && m_treeDict.ContainsKey(a_treeNode.id))
                {
                    bRes |= m_treeDict[a_treeNode.id].ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
                }

                return bRes;
            }
            else
            {
                // Every node that is not a parameter is treated as a directory; its own type must
                // also be searchable, and a null name counts as no match.
                ITV4DirectoryTreeNode treeNode = (ITV4DirectoryTreeNode)a_treeNode;
                if ( !treeNode.directoryType.isSearchable)
                {
                    return false;
                }
                bRes = (treeNode.treeItemDirectory.name?.ToLower().Contains(m_ctrlTextBox.Text.ToLower()) ?? false);
                if (m_treeDict != null && m_treeDict.ContainsKey(a_treeNode.id))
                {
                    bRes |= m_treeDict[a_treeNode.id].ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
                }

                return bRes;
            }
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit makes the next search start from the root.
            m_lastSearchTreeNode = null;
            validateText(true);
        }

        private void validateText(bool a_bBeep)
        {
            m_bSearchTextValid = false;
            // Starts from the normal window background, replaced by red only when non-empty text
            // matches nothing.
            Brush brWnd = SystemColors.WindowBrush;
            if (m_ctrlTextBox.Text.Length > 0)
            {
                m_nGetFastNextNodeIndex = 0;
                // The flat list walk only shows whether any match exists; the node it finds is
                // discarded.
                if (searchInternal(null, getFastNextNode) == null)
                {
                    brWnd = Brushes.Red;
                    m_lastSearchTreeNode = null;
                }
                else
                {
                    m_bSearchTextValid = true;
                }
            }
            m_ctrlTextBox.Background = brWnd;
            // Asks WPF to re-run canSearch so the Search command's availability follows the new
            // state.
            CommandManager.InvalidateRequerySuggested();
            updateButtonState();
        }

        #region IAddOnToolBarItem Members

        public string toolBarName
        {
            get { return "m_ctrlSearchToolBar"; }
        }

        public string toolBarTitle
        {
            get { return m_rm.getString("strToolBarTitle"); }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order
        {
            get { return 100; }
        }

        public object toolBarItem
        {
            get
            {
                return m_ctrlTextBox;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_database.userLevelChangedEvent += new EventHandler(m_database_userLevelChangedEvent);
            // The remote control, message box provider and title all come from the database's
            // additional values and are used by doSearch, so searching needs this call first.
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            m_applicationRemoteControl.versionChangedEvent += new EventHandler(m_applicationRemoteControl_versionChangedEvent);
            m_applicationRemoteControl.currentDirectoryChangedEvent += new EventHandler(m_applicationRemoteControl_currentDirectoryChangedEvent);
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
            // Called once directly to translate the box for the current language; it also clears
            // the text and the last hit.
            m_database_languageChangedEvent(null, EventArgs.Empty);

            m_applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(m_applicationRemoteControl_allChangedEvent);
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += new EventHandler(m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent);
            m_MessageBoxProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
            m_strAppTitle = (string)m_database.getAdditionalValue("ApplicationTitle");

            // Lets other code register a map from node id to text; once it is set,
            // isTextInTreeNode also searches those texts, and a later call replaces the map.
            m_applicationRemoteControl.registerCommand("SearchAddOn.RegisterSearchDict", (Action<Dictionary<int, string>>)((dict) =>
            {
                m_treeDict = dict;
            }));
        }

        private void m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent(object sender, EventArgs e)
        {
            // After a rebuild the text is validated again; the last hit is cleared only if nothing
            // matches any more.
            validateText(false);
        }

        void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            validateText(false);
        }


        private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            // A directory change by the user restarts the search from the root; changes made by
            // doSearch itself are ignored through the flag.
            if (!m_bCurrentySearching)
            {
                m_lastSearchTreeNode = null;
            }
        }

        private void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            m_lastSearchTreeNode = null;
            // Clearing the text drops the search state tied to the previous language.
            m_ctrlTextBox.Text = "";
            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_ctrlTextBox);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("toolBarTitle"));
            }
        }

        private void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
        {
            // A version change, like a user-level change below, clears both the text and the last
            // hit.
            m_lastSearchTreeNode = null;
            m_ctrlTextBox.Text = "";
        }

        private void m_database_userLevelChangedEvent(object sender, EventArgs e)
        {
            m_lastSearchTreeNode = null;
            m_ctrlTextBox.Text = "";
        }
    }
}
