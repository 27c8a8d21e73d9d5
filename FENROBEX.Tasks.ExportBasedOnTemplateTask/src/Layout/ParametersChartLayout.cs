/*
 * Chart layout for parameter charts that adds a typed view of the data source for derived layouts.
 */
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data;
using System;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    [Serializable]
    public class ParametersChartLayout : ChartBaseLayout
    {
        /// <summary>
        /// Null when the data source is not a MeasurementParametersChartDataSource.
        /// </summary>
        protected MeasurementParametersChartDataSource ParametersChartDataSource
        {
            get { return _chartDataSource as MeasurementParametersChartDataSource; }
        }

        public ParametersChartLayout(ChartDataSourceBase chartDataSource, ExportBasedOnTemplateTask parent) :
            base(chartDataSource, parent)
        {
            
        }
    }
}
