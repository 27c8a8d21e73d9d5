/*
 * Drives a real-time trend chart that adds incoming samples to each series over time and keeps the
 * visible time window in step with the data. UpdateComponent reads one component's measurements
 * and fills each series according to its quantity type: Resultant (with the fundamental as a
 * second list), Vector or Floating. A series is cleared when new data arrives at least a minute
 * after its last point. Once the series are filled, the same call works out the time step, start
 * and end of the data and writes them to TimeSyncObj and to the parent view. The zoom and
 * time-range switches are forwarded to each RealTimeTrendChartBehavior in AvailableBehaviors.
 */
using FENROBEX.Data.Common;
using System.Linq;
using System;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.CommonUI.Enums;
using System.Windows.Interactivity;
using FENROBEX.Client.InvestigationModule.Behaviors;
using TelroLor;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using System.Collections.Generic;
using System.Windows;
using FENROBEX.Client.Investigation.Controllers;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Data.Measurements.Enums;
using static FENROBEX.CommonUI.Data.ChartDataSourceBase;
using Point = FENROBEX.CommonUI.Data.Point;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class RealTimeTrendChartViewModel : RealTimeChartViewModelBase
    {
        /// <summary>
        /// Upper bound passed to AssignData for every trend series in UpdateComponent.
        /// </summary>
        readonly int MAX_NUM_OF_REAL_TIME_DATA_POINTS = 1000000;

        /// <summary>
        /// Null when the parent view model is not a RealTimeInvestigationViewViewModel, because the
        /// constructor uses an as-cast.
        /// </summary>
        RealTimeInvestigationViewViewModel _parentRealTimeInvestigationViewVM;

        #region C`tor

        public RealTimeTrendChartViewModel(IEventAggregator eventAggregator,
                                           ILoggerFacade logger,
                                           IInvestigationService investigationService,
                                           IInvestigationDialogController investigationDialogController,
                                           ChartDataSourceBase chartDataSource,
                                           InvestigationViewViewModelBase parentInvestigationViewVM) : base(eventAggregator, logger,
                                                                                                            investigationService,
                                                                                                            investigationDialogController,
                                                                                                            chartDataSource, parentInvestigationViewVM)
        {
            AvailableBehaviors = new List<Behavior>() { new RealTimeTrendChartBehavior() };
            _parentRealTimeInvestigationViewVM = parentInvestigationViewVM as RealTimeInvestigationViewViewModel;
        }
        #endregion


        /// <summary>
        /// Returns without any change when ValidateData rejects the data, so the series keep their
        /// earlier points.
        /// </summary>
        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            Tuple<PQZStatus, List<Point>> actPointsResultant, actPointsHarmonics;

            int WISHED_NUM_OF_POINTS_ON_TREND_WITH_ZOOM = MAX_NUM_OF_REAL_TIME_DATA_POINTS;

            ComponentMeasurementParametersData measurementData;
            if (!ValidateData(seriesContainer, compData, out measurementData))
                return;

            SeriesData seriesDataPF;
            SeriesData AllHarmonicsData = null;
            foreach (MeasurementParameterDataSource actParameterSource in seriesContainer.GetParameterDataSourceList())
            {
                seriesDataPF = actParameterSource.Data as SeriesData;
                if (seriesDataPF == null)
                    continue;

                // Holds the last series processed in the loop; the time window below is measured
                // on this series' points.
                AllHarmonicsData = seriesDataPF;

                switch (actParameterSource.Quantity)
                {
                    case QuantityType.Resultant:
                        // Resultant series read two lists, the resultant and the fundamental, and
                        // then fill each other in when only one of them is OK.
                        actPointsResultant = GetPoints(measurementData, actParameterSource.Parameter, QuantityEnum.Resultant);
                        actPointsHarmonics = GetPoints(measurementData, actParameterSource.Parameter, QuantityEnum.Fundamental);

                        if (actPointsResultant.Item1 == PQZStatus.OK)
                        {
                            for (int i = 0; i < actPointsResultant.Item2.Count; i++)
                            {
                                
                                
                            }
                        }
                        var actPointsResultantSamples = actPointsResultant.Item2;
                        var actPointsHarmonicsSamples = actPointsHarmonics.Item2;
                        actParameterSource.Status = PQZStatus.OK;
                        // If only the resultant is OK, it is used for the second list as well. If
                        // only the fundamental is OK, it replaces the resultant samples. If both
                        // fail, the series takes the fundamental's status.
                        if (actPointsResultant.Item1 == PQZStatus.OK && actPointsHarmonics.Item1 != PQZStatus.OK)
                            actPointsHarmonicsSamples = actPointsResultant.Item2;

                        if (actPointsResultant.Item1 != PQZStatus.OK && actPointsHarmonics.Item1 == PQZStatus.OK)
                        {
                            actPointsResultantSamples = actPointsHarmonics.Item2;
                            
                        }
                        else if (actPointsResultant.Item1 != PQZStatus.OK && actPointsHarmonics.Item1 != PQZStatus.OK)
                            actParameterSource.Status = actPointsHarmonics.Item1;
                        else
                            actParameterSource.Status = PQZStatus.OK;

                        //the below code is executed before the new data is arriving we want to clear the previous data
                        if (seriesDataPF.Points != null && seriesDataPF.Points.Count > 0 && seriesDataPF.MaxPoints != null && seriesDataPF.MaxPoints.Count > 0)
                        {
                            // An empty sample list gives MinValue, and a last point with no
                            // timestamp gives MaxValue. The series is cleared only when the
                            // Minutes of the gap between the first new sample and the last stored
                            // point is at least 1.
                            var dataTimestampResult = actPointsResultantSamples != null && actPointsResultantSamples.Count > 0 
                                ? actPointsResultantSamples.First().UtcTimeStamp ?? PQZDateTime.MinValue : PQZDateTime.MinValue;
                            var lastPointTimestamp = seriesDataPF.Points.Last().UtcTimeStamp ?? PQZDateTime.MaxValue;
                            if (actPointsResultantSamples != null && (dataTimestampResult - lastPointTimestamp).Minutes >= 1)
                            {
                                seriesDataPF.Points.Clear();
                                seriesDataPF.MaxPoints.Clear();
                            }
                        }

                        // The true argument and the 1,000,000 cap are passed on to AssignData for
                        // every quantity type.
                        seriesDataPF.AssignData(actPointsResultantSamples, actPointsHarmonicsSamples, true, WISHED_NUM_OF_POINTS_ON_TREND_WITH_ZOOM);
                        seriesDataPF.Nominal = GetNominal(measurementData, actParameterSource.Parameter, QuantityEnum.Resultant);
                        break;
                    case QuantityType.Vector:
                        actPointsResultant = GetPoints(measurementData, actParameterSource.Parameter, QuantityEnum.Vector);

                        actParameterSource.Status = actPointsResultant.Item1;
                        var actPointsResulantSamples = actPointsResultant.Item2;

                        // Vector series clear only Points on a gap, since AssignData gets no
                        // second list for them.
                        if (seriesDataPF.Points != null && seriesDataPF.Points.Count > 0)
                        {
                            var dataTimestampResult = actPointsResulantSamples != null && actPointsResulantSamples.Count > 0
                                ? actPointsResulantSamples.First().UtcTimeStamp ?? PQZDateTime.MinValue : PQZDateTime.MinValue;
                            var lastPointTimestamp = seriesDataPF.Points.Last().UtcTimeStamp ?? PQZDateTime.MaxValue;
                            if (actPointsResulantSamples != null && (dataTimestampResult - lastPointTimestamp).Minutes >= 1)
                            {
                                seriesDataPF.Points.Clear();
                            }
                        }

                        seriesDataPF.AssignData(actPointsResulantSamples, null, true, WISHED_NUM_OF_POINTS_ON_TREND_WITH_ZOOM);
                        seriesDataPF.Nominal = GetNominal(measurementData, actParameterSource.Parameter, QuantityEnum.Vector);
                        break;
                    // Floating series have no gap check: new points are always passed on as they
                    // are.
                    case QuantityType.Floating:
                        actPointsResultant = GetPoints(measurementData, actParameterSource.Parameter, QuantityEnum.Floating);

                        actParameterSource.Status = actPointsResultant.Item1;
                        var actPoints = actPointsResultant.Item2;

                        seriesDataPF.AssignData(actPoints, null, true, WISHED_NUM_OF_POINTS_ON_TREND_WITH_ZOOM);
                        seriesDataPF.Nominal = GetNominal(measurementData, actParameterSource.Parameter, QuantityEnum.Floating);
                        break;
                    default:
                        break;
                }
            }

            // Several timestamps in one update give a real spacing, so the step is measured from
            // the data and not assumed.
            if (measurementData.DataTimeStamps != null && measurementData.DataTimeStamps.Count > 1)
            {
                TimeSyncObj.IsSyncWithData = true;

                // This one is the time of the last data point
                TimeSyncObj.EndTimeOfData = measurementData.DataTimeStamps[measurementData.DataTimeStamps.Count - 1];

                // This first-pair step is replaced by the smallest spacing found in the loop
                // below.
                TimeSyncObj.Step = measurementData.DataTimeStamps[1] - measurementData.DataTimeStamps[0];
                int WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);

                long step = Int64.MaxValue;
                for (int i = 1; i < measurementData.DataTimeStamps.Count; i++)
                {
                    // The step is the smallest difference in ticks between consecutive timestamps;
                    // for example, ticks 0, 100 and 150 give a step of 50.
                    step = Math.Min(step, measurementData.DataTimeStamps[i].TicksTelroLor - measurementData.DataTimeStamps[i - 1].TicksTelroLor);
                }
                TimeSyncObj.Step = new PQZTimeSpan(step);

                if (AllHarmonicsData != null && AllHarmonicsData.Points != null)
                {
                    // With more points than the screen can show, the window starts at point Count
                    // minus wished: 1500 points with 1000 wished start at index 500.
                    if (WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN < AllHarmonicsData.Points.Count)
                    {
                        // Set the new start time
                        TimeSyncObj.StartTimeOfData = AllHarmonicsData.Points[AllHarmonicsData.Points.Count - WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN].UtcTimeStamp.Value;
                    }
                    else // This else for smart order when the number of points is small
                    {
                        // With too few points, the start is moved back from the first point by the
                        // missing count times the step: 200 points, 1000 wished and a step of 100
                        // ticks give 80,000 ticks before the first point.
                        var missingPoints = WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN - AllHarmonicsData.Points.Count;
                        var actTime = AllHarmonicsData.Points.First().UtcTimeStamp.Value;
                        var newTime = actTime.AddPQZDateTimeTicks(-1 * TimeSyncObj.Step.TicksTelroLor * missingPoints);
                        TimeSyncObj.StartTimeOfData = newTime;
                    }
                }
                else
                {
                    // With no series points, the window ends at the last timestamp and reaches
                    // back by the wished number of steps.
                    TimeSyncObj.StartTimeOfData = TimeSyncObj.EndTimeOfData.AddPQZDateTimeTicks(-TimeSyncObj.Step.TicksTelroLor * WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN);
                }

                // Here we are filling the start of Realtime data point only in case the previous start of realtime was not fill
                if (!ParentInvestigationView.ViewDisplaySettings.StartOfRealTimeData.HasValue)
                {
                    // StartOfRealTimeData is written only the first time, so it keeps the earliest
                    // start seen by this view.
                    ParentInvestigationView.ViewDisplaySettings.StartOfRealTimeData = TimeSyncObj.StartTimeOfData;
                }

                // Called after TimeSyncObj has been updated, so the parent reads the new values.
                ParentInvestigationView.SetStartAndEndTimeAccordingToData();
            }
            else if (measurementData.DataTimeStamps != null && measurementData.DataTimeStamps.Count == 1)
            {
                TimeSyncObj.IsSyncWithData = true;
                TimeSyncObj.EndTimeOfData = measurementData.DataTimeStamps[measurementData.DataTimeStamps.Count - 1];

                var actStep = TimeSyncObj.Step;
                // With a single timestamp the spacing cannot be measured, so the earlier step is
                // kept; if it is still MinValue or MaxValue, 100 ms is used instead.
                if (TimeSyncObj.Step == PQZTimeSpan.MinValue || TimeSyncObj.Step == PQZTimeSpan.MaxValue)
                    TimeSyncObj.Step = PQZTimeSpan.FromMilliseconds(100);

                int WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);
                if (AllHarmonicsData != null && AllHarmonicsData.Points != null)
                {
                    if (WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN < AllHarmonicsData.Points.Count)
                    {
                        // Set the new start time
                        TimeSyncObj.StartTimeOfData = AllHarmonicsData.Points[AllHarmonicsData.Points.Count - WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN].UtcTimeStamp.Value;
                    }
                    else // This else for smart order when the number of points is small
                    {
                        var missingPoints = WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN - AllHarmonicsData.Points.Count;
                        var actTime = AllHarmonicsData.Points.First().UtcTimeStamp.Value;
                        var newTime = actTime.AddPQZDateTimeTicks(-1 * TimeSyncObj.Step.TicksTelroLor * missingPoints);
                        TimeSyncObj.StartTimeOfData = newTime;
                    }
                }
                else
                {
                    TimeSyncObj.StartTimeOfData = TimeSyncObj.EndTimeOfData.AddPQZDateTimeTicks(-TimeSyncObj.Step.TicksTelroLor * WHISHED_NUM_OF_POINTS_TO_ZOOM_N_BE_SHOWN);
                }

                // Unlike the branch with several timestamps, this one never sets
                // StartOfRealTimeData.
                ParentInvestigationView.SetStartAndEndTimeAccordingToData();
            }

            if (measurementData.DataTimeStamps != null && measurementData.DataTimeStamps.Count >= 1)
            {
                // For one or more timestamps, the view's data source takes the same window that
                // was just stored in TimeSyncObj.
                this.ParentInvestigationView.GetViewDataSource().StartTime = this.TimeSyncObj.StartTimeOfData;
                this.ParentInvestigationView.GetViewDataSource().EndTime = this.TimeSyncObj.EndTimeOfData;
            }
        }

        public virtual RealTimeInvestigationViewViewModel ParentRTInvestigationView
        {
            // Returns the field set in the constructor, which is null when the parent is of
            // another type.
            get { return _parentRealTimeInvestigationViewVM; }
        }

        public void EnableDisableZoom(bool enable)
        {
            // Only RealTimeTrendChartBehavior entries get the switch; other behaviours are
            // skipped.
            foreach (Behavior actBehavior in AvailableBehaviors)
            {
                RealTimeTrendChartBehavior seriesBehaviuor = actBehavior as RealTimeTrendChartBehavior;
                if (seriesBehaviuor != null)
                {
                    seriesBehaviuor.EnableDisableChartNavigationZoom(enable);
                }
            }
        }

        public void EnableDisableTimeRanges(bool enable)
        {
            // Forwards the flag to each RealTimeTrendChartBehavior in AvailableBehaviors, in the
            // same way as EnableDisableZoom.
            foreach (Behavior actBehavior in AvailableBehaviors)
            {
                RealTimeTrendChartBehavior seriesBehaviuor = actBehavior as RealTimeTrendChartBehavior;
                if (seriesBehaviuor != null)
                {
                    seriesBehaviuor.EnableDisableTimeRanges(enable);
                }
            }
        }
    }
}
