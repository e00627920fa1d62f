/*
 * Talks to a device over a framed serial protocol, with the transport chosen from the connection
 * string as USB, emulator or RS232. loadDatabase fills a command database and adds built-in
 * standard commands. openConnection then creates the hardware object, the precise sleeper and the
 * command-distance timer. readParametersFromDevice and writeParametersToDevice strip the inline
 * tokens from caller parameter IDs and ask the database for a minimal command set. They run each
 * command through executeCommand with busy and communication-error retries, then write values or
 * decoded error flags back onto the caller's CReadWriteParameter objects. Every frame and settings
 * change also goes to an optional monitor object that is created and called only through
 * reflection.
 */
#region Using directives

using System;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SSPMonitor;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;
using IXRIRIO.BaseResourceManager;

#endregion

namespace IXRIRIO.SSP
{
    /// <summary>
    /// Hauptklasse für die SSP Kommunikation
    /// </summary>
    public class CSSP : ISSPSettings
	{
        #region constants

        /// <summary>
        /// The "$$" IDs name standard parameters that addStandartParameters registers on every
        /// database load. INTERNAL_ERROR_WORD_ID is also what processErrorResponse reads to explain
        /// an internal-error answer, and readParametersFromDevice skips its progress callback when
        /// the first requested parameter has this ID.
        /// </summary>
        public const string INTERNAL_ERROR_WORD_ID = "$$INTERNAL_ERROR_WORD";
        public const string SSP5_DEVICE_INFO_ID = "$$DEVICE_INFO";
        public const string SSP5_DEVICE_FIRMWARE_ID = "$$DEVICE_FIRMWARE";
        public const string SSP5_DEVICE_TEXT_ID = "$$DEVICE_TEXT";
        public const string SSP5_DEVICE_COMM_TIMEOUT_ID = "$$DEVICE_COMM_TIMEOUT";
        public const string SSP5_DEVICE_COMM_BUSYRETRY_ID = "$$DEVICE_COMM_BUSYRETRY";
        public const string SSP5_DEVICE_COMM_COMMANDDIST_ID = "$$DEVICE_COMM_COMMANDDIST";
        public const string SSP5_DEVICE_COMM_MAXBAUD_ID = "$$DEVICE_COMM_MAXBAUD";
        public const string SSP5_DEVICE_COMM_BUSYWAIT_ID = "$$DEVICE_COMM_BUSYWAIT";
        public const string SSP5_DEVICE_COMM_VERSION_ID = "$$DEVICE_COMM_VERSION";
        public const string SSP4_SERIAL_NUMBER_ID = "$$SERIAL_NUMBER";
        public const string SSP5_WRITE_SERIAL_NUMBER = "$$WRITE_SERIAL_NUMBER";
        public const string SSP5_CHANGE_BAUD_ID = "$$DEVICE_CHANGE_BAUD";
        public const string SSP5_SHOW_SERIAL_NUMBER = "$$SHOW_SERIAL_NUMBER";
        public const string SSP51_DEVICE_RESET_ID = "$$DEVICE_RESET";

        /// <summary>
        /// Priorities of the log lines: failures, trace output, transport failures.
        /// </summary>
        public enum eLogLine
        {
            /// <summary>
            /// These values line up with the integer priorities passed to addLogLine throughout the
            /// class: 0 for failures and 1 for trace lines.
            /// </summary>
            ErrorLogLine = 0,
            TraceLogLine = 1,
            TimeLogLine = 2
        }

        #endregion

        #region private variables
        /// <summary>
        /// Die Hardware Schnittstelle (RS232 oder USB_
        /// </summary>
        private CHardwareSSP m_hardwareSSP;
        /// <summary>
        /// Eine hochunktgenaue Wartefunktion
        /// </summary>
        private CSleep m_sleep;
        /// <summary>
        /// das receive Kommando mit der kürzesten Lesedauer ohne Indexparameter
        /// </summary>
        private CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> m_FastestReadCommand;
        /// <summary>
        /// Der Name des geladenen Gerätedatenbankfiles
        /// </summary>
        private string m_strDatabaseFileName;
        /// <summary>
        /// Der aktuelle Connection String unabhänig ob eine Verbindung besteht oder nicht.
        /// </summary>
        private string m_strConnection;
        /// <summary>
        /// Der Resource Manager für die Sprache
        /// </summary>
        private CBaseLanguageResourceManager m_rm;
        /// <summary>
        /// Ein graphischer Monitor
        /// </summary>
        private object m_sspMonitor;
        /// <summary>
        /// Delays auch bei LOOP Befehlen ganz exakt einhalten auch  bei READ und WRITE
        /// </summary>
        private int m_nAddReadCommandDelay;
        /// <summary>
        /// Added to m_nManualCommandDelay in setDuartionParams to form the write duration handed to
        /// the database; m_nAddReadCommandDelay does the same for reads.
        /// </summary>
        private int m_nAddWriteCommandDelay;
        /// <summary>
        /// Die Duration eines Read Commandos ist auf max. readTimeout * maxErrorRetries+ m_nAddReadCommandDelay beschränkt. 
        /// Bei einem Write Command entsprechnt ist die Gesamtdauer writeTimeout * maxErrorRetries+ m_nAddWriteCommandDelay
        /// </summary>
        private int MAX_COMMAND_DURATION = 14000;
        /// <summary>
        /// Der Gerätetyp im SSP Kommandoheader
        /// </summary>
        private UInt16 m_nDeviceType;
        /// <summary>
        /// Misst die Zeitdifferenz zwischen Endes eines ReceiveKommandos und des Anfangs des nachfolgenden SendKommndos
        /// </summary>
        private CPerformanceCounter m_commandDistPC = new CPerformanceCounter();
        /// <summary>
        /// Die geladene Datenbank plus Benutzerzugriff und Benutzergruppenverwaltung für Lese und Schreibkommandos
        /// </summary>
        private CCommunicationDatabaseManager<CSSPReadCommand, CSSPWriteCommand> m_database = 
			     new CCommunicationDatabaseManager<CSSPReadCommand, CSSPWriteCommand>();
        /// <summary>
        /// Die Standartkommandos und Parameter die immer verfügbar sind
        /// </summary>
        private List<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> m_standardCommands = 
            new List<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>();
        /// <summary>
        /// Der LogMechanismus (LoggingObject, LoggingFileobject)
        /// </summary>
        private ILogging m_logging = new CNullLogging();
        /// <summary>
        /// Ist Verbindung offen
        /// </summary>
        private bool m_bOpen;
        /// <summary>
        /// Baudrate
        /// </summary>
        private int m_nBaud = 9600;
        /// <summary>
        /// Zeit zwischen zwei Kommandos in MS (10ms entspricht 1/(19200/4/0,001)) wenn 0 dann wird die Duration verwendet die zw. 2 Kommandos vergehen soll
        /// </summary>
        private int m_nManualCommandDelay = 10;
        /// <summary>
        /// Wn reopen != 0 dann wird die Verbindung geschlossen und wieder geöffnet wenn ein Kommando einmal falsch ist
        /// </summary>
        private bool m_bReopen = true;
        /// <summary>
        /// Timeout des Standarkommandos im Sinne des Kommandotimeouts
        /// </summary>
        private int m_nStandardCommandsTimeout = 1500;
        /// <summary>
        /// OpenConnection Wartezeit. Zeit die nach offnen wartet bis entsprchendes Kommando ausgelesen wird, da eine einzel Antwort zu Anfang des offenen oft nicht ausgelesen wird
        /// </summary>
        private int m_nOpenWaitTime = 20;
        /// <summary>
        /// Wird am Anfang jedes offenen auf TRUE gesetzt, ist es belegt und es wird ein Modem erkannt, dann wird auf dem offenen Device "ABC" zuürckgeschickt
        /// </summary>
        private bool m_bFirstReadCommand = true;
        /// <summary>
        /// Paramter des Senderds/Empfängers in der SSP Protokollstruktur
        /// Senderseriallnumber der Sender kann mit RS232 oder USB nicht empfangen wird auf -1 gesetzt
        /// </summary>
        private int m_nSerialNumber = -1;
        /// <summary>
        /// Set by executeCommand from bytes 2 to 5 of each received header, read big-endian. It
        /// stays -1 until the first answer has been parsed.
        /// </summary>
        private int m_nLastAnswerSerialNumber = -1;
        /// <summary>
        /// The device type from the header of the last received frame, decoded big-endian.
        /// </summary>
        private UInt16 m_nLastAnswerDeviceType;
        /// <summary>
        /// Kommandoeigenshaften im Automatikfall(wenn kommando falsch ist)
        /// </summary>
        private int m_nMaxBusyRetries = 5;
        /// <summary>
        /// Milliseconds slept before repeating a command that drew a busy answer.
        /// </summary>
        private int m_nBusyWait = 200;
        /// <summary>
        /// Number of extra attempts after a communication error, each one preceded by
        /// reopenConnection. It is also multiplied by the command timeout in the
        /// MAX_COMMAND_DURATION check, so a 1500 ms timeout gives 3000 ms and passes, while 8000 ms
        /// gives 16000 ms and is rejected.
        /// </summary>
        private int m_nMaxErrorRetries = 2;
        /// <summary>
        /// Zeitpunkt des letzten Kommandos mit erfolgreicher Antwort
        /// </summary>
        private DateTime m_lastAswerReceived = DateTime.MinValue;

        #endregion

        #region construction and destruction

        /// <summary>
        /// Konstruktor der Klasse CSSP
        /// Lädt alle Beschreibungstexte die mit Benutzersichtbar sind, z.B. Parameterbeschreibung, oder Fehlermeldungen
        /// Diese Sprachabhängigen Texte liegen in der DAtei SSPLanguages.xml im Exe Ordner
        /// </summary>
        public CSSP()
        {
            // The resource manager supplies every localized text used in exceptions and parameter
            // error texts, so it must be loaded before any other member runs. The file name is
            // relative.
            m_rm = new CBaseLanguageResourceManager();
            m_rm.loadFromXMLFile("SSPLanguages.xml");
        }

        #endregion
        #region public properties

        #region inteface sppetings
        /// <summary>
        /// fastestReadCommand
        /// Das in der Datenbank enthaltene Lesekommando mit der kürzesten Lesedauer.
        /// </summary>
        public CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> fastestReadCommand
        {
            // Null before any load, and null again after a load in which findFastestReadCommand
            // found no candidate, because it clears the field before searching.
            get { return m_FastestReadCommand; }
        }
        /// <summary>
        /// Der Name des geladenen Gerätedatenbankfiles
        /// </summary>
        public string databaseFileName
        {
            // Holds only the file name without its directory, taken with Path.GetFileName. It is
            // set only after the load, the standard parameters and the fastest-command search have
            // all succeeded.
            get { return m_strDatabaseFileName; }
        }
        /// <summary>
        /// openConnection reads the prefix of this value to pick the transport: "USB", "EMULATOR",
        /// or RS232 for anything else. Setting it does not reconnect, so a change takes effect on
        /// the next open.
        /// </summary>
        public string connection
        {
            get { return m_strConnection; }
            set { m_strConnection = value; }
        }
        /// <summary>
        /// Internal access so the hardware classes, which receive this instance in their
        /// constructors, can share the same language texts.
        /// </summary>
        internal CBaseLanguageResourceManager rm
        {
            get{return m_rm;}
            set{m_rm = value;}
        }
        /// <summary>
        /// Changing the language also pushes the settings to the monitor, so it can refresh any
        /// localized display.
        /// </summary>
        public string language
        {
            get { return m_rm.getLanguage(); }
            set
            {
                m_rm.setLanguage(value);
                updateSSPSettings();
            }
        }
        /// <summary>
        /// A null assignment is replaced by a CNullLogging instance, so addLogLine can call through
        /// this property without a null check.
        /// </summary>
        public ILogging log
        {
            get { return m_logging; }
            set
            {
                if (value == null)
                {
                    m_logging = new CNullLogging();
                }
                else
                {
                    m_logging = value;
                }
            }
        }
        /// <summary>
        /// wird im Falle eines Timeouts zumonitor geschickt
        /// </summary>
        internal void onMonitorTimeout()
        {
            // The monitor is held only as object, so the method is looked up by name on every
            // call; the monitor type must expose a public parameterless onTimeout.
            if (m_sspMonitor != null)
            {
                m_sspMonitor.GetType().GetMethod("onTimeout").Invoke(m_sspMonitor, null);
            }
        }

        /// <summary>
        /// Passes the raw request, send start and end in milliseconds from
        /// CPerformanceCounter.getAbsoluteMS, and the command (null for the modem check bytes) to
        /// the monitor's onSendData.
        /// </summary>
        private void onSendData(byte[] a_Command, long nSendStart, long nSendEnd, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_commandForMonitoring)
        {
            if (m_sspMonitor != null)
            {
                m_sspMonitor.GetType().GetMethod("onSendData").Invoke(m_sspMonitor, new object[] { a_Command, nSendStart, nSendEnd, a_commandForMonitoring });
            }
        }
        /// <summary>
        /// Passes the fully assembled answer frame together with its receive start and end times to
        /// the monitor.
        /// </summary>
        private void onReceivedData(byte[] a_Command, long nReceiveStart, long nReceiveEnd)
        {
            if (m_sspMonitor != null)
            {
                m_sspMonitor.GetType().GetMethod("onReceivedData").Invoke(m_sspMonitor, new object[] { a_Command, nReceiveStart, nReceiveEnd });
            }
        }

        /// <summary>
        /// Startet den SSPMonitor (alle Packete werden im Graphen dargestellt)
        /// </summary>
        public void startMonitor()
        {
            // The SSPMonitor assembly is loaded and instantiated only when no monitor exists yet.
            // A repeated call just resends the current settings and the database to the existing
            // monitor.
            if (m_sspMonitor == null)
            {
                Assembly ass = Assembly.Load("SSPMonitor");
                Type type = ass.GetType("IXRIRIO.SSPMonitor.CSSPMonitor");
                m_sspMonitor = Activator.CreateInstance(type);
                m_sspMonitor.GetType().GetMethod("start").Invoke(m_sspMonitor, null);
            }
            updateSSPSettings();
            setMonitorDatabase();
        }
        /// <summary>
        /// Schick die allgemeinen Einstellungen oder Zustände der SSP Klasse an den Monitor
        /// </summary>
        private void updateSSPSettings()
        {
            // Hands this instance to the monitor, which can then read the public properties; every
            // setter that changes protocol behaviour calls this.
            if (m_sspMonitor != null)
            {
                m_sspMonitor.GetType().GetMethod("updateSSPSettings").Invoke(m_sspMonitor, new object[] { this });
            }
        }

        /// <summary>
        /// Beendet den Monitor
        /// </summary>
        public void stopMonitor()
        {
            // Clearing the field makes every later notification a no-op and lets startMonitor
            // create a fresh monitor.
            if (m_sspMonitor != null)
            {
                m_sspMonitor.GetType().GetMethod("stop").Invoke(m_sspMonitor, null);
                m_sspMonitor = null;
            }
        }

        private void setMonitorDatabase()
        {
            if (m_sspMonitor != null)
            {
                // Assigns the database through the monitor's "database" property setter; it is
                // called after each load and on startMonitor, so the monitor always sees the
                // current command set.
                m_sspMonitor.GetType().GetProperty("database").GetSetMethod().Invoke(m_sspMonitor, new object[] {m_database});
            }
        }

        /// <summary>
        /// executeCommand calls this with bytes dropped during header resync, and with the partial
        /// header of an answer that could not be read to the end.
        /// </summary>
        internal void onNoiseData(byte[] a_nBytes)
        {
            if (m_sspMonitor != null)
            {
                m_sspMonitor.GetType().GetMethod("onNoiseData").Invoke(m_sspMonitor, new object[] { a_nBytes });
            }
        }

        /// <summary>
        /// Aktuelle Baudrate
        /// </summary>
        public int baud
        {
            // Setting the same value does nothing. While open, the port is closed and reopened at
            // the new rate, and m_bFirstReadCommand is restored afterwards because openConnection
            // resets it to true; a modem check that already ran is therefore not repeated.
            get { return m_nBaud; }
            set
            {
                if (m_nBaud == value) return;
                if (m_bOpen)
                {
                    bool bOldFirstReadCommand = m_bFirstReadCommand;
                    closeConnection();
                    m_nBaud = value;
                    openConnection();
                    m_bFirstReadCommand = bOldFirstReadCommand;
                }
                else
                {
                    m_nBaud = value;
                }
            }
        }
        /// <summary>
        /// A value above zero replaces the baud-derived gap in executeCommand, so 10 means a 10000
        /// µs gap. It also flows into the database durations through setDuartionParams.
        /// </summary>
        public int manualCommandDelay
        {
            get { return m_nManualCommandDelay; }
            set
            {
                m_nManualCommandDelay = value;
                setDuartionParams();
            }
        }
        public int addReadCommandDelay
        {
            get { return m_nAddReadCommandDelay; }
            set
            {
                m_nAddReadCommandDelay = value;
                setDuartionParams();
            }
        }
        public int addWriteCommandDelay
        {
            get { return m_nAddWriteCommandDelay; }
            set
            {
                m_nAddWriteCommandDelay = value;
                setDuartionParams();
            }
        }
        /// <summary>
        /// Timeout für die Standardkommandos im Sinne des Kommandotimeouts
        /// </summary>
        public int standardCommandsTimeout
        {
            // Applies at once to every standard command already created, and
            // addReadOnlyParameterInternal and addWriteOnlyParameterInternal read it for commands
            // created later. Both timeouts are set even though each standard command has only one
            // direction.
            get { return m_nStandardCommandsTimeout; }
            set
            {
                m_nStandardCommandsTimeout = value;
                foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> standardCommand in m_standardCommands)
                {
                    standardCommand.readTimeout = m_nStandardCommandsTimeout;
                    standardCommand.writeTimeout = m_nStandardCommandsTimeout;
                }
                updateSSPSettings();
            }
        }
        /// <summary>
        /// Milliseconds waited after each open or reopen before the first command. Zero or a
        /// negative value skips the wait.
        /// </summary>
        public int openWaitTime
        {
            get { return m_nOpenWaitTime; }
            set
            {
                m_nOpenWaitTime = value;
                updateSSPSettings();
            }
        }
        /// <summary>
        /// When false, reopenConnection does nothing, so error retries repeat the command over the
        /// same open port.
        /// </summary>
        public bool reopen
        {
            get { return m_bReopen; }
            set
            {
                m_bReopen = value;
                updateSSPSettings();
            }
        }
        /// <summary>
        /// Written into the header of every outgoing frame by getSSPCommand.
        /// </summary>
        public UInt16 deviceType
        {
            get { return m_nDeviceType; }
            set
            {
                m_nDeviceType = value;
                updateSSPSettings();
            }
        }
        /// <summary>
        /// Also written into every outgoing header. The value -2 makes executeCommand return right
        /// after sending, without reading any answer.
        /// </summary>
        public int serialNumber
        {
            get { return m_nSerialNumber; }
            set
            {
                m_nSerialNumber = value;
                updateSSPSettings();
            }
        }
        public int lastAnswerSerialNumber { get { return m_nLastAnswerSerialNumber; } }
        public UInt16 lastAnswerDeviceType { get { return m_nLastAnswerDeviceType; } }
        public bool isOpen { get { return m_bOpen; } }
        /// <summary>
        /// How many busy answers are tolerated per command before the busy error is reported; with
        /// 5, a command can be sent up to 6 times.
        /// </summary>
        public int maxBusyRetries
        {
            get { return m_nMaxBusyRetries; }
            set
            {
                m_nMaxBusyRetries = value;
                updateSSPSettings();
            }
        }
        public int busyWait
        {
            get { return m_nBusyWait; }
            set
            {
                m_nBusyWait = value;
                updateSSPSettings();
            }
        }
        public int maxErrorRetries
        {
            get { return m_nMaxErrorRetries; }
            set
            {
                m_nMaxErrorRetries = value;
                updateSSPSettings();
            }
        }
        public DateTime lastAswerReceived { get { return m_lastAswerReceived; } } 
        #endregion
        #endregion

		#region public methods

        /// <summary>
        /// Öffnet eine Verbindungen und erstellt eine Wartefunktion die als Mitglied gespeichert wird 
        /// </summary>
        public void openConnection()
        {
            // The lock serializes open, close, reopen and executeCommand on this instance. The
            // hardware is opened before m_bOpen is set, so if openConnectionInternal throws, the
            // instance stays closed, though m_hardwareSSP already points to the new object.
            lock (this)
            {
                addLogLine("CSSP::openConnection() Connection:" + m_strConnection, 1);
                if (m_bOpen)
                {
                    throw new Exception(m_rm.getString("strAlreadyConnectedToDeviceException"));
                }
                // m_strConnection must be set before opening; a null value makes StartsWith throw.
                if (m_strConnection.StartsWith("USB"))
                {
                    m_hardwareSSP = new CUSBSSP(this);
                }
                else if (m_strConnection.StartsWith("EMULATOR"))
                {
                    m_hardwareSSP = new CEmulatorSSP(this);
                }
                else
                {
                    m_hardwareSSP = new CRS232SSP(this);
                }
                m_hardwareSSP.openConnectionInternal();
                m_bOpen = true;
                // Any sleeper left from an earlier session is disposed before a new one is
                // created.
                if (m_sleep != null)
                {
                    m_sleep.Dispose();
                    m_sleep = null;
                }
                m_sleep = new CSleep();
                if (m_nOpenWaitTime > 0)
                {
                    m_sleep.sleep(m_nOpenWaitTime);
                }
                // Re-arms the echo check that executeCommand runs on the first command-1 answer
                // after each open.
                m_bFirstReadCommand = true;
                setDuartionParams();
                // Starting the distance timer here makes the first command wait its minimum gap
                // measured from the open.
                m_commandDistPC.start();
                updateSSPSettings();
            }
        }

        /// <summary>
        /// schliesst eine Verbindung mit dem Gerät
        /// </summary>
        public void closeConnection()
        {
            // Throws when not open. After close m_sleep is null, which is safe for executeCommand
            // because it returns false as soon as m_bOpen is false.
            lock (this)
            {
                addLogLine("CSSP::closeConnection()", 1);
                if (!m_bOpen)
                {
                    throw new Exception(m_rm.getString("strNotConnectedToDeviceException"));
                }
                m_hardwareSSP.closeConnectionInternal();
                m_bOpen = false;
                if (m_sleep != null)
                {
                    m_sleep.Dispose();
                    m_sleep = null;
                }
                updateSSPSettings();
            }
        }

        /// <summary>
        /// Lädt eine Gerätedatenbank
        /// </summary>
        /// <param name="a_strFilename"></param>
        /// <param name="a_bBinary"></param>
        public void loadDatabase(string a_strFilename, bool a_bBinary)
        {
            // The order matters: the standard parameters need the loaded dictionaries, the
            // fastest-command search runs over the completed set, and durations and the monitor
            // are updated last. Any exception, including the one thrown when no usable read
            // command exists, is rethrown with a localized message and the original as inner
            // exception.
            lock (this)
            {
                addLogLine("CSSP::loadDatabase() " + a_strFilename, 1);
                try
                {
                    if (a_bBinary)
                    {
                        m_database.loadBinary(a_strFilename);   
                    }
                    else
                    {
                        m_database.loadXML(a_strFilename);
                    }
                    //Standardparameter für alle Datenbanken hinzufügen
                    addStandartParameters();
                    // findFastestReadCommand skips generated commands, so the standard commands
                    // added just before can never be picked.
                    findFastestReadCommand();
                    m_strDatabaseFileName = Path.GetFileName(a_strFilename);
                    setDuartionParams();
                    setMonitorDatabase();
                    updateSSPSettings();
                }
                catch (System.Exception exception)
                {
                    throw new Exception(m_rm.getString("strDeviceFileLoadErrorException"), exception);
                }
            }
        }
        /// <summary>
        /// Liest beliebige Geräteparameter aus und liest sie in die ParameterListe der Instanz
        /// </summary>
        /// <param name="a_ParameterList">Eine Liste mit Parameterbeschreibungen</param>
        /// <param name="a_bLoop">
		/// 1.) (a_bLoop == TRUE), 
		/// Die Kommandos werden in einer Schleife laufend abgearbeitet, die Schleife wird erst beendet wenn ein Gerätefehler auftritt, 
		/// oder ein Kommando an der ParameterListe der Instanz durch den Benutzer verändert wird.
		///	</param>
		/// <param name="a_bLoop">
        /// 2.) (a_bLoop == FALSE) 
        /// Nur ein Ladevorgang wird durchgeführt, bei allen Parametern die erfolgreich ausgelesen wurden wird als Zeitpunkt der Aktualisierung
        /// die aktuelle VerstrichenZeit in MS genommen.
        /// Egal wie (a_bLoop) oder auch der Benutzer in die Liste schreibt, es wird immer der am längsten zurliegende Parameter aktualisiert 
        /// der nicht durch Kommandorote und Intervall gesperrt ist. 
        /// </param>
        /// <param name="a_progessDelegate">Wenn dieses Delegate gesetzt ist wird es vor jedem Lesevorgang von einem Kommando auf diese Function aufgerufen. 
        /// Wenn im Eventhandler die Eigenschaft cancel auf true gesetzt wird,  dann wird der Ladevorgang abgebrochen.</param>
        public void readParametersFromDevice(IList<CReadWriteParameter> a_ParameterList, bool a_bLoop, ProgressDelegate a_progessDelegate)
		{
			// Filters the requested IDs, gets a read command set from the database, then for each
			// command sends it with retries and maps the answer, an error frame or a communication
			// failure onto the caller's parameter objects.
			addLogLine("CSSP::readParametersFromDevice() Count:" + a_ParameterList.Count + " Loop:" + a_bLoop, 1);
			// When closed, every caller parameter is marked ERROR_NOT_CONNECTED and the progress
			// delegate is not called.
			if (!m_bOpen)
			{
				addLogLine("CSSP::readParametersFromDevice() not open!", 0);
				setParametersError(a_ParameterList, RWParameterErrorEnum.ERROR_NOT_CONNECTED, null);
				return;
			}
            //Hinzufügen der Kommandos, die die Parameter enthalten die an eine Aktion gekoppelt sind
            IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> forcedCommands;
            Dictionary<string, CReadWriteParameter> parameterDict;
            Dictionary<string, List<CReadWriteParameter>> writeParameterActionsDict;
            // paraIDList holds the IDs with tokens stripped, and parameterDict maps each stripped
            // ID back to the caller's own object, so all results land on the objects the caller
            // passed in.
            IList<string> paraIDList = processComplexParameterIDs(a_ParameterList, out forcedCommands, out parameterDict, out writeParameterActionsDict);

			// Unknown or unreadable IDs are marked on the caller object and removed. The decrement
			// keeps the index on the next item: with [A,B,C] and B unknown, i=1 removes B, i drops
			// to 0, and the next pass checks C at index 1.
			for (int i = 0; i < paraIDList.Count; i++)
			{
				string strParamterID = paraIDList[i];
				bool bRemoveItem = true;
				if (m_database.parameterDict.ContainsKey(strParamterID))
				{
					if (m_database.isParameterReadable(strParamterID))
					{
						bRemoveItem = false;
					}
					else
					{
						setParameterError(parameterDict[strParamterID],RWParameterErrorEnum.ERROR_EXCEPTION,m_rm.getString("strNotAllowedCommand"));
					}
				}
				else
				{
					setParameterError(parameterDict[strParamterID],RWParameterErrorEnum.ERROR_EXCEPTION,m_rm.getString("strUnknownCommand"));
				}
				if (bRemoveItem)
				{
					paraIDList.RemoveAt(i);
					i--;
				}
			}

			// Nothing is left to read: the rejected parameters already carry their errors, and
			// progress is reported once so a caller's progress display still advances.
			if (paraIDList.Count == 0)
			{
				onProgress(a_progessDelegate);
				return;
			}
			//Holt dieminimale Anzahl Kommandos
			IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> commandsList;
			try
			{
				// A one-shot read asks the database for GOOD command grouping and loop mode asks
				// for OPTIMAL; commands forced by "$[command:...]$" tokens are passed along.
				TStructAnalyseQuality quality = TStructAnalyseQuality.GOOD;
				if (a_bLoop)
				{
					quality = TStructAnalyseQuality.OPTIMAL;
				}
				commandsList = m_database.getReadCommands(paraIDList, quality, forcedCommands);
			}
			catch (Exception exception)
			{
				// An optimizer failure marks every caller parameter, including those already
				// rejected as unknown, with the optimize error.
				addLogLine("CSSP::readParametersFromDevice() optimize error :" + exception.ToString(), 0);
				setParametersError(a_ParameterList, RWParameterErrorEnum.ERROR_EXCEPTION, m_rm.getString("strOptimizeErrorException"));
				return;
			}
            // Runs one pass when a_bLoop is false. In loop mode the passes repeat, and the shown
            // exits are a false return from onProgress, a failed progress check inside the
            // retries, or an exception.
            do
            {
                foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command in commandsList)
                {
                    // Commands without a read part are skipped without any progress call.
                    if (command.readCommand != null)
                    {
                        // A virtual command produces values from its struct without device
                        // traffic, so they are assigned directly.
                        if (command.readCommand.isVirtualCommand)
                        {
                            addLogLine("CSSP::readParametersFromDevice() virtual Command :" + command.id, 1);
                            assignValues(parameterDict, command, a_bLoop);
                            if (!onProgress(a_progessDelegate)) return;
                            continue;
                        }
                        // Checked per command because a subcommand mismatch inside executeCommand
                        // closes and reopens the port, and the port can also be closed between
                        // commands.
                        if (!m_bOpen)
                        {
                            setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_NOT_CONNECTED, null);
                            if (!onProgress(a_progessDelegate)) return;
                            continue;
                        }
                        // Max Possible duration of Command depends on (readTimeout*maxErrorRetries)+ m_nAddReadCommandDelay
                        if (command.readTimeout * maxErrorRetries > MAX_COMMAND_DURATION)
                        {
                            setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_EXCEPTION, "Max. Command Duration (readTimeout*maxErrorRetries) >" + MAX_COMMAND_DURATION + "ms");
                            if (!onProgress(a_progessDelegate)) return;
                            continue;
                        }
                        // Wenn das Kommando Voraussetzungen hat, diese holen und einsetzen
                        if (!doPreWriteCommands(command, writeParameterActionsDict, parameterDict))
                        {
                            addLogLine("CSSP::readParametersFromDevice() doPreWriteCommands() failed for command :" + command.id, 0);
                            continue;
                        }
                        int nErrorRetryCounter = 0;
                        int nBusyRetryCounter = 0;
                        bool bRepeatCommand = false;
                        bool bCommunicationErrorRetryPossible = false;
                        byte[] nCommandBytes;
                        // The frame is rebuilt on each attempt because executeCommand replaces the
                        // array with the answer.
                        do
                        {
                            bool bCommunicationError = false;
                            bool bDeviceBusyResponseReceived = false;
                            bCommunicationErrorRetryPossible = false;
                            nCommandBytes = command.readCommand.getSSPCommand(m_nDeviceType, m_nSerialNumber);
                            // A false return and a bad CRC both count as a communication error.
                            // The CRC check runs on whatever the array holds, which is the request
                            // again when the call failed before an answer was assembled.
                            if (!executeCommand(ref nCommandBytes, false, command.readTimeout, command))
                            {
                                bCommunicationError = true;
                                bCommunicationErrorRetryPossible = true;
                            }
                            if (!CSSPCommand.checkCRC(nCommandBytes))
                            {
                                bCommunicationError = true;
                                bCommunicationErrorRetryPossible = true;
                            }
                            // Busy is tested first because a busy answer is also an error answer.
                            // Any other error answer leaves the loop at once, keeping this
                            // attempt's flags so the error bits are decoded below.
                            if (isBusyResponse(nCommandBytes))
                            {
                                bDeviceBusyResponseReceived = true;
                            }
                            else if (isErrorResponse(nCommandBytes))
                            {
                                break;  // Nicht den Fehler überschreiben
                            }
                            //Wenn nun was schiefgegangen ist
                            bRepeatCommand = false;
                            // Example with m_nMaxBusyRetries 5 and m_nBusyWait 200: five busy
                            // answers each cause a 200 ms wait and a resend. A sixth busy answer
                            // ends the loop, and processErrorResponse then reports ERROR_BUSY from
                            // bit 0x10.
                            if (bDeviceBusyResponseReceived)
                            {
                                nBusyRetryCounter++;
                                if (nBusyRetryCounter <= m_nMaxBusyRetries)
                                {
                                    if (!onProgress(a_progessDelegate)) return;
                                    bRepeatCommand = true;
                                    System.Threading.Thread.Sleep(m_nBusyWait);
                                }
                            }
                            else if (bCommunicationError)
                            {
                                // Example with m_nMaxErrorRetries 2: the first and second failures
                                // each trigger a reopen and a resend. A third failure ends the
                                // loop with the communication-error flag still set.
                                nErrorRetryCounter++;
                                if (nErrorRetryCounter <= m_nMaxErrorRetries)
                                {
                                    reopenConnection();
                                    if (!onProgress(a_progessDelegate)) return;
                                    bRepeatCommand = true;
                                }                      
                            }
                        }
                        while (bRepeatCommand);
                        // The last attempt decides the result: a communication failure first, then
                        // an error answer, then a payload that does not fit the struct, and only
                        // otherwise are the values assigned.
                        if (bCommunicationErrorRetryPossible)
                        {
                            setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_COMMUNICATION, null); ;
                        }
                        else if (isErrorResponse(nCommandBytes))
                        {
                            processErrorResponse(parameterDict, command, nCommandBytes);
                        }
						else if (!command.Struct.setParameterValuesFromByteArray(nCommandBytes, 9, nCommandBytes.Length-CSSPCommand.FRAME_OVERHEAD))
						{
							addLogLine("CSSP::readParametersFromDevice() not fitting response from device for Command :" + command.id, 0);
							setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_EXCEPTION, m_rm.getString("strIllegalAnswerFromDevice"));
						}
                        else
                        {
                            assignValues(parameterDict, command, a_bLoop);
                        }
                        // Progress is suppressed for the nested read of the internal error word,
                        // which processErrorResponse starts with a null delegate.
                        if (a_ParameterList[0].id != INTERNAL_ERROR_WORD_ID)
                        {
                            if (!onProgress(a_progessDelegate)) return;
                        }
                    }
                }
                // In loop mode with the port closed, every command fails at once, so each pass
                // waits 100 ms before the next one.
                if (a_bLoop && !m_bOpen) System.Threading.Thread.Sleep(100);
            }
			while (a_bLoop);
		}

        /// <summary>
        /// Schliest und öffnet die Schnittstelle erneut
        /// </summary>
        private void reopenConnection()
        {
            // Unlike openConnection, this keeps the hardware object, the sleeper and the distance
            // timer, closes and reopens only the transport, and does nothing when the port is not
            // open. The first-read flag is saved and restored around the call.
            if (m_bReopen)
            {
                bool bOldFirstReadCommand = m_bFirstReadCommand;
                lock (this)
                {
                    if (m_bOpen)
                    {
                        m_hardwareSSP.closeConnectionInternal();
                        m_hardwareSSP.openConnectionInternal();
                        if (m_nOpenWaitTime > 0)
                        {
                            m_sleep.sleep(m_nOpenWaitTime);
                        }
                    }
                }
                m_bFirstReadCommand = bOldFirstReadCommand;
            }
        }
		/// <summary>
		/// Schreibt beliebige Parameter eines Gerätes aus der Instanz der ParameterList.
		/// </summary>
		/// <param name="a_ParameterList">Eine Liste mit Kopien der Parameter die zurückgeschrieben werden sollen.</param>
		/// <param name="a_progessDelegate">Wenn dieses Delegate gesetzt ist wird es vor jedem Schreibvorgang von einem Kommandovon einem Kommando auf diese Function aufgerufen. 
        /// Wenn im Eventhandler die Eigenschaft cancel auf true gesetzt wird,  dann wird der Ladevorgang abgebrochen.</param>
		public void writeParametersToDevice(IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progessDelegate)
		{
			// Mirrors readParametersFromDevice: it filters writable IDs and gets the write
			// commands. It reads the extra parameters those commands also carry, fills each
			// command struct, and sends each command with the same busy and error retry scheme.
			addLogLine("CSSP::writeParametersToDevice() Count:" + a_ParameterList.Count, 1);
			if (!m_bOpen)
			{
				addLogLine("CSSP::writeParametersToDevice() not open!", 0);
				setParametersError(a_ParameterList, RWParameterErrorEnum.ERROR_NOT_CONNECTED, null);
				return;
			}
			//Hinzufügen der Kommandos, die die Parameter enthalten die an eine Aktion gekoppelt sind
			IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> forcedCommands;
			Dictionary<string,CReadWriteParameter> parameterDict;
			Dictionary<string,List<CReadWriteParameter>> writeParameterActionsDict;
			IList<string> paraIDList = processComplexParameterIDs(a_ParameterList,out forcedCommands,out parameterDict,out writeParameterActionsDict);
			// Same removal pattern as in the read path, but it checks writability; rejected
			// parameters keep their error and are not written.
			for (int i = 0; i < paraIDList.Count; i++)
			{
				string strParamterID = paraIDList[i];
				bool bRemoveItem = true;
				if (m_database.parameterDict.ContainsKey(strParamterID))
				{
					if (m_database.isParameterWriteable(strParamterID))
					{
						bRemoveItem = false;
					}
					else
					{
						setParameterError(parameterDict[strParamterID],RWParameterErrorEnum.ERROR_EXCEPTION,m_rm.getString("strNotAllowedCommand"));
					}
				}
				else
				{
					setParameterError(parameterDict[strParamterID],RWParameterErrorEnum.ERROR_EXCEPTION,m_rm.getString("strUnknownCommand"));
				}
				if (bRemoveItem)
				{
					paraIDList.RemoveAt(i);
					i--;
				}
			}

			if (paraIDList.Count == 0)
			{
				onProgress(a_progessDelegate);
				return;
			}
			//Holt dieminimale Anzahl Kommandos
			IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> commandsList;
            // Receives the IDs of parameters that share a command with a requested parameter but
            // were not supplied, so their current device values must be read before the command
            // can be sent whole.
            IList<string> parameterDependsOnOtherParameter;
			try
			{
				commandsList = m_database.getWriteCommands(paraIDList, out parameterDependsOnOtherParameter, forcedCommands);
			}
			catch (Exception exception)
			{
				addLogLine("CSSP::writeParametersToDevice() optimize error :" + exception.ToString(), 0);
				setParametersError(a_ParameterList, RWParameterErrorEnum.ERROR_EXCEPTION, m_rm.getString("strOptimizeErrorException"));
				return;
			}

            //Die Parametr, die von anderen Parametern abhängt z.B. die Checksumme muss zunächst gelesen werden
            //Alle diese benötigten Parameter durch Lesekommandos holen. Wenn eines auf einen Fehler läuft
            //dann ist auch der zurückzuschreibende Parameter fehlerhaft.
            CReadWriteParameter[] dependsOnParamters = new CReadWriteParameter[parameterDependsOnOtherParameter.Count];
            Dictionary<string,CReadWriteParameter> dependsOnParametersDict = new Dictionary<string,CReadWriteParameter>(parameterDependsOnOtherParameter.Count);
            for (int i = 0; i < dependsOnParamters.Length; i++)
            {
                // The dependencies are read into fresh objects, not the caller's, so their values
                // and errors stay internal and are checked per command below.
                dependsOnParamters[i] = new CReadWriteParameter() { id = parameterDependsOnOtherParameter[i] };
                dependsOnParametersDict.Add(parameterDependsOnOtherParameter[i], dependsOnParamters[i]);
            }
            // One non-loop read pass for all dependencies at once. With no dependencies this just
            // reports progress once and returns.
            readParametersFromDevice(dependsOnParamters, false, a_progessDelegate);
			foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command in commandsList)
			{
				try
				{
					//Vor dem Schreiben müssen alle Parameter aus der Parameterliste mit den übereinstimmenden Parameternamen überschrieben werden
					bool bWriteParameter = false;
					// Fills every struct parameter: supplied values from the caller, other
					// non-dummy, non-constant ones from the dependency read. Dummy and constant
					// parameters are left as the struct holds them.
					foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in command.Struct.parameters)
					{
						if (parameterDict.ContainsKey(parameter.id))
						{
							// A caller parameter already in error blocks the whole command, and
							// its error is copied onto the command's other caller parameters.
							if (parameterDict[parameter.id].errorEnum != RWParameterErrorEnum.OK)
							{
								addLogLine("CSSP::writeParametersToDevice() error. Parameter will be written twice and the first one had an error. ParameterID:" + parameter.id, 0);
								setCommandParamtersError(parameterDict, command, parameterDict[parameter.id].errorEnum, parameterDict[parameter.id].errorText);
								bWriteParameter = true;
								break;
							}
							parameter.parameterValue = parameterDict[parameter.id].data;
						}
                        else if (!parameter.isDummyValue && !parameter.isConstParameter)
						{
                            // A needed parameter that was neither supplied nor read marks the
                            // entire caller list with the optimize error. Only this command is
                            // skipped; the loop continues with the next one.
                            if (!dependsOnParametersDict.ContainsKey(parameter.id))
							{
								addLogLine("CSSP::writeParametersToDevice() optimize error. Required parameter was not readed before. ParameterID:" + parameter.id, 0);
								setParametersError(a_ParameterList, RWParameterErrorEnum.ERROR_EXCEPTION, m_rm.getString("strOptimizeErrorException"));
								bWriteParameter = true;
								break;
							}
                            CReadWriteParameter readParameter = dependsOnParametersDict[parameter.id];
                            // wenn noch nicht initialisiert dann auch nicht brauchbar
                            if (readParameter.timeStamp == 0 || readParameter.errorEnum != RWParameterErrorEnum.OK)
                            {
                                addLogLine("CSSP::writeParametersToDevice() Required parameter was not readed successfully before. ParameterID:" + readParameter.id, 0);
                                setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_EXCEPTION, m_rm.getString("strReadBeforeWriteError"));
                                bWriteParameter = true;
                                break;
                            }
                            parameter.parameterValue = readParameter.data;
						}
					}
					if (bWriteParameter)
					{
						continue;
					}
                    // Wenn das Kommando Voraussetzungen hat, diese holen und einsetzen
                    if (!doPreWriteCommands(command, writeParameterActionsDict, parameterDict))
                    {
                        addLogLine("CSSP::writeParametersToDevice() doPreWriteCommands() failed for command :" + command.id, 0);
                        continue;
                    }
					// Commands without a write part are skipped after the pre-writes have run.
					if (command.writeCommand == null)
					{
						continue;
					}
					// A virtual write has no frame, so its parameters are marked written at once.
					if (command.writeCommand.isVirtualCommand)
					{
						addLogLine("CSSP::writeParametersToDevice() virtual Command :" + command.id, 1);
						setParametersWritten(parameterDict,command);
						if (!onProgress(a_progessDelegate)) return;
						continue;
					}
					if (!m_bOpen)
					{
						setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_NOT_CONNECTED, null);
						if (!onProgress(a_progessDelegate)) return;
						continue;
					}
                    // Max Possible duration of Command depends on (readTimeout*maxErrorRetries)+ m_nAddReadCommandDelay
                    if (command.writeTimeout * maxErrorRetries > MAX_COMMAND_DURATION)
                    {
                        setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_EXCEPTION,"Max. Command Duration (writeTimeout*maxErrorRetries) >" + MAX_COMMAND_DURATION + "ms");
                        if (!onProgress(a_progessDelegate)) return;
                        continue;
                    }
					// The payload is serialized once, and every retry wraps the same bytes into a
					// new frame.
					byte[] data = command.Struct.getByteArrayFromParameterValues();
					int nErrorRetryCounter = 0;
					int nBusyRetryCounter = 0;
					bool bRepeatCommand = false;
					bool bCommunicationErrorRetryPossible = false;
					byte[] nCommandBytes;
					do
					{
						bool bCommunicationError = false;
						bool bDeviceBusyResponseReceived = false;
						bCommunicationErrorRetryPossible = false;
						nCommandBytes = command.writeCommand.getSSPCommand(m_nDeviceType, m_nSerialNumber, data);
						// For noWriteResponse commands executeCommand returns true right after
						// sending, and the array still holds the request when the checks below
						// run.
						if (!executeCommand(ref nCommandBytes, command.writeCommand.noWriteResponse, command.writeTimeout,command))
						{
							bCommunicationError = true;
							bCommunicationErrorRetryPossible = true;
						}
						if (!CSSPCommand.checkCRC(nCommandBytes))
						{
							bCommunicationError = true;
							bCommunicationErrorRetryPossible = true;
						}
						if (isBusyResponse(nCommandBytes))
						{
							bDeviceBusyResponseReceived = true;
						}
						else if (isErrorResponse(nCommandBytes))
						{
							break;  // Nicht den Fehler überschreiben
						}
						//Wenn nun was schiefgegangen ist
						bRepeatCommand = false;
						if (bDeviceBusyResponseReceived)
						{
							nBusyRetryCounter++;
							if (nBusyRetryCounter <= m_nMaxBusyRetries)
							{
								bRepeatCommand = true;
                                if (!onProgress(a_progessDelegate)) return;
								System.Threading.Thread.Sleep(m_nBusyWait);
							}
						}
						else if (bCommunicationError)
						{
							nErrorRetryCounter++;
							if (nErrorRetryCounter <= m_nMaxErrorRetries)
							{
                                reopenConnection();
								if (!onProgress(a_progessDelegate)) return;
								bRepeatCommand = true;
							}                      
						}
					}
					while (bRepeatCommand);
					if (bCommunicationErrorRetryPossible)
					{
                        setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_COMMUNICATION, null);
					}
					else if (isErrorResponse(nCommandBytes))
					{
						processErrorResponse(parameterDict, command, nCommandBytes);
					}
					else
					{
						// Only the status and timestamp are set; the data the caller supplied
						// stays on the objects.
						setParametersWritten(parameterDict,command);
					}
					if (!onProgress(a_progessDelegate)) return;
				}
				catch (Exception exception)
				{
					// An exception in one command marks only that command's caller parameters,
					// with the exception message, and the loop goes on with the next command.
					foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in command.Struct.parameters)
					{
						if (parameterDict.ContainsKey(parameter.id))
						{
							setParameterError(parameterDict[parameter.id], RWParameterErrorEnum.ERROR_COMMUNICATION, exception.Message);
						}
					}
				}
			}
		}

        /// <summary>
        /// Wird einmal für jedes Kommando aufgerufen und ruft den Eventhanlder auf. Innerhalb des Eventhandlers werden 
        /// Daten ausgelesen, auf einen Abbruch Reagiert oder einfach nur der Fortschriftsbalken aktualisiert.
        /// </summary>
        /// <param name="a_progessDelegate"></param>
        /// <returns>wird immer TRUE zurückgegeben, außer wenn im Eventhandler die Cancel auf TRUE gesetzt wird</returns>
        protected virtual bool onProgress(ProgressDelegate a_progessDelegate)
        {
            // A null delegate means continue. Otherwise a fresh argument object is passed for each
            // call, and setting cancel in the handler stops the current read or write.
            if (a_progessDelegate != null)
            {
                CProgressEventArgs a = new CProgressEventArgs();
                a_progessDelegate(this, a);
                if (a.cancel)
                {
                    addLogLine("CSSP::onProgress() canceld by onProgress-Event.", 0);
                }
                return !a.cancel;
            }
            return true;
        }

        /// <summary>
        /// Weißt der Parameterliste der Instanz die Werte aus dem Commandostruct zu.
        /// </summary>
        /// <param name="a_parameterDict"></param>
        /// <param name="a_command"></param>
        /// <param name="a_bLoop"></param>
        private static void assignValues(Dictionary<string,CReadWriteParameter> a_parameterDict, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command, bool a_bLoop)
        {
            // One-shot mode writes a value only onto an object whose status is OK, so an object
            // that arrives with an error from an earlier step keeps it. Loop mode overwrites the
            // error with each new value.
            foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in a_command.Struct.parameters)
            {
                if (a_parameterDict.ContainsKey(parameter.id))
                {
                    string strParameterValue = parameter.parameterValue;
                    CReadWriteParameter param = a_parameterDict[parameter.id];
                    //Wenn nicht der Loopmodus gesetzt ist, dann wird der Fehler nur Überschrieben wenn auch inen fehlerfreier Wert vorliegt
                    //im LoopModus wird der Fehler immer überschrieben.
                    if (a_bLoop || param.errorEnum == RWParameterErrorEnum.OK)
                    {
                        param.data = strParameterValue;
                        param.errorEnum = RWParameterErrorEnum.OK;
                        param.errorText = null;
                        param.timeStamp = CPerformanceCounter.getAbsoluteMS();
                    }
                }
            }
        }

        /// <summary>
        /// Setzt den Parameter auf geschrieben. Das kommando und also auch das Startspaket stammt aus dem Instanzinternen Parameterdictionary.
        /// </summary>
        /// <param name="a_parameterDict"></param>
        /// <param name="a_command"></param>
        private static void setParametersWritten(Dictionary<string,CReadWriteParameter> a_parameterDict, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command)
        {
            // Clears the error and stamps the time on each caller parameter carried by the
            // command; data is not touched.
            foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in a_command.Struct.parameters)
            {
                if (a_parameterDict.ContainsKey(parameter.id))
                {
                    CReadWriteParameter param = a_parameterDict[parameter.id];
                    param.errorEnum = RWParameterErrorEnum.OK;
                    param.errorText = null;
                    param.timeStamp = CPerformanceCounter.getAbsoluteMS();

                }
            }
        }

        /// <summary>
        /// Byte 8 of an error answer carries flag bits that are tested in fixed order, and the
        /// first set bit decides the error. For example 0x12 reports not-allowed (0x02), 0x14 takes
        /// the internal-error path (0x04), 0x10 alone reports ERROR_BUSY, and a byte with none of
        /// these bits reports an illegal answer.
        /// </summary>
        private void processErrorResponse(Dictionary<string,CReadWriteParameter> parameterDict, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command, byte[] commandBytes)
        {
            bool bRet = false;
            if ((commandBytes[8] & 0x01) == 0x01)
            {
                setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_EXCEPTION, m_rm.getString("strUnknownCommand"));
                bRet = true;
            }

            if (!bRet && (commandBytes[8] & 0x02) == 0x02)
            {
                setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_EXCEPTION, m_rm.getString("strNotAllowedCommand"));
                bRet = true;
            }

            if (!bRet && (commandBytes[8] & 0x04) == 0x04)
            {
                // Without a response code table, the generic internal-error text is used and the
                // device is not queried.
                string strErrorReason = m_rm.getString("strInternalErrorWord");
                if (command.respCodeTable != null)
                {
                    addLogLine("CSSP::processErrorResponse() reading INTERNAL_ERROR_WORD_ID", 1);
                    CReadWriteParameter param = new CReadWriteParameter() { id = INTERNAL_ERROR_WORD_ID };
                    CReadWriteParameter[] array = new CReadWriteParameter[] { param };
                    // A nested one-shot read with no progress delegate. Its result lands on the
                    // local param object, and int.Parse then expects its data as decimal integer
                    // text.
                    readParametersFromDevice(array, false, null);
                    if (param.errorEnum == RWParameterErrorEnum.OK)
                    {
                        // When no table entry matches the read value, the generic internal-error
                        // text stays in place.
                        CResponseCode code = command.respCodeTable.getMatchingResponseCode(new int[] { int.Parse(param.data) });
                        if (code != null)
                        {
                            strErrorReason = code.getText(m_rm.getLanguage());
                        }
                    }
                }
                setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_EXCEPTION, strErrorReason);
                bRet = true;
            }
            if (!bRet && (commandBytes[8] & 0x08) == 0x08)
            {
                setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_UNKNOWN, null);
                bRet = true;
            }
            if (!bRet && (commandBytes[8] & 0x10) == 0x10)
            {
                setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_BUSY, null);
                bRet = true;
            }
            if (!bRet)
            {
                setCommandParamtersError(parameterDict, command, RWParameterErrorEnum.ERROR_EXCEPTION, m_rm.getString("strIllegalAnswerFromDevice"));
            }
        }


        /// <summary>
        /// Setzt im Parameterdictionary den Parameter auf einen bestimmten Fehlerstatus.
        /// </summary>
        /// <param name="a_Parameter"></param>
        /// <param name="a_errorEnum"></param>
        /// <param name="a_strErrorText"></param>
        private static void setParameterError(CReadWriteParameter a_Parameter, RWParameterErrorEnum a_errorEnum, string a_strErrorText)
        {
            // Clears data so no stale value survives the error, and stamps the time so a write's
            // dependency check sees the object as touched.
            a_Parameter.data = null;
            a_Parameter.errorEnum = a_errorEnum;
            a_Parameter.errorText = a_strErrorText;
            a_Parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
        }
        /// <summary>
        /// Setzt alle Parameter auf einen bestimmten Fehlerstatus ohne Parameterdictionary.
        /// </summary>
        /// <param name="a_Parameter"></param>   
        /// <param name="a_errorEnum"></param>
        /// <param name="a_strErrorText"></param>
        private static void setParametersError(IList<CReadWriteParameter> a_ParameterList, RWParameterErrorEnum a_errorEnum, string a_strErrorText)
        {
            // Marks every object in the list with the same status and text, used when nothing in
            // the list can be processed.
            foreach (CReadWriteParameter param in a_ParameterList)
            {
                setParameterError(param,a_errorEnum,a_strErrorText);
            }
        }

        /// <summary>
        /// Setzt alle Parameter auf einen bestimmten Fehlerstatus mithilfe von Commandostruct und Parameterdictionary.
        /// </summary>
        /// <param name="a_command"></param>
        /// <param name="a_strErrorText"></param>
        private static void setCommandParamtersError(Dictionary<string, CReadWriteParameter> a_paramterDict, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command, RWParameterErrorEnum a_errorEnum, string a_strErrorText)
        {
            // Only caller parameters carried by this command's struct are marked; struct
            // parameters the caller did not request are ignored.
            foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in a_command.Struct.parameters)
            {
                if (a_paramterDict.ContainsKey(parameter.id))
                {
                    CReadWriteParameter param = a_paramterDict[parameter.id];
                    setParameterError(param, a_errorEnum, a_strErrorText); 
                }
            }
        }

        #endregion

        /// <summary>
        /// Testet ob das Kommado einen Buszy Antwort ist
        /// </summary>
        /// <param name="a_nCommandBytes"></param>
        /// <returns></returns>
        private bool isBusyResponse(byte[] a_nCommandBytes)
        {
            // Busy is an error answer whose byte 8 has bit 0x10 set.
            return isErrorResponse(a_nCommandBytes) && (a_nCommandBytes[8] & 0x10) == 0x10;
        }
        /// <summary>
        /// Testet ob das Kommado einen Fehler enthält
        /// </summary>
        /// <param name="a_nCommandBytes"></param>
        /// <returns></returns>
        private bool isErrorResponse(byte[] a_nCommandBytes)
        {
            // A zero command byte at index 7 marks an error answer. Every array that reaches this
            // point has at least 10 bytes, because requests shorter than 10 bytes are refused and
            // answers have 7 plus a length of at least 4 bytes.
            return a_nCommandBytes[7] == 0;
        }
        /// <summary>
        /// Weist der der SSPDataBase ein Baudgeschwindigkeit (A), Stop(C), ReadCommandDuration und WriteCommnadDuration zu
        /// </summary>
        private void setDuartionParams()
        {
            // m_nBaud/10 turns bits per second into bytes per second at 10 bits per byte, so 9600
            // gives 960. The delays for reads and writes each add the manual gap to their own
            // extra delay.
            m_database.setDurationParams(m_nBaud/10, 9, m_nManualCommandDelay + m_nAddReadCommandDelay,m_nManualCommandDelay + m_nAddWriteCommandDelay);
            updateSSPSettings();
        }

        /// <summary>
        /// Führt ein SSP Kommando durch. 
        /// 1. zunächst wird der Mindestabstand zum vorherigen Kommando abgewartet, 
        /// 2. dann wird das Kommando an das Gerät gesendet
        /// 3. Nach dem Senden des Komandos wird auf die Antwort gewartet falls Command nicht NoResponse kommando ist
        /// Gibt TRUE bei erfolg zurück
        /// FALSE bei Zeit- oder sonstigen Kommunikationsproblemen
        /// </summary>
        /// <param name="Command"></param>
        /// <returns></returns>
        private bool executeCommand(ref byte[] a_Command, bool a_bNoResponse, int a_nTimeout,CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_commandForMonitoring)
        {
            // Holds the lock for the whole exchange, including any reconnect. On success the array
            // is replaced by the received frame; on failure it holds the request or is unchanged.
            lock (this)
            {
                if (!m_bOpen)
                {
                    return false;
                }
                #region read command from command bytes
                if (a_Command.Length < 10)
                {
                    // A frame shorter than 10 bytes throws instead of returning false, so it is
                    // not treated as a retryable communication error.
                    throw new Exception("Die Kommandolänge war <10, was bei SSP nicht zulässig ist.");
                }
                byte myCommand = a_Command[7];
                #endregion
                #region set timeout for device
                // The hardware timeout is set per command, so each command runs with its own read
                // or write timeout.
                m_hardwareSSP.setTimeout(a_nTimeout);
                #endregion
                #region wait until command distance if sleagal and write data to device
                // m_nBaud1 / 10 Bits relevants für 1 Byte(9 Bits) 
                // Slave Antwortzeit im Bit 10us * 8 Bit (maximale Kommandogröße) = 1 / (19200/4/0,001)"
                double duration = (((double)this.m_nBaud) / (10.0/*Bit pro Byte*/)) / (1000.0*1000.0/*us in Sekunden*/);
                duration = 1.0 / (duration / 4/*1/4 Bildschirm in us*/);
                if (m_nManualCommandDelay > 0)
                {
                    duration = m_nManualCommandDelay*1000;
                }
                // Only the rest of the gap is slept: with a 10000 µs gap and 3000 µs already
                // passed since the timer was last started, it sleeps 7000 µs.
                double currentDuration = m_commandDistPC.endus();
                if (duration >currentDuration)
                {
                    long us = (int)(duration - currentDuration);
                    m_sleep.sleepUs(us);
                }
                #endregion
                #region generate debugmessages for command
                addLogLine("CSSP::executeCommand() send to device:", 1);
                string strLogMessage = "Send Data:";
                // Writes the request as hex, eight bytes per log line. The last call logs the
                // leftover bytes, or just the prefix when the length is a multiple of eight.
                for (int i = 0; i < a_Command.Length; i++)
                {
                    string strValueSingleHex = String.Format(" {0:X2}", a_Command[i]);
                    strLogMessage += strValueSingleHex;
                    if (i % 8 == 7)
                    {
                        addLogLine(strLogMessage, 1);
                        strLogMessage = "Send Data:";
                    }
                }
                addLogLine(strLogMessage, 1);
                #endregion
                #region write data and wait for response if any expected and save answer for next command
                // A copy of the request is kept because a_Command is replaced by the answer. The
                // copy supplies the header bytes to match, the subcommand to compare and the echo
                // test.
                byte[] nSlaveResponse = new byte[a_Command.Length];
                a_Command.CopyTo(nSlaveResponse, 0);
                // Every failure path restarts the distance timer, so the next command still waits
                // its minimum gap counted from this point.
                if (!m_hardwareSSP.clearCommunication())
                {
                    m_commandDistPC.start();
                    return false;
                }
                #region dirty bagfix for read command send to modem
                // When the request starts with two 0xFF bytes, the header match below accepts any
                // two bytes and keeps them as the answer's header.
                bool bFirstPacketIs255 = a_Command[0] == 0xff && a_Command[1] == 0xff;
                #endregion
                long nSendStart = CPerformanceCounter.getAbsoluteMS();
                if (!m_hardwareSSP.sendData(a_Command))
                {
                    m_commandDistPC.start();
                    return false;
                }
                long nSendEnd = CPerformanceCounter.getAbsoluteMS();
                // Expected wire time in ms is length times 10 bits times 1000 over baud. For 12
                // bytes at 9600 that is 12.5 ms; if sendData returned after 2 ms, it sleeps (12 -
                // 2) * 1000 µs and sets the end to start + 12.
                double nSendDuration = (a_Command.Length * 10.0 * 1000.0/*us pro kommando*/) / m_nBaud;
                if (nSendEnd - nSendStart < nSendDuration)
                {
                    m_sleep.sleepUs(((long)nSendDuration - (nSendEnd - nSendStart))*1000);
                    nSendEnd = nSendStart + (long)nSendDuration;
                }
                onSendData(a_Command,nSendStart,nSendEnd, a_commandForMonitoring);
                // A no-response command returns here with a_Command still holding the request.
                if (a_bNoResponse == true)
                {
                    return true;
                }
                #endregion
                #region wait for response if expected
                #region sync ack, der an anfang einer message gesenden werden muss, da sonst end falsche message ausgeliesen wird
                // With serial number -2 no answer is read, and the request stays in the array.
                if (m_nSerialNumber == -2)
                {
                    // Bei RS232Modem gibt es gar keine Echos
                    return true;
                }
                // The answer must start with the same two header bytes as the request; they are
                // matched byte by byte below.
                byte[] desiredNoiseHeaderPattern = new byte[2];
                desiredNoiseHeaderPattern[0] = nSlaveResponse[0];
                desiredNoiseHeaderPattern[1] = nSlaveResponse[1];
                // AdÜapter sind einfach zu schnell um die empfangsbestätigung des Treibers abzuwarten (die Treiber sind leider bugy)
                int nIndex = 0;
                DateTime timeStart = DateTime.Now;
                long nReceiveStart = 0;
                // The timeout is measured by wall clock across the whole header search, while a
                // failed single-byte receive ends the call at once.
                while (nIndex < 2)
                {
                    if ((DateTime.Now - timeStart).TotalMilliseconds > a_nTimeout)
                    {
                        m_commandDistPC.start();
                        onMonitorTimeout();
                        addLogLine("CSSP::executeCommand() timeout !", 1);
                        return false;
                    }

                    // A new one-byte buffer is used for each read, so a byte passed to onNoiseData
                    // is not overwritten later.
                    byte[] nbuffer = new byte[1];
                    if (!m_hardwareSSP.receiveData(nbuffer, 1))
                    {
                        m_commandDistPC.start();
                        return false;
                    }
                    if (nIndex == 0)
                    {
                        nReceiveStart = CPerformanceCounter.getAbsoluteMS();
                        // The receive start is moved back by one byte time in whole milliseconds,
                        // which is 10000/9600 = 1 ms at 9600 baud and 0 ms at 115200.
                        nReceiveStart -= 10000/m_nBaud; // Der Zeitpunkt wo das Byte sein Ende erreicht hat
                    }
                    // A mismatch resets the search to the first header byte and reports the
                    // rejected byte to the monitor as noise.
                    if (nbuffer[0] == desiredNoiseHeaderPattern[nIndex] || bFirstPacketIs255)
                    {
                        desiredNoiseHeaderPattern[nIndex] = nbuffer[0];
                        nIndex++;
                    }
                    else
                    {
                        nIndex = 0;
                        nReceiveStart = 0;
                        onNoiseData(nbuffer);
                        addLogLine("CSSP::executeCommand() Noise received. Trying resync...", 1);
                    }
                }
                #endregion
                #region address len and cmd
                byte[] nAdress = new byte[4];
                // A failed read here reports the already matched header bytes as noise.
                if (!m_hardwareSSP.receiveData(nAdress, 4))
                {
                    onNoiseData(desiredNoiseHeaderPattern);
                    m_commandDistPC.start();
                    return false;
                }
                // The four serial bytes are reversed so that BitConverter, on a little-endian
                // machine, reads them big-endian. They are reversed back because they are copied
                // into the frame below in wire order.
                Array.Reverse(nAdress);
                m_nLastAnswerSerialNumber = BitConverter.ToInt32(nAdress,0);              
                Array.Reverse(nAdress);
                // The device type is read big-endian from the two header bytes.
                m_nLastAnswerDeviceType = (UInt16)((desiredNoiseHeaderPattern[0] << 8) | desiredNoiseHeaderPattern[1]);
                byte[] nCHECKSUM = new byte[1];
                if (!m_hardwareSSP.receiveData(nCHECKSUM, 1))
                {
                    onNoiseData(desiredNoiseHeaderPattern);
                    onNoiseData(nAdress);
                    m_commandDistPC.start();
                    return false;
                }
                // A length byte below 4 is treated as a failed read and reported to the monitor as
                // a timeout.
                if (nCHECKSUM[0] < 4)
                {
                    onNoiseData(desiredNoiseHeaderPattern);
                    onNoiseData(nAdress);
                    m_commandDistPC.start();
                    onMonitorTimeout();
                    addLogLine("CSSP::executeCommand() read from device FAILED !", 1);
                    return false;
                }
                #endregion
                #region read rest of message
                // The frame is 7 header bytes plus the length byte's value, so a length of 6 gives
                // a 13-byte array. The four-byte buffer is then reused to receive the body.
                a_Command = new byte[7 + nCHECKSUM[0]];
                a_Command[0] = desiredNoiseHeaderPattern[0];
                a_Command[1] = desiredNoiseHeaderPattern[1];

                a_Command[2] = nAdress[0];
                a_Command[3] = nAdress[1];
                a_Command[4] = nAdress[2];
                a_Command[5] = nAdress[3];
                a_Command[6] = nCHECKSUM[0];
                nAdress = new byte[nCHECKSUM[0]];

                if (!m_hardwareSSP.receiveData(nAdress, (uint)nCHECKSUM[0]))
                {
                    // When the body cannot be read, the seven header bytes already received are
                    // reported as noise.
                    byte[] n = new byte[7];
                    Array.Copy(a_Command, n, 7);
                    onNoiseData(n);
                    m_commandDistPC.start();
                    return false;
                }
                for (int i = 0; i < nCHECKSUM[0]; i++)
                {
                    a_Command[i + 7] = nAdress[i];
                }

                // The distance timer restarts at the end of the answer, so the next command's gap
                // counts from here.
                long nReceiveEnd = CPerformanceCounter.getAbsoluteMS();
                m_commandDistPC.start();
                // The result is in milliseconds, matching getAbsoluteMS: 13 bytes at 9600 baud
                // give 130000/9600 = 13 ms. A shorter measured span moves the start back, so the
                // monitor shows at least the wire time.
                long nReceiveTotalDuration = (a_Command.Length * 10000/*us pro kommando*/) / m_nBaud;
                if (nReceiveEnd - nReceiveStart < nReceiveTotalDuration)
                {
                    nReceiveStart = nReceiveEnd - nReceiveTotalDuration;
                }
                onReceivedData(a_Command, nReceiveStart, nReceiveEnd);
                addLogLine("CSSP::executeCommand() send from device:", 1);
                strLogMessage = "Received Data:";
                for (int i = 0; i < a_Command.Length; i++)
                {
                    string strValueSingleHex = String.Format(" {0:X2}", a_Command[i]);
                    strLogMessage += strValueSingleHex;
                    if (i % 8 == 7)
                    {
                        addLogLine(strLogMessage, 1);
                        strLogMessage = "Received Data:";
                    }
                }
                addLogLine(strLogMessage, 1);
                #endregion
                #region process the recevd data
                // A non-error answer must carry the request's command byte. Error answers, with
                // command byte 0, skip both this check and the subcommand check.
                if (a_Command[7] != 0)
                {
                    if (a_Command[7] != myCommand)
                    {
                        addLogLine("CSSP::executeCommand() Answer to wrong Command !!!!!!!!!", 0);
                        return false;
                    }
                }
                if (a_Command[7] != 0)
                {
                    // A wrong byte 8 causes a full close and reopen with 2.5 s waits before and
                    // after, which also re-arms the first-read flag. It runs inside the lock,
                    // which close and open can take again on the same thread.
                    if (a_Command[8] != nSlaveResponse[8])
                    {
                        addLogLine("CSSP::executeCommand() Answer to wrong subcommand !!!!!!!!! Resync with 5 Sec. sleep!", 0);
                        System.Threading.Thread.Sleep(2500);
                        closeConnection();
                        System.Threading.Thread.Sleep(2500);
                        openConnection();
                        return false;
                    }
                }
                // While the first-read flag is set, a command-1 answer identical to the request is
                // treated as an echo. The call sends three check bytes, reads three back and
                // returns false. If that send or receive fails it returns true, and an echo leaves
                // the flag set, so the check repeats on the next such answer.
                if (a_Command[7] == 1)
                {
                    if (m_bFirstReadCommand && nSlaveResponse.Length == a_Command.Length)
                    {
                        bool bIsDifferentMessage = false;
                        for (int i = 0; i < nSlaveResponse.Length; i++)
                        {
                            if (nSlaveResponse[i] != a_Command[i])
                            {
                                bIsDifferentMessage = true;
                                break;
                            }
                        }
                        if (!bIsDifferentMessage)
                        {
                            // Kommt das eigene Kommando als Echo zurück, dann wird "ABC" gesendet um ein Modem zu erkennen
                            byte[] nModemCheck = new byte[] { 0x41, 0x42, 0x43 };

                            nSendStart = CPerformanceCounter.getAbsoluteMS();
                            if (!m_hardwareSSP.sendData(nModemCheck))
                            {
                                return true;
                            }
                            nSendEnd = CPerformanceCounter.getAbsoluteMS();
                            onSendData(nModemCheck, nSendStart, nSendEnd, null);

                            byte[] nReadbuffer = new byte[3];
                            nReceiveStart = CPerformanceCounter.getAbsoluteMS();
                            if (!m_hardwareSSP.receiveData(nReadbuffer, 3))
                            {
                                return true;
                            }
                            nReceiveEnd = CPerformanceCounter.getAbsoluteMS();
                            onReceivedData(nReadbuffer, nReceiveStart, nReceiveEnd);

                            addLogLine("CSSP::executeCommand() Modem connected ???? It seems so !", 0);
                            return false;
                        }
                    }
                    // The flag is cleared only after a command-1 answer that is not an echo, which
                    // ends the check until the next open.
                    m_bFirstReadCommand = false;
                }
                #endregion
                // Only complete, matching answers update this time; a no-response send or a serial
                // number of -2 returns before it.
                m_lastAswerReceived = DateTime.Now;
                return true;
                #endregion
            }
        }

        /// <summary>
        /// Fügt die Standartparameter oder Standartkommandos zum aktuell konstruierten Commando Dictionary hinzu, die immer verwendbar sind.
        /// </summary>
        private void addStandartParameters()
        {
            // Each standard ID becomes its own generated command with a single parameter. The type
            // string is handed to CParameter, and read-only and write-only entries differ only in
            // which direction the command has.
            addReadOnlyParameterInternal(new byte[] { 0xC8 }, INTERNAL_ERROR_WORD_ID, "MOTOROLA WORD", "Interal error word");
            addReadOnlyParameterInternal(new byte[] { 0xCC }, SSP5_DEVICE_INFO_ID, "ASCII STRING", "Device info");
            addReadOnlyParameterInternal(new byte[] { 0xD5 }, SSP5_DEVICE_FIRMWARE_ID, "MOTOROLA WORD", "Device Firmware");
            addReadOnlyParameterInternal(new byte[] { 0xD6 }, SSP5_DEVICE_TEXT_ID, "ASCII STRING", "Device Text");
            addReadOnlyParameterInternal(new byte[] { 0xD7, 0x00 }, SSP5_DEVICE_COMM_TIMEOUT_ID, "MOTOROLA INT4", "Timeout");
            addReadOnlyParameterInternal(new byte[] { 0xD7, 0x01 }, SSP5_DEVICE_COMM_BUSYRETRY_ID, "MOTOROLA INT4", "Busy retry");
            addReadOnlyParameterInternal(new byte[] { 0xD7, 0x02 }, SSP5_DEVICE_COMM_COMMANDDIST_ID, "MOTOROLA INT4", "Command dist.");
            addReadOnlyParameterInternal(new byte[] { 0xD7, 0x03 }, SSP5_DEVICE_COMM_MAXBAUD_ID, "MOTOROLA INT4", "Max. baud");
            addReadOnlyParameterInternal(new byte[] { 0xD7, 0x04 }, SSP5_DEVICE_COMM_BUSYWAIT_ID, "MOTOROLA INT4", "Busy wait");
            addReadOnlyParameterInternal(new byte[] { 0xD7, 0x05 }, SSP5_DEVICE_COMM_VERSION_ID, "MOTOROLA INT4", "SSP Version");
            addReadOnlyParameterInternal(new byte[] { 0xD4 }, SSP4_SERIAL_NUMBER_ID, "MOTOROLA INT4", "Serial Number");
            addWriteOnlyParameterInternal(new byte[] { 0xD0 }, SSP5_WRITE_SERIAL_NUMBER, "MOTOROLA INT4", "Write Serial Number");
            addWriteOnlyParameterInternal(new byte[] { 0xD1 }, SSP5_SHOW_SERIAL_NUMBER, "VOID", "Show Serial Number");
            addWriteOnlyParameterInternal(new byte[] { 0xD2 }, SSP5_CHANGE_BAUD_ID, "MOTOROLA INT4", "Change baud");
            addWriteOnlyParameterInternal(new byte[] { 0xDC }, SSP51_DEVICE_RESET_ID, "VOID", "Device Reset");
        }
        /// <summary>
        /// Sucht das Lesekommando mit der kürzesten Lesedauer, das 
        /// keine Indexparameter hat
        /// </summary>
        private void findFastestReadCommand()
        {
            // Candidates are readable, fixed-size, non-generated, non-virtual commands without
            // index parameters. Of these, the one with the smallest struct readDuration wins.
            m_FastestReadCommand = null;
            foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command in m_database.commandsDict.Values)
            {
                if (command.isReadable && !command.isGenerated && command.Struct.isFixedSize && !command.readCommand.isVirtualCommand)
                {
                    // The request length minus 11 bytes is compared with the struct size: a
                    // request of 13 bytes gives 2, so a 2-byte struct is skipped. The request is
                    // built with device type 0 and serial number 0 only to measure its length.
                    if (command.readCommand.hasIndexParameters || command.Struct.size.totalBytes == command.readCommand.getSSPCommand(0,0).Length - 2 - 4 - 1 - 1 - 1 - 2)
                    {
                        continue;
                    }
                    if (m_FastestReadCommand == null || command.Struct.readDuration < m_FastestReadCommand.Struct.readDuration)
                    {
                        m_FastestReadCommand = command;
                    }
                }
            }
            // The exception stops loadDatabase, which rethrows it wrapped with the localized load
            // error.
            if (m_FastestReadCommand == null)
            {
                throw new Exception("There is no read command for IsDeviceConnected functionality in the database.");
            }
        }
        /// <summary>
        /// Fügt ein Schreiboperation zur DAtenbank hinzu
        /// </summary>
        /// <param name="a_nCommand"></param>
        /// <param name="a_strID"></param>
        /// <param name="a_strType"></param>
        /// <param name="a_strNameD"></param>
        private void addWriteOnlyParameterInternal(byte[] a_nCommand, string a_strID, string a_strType, string a_strNameD)
        {
            // Each call creates a new GUID in "N" form, 32 hex digits, as the command ID, so
            // command keys are distinct. The parameter is keyed by the given ID and its struct by
            // the struct's own name.
            CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command = new CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>();
            command.isGenerated = true;
            command.writeCommand = new CSSPWriteCommand();
            command.writeCommand.command = a_nCommand;
            command.isWriteable = true;
            command.isReadable = false;
            command.id = Guid.NewGuid().ToString("N");
            command.writeTimeout = standardCommandsTimeout;
            CParameter<CSSPReadCommand, CSSPWriteCommand> param = new CParameter<CSSPReadCommand, CSSPWriteCommand>(a_strID, a_strType);
            param.isGenerated = true;
            param.nameD = a_strNameD;
            command.Struct = new CItemStruct<CSSPReadCommand, CSSPWriteCommand>(param);
            command.Struct.command = command;
            // Links parameter, struct and command both ways, as the database expects. Adding the
            // command to m_standardCommands lets standardCommandsTimeout update it later.
            param.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>(1);
            param.structs.Add(command.Struct);
            m_database.parameterDict.Add(param.id, param);
            m_database.structDict.Add(command.Struct.name, command.Struct);
            m_database.commandsDict.Add(command.id, command);
            m_standardCommands.Add(command);
        }

        /// <summary>
        /// Fügt ein Lesekomanmdo mit einem Parameter zur DAtenbank hinzu
        /// </summary>
        /// <param name="a_nCommand"></param>
        /// <param name="a_strID"></param>
        /// <param name="a_strType"></param>
        /// <param name="a_strNameD"></param>
        private void addReadOnlyParameterInternal(byte[] a_nCommand, string a_strID, string a_strType, string a_strNameD)
        {
            // Same construction as the write-only variant, but with a read command, isReadable set
            // and the read timeout taken from standardCommandsTimeout.
            CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command = new CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>();
            command.isGenerated = true;
            command.readCommand = new CSSPReadCommand();
            command.readCommand.command = a_nCommand;
            command.isWriteable = false;
            command.isReadable = true;
            command.id = Guid.NewGuid().ToString("N");
            command.readTimeout = standardCommandsTimeout;
            CParameter<CSSPReadCommand, CSSPWriteCommand> param = new CParameter<CSSPReadCommand, CSSPWriteCommand>(a_strID, a_strType);
            param.isGenerated = true;
            param.nameD = a_strNameD;
            command.Struct = new CItemStruct<CSSPReadCommand, CSSPWriteCommand>(param);
            command.Struct.command = command;
            param.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>(1);
            param.structs.Add(command.Struct);
            m_database.parameterDict.Add(param.id, param);
            m_database.structDict.Add(command.Struct.name, command.Struct);
            m_database.commandsDict.Add(command.id, command);
            m_standardCommands.Add(command);
        }


        /// <summary>
        /// Testet ob ein Tolken ein Kommandotolken ist und entfernt ggfls diese Tolken an den Parametern
        /// Ergebnis ist dann das Parameter anhnad der Liste in den Überblende Dictionarys und sind zur
        /// Anwendung an die Lese oder Schreiboperation bereit
        /// "$[TOKEN:WERTE]$" 
        /// </summary>
        /// <param name="a_ParameterList">Input Liste mit geparsten Parameteridentifiern</param>
        /// <param name="a_forcedCommands">Das für Kommandotolken brauchbare Kommandodictonary</param>
        /// <param name="a_writeParameterActionsDict">Die für Schreiboperationstolken brauchbare Liste</param>
        /// <param name="a_parameterDict"></param>
        /// <returns></returns>
        private IList<string> processComplexParameterIDs(IList<CReadWriteParameter> a_ParameterList, out IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> a_forcedCommands,out Dictionary<string,CReadWriteParameter> a_parameterDict, out Dictionary<string,List<CReadWriteParameter>> a_writeParameterActionsDict)
        {
            // Strips "$[kind:...]$" tokens from each ID. For example "$[write:MODE=1]$VALUE"
            // yields the clean ID "VALUE" with a pre-write action MODE=1, and "$[command:C1:C2]$X"
            // forces C1 and C2 into the command set. Tokens of any other kind are removed with no
            // effect.
            a_forcedCommands = new List<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>();
            a_writeParameterActionsDict = new Dictionary<string,List<CReadWriteParameter>>();
            Dictionary<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>,object> forcedCommandsDict = new Dictionary<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>,object>();
            List<string> paraIDList = new List<string>(a_ParameterList.Count);
            a_parameterDict = new Dictionary<string, CReadWriteParameter>(a_ParameterList.Count);
            foreach (CReadWriteParameter param in a_ParameterList)
            {
                List<CReadWriteParameter> writeOperationActionsForParameter = null;
                string strParamID = param.id;
                while (strParamID.Contains("$[")) 
                {
                    int nStart = strParamID.IndexOf("$[");
                    // IndexOf returns -1 when no closing "]$" follows, which is less than nStart,
                    // so parsing stops and the rest of the text stays in the ID.
                    int nEnd = strParamID.IndexOf("]$", nStart);
                    if (nEnd < nStart) break;
                    string strTolken = strParamID.Substring(nStart + 2, nEnd - nStart - 2);
                    int nSeperatorPos = strTolken.IndexOf(':');
                    // A token with no colon, or with a colon at its first position, also stops
                    // parsing and leaves the remaining text in the ID.
                    if (nSeperatorPos <= 0) break;
                    string strTolkenFirstPart = strTolken.Substring(0, nSeperatorPos);
                    string strTolkenSecondPart = strTolken.Substring(nSeperatorPos + 1);
                    switch (strTolkenFirstPart.ToLowerInvariant())
                    {
                        case "write"://$[write:REQUIRED_PARAMETER_ID1=VALUE1:REQUIRED_PARAMETER_ID2=VALUE2]$
                            if (writeOperationActionsForParameter == null)
                            {
                                writeOperationActionsForParameter = new List<CReadWriteParameter>();
                            }
                            // This break and the next one both leave the switch. Entries parsed
                            // before a malformed pair stay in the list, and the token is removed
                            // either way.
                            if (!processWriteTolken(strTolkenSecondPart, writeOperationActionsForParameter)) break;
                            break;
                        case "command"://$[command:COMMAND_ID1:COMMAND_ID2:COMMAND_ID3]$
                            // The result is not checked: command IDs before the first unknown one
                            // are still forced, and the rest are dropped.
                            processCommandTolken(strTolkenSecondPart, a_forcedCommands, forcedCommandsDict);
                            break;
                    }
                    strParamID = strParamID.Remove(nStart, nEnd - nStart + 2);
                }
                // Actions are stored under the clean ID, and only when at least one entry was
                // parsed.
                if (writeOperationActionsForParameter != null && writeOperationActionsForParameter.Count > 0)
                {
                    a_writeParameterActionsDict.Add(strParamID, writeOperationActionsForParameter);
                }
                paraIDList.Add(strParamID);
                // Two requested parameters with the same clean ID make Dictionary.Add throw
                // ArgumentException.
                a_parameterDict.Add(strParamID, param);
            }
            return paraIDList;
        }

        /// <summary>
        /// Liest innerhalb eines Kommando Tolken die einzelnen Kommando Bezeichner heraus in Kommandoliste und im Kommandodiktionary
        /// </summary>
        /// <param name="a_strTolkenSecondPart"></param>
        /// <param name="a_forcedCommands"></param>
        /// <param name="a_forcedCommandsDict"></param>
        /// <returns></returns>
        private bool processCommandTolken(string a_strTolkenSecondPart, IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> a_forcedCommands, Dictionary<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>,object> a_forcedCommandsDict)
        {
            // The dictionary serves as a set shared across all parameters of one call. A command
            // named several times is forced once, in the order it was first seen.
            string[] strCommandIDs = a_strTolkenSecondPart.Split(':');
            foreach (string strCommandID in strCommandIDs)
            {
                if (!m_database.commandsDict.ContainsKey(strCommandID))
                {
                    return false;
                }
                CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command = m_database.commandsDict[strCommandID];
                if (!a_forcedCommandsDict.ContainsKey(command))
                {
                    a_forcedCommands.Add(command);
                    a_forcedCommandsDict.Add(command, null);
                }
            }
            return true;
        }

        /// <summary>
        /// Liest innerhalb eines Schreibtolken die einzelnen ParameterIDs und deren zurückzuschreibenden Werten und hängt diese an die Input Liste
        /// </summary>
        /// <param name="a_strTolkenSecondPart"></param>
        /// <param name="a_writeParameterActionsList"></param>
        /// <returns></returns>
        private bool processWriteTolken(string a_strTolkenSecondPart, List<CReadWriteParameter> a_writeParameterActionsList)
        {
            // "A=1:B=2" gives two actions, while "A=1=2" splits into three parts and returns
            // false. Neither IDs nor values can contain ':' or '='.
            string[] strTolkenSecondPartParts = a_strTolkenSecondPart.Split(':');
            foreach (string a_str in strTolkenSecondPartParts)
            {
                string strParameterIDAndValue = a_str;
                string[] strTolkenSecondPartPartsSingleParts = strParameterIDAndValue.Split('=');
                if (strTolkenSecondPartPartsSingleParts.Length != 2)
                {
                    return false;
                }
                a_writeParameterActionsList.Add(new CReadWriteParameter() { id = strTolkenSecondPartPartsSingleParts[0], data = strTolkenSecondPartPartsSingleParts[1] });
            }
            return true;
        }

        /// <summary>
        /// Startet die Schreibvoraussetzungen die es in einem Kommondo gibt implizit
        /// </summary>
        /// <param name="a_command"></param>
        /// <param name="a_writeParameterActionsDict"></param>
        /// <param name="a_parameterDict"></param>
        /// <returns></returns>
        private bool doPreWriteCommands(CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command, Dictionary<string,List<CReadWriteParameter>> a_writeParameterActionsDict,Dictionary<string, CReadWriteParameter> a_parameterDict)
        {
            // Gathers the pre-write actions of every caller parameter this command carries and
            // writes them in one nested call with no progress delegate. The first failed action
            // copies its error onto this command's caller parameters and returns false, so the
            // command itself is not sent.
            List<CReadWriteParameter> writeOperationActions = null;
            foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in a_command.Struct.parameters)
            {
                if (a_writeParameterActionsDict.ContainsKey(parameter.id))
                {
                    if (writeOperationActions == null)
                    {
                        writeOperationActions = new List<CReadWriteParameter>();
                    }
                    writeOperationActions.AddRange(a_writeParameterActionsDict[parameter.id]);
                }
            }
            if (writeOperationActions == null || writeOperationActions.Count == 0)
            {
                return true;
            }
            writeParametersToDevice(writeOperationActions, null);
            foreach (CReadWriteParameter writeOperationAction in writeOperationActions)
            {
                if (writeOperationAction.errorEnum != RWParameterErrorEnum.OK)
                {
                    setCommandParamtersError(a_parameterDict, a_command, writeOperationAction.errorEnum, writeOperationAction.errorText);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Eine lokale addLogLine Methode, die vor allem debugging im Sourcecode erheblich vereinfacht.
        /// </summary>
        /// <param name="a_strMessage"></param>
        /// <param name="a_nPriority"></param>
        internal void addLogLine(string a_strMessage, int a_nPriority)
        {
            // Every line is tagged "SSP" and routed through the log property, which holds a
            // CNullLogging instance whenever no log was set.
            log.addLogLine("SSP", a_strMessage, a_nPriority);
        }
    }
}
