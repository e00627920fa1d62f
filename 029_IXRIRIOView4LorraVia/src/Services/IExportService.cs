using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIO.Common;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// Represents a service that exports the data record of a device to the device.
    /// </summary>
    public interface IExportService
    {
        /// <summary>
        /// Gets the activities of an export, in the order they run.
        /// </summary>
        IEnumerable<IActivity> ExportActivities { get; }

        /// <summary>
        /// Runs the export of the data record of the device with the serial number.
        /// </summary>
        Task ExportDeviceDataFromSapAsync(int a_serialNumber);

        bool IsExportActive { get; }

        /// <summary>
        /// Occurs when an export has ended.
        /// </summary>
        event EventHandler ExportDone;
    }
}
