/*
 * Keeps a breadcrumb bar in step with the application's current directory and turns the user's
 * breadcrumb choices into directory changes. Manager and database events rebuild the root entry or
 * the path. Every programmatic change runs with m_bExternalChange set, so the bar's own change
 * handlers ignore it. While a breadcrumb dropdown is open, rebuilds are postponed through
 * m_bDelayedUpdate and done after the next path change or by a two-second timer once the dropdown
 * closes. CNavigationEntry wraps a directory tree node as a breadcrumb item with a name, an image
 * and a child list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreObjects;
using Odyssey.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Es folgt die Implementierung der Klasse CNavigationBar
    /// </summary>
    public partial class CNavigationBar : UserControl
    {
        private bool m_bExternalChange; // true, fals der aktuelle Pfad von aussen (also von View4) geändert wurde.
        /// <summary>
        /// True while the progress animation runs; cleared on completion or when the animation is
        /// removed.
        /// </summary>
        private bool m_bAnimating;
        private bool m_bUserInEditMode;
        /// <summary>
        /// Marks a rebuild skipped during edit mode; cleared by whichever of the path-change
        /// handler or the timer performs it first.
        /// </summary>
        private bool m_bDelayedUpdate;
        /// <summary>
        /// Non-null only while a delayed-update timer is pending, so a second dropdown close starts
        /// no further timer.
        /// </summary>
        private DispatcherTimer m_dispatchDelayedUpdateTimer;

        /// <summary>
        /// Der Standardkonstruktor der Klasse CNavigationBar
        /// </summary>
        public CNavigationBar()
        {
            InitializeComponent();

            // Directory events refresh the path, and the preview event starts the progress
            // animation. Version, rebuild-all and language changes all rebuild the root.
            CProgramm.applicationControlManager.currentDirectoryChangedEvent += new EventHandler(applicationControlManager_currentDirectoryChangedEvent);
            CProgramm.applicationControlManager.previewCurrentDirectoryChangedEvent += new EventHandler(applicationControlManager_previewCurrentDirectoryChangedEvent);
            CProgramm.applicationControlManager.versionChangedEvent += new EventHandler(applicationControlManager_versionChangedEvent);
            CProgramm.applicationControlManager.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(applicationControlManager_allChangedEvent);
            // The database may be absent at construction; then no language subscription is made
            // and updateRootNode returns without building anything.
            if (CProgramm.database != null)
                ((CBaseDatabase)CProgramm.database).languageChangedEvent += new EventHandler(database_languageChangedEvent);

            updateRootNode();
        }

        private void database_languageChangedEvent(object sender, EventArgs e)
        {
            updateRootNode();
        }


        private void applicationControlManager_previewCurrentDirectoryChangedEvent(object sender, EventArgs e)
        {
            animateChangeDirProgress();
        }

        private void applicationControlManager_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            updateRootNode();
        }
        


        /// <summary>
        /// Full name of the root last shown; comparing against it avoids replacing Root, and with
        /// it every entry, when the root is unchanged.
        /// </summary>
        private string m_strOldRootNodeFullName = "";
        private void updateRootNode()
        {
            if (CProgramm.database == null)
                return;

            // The postponed rebuild is done later, either by the path-change handler or by the
            // delayed timer.
            if (m_bUserInEditMode)
            {
                m_bDelayedUpdate = true;
                return; // In diesem Fall ist der User gerade dabei irgendwas (z.B. einen DropDown) auszuwählen. Rebuild an dieser Stelle löst doppelte Callback für Click-Event aus.
            }

            m_bExternalChange = true;

            if (m_strOldRootNodeFullName != (((CBaseDatabase)CProgramm.database).currentTreeTable.rootNode as ITV4DirectoryTreeNode).fullName)
            {
                m_ctrlBreadCrumbBar.Root = new CNavigationEntry(((CBaseDatabase)CProgramm.database).currentTreeTable.rootNode as ITV4DirectoryTreeNode, m_ctrlBreadCrumbBar);
                m_strOldRootNodeFullName = (((CBaseDatabase)CProgramm.database).currentTreeTable.rootNode as ITV4DirectoryTreeNode).fullName;
            }

            m_bExternalChange = false;

            updateCurrentDir();
        }

        private void applicationControlManager_versionChangedEvent(object sender, EventArgs e)
        {
            updateRootNode();
        }

        private void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            updateCurrentDir();
        }

        /// <summary>
        /// Ends a still-running progress animation early; passing null to BeginAnimation removes it
        /// so the property returns to its base value.
        /// </summary>
        internal void changeDirectoryCompleted()
        {
            if (m_bAnimating)
            {
                m_ctrlBreadCrumbBar.BeginAnimation(BreadcrumbBar.ProgressValueProperty, null);
                m_bAnimating = false;
            }
        }

        /// <summary>
        /// Restarts the progress display on each preview event. Any running animation is removed,
        /// then ProgressValue animates to 100 over 650 ms. FillBehavior.Stop releases the value
        /// when the animation ends, so the bar does not stay at 100.
        /// </summary>
        private void animateChangeDirProgress()
        {
            if (m_bAnimating)
            {
                m_bAnimating = false;
                m_ctrlBreadCrumbBar.BeginAnimation(BreadcrumbBar.ProgressValueProperty, null);
            }

            DoubleAnimation da = new DoubleAnimation(100, new Duration(new TimeSpan(0, 0, 0, 0, 650)));
            da.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            da.Completed += new EventHandler(da_Completed);

            m_bAnimating = true;
            m_ctrlBreadCrumbBar.BeginAnimation(BreadcrumbBar.ProgressValueProperty, da);
        }

        void da_Completed(object sender, EventArgs e)
        {
            m_bAnimating = false;
        }

        /// <summary>
        /// Walks parent links from the current node up to the root, prepending each id with a
        /// backslash. For node 12 under 5 under root 1 the path becomes 1\5\12. Nothing changes
        /// when there is no current directory.
        /// </summary>
        private void updateCurrentDir()
        {
            m_bExternalChange = true;
            IBaseDirectoryTreeNode curNode = CProgramm.applicationControlManager.currentDirectory;

            if (curNode != null)
            {
                // Clearing first makes the next assignment a change from an empty path, even when
                // the new path equals the old one.
                m_ctrlBreadCrumbBar.Path = "";
                string path = curNode.id.ToString();
                while (curNode.parentDirectoryTreeNode != null)
                {
                    curNode = curNode.parentDirectoryTreeNode;
                    path = curNode.id.ToString() + "\\" + path;
                }
                m_ctrlBreadCrumbBar.Path = path;
            }
            m_bExternalChange = false;
        }

        private void m_ctrlBreadCrumb_selectedItemChangedEvent(object sender, EventArgs e)
        {
            if (m_bExternalChange)
                return;

            // der Benutzer hat SelectedItem geändert...
            object selItem = m_ctrlBreadCrumbBar.SelectedItem;
            if (selItem is CNavigationEntry)
            {
                CProgramm.applicationControlManager.openDirectory(((CNavigationEntry)selItem).treeNode);
            }
        }

        /// <summary>
        /// Opens the selected entry's directory. If opening reports failure, the bar is rebuilt
        /// from the current state. A rebuild postponed during edit mode is also performed here.
        /// </summary>
        private void m_ctrlBreadCrumbBar_PathChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<string> e)
        {
            if (m_bExternalChange)
                return;

            CNavigationEntry selItem = m_ctrlBreadCrumbBar.SelectedItem as CNavigationEntry;
            if (!CProgramm.applicationControlManager.openDirectory(selItem.treeNode) || m_bDelayedUpdate)
            {
                m_bDelayedUpdate = false;
                updateRootNode();
            }
        }

        /// <summary>
        /// Takes the dropdown state from the originating button. When a dropdown closes with a
        /// rebuild pending, a two-second background timer is started.
        /// </summary>
        private void m_ctrlBreadCrumbBar_DropDownOpenChanged(object sender, RoutedEventArgs e)
        {
            BreadcrumbButton selItem = e.OriginalSource as BreadcrumbButton;
            m_bUserInEditMode = selItem.IsDropDownPressed;
            if (!m_bUserInEditMode && m_bDelayedUpdate && m_dispatchDelayedUpdateTimer == null)
            { // das delayed Update muss es spätestens nach 2 Sekunden geben.
                m_dispatchDelayedUpdateTimer = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Background, delayUpdateTimerCallback, Dispatcher);
                m_dispatchDelayedUpdateTimer.Start();
            }
        }

        /// <summary>
        /// Works as a one-shot: the timer is stopped and released so a later close can start a new
        /// one. The rebuild is skipped if the path-change handler already did it.
        /// </summary>
        private void delayUpdateTimerCallback(object sender, EventArgs args)
        {
            m_dispatchDelayedUpdateTimer.Stop();
            m_dispatchDelayedUpdateTimer = null;
            if (m_bDelayedUpdate)
            {
                m_bDelayedUpdate = false;
                updateRootNode();
            }
        }

    }



    /// <summary>
    /// Breadcrumb item for one directory node; the resource element serves the root image lookup
    /// and is passed on to child entries.
    /// </summary>
    public class CNavigationEntry
    {
        #region Methoden

        /// <summary>
        /// Der Standardkonstruktor der Klasse CNavigationEntry
        /// </summary>
        public CNavigationEntry(ITV4DirectoryTreeNode a_treeNode, FrameworkElement a_ctrlResourceElement)
        {
            treeNode = a_treeNode;
            m_ctrlResourceElement = a_ctrlResourceElement;
            imageSource = getImageSource();
        }

        /// <summary>
        /// A node without a parent gets the "ixririoImage" resource. Every other node uses its
        /// directory type's closed-folder image, which requires a CTV4DirectoryTreeNode.
        /// </summary>
        private ImageSource getImageSource()
        {
            ImageSource imgSrc;
            if (treeNode.parentTreeNode == null) // rootNode!?
            {
                imgSrc = (ImageSource)m_ctrlResourceElement.FindResource("ixririoImage");
            }
            else
            {
                imgSrc = (ImageSource)((CTV4DirectoryTreeNode)treeNode).directoryType.closedFolderImage;
            }
            return imgSrc;
        }

        #endregion

        #region Attribute
        private FrameworkElement m_ctrlResourceElement;
        #endregion

        #region Properties

        public ITV4DirectoryTreeNode treeNode { get; private set; }
        public string name { get { return treeNode.treeItemDirectory.name; } }

        /// <summary>
        /// Built anew on each read, so it reflects the node's current children with new entry
        /// objects.
        /// </summary>
        public System.Collections.Generic.IList<CNavigationEntry> children
        {
            get { return createChildList(treeNode, m_ctrlResourceElement); }
        }

        /// <summary>
        /// Keeps, in their original order, only visible directory children whose directory type is
        /// marked for navigation; the list is empty when none qualify.
        /// </summary>
        internal static System.Collections.Generic.IList<CNavigationEntry> createChildList(ITV4DirectoryTreeNode a_treeNode, FrameworkElement a_ctrlResourceElement)
        {
            List<CNavigationEntry> navEntryList = new List<CNavigationEntry>();
            foreach (ITV4TreeNode childNode in a_treeNode.childNodes)
            {
                if (childNode.isItemVisible && childNode is ITV4DirectoryTreeNode)
                {
                    ITV4DirectoryTreeNode childDir = childNode as ITV4DirectoryTreeNode;
                    if (childDir.directoryType.isInNavigation)
                        navEntryList.Add(new CNavigationEntry(childDir, a_ctrlResourceElement));
                }
            }
            return navEntryList;
        }

        public ImageSource imageSource { get; private set; }
        #endregion
    }
}
