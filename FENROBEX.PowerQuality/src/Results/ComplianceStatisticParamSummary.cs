/*
 * Summarises a parameter judged by statistic rules, tagged ComplianceParameterEnum.Statistics.
 * Besides the base fields it holds per-rule summaries, a sync-interval-to-time-pair map, chart
 * info, and flags for the summary table and harmonic trends. Its queries look only at the first
 * rule summary: from StatisticRulesSummaryList, or from
 * ComplianceStatisticRuleSummaryForTimeRangeList when the main list is empty. The harmonic check
 * reads the first parameter's harmonic number. The chart and table checks read the presentation
 * settings of the first statistic's high limit, and default to true when there is no rule or no
 * high limit.
 */
namespace FENROBEX.PowerQuality.Results
{
    using System.Collections.Generic;
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Rules;
    using FENROBEX.Data.PowerQuality.Enums;
    using FENROBEX.Data.Measurements;
    using System;
    using System.Linq;
    using TelroLor;

    public class ComplianceStatisticParamSummary : ComplianceBaseParamSummary
    {
        #region properties

        public float DataAvailablePercent { get; private set; }

        public List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList { get; private set; }

        public List<UIElementSummaryInfo> InfoForChartList { get; set; }

        public Dictionary<SyncInterval, Tuple <long, long>> SyncIntervalToComplianceTimeRangeMap { get; private set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public Tuple<long, long> SecondTimeRangeMap { get; set; }

        //used just for compliance summary - There are at most two values for quantity so all the stats results can be minLimit, maxLimit, first_name, second_Name
        // we can have one row for both columns or 2 rows to not be dependent on the existance of statRuleRes
        public List<ComplianceStatisticRuleSummary> ComplianceStatisticRuleSummaryForTimeRangeList { get; set; }

        public bool IsShowSummaryTable  { get; private set; }

        /// <summary>
        /// Neither trend flag is set by the constructor, so both start false until assigned.
        /// </summary>
        public bool IsShowTrendForDailyFailedHarmonic { get; set; }
        public bool IsShowTrendForFailedHarmonicInAllComplianceTimeRnage { get; set; }
        #endregion

        /// <summary>
        /// Sets everything except SecondTimeRangeMap, the time-range rule list and the two trend
        /// flags, which callers assign afterwards.
        /// </summary>
        public ComplianceStatisticParamSummary(
            Dictionary<SyncInterval, Tuple<long, long>> syncIntervalToComplianceTimeRangeMap,
            ComplianceResultEnum complianceResultType,
            float dataAvailablePercent,
            string paramCode,
            string paramDisplayName,
            bool isObservationPeriodExist,
            PQZTimeSpan observationPeriod,
            List<UIElementSummaryInfo> chartInfoList,
            List<ComplianceStatisticRuleSummary> statisticRulesSummaryList,
            bool isShowSummaryTable,
            ShowingResultSummaryConditionEnum showingResultCondition)
            : base(complianceResultType, paramCode, paramDisplayName, isObservationPeriodExist, observationPeriod, showingResultCondition, ComplianceParameterEnum.Statistics)
        {
            DataAvailablePercent = dataAvailablePercent;
            InfoForChartList = chartInfoList;
            StatisticRulesSummaryList = statisticRulesSummaryList;
            SyncIntervalToComplianceTimeRangeMap = syncIntervalToComplianceTimeRangeMap;
            IsShowSummaryTable = isShowSummaryTable;

        }

        /// <summary>
        /// Answers from the first rule only, so in a mix of harmonic and non-harmonic rules the
        /// first one decides. With both lists empty, or the fallback list null, the result is
        /// false.
        /// </summary>
        public bool IsCompliancePrmOfHarmonicType()
        {
            if (0 < StatisticRulesSummaryList.Count)
            {
                return StatisticRulesSummaryList.First().IsMsrPrmInRuleOfHarmonicType();
            }
            else if ((ComplianceStatisticRuleSummaryForTimeRangeList != null) && (0 < ComplianceStatisticRuleSummaryForTimeRangeList.Count))
            {
                return ComplianceStatisticRuleSummaryForTimeRangeList.First().IsMsrPrmInRuleOfHarmonicType();
            }
            return false;
        }

        /// <summary>
        /// For example, if the first statistic's high limit has RuleLimitTypeForChart OnlyChart or
        /// ChartAndTable, the result is true. Any other value gives false.
        /// </summary>
        public bool IsCompliancePrmHaveChart()
        {
            List<ComplianceStatisticRuleSummary> statisticRulesSummaryList = StatisticRulesSummaryList;

            // A null or empty main list switches to the time-range list. If that list is also null
            // or empty, the method ends with true.
            if ((statisticRulesSummaryList == null) || (statisticRulesSummaryList.Count == 0))
            {
                statisticRulesSummaryList = ComplianceStatisticRuleSummaryForTimeRangeList;
            }

            if ((statisticRulesSummaryList != null) && (0 < statisticRulesSummaryList.Count))
            {
                // Only the first statistic of the first rule is read. That rule's map must hold at
                // least one entry, because Values.First() throws on an empty map.
                RuleLimit highLimit  = statisticRulesSummaryList.First().ParamToStatisticRes.Values.First().HighLimit;
                if (highLimit != null)
                {
					RuleLimitForPresentaionEnum ruleLimitType = highLimit.RuleLimitTypeForChart;
					switch (ruleLimitType)
					{
						case RuleLimitForPresentaionEnum.ChartAndTable:
						case RuleLimitForPresentaionEnum.OnlyChart:
							return true;
						default:
							return false;
					}

				}
				else
				{
					// A missing high limit counts as having a chart.
					return true;
				}
            }
            // With no rule summaries in either list, the answer still defaults to true.
            return true;
        }

        /// <summary>
        /// Same lookup as IsCompliancePrmHaveChart, but it reads RuleLimitTypeForPresentation
        /// instead of RuleLimitTypeForChart. Only NoPresentation hides the table; OnlyChart,
        /// ChartAndTable and any other value keep it.
        /// </summary>
        public bool IsCompliancePrmHaveTable()
        {
            List<ComplianceStatisticRuleSummary> statisticRulesSummaryList = StatisticRulesSummaryList;

            if ((statisticRulesSummaryList == null) || (statisticRulesSummaryList.Count == 0))
            {
                statisticRulesSummaryList = ComplianceStatisticRuleSummaryForTimeRangeList;
            }

            if ((statisticRulesSummaryList != null) && (0 < statisticRulesSummaryList.Count))
            {
                // statSummary and the expression on the next line refer to the same first
                // statistic of the first rule.
                StatisticSummary statSummary = statisticRulesSummaryList.First().ParamToStatisticRes.Values.First();
                if (statisticRulesSummaryList.First().ParamToStatisticRes.Values.First().HighLimit != null)
                {
					RuleLimitForPresentaionEnum ruleLimitType = statSummary.HighLimit.RuleLimitTypeForPresentation;
					switch (ruleLimitType)
					{
						case RuleLimitForPresentaionEnum.NoPresentation:
							return false;
						default:
							return true;
					}

				}
				else
				{
					return true;
				}
            }
            return true;
        }
    }


}
