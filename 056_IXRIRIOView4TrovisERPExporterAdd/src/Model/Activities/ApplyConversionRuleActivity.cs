/*
 * Wraps a conversion rule type as an export step. Each run creates a fresh rule through its
 * parameterless constructor and applies it to the data manager's current data record. The step's
 * display name is a localized pattern filled with the given rule name, and it is rebuilt when the
 * language changes.
 */
using System;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.ConversionRules;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class ApplyConversionRuleActivity<ConversionRuleType> : ExportActivity where ConversionRuleType : ConversionRule, new()
    {
        string m_mappingRuleName;


        public ApplyConversionRuleActivity(IDataManagerService a_dataManagerService,
                                           ITrovisViewModuleService a_trovisViewModuleService,
                                           string a_mappingRuleName) : base(a_dataManagerService, a_trovisViewModuleService, string.Format(TrovisERPExporterAddOnResources.LanguageManager.getString("ApplyMappingRuleActivityName"), a_mappingRuleName))
        {
            m_mappingRuleName = a_mappingRuleName;
        }



        protected override void doWork()
        {
            try
            {
                // A new rule instance is made on every run, so no instance state carries over from
                // an earlier run.
                var conversionRule = new ConversionRuleType();

                conversionRule.ApplyRuleForDataRecord(DataManagerService.DataRecord);
            }
            catch (Exception e)
            {
                // Any exception from the rule becomes the activity's error, using only its
                // message, and it is not rethrown.
                this.setError(e.Message);
            }
        }


        protected override void OnLanguageChanged()
        {
            this.name = string.Format(TrovisERPExporterAddOnResources.LanguageManager.getString("ApplyMappingRuleActivityName"), m_mappingRuleName);
        }
    }
}
