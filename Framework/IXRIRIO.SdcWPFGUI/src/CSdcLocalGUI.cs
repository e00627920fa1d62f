using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SdcWPFGUI
{
    /// <summary>
    /// A protocol library whose driver runs in this process: the server connection is made at
    /// once, the parameters go to the connection, and it has no dialogs of its own.
    /// </summary>
    public abstract class CSdcLocalGUI : IXRIRIO.SdcBaseGUI.CSdcBaseGUI
    {
        public override bool hasConnectionDialog
        {
            get { return false; }
        }

        public override string connectionDialogName
        {
            get { return ""; }
        }

        public override string addressingDialogName
        {
            get { return ""; }
        }

        public override string[] otherDialogNames
        {
            get { return new string[] { }; }
        }

        /// <summary>
        /// The driver runs in this process: the server connection is made at once.
        /// </summary>
        protected override void setupConnection()
        {
            if (!m_remoteClientConnection.isServerConnected)
            {
                m_remoteClientConnection.connectToServer(new object[] { });
            }
        }

        public override void showConnectionDialog()
        {
        }

        public override void showOtherDeviceDialog(Int32 a_nIndex)
        {
            throw new ArgumentOutOfRangeException("a_nIndex");
        }

        public override void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            m_remoteClientConnection.setCommunicationParameters(a_communicationParameters);
        }

        public override string getCommunicationParameter(string a_strParameterName)
        {
            return m_remoteClientConnection.getCommunicationParameter(a_strParameterName);
        }

        /// <summary>
        /// The text the driver gave the parameter, else the text of its error.
        /// </summary>
        public override string getParameterErrorText(CReadWriteParameter a_readWriteParameter)
        {
            if (!String.IsNullOrEmpty(a_readWriteParameter.errorText))
            {
                return a_readWriteParameter.errorText;
            }
            return getParameterErrorEnumText(a_readWriteParameter.errorEnum);
        }

        public override void Dispose()
        {
            if (m_remoteClientConnection.isDeviceConnected)
            {
                m_remoteClientConnection.disconnectFromDevice();
            }
        }
    }
}
