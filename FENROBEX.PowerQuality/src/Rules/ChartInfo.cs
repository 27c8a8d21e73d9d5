/*
 * Describes one chart or table of a compliance report. Each of the four constructors fills a
 * different source for the chart's data: parameters taken from the rules, an explicit
 * topology-to-parameter map, a list of event classes, or a static data table. Properties a
 * constructor does not set keep their default null, false or zero. Several have public setters so
 * axis limits, polynomial limits, the harmonic and statistics settings and the second parameter
 * map can be filled in after construction.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Data;

using KnownColor = System.Drawing.KnownColor;
using FENROBEX.PowerQuality.Enums;

using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.PowerQuality.Enums;

using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class ChartInfo : UIElementInfo
    {
        /// <summary>
        /// Set only by the constructor that takes a topology map, and null otherwise.
        /// </summary>
        public Dictionary<TopologyEnum, List<MeasurementParameterBase>> TopologyToParamListAMap
        {
            get;
            private set;
        }

        /// <summary>
        /// No constructor sets this map, so it stays null until assigned through the public setter.
        /// </summary>
        public Dictionary<TopologyEnum, List<MeasurementParameterBase>> TopologyToParamBMap
        {
            get;
            set;
        }

        /// <summary>
        /// Set only by the first constructor, and false for the other three.
        /// </summary>
        public bool IsTakeAllPrmsFromRules
        {
            get;
            private set;
        }

        public List<string> PolynomLimits
        {
            get;
            set;
        }

        public bool IsChartIncludeLimits
        {
            get;
            set;
        }

        public string ChartTitleCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Not set by the static-table constructor, which takes a table header instead.
        /// </summary>
        public string ShortChartTitleCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled only by the first two constructors, and null for the event-class and static-table
        /// charts.
        /// </summary>
        public List<short> RuleIDList
        {
            get;
            private set;
        }

        public List<EventClass> EventClassList
        {
            get;
            set;
        }

        public float AxisYHighLimit
        {
            get;
            set;
        }

        public float AxisYLowLimit
        {
            get;
            set;
        }

        public ChartTypeEnum ChartType
        {
            get;
            set;
        }

        public DataTable StaticDataTable
        {
            get;
            set;
        }

        public HarmonicChartMinMaxEnum HarmonicChartMinMaxType
        {
            get;
            set;
        }

        public StatisticsChartInfo StatisticsChart
        {
            get;
            set;
        }

        public string StaticDataTableHeader
        {
            get;
            set;
        }

        public ChartInfo(ChartTypeEnum chartType, bool isOnlyForReport, bool isTakeAllPrmsFromRules,
            string shortChartTitleCode, string chartTitleCode, List<short> ruleCodeList, bool isChartIncludeLimits)
            : base(isOnlyForReport)
        {
            this.ChartType = chartType;
            this.IsTakeAllPrmsFromRules = isTakeAllPrmsFromRules;
            this.ChartTitleCode = chartTitleCode;
            this.RuleIDList = ruleCodeList;
            this.IsChartIncludeLimits = isChartIncludeLimits;
            this.ShortChartTitleCode = shortChartTitleCode;
        }

        /// <summary>
        /// Like the first constructor, except the parameters come from the map passed in, so
        /// IsTakeAllPrmsFromRules stays false.
        /// </summary>
        public ChartInfo(ChartTypeEnum chartType, bool isOnlyForReport,
            Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamListAMap,
            string shortChartTitleCode, string chartTitleCode, List<short> ruleCodeList, bool isChartIncludeLimits)
            : base(isOnlyForReport)
        {
            this.ChartType = chartType;
            this.TopologyToParamListAMap = topologyToParamListAMap;
            this.ChartTitleCode = chartTitleCode;
            this.RuleIDList = ruleCodeList;
            this.IsChartIncludeLimits = isChartIncludeLimits;
            this.ShortChartTitleCode = shortChartTitleCode;
        }

        public ChartInfo(ChartTypeEnum chartType, bool isOnlyForReport,
            List<EventClass> eventClassList, string shortChartTitleCode, string chartTitleCode)
            : base(isOnlyForReport)
        {
            this.ChartType = chartType;
            this.EventClassList = eventClassList;
            this.ChartTitleCode = chartTitleCode;
            this.ShortChartTitleCode = shortChartTitleCode;
        }

        /// <summary>
        /// Builds a chart from a ready-made data table. It sets no rule IDs, parameters or short
        /// title, and the limits flag stays false.
        /// </summary>
        public ChartInfo(ChartTypeEnum chartType, bool isOnlyForReport,
            string staticDataTableHeader, string chartTitleCode, DataTable staticDataTable)
            : base(isOnlyForReport)
        {
            this.ChartType = chartType;
            this.ChartTitleCode = chartTitleCode;
            this.StaticDataTableHeader = staticDataTableHeader;
            this.StaticDataTable = staticDataTable;
        }
    }
}
