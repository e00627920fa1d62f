using IXRIRIO.Common;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Represents a service that exports a data source to a device.
    /// </summary>
    public interface IExportService
    {
        /// <summary>
        /// Gets export activities.
        /// </summary>
        IEnumerable<IActivity> ExportActivities { get; }

        /// <summary>
        /// Calls an export from SAP and writes device default.
        /// </summary>
        /// <param name="a_serialNumber">Device serial number that is used.</param>
        Task ExportDeviceDataFromSapAsync(string a_serialNumber);

        /// <summary>
        /// Gets a value indicating whether TrovisERP exporter export is active.
        /// </summary>
        bool IsExportActive
        {
            // No setter is declared, so callers of this interface can only observe whether an
            // export is running; they cannot start or stop one through this property.
            get;
        }

        /// <summary>
        /// Occurs if the <see cref="ExportActivity"/> is done.
        /// </summary>
        event EventHandler ExportDone;


    }
}
