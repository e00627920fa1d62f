using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreSCS;

namespace IXRIRIO.SbcSCSClient
{
    /// <summary>
    /// A connection to the device through a communication server core in the program's own
    /// process (the embedded server without a server program).
    /// </summary>
    public class CDirectConnectionWrapper : IRemoteClientConnection, IDisposable
    {
        private CCoreSCS m_core;

        /// <param name="a_nInterfaceVersion">The version of the server interface the caller expects.</param>
        public CDirectConnectionWrapper(int a_nInterfaceVersion)
        {
            interfaceVersion = a_nInterfaceVersion;
        }

        public int interfaceVersion { get; }

        /// <summary>
        /// The core asks for no password.
        /// </summary>
        public event RequestPasswordDelegate requestPasswordEvent { add { } remove { } }

        public bool isLocalConnection { get; } = true;

        public bool isServerConnected => m_core != null;

        public void connectToServer(object[] a_args)
        {
            m_core ??= new CCoreSCS();
        }

        public void disconnectFromServer()
        {
            m_core?.Dispose();
            m_core = null;
        }

        private CCoreSCS core => m_core ?? throw new InvalidOperationException("The communication server core is not started.");

        public string language { get => core.language; set => core.language = value; }

        public string connection { get => core.connection; set => core.connection = value; }

        public void setScmTypeName(string a_strTypeName) => core.setScmTypeName(a_strTypeName);

        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters) => core.setCommunicationParameters(a_communicationParameters);

        public string getCommunicationParameter(string a_strParameterName) => core.getCommunicationParameter(a_strParameterName);

        public IList<string> getCommunicationParameterNames() => core.getCommunicationParameterNames();

        public IList<CConnectionInfo> getPossibleConnections() => core.getPossibleConnections();

        public bool isDeviceConnected => m_core != null && m_core.isDeviceConnected;

        public void connectToDevice() => core.connectToDevice();

        public void disconnectFromDevice() => core.disconnectFromDevice();

        /// <summary>
        /// The core sends the module's commands without a pause between them.
        /// </summary>
        public TServerProperties getServerProperties() => new TServerProperties();

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters) => core.readGroupAsync(a_strGroupName, a_Parameters);

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters) => core.writeGroupAsync(a_strGroupName, a_Parameters);

        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters) => core.readGroupCyclicRegister(a_strGroupName, a_Parameters);

        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress) => core.getAsyncGroupState(a_strGroupName, out a_Error, out a_nProgress);

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName) => core.getGroupMembers(a_strGroupName);

        public void abortAsyncGroupAction(string a_strGroupName) => core.abortAsyncGroupAction(a_strGroupName);

        public void clearGroup(string a_strGroupName) => core.clearGroup(a_strGroupName);

        public void clearAllGroups() => core.clearAllGroups();

        public void Dispose() => disconnectFromServer();
    }
}
