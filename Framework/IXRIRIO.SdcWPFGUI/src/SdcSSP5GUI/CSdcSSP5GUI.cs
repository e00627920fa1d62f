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
    /// detection), else COM1.
    /// </summary>
    public class CSdcSSP5GUI : CSdcLocalGUI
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

        public override string getParameterErrorEnumText(RWParameterErrorEnum a_error)
        {
            if (a_error == RWParameterErrorEnum.ERROR_NOT_CONNECTED)
            {
                return m_rm.getString("strNotConnectedToDeviceException", m_remoteClientConnection.language);
            }
            return a_error.ToString();
        }
    }
}
