/*
 * Holds the settings of one wizard definition and opens and closes its window. setDatabase must be
 * called before setFile, because setFile registers a remote command through the control fetched
 * from the database and ends with updateLanguage, which reads the database language. setFile turns
 * the XML definition into titles, toolbar name, order and icon, and the title getters resolve
 * "$"-prefixed values through the language resource manager. showWizard opens at most one window
 * at a time and raises showEvent; that window's Closed handler raises closeEvent, which the
 * toolbar button uses to stay in sync. A static dictionary shared by all managers records the
 * lowest order per toolbar name.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;
using System.IO;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using System.Windows.Media;
using IXRIRIO.TWizard.DataModel;
using IXRIRIO.Common;
using System.Threading;
using IXRIRIO.PureBaseTools;
using System.ComponentModel;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TWizard.Editor;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TWizard
{
    public class CTWizardManager : INotifyPropertyChanged
    {
        private string m_strToolBarTitle;
        private string m_strTitle;
        private string m_strToolbarToolTip;

        public string toolBarName { get; private set; }
        public int order { get; private set; }
        public string toolBarTitle
        {
            get
            {
                // A leading "$" marks a resource key: "$Title" is looked up as "Title" in m_rm,
                // while any other text is returned as it stands. The raw strings and m_rm are only
                // set in setFile, so these getters need setFile to have run.
                if (m_strToolBarTitle.StartsWith("$", StringComparison.Ordinal))
                {
                    return m_rm.getString(m_strToolBarTitle.Substring(1));
                }
                return m_strToolBarTitle;
            }
        }
        public string toolBarToolTip
        {
            get
            {
                if (m_strToolbarToolTip.StartsWith("$", StringComparison.Ordinal))
                {
                    return m_rm.getString(m_strToolbarToolTip.Substring(1));
                }
                return m_strToolbarToolTip;
            }
        }
        public string title
        {
            get
            {
                if (m_strTitle.StartsWith("$", StringComparison.Ordinal))
                {
                    return m_rm.getString(m_strTitle.Substring(1));
                }
                return m_strTitle;
            }
        }
        public ImageSource toolBarImageSource { get; private set; }

        private IBaseDatabase m_database;
        private CBaseLanguageResourceManager m_rm;
        /// <summary>
        /// Read both when the wizard opens and when it closes, to decide whether an editor dialog
        /// is opened and closed along with it.
        /// </summary>
        private bool m_bEditor;
        internal void enableEditor(bool a_bEnable)
        {
            m_bEditor = a_bEnable;
        }

        #region communication      
        public event EventHandler showEvent;
        public event EventHandler closeEvent;
        public event EventHandler languageChangedEvent;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
     
        #region init      
        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
            // The remote-control object is taken from the database here because setFile needs it
            // later to register the wizard's command.
            m_applicationRemoveControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
        }
        private void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            updateLanguage();
        }
        private void updateLanguage()
        {
            m_rm.setLanguage(m_database.language);
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("toolBarTitle"));
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("title"));
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("toolBarToolTip"));
                // languageChangedEvent is raised inside the PropertyChanged check, so it fires
                // only when PropertyChanged has at least one subscriber.
                if (languageChangedEvent != null)
                {
                    languageChangedEvent(this, EventArgs.Empty);
                }
            }
        }
        #endregion


        /// <summary>
        /// True only for the manager whose order is the lowest one registered for its toolbar name:
        /// with orders 5 and 3 under one name, the dictionary holds 3 and only the order-3 manager
        /// gets true. It throws if setFile has not registered the name yet.
        /// </summary>
        internal bool newToolBar { get { return m_ToolBarNamesDict[toolBarName] == order; } }
        internal void setFile(string a_strXMLFile, string a_strFamily)
        {
            CTurboDataSet dataset = new CTurboDataSet();
            dataset.readXml(a_strXMLFile);
            m_strXMLFile = a_strXMLFile;
           
            CTWizardDataModel dataModel = new CTWizardDataModel();
            dataModel.loadFromDataset(dataset, a_strFamily);

            CMainTable mainTable = dataModel.mainTable;
            m_rm = dataModel.rm;
            m_strToolBarTitle = mainTable.toolBarTitle.rawValue;
            m_strTitle = mainTable.title.rawValue;
            toolBarName = mainTable.toolBarName;
            // The order text must be a plain integer; anything else makes int.Parse throw a
            // FormatException.
            order = int.Parse(mainTable.order);
            string strIconFile = mainTable.toolBarIcon;
            // The icon file name is resolved relative to the folder that holds the definition XML.
            string wizardDefinitionPathName = Path.GetDirectoryName(a_strXMLFile);              
            toolBarImageSource = CIconManager.getImage(strIconFile, wizardDefinitionPathName);                    
            m_strToolbarToolTip = mainTable.toolTip.rawValue;

            if (!String.IsNullOrEmpty(mainTable.commandName))
            {
                // A command name such as "Setup" is registered as "TWizard.Setup" and runs
                // showWizard, which does nothing while the window is already open.
                m_applicationRemoveControl.registerCommand("TWizard." + mainTable.commandName, new MethodInvoker(showWizard));
            }

            // Keeps the smallest order per name: loading orders 5, then 3, then 7 under one name
            // leaves 3.
            if (!m_ToolBarNamesDict.ContainsKey(toolBarName))
            {
                m_ToolBarNamesDict.Add(toolBarName, order);
            }
            else if (m_ToolBarNamesDict[toolBarName] > order)
            {
                m_ToolBarNamesDict[toolBarName] = order;
            }
           
            updateLanguage();
        }    
             
        /// <summary>
        /// Static, so it is shared by every manager in the process and never cleared.
        /// </summary>
        private static Dictionary<string, int> m_ToolBarNamesDict = new Dictionary<string, int>();

        private string m_strXMLFile;
        private IApplicationRemoteControl m_applicationRemoveControl;
       
        private CTWizardWindow m_wizardDlg;
        private CTWizardEditorDlg m_editorDlg;
        private bool m_bShowing;
    

        private void showInternal()
        {
            string strModuleFullKey = (string)m_database.getAdditionalValue("ModuleFullKey");
            // The family is the part of the module key before the first backslash, for example
            // "Family\Module" gives "Family". The key must contain a backslash, and this runs
            // before the try block, so a failure here is not shown through CHandledExceptionDlg.
            string strFamily = strModuleFullKey.Substring(0, strModuleFullKey.IndexOf('\\'));
            try
            {
                m_wizardDlg = new CTWizardWindow();

                if (m_strTitle.StartsWith("$", StringComparison.Ordinal))
                {
                    m_wizardDlg.Title = m_rm.getString(m_strTitle.Substring(1));
                }
                else
                {
                    m_wizardDlg.Title = m_strTitle;
                }

                m_wizardDlg.setDatabase(m_database, m_strXMLFile);

                if (m_bEditor)
                {                    
                    m_editorDlg = new CTWizardEditorDlg();
                    // The editor is shown before the wizard window and is then handed that window
                    // and the family.
                    m_editorDlg.Show();
                    m_editorDlg.setTWizard(m_wizardDlg, strFamily);
                }
                m_wizardDlg.Show();
                // Set only after Show returns, so a failure anywhere earlier leaves it false and a
                // later showWizard tries again.
                m_bShowing = true;

                if (showEvent != null)
                {
                    showEvent(this, EventArgs.Empty);
                }
                // Each show creates a new window, and this handler is attached to that window only
                // after Show and showEvent have run.
                m_wizardDlg.Closed += new EventHandler(m_wizardDlg_Closed);              
            }
            catch (Exception ex)
            {
                CHandledExceptionDlg.show(ex);
            }
        }

        private void m_wizardDlg_Closed(object sender, EventArgs e)
        {
            if (m_bEditor)
            {
                // allowClose is set to true first, then the editor is closed together with the
                // wizard window.
                m_editorDlg.allowClose = true;
                m_editorDlg.Close();
            }

            if (closeEvent != null) { closeEvent(this, EventArgs.Empty); }
            // Cleared last, after closeEvent, so that showWizard can open a fresh window again.
            m_bShowing = false;
        }

      

        internal void closeWizard()
        {
            // Requires that a window has been created by an earlier show; closing it runs
            // m_wizardDlg_Closed, which raises closeEvent.
            m_wizardDlg.Close();
        }

        internal void showWizard()
        {
            // Guard that keeps a second window from opening while one is showing, whether the
            // request comes from the button or the remote command.
            if (!m_bShowing)
            {
                showInternal();
            }
        }

        #region unused
        private AutoResetEvent m_showEvent = new AutoResetEvent(false);
        #endregion
    }
}
