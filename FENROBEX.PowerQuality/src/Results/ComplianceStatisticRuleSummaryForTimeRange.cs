/*
 * Wraps a single map from measured parameters to their statistic summaries. The constructor sets
 * it, and the public setter lets callers replace it later. The class holds nothing else.
 */
namespace FENROBEX.PowerQuality.Results
{
    using System.Collections.Generic;
    using FENROBEX.Data.Measurements;

    /// <summary>
    /// summary of compliance per frame for rule compliance summary
    /// </summary>
    public class ComplianceStatisticRuleSummaryForTimeRange
    {
        #region properties

        public Dictionary<MeasurementParameterBase, StatisticSummary> ParamToStatisticResOnlyForSummary { get; set; } 

        #endregion

        public ComplianceStatisticRuleSummaryForTimeRange(Dictionary<MeasurementParameterBase, StatisticSummary> paramToStatisticResOnlyForSummary)
        {
            ParamToStatisticResOnlyForSummary = paramToStatisticResOnlyForSummary;
        }
    }
}
