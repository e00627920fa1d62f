using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SSGUIF;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Control centre of the running program: the loaded module database, the add-ons, the
     * current directory and selection, the file, the device communication and online mode, and
     * the events the GUI shows them by. Changes made on other threads are collected and raised on
     * the GUI thread by fireEvents.
     **/
    public class CTV4ApplicationControlManager : IApplicationRemoteControl
    {
        private readonly Dictionary<string, Delegate> m_commands = new Dictionary<string, Delegate>();
        private readonly object m_pendingLock = new object();
        private ITV4DirectoryTreeNode m_currentDirectory;
        private IBaseTreeNode m_currentHoverTreeNode;
        // the selection at the last fireEvents
        private IBaseTreeNode[] m_lastSelection = new IBaseTreeNode[0];
        private string m_strFileName = "";
        private bool m_bModified;
        private bool m_bOnlineMode;
        private Timer m_onlineTimer;
        private int m_nOnlineCycleRunning;
        private bool m_bAllChangedPending;
        private bool m_bRebuildByDatabaseChange;
        private bool m_bParametersChangedPending;
        private bool m_bOnlineModeChangedPending;
        private bool m_bDeviceConnectionChangedPending;
        private COnlineProblemEventArgs.OnlineModeProblemType? m_onlineProblemPending;
        private readonly List<ITV4DirectoryTreeNode> m_onlineDirectories = new List<ITV4DirectoryTreeNode>();
        private readonly Dictionary<Guid, List<CFlashInfo>> m_flashInfos = new Dictionary<Guid, List<CFlashInfo>>();
        // virtual nodes get ids below 0, which no node of the module database has
        private int m_nLastVirtualId;
        // the runs of beginConnectToDevice that have not been closed yet
        private readonly HashSet<Guid> m_connectionSessions = new HashSet<Guid>();
        // nested suspendEventSystem calls that have not been resumed yet
        private int m_nEventSystemSuspended;

        public CTV4ApplicationControlManager(CTV4BaseDatabase a_database, ITrovisView4LogicProvider a_logicProvider)
        {
            database = a_database;
            logicProvider = a_logicProvider;
            addOns = new List<ITV4AddOn>();
            addOnUserLevelFilterDict = new Dictionary<ITV4AddOn, int[]>();
            addOnVersionFilterDict = new Dictionary<ITV4AddOn, int[]>();
            currentSelectedTreeNodes = new List<IBaseTreeNode>();
            communicationManager = new CTV4CommunicationManager(a_database, a_logicProvider);
            // a command that broke off with an exception (not a device's error answer) lost the connection
            communicationManager.communicationCommandDoneEvent += (s, a) => {
                if (!a.success && !a.cancelled && a.errorText != null) {
                    fatalCommunicationErrorEvent?.Invoke(this, EventArgs.Empty);
                }
            };
            operatingMode = new COperatingMode(a_database);
            filenameManager = new CTV4FilenameManager(this);
            projectData = new CTroProjectData();
            versionConversionMode = VersionConversionMode.inform;
        }

        #region static

        /// <summary>
        /// The platform side of the logic, given by the program's start with the control manager.
        /// </summary>
        public static ITrovisView4LogicProvider logicProvider { get; private set; }

        /// <summary>
        /// Family of an installed module, from the installed full keys ("Family\ModuleKey").
        /// </summary>
        public static string getFamily(string a_strModuleKey)
        {
            return CSettingsManager.installedModulesKeys.First(s => s.Split('\\')[1] == a_strModuleKey).Split('\\')[0];
        }

        #endregion

        #region events

        public event EventHandler currentDirectoryChangedEvent;
        public event EventHandler previewCurrentDirectoryChangedEvent;
        public event EventHandler fileNameChangedEvent;
        public event EventHandler versionChangingEvent;
        public event EventHandler versionChangedEvent;
        public event EventHandler versionNotChangedEvent;
        public event EventHandler communicationChangedEvent;
        public event EventHandler parametersRebuildAndTreeVisualsEvent;
        public event EventHandler isOnlineModeChangedEvent;
        public event EventHandler isDeviceConnectionOpenChangedEvent;
        public event EventHandler resetLayoutEvent;
        public event EventHandler compatibilityRangeUsedEvent;
        public event EventHandler appStartedEvent;
        public event EventHandler<CRebuildAllEventArgs> allChangedEvent;
        public event EventHandler<CAppClosingEventArgs> appClosingEvent;
        public event EventHandler appNotClosingEvent;
        public event EventHandler defaultsLoadedEvent;
        public event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;
        public event EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;
        public event EventHandler<CParameterCommunicationEventArgs> readParametersEvent;
        public event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;
        public event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;
        public event EventHandler<CFileOperationEventArgs> startLoadingFileEvent;
        public event EventHandler<CFileOperationEventArgs> saveFileEvent;
        public event EventHandler currentHoverTreeNodeChangedEvent;
        public event EventHandler currentSelectedTreeNodesChangedEvent;
        public event EventHandler rebuildNothingEvent;
        public event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;
        public event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;
        public event EventHandler fatalCommunicationErrorEvent;

        #endregion

        #region callback slots of the GUI

        /// <summary>
        /// Asks the user for a file name and saves (Save As); false when the user cancelled.
        /// </summary>
        public Func<IBaseDirectoryTreeNode, bool> saveFileAsAskUserCallback { get; set; }

        /// <summary>
        /// Saves under the current name, asking for one when there is none; false when cancelled.
        /// </summary>
        public Func<IBaseDirectoryTreeNode, bool> saveFileAskUserCallback { get; set; }

        public Action<object> printFrameworkElementCallback { get; set; }

        public Action<object, IList<IBaseTreeNode>, TDragOperation> doDragNDropCallback { get; set; }

        /// <summary>
        /// Screen rectangle of a named GUI element.
        /// </summary>
        public Func<string, object> getGUIElementRectCallback { get; set; }

        /// <summary>
        /// Screen rectangle of a tree node in the views.
        /// </summary>
        public Func<IBaseTreeNode, object> getTreeNodeRectCallback { get; set; }

        /// <summary>
        /// Gives a tree node the keyboard focus in the views.
        /// </summary>
        public Action<IBaseTreeNode> focusTreeNodeCallback { get; set; }

        /// <summary>
        /// Prints the parameters of a directory.
        /// </summary>
        public Action<IBaseDirectoryTreeNode> printDirectoryCallback { get; set; }

        /// <summary>
        /// Asks for a file and exports the parameters of a directory to it.
        /// </summary>
        public Action<IBaseDirectoryTreeNode> exportFileDialogCallback { get; set; }

        #endregion

        public CTV4BaseDatabase database { get; private set; }

        public CTV4CommunicationManager communicationManager { get; private set; }

        public CTV4FilenameManager filenameManager { get; private set; }

        /// <summary>
        /// The running action and the user level, for the hooks (additional value "OperatingMode").
        /// </summary>
        public COperatingMode operatingMode { get; private set; }

        /// <summary>
        /// Customer data of the current file.
        /// </summary>
        public CTroProjectData projectData { get; private set; }

        /// <summary>
        /// The user's own folder for files of the current module; created when missing.
        /// </summary>
        public string localModuleFilesPath
        {
            get
            {
                string strPath = Path.Combine(CWindowsSettingsManagerProvider.trovisViewLocalFilesPath, "Modules", database.moduleFullKey);
                Directory.CreateDirectory(strPath);
                return strPath;
            }
        }

        IProjectData IApplicationRemoteControl.projectData
        {
            get { return projectData; }
        }

        /// <summary>
        /// Runs work on the GUI thread; set by the main window.
        /// </summary>
        public IInvokeObject invokeObject { get; set; }

        public VersionConversionMode versionConversionMode { get; set; }

        #region add-ons

        public List<ITV4AddOn> addOns { get; private set; }

        /// <summary>
        /// User levels an add-on is shown for; add-ons without an entry are shown for all.
        /// </summary>
        public Dictionary<ITV4AddOn, int[]> addOnUserLevelFilterDict { get; private set; }

        /// <summary>
        /// Module versions an add-on is shown for; add-ons without an entry are shown for all.
        /// </summary>
        public Dictionary<ITV4AddOn, int[]> addOnVersionFilterDict { get; private set; }

        /// <summary>
        /// Creates the add-ons the configuration names: each from its assembly and class, handed its
        /// settings and the database. Disabled add-ons are left out; one that cannot be created throws.
        /// </summary>
        public void loadAddOns(IEnumerable<CAddOnDesc> a_addOnDescs)
        {
            foreach (CAddOnDesc desc in a_addOnDescs) {
                if (desc.isDisabled.GetValueOrDefault()) {
                    continue;
                }
                ITV4AddOn addOn = createAddOn(desc);
                addOn.setOtherSettings(desc.otherSettings);
                addOn.setDatabase(database);
                addOns.Add(addOn);
                if (desc.userLevelFilter != null) {
                    addOnUserLevelFilterDict[addOn] = desc.userLevelFilter;
                }
                if (desc.versionFilter != null) {
                    addOnVersionFilterDict[addOn] = desc.versionFilter;
                }
            }
        }

        private static ITV4AddOn createAddOn(CAddOnDesc a_desc)
        {
            if (String.IsNullOrEmpty(a_desc.assembly) || String.IsNullOrEmpty(a_desc.type)) {
                throw new InvalidOperationException("The add-on " + a_desc.name + " names no assembly or type.");
            }
            Assembly assembly = loadAddOnAssembly(a_desc.assembly);
            Type type = assembly.GetType(a_desc.type, false) ?? assembly.GetTypes().FirstOrDefault(t => t.Name == a_desc.type);
            if (type == null || !typeof(ITV4AddOn).IsAssignableFrom(type)) {
                throw new InvalidOperationException("The add-on " + a_desc.name + ": " + a_desc.type + " in " + a_desc.assembly + " is no add-on class.");
            }
            return (ITV4AddOn)Activator.CreateInstance(type);
        }

        /// <summary>
        /// The assembly is loaded by its name; one the program does not know is taken from the
        /// program folder.
        /// </summary>
        private static Assembly loadAddOnAssembly(string a_strAssembly)
        {
            string strName = a_strAssembly.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(a_strAssembly) : a_strAssembly;
            try {
                return Assembly.Load(strName);
            }
            catch (FileNotFoundException) {
                return Assembly.LoadFrom(Path.Combine(CWindowsSettingsManagerProvider.trovisViewInstallPath, strName + ".dll"));
            }
        }

        /// <summary>
        /// Starts all add-ons, then tells each that all are started.
        /// </summary>
        public void startAddOns()
        {
            foreach (ITV4AddOn addOn in addOns.ToList()) {
                addOn.startAddOn();
            }
            foreach (ITV4AddOn addOn in addOns.ToList()) {
                addOn.startAddOnsCompleted();
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// Makes a method callable by name for add-ons and modules; a name registered again is replaced.
        /// </summary>
        public void registerCommand(string a_strName, Delegate a_command)
        {
            m_commands[a_strName] = a_command;
        }

        /// <summary>
        /// Calls a registered command; unknown names throw.
        /// </summary>
        public object executeCommand(string a_strName, params object[] a_args)
        {
            Delegate command;
            if (!m_commands.TryGetValue(a_strName, out command)) {
                throw new KeyNotFoundException("No command " + a_strName + " is registered.");
            }
            return command.DynamicInvoke(a_args);
        }

        #endregion

        #region program start and end

        public void appStarted()
        {
            appStartedEvent?.Invoke(this, EventArgs.Empty);
            fireEvents();
        }

        /// <summary>
        /// Asks all listeners whether the program may close; false when one cancels.
        /// </summary>
        public bool appClosing()
        {
            CAppClosingEventArgs args = new CAppClosingEventArgs();
            appClosingEvent?.Invoke(this, args);
            if (args.cancelClosing) {
                appNotClosingEvent?.Invoke(this, EventArgs.Empty);
                return false;
            }
            goOffline();
            return true;
        }

        public void resetLayout()
        {
            resetLayoutEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region directories and selection

        /// <summary>
        /// The directory the GUI lists; null until the GUI opens the first one.
        /// </summary>
        public ITV4DirectoryTreeNode currentDirectory
        {
            get { return m_currentDirectory; }
        }

        public List<IBaseTreeNode> currentSelectedTreeNodes { get; private set; }

        /// <summary>
        /// The tree node under the mouse, set by the views; null when none.
        /// </summary>
        public IBaseTreeNode currentHoverTreeNode
        {
            get { return m_currentHoverTreeNode; }
            set
            {
                if (value == m_currentHoverTreeNode) {
                    return;
                }
                m_currentHoverTreeNode = value;
                currentHoverTreeNodeChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The tree nodes copied to the clipboard.
        /// </summary>
        public List<IBaseTreeNode> clipboardData { get; } = new List<IBaseTreeNode>();

        /// <summary>
        /// The directory about to open (see previewOpenDirectory); null when none.
        /// </summary>
        public ITV4DirectoryTreeNode previewDirectory { get; private set; }

        /// <summary>
        /// The tree selected a directory that opens after a short delay: it is shown as preview.
        /// </summary>
        public void previewOpenDirectory(ITV4DirectoryTreeNode a_directory)
        {
            previewDirectory = a_directory;
            previewCurrentDirectoryChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation)
        {
            doDragNDropCallback?.Invoke(a_source, a_nodes, a_operation);
        }

        public event EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;

        /// <summary>
        /// Lets the add-ons add entries to a context menu before it opens.
        /// </summary>
        public void onContextMenuPopup(object a_sender, CContextMenuPopupEventArgs a_args)
        {
            contextMenuPopupEvent?.Invoke(a_sender, a_args);
        }

        public IEnumerable<CTV4ContextMenuItem> treeViewContextMenuItems { get; private set; } = new List<CTV4ContextMenuItem>();

        /// <summary>
        /// The entries of a directory's context menu: Read and Write while the module has a
        /// protocol library and no command runs, Default offline, then Save, Print and Export.
        /// </summary>
        public void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_node, bool a_bOnline)
        {
            IBaseSdcTable protocol = database.currentMainTable.currentSdcProtocolTable;
            bool bCommunication = protocol != null && !String.IsNullOrEmpty(protocol.library) && !communicationManager.isCommandRunning;
            treeViewContextMenuItems = new List<CTV4ContextMenuItem>() {
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.Read, bCommunication && a_node.isItemReadable),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.Write, bCommunication && a_node.isItemWriteable),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.Separator, true),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.Default, !a_bOnline),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.SaveBegin, true),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.Save, true),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.PrintBegin, true),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.Print, a_node.directoryType.isPrintable),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.ExportBegin, true),
                new CTV4ContextMenuItem(CTV4ContextMenuItem.TContextMenuEntryType.Export, true)
            };
        }

        /// <summary>
        /// Sets the parameters below the nodes to their defaults.
        /// </summary>
        public void setTreeNodesToDefault(IList<IBaseTreeNode> a_treeNodes)
        {
            foreach (CBaseParameter parameter in parametersOf(a_treeNodes, true)) {
                parameter.loadDefault();
            }
            setModified();
            invalidateParameters();
            defaultsLoadedEvent?.Invoke(this, EventArgs.Empty);
            fireEvents();
        }

        /// <summary>
        /// Sets all parameters to their defaults (see CBaseDatabase.loadDefaults); the views show
        /// the new values at the next fireEvents.
        /// </summary>
        public void loadDefaults()
        {
            database.loadDefaults();
            setModified();
            invalidateAll();
            defaultsLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void printFrameworkElement(object a_element)
        {
            printFrameworkElementCallback?.Invoke(a_element);
        }

        /// <summary>
        /// Runs the delegate once no device command runs, on the GUI thread when the invoke object
        /// is set (see CTV4CommunicationManager.beginExecuteDelegate).
        /// </summary>
        public void beginExecuteDelegateInCommunicationThread(Delegate a_delegate, params object[] a_args)
        {
            communicationManager.beginExecuteDelegate(a_delegate, a_args, invokeObject);
        }

        public void printDirectory(IBaseDirectoryTreeNode a_directory)
        {
            printDirectoryCallback?.Invoke(a_directory);
        }

        public void exportFileDialog(IBaseDirectoryTreeNode a_directory)
        {
            exportFileDialogCallback?.Invoke(a_directory);
        }

        /// <summary>
        /// The parameters of the nodes: a parameter node's own, a directory's in it (with
        /// a_bIncludeChildren those of its subdirectories too).
        /// </summary>
        private static List<CBaseParameter> parametersOf(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren)
        {
            return a_treeNodes.SelectMany(n => n is IBaseDirectoryTreeNode ? ((IBaseDirectoryTreeNode)n).getAllTreeNodesInDirectory(a_bIncludeChildren) : new List<IBaseTreeNode>() { n })
                .Select(n => n.treeItemParameter).OfType<CBaseParameter>().Distinct().ToList();
        }

        /// <summary>
        /// Makes the directory the current one; the events are raised only when it changes.
        /// </summary>
        public void setCurrentDirectory(IBaseDirectoryTreeNode a_directory)
        {
            ITV4DirectoryTreeNode directory = a_directory as ITV4DirectoryTreeNode;
            if (directory == null || directory == m_currentDirectory) {
                return;
            }
            previewCurrentDirectoryChangedEvent?.Invoke(this, EventArgs.Empty);
            m_currentDirectory = directory;
            currentSelectedTreeNodes.Clear();
            currentDirectoryChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens a directory the user may see; false for one that is hidden at the current user level.
        /// </summary>
        public bool openDirectory(IBaseDirectoryTreeNode a_directory)
        {
            if (a_directory == null || !a_directory.isItemVisible) {
                return false;
            }
            setCurrentDirectory(a_directory);
            return true;
        }

        /// <summary>
        /// Opens the directory that holds the tree node, so that the node is listed.
        /// </summary>
        public void ensureVisibilityOfTreeNode(IBaseTreeNode a_treeNode)
        {
            if (a_treeNode != null && a_treeNode.parentDirectoryTreeNode != null && a_treeNode.parentDirectoryTreeNode != m_currentDirectory) {
                openDirectory(a_treeNode.parentDirectoryTreeNode);
            }
        }

        /// <summary>
        /// Edits the parameters of the selected tree nodes with the GUI's dialogs; in online mode
        /// an edited value is written to the device at once.
        /// </summary>
        public void editCurrentSelectedTreeNodes()
        {
            List<CBaseParameter> edited = new List<CBaseParameter>();
            foreach (IBaseTreeNode treeNode in currentSelectedTreeNodes.ToList()) {
                CBaseParameter parameter = treeNode.treeItemParameter as CBaseParameter;
                if (parameter == null || treeNode.isItemLocked) {
                    continue;
                }
                CSimpleEditActionResult result = operatingMode.run(isOnlineMode ? TTV4Action.Edit | TTV4Action.eEditOnline : TTV4Action.Edit, () => parameter.edit(treeNode, new List<IDelayedOperation>()));
                if (result.success) {
                    parameter.parameterSource = TParameterDataSource.userAction;
                    edited.Add(parameter);
                }
            }
            if (edited.Count == 0) {
                return;
            }
            if (isOnlineMode) {
                edited = announce(writeParametersEvent, edited);
                communicationManager.beginCommand("Write", () => operatingMode.run(TTV4Action.Write, () => communicationManager.writeParameters(edited)), onCommandCompleted(null), null);
            }
            invalidateParameters();
            fireEvents();
        }

        #endregion

        #region events raised on the GUI thread

        /// <summary>
        /// Marks everything as changed; the GUI rebuilds at the next fireEvents.
        /// </summary>
        public void invalidateAll()
        {
            lock (m_pendingLock) {
                m_bAllChangedPending = true;
            }
        }

        /// <summary>
        /// Marks the tree of the database as changed (virtual nodes came or went): the GUI
        /// rebuilds at the next fireEvents as for a new database (rebuildAllByDatabaseChange).
        /// </summary>
        private void invalidateTree()
        {
            lock (m_pendingLock) {
                m_bAllChangedPending = true;
                m_bRebuildByDatabaseChange = true;
            }
        }

        private void invalidateParameters()
        {
            lock (m_pendingLock) {
                m_bParametersChangedPending = true;
            }
        }

        /// <summary>
        /// Raises the events of all changes collected since the last call.
        /// </summary>
        public void fireEvents()
        {
            bool bAllChanged, bRebuildByDatabaseChange, bParametersChanged, bOnlineModeChanged, bDeviceConnectionChanged;
            COnlineProblemEventArgs.OnlineModeProblemType? onlineProblem;
            lock (m_pendingLock) {
                if (m_nEventSystemSuspended > 0) {
                    return;
                }
                bAllChanged = m_bAllChangedPending;
                bRebuildByDatabaseChange = m_bRebuildByDatabaseChange;
                bParametersChanged = m_bParametersChangedPending;
                bOnlineModeChanged = m_bOnlineModeChangedPending;
                bDeviceConnectionChanged = m_bDeviceConnectionChangedPending;
                onlineProblem = m_onlineProblemPending;
                m_bAllChangedPending = m_bRebuildByDatabaseChange = m_bParametersChangedPending = m_bOnlineModeChangedPending = m_bDeviceConnectionChangedPending = false;
                m_onlineProblemPending = null;
            }
            if (bOnlineModeChanged) {
                isOnlineModeChangedEvent?.Invoke(this, EventArgs.Empty);
            }
            if (bDeviceConnectionChanged) {
                isDeviceConnectionOpenChangedEvent?.Invoke(this, EventArgs.Empty);
            }
            if (onlineProblem.HasValue) {
                onlineModeProblemEvent?.Invoke(this, new COnlineProblemEventArgs(onlineProblem.Value));
            }
            if (!currentSelectedTreeNodes.SequenceEqual(m_lastSelection)) {
                m_lastSelection = currentSelectedTreeNodes.ToArray();
                currentSelectedTreeNodesChangedEvent?.Invoke(this, EventArgs.Empty);
            }
            if (bAllChanged) {
                allChangedEvent?.Invoke(this, new CRebuildAllEventArgs(bRebuildByDatabaseChange));
            }
            else if (bParametersChanged) {
                parametersRebuildAndTreeVisualsEvent?.Invoke(this, EventArgs.Empty);
            }
            else {
                rebuildNothingEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Holds the events back; the changes are still collected.
        /// </summary>
        public void suspendEventSystem()
        {
            lock (m_pendingLock) {
                m_nEventSystemSuspended++;
            }
        }

        public void pauseDatabaseProcessing()
        {
            suspendEventSystem();
        }

        public void resumeDatabaseProcessing()
        {
            resumeEventSystem();
        }

        /// <summary>
        /// Ends a suspendEventSystem; after the last one the collected events are raised.
        /// </summary>
        public void resumeEventSystem()
        {
            lock (m_pendingLock) {
                m_nEventSystemSuspended = Math.Max(0, m_nEventSystemSuspended - 1);
            }
            fireEvents();
        }

        /// <summary>
        /// Marks the parameters (with a_bAll the tree, as after a database change) as changed and
        /// raises the collected events.
        /// </summary>
        public void fireEvents(bool a_bAll)
        {
            invalidateParameters();
            if (a_bAll) {
                invalidateTree();
            }
            fireEvents();
        }

        /// <summary>
        /// Timer handler of the GUI: raises the collected events.
        /// </summary>
        public void fireEventsTick(object a_sender, EventArgs a_args)
        {
            fireEvents();
        }

        /// <summary>
        /// Asks the GUI to highlight the named elements.
        /// </summary>
        public void flashGUIElements(IList<string> a_strGUIElementNames)
        {
            flashGUIElementsEvent?.Invoke(this, new CFlashGUIElementsEventArgs(a_strGUIElementNames));
        }

        /// <summary>
        /// The screen rectangle (a Rect) of the named GUI element, null when the GUI does not know
        /// it.
        /// </summary>
        public object getGUIElementRect(string a_strGUIElementName)
        {
            return getGUIElementRectCallback?.Invoke(a_strGUIElementName);
        }

        /// <summary>
        /// The screen rectangle (a Rect) of the tree node in the views, null when none shows it.
        /// </summary>
        public object getTreeNodeRect(IBaseTreeNode a_treeNode)
        {
            return getTreeNodeRectCallback?.Invoke(a_treeNode);
        }

        public void focusTreeNode(IBaseTreeNode a_treeNode)
        {
            focusTreeNodeCallback?.Invoke(a_treeNode);
        }

        /// <summary>
        /// Raised by flashTreeNodes with the caller's new list (see also flashInfos).
        /// </summary>
        public event EventHandler<CFlashItemsEventArgs> flashItemsEvent;

        /// <summary>
        /// The tree nodes to highlight, of every caller of flashTreeNodes.
        /// </summary>
        public IList<CFlashInfo> flashInfos
        {
            get
            {
                lock (m_flashInfos) {
                    return m_flashInfos.Values.SelectMany(l => l).ToList();
                }
            }
        }

        public void flashTreeNodes(IEnumerable<CFlashInfo> a_flashInfos, Guid a_guid)
        {
            lock (m_flashInfos) {
                List<CFlashInfo> flashInfos = a_flashInfos.ToList();
                if (flashInfos.Count == 0) {
                    m_flashInfos.Remove(a_guid);
                }
                else {
                    m_flashInfos[a_guid] = flashInfos;
                }
            }
            flashItemsEvent?.Invoke(this, new CFlashItemsEventArgs(a_guid, a_flashInfos));
        }

        #endregion

        #region virtual tree nodes

        /// <summary>
        /// Creates an empty virtual folder of that type as the last child of the parent.
        /// </summary>
        public ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_parent, IDirectoryType a_directoryType)
        {
            int nId = --m_nLastVirtualId;
            // a folder of the user: named "New folder" until the user renames it
            CTV4Directory directory = new CTV4Directory(database, nId) { nameId = "New folder", isNameEditable = true, individualFlag = true };
            CTV4DirectoryTreeNode node = new CTV4DirectoryTreeNode(database, nId, directory);
            node.directoryType = a_directoryType;
            addVirtualNode((CDirectoryTreeNode)a_parent, node);
            invalidateTree();
            return node;
        }

        /// <summary>
        /// Adds to the virtual folder a node that stands for a parameter or directory node of the
        /// tree (a linked directory shows as an empty folder of the given type).
        /// </summary>
        public void addVirtualTreeNode(ITV4DirectoryTreeNode a_directory, IBaseTreeNode a_linkedNode, IDirectoryType a_directoryType, bool a_bLast)
        {
            int nId = --m_nLastVirtualId;
            if (a_linkedNode is CTV4ParameterTreeNode) {
                addVirtualNode((CDirectoryTreeNode)a_directory, new CVirtualLinkedParameterTreeNode(database, nId, (CTV4ParameterTreeNode)a_linkedNode));
            }
            else if (a_linkedNode is CTV4DirectoryTreeNode) {
                CVirtualLinkedDirectoryTreeNode node = new CVirtualLinkedDirectoryTreeNode(database, nId, (CTV4DirectoryTreeNode)a_linkedNode);
                node.directoryType = a_directoryType;
                addVirtualNode((CDirectoryTreeNode)a_directory, node);
            }
            if (a_bLast) {
                invalidateTree();
                fireEvents();
            }
        }

        /// <summary>
        /// Removes a virtual folder with its nodes, or a virtual node; nodes of the module database
        /// can't be removed.
        /// </summary>
        public void deleteVirtualTreeNode(IBaseTreeNode a_node)
        {
            CBaseTreeNode node = (CBaseTreeNode)a_node;
            if (node.id >= 0) {
                throw new ArgumentException("Tree node " + node.id + " is no virtual node.");
            }
            node.parentNode?.removeChildNode(node);
            IEnumerable<IBaseTreeNode> nodes = node is CDirectoryTreeNode ? ((CDirectoryTreeNode)node).getAllTreeNodesInDirectory(true).Concat(new[] { node }) : new[] { node };
            foreach (IBaseTreeNode removed in nodes.ToList()) {
                database.currentTreeTable.removeNode(removed);
                lock (m_onlineDirectories) {
                    m_onlineDirectories.Remove(removed as ITV4DirectoryTreeNode);
                }
            }
            if (m_currentDirectory == node) {
                setCurrentDirectory(database.currentTreeTable.rootNode);
            }
            invalidateTree();
            fireEvents();
        }

        /// <summary>
        /// Adds the nodes to the virtual folder: a parameter node as a linked node, a directory
        /// node as a new folder of the type, named like it, with its parameters and subdirectories
        /// in the same way. Raises no events.
        /// </summary>
        public void addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_directory, List<IBaseTreeNode> a_nodes, IDirectoryType a_directoryType)
        {
            foreach (IBaseTreeNode node in a_nodes) {
                if (node is CTV4ParameterTreeNode) {
                    addVirtualNode((CDirectoryTreeNode)a_directory, new CVirtualLinkedParameterTreeNode(database, --m_nLastVirtualId, (CTV4ParameterTreeNode)node));
                }
                else if (node is CDirectoryTreeNode) {
                    ITV4DirectoryTreeNode folder = createVirtualDirectory(a_directory, a_directoryType);
                    folder.treeItemDirectory.currentLanguageName = ((CDirectoryTreeNode)node).directory.name;
                    addVirtualTreeNodesWithSubParameters(folder, node.childNodes.ToList(), a_directoryType);
                }
            }
        }

        /// <summary>
        /// Adds to the virtual folder a value parameter that the module database does not hold
        /// (its reads and writes are served by the add-on through the parameter events), with the
        /// first id from a_nStartID on that the tree and the database leave free. The decimals
        /// are the precision of the ANSI C format ("%0.3lf": 3).
        /// </summary>
        public ITV4TreeNode createVirtualValueParameter(string a_strName, ITV4DirectoryTreeNode a_directory, TTreeItemFlags a_flags, string a_strComment, string a_strHelp, string a_strFormat, string a_strUnit, double a_dMin, double a_dMax, double a_dDefault, string a_strCommunicationItem, int a_nStartID)
        {
            int nId = freeId(a_nStartID);
            Match precision = Regex.Match(a_strFormat ?? "", @"%[-+ 0#]*\d*\.(\d+)");
            int nDecimals = precision.Success ? int.Parse(precision.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
            CTV4ValueParameter parameter = CTV4ValueParameter.createVirtual(database, nId, a_strName, a_strComment, a_strHelp, a_strUnit, nDecimals, a_dMin, a_dMax, a_dDefault, a_strCommunicationItem);
            parameter.treeItemFlags = a_flags;
            return addVirtualParameter(a_directory, parameter);
        }

        /// <summary>
        /// Adds to the virtual folder a string parameter that the module database does not hold,
        /// served like the virtual value parameters (a string has no range: min and max are not used).
        /// </summary>
        public ITV4TreeNode createVirtualStringParameter(string a_strName, ITV4DirectoryTreeNode a_directory, TTreeItemFlags a_flags, string a_strComment, string a_strHelp, string a_strUnit, double a_dMin, double a_dMax, string a_strDefault, string a_strCommunicationItem, int a_nStartID)
        {
            int nId = freeId(a_nStartID);
            CTV4StringParameter parameter = CTV4StringParameter.createVirtual(database, nId, a_strName, a_strComment, a_strHelp, a_strUnit, a_strDefault, a_strCommunicationItem);
            parameter.treeItemFlags = a_flags;
            return addVirtualParameter(a_directory, parameter);
        }

        /// <summary>
        /// Adds to the virtual folder a combo parameter that the module database does not hold,
        /// served like the virtual value parameters; its choices are the entries, kept as the
        /// database's user table "VirtualCombo" + its id (columns Value, Name).
        /// </summary>
        public ITV4TreeNode createVirtualComboParameter(string a_strName, ITV4DirectoryTreeNode a_directory, TTreeItemFlags a_flags, string a_strComment, string a_strHelp, string a_strUnit, double a_dMin, double a_dMax, double a_dDefault, string a_strCommunicationItem, IList<CVirtualComboEntry> a_entries, int a_nStartID)
        {
            int nId = freeId(a_nStartID);
            CTurboDataTable choices = new CTurboDataTable("VirtualCombo" + id(nId));
            choices.addColumn("Value");
            choices.addColumn("Name");
            foreach (CVirtualComboEntry entry in a_entries.Where(e => e.value >= a_dMin && e.value <= a_dMax)) {
                choices.addRow(new[] { entry.value.ToString("R", CultureInfo.InvariantCulture), entry.name });
            }
            database.addUserTable(choices);
            CTV4ComboParameter parameter = CTV4ComboParameter.createVirtual(database, nId, a_strName, a_strComment, a_strHelp, a_strUnit, a_dDefault, a_strCommunicationItem, choices.name);
            parameter.treeItemFlags = a_flags;
            return addVirtualParameter(a_directory, parameter);
        }

        private ITV4TreeNode addVirtualParameter(ITV4DirectoryTreeNode a_directory, CBaseParameter a_parameter)
        {
            CTV4ParameterTreeNode node = new CTV4ParameterTreeNode(database, a_parameter.id, a_parameter);
            addVirtualNode((CDirectoryTreeNode)a_directory, node);
            return node;
        }

        private const string TABLE_VIRTUAL_TREE = "_VirtualTree";

        /// <summary>
        /// Writes the virtual folders of the type and their linked parameter nodes, in tree order,
        /// as table "_VirtualTree" (Type DIR or PAR, ID, Parent, Name, Link: the id of the linked
        /// node of the module tree), and the value parameters made by createVirtualValueParameter
        /// (Type VAL with their properties and value).
        /// </summary>
        public void saveVirtualTreeToDataset(CTurboDataSet a_dataSet, IDirectoryType a_directoryType)
        {
            CTurboDataTable table = new CTurboDataTable(TABLE_VIRTUAL_TREE);
            foreach (string strColumn in new[] { "Type", "ID", "Parent", "Name", "Link", "Comment", "Help", "Unit", "Decimals", "Min", "Max", "Default", "CommunicationItem", "Flags", "Value" }) {
                table.addColumn(strColumn);
            }
            foreach (IBaseTreeNode node in database.currentTreeTable.nodeList) {
                CTV4DirectoryTreeNode parent = node.parentTreeNode as CTV4DirectoryTreeNode;
                CTV4DirectoryTreeNode folder = node as CTV4DirectoryTreeNode;
                if (folder != null && folder.id < 0 && !(folder is CVirtualLinkedDirectoryTreeNode) && folder.directoryType == a_directoryType) {
                    table.addRow(new[] { "DIR", id(folder.id), id(parent.id), folder.directory.name, "" });
                }
                else if (node is CVirtualLinkedParameterTreeNode && parent != null && parent.directoryType == a_directoryType) {
                    table.addRow(new[] { "PAR", id(node.id), id(parent.id), "", id(((CVirtualLinkedParameterTreeNode)node).linkedTreeNode.id) });
                }
                else if (node is CTV4ParameterTreeNode && parent != null && parent.id < 0 && parent.directoryType == a_directoryType) {
                    CTV4ValueParameter parameter = (CTV4ValueParameter)((CTV4ParameterTreeNode)node).parameter;
                    table.addRow(new[] { "VAL", id(node.id), id(parent.id), parameter.name, "", parameter.comment, parameter.help, parameter.unit, id(parameter.getDecimalPlaces()),
                        parameter.minValue.ToString("R", CultureInfo.InvariantCulture), parameter.maxValue.ToString("R", CultureInfo.InvariantCulture),
                        parameter.defaultValue, parameter.communicationItem, id((int)parameter.treeItemFlags), parameter.Value });
                }
            }
            a_dataSet.addTable(table);
        }

        /// <summary>
        /// Makes the virtual folders of the table "_VirtualTree" again, of the type, with their
        /// value parameters: a folder whose parent is no folder of the table goes below the root;
        /// linked nodes the current tree lacks are left out. Raises no events.
        /// </summary>
        public void loadVirtualTreeFromDataset(CTurboDataSet a_dataSet, IDirectoryType a_directoryType)
        {
            CTurboDataTable table = a_dataSet.getTable(TABLE_VIRTUAL_TREE);
            if (table == null) {
                throw new InvalidDataException("The data set holds no table " + TABLE_VIRTUAL_TREE + ".");
            }
            Dictionary<string, ITV4DirectoryTreeNode> folders = new Dictionary<string, ITV4DirectoryTreeNode>();
            for (int i = 0; i < table.rowCount; i++) {
                ITV4DirectoryTreeNode parent;
                if (!folders.TryGetValue(table.getItem("Parent", i), out parent)) {
                    parent = (ITV4DirectoryTreeNode)database.currentTreeTable.rootNode;
                }
                if (table.getItem("Type", i) == "DIR") {
                    ITV4DirectoryTreeNode folder = createVirtualDirectory(parent, a_directoryType);
                    folder.treeItemDirectory.currentLanguageName = table.getItem("Name", i);
                    folders[table.getItem("ID", i)] = folder;
                    continue;
                }
                if (table.getItem("Type", i) == "VAL") {
                    CTV4ValueParameter parameter = CTV4ValueParameter.createVirtual(database, freeId(CBaseDatabase.parseInt(table.getItem("ID", i), 0)), table.getItem("Name", i),
                        table.getItem("Comment", i), table.getItem("Help", i), table.getItem("Unit", i), CBaseDatabase.parseInt(table.getItem("Decimals", i), 0),
                        CBaseDatabase.parseDouble(table.getItem("Min", i), double.MinValue), CBaseDatabase.parseDouble(table.getItem("Max", i), double.MaxValue),
                        CBaseDatabase.parseDouble(table.getItem("Default", i), 0), table.getItem("CommunicationItem", i));
                    parameter.treeItemFlags = (TTreeItemFlags)CBaseDatabase.parseInt(table.getItem("Flags", i), 0);
                    parameter.Value = table.getItem("Value", i);
                    addVirtualNode((CDirectoryTreeNode)parent, new CTV4ParameterTreeNode(database, parameter.id, parameter));
                    continue;
                }
                IBaseTreeNode linked;
                if (database.currentTreeTable.nodeDictionary.TryGetValue(CBaseDatabase.parseInt(table.getItem("Link", i), int.MinValue), out linked) && linked is CTV4ParameterTreeNode) {
                    addVirtualNode((CDirectoryTreeNode)parent, new CVirtualLinkedParameterTreeNode(database, --m_nLastVirtualId, (CTV4ParameterTreeNode)linked));
                }
            }
        }

        /// <summary>
        /// The first id from a_nStartID on that neither the tree nor the database uses.
        /// </summary>
        private int freeId(int a_nStartID)
        {
            int nId = a_nStartID;
            while (database.currentTreeTable.nodeDictionary.ContainsKey(nId) || database.getParameter(nId) != null) {
                nId++;
            }
            return nId;
        }

        private static string id(int a_nId)
        {
            return a_nId.ToString(CultureInfo.InvariantCulture);
        }

        private void addVirtualNode(CDirectoryTreeNode a_parent, CBaseTreeNode a_node)
        {
            a_parent.addChildNode(a_node);
            database.currentTreeTable.addNode(a_node);
        }

        /// <summary>
        /// Moves the nodes of a virtual folder before a_before (to the end of the folder for null),
        /// in the folder and in the tree's node list, whose order the saved virtual tree keeps.
        /// </summary>
        public void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_nodes, IBaseTreeNode a_before)
        {
            IList<IBaseTreeNode> nodeList = database.currentTreeTable.nodeList;
            foreach (IBaseTreeNode node in a_nodes.Where(n => n != a_before)) {
                IList<IBaseTreeNode> siblings = ((CBaseTreeNode)node).parentNode.childNodes;
                siblings.Remove(node);
                nodeList.Remove(node);
                if (a_before != null) {
                    siblings.Insert(siblings.IndexOf(a_before), node);
                    nodeList.Insert(nodeList.IndexOf(a_before), node);
                }
                else {
                    nodeList.Insert(nodeList.IndexOf(siblings.Count > 0 ? siblings[siblings.Count - 1] : ((CBaseTreeNode)node).parentNode) + 1, node);
                    siblings.Add(node);
                }
            }
            invalidateTree();
        }

        public void addDirectoryToOnlineMode(ITV4DirectoryTreeNode a_directory)
        {
            lock (m_onlineDirectories) {
                m_onlineDirectories.Add(a_directory);
            }
        }

        public void removeDirectoryFromOnlineMode(ITV4DirectoryTreeNode a_directory)
        {
            lock (m_onlineDirectories) {
                m_onlineDirectories.Remove(a_directory);
            }
        }

        #endregion

        #region file

        /// <summary>
        /// Name of the current file; empty for a new file.
        /// </summary>
        public string fileName
        {
            get { return m_strFileName; }
            set
            {
                string strFileName = value ?? "";
                if (strFileName == m_strFileName) {
                    return;
                }
                m_strFileName = strFileName;
                fileNameChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// True when values or customer data changed since the last load or save.
        /// </summary>
        public bool isModified()
        {
            return m_bModified || database.currentParameterTable.parameters.Values.OfType<CBaseParameter>().Any(p => p.modifiedFlag);
        }

        public void setModified()
        {
            m_bModified = true;
        }

        bool IApplicationRemoteControl.convertVersion(int a_nVersionNr, out bool a_bDataLossWarning, out bool a_bValuesChanged, out bool a_bHasVariableSettings)
        {
            convertVersion(a_nVersionNr, out a_bDataLossWarning, out a_bValuesChanged, out a_bHasVariableSettings);
            return database.versionTable.currentVersionNr == a_nVersionNr;
        }

        public void clearModified()
        {
            m_bModified = false;
            foreach (CBaseParameter parameter in database.currentParameterTable.parameters.Values.OfType<CBaseParameter>()) {
                parameter.modifiedFlag = false;
            }
        }

        /// <summary>
        /// Starts another instance of the program with a new file of the module.
        /// </summary>
        public void newFile(string a_strModuleKey, int a_nVersionNr, string[] a_strAddCommandLineArgs)
        {
            logicProvider.newFile(a_strModuleKey, a_nVersionNr, a_strAddCommandLineArgs);
        }

        /// <summary>
        /// Loads a file into the database. False when the user kept unsaved changes by cancelling.
        /// A file of another version switches the database to that version first.
        /// </summary>
        public bool loadFile(string a_strFileName)
        {
            CTroFile file = new CTroFile();
            file.readFromFile(a_strFileName);
            return loadFile(a_strFileName, file, TTV4Action.None);
        }

        /// <summary>
        /// Loads a file that has been read already (see loadFile(string)), running as the action;
        /// the ids of its parameters pass loadTroFileIDEvent. The module's GlobalPostRead runs as
        /// LoadFile before the file's values are applied and again after.
        /// </summary>
        public bool loadFile(string a_strFileName, ITroFile a_file, TTV4Action a_action)
        {
            if (!checkSaveRequired()) {
                return false;
            }
            CTroFile file = (CTroFile)a_file;
            startLoadingFileEvent?.Invoke(this, new CFileOperationEventArgs(file));
            int nFileVersion = CBaseDatabase.parseInt(file.headerData.version, database.versionTable.currentVersionNr);
            if (nFileVersion != database.versionTable.currentVersionNr) {
                changeVersion(nFileVersion);
            }
            CTroFile mapped = new CTroFile(file.projectData, file.headerData, mapIds(file.parameterData, loadTroFileIDEvent));
            globalPostRead(TTV4Action.LoadFile);
            operatingMode.run(a_action, () => { mapped.writeToDatabase(database); return true; });
            globalPostRead(TTV4Action.LoadFile);
            projectData = file.projectData;
            clearModified();
            fileName = a_strFileName;
            invalidateAll();
            fireEvents();
            return true;
        }

        /// <summary>
        /// Saves under the current name (asking for one when there is none); false when cancelled.
        /// </summary>
        public bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            return saveFileAskUserCallback != null && saveFileAskUserCallback(a_directoryTreeNode);
        }

        /// <summary>
        /// Asks for a file name and saves; false when cancelled.
        /// </summary>
        public bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            return saveFileAsAskUserCallback != null && saveFileAsAskUserCallback(a_directoryTreeNode);
        }

        /// <summary>
        /// Writes the values below the directory tree node (all values for the root) with the
        /// customer data to the file, which becomes the current file.
        /// </summary>
        public void saveFileAs(string a_strFileName, IBaseTreeNode a_directoryTreeNode)
        {
            projectData.lastModifiedTime = DateTime.Now;
            CTroFile read = new CTroFile(projectData, new CTroHeaderData(), new CTroParameterData());
            read.readFromDatabase(database, a_directoryTreeNode);
            CTroFile file = new CTroFile(projectData, read.headerData, mapIds(read.parameterData, saveTroFileIDEvent));
            saveFileEvent?.Invoke(this, new CFileOperationEventArgs(file));
            file.writeToFile(a_strFileName);
            clearModified();
            fileName = a_strFileName;
        }

        /// <summary>
        /// The parameters under the ids that the handlers of the event give them.
        /// </summary>
        private CTroParameterData mapIds(CTroParameterData a_parameters, EventHandler<CTroFileIDEventArgs> a_event)
        {
            CTroParameterData mapped = new CTroParameterData();
            foreach (CTroParameter parameter in a_parameters) {
                string strId = parameter.troItem;
                int nId;
                if (a_event != null && int.TryParse(strId, NumberStyles.Integer, CultureInfo.InvariantCulture, out nId)) {
                    CTroFileIDEventArgs args = new CTroFileIDEventArgs(nId);
                    a_event(this, args);
                    strId = id(args.id);
                }
                mapped.add(new CTroParameter(strId, parameter.Value, parameter.processed, parameter.type));
            }
            return mapped;
        }

        /// <summary>
        /// With unsaved changes, asks the user whether to save them. False when the user cancels
        /// (or the save is cancelled), true otherwise.
        /// </summary>
        public bool checkSaveRequired()
        {
            if (!isModified()) {
                return true;
            }
            IMessageBoxProvider messageBoxProvider = database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
            if (messageBoxProvider == null) {
                return true;
            }
            string strQuestion = database.language == "deu"
                ? "Die Daten wurden geändert. Sollen die Änderungen gespeichert werden?"
                : "The data has been changed. Do you want to save the changes?";
            switch (messageBoxProvider.Show(strQuestion, database.applicationTitle, ProviderMessageBoxButtons.YesNoCancel, ProviderMessageBoxIcon.Question)) {
                case ProviderMessageBoxResultEx.Yes:
                    return saveFile(database.currentTreeTable.rootNode);
                case ProviderMessageBoxResultEx.No:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region versions

        /// <summary>
        /// Converts the values to another version of the module: the database switches to that
        /// version and takes over the values of the parameters both versions have; then the
        /// module's ConvertVersion hook gets the old and the new version number.
        /// </summary>
        /// <param name="a_bDataLossWarning">Values of the old version that the new one has no parameter for.</param>
        /// <param name="a_bValuesChanged">Values the new version took over differently.</param>
        /// <param name="a_bHasVariableSettings">Parameters of the new version the old one lacked (they keep their defaults).</param>
        public void convertVersion(int a_nVersionNr, out bool a_bDataLossWarning, out bool a_bValuesChanged, out bool a_bHasVariableSettings)
        {
            int nOldVersionNr = database.versionTable.currentVersionNr;
            Dictionary<int, string> oldValues = database.currentParameterTable.parameters.ToDictionary(kvp => kvp.Key, kvp => ((CBaseParameter)kvp.Value).Value);
            changeVersion(a_nVersionNr);

            Dictionary<int, CBaseParameter> newParameters = database.currentParameterTable.parameters.ToDictionary(kvp => kvp.Key, kvp => (CBaseParameter)kvp.Value);
            a_bDataLossWarning = oldValues.Keys.Any(id => !newParameters.ContainsKey(id));
            a_bHasVariableSettings = newParameters.Keys.Any(id => !oldValues.ContainsKey(id));
            a_bValuesChanged = false;
            foreach (KeyValuePair<int, string> oldValue in oldValues) {
                CBaseParameter parameter;
                if (newParameters.TryGetValue(oldValue.Key, out parameter)) {
                    parameter.Value = oldValue.Value;
                    a_bValuesChanged |= parameter.Value != oldValue.Value;
                }
            }
            operatingMode.run(TTV4Action.Convert, () => database.callGlobalHook("ConvertVersion", new List<IDelayedOperation>(),
                new CConstantTreeItem(nOldVersionNr.ToString(CultureInfo.InvariantCulture)), new CConstantTreeItem(a_nVersionNr.ToString(CultureInfo.InvariantCulture))));
            setModified();
            invalidateAll();
            fireEvents();
        }

        /// <summary>
        /// Reloads the database in another version; the current directory becomes the root.
        /// </summary>
        private void changeVersion(int a_nVersionNr)
        {
            versionChangingEvent?.Invoke(this, EventArgs.Empty);
            try {
                database.loadDatabase(database.databaseFilename, a_nVersionNr);
            }
            catch (Exception) {
                versionNotChangedEvent?.Invoke(this, EventArgs.Empty);
                throw;
            }
            m_currentDirectory = null;
            setCurrentDirectory(database.currentTreeTable.rootNode);
            lock (m_pendingLock) {
                m_bAllChangedPending = true;
                m_bRebuildByDatabaseChange = true;
            }
            versionChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public CTV4VersionInfo getVersionInfo()
        {
            return logicProvider.getVersionInfo(database);
        }

        #endregion

        #region communication

        public bool isOnlineMode
        {
            get { return m_bOnlineMode; }
        }

        /// <summary>
        /// True while the device connection is in use (online mode or a running command).
        /// </summary>
        public bool isDeviceConnectionOpen
        {
            get { return m_bOnlineMode || communicationManager.isCommandRunning; }
        }

        /// <summary>
        /// Reads the values of the current directory and of the directories added to online mode
        /// from the device cyclically.
        /// </summary>
        public void goOnline()
        {
            if (m_bOnlineMode) {
                return;
            }
            m_bOnlineMode = true;
            lock (m_pendingLock) {
                m_bOnlineModeChangedPending = true;
                m_bDeviceConnectionChangedPending = true;
            }
            m_onlineTimer = new Timer(onlineCycle, null, 0, logicProvider.onlineTimerPeriod);
            fireEvents();
        }

        public void goOffline()
        {
            if (!m_bOnlineMode) {
                return;
            }
            m_bOnlineMode = false;
            m_onlineTimer.Dispose();
            m_onlineTimer = null;
            lock (m_pendingLock) {
                m_bOnlineModeChangedPending = true;
                m_bDeviceConnectionChangedPending = true;
            }
            fireEvents();
        }

        private void onlineCycle(object a_state)
        {
            // a cycle that is still running is not started twice
            if (Interlocked.Exchange(ref m_nOnlineCycleRunning, 1) == 1) {
                return;
            }
            try {
                ITV4DirectoryTreeNode directory = m_currentDirectory;
                if (!m_bOnlineMode || directory == null) {
                    return;
                }
                List<ITV4DirectoryTreeNode> directories;
                lock (m_onlineDirectories) {
                    directories = new[] { directory }.Concat(m_onlineDirectories).ToList();
                }
                List<CBaseParameter> parameters = directories.SelectMany(d => d.getAllTreeNodesInDirectory(false))
                    .Where(n => n.isItemVisible && n.isItemReadable)
                    .Select(n => n.treeItemParameter).OfType<CBaseParameter>().Distinct().ToList();
                parameters = announce(readOnlineParametersEvent, parameters);
                AsyncCommResult result = operatingMode.run(TTV4Action.Read, () => communicationManager.readParameters(parameters));
                lock (m_pendingLock) {
                    m_bParametersChangedPending = true;
                    if (result != AsyncCommResult.OK) {
                        m_onlineProblemPending = COnlineProblemEventArgs.OnlineModeProblemType.deviceBusy;
                    }
                }
            }
            catch (Exception) {
                lock (m_pendingLock) {
                    m_onlineProblemPending = COnlineProblemEventArgs.OnlineModeProblemType.error;
                }
                if (CApplicationConfig.stopOnlineModeOnError) {
                    m_bOnlineMode = false;
                    m_onlineTimer?.Dispose();
                    m_onlineTimer = null;
                    lock (m_pendingLock) {
                        m_bOnlineModeChangedPending = true;
                        m_bDeviceConnectionChangedPending = true;
                    }
                }
            }
            finally {
                Interlocked.Exchange(ref m_nOnlineCycleRunning, 0);
            }
        }

        /// <summary>
        /// Reads all readable parameters of the module from the device.
        /// </summary>
        public void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag)
        {
            List<CBaseParameter> parameters = announce(readParametersEvent, database.currentParameterTable.parameters.Values.OfType<CBaseParameter>().ToList());
            beginDeviceCommand("ReadCompleteDevice", () => operatingMode.run(TTV4Action.All, () => withGlobalHooks("Read", () => {
                AsyncCommResult result = communicationManager.readParameters(parameters);
                AsyncCommResult sifResult = readScreenModules();
                return result == AsyncCommResult.OK ? sifResult : result;
            })), a_callback, a_tag);
        }

        /// <summary>
        /// Reads the data of the screen modules (SIFs) that were opened from the device, after the
        /// parameters; a module that reports an error makes it a read with errors.
        /// </summary>
        private AsyncCommResult readScreenModules()
        {
            AsyncCommResult result = AsyncCommResult.OK;
            List<CTV4Directory> directories = database.currentTreeTable.nodeList.Select(n => n.treeItemDirectory).OfType<CTV4Directory>().Where(d => d.isSifCreated).Distinct().ToList();
            foreach (CTV4Directory directory in directories)
            {
                IfSIF4DataCore sif = directory.sif;
                sif.setCommunication(communicationManager.openConnection());
                if (sif.read(directory.sifItems, database, (n, e, s) => { }).hasError)
                {
                    result = AsyncCommResult.SuccessWithErrors;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes all writeable parameters of the module to the device.
        /// </summary>
        /// <param name="a_bOnlyVisible">Only parameters whose tree nodes the user sees at the current level.</param>
        public void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bOnlyVisible)
        {
            IEnumerable<IBaseTreeNode> nodes = database.currentTreeTable.rootNode.getAllTreeNodesInDirectory(true);
            if (a_bOnlyVisible) {
                nodes = nodes.Where(n => n.isItemVisible);
            }
            List<CBaseParameter> parameters = announce(writeParametersEvent, nodes.Select(n => n.treeItemParameter).OfType<CBaseParameter>().Distinct().ToList());
            beginDeviceCommand("WriteCompleteDevice", () => operatingMode.run(TTV4Action.All, () => {
                database.currentMainTable.globalValidate();
                return withGlobalHooks("Write", () => communicationManager.writeParameters(parameters));
            }), a_callback, a_tag);
        }

        /// <summary>
        /// Reads the parameters of the nodes from the device (see parametersOf); the views show the
        /// command as usual whatever the GUI mode, with its progress unless a_bShowProgress is false
        /// (the trend viewer's own online reads).
        /// </summary>
        public void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, GUIModeHandling a_guiModeHandling, asyncCommunicationDelegate a_callback = null, object a_tag = null)
        {
            List<CBaseParameter> parameters = announce(readParametersEvent, parametersOf(a_treeNodes, a_bIncludeChildren));
            beginDeviceCommand("ReadTreeNodes", () => operatingMode.run(TTV4Action.Read, () => communicationManager.readParameters(parameters)), a_callback, a_tag, a_bShowProgress);
        }

        /// <summary>
        /// Writes the parameters of the nodes to the device (see parametersOf).
        /// </summary>
        public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, GUIModeHandling a_guiModeHandling, asyncCommunicationDelegate a_callback = null, object a_tag = null)
        {
            List<CBaseParameter> parameters = announce(writeParametersEvent, parametersOf(a_treeNodes, a_bIncludeChildren));
            beginDeviceCommand("WriteTreeNodes", () => operatingMode.run(TTV4Action.Write, () => communicationManager.writeParameters(parameters)), a_callback, a_tag);
        }

        public void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, asyncCommunicationDelegate a_callback, object a_tag)
        {
            beginReadTreeNodes(a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bShowErrorMessages, a_bRefreshFirmwareCache, GUIModeHandling.Normal, a_callback, a_tag);
        }

        /// <summary>
        /// Writes the parameters of the nodes (see parametersOf); see IApplicationRemoteControl for
        /// the range check, the read back and the dependent parameters.
        /// </summary>
        public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, asyncCommunicationDelegate a_callback, bool a_bCheckRange, bool a_bReadBack, bool a_bWithDependents, object a_tag)
        {
            List<CBaseParameter> parameters = parametersOf(a_treeNodes, a_bIncludeChildren);
            if (a_bWithDependents) {
                parameters = parameters.Concat(parameters.SelectMany(p => p.getDirectCommunicationDependetParameters()).OfType<CBaseParameter>()).Distinct().ToList();
            }
            List<CBaseParameter> outOfRange = a_bCheckRange ? parameters.Where(p => p.upperLimitFlag || p.lowerLimitFlag).ToList() : new List<CBaseParameter>();
            foreach (CBaseParameter parameter in outOfRange) {
                parameter.errorMessage = "Value " + parameter.Value + " outside the range " + parameter.minValue.ToString(CultureInfo.InvariantCulture) + " ... " + parameter.maxValue.ToString(CultureInfo.InvariantCulture);
            }
            parameters = announce(writeParametersEvent, parameters.Except(outOfRange).ToList());
            beginDeviceCommand("WriteTreeNodes", () => operatingMode.run(TTV4Action.Write, () => {
                AsyncCommResult result = communicationManager.writeParameters(parameters);
                if (a_bReadBack) {
                    AsyncCommResult readResult = communicationManager.readParameters(parameters);
                    result = result == AsyncCommResult.OK ? readResult : result;
                }
                return outOfRange.Count > 0 && result == AsyncCommResult.OK ? AsyncCommResult.SuccessWithErrors : result;
            }), a_callback, a_tag);
        }

        /// <summary>
        /// Writes the parameters of the nodes as the overload with range check does, without read
        /// back; with a_withBlockingError a parameter that could not be written fails the write
        /// (Error instead of SuccessWithErrors). The communication libraries here write without a
        /// device password, so a_useCurrentPassword changes nothing.
        /// </summary>
        public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, GUIModeHandling a_guiModeHandling, asyncCommunicationDelegate a_callback, bool a_bCheckRange, bool a_withBlockingError, bool a_useCurrentPassword, object a_tag = null)
        {
            asyncCommunicationDelegate callback = a_callback;
            if (a_withBlockingError && a_callback != null) {
                callback = (result, bVersionConverted, tag) => a_callback(result == AsyncCommResult.SuccessWithErrors ? AsyncCommResult.Error : result, bVersionConverted, tag);
            }
            beginWriteTreeNodes(a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bShowErrorMessages, a_bRefreshFirmwareCache, callback, a_bCheckRange, false, false, a_tag);
        }

        /// <summary>
        /// Connects to the device for a run of reads and writes; OK when connected.
        /// </summary>
        public void beginConnectToDevice(Guid a_sessionId, asyncCommunicationDelegate a_callback, bool a_bShowProgress, bool a_bShowErrorMessages, object a_tag)
        {
            beginDeviceCommand("ConnectToDevice", () => {
                if (!communicationManager.openConnection().isDeviceConnected) {
                    return AsyncCommResult.Error;
                }
                lock (m_connectionSessions) {
                    m_connectionSessions.Add(a_sessionId);
                }
                return AsyncCommResult.OK;
            }, a_callback, a_tag);
        }

        /// <summary>
        /// Ends the run; the connection closes when no run is left.
        /// </summary>
        public void beginDisconnectFromDevice(Guid a_sessionId, asyncCommunicationDelegate a_callback, bool a_bShowProgress, object a_tag)
        {
            beginDeviceCommand("DisconnectFromDevice", () => {
                bool bLast;
                lock (m_connectionSessions) {
                    m_connectionSessions.Remove(a_sessionId);
                    bLast = m_connectionSessions.Count == 0;
                }
                IClientConnection connection = communicationManager.clientConnection;
                if (bLast && connection != null && connection.isDeviceConnected) {
                    connection.disconnectFromDevice();
                }
                return AsyncCommResult.OK;
            }, a_callback, a_tag);
        }

        /// <summary>
        /// Tells the handlers of the event which parameters are about to be read or written; those
        /// they remove from the list are left out.
        /// </summary>
        private List<CBaseParameter> announce(EventHandler<CParameterCommunicationEventArgs> a_event, List<CBaseParameter> a_parameters)
        {
            if (a_event == null) {
                return a_parameters;
            }
            CParameterCommunicationEventArgs args = new CParameterCommunicationEventArgs(a_parameters.Cast<IBaseParameter>().ToList());
            a_event(this, args);
            return a_parameters.Where(p => args.communicationParameters.Contains(p)).ToList();
        }

        /// <summary>
        /// Runs a complete device read or write between the module's global hooks (GlobalPreRead and
        /// GlobalPostRead, GlobalPreWrite and GlobalPostWrite); a pre hook that fails cancels it. The
        /// post hook of a read or write the user cancelled runs with the action marked ePause.
        /// </summary>
        private AsyncCommResult withGlobalHooks(string a_strAction, Func<AsyncCommResult> a_work)
        {
            List<IDelayedOperation> delayedOperations = new List<IDelayedOperation>();
            if (!database.callGlobalHook("GlobalPre" + a_strAction, delayedOperations)) {
                return AsyncCommResult.UserAbort;
            }
            AsyncCommResult result = a_work();
            TTV4Action action = result == AsyncCommResult.UserAbort ? operatingMode.getAction() | TTV4Action.ePause : operatingMode.getAction();
            operatingMode.run(action, () => database.callGlobalHook("GlobalPost" + a_strAction, delayedOperations));
            return result;
        }

        /// <summary>
        /// Runs the module's GlobalPostRead as the action outside a device read: at the start
        /// (Start) and around a file load (LoadFile). As after a read its answer changes nothing;
        /// a hook that throws ends the caller's work with its exception.
        /// </summary>
        public void globalPostRead(TTV4Action a_action)
        {
            operatingMode.run(a_action, () => database.callGlobalHook("GlobalPostRead", new List<IDelayedOperation>()));
        }

        /// <summary>
        /// A communication setting of the current protocol (a column of its row in the module's
        /// table "_Protocols"); null when the protocol has none.
        /// </summary>
        public string getCommunicationParamameter(string a_strName)
        {
            return database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue(a_strName);
        }

        public string[] getCommunicationParameterNames()
        {
            return ((CBaseSdcTable)database.currentMainTable.currentSdcProtocolTable).communicationParameters.Keys.ToArray();
        }

        /// <summary>
        /// Hands changed communication parameters to the current protocol's library.
        /// </summary>
        public void setCommunicationParams(SortedList<string, string> a_parameters)
        {
            communicationManager.communicationInterface?.setCommunicationParameters(a_parameters);
        }

        public void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            beginDeviceCommand("ConnectionDialog", () => { communicationManager.showConnectionDialog(); return AsyncCommResult.OK; }, a_callback, a_tag);
            communicationChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void beginShowServerDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            beginDeviceCommand("ServerDialog", () => { communicationManager.showServerDialog(); return AsyncCommResult.OK; }, a_callback, a_tag);
            communicationChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void beginDeviceCommand(string a_strName, Func<AsyncCommResult> a_work, asyncCommunicationDelegate a_callback, object a_tag, bool a_bShowProgress = true)
        {
            lock (m_pendingLock) {
                m_bDeviceConnectionChangedPending = true;
            }
            communicationManager.beginCommand(a_strName, a_work, onCommandCompleted(a_callback), a_tag, a_bShowProgress);
        }

        /// <summary>
        /// After a command: the changes are shown and the caller's callback runs on the GUI thread.
        /// </summary>
        private asyncCommunicationDelegate onCommandCompleted(asyncCommunicationDelegate a_callback)
        {
            return (result, bVersionConverted, tag) => {
                lock (m_pendingLock) {
                    m_bParametersChangedPending = true;
                    m_bDeviceConnectionChangedPending = true;
                }
                if (a_callback == null) {
                    return;
                }
                if (invokeObject != null && invokeObject.isInvokeRequired) {
                    invokeObject.beginInvoke(a_callback, result, bVersionConverted, tag);
                }
                else {
                    a_callback(result, bVersionConverted, tag);
                }
            };
        }

        #endregion
    }
}
