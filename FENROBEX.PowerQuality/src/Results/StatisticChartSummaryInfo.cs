/*
 * Settings for a statistic chart built on ChartSummaryInfo. They cover which measurement
 * parameters to plot (the list MsrPrmsListA and the single MsrPrmB), which rule IDs' limits to
 * draw, Y-axis bounds, a HarmonicChartMinMaxType and a PolynomList.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Enums;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality.Results
{
    public class StatisticChartSummaryInfo : ChartSummaryInfo
    {
        public List<MeasurementParameterBase> MsrPrmsListA { get; set; }
        public MeasurementParameterBase MsrPrmB { get; set; }
        public bool IsIncludeAllRulesLimits { get; set; }
        public List<short> RuleIDList { get; set; }
        public float AxisYHighLimit { get; set; }
        public float AxisYLowLimit { get; set; }
        public HarmonicChartMinMaxEnum HarmonicChartMinMaxType { get; set; }
        public List<string> PolynomList { get; set; }

        /// <summary>
        /// AxisYHighLimit, AxisYLowLimit, HarmonicChartMinMaxType and PolynomList are not set by
        /// either constructor. They keep their defaults until assigned through their setters.
        /// </summary>
        public StatisticChartSummaryInfo(ChartTypeEnum chartType, bool isOnlyForReport, bool isIncludeRulesLimits, List<short> ruleIDList, List<MeasurementParameterBase> msrPrmsListA, MeasurementParameterBase msrPrmB)
            : base(chartType, isOnlyForReport)
        {
            this.MsrPrmsListA = msrPrmsListA;
            this.MsrPrmB = msrPrmB;
            this.RuleIDList = ruleIDList;
            this.IsIncludeAllRulesLimits = isIncludeRulesLimits;
        }

        /// <summary>
        /// This constructor leaves the parameter lists and rule IDs null and the include flag
        /// false, for callers that assign those properties afterwards.
        /// </summary>
        public StatisticChartSummaryInfo(ChartTypeEnum chartType, bool isOnlyForReport)
            : base(chartType, isOnlyForReport)
        {
        }
    }
}
