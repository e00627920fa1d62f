/*
 * Keeps a most-recent-first list of at most 15 file paths per user and module, stored as JSON in
 * isolated storage, and mirrors it into a menu. load reads the list, openFile moves or adds a path
 * at the front and saves, and setUpdateMenu attaches the menu and click handler. Each of these
 * rebuilds the menu items, which does nothing until a menu is set.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Text.Json;


namespace IXRIRIO.View4
{
    internal static class CRecentFileList
    {
        static MenuItem m_ParentMenuItem = null;
        static RoutedEventHandler m_menuItemClick = null;
        static List<string> m_fileNames = new List<string>();
        const int MAX_COUNT = 15;

        /// <summary>
        /// Any failure while reading, such as invalid JSON, is swallowed and leaves the list
        /// cleared, so the menu shows no entries.
        /// </summary>
        public static void load()
        {
            m_fileNames.Clear();
            try
            {
                IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                if (isoStore.FileExists(getFileName()))
                {
                    IsolatedStorageFileStream reader = new IsolatedStorageFileStream(getFileName(), FileMode.Open, FileAccess.Read, isoStore);
                    m_fileNames = (List<string>)JsonSerializer.Deserialize(reader, typeof(List<string>));
                    
                    reader.Close();
                }
                isoStore.Close();
            }
            catch (Exception e)
            {
            }
            updatedCollection();
        }

        /// <summary>
        /// Paths compare case-insensitively. A known path moves to the front with its new spelling,
        /// so [a, B, c] with "b" gives [b, a, c]. A new path is inserted first, and entries beyond
        /// 15 are dropped from the end. Exceptions from save reach the caller.
        /// </summary>
        public static void openFile(string a_strFullPath)
        {
            int idxFilename = -1;

            for (int nIdx = 0; nIdx < m_fileNames.Count; nIdx++)
            {
                if (m_fileNames[nIdx].ToLowerInvariant() == a_strFullPath.ToLowerInvariant())
                {
                    idxFilename = nIdx;
                    break;
                }
            }

            if (idxFilename < 0)
            {
                m_fileNames.Insert(0, a_strFullPath);

                while (m_fileNames.Count > MAX_COUNT)
                {
                    m_fileNames.RemoveAt(m_fileNames.Count-1);
                }
            }
            else
            {
                m_fileNames.RemoveAt(idxFilename);
                m_fileNames.Insert(0, a_strFullPath);
            }

            updatedCollection();
            save();
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the stored list.
        /// </summary>
        public static string[] files
        {
            get { return m_fileNames.ToArray(); }
        }

        public static void setUpdateMenu(MenuItem a_ParentMenuItem, RoutedEventHandler a_MenuItemClick)
        {
            m_ParentMenuItem = a_ParentMenuItem;
            m_menuItemClick = a_MenuItemClick;
            updatedCollection();
        }

        private static void save()
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User|IsolatedStorageScope.Assembly, null, null);
            // FileMode.Create replaces the previous file with the whole list.
            IsolatedStorageFileStream writer = new IsolatedStorageFileStream(getFileName(), FileMode.Create, FileAccess.Write, isoStore);
            JsonSerializer.Serialize(writer, m_fileNames);
            writer.Close();
        }

        /// <summary>
        /// Needs a loaded database; backslashes in the key become underscores, so A\B gives
        /// A_B_recentFiles.dat.
        /// </summary>
        private static string getFileName()
        {
            return CProgramm.database.moduleFullKey.Replace('\\', '_') + "_recentFiles.dat";
        }

        private static void updatedCollection()
        {
            // wenn die ParenUIElement noch nicht festgelegt wurde ist hier nichts weiter zu tun.
            if (m_ParentMenuItem != null)
            {
                m_ParentMenuItem.Items.Clear();

                int idx = 0;
                foreach(string strPath in m_fileNames)
                {
                    idx++;
                    // The underscore marks the access key: entries 1 to 9 use their digit, later
                    // ones use letters, so entry 10 gets A and entry 15 gets F.
                    string strNo = "_" + idx.ToString();
                    if (idx > 9)
                        strNo = "_"+(char)(55+idx); // 65 = A // b + 10 (0 - 9 number) = 65 => 55
                    MenuItem menuItem = new MenuItem();
                    menuItem.Header = strNo+" - "+strPath;
                    // Tag carries the path so the shared click handler can tell which entry was
                    // chosen.
                    menuItem.Tag = strPath;
                    menuItem.Click += m_menuItemClick;
                    m_ParentMenuItem.Items.Add(menuItem);
                }
            }
        }
    }
}
