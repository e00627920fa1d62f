using IXRIRIO.Common;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// The protocol of the export of one data record, saved beside the data set.
    /// </summary>
    public class TrovisERPExporterDataRecordProtocol : CProtocol
    {
        /// <summary>
        /// One line for each item: names, values, state.
        /// </summary>
        public void LogDataRecordItems(IEnumerable<TrovisERPExporterDataRecordItem> items)
        {
            foreach (TrovisERPExporterDataRecordItem item in items)
            {
                logLine($"{item.ERPPropertyName} = '{item.ERPPropertyValue}' -> TV4 {item.TrovisViewParameterId} = '{item.ExportValue}' [{item.ExportState}]");
            }
        }
    }
}
