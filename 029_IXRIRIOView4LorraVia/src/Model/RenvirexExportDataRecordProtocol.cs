using System.Collections.Generic;
using IXRIRIO.Common;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// The protocol of the export of one data record, saved beside the data set.
    /// </summary>
    public class RenvirexExportDataRecordProtocol : CProtocol
    {
        /// <summary>
        /// One line for each item: ids, values, state.
        /// </summary>
        public void LogDataRecordItems(IEnumerable<RenvirexExportDataRecordItem> items)
        {
            foreach (RenvirexExportDataRecordItem item in items)
            {
                logLine($"{item.OracleParameterId} = '{item.OracleParameterValue}' -> TV4 {item.TrovisViewParameterId} = '{item.ExportValue}' [{item.ExportState}]");
            }
        }
    }
}
