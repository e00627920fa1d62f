using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for mapping the 'ARBE' oracle parameter, whose value differs from the TROVIS-VIEW 
    /// representation for K600 models.
    /// </summary>
    internal class ArbeMappingRule : MappingRule
    {
        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            // Single throws unless exactly one ARBE item exists in the record.
            RenvirexExportDataRecordItem arbeDateRecordItem = a_exportDataRecord.SourceItems
                 .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "ARBE");

            // The value "FRBE" acts as a reference to the FRBE item, whose value is exported
            // instead; that item must then exist exactly once.
            if (arbeDateRecordItem.OracleParameterValue == "FRBE")
            {
                RenvirexExportDataRecordItem frbeDateRecordItem = a_exportDataRecord.SourceItems
                 .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "FRBE");

                arbeDateRecordItem.SetExportValue(frbeDateRecordItem.OracleParameterValue, nameof(ArbeMappingRule));
            }
        }
    }
}
