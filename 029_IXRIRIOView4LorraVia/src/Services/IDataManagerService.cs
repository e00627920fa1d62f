using System;
using IXRIRIO.View4.LorraVia.Model;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// Represents a service that reads the export data records from the database.
    /// </summary>
    public interface IDataManagerService
    {
        /// <summary>
        /// Gets the data record loaded last.
        /// </summary>
        IRenvirexExportDataRecord DataRecord { get; }

        /// <summary>
        /// Occurs when a data record has been loaded.
        /// </summary>
        event EventHandler DataRecordLoaded;

        /// <summary>
        /// Loads the data record of the device with the serial number.
        /// </summary>
        IRenvirexExportDataRecord GetDataRecord(int a_serialNumber);

        bool IsDatabaseConnectionAvailable { get; }

        void OpenDatabaseConnection();

        void CloseDatabaseConnection();
    }
}
