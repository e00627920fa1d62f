using System;
using System.Threading.Tasks;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Represents a service that handles IO's and communication to external data sources.
    /// </summary>
    public interface IDataManagerService : IDisposable
    {
        /// <summary>
        /// Gets data record of Trovis ERP Exporter.
        /// </summary>
        ITrovisERPExporterDataRecord DataRecord { get; }

        /// <summary>
        /// Occurs if the <see cref="DataRecord" /> was loaded.
        /// </summary>
        event EventHandler DataRecordLoaded;

        /// <summary>
        /// Gets data record of Trovis ERP Exporter by serial number asynchronously.
        /// </summary>
        /// <param name="a_serialNumber">Serial number that is to be used.</param>
        /// <returns>Returns a <see cref="Task"/> of type <see cref="ITrovisERPExporterDataRecord"/> that is done if the operation finished.</returns>
        Task<ITrovisERPExporterDataRecord> GetDataRecordAsync(string a_serialNumber);
    }
}
