/*
 * Builds a rule table from statistic rule summaries, adding one CategorySummaryViewModel row for
 * each parameter-to-result entry of each rule to the inherited Rules collection. GetAllHeaders
 * supplies the three matching column titles: parameter name, measured maximum and result.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.Translator;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Results;
using System.Collections.Generic;

namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <summary>
    /// One row per measured parameter of every statistic rule.
    /// </summary>
    public class CategoryRuleViewModel : RuleTableBaseViewModel
    {
        public CategoryRuleViewModel(IEnumerable<ComplianceStatisticRuleSummary> rules)
        {
            try
            {
                // The caption is translated once here, before any rows are built, with "Measured
                // Max" as the fallback when the key has no translation.
                MeasuredMaxCaption = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_MeasuredMax", "Measured Max");
                foreach (var r in rules)
                {
                    foreach (var kp in r.ParamToStatisticRes)
                    {
                        // Each row also receives its parent rule r. A rule with two parameters
                        // therefore yields two rows that share that rule.
                        Rules.Add(new CategorySummaryViewModel(kp.Key, kp.Value, r));
                    }
                }
            }

            catch
            {

            }
        }


        /// <summary>
        /// The stored caption is reused by GetAllHeaders, so the header keeps the text translated
        /// at construction time.
        /// </summary>
        public string MeasuredMaxCaption
        { get; set; }

        /// <summary>
        /// Header order must match CategorySummaryViewModel.GetRuleValues.
        /// </summary>
        public override string[] GetAllHeaders()
        {

            return new string[] { TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_ParameterNameCaption", "Parameter name"),
                        MeasuredMaxCaption,
                        TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_Result", "Result")
                    };
        }
    }
}
