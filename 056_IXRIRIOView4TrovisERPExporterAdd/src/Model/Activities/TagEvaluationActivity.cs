/*
 * Fits the device tag to the maximum lengths in the mapping file by uppercasing it and, when it is
 * too long, keeping only its last characters. An over-long tag can also fill an empty long-tag
 * item, which is cut to its own limit. Tags are only changed when the mapping has tag evaluation
 * info and the record has a "tagNumber" item with a value. Each item that is cut is marked
 * TagManipulated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;

/// <summary>
/// Activity that performs situation depending evaluation on tag numbers.
/// </summary>
public class TagEvaluationActivity : ExportActivity
{
    /// <summary>
    /// Name of the long tag item and of its length limit in the mapping's TagEvaluationInfo.
    /// </summary>
    internal const string LONG_TAG_COLUMN_NAME = "longTagNumber";

    public TagEvaluationActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
        : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("TagEvaluationActivityName")) { }

    protected override void doWork()
    {
        var tagEvaluationActivityMappingData = DataManagerService.DataRecord.ExportMappingFile.GetActivitySpecificMappingData
            <TagEvaluationActivityMappingData>(DataManagerService.DataRecord.TrovisViewModuleVersion);
        // With no evaluation info in the mapping, the tag keeps its export value and is not even
        // uppercased.
        if (tagEvaluationActivityMappingData.TagEvaluationInfo.Count <= 0)
            return;

        IEnumerable<TrovisERPExporterDataRecordItem> items = DataManagerService.DataRecord.SourceItems;
        TrovisERPExporterDataRecordItem? tagDataRecordItem = items.FirstOrDefault(item => item.ERPPropertyName == "tagNumber");
        if (tagDataRecordItem == null)
            return;

        if (tagDataRecordItem.ERPPropertyValue == null)
            return;

        // The whole comparison and cut work on the uppercased tag.
        var tag = tagDataRecordItem.ERPPropertyValue.ToUpper();

        // The length compared here is the uppercased tag's. For example, with a "tagNumber" limit
        // of 8, "abcdefghij" (10 characters) is cut, while "abcdefgh" goes to the else branch
        // unchanged apart from case.
        if (tag.Length > tagEvaluationActivityMappingData.TagEvaluationInfo["tagNumber"])
        {
            TrovisERPExporterDataRecordItem? longTagDataRecordItem = items.FirstOrDefault(item => item.ERPPropertyName == LONG_TAG_COLUMN_NAME);

            // The long tag is only filled when it maps to a parameter and has no export value yet,
            // so a value already present is never overwritten.
            if (longTagDataRecordItem != null && !string.IsNullOrWhiteSpace(value: longTagDataRecordItem.TrovisViewParameterId) &&
                string.IsNullOrWhiteSpace(value: longTagDataRecordItem.ExportValue))
            {
                // Keeps the last characters up to the long-tag limit. With a limit of 12 a
                // 10-character tag is copied whole, and with a limit of 6 "ABCDEFGHIJ" becomes
                // "EFGHIJ".
                longTagDataRecordItem.SetExportValue(a_exportValue: tag.Substring(tag.Length - Math.Min(val1: tagEvaluationActivityMappingData.TagEvaluationInfo[key: LONG_TAG_COLUMN_NAME], val2: tag.Length)),
                    a_sender: nameof(TagEvaluationActivity));
                longTagDataRecordItem.SetState(a_state: TrovisERPExporterDataRecordItemStates.TagManipulated,
                    a_sender: nameof(TagEvaluationActivity));

                // Still shorter than the full tag means the long tag also lost characters, so it
                // is flagged as too long.
                if (tag.Length > longTagDataRecordItem.ExportValue.Length)
                    longTagDataRecordItem.SetState(a_state: TrovisERPExporterDataRecordItemStates.TagToLongForLongTagError,
                        a_sender: nameof(TagEvaluationActivity));
            }

            // Keeps the trailing characters, so with a limit of 8 "ABCDEFGHIJ" becomes "CDEFGHIJ".
            tag = tag.Substring(startIndex: tag.Length - Math.Min(val1: tagEvaluationActivityMappingData.TagEvaluationInfo[key: "tagNumber"], val2: tag.Length));
            tagDataRecordItem.SetExportValue(a_exportValue: tag,
                a_sender: nameof(TagEvaluationActivity));
            tagDataRecordItem.SetState(a_state: TrovisERPExporterDataRecordItemStates.TagManipulated,
                a_sender: nameof(TagEvaluationActivity));
        }
        else
        {
            // A tag within the limit is still written back, now in upper case, without the
            // TagManipulated state.
            tagDataRecordItem.SetExportValue(a_exportValue: tag,
                a_sender: nameof(TagEvaluationActivity));
        }
    }

    protected override void OnLanguageChanged()
    {
        name = TrovisERPExporterAddOnResources.LanguageManager.getString("TagEvaluationActivityName");
    }
}
