/*
 * Fits the record's tag number to the length limits in the export mapping file. The TAGNO source
 * value is upper-cased. If it is longer than the TAGNO limit, it is cut to that limit and marked
 * as manipulated. In that case an empty LONG_TAGNO item that maps to a device parameter also
 * receives the value, cut to the LONG_TAGNO limit. A tag within the limit is exported upper-cased
 * but not marked. With no limits or no TAGNO item the step changes nothing.
 */
using System.Linq;
using IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class TagEvaluationActivity : ExportActivity
    {
        /// <summary>
        /// These source column ids are matched against OracleParameterId. TAGNO is also read by
        /// StoreDeviceDataActivity.
        /// </summary>
        internal const string TAG_COLUMN_NAME = "TAGNO";
        internal const string LONG_TAG_COLUMN_NAME = "LONG_TAGNO";

        public TagEvaluationActivity(IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("TagEvaluationActivityName"))
        {
        }

        protected override void doWork()
        {
            var z_mappingData = DataManagerService.DataRecord.ExportMappingFile.GetActivitySpecificMappingData<TagEvaluationActivityMappingData>(DataManagerService.DataRecord.TrovisViewModuleVersion);

            if (z_mappingData.TagEvaluationInfo.Count <= 0)
            {
                return;
            }

            var z_dataRecordItems = DataManagerService.DataRecord.SourceItems;
            var z_sourceItemWithTagNo = z_dataRecordItems.FirstOrDefault(a_item => a_item.OracleParameterId == TAG_COLUMN_NAME);

            if (z_sourceItemWithTagNo == null)
            {
                return;
            }

            var z_oracleParameterValueWithTagInformation = z_sourceItemWithTagNo.OracleParameterValue.ToUpper();
            var z_tagColumnEvaluationInformation = z_mappingData.TagEvaluationInfo[TAG_COLUMN_NAME];

            if (z_oracleParameterValueWithTagInformation.Length > z_tagColumnEvaluationInformation)
            {
                var z_sourceItemWithLongTagNo = z_dataRecordItems.FirstOrDefault(a_item => a_item.OracleParameterId == LONG_TAG_COLUMN_NAME);

                // An existing export value on LONG_TAGNO is kept and never overwritten by this
                // step.
                if (z_sourceItemWithLongTagNo != null && !string.IsNullOrWhiteSpace(z_sourceItemWithLongTagNo.TrovisViewParameterId) && string.IsNullOrWhiteSpace(z_sourceItemWithLongTagNo.ExportValue))
                {
                    // For example, with limits of 10 and 20 and the tag "ab-123456789012" (15
                    // characters), LONG_TAGNO gets the whole "AB-123456789012", because Take stops
                    // at the end of the string, and TAGNO gets "AB-1234567".
                    var z_tagValue = new string(z_oracleParameterValueWithTagInformation.Take(z_mappingData.TagEvaluationInfo[LONG_TAG_COLUMN_NAME]).ToArray());
                    z_sourceItemWithLongTagNo.SetExportValue(z_tagValue, nameof(TagEvaluationActivity));
                    z_sourceItemWithLongTagNo.SetState(RenvirexExportDataRecordItemStates.TagManipulated, nameof(TagEvaluationActivity));
                }

                var z_evaluatedTagValue = new string(z_oracleParameterValueWithTagInformation.Take(z_mappingData.TagEvaluationInfo[TAG_COLUMN_NAME]).ToArray());
                z_sourceItemWithTagNo.SetExportValue(z_evaluatedTagValue, nameof(TagEvaluationActivity));
                z_sourceItemWithTagNo.SetState(RenvirexExportDataRecordItemStates.TagManipulated, nameof(TagEvaluationActivity));
            }
            else
            {
                z_sourceItemWithTagNo.SetExportValue(z_oracleParameterValueWithTagInformation, nameof(TagEvaluationActivity));
            }
        }

        protected override void OnLanguageChanged()
        {
            name = LorraViaResources.LanguageManager.getString("TagEvaluationActivityName");
        }
    }
}
