using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// Reads the firmware parameter and, where the configuration names one, the bootloader
    /// parameter from the device: connects (over a connection of its own when one is set) and reads
    /// their tree nodes. The device stays connected until disconnect.
    /// </summary>
    internal class CReadFirmwareInfosManager
    {
        private readonly IBaseDatabase m_database;
        private readonly CFirmwareUpdatesConfigFile m_configFile;
        private readonly bool m_bFullVersionCheck;
        private readonly IApplicationRemoteControl m_applicationRemoteControl;
        private readonly Guid m_connectGuid = Guid.NewGuid();
        private readonly ManualResetEventSlim m_completed = new ManualResetEventSlim(true);
        private string m_strConnection;
        private bool m_bConnected;
        private bool m_bSilent;

        /// <param name="a_bFullVersionCheck">The firmware is read from the device again, not taken
        /// from what the program last read.</param>
        public CReadFirmwareInfosManager(IBaseDatabase a_database, CFirmwareUpdatesConfigFile a_configFile, bool a_bFullVersionCheck)
        {
            m_database = a_database;
            m_configFile = a_configFile;
            m_bFullVersionCheck = a_bFullVersionCheck;
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
        }

        public event EventHandler readCompletedEvent;

        public event EventHandler readFailedEvent;

        /// <summary>
        /// The connection to read over; without one the current connection is used.
        /// </summary>
        public void setConnection(string a_strConnection)
        {
            m_strConnection = a_strConnection;
        }

        public string getConnection()
        {
            return m_strConnection;
        }

        /// <param name="a_bSilent">No progress and no error messages are shown.</param>
        public void startRead(bool a_bSilent)
        {
            m_bSilent = a_bSilent;
            m_completed.Reset();
            if (!String.IsNullOrEmpty(m_strConnection))
            {
                using (IEasyCommunicationAdapter communication = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter"))
                {
                    communication.getClientConnection().connection = m_strConnection;
                }
            }
            m_applicationRemoteControl.beginConnectToDevice(m_connectGuid, connectCallback, !a_bSilent, !a_bSilent);
        }

        /// <summary>
        /// Waits until the read has completed or failed.
        /// </summary>
        public void waitForComplete()
        {
            m_completed.Wait();
        }

        /// <param name="a_bError">The read ended with an error; the device is disconnected all the same.</param>
        public void disconnect(bool a_bError)
        {
            if (m_bConnected)
            {
                m_bConnected = false;
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, null, !a_bError);
            }
        }

        private void connectCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result != AsyncCommResult.OK)
            {
                finish(false);
                return;
            }
            m_bConnected = true;
            List<IBaseParameter> parameters = new List<IBaseParameter>() { m_configFile.getFirmwareParameter() };
            if (m_configFile.getBootloaderParameter() != null)
            {
                parameters.Add(m_configFile.getBootloaderParameter());
            }
            List<IBaseTreeNode> treeNodes = parameters.Select(p => m_database.currentTreeTable.getParameterTreeNodes(p).First(n => n.isItemReadable)).ToList();
            m_applicationRemoteControl.beginReadTreeNodes(treeNodes, false, !m_bSilent, !m_bSilent, m_bFullVersionCheck, GUIModeHandling.EXECUTE, readCallback);
        }

        private void readCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            finish(a_result == AsyncCommResult.OK);
        }

        private void finish(bool a_bSuccessful)
        {
            (a_bSuccessful ? readCompletedEvent : readFailedEvent)?.Invoke(this, EventArgs.Empty);
            m_completed.Set();
        }
    }
}
