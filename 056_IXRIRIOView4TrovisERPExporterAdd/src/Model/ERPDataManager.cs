namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// Reads the data records from the vendor's data API (see IxririoAPIManager).
    /// </summary>
    public class ERPDataManager : IDataManager
    {
        public async Task<ITrovisERPExporterDataRecord> GetDataRecordBySerialNumberAsync(string a_serialNumber)
        {
            return TrovisERPExporterDataRecord.FromJson(await IxririoAPIManager.GetDataAPIResponseAsync(a_serialNumber));
        }
    }
}
