using System;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for exporting the value of left expression of value containg an equal sign '='
    /// For example: 'TROVIS-VIEW Value   = ValueToBeExported'.
    /// </summary>
    internal class UseLeftExpressionWhenDetectingEqualTokenMappingRule : MappingRule
    {
        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            // This applies to every item in the record, so it can overwrite export values that
            // other rules set earlier.
            foreach (RenvirexExportDataRecordItem item in a_exportDataRecord.SourceItems)
            {
                if (item.OracleParameterValue != null && item.OracleParameterValue.Contains("="))
                {
                    var splittedValue = item.OracleParameterValue.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    // The trimmed left part is looked up as a key in the item's value mapping;
                    // "Open = 1" looks up "Open".
                    string valueMapping = item.GetMappedTrovisViewValue(splittedValue[0].Trim());
                    item.SetExportValue(valueMapping, nameof(UseLeftExpressionWhenDetectingEqualTokenMappingRule));
                }
            }
        }
    }
}
