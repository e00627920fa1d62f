/*
 * Adds a top-level memory pen menu to the host application. CMemoryModuleKTAddOn receives a
 * registry path and the database and then builds one CMainMenuEntry. That entry reads from the
 * local machine registry which device versions support the command pen and logging entries, and it
 * shows or collapses those items for the current version. Clicks on the read, write, status and
 * connection entries each create a new command object around the shared database and language
 * resources. Language changes translate the menu again, version changes recompute visibility, and
 * a change of the device connection state enables or disables every entry through an invoke
 * wrapper.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.MemopenAddOn;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.MemoryModuleKTAddOn
{
    internal class CMainMenuEntry : IAddOnMenuItem
    {
        #region private member variables
        private MenuItem m_ctrlMemopenMainMenuItem             = null;
        private MenuItem m_ctrlMemopenReadMenuItem             = null;
        private MenuItem m_ctrlMemopenWriteMenuItem            = null;
        private MenuItem m_ctrlMemopenChangeStatusMenuItem     = null;
        private MenuItem m_ctrlMemopenCommandPenMenuItem       = null;
        private MenuItem m_ctrlMemopenReadLoggingMenuItem      = null;
        private MenuItem m_ctrlMemopenConnectionMenuItem       = null;

        private Separator     m_ctrlLoggingSeparator               = null;

        /// <summary>
        /// Version numbers read from the registry; updateVisiblityOfMenuItems shows an item only
        /// when the current version is in its list, so empty lists collapse both items.
        /// </summary>
        private List<int> m_nCommandPenVersions = new List<int>();
        private List<int> m_nLoggingVersions    = new List<int>();
        private IBaseDatabase   m_database      = null;

        private CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("MemoryModuleKTAddOnLanguages.xml");

        private IApplicationRemoteControl   m_applicationRemoteControl  = null;
        #endregion
        #region private member functions
        private void readVersionsFromRegistry(string a_strRegistryPath)
        {
            // The key path joins the module's ModuleFullKey and the add-on path; a missing key
            // returns with both lists empty.
            string strPath = "Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + (m_database.getAdditionalValue("ModuleFullKey") as string) + "\\AddOns\\" + a_strRegistryPath;
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strPath);
            if (key == null) return;

            try
            {
                string strPenVersion = key.GetValue("CommandPenVersions") as string;
                if (strPenVersion != null)
                {
                    // Values are comma-separated integers, e.g. 3,5 adds 3 and 5. An empty
                    // segment, as in 3,,5 or after a trailing comma, makes int.Parse throw
                    // FormatException, which escapes the constructor.
                    foreach (string versionString in strPenVersion.Split(','))
                        m_nCommandPenVersions.Add(int.Parse(versionString));
                }

                string strLoggingVersion = key.GetValue("LoggingVersions") as string;
                // A missing LoggingVersions value leaves that list empty; the finally block still
                // closes the key on this return and on a parse exception.
                if (strLoggingVersion == null) return;

                foreach (string versionString in strLoggingVersion.Split(','))
                    m_nLoggingVersions.Add(int.Parse(versionString));
            }
            finally
            {
                key.Close();
            }
        }

        private void updateVisiblityOfMenuItems()
        {
            #region m_ctrlMemopenCommandPenMenuItem
            // E.g. CommandPenVersions 3,5 with current version 5 shows the item, while version 4
            // collapses it.
            if (m_nCommandPenVersions.Contains(m_database.versionTable.currentVersionNr))
                m_ctrlMemopenCommandPenMenuItem.Visibility = Visibility.Visible;
            else
                m_ctrlMemopenCommandPenMenuItem.Visibility = Visibility.Collapsed;
            #endregion
            #region m_ctrlMemopenLoggingMenuItem
            // The logging item and its separator switch together, so no separator is left visible
            // on its own when the item is hidden.
            if (m_nLoggingVersions.Contains(m_database.versionTable.currentVersionNr))
            {
                m_ctrlMemopenReadLoggingMenuItem.Visibility = Visibility.Visible;
                m_ctrlLoggingSeparator.Visibility = Visibility.Visible;
            }
            else
            {
                m_ctrlMemopenReadLoggingMenuItem.Visibility = Visibility.Collapsed;
                m_ctrlLoggingSeparator.Visibility = Visibility.Collapsed;
            }
            #endregion
        }

        /// <summary>
        /// The handler does not touch the menu here; it queues the parameterless overload through
        /// an invoke wrapper bound to the main menu item, and that overload sets IsEnabled.
        /// </summary>
        private void applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            CWPFInvokeWrapper wrapper = new CWPFInvokeWrapper(m_ctrlMemopenMainMenuItem);
            wrapper.beginInvoke(new MethodInvoker(applicationRemoteControl_isDeviceConnectionOpenChangedEvent));
        }
        #region event callbacks
        private void m_ctrlMemopenReadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Exceptions from creating or starting the read command are shown with their stack
            // trace; the other click handlers let exceptions propagate.
            try
            {
                CReadMemoPenCommand command = new CReadMemoPenCommand(m_database, m_rm);
                command.read();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message + exc.StackTrace);
            }
        }

        private void m_ctrlMemopenWriteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CWriteMemoPenCommand command = new CWriteMemoPenCommand(m_database, m_rm);
            command.write();
        }

        private void m_ctrlMemopenChangeStatusMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The status command is given the KT library name held in CMemoPenBaseCommand.LIBRARY.
            CReadWriteStatusMemoPenCommand command = new CReadWriteStatusMemoPenCommand(m_database, m_rm) { library = CMemoPenBaseCommand.LIBRARY };
            command.readWriteStatus();
        }

        private void m_ctrlMemopenCommandPenMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void m_ctrlMemopenReadLoggingMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void m_ctrlMemopenConnectionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // A plain base command is enough here: showConnectionDlg switches the protocol and
            // restores it when the dialog completes.
            CMemoPenBaseCommand command = new CMemoPenBaseCommand(m_database, m_rm);
            command.showConnectionDlg();
        }

        private void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            applyLanguage();
        }
        #endregion
        #endregion
        #region constructors
        public CMainMenuEntry(IBaseDatabase a_database, string a_strRegistryPath)
        {
            m_database = a_database;
            // Versions are read before any menu item exists and are used by
            // updateVisiblityOfMenuItems at the end of the constructor.
            readVersionsFromRegistry(a_strRegistryPath);
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);

            m_ctrlMemopenMainMenuItem = new MenuItem() { Header = "MenuItem.Header", Name = "m_ctrlMemopenMainMenuItem" };
            // Each header string names the item's position in the main item's Items, counting the
            // separators added at positions 2, 5 and 7, so inserting or reordering entries shifts
            // those positions.
            m_ctrlMemopenReadMenuItem = new MenuItem() { Header = "MenuItem.Items[0].Header", Name = "m_ctrlMemopenReadMenuItem" };
            m_ctrlMemopenReadMenuItem.Click += m_ctrlMemopenReadMenuItem_Click;
            m_ctrlMemopenWriteMenuItem = new MenuItem() { Header = "MenuItem.Items[1].Header", Name = "m_ctrlMemopenWriteMenuItem" };
            m_ctrlMemopenWriteMenuItem.Click += m_ctrlMemopenWriteMenuItem_Click;
            m_ctrlMemopenChangeStatusMenuItem = new MenuItem() { Header = "MenuItem.Items[3].Header", Name = "m_ctrlMemopenChangeStatusMenuItem" };
            m_ctrlMemopenChangeStatusMenuItem.Click += m_ctrlMemopenChangeStatusMenuItem_Click;
            m_ctrlMemopenCommandPenMenuItem = new MenuItem() { Header = "MenuItem.Items[4].Header", Name = "m_ctrlMemopenCommandPenMenuItem" };
            m_ctrlMemopenCommandPenMenuItem.Click += m_ctrlMemopenCommandPenMenuItem_Click;
            m_ctrlMemopenReadLoggingMenuItem = new MenuItem() { Header = "MenuItem.Items[6].Header", Name = "m_ctrlMemopenReadLoggingMenuItem" };
            m_ctrlMemopenReadLoggingMenuItem.Click += m_ctrlMemopenReadLoggingMenuItem_Click;
            m_ctrlMemopenConnectionMenuItem = new MenuItem() { Header = "MenuItem.Items[8].Header", Name = "m_ctrlMemopenConnectionMenuItem" };
            m_ctrlMemopenConnectionMenuItem.Click += m_ctrlMemopenConnectionMenuItem_Click;

            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenReadMenuItem);
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenWriteMenuItem);
            m_ctrlMemopenMainMenuItem.Items.Add(new Separator());
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenChangeStatusMenuItem);
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenCommandPenMenuItem);
            m_ctrlLoggingSeparator = new Separator();
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlLoggingSeparator);
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenReadLoggingMenuItem);
            m_ctrlMemopenMainMenuItem.Items.Add(new Separator());
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenConnectionMenuItem);

            // Runs after the whole item tree exists, because translateControl receives the main
            // item together with all its children.
            applyLanguage();


            // Register an event for observation of the application remote controle connection status
            m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
            m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationRemoteControl_isDeviceConnectionOpenChangedEvent);
            m_applicationRemoteControl.versionChangedEvent += new EventHandler(m_applicationRemoteControl_versionChangedEvent);


            // Sets the initial visibility for the current version; after that, versionChangedEvent
            // repeats this.
            updateVisiblityOfMenuItems();
        }

        private void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
        {
            updateVisiblityOfMenuItems();
        }
        #endregion
        #region private member functions
        private void applyLanguage()
        {
            // The language is taken from the database on each call, so the same method serves the
            // constructor and languageChangedEvent.
            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_ctrlMemopenMainMenuItem);
        }
        #region event callbacks
        /// <summary>
        /// Disable some items wenn connection to device is open
        /// </summary>
        private void applicationRemoteControl_isDeviceConnectionOpenChangedEvent()
        {
            // Items includes the separators, which are UIElements as well; every entry is disabled
            // while a device connection is open and enabled again when it closes.
            foreach(UIElement item in m_ctrlMemopenMainMenuItem.Items)
                item.IsEnabled = !m_applicationRemoteControl.isDeviceConnectionOpen;
        }
        #endregion
        #endregion
        #region IAddOnMenuItem interface
        /// <summary>
        /// Fixed values are returned to the host on every call; menuItem hands over the top-level
        /// item built in the constructor.
        /// </summary>
        public string parentMenuItemName
        {
            get
            {
                return "m_ctrlMainMenu";
            }
        }

        public string nextName
        {
            get
            {
                return "m_ctrlOptionMenuItem";
            }
        }

        public int nextOffset
        {
            get
            {
                return 0;
            }
        }

        public int order
        {
            get
            {
                return 2000;
            }
        }

        public object menuItem
        {
            get
            {
                return m_ctrlMemopenMainMenuItem;
            }
        }
        #endregion
    }

    internal class CMemoryModuleKTAddOn : ITV4AddOn
    {
        #region private member variables
        /// <summary>
        /// Null until setDatabase runs, then holds the single menu entry.
        /// </summary>
        private IAddOnMenuItem[] m_menuItems = null;
        #endregion
        #region private member variables
        private IBaseDatabase m_database = null;
        private string m_strRegistryPath;
        #endregion
        #region IAddOnInterface Members
        public void startAddOn()
        {
        }

        /// <summary>
        /// No windows, list view columns or toolbar items: these getters return null, and
        /// addOnMenuItems is the only list provided.
        /// </summary>
        public System.Collections.Generic.IList<IAddOnWindow> addOnWindows
        {
            get { return null; }
        }

        public System.Collections.Generic.IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get { return null; }
        }

        public System.Collections.Generic.IList<IAddOnMenuItem> addOnMenuItems
        {
            get { return m_menuItems; }
        }

        public System.Collections.Generic.IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get { return null; }
        }


        /// <summary>
        /// Uses m_strRegistryPath as it stands, so setRegistryPath has to be called first; a null
        /// path is joined as empty text. Each call builds a new entry, which subscribes to the
        /// database and remote control events again.
        /// </summary>
        public void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_menuItems = new IAddOnMenuItem[1];
            m_menuItems[0] = new CMainMenuEntry(m_database, m_strRegistryPath);
        }

        public void setRegistryPath(string a_strRegistryPath)
        {
            m_strRegistryPath = a_strRegistryPath;
        }


        public void startAddOnsCompleted()
        {
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
        }
        #endregion
    }
}
