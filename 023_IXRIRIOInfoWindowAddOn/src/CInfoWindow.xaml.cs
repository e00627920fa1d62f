/*
 * Hosts an info window whose content is built from an XML file in the module directory, named by
 * the "InfoFile" entry of otherSettings. setDatabase connects it to the host: it subscribes to
 * application and database events, loads the file, and registers a show command when the main
 * table names one. loadXMLFile rebuilds the data model, the link and value resolvers and the
 * displayed layout, and it runs again each time the file watcher reports a change. The window
 * properties read m_dataModel, so otherSettings must be set before setDatabase, and those
 * properties need a successful load before they are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4Logic;

using IXRIRIO.Common;
using IXRIRIO.TermResolver;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CommonAddOn.FileWatcher;



namespace IXRIRIO.InfoWindowAddOn
{
    public partial class CInfoWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced together with m_dataModel and m_valueResolver on each load of the file that
        /// gets past validation.
        /// </summary>
        private CLinkResolver m_linkResolver;
        private CInfoWindowDataModel m_dataModel;
        private CBaseValueResolver m_valueResolver;
        IBaseDatabase m_database;

        /// <summary>
        /// Full path of the info file: the module directory combined with the "InfoFile" setting.
        /// It stays null when that setting is absent or empty.
        /// </summary>
        string m_strFilename;
        CFileWatcher m_fileWatcher;

        public CInfoWindow()
        {
            InitializeComponent();
        }

        internal IApplicationRemoteControl applicationRemoteControl { get; private set; }

        /// <summary>
        /// Call order matters: otherSettings must already be assigned, because loadNewDataset reads
        /// it before this method returns. The database must also supply an
        /// "ApplicationRemoteControl" additional value of type IApplicationRemoteControl for the
        /// cast to succeed.
        /// </summary>
        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
            applicationRemoteControl.allChangedEvent += m_applicationRemoteControl_allChangedEvent;
            applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent;

            m_database.languageChangedEvent += m_database_languageChangedEvent;
            applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_isOnlineModeChangedEvent;

            loadNewDataset();

            // The command is registered only when a model was loaded and the command name is
            // non-empty. For example, commandName "Help" registers "InfoWindow.Help", which
            // invokes showWindow.
            if (m_dataModel != null && !String.IsNullOrEmpty(m_dataModel.mainTable.commandName))
                applicationRemoteControl.registerCommand("InfoWindow." + m_dataModel.mainTable.commandName, new MethodInvoker(showWindow));
        }

        private void showWindow()
        {
            // The visibility request is raised inside the delegate passed to beginInvoke, not
            // inline. Nothing is raised when no handler is attached.
            this.beginInvoke(new MethodInvoker(() =>
            {
                if (visiblityRequestedEvent != null)
                    visiblityRequestedEvent(this, EventArgs.Empty);
            }));

        }

        private void loadNewDataset()
        {
            string strFilename;
            // TryGetValue leaves strFilename null when the key is missing. In that case no file is
            // loaded, no watcher is created and m_dataModel stays null.
            otherSettings.TryGetValue("InfoFile", out strFilename);

            if (!String.IsNullOrEmpty(strFilename))
            {
                string strModuleDirectoryPath = (string)m_database.getAdditionalValue("ModuleDirectory");
                m_strFilename = Path.Combine(strModuleDirectoryPath, strFilename);

                loadXMLFile();

                m_fileWatcher = new CFileWatcher(m_strFilename);
                // Each reported change of the file reruns loadXMLFile, which replaces the model
                // and reloads the displayed controls.
                m_fileWatcher.fileChanged += (s, e) => { loadXMLFile(); };
            }
        }

        private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            m_ctrlManagerControl.updateContent();
            var state = applicationRemoteControl.isOnlineMode;
        }

        void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            // The resource manager gets the new language first. The content is then rebuilt, not
            // just updated, so the texts are resolved again. windowTitle is announced as changed
            // because it is parsed through the value resolver.
            m_dataModel.rm.setLanguage(m_database.language);
            m_ctrlManagerControl.rebuildContent();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("windowTitle"));
        }

        void m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent(object sender, EventArgs e)
        {
            m_ctrlManagerControl.updateContent();
        }

        void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            m_ctrlManagerControl.updateContent();
        }

        void loadXMLFile()
        {
            // Any exception from reading, validating or building is shown through
            // CHandledExceptionDlg and not rethrown. A malformed file therefore reports an error
            // instead of escaping from setDatabase or the file watcher callback.
            try
            {
                CTurboDataSet dataset = new CTurboDataSet();

                // read from file.
                dataset.readXml(m_strFilename);

                // create datamodel from data in dataset.
                m_dataModel = new CInfoWindowDataModel();
                m_dataModel.loadFromDataset(dataset);

                m_dataModel.rm.setLanguage(m_database.language);

                // The link resolver is built from this file's _LINKS table. The value resolver
                // combines the language resources with that link resolver for text parsing.
                m_linkResolver = new CLinkResolver(m_database, m_dataModel.linksTable, true);
                m_valueResolver = new CBaseValueResolver(m_dataModel.rm, m_linkResolver);

                // create display controls
                m_ctrlManagerControl.loadFromDataModel(m_dataModel.windowTable, m_valueResolver, m_linkResolver, System.IO.Path.GetDirectoryName(m_strFilename));
            }
            catch (Exception e)
            {
                CHandledExceptionDlg.show(e);
            }
        }

        /// <summary>
        /// Assigned through CInfoWindowAddOn.setOtherSettings and read only by loadNewDataset.
        /// </summary>
        internal Dictionary<string, string> otherSettings { get; set; }

        public Guid guid {
            get { return m_dataModel.mainTable.guid; }
        }
        public TDockSituations defaultDock {
            get { return m_dataModel.mainTable.defaultDock; }
        }
        public TDockSituations allowedDocking {
            get { return m_dataModel.mainTable.allowedDocking; }
        }

        public event EventHandler visiblityRequestedEvent;

        public Guid mergeWithWindow {
            get { return m_dataModel.mainTable.mergeWithWindow; }
        }

        public int order {
            get { return m_dataModel.mainTable.order; }
        }

        public object frameworkElement {
            get { return this; }
        }

        /// <summary>
        /// The raw title from _MAIN is parsed through the value resolver on every read, so it
        /// follows language changes.
        /// </summary>
        public string windowTitle {
            get { return m_valueResolver.parseText(m_dataModel.mainTable.windowTitle, false); }
        }

        public TSize requestedSize {
            // Height and width default to 0 when _MAIN has no requestedheight or requestedwidth
            // row.
            get { return new TSize(m_dataModel.mainTable.requestedWidth, m_dataModel.mainTable.requestedHeight); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
