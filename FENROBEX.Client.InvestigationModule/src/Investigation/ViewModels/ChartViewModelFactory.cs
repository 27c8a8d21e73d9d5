/*
 * Turns a chart data source into a matching chart view model by switching on the source's chart
 * type. The constructor stores one event aggregator, logger, investigation service, dialog
 * controller and investigation view model. CreateChart then passes these same instances, plus the
 * data source, to every chart view model it builds, so all charts from one factory share them. No
 * chart is cached: each call builds a new object, and a chart type without a case returns null.
 */
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.CommonUI.Data;

using FENROBEX.CommonUI.Enums;

using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Controllers;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// 图表工厂，用于创建不同类型的图表
    /// </summary>
    public class ChartViewModelFactory
    {
        /// <summary>
        /// The aggregator and logger are never used here; they are only handed on unchanged to each
        /// chart view model built in CreateChart.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// The service and dialog controller are also passed through to each chart, in the same
        /// argument order for every chart type.
        /// </summary>
        private readonly IInvestigationService _investigationService;
        private readonly IInvestigationDialogController _investigationDialogController;

        /// <summary>
        /// 调查视图的VM
        /// </summary>
        private readonly InvestigationViewViewModelBase _investigationViewVM;

        /// <summary>
        /// 图表工厂构造函数
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="logger"></param>
        /// <param name="investigationService"></param>
        /// <param name="investigationDialogController"></param>
        /// <param name="investigationViewVM"></param>
        public ChartViewModelFactory(IEventAggregator eventAggregator,
            ILoggerFacade logger,
            IInvestigationService investigationService,
            IInvestigationDialogController investigationDialogController,
            InvestigationViewViewModelBase investigationViewVM
            )
        {
            _eventAggregator = eventAggregator;
            _logger = logger;

            _investigationService = investigationService;
            _investigationDialogController = investigationDialogController;

            // The constructor does no null checks, so a null argument is stored as is and reaches
            // every chart created later.
            _investigationViewVM = investigationViewVM;
        }

        /// <summary>
        /// 创建图表类型
        /// </summary>
        /// <param name="chartDataSource"></param>
        /// <returns></returns>
        public ChartViewModelBase CreateChart(ChartDataSourceBase chartDataSource)
        {
            // This starts as null so that a chart type with no matching case falls through the
            // default branch and the caller receives null rather than an exception.
            ChartViewModelBase chartViewModelBase = null;
            // If chartDataSource is null, reading ChartType throws a NullReferenceException before
            // any chart is built. The switch covers seventeen display types, each mapped to
            // exactly one view model class.
            switch (chartDataSource.ChartType)
            {
                case ChartDisplayType.Trend:
                    // Every case calls its constructor with the same six arguments in the same
                    // order. For example, a source whose ChartType is Trend yields a new
                    // TrendChartViewModel holding that source and this factory's shared
                    // collaborators.
                    chartViewModelBase = new TrendChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.Spectrum:
                    chartViewModelBase = new SpectrumChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.Grid:
                    chartViewModelBase = new GridChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.ScatterParameters:
                    chartViewModelBase = new ScatterParametersChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.ScatterEvents:
                    chartViewModelBase = new ScatterEventsChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.Events:
                    chartViewModelBase = new EventsChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                // The Uniped display type is built as UnipedeChartViewModel; the two names differ,
                // so a search for one name will not find the other.
                case ChartDisplayType.Uniped:
                    chartViewModelBase = new UnipedeChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.Statistics:
                    chartViewModelBase = new StatisticsChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.Phasor:
                    chartViewModelBase = new PhasorChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.CyclicHistogram:
                    chartViewModelBase = new CyclicHistogramChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.Summary:
                    chartViewModelBase = new SummaryChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.Energy:
                    chartViewModelBase = new EnergyChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                // The four RealTime display types map to their own view model classes, separate
                // from the Trend, Waveform, Phasor and Spectrum classes above.
                case ChartDisplayType.RealTimeTrend:
                    chartViewModelBase = new RealTimeTrendChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.RealTimeWaveform:
                    chartViewModelBase = new RealTimeWaveFormChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.RealTimePhasor:
                    chartViewModelBase = new RealTimePhasorChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                case ChartDisplayType.RealTimeSpectrum:
                    chartViewModelBase = new RealTimeSpectrumChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                // A new display type needs its own case here, or CreateChart returns null for it.
                case ChartDisplayType.IEEE1366:
                    chartViewModelBase = new IEEE1366ChartViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, chartDataSource, _investigationViewVM);
                    break;
                // An unmatched ChartType, including any enum value added later without a case,
                // leaves the result null, so callers must check for null before using it.
                default:
                    break;
            }

            // The returned object is typed as the ChartViewModelBase base class, and callers that
            // need the concrete chart type must cast it.
            return chartViewModelBase;
        }
    }
}
