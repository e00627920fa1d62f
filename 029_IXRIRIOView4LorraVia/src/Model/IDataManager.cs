namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// Represents the source of the export data records.
    /// </summary>
    public interface IDataManager
    {
        bool IsConnected { get; }

        void Connect();

        void Disconnect();

        /// <summary>
        /// The data record of the device with the serial number; null when there is none.
        /// </summary>
        IRenvirexExportDataRecord GetDataRecordBySerialNumber(int a_serialNumber);
    }
}
