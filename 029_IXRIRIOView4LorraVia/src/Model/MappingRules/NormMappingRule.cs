/*
 * Picks which of the CV and KVS flow values a data record exports, based on its NORM item: values
 * containing DIN or IG keep KVS and set the KVS unit to 0, values containing ANSI or JIS keep CV
 * and set the unit to 1. Any other NORM value leaves all four items unchanged.
 */
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for mapping the 'NORM' oracle parameter, whose value is always empty 
    /// in the RENVIREX dump.
    /// </summary>
    internal class NormMappingRule: MappingRule
    {
        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            // Single throws unless exactly one source item carries each of these ids, so records
            // lacking CV, KVS, KVS_UNIT or NORM cannot pass this rule.
            RenvirexExportDataRecordItem cvRecordItem = a_exportDataRecord.SourceItems
                                        .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "CV");
            RenvirexExportDataRecordItem kvsRecordItem = a_exportDataRecord.SourceItems
                                        .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "KVS");
            RenvirexExportDataRecordItem kvsUnitRecordItem = a_exportDataRecord.SourceItems
                                        .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "KVS_UNIT");
            RenvirexExportDataRecordItem normRecordItem = a_exportDataRecord.SourceItems
                                         .Single((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == "NORM");

            //Set FEATURE_EXPORTED flag to NotExportable
            if (normRecordItem.OracleParameterValue.Contains("DIN") || normRecordItem.OracleParameterValue.Contains("IG"))
            {
                // DIN and IG are tested first, so a value such as 'DIN/ANSI' takes this branch and
                // CV is dropped.
                cvRecordItem.SetState(RenvirexExportDataRecordItemStates.NotExportable,nameof(NormMappingRule));
                kvsUnitRecordItem.SetExportValue("0", nameof(NormMappingRule));
            }
            else if (normRecordItem.OracleParameterValue.Contains("ANSI") || normRecordItem.OracleParameterValue.Contains("JIS"))
            {
                kvsRecordItem.SetState(RenvirexExportDataRecordItemStates.NotExportable, nameof(NormMappingRule));
                kvsUnitRecordItem.SetExportValue("1", nameof(NormMappingRule));
            }
        }
    }
}
