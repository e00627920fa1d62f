using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for mapping the 'ManufacturerValve' oracle parameter, whose value is always empty 
    /// in the RENVIREX dump.
    /// </summary>
    internal class ManufacturerValveMappingRule : MappingRule
    {
        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            // Single throws unless exactly one MANUFACTURER_VALVE item exists; only an empty value
            // is replaced by the fixed name.
            RenvirexExportDataRecordItem manufacturerDateItem = a_exportDataRecord.SourceItems
                             .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "MANUFACTURER_VALVE");
            if (string.IsNullOrWhiteSpace(manufacturerDateItem.OracleParameterValue))
                manufacturerDateItem.SetExportValue("IXRIRIO AG", nameof(ManufacturerValveMappingRule));
        }
    }
}
