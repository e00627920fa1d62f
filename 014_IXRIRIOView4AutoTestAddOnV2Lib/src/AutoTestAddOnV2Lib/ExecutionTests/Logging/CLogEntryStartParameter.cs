/*
 * Fills the placeholders of a start-parameter log message. The expected value is the item's stored
 * raw value, shown both raw and converted to its processed form through the parameter found by
 * tree ID in the current database tree. The actual values come from the execution parameter's read
 * result. The filled text is then handed to the base class as the initial message for its own
 * template processing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
    public class CLogEntryStartParameter : CLogEntryParameter
    {
        public CLogEntryStartParameter(ELogLevel a_Level,
                                       DateTime a_Timestamp,
                                       CExecutionParameterBase a_Parent,
                                       String a_ExpectedTranslationKey,
                                       String a_ActualTranslationKey,
                                       String a_TitleTranslationKey,
                                       String a_MessageTranslationKey,
                                       EParameterSource? a_Source = null,
                                       Dictionary<string, string> a_AdditionalMessages = null) :
            base(a_Level, a_Timestamp, a_Parent, a_ExpectedTranslationKey, a_ActualTranslationKey, a_TitleTranslationKey, a_MessageTranslationKey, a_Source, a_AdditionalMessages)
        {
        }

        protected override String logTemplate(String translationKeyTemplate, String initialMessage = null)
        {
            // Starts from the template or from the given initial message, as built by
            // makeLogOrInitialMessage.
            StringBuilder lBuilder = makeLogOrInitialMessage(translationKeyTemplate, initialMessage);

            // Both casts throw InvalidCastException if the entry was created for a different kind
            // of item or execution parameter.
            CStartParameterItem lStartParameter = (CStartParameterItem)ParameterItem;
            CExecutionStartParameter lExecParameter = (CExecutionStartParameter)ExecutionParameter;

            // A missing database, a missing tree table or no node for the tree ID each yield null
            // through the ?. chain and GetValueOrDefault.
            IBaseParameter laBaseParameter = CSingletonData.Instance.Database?.currentTreeTable?.nodeDictionary.GetValueOrDefault(ParameterItem.treeId)?.treeItemParameter;

            TConvertInResult? lProcessedValue = laBaseParameter?.getProcessedFromRaw(lStartParameter.rawValue);
            // When the parameter was not found, the literal "TID NOT FOUND" is inserted in place
            // of a processed value.
            lBuilder.Replace("{expectedParameterValues}", lProcessedValue.HasValue ? (string)lProcessedValue.Value : "TID NOT FOUND");
            lBuilder.Replace("{expectedParameterValuesRaw}", lStartParameter.rawValue);

            // Unlike the watch entries, these placeholders are replaced whatever
            // AdditionalMessages contains.
            lBuilder.Replace("{actualParameterValues}", lExecParameter.ReadValueResult.ProcessedValue);
            lBuilder.Replace("{actualParameterValuesRaw}", lExecParameter.ReadValueResult.RawValue);
            return base.logTemplate(translationKeyTemplate, lBuilder.ToString()).ToString();
        }
    }
}
