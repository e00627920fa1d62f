using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// The directories visited in this session, for going back and forward like a browser.
    /// Opening a directory by any other way clears the forward list.
    /// </summary>
    internal static class CNavigationHistory
    {
        private static List<IBaseDirectoryTreeNode> m_backList = new List<IBaseDirectoryTreeNode>();
        private static List<IBaseDirectoryTreeNode> m_forwardList = new List<IBaseDirectoryTreeNode>();
        private static IBaseDirectoryTreeNode m_currentDirectory;
        /// <summary>
        /// True while navigate opens a directory, so the change event this causes neither adds to
        /// the back list nor clears the forward list.
        /// </summary>
        private static bool m_bNavigating;
        private static bool m_bInitialized;

        /// <summary>
        /// Starts following the current directory; later calls do nothing.
        /// </summary>
        internal static void init()
        {
            if (m_bInitialized)
            {
                return;
            }
            m_bInitialized = true;
            m_currentDirectory = CProgramm.applicationControlManager.currentDirectory;
            CProgramm.applicationControlManager.currentDirectoryChangedEvent += applicationControlManager_currentDirectoryChangedEvent;
            // a new version has a new tree, so the old directories cannot be visited any more
            CProgramm.applicationControlManager.versionChangedEvent += applicationControlManager_versionChangedEvent;
        }

        internal static bool canGoBack
        {
            get { return m_backList.Count > 0; }
        }

        internal static bool canGoForward
        {
            get { return m_forwardList.Count > 0; }
        }

        internal static void goBack()
        {
            navigate(m_backList, m_forwardList);
        }

        internal static void goForward()
        {
            navigate(m_forwardList, m_backList);
        }

        private static void navigate(List<IBaseDirectoryTreeNode> a_from, List<IBaseDirectoryTreeNode> a_to)
        {
            if (a_from.Count == 0)
            {
                return;
            }
            // The end of each list is the most recent entry. Example: back [A, B], current C;
            // goBack opens B, leaving back [A] and forward [C].
            IBaseDirectoryTreeNode target = a_from[a_from.Count - 1];
            a_from.RemoveAt(a_from.Count - 1);
            if (m_currentDirectory != null)
            {
                // No directory open yet means nothing to return to.
                a_to.Add(m_currentDirectory);
            }
            m_bNavigating = true;
            try
            {
                CProgramm.applicationControlManager.openDirectory(target);
            }
            finally
            {
                // Reset even if openDirectory throws, or every later directory change would be
                // ignored.
                m_bNavigating = false;
            }
            // Read back from the manager, not taken from target, so the history follows the
            // directory that actually opened.
            m_currentDirectory = CProgramm.applicationControlManager.currentDirectory;
        }

        private static void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            IBaseDirectoryTreeNode newDirectory = CProgramm.applicationControlManager.currentDirectory;
            // Reopening the same directory adds no entry.
            if (m_bNavigating || newDirectory == m_currentDirectory)
            {
                return;
            }
            if (m_currentDirectory != null)
            {
                m_backList.Add(m_currentDirectory);
            }
            // A directory opened any other way than back or forward makes the forward list
            // invalid.
            m_forwardList.Clear();
            m_currentDirectory = newDirectory;
        }

        private static void applicationControlManager_versionChangedEvent(object sender, EventArgs e)
        {
            // Both lists are emptied, since their directories belong to the old tree.
            m_backList.Clear();
            m_forwardList.Clear();
            m_currentDirectory = CProgramm.applicationControlManager.currentDirectory;
        }
    }
}
