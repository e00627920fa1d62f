/*
 * Hosts a set of trend-viewer tabs, one per trend-viewer directory node directly under the
 * database's current tree root. Each tab pairs a CTabHeaderItem with a CTrendViewerControl, and
 * m_tabHeaderItems is kept at the same index as the tab control's items. Tabs are saved with their
 * graph colors, styles, frozen flags and online settings to a per-version file and loaded back
 * from it, and they are rebuilt whenever the remote control reports a database-driven
 * allChangedEvent. Going online takes one of two paths: registering unfrozen directories with the
 * main application's online mode, or opening a separate device connection and polling those
 * directories on a dispatcher timer at the chosen sampling time. setDatabase must run before most
 * members, since it supplies database and applicationRemoteControl, wires the events and registers
 * the commands.
 */
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Markup;

using IXRIRIO.Common;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SSGUIF;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

using DashStyle = IXRIRIO.SSGUIF.DashStyle;

namespace IXRIRIO.View4.TrendViewerAddOn {
    /// <summary>
    /// Interaction logic for CTrendViewerAddOnWindow
    /// </summary>
    public partial class CTrendViewerAddOnWindow : System.Windows.Controls.UserControl, IAddOnWindow, INotifyPropertyChanged {
        /// <summary>
        /// Static change callback for isOptimizationEnabledProperty; it casts the owner and
        /// forwards to the instance handler.
        /// </summary>
        private static void onIsOptimizationEnabledCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            CTrendViewerAddOnWindow trendViewerAddOnWindow = d as CTrendViewerAddOnWindow;
            trendViewerAddOnWindow.onIsOptimizationEnabledChanged();
        }

        /// <summary>
        /// Only direct children of the root are visited, and only directories of the trend-viewer
        /// type, so each matching node maps to exactly one tab. getTrendViewerControl throws
        /// InvalidOperationException if such a node has no tab yet.
        /// </summary>
        private void onIsOptimizationEnabledChanged() {
            foreach (IBaseTreeNode node in database.currentTreeTable.rootNode.childNodes) {
                if (node.treeItemType == TTreeItemTypes.cDirectory) {
                    ITV4DirectoryTreeNode dirNode = node as ITV4DirectoryTreeNode;
                    if (dirNode.directoryType == CTrendViewerDirectoryType.singelton) {
                        getTrendViewerControl(dirNode).updateOptimizationSetting();
                    }
                }
            }
        }

        //Dependency Properties
        public static readonly DependencyProperty isOptimizationEnabledProperty =
            DependencyProperty.Register("isOptimizationEnabled", typeof(bool), 
                typeof(CTrendViewerAddOnWindow), new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.None, onIsOptimizationEnabledCallback));

		/// <summary>
		/// Minimum gap between two clicks on the same header text block for the second click to
		/// open rename mode: 500 ms.
		/// </summary>
		private static readonly TimeSpan EDIT_CLICK_TIME = new TimeSpan(0, 0, 0, 0, 500);
		/// <summary>
		/// Entry i is the header of m_ctrlMainTabControl.Items[i]; getTabHeaderItem and
		/// getTrendViewerControl depend on both lists keeping the same order.
		/// </summary>
		private List<CTabHeaderItem> m_tabHeaderItems = new List<CTabHeaderItem>();
		/// <summary>
		/// Set by addNewTrendViewer so allChangedEvent can select the new tab when it appears;
		/// cleared in tabItem_Loaded once that tab has loaded.
		/// </summary>
		private ITV4DirectoryTreeNode m_lastCreatedDir = null;
		/// <summary>
		/// Whether the tab created for m_lastCreatedDir opens with its name in edit mode.
		/// </summary>
		private bool m_bEditLastCreatedDirNew = false;
		/// <summary>
		/// Time of the last recorded click on a header text block; DateTime.MinValue means no click
		/// is pending.
		/// </summary>
		private DateTime m_LastClickTime = DateTime.MinValue;
		/// <summary>
		/// Text block that received the click in m_LastClickTime; a click on a different block
		/// resets the pair.
		/// </summary>
		private CEditableTextBlock m_lastClickEditTextBlock = null;
		/// <summary>
		/// Created anew on each successful individual connection and stopped in goOfflineInternal;
		/// each tick calls checkNextIndividualRead.
		/// </summary>
		private DispatcherTimer m_onlineModeTimer = null;
		/// <summary>
		/// True from the start of an individual read until its callback runs on the UI thread, so
		/// checkNextIndividualRead never issues overlapping reads.
		/// </summary>
		private bool m_bOnlineReadWaiting = false;
		/// <summary>
		/// Start time of the last individual read; adding the sampling interval to it gives the
		/// time the next read is due.
		/// </summary>
		private DateTime m_lastOnlineReadTime = DateTime.MinValue;
        /// <summary>
        /// Milliseconds; readIndividualCallback sleeps this long when the read returned less than
        /// this long after it started.
        /// </summary>
        private const int MIN_SAMPLING_TIME = 10; 
        /// <summary>
        /// Directories currently registered with the main application's online mode, kept so that
        /// removeSyncDirectories unregisters exactly these.
        /// </summary>
        private List<IBaseDirectoryTreeNode> m_syncOnlineDirTreeNodes = new List<IBaseDirectoryTreeNode>();
        /// <summary>
        /// Identifies the current individual connection and doubles as the callback tag, so
        /// connectCallback can discard results from an earlier connection. Guid.Empty means no
        /// connection is held.
        /// </summary>
        private Guid m_connectionGuid = Guid.Empty;
        /// <summary>
        /// Tick interval of m_onlineModeTimer: 100 ms.
        /// </summary>
        private static readonly TimeSpan ONLINE_TIMER_TIMESPAN = new TimeSpan(0, 0, 0, 0, 100);
        /// <summary>
        /// The online path actually running, as opposed to the requested onlineModeType; NONE while
        /// offline. checkOnlineModeType compares it with internalOnlineModeType.
        /// </summary>
        private TTrendViewOnlineModeType m_currentOnlineMode = TTrendViewOnlineModeType.NONE;
        /// <summary>
        /// Returned by guid as this add-on window's identity.
        /// </summary>
        private static readonly Guid m_guid = new Guid("ADD2DACC-DEC7-4b6c-998C-34C138BDA980");
		/// <summary>
		/// Cached title served by windowTitle; updateWindowTitle raises PropertyChanged only when
		/// the text changes.
		/// </summary>
		private string m_strWindowTitle = null;
		/// <summary>
		/// Carries the caller's request to start the controls from goOnlineInternal to
		/// startOnlineModeInControls, which in individual mode runs later, inside connectCallback.
		/// </summary>
		private bool m_bStartOnlineInControls = false;
		/// <summary>
		/// Snapshot taken in versionChangingEvent; it is reloaded if the version change is
		/// cancelled and dropped once the change completes.
		/// </summary>
		private CTurboDataSet m_versionChangingBackupDataSet = null;
        /// <summary>
        /// Set while a trend-viewer delete waits in the communication thread;
        /// readIndividualDirectories skips reads during that time.
        /// </summary>
        private bool m_bInDelete = false;

        /// <summary>
        /// Raised from onIsTrendViewerOnlineChangedEvent before the online or offline transition
        /// runs.
        /// </summary>
        public event EventHandler isTrendViewerOnlineChangedEvent;
        
        /// <summary>
        /// Requested online mode, ONLINE_WITH_MAINAPP by default; its callback resets the sampling
        /// time for main-app mode and may restart the running online path.
        /// </summary>
        public static readonly DependencyProperty onlineModeTypeProperty =
            DependencyProperty.Register("onlineModeType", typeof(TTrendViewOnlineModeType), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP, 
                FrameworkPropertyMetadataOptions.None, onlineModeTypeChanged));

        /// <summary>
        /// Sampling for individual mode, INVALID by default; checkNextIndividualRead uses the
        /// enum's numeric value as a number of seconds.
        /// </summary>
        public static readonly DependencyProperty samplingTimeProperty =
            DependencyProperty.Register("samplingTime", typeof(TTrendViewerSamplingTimes), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(TTrendViewerSamplingTimes.INVALID, 
                FrameworkPropertyMetadataOptions.None, samplingTimeChanged));

        /// <summary>
        /// Setting this property is how the window goes online or offline; its callback runs
        /// goOnlineInternal or goOfflineInternal with the controls included.
        /// </summary>
        public static readonly DependencyProperty isTrendViewerOnlineProperty =
            DependencyProperty.Register("isTrendViewerOnline", typeof(bool), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, isTrendViewerOnlineChanged));

        /// <summary>
        /// Set by onlineModeProblemEvent while online and cleared by each go-online or go-offline;
        /// checkOnlineModeType reads it to decide whether controls are restarted.
        /// </summary>
        public static readonly DependencyProperty hasTrendViewerOnlineErrorProperty =
            DependencyProperty.Register("hasTrendViewerOnlineError", typeof(bool), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Mirrors applicationRemoteControl.isDeviceConnectionOpen and is updated on the UI thread.
        /// </summary>
        public static readonly DependencyProperty isSomeoneOnlineProperty =
            DependencyProperty.Register("isSomeoneOnline", typeof(bool), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(false));

        //Properties
        public CWPFLanguageResourceManager rm { get; internal set; }

        /// <summary>
        /// Assigned in setDatabase; almost every method reads it, so it must be set before they
        /// run.
        /// </summary>
        internal IBaseDatabase database { get; private set; }

        /// <summary>
        /// Taken from the database's "ApplicationRemoteControl" additional value in setDatabase.
        /// </summary>
        internal IApplicationRemoteControl applicationRemoteControl { get; private set; }

        /// <summary>
        /// setDefaults may replace this with a value from otherSettings.
        /// </summary>
        internal TDrawPointStyles defaultDrawPointStyle { get; private set; } = TDrawPointStyles.DRAW_WITH_DRAW_POINTS;

        public bool isOptimizationEnabled {
            get { return (bool)GetValue(isOptimizationEnabledProperty); }
            set { SetValue(isOptimizationEnabledProperty, value); }
        }

        public bool isSomeoneOnline {
            get { return (bool)GetValue(isSomeoneOnlineProperty); }
            set { SetValue(isSomeoneOnlineProperty, value); }
        }

        /// <summary>
        /// Change callback for samplingTimeProperty; it forwards to onSamplingTimeChanged.
        /// </summary>
        private static void samplingTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            CTrendViewerAddOnWindow trendViewerAddOnWindow = d as CTrendViewerAddOnWindow;
            trendViewerAddOnWindow.onSamplingTimeChanged();
        }

        /// <summary>
        /// Change callback for onlineModeTypeProperty; it forwards to onOnlineModeTypeChanged.
        /// </summary>
        private static void onlineModeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            CTrendViewerAddOnWindow trendViewerAddOnWindow = d as CTrendViewerAddOnWindow;
            trendViewerAddOnWindow.onOnlineModeTypeChanged();
        }

        public bool hasTrendViewerOnlineError {
            get { return (bool)GetValue(hasTrendViewerOnlineErrorProperty); }
            set { SetValue(hasTrendViewerOnlineErrorProperty, value); }
        }

        /// <summary>
        /// Change callback for isTrendViewerOnlineProperty; it forwards to
        /// onIsTrendViewerOnlineChangedEvent.
        /// </summary>
        private static void isTrendViewerOnlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            CTrendViewerAddOnWindow trendViewerAddOnWindow = d as CTrendViewerAddOnWindow;
            trendViewerAddOnWindow.onIsTrendViewerOnlineChangedEvent();
        }

        public bool isTrendViewerOnline {
            get { return (bool)GetValue(isTrendViewerOnlineProperty); }
            set { SetValue(isTrendViewerOnlineProperty, value); }
        }

        public TTrendViewOnlineModeType onlineModeType {
            get { return (TTrendViewOnlineModeType)GetValue(onlineModeTypeProperty); }
            set { SetValue(onlineModeTypeProperty, value); }
        }

        public TTrendViewerSamplingTimes samplingTime {
            get { return (TTrendViewerSamplingTimes)GetValue(samplingTimeProperty); }
            set { SetValue(samplingTimeProperty, value); }
        }

        /// <summary>
        /// Builds the title from the base string, adding the main-app label when online in that
        /// mode, or the individual label and the sampling label when online individually. Example:
        /// online, individual, EVERY_10_SEC gives base + " (" + individual label + ", " + sampling
        /// label + " " + 10-second label + ")". Offline, only the base string is used.
        /// </summary>
        private void updateWindowTitle() {
            string strWindowTitle = rm.getString("strTrendViewerWindowTitle");
            if (isTrendViewerOnline) {
                if (onlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE) {
                    strWindowTitle = strWindowTitle + " (" + rm.getString("strIndividualOnline") + ", " + rm.getString("strSamplingTime") +
                        " ";
                    // Each supported sampling value maps to one language string; the value is read
                    // from the dependency property at call time.
                    switch (samplingTime) {
                        case TTrendViewerSamplingTimes.MAX:
                            strWindowTitle += rm.getString("strMax");
                            break;

                        case TTrendViewerSamplingTimes.EVERY_5_SEC:
                            strWindowTitle += rm.getString("str5Sec");
                            break;

                        case TTrendViewerSamplingTimes.EVERY_10_SEC:
                            strWindowTitle += rm.getString("str10Sec");
                            break;

                        case TTrendViewerSamplingTimes.EVERY_30_SEC:
                            strWindowTitle += rm.getString("str30Sec");
                            break;

                        case TTrendViewerSamplingTimes.EVERY_1_MIN:
                            strWindowTitle += rm.getString("str1Min");
                            break;

                        case TTrendViewerSamplingTimes.EVERY_5_MIN:
                            strWindowTitle += rm.getString("str5Min");
                            break;

                        // INVALID and any other unlisted value land here, so the title can't be
                        // built while online individually with such a sampling time.
                        default:
                            throw new Exception("Unknown Sampling time:" + samplingTime.ToString());
                    }

                    strWindowTitle += ")";
                }
                else {
                    strWindowTitle = strWindowTitle + " (" + rm.getString("strOnlineWithMainApp") + ")";
                }
            }

            // The comparison keeps bindings from refreshing when the text is unchanged, for
            // example when only online error state changed.
            if (m_strWindowTitle != strWindowTitle) {
                m_strWindowTitle = strWindowTitle;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("windowTitle"));
            }
        }

        //IAddOnWindow
        public Guid guid {
            get { return m_guid; }
        }
        /// <summary>
        /// Opens docked at the bottom; allowedDocking adds only the maximized state.
        /// </summary>
        public TDockSituations defaultDock {
            get { return TDockSituations.dockBottom; }
        }
        public TDockSituations allowedDocking {
            get { return TDockSituations.dockBottom | TDockSituations.dockMaximized;}
        }
        public Guid mergeWithWindow {
            get { return new Guid("7F15F2EE-D2A6-47f9-A65E-11C3E4139314");}
        }
        /// <summary>
        /// Fixed ordering value reported to the host: 2000.
        /// </summary>
        public int order {
            get { return 2000; }
        }

        public object frameworkElement {
            get { return this; }
        }
        public string windowTitle {
            get { return m_strWindowTitle; }
        }
        /// <summary>
        /// Initial size asked of the host: 800 by 330.
        /// </summary>
        public TSize requestedSize {
            get { return new TSize(800, 330); }
        }

        public event EventHandler visiblityRequestedEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        //Constructor
        public CTrendViewerAddOnWindow() {
            //default resource manager
            rm = new CWPFLanguageResourceManager("TrendViewerAddOnLanguages.xml");

            // Creates the XAML-declared controls, including m_ctrlMainTabControl, which
            // updateLanguage and the tab handling need later.
            InitializeComponent();

            // isTrendViewerOnline is still false here, so only rm is read and the title is the
            // plain base string; applicationRemoteControl is not touched.
            updateWindowTitle();
        }

        /// <summary>
        /// Writes the trend-viewer part of the virtual tree, strips log tabs from it, then adds the
        /// graph, tab and online settings tables. tabHeaderIndex counts only the tabs kept, so
        /// loadTrendViewer can use it directly as a position in the tab control once those
        /// directories are reloaded.
        /// </summary>
        private void saveTrendViewer(CTurboDataSet a_ds) {
            applicationRemoteControl.saveVirtualTreeToDataset(a_ds, CTrendViewerDirectoryType.singelton);

            // Must run after the tree is written, because it deletes rows from the "_VirtualTree"
            // table; it drops exactly the tabs that the check below skips.
            removeDummyGraphs(a_ds);

            CTurboDataTable graphSettingsDataTable = new CTurboDataTable("_GRAPH_SETTINGS");
            CTurboDataTable tabItemSettingsDataTable = new CTurboDataTable("_TAB_ITEM_SETTINGS");

            graphSettingsDataTable.addColumn("TabHeaderIndex");
            graphSettingsDataTable.addColumn("Index");
            graphSettingsDataTable.addColumn("LineColor");
            graphSettingsDataTable.addColumn("PointColor");
            graphSettingsDataTable.addColumn("DashStyle");
            graphSettingsDataTable.addColumn("DrawPointStyle");

            tabItemSettingsDataTable.addColumn("TabHeaderIndex");
            tabItemSettingsDataTable.addColumn("isForzen");

            int tabHeaderIndex = 0;
            foreach (IBaseTreeNode trendViewerDirTreeNode in database.currentTreeTable.rootNode.childNodes) {
                if (trendViewerDirTreeNode.treeItemType == TTreeItemTypes.cDirectory) {
                    ITV4DirectoryTreeNode trendViewerTV4DirTreeNode = trendViewerDirTreeNode as ITV4DirectoryTreeNode;
                    if (trendViewerTV4DirTreeNode.directoryType == CTrendViewerDirectoryType.singelton) {
                        CTabHeaderItem tabHeaderItem = getTabHeaderItem(trendViewerTV4DirTreeNode);

                        // Skips the same frozen, unchangeable tabs that removeDummyGraphs removed.
                        // Example: tabs A (live), B (loaded log) and C (live) are saved with
                        // indices 0 and 1, and C's graphs carry TabHeaderIndex 1.
                        if((!tabHeaderItem.isFrozen)||(tabHeaderItem.isFreezableChangeable)) {
                            CTrendViewerControl trendViewerControl = getTrendViewerControl(trendViewerTV4DirTreeNode);
                            tabItemSettingsDataTable.addRow(new string[] {
                                tabHeaderIndex.ToString(),
                                tabHeaderItem.isFrozen.ToString()
                            });

                            // Position of the graph among the directory's children;
                            // loadTrendViewer finds the graph by that same position.
                            int index = 0;
                            foreach(IBaseTreeNode trendViewerChildTreeNode in trendViewerTV4DirTreeNode.childNodes) {
                                CTrendViewerGraphProperties graphProperties = trendViewerControl.getGraphSettings(trendViewerChildTreeNode);
                                // The line color is read from a SolidColorBrush foreground, which
                                // holds the single color stored here.
                                Color graphColor = (graphProperties.foreground as SolidColorBrush).Color;
                                graphSettingsDataTable.addRow(new string[] {
                                    tabHeaderIndex.ToString(),
                                    index.ToString(),
                                    CColorHelper.getStringFromColor(graphColor),
                                    CColorHelper.getStringFromColor(graphProperties.drawPointColor),
                                    graphProperties.dashStyle.ToString(),
                                    graphProperties.drawPointStyle.ToString()
                                });

                                index++;
                            }

                            tabHeaderIndex++;
                        }
                    }
                }
            }

            // The tables are added only after all directories are walked, so both hold every kept
            // tab.
            a_ds.addTable(graphSettingsDataTable);
            a_ds.addTable(tabItemSettingsDataTable);

            // Holds a single row; the enum and bool values are written with ToString so
            // loadTrendViewer can restore them with Enum.Parse and bool.Parse.
            CTurboDataTable onlineSettingsDataTable = new CTurboDataTable("_ONLINE_SETTINGS");
            onlineSettingsDataTable.addColumn("onlineModeType");
            onlineSettingsDataTable.addColumn("samplingTime");
            onlineSettingsDataTable.addColumn("isOptimizationEnabled");
            onlineSettingsDataTable.addRow(new string[] { onlineModeType.ToString(), samplingTime.ToString(), isOptimizationEnabled.ToString() });

            a_ds.addTable(onlineSettingsDataTable);
        }

        /// <summary>
        /// Looks up each "_VirtualTree" row's ID in the live node dictionary to find its node.
        /// After a deletion the rows below move up one place, so row-- makes the loop re-check the
        /// same index; e.g. deleting row 2 of 5 moves the old row 3 into row 2.
        /// </summary>
        private void removeDummyGraphs(CTurboDataSet a_ds) {
            CTurboDataTable treeTable = a_ds.getTable("_VirtualTree");
            for (int row = 0; row < treeTable.rowCount; row++) {
                int id = int.Parse(treeTable.getItem("ID", row));

                IBaseTreeNode node = database.currentTreeTable.nodeDictionary[id];
                if (node.treeItemType == TTreeItemTypes.cDirectory) {
                    CTabHeaderItem tabHeaderItem = getTabHeaderItem(node as ITV4DirectoryTreeNode);

                    if (!tabHeaderItem.isFreezableChangeable && tabHeaderItem.isFrozen) {
                        // The folder's row holds its name too, so deleting the row drops the
                        // folder; a log tab has no parameter rows.
                        treeTable.deleteRow(row);

                        row--;
                    }
                }
            }
        }

        private string getUserFolderPath() {
            // Folder where the user's own trend-viewer file is saved and first looked for.
            return applicationRemoteControl.localModuleFilesPath;
        }
        internal string getDefaultFileName() {
            // Ties the file to module and version; e.g. module "M" at version 3 gives
            // "M_v3_trend.tv4TrendViewer".
            return database.moduleName + "_v" + database.versionTable.currentVersionNr + "_trend.tv4TrendViewer";
        }

        /// <summary>
        /// Prefers the user's own file when a_bLoadOwnFile is true and that file exists; otherwise
        /// it falls back to the file of the same name in the module directory. If neither exists,
        /// no settings are loaded, but events are still fired and the first tab is selected.
        /// </summary>
        internal void loadDefaultTrendViewerForCurrentVersion(bool a_bLoadOwnFile) {
            string strDefaultTrendViewFile = "";
            if (a_bLoadOwnFile) {
                strDefaultTrendViewFile = Path.Combine(getUserFolderPath(), getDefaultFileName());
            }

            if (!File.Exists(strDefaultTrendViewFile)) {
                //load default from modul directory
                strDefaultTrendViewFile = Path.Combine((database.getAdditionalValue("ModuleDirectory") as string), getDefaultFileName());
            }

            // Read and load errors are shown through the MessageBoxProvider instead of being
            // thrown, so setDatabase and the version events keep running.
            if (File.Exists(strDefaultTrendViewFile)) {
                try {
                    CTurboDataSet ds = new CTurboDataSet();
                    ds.readXml(strDefaultTrendViewFile, false);

                    loadTrendViewer(ds);
                }
                catch (Exception ex) {
                    (database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(ex);
                }
            }

            // Runs whether or not a file was found or loaded, followed by selecting position 0 of
            // the tab control.
            applicationRemoteControl.fireEvents();
            m_ctrlMainTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Restores the tree first and fires events with true before reading the settings tables.
        /// Those tables address tabs by position in m_ctrlMainTabControl.Items, so the tabs for the
        /// loaded directories must exist by then.
        /// </summary>
        private void loadTrendViewer(CTurboDataSet a_ds) {
            applicationRemoteControl.loadVirtualTreeFromDataset(a_ds, CTrendViewerDirectoryType.singelton);

            applicationRemoteControl.fireEvents(true);

            CTurboDataTable tabItemSettingsDataTable = a_ds.getTable("_TAB_ITEM_SETTINGS");
            for (int tabItemRow = 0; tabItemRow < tabItemSettingsDataTable.rowCount; tabItemRow++) {
                int tabHeaderIndex = int.Parse(tabItemSettingsDataTable.getItem("TabHeaderIndex", tabItemRow));
                // The column name "isForzen" must match the one saveTrendViewer writes.
                bool isFrozen = bool.Parse(tabItemSettingsDataTable.getItem("isForzen", tabItemRow));
                (((TabItem)m_ctrlMainTabControl.Items[tabHeaderIndex]).Header as CTabHeaderItem).isFrozen = isFrozen;
            }

            CTurboDataTable graphSettingsDataTable = a_ds.getTable("_GRAPH_SETTINGS");
            for (int graphSettingsRow = 0; graphSettingsRow < graphSettingsDataTable.rowCount; graphSettingsRow++) {
                int tabHeaderIndex = int.Parse(graphSettingsDataTable.getItem("TabHeaderIndex", graphSettingsRow));

                CTabHeaderItem tabHeaderItem = (((TabItem)m_ctrlMainTabControl.Items[tabHeaderIndex]).Header as CTabHeaderItem);
                CTrendViewerControl trendViewerControl = getTrendViewerControl(tabHeaderItem.treeNode);

                int index = int.Parse(graphSettingsDataTable.getItem("Index", graphSettingsRow));
                // Rows whose index is past the directory's current children are ignored; e.g.
                // index 5 on a directory with 3 children changes nothing.
                if (index < tabHeaderItem.treeNode.childNodes.Count) {
                    CTrendViewerGraphProperties properties = trendViewerControl.getGraphSettings(tabHeaderItem.treeNode.childNodes[index]);
                    string colorString = graphSettingsDataTable.getItem("LineColor", graphSettingsRow);
                    // The stored string is read as two leading characters followed by four hex
                    // pairs for alpha, red, green and blue. For example, if characters 2 to 9 are
                    // "FF0080C0", the result is A 255, R 0, G 128, B 192.
                    Color lineColor = Color.FromArgb(Convert.ToByte(colorString.Substring(2, 2), 16),
                                                     Convert.ToByte(colorString.Substring(4, 2), 16),
                                                     Convert.ToByte(colorString.Substring(6, 2), 16),
                                                     Convert.ToByte(colorString.Substring(8, 2), 16));

                    string colorString2 = graphSettingsDataTable.getItem("PointColor", graphSettingsRow);
                    Color pointColor = Color.FromArgb(Convert.ToByte(colorString2.Substring(2, 2), 16),
                                                      Convert.ToByte(colorString2.Substring(4, 2), 16),
                                                      Convert.ToByte(colorString2.Substring(6, 2), 16),
                                                      Convert.ToByte(colorString2.Substring(8, 2), 16));

                    properties.foreground = new SolidColorBrush(lineColor);
                    properties.drawPointColor = pointColor;
                    properties.drawPointStyle = (TDrawPointStyles)Enum.Parse(typeof(TDrawPointStyles), graphSettingsDataTable.getItem("DrawPointStyle", graphSettingsRow));
                    properties.dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), graphSettingsDataTable.getItem("DashStyle", graphSettingsRow));

                    // Called after each graph's properties change, so the control's list shows the
                    // restored colors and styles.
                    trendViewerControl.rebuildList();
                }
            }

            CTurboDataTable onlineSettingsDataTable = a_ds.getTable("_ONLINE_SETTINGS");
            // Only row 0 is read. Assigning onlineModeType and samplingTime raises their change
            // callbacks whenever the value actually differs.
            onlineModeType = (TTrendViewOnlineModeType)Enum.Parse(typeof(TTrendViewOnlineModeType), onlineSettingsDataTable.getItem("onlineModeType", 0));
            samplingTime = (TTrendViewerSamplingTimes)Enum.Parse(typeof(TTrendViewerSamplingTimes), onlineSettingsDataTable.getItem("samplingTime", 0));
            // Files without this column keep the current optimization setting.
            if (onlineSettingsDataTable.containsColumn("isOptimizationEnabled")) {
                isOptimizationEnabled = bool.Parse(onlineSettingsDataTable.getItem("isOptimizationEnabled", 0));
            }

            // Called explicitly because assigning a dependency property the value it already holds
            // raises no callback, yet the online state and title must still follow the loaded
            // settings.
            onOnlineModeTypeChanged();
        }

        /// <summary>
        /// Removes every trend-viewer directory under the root. The i-- means each delete is
        /// expected to remove the node from childNodes, so the next child moves into slot i.
        /// </summary>
        internal void deleteTrendViewerTree() {
            for (int i = 0; i < database.currentTreeTable.rootNode.childNodes.Count; i++) {
                IBaseTreeNode node = database.currentTreeTable.rootNode.childNodes[i];
                if ((node.treeItemType == TTreeItemTypes.cDirectory)
                    && ((node as ITV4DirectoryTreeNode).directoryType == CTrendViewerDirectoryType.singelton)) {
                    applicationRemoteControl.deleteVirtualTreeNode(node);
                    i--;
                }
            }
        }

		/// <summary>
		/// A new sampling time can change the effective mode, for example into or out of MAX, so
		/// the online path may be restarted before the title is rebuilt.
		/// </summary>
		private void onSamplingTimeChanged() {
            checkOnlineModeType();
			updateWindowTitle();
		}

		/// <summary>
		/// Main-app mode has no sampling time, so it is reset to INVALID; that assignment re-enters
		/// onSamplingTimeChanged through its callback when the value changes. If the effective mode
		/// is main-app and the main application is online, the viewer is brought online as well.
		/// </summary>
		private void onOnlineModeTypeChanged() {
            if (onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP){
                samplingTime = TTrendViewerSamplingTimes.INVALID;
            }

            checkOnlineModeType();

            if (internalOnlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) {
                if (applicationRemoteControl.isOnlineMode) {
                    isTrendViewerOnline = true;
                }
            }

            updateWindowTitle();
        }
        
		/// <summary>
		/// Effective mode: individual mode with MAX sampling, while the viewer and the main
		/// application are both online, counts as main-app mode, so goOnlineInternal takes the
		/// registration path instead of connecting. Example: individual, MAX, main app online gives
		/// ONLINE_WITH_MAINAPP; the same with EVERY_5_SEC gives INDIVIDUAL_ONLINE_MODE.
		/// </summary>
		internal TTrendViewOnlineModeType internalOnlineModeType {
			get { 
                if((isTrendViewerOnline)&&(onlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
                    &&(applicationRemoteControl.isOnlineMode)&&(samplingTime == TTrendViewerSamplingTimes.MAX)) {
                    return TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP;
                }

                return onlineModeType; 
            }
		}

        /// <summary>
        /// Listeners are notified first, then the controls are started or stopped along with the
        /// connection or registrations, and the title is refreshed last.
        /// </summary>
        protected virtual void onIsTrendViewerOnlineChangedEvent() {
			if(isTrendViewerOnlineChangedEvent != null)
				isTrendViewerOnlineChangedEvent(this, EventArgs.Empty);

            if (isTrendViewerOnline) {
				goOnlineInternal(true);
            }
            else {
				goOfflineInternal(true);
            }

			updateWindowTitle();
        }

        /// <summary>
        /// Clears the error and waiting flags before either path. In individual mode the controls
        /// start only once connectCallback reports success; in main-app mode they start immediately
        /// and the unfrozen directories are registered.
        /// </summary>
        private void goOnlineInternal(bool a_bStartOnlineOnControls) {
            m_bStartOnlineInControls = a_bStartOnlineOnControls;
			hasTrendViewerOnlineError = false;
			m_bOnlineReadWaiting = false;
            if (internalOnlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE) {
                m_currentOnlineMode = internalOnlineModeType;
                m_connectionGuid = Guid.NewGuid();
                // The same fresh GUID is passed as the connection id and as the tag that
                // connectCallback checks.
                applicationRemoteControl.beginConnectToDevice(m_connectionGuid, connectCallback, true, true, m_connectionGuid);
            }
            else {
                m_currentOnlineMode = internalOnlineModeType;
                startOnlineModeInControls();
                updateSyncOnlineDirectories();
            }
        }

        /// <summary>
        /// Acts only when a start was requested: unfrozen tabs begin online display and frozen tabs
        /// are only marked locked and online. The flag is cleared at the end in every case, so a
        /// second call does nothing until goOnlineInternal sets it again.
        /// </summary>
        private void startOnlineModeInControls() {
            if (m_bStartOnlineInControls) {
                foreach (IBaseTreeNode node in database.currentTreeTable.rootNode.childNodes) {
                    if (node.treeItemType == TTreeItemTypes.cDirectory) {
                        if ((node as ITV4DirectoryTreeNode).directoryType == CTrendViewerDirectoryType.singelton) {
                            CTrendViewerControl trendViewerControl = getTrendViewerControl(node as ITV4DirectoryTreeNode);
                            if (!getTabHeaderItem(node as ITV4DirectoryTreeNode).isFrozen) {
                                trendViewerControl.startOnline();
                                trendViewerControl.isLockedAndOnline = false;
                            }
                            else {
                                trendViewerControl.isLockedAndOnline = true;
                            }
                        }
                    }
                }
            }

            m_bStartOnlineInControls = false;
        }

        /// <summary>
        /// Only unfrozen tabs were started, so only they are stopped, while the locked-and-online
        /// mark is cleared on every trend-viewer tab.
        /// </summary>
        private void stopOnlineModeInControls() {
            foreach (IBaseTreeNode node in database.currentTreeTable.rootNode.childNodes) {
                if (node.treeItemType == TTreeItemTypes.cDirectory) {
                    if ((node as ITV4DirectoryTreeNode).directoryType == CTrendViewerDirectoryType.singelton) {
                        CTrendViewerControl trendViewerControl = getTrendViewerControl(node as ITV4DirectoryTreeNode);
                        if (!getTabHeaderItem(node as ITV4DirectoryTreeNode).isFrozen) {
                            trendViewerControl.stopOnline();
                        }
                        trendViewerControl.isLockedAndOnline = false;
                    }
                }
            }
        }

        /// <summary>
        /// When online and the effective mode differs from the running one, the old path is torn
        /// down and the new one brought up. The error flag is read first because goOfflineInternal
        /// clears it; controls are left running and restarted only if an error had been flagged.
        /// Example: individual MAX while the main app goes online switches from a device connection
        /// to registrations.
        /// </summary>
        private void checkOnlineModeType() {
            if (isTrendViewerOnline && (internalOnlineModeType != m_currentOnlineMode)) {
                bool onError = hasTrendViewerOnlineError;
                goOfflineInternal(false);
                goOnlineInternal(onError);
            }
        }

        /// <summary>
        /// Removing everything before adding makes the registered set equal the unfrozen
        /// directories at this moment, so freezing and unfreezing tabs are both reflected.
        /// </summary>
        private void updateSyncOnlineDirectories() {
            removeSyncDirectories();
            addSyncDirectories();
        }

        /// <summary>
        /// Each unfrozen trend-viewer directory is both recorded and registered, so
        /// removeSyncDirectories can undo exactly these registrations.
        /// </summary>
        private void addSyncDirectories() {
            foreach (IBaseTreeNode node in database.currentTreeTable.rootNode.childNodes) {
                if (node.treeItemType == TTreeItemTypes.cDirectory) {
                    ITV4DirectoryTreeNode dirNode = node as ITV4DirectoryTreeNode;
                    if (dirNode.directoryType == CTrendViewerDirectoryType.singelton) {
                        if (!getTabHeaderItem(dirNode).isFrozen) {
                            m_syncOnlineDirTreeNodes.Add(dirNode);
                            applicationRemoteControl.addDirectoryToOnlineMode(dirNode);
                        }
                    }
                }
            }
        }

        private void removeSyncDirectories() {
            // Iterates the recorded list, not the tree, so directories deleted from the tree since
            // registration are still unregistered.
            foreach (ITV4DirectoryTreeNode dirTreeNode in m_syncOnlineDirTreeNodes) {
                applicationRemoteControl.removeDirectoryFromOnlineMode(dirTreeNode);
            }

            m_syncOnlineDirTreeNodes.Clear();
        }

        /// <summary>
        /// Runs its work on the UI thread through CWPFInvokeWrapper. Results whose tag is not the
        /// current connection GUID are dropped, which covers callbacks arriving after going
        /// offline, when the GUID is Guid.Empty. A failed connection sets isTrendViewerOnline to
        /// false, whose callback takes the viewer offline.
        /// </summary>
        private void connectCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag) { 
            MethodInvoker methodInvoker = delegate {
				if (!(a_tag is Guid) || ((Guid)a_tag != m_connectionGuid)) return;
				// A version-converted result ends here without starting controls or the timer.
				if (a_bVersionConverted) return;

                if (a_result != TV4Interfaces.AsyncCommResult.OK) {
                    isTrendViewerOnline = false;
                    return;
                }

                startOnlineModeInControls();
                // A new timer is created on each successful connection; goOfflineInternal stops
                // the one it replaces.
                m_onlineModeTimer = new DispatcherTimer(
                            ONLINE_TIMER_TIMESPAN,
                            DispatcherPriority.Normal,
                            new EventHandler(onlineTimerCallback),
                            this.Dispatcher);
                m_onlineModeTimer.Start();
            };

            CWPFInvokeWrapper invokeWrapper = new CWPFInvokeWrapper(this);
            invokeWrapper.invoke(methodInvoker);
        }

        /// <summary>
        /// The tick only checks whether a read is due; the actual timing comes from samplingTime
        /// and m_lastOnlineReadTime.
        /// </summary>
        private void onlineTimerCallback(object sender, EventArgs args) {
            checkNextIndividualRead();
        }

        /// <summary>
        /// Collects the unfrozen trend-viewer directories and reads them in one request. If they
        /// hold no children nothing is read and m_lastOnlineReadTime stays unchanged, so the next
        /// timer tick checks again right away.
        /// </summary>
        private void readIndividualDirectories () {
            if (!isTrendViewerOnline) return;
            if (m_bInDelete) return;

			List<IBaseTreeNode> dirTreeNodes = new List<IBaseTreeNode>();
			int nOnlineChildCount = 0;
			foreach (IBaseTreeNode node in database.currentTreeTable.rootNode.childNodes) {                
                 if (node.treeItemType == TTreeItemTypes.cDirectory) {
                    ITV4DirectoryTreeNode dirNode = node as ITV4DirectoryTreeNode;
                    if (dirNode.directoryType == CTrendViewerDirectoryType.singelton) {
                        if (!getTabHeaderItem(dirNode).isFrozen) {
                            dirTreeNodes.Add(dirNode);
							nOnlineChildCount += dirNode.childNodes.Count;
                        }
                    }
                }
            }

			if (nOnlineChildCount == 0) return;

			// The start time and waiting flag are set before the request is issued, so they are
			// already in place when the callback arrives.
			m_lastOnlineReadTime = DateTime.Now;
            m_bOnlineReadWaiting = true;
			applicationRemoteControl.beginReadTreeNodes(dirTreeNodes, true, false, false, true, GUIModeHandling.Normal, readIndividualCallback);
        }

        /// <summary>
        /// May run off the UI thread; a read that came back within 10 ms of its start is held up 10
        /// ms on the calling thread. OK and UpToDate continue polling, and any other result takes
        /// the viewer offline.
        /// </summary>
        private void readIndividualCallback(AsyncCommResult a_result, bool a_bVersionConverted, object tag) {
            if ((DateTime.Now - m_lastOnlineReadTime).TotalMilliseconds < MIN_SAMPLING_TIME) {
                System.Threading.Thread.Sleep(MIN_SAMPLING_TIME);
            }
            MethodInvoker methodInvoker  = delegate() {
                m_bOnlineReadWaiting = false;
                if ((a_result == AsyncCommResult.OK) || (a_result == AsyncCommResult.UpToDate)) {
                    checkNextIndividualRead();
                }
                else {
                    isTrendViewerOnline = false;
                }
            };

            CWPFInvokeWrapper invokeWrapper = new CWPFInvokeWrapper(this);
            // Runs the delegate directly when already on the UI thread instead of going through
            // the wrapper.
            if (invokeWrapper.isInvokeRequired) {
                invokeWrapper.invoke(methodInvoker);
            }
            else {
                methodInvoker();
            }
        }

        /// <summary>
        /// Polls only in individual mode. The next read is due when the enum's numeric value, taken
        /// as seconds, has passed since the last read began; a value of 10 gives reads about 10 s
        /// apart. The mode check on every tick lets a switch such as going to MAX while the main
        /// app is online take effect.
        /// </summary>
        private void checkNextIndividualRead() {
            if (m_currentOnlineMode != TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE) return;

			TimeSpan submittingTime = new TimeSpan((long)samplingTime * TimeSpan.TicksPerSecond);
			if (!m_bOnlineReadWaiting && (DateTime.Now > m_lastOnlineReadTime + submittingTime)) {
				readIndividualDirectories();
			}
            checkOnlineModeType();
        }

        /// <summary>
        /// In individual mode it stops the timer, begins the disconnect and clears the GUID so late
        /// connect callbacks are discarded; otherwise it removes the main-app registrations.
        /// Setting the mode to NONE makes the next checkOnlineModeType see a mismatch while online.
        /// </summary>
        private void goOfflineInternal(bool a_bStopOnlineInControls) {
			hasTrendViewerOnlineError = false;
			if (m_currentOnlineMode == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE) {
				if (m_onlineModeTimer != null) m_onlineModeTimer.Stop();
				applicationRemoteControl.beginDisconnectFromDevice(m_connectionGuid, null, true, null);
				m_connectionGuid = Guid.Empty;
			}
			else {
				removeSyncDirectories();
			}
			m_currentOnlineMode = TTrendViewOnlineModeType.NONE;

			if (a_bStopOnlineInControls)
				stopOnlineModeInControls();
        }

		/// <summary>
		/// While the effective mode is main-app, the viewer follows the main application's online
		/// state; the mode check then catches individual MAX flipping between its two effective
		/// modes.
		/// </summary>
		private void applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e) {
			if (internalOnlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) {
				isTrendViewerOnline = applicationRemoteControl.isOnlineMode;
            }

			checkOnlineModeType();
		}

		/// <summary>
		/// Order matters: database first, then the remote control read from it, then event handlers
		/// and commands, then language, then the default file, which needs rm and the tab control.
		/// otherSettings must be assigned before this call because setDefaults reads it last.
		/// </summary>
		internal void setDatabase(IBaseDatabase a_database) {
            database = a_database;

            database.languageChangedEvent += m_database_languageChangedEvent;

            // get action remote control
            applicationRemoteControl = database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            // subscribe to event
            applicationRemoteControl.allChangedEvent += m_applicationRemoteControl_allChangedEvent;
            applicationRemoteControl.isOnlineModeChangedEvent += applicationRemoteControl_isOnlineModeChangedEvent;
			applicationRemoteControl.versionChangedEvent += applicationRemoteControl_versionChangedEvent;
			applicationRemoteControl.versionChangingEvent += applicationRemoteControl_versionChangingEvent;
			applicationRemoteControl.versionNotChangedEvent += applicationRemoteControl_versionNotChangedEvent;
			applicationRemoteControl.onlineModeProblemEvent += applicationRemoteControl_onlineModeProblemEvent;
			applicationRemoteControl.defaultsLoadedEvent += applicationRemoteControl_defaultsLoadedEvent;
			applicationRemoteControl.isDeviceConnectionOpenChangedEvent += applicationRemoteControl_isDeviceConnectionOpenChangedEvent;

            //register command
            applicationRemoteControl.registerCommand("TrendViewer.loadLogFile", new loadLogFileDelegate(loadSingleGraphFileFormat));
            applicationRemoteControl.registerCommand("TrendViewer.saveLogFile", new saveControlToDatasetDelegate(saveControlToDataset));            
            applicationRemoteControl.registerCommand("TrendViewer.addTreeNodes", new addTreeNodesDelegate(addTreeNodes));
            applicationRemoteControl.registerCommand("TrendViewer.goOnline", new MethodInvoker(goOnline));
            applicationRemoteControl.registerCommand("TrendViewer.goOffline", new MethodInvoker(goOffline));

			applicationRemoteControl.registerCommand("TrendViewer.switchToIndividualOnlineMode", new MethodInvoker(switchToIndividualOnlineMode));
			applicationRemoteControl.registerCommand("TrendViewer.switchToOnlineWithMainAppMode", new MethodInvoker(switchToOnlineWithMainAppMode));
			applicationRemoteControl.registerCommand("TrendViewer.setOnlineSamplingTime", new setOnlineSamplingTimeDelegate(setOnlineSamplingTime));
            applicationRemoteControl.registerCommand("TrendViewer.enableOptimization", new MethodInvoker(enableOptimization));
            applicationRemoteControl.registerCommand("TrendViewer.disableOptimization", new MethodInvoker(disableOptimization));

            applicationRemoteControl.registerCommand("TrendViewer.unlockControl", new unlockControlDelegate(unlockControl));
            applicationRemoteControl.registerCommand("TrendViewer.lockControl", new lockControlDelegate(lockControl));

            applicationRemoteControl.registerCommand("TrendViewer.addTrendViewerWithName", new addNewTrendViewerWithNameDelegate(addNewTrendViewerWithName));
            applicationRemoteControl.registerCommand("TrendViewer.closeAllTrendViewers", new closeAllTrendViewersDelegate(closeAllTrendViewers));

            applicationRemoteControl.registerCommand("TrendViewer.addSettingsToDictionary", new addSettingsToDictionaryDelegate(addSettingsToDictionary));

            applicationRemoteControl.appClosingEvent += applicationRemoteControl_appClosingEvent;
            applicationRemoteControl.appNotClosingEvent += applicationRemoteControl_appNotClosingEvent;

			// The language is set before the default file is loaded, so tabs created during
			// loading get translated headers.
			updateLanguage();
			loadDefaultTrendViewerForCurrentVersion(true);

            setDefaults();
		}

        internal Dictionary<string, string> otherSettings { get; set; }

        /// <summary>
        /// A missing or empty entry keeps DRAW_WITH_DRAW_POINTS. An unknown name makes Enum.Parse throw.
        /// </summary>
        private void setDefaults() {
            string value;
            otherSettings.TryGetValue("defaultDrawPointStyle", out value);
            if (!string.IsNullOrEmpty(value))
                defaultDrawPointStyle = (TDrawPointStyles)Enum.Parse(typeof(TDrawPointStyles), value);
        }

        /// <summary>
        /// Uses Add, so keys already present in the caller's dictionary make it throw. ControlCount
        /// counts the entries in m_tabHeaderItems.
        /// </summary>
        private void addSettingsToDictionary(Dictionary<string, object> a_SettingsDict){
            a_SettingsDict.Add("SamplingTime", samplingTime);
            a_SettingsDict.Add("OnlineMode", onlineModeType);
            a_SettingsDict.Add("ControlCount", m_tabHeaderItems.Count);
            a_SettingsDict.Add("OptimizationEnabled", isOptimizationEnabled);
		}

		/// <summary>
		/// Delegate types matching the registered command methods and the communication-thread
		/// call; only addNewTrendViewerDelegate returns a value, the created directory node.
		/// </summary>
		private delegate ITV4DirectoryTreeNode addNewTrendViewerDelegate(bool a_bEditName);
        private delegate void addNewTrendViewerWithNameDelegate(string a_strControlName);
		private delegate void closeAllTrendViewersDelegate();
		private delegate void unlockControlDelegate(int a_nWindowIndex);
        private delegate void lockControlDelegate(int a_nWindowIndex);
        private delegate void loadLogFileDelegate(string a_strFileName);
        private delegate void addTreeNodesDelegate(IList<IBaseTreeNode> a_nodes, int a_nWindowIndex);
        private delegate void saveControlToDatasetDelegate(CTurboDataSet a_ds, int a_nWindowIndex);
        private delegate void setOnlineSamplingTimeDelegate(int a_nSamplingTime);
        private delegate void addSettingsToDictionaryDelegate(Dictionary<string, object> a_SettingsDict);

        /// <summary>
        /// The command targets below only assign dependency properties; the change callbacks do the
        /// actual switching.
        /// </summary>
        private void goOnline() {
			isTrendViewerOnline = true;
		}

		private void goOffline() {
            isTrendViewerOnline = false;
        }

		private void switchToIndividualOnlineMode() {
			onlineModeType = TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE;
		}

        private void switchToOnlineWithMainAppMode() {
            onlineModeType = TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP;
        }

        private void enableOptimization() {
            isOptimizationEnabled = true;
        }
        
        private void disableOptimization() {
            isOptimizationEnabled = false;
        }

        /// <summary>
        /// Each test overwrites the last, so the largest threshold reached wins. Examples: 4 or a
        /// negative value gives MAX, 45 gives EVERY_30_SEC, 299 gives EVERY_1_MIN, 300 or more
        /// gives EVERY_5_MIN.
        /// </summary>
        private void setOnlineSamplingTime(int a_nSamplingTime) {
			if(a_nSamplingTime < 5)
				samplingTime = TTrendViewerSamplingTimes.MAX;
			if(a_nSamplingTime >= 5)
				samplingTime = TTrendViewerSamplingTimes.EVERY_5_SEC;
			if(a_nSamplingTime >= 10)
				samplingTime = TTrendViewerSamplingTimes.EVERY_10_SEC;
			if(a_nSamplingTime >= 30)
				samplingTime = TTrendViewerSamplingTimes.EVERY_30_SEC;
			if(a_nSamplingTime >= 60)
				samplingTime = TTrendViewerSamplingTimes.EVERY_1_MIN;
			if(a_nSamplingTime >= 300)
				samplingTime = TTrendViewerSamplingTimes.EVERY_5_MIN;
        }

        //event handling
        void applicationRemoteControl_appClosingEvent(object sender, CAppClosingEventArgs e) {
            // Skipped if closing is already cancelled. Otherwise it disconnects without stopping
            // the controls, then saves to the user's default file; an IOException while writing is
            // swallowed so closing goes on.
            if(e.cancelClosing) return;

            if (isTrendViewerOnline) {
                goOfflineInternal(false);
            }

            CTurboDataSet ds = new CTurboDataSet();
            saveTrendViewer(ds);
            string fileName = Path.Combine(getUserFolderPath(), getDefaultFileName());
            try {
                ds.saveXml(fileName);
            }
            catch (IOException) {
            }
        }

        void applicationRemoteControl_appNotClosingEvent(object sender, EventArgs e) {
            // Undoes the disconnect made in appClosingEvent when closing is abandoned, again
            // leaving the controls as they are.
            if (isTrendViewerOnline) {
                goOnlineInternal(false);
            }
        }

        /// <summary>
        /// Clears the recorded data of unfrozen tabs only; frozen tabs keep what they show.
        /// </summary>
        private void applicationRemoteControl_defaultsLoadedEvent(object sender, EventArgs e) {
            foreach (IBaseTreeNode trendViewerDirTreeNode in database.currentTreeTable.rootNode.childNodes) {
                if (trendViewerDirTreeNode.treeItemType == TTreeItemTypes.cDirectory) {
                    ITV4DirectoryTreeNode trendViewerTV4DirTreeNode = trendViewerDirTreeNode as ITV4DirectoryTreeNode;
                    if (trendViewerTV4DirTreeNode.directoryType == CTrendViewerDirectoryType.singelton) {
                        if(!getTabHeaderItem(trendViewerTV4DirTreeNode).isFrozen) {
                            getTrendViewerControl(trendViewerTV4DirTreeNode).clearData();
                        }
                    }
                }
            }
        }

        void applicationRemoteControl_onlineModeProblemEvent(object sender, COnlineProblemEventArgs e) {
            // The error is recorded only while online; going online or offline clears it again.
            if (isTrendViewerOnline) {
                hasTrendViewerOnlineError = true;
            }
        }

        /// <summary>
        /// Re-posts itself to the UI thread when called from another thread. If a device connection
        /// opens while the viewer is in main-app mode, the main app is not online and a connection
        /// GUID is still held, that connection is disconnected and the GUID cleared.
        /// </summary>
        void applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e) {
            CWPFInvokeWrapper invokeWrapper = new CWPFInvokeWrapper(this);
            if (invokeWrapper.isInvokeRequired) {
                invokeWrapper.beginInvoke(new EventHandler(applicationRemoteControl_isDeviceConnectionOpenChangedEvent), new []{sender, e});
                return;
            }

            isSomeoneOnline = applicationRemoteControl.isDeviceConnectionOpen;
            if (isSomeoneOnline && (onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) &
                (!applicationRemoteControl.isOnlineMode) && (m_connectionGuid != Guid.Empty)) {
                applicationRemoteControl.beginDisconnectFromDevice(m_connectionGuid, null, true, null);
                m_connectionGuid = Guid.Empty;
            }
        }

		void applicationRemoteControl_versionNotChangedEvent(object sender, EventArgs e)
		{
			// Restores the snapshot taken in versionChangingEvent, since the tree was deleted
			// there.
			loadTrendViewer(m_versionChangingBackupDataSet);
			m_versionChangingBackupDataSet = null;
		}

		void applicationRemoteControl_versionChangingEvent(object sender, EventArgs e)
		{
			// Keeps the snapshot in memory for a cancelled change and also writes it to the user's
			// file for the old version before deleting the tree; unlike appClosingEvent, write
			// errors are not caught here.
			m_versionChangingBackupDataSet = new CTurboDataSet();
			saveTrendViewer(m_versionChangingBackupDataSet);

			string fileName = System.IO.Path.Combine(getUserFolderPath(), getDefaultFileName());
			m_versionChangingBackupDataSet.saveXml(fileName);

			deleteTrendViewerTree();
		}

		void applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
		{
			// The snapshot is no longer needed once the version has changed.
			m_versionChangingBackupDataSet = null;

			// Loads the new version's file, then in main-app mode follows the main application's
			// online state.
			loadDefaultTrendViewerForCurrentVersion(true);
			if (onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) {
				isTrendViewerOnline = applicationRemoteControl.isOnlineMode;
			}
		}

        private void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e) {            
            // Only database-driven rebuilds are handled. The first pass adds a tab for each
            // trend-viewer directory without one; the second removes tabs whose node is no longer
            // a root child; registrations are then refreshed for main-app mode.
            if (e.rebuildAllByDatabaseChange) {
                foreach (IBaseTreeNode trendViewerDirTreeNode in database.currentTreeTable.rootNode.childNodes) {
                    if (trendViewerDirTreeNode.treeItemType == TTreeItemTypes.cDirectory) {
                        ITV4DirectoryTreeNode trendViewerTV4DirTreeNode = trendViewerDirTreeNode as ITV4DirectoryTreeNode;
                        if (trendViewerTV4DirTreeNode.directoryType == CTrendViewerDirectoryType.singelton) {                            
                            bool found = false;
                            foreach (CTabHeaderItem tabHeaderItem in m_tabHeaderItems) {
                                if (tabHeaderItem.treeNode == trendViewerTV4DirTreeNode) {
                                    found = true;
                                    break;
                                }
                            }

                            if (found == false) {
                                TabItem newTabItem = new TabItem();
                                CTabHeaderItem tabHeaderItem = new CTabHeaderItem(rm);
                                tabHeaderItem.treeNode = trendViewerTV4DirTreeNode;
                                m_tabHeaderItems.Add(tabHeaderItem);

                                newTabItem.Header = tabHeaderItem;
                                newTabItem.Content = new CTrendViewerControl() {
                                    trendViewerAddOnWindow = this, tabHeaderItem = tabHeaderItem
                                };
                                // Inserting before the last item keeps that item at the end, and
                                // because m_tabHeaderItems is appended in the same order, both
                                // lists stay aligned by index.
                                m_ctrlMainTabControl.Items.Insert(m_ctrlMainTabControl.Items.Count - 1, newTabItem);

								// Selects the tab that addNewTrendViewer just created and sets its
								// edit mode once it has loaded.
								if (m_lastCreatedDir == trendViewerDirTreeNode) {
									m_ctrlMainTabControl.SelectedItem = newTabItem;
									newTabItem.Loaded += tabItem_Loaded;
								}

                                // New tabs join an online session immediately.
                                if (isTrendViewerOnline) {
                                    (newTabItem.Content as CTrendViewerControl).startOnline();
                                }
                            }
                        }
                    }
                }

                for (int tabItemIndex = 0; tabItemIndex < m_tabHeaderItems.Count; tabItemIndex++) {
                    CTabHeaderItem tabHeaderItem = m_tabHeaderItems[tabItemIndex];
                    bool found = false;

                    foreach (IBaseTreeNode trendViewerDirTreeNode in database.currentTreeTable.rootNode.childNodes) {
                        if (trendViewerDirTreeNode == tabHeaderItem.treeNode) {
                            found = true;
                            break;
                        }
                    }

                    if (found == false) {
                        // The control's back reference to this window is cleared before its tab
                        // goes away.
                        getTrendViewerControl(m_tabHeaderItems[tabItemIndex].treeNode).trendViewerAddOnWindow = null;

                        m_ctrlMainTabControl.Items.RemoveAt(tabItemIndex);
                        m_tabHeaderItems.RemoveAt(tabItemIndex);
                        // Both lists shrink by one, so the index is stepped back to check the item
                        // that moved into this position.
                        tabItemIndex--;
                    }
                }

                if (isTrendViewerOnline && (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)) {
                    updateSyncOnlineDirectories();
                }
            }
        }

		private void tabItem_Loaded(object sender, RoutedEventArgs e)
		{
			// Runs once: the handler unsubscribes itself and applies the edit-mode choice made in
			// addNewTrendViewer.
			m_lastCreatedDir = null;
			(sender as TabItem).Loaded -= tabItem_Loaded;
			((sender as TabItem).Header as CTabHeaderItem).isInEditMode = m_bEditLastCreatedDirNew;
		}

		private void m_database_languageChangedEvent(object sender, EventArgs e) {
            updateLanguage();
        }

        private void updateLanguage() {
            // Headers and controls are told after the language is set so they read the new
            // strings; the title is rebuilt last.
            rm.setLanguage(database.language);

			foreach (CTabHeaderItem tabHeaderItem in m_tabHeaderItems) {
				tabHeaderItem.signalChangedLanguage();
			}

			foreach (object tabItem in m_ctrlMainTabControl.Items) {
                // Items whose content is not a CTrendViewerControl are skipped.
                CTrendViewerControl trendViewerControl = (tabItem as TabItem).Content as CTrendViewerControl;
                if (trendViewerControl != null) {
                    trendViewerControl.signalChangedLanguage();
                }
			}

			rm.translateControl(this);

            updateWindowTitle();
        }

		private void addNewTrendViewerWithName(string a_strTrendViewerName) {
			(addNewTrendViewer(false).treeItemDirectory as ITV4Directory).currentLanguageName = a_strTrendViewerName;
			applicationRemoteControl.fireEvents(true);
        }

        private ITV4DirectoryTreeNode addNewTrendViewer(bool a_bEditName) {
			ITV4DirectoryTreeNode newHistoryDierectoryTreeNode = null;
			// Creates a trend-viewer directory under the root; its tab appears through
			// allChangedEvent when events fire.
			newHistoryDierectoryTreeNode = applicationRemoteControl.createVirtualDirectory(database.currentTreeTable.rootNode, CTrendViewerDirectoryType.singelton);

			m_lastCreatedDir = newHistoryDierectoryTreeNode;
			m_bEditLastCreatedDirNew = a_bEditName;
			
			applicationRemoteControl.fireEvents(true);

            return newHistoryDierectoryTreeNode;
        }

        /// <summary>
        /// Each delete is queued to the communication thread, so the tabs disappear only after
        /// those deletes run.
        /// </summary>
        private void closeAllTrendViewers() {
            foreach (CTabHeaderItem tabHeaderItem in m_tabHeaderItems) {
                deleteTrendViewer(tabHeaderItem);
            }
        }

        private void m_ctrlAddButton_Click(object sender, RoutedEventArgs e) {
            // Runs in the communication thread with a_bEditName true, so the new tab opens with
            // its name being edited.
            applicationRemoteControl.beginExecuteDelegateInCommunicationThread(new addNewTrendViewerDelegate(addNewTrendViewer), true);
        }

        private void m_ctrlDeleteFolderButton_Click(object sender, RoutedEventArgs e) {
            deleteTrendViewer((sender as Button).DataContext as CTabHeaderItem);
        }

        /// <summary>
        /// The directory is unregistered from main-app online mode first if it is registered, then
        /// deleted and events fired. m_bInDelete is set on the calling thread before queuing and
        /// cleared only after the delete, so individual reads pause in between.
        /// </summary>
        internal void deleteTrendViewer(CTabHeaderItem a_TabHeaderItem) {
            MethodInvoker deleteTrendViewerInvoker = delegate {
                if (isTrendViewerOnline && (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
                    && (m_syncOnlineDirTreeNodes.Contains(a_TabHeaderItem.treeNode))) {
                     m_syncOnlineDirTreeNodes.Remove(a_TabHeaderItem.treeNode);
                    applicationRemoteControl.removeDirectoryFromOnlineMode(a_TabHeaderItem.treeNode);
                }
                applicationRemoteControl.deleteVirtualTreeNode(a_TabHeaderItem.treeNode);
                applicationRemoteControl.fireEvents();
                
                m_bInDelete = false;
            };

            m_bInDelete = true;
            applicationRemoteControl.beginExecuteDelegateInCommunicationThread(deleteTrendViewerInvoker);            
        }
		
		private void RenameCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
			// Renaming is always allowed.
			e.CanExecute = true;
		}

		private void RenameCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
			((m_ctrlMainTabControl.SelectedItem as TabItem).Header as CTabHeaderItem).isInEditMode = true;
		}

		/// <summary>
		/// A slow second click starts a rename. The first click records time and block. A later
		/// click on the same block more than 500 ms later opens edit mode; a click on another block
		/// resets without recording. Example: clicks at 0 and 300 ms do nothing but restart timing
		/// at 300; a click at 900 ms opens edit mode.
		/// </summary>
		private void CEditableTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			if (m_LastClickTime != DateTime.MinValue) {
				if (m_lastClickEditTextBlock != sender) {
					m_LastClickTime = DateTime.MinValue;
					m_lastClickEditTextBlock = null;
					return;
				}
				if (DateTime.Now - m_LastClickTime > EDIT_CLICK_TIME) {
					((sender as CEditableTextBlock).DataContext as CTabHeaderItem).isInEditMode = true;
					m_LastClickTime = DateTime.MinValue;
					m_lastClickEditTextBlock = null;
					return;
				}

			}
			m_LastClickTime = DateTime.Now;
			m_lastClickEditTextBlock = sender as CEditableTextBlock;
		}

        /// <summary>
        /// The header's text block is handed to its tab header item, which puts it into edit mode.
        /// </summary>
        private void CEditableTextBlock_Loaded(object sender, RoutedEventArgs e) {
            ((sender as CEditableTextBlock).DataContext as CTabHeaderItem).textBlock = sender as CEditableTextBlock;
        }

        /// <summary>
        /// Offers only .log files; cancelling the dialog does nothing.
        /// </summary>
        internal void loadGraph() {
            // Configure open file dialog box
            var dlg = new OpenFileDialog();
            dlg.Title = rm.getString("strOpenFileDialogTitle");
            dlg.Filter = "*.log|*.log";

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true) {
                // Open document
                string filename = dlg.FileName;

                loadSingleGraphFileFormat(filename);
            }
        }

        private void addTreeNodes(IList<IBaseTreeNode> a_nodes, int a_nWindowIndex) {
            // The window index is a position in the tab control; an index out of range, or on an
            // item without a trend-viewer control, gives null and the command does nothing.
            CTrendViewerControl trendViewerControl = getTrendViewerControl(a_nWindowIndex);
            if(trendViewerControl == null) return;

            trendViewerControl.addTreeNodes(a_nodes);
        }

        private void saveControlToDataset(CTurboDataSet a_ds, int a_nWindowIndex) {
            // Same position rules as addTreeNodes; invalid indices are ignored.
            CTrendViewerControl trendViewerControl = getTrendViewerControl(a_nWindowIndex);
            if(trendViewerControl == null) return;

            trendViewerControl.saveThisControlToDataset(a_ds);
        }

        /// <summary>
        /// The file is read by CTrendViewerLogFile, which names what a file lacks; a file that
        /// can't be read is shown as a message and leaves no tab. The log's graphs are added to a
        /// new tab as graphs without tree nodes; NaN in a range means "not given".
        /// </summary>
        private void loadSingleGraphFileFormat(string a_strFilename) {
            try {
                CTurboDataSet ds = new CTurboDataSet();
                ds.readXml(a_strFilename, false);
                CTrendViewerLogFile logFile = CTrendViewerLogFile.load(ds);
                // Missing axis data falls back to the shared NO_RANGES instance.
                CAxeCore xAxeCore = logFile.xAxeCore ?? NO_RANGES;

                ITV4DirectoryTreeNode newTrendViewerTV4DirTreeNode = addNewTrendViewer(false);
                (newTrendViewerTV4DirTreeNode.treeItemDirectory as ITV4Directory).currentLanguageName = Path.GetFileName(a_strFilename);
                // Events must fire so the new directory has its tab; otherwise
                // getTrendViewerControl below throws.
                applicationRemoteControl.fireEvents(true);

                CTrendViewerControl trendViewerControl = getTrendViewerControl(newTrendViewerTV4DirTreeNode);

                //set comment
                trendViewerControl.comment = logFile.comment;

                //dummy graphs
                foreach (CTrendViewerLogGraph graph in logFile.graphs) {
                    CAxeCore yAxeCore = graph.yAxeCore ?? NO_RANGES;
                    trendViewerControl.addDummyParameter(graph.name,
                                                         graph.shortName,
                                                         graph.unit,
                                                         toColor(graph.lineColor),
                                                         toColor(graph.pointColor),
                                                         graph.drawPointStyle,
                                                         graph.dashStyle,
                                                         (CLoggingDataCore)graph.dataCore,
                                                         graph.comboValues,
                                                         graph.fixedYFormatString,
                                                         xAxeCore.absoluteMin,
                                                         xAxeCore.absoluteRange,
                                                         xAxeCore.currentMin,
                                                         xAxeCore.currentRange,
                                                         yAxeCore.absoluteMin,
                                                         yAxeCore.absoluteRange,
                                                         yAxeCore.currentMin,
                                                         yAxeCore.currentRange);
                }

                // Frozen and not changeable is the state that saveTrendViewer and
                // removeDummyGraphs treat as a log tab to leave out.
                CTabHeaderItem tabHeaderItem = getTabHeaderItem(newTrendViewerTV4DirTreeNode);
                
                //freeze automatically
                tabHeaderItem.isFrozen = true;
                // lock frozen graph
                tabHeaderItem.isFreezableChangeable = false;
            }
            catch (Exception ex) {
                (database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(rm.getString("strErrorLoadFile"),
                            ex.Message, rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }

            // Runs after both success and failure.
            applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// The ranges of an axis a log file does not give.
        /// </summary>
        private static readonly CAxeCore NO_RANGES = new CAxeCore() { absoluteMin = double.NaN, absoluteRange = double.NaN, currentMin = double.NaN, currentRange = double.NaN };

        /// <summary>
        /// The top byte is alpha, then red, green and blue; e.g. 0xFF102030 gives A 255, R 16, G
        /// 32, B 48.
        /// </summary>
        private static Color toColor(uint a_nColor) {
            return Color.FromArgb((byte)(a_nColor >> 24), (byte)(a_nColor >> 16), (byte)(a_nColor >> 8), (byte)a_nColor);
        }

        /// <summary>
        /// Matches the node by reference and returns the header at the same tab position, relying
        /// on the list alignment; throws InvalidOperationException when the node has no tab.
        /// </summary>
        private CTabHeaderItem getTabHeaderItem(ITV4DirectoryTreeNode a_TrendViewerDirTreeNode) {
            for (int tabItemIndex = 0; tabItemIndex < m_tabHeaderItems.Count; tabItemIndex++) {
                if(m_tabHeaderItems[tabItemIndex].treeNode == a_TrendViewerDirTreeNode) {
                    return (((TabItem)m_ctrlMainTabControl.Items[tabItemIndex]).Header as CTabHeaderItem);
                }
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Same lookup as getTabHeaderItem but returns the tab's content; it throws
        /// InvalidOperationException when no tab matches.
        /// </summary>
        private CTrendViewerControl getTrendViewerControl(ITV4DirectoryTreeNode a_TrendViewerDirTreeNode) {
            for (int tabItemIndex = 0; tabItemIndex < m_tabHeaderItems.Count; tabItemIndex++) {
                if(m_tabHeaderItems[tabItemIndex].treeNode == a_TrendViewerDirTreeNode) {
                    return (((TabItem)m_ctrlMainTabControl.Items[tabItemIndex]).Content as CTrendViewerControl);
                }
            }

            throw new InvalidOperationException();
        }

        private CTrendViewerControl getTrendViewerControl(int a_nWindowIndex) {
            // Bounds are checked against the tab control's items, which include the trailing item
            // that m_tabHeaderItems does not.
            if (a_nWindowIndex < 0 || m_ctrlMainTabControl.Items.Count <= a_nWindowIndex) return null;

            return (((TabItem)m_ctrlMainTabControl.Items[a_nWindowIndex]).Content as CTrendViewerControl);
        }

        private void unlockControl(int a_nWindowIndex) {
            // Only the header's frozen flag is changed; out-of-range indices are ignored.
            if (a_nWindowIndex < 0 || m_tabHeaderItems.Count <= a_nWindowIndex) return;
            m_tabHeaderItems[a_nWindowIndex].isFrozen = false;
        }

        private void lockControl(int a_nWindowIndex) {
            // Only the header's frozen flag is changed; out-of-range indices are ignored.
            if (a_nWindowIndex < 0 || m_tabHeaderItems.Count <= a_nWindowIndex) return;
            m_tabHeaderItems[a_nWindowIndex].isFrozen = true;
        }

       /// <summary>
       /// Unfreezing while online starts the tab's control and re-registers directories in main-app
       /// mode. In individual mode nothing more is needed, because each read rebuilds its directory
       /// list from the frozen flags.
       /// </summary>
       private void m_ctrlFreezeToggleButton_Unchecked(object sender, RoutedEventArgs e) {
			if (isTrendViewerOnline) {
				CTabHeaderItem tabHeaderItem = ((FrameworkElement)sender).DataContext as CTabHeaderItem;
				CTrendViewerControl trendViewerControl = getTrendViewerControl(tabHeaderItem.treeNode);
                trendViewerControl.startOnline();
				trendViewerControl.isLockedAndOnline = false;

                if(m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) {
                    updateSyncOnlineDirectories();
                }
			}
        }

		/// <summary>
		/// Freezing while online stops the tab's control, marks it locked and online, and drops it
		/// from the main-app registrations.
		/// </summary>
		private void m_ctrlFreezeToggleButton_Checked(object sender, RoutedEventArgs e) {
			if (isTrendViewerOnline) {
				CTabHeaderItem tabHeaderItem = ((FrameworkElement)sender).DataContext as CTabHeaderItem;
				CTrendViewerControl trendViewerControl = getTrendViewerControl(tabHeaderItem.treeNode);
                trendViewerControl.stopOnline();
				trendViewerControl.isLockedAndOnline = true;

                if (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) {
                    updateSyncOnlineDirectories();
                }
            }
		}

        /// <summary>
        /// Opens the log-file dialog through loadGraph.
        /// </summary>
        private void m_ctrlLoadMenuItem_Click(object sender, RoutedEventArgs e) {
            loadGraph();
        }
    }
}
