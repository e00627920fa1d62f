/*
 * Fills the placeholders of a watch log entry about a parameter's expected values. Expected text
 * comes from the watch item's expected-values string and from the evaluated expression given to
 * the constructor. Actual text comes from ExpectedValueResult of the execution watch parameter.
 * Each placeholder is replaced only when AdditionalMessages has no entry with the same name, and
 * the result goes through the base template.
 */
using System;
using System.Text;
using System.Windows;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
    public class CLogEntryWatchExpectedParameter : CLogEntryParameter
    {
        /// <summary>
        /// Evaluated expression text; it fills both the evaluated-expression and the
        /// expected-values placeholders.
        /// </summary>
        private String m_EvaluatedExpression;
        public CLogEntryWatchExpectedParameter(ELogLevel a_Level,
                                               DateTime a_Timestamp,
                                               CExecutionParameterBase a_Parent,
                                               String a_ExpectedTranslationKey,
                                               String a_ActualTranslationKey,
                                               String a_TitleTranslationKey,
                                               String a_MessageTranslationKey,
                                               EParameterSource? a_Source,
                                               Dictionary<string, string> a_AdditionalMessages,
                                               String a_EvaluatedExpression) :
            base(a_Level, a_Timestamp, a_Parent, a_ExpectedTranslationKey, a_ActualTranslationKey, a_TitleTranslationKey, a_MessageTranslationKey, a_Source, a_AdditionalMessages)
        {
            m_EvaluatedExpression = a_EvaluatedExpression;
        }

        protected override String logTemplate(String translationKeyTemplate, String initialMessage = null)
        {
            StringBuilder lBuilder = makeLogOrInitialMessage(translationKeyTemplate, initialMessage);
            // Both casts throw InvalidCastException if the entry was created for a different kind
            // of item or execution parameter.
            CWatchParameterItem lWatchParameter = (CWatchParameterItem)ParameterItem;
            CExecutionWatchParameter lExecutionWatchParameter = (CExecutionWatchParameter)ExecutionParameter;

            // A null AdditionalMessages means every placeholder is replaced here; a matching key
            // leaves that placeholder unchanged.
            if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedExpression"))
            {
                lBuilder.Replace("{expectedExpression}", lWatchParameter.ExpectedValuesStr);
            }
            if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedEvaluatedExpression"))
            {
                lBuilder.Replace("{expectedEvaluatedExpression}", m_EvaluatedExpression);
            }
            if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("expectedParameterValues"))
            {
                lBuilder.Replace("{expectedParameterValues}", m_EvaluatedExpression);
            }

            if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("actualParameterValues"))
            {
                // The actual values are taken from the execution parameter rather than from a
                // constructor argument, as the active-values entry does.
                lBuilder.Replace("{actualParameterValues}", lExecutionWatchParameter.ExpectedValueResult.ProcessedValue);
            }
            if (AdditionalMessages == null || !AdditionalMessages.ContainsKey("actualParameterValuesRaw"))
            {
                lBuilder.Replace("{actualParameterValuesRaw}", lExecutionWatchParameter.ExpectedValueResult.RawValue);
            }

            // The filled text goes back through the base template as its initial message.
            return base.logTemplate(translationKeyTemplate, lBuilder.ToString()).ToString();
        }
    }
}
