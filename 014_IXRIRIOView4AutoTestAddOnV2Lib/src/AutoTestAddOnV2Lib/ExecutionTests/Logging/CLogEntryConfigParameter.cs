/*
 * Log entry for a configuration parameter check that fills in expected and actual value
 * placeholders before the base template handling runs. logTemplate first gets either the
 * translated template or the given initial text from makeLogOrInitialMessage. It then casts the
 * parameter item and execution parameter to their configuration types, so other types throw
 * InvalidCastException. The raw expected value is converted to its processed form through the tree
 * node found by treeId in the current database tree table. After the four placeholders are
 * replaced, the text is passed back to the base logTemplate as its initial message.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using System;
using System.Collections.Generic;
using System.Text;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
  public class CLogEntryConfigParameter : CLogEntryParameter
  {
    /// <summary>
    /// Passes every argument straight to the base constructor, which handles the translation keys
    /// and additional messages.
    /// </summary>
    public CLogEntryConfigParameter(ELogLevel a_Level,
                                 DateTime a_Timestamp,
                                 CExecutionParameterBase a_Parent,
                                 string? a_ExpectedTranslationKey,
                                 string? a_ActualTranslationKey,
                                 string? a_TitleTranslationKey,
                                 string? a_MessageTranslationKey,
                                 EParameterSource? a_Source = default,
                                 Dictionary<string, string?>? a_AdditionalMessages = default) : base(a_Level,
                                                                                                  a_Timestamp,
                                                                                                  a_Parent,
                                                                                                  a_ExpectedTranslationKey,
                                                                                                  a_ActualTranslationKey,
                                                                                                  a_TitleTranslationKey,
                                                                                                  a_MessageTranslationKey,
                                                                                                  a_Source,
                                                                                                  a_AdditionalMessages)
    { }

    protected override string logTemplate(string translationKeyTemplate, string? initialMessage = default)
    {
      StringBuilder log = makeLogOrInitialMessage(translationKeyTemplate, initialMessage);

      CConfigurationParameterItem conparamItem = (CConfigurationParameterItem)ParameterItem;
      CExecutionConfigureParameter conparamExecParam = (CExecutionConfigureParameter)ExecutionParameter;

      // If the database, current tree table or node for the treeId is missing, the chain yields
      // null.
      var treeParam = CSingletonData.Instance.Database?.currentTreeTable?.nodeDictionary.GetValueOrDefault(ParameterItem.treeId)?.treeItemParameter;

      // With no tree node, the placeholder shows the literal "TID NOT FOUND" instead of a
      // processed value.
      log.Replace("{expectedParameterValues}", treeParam?.getProcessedFromRaw(conparamItem.rawValue).Value ?? "TID NOT FOUND");
      // Raw placeholders get the stored strings verbatim, e.g. {actualParameterValuesRaw} becomes
      // ReadValueResult.RawValue unchanged.
      log.Replace("{expectedParameterValuesRaw}", conparamItem.rawValue);
      log.Replace("{actualParameterValues}", conparamExecParam.ReadValueResult.ProcessedValue);
      log.Replace("{actualParameterValuesRaw}", conparamExecParam.ReadValueResult.RawValue);

      // Placeholders are replaced before this call, so the base only sees text that already holds
      // the configuration values.
      return base.logTemplate(translationKeyTemplate, log.ToString()).ToString();
    }
  }
}
