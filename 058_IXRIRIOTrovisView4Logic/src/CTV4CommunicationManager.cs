using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Communication with the device through the communication library of the module's
     * current protocol. Commands run one at a time on a communication thread; start, progress and
     * end are reported by events.
     **/
    public class CTV4CommunicationManager
    {
        public delegate void communicationCommandDoneEventHandler(object a_sender, CCommandDoneEventArgs a_args);

        public delegate void progressEventHandler(object a_sender, CProgressEventArgs a_args);

        private const string GROUP_READ = "TV4Read";
        private const string GROUP_WRITE = "TV4Write";
        private const int GROUP_POLL_INTERVAL = 20;

        /// <summary>
        /// Marks the trace lines of a group of parameters sent to the device: the first line
        /// names the group, each further one a parameter; a line without the mark ends it.
        /// </summary>
        public const string TRACE_GROUP_MARK = "$$@@";

        private readonly CTV4BaseDatabase m_database;
        private readonly ITrovisView4LogicProvider m_logicProvider;
        private readonly object m_commandLock = new object();
        private ISdcBaseGUI m_communicationInterface;
        private string m_strCommunicationLibrary;
        private volatile bool m_bStopRequested;
        private volatile bool m_bCommandRunning;

        public CTV4CommunicationManager(CTV4BaseDatabase a_database, ITrovisView4LogicProvider a_logicProvider)
        {
            m_database = a_database;
            m_logicProvider = a_logicProvider;
        }

        /// <summary>
        /// Raised on the communication thread before a command starts. The handler sets signalReady
        /// once it is ready to show the progress; the command waits for it.
        /// </summary>
        public event EventHandler<CCommunicationCommandStartEventArgs> communicationCommandStartEvent;

        public event communicationCommandDoneEventHandler communicationCommandDoneEvent;

        public event progressEventHandler progressChangedEvent;

        /// <summary>
        /// Raised when the connection was set up again or its settings changed.
        /// </summary>
        public event EventHandler communicationConnectionChangedEvent;

        /// <summary>
        /// The communication library of the current protocol, created on first use; null when the
        /// module has no protocol library. The library gets the protocol's communication settings
        /// (see communicationParameters).
        /// </summary>
        public ISdcBaseGUI communicationInterface
        {
            get
            {
                string strLibrary = ((CBaseSdcTable)m_database.currentMainTable.currentSdcProtocolTable).library;
                if (m_communicationInterface != null && m_strCommunicationLibrary != strLibrary) {
                    m_communicationInterface.Dispose();
                    m_communicationInterface = null;
                }
                if (m_communicationInterface == null && !String.IsNullOrEmpty(strLibrary)) {
                    m_communicationInterface = m_logicProvider.createCommunicationInterface(strLibrary, m_database);
                    m_communicationInterface.language = m_database.language;
                    m_strCommunicationLibrary = strLibrary;
                    m_communicationInterface.setCommunicationParameters(communicationParameters());
                }
                return m_communicationInterface;
            }
        }

        /// <summary>
        /// The communication settings of the current protocol: the further columns of its row in
        /// "_Protocols" that hold a value; its SPP table as "DatabaseFilename" (named by
        /// "DatabaseFilename", else "DatabaseFile" + ".xml", in the folder above the module, where
        /// the module's hooks read it); the module's device database
        /// "&lt;ModuleKey&gt;_&lt;Library&gt;.xml" beside the module database as "DeviceDatabase", when the
        /// module ships one.
        /// </summary>
        private SortedList<string, string> communicationParameters()
        {
            CBaseSdcTable protocol = (CBaseSdcTable)m_database.currentMainTable.currentSdcProtocolTable;
            SortedList<string, string> parameters = new SortedList<string, string>();
            foreach (string strName in protocol.communicationParameters.Keys) {
                if (protocol.getCommunicationParameterValue(strName) != null) {
                    parameters[strName] = protocol.getCommunicationParameterValue(strName);
                }
            }
            string strDatabaseFile = protocol.getCommunicationParameterValue("DatabaseFile");
            string strDatabaseFilename = protocol.getCommunicationParameterValue("DatabaseFilename") ?? (strDatabaseFile == null ? null : strDatabaseFile + ".xml");
            if (strDatabaseFilename != null) {
                parameters["DatabaseFilename"] = Path.GetFullPath(Path.Combine(m_database.moduleDirectory, "..", strDatabaseFilename));
            }
            string strDeviceDatabase = Path.Combine(m_database.moduleDirectory, m_database.moduleKey + "_" + protocol.library + ".xml");
            if (File.Exists(strDeviceDatabase)) {
                parameters["DeviceDatabase"] = strDeviceDatabase;
            }
            return parameters;
        }

        /// <summary>
        /// Connection to the device through the communication server; null until the server
        /// dialog connected it.
        /// </summary>
        internal IRemoteClientConnection clientConnection
        {
            get
            {
                ISdcBaseGUI communication = communicationInterface;
                return communication == null ? null : communication.remoteClientConnection;
            }
        }

        public bool hasAddressingDialog
        {
            get { return communicationInterface != null && communicationInterface.hasAddressingDialog; }
        }

        public string addressingDialogName
        {
            get { return communicationInterface == null ? "" : communicationInterface.addressingDialogName; }
        }

        public bool hasConnectionDialog
        {
            get { return communicationInterface != null && communicationInterface.hasConnectionDialog; }
        }

        public string connectionDialogName
        {
            get { return communicationInterface == null ? "" : communicationInterface.connectionDialogName; }
        }

        public string serverDialogName
        {
            get { return communicationInterface == null ? "" : communicationInterface.serverDialogName; }
        }

        public bool isServerConnected
        {
            get { return clientConnection != null && clientConnection.isServerConnected; }
        }

        /// <summary>
        /// Where the connection goes, as the communication library describes it.
        /// </summary>
        public string serverName
        {
            get { return clientConnection == null ? "" : clientConnection.connection; }
        }

        public string communicationConnectionDisplayString
        {
            get { return clientConnection == null ? "" : clientConnection.connection; }
        }

        public bool isCommandRunning
        {
            get { return m_bCommandRunning; }
        }

        public void showConnectionDialog()
        {
            if (communicationInterface == null) {
                return;
            }
            communicationInterface.showConnectionDialog();
            communicationConnectionChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void showServerDialog()
        {
            if (communicationInterface == null) {
                return;
            }
            // the embedded server is started from the program's SCS2 settings of the module's family
            communicationInterface.showServerDialog(true, m_logicProvider.getScs2InfoPath(m_database));
            communicationConnectionChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the running command to stop after the current step.
        /// </summary>
        public void stopCommunication()
        {
            m_bStopRequested = true;
        }

        /// <summary>
        /// Stops the running command and closes the connection (at program end).
        /// </summary>
        public void shutDownCommunication()
        {
            stopCommunication();
            lock (m_commandLock) {
                if (m_communicationInterface != null) {
                    IRemoteClientConnection connection = m_communicationInterface.remoteClientConnection;
                    if (connection != null && connection.isDeviceConnected) {
                        connection.disconnectFromDevice();
                    }
                    if (connection != null && connection.isServerConnected) {
                        connection.disconnectFromServer();
                    }
                    m_communicationInterface.Dispose();
                    m_communicationInterface = null;
                }
            }
        }

        /// <summary>
        /// Runs a command on a communication thread: start event, the work, done event, then the
        /// callback with the result.
        /// </summary>
        /// <param name="a_strCommandName">Name reported in the events.</param>
        /// <param name="a_work">The work; returns the result of the command.</param>
        /// <param name="a_callback">Called with the result; may be null.</param>
        /// <param name="a_tag">Handed to the callback.</param>
        /// <param name="a_bShowProgress">False: no start event (no progress is shown).</param>
        public void beginCommand(string a_strCommandName, Func<AsyncCommResult> a_work, asyncCommunicationDelegate a_callback, object a_tag, bool a_bShowProgress = true)
        {
            Thread thread = new Thread(() => runCommand(a_strCommandName, a_work, a_callback, a_tag, a_bShowProgress));
            thread.IsBackground = true;
            thread.Name = "Communication: " + a_strCommandName;
            thread.Start();
        }

        /// <summary>
        /// Runs the delegate on a thread of its own once no command runs, handed to the thread of
        /// the invoke object (the GUI thread) when one is given; no command runs meanwhile.
        /// </summary>
        public void beginExecuteDelegate(Delegate a_delegate, object[] a_args, IInvokeObject a_invokeObject)
        {
            Thread thread = new Thread(() => {
                lock (m_commandLock) {
                    if (a_invokeObject != null && a_invokeObject.isInvokeRequired) {
                        a_invokeObject.invoke(a_delegate, a_args);
                    }
                    else {
                        a_delegate.DynamicInvoke(a_args);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = "Communication: delegate";
            thread.Start();
        }

        /// <summary>
        /// Runs a command on the calling thread (see beginCommand) and returns its result.
        /// </summary>
        public AsyncCommResult runCommand(string a_strCommandName, Func<AsyncCommResult> a_work, asyncCommunicationDelegate a_callback, object a_tag, bool a_bShowProgress = true)
        {
            AsyncCommResult result = AsyncCommResult.Error;
            string strError = null;
            lock (m_commandLock) {
                m_bStopRequested = false;
                m_bCommandRunning = true;
                try {
                    EventHandler<CCommunicationCommandStartEventArgs> startHandler = communicationCommandStartEvent;
                    // without progress no start is announced, so the GUI shows no progress dialog
                    if (startHandler != null && a_bShowProgress) {
                        CCommunicationCommandStartEventArgs startArgs = new CCommunicationCommandStartEventArgs(new AutoResetEvent(false));
                        startHandler(this, startArgs);
                        startArgs.signalReady.WaitOne();
                    }
                    result = a_work();
                    if (m_bStopRequested && result == AsyncCommResult.OK) {
                        result = AsyncCommResult.UserAbort;
                    }
                }
                catch (Exception x) {
                    result = AsyncCommResult.Error;
                    strError = x.Message;
                }
                finally {
                    m_bCommandRunning = false;
                }
            }
            communicationCommandDoneEvent?.Invoke(this, new CCommandDoneEventArgs(a_strCommandName, result == AsyncCommResult.OK, result == AsyncCommResult.UserAbort, strError));
            a_callback?.Invoke(result, false, a_tag);
            return result;
        }

        /// <summary>
        /// Reads the readable parameters among the given ones from the device, with their read hooks.
        /// </summary>
        public AsyncCommResult readParameters(IEnumerable<CBaseParameter> a_parameters)
        {
            List<CBaseParameter> parameters = a_parameters.Where(p => p.isReadable).Distinct().ToList();
            List<IDelayedOperation> delayedOperations = new List<IDelayedOperation>();
            parameters = parameters.Where(p => p.preRead(delayedOperations).success).ToList();
            List<CReadWriteParameter> readWriteParameters = parameters.Select(p => new CReadWriteParameter() { id = p.communicationItem }).ToList();
            if (readWriteParameters.Count == 0) {
                return AsyncCommResult.OK;
            }

            runTracedGroup(parameters, readWriteParameters, false);

            bool bErrors = false;
            for (int i = 0; i < parameters.Count; i++) {
                if (readWriteParameters[i].errorEnum == RWParameterErrorEnum.OK) {
                    parameters[i].Value = readWriteParameters[i].data;
                    parameters[i].errorMessage = "";
                    parameters[i].parameterSource = TParameterDataSource.device;
                    parameters[i].lastDeviceTime = DateTime.Now;
                    parameters[i].postRead(delayedOperations);
                }
                else {
                    parameters[i].errorMessage = readWriteParameters[i].errorText ?? communicationInterface.getParameterErrorText(readWriteParameters[i]);
                    bErrors = true;
                }
            }
            return bErrors ? AsyncCommResult.SuccessWithErrors : AsyncCommResult.OK;
        }

        /// <summary>
        /// Writes the writeable parameters among the given ones to the device, with their write hooks.
        /// </summary>
        public AsyncCommResult writeParameters(IEnumerable<CBaseParameter> a_parameters)
        {
            List<CBaseParameter> parameters = a_parameters.Where(p => p.isWriteable).Distinct().ToList();
            List<IDelayedOperation> delayedOperations = new List<IDelayedOperation>();
            parameters = parameters.Where(p => p.preWrite(delayedOperations).success).ToList();
            List<CReadWriteParameter> readWriteParameters = parameters.Select(p => new CReadWriteParameter() { id = p.communicationItem, data = p.Value }).ToList();
            if (readWriteParameters.Count == 0) {
                return AsyncCommResult.OK;
            }

            runTracedGroup(parameters, readWriteParameters, true);

            bool bErrors = false;
            for (int i = 0; i < parameters.Count; i++) {
                if (readWriteParameters[i].errorEnum == RWParameterErrorEnum.OK) {
                    parameters[i].errorMessage = "";
                    parameters[i].parameterSource = TParameterDataSource.device;
                    parameters[i].lastDeviceTime = DateTime.Now;
                    parameters[i].postWrite(delayedOperations);
                }
                else {
                    parameters[i].errorMessage = readWriteParameters[i].errorText ?? communicationInterface.getParameterErrorText(readWriteParameters[i]);
                    bErrors = true;
                }
            }
            return bErrors ? AsyncCommResult.SuccessWithErrors : AsyncCommResult.OK;
        }

        /// <summary>
        /// The connection to the device, connected first if needed; throws when the module has no
        /// connection to the communication server.
        /// </summary>
        internal IRemoteClientConnection openConnection()
        {
            IRemoteClientConnection connection = clientConnection;
            if (connection == null) {
                throw new InvalidOperationException("The module " + m_database.moduleKey + " has no connection to the communication server.");
            }
            if (!connection.isDeviceConnected) {
                // the settings again: a server connected after the library was created gets them here,
                // and the library adds the connection settings its dialog stored as they are now
                communicationInterface.setCommunicationParameters(communicationParameters());
                connection.connectToDevice();
                communicationConnectionChangedEvent?.Invoke(this, EventArgs.Empty);
            }
            return connection;
        }

        /// <summary>
        /// Runs the group (see runGroup) and traces it: its name and each parameter (id,
        /// communication item, the value written) as marked lines (TRACE_GROUP_MARK), then a plain
        /// line when it ends.
        /// </summary>
        private void runTracedGroup(IList<CBaseParameter> a_parameters, IList<CReadWriteParameter> a_readWriteParameters, bool a_bWrite)
        {
            string strGroup = a_bWrite ? GROUP_WRITE : GROUP_READ;
            Trace.WriteLine(TRACE_GROUP_MARK + strGroup + ": " + a_parameters.Count + " parameters");
            foreach (CBaseParameter parameter in a_parameters) {
                Trace.WriteLine(TRACE_GROUP_MARK + parameter.id + " " + parameter.communicationItem + (a_bWrite ? " = " + parameter.Value : ""));
            }
            try {
                runGroup(a_readWriteParameters, a_bWrite);
            }
            finally {
                Trace.WriteLine(strGroup + " end");
            }
        }

        /// <summary>
        /// Reads or writes the parameters as one group and waits until the group is done,
        /// reporting the progress; a stop request aborts the group.
        /// </summary>
        private void runGroup(IList<CReadWriteParameter> a_parameters, bool a_bWrite)
        {
            IClientConnection connection = openConnection();
            string strGroup = a_bWrite ? GROUP_WRITE : GROUP_READ;
            connection.clearGroup(strGroup);
            if (a_bWrite) {
                connection.writeGroupAsync(strGroup, a_parameters);
            }
            else {
                connection.readGroupAsync(strGroup, a_parameters);
            }
            byte nProgress = 0;
            while (nProgress < 100) {
                RWParameterErrorEnum error;
                connection.getAsyncGroupState(strGroup, out error, out nProgress);
                progressChangedEvent?.Invoke(this, new CProgressEventArgs(nProgress, strGroup, error != RWParameterErrorEnum.OK));
                if (m_bStopRequested) {
                    connection.abortAsyncGroupAction(strGroup);
                    break;
                }
                if (nProgress < 100) {
                    Thread.Sleep(GROUP_POLL_INTERVAL);
                }
            }
        }
    }
}
