/*
 * Satisfies IExportData for chart, view, investigation and widget exports, but each entry point
 * ignores its arguments and returns at once, so the class holds no state and its calls need no
 * particular order.
 */
using DevExpress.Xpf.Charts;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Packaging;
using Color = System.Windows.Media.Color;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Implements IExportData with no output. Every method writes nothing to the stream and always
    /// reports Ok, so callers cannot tell from the status that nothing was exported.
    /// </summary>
    public class ExportToPDF : IExportData
    {
        /// <summary>
        /// A null stream or provider causes no error here, because neither one is ever
        /// dereferenced.
        /// </summary>
        public PQZStatus ExportFromChart(Stream stream, IChartLayoutProvider chartLayoutProvider, bool scaleUnits, string templatePath = null)
        {
            return PQZStatus.OK;
        }

        public PQZStatus ExportFromView(Stream stream, IViewLayoutProvider viewLayoutProvider, bool scaleUnits, string templatePath = null, IEnumerable<MeasurementParametersChartDataSource> trendCharts = null)
        {
            // trendCharts defaults to null and is never read, so passing trend charts changes
            // nothing.
            return PQZStatus.OK;
        }

        public PQZStatus ExportFromInvestigation(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, bool scaleUnits, string templatePath = null)
        {
            return PQZStatus.OK;
        }

        /// <summary>
        /// This overload takes the template as an object instead of a path, and it is not inspected
        /// either.
        /// </summary>
        public PQZStatus ExportFromInvestigation(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, object wordTemplate)
        {
            return PQZStatus.OK;
        }

        /// <summary>
        /// Neither the widget lists nor numOfWidgetsOnPage are checked, so null lists or unequal
        /// lengths still return OK.
        /// </summary>
        public PQZStatus ExportFromWidgets(Stream stream, bool scaleUnits, List<IChartLayoutProvider> widgetsLayoutProvider, List<IWidgetBillingLayoutProvider> tableWidgetsLayoutProvider, List<IWidgetTableLayoutProvider> tableLayout, List<IWidgetCommonLayoutProvider> commonLayoutProviderList, List<int> numOfWidgetsOnPage, string templatePath = null)
        {
            return PQZStatus.OK;
        }
    }
}
