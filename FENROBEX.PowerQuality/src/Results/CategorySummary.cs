/*
 * Builds a StatisticSummary for category rules. It forwards the caller's result, availability
 * percents, min/max and interval counts to the base, and fills every other base argument with a
 * constant: 100, 100, two nulls, 0, a Pass status, zeros, and the rule type COMP_RULE_CATEGORY.
 */
namespace FENROBEX.PowerQuality.Results
{
    using FENROBEX.Data.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Rules;

    /// <summary>
    /// summary for category data (used before we decide to use Events summary)
    /// </summary>
    public class CategorySummary : StatisticSummary
    {
        /// <summary>
        /// The eight caller values keep their order in the base call. The two nulls sit where
        /// IntervalByTargetSummary passes its low and high limits.
        /// </summary>
        public CategorySummary(ComplianceResultEnum resultStatus, float dataAvailablePercent, float nonFlagedDataAvailablePercent, float minVal, float maxVal, int numOfIntervalsInFullDataCase,
            int availableDataIntervalsNum, int availableNotFluggedNum) :
            base(resultStatus, dataAvailablePercent, nonFlagedDataAvailablePercent, minVal, maxVal, numOfIntervalsInFullDataCase,
            availableDataIntervalsNum, availableNotFluggedNum, 100, 100, null, null, 0,
               ComplianceResultEnum.Pass, 0, 0, StatisticRuleEnum.COMP_RULE_CATEGORY, 0, 0)
        {

        }
    }
}
