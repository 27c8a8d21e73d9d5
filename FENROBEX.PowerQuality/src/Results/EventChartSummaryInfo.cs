/*
 * Chart description for event charts. It adds a settable list of event classes to the chart type
 * and report-only flag kept by ChartSummaryInfo.
 */
using FENROBEX.PowerQuality.Enums;
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.PowerQuality.Results
{
    public class EventChartSummaryInfo : ChartSummaryInfo
    {
        public List<EventClass> EventClassForChartList { get; set; }

        public EventChartSummaryInfo(ChartTypeEnum chartType, bool isOnlyForReport)
            : base(chartType, isOnlyForReport)
        {

        }
    }
}
