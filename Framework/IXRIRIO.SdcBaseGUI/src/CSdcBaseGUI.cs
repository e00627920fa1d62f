using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SdcBaseGUI
{
    /// <summary>
    /// Base class of the communication libraries: holds the connection to the communication server and the
    /// language, and leaves the device link, its dialogs and its error texts to the library.
    /// </summary>
    public abstract class CSdcBaseGUI : ISdcBaseGUI
    {
        /// <summary>
        /// The connection to the communication server; null until the library sets it up.
        /// </summary>
        protected IRemoteClientConnection m_remoteClientConnection;

        string m_strLanguage = "";

        public IRemoteClientConnection remoteClientConnection
        {
            get { return m_remoteClientConnection; }
        }

        /// <summary>
        /// Language of the dialog texts; passed on to the connection, if there is one.
        /// </summary>
        public string language
        {
            get
            {
                return m_strLanguage;
            }
            set
            {
                m_strLanguage = value;
                if (m_remoteClientConnection != null)
                {
                    m_remoteClientConnection.language = value;
                }
            }
        }

        public virtual string serverDialogName
        {
            get { return ""; }
        }

        public abstract bool hasConnectionDialog { get; }

        public virtual bool hasAddressingDialog
        {
            get { return false; }
        }

        public abstract string connectionDialogName { get; }

        public abstract string addressingDialogName { get; }

        public abstract string[] otherDialogNames { get; }

        public void showServerDialog(bool a_bShowAlways)
        {
            showServerDialog(a_bShowAlways, "");
        }

        /// <summary>
        /// The base has no server selection of its own: the current connection gets the language and the
        /// library sets up its device link.
        /// </summary>
        public virtual void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg)
        {
            if (m_remoteClientConnection != null)
            {
                m_remoteClientConnection.language = m_strLanguage;
            }
            setupConnection();
        }

        /// <summary>
        /// Sets up the device link after the server connection was (re)made.
        /// </summary>
        protected abstract void setupConnection();

        public abstract void showConnectionDialog();

        /// <summary>
        /// Without an addressing dialog the current address stays as it is.
        /// </summary>
        public virtual string showAddressingDialog(string a_strCurrentAddress)
        {
            return a_strCurrentAddress;
        }

        public abstract void showOtherDeviceDialog(Int32 a_nIndex);

        public abstract void setCommunicationParameters(SortedList<string, string> a_communicationParameters);

        public abstract string getCommunicationParameter(string a_strParameterName);

        /// <summary>
        /// The parameter names of the connected server; none without a server.
        /// </summary>
        public virtual IList<string> getCommunicationParameterNames()
        {
            if (m_remoteClientConnection != null && m_remoteClientConnection.isServerConnected)
            {
                return m_remoteClientConnection.getCommunicationParameterNames();
            }
            return new string[] { };
        }

        public abstract string getParameterErrorText(CReadWriteParameter a_readWriteParameter);

        public abstract string getParameterErrorEnumText(RWParameterErrorEnum a_error);

        public virtual void Dispose()
        {
        }
    }
}
