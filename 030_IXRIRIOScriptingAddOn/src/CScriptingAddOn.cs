/*
 * Plugs a scripting feature into the host application. It owns the observable list of script
 * descriptors that the menu item, toolbar and configuration dialog all share. When the database is
 * supplied, it reads the list from the current user's registry, and it writes the list back on
 * Dispose. setDatabase must run before the toolbar can execute scripts, because it hands over the
 * database and remote control. It also subscribes to the app-start event, when scripts named by
 * /script: arguments run.
 */
using Microsoft.Win32;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    public class CScriptingAddOn : ITV4AddOn, IDisposable
    {
        private CScriptingMenuItem m_ctrlMenuItem;
        private CScriptToolBarList m_ctrlScriptingToolBar;
        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_db;
        /// <summary>
        /// Observable, so added and removed entries reach bound controls; the same instance goes to
        /// the menu item and the toolbar.
        /// </summary>
        private ObservableCollection<CScriptFileDesc> m_menuScriptNames = new ObservableCollection<CScriptFileDesc>();
        private CSeparatorMenuItem m_ctrlSepMenuItem = new CSeparatorMenuItem();

        public CScriptingAddOn()
        {
            this.m_ctrlMenuItem = new CScriptingMenuItem(this.m_menuScriptNames);
            this.m_ctrlScriptingToolBar = new CScriptToolBarList(this.m_menuScriptNames);
        }

        public IList<IAddOnWindow> addOnWindows
        {
            get { return null; }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            // The separator's order 3000 is lower than the menu item's 3001.
            get { return new IAddOnMenuItem[] { this.m_ctrlSepMenuItem, this.m_ctrlMenuItem}; }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get { return new IAddOnToolBarItem[] { this.m_ctrlScriptingToolBar}; }
        }

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get { return null; }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            this.m_db = a_database;
            // The remote control comes from the database's additional values; the cast throws if
            // it is of another type.
            this.m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            this.m_applicationRemoteControl.appStartedEvent += this.applicationRemoteControl_appStartedEvent;
            this.m_ctrlScriptingToolBar.db = this.m_db;
            this.m_ctrlScriptingToolBar.applicationRemoteControl = this.m_applicationRemoteControl;

            // Load errors are swallowed, so the add-on starts with whatever entries were read
            // before the error.
            try
            {
                loadScriptsFromRegistry();
            }
            catch
            {
            }


        }

        private void loadScriptsFromRegistry()
        {
            var keyAddOns = Registry.CurrentUser.OpenSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + this.m_db.getAdditionalValue("ModuleFullKey") + @"\AddOns\ScriptingAddOn");
            // A missing key means nothing was stored yet, and the list stays empty.
            if (keyAddOns == null) return;

            try
            {
                // The value name is the current database version number as text, for example "5",
                // so each version keeps its own list; a missing value makes the loop throw into
                // setDatabase's catch.
                var arrVal = (string[])keyAddOns.GetValue(this.m_db.versionTable.currentVersionNr.ToString());

                foreach (var strVal in arrVal)
                {
                    m_menuScriptNames.Add(new CScriptFileDesc() { filename = strVal });
                }
            }
            finally
            {
                // Closing in finally releases the handle even when the cast or the loop throws.
                keyAddOns.Close();
            }
        }

        private void saveScriptsToRegistry()
        {
            // CreateSubKey opens the key or creates it if absent.
            var keyAddOns = Registry.CurrentUser.CreateSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + this.m_db.getAdditionalValue("ModuleFullKey") + @"\AddOns\ScriptingAddOn");
            if (keyAddOns == null) return;

            // Copies the paths in list order; three entries give a three-string array, and an
            // empty list writes an empty array.
            var arrVal = new string[m_menuScriptNames.Count];
            for(int i = 0; i < arrVal.Length; ++i)
            {
                arrVal[i] = m_menuScriptNames[i].filename;
            }

            // A string array is stored as a multi-string value, matching the cast in
            // loadScriptsFromRegistry.
            keyAddOns.SetValue(this.m_db.versionTable.currentVersionNr.ToString(), arrVal);
            keyAddOns.Close();
        }

        private void applicationRemoteControl_appStartedEvent(object sender, EventArgs e)
        {
            foreach(var strArg in Environment.GetCommandLineArgs())
            {
                // Lowercasing makes the prefix match case-insensitive, so "/SCRIPT:" also counts;
                // each matching argument runs in order.
                if(strArg.ToLowerInvariant().StartsWith("/script:", StringComparison.Ordinal))
                {
                    // 8 is the length of "/script:"; "/Script:C:\a.py" yields "C:\a.py", in the
                    // path's original case.
                    var strPath = strArg.Substring(8);
                    CPythonScriptExecuter.doWork(this.m_db, this.m_applicationRemoteControl, strPath);
                }
            }
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings) { }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted() { }

        public void Dispose()
        {
            // Edits to the list are written to the registry only here.
            this.saveScriptsToRegistry();
        }
    }
}
