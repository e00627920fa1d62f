using System;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for mapping the 'BS' oracle parameter, whose value differs from the TROVIS-VIEW 
    /// representation for K600 models.
    /// </summary>
    internal class BsMappingRule : MappingRule
    {
        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            RenvirexExportDataRecordItem bsDateItem = a_exportDataRecord.SourceItems
                 .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "BS");

            // An empty or whitespace BS value is exported as "0" and no further processing is
            // done.
            if (string.IsNullOrWhiteSpace(bsDateItem.OracleParameterValue))
            {
                bsDateItem.SetExportValue("0", nameof(BsMappingRule));
                return;
            }

            if (bsDateItem.OracleParameterValue.Contains("="))
            {
                // Only the text left of the first '=' is exported, trimmed; "PN 40 = x" exports
                // "PN 40".
                string[] bsSplittedName = bsDateItem.OracleParameterValue.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                bsDateItem.SetExportValue(bsSplittedName[0].Trim(), nameof(BsMappingRule));
            }

        }
    }
}
