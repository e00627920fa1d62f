using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile;
using System;
using System.Collections.Generic;
using IXRIRIO.Common;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// Represents a SAP entries that is to be exported.
    /// </summary>
    public interface ITrovisERPExporterDataRecord : IDisposable, INotifyStatusInfo
    {
        /// <summary>
        /// Gets device type.
        /// </summary>
        string DeviceType { get; }

        /// <summary>
        /// Gets export data record export items.
        /// </summary>
        IEnumerable<TrovisERPExporterDataRecordItem> ExportItems { get; }

        /// <summary>
        /// Gets export mapping file.
        /// </summary>
        TrovisERPExporterMappingFile ExportMappingFile { get; }

        /// <summary>
        /// Gets firmware version.
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Flag to indicate that the data record contains errors.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Flag to indicate that the data record contains messages.
        /// </summary>
        bool HasMessage { get; }

        /// <summary>
        /// Flag to indicate that the data record contains warnings.
        /// </summary>
        bool HasWarning { get; }

        /// <summary>
        /// Invalidates the StatusInfo of this data record.
        /// </summary>
        void InvalidateStatusInfo();

        /// <summary>
        /// Gets file name without file extension.
        /// </summary>
        string MountingFileNameWithoutExtension { get; }

        /// <summary>
        /// Gets sales order.
        /// </summary>
        string SalesOrder { get; }

        /// <summary>
        /// Gets sales order item.
        /// </summary>
        string SalesOrderItem { get; }

        /// <summary>
        /// Gets serial number.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Gets source items.
        /// </summary>
        IEnumerable<TrovisERPExporterDataRecordItem> SourceItems { get; }

        /// <summary>
        /// An Event that is fired when the StatusInfo was invalidated.
        /// </summary>
        event EventHandler StatusInfoInvalidated;

        /// <summary>
        /// Gets key of masked module.
        /// </summary>
        string TrovisViewModuleKey { get; }

        /// <summary>
        /// Gets masked module version.
        /// </summary>
        int TrovisViewModuleVersion { get; }
    }
}
