/*
 * Fills the placeholders of a watch log entry about a parameter's active values. Expected text
 * comes from the watch item's active-values string and from the evaluated expression given to the
 * constructor. Actual text comes from the RParameterValueResult that is also given to the
 * constructor. Each placeholder is replaced only when AdditionalMessages has no entry with the
 * same name; otherwise it is left unchanged for the base class. For the ActiveValuesOutside title,
 * the expected values are wrapped as a negation.
 */
using System;
using System.Text;
using System.Windows;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
    public class CLogEntryWatchActiveParameter : CLogEntryParameter
    {
        /// <summary>
        /// Actual value captured when the entry was created; it fills the actual-value
        /// placeholders.
        /// </summary>
        RParameterValueResult m_ActualValue;
        /// <summary>
        /// Evaluated expression text; it fills both the evaluated-expression and the
        /// expected-values placeholders.
        /// </summary>
        private String m_EvaluatedExpression;

        public CLogEntryWatchActiveParameter(ELogLevel a_Level,
                                             DateTime a_Timestamp,
                                             CExecutionParameterBase a_Parent,
                                             String a_ExpectedTranslationKey,
                                             String a_ActualTranslationKey,
                                             String a_TitleTranslationKey,
                                             String a_MessageTranslationKey,
                                             RParameterValueResult a_ActualValue,
                                             EParameterSource? a_Source,
                                             Dictionary<string, string> a_AdditionalMessages,
                                             String a_EvaluatedExpression) :
            base(a_Level, a_Timestamp, a_Parent, a_ExpectedTranslationKey, a_ActualTranslationKey, a_TitleTranslationKey, a_MessageTranslationKey, a_Source, a_AdditionalMessages)
        {
            m_ActualValue = a_ActualValue;
            m_EvaluatedExpression = a_EvaluatedExpression;
        }

        protected override String logTemplate(String translationKeyTemplate, String initialMessage = null)
        {
            StringBuilder lBuilder = makeLogOrInitialMessage(translationKeyTemplate, initialMessage);
            // The cast throws InvalidCastException if the entry was not created for a watch item.
            CWatchParameterItem lWatchParameter = (CWatchParameterItem)ParameterItem;

            // The title key is compared with the enum member's name as a string. Example: for
            // ActiveValuesStr "1..5" the expected expression becomes "not [1..5]".
            if (m_TitleTranslationKey == ELogLanguageKeys.LogTitle_Info_ActiveValuesOutside.ToString())
            {
                // A null AdditionalMessages means every placeholder is replaced here.
                if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedExpression"))
                {
                    lBuilder.Replace("{expectedExpression}", "not [" + lWatchParameter.ActiveValuesStr + "]");
                }
                if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedEvaluatedExpression"))
                {
                    lBuilder.Replace("{expectedEvaluatedExpression}", "not [" + m_EvaluatedExpression + "]");
                }
                if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedParameterValues"))
                {
                    lBuilder.Replace("{expectedParameterValues}", "not [" + m_EvaluatedExpression + "]");
                }
            }
            else
            {
                // Any other title inserts the expected values without wrapping.
                if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedExpression"))
                {
                    lBuilder.Replace("{expectedExpression}", lWatchParameter.ActiveValuesStr);
                }
                if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedEvaluatedExpression"))
                {
                    lBuilder.Replace("{expectedEvaluatedExpression}", m_EvaluatedExpression);
                }
                if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedParameterValues"))
                {
                    lBuilder.Replace("{expectedParameterValues}", m_EvaluatedExpression);
                }
            }

            // The actual values are filled the same way for every title.
            if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("actualParameterValues"))
            {
                lBuilder.Replace("{actualParameterValues}", m_ActualValue.ProcessedValue);
            }
            if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("actualParameterValuesRaw"))
            {
                lBuilder.Replace("{actualParameterValuesRaw}", m_ActualValue.RawValue);
            }

            // The filled text goes back through the base template as its initial message.
            return base.logTemplate(translationKeyTemplate, lBuilder.ToString()).ToString();
        }

    }
}
