/*
 * Statistic summary for the intervals rule. It adds no state of its own. It only passes every
 * argument on to StatisticSummary, rearranged to that constructor's order, and fixes the rule type
 * to COMP_RULE_INTERVALS.
 */
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;

namespace FENROBEX.PowerQuality.Results
{
    public class IntervalSummary : StatisticSummary
    {

        /// <summary>
        /// nominalOrAvg sits after the interval counts here but after the limits in the base call.
        /// Positional callers must use this class's order, not the base class's.
        /// </summary>
        public IntervalSummary(ComplianceResultEnum result, float dataAvailablePercent, float nonFlagedDataAvailablePercent, 
                                float minVal, float maxVal, 
                                ComplianceResultEnum probLowHighStatus, float probLowVal, float probHighVal, 
                                int numOfIntervalsInFullDataCase, int availableDataIntervalsNum, 
                                int availableNotFluggedNum, float nominalOrAvg, 
                                int validNum, float validDataPercent,
                                RuleLimit lowLimit, RuleLimit highLimit)
            : base(result, dataAvailablePercent, nonFlagedDataAvailablePercent, minVal, maxVal, 
                    numOfIntervalsInFullDataCase, availableDataIntervalsNum, availableNotFluggedNum, 
                    validNum, validDataPercent, lowLimit, highLimit, nominalOrAvg, probLowHighStatus, 
                    probLowVal, probHighVal, StatisticRuleEnum.COMP_RULE_INTERVALS)
        {

        }
    }
}
