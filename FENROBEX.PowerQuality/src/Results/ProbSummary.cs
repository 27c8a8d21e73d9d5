/*
 * Statistic summary for the probability rule. It adds no state and passes its arguments on to
 * StatisticSummary with the rule type fixed to COMP_RULE_PROB.
 */
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;

namespace FENROBEX.PowerQuality.Results
{
    public class ProbSummary : StatisticSummary
    {

        /// <summary>
        /// Unlike IntervalSummary, nominalOrAvg comes after validDataPercent here, just before the
        /// two limits.
        /// </summary>
        public ProbSummary(ComplianceResultEnum result, float dataAvailablePercent, float nonFlagedDataAvailablePercent, 
                            float minVal, float maxVal, ComplianceResultEnum probLowHighStatus, float probLowVal, float probHighVal, 
                            int numOfIntervalsInFullDataCase, int availableDataIntervalsNum, int availableNotFluggedNum, 
                            int validNum, float validDataPercent, float nominalOrAvg, RuleLimit lowLimit, RuleLimit highLimit)
            : base(result, dataAvailablePercent, nonFlagedDataAvailablePercent, minVal, maxVal, numOfIntervalsInFullDataCase,
                    availableDataIntervalsNum, availableNotFluggedNum, validNum, validDataPercent, lowLimit, highLimit, 
                    nominalOrAvg, probLowHighStatus, probLowVal, probHighVal, StatisticRuleEnum.COMP_RULE_PROB)
        {
            
        }


    }
}
