using System;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SSP;
using IXRIRIO.SSPSCM2;

namespace IXRIRIO.SdcWPFGUI.SdcSSP5GUI
{
    /// <summary>
    /// Connection to an SSP device through the SSP driver of this process: the driver is the
    /// (local) server, the device is reached over the connection string ("COM1", "USB0",
    /// "EMULATOR"); parameters are read and written in named groups.
    /// </summary>
    public class CSSPClientConnection : CGroupConnection, IRemoteClientConnection
    {
        public const string PARAMETER_CONNECTION = "Connection";
        public const string PARAMETER_DEVICE_DATABASE = "DeviceDatabase";
        public const string PARAMETER_SERIAL_NUMBER = "SerialNumber";
        public const string PARAMETER_LAST_ANSWER_SERIAL_NUMBER = "LastAnswerSerialNumber";

        private readonly CSSP m_ssp = new CSSP();
        private string m_strDeviceDatabase;
        private bool m_bDatabaseLoaded;
        private bool m_bServerConnected;
        private bool m_bLocalConnection = true;

        public CSSPClientConnection(string a_strConnection)
        {
            m_ssp.connection = a_strConnection;
        }

        public string connection
        {
            get { return m_ssp.connection; }
            set { m_ssp.connection = value; }
        }

        public string language
        {
            get { return m_ssp.language; }
            set { m_ssp.language = value; }
        }

        public bool isLocalConnection
        {
            get { return m_bLocalConnection; }
            set { m_bLocalConnection = value; }
        }

        public bool isServerConnected
        {
            get { return m_bServerConnected; }
        }

        public bool isDeviceConnected
        {
            get { return m_ssp.isOpen; }
        }

        /// <summary>
        /// The driver runs in this process, so there is no server to reach.
        /// </summary>
        public void connectToServer(object[] a_args)
        {
            m_bServerConnected = true;
        }

        public void disconnectFromServer()
        {
            if (m_ssp.isOpen)
            {
                disconnectFromDevice();
            }
            m_bServerConnected = false;
        }

        /// <summary>
        /// Loads the device database on the first connect, then opens the connection.
        /// </summary>
        public void connectToDevice()
        {
            if (!m_bDatabaseLoaded)
            {
                m_ssp.loadDatabase(m_strDeviceDatabase, false);
                m_bDatabaseLoaded = true;
            }
            m_ssp.openConnection();
        }

        public void disconnectFromDevice()
        {
            clearAllGroups();
            m_ssp.closeConnection();
        }

        /// <summary>
        /// The driver is the server: it leaves its command delay between two commands.
        /// </summary>
        public TServerProperties getServerProperties()
        {
            return new TServerProperties { nServerCommandDelay = m_ssp.manualCommandDelay };
        }

        public IList<CConnectionInfo> getPossibleConnections()
        {
            using (CSSPSCM2 scm = new CSSPSCM2())
            {
                return scm.getPossibleConnections();
            }
        }

        /// <summary>
        /// Sets the parameters by name (case ignored): Connection, DeviceDatabase (the SSP device
        /// database, XML, loaded again on the next connect), SerialNumber.
        /// </summary>
        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            foreach (KeyValuePair<string, string> parameter in a_communicationParameters)
            {
                if (isName(parameter.Key, PARAMETER_CONNECTION))
                {
                    m_ssp.connection = parameter.Value;
                }
                else if (isName(parameter.Key, PARAMETER_DEVICE_DATABASE))
                {
                    m_strDeviceDatabase = parameter.Value;
                    m_bDatabaseLoaded = false;
                }
                else if (isName(parameter.Key, PARAMETER_SERIAL_NUMBER))
                {
                    m_ssp.serialNumber = Int32.Parse(parameter.Value, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The value of a parameter by name (case ignored); null for an unknown name.
        /// </summary>
        public string getCommunicationParameter(string a_strParameterName)
        {
            if (isName(a_strParameterName, PARAMETER_CONNECTION))
            {
                return m_ssp.connection;
            }
            if (isName(a_strParameterName, PARAMETER_DEVICE_DATABASE))
            {
                return m_strDeviceDatabase;
            }
            if (isName(a_strParameterName, PARAMETER_SERIAL_NUMBER))
            {
                return m_ssp.serialNumber.ToString(CultureInfo.InvariantCulture);
            }
            if (isName(a_strParameterName, PARAMETER_LAST_ANSWER_SERIAL_NUMBER))
            {
                return m_ssp.lastAnswerSerialNumber.ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }

        public IList<string> getCommunicationParameterNames()
        {
            return new string[] { PARAMETER_CONNECTION, PARAMETER_DEVICE_DATABASE, PARAMETER_SERIAL_NUMBER, PARAMETER_LAST_ANSWER_SERIAL_NUMBER };
        }

        /// <summary>
        /// The SSP driver serves one device type only.
        /// </summary>
        public void setScmTypeName(string a_strTypeName)
        {
        }

        /// <summary>
        /// The SSP driver asks for no password.
        /// </summary>
        public event RequestPasswordDelegate requestPasswordEvent { add { } remove { } }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            newGroup(a_strGroupName, messageItems(a_Parameters, true)).start((p, progress) => m_ssp.readParametersFromDevice(p, false, progress));
        }

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            newGroup(a_strGroupName, messageItems(a_Parameters, false)).start((p, progress) => m_ssp.writeParametersToDevice(p, progress));
        }

        /// <summary>
        /// An item named "ID=TEXT" (the messages of the GSM box's upload, "SSPMSG=RESULT") is the
        /// item ID with the text: written, the text is its value; read, the text is written to it
        /// before it is read back (the driver's write token).
        /// </summary>
        private static IList<CReadWriteParameter> messageItems(IList<CReadWriteParameter> a_parameters, bool a_bRead)
        {
            foreach (CReadWriteParameter parameter in a_parameters)
            {
                int nSeparator = parameter.id == null || parameter.id.Contains("$[") ? -1 : parameter.id.IndexOf('=');
                if (nSeparator <= 0)
                {
                    continue;
                }
                string strItem = parameter.id.Substring(0, nSeparator);
                if (a_bRead)
                {
                    parameter.id = "$[write:" + parameter.id + "]$" + strItem;
                }
                else
                {
                    parameter.data = parameter.id.Substring(nSeparator + 1);
                    parameter.id = strItem;
                }
            }
            return a_parameters;
        }

        /// <summary>
        /// Reads the group again and again until it is aborted or cleared, or a device error ends
        /// the driver's loop.
        /// </summary>
        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            newGroup(a_strGroupName, a_Parameters).start((p, progress) => m_ssp.readParametersFromDevice(p, true, progress));
        }
    }
}
