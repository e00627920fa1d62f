using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// A client connection that goes through a communication server, local or remote.
    /// </summary>
    public interface IRemoteClientConnection : IClientConnection
    {
        string language { get; set; }
        bool isLocalConnection { get; }
        bool isServerConnected { get; }
        void connectToServer(object[] a_args);
        void disconnectFromServer();
        IList<CConnectionInfo> getPossibleConnections();
        void setCommunicationParameters(SortedList<string, string> a_communicationParameters);
        string getCommunicationParameter(string a_strParameterName);
        IList<string> getCommunicationParameterNames();
        void setScmTypeName(string a_strTypeName);

        /// <summary>
        /// Raised when the server asks for a password.
        /// </summary>
        event RequestPasswordDelegate requestPasswordEvent;
    }
}
