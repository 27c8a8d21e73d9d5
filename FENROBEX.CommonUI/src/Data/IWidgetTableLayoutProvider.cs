/*
 * Table widget contract for export: the rows as a DataTable, the chosen measurement parameters,
 * and the same time window, name, resolution and comparison settings as the billing widget.
 */
using System.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    public interface IWidgetTableLayoutProvider : IWidgetCommonLayoutProvider
    {
        DataTable GetDataTable();
        List<MeasurementParameterBase> GetSelectedParameters();
        PQZDateTime GetWidgetStartTime();
        PQZDateTime GetWidgetEndTime();
        PQZDateTime GetWidgetCompareStartTime();
        PQZDateTime GetWidgetCompareEndTime();
        string GetWidgetName();
        string GetResolution();
        string GetSubResolution();
        string GetCompareResolution();
        PQZTimeSpan GetCompareOffset();
    }
}
