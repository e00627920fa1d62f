using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for mapping the 'ARBA' oracle parameter, whose value differs from the TROVIS-VIEW 
    /// representation for K600 models.
    /// </summary>
    internal class ArbaMappingRule : MappingRule
    {
        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            // Single throws unless exactly one ARBA item exists in the record, so the mapping must
            // contain ARBA once.
            RenvirexExportDataRecordItem arbaDateRecordItem = a_exportDataRecord.SourceItems
                 .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "ARBA");

            // The value "FEBA" acts as a reference: the export value is then taken from the FEBA
            // item, which must also exist exactly once.
            if (arbaDateRecordItem.OracleParameterValue == "FEBA")
            {
                RenvirexExportDataRecordItem febaDateRecordItem = a_exportDataRecord.SourceItems
                 .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "FEBA");

                arbaDateRecordItem.SetExportValue(febaDateRecordItem.OracleParameterValue, nameof(ArbaMappingRule));
            }
        }
    }
}
