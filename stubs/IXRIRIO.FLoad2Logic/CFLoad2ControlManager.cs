// Stand-in for the firmware loader engine (F-Load 2), which restarts a device into its bootloader
// and flashes the firmware over the bootloader's own protocol. The engine and the bootloaders are
// not available here: the stand-in loads the firmware files for real (018) and plays the device
// manager's sequence (restart into the bootloader, programming with progress, start of the
// application) without talking to a device.
using System;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2Logic
{
    public class CFLoad2ControlManager : IDisposable
    {
        public CFLoad2ControlManager()
        {
            currentDeviceManager = new CDeviceManager();
        }

        /// <summary>
        /// The connection the engine starts on (a placeholder until the update changes it).
        /// </summary>
        public string initialConnection
        {
            get { return currentDeviceManager.connection; }
            set { currentDeviceManager.connection = value; }
        }

        public bool optimizeFirmwareUpdateProcess { get; set; }

        public CDeviceManager currentDeviceManager { get; private set; }

        /// <summary>
        /// Reads the firmware files; a file that can't be read throws.
        /// </summary>
        public void loadFirmwareFiles(string[] a_strFileNames)
        {
            currentDeviceManager.firmware = CFirmwareFileStorage.loadFromFirmwareFiles(a_strFileNames);
        }

        public void Dispose()
        {
            currentDeviceManager = null;
        }
    }
}
