/*
 * Drives a chart that shows live measurement data. GetInvestigationViewChartData runs one query
 * through GetChartData and the investigation service, handles suppressed, empty and failed
 * responses, and passes the data to UpdateData. It then rebuilds the workspace, builds the tree on
 * the first pass only, and sets the overall status from each parameter's status.
 * UpdateTimeSyncObject turns the received time stamps into a start, end and step, which it shares
 * with the parent view. Changing parameters, resetting and cleaning up all stop the live session
 * first, which clears the recorded real-time start so the next data sets it again.
 */
using DevExpress.Mvvm;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class RealTimeChartViewModelBase : ParametersChartViewModel, IRealTimeBehaviour
    {
        /// <summary>
        /// One-shot flag, set from outside. While it is set and the last response did not fail, a
        /// bad parameter shows the "getting chart data" message instead of an error, and the flag
        /// is then cleared.
        /// </summary>
        private bool _isDataJustRequested = false;
        public bool IsDataJustRequested { get { return _isDataJustRequested; } set { _isDataJustRequested = value; } }
        /// <summary>
        /// Makes GetInvestigationViewChartData call CreateTree only on its first pass. ResetChart
        /// calls CreateTree directly and does not check this flag.
        /// </summary>
        private bool _isTreeAlreadyRebuild = false;
        /// <summary>
        /// True when the first configuration of the last response had a non-OK status. It stops
        /// UpdateStatusAndStatusMessage from replacing that error with the loading message.
        /// </summary>
        private bool _isPreviousStatusFail = false;
        /// <summary>
        /// The instance TimeSyncObj returns, so every override of UpdateTimeSyncObject writes to
        /// this one object.
        /// </summary>
        private TimeSyncObject _syncObject;

        public RealTimeChartViewModelBase(IEventAggregator eventAggregator, ILoggerFacade logger,
            IInvestigationService investigationService, IInvestigationDialogController investigationDialogController,
            ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            _syncObject = new TimeSyncObject();
        }

        /// <summary>
        /// Clears StartOfRealTimeData after stopping, so the next UpdateTimeSyncObject that
        /// receives time stamps records a new real-time start.
        /// </summary>
        public virtual void StopRealTimeSession()
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            this._investigationService.StopRealTimeSession(this.ParametersChartDataSource, cts.Token);
            this.ParentInvestigationView.ViewDisplaySettings.StartOfRealTimeData = null;
        }
        /// <summary>
        /// Resolution is only recomputed on request, from the parent's selected resolution. The
        /// workspace and tree are always rebuilt, and listeners are told that both the title and
        /// the parameters changed.
        /// </summary>
        public virtual void ResetChart(bool clearParamsData, bool updateParamsResolution)
        {
            if (updateParamsResolution)
            {
                SyncInterval realTimeResolution = CommonInvestigationUtils.CalculateRealTimeResolution(ParentInvestigationView.SelectedResolution.Value);
                this.ParametersChartDataSource.SetResolution(realTimeResolution);
            }

            CreateWorkspace();
            CreateTree();

            if (clearParamsData)
            {
                // Runs after CreateWorkspace, so it clears the data of the rebuilt workspace's
                // parameter sources.
                foreach (MeasurementParameterDataSource paramDataSource in Workspace)
                {
                    paramDataSource.Data.Clear();
                }
            }

            RaisePropertyChanged("DisplayName");

            ChartOptionsEventArgs eventArgs = new ChartOptionsEventArgs();
            eventArgs.IsChartTitleUpdated = true;
            eventArgs.IsChartParametersUpdated = true;
            RaiseChartOptionsUpdatedEvent(eventArgs);
        }

        /// <summary>
        /// The method is async void, so any exception from the awaited query is handled by the
        /// outer catch, which sets Fail and raises the update event rather than passing the error
        /// on. Parent and behaviour notifications are raised before the query starts.
        /// </summary>
        public async override void GetInvestigationViewChartData(bool notifyParentViewQueryStarted, bool notifyChartBehaviorQueryStarted)
        {
            try
            {
                LoadingDataMessage = string.Empty;
                StatusMessage = string.Empty;
                Status = ChartDataStatus.Loading;

                if (notifyParentViewQueryStarted)
                {
                    this.RaiseNotifyParentViewQueryStartedEvent();

                    // Sequence-component and triggered-cycle charts leave the parent's time sync
                    // alone. Every other chart type invalidates it when a new query starts.
                    if (this.ChartType != ChartDisplayType.RealTimeSequenceComponentsChart && this.ChartType != ChartDisplayType.TriggeredCycleChart)
                    {
                        //Invalidates any syncronization in progress since user called a new Query (get data)
                        _parentInvestigationViewVM.InvalidateTimeSyncObject();
                    }
                }

                if (notifyChartBehaviorQueryStarted)
                {
                    this.RaiseNotifyChartBehaviorQueryStartedEvent();
                }

                // A new source is created for each query, and it must exist before GetChartData
                // runs because GetChartData reads its token.
                _currentQueryCancellationTokenSource = new CancellationTokenSource();

                FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>> pair = await this.GetChartData();

                // A suppressed response returns without raising any event, so Status stays
                // Loading.
                if (pair.ResponseStatus == FENROBEX.Data.Common.PQZStatus.ObjectSuppressed)
                {
                    return;
                }

                // With no data, a non-OK status shows that status's description. An OK status with
                // nothing returned shows the generic "operation failed" text.
                if (pair.Response == null || pair.Response.Count() == 0)
                {
                    LoadingDataMessage = string.Empty;

                    if (pair.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK)
                    {
                        StatusMessage = pair.ResponseStatus.Description();
                    }
                    else
                    {
                        StatusMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_RequestedOperationFailed", "Requested operation failed");
                    }
                    StatusMessageTooltip = string.Empty;
                    Status = ChartDataStatus.Fail;
                    RaiseChartDataUpdatedEvent();

                    return;
                }

                // Looks only at the first configuration of the first composite. A failure there
                // raises a Fail update, but processing goes on: Status is set back to Loading
                // below and UpdateData still runs.
                if(pair.Response.FirstOrDefault().Configuration != null && pair.Response.FirstOrDefault().Configuration.Count() > 0 && pair.Response.FirstOrDefault().Configuration.Count() > 0 && pair.Response.FirstOrDefault().Configuration.FirstOrDefault().Status != FENROBEX.Data.Common.PQZStatus.OK)
                {
                    LoadingDataMessage = string.Empty;

                    StatusMessage = pair.Response.FirstOrDefault().Configuration.FirstOrDefault().Status.Description();
                    Status = ChartDataStatus.Fail;
                    _isPreviousStatusFail = true;
                    RaiseChartDataUpdatedEvent();
                }
                else
                {
                    _isPreviousStatusFail = false;
                }

                StatusMessageTooltip = string.Empty;
                Status = ChartDataStatus.Loading;

                // Exceptions from UpdateData are swallowed here, so the workspace, tree and status
                // steps below still run with whatever data was applied.
                try
                {
                    this.UpdateData(pair.Response);
                }
                catch
                { }

                CreateWorkspace();
                if (_isTreeAlreadyRebuild == false) //create tree only for the first time
                {
                    CreateTree();
                    _isTreeAlreadyRebuild = true;
                }
                // Can change Status to Fail or PartialFail. When every parameter is OK it leaves
                // Status as the Loading value set above.
                UpdateStatusAndStatusMessage();

                RaiseChartDataUpdatedEvent();
            }
            catch (Exception ex)
            {
                LoadingDataMessage = "";
                StatusMessage = ex.Message;
                StatusMessageTooltip = string.Empty;
                Status = ChartDataStatus.Fail;
                RaiseChartDataUpdatedEvent();
            }

        }
        /// <summary>
        /// Reads _currentQueryCancellationTokenSource, so it relies on
        /// GetInvestigationViewChartData having created that source first.
        /// </summary>
        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<System.Guid, IComponentData>>>>>> GetChartData()
        {
            return await this._investigationService.GetRealTimeChartMeasurementDataAsync(this.ParametersChartDataSource, _currentQueryCancellationTokenSource.Token);
        }
        /// <summary>
        /// Splits the active parameters by whether their status is OK. For example, with 3
        /// parameters of which 1 is bad, the status becomes PartialFail; with all 3 bad it becomes
        /// Fail. When no parameter is bad, nothing changes.
        /// </summary>
        protected override void UpdateStatusAndStatusMessage()
        {
            IEnumerable<MeasurementParameterDataSource> allActiveParameters = ParametersChartDataSource.GetAllParameterSeriesDataSourceList();
            IEnumerable<MeasurementParameterDataSource> badParameters = allActiveParameters.Where(x => x.Status != FENROBEX.Data.Common.PQZStatus.OK);
            IEnumerable<MeasurementParameterDataSource> goodParameters = allActiveParameters.Except(badParameters);

            if (badParameters.Count() != 0)
            {
                // A just-requested query counts as still loading. If the previous response failed,
                // the message and the flag are both left as they are.
                if (IsDataJustRequested)
                {
                    if (_isPreviousStatusFail == false)
                    {
                        string loadingMsg = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GettingChartData", "Getting chart data...");
                        StatusMessage = loadingMsg;
                        StatusMessageTooltip = loadingMsg;
                        IsDataJustRequested = false;
                    }
                }
                else
                {
                    // Builds the failure text from FAILED_TO_GET_DATA, filled with "for: " and the
                    // names of the components with bad parameters.
                    string forMsg = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_For", "for");
                    string forInfo = forMsg + ": " + CreateMultipleComponentsInfoString(badParameters);
                    string statusMsg = string.Format(FAILED_TO_GET_DATA, forInfo);
                    StatusMessage = statusMsg;
                    StatusMessageTooltip = FAILED_TO_GET_DATA_TOOLTIP;
                }
                if (goodParameters == null || goodParameters.Count() == 0)
                {
                    Status = ChartDataStatus.Fail;
                }
                else
                {
                    Status = ChartDataStatus.PartialFail;
                }
            }
        }
        /// <summary>
        /// Sends the current components, time range, resolution, chart type and selected parameters
        /// to the add/remove wizard. A null result leaves the chart as it is.
        /// </summary>
        protected override void AddRemoveInvestigationParameters()
        {
            AddInvestigationDataSource updateDataSource = new AddInvestigationDataSource();
            updateDataSource.SelectedComponents = _chartDataSource.ParentViewDataSource.SelectedComponents;
            updateDataSource.StartTime = _chartDataSource.ParentViewDataSource.StartTime;
            updateDataSource.EndTime = _chartDataSource.ParentViewDataSource.EndTime;
            updateDataSource.Resolution = _chartDataSource.ParentViewDataSource.Resolution;
            updateDataSource.ChartType = _chartDataSource.ChartType;

            updateDataSource.SelectedParametersPerComponent = ParametersChartDataSource.GetComponentsWithSelectedParametersContainer();
            updateDataSource.ViewDisplayType = this._parentInvestigationViewVM.ViewDataSource.ViewType;
            updateDataSource.ComponentsNamesMap = _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap;

            ChartDataSourceBase response = this.InvestigationDialogController.AddRemoveInvestigationParametersWizardCommand.Invoke(updateDataSource);

            if (response != null)
            {
                // The wizard's result takes on the old chart's ID, name, parent and display
                // settings, so it replaces the chart in place inside the parent's container.
                response.ID = _chartDataSource.ID;
                response.DisplayName = _chartDataSource.DisplayName;
                response.ParentViewDataSource = _chartDataSource.ParentViewDataSource;
                response.ChartDisplaySettings = _chartDataSource.ChartDisplaySettings;

                //for now , ok here, we are not copying the Data Container
                response.ParentViewDataSource.ChartsContainer.Remove(_chartDataSource);
                response.ParentViewDataSource.ChartsContainer.Add(response);

                this._chartDataSource = response;

                // Order matters here: the live session is stopped before the chart is reset
                // without clearing data or changing resolution, and only then does a new query
                // start through the parent's QueryCommand.
                this.StopRealTimeSession();
                this.ResetChart(false, false);

                this.ParentInvestigationView.IsQueryRunning = true;
                this.ParentInvestigationView.QueryCommand.Execute();
            }
        }
        public override TimeSyncObject TimeSyncObj
        {
            get { return _syncObject; }
        }
        /// <summary>
        /// With no time stamps, nothing changes. With two or more, the step is the smallest gap
        /// between neighbouring stamps. With one, the previous step is kept if it is valid, and 100
        /// ms is used otherwise.
        /// </summary>
        protected override void UpdateTimeSyncObject(ComponentMeasurementParametersData measurementData)
        {
            if (measurementData.DataTimeStamps != null)
            {

                //current behavior for trend, handle start time in real time only in the server

                if (measurementData.DataTimeStamps.Count > 1)
                {
                    this.TimeSyncObj.IsSyncWithData = true;
                    this.TimeSyncObj.EndTimeOfData = measurementData.DataTimeStamps[measurementData.DataTimeStamps.Count - 1];
                    // This first-gap value is replaced by the minimum computed in the loop below.
                    this.TimeSyncObj.Step = measurementData.DataTimeStamps[1] - measurementData.DataTimeStamps[0];

                    // A count above one guarantees at least one loop pass, so the long.MaxValue
                    // seed is always replaced. For example, stamps at 0, 100 and 300 ms give a
                    // step of 100 ms.
                    long minimalStep = long.MaxValue;
                    for (int i = 1; i < measurementData.DataTimeStamps.Count; i++)
                    {
                        minimalStep = Math.Min(minimalStep,
                            measurementData.DataTimeStamps[i].TicksTelroLor - measurementData.DataTimeStamps[i - 1].TicksTelroLor);
                    }

                    this.TimeSyncObj.Step = new PQZTimeSpan(minimalStep);

                    int wishedNumOfPoints = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);
                    // The window is shifted back by step × wished number of points. For example, a
                    // 100 ms step and 500 points put the start 50 s before the last stamp.
                    this.TimeSyncObj.StartTimeOfData = this.TimeSyncObj.EndTimeOfData.AddPQZDateTimeTicks(-this.TimeSyncObj.Step.TicksTelroLor * wishedNumOfPoints);


                    // Only the first computed start is kept as StartOfRealTimeData, until
                    // StopRealTimeSession clears it.
                    if (!ParentInvestigationView.ViewDisplaySettings.StartOfRealTimeData.HasValue)
                    {
                        ParentInvestigationView.ViewDisplaySettings.StartOfRealTimeData = this.TimeSyncObj.StartTimeOfData;
                    }
                    //keep the start time updated, since it moves all the time (in real time chart)
                    ParentInvestigationView.SetStartAndEndTimeAccordingToData();
                }
                else if (measurementData.DataTimeStamps.Count == 1)
                {
                    this.TimeSyncObj.IsSyncWithData = true;
                    this.TimeSyncObj.EndTimeOfData = measurementData.DataTimeStamps[measurementData.DataTimeStamps.Count - 1];

                    var isValidValue = (TimeSyncObj.Step != PQZTimeSpan.MinValue && TimeSyncObj.Step != PQZTimeSpan.MaxValue);
                    if (isValidValue)
                    {
                        //keep previous step
                    }
                    else
                    {
                        this.TimeSyncObj.Step = PQZTimeSpan.FromMilliseconds(100);//In most of the cases it is event triggered data
                    }

                    int wishedNumOfPoints = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);
                    this.TimeSyncObj.StartTimeOfData = this.TimeSyncObj.EndTimeOfData.AddPQZDateTimeTicks(-this.TimeSyncObj.Step.TicksTelroLor * wishedNumOfPoints);

                    //keep the start time updated, since it moves all the time (in real time chart)

                    if (!ParentInvestigationView.ViewDisplaySettings.StartOfRealTimeData.HasValue)
                    {
                        ParentInvestigationView.ViewDisplaySettings.StartOfRealTimeData = this.TimeSyncObj.StartTimeOfData;
                    }
                    ParentInvestigationView.SetStartAndEndTimeAccordingToData();
                }


                // Copies the computed window into the view's data source whenever at least one
                // stamp arrived.
                if (measurementData.DataTimeStamps.Count > 0)
                {
                    this.ParentInvestigationView.GetViewDataSource().StartTime = this.TimeSyncObj.StartTimeOfData;
                    this.ParentInvestigationView.GetViewDataSource().EndTime = this.TimeSyncObj.EndTimeOfData;
                }

            }

        }
        /// <summary>
        /// The mode is always stored. Chart types that allow normalisation raise an options-changed
        /// event so the chart redraws; other types just report to the parent view that loading has
        /// finished.
        /// </summary>
        public override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            this.ChartDisplaySettings.DisplayMode = chartDisplayMode;


            if (CommonChartUtils.IsChartNorminalizationAllowed(this.ChartType))
            {
                ChartOptionsEventArgs eventArgs = new ChartOptionsEventArgs();
                eventArgs.IsChartDisplayModeChanged = true;
                this.RaiseChartOptionsUpdatedEvent(eventArgs);
            }
            else
            {
                NotifyParentViewLoadingDataFinished();
            }
        }
        public override void CleanUp()
        {
            // Stops the live session before the base cleanup runs.
            this.StopRealTimeSession();
            base.CleanUp();
        }
    }
}
