/*
 * Export operations that write charts, widgets, views or investigations into a stream the caller
 * supplies and report the outcome as a PQZStatus. Most overloads take a unit-scaling flag and an
 * optional template path. The widget variant takes parallel provider lists and per-page widget
 * counts, and one investigation overload takes a template object instead of a path.
 */
using FENROBEX.Data;
using FENROBEX.Data.Common;
using System.Collections.Generic;
using System.IO;
using System.Windows.Documents;

namespace FENROBEX.CommonUI.Data
{
    public interface IExportData
    {        
        PQZStatus ExportFromChart(Stream stream, IChartLayoutProvider chartLayoutProvider, bool scaleUnits, string templatePath = null);

        PQZStatus ExportFromWidgets(Stream stream, bool scaleUnits, List<IChartLayoutProvider> widgetsLayoutProvider, List<IWidgetBillingLayoutProvider> billingidgetsLayoutProvider, List<IWidgetTableLayoutProvider> tableLayout, List<IWidgetCommonLayoutProvider> commonLayoutProviderList, List<int> numOfWidgetsOnPage, string templatePath = null);

        PQZStatus ExportFromView(Stream stream, IViewLayoutProvider viewLayoutProvider, bool scaleUnits, string templatePath = null, IEnumerable<MeasurementParametersChartDataSource> trendCharts = null);

        PQZStatus ExportFromInvestigation(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, bool scaleUnits, string templatePath = null);

        PQZStatus ExportFromInvestigation(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, object wordTemplate);
    }
}
