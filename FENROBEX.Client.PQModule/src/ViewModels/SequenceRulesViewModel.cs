/*
 * Builds the sequence rules table. Every parameter result in every supplied rule becomes one
 * SequenceRuleParameterViewModel row in Rules, and GetAllHeaders supplies the translated column
 * captions.
 */
using System.Collections.Generic;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class SequenceRulesViewModel : RuleTableBaseViewModel
    {
        public SequenceRulesViewModel(IEnumerable<ComplianceStatisticRuleSummary> rules)
        {
            foreach (var ruleItem in rules)
            {
                foreach (var pair in ruleItem.ParamToStatisticRes)
                {
                    // Each result is cast to SequenceSummary, so the rules passed in are expected
                    // to carry sequence results for each of their parameters.
                    Rules.Add(new SequenceRuleParameterViewModel(pair.Key, pair.Value as SequenceSummary));
                }
            }
        }

        public override string[] GetAllHeaders()
        {
            // These are six captions, each falling back to its English default when no translation
            // exists, in the same order as the row values.
            return new []
                           {
                               TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_ParameterNameCaption", "Parameter name"),
                               TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_SequenceRegulationMinCaption", "Regulation Min [%]"),
                               TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_SequenceRegulationMaxCaption", "Regulation Max [%]"),
                               TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_SequenceRegulationAllowSequenceCrossCaption", "Allow Sequence Cross"),
                               TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_SequenceMaxSequenceCrossCaption", "Max Sequence Cross"),
                               TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_Result", "Result")};
        }
    }
}
