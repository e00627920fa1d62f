/*
 * Connects to a memory pen module through native serial calls (CSerialPInvoke) and reads or writes
 * its EEPROM in whole blocks. connectToDevice and disconnectFromDevice set and clear m_bIsOpen,
 * which blocks a second connect and a disconnect with no open connection. Before each transfer,
 * read and write ask the native layer whether an 8K module is attached and switch the module mode
 * as needed. The block and a progress delegate then go to one native call. Nearly every step is
 * logged through Trace, and the address helpers send bytes through the CSerialCommunication
 * instance built in the constructor.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Collections.Generic;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcMemoryModuleKT
{
    class CMemModCommunication : IMemModCommunication
    {
        
        const byte PORT_DEVICE_ADDRESS		 = 0x82;
        const byte PORT_CFG_REGISTER	    = 0x03;
        const byte PORT_INIT			    = 0xFE;
        const byte PORT_OUT_REGISTER		= 0x01;	
        const byte PORT_OUT_BASE			= 0xFF;
        
        /// <summary>
        /// Serial helper built in the constructor and given the resource manager; sendLargeAddress
        /// and sendSmallAddress send bytes and check acknowledgements through it.
        /// </summary>
        CSerialCommunication  m_iic = null;

        /// <summary>
        /// Holds the connection string (e.g.COM1)
        /// </summary>
        string m_strConnection = "COM1";
        /// <summary>
        /// Only connectToDevice reads this value, so a change made after connecting takes effect at
        /// the next connect.
        /// </summary>
        public string connection { get { return m_strConnection; } set { m_strConnection = value; } }


        public bool isMempenConnected
        {
            // Logs and returns true without consulting m_bIsOpen or the device.
            get { Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.isMempenConnected)}"); return true; } 
        }

        /// <summary>
        /// Asks the native layer on every access, so the answer follows whichever module is
        /// attached at that moment.
        /// </summary>
        public bool isLargeMempen { get { Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.isLargeMempen)}"); return isExpandedMemopen();} }
        

        /// <summary>
        /// Reflect the state of the connection to the memopen (false = not connected, true = connected)
        /// </summary>
        bool m_bIsOpen = false;

        /// <summary>
        /// Refreshed from the device at the start of each read and write; when true,
        /// initExpandedMemopen runs before the mode switch.
        /// </summary>
        bool m_bExpandedMemoryPen = false;

        /// <summary>
        /// Language resource manager
        /// </summary>
        CBaseLanguageResourceManager m_rm = null;
        
        /// <summary>
        /// Last progress callback handed to a native block read or write; each transfer replaces
        /// it.
        /// </summary>
        progressDelegate m_progressDelegate = null;

        /// <summary>
        /// Static, yet each constructor call assigns it a new object.
        /// </summary>
        static object semaphore;

        public CMemModCommunication(CBaseLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
            m_iic = new CSerialCommunication();
            m_iic.rm = a_rm;
            semaphore = new object();
        }

        /// <summary>
        /// Connect to the device.
        /// </summary>
        /// <exception cref="Exception">Thrown if a connection cannot be established.</exception>
        public void connectToDevice()
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.connectToDevice)}");
            int    nConnect         = 0;

            // A repeated connect is rejected before the native connect is attempted.
            if (m_bIsOpen)
            {
                Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.connectToDevice)} already connected");
                throw new Exception("Connection already open!");
            }
            try
            {
                // The native result is converted to int; zero counts as success, and any other
                // value throws below with a localized message.
                nConnect = Convert.ToInt32(CSerialPInvoke.SCIConnect(m_strConnection));
            }
            catch (Exception exc)
            {
                string errorMessage = exc.Message;
                showError($"{errorMessage} nConnect={ nConnect.ToString()}");
            }
           

            if (nConnect == 0)
            {
                Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.connectToDevice)} succeeded");
                m_bIsOpen = true;
            }
            else
            {
                Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.connectToDevice)} failed");
                throw new Exception(m_rm.getString("strUnableToOpenConnection")); //Unable to open connection
            }
        }

        /// <summary>
        /// The message box stays out of connectToDevice, so that the connect itself needs no WPF.
        /// </summary>
        static void showError(string a_strMessage)
        {
            MessageBox.Show(a_strMessage);
        }

        /// <summary>
        /// Throws a localized error when no connection is open; otherwise it disconnects natively
        /// and clears m_bIsOpen so connectToDevice can run again.
        /// </summary>
        public void disconnectFromDevice()
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::DisconnectFromDevice");
            if (!m_bIsOpen)
                throw new Exception(m_rm.getString("strConnectionNotOpen")); //Connection is not open
            CSerialPInvoke.SCIDisconnect();
            m_bIsOpen = false;
        }


        /// <summary>
        /// Returns null without switching modes or reading when a large EEPROM is requested but the
        /// attached module is not 8K.
        /// </summary>
        public byte[] read(int a_nAddress, int a_nLength,  bool a_bLargeEEprom, progressDelegate a_progressDelegate)
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.read)}  -> adddress = {a_nAddress.ToString()} length = {a_nLength.ToString()} a_bLargEEprom = {a_bLargeEEprom.ToString()}");

            m_bExpandedMemoryPen = isExpandedMemopen();
            
            if (a_bLargeEEprom && !m_bExpandedMemoryPen)
                return null;
            
            if (m_bExpandedMemoryPen)
            { 
                initExpandedMemopen();
                // Passing a_bLargeEEprom selects 8K mode when true and 2K mode when false.
                switchExpandedMemopenMode(a_bLargeEEprom);
            }
            else
            {
                // A 2K module still gets the mode switch; the earlier check leaves false as the
                // only possible value here.
                switchExpandedMemopenMode(a_bLargeEEprom);
            }

            return readEEPromCore(a_nAddress, a_nLength, a_bLargeEEprom, a_progressDelegate);
            
        }

        /// <summary>
        /// Only writes a trace line; no device command is sent.
        /// </summary>
        void initExpandedMemopen()
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.initExpandedMemopen)}");
        }

        void switchExpandedMemopenMode(bool a_bExpandedMode)
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.switchExpandedMemopenMode)}");
            if (a_bExpandedMode)
                CSerialPInvoke.SCISwitchTo8KModule();
            else
                CSerialPInvoke.SCISwitchTo2KModule();
        }

        byte[] readEEPromCore(int a_nAddress, int a_nLength, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.readEEPromCore)} -> adddress = {a_nAddress} length = {a_nLength } a_bLargEEprom = {a_bLargeEEprom.ToString()}");
            // The native block read fills this buffer of exactly a_nLength bytes.
            byte[] numArray = new byte[a_nLength];
            m_progressDelegate = a_progressDelegate;
            CSerialPInvoke.SCIReadBlock((uint)a_nAddress, (uint)a_nLength, numArray, a_bLargeEEprom, m_progressDelegate);
            // a_nLength must be at least 1, because the last element is read to build this trace
            // text.
            string strDebug = string.Format("Byte at " + (a_nLength - 1) + " ={0:X2} ", numArray[a_nLength - 1]); 
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.readEEPromCore)} result:{strDebug}");
            // Logs every byte read, so trace output grows linearly with the block length.
            for(int i = 0; i < a_nLength; i++)
            {
                Trace.WriteLine(($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.readEEPromCore)} numArray[{i }] = "+string.Format("{0:X2}", numArray[i])));
            }
            return numArray;
            

        }

        bool sendLargeAddress(int a_nAddress, bool a_bWrite)
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.sendLargeAddress)}");
            int nReadFlag = 0;
            if (!a_bWrite)
                nReadFlag = 1;

            // Splits the address into two bytes, for example 0x1234 gives high 0x12 and low 0x34;
            // bits above 15 are dropped by the mask.
            int addressHighByte = (a_nAddress & 65280) >> 8;
            int addressLowByte = a_nAddress & byte.MaxValue;

            // The first byte is 160 for a write and 161 for a read. If readACK returns true, the
            // method returns false before any address byte is sent; otherwise both address bytes
            // follow, each with checkAck.
            m_iic.sendByte((byte)(160 + nReadFlag));
            if (m_iic.readACK())
                return false;
            m_iic.sendByte((byte)addressHighByte);
            m_iic.checkAck();
            m_iic.sendByte((byte)addressLowByte);
            m_iic.checkAck();
            return true;
        }

        bool sendSmallAddress(int a_nAddress, bool a_bWrite)
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.sendSmallAddress)}");
            int nReadFlag = 0;
            if (!a_bWrite)
                nReadFlag = 1;
            // Bits 8 to 10 of the address (mask 1792) move into bits 1 to 3 of the first byte; for
            // example, a read of 0x0534 gives 0x0500 >> 8 = 5, then 5 << 1 = 10, so 160 + 10 + 1 =
            // 171, and the low byte 0x34 follows.
            m_iic.sendByte((byte)(160 + (((a_nAddress & 1792) >> 8) << 1) + nReadFlag));
            if (m_iic.readACK())
                return false;
            m_iic.sendByte((byte)(a_nAddress & byte.MaxValue));
            m_iic.checkAck();
            return true;
        }

        bool isExpandedMemopen()
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.isExpandedMemopen)}");
            return CSerialPInvoke.SCIIs8KModule();
        }


        /// <summary>
        /// Unlike read, this never rejects a large request, and it switches mode only when an 8K
        /// module is present.
        /// </summary>
        public void write(int a_nAddress, byte[] a_nData, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.write)}");
            m_bExpandedMemoryPen = isExpandedMemopen();
            if (m_bExpandedMemoryPen)
            {
                initExpandedMemopen();
                switchExpandedMemopenMode(a_bLargeEEprom);
            }
            writeEEPromCore(a_nAddress, a_nData, a_bLargeEEprom, a_progressDelegate);
        }

        void writeEEPromCore(int a_nAddress, byte[] a_nData, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.writeEEPromCore)}");
            m_progressDelegate = a_progressDelegate;

            // The whole array goes in one native call; a_nData must be non-empty, because its last
            // byte is read for the trace line below.
            CSerialPInvoke.SCIWriteBlock((uint)a_nAddress, (uint)a_nData.Length, a_nData, a_bLargeEEprom, m_progressDelegate);
            string strDebug = string.Format("Byte at " + (a_nData.Length - 1) + " ={0:X2} ", a_nData[a_nData.Length - 1]);
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.writeEEPromCore)} result:{strDebug}");
        }

        /// <summary>
        /// Only logs each key and value pair, in the SortedList's key order; nothing is stored or
        /// applied.
        /// </summary>
        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            Trace.WriteLine($"{nameof(CMemModCommunication)}::{nameof(CMemModCommunication.setCommunicationParameters)}");
            foreach (var keyVal in a_communicationParameters)
            {
                Trace.WriteLine($"{keyVal.Key} ---> { keyVal.Value }");
                
            }
        }

    }

}
