/*
 * Contract a billing widget meets so it can be exported: main and comparison time windows, name,
 * resolution strings, comparison offset and chart type.
 */
using FENROBEX.Data;
using FENROBEX.Data.Tasks.ExportDataTask;
using TelroLor;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Data
{
    public interface IWidgetBillingLayoutProvider : IWidgetCommonLayoutProvider, IImageProvider
    {
        PQZDateTime GetWidgetStartTime();
        PQZDateTime GetWidgetEndTime();
        PQZDateTime GetWidgetCompareStartTime();
        PQZDateTime GetWidgetCompareEndTime();
        string GetWidgetName();
        string GetResolution();
        string GetSubResolution();
        string GetCompareResolution();
        PQZTimeSpan GetCompareOffset();
        ChartDisplayType GetChartType();
    }
}
