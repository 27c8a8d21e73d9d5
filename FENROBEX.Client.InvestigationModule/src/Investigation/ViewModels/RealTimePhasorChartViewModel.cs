/*
 * Shows live data as a phasor chart, where each parameter's sample is a pair of floats split into
 * an angle series and a second series. UpdateData sends each composite of the response either to
 * an error path, which marks that composite's components' parameters and clears their data, or to
 * UpdateComponent. UpdateComponent validates the component's data, updates the time sync and fills
 * each parameter's series through SetData. The time sync override shrinks the window to the latest
 * time stamp only.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class RealTimePhasorChartViewModel : RealTimeChartViewModelBase
    { 
        public RealTimePhasorChartViewModel(IEventAggregator eventAggregator, ILoggerFacade logger,
            IInvestigationService investigationService, IInvestigationDialogController investigationDialogController,
            ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // The phasor chart offers only its own behaviour and hides the choice of parameter
            // sorting type.
            AvailableBehaviors = new List<Behavior>() { new RealTimePhasorChartBehavior() };
            this.DisplayMeasurementParameterSortingTypes = false;
        }
        private const int RESOLUTION_AUTO_DEFAULT_NUM_OF_POINTS = 15;
        /// <summary>
        /// Composites with a non-OK status are resolved to their server components, and every
        /// parameter of those components gets that status with its data cleared. Components of OK
        /// composites are updated only when the chart has a parameter container for them; others
        /// are ignored.
        /// </summary>
        protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            HashSet<Guid> compIDs;

            foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> composite in data)
            {
                if (composite.Status != FENROBEX.Data.Common.PQZStatus.OK)
                {
                    if (_chartDataSource.TryGetServerComponents(composite.Key, out compIDs))
                    {
                        foreach (Guid compID in compIDs)
                        {
                            ComponentParametersContainer paramsContainer;
                            if (this.ParametersChartDataSource.TryGetParameterContainer(compID, out paramsContainer))
                            {
                                foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.GetParameterDataSourceList())
                                {
                                    paramDataSource.Status = composite.Status;
                                    paramDataSource.Data.Clear();
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (ObjectConfigurationContainer<Guid, IComponentData> compData in composite.Configuration)
                    {
                        ComponentParametersContainer paramsContainer;
                        if (this.ParametersChartDataSource.TryGetParameterContainer(compData.Key, out paramsContainer))
                        {
                            this.UpdateComponent(paramsContainer, compData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When ValidateData fails, the component is left completely untouched, including the time
        /// sync.
        /// </summary>
        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            ComponentMeasurementParametersData measurementData;
            if (!this.ValidateData(seriesContainer, compData, out measurementData))
            {
                return;
            }

            this.UpdateTimeSyncObject(measurementData);

            foreach (MeasurementParameterDataSource paramDataSource in seriesContainer.GetParameterDataSourceList())
            {
                this.SetData(measurementData, paramDataSource);
            }
        }
        /// <summary>
        /// Parameters whose data is not a SeriesData are skipped unchanged. Every other early exit
        /// sets a status and assigns empty data, so an old series never stays on screen after a
        /// failed update.
        /// </summary>
        private void SetData(ComponentMeasurementParametersData measurementData, MeasurementParameterDataSource paramDataSource)
        {
            List<Point> points = new List<Point>();
            List<Point> angelsPoints = new List<Point>();

            SeriesData activeSeries = paramDataSource.Data as SeriesData;

            if (activeSeries == null)
            {
                return; // irrelevant type of data in phasor chart.
            }

            if (measurementData.MeasurementContainer == null)
            {
                paramDataSource.Status = FENROBEX.Data.Common.PQZStatus.ParameterDataEmpty;
                activeSeries.AssignData(null, null, false);
                return;
            }
            MeasurementParameterAndValues measTuple;
            if (!measurementData.MeasurementContainer.TryGetValue(paramDataSource.Parameter, out measTuple))
            {
                paramDataSource.Status = FENROBEX.Data.Common.PQZStatus.ParameterDataEmpty;
                activeSeries.AssignData(null, null, false);
                return;
            }
            if (measTuple.Status != FENROBEX.Data.Common.PQZStatus.OK)
            {
                paramDataSource.Status = measTuple.Status;
                activeSeries.AssignData(null, null, false);
                return;
            }

            List<BaseDataValue<ListValuesContainer<float>>> listVals = measurementData.MeasurementContainer.GetMeasurementValues<ListValuesContainer<float>>(paramDataSource.Parameter);
            List<TelroLor.PQZDateTime> dateTimes = measurementData.DataTimeStamps;

            if (listVals == null || listVals.Count == 0)
            {
                paramDataSource.Status = FENROBEX.Data.Common.PQZStatus.DataNotAvailable;
                activeSeries.AssignData(null, null, false);
                return;
            }

            // Walks the time stamps and indexes the values by the same position, so each stamp
            // needs a matching value entry.
            for (int i = 0; i < dateTimes.Count; i++)
            {
                // Any entry that is missing, does not hold exactly two values, holds an infinite
                // value or is marked Not_Available becomes a NaN gap in both series.
                if (listVals[i] == null || listVals[i].Value.Count != 2 ||
                    float.IsInfinity(listVals[i].Value.ElementAt(0)) || float.IsInfinity(listVals[i].Value.ElementAt(1)) || //we are not ignoring NaN !!! in case there are 3 periods in query, and the user checks 5 periods, we want to see NaNs !
                    listVals[i].Status == DataValueStatus.Not_Available) //part of the data is not available, so we will display gaps, no data
                {
                    points.Add(new Point(float.NaN));
                    angelsPoints.Add(new Point(float.NaN));
                }
                else
                {
                    // Element 1 goes to the points series and element 0 to the angle series; for
                    // example, [30, 230] gives angle 30 and point 230.
                    points.Add(new Point(listVals[i].Value.ElementAt(1)));
                    angelsPoints.Add(new Point(listVals[i].Value.ElementAt(0)));
                }

            }
            paramDataSource.Status = measTuple.Status;

            // Nominal is set only when it is present, non-zero and not NaN; otherwise the series
            // keeps its earlier nominal.
            if (measTuple.MeasurementParameter.Nominal.HasValue)
            {
                if (measTuple.MeasurementParameter.Nominal.Value != 0f)
                {
                    if (!float.IsNaN(measTuple.MeasurementParameter.Nominal.Value))
                    {
                        activeSeries.Nominal = measTuple.MeasurementParameter.Nominal.Value;
                    }
                }
            }

            activeSeries.AssignData(points, angelsPoints, false);
        }
        /// <summary>
        /// Sets start and end to the latest stamp with a zero step, so the view shows a single
        /// instant. The view data source is updated even when there are no stamps, in which case it
        /// gets the previously stored values.
        /// </summary>
        protected override void UpdateTimeSyncObject(ComponentMeasurementParametersData measurementData)
        {
            if (measurementData != null && measurementData.DataTimeStamps != null && measurementData.DataTimeStamps.Count > 0)
            {
                this.TimeSyncObj.IsSyncWithData = true;
                this.TimeSyncObj.StartTimeOfData = measurementData.DataTimeStamps[measurementData.DataTimeStamps.Count - 1];
                this.TimeSyncObj.EndTimeOfData = measurementData.DataTimeStamps[measurementData.DataTimeStamps.Count - 1];
                this.TimeSyncObj.Step = TelroLor.PQZTimeSpan.Zero;
            }

            this.ParentInvestigationView.GetViewDataSource().StartTime = this.TimeSyncObj.StartTimeOfData;
            this.ParentInvestigationView.GetViewDataSource().EndTime = this.TimeSyncObj.EndTimeOfData;
        }
    }
}
