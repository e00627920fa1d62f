using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for mapping the 'ManufacturerActor' oracle parameter, whose value is always empty 
    /// in the RENVIREX dump.
    /// </summary>
    internal class ManufacturerActorMappingRule : MappingRule
    {
        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            // Single throws unless exactly one MANUFACTURER_ACTUATOR item exists in the record.
            RenvirexExportDataRecordItem manufacturerDateItem = a_exportDataRecord.SourceItems
                             .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "MANUFACTURER_ACTUATOR");


            // A fixed manufacturer name is filled in only when the value is empty; a non-empty
            // value is left untouched.
            if (string.IsNullOrWhiteSpace(manufacturerDateItem.OracleParameterValue))
                manufacturerDateItem.SetExportValue("IXRIRIO AG", nameof(ManufacturerActorMappingRule));
        }
    }
}
