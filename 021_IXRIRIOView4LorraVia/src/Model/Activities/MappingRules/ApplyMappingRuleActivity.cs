using IXRIRIO.View4.LorraVia.Model.MappingRules;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities.MappingRules
{
    /// <summary>
    /// Generic step that applies one mapping rule type to the current data record. The step's name
    /// comes from the localized format, filled with the given rule name. Any exception is recorded
    /// as an activity error holding only the exception's message.
    /// </summary>
    public class ApplyMappingRuleActivity<MappingRuleType> : ExportActivity
        where MappingRuleType : MappingRule, new()
    {
        public ApplyMappingRuleActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, string a_mappingRuleName)
    : base(a_dataManagerService, a_trovisViewModuleService, string.Format(LorraViaResources.LanguageManager.getString("ApplyMappingRuleActivityName"), a_mappingRuleName))
        { }

        protected override void doWork()
        {
            try
            {
                // The new() constraint allows a fresh rule for every run, so no rule state carries
                // over between runs.
                MappingRuleType mappingRule = new MappingRuleType();
                mappingRule.ApplyRuleForDataRecord(DataManagerService.DataRecord);
            }
            catch (Exception ex)
            {
                setError(ex.Message);
            }
        }
    }
}
