using System;
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.MappingFile;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// Represents the Oracle data of one device that is exported to the device.
    /// </summary>
    public interface IRenvirexExportDataRecord : IDisposable, INotifyStatusInfo
    {
        string DeviceType { get; }

        string FirmwareVersion { get; }

        string OrderNumber { get; }

        string SerialNumber { get; }

        string TrovisViewModuleKey { get; }

        int TrovisViewModuleVersion { get; }

        RenvirexExportMappingFile ExportMappingFile { get; }

        /// <summary>
        /// All items: the mapped parameters and the Oracle values that no mapping names.
        /// </summary>
        IEnumerable<RenvirexExportDataRecordItem> SourceItems { get; }

        /// <summary>
        /// The items that are written to the device.
        /// </summary>
        IEnumerable<RenvirexExportDataRecordItem> ExportItems { get; }

        bool HasError { get; }

        bool HasWarning { get; }

        bool HasMessage { get; }

        string MountingFileNameWithoutExtension { get; }

        event EventHandler StatusInfoInvalidated;

        void InvalidateStatusInfo();
    }
}
