using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXRIRIO.BaseDeviceCommunication;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.SSP;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    internal class CNetworkDeviceScan
    {
        /// <summary>
        /// Every change to detectedDevices and every event raise passes through this invoker
        /// instead of running directly on the worker task.
        /// </summary>
        private CWPFInvokeWrapper m_invoker;
        private IBaseDatabase m_database;
        private CFirmwareUpdatesConfigFile m_firmwareUpdatesConfigFile;
        /// <summary>
        /// Static and must be set before updateNetworkInfo meets an interface with an IPv4 address,
        /// because it is dereferenced there for the tooltip; it is also handed to each
        /// CNetworkDeviceInfo.
        /// </summary>
        public static CWPFLanguageResourceManager rm { get; set; }
        public ObservableCollection<CNetworkDeviceInfo> detectedDevices { get; } = new ObservableCollection<CNetworkDeviceInfo>();
        /// <summary>
        /// Volatile because abort writes it on the caller's thread while the worker task reads it
        /// between steps.
        /// </summary>
        private volatile bool m_bAbort;

        public CNetworkDeviceScan(CWPFInvokeWrapper a_invoker, IBaseDatabase a_database, CFirmwareUpdatesConfigFile a_firmwareUpdatesConfigFile)
        {
            m_invoker = a_invoker;
            m_database = a_database;
            m_firmwareUpdatesConfigFile = a_firmwareUpdatesConfigFile;
        }

        public event EventHandler scanCompleted;
        public event EventHandler querryCompleted;

        /// <summary>
        /// Returns at once; the scan runs on a pool task, and a call made while isRunning is true
        /// is ignored.
        /// </summary>
        internal void startDeviceScan()
        {
            if (isRunning)
                return;

            m_bAbort = false;
            isRunning = true;

            Task.Run(() =>
            {
                try
                {
                    // Old results are cleared before detection, so the list is empty while a new
                    // scan is in progress.
                    m_invoker.invoke(new Action(() =>
                    {
                        detectedDevices.Clear();
                    }));

                    IList<string> devicesAddr = scanForDevices();

                    // scanCompleted is raised even if abort was called during detection, because
                    // the abort check comes after it; querryCompleted is skipped when aborted.
                    m_invoker.invoke(new Action(() => { scanCompleted?.Invoke(this, EventArgs.Empty); }));

                    if (m_bAbort)
                        return;

                    readDevices(devicesAddr);

                    if (m_bAbort)
                        return;

                    m_invoker.invoke(new Action(() => { querryCompleted?.Invoke(this, EventArgs.Empty); }));
                }
                finally
                {
                    // Runs on success, abort or exception, so a later startDeviceScan is never
                    // blocked by a stale isRunning.
                    isRunning = false;
                    m_bAbort = false;
                }
            });

        }

        /// <summary>
        /// Reads devices strictly one after another, because waitForComplete blocks this worker
        /// until each read ends. The shared adapter is switched to fixed parameters for the whole
        /// loop and restored in finally.
        /// </summary>
        private void readDevices(IList<string> a_devicesAddr)
        {
            // Stays "-1" and is written back in finally if anything throws before the current
            // value has been read.
            string defaultMaxTelegramSize = "-1";

            try
            {
                (m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).suspendEventSystem();

                using (IEasyCommunicationAdapter communicationAdapter = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
                {
                    // Saves the current telegram size so finally can restore it; during the loop,
                    // auto detection is off and the size is fixed at 1400.
                    defaultMaxTelegramSize = communicationAdapter.getClientConnection().getCommunicationParameter("maxtelegramsize");
                    communicationAdapter.getClientConnection().setCommunicationParameters(new SortedList<string, string>()
                    {
                        {"DisableAutoCommunicationParameterDetection", "true"},
                        {"maxtelegramsize", "1400"}
                    });
                }

                foreach (var ip in a_devicesAddr)
                {
                    // Checked only between devices, so a read that is already running finishes
                    // before the loop stops.
                    if (m_bAbort)
                        return;

                    // A new manager per address, with both handlers attached before startRead so
                    // that completion cannot be missed.
                    CReadFirmwareInfosManager readManager = new CReadFirmwareInfosManager(m_database, m_firmwareUpdatesConfigFile, m_firmwareUpdatesConfigFile.isFullVersionCheckRequiredForBatchUpdateDeviceScan);
                    readManager.setConnection("UDP:" + ip);
                    readManager.readFailedEvent += readManager_readFailedEvent;
                    readManager.readCompletedEvent += readManager_readCompletedEvent;
                    readManager.startRead(true);
                    // Blocks until this device's read ends, so its completed handler runs before
                    // the next address is tried.
                    readManager.waitForComplete();
                }
            }
            finally
            {
                (m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).resumeEventSystem();

                // Turns auto detection back on and puts the saved or fallback telegram size back,
                // whether or not the loop finished.
                using (IEasyCommunicationAdapter communicationAdapter = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
                {
                    communicationAdapter.getClientConnection().setCommunicationParameters(new SortedList<string, string>()
                    {
                        {"DisableAutoCommunicationParameterDetection", "false"},
                        {"maxtelegramsize", defaultMaxTelegramSize}
                    });
                }
            }
        }

        /// <summary>
        /// A failed read adds nothing, so unreachable devices simply do not appear in
        /// detectedDevices.
        /// </summary>
        private void readManager_readFailedEvent(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only the connection comes from the sender; versions and column values are read from the
        /// shared config file's parameters when the invoked action runs.
        /// </summary>
        private void readManager_readCompletedEvent(object sender, EventArgs e)
        {
            m_invoker.invoke(new Action(() =>
            {
                // The bootloader parameter is optional; without it the entry gets an empty
                // bootloader version.
                string bootloaderValue = "";
                if (m_firmwareUpdatesConfigFile.getBootloaderParameter() != null)
                {
                    bootloaderValue = m_firmwareUpdatesConfigFile.getBootloaderParameter().Value;
                }

                detectedDevices.Add(new CNetworkDeviceInfo(rm)
                {
                    connection = (sender as CReadFirmwareInfosManager).getConnection(),
                    currentRawVersion = m_firmwareUpdatesConfigFile.getFirmwareParameter().Value,
                    currentBootloaderRawVersion = bootloaderValue,
                    batchUpdateColumnsValues = m_firmwareUpdatesConfigFile.getBatchUpdateParameterColumns().Select(t => {
                        // Each processed column value is typed through getObjectFromValue, so
                        // numbers and addresses sort by value rather than as text.
                        return getObjectFromValue(t.parameter.getProcessed());
                        }).ToArray(),
                    isSquawkingEnabled = !String.IsNullOrEmpty(m_firmwareUpdatesConfigFile.getSquawkCommItem())
                });
            }));
        }

        /// <summary>
        /// convert string value to Object if possible
        /// handles for now only IPAddress
        /// </summary>
        private object getObjectFromValue(string a_strProcessedValue)
        {
            int myResult;
            if (int.TryParse(a_strProcessedValue, out myResult))
            {
                return myResult;
            }

            if(a_strProcessedValue.Count(c => c=='.') == 3 && IPAddress.TryParse(a_strProcessedValue, out IPAddress address))
            {
                return new CMyIPAddress(address.GetAddressBytes());
            }
            return a_strProcessedValue;
        }

        private IList<string> scanForDevices()
        {
            CSSP_UDPDetection detectionHardware = new CSSP_UDPDetection();
            detectionHardware.detectDevices();
            return detectionHardware.detectedDevices.OrderBy(ip => ip.ToString()).Select(ip => ip.ToString()).ToList();
        }

        /// <summary>
        /// Points the shared client connection at the limited broadcast address, writes the
        /// configured AutoIP start value, then puts the old connection back. isConnected ensures
        /// disconnect is attempted only after connectToDevice succeeded. Auto detection is set to
        /// "false" afterwards regardless of its earlier value.
        /// </summary>
        internal void sendAutoIPBroadcast()
        {
            using (IEasyCommunicationAdapter communicationAdapter = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
            {
                string oldConnection = communicationAdapter.getClientConnection().connection;
                bool isConnected = false;

                try
                {
                    communicationAdapter.getClientConnection().connection = "UDP:255.255.255.255";
                    communicationAdapter.getClientConnection().setCommunicationParameters(new SortedList<string, string>()
                    {
                        {"DisableAutoCommunicationParameterDetection", "true"}
                    });
                    communicationAdapter.getClientConnection().connectToDevice();
                    isConnected = true;

                    IBaseParameter autoIPParameter = m_firmwareUpdatesConfigFile.getAutoIPParameter();

                    communicationAdapter.writeSyncWithMessageQueue(autoIPParameter.communicationItem, m_firmwareUpdatesConfigFile.getAutoIPStartValue());
                }
                finally
                {
                    if (isConnected)
                    {
                        communicationAdapter.getClientConnection().disconnectFromDevice();
                    }

                    communicationAdapter.getClientConnection().connection = oldConnection;
                    communicationAdapter.getClientConnection().setCommunicationParameters(new SortedList<string, string>()
                    {
                        {"DisableAutoCommunicationParameterDetection", "false"}
                    });
                }
            }
        }

        /// <summary>
        /// Refreshes networkInterfaces first, so the answer reflects the adapters at call time.
        /// </summary>
        public static bool isAutoIPNetworkAvailable()
        {
            updateNetworkInfo();
            return networkInterfaces.Any(ni => ni.isAutoIP);
        }

        public static void updateNetworkInfo()
        {
            IPNetwork autoIPBaseIP = new IPNetwork(IPAddress.Parse("169.254.0.0"), 16);
            IPAddress autoIPMask = IPAddress.Parse("255.255.0.0");

            List<CNetworkInfo> oldNetworkInfos = new List<CNetworkInfo>();
            // Only interfaces that are up and of one of these four types are considered.
            foreach (var netInterface in NetworkInterface.GetAllNetworkInterfaces().Where(nwi => (nwi.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                // needed for programming on wifi adapter without ethernet device (e.g. Surface)
                nwi.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT ||
                nwi.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                nwi.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
                && nwi.OperationalStatus == OperationalStatus.Up))
            {
                // Created lazily at the first IPv4 address, so interfaces with only IPv6 addresses
                // are left out entirely.
                CNetworkInfo networkInfo = null;
                foreach (var addressInfo in netInterface.GetIPProperties().UnicastAddresses)
                {
                    if (addressInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        if (networkInfo == null)
                        {
                            networkInfo = new CNetworkInfo();
                            networkInfo.name = netInterface.Name + "(" + netInterface.Description + ")";
                            networkInfo.id = netInterface.Id;
                            networkInfo.addAutoIPToolTip = rm.getString("m_ctrlAddAutoIPButton.ToolTip");
                            // Bytes 00 1A 2B 3C 4D 5E give "00-1A-2B-3C-4D-5E".
                            networkInfo.mac = String.Join("-", netInterface.GetPhysicalAddress().GetAddressBytes().Select(z => z.ToString("X2")).ToArray());
                            oldNetworkInfos.Add(networkInfo);
                        }

                        networkInfo.IPAddresses.Add(addressInfo.Address);

                        if (autoIPBaseIP.Contains(addressInfo.Address) && addressInfo.IPv4Mask.Equals(autoIPMask))
                        {
                            networkInfo.isAutoIP = true;
                        }
                    }
                }
            }

            // Adding AutoIP is offered on every adapter only when none has it yet; with no
            // adapters there is nothing to mark.
            if (oldNetworkInfos.All(ni => !ni.isAutoIP))
            {
                foreach (var ni in oldNetworkInfos)
                {
                    ni.allowAddAutoIP = true;
                }
            }

            // The shared collection is replaced only on a change, so it raises no change
            // notifications when the adapters are the same.
            if (!isListEqual(oldNetworkInfos))
            {
                networkInterfaces.Clear();
                foreach (var ni in oldNetworkInfos)
                {
                    networkInterfaces.Add(ni);
                }
            }
        }

        /// <summary>
        /// Compares position by position using CNetworkInfo.Equals, so the same adapters in a
        /// different order count as a change.
        /// </summary>
        private static bool isListEqual(List<CNetworkInfo> a_networkInfoList)
        {
            if (a_networkInfoList.Count != networkInterfaces.Count)
            {
                return false;
            }
            for (int i = 0; i < a_networkInfoList.Count; i++)
            {
                if (!a_networkInfoList[i].Equals(networkInterfaces[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Set on the calling thread by startDeviceScan and cleared by the worker task when it
        /// ends.
        /// </summary>
        public bool isRunning { get; private set; }

        /// <summary>
        /// Only requests a stop and does not wait; isRunning stays true until the worker reaches a
        /// check and exits.
        /// </summary>
        internal void abort()
        {
            m_bAbort = true;
        }

        /// <summary>
        /// Static, so every scanner instance and updateNetworkInfo share one list of adapters.
        /// </summary>
        public static ObservableCollection<CNetworkInfo> networkInterfaces { get; } = new ObservableCollection<CNetworkInfo>();

        /// <summary>
        /// IPAddress with compareTo support for organizing list
        /// </summary>
        private class CMyIPAddress : IPAddress, IComparable
        {
            /// <summary>
            /// Gives addresses a numeric ordering for sorting batch-update column values; the
            /// constructors only forward to IPAddress.
            /// </summary>
            public CMyIPAddress(byte[] address) : base(address)
            {
            }

            public CMyIPAddress(long newAddress) : base(newAddress)
            {
            }

            public CMyIPAddress(ReadOnlySpan<byte> address) : base(address)
            {
            }

            public CMyIPAddress(byte[] address, long scopeid) : base(address, scopeid)
            {
            }

            public CMyIPAddress(ReadOnlySpan<byte> address, long scopeid) : base(address, scopeid)
            {
            }

            public int CompareTo(object a_other)
            {
                var bytes = GetAddressBytes();
                var bytesOther = ((CMyIPAddress)a_other).GetAddressBytes();
                for(int i=0; i < bytes.Length; i++)
                {
                    var delta = (bytes[i] - bytesOther[i]);
                    if (delta != 0)
                    {
                        return delta;
                    }
                }
                return 0;
            }
        }
    }

    /// <summary>
    /// One network adapter with its IPv4 addresses, as filled in by updateNetworkInfo.
    /// </summary>
    public class CNetworkInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public bool isAutoIP { get; set; }
        public bool allowAddAutoIP { get; set; }
        public string addAutoIPToolTip { get; set; }
        public string mac { get; set; }

        public override string ToString()
        {
            var autoIPText = "";
            if (isAutoIP)
            {
                autoIPText = " (AutoIP)";
            }

            return this.name + " - " + string.Join(" - ", IPAddresses.Select(ip => ip.ToString())) + autoIPText + " (" + mac + ")";
        }

        /// <summary>
        /// Compares name, id, isAutoIP, the addresses in order and mac; allowAddAutoIP and the
        /// tooltip are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is CNetworkInfo)) return false;
            if ((obj as CNetworkInfo).name != this.name) return false;
            if ((obj as CNetworkInfo).id != this.id) return false;
            if ((obj as CNetworkInfo).isAutoIP != this.isAutoIP) return false;
            if (!(obj as CNetworkInfo).IPAddresses.SequenceEqual(this.IPAddresses)) return false;
            if ((obj as CNetworkInfo).mac != this.mac) return false;
            return true;
        }

        /// <summary>
        /// ToString uses name, addresses, isAutoIP and mac, all of which Equals compares, so equal
        /// objects get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Filled in the order the interface reports its unicast addresses, and that order matters
        /// to Equals.
        /// </summary>
        public List<IPAddress> IPAddresses { get; set; } = new List<IPAddress>();
    }
}
