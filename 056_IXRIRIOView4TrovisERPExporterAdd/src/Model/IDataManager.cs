using System.Threading.Tasks;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// Represents an data manager that handles IO's and communication to external data sources.
    /// </summary>
    public interface IDataManager
    {
        /// <summary>
        /// Gets data record of Trovis ERP Exporter by serial number asynchronously.
        /// </summary>
        /// <param name="a_serialNumber">The serial Number that is to be used.</param>
        /// <returns>Returns a <see cref="Task"/> of type <see cref="ITrovisERPExporterDataRecord"/> that is done if the operation finished.</returns>
        Task<ITrovisERPExporterDataRecord> GetDataRecordBySerialNumberAsync(string a_serialNumber);

    }
}
