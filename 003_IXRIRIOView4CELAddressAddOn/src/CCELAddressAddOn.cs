/*
 * Plugs the address column into the host as its only list-view column and fills it from an XML
 * file chosen by the current version number. setDatabase must run first, because it stores the
 * module directory and the database and subscribes to version changes. The file is loaded once all
 * add-ons have started and again on each version change. A missing file clears the column, while a
 * loaded one is passed both to the column and to a host search command.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;


namespace IXRIRIO.View4.CELAddressAddOn
{
    public class CCELAddressAddOn : ITV4AddOn
    {
        private CAddressListViewColumn m_addressColumn = new CAddressListViewColumn();
        private String m_strPath;
        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_appRemote;


        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                // Returns a new array on each call, always holding the single column instance that
                // loadFile updates.
                return new IAddOnListViewColumn[] { m_addressColumn };
            }
        }


        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                // No menu items, toolbar items or windows are contributed; these getters return
                // null rather than empty lists.
                return null;
            }
        }


        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return null;
            }
        }


        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                return null;
            }
        }


        public void setDatabase(IBaseDatabase a_database)
        {
            m_strPath = a_database.getAdditionalValue("ModuleDirectory").ToString();
            m_database = a_database;

            m_appRemote = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            // The handler reloads the file on every version change, and one more handler is added
            // each time setDatabase runs.
            m_appRemote.versionChangedEvent += (s, e) => { loadFile(); };
        }


        private void loadFile()
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            // For current version 3 this becomes ModuleDirectory\TreeAddresses_3.xml.
            String strFilePath = System.IO.Path.Combine(m_strPath, "TreeAddresses_" + m_database.versionTable.currentVersionNr + ".xml");

            if (!System.IO.File.Exists(strFilePath))
            {
                // Setting null hides the column and excludes it from export until a version that
                // has a file is loaded.
                m_addressColumn.treeDict = null;
                return;
            }

            dataSet.readXml(strFilePath);
            CTurboDataTable addressTable = dataSet.getTable("_TREE");
            Dictionary<Int32, String> dict = new Dictionary<Int32, String>();
            for (Int32 i = 0; i < addressTable.getRowCount(); i++)
            {
                // IDs are hexadecimal text, so "1A" becomes 26; a repeated ID makes Dictionary.Add
                // throw, and then the new dictionary is not applied.
                dict.Add(Convert.ToInt32(addressTable.getItem("ID", i), 16), addressTable.getItem("Address", i));
            }
            m_addressColumn.treeDict = dict;
            // Passes the same dictionary instance to the host's search command, which happens only
            // when a file was found and read.
            m_appRemote.executeCommand("SearchAddOn.RegisterSearchDict", new object[] { dict });
        }


        public void setOtherSettings(Dictionary<String, String> a_otherSettings)
        {
        }


        public void startAddOn()
        {
            return;
        }


        public void startAddOnsCompleted()
        {
            // The first load happens here, after setDatabase has supplied the path, the database
            // and the remote control.
            loadFile();
            return;
        }
    }
}
