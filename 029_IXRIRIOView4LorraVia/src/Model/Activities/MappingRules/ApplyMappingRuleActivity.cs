/*
 * Runs one mapping rule as an export step. Each run creates a fresh instance of the rule type
 * through its parameterless constructor and applies it to the data manager's current record. Any
 * exception becomes the activity's error, which carries only the exception message. The display
 * name is built from a localized template and the rule name, both at construction and again on
 * every language change.
 */
using System;
using IXRIRIO.View4.LorraVia.Model.MappingRules;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities.MappingRules
{
    public class ApplyMappingRuleActivity<MappingRuleType> : ExportActivity where MappingRuleType : MappingRule, new()
    {
        private string m_mappingRuleName;

        public ApplyMappingRuleActivity(IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService,
            string a_mappingRuleName)
            : base(a_dataManagerService, a_trovisViewModuleService, string.Format(LorraViaResources.LanguageManager.getString("ApplyMappingRuleActivityName"), a_mappingRuleName))
        {
            // Kept so that OnLanguageChanged can rebuild the localized name with the same rule
            // name.
            m_mappingRuleName = a_mappingRuleName;
        }

        protected override void doWork()
        {
            try
            {
                var z_mappingRule = new MappingRuleType();
                z_mappingRule.ApplyRuleForDataRecord(DataManagerService.DataRecord);
            }
            catch (Exception e)
            {
                setError(e.Message);
            }
        }

        protected override void OnLanguageChanged()
        {
            name = string.Format(LorraViaResources.LanguageManager.getString("ApplyMappingRuleActivityName"), m_mappingRuleName);
        }
    }
}
