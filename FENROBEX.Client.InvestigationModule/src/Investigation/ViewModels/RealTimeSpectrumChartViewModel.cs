/*
 * Builds a spectrum chart from real-time measurements: for each parameter it draws one value per
 * spectral line, taken from the newest sample. GetChartData asks the investigation service for a
 * single point per parameter. GetPoints turns one component's data into an ordered list of points,
 * using NaN for any line that has no usable value. CreateWorkspace registers two series for every
 * selected parameter, one Resultant and one Vector. UpdateTimeSyncObject keeps the start time of
 * the view's data source fixed at the first sample it receives, and moves the end time forward
 * with each later sample.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interactivity;
using FENROBEX.CommonUI.Data;
using TelroLor;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.CommonUI.Utils;
using System.Collections.Generic;
using System.Windows;
using FENROBEX.Client.Investigation.Controllers;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using static FENROBEX.CommonUI.Data.ChartDataSourceBase;
using FENROBEX.Client.Investigation.Behaviors.Chart;
using Point = FENROBEX.CommonUI.Data.Point;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class RealTimeSpectrumChartViewModel : RealTimeChartViewModelBase
    {
        #region Const

        /// <summary>
        /// Passed to the service as the wished number of points, so each request asks for one
        /// sample per parameter and the spectrum shows the latest values only.
        /// </summary>
        const int WHISHED_NUMBER_OF_POINTS = 1;

        readonly int MAX_NUM_OF_REAL_TIME_DATA_POINTS = 1000000;

        #endregion


        #region C`tor

        public RealTimeSpectrumChartViewModel(IEventAggregator eventAggregator,
                                         ILoggerFacade logger,
                                         IInvestigationService investigationService,
                                         IInvestigationDialogController investigationDialogController,
                                         ChartDataSourceBase chartDataSource,
                                         InvestigationViewViewModelBase parentInvestigationViewVM) : base(eventAggregator, logger,
                                                                                               investigationService,
                                                                                               investigationDialogController,
                                                                                               chartDataSource, parentInvestigationViewVM)
        {
            // The spectrum behaviour is the only entry in AvailableBehaviors, so any code that
            // loops over the behaviours reaches just this one.
            AvailableBehaviors = new List<Behavior>() { new RealTimeSpectrumChartBehavior() };
        }

        #endregion


        #region Methods

        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            // Uses the base class's current cancellation token source, so the request can be
            // cancelled from the base class.
            return await _investigationService.GetRealTimeChartMeasurementDataAsync(ParametersChartDataSource,
                                                                                    _currentQueryCancellationTokenSource.Token, WHISHED_NUMBER_OF_POINTS);
        }

        /// <summary>
        /// get measurement data point 
        /// </summary>
        /// <param name="measurementData"></param>
        /// <param name="parameter"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        protected override Tuple<PQZStatus, List<Point>> GetPoints(ComponentMeasurementParametersData measurementData, MeasurementParameterBase parameter, QuantityEnum quantity)
        {
            // Works on the result of Clone() with the requested quantity set, so parameter itself
            // is never changed and can be reused for other quantities.
            MeasurementParameterBase gpinUnitParam = parameter.Clone() as MeasurementParameterBase;
            gpinUnitParam.Quantity = quantity;
            // In Gpin power factor mode the parameter may be moved to another group before it is
            // split, so the lookups below use the regrouped codes.
            if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Gpin)
            {
                gpinUnitParam = FENROBEX.Data.Measurements.Utils.PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(gpinUnitParam);
            }



            // Each entry of this split list adds exactly one point below, either a value or NaN,
            // so the list order sets the x position of every point.
            List<MeasurementParameterBase> splittedParams = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(gpinUnitParam.BuidCodeFromParameter());
            List<Point> points = new List<Point>();

            // With no timestamps there is nothing to plot: the points list is returned empty, with
            // the first stored measurement's status if the container has one, otherwise
            // MeasurementDataNotAvailable.
            if (measurementData.DataTimeStamps.Count == 0)
            {
                if (measurementData.MeasurementContainer.Count > 0)
                    return new Tuple<PQZStatus, List<Point>>(measurementData.MeasurementContainer.GetAllMeasurementsParameterAndValues().First().Status, points);
                else
                    return new Tuple<PQZStatus, List<Point>>(PQZStatus.MeasurementDataNotAvailable, points);
            }

            // Leading NaN points keep the first split parameter at its harmonic index; for
            // example, MinimumHarmonicNum 2 adds two NaN points, so the first real value sits at
            // index 2.
            if (gpinUnitParam.MinimumHarmonicNum != null && gpinUnitParam.MinimumHarmonicNum > 0)
            {
                for (int i = 0; i < gpinUnitParam.MinimumHarmonicNum; i++)
                    points.Add(new Point(Single.NaN));
            }

            foreach (MeasurementParameterBase splittedParam in splittedParams)
            {
                MeasurementParameterAndValues actParamAndValues;
                // A split parameter missing from the container still takes a NaN slot, so later
                // values do not shift left.
                if (!measurementData.MeasurementContainer.TryGetValue(splittedParam, out actParamAndValues))
                {
                    points.Add(new Point(Single.NaN));
                    continue;
                }

                // A parameter whose status is not OK is drawn as a gap rather than dropping the
                // whole spectrum.
                if (actParamAndValues.Status != PQZStatus.OK)
                {
                    points.Add(new Point(Single.NaN));
                    continue;
                }

                List<BaseDataValue<Single>> actValues = measurementData.MeasurementContainer.GetMeasurementValues<Single>(splittedParam);
                List<PQZDateTime> actDataTimeStamps = measurementData.DataTimeStamps;

                // Only the first value is used, which matches the single point asked for in
                // GetChartData.
                if (actValues == null || actValues.Count == 0)
                {
                    points.Add(new Point(Single.NaN));
                    continue;
                }
                // Null, infinite and ForNowUnused values become NaN, so they show as gaps and do
                // not stretch the axis.
                if (actValues[0] == null || Single.IsInfinity(((FENROBEXValue<Single>)actValues[0]).Value) || actValues[0].Status == DataValueStatus.ForNowUnused)
                {
                    points.Add(new Point(Single.NaN));
                    continue;
                }
                else
                {
                    points.Add(new Point(((FENROBEXValue<Single>)actValues[0]).Value));
                }
            }

            // The status is OK even when some points are NaN, because single-line failures are
            // already shown as gaps.
            return new Tuple<PQZStatus, List<Point>>(PQZStatus.OK, points);
        }

        /// <summary>
        /// Rebuilds the series from scratch: the workspace is cleared first, so calling this again
        /// does not duplicate series.
        /// </summary>
        protected override void CreateWorkspace()
        {
            Workspace.Clear();

            // get all components ids
            IEnumerable<Guid> componentIds = _chartDataSource.GetAllComponentsIDs();
            // With no components the workspace stays empty after Clear().
            if (componentIds == null || componentIds.Count() == 0)
                return;

            List<MeasurementParameterDataSource> parameters = new List<MeasurementParameterDataSource>();

            foreach (Guid compId in componentIds)
            {
                ComponentParametersContainer seriesContainer;
                // Components with no parameter container in ParametersChartDataSource are skipped;
                // channel, network feeder and custom parameters are collected in that order.
                if (ParametersChartDataSource.TryGetParameterContainer(compId, out seriesContainer))
                {
                    var actChannelParams = seriesContainer.ChannelsParams.Values;
                    if (actChannelParams != null)
                        parameters.AddRange(actChannelParams);

                    var actNetworkFeederParams = seriesContainer.NetworkFeedersParams.Values;
                    if (actNetworkFeederParams != null)
                        parameters.AddRange(actNetworkFeederParams);

                    var actCustomChannelParams = seriesContainer.CustomParams.Values;
                    if (actCustomChannelParams != null)
                        parameters.AddRange(actCustomChannelParams);
                }
            }

            // Each parameter gives two series, so 3 parameters add 6 series: the Resultant and
            // Vector clones of each.
            foreach (MeasurementParameterDataSource parameter in parameters)
            {
                MeasurementParameterDataSource newMeasurementParameterResultantDataSource = parameter.Clone(QuantityType.Resultant);
                MeasurementParameterDataSource newMeasurementParameterHarmonicsDataSource = parameter.Clone(QuantityType.Vector);

                AddParameterSeriesDataSource(newMeasurementParameterResultantDataSource);
                AddParameterSeriesDataSource(newMeasurementParameterHarmonicsDataSource);
            }
        }



        protected override void UpdateTimeSyncObject(ComponentMeasurementParametersData measurementData)
        {
            // Acts only on a single valid timestamp, the shape GetChartData asks for; an empty
            // list, several timestamps or MinValue leave the view's times unchanged.
            if (measurementData.DataTimeStamps != null && measurementData.DataTimeStamps.Count == 1 && measurementData.DataTimeStamps[0] > PQZDateTime.MinValue)
            {
                // StartTime is set only while it is still MinValue, so it stays at the first
                // sample while EndTime follows each newer sample, both stored in UTC.
                if (ParentInvestigationView.GetViewDataSource().StartTime == PQZDateTime.MinValue)
                    ParentInvestigationView.GetViewDataSource().StartTime = new PQZDateTime(measurementData.DataTimeStamps[0].DateTime.ToUniversalTime());
                ParentInvestigationView.GetViewDataSource().EndTime = new PQZDateTime(measurementData.DataTimeStamps[0].DateTime.ToUniversalTime());
            }
        }

        #endregion
    }
}
