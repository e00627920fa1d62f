/*
 * Drives a device through native calls in CKTCommPInvoke. Communication parameters are forwarded
 * to it as they arrive, and the Topic also sizes a 0xFF-filled image buffer. connectToDevice then
 * opens the XML database, completes the topic, looks up its table and connects. Read, write and
 * cyclic requests go to three worker objects built with this instance; selectRunningThread, run on
 * the thread pool, stops them all, resumes a pending read before a pending write, and restarts
 * cyclic reading only while online mode is set. The instance itself is the lock shared by
 * stopAllThreads, selectRunningThread and disconnectFromDevice.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.FENTELOR
{
	public class CFENTELOR : IDisposable, ISCM
	{
	    private string[] m_otherDialogNames;
	    private string m_stringServerDialogName;
	    private string m_strConnectionDialogName;
	    private string m_strAddressingDialogName;
	    private string m_strDeviceVersion;
	    private string m_strDBFile = null;
	    /// <summary>
	    /// Set by the Topic parameter; connectToDevice may extend it, and its underscore-separated
	    /// parts decide the size of the image buffer.
	    /// </summary>
	    private string m_strTopic = null;
	    private int m_nGeraetVersion = 0;
	    private string m_strTable = null;
	    private int m_nGID;

        public string connection { get; set; }
        public ILogging log { get; set; }

        /// <summary>
        /// Reads and writes the language of the resource manager that supplies the localized error
        /// texts of preCommandAction.
        /// </summary>
        public string language { get { return m_rm.getLanguage(); }
            set
            {
                System.Diagnostics.Trace.WriteLine("IXRIRIO.FENTELOR::setLanguge -> " + value);
                m_rm.setLanguage(value);
            }
        }

	    /// <summary>
	    /// The getter always returns an empty string and the setter only traces the value, so
	    /// nothing is stored.
	    /// </summary>
	    public string moduleName
	    {
	        get
	        {
	            System.Diagnostics.Trace.WriteLine("get moduleName");
	            return "" ;
	        }
	        set
	        {
	            System.Diagnostics.Trace.WriteLine("set moduleName: " + value);
	        }
	    }
	    /// <summary>
	    /// Cleared by disconnectFromDevice and Dispose; while it is true, selectRunningThread keeps
	    /// polling and afterwards starts cyclic reading, so clearing it ends that wait.
	    /// </summary>
	    public bool m_bOnlineMode = false;
	    public bool m_bConnected = false;
	    /// <summary>
	    /// When set, disconnectFromDevice calls EvteRiaPIResetRegler before disconnecting and then
	    /// clears the flag; the not-connected path skips this call.
	    /// </summary>
	    public bool m_bResetRegler = false;
	    public bool m_bIs5578_2 = false;
        public bool m_bIs5578_E = false;
	    public bool m_bUpdateEEPROM = true;

	    private CWriteThread m_writeThread;
	    private CReadThread m_readThread;
	    private CCyclicThread m_cycleThread;
	    /// <summary>
	    /// Image buffer of 4096 or 5250 bytes, created again and filled with 0xFF each time the
	    /// Topic parameter is set; TestAndPackAbbild reads it, so Topic must be set first.
	    /// </summary>
	    public byte[] m_aDatentraegerabbild;

	    private CWPFLanguageResourceManager m_rm;

	    public CLogger m_Logger;
	    /// <summary>
	    /// Native result of the last connect attempt; 0 means connected, and preCommandAction picks
	    /// its error text from this value.
	    /// </summary>
	    private int m_nlastError;
	    public CXMLDBase m_xmlDBase;

	    public CFENTELOR()
	    {
            System.Diagnostics.Trace.WriteLine("CFENTELOR");
            m_xmlDBase = new CXMLDBase();
	        
	        m_readThread = new CReadThread(this);
	        m_cycleThread = new CCyclicThread(this);
	        m_writeThread = new CWriteThread(this);

	        // Empty rather than null so connectToDevice can call IndexOf on it even when no Topic
	        // was set.
	        m_strTopic = String.Empty;

	        m_bOnlineMode = false;
	        m_bConnected = false;
	        m_bResetRegler = false;
	        m_bIs5578_2 = false;
            m_bIs5578_E = false;

            try
	        {
                m_Logger = new CLogger( Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\KTSPPSCMLog.txt");
	            m_Logger.Log("IXRIRIO.FENTELOR::CKTSPPSCM()");
	        }
	        catch (Exception)
	        {
	        }

	        m_rm = new CWPFLanguageResourceManager("SdcKTGUILanguages.xml");


	        // Starts as no error so preCommandAction gives the generic parameter text until a
	        // connect attempt stores a real code.
	        m_nlastError = (int) CCommInterface.E_CommInterfaceErrors.ciNoError;
	    }

	    /// <summary>
	    /// Must follow setCommunicationParameter for DatabaseFilename and Topic. Opens the
	    /// database, completes the topic, asks the database for the topic's table, then calls the
	    /// native connect and records its code in m_nlastError and m_bConnected.
	    /// </summary>
	    public void connectToDevice()
	    {
	        System.Diagnostics.Trace.WriteLine(" CFENTELOR::connectToDevice");
	        m_Logger.Log("CFENTELOR.connectToDevice  entering");

	        // m_strDBFile comes from the "DatabaseFilename" communication parameter; the program hands
	        // it with its folder, a bare name is looked for in the folder above the working directory.
	        m_xmlDBase.m_strPath = ".\\..";
	        m_xmlDBase.m_strDataBase = String.Format("{0}",m_strDBFile);

	        m_xmlDBase.XMLOpenDB();
	        // Because the appended version brings an underscore, a second call leaves the topic
	        // unchanged; a topic such as 5578 becomes 5578_ followed by the device version.
	        if( m_strTopic.IndexOf('_') == -1)
	        {
                // append Topic with version if version is not in the topic string
                m_strTopic = m_strTopic + "_" + m_strDeviceVersion;
	        }

            System.Diagnostics.Trace.WriteLine(" CFENTELOR::connectToDevice 1 --> : " + m_strTopic);
            m_xmlDBase.m_strTopic = m_strTopic;

            // The topic must be assigned to the database first; the table name found is written
            // straight into the database's own m_strTable.
            m_xmlDBase.XMLGetTable(out m_xmlDBase.m_strTable);
	        System.Diagnostics.Trace.WriteLine(" CFENTELOR::connectToDevice 3 --> : " + m_xmlDBase.m_strTable);
            sendUserCommParams();

	        // Only the native connect is guarded: an exception here is logged and leaves
	        // m_bConnected and m_nlastError at their previous values, while failures in the
	        // database steps above leave the method.
	        try
	        {
                m_nlastError = CKTCommPInvoke.EvteRiaPIConnectToDevice();
                // Any nonzero code counts as not connected and is kept for preCommandAction.
                m_bConnected = (m_nlastError == 0);

	            string strResult = (m_bConnected) ? "Connected" : " NOT Connected";

	            System.Diagnostics.Trace.WriteLine(
                    " CFENTELOR::connectToDevice result "
	                + strResult);

	        }
	        catch (Exception e)
	        {
	            m_Logger.Log("CFENTELOR.connectToDevice \n" + e.Message + "\n" +  e.StackTrace);
	        }
	        m_Logger.Log("CFENTELOR.connectToDevice  leaving");

	    }

	    /// <summary>
	    /// Stops all workers under the instance lock and disconnects natively in both branches;
	    /// only a connected device gets the optional reset and has m_bConnected cleared.
	    /// </summary>
	    public void disconnectFromDevice()
	    {
	        m_Logger.Log("CFENTELOR.disconnectFromDevice  entering");

            // Cleared first so a selectRunningThread still polling stops waiting and does not
            // start cyclic reading.
            if (m_bOnlineMode)
            {
                m_bOnlineMode = false;
            }

            // The native disconnect is issued even when no connection was recorded, for example
            // after a failed connect.
            if (!m_bConnected)
	        {
	            m_Logger.Log("CFENTELOR.disconnectFromDevice  not connected leaving");

	            lock (this)
	            {
                    // stopAllThreads takes the same lock again, which the monitor allows on the
                    // same thread.
                    stopAllThreads();
	                m_Logger.Log(" CFENTELOR::disconnectFromDevice trying to disconnect");
	                CKTCommPInvoke.EvteRiaPIDisconnectFromDevice();
	                m_Logger.Log(" CFENTELOR::disconnectFromDevice disconnected");

	            }
	            return;
	        }

	        lock (this)
	        {
	            stopAllThreads();

                if (m_bResetRegler)
	            {
                    CKTCommPInvoke.EvteRiaPIResetRegler();
	                m_bResetRegler = false;
	            }
	            m_Logger.Log(" CFENTELOR::disconnectFromDevice trying to disconnect");
                CKTCommPInvoke.EvteRiaPIDisconnectFromDevice();
	            m_Logger.Log(" CFENTELOR::disconnectFromDevice disconnected");
                m_bConnected = false;
	        }

	        m_Logger.Log("CFENTELOR.disconnectFromDevice  leaving");

	    }

	    /// <summary>
	    /// Asks the native layer each time instead of using m_bConnected, so the two can differ.
	    /// </summary>
	    public bool isDeviceConnected()
	    {
	        m_Logger.Log("CFENTELOR::isDeviceConnected");
	        return  CKTCommPInvoke.EvteRiaPIIsDeviceConnected() ;

	    }

	    /// <summary>
	    /// Checks only the m_bConnected flag; when it is false the text comes from m_nlastError,
	    /// the key-code message for ciWrongKeyCodeTyp and the parameter-check message for any other
	    /// code.
	    /// </summary>
	    internal RWParameterErrorEnum preCommandAction(out string a_strErrorText)
	    {
	        a_strErrorText = "";
	        if (!m_bConnected)
	        {
	            m_Logger.Log("CFENTELOR::preCommandAction ==> not connected error("+ m_nlastError + ")");
	            switch (m_nlastError)
	            {
                    case (int)CCommInterface.E_CommInterfaceErrors.ciWrongKeyCodeTyp:
	                    a_strErrorText = m_rm.getString("strCheckKeyCode");
	                    break;
                    default:
	                    a_strErrorText = m_rm.getString("strCheckParameter");
	                    break;
	            }

                return RWParameterErrorEnum.ERROR_NOT_CONNECTED;
	        }
	        m_Logger.Log("CFENTELOR::preCommandAction ==> connected");

            return RWParameterErrorEnum.OK;
	    }

	    /// <summary>
	    /// Starts with COM0 to COM255 as a fallback, returned only if reading the registry throws
	    /// before the list is cleared; otherwise the result holds the FTDI names followed by the
	    /// registry ports.
	    /// </summary>
	    public IList<CConnectionInfo> getPossibleConnections()
	    {
	        System.Diagnostics.Trace.WriteLine("CFENTELOR::getPossibleConnections");

	        List<CConnectionInfo> connectionList = new List<CConnectionInfo>();

	        for (int i = 0; i < 256; i++)
	        {
	            connectionList.Add(new CConnectionInfo("COM" + i.ToString(), "COM" + i.ToString()));
	        }

	        try
	        {

	            List<int> nPortList = new List<int>();

	            {
	                RegistryKey keyLocalMachine = Registry.LocalMachine;

	                // Each value under this key names a serial port; a missing key leaves
	                // nPortList empty, so the method then returns an empty list.
	                RegistryKey key = keyLocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");

	                if (key != null)
	                {
	                    foreach (string strValue in key.GetValueNames())
	                    {
	                        string strPortName = key.GetValue(strValue).ToString();

	                        if (strPortName.StartsWith("COM"))
	                        {
	                            try
	                            {
	                                // Parses the digits after COM, so COM12 gives 12; a name such
	                                // as COMx throws here and is only traced.
	                                nPortList.Add(Int32.Parse(strPortName.Substring(3)));
	                            }
	                            catch (Exception exception1)
	                            {
	                                System.Diagnostics.Trace.WriteLine("getPossibleConnection Exception with HKLM\\HARDWARE\\DEVICEMAP\\SERIALCOMM: " + exception1.ToString());
	                            }
	                        }
	                    }
	                    key.Close();
	                }
	            }

	            // Sorting the numbers, not the names, puts COM3 before COM12.
	            nPortList.Sort();

	            List<string> ftdiList = new List<string>();

	            try
	            {
	            }
	            catch (Exception e)
	            {
	                System.Diagnostics.Trace.WriteLine("getPossibleConnection Exception with FTDI Devices: " + e.ToString());
	            }


	            // Dropping the fallback entries here means the result holds only what was found.
	            connectionList.Clear();
	            foreach (string name in ftdiList)
	            {
	                connectionList.Add(new CConnectionInfo(name, name));
	            }
	            foreach (int portnum in nPortList)
	            {
	                connectionList.Add(new CConnectionInfo("COM" + portnum.ToString(), "COM" + portnum.ToString()));
	            }

	        }
	        catch (Exception e)
	        {
	            System.Diagnostics.Trace.WriteLine("getPossibleConnection Exception: " + e.ToString());
	        }

	        return connectionList;
	    }

	    /// <summary>
	    /// Reports every parameter set as incompatible.
	    /// </summary>
	    public bool isCommunicationParameterSetCompatible(SortedList<string,string> a_ParameterSet)
	    {
	        m_Logger.Log("CFENTELOR::isCommunicationParameterSetCompatible");
	        return false;
	    }

	    /// <summary>
	    /// Returns at once: the list goes to the cyclic worker and the choice of worker runs on the
	    /// thread pool.
	    /// </summary>
	    public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
	    {
	        m_Logger.Log("CFENTELOR::readParametersCyclic");
	        m_cycleThread.readParametersCyclic(a_ParameterList);
	        selectRunningThreadAsync();

	    }

	    public void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
	    {
	        m_Logger.Log("CFENTELOR::readParametersFromDeviceAsync()");
            m_readThread.readParametersFromDevice(a_strActionName, a_ParameterList, a_progressDelegate);
	        selectRunningThreadAsync();
	    }

        /// <summary>
        /// Does nothing unless all three workers exist. Cyclic reading stops first; a read or write
        /// worker that has not finished is started up to five more times while it still reports
        /// unfinished, then stopped.
        /// </summary>
        public void stopAllThreads()
	    {
	        lock (this)
	        {
	            if (m_writeThread == null || m_readThread == null || m_cycleThread == null)
	            {
	                return;
	            }

                System.Diagnostics.Trace.WriteLine("CFENTELOR::stopAllThreads 1");

                m_cycleThread.stop();

	            if (!m_readThread.finished())
	            {
	                int i = 0;
	                while (!m_readThread.finished() && i < 5)
	                {
	                    m_readThread.start();
	                    i++;
	                }
	                m_readThread.stop();
	            }
	            if (!m_writeThread.finished())
	            {
	                int i = 0;
	                while (!m_writeThread.finished() && i < 5)
	                {
	                    m_writeThread.start();
	                    i++;
	                }
	                m_writeThread.stop();
	            }
                System.Diagnostics.Trace.WriteLine("CFENTELOR::stopAllThreads 2");
            }
	    }

	    /// <summary>
	    /// Every name and value is forwarded to the native layer, and failures there are shown in a
	    /// message box rather than thrown; DatabaseFilename and Topic are also kept for
	    /// connectToDevice.
	    /// </summary>
	    public void setCommunicationParameter(string a_strParameterName, string a_strParameterValue)
	    {
	        System.Diagnostics.Trace.WriteLine("CFENTELOR::setCommunicationParameter Name: " + a_strParameterName + ", Value: " + a_strParameterValue);

	        if (a_strParameterName == "DatabaseFilename")
	        {
	            m_strDBFile = a_strParameterValue;

	        }

	        if (a_strParameterName == "Topic")
	        {
	            m_strTopic = a_strParameterValue;

	            // For example 5578_2_250 or 5578_3_300 gives a 5250-byte image, while 5578_2_240
	            // or 5578_2 gives 4096. The third part is parsed only after the first two match,
	            // and a non-numeric third part throws FormatException out of this method.
	            string[] aSplitter = m_strTopic.Split('_');

	            if (aSplitter.Length == 3 && aSplitter[0] == "5578" 
                    && (aSplitter[1] == "2" || aSplitter[1] == "3") 
                    && Int32.Parse(aSplitter[2]) >= 250)
	            {
	                m_aDatentraegerabbild = new byte[5250];
	            }
	            else
	            {
	                m_aDatentraegerabbild = new byte[4096];
	            }

	            // Every byte starts as 0xFF, so TestAndPackAbbild finds no all-zero even bytes
	            // until data is written into the image.
	            for (int i = 0; i < m_aDatentraegerabbild.Length; i++)
	            {
	                m_aDatentraegerabbild[i] = 0xFF;
	            }

	        }
	        try
	        {
                CKTCommPInvoke.EvteRiaSetCommParameter(a_strParameterName, a_strParameterValue);
	        }
	        catch (Exception ex)
	        {
	            showMessage("setCommunicationParameter  : " + ex.Message);
	        }
	    }

	    /// <summary>
	    /// The message boxes of the library stay out of the communication methods, so that these
	    /// need no WPF.
	    /// </summary>
	    internal static void showMessage(string a_strMessage)
	    {
	        MessageBox.Show(a_strMessage);
	    }

	    /// <summary>
	    /// Like readParametersFromDeviceAsync: queues the list on the write worker and returns
	    /// while the choice of worker runs on the pool.
	    /// </summary>
	    public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList,
	        ProgressDelegate a_progressDelegate)
	    {
	        m_Logger.Log("CFENTELOR::writeParametersToDeviceAsync");
	        m_Logger.Log(" CFENTELOR::writeParametersToDeviceAsync: Anzahl der Parameter " + a_ParameterList.Count);
	        m_writeThread.writeParametersToDeviceAsync(a_strActionName, a_ParameterList, a_progressDelegate);
	        selectRunningThreadAsync();
	    }

	    /// <summary>
	    /// Returns an empty string for any name.
	    /// </summary>
	    public string getCommunicationParameter(string a_strParameterName)
	    {
	        System.Diagnostics.Trace.WriteLine("CFENTELOR::getCommunicationParameter Name: " + a_strParameterName);

	        return "";
	    }

	    /// <summary>
	    /// Returns null, so callers must not enumerate the result.
	    /// </summary>
	    public IList<string> getCommunicationParameterNames()
	    {
	        System.Diagnostics.Trace.WriteLine("CFENTELOR::getCommunicationParameterNames");

	        return null;
	    }

	    /// <summary>
	    /// Keeps callers from blocking on the instance lock and on the one-second polling of
	    /// selectRunningThread.
	    /// </summary>
	    private void selectRunningThreadAsync()
	    {
	        ThreadPool.QueueUserWorkItem(o => { selectRunningThread(); });
	    }

        internal void selectRunningThread()
	    {
	        lock (this)
	        {
	            if (m_writeThread == null || m_readThread == null || m_cycleThread == null)
	            {
	                return;
	            }

	            stopAllThreads();

	            m_Logger.Log("CFENTELOR::selectRunningThread 1");

	            // A pending read wins over a pending write, and only one of them is started per
	            // call.
	            if (!m_readThread.finished())
	            {
	                m_readThread.start();
	            }
	            else if (!m_writeThread.finished())
	            {
	                m_writeThread.start();
	            }
	            m_Logger.Log("CFENTELOR::selectRunningThread 2");
	        }

	        // Polls outside the lock so disconnectFromDevice can take it and clear online mode,
	        // which ends this wait; the loop also waits for a write left pending while a read ran.
	        while (m_bOnlineMode && (!m_writeThread.finished() || !m_readThread.finished()))
	        {
	            Thread.Sleep(1000);
	        }

	        // Checked again because online mode may have been cleared during the wait.
	        if (m_bOnlineMode)
	        {
	            m_cycleThread.start();
	        }
	    }


	    private void sendUserCommParams()
	    {
	    }

	    #region Methods

	    /// <summary>
	    /// Needs the image from setCommunicationParameter and a packedArray of at least the image
	    /// length plus one, since both branches write from index 1. If any odd byte is nonzero, or
	    /// every even byte is zero, the whole image is copied unchanged from offset 1; otherwise
	    /// its even bytes fill packedArray[1..Length/2].
	    /// </summary>
	    public void TestAndPackAbbild(ref byte[] packedArray)
	    {
	        bool databyteCheck = false;
	        bool bIsAllNull = true;
	        // Checks every even index of the image (0, 2, 4, and so on). A
	        // nonzero odd byte stops the scan at once.
	        for (int i = 0; i < m_aDatentraegerabbild.Length; i += 2)
	        {
	            if (bIsAllNull && m_aDatentraegerabbild[i] != 0)
	                bIsAllNull = false;

	            packedArray[1 + (i / 2)] = m_aDatentraegerabbild[i];
	            if (m_aDatentraegerabbild[i + 1] != 0)
	            {
	                databyteCheck = true;
	                break;
	            }
	        }

            if (bIsAllNull || databyteCheck)
            {
                // Copying the full image overwrites the even bytes already placed during the scan.
                Buffer.BlockCopy(m_aDatentraegerabbild, 0, packedArray, 1, m_aDatentraegerabbild.Length);
	        }
            else
            {
                // For 4096 bytes the packed bytes sit at indexes 1 to 2048, and this loop sets
                // indexes 2050 to 4096 to 0xFF.
                for (int i = m_aDatentraegerabbild.Length / 2 + 1; i < m_aDatentraegerabbild.Length; i++)
                {
                    packedArray[1 + i] = 0xFF;
                }
            }
	    }
        #endregion

	    /// <summary>
	    /// Only the database close is guarded; an exception from disconnectFromDevice leaves the
	    /// method before the close.
	    /// </summary>
	    public void Dispose()
	    {
            if (m_bOnlineMode)
            {
                m_bOnlineMode = false;
            }
            System.Diagnostics.Trace.WriteLine("CFENTELOR::Dispose");
            disconnectFromDevice();
	        try
	        {
	            if( m_xmlDBase.IsOpened() )
	            {
	                m_xmlDBase.XMLCloseDB();
	            }
	        }
	        catch (Exception)
	        {
	            System.Diagnostics.Trace.WriteLine("CFENTELOR::Dispose exception catched");
	        }
	    }
	}
}
