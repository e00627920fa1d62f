using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using Microsoft.Win32;

namespace IXRIRIO.SdcWPFGUI.SdcSSP5GUI
{
    /// <summary>
    /// The SSP protocol library: parameters are read and written through the SSP driver. The
    /// connection starts as the one stored under the library's registry key (set by the device
    /// detection), else COM1; it has no dialogs of its own.
    /// </summary>
    public class CSdcSSP5GUI : IXRIRIO.SdcBaseGUI.CSdcBaseGUI
    {
        public const string REGISTRY_KEY = @"SOFTWARE\IXRIRIO AG\SdcSSP5GUI";
        public const string DEFAULT_CONNECTION = "COM1";

        private readonly CBaseLanguageResourceManager m_rm = new CBaseLanguageResourceManager();

        public CSdcSSP5GUI()
        {
            m_remoteClientConnection = new CSSPClientConnection(readStoredConnection());
            // The driver's language file holds the texts of the errors.
            m_rm.loadFromXMLFile("SSPLanguages.xml");
        }

        private static string readStoredConnection()
        {
            if (OperatingSystem.IsWindows())
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY))
                {
                    string strConnection = key == null ? null : key.GetValue("Connection") as string;
                    if (!String.IsNullOrEmpty(strConnection))
                    {
                        return strConnection;
                    }
                }
            }
            return DEFAULT_CONNECTION;
        }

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

        public override string getParameterErrorEnumText(RWParameterErrorEnum a_error)
        {
            if (a_error == RWParameterErrorEnum.ERROR_NOT_CONNECTED)
            {
                return m_rm.getString("strNotConnectedToDeviceException", m_remoteClientConnection.language);
            }
            return a_error.ToString();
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
