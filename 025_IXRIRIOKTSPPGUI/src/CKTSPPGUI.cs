using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SdcBaseGUI;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.KTSPPGUI;
using IXRIRIO.CoreSCS;
using IXRIRIO.SbcSCSClient;
using IXRIRIO.CommunicationTools;
using Microsoft.Win32;
using IXRIRIO.PureBaseTools;
using System.Threading;



//----------------------------------------------------------------------------------------------------------------------------------
///<summary>Contains all types used in/by the GUIs assembly.</summary>
/// \ingroup GUIsAsm
namespace IXRIRIO.KTSPPGUI
{
    /// <summary>
    /// Adapter that exposes IRemoteClientConnection around a CTCPClientConnection. Device, group,
    /// parameter and language calls are forwarded to it unchanged. The server-level members
    /// (connectToServer, isServerConnected, disconnectFromServer) do not reach the wrapped
    /// connection.
    /// </summary>
    public class CTCPClientConnectionKT : IRemoteClientConnection
    {
        private bool m_bServerConnecting = false;
        private CSbcWrapper m_sbc;
        private IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager m_rm;
        public event IXRIRIO.BaseInterfacesAndTypes.RequestPasswordDelegate requestPasswordEvent;
        private CTCPClientConnection m_tcpClientConnection;


        private void testNotConnectedToServer()
        {
            if (m_sbc == null)
            {
                throw new Exception(m_rm.getString("strNotConnectedException"));
            }
        }

        private void serverConnect()
        {
        }


        public CTCPClientConnectionKT()
        {
            // The wrapped connection is created here and never replaced, so every forwarding
            // member can use it without a null check.
            m_tcpClientConnection = new CTCPClientConnection();


        }

        public void connectToServer(object[] a_args)
        {
            m_bServerConnecting = true;          
        }

        public bool isLocalConnection
        {
            get;
            private set;
        }

        public bool isServerConnected
        {
            get
            {
                return true;
            }
        }

        public void disconnectFromServer()
        {
            lock (this)
            {
                return;
            }
        }

        public TimeSpan pingTime
        {
            get;
            private set;
        }

        public Int32 bytesPerSecondToServer
        {
            get;
            private set;
        }

        public Int32 bytesPerSecondFromServer
        {
            get;
            private set;
        }

        public void clearAllGroups()
        {
            m_tcpClientConnection.clearAllGroups();
        }

        public string moduleName
        {
            get { return m_tcpClientConnection.moduleName; }
        }

        public void setScmTypeName(string a_strTypeName)
        {
            m_tcpClientConnection.setScmTypeName(a_strTypeName);
        }

        public void connectToDevice()
        {
            m_tcpClientConnection.connectToDevice();
        }

        public void disconnectFromDevice()
        {
            m_tcpClientConnection.disconnectFromDevice();
        }

        public bool isDeviceConnected
        {
            get
            {
                return m_tcpClientConnection.isDeviceConnected;
            }
        }

        public string connection
        {
            get
            {
                return m_tcpClientConnection.connection;
            }
            set
            {
                m_tcpClientConnection.connection = value;
            }
        }

        public IList<CConnectionInfo> getPossibleConnections()
        {
            return m_tcpClientConnection.getPossibleConnections();
        }

        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            m_tcpClientConnection.setCommunicationParameters(a_communicationParameters);
        }

        public string getCommunicationParameter(string a_strParameterName)
        {
            return m_tcpClientConnection.getCommunicationParameter(a_strParameterName);
        }

        public IList<string> getCommunicationParameterNames()
        {
            return m_tcpClientConnection.getCommunicationParameterNames();
        }

        public TServerProperties getServerProperties()
        {
            return m_tcpClientConnection.getServerProperties();
        }

        public string language
        {
            get
            {
                return m_tcpClientConnection.language;
            }
            set
            {
                m_tcpClientConnection.language = value;
            }
        }

        public void releaseAdditonalService(Int32 a_nHandle)
        {
            throw new NotImplementedException();
        }

        public Int32 requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams)
        {
            throw new NotImplementedException();
        }

        public string scmTypeName
        {
            get
            {
                return m_tcpClientConnection.scmTypeName;
            }
        }

        public void clearGroup(string a_strGroupName)
        {
            m_tcpClientConnection.clearGroup(a_strGroupName);
        }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            m_tcpClientConnection.readGroupAsync(a_strGroupName, a_Parameters);
        }

        public void abortAsyncGroupAction(string a_strGroupName)
        {
            m_tcpClientConnection.abortAsyncGroupAction(a_strGroupName);
        }

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            m_tcpClientConnection.writeGroupAsync(a_strGroupName, a_Parameters);
        }

        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            m_tcpClientConnection.getAsyncGroupState(a_strGroupName, out a_Error, out a_nProgress);
        }

        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            m_tcpClientConnection.readGroupCyclicRegister(a_strGroupName, a_Parameters);
        }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            return m_tcpClientConnection.getGroupMembers(a_strGroupName);
        }

        internal bool isServerConnecting()
        {
            return true;
        }
    }
    

    //----------------------------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Implements the default GUI functions.
    /// </summary>
    public class CKTSPPGUI : ISdcBaseGUI, IDisposable
    {
        private IXRIRIO.BaseInterfacesAndTypes.IRemoteClientConnection m_remoteClientConnection;

        protected bool useInProcessLocalServer { get; set; }

        /// <summary>
        /// Runs once per AppDomain, before the first instance is created or a static member is
        /// used. This installs the Windows provider for CCoreSCS before any connection is built.
        /// </summary>
        static CKTSPPGUI()
        {
            CCoreSCS.provider = new CWindowsCoreSCSProvider();
        }

        IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager m_rm;
        /// <summary>
        /// Upper bound for the wait on the local server in connectToExternalServer. It is 15
        /// seconds, polled in 100 ms steps, so at most about 150 checks.
        /// </summary>
        private TimeSpan SERVER_START_TIME = new TimeSpan(0, 0, 15);

        private CLogger m_Logger;

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        public CKTSPPGUI()
            : base()
        {
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::CKTSPPGUI()");
            //For getting the strings in km_strings language dependent, the constructor now needs the language
            m_rm = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("SdcKTGUILanguages.xml");
            // A failure to create the log file is swallowed so that constructing the GUI still
            // succeeds.
            try
            {
                m_Logger = new CLogger(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\KTSPPGUILog.txt");
                m_Logger.Log("BRANEREL.KTSPPGUI::CKTSPPGUI()");
            }
            catch(Exception)
            { }
            
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Activepart for internal purposes.
        /// </summary>
        public IRemoteClientConnection remoteClientConnection
        {
            get { return m_remoteClientConnection; }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Event handler for the remote client connection to request for a password.
        /// </summary>
        /// <param name="a_sender">The object of the event. Probably a CoreCommunication</param>
        /// <param name="a_args">The arguments of the event containing the code key and the values for the <code>password</code> property.</param>
        private void m_remoteClientConnection_requestPasswordEvent(object a_sender, CPasswordRequestEventArgs a_args)
        {
            // Shown modally. Any result other than true, including a closed window, counts as
            // cancel.
            IXRIRIO.CommonWPFControls.CPasswordDlg passwordForm = new IXRIRIO.CommonWPFControls.CPasswordDlg();
            if (passwordForm.ShowDialog() == true)
            {
                a_args.password = passwordForm.password;
            }
            else
            {
                // A null password tells the requester that the user declined to enter one.
                a_args.password = null;
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Name of the server dialog to be displayed for each module.
        /// </summary>
        public string serverDialogName
        {
            get
            {
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::serverDialogName --> " + m_rm.getString("CServerForm"));
                return m_rm.getString("CServerForm");
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod for the compability to the InstrumentGUI's text. 
        /// Come from the former Trovis5500Scm or Trovis5500Gui and won't be used anymore.
        /// Function is only to avoid breaking the compatibility to former SCMs .
        /// </summary>
        public virtual string getParameterErrorText(CReadWriteParameter a_readWriteParameter)
        {
            // Only ERROR_EXCEPTION carries its own text. Every other code is mapped to a localized
            // string.
            if (a_readWriteParameter.errorEnum == RWParameterErrorEnum.ERROR_EXCEPTION)
            {
                return a_readWriteParameter.errorText;
            }
            else
            {
                return getParameterErrorEnumText(a_readWriteParameter.errorEnum);
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>This operation sets the communication parameters for the communication. The content of the list is the named
        /// communication parameters of the GUI, extended by the connection settings stored in the registry.
        /// </summary>
        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::CKTSPPGUI:setCommunicationParameters");
            m_Logger.Log("BRANEREL.KTSPPGUI::CKTSPPGUI:setCommunicationParameters entering");
            // After this assignment the entries below are added to the caller's list itself.
            // SortedList.Add throws ArgumentException on an existing key, so the caller must not
            // already hold any of these names.
            SortedList<string, string> alternativeList = new SortedList<string, string>();
            alternativeList = a_communicationParameters;

            // Each setting falls back to the given default only when nothing is stored yet.
            // Booleans are passed on as the strings "True" and "False".
            bool bTcp = loadBoolParam("KTSPPGUI", "IsTcp", false);
            alternativeList.Add("IsTcp", (bTcp) ? "True" : "False");
            bool bUSB = loadBoolParam("KTSPPGUI", "IsUSB", true);
            alternativeList.Add("IsUSB", (bUSB) ? "True" : "False");
            bool bRS232 = loadBoolParam("KTSPPGUI", "IsRS232", false);
            alternativeList.Add("IsRS232", (bRS232) ? "True" : "False");
            bool bIsHostname = loadBoolParam("KTSPPGUI", "IsHostname", false);
            alternativeList.Add("IsHostname", (bIsHostname) ? "True" : "False");
            bool bIsBaud9600 = loadBoolParam("KTSPPGUI", "IsBaud9600", true);
            alternativeList.Add("IsBaud9600", (bIsBaud9600) ? "True" : "False");

            // The registry value names are not always the same as the list keys: "hostname"
            // becomes "Hostname", "ipaddress" becomes "Ipaddress" and "COM" becomes "Port".
            string strKeyCode = loadStringParam("KTSPPGUI", "KeyCode", "1732");
            alternativeList.Add("KeyCode", strKeyCode);
            string strPhone = loadStringParam("KTSPPGUI", "Phone", "");
            alternativeList.Add("Phone", strPhone);
            string strStation = loadStringParam("KTSPPGUI", "Station", "255");
            alternativeList.Add("Station", strStation);
            string strStationModem = loadStringParam("KTSPPGUI", "StationModem", "255");
            alternativeList.Add("StationModem", strStationModem);
            string strHostname = loadStringParam("KTSPPGUI", "hostname", "");
            alternativeList.Add("Hostname", strHostname);
            string strIpaddress = loadStringParam("KTSPPGUI", "ipaddress", "");
            alternativeList.Add("Ipaddress", strIpaddress);
            string strPort = loadStringParam("KTSPPGUI", "COM", "COM1");
            alternativeList.Add("Port", strPort);
            
            string strGatewayPort = loadStringParam("KTSPPGUI", "GatewayPort", "502");
            alternativeList.Add("GatewayPort", strGatewayPort);
            string strAESKey = loadStringParam("KTSPPGUI", "AESKey", "");
            alternativeList.Add("AESKey", strAESKey);
            bool bAES256 = loadBoolParam("KTSPPGUI", "IsAES256", false);
            alternativeList.Add("IsAES256", (bAES256) ? "True" : "False");
            try
            {
                m_Logger.Log("BRANEREL.KTSPPGUI::CKTSPPGUI:setCommunicationParameters  --- calling m_remoteClientConnection.setCommunicationParameters(alternativeList)");
                // Without a server connection the list is still filled, but it goes nowhere.
                if (m_remoteClientConnection != null)
                {
                    m_remoteClientConnection.setCommunicationParameters(alternativeList);
                }
            }
            catch (Exception a_e)
            {
                // Errors from the server side are only logged. The caller is not told that the
                // parameters were not applied.
                m_Logger.Log("setCommunicationParameters " + a_e.Message + " :\n" + a_e.StackTrace);
            }


            m_Logger.Log("BRANEREL.KTSPPGUI::CKTSPPGUI:setCommunicationParameters leaving");

        }
        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>This operation returns the actual value of a communication parameter, if the server is connected.
        /// </summary>
        public string getCommunicationParameter(string a_strParameterName)
        {
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::CKTSPPGUI:getCommunicationParameters");
            m_Logger.Log("BRANEREL.KTSPPGUI::CKTSPPGUI:getCommunicationParameters");
            // Returns "" both when no server is connected and when the server returns "". Callers
            // cannot tell these two cases apart.
            if (m_remoteClientConnection != null && m_remoteClientConnection.isServerConnected)
            {
                return this.m_remoteClientConnection.getCommunicationParameter(a_strParameterName);
            }

            return "";
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>This operation returns the available communication parameters of this GUI.
        /// </summary>
        public IList<string> getCommunicationParameterNames()
        {
            if (m_remoteClientConnection != null && m_remoteClientConnection.isServerConnected)
            {
                return this.m_remoteClientConnection.getCommunicationParameterNames();
            }

            // An empty array, not null, when there is no connected server.
            return new string[] { };
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>The language can be changed the texts of the dialogs displayed come in user language.
        /// </summary>
        public string language
        {
            get
            {
                return m_rm.getLanguage();
            }
            set
            {
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::setLanguge -> " + value);
                m_rm.setLanguage(value);
                // Only the current connection is updated here. showServerDialog applies the
                // language again to each new connection it creates.
                if (m_remoteClientConnection != null)
                {
                    m_remoteClientConnection.language = value;
                }
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>This operation shows a dialog for selecting the server connection (embedded, local or remote), saves the selection
        /// and connects to the selected server. Without <code>a_bShowAlways</code> the dialog is skipped for the embedded server.
        /// </summary>
        public void showServerDialog(bool a_bShowAlways)
        {
            showServerDialog(a_bShowAlways, "");
        }
        public void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg)
        {
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::CKTSPPGUI:showServerDialog");
            // The server settings live under the SdcBaseGUI subkey. This keeps them apart from the
            // device link settings stored under KTSPPGUI.
            string strAddress = loadStringParam("SdcBaseGUI", "ServerAddr", "127.0.0.1");
            int nServerPort = loadIntParam("SdcBaseGUI", "ServerPort", 56000);
            // The connection method is stored as the integer value of the enum, so reordering
            // TConnectionMethod changes what saved settings mean.
            CServerDlg.TConnectionMethod radio = (CServerDlg.TConnectionMethod)loadIntParam("SdcBaseGUI", "ServerCombo", (int)CServerDlg.TConnectionMethod.EMBEDDED);

            bool bShowDialog = true;
            // The dialog is skipped only for a saved embedded choice when the caller does not
            // force it. In that case the saved values are used as they are.
            if ((a_bShowAlways == false) && (radio == CServerDlg.TConnectionMethod.EMBEDDED))
            {
                bShowDialog = false;
            }

            // Stays true when the dialog is skipped, so the saved settings are written back and
            // the connection is rebuilt.
            bool serverDialogOkPressed = true;
            
            if (bShowDialog)
            {
                serverDialogOkPressed = showServerDlg(ref strAddress, ref nServerPort, ref radio);
            }

            // A cancelled dialog leaves both the registry and the current connection untouched.
            if (!serverDialogOkPressed)
                return; // no changes to save

            // The choice is saved before connecting. It therefore persists even if the connection
            // attempt below throws.
            saveStringParam("SdcBaseGUI", "ServerAddr", strAddress);
            saveIntParam("SdcBaseGUI", "ServerPort", nServerPort);
            saveIntParam("SdcBaseGUI", "ServerCombo", (int)radio);

            // Any previous connection is disconnected and dropped before a new one is made. Only
            // one connection is ever held.
            if (m_remoteClientConnection != null)
            {
                if (m_remoteClientConnection.isServerConnected)
                {
                    m_remoteClientConnection.disconnectFromServer();
                }
                m_remoteClientConnection = null;
            }

            // The in-process connection is used only for the embedded method with
            // useInProcessLocalServer set. The embedded method without it goes through TCP to a
            // local server.
            if (radio == CServerDlg.TConnectionMethod.EMBEDDED && useInProcessLocalServer)
            {
                m_remoteClientConnection = new CDirectConnectionWrapper(2);
                m_remoteClientConnection.connectToServer(null);
            }
            else
            {
                connectToExternalServer(a_strLocalStartReg, strAddress, nServerPort, radio);
            }

            // Both branches have assigned a new connection by this point, so this line cannot see
            // null. If connectToServer threw, this line is never reached.
            m_remoteClientConnection.language = m_rm.getLanguage();
            setupConnection();
        }

        /// <summary>
        /// The server dialog with the choice so far; on OK the choice is taken over. It stays out
        /// of showServerDialog, so that connecting without the dialog needs no WPF.
        /// </summary>
        private bool showServerDlg(ref string a_strAddress, ref int a_nServerPort, ref CServerDlg.TConnectionMethod a_radio)
        {
            CServerDlg serverDialog = new CServerDlg(m_rm);
            serverDialog.Owner = System.Windows.Application.Current.MainWindow;
            serverDialog.serverAddress = a_strAddress;
            serverDialog.serverPort = a_nServerPort;
            serverDialog.connectionMethod = a_radio;
            bool serverDialogOkPressed = (serverDialog.ShowDialog() == true);
            if (serverDialogOkPressed)
            {
                a_strAddress = serverDialog.serverAddress;
                a_nServerPort = serverDialog.serverPort;
                a_radio = serverDialog.connectionMethod;
            }
            return serverDialogOkPressed;
        }

        private void connectToExternalServer(string a_strLocalStartReg, string a_strAddress, int a_nServerPort, CServerDlg.TConnectionMethod a_radio)
        {
            // Created and wired for password requests before connecting, because the connect
            // itself may ask for a password.
            m_remoteClientConnection = new CTCPClientConnection();
            m_remoteClientConnection.requestPasswordEvent += new RequestPasswordDelegate(m_remoteClientConnection_requestPasswordEvent);
            // Used when no registry path is given or the key does not exist.
            int nPort = 56000;
            if (a_radio == CServerDlg.TConnectionMethod.EMBEDDED)
            {
                if (!string.IsNullOrEmpty(a_strLocalStartReg))
                {

                    // The server's start data is read from HKEY_LOCAL_MACHINE, not from the user
                    // hive where the settings are kept.
                    CRegistrySettingsKey rkServer = CRegistrySettingsKey.localMachine(a_strLocalStartReg);

                    if (rkServer != null)
                    {
                        // SCS2Port must be a DWORD value and SCS2Path must exist. Otherwise the
                        // cast or ToString throws and the exception leaves this method.
                        nPort = (int)rkServer.GetValue("SCS2Port");
                        string sPath = rkServer.GetValue("SCS2Path").ToString();

                        bool mutexCreated;
                        // The mutex name includes the port, so each port has its own name.
                        // mutexCreated is true only when no handle with this name exists yet.
                        System.Threading.Mutex emptyServerMutex = new System.Threading.Mutex(false, "SCS2_BA35E009-84E1-4992-B3F6-DE52838DD93D_Port:" + nPort.ToString(), out mutexCreated);
                        // An existing name is taken to mean a server for this port is already
                        // running, so nothing is started.
                        if (mutexCreated)
                        {
                            try
                            {
                                Process p = new Process();
                                // The same port is passed to the started server as the one used to
                                // connect below. The working directory is set to the executable's
                                // folder.
                                p.StartInfo = new ProcessStartInfo(sPath, "/onlyLocal /selfterminate /port:" + nPort.ToString());
                                p.StartInfo.WorkingDirectory = Path.GetDirectoryName(sPath);
                                p.Start();
                            }
                            catch (Exception)
                            {
                                // The original start exception is replaced by a localized message
                                // and its details are lost.
                                throw new Exception(m_rm.getString("strServerStartError"));
                            }

                            DateTime TimeStart = DateTime.Now;
                            // The loop ends once WaitOne(0) fails, meaning another holder owns the
                            // mutex, or after SERVER_START_TIME. A fixed 5 s sleep follows, so the
                            // caller's thread can block for about 20 s.
                            while ((DateTime.Now < TimeStart + SERVER_START_TIME) && emptyServerMutex.WaitOne(0))
                            {
                                emptyServerMutex.ReleaseMutex();
                                System.Threading.Thread.Sleep(100);
                            }

                            //Sleep for some seconds twidle thumbs until server may be fully started
                            System.Threading.Thread.Sleep(5 * 1000);
                        }
                        // Releases this process's handle in both the started and the
                        // already-running paths.
                        emptyServerMutex.Close();
                    }
                }
                // The embedded method always connects to the loopback address. The address and
                // port chosen in the dialog are not used here.
                m_remoteClientConnection.connectToServer(new object[]{"127.0.0.1", nPort, 0});
            }
            else
            {
                // The remote method uses the address and port from the dialog or the registry.
                m_remoteClientConnection.connectToServer(new object[] { a_strAddress, a_nServerPort, 0 });
            }
        }

        public bool hasConnectionDialog
        {
            get
            {
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::hasConnectionDialog");
                return true;
            }
        }

        public bool hasAddressingDialog
        {
            get
            {
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::hasAddressingDialog");
                return true;
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>This operation shows a dialog for the Name of the second dialog
        /// </summary>
        public string connectionDialogName
        {
            get
            {
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::connectionDialogName --> " + m_rm.getString("CCOMConnectionForm"));
                return m_rm.getString("CCOMConnectionForm");
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>This operation shows a dialog for the Addressing of the unit. This dialog is normally in the 
        /// third place in the property grid of the profile view in the Smart Field Device Tool.
        /// </summary>
        public string addressingDialogName
        {
            get
            {
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::addressingDialogName");
                throw new NotImplementedException();
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// One device (e.g. trovis 5573) may have more than one connection dialogs.
        /// </summary>
        public string[] otherDialogNames
        {
            get
            {
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::otherDialogName");
                return new[] { "DeviceConneconnectionDialog" };
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Call this dialog from the device properties view for displaying a dialog for Addressing
        /// Show the "Addressing" dialog for a modules ICommunicationsSCM
        /// </summary>
        /// <param name="a_strCurrentAddress">Current address of the device</param>
        /// <returns>Always an empty string; the address is not changed.</returns>
        public string showAddressingDialog(string a_strCurrentAddress)
        {
            return "";
        }


        protected string showCOMConnectionDialog(string[] a_strConnections, string[] a_strConnectionsDisplayName, int a_nShowCount, bool a_bDetectAvailable, string[] a_strBaudRates, int a_nBaudRateIndex)
        {
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showCOMConnectionDialog");
            CCOMConnectionDlg comConnectionDlg = new CCOMConnectionDlg(m_remoteClientConnection, m_rm, a_strConnections, a_strConnectionsDisplayName, a_nShowCount, a_bDetectAvailable, a_strBaudRates, a_nBaudRateIndex, null);
            comConnectionDlg.Owner = System.Windows.Application.Current.MainWindow;
            bool? result = comConnectionDlg.ShowDialog();

            if (result == true)
            {
                // Returns the chosen baud rate text on OK, and null when the dialog is cancelled.
                return comConnectionDlg.baudRate;
            }
            return null;
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>This operation shows a connection dialog for this device. This dialog is normally in the 
        /// second place in the property grid of the profile view in the Smart Field Device Tool.
        /// The device connection dialog is shown and the current connection is saved afterwards.
        /// </summary>

        public void showConnectionDialog()
        {
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showConnectionDialog() 1");
            // Requires a prior showServerDialog call. Without a connection this throws before any
            // dialog is shown.
            if (remoteClientConnection == null)
            {
                throw new InvalidOperationException("It is not allowed to call the connectionDialog when there is no connection.");
            }
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showConnectionDialog() 2");
            try
            {
                IList<CConnectionInfo> connections = remoteClientConnection.getPossibleConnections();
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showConnectionDialog() 3");
                CConnectionInfo[] connectionInfos = new CConnectionInfo[connections.Count];
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showConnectionDialog() 4");
                connections.CopyTo(connectionInfos, 0);
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showConnectionDialog() 5");

                // The index argument is not read by showOtherDeviceDialog.
                showOtherDeviceDialog(0);

                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showConnectionDialog() 6");

                // This stores the connection's current value under KTSPPGUI\Connection.
                // setupConnection reads it back, falling back to "COM1".
                saveStringParam("KTSPPGUI", "Connection", remoteClientConnection.connection);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown. The Connection value is then not saved.
                System.Diagnostics.Trace.WriteLine(e.Message + "\r\n" + e.StackTrace);
                m_Logger.Log("BRANEREL.KTSPPGUI::CKTSPPGUI:showConnectionDialog" + e.Message + "\r\n" + e.StackTrace);
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>This operation shows another dialog for this device. This dialog shows several connection parameters dependent on the selected connection 
        /// according to a function code.
        /// </summary>
        public void showOtherDeviceDialog(Int32 a_nIndex)
        {
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showOtherDeviceDialog");
            System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showConnectionDialog() 1");
            if (remoteClientConnection == null)
            {
                throw new InvalidOperationException("It is not allowed to call the connectionDialog when there is no connection.");
            }
            try
            {
                System.Diagnostics.Trace.WriteLine("BRANEREL.KTSPPGUI::showConnectionDialog() 2");
                IList<CConnectionInfo> connections = remoteClientConnection.getPossibleConnections();

                // These defaults apply only when nothing has been saved yet.
                bool bTcp = loadBoolParam("KTSPPGUI", "IsTcp", true);
                bool bUSB = loadBoolParam("KTSPPGUI", "IsUSB", false);
                bool bRS232 = loadBoolParam("KTSPPGUI", "IsRS232", false);
                bool bIsHostname = loadBoolParam("KTSPPGUI", "IsHostname", false);
                bool bIsBaud9600 = loadBoolParam("KTSPPGUI", "IsBaud9600", true);
                bool bAES256 = loadBoolParam("KTSPPGUI", "IsAES256", true);
                string strKeyCode = loadStringParam("KTSPPGUI", "KeyCode", "1732");
                string strPhone = loadStringParam("KTSPPGUI", "Phone", "");
                string strStation = loadStringParam("KTSPPGUI", "Station", "255");
                string strPort = loadStringParam("KTSPPGUI", "COM", "COM1");
                string strStationModem = loadStringParam("KTSPPGUI", "StationModem", "255");
                string strHostname = loadStringParam("KTSPPGUI", "hostname", "");
                string strIpaddress = loadStringParam("KTSPPGUI", "ipaddress", "");
                string strGatewayPort = loadStringParam("KTSPPGUI", "GatewayPort", "502");
                string strAESKey = loadStringParam("KTSPPGUI", "AESKey", "");

                CDeviceConnectionDialog dlg = new CDeviceConnectionDialog(m_rm);
                dlg.Usb = bUSB;
                dlg.Tcpip = bTcp;
                dlg.Rs232 = bRS232;
                dlg.KeyCode = strKeyCode;
                dlg.Phone = strPhone;
                dlg.Station = strStation;
                dlg.StationModem = strStationModem;
                dlg.IsHostname = bIsHostname;
                dlg.IPAddress = strIpaddress;
                dlg.Hostname = strHostname;
                dlg.BaudIs9600 = bIsBaud9600;
                dlg.Port = strPort;
                dlg.GatewayPort = strGatewayPort;
                dlg.AESKey = strAESKey;
                dlg.IsAES256 = bAES256;
                // The list offered to the dialog is the display names of the server's possible
                // connections, in the server's order.
                dlg.SerialPorts = connections.Select(connection => connection.connectionDisplayName).ToList<string>();
                
                // Settings are written only on OK. A cancel leaves every stored value as it was.
                if (dlg.ShowDialog() == true)
                {
                    saveBoolParam("KTSPPGUI", "IsTcp", dlg.Tcpip);
                    saveBoolParam("KTSPPGUI", "IsUSB", dlg.Usb);
                    saveBoolParam("KTSPPGUI", "IsRS232", dlg.Rs232);
                    saveBoolParam("KTSPPGUI", "IsHostname", dlg.IsHostname);
                    saveBoolParam("KTSPPGUI", "IsBaud9600", dlg.BaudIs9600);
                    saveBoolParam("KTSPPGUI", "IsAES256", dlg.IsAES256);
                    saveStringParam("KTSPPGUI", "KeyCode", dlg.KeyCode);
                    saveStringParam("KTSPPGUI", "Phone", dlg.Phone);
                    saveStringParam("KTSPPGUI", "Station", dlg.Station);
                    saveStringParam("KTSPPGUI", "StationModem", dlg.StationModem);
                    saveStringParam("KTSPPGUI", "hostname", dlg.Hostname);
                    saveStringParam("KTSPPGUI", "ipaddress", dlg.IPAddress);
                    saveStringParam("KTSPPGUI", "GatewayPort", dlg.GatewayPort);
                    saveStringParam("KTSPPGUI", "AESKey", dlg.AESKey);
                    // RegistryKey.SetValue throws ArgumentNullException for a null value, so an
                    // empty port is stored as "". Any other null string from the dialog throws;
                    // the exception is logged, and the values after it are not saved.
                    if (dlg.Port == null)
                        dlg.Port = "";
                    saveStringParam("KTSPPGUI", "COM", dlg.Port);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message + "\r\n" + e.StackTrace);
                m_Logger.Log("BRANEREL.KTSPPGUI::CKTSPPGUI:showOtherDialog" + e.Message + "\r\n" + e.StackTrace);
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod for the compability to the InstrumentGUI's text. 
        /// Come from former Trovis5500Scm or Trovis5500Gui and won't be used anymore.
        /// Function is only to avoid breaking the compatibility to former SCMs .
        /// </summary>
        public string getParameterErrorEnumText(RWParameterErrorEnum a_error)
        {
            switch (a_error)
            {
                // Type No error
                case RWParameterErrorEnum.OK: return "";
                // Type Other Error
                case RWParameterErrorEnum.ERROR_EXCEPTION: return "An other error occured!";
                // Type Not connected 
                case RWParameterErrorEnum.ERROR_NOT_CONNECTED:
                    {
                        return m_rm.getString("strNotConnected");
                    }
                // Type COM or USB Timeout
                case RWParameterErrorEnum.ERROR_COMMUNICATION:
                    {
                        //If ".USB" is in the Connection-String then return USB-Timeout else return COM-Timeout
                        if (remoteClientConnection.connection.ToLowerInvariant().Contains("usb"))
                        {
                            // Chosen when the connection string contains "usb" in any letter case.
                            // This needs a non-null connection and connection string, otherwise it
                            // throws NullReferenceException.
                            return m_rm.getString("strUSBTimeout");
                        }
                        else
                        {
                            return m_rm.getString("strCOMTimeout");
                        }
                    }
                // Type Write protected
                case RWParameterErrorEnum.ERROR_WRITE_PROTECTED:
                    {
                        return m_rm.getString("strWriteProtected");
                    }
                // Type Busy
                case RWParameterErrorEnum.ERROR_BUSY:
                    {
                        return m_rm.getString("strBusy");
                    }
                // No Valid type
                default: return "";
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod. Should be in the Framework. Sets the connection by the connectionparameters and a specific scm
        /// </summary>

        protected void setupConnection()
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("IXRIRIO.KTSPPGUI::setupConnection");
                if (remoteClientConnection != null)
                {
                    // Every connection made through this GUI is bound to this SCM type before its
                    // device connection is set.
                    remoteClientConnection.setScmTypeName("IXRIRIO.FENTELOR.CFENTELOR, FENTELOR");
                    // The device connection is taken from the saved Connection value, or "COM1"
                    // when nothing is saved.
                    remoteClientConnection.connection = loadStringParam("KTSPPGUI", "Connection", "COM1");
                   
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the user and not rethrown, so showServerDialog returns
                // normally even after they occur.
                showMessage(e.Message);
            }
        }


        /// <summary>
        /// The message box stays out of setupConnection, so that connecting needs no WPF.
        /// </summary>
        private static void showMessage(string a_strMessage)
        {
            MessageBox.Show(a_strMessage);
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod. Should be in the Framework later. Opens or creates a registry dictionary with a specific name.
        /// </summary>
        /// <param name="a_strName">Name of the registr dictionary. Trenn with "\"</param>
        /// <param name="a_strKeyName">Name of the dictionary key</param>
        /// <param name="a_bDefault"> Default value for this entry if nothing is stored in the registry</param>
        /// <returns>True or false</returns>

        protected bool loadBoolParam(string a_strName, string a_strKeyName, bool a_bDefault)
        {
            // CreateSubKey creates the key under HKEY_CURRENT_USER\SOFTWARE if it is missing, so
            // even reading leaves an empty key behind.
            CRegistrySettingsKey rk = CRegistrySettingsKey.currentUser("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                // Booleans are stored as DWORD 0 or 1 by saveBoolParam. Any nonzero value reads as
                // true, and a value of another registry type makes the cast throw
                // InvalidCastException.
                if (rk.GetValue(a_strKeyName) == null)
                    return a_bDefault;
                else
                    return ((int)rk.GetValue(a_strKeyName) != 0);
            }
            finally
            {
                rk.Close();
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod. Should be in the Framework later. 
        /// Opens or creates a registry dictionary with a specific name.
        /// </summary>
        /// <param name="a_strName">Name of the registr dictionary. Trenn with "\"</param>
        /// <param name="a_strKeyName">Name of the dictionary key</param>
        /// <param name="a_strDefault"> Default value for this entry if nothing is stored in the registry</param>
        /// <returns>a String</returns>

        protected string loadStringParam(string a_strName, string a_strKeyName, string a_strDefault)
        {
            // The value must be a registry string. A DWORD stored under this name makes the cast
            // throw InvalidCastException.
            CRegistrySettingsKey rk = CRegistrySettingsKey.currentUser("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                if (rk.GetValue(a_strKeyName) == null)
                    return a_strDefault;
                else
                    return (string)rk.GetValue(a_strKeyName);
            }
            finally
            {
                rk.Close();
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod. Should be in the Framework later. 
        /// Opens or creates a registry dictionary with a specific name.
        /// </summary>
        /// <param name="a_strName">Name of the registr dictionary. Trenn with "\"</param>
        /// <param name="a_strKeyName">Name of the dictionary key</param>
        /// <param name="a_nDefault"> Default value for this entry if nothing is stored in the registry</param>
        /// <returns>An integer</returns>

        protected int loadIntParam(string a_strName, string a_strKeyName, int a_nDefault)
        {
            // The value must be a DWORD, as written by saveIntParam. A string value makes the cast
            // throw InvalidCastException.
            CRegistrySettingsKey rk = CRegistrySettingsKey.currentUser("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                if (rk.GetValue(a_strKeyName) == null)
                    return a_nDefault;
                else
                    return (int)rk.GetValue(a_strKeyName);
            }
            finally
            {
                rk.Close();
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod. Should be in the Framework later. Saves a bool value in the registry with the corresponding name.
        /// </summary>

        protected void saveBoolParam(string a_strName, string a_strKeyName, bool a_bValue)
        {
            CRegistrySettingsKey rk = CRegistrySettingsKey.currentUser("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                // Stored as DWORD 1 or 0 so that loadBoolParam can read it back with an int cast.
                int nValue = 0;
                if (a_bValue)
                    nValue = 1;
                rk.SetValue(a_strKeyName, nValue);
            }
            finally
            {
                rk.Close();
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod. Should be in the Framework later. Saves a string value in the registry with the corresponding name.
        /// </summary>

        protected void saveStringParam(string a_strName, string a_strKeyName, string a_strValue)
        {
            CRegistrySettingsKey rk = CRegistrySettingsKey.currentUser("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                // A null value throws ArgumentNullException, and the finally block still closes
                // the key.
                rk.SetValue(a_strKeyName, a_strValue);
            }
            finally
            {
                rk.Close();
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Helpermethod. Should be in the Framework later. Saves an integer value in the registry with the corresponding name.
        /// </summary>

        protected void saveIntParam(string a_strName, string a_strKeyName, int a_nValue)
        {
            CRegistrySettingsKey rk = CRegistrySettingsKey.currentUser("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                rk.SetValue(a_strKeyName, a_nValue);
            }
            finally
            {
                rk.Close();
            }
        }


        //----------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        ///  Interface IDisposable
        /// </summary>
        public void Dispose()
        {
            if (m_remoteClientConnection != null)
            {
                // The connection is disconnected before it is disposed, mirroring the order in
                // showServerDialog.
                if (m_remoteClientConnection.isServerConnected)
                {
                    m_remoteClientConnection.disconnectFromServer();
                }
                if (m_remoteClientConnection is IDisposable)
                {
                    ((IDisposable)(m_remoteClientConnection)).Dispose();
                }
                // Clearing the field makes a second Dispose call do nothing.
                m_remoteClientConnection = null;
            }
        }

        
    }
}
