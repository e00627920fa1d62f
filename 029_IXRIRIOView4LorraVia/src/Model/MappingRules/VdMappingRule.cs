using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for mapping the 'VD' oracle parameter, whose value differs from the TROVIS-VIEW 
    /// representation for K600 models.
    /// </summary>
    internal class VdMappingRule : MappingRule
    {
        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            RenvirexExportDataRecordItem vdDateItem = a_exportDataRecord.SourceItems
                 .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "VD");

            // Only the exact text "4 bar" is converted; every other VD value is exported
            // unchanged.
            if (vdDateItem.OracleParameterValue == "4 bar")
            {
                vdDateItem.SetExportValue("4.0", nameof(VdMappingRule));
            }
        }
    }
}
