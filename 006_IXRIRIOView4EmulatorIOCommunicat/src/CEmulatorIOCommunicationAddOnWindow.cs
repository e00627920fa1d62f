/*
 * Hosts a dockable add-on window that exposes emulator devices, reached over TCP endpoints, as
 * virtual parameters in the application's tree. Each added endpoint gets one virtual directory
 * whose child parameters map to a shared CDeviceCommunication in m_parametersCommDict. The
 * application's read, write and online-read events claim the parameters found in that dictionary
 * and exchange values with the device, once per distinct connection. Online reads repeat every
 * second until online mode ends. The directory tree is saved to and restored from a per-module
 * default file, user-chosen files and the project file, and each load rebuilds the
 * parameter-to-connection map from the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Win32;
using System.IO;
using System.Globalization;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using IXRIRIO.EmulatorIOCommunication;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Net;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
    /// <summary>
    /// Interaction logic for CEmulatorIOCommunicationAddOnWindow.xaml
    /// </summary>
    public partial class CEmulatorIOCommunicationAddOnWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        private static readonly Guid GUID = new Guid("D3851227-9EED-402C-A9FD-F9EB9740865C");

        public event EventHandler visiblityRequestedEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Maps each virtual parameter to its device connection; all parameters of one directory
        /// share the same connection object, so lookups by connection find every parameter it
        /// serves.
        /// </summary>
        private Dictionary<IBaseParameter, CDeviceCommunication> m_parametersCommDict = new Dictionary<IBaseParameter, CDeviceCommunication>();
        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_applicationRemoteControl;

        /// <summary>
        /// Polls the online parameter set; it is created disabled and only started by an online
        /// read request, then stopped when online mode turns off.
        /// </summary>
        private DispatcherTimer m_onlineTimer = new DispatcherTimer();

        /// <summary>
        /// Parameter set captured by the last online read request and re-read on each timer tick.
        /// </summary>
        private IBaseParameter[] m_onlineParameters;

        #region create output values

        /// <summary>
        /// Start ID passed when creating virtual parameters; startAddOn may replace it with the
        /// ParameterStartID setting.
        /// </summary>
        private int m_nParameterStartID = 10000;

        #endregion

        public CEmulatorIOCommunicationAddOnWindow()
        {
            // Created before InitializeComponent so the collection is not null while the XAML
            // loads.
            createdDirectoryTreeNodes = new ObservableCollection<ITV4DirectoryTreeNode>();
            InitializeComponent();
        }

        #region IAddOnWindow interface

        public Guid guid
        {
            get { return GUID; }
        }

        public TDockSituations defaultDock
        {
            get { return TDockSituations.dockRight; }
        }

        public TDockSituations allowedDocking
        {
            get { return TDockSituations.dockLeft | TDockSituations.dockTop | TDockSituations.dockRight | TDockSituations.dockBottom | TDockSituations.floating | TDockSituations.multiDock | TDockSituations.dockMaximized; }
        }

        public Guid mergeWithWindow
        {
            get { return Guid.Empty; }
        }

        public int order
        {
            get { return 3000; }
        }

        public object frameworkElement
        {
            get { return this; }
        }

        public string windowTitle
        {
            get { return "EmulatorIOCommunication"; }
        }

        public TSize requestedSize
        {
            get { return new TSize(300, 300); }
        }

        #endregion

        /// <summary>
        /// Directory nodes owned by this window, one per added connection or per matching directory
        /// found after a load; clear and the remove button work from this list.
        /// </summary>
        public ObservableCollection<ITV4DirectoryTreeNode> createdDirectoryTreeNodes { get; private set; }

        /// <summary>
        /// Must run before startAddOn or any button use, because every other method relies on
        /// m_applicationRemoteControl and m_database set here.
        /// </summary>
        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");

            m_applicationRemoteControl.readParametersEvent += m_applicationRemoteControl_readParametersEvent;
            m_applicationRemoteControl.readOnlineParametersEvent += m_applicationRemoteControl_readOnlineParametersEvent;
            m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_isOnlineModeChangedEvent;
            m_applicationRemoteControl.writeParametersEvent += m_applicationRemoteControl_writeParametersEvent;

            // One-second polling is wired here but stays off until an online read request arrives.
            m_onlineTimer.Tick += m_onlineTimer_Tick;
            m_onlineTimer.Interval = TimeSpan.FromSeconds(1);
            m_onlineTimer.IsEnabled = false;

            // Exposes loadFromFile as a named command; loadFromFile marshals itself onto the UI
            // thread, so callers on other threads are handled.
            m_applicationRemoteControl.registerCommand("EmulatorIOCommunication.loadFromFile", new Action<string>(loadFromFile));
            m_applicationRemoteControl.startLoadingFileEvent += m_applicationRemoteControl_startLoadingFileEvent;
            m_applicationRemoteControl.saveFileEvent += m_applicationRemoteControl_saveFileEvent;
        }

        /// <summary>
        /// Read by startAddOn, so it has to be assigned before that call or the lookup there
        /// throws.
        /// </summary>
        internal Dictionary<string, string> otherSettings { get; set; }

        private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            // Leaving online mode stops polling; entering it only refreshes the buttons, since
            // polling starts on the next online read request.
            if (m_applicationRemoteControl.isOnlineMode == false)
            {
                m_onlineTimer.Stop();
            }
            enableDisableButtons();
        }

        private void m_onlineTimer_Tick(object sender, EventArgs e)
        {
            readParameters(m_onlineParameters);
        }

        private void m_applicationRemoteControl_writeParametersEvent(object sender, CParameterCommunicationEventArgs a_args)
        {
            // ToArray materializes the owned parameters first, so the removal loop does not change
            // the collection the query is still reading.
            var application_parameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();

            // Removing the claimed parameters leaves only those that other handlers must still
            // write.
            foreach (var parameter in application_parameters) { a_args.communicationParameters.Remove(parameter); }

            writeParameters(application_parameters);
        }

        private void m_applicationRemoteControl_readParametersEvent(object sender, CParameterCommunicationEventArgs a_args)
        {
            var myParameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();

            foreach (var p in myParameters) { a_args.communicationParameters.Remove(p); }

            readParameters(myParameters);
        }

        private void m_applicationRemoteControl_readOnlineParametersEvent(object sender, CParameterCommunicationEventArgs a_args)
        {
            // Only parameters present in the dictionary are claimed; with none claimed the timer
            // still starts and each tick reads an empty set.
            var myParameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();

            m_onlineParameters = myParameters;

            foreach (var p in myParameters) { a_args.communicationParameters.Remove(p); }

            // No immediate read happens here; the first values arrive on the first tick, about one
            // second later.
            m_onlineTimer.Start();
        }

        /// <summary>
        /// Reads each distinct connection once, then copies output IO values into parameters. A
        /// failed exchange marks every parameter of that connection with the error and skips it in
        /// the copy pass.
        /// </summary>
        private void readParameters(IEnumerable<IBaseParameter> a_myParameters)
        {
            // Errors are reset first because the copy pass below uses a null errorMessage to tell
            // which parameters had a successful exchange.
            foreach (var parameter in a_myParameters) { ((ITV4Parameter)parameter).errorMessage = null; }

            DateTime dateTimeNow = DateTime.Now;

            // Grouping by connection means two parameters on one device cause one sendReceive, not
            // two; any parameter missing from the dictionary makes this lookup throw.
            var devCommGrouped = a_myParameters.GroupBy(parameter => m_parametersCommDict[parameter]);

            using var devComEnumerator = devCommGrouped.Select(gprs => gprs.Key).GetEnumerator();

            while(devComEnumerator.MoveNext())
            {
                var devComm = devComEnumerator.Current;

                try
                {
                    devComm.sendReceive();
                }
                catch (Exception ex)
                {
                    foreach (var parameter in a_myParameters.Where(p => (m_parametersCommDict[p] == devComm)).Cast<ITV4Parameter>())
                    {
                        parameter.errorMessage = ex.Message;
                        parameter.lastDeviceTime = dateTimeNow;
                    }
                }
            }

            foreach (var parameter in a_myParameters.Cast<ITV4Parameter>())
            {
                // A parameter reads from the output IO (isInput false) whose name and unit both
                // match; with no such IO it keeps its old value.
                IIOInfo parameterIoInfo = m_parametersCommDict[parameter].IOs.FirstOrDefault(iO => (iO.isInput == false && iO.unit == parameter.unit && iO.name == parameter.name));
                if (parameterIoInfo != null && parameter.errorMessage == null)
                {
                    // The round-trip format with the invariant culture produces text that parses
                    // back to the same double whatever the UI culture is.
                    string parameterIOValue = parameterIoInfo.Value.ToString("r", CultureInfo.InvariantCulture);
                    parameter.setValueAndParameterSource(parameterIOValue, TParameterDataSource.device);
                    parameter.lastDeviceTime = dateTimeNow;
                }
            }
        }

        /// <summary>
        /// Works in two passes: first it sets the value on the matching input IO of each parameter
        /// and collects those IOs per connection, then it sends each connection's collected IOs in
        /// one exchange.
        /// </summary>
        private void writeParameters(IEnumerable<IBaseParameter> a_myParameters)
        {
            DateTime dateTimeNow = DateTime.Now;
            Dictionary<CDeviceCommunication, List<IIOInfo>> devCommIoInfos = new Dictionary<CDeviceCommunication, List<IIOInfo>>();

            using (var paramEnumerator = a_myParameters.GetEnumerator())
            {
                while(paramEnumerator.MoveNext())
                {
                    ITV4Parameter parameter = (ITV4Parameter)paramEnumerator.Current;
                    CDeviceCommunication deviceCommunication = m_parametersCommDict[parameter];

                    // A connection that is not yet connected does one exchange first so its IO
                    // list exists; if that fails the parameter gets the error and is skipped.
                    if (deviceCommunication.isConnected == false)
                    {
                        try
                        {
                            deviceCommunication.sendReceive();
                        }
                        catch (Exception ex)
                        {
                            parameter.errorMessage = ex.Message;
                            parameter.lastDeviceTime = dateTimeNow;
                            continue;
                        }
                    }

                    // Writes go to the input IO with the same name and unit; a parameter without
                    // such an IO is left unchanged and is not sent.
                    IIOInfo deviceIoInfo = deviceCommunication.IOs.FirstOrDefault(iO => (iO.isInput && iO.unit == parameter.unit && iO.name == parameter.name));
                    if (deviceIoInfo != null)
                    {
                        deviceIoInfo.Value = parameter.doubleValue;

                        parameter.errorMessage = null;
                        // The source and time are set before sending; if the later exchange fails,
                        // the catch below adds the error message.
                        parameter.parameterSource = TParameterDataSource.device;
                        parameter.lastDeviceTime = dateTimeNow;

                        if (!devCommIoInfos.ContainsKey(deviceCommunication))
                        {
                            devCommIoInfos.Add(deviceCommunication, new List<IIOInfo>());
                        }

                        devCommIoInfos[deviceCommunication].Add(deviceIoInfo);
                    }
                }
            }

            // Iterates distinct connections again; connections whose parameters had no matching
            // input IO are skipped by the ContainsKey check.
            using var enumerator = a_myParameters.GroupBy(parameter => m_parametersCommDict[parameter]).Select(gprs => gprs.Key).GetEnumerator();

            while(enumerator.MoveNext())
            {
                var devComm = enumerator.Current;

                try
                {
                    if (devCommIoInfos.ContainsKey(devComm))
                    {
                        devComm.sendReceive(0 , true , devCommIoInfos[devComm]);
                    }
                }
                catch (Exception ex)
                {
                    // On failure every parameter of that connection gets the error, including
                    // those that had no matching IO.
                    foreach (var parameter in a_myParameters.Where(param => (m_parametersCommDict[param] == devComm)).Cast<ITV4Parameter>())
                    {
                        parameter.errorMessage = ex.Message;
                        parameter.lastDeviceTime = dateTimeNow;
                    }
                }
            }
        }

        private void m_ctrlAddButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                addConnection(m_ctrlConnectionTextBox.Text);
            }
            catch (Exception ex)
            {
                // Parsing or connection errors from addConnection end here and are shown in a
                // dialog instead of escaping the click handler.
                CHandledExceptionDlg.show(ex);
            }
        }

        /// <summary>
        /// Connects once to learn the server title and IOs, then creates one virtual directory with
        /// one parameter per distinct IO name. Each parameter stores the address text as its
        /// communication item, which updateInternalData later uses to rebuild the connection after
        /// a load.
        /// </summary>
        private void addConnection(string a_strServerAddress)
        {
            CDeviceCommunication devComm = createDeviceConnection(a_strServerAddress);

            ITV4DirectoryTreeNode treeNode = null;

            // send/receive one time for information and IOs
            devComm.sendReceive(0, true, null);

            // create directory tree node and parameters
            treeNode = m_applicationRemoteControl.createVirtualDirectory(m_database.currentTreeTable.rootNode, CEmulatorIOCommunicationDirectoryType.singelton);          

            // The directory is labelled with the title reported by the device in the first
            // exchange.
            treeNode.treeItemDirectory.currentLanguageName = devComm.serverTitle;

            // Sorting then grouping by name merges an input and an output of the same name into
            // one parameter; more than two IOs sharing a name throws NotSupportedException.
            foreach (var groupedIo in devComm.IOs.OrderBy(io => io.name).GroupBy(io => io.name))
            {
                if (groupedIo.Count() > 2)
                {
                    throw new NotSupportedException("Mehrfache Benamung der IOs");
                }

                bool isAnyInput = groupedIo.Any(x => x.isInput);
                bool isAnyOutput = groupedIo.Any(x => x.isInput == false);

                // Every parameter is visible; it becomes writeable only when its name has at least
                // one input IO, so output-only names stay read-only.
                TTreeItemFlags parameterFlags = TTreeItemFlags.item_visible;

                if (isAnyInput)
                {
                    // if at least one input at local site
                    parameterFlags |= TTreeItemFlags.item_writeable;
                }

                if (isAnyOutput)
                {
                    // if one output
                    parameterFlags |= TTreeItemFlags.None;
                }

                if (isAnyOutput && isAnyInput == false)
                {
                    // if only outputs
                    parameterFlags &= ~TTreeItemFlags.item_writeable;
                }

                IIOInfo firstIoInfo = groupedIo.First();
                IIOInfo outputIoInfo = groupedIo.FirstOrDefault(x => x.isInput == false);

                // Builds a printf-style format from the first IO's decimal places, for example 2
                // gives "%0.2lf".
                string formatText = "%0." + (firstIoInfo.decimalPlaces) + "lf";

                // Name, unit, min and max come from the first IO in the sorted group; min is
                // passed twice.
                ITV4TreeNode parameter = m_applicationRemoteControl.createVirtualValueParameter(firstIoInfo.name,
                                                                                                treeNode,
                                                                                                (parameterFlags),
                                                                                                "",
                                                                                                "",
                                                                                                formatText,
                                                                                                firstIoInfo.unit,
                                                                                                firstIoInfo.min,
                                                                                                firstIoInfo.max,
                                                                                                firstIoInfo.min,
                                                                                                a_strServerAddress,
                                                                                                m_nParameterStartID);

                // set current value
                if (outputIoInfo != null)
                {
                    // When the name has an output IO, its current value from the first exchange
                    // becomes the starting value, marked as coming from the device.
                    parameter.treeItemParameter.errorMessage = null;
                    parameter.treeItemParameter.setValueAndParameterSource(outputIoInfo.Value.ToString("r", CultureInfo.InvariantCulture), TParameterDataSource.device);
                    ((ITV4Parameter)parameter.treeItemParameter).lastDeviceTime = DateTime.Now;
                }

                // create entry in dictionary
                m_parametersCommDict.Add(parameter.treeItemParameter, devComm);
            }

            createdDirectoryTreeNodes.Add(treeNode);

            // Events are fired only after all parameters exist, so listeners see the complete
            // directory.
            m_applicationRemoteControl.fireEvents(true);
            m_applicationRemoteControl.openDirectory(treeNode);

            // Selecting the new node in the list triggers SelectionChanged, which refreshes the
            // button states.
            m_ctrlListBox.SelectedItem = treeNode;
        }

        /// <summary>
        /// Splits at the first colon: the left part goes to IPAddress.Parse and the right part to
        /// int.Parse. Text without a colon gives IndexOf -1 and Substring throws; each exception
        /// reaches the caller.
        /// </summary>
        private CDeviceCommunication createDeviceConnection(string a_strServerAddress)
        {
            string strIP = a_strServerAddress.Substring(0 , a_strServerAddress.IndexOf(':'));
            string strPort = a_strServerAddress.Substring(a_strServerAddress.IndexOf(':') + 1);

            return new CDeviceCommunication(new IPEndPoint(IPAddress.Parse(strIP) , int.Parse(strPort)) , new CWPFInvokeWrapper(this) , 1000 , true);
        }

        private void listBoxItem_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            m_applicationRemoteControl.openDirectory(((ListBoxItem)sender).DataContext as ITV4DirectoryTreeNode);
        }

        private void m_ctrlListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            enableDisableButtons();
        }

        private void enableDisableButtons()
        {
            // While online, every editing button is disabled; Remove also needs a selected
            // directory.
            m_ctrlRemoveButton.IsEnabled = (m_ctrlListBox.SelectedItem != null && m_applicationRemoteControl.isOnlineMode == false);
            m_ctrlAddButton.IsEnabled = m_applicationRemoteControl.isOnlineMode == false;
            m_ctrlNewButton.IsEnabled = m_applicationRemoteControl.isOnlineMode == false;
            m_ctrlOpenButton.IsEnabled = m_applicationRemoteControl.isOnlineMode == false;
            m_ctrlSaveAsButton.IsEnabled = m_applicationRemoteControl.isOnlineMode == false;
        }

        private void m_ctrlRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlListBox.SelectedItem == null) return;

            // Opens the root first so the directory about to be deleted is no longer the open one.
            m_applicationRemoteControl.openDirectory(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode);
            removeConnection(m_ctrlListBox.SelectedItem as ITV4DirectoryTreeNode);
        }

        /// <summary>
        /// Unmaps the directory's parameters, disposes their connection when nothing else uses it,
        /// and deletes the directory from the tree and from the owned list.
        /// </summary>
        private void removeConnection(ITV4DirectoryTreeNode a_TV4DirectoryTreeNode)
        {
            CDeviceCommunication devComm = null;
            foreach (var node in a_TV4DirectoryTreeNode.childNodes)
            {
                // All children of one directory map to the same connection, so it is disposed once
                // after the loop, unless other parameters still use it. An empty directory disposes nothing.
                devComm = m_parametersCommDict[node.treeItemParameter];
                m_parametersCommDict.Remove(node.treeItemParameter);
            }

            if (devComm != null && m_parametersCommDict.ContainsValue(devComm) == false)
            {
                devComm.Dispose();
            }

            m_applicationRemoteControl.deleteVirtualTreeNode(a_TV4DirectoryTreeNode);

            createdDirectoryTreeNodes.Remove(a_TV4DirectoryTreeNode);

            m_applicationRemoteControl.fireEvents(false);
        }

        /// <summary>
        /// The start ID setting is applied before any load so parameters created afterwards use it.
        /// </summary>
        internal void startAddOn()
        {
            string strParameterStartID;
            otherSettings.TryGetValue("ParameterStartID" , out strParameterStartID);
            if(string.IsNullOrEmpty(strParameterStartID)==false)
            {
                m_nParameterStartID = int.Parse(strParameterStartID);
            }
            
            bool bLoadHasBeenPerformed=false;
            foreach(var strArgument in Environment.GetCommandLineArgs())
            {
                // The prefix check runs on a lower-cased copy, but Substring reads the original
                // argument, so the file path keeps its case; 29 is the prefix length, so only the
                // text after the colon remains. Each matching argument loads its file.
                if( strArgument.ToLowerInvariant().StartsWith("/loademulatoriocommunication:" , StringComparison.Ordinal) == true)
                {
                    loadFromFile(strArgument.Substring(29));
                    bLoadHasBeenPerformed=true;
                }
            }

            
            // The default file is loaded only when no command-line file was given.
            if(bLoadHasBeenPerformed==false)
            {
                loadDefaultConnections();        
            }

            // Hooking Closing makes the current tree get saved to the default file on exit.
            Application.Current.MainWindow.Closing += MainWindow_Closing;
        }

        private void MainWindow_Closing(object sender , System.ComponentModel.CancelEventArgs e)
        {
            // Another handler already cancelled the close, so nothing is saved while the window
            // stays open.
            if (e.Cancel)
            {
                return;
            }

            saveDefaultConnections();
        }

        private void saveDefaultConnections()
        {
            saveToFile(Path.Combine(getUserFolderPath(),getDefaultFileName()));
        }

        /// <summary>
        /// Only the XML write is guarded; a failure shows a dialog and the caller continues.
        /// </summary>
        private void saveToFile(string a_strFilename)
        {
            CTurboDataSet dataSet = new CTurboDataSet();

            m_applicationRemoteControl.saveVirtualTreeToDataset(dataSet , CEmulatorIOCommunicationDirectoryType.singelton);

            try
            {
                dataSet.saveXml(a_strFilename);
            }
            catch (Exception ex)
            {
                CHandledExceptionDlg.show(ex);
            }
        }

        private void loadDefaultConnections()
        {
            loadFromFile(Path.Combine(getUserFolderPath() , getDefaultFileName()));
        }

        /// <summary>
        /// Loads a saved tree into the database, then rebuilds the owned directories and connection
        /// map from it. A missing file is skipped silently, which covers the first start with no
        /// default file. Existing directories are not removed here; the Open button calls clear
        /// first.
        /// </summary>
        private void loadFromFile(string a_strFilename)
        {
            CWPFInvokeWrapper invokeWrapper = new CWPFInvokeWrapper(this);
            // The registered command may be invoked from another thread, so the call re-enters
            // itself on the UI thread and returns.
            if (invokeWrapper.isInvokeRequired)
            {
                invokeWrapper.invoke(new Action<string>(loadFromFile), a_strFilename);
                return;
            }
            
            if (File.Exists(a_strFilename))
            {
                try
                {
                    CTurboDataSet dataSet = new CTurboDataSet();

                    dataSet.readXml(a_strFilename);

                    m_applicationRemoteControl.loadVirtualTreeFromDataset(dataSet , CEmulatorIOCommunicationDirectoryType.singelton);

                    updateInternalData();

                    m_applicationRemoteControl.fireEvents();
                }
                catch (Exception ex)
                {
                    CHandledExceptionDlg.show(ex);
                }
            }
        }

        /// <summary>
        /// Rebuilds both collections from the whole tree, taking every directory of this add-on's
        /// directory type. Parameters whose communication item holds the same address text share
        /// one new connection; the connections are only created here, and the first read or write
        /// does the first exchange.
        /// </summary>
        private void updateInternalData()
        {
            createdDirectoryTreeNodes.Clear();
            m_parametersCommDict.Clear();

            Dictionary<string, CDeviceCommunication> devComDictionary = new Dictionary<string, CDeviceCommunication>();

            foreach (ITV4DirectoryTreeNode treeDirectory in m_database.currentTreeTable.nodeList.Where(n => n.treeItemType == TTreeItemTypes.cDirectory &&
                                                                                                            ((ITV4DirectoryTreeNode)n).directoryType == CEmulatorIOCommunicationDirectoryType.singelton))
            {
                createdDirectoryTreeNodes.Add(treeDirectory);

                foreach (var tn in treeDirectory.childNodes)
                {
                    if ((devComDictionary.ContainsKey(tn.treeItemParameter.communicationItem)) == false)
                    {
                        devComDictionary.Add(tn.treeItemParameter.communicationItem , createDeviceConnection(tn.treeItemParameter.communicationItem));
                    }
                    
                    m_parametersCommDict.Add(tn.treeItemParameter, devComDictionary[tn.treeItemParameter.communicationItem]);
                }

            }
        }

        /// <summary>
        /// Combines module name and version number, so module M at version 5 gives
        /// "M_v5_EmulatorIOTree._EmulatorIOTree", which matches the filter used by the Open and
        /// Save As dialogs.
        /// </summary>
        private string getDefaultFileName()
        {
            return m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr + "_EmulatorIOTree." + "_EmulatorIOTree";
        }

        private string getUserFolderPath()
        {
            return m_applicationRemoteControl.localModuleFilesPath;
        }

        private void m_ctrlNewButton_Click(object sender, RoutedEventArgs e)
        {
            clear();            
        }
        
        /// <summary>
        /// Always removes index 0 because removeConnection shrinks the list; the loop ends when the
        /// list is empty.
        /// </summary>
        private void clear()
        {
            while(createdDirectoryTreeNodes.Count>0)
            {
                removeConnection(createdDirectoryTreeNodes[0]);
            }    
        }

        private void m_ctrlOpenButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "_EmulatorIOTree|*._EmulatorIOTree"  ;
            if(true==openFileDlg.ShowDialog())
            {
                // The current directories are removed before loading so the file's tree replaces
                // them instead of adding to them.
                clear();    
                loadFromFile(openFileDlg.FileName);
            }
        }

        private void m_ctrlSaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.Filter = "_EmulatorIOTree|*._EmulatorIOTree";
            if (true == saveFileDlg.ShowDialog())
            {
                saveToFile(saveFileDlg.FileName);
            }
        }     
        
        /// <summary>
        /// Embeds the tree in the project file as Base64 XML in a one-row table. The Value column
        /// holds the key and the Name column the payload; the load handler looks the row up by that
        /// key in Value and reads Name, so both handlers have to stay in step.
        /// </summary>
        void m_applicationRemoteControl_saveFileEvent(object sender, CFileOperationEventArgs a_args)
        {
            // A cancelled save writes nothing into the project file.
            if(a_args.cancel)
            {
                return;
            }

            CTurboDataSet dataSet = new CTurboDataSet();
            m_applicationRemoteControl.saveVirtualTreeToDataset(dataSet , CEmulatorIOCommunicationDirectoryType.singelton);

            MemoryStream memoryStream = new MemoryStream();
            dataSet.saveXml(memoryStream);
            // Base64 lets the XML bytes be stored as a single table cell.
            string xml = Convert.ToBase64String(memoryStream.ToArray(), Base64FormattingOptions.InsertLineBreaks);


            CTurboDataTable tdTable = new CTurboDataTable("EmulatorIOCommunication");
            tdTable.addColumn("Value");
            tdTable.addColumn("Name");
            tdTable.addRow(new string[2] { "saveVirtualTreeToDataset", xml });
            a_args.troFile.dataSet.addTable(tdTable);
        }

        /// <summary>
        /// Restores the tree embedded by the save handler and rebuilds the internal map; a project
        /// file without the table loads no emulator directories.
        /// </summary>
        void m_applicationRemoteControl_startLoadingFileEvent(object sender, CFileOperationEventArgs a_args)
        {
            if(a_args.cancel)
            {
                return;
            }

            CTurboDataTable tdTable = a_args.troFile.dataSet.getTable("EmulatorIOCommunication");
            if (tdTable == null)
            {
                return;
            }

            // Finds the row whose Value is the key, then decodes the Base64 payload from its Name
            // cell back into XML bytes.
            MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(tdTable.getItem("Name", tdTable.findRowIndex("Value", "saveVirtualTreeToDataset"))));

            CTurboDataSet dataSet = new CTurboDataSet();
            dataSet.readXml(memoryStream);
            m_applicationRemoteControl.loadVirtualTreeFromDataset(dataSet, CEmulatorIOCommunicationDirectoryType.singelton);
            updateInternalData();
            m_applicationRemoteControl.fireEvents();
        }


    }

}
