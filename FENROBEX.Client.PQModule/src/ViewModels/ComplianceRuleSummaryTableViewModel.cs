/*
 * Builds the rule tables for one compliance parameter. It groups the parameter's statistic rule
 * summaries by rule type and adds at most one table view model per group to the inherited Rules
 * collection. Interval, percentile, max and min groups become per-phase tables, chosen by
 * topology, when an observation period exists. Otherwise they become interval tables, using a
 * max-only variant when every rule in the group has only a max limit. Category and sequence groups
 * map to their own view models, and any other rule type adds nothing.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class ComplianceRuleSummaryTableViewModel : RuleTableBaseViewModel
    {
        public ComplianceRuleSummaryTableViewModel(ComplianceStatisticParamSummary complianceStatisticParamSummary, ComplianceSummary summary)
        {
            // GroupBy keeps keys in the order they first appear in the list, so the tables are
            // added in that order. Every group it yields holds at least one rule.
            foreach (var ruleGroup in complianceStatisticParamSummary.StatisticRulesSummaryList.GroupBy(r => r.StatisticRuleType))
            {
                switch (ruleGroup.Key)
                {
                    case StatisticRuleEnum.Interval:
                    case StatisticRuleEnum.Percentile:
                    case StatisticRuleEnum.MaxValue:
                    case StatisticRuleEnum.MinValue:
                        // With an observation period, the break after the topology switch skips
                        // the interval tables entirely. A topology other than the four listed then
                        // adds nothing for this group.
                        if (complianceStatisticParamSummary.IsObservationPeriodExist)
                        {
                            switch (summary.ComplianceTopology)
                            {
                                case TopologyEnum.WYE:
                                case TopologyEnum.DELTA:
                                    // The group is copied into its own list before it is handed to
                                    // the table.
                                    var multiHarmonicsTable = new MultiHarmonicsTableViewModel(complianceStatisticParamSummary, summary, new List<ComplianceStatisticRuleSummary>(ruleGroup), true, false);
                                    Rules.Add(multiHarmonicsTable);
                                    break;
                                case TopologyEnum.SinglePhase:
                                case TopologyEnum.SinglePhaseLineToLine:
                                    var singlePhaseTable = new SinglePhaseMultiHarmonicTableViewModel(complianceStatisticParamSummary, summary, new List<ComplianceStatisticRuleSummary>(ruleGroup), true, false);
                                    Rules.Add(singlePhaseTable);
                                    break;
                            }
                            break;
                        }

                        // The max-only check is only reached when no observation period exists.
                        if (HasOnlyMaxLimit(ruleGroup))
                        {
                            var onlyMaxLimitsRules = new OnlyMaxLimitsIntervalRulesViewModel(ruleGroup);
                            Rules.Add(onlyMaxLimitsRules);
                        }
                        else
                        {
                            var intervalRules = new IntervalRulesViewModel(ruleGroup);
                            Rules.Add(intervalRules);
                        }
                        break;
                    case StatisticRuleEnum.Category:
                        var categoryRule = new CategoryRuleViewModel(ruleGroup);
                        Rules.Add(categoryRule);
                        break;
                    case StatisticRuleEnum.Sequence:
                        var sequenceRules = new SequenceRulesViewModel(ruleGroup);
                        Rules.Add(sequenceRules);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns false at the first rule that does not report a max-only limit, and true only
        /// when every rule in the group does.
        /// </summary>
        private bool HasOnlyMaxLimit(IGrouping<StatisticRuleEnum, ComplianceStatisticRuleSummary> group)
        {
            foreach (ComplianceStatisticRuleSummary rule in group)
            {
                if (!rule.HasOnlyMaxLimit())
                    return false;
            }
            return true;
        }
    }
}
