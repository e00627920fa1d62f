// Stand-in for the device manager of the firmware loader engine (see CFLoad2ControlManager): the
// restart into the bootloader, the programming and the start of the application are played; the
// events come from a worker thread as the engine's do.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;

namespace IXRIRIO.FLoad2Logic
{
    public class CDeviceManager
    {
        private readonly object m_lock = new object();
        private CDeviceFunctionStatusInfo m_status = new CDeviceFunctionStatusInfo("", 0, EDeviceFunctionErrorEnum.None, "");

        internal string connection { get; set; }

        internal CFirmwareFileStorage firmware { get; set; }

        public bool ignoreWrongBootloaders { get; set; }

        public bool isBootloaderConnected { get; private set; }

        public event EventHandler<CCommunicationErrorEventArgs> communicationErrorEvent;

        public event EventHandler deviceChangedEvent;

        public event EventHandler firmwareUpdateFinishedEvent;

        public void changeCommunication(string a_strConnection)
        {
            connection = a_strConnection;
        }

        /// <summary>
        /// The device restarts into its bootloader, which then reports as the connected device.
        /// </summary>
        public void startDeviceRebooting()
        {
            Task.Run(() =>
            {
                isBootloaderConnected = true;
                deviceChangedEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Programs the loaded firmware block by block; the status shows the progress in percent.
        /// </summary>
        public void startFirmwareUpdate()
        {
            if (!isBootloaderConnected)
            {
                throw new InvalidOperationException("No bootloader is connected on " + connection + ".");
            }
            int nTotal = firmware.firmwareFiles.SelectMany(f => f.hexDataBlocks).Sum(b => b.data.Length);
            Task.Run(() =>
            {
                int nDone = 0;
                foreach (CHexDataBlock block in firmware.firmwareFiles.SelectMany(f => f.hexDataBlocks))
                {
                    nDone += block.data.Length;
                    setStatus("Programming " + block.startAddress.ToString("X8"), nTotal == 0 ? 100 : nDone * 100 / nTotal);
                }
                setStatus("Programming", 100);
                firmwareUpdateFinishedEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// The bootloader starts the application, which then reports as the connected device.
        /// </summary>
        public void startApplication()
        {
            isBootloaderConnected = false;
        }

        public CDeviceFunctionStatusInfo getDeviceFunctionStatus()
        {
            lock (m_lock)
            {
                return m_status;
            }
        }

        private void setStatus(string a_strName, int a_nProgress)
        {
            lock (m_lock)
            {
                m_status = new CDeviceFunctionStatusInfo(a_strName, a_nProgress, EDeviceFunctionErrorEnum.None, "");
            }
        }
    }
}
