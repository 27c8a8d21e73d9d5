/*
 * Export-side layout for one chart: when constructed, it picks a concrete BaseChart subclass from
 * the data source's chart type, then renders that chart into a caller's stream on request and
 * answers extra-data queries with display modes from the parent task. Render failures are not
 * passed to the caller. Instead they mark the parent task as having failed reports and are written
 * to the Windows event log, with Trace as a fallback if logging itself fails. Derived layouts
 * override GetAdditionalData and ChartDisplayName for their own chart kinds.
 */
using DevExpress.XtraReports.UI;
using System;
using System.Threading.Tasks;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using FENROBEX.Translator;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums;
using System.IO;
using System.Drawing.Imaging;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    [Serializable]
    public class ChartBaseLayout : IChartLayoutProvider, FENROBEX.Data.IImageProvider, IWidgetCommonLayoutProvider
    {
        private const string EVENT_LOG_SOURCE = "Application";
        protected ChartDataSourceBase _chartDataSource;
        protected BaseChart _chart;
        protected ExportBasedOnTemplateTask _parent;


        /// <summary>
        /// The chart is built here, so the parent must already hold its TaskConfigurations.
        /// CreateXtraReportChartByType is virtual and runs before any derived constructor body.
        /// </summary>
        public ChartBaseLayout(ChartDataSourceBase chartDataSource, ExportBasedOnTemplateTask parent)
        {
            _chartDataSource = chartDataSource;
            _parent = parent;
            CreateXtraReportChartByType(chartDataSource.ChartType);
        }

        #region IChartLayoutProvider implementation

        /// <summary>
        /// imageNumber is not used here. When no chart was created for the chart type, nothing is
        /// written and no error is raised.
        /// </summary>
        public virtual void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {            
            try
            {
                if (_chart != null)
                {
                    _chart.RenderChartToImage(stream, width, height);                    
                }
               
            }
            catch (Exception e)
            {
                // Writing to the event log can itself throw, for example when the source cannot be
                // used. The inner catch keeps the export going by sending just the message to
                // Trace.
                try
                {
                    _parent.HasFailuresOnSomeReports = true;
                    System.Diagnostics.EventLog.WriteEntry(EVENT_LOG_SOURCE, e.ToString(), System.Diagnostics.EventLogEntryType.Error, 4444);
                }
                catch (Exception innerException)
                {
                    System.Diagnostics.Trace.WriteLine(innerException.Message);
                }
            }
        }

        public ChartDisplayMode ChartDisplayMode
        {
            get { return _chartDataSource.ChartDisplaySettings.DisplayMode; }
        }

        public ChartDataSourceBase ChartDataSource
        {
            get { return _chartDataSource; }
        }

        public virtual String ChartDisplayName
        {
            get { return _chartDataSource.DisplayName; } 
        }

        /// <summary>
        /// Task.Delay(0) only makes the method asynchronous. The modes come from the parent task's
        /// BasedOnTemplateData rather than from the chart's configuration, and any other request
        /// gives null.
        /// </summary>
        public virtual async Task<Object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            await Task.Delay(0);
            if (additionalDataType == ExportAdditionalDataType.AngleMode)
            {
                return _parent.BasedOnTemplateData.AngelMode;
            }
            else if (additionalDataType == ExportAdditionalDataType.PowerFactorMode)
            {
                return _parent.BasedOnTemplateData.PowerFactorDisplayMode;
            }

            return null;
        }


        #endregion

        /// <summary>
        /// The four energy types share EnergyChart, and Parameters and HarmonicsSummary share
        /// ParametersChart. Any other type leaves _chart null. Each chart constructor also sets the
        /// data source's DisplayName.
        /// </summary>
        protected virtual void CreateXtraReportChartByType(ChartDisplayType chartType)
        {
            switch (chartType)
            {
                case ChartDisplayType.Trend:
                    _chart = new TrendChart(_chartDataSource, _parent.TaskConfigurations);
                    break;

                case ChartDisplayType.Spectrum:
                    _chart = new SpectrumChart(_chartDataSource, _parent.TaskConfigurations);
                    break;
                case ChartDisplayType.Phasor:
                    _chart = new PhasorChart(_chartDataSource, _parent.TaskConfigurations);
                    break;
                case ChartDisplayType.EnergyBarChart:
                case ChartDisplayType.EnergyOverlaidLines:
                case ChartDisplayType.EnergyPerProfileBarChart:
                case ChartDisplayType.EnergyPerProfileOverlaidLines:
                    _chart = new EnergyChart(_chartDataSource, _parent.TaskConfigurations);
                    break;
                case ChartDisplayType.UniformUnipedeEvents:
                    _chart = new ScatterParametersChart(_chartDataSource, _parent.TaskConfigurations);
                    break;
                case ChartDisplayType.ScatterPlotTypeEvent:
                    _chart = new ScatterEventsChart(_chartDataSource, _parent.TaskConfigurations);
                    break;
                case ChartDisplayType.Statistics:
                    _chart = new StatisticsChart(_chartDataSource, _parent.TaskConfigurations);
                    break;
                case ChartDisplayType.Parameters:
                case ChartDisplayType.HarmonicsSummary:
                    _chart = new ParametersChart(_chartDataSource, _parent.TaskConfigurations);
                    break;
                default:
                    break;
            }
        }
    }
}
