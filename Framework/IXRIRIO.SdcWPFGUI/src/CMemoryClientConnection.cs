using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.SdcWPFGUI
{
    /// <summary>
    /// Connection to a memory pen or memory module: its EEPROMs (the small one, and the large one
    /// of a large pen or 8K module) on the serial interface, reached through the memory module
    /// communication (CMemModCommunication) over the connection string ("COM1"). The library runs
    /// in this process, so there is no server; items are read and written in named groups. The item
    /// "isLargeMempen" tells whether the large EEPROM is there ("True" or "False"); the others the
    /// library finds in its device database (parameter "DeviceDatabase", loaded on the next
    /// connect). With "FillWithZero" set ("true") a write does not keep what the blocks it writes
    /// held: what its items leave free is written as 0.
    /// </summary>
    public abstract class CMemoryClientConnection : CGroupConnection, IRemoteClientConnection
    {
        public const string PARAMETER_CONNECTION = "Connection";
        public const string PARAMETER_DEVICE_DATABASE = "DeviceDatabase";
        public const string PARAMETER_FILL_WITH_ZERO = "FillWithZero";
        public const string ITEM_IS_LARGE_MEMPEN = "isLargeMempen";

        /// <summary>
        /// The texts of the errors (ids of the memory module communication and the libraries').
        /// </summary>
        protected readonly CBaseLanguageResourceManager m_rm = new CBaseLanguageResourceManager();
        internal readonly IMemModCommunication m_memory;
        private string m_strDeviceDatabase;
        private bool m_bDatabaseLoaded;
        private bool m_bServerConnected;
        private bool m_bDeviceConnected;
        protected bool m_bFillWithZero;

        protected CMemoryClientConnection(string a_strConnection)
        {
            m_rm.loadFromXMLFile("SdcMemoryGUILanguages.xml");
            m_memory = new CMemModCommunication(m_rm);
            m_memory.connection = a_strConnection;
        }

        public string connection
        {
            get { return m_memory.connection; }
            set { m_memory.connection = value; }
        }

        public string language
        {
            get { return m_rm.currentLanguage; }
            set { m_rm.setLanguage(value); }
        }

        public bool isLocalConnection
        {
            get { return true; }
        }

        public bool isServerConnected
        {
            get { return m_bServerConnected; }
        }

        public bool isDeviceConnected
        {
            get { return m_bDeviceConnected; }
        }

        /// <summary>
        /// The library runs in this process, so there is no server to reach.
        /// </summary>
        public void connectToServer(object[] a_args)
        {
            m_bServerConnected = true;
        }

        public void disconnectFromServer()
        {
            disconnectFromDevice();
            m_bServerConnected = false;
        }

        /// <summary>
        /// Loads the device database on the first connect, then opens the serial connection.
        /// </summary>
        public void connectToDevice()
        {
            if (!m_bDatabaseLoaded)
            {
                CTurboDataSet database = new CTurboDataSet();
                if (!String.IsNullOrEmpty(m_strDeviceDatabase))
                {
                    database.readXml(m_strDeviceDatabase);
                }
                loadDatabase(database);
                m_bDatabaseLoaded = true;
            }
            m_memory.connectToDevice();
            m_bDeviceConnected = true;
        }

        public void disconnectFromDevice()
        {
            clearAllGroups();
            if (m_bDeviceConnected)
            {
                m_memory.disconnectFromDevice();
                m_bDeviceConnected = false;
            }
        }

        /// <summary>
        /// The library runs in this process and leaves no pause between its commands.
        /// </summary>
        public TServerProperties getServerProperties()
        {
            return new TServerProperties();
        }

        /// <summary>
        /// The serial ports of this machine.
        /// </summary>
        public IList<CConnectionInfo> getPossibleConnections()
        {
            return SerialPort.GetPortNames().Select(s => new CConnectionInfo(s, s)).ToList();
        }

        /// <summary>
        /// Sets the parameters by name (case ignored): Connection, DeviceDatabase, FillWithZero;
        /// the library takes further ones of its own (see setParameter). All are handed to the
        /// memory module communication too.
        /// </summary>
        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            foreach (KeyValuePair<string, string> parameter in a_communicationParameters)
            {
                if (isName(parameter.Key, PARAMETER_CONNECTION))
                {
                    m_memory.connection = parameter.Value;
                }
                else if (isName(parameter.Key, PARAMETER_DEVICE_DATABASE))
                {
                    m_strDeviceDatabase = parameter.Value;
                    m_bDatabaseLoaded = false;
                }
                else if (isName(parameter.Key, PARAMETER_FILL_WITH_ZERO))
                {
                    m_bFillWithZero = bool.Parse(parameter.Value);
                }
                else
                {
                    setParameter(parameter.Key, parameter.Value);
                }
            }
            m_memory.setCommunicationParameters(a_communicationParameters);
        }

        /// <summary>
        /// A further parameter of the library; the base takes none.
        /// </summary>
        protected virtual void setParameter(string a_strName, string a_strValue)
        {
        }

        /// <summary>
        /// The value of a parameter by name (case ignored); null for an unknown name.
        /// </summary>
        public string getCommunicationParameter(string a_strParameterName)
        {
            if (isName(a_strParameterName, PARAMETER_CONNECTION))
            {
                return m_memory.connection;
            }
            if (isName(a_strParameterName, PARAMETER_DEVICE_DATABASE))
            {
                return m_strDeviceDatabase;
            }
            if (isName(a_strParameterName, PARAMETER_FILL_WITH_ZERO))
            {
                return m_bFillWithZero.ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }

        public IList<string> getCommunicationParameterNames()
        {
            return new string[] { PARAMETER_CONNECTION, PARAMETER_DEVICE_DATABASE, PARAMETER_FILL_WITH_ZERO };
        }

        /// <summary>
        /// The library serves one kind of device only.
        /// </summary>
        public void setScmTypeName(string a_strTypeName)
        {
        }

        /// <summary>
        /// The memory asks for no password.
        /// </summary>
        public event RequestPasswordDelegate requestPasswordEvent { add { } remove { } }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            newGroup(a_strGroupName, a_Parameters).start((p, progress) => transfer(p, false));
        }

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            newGroup(a_strGroupName, a_Parameters).start((p, progress) => transfer(p, true));
        }

        /// <summary>
        /// The memory keeps what was written, so the group is read once.
        /// </summary>
        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            readGroupAsync(a_strGroupName, a_Parameters);
        }

        /// <summary>
        /// Reads or writes the items of a group: the size of the memory here, the others by the
        /// library.
        /// </summary>
        private void transfer(IList<CReadWriteParameter> a_parameters, bool a_bWrite)
        {
            if (!m_bDeviceConnected)
            {
                foreach (CReadWriteParameter parameter in a_parameters)
                {
                    fail(parameter, RWParameterErrorEnum.ERROR_NOT_CONNECTED, null);
                }
                return;
            }
            List<CReadWriteParameter> items = new List<CReadWriteParameter>();
            foreach (CReadWriteParameter parameter in a_parameters)
            {
                if (parameter.id != ITEM_IS_LARGE_MEMPEN)
                {
                    items.Add(parameter);
                }
                else if (a_bWrite)
                {
                    fail(parameter, RWParameterErrorEnum.ERROR_WRITE_PROTECTED, null);
                }
                else
                {
                    parameter.data = m_memory.isLargeMempen.ToString();
                    succeed(parameter);
                }
            }
            if (items.Count > 0)
            {
                transferItems(items, a_bWrite);
            }
        }

        /// <summary>
        /// Takes the library's tables from the device database (empty when none is set).
        /// </summary>
        protected abstract void loadDatabase(CTurboDataSet a_database);

        /// <summary>
        /// Reads or writes the items of a group; each item gets its value or error.
        /// </summary>
        protected abstract void transferItems(IList<CReadWriteParameter> a_items, bool a_bWrite);

        /// <summary>
        /// The text of an error in the current language (the language file names the errors by
        /// their enum names).
        /// </summary>
        internal string errorText(RWParameterErrorEnum a_error)
        {
            return m_rm.getString(a_error.ToString());
        }

        protected static void succeed(CReadWriteParameter a_parameter)
        {
            a_parameter.errorEnum = RWParameterErrorEnum.OK;
            a_parameter.errorText = null;
            a_parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
        }

        protected static void fail(CReadWriteParameter a_parameter, RWParameterErrorEnum a_error, string a_strText)
        {
            a_parameter.errorEnum = a_error;
            a_parameter.errorText = a_strText;
            a_parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
        }

        /// <summary>
        /// The rows of a table of the device database by their column "ID"; none without the table.
        /// </summary>
        protected static Dictionary<string, CTurboDataTableRow> rowsById(CTurboDataSet a_database, string a_strTable)
        {
            CTurboDataTable table = a_database.getTable(a_strTable);
            return table == null ? new Dictionary<string, CTurboDataTableRow>() : table.rows.ToDictionary(r => r["ID"]);
        }

        /// <summary>
        /// The tokens of the table "Blocks" of the device database (column "Block").
        /// </summary>
        protected static List<string> blocks(CTurboDataSet a_database)
        {
            CTurboDataTable table = a_database.getTable("Blocks");
            return table == null ? new List<string>() : table.rows.Select(r => r["Block"]).ToList();
        }
    }
}
