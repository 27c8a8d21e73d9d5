/*
 * Chart widget contract that adds resolution settings and the time offset used for comparison.
 */
using FENROBEX.Data;
using FENROBEX.Data.Tasks.ExportDataTask;
using TelroLor;

namespace FENROBEX.CommonUI.Data
{
    public interface IWidgetLayoutProvider : IChartLayoutProvider, IWidgetCommonLayoutProvider, IImageProvider
    {
        string GetResolution();
        string GetSubResolution();
        string GetCompareResolution();
        PQZTimeSpan GetCompareOffset();
    }
}
