/*
 * Holds the shared setup for the chart builders: one ChartControl, a crosshair hook and a
 * view-model lookup. The constructor subscribes to the chart's CustomDrawCrosshair and routes
 * every draw to the subclass's SetToolTip. CleanUp undoes that subscription, so an old builder
 * must be cleaned up before it is replaced. Otherwise two builders would both react to the same
 * chart.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Data.Common;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.ViewModels;

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    public abstract class ChartBuilderBase
    {
        protected ChartControl _chart;
        /// <summary>
        /// Assigned by subclasses in their constructors to report the kind of data they draw.
        /// </summary>
        public FENROBEX.PowerQuality.Enums.ChartTypeEnum DataSourceType { get; protected set; }

        public ChartBuilderBase(ChartControl chart)
        {
            _chart = chart;
            _chart.CustomDrawCrosshair += OnCustomDrawCrosshair;
        }

        public void OnCustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            SetToolTip(e);
        }

        public abstract void BuildChart(ComplianceParameterDatasource complianceParameterDatasource);

        public virtual void CleanUp()
        {
            _chart.CustomDrawCrosshair -= OnCustomDrawCrosshair;
            // A fresh ToolTipOptions drops any tooltip settings the builder applied to the chart.
            _chart.ToolTipOptions = new ToolTipOptions();
        }


        protected ComplianceRulesChartViewModel ViewModel
        {
            get
            {
                return _chart.DataContext as ComplianceRulesChartViewModel;
            }
        }

        protected abstract void SetToolTip(CustomDrawCrosshairEventArgs e);


    }
}
