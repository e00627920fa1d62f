using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// The separator before the firmware update entry in the device menu.
    /// </summary>
    internal class CSeparatorMenuItem : IAddOnMenuItem
    {
        private readonly Separator m_separator = new Separator() { Name = "m_ctrlFirmwareUpdateSeparatorMenuItem" };

        public string parentMenuItemName => "m_ctrlDeviceMenuItem";

        public string nextName => null;

        public int nextOffset => 0;

        /// <summary>One below the firmware update entry's order.</summary>
        public int order => 4000;

        public object menuItem => m_separator;
    }
}
