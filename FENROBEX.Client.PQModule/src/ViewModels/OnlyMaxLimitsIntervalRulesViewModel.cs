/*
 * Marks a set of interval compliance rule summaries as showing only maximum limits, passing them
 * unchanged to the interval rules base.
 */
using System.Collections.Generic;
using FENROBEX.PowerQuality.Results;


namespace FENROBEX.Client.PQModule.ViewModels
{
    public class OnlyMaxLimitsIntervalRulesViewModel : IntervalRulesViewModel
    {
        public OnlyMaxLimitsIntervalRulesViewModel(IEnumerable<ComplianceStatisticRuleSummary> rules)
            : base(rules)
        {
        }
    }
}
