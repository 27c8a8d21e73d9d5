/*
 * Trend chart layout whose only extra data is a trend summary that the parent task builds from the
 * parameters data source.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data;
using System;
using System.Threading.Tasks;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    [Serializable]
    public class TrendChartLayout : ParametersChartLayout
    {
        public TrendChartLayout(ChartDataSourceBase chartDataSource, ExportBasedOnTemplateTask parent) :
            base(chartDataSource, parent)
        { }


        public override async Task<Object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            // Only TrendChartsSummery is answered. The angle and power-factor modes that
            // ChartBaseLayout returns are not available here.
            if (additionalDataType == ExportAdditionalDataType.TrendChartsSummery)
            {
                return _parent.GetTrendChartSummary(ParametersChartDataSource);                
            }

            // Reached only for other requests, which all get null.
            await Task.Delay(0);
            return null;
        }
    }
}
