/*
 * Extends StatisticSummary for interval rules evaluated against a target. It passes the measured
 * values, counts and ordinary limits to the base with rule type COMP_RULE_INTERVALS_BY_TARGET, and
 * keeps a second pair of by-target limits itself.
 */
namespace FENROBEX.PowerQuality.Results
{
    using FENROBEX.Data.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Rules;

    /// <summary>
    /// summary for interval compliance rule when target is selected
    /// </summary>
    public class IntervalByTargetSummary : StatisticSummary
    {
        #region properties
        public RuleLimit HighLimitByTarget { get; private set; }
        public RuleLimit LowLimitByTarget { get; private set; } 
        #endregion

        /// <summary>
        /// Parameter order differs from the base call. The probability status and values,
        /// nominalOrAvg and the valid counts are moved into the base's positions, so any added
        /// parameter must be placed correctly in both lists.
        /// </summary>
        public IntervalByTargetSummary(ComplianceResultEnum result, float dataAvailablePercent, float nonFlagedDataAvailablePercent, float minVal, float maxVal,
            ComplianceResultEnum probLowHighStatus, float probLowVal, float probHighVal, int numOfIntervalsInFullDataCase, int availableDataIntervalsNum,
            int availableNotFluggedNum,  float nominalOrAvg, int validNum, float validDataPercent, int validNumByTarget, float validDataPercentByTarget,
            RuleLimit lowLimit, RuleLimit highLimit, RuleLimit lowLimitByTarget, RuleLimit highLimitByTarget) :
            base(result, dataAvailablePercent, nonFlagedDataAvailablePercent,  minVal, maxVal, numOfIntervalsInFullDataCase,
           availableDataIntervalsNum, availableNotFluggedNum, validNum, validDataPercent, lowLimit, highLimit, nominalOrAvg, probLowHighStatus, probLowVal, probHighVal,
           StatisticRuleEnum.COMP_RULE_INTERVALS_BY_TARGET, validNumByTarget, validDataPercentByTarget)
        {
            // Only the by-target limits are stored here; the ordinary low and high limits go to
            // the base.
            HighLimitByTarget = highLimitByTarget;
            LowLimitByTarget = lowLimitByTarget;
        }
    }
}
