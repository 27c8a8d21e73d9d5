/*
 * Drives one pane of an investigation view. It holds the selected range in local time, turns
 * presets, shifts, appends, zoom-outs, history steps and chart drags into a new range, and then
 * queries every chart. Most paths write the date fields, raise notifications, recompute
 * resolutions, set IsQueryRunning to true and execute QueryCommand. RunQuery then writes the range
 * to the data source in UTC and counts chart replies to end the query. Regular (master) and
 * inverted (slave) panes reach each other through the shared container to widen, clamp and draw
 * the range adorner. A background loop aligns chart axis offsets.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.DualPane;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Security;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class InvestigationViewViewModel : InvestigationViewViewModelBase
    {
        #region Fields

        /// <summary>
        /// Capacity handed to the time-frame history stack that InitData creates. The back and next
        /// history commands walk that stack.
        /// </summary>
        private const int MAX_HISTORY_CAPACITY = 100;

        /// <summary>
        /// ExpandTimeIntervalCommand reads this field each time it runs. Until a menu item picks
        /// another level, the toolbar button zooms out by a factor of 2.
        /// </summary>
        private ZoomOutLevelEnum _selectedZoomOutLevel = ZoomOutLevelEnum.X2;
        /// <summary>
        /// These four fields hold the enum's default value until a menu item assigns them through
        /// the matching property. The toolbar commands built in the constructor read them each time
        /// they run, so a later menu choice changes what the plain button does.
        /// </summary>
        private TimeSpanEnum _selectedBackInterval;
        private TimeSpanEnum _selectedAppendBackInterval;
        private TimeSpanEnum _selectedForwardInterval;
        private TimeSpanEnum _selectedAppendForwardInterval;

        /// <summary>
        /// The selected range in local time. Many methods write these fields directly and raise the
        /// notifications themselves. That skips the property setters, so the data source's UTC
        /// times are only updated later, when RunQuery converts the range.
        /// </summary>
        private DateTime _selectedStartDate;
        private DateTime _selectedEndDate;

        /// <summary>
        /// Stack of (start, end) pairs in local time. RunQuery pushes each new range, and the
        /// previous and next commands move through it and replay the stored frame.
        /// </summary>
        private ItemStack<Tuple<DateTime, DateTime>> _timeFramesHistory;

        /// <summary>
        /// Backing field for the query button. InitData turns it on, and ValidateTimes recomputes
        /// it whenever the start or end property is set.
        /// </summary>
        private bool _isQueryButtonEnabled;
        /// <summary>
        /// Created once with the view and never replaced. After StopRefresh or CleanUp cancels it,
        /// the offset loop cannot be restarted for this instance.
        /// </summary>
        private CancellationTokenSource _refreshTokeSource = new CancellationTokenSource();

        #endregion

        #region Ctor

        /// <summary>
        /// The base constructor stores the shared services first. This body then builds every
        /// command, subscribes to the aggregator events, stores the container and pane type, loads
        /// the range and charts through InitData, builds the menus through InitMenus, and starts
        /// the offset loop last. DualPaneViewType must be set before InitMenus, because the top
        /// panel menu reads it when deciding whether to offer the slave range marker item.
        /// </summary>
        public InvestigationViewViewModel(IEventAggregator eventAggregator, ILoggerFacade logger,
            IInvestigationService investigationService,
            IInvestigationDialogController investigationDialogController,
            InvestigationViewDataSource viewDataSource,
            InvestigationViewModel investigationsViewsHolder,
            CreationMode mode, InvestigationViewContainerViewModel investegationViewContainer,
            DualPaneViewType dualPaneViewType
            )
            : base(eventAggregator, logger, investigationService, investigationDialogController, viewDataSource, investigationsViewsHolder, mode, investegationViewContainer)
        {
            // Each of these two has its own guard. The template needs an idle view with at most
            // one component, and the task needs a single server with scheduling rights.
            SaveViewAsATemplateCommand = new DelegateCommand(SaveViewAsTemplate, CanSaveTemplate);
            CreateNewTaskCommand = new DelegateCommand(CreateNewTask, CanCreateNewTask);
            // Permission changes can change the scheduling check in CanRunTask, so only the task
            // command is re-evaluated when they arrive.
            eventAggregator.GetEvent<FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent.UserAuthorizedOperationsUpdatedEvent>().Subscribe(OnAutorizationChanged);
            // The five toolbar range commands share CanExecuteQueryCommandHandler with
            // QueryCommand, so they enable and disable together. Each lambda reads its interval
            // field at run time rather than capturing a value here.
            BackCommand = new DelegateCommand(() => { CalculateStartEndTimeAccordingBackActionAndRunQuery(_selectedBackInterval); }, CanExecuteQueryCommandHandler);
            AppendBackCommand = new DelegateCommand(() => { CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(_selectedAppendBackInterval); }, CanExecuteQueryCommandHandler);
            ForwardCommand = new DelegateCommand(() => { CalculateStartEndTimeAccordingForwardActionAndRunQuery(_selectedForwardInterval); }, CanExecuteQueryCommandHandler);
            AppendForwardCommand = new DelegateCommand(() => { CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(_selectedAppendForwardInterval); }, CanExecuteQueryCommandHandler);
            ExpandTimeIntervalCommand = new DelegateCommand(() => { CalculateStartEndTimeAccordingExpandTimeIntervalAndRunQuery(_selectedZoomOutLevel); }, CanExecuteQueryCommandHandler);
            // Leaving the range editor only recomputes resolutions. It still shares the query
            // guard, so it is disabled while the range is empty or reversed.
            TimeRangeLostFocusCommand = new DelegateCommand(() => { OnTimeRangeLostFocus(); }, CanExecuteQueryCommandHandler);
            // History steps use their own guards, which also require that no query is running.
            NavigateNextTimeFrameCommand = new DelegateCommand(NavigateNextTimeFrame, CanNavigateNextTimeFrame);
            NavigatePreviousTimeFrameCommand = new DelegateCommand(NavigatePreviousTimeFrame, CanNavigatePreviousTimeFrame);
            // QueryCommand reaches RunQuery through QueryCommandHandler. Nearly every range change
            // below executes it right after setting IsQueryRunning.
            QueryCommand = new DelegateCommand(QueryCommandHandler, CanExecuteQueryCommandHandler);

            // The drill-in, drill-in-and-clone and events-button events are broadcast to every
            // pane, and each handler filters by its own chart or view ID. These three are the
            // subscriptions that CleanUp removes again.
            _eventAggregator.GetEvent<InvestigationDrillInEvent>().Subscribe(InvestigationDrillInEventHandler);
            _eventAggregator.GetEvent<DrillInAndCloneViewEvent>().Subscribe(DrillInAndCloneViewEventHandler);
            _eventAggregator.GetEvent<EventsActionButtonEvent>().Subscribe(EventsActionButtonCommandHandler);
            // Application exit stops the offset loop through StopRefresh, which ignores its
            // argument.
            _eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(StopRefresh);
            _investegationViewContainer = investegationViewContainer;
            DualPaneViewType = dualPaneViewType;
            // InitData creates the charts before InitMenus runs. As a result, IsTrendChartExist,
            // which sets the crosshair item's enabled state, is evaluated with the charts already
            // in place.
            InitData();
            InitMenus();
            // Started last, once the charts exist. The loop itself only acts while the pane is
            // selected.
            StartUpdateChartOffsets();
        }


        /// <summary>
        /// Cancelling the shared source wakes the loop's pending Task.Delay with a cancellation
        /// exception, and that exception ends the loop.
        /// </summary>
        private void StopRefresh(object o)
        {
            if (_refreshTokeSource != null)
            {
                _refreshTokeSource.Cancel();
            }
        }

        private void StartUpdateChartOffsets()
        {
            // Runs on a thread-pool loop every 600 ms until the token is cancelled, from CleanUp
            // or from application exit. The charts are only read here; any offsets are applied on
            // the dispatcher.
            Task.Run(async () =>
            {
                // The token is taken from the field once. Cancelling that same source is the only
                // way the loop stops.
                var token = _refreshTokeSource.Token;
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        // Offsets are aligned only for the selected view when it is not loading,
                        // and only across visible charts that can sync and are not loading
                        // themselves.
                        if (IsSelected && !IsChartsDataLoading)
                        {
                            // The candidate list is rebuilt on every pass. Charts that were added,
                            // hidden, shown or finished loading since the last pass are picked up
                            // on the next one.
                            var charts = new List<ChartViewModelBase>();
                            for (int i = 0; i < ChartsContainer.Count; i++)
                            {
                                if (CommonInvestigationUtils.IsCanSyncWithOtherCharts(ChartsContainer[i].ChartType) && !ChartsContainer[i].IsChartsDataLoading && ChartsContainer[i].IsVisible)
                                {
                                    charts.Add(ChartsContainer[i]);
                                }
                            }
                            // With no qualifying chart, nothing is sent to the UI thread for this
                            // pass.
                            if (charts.Count > 0)
                            {
                                _dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        // All synced charts receive the largest axis offset, so
                                        // their plot areas line up horizontally.
                                        var maxAxisOffset = FindMaxLength(charts);

                                        // Every chart in the list gets the same value, including
                                        // the one that had the largest offset.
                                        foreach (var chart in charts)
                                        {
                                            chart.SetOffset(maxAxisOffset);
                                        }
                                    }
                                    catch (Exception exc)
                                    {

                                    }
                                });
                            }
                        }
                        // The delay observes the token, so cancellation ends the wait at once
                        // rather than after up to 600 ms. The resulting exception leaves the loop
                        // through the outer catch.
                        await Task.Delay(600, token);
                    }
                }
                catch (Exception exc)
                {

                }
            });
        }

        /// <summary>
        /// A NaN offset counts as 0 so that it cannot poison Max. The list is never empty here
        /// because the caller checks its count first.
        /// </summary>
        private double FindMaxLength(List<ChartViewModelBase> charts)
        {
            return charts.Max(chart =>
            {
                // Example: offsets 42, NaN and 57 are read as 42, 0 and 57, so the result is 57
                // and every listed chart is set to 57.
                var result = chart.GetAxisOffset();
                if (double.IsNaN(result))
                {
                    return 0;
                }
                else
                {
                    return result;
                }
            });
        }


        #endregion

        #region ICommands

        public DelegateCommand SaveViewAsATemplateCommand { get; private set; }
        public DelegateCommand CreateNewTaskCommand { get; private set; }
        public DelegateCommand BackCommand { get; private set; }
        public DelegateCommand AppendBackCommand { get; private set; }
        public DelegateCommand ForwardCommand { get; private set; }
        public DelegateCommand AppendForwardCommand { get; private set; }
        public DelegateCommand ExpandTimeIntervalCommand { get; private set; }
        public DelegateCommand TimeRangeLostFocusCommand { get; private set; }
        public DelegateCommand NavigateNextTimeFrameCommand { get; private set; }
        public DelegateCommand NavigatePreviousTimeFrameCommand { get; private set; }

        #endregion

        #region Menu Items

        /// <summary>
        /// Holds menu items that are related to top menu panel.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> IntervalMenuItems { get; protected set; }
        /// <summary>
        /// Holds menu items that are related to top menu panel.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> AppendBackMenuItems { get; protected set; }
        /// <summary>
        /// Holds menu items that are related to top menu panel.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> AppendForwardMenuItems { get; protected set; }
        /// <summary>
        /// Holds menu items that are related to top menu panel.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ForwardMenuItems { get; protected set; }
        /// <summary>
        /// Holds menu items that are related to top menu panel.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> BackMenuItems { get; protected set; }
        /// <summary>
        /// Holds menu items that are related to top menu panel.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ExpandTimeIntervalMenuItems { get; protected set; }

        #endregion

        #region Properties

        /// <summary>
        ///     Indicates whether this view has been selected.
        /// </summary>
        public override bool IsSelected
        {
            // Reads and writes go straight through to the data source. The offset loop also polls
            // this getter from its worker thread.
            get { return _viewDataSource.IsSelected; }
            set
            {
                _viewDataSource.IsSelected = value;

                // Selecting the view also starts loading each chart to the UI.
                RaisePropertyChanged("IsSelected");
                PreloadChartsToUIIfNeeded();
            }
        }

        public override bool IsQueryRunning
        {
            get
            {
                return _isQueryRunning;
            }
            set
            {
                // Setting the same value raises nothing. A change refreshes every command and menu
                // item that depends on a running query.
                if (_isQueryRunning != value)
                {
                    // The field is written before the commands are refreshed, because their
                    // CanExecute checks read _isQueryRunning and must see the new value.
                    _isQueryRunning = value;

                    NavigateNextTimeFrameCommand.RaiseCanExecuteChanged();
                    NavigatePreviousTimeFrameCommand.RaiseCanExecuteChanged();
                    AddNewInvestigationViewChartCommand.RaiseCanExecuteChanged();
                    NormalizeChartsCommand.RaiseCanExecuteChanged();
                    ChangeChartsBackgroundColorCommand.RaiseCanExecuteChanged();
                    ShowHideLegendCommand.RaiseCanExecuteChanged();
                    SaveViewAsATemplateCommand.RaiseCanExecuteChanged();
                    CreateNewTaskCommand.RaiseCanExecuteChanged();

                    // The export and clone entries are menu items rather than commands. Their
                    // IsEnabled is therefore set directly from the same running and loading flags.
                    SetIsEnabledExportMenuItem();
                    SetIsEnabledCloneViewMenuItem();

                    RaisePropertyChanged("IsQueryRunning");
                }
            }
        }

        /// <summary>
        /// Only the task command is re-evaluated, because its scheduling check in CanRunTask
        /// depends on the user's rights on the server of the first selected component.
        /// </summary>
        private void OnAutorizationChanged(ServerDataUpdatedEventArgs args)
        {
            CreateNewTaskCommand.RaiseCanExecuteChanged();

        }
        public override DateTime SelectedStartDate
        {
            get { return _selectedStartDate; }
            set
            {
                // The field is written first because ValidateTimes reads it back through the
                // property getter.
                _selectedStartDate = value;
                // The query button state is set before the new value is propagated.
                ValidateTimes();
                RaisePropertyChanged("SelectedStartDate");
                try
                {
                    // If converting the local start to UTC throws, the exception is dropped. The
                    // data source keeps its previous start, while the local field and
                    // IsSelectedTimeChanged are still updated.
                    _viewDataSource.StartTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(_selectedStartDate));
                }
                catch
                {
                }
                // Marks the range as edited. The flag stays set until a query is issued for it.
                IsSelectedTimeChanged = true;
            }
        }

        public override DateTime SelectedEndDate
        {
            get { return _selectedEndDate; }
            set
            {
                // As with the start, the field is written before ValidateTimes reads it back.
                _selectedEndDate = value;
                ValidateTimes();
                RaisePropertyChanged("SelectedEndDate");
                try
                {
                    // Unlike the start setter, a failed UTC conversion here propagates to the
                    // caller, and IsSelectedTimeChanged is then not set.
                    _viewDataSource.EndTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(_selectedEndDate));
                }
                catch
                {
                    throw;
                }
                IsSelectedTimeChanged = true;
            }
        }

        public bool IsQueryButtonEnabled
        {
            get
            {
                return _isQueryButtonEnabled;
            }
            set
            {
                // Raises the notification on every set, even when the value has not changed.
                _isQueryButtonEnabled = value;
                RaisePropertyChanged("IsQueryButtonEnabled");
            }
        }

        public TimeSpanEnum SelectedBackInterval
        {
            get { return _selectedBackInterval; }
            set
            {
                // The setter runs no query. The menu command that calls it shifts the range itself
                // right afterwards, and later clicks on the plain toolbar button reuse the stored
                // span.
                _selectedBackInterval = value;
                RaisePropertyChanged("SelectedBackInterval");
            }
        }

        public TimeSpanEnum SelectedAppendBackInterval
        {
            get { return _selectedAppendBackInterval; }
            set
            {
                _selectedAppendBackInterval = value;
                RaisePropertyChanged("SelectedAppendBackInterval");
            }
        }

        public TimeSpanEnum SelectedForwardInterval
        {
            get { return _selectedForwardInterval; }
            set
            {
                _selectedForwardInterval = value;
                RaisePropertyChanged("SelectedForwardInterval");
            }
        }

        public TimeSpanEnum SelectedAppendForwardInterval
        {
            get { return _selectedAppendForwardInterval; }
            set
            {
                _selectedAppendForwardInterval = value;
                RaisePropertyChanged("SelectedAppendForwardInterval");
            }
        }

        public ZoomOutLevelEnum SelectedZoomOutLevel
        {
            get { return _selectedZoomOutLevel; }
            set
            {
                _selectedZoomOutLevel = value;
                RaisePropertyChanged("SelectedZoomOutLevel");
            }
        }

        /// <summary>
        /// A Regular pane acts as the master and reaches its partner through the container's
        /// SlaveVM. An Inverted pane acts as the slave and reaches its partner through MasterVM.
        /// </summary>
        public DualPaneViewType DualPaneViewType { get; set; }

        public bool IsViewTopPanelEnabled
        {
            get
            {
                // Computed from the chart list, so code that adds or removes charts must raise its
                // notification by name, as InitData and DeleteInvestigationViewChart do.
                return ChartsContainer != null && ChartsContainer.Count > 0;
            }
        }

        public InvestigationViewContainerViewModel ParentVM
        {
            get
            {
                // Exposes the shared container that links this pane with its partner pane.
                return _investegationViewContainer;
            }
        }
        #endregion

        #region Methods

        public override void CleanUp()
        {
            // Base cleanup runs first. The aggregator handlers are then removed so this instance
            // stops reacting to broadcasts, and the offset loop is stopped.
            base.CleanUp();

            _eventAggregator.GetEvent<InvestigationDrillInEvent>().Unsubscribe(InvestigationDrillInEventHandler);
            _eventAggregator.GetEvent<DrillInAndCloneViewEvent>().Unsubscribe(DrillInAndCloneViewEventHandler);
            _eventAggregator.GetEvent<EventsActionButtonEvent>().Unsubscribe(EventsActionButtonCommandHandler);
            _refreshTokeSource.Cancel();
        }
        /// <summary>
        /// Rebuilding the whole Actions menu is how its state-dependent captions are refreshed,
        /// since there is no in-place update.
        /// </summary>
        public override void RefreshMasterTopMenuPanel()
        {
            InitViewTopPanelMenuItems();
        }

        #region Charts

        /// <summary>
        /// Builds a chart of sourceChartVM's type around one data source item. It copies the source
        /// chart's type-specific settings and display settings, then selects and expands the new
        /// chart. The item is made visible first so it shows in the new chart.
        /// </summary>
        public override void CreateNewChartFromDataSourceItem(IDataSourceBase dataSourceItem, ChartViewModelBase sourceChartVM)
        {
            dataSourceItem.SetIsVisible(true);

            ChartDataSourceBase chartDataSource = null;
            switch (sourceChartVM.ChartType)
            {
                case ChartDisplayType.Statistics:
                    // Statistics charts are anchored only when flagged data is bypassed.
                    bool isStatisticsChartAnchored = (FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggedDataMode == FlaggedDataMode.Bypassed);

                    // Statistics charts take their range count from the workspace investigation
                    // settings, not from the source chart.
                    chartDataSource = new StatisticsChartDataSource(sourceChartVM.ChartType, FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges, isStatisticsChartAnchored);
                    break;
                // Energy charts keep the source chart's layout and are marked as not using the
                // default layout, so the new chart starts with the same arrangement.
                case ChartDisplayType.Energy:
                    EnergyParametersChartDataSource epChartDataSource = new EnergyParametersChartDataSource(sourceChartVM.ChartType);
                    var energyChartLayout = (sourceChartVM as EnergyChartViewModel).EnergyChartLayout;
                    epChartDataSource.EnergyChartLayout = energyChartLayout;
                    epChartDataSource.IsDefaultChartLayout = false;
                    chartDataSource = epChartDataSource;
                    break;
                case ChartDisplayType.Grid:
                    var gridChart = new GridChartDataSource(sourceChartVM.ChartType);
                    var gridChartViewModel = sourceChartVM as GridChartViewModel;
                    // A null time vector on the source is left unset. Otherwise its entries are
                    // copied into a new list, so adding to or removing from one list leaves the
                    // other unchanged.
                    if (gridChartViewModel.TimeVector != null)
                    {
                        gridChart.TimeVector = new List<PQZDateTime>(gridChartViewModel.TimeVector);
                    }
                    gridChart.Resolution = gridChartViewModel.Resolution.Clone() as SyncInterval;
                    // Whether the grid follows the view's resolution is copied as well.
                    gridChart.UseViewResolution = gridChartViewModel.UseViewResolution;

                    chartDataSource = gridChart;
                    break;
                case ChartDisplayType.ScatterEvents:
                    // The scatter-events settings are taken from the source chart's own data
                    // source and cloned.
                    var sourceScatterEventsChartVM = sourceChartVM as ScatterEventsChartViewModel;
                    if (sourceScatterEventsChartVM != null)
                    {
                        chartDataSource = new ScatterEventsChartDataSource(ChartDisplayType.ScatterEvents, sourceScatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings.Clone() as ScatterEventsChartSettings);
                    }
                    break;
                default:
                    // All other chart types use the plain measurement parameters data source.
                    chartDataSource = new MeasurementParametersChartDataSource(sourceChartVM.ChartType);
                    break;
            }

            // Display settings are cloned for every type, after the type-specific source is built.
            chartDataSource.ChartDisplaySettings = sourceChartVM.ChartDisplaySettings.Clone() as ChartDisplaySettings;
            chartDataSource.AddDataSourceItem(dataSourceItem);
            var chartVM = CreateChartViewModel(chartDataSource);
            // Only statistics charts request data as soon as they load.
            if (sourceChartVM.ChartType == ChartDisplayType.Statistics)
            {
                chartVM.ISNeedSendRequestForDataOnLoading = true;
            }
            else
            {
                chartVM.ISNeedSendRequestForDataOnLoading = false;
            }
            // Selecting the chart makes it the active item. The template and task commands are
            // re-evaluated because the view's content has changed.
            SelectedItem = chartVM;
            chartVM.IsExpanded = true;
            SaveViewAsATemplateCommand.RaiseCanExecuteChanged();
            CreateNewTaskCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// The loading flag clears only once every chart counted at start has finished. Finishing
        /// extra times drives the counter below zero, which still counts as done.
        /// </summary>
        public override void OnChartDataLoadingFinished()
        {
            --_currentLoadingItemsCounter;
            if (_currentLoadingItemsCounter <= 0)
            {
                // The loading flag is cleared before the refreshes. The re-evaluated checks, such
                // as CanSaveTemplate and the clone item, read _isDataLoading.
                _isDataLoading = false;
                AddNewInvestigationViewChartCommand.RaiseCanExecuteChanged();
                NormalizeChartsCommand.RaiseCanExecuteChanged();
                ChangeChartsBackgroundColorCommand.RaiseCanExecuteChanged();
                ShowHideLegendCommand.RaiseCanExecuteChanged();
                SaveViewAsATemplateCommand.RaiseCanExecuteChanged();
                CreateNewTaskCommand.RaiseCanExecuteChanged();
                SetIsEnabledExportMenuItem();
                SetIsEnabledCloneViewMenuItem();

                _isDataLoaded = true;
            }
        }

        public override void SetStartAndEndTimeAccordingToData()
        {
            // On a regular master with a visible slave, the adorner update is suppressed while the
            // range is rewritten, and the flag is reset afterwards.
            if (DualPaneViewType == DualPaneViewType.Regular && _investegationViewContainer.IsSlaveVisible)
            {
                _investegationViewContainer.IgnoreAdornerAction = true;
            }

            // The snapped values go straight into the fields, skipping the setters, so
            // ValidateTimes does not run and IsSelectedTimeChanged is not set. The data source is
            // updated directly two lines below instead.
            _selectedStartDate = TimeSyncObj.LocalStartTimeOfData.DateTime;
            RaisePropertyChanged("SelectedStartDate");
            _viewDataSource.StartTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(TimeSyncObj.LocalStartTimeOfData);

            // A Listed view keeps its own end time. Only the start is snapped to the loaded data.
            if (_selectedResolution != IntervalSynchronized.Listed)
            {
                _selectedEndDate = TimeSyncObj.LocalEndTimeOfData.DateTime;
                RaisePropertyChanged("SelectedEndDate");
                _viewDataSource.EndTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(TimeSyncObj.LocalEndTimeOfData);
            }

            // The flag is cleared even if it was already set before this method ran.
            if (_investegationViewContainer.IgnoreAdornerAction)
            {
                _investegationViewContainer.IgnoreAdornerAction = false;
            }
        }

        /// <summary>
        /// Called on the master after its inverted slave has zoomed out. The master compares its
        /// own range with the slave's and re-queries only if it had to grow.
        /// </summary>
        public override void SlaveZoomOutPassedTheMasterFrameCheck()
        {
            if (DualPaneViewType == DualPaneViewType.Regular)
            {
                bool valueChanged = false;

                // The master widens, and never narrows, so that it still contains the slave after
                // the slave zooms out. It re-queries only if a bound moved.
                if (_selectedStartDate > _investegationViewContainer.SlaveVM.SelectedStartDate)
                {
                    valueChanged = true;
                    _selectedStartDate = _investegationViewContainer.SlaveVM.SelectedStartDate;
                }

                if (_selectedEndDate < _investegationViewContainer.SlaveVM.SelectedEndDate)
                {
                    valueChanged = true;
                    _selectedEndDate = _investegationViewContainer.SlaveVM.SelectedEndDate;
                }

                // Example: a master at 10:00–12:00 and a slave at 09:30–11:00 move only the
                // master's start, giving 09:30–12:00 and one query.
                if (valueChanged)
                {
                    RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
                    SetSelectedAndAvaliableResolutions();

                    if (_investegationViewContainer.IsMasterAdornerExist)
                    {
                        // The adorner is cleared before re-querying. RunQuery's adorner step only
                        // acts while IsMasterAdornerExist is true, so the marker stays hidden
                        // after this.
                        RemoveMasterChartsAdorner();
                    }

                    // IsQueryRunning is set to true before QueryCommand runs, because RunQuery
                    // treats a false flag as a request to cancel instead of query.
                    IsQueryRunning = true;
                    QueryCommand.Execute();
                }
            }
        }

        /// <summary>
        /// Called from RunQuery on an inverted pane. It only detects that this pane sticks out of
        /// the master on either side, and then lets the master widen itself through
        /// SetMasterTimeFrameFromSlave. This pane's own range is not changed.
        /// </summary>
        public override void SlaveTimeFramePassedMasterTimeFrameCheck()
        {
            if (DualPaneViewType == DualPaneViewType.Inverted)
            {
                bool valueChanged = false;

                if (_selectedStartDate < _investegationViewContainer.MasterVM.SelectedStartDate)
                {
                    valueChanged = true;
                    
                }

                if (_selectedEndDate > _investegationViewContainer.MasterVM.SelectedEndDate)
                {
                    valueChanged = true;
                }

                if (valueChanged)
                {
                    // Both bounds are passed even if only one sticks out. The master keeps
                    // whichever of its own bounds is wider.
                    _investegationViewContainer.MasterVM.SetMasterTimeFrameFromSlave(_selectedStartDate, _selectedEndDate);
                }
            }
        }

        public override void SetMasterTimeFrameFromSlave(DateTime newStartTime, DateTime newEndTime)
        {
                // The master only widens to include the slave's range, and it queries only when it
                // has charts.
                if (newStartTime < _selectedStartDate)
                {
                    _selectedStartDate = newStartTime;
                }

                // Example: a master at 10:00–12:00 and a slave at 11:00–12:30 give 10:00–12:30.
                if (newEndTime > _selectedEndDate)
                {
                    _selectedEndDate = newEndTime;
                }
                // Notifications and the resolution list are refreshed even when neither bound
                // moved.
                RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
                SetSelectedAndAvaliableResolutions();

                if (ChartsContainer.Count > 0)
                {
                    // The master now contains the slave, so the clamp check that the master's
                    // RunQuery sends to the slave finds nothing to change. The two panes therefore
                    // do not keep re-querying each other.
                    IsQueryRunning = true;
                    QueryCommand.Execute();
                }
        }

        /// <summary>
        /// Called from the master's RunQuery on its slave after the master's range changed.
        /// </summary>
        public override void MasterTimeFramePassedTheSlaveTimeFrameCheck()
        {
            if (DualPaneViewType == DualPaneViewType.Inverted)
            {
                bool valueChanged = false;

                // An inverted pane is clamped inside the master's range.
                if (_selectedStartDate < _investegationViewContainer.MasterVM.SelectedStartDate)
                {
                    valueChanged = true;
                    _selectedStartDate = _investegationViewContainer.MasterVM.SelectedStartDate;
                }

                if (_selectedEndDate > _investegationViewContainer.MasterVM.SelectedEndDate)
                {
                    valueChanged = true;
                    _selectedEndDate = _investegationViewContainer.MasterVM.SelectedEndDate;
                }

                // Example: a master at 10:00–12:00 and a pane at 09:00–11:00 give 10:00–11:00. A
                // pane at 13:00–14:00 clamps to 13:00–12:00, which is reversed, so it takes the
                // full 10:00–12:00.
                if (valueChanged)
                {
                    // If clamping leaves the end before the start, the pane takes the master's
                    // full range instead.
                    if (_selectedEndDate < _selectedStartDate)
                    {
                        _selectedStartDate = _investegationViewContainer.MasterVM.SelectedStartDate;
                        _selectedEndDate = _investegationViewContainer.MasterVM.SelectedEndDate;
                    }
                    RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
                    SetSelectedAndAvaliableResolutions();

                    IsQueryRunning = true;
                    QueryCommand.Execute();
                }
            }
        }

        public override void SetTimeFrameFromEvent(EventDataSource eventDataSource, PQZDateTime newStartDate, PQZDateTime newEndDate)
        {
            // The incoming times are replaced by the window computed from the event itself.
            CommonInvestigationUtils.CalculateEventViewStartTimeAndEndTime(eventDataSource, out newStartDate, out newEndDate);
            // The computed window is in UTC and is converted to local time, the zone the selected
            // fields hold.
            _selectedStartDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(newStartDate.DateTime);
            _selectedEndDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(newEndDate.DateTime);

            RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
            SetSelectedAndAvaliableResolutions();

            IsQueryRunning = true;
            QueryCommand.Execute();
        }

        public override void SetTimeFrame(PQZDateTime startTime, PQZDateTime endTime)
        {
            // The given times are stored as local times without conversion. The master calls this
            // on its slave with times mapped from a drag on its own charts.
            _selectedStartDate = startTime.DateTime;
            _selectedEndDate = endTime.DateTime;

            RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
            SetSelectedAndAvaliableResolutions();

            IsQueryRunning = true;
            QueryCommand.Execute();
        }

        public override void ResizeMasterAdorner(PQZDateTime masterStartTime, PQZDateTime masterEndTime, PQZDateTime slaveStartTime, PQZDateTime slaveEndTime)
        {
            // The adorner is drawn only while the slave range lies fully inside the master range.
            // Otherwise it is removed from every master chart.
            if (masterStartTime <= slaveStartTime && masterEndTime >= slaveEndTime)
            {
                // Only trend chart behaviors draw the range adorner, and other providers are
                // skipped.
                foreach (var provider in GetChartProviders())
                {
                    TrendChartBehavior trendProvider = provider as TrendChartBehavior;
                    if (trendProvider != null)
                    {
                        trendProvider.ResizeAdorner(masterStartTime, masterEndTime, slaveStartTime, slaveEndTime);
                    }
                }
            }
            else
            {
                RemoveMasterChartsAdorner();
            }
        }

        public override void RemoveMasterChartsAdorner()
        {
            // The flag is cleared first, so adorner updates driven by RunQuery are skipped until
            // something marks the adorner as present again.
            _investegationViewContainer.IsMasterAdornerExist = false;
            // Works on the master's charts even when called from an inverted pane.
            foreach (IChartLayoutProvider provider in _investegationViewContainer.MasterVM.GetChartProviders())
            {
                ChartBehaviorBase chartBehavior = provider as ChartBehaviorBase;
                if (chartBehavior != null)
                {
                    chartBehavior.CleanAdorner();
                }
            }
        }


        private void MasterAndSlaveTimeChangeAdornerActions(bool ignoreAdornerAction = true)
        {
            // Passing false forces the adorner update even while the container asks for adorner
            // actions to be ignored.
            if (!_investegationViewContainer.IgnoreAdornerAction || !ignoreAdornerAction)
            {
                // A regular master with a visible slave draws the slave's range on its own charts.
                // An inverted pane draws its own range on the master's charts. In both cases the
                // master's range is the outer pair and the slave's the inner pair passed to
                // ResizeMasterAdorner.
                if (DualPaneViewType == DualPaneViewType.Regular && _investegationViewContainer.IsSlaveVisible && _investegationViewContainer.IsMasterAdornerExist)
                {
                    DateTime slaveStartTime = _investegationViewContainer.SlaveVM.SelectedStartDate;
                    DateTime slaveEndTime = _investegationViewContainer.SlaveVM.SelectedEndDate;

                    var masterStartTime = new PQZDateTime(SelectedStartDate);
                    var masterEndTime = new PQZDateTime(SelectedEndDate);

                    var masterAdornerStartTime = new PQZDateTime(slaveStartTime);
                    var masterAdornerEndTime = new PQZDateTime(slaveEndTime);

                    ResizeMasterAdorner(masterStartTime, masterEndTime, masterAdornerStartTime, masterAdornerEndTime);
                }
                else if (DualPaneViewType == DualPaneViewType.Inverted && _investegationViewContainer.IsMasterAdornerExist)
                {
                    DateTime masterStartTime = _investegationViewContainer.MasterVM.SelectedStartDate;
                    DateTime masterEndTime = _investegationViewContainer.MasterVM.SelectedEndDate;


                    var slaveAdornerStartTime = new PQZDateTime(SelectedStartDate);
                    var slaveAdornerEndTime = new PQZDateTime(SelectedEndDate);

                    var masterTimeStart = new PQZDateTime(masterStartTime);
                    var masterTimeEnd = new PQZDateTime(masterEndTime);

                    _investegationViewContainer.MasterVM.ResizeMasterAdorner(masterTimeStart, masterTimeEnd, slaveAdornerStartTime, slaveAdornerEndTime);
                }
            }
        }


        #endregion

        #region Commands

        /// <summary>
        /// Publishes a clone of the slave's data source as the view data source of a new master,
        /// carrying the current master's ID, for handlers of ChartManipulationEvent to open.
        /// </summary>
        private void CloneSlaveView()
        {
            var args = new CloneInvestigationViewContainerEventArgs();
            args.InvestigationViewID = _investegationViewContainer.MasterVM.ID;
            args.MasterViewDataSource = _investegationViewContainer.SlaveVM.ViewDataSource.Clone() as InvestigationViewDataSource;

            // The charts of the cloned slave do not re-request data when they load.
            foreach (var ds in args.MasterViewDataSource.ChartsContainer)
            {
                ds.ISNeedSendRequestForDataOnLoading = false;
            }

            _eventAggregator.GetEvent<ChartManipulationEvent>().Publish(args);

           
        }

        /// <summary>
        /// There is no condition here. Every chart is asked to load to the UI each time IsSelected
        /// is set, whether to true or false.
        /// </summary>
        private void PreloadChartsToUIIfNeeded()
        {
            foreach (ChartViewModelBase chart in ChartsContainer)
            {
                chart.StartLoadChartToUI();
            }
        }

        /// <summary>
        /// Reads through the properties, so it sees the field that the calling setter has just
        /// written. An equal start and end disables the button, just as a reversed range does.
        /// </summary>
        private void ValidateTimes()
        {
            if (SelectedEndDate <= SelectedStartDate)
            {
                IsQueryButtonEnabled = false;

                return;
            }

            IsQueryButtonEnabled = true;
        }

        #endregion

        /// <summary>
        /// Loads the stored UTC range as local times, builds the resolution list from the stored
        /// resolution, seeds the history and creates the charts. A null data source leaves
        /// everything at its defaults, and any exception is logged while construction carries on.
        /// </summary>
        protected override void InitData()
        {
            try
            {
                if (_viewDataSource == null)
                {
                    return;
                }

                DisplayName = _viewDataSource.DisplayName;
                // The button starts enabled without ValidateTimes running, because the date fields
                // below are written directly rather than through the setters.
                IsQueryButtonEnabled = true;

                PQZDateTime startTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(_viewDataSource.StartTime);
                PQZDateTime endTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(_viewDataSource.EndTime);
                _selectedStartDate = startTime.DateTime;
                _selectedEndDate = endTime.DateTime;

                var resolutionInSec = 0.0;
                if (_viewDataSource.Resolution.SyncIntervalEnum == IntervalSynchronized.Listed)
                {
                    resolutionInSec = _viewDataSource.Resolution.TimeIntervalInSec;
                }
                else
                {
                    resolutionInSec = IntervalSynchronizedUtils.GetTimeIntervalSecondsFromResolution(_viewDataSource.Resolution.SyncIntervalEnum);
                }
                // Points are counted inclusively from the stored range and resolution. For
                // example, 1 hour at 60 s gives 3600 / 60 + 1 = 61 points. Listed views use their
                // stored interval in seconds, while other views use the interval implied by the
                // enum.
                var points = (int)((endTime - startTime).TotalSeconds / resolutionInSec) + 1;
                // A positive count makes SetAvailableResolutions use it instead of the global
                // wished count.
                SetAvailableResolutions(points);

                // Set after SetAvailableResolutions, which clears the field, so the stored
                // resolution survives as the selection.
                _selectedResolution = _viewDataSource.Resolution.SyncIntervalEnum;

                // History is capped at MAX_HISTORY_CAPACITY entries and is seeded with the initial
                // frame, so "previous" has a starting point to return to.
                _timeFramesHistory = new ItemStack<Tuple<DateTime, DateTime>>(MAX_HISTORY_CAPACITY);
                _timeFramesHistory.Add(new Tuple<DateTime, DateTime>(_selectedStartDate, _selectedEndDate));

                // Charts are created last, after the range and resolution are in place.
                InitCharts();
                RaisePropertyChanged("IsViewTopPanelEnabled");

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Each builder replaces its collection as a whole. RaiseDisableEnableTopMenuPanel later
        /// indexes the parent item at position 0 of each of these collections, so all of them must
        /// be built before it runs.
        /// </summary>
        protected override void InitMenus()
        {
            InitTabHeaderMenuItems();

            InitViewTopPanelMenuItems();

            InitIntervalMenu();
            InitAppendBackMenuItems();
            InitAppendForwardMenuItems();
            InitBackMenuItems();
            InitForwardMenuItems();
            InitExpandTimeIntervalMenuItems();
        }
        
        /// <summary>
        /// Rebuilds the Actions menu from scratch on each call, so captions that read current state
        /// (legend, display mode, slave visibility, adorner, crosshair) are refreshed by calling it
        /// again, as ShowHideSlaveRangeMarker and the drill-in rules do. The clone and crosshair
        /// items are also kept in fields so their enabled state can change without a rebuild. The
        /// container is asked to refresh its top panel last.
        /// </summary>
        protected override void InitViewTopPanelMenuItems()
        {
            List<BaseMenuItemViewModel> menus = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ActionsCaption", "Actions"), null, null);

            BaseMenuItemViewModel menu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddNewInvestigationChart_MenuTitle", "Add new chart"), AddNewInvestigationViewChartCommand, null);
            mainMenuItem.Children.Add(menu);

            string captionText = string.Empty;
            // The legend caption names the action, so a visible legend offers Hide.
            if (_viewDataSource.ViewDisplaySettings.IsLegendBoxVisible)
            {
                captionText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_HideChartsLegendBoxes", "Hide charts legend boxes");
            }
            else
            {
                captionText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_ShowChartsLegendBoxes", "Show charts legend boxes");
            }

            BaseMenuItemViewModel viewMenu = new BaseMenuItemViewModel(captionText, ShowHideLegendCommand, null);
            mainMenuItem.Children.Add(viewMenu);

            viewMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_ChangeChartsBackgroundColorCaption", "Change charts background color"),
                ChangeChartsBackgroundColorCommand, null);
            mainMenuItem.Children.Add(viewMenu);

            string captionText1 = string.Empty;
            // Unlike the legend item, this caption names the current display mode rather than the
            // action.
            if (_viewDataSource.ViewDisplaySettings.ChartDisplayMode == ChartDisplayMode.Regular)
            {
                captionText1 = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_RegularDisplayMode", "Regular display mode");
            }
            else
            {
                captionText1 = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_NormalizedDisplayMode", "Normalized display mode");
            }
            viewMenu = new BaseMenuItemViewModel(captionText1, NormalizeChartsCommand,
                null);
            mainMenuItem.Children.Add(viewMenu);

            var menuItem2 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddNewInvestigationChart_SaveAsTemplate", "Save as Template"), SaveViewAsATemplateCommand, null);
            mainMenuItem.Children.Add(menuItem2);


            var exportMenu = CreateExportMenuItem();
            mainMenuItem.Children.Add(exportMenu);
            _exportMenuItem = exportMenu;

            // Exceptions from CloneView are logged inside the command instead of propagating out
            // of the menu click.
            var cloneViewMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_View_ActionsPanel_CloneView", "Clone view"), new DelegateCommand(() =>
             {
                 try
                 {
                     CloneView();
                 }
                 catch (Exception ex)
                 {
                     UILoggerUtils.LogException(ex, false);
                 }
             }), null);
            mainMenuItem.Children.Add(cloneViewMenu);
            // Kept so SetIsEnabledCloneViewMenuItem can change its IsEnabled after each rebuild.
            // Until the first build the field is null, and that helper then does nothing.
            _cloneViewMenuItem = cloneViewMenu;

            // The slave entries depend on whether a slave is visible, so the menu is rebuilt when
            // that changes.
            if (!_investegationViewContainer.IsSlaveVisible)
            {
                BaseMenuItemViewModel viewMenu13 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_AddSlavePaneWizard", "Add slave pane"), new DelegateCommand(() => { AddSlavePaneWizard(); }), null);
                mainMenuItem.Children.Add(viewMenu13);
            }
            else
            {
                BaseMenuItemViewModel viewMenu13 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_OpenSlavePaneInNewView", "Open slave pane in new view"), new DelegateCommand(() => { OpenSlavePaneInNewView(); }), null);
                mainMenuItem.Children.Add(viewMenu13);

                BaseMenuItemViewModel viewMenu14 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_CloseSlavePane", "Close slave pane"), new DelegateCommand(() => { CloseSlavePane(); }), null);
                mainMenuItem.Children.Add(viewMenu14);
            }


            // The marker toggle appears only on a regular master with a visible slave and an
            // existing adorner. Its caption names the action, like the legend item.
            if (_investegationViewContainer.IsSlaveVisible && DualPaneViewType == DualPaneViewType.Regular && _investegationViewContainer.IsMasterAdornerExist)
            {
                string showHideCaption = string.Empty;

                if (_viewDataSource.ViewDisplaySettings.IsSlaveRangeAdornerVisible)
                {
                    showHideCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_HideSlaveRangeMarker", "Hide slave range marker");
                }
                else
                {
                    showHideCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_ShowSlaveRangeMarker", "Show slave range marker");
                }

                BaseMenuItemViewModel viewMenu15 = new BaseMenuItemViewModel(showHideCaption, new DelegateCommand(() => { ShowHideSlaveRangeMarker(); }), null);
                mainMenuItem.Children.Add(viewMenu15);
            }

            var createNewTaskMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_InvestigationView_CreateNewTask", "Create New Task"), CreateNewTaskCommand, null);
            mainMenuItem.Children.Add(createNewTaskMenu);
            string captionText2 = string.Empty;
            // The crosshair caption names the current mode, so Disable shows the vertical-only
            // title.
            if (TrendChartHorizontalCrosshairMode == TrendChartHorizontalCrosshairMode.Disable)
            {
                captionText2 = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalCrosshairModeMenuItemTitle", "Vertical crosshair");
            }
            else
            {
                captionText2 = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalAndHorizontalCrosshairModeMenuItemTitle", "Vertical + Horizontal crosshair");
            }
            var crosshairMode = new BaseMenuItemViewModel(captionText2, ChangeCrosshairModeCommand, null);
            // The item is disabled when IsTrendChartExist reports no trend chart.
            crosshairMode.IsEnabled = IsTrendChartExist();
            _crosshairModeMenuItem = crosshairMode;
            mainMenuItem.Children.Add(crosshairMode);

            //Add Main Menu Option
            menus.Add(mainMenuItem);

            // The collection is replaced rather than edited, so the notification below is what
            // makes bindings pick up the new menu.
            ViewTopPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menus);
            RaisePropertyChanged("ViewTopPanelMenuItems");

            _investegationViewContainer.RefreshTopMenuPanel();
        }

        /// <summary>
        /// Each preset item runs its preset at once and keeps no selected state, unlike the span
        /// menus. The parent's title is a fixed string, while each child uses its enum description
        /// as its caption.
        /// </summary>
        private void InitIntervalMenu()
        {
            List<BaseMenuItemViewModel> menus = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelInterval", null, null);

            //Add + All
            BaseMenuItemViewModel intervalMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeIntervalType.All), new DelegateCommand(() => { CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType.All); })
                , null);
            mainMenuItem.Children.Add(intervalMenu);

            //Add + This Month
            intervalMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeIntervalType.ThisMonth), new DelegateCommand(() => { CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType.ThisMonth); })
                , null);
            mainMenuItem.Children.Add(intervalMenu);

            //Add + This Week
            intervalMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeIntervalType.ThisWeek), new DelegateCommand(() =>
            {
                 CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType.ThisWeek);
            }), null);
            mainMenuItem.Children.Add(intervalMenu);

            //Add + Today
            intervalMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeIntervalType.Today), new DelegateCommand(() => { CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType.Today); })
                , null);
            mainMenuItem.Children.Add(intervalMenu);

           //Add + Last Month
            intervalMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeIntervalType.LastMonth), new DelegateCommand(() => { CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType.LastMonth); })
                , null);
            mainMenuItem.Children.Add(intervalMenu);

            //Add + Last Week
            intervalMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeIntervalType.LastWeek), new DelegateCommand(() => { CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType.LastWeek); })
                , null);
            mainMenuItem.Children.Add(intervalMenu);

            //Add + Yesterday
            intervalMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeIntervalType.Yesterday), new DelegateCommand(() => { CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType.Yesterday); })
                , null);
            mainMenuItem.Children.Add(intervalMenu);

            //Add + Last Hour
            intervalMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeIntervalType.LastHour), new DelegateCommand(() => { CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType.LastHour); })
                , null);
            mainMenuItem.Children.Add(intervalMenu);

            //Add Main Menu Option
            menus.Add(mainMenuItem);

            IntervalMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menus);
        }

        /// <summary>
        /// Each item marks itself checked, stores its span in SelectedAppendBackInterval for the
        /// plain toolbar command, and runs the append at once. The forward, back and expand menus
        /// below repeat the same pattern.
        /// </summary>
        private void InitAppendBackMenuItems()
        {
            List<BaseMenuItemViewModel> menus = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelAppendBack", null, null);

            //Add + Second
            BaseMenuItemViewModel timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Second), new DelegateCommand(() =>
            {
                // mainMenuItem is captured by the closure, so selection is updated on this menu's
                // children even though they are added after the lambda is created.
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Second));
                SelectedAppendBackInterval = TimeSpanEnum.Second;
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum.Second);
            }), null);

            mainMenuItem.Children.Add(timeSpanMenu);
            BaseMenuItemViewModel defaultTimeSpanMenu = timeSpanMenu;

            //Add + Minute
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Minute), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Minute));
                SelectedAppendBackInterval = TimeSpanEnum.Minute;
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum.Minute);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Hour
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Hour), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Hour));
                SelectedAppendBackInterval = TimeSpanEnum.Hour;
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum.Hour);
            }), null);

            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Day
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Day), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Day));
                SelectedAppendBackInterval = TimeSpanEnum.Day;
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum.Day);
            }), null);

            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Week
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Week), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Week));
                SelectedAppendBackInterval = TimeSpanEnum.Week;
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum.Week);
            }), null);

            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Month
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Month), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Month));
                SelectedAppendBackInterval = TimeSpanEnum.Month;
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum.Month);
            }), null);

            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Year
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Year), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Year));
                SelectedAppendBackInterval = TimeSpanEnum.Year;
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum.Year);
            }), null);

            mainMenuItem.Children.Add(timeSpanMenu);

            //Add Main Menu Option
            menus.Add(mainMenuItem);

            AppendBackMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menus);
            // The first child is marked selected after the collection is assigned. The commands
            // mark items by title through TopMenuUpdateSelection.
            defaultTimeSpanMenu.IsSelected = true;
        }

        /// <summary>
        /// Same pattern as the append back menu, driving SelectedAppendForwardInterval and
        /// therefore the span AppendForwardCommand uses.
        /// </summary>
        private void InitAppendForwardMenuItems()
        {
            List<BaseMenuItemViewModel> menus = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelAppendForward", null, null);

            //Add + Second
            BaseMenuItemViewModel timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Second), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Second));
                SelectedAppendForwardInterval = TimeSpanEnum.Second;
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum.Second);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);
            BaseMenuItemViewModel defaultTimeSpanMenu = timeSpanMenu;

            //Add + Minute
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Minute), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Minute));
                SelectedAppendForwardInterval = TimeSpanEnum.Minute;
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum.Minute);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Hour
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Hour), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Hour));
                SelectedAppendForwardInterval = TimeSpanEnum.Hour;
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum.Hour);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Day
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Day), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Day));
                SelectedAppendForwardInterval = TimeSpanEnum.Day;
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum.Day);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Week
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Week), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Week));
                SelectedAppendForwardInterval = TimeSpanEnum.Week;
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum.Week);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Month
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Month), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Month));
                SelectedAppendForwardInterval = TimeSpanEnum.Month;
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum.Month);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Year
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Year), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Year));
                SelectedAppendForwardInterval = TimeSpanEnum.Year;
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum.Year);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add Main Menu Option
            menus.Add(mainMenuItem);

            AppendForwardMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menus);
            defaultTimeSpanMenu.IsSelected = true;
        }

        /// <summary>
        /// Same pattern for the plain back shift. The chosen span is what BackCommand uses the next
        /// time it runs.
        /// </summary>
        private void InitBackMenuItems()
        {
            List<BaseMenuItemViewModel> menus = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelBack", null, null);

            //Add + Second
            BaseMenuItemViewModel timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Second), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Second));
                SelectedBackInterval = TimeSpanEnum.Second;
                CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum.Second);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);
            BaseMenuItemViewModel defaultTimeSpanMenu = timeSpanMenu;

            //Add + Minute
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Minute), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Minute));
                SelectedBackInterval = TimeSpanEnum.Minute;
                CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum.Minute);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Hour
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Hour), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Hour));
                SelectedBackInterval = TimeSpanEnum.Hour;
                CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum.Hour);
            })
            , null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Day
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Day), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Day));
                SelectedBackInterval = TimeSpanEnum.Day;
                CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum.Day);
            })
            , null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Week
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Week), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Week));
                SelectedBackInterval = TimeSpanEnum.Week;
                CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum.Week);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Month
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Month), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Month));
                SelectedBackInterval = TimeSpanEnum.Month;
                CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum.Month);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Year
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Year), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Year));
                SelectedBackInterval = TimeSpanEnum.Year;
                CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum.Year);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add Main Menu Option
            menus.Add(mainMenuItem);

            BackMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menus);
            defaultTimeSpanMenu.IsSelected = true;
        }

        /// <summary>
        /// Same pattern for the plain forward shift. The chosen span feeds ForwardCommand.
        /// </summary>
        private void InitForwardMenuItems()
        {
            List<BaseMenuItemViewModel> menus = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelForward", null, null);

            //Add + Second
            BaseMenuItemViewModel timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Second), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Second));
                SelectedForwardInterval = TimeSpanEnum.Second;
                CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum.Second);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);
            BaseMenuItemViewModel defaultTimeSpanMenu = timeSpanMenu;

            //Add + Minute
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Minute), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Minute));
                SelectedForwardInterval = TimeSpanEnum.Minute;
                CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum.Minute);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Hour
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Hour), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Hour));
                SelectedForwardInterval = TimeSpanEnum.Hour;
                CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum.Hour);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Day
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Day), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Day));
                SelectedForwardInterval = TimeSpanEnum.Day;
                CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum.Day);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Week
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Week), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Week));
                SelectedForwardInterval = TimeSpanEnum.Week;
                CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum.Week);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Month
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Month), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Month));
                SelectedForwardInterval = TimeSpanEnum.Month;
                CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum.Month);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add + Year
            timeSpanMenu = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Year), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(TimeSpanEnum.Year));
                SelectedForwardInterval = TimeSpanEnum.Year;
                CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum.Year);
            }), null);
            mainMenuItem.Children.Add(timeSpanMenu);

            //Add Main Menu Option
            menus.Add(mainMenuItem);

            ForwardMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menus);
            defaultTimeSpanMenu.IsSelected = true;
        }

        /// <summary>
        /// Same pattern for zoom-out levels, storing the choice in SelectedZoomOutLevel for
        /// ExpandTimeIntervalCommand.
        /// </summary>
        private void InitExpandTimeIntervalMenuItems()
        {
            List<BaseMenuItemViewModel> menus = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelExpandTimeInterval", null, null);

            //Add + 1.5
            BaseMenuItemViewModel zoomOutLevelMenu = new BaseMenuItemViewModel(EnumHelper.Description(ZoomOutLevelEnum.X1_5), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(ZoomOutLevelEnum.X1_5));
                SelectedZoomOutLevel = ZoomOutLevelEnum.X1_5;
                CalculateStartEndTimeAccordingExpandTimeIntervalAndRunQuery(ZoomOutLevelEnum.X1_5);
            }), null);
            mainMenuItem.Children.Add(zoomOutLevelMenu);

            //Add + 2
            zoomOutLevelMenu = new BaseMenuItemViewModel(EnumHelper.Description(ZoomOutLevelEnum.X2), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(ZoomOutLevelEnum.X2));
                SelectedZoomOutLevel = ZoomOutLevelEnum.X2;
                CalculateStartEndTimeAccordingExpandTimeIntervalAndRunQuery(ZoomOutLevelEnum.X2);
            }), null);
            mainMenuItem.Children.Add(zoomOutLevelMenu);
            // The x2 item is the default, matching the initial _selectedZoomOutLevel.
            BaseMenuItemViewModel defaultZoomOutLevelMenu = zoomOutLevelMenu;

            //Add + 3
            zoomOutLevelMenu = new BaseMenuItemViewModel(EnumHelper.Description(ZoomOutLevelEnum.X3), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(ZoomOutLevelEnum.X3));
                SelectedZoomOutLevel = ZoomOutLevelEnum.X3;
                CalculateStartEndTimeAccordingExpandTimeIntervalAndRunQuery(ZoomOutLevelEnum.X3);
            }), null);
            mainMenuItem.Children.Add(zoomOutLevelMenu);

            //Add + 4
            zoomOutLevelMenu = new BaseMenuItemViewModel(EnumHelper.Description(ZoomOutLevelEnum.X4), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(ZoomOutLevelEnum.X4));
                SelectedZoomOutLevel = ZoomOutLevelEnum.X4;
                CalculateStartEndTimeAccordingExpandTimeIntervalAndRunQuery(ZoomOutLevelEnum.X4);
            }), null);
            mainMenuItem.Children.Add(zoomOutLevelMenu);

            //Add + 5
            zoomOutLevelMenu = new BaseMenuItemViewModel(EnumHelper.Description(ZoomOutLevelEnum.X5), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(ZoomOutLevelEnum.X5));
                SelectedZoomOutLevel = ZoomOutLevelEnum.X5;
                CalculateStartEndTimeAccordingExpandTimeIntervalAndRunQuery(ZoomOutLevelEnum.X5);
            }), null);
            mainMenuItem.Children.Add(zoomOutLevelMenu);

            //Add + 10
            zoomOutLevelMenu = new BaseMenuItemViewModel(EnumHelper.Description(ZoomOutLevelEnum.X10), new DelegateCommand(() =>
            {
                TopMenuUpdateSelection(mainMenuItem, EnumHelper.Description(ZoomOutLevelEnum.X10));
                SelectedZoomOutLevel = ZoomOutLevelEnum.X10;
                CalculateStartEndTimeAccordingExpandTimeIntervalAndRunQuery(ZoomOutLevelEnum.X10);
            }), null);
            mainMenuItem.Children.Add(zoomOutLevelMenu);

            //Add Main Menu Option
            menus.Add(mainMenuItem);

            ExpandTimeIntervalMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menus);
            defaultZoomOutLevelMenu.IsSelected = true;
        }
        /// <summary>
        /// Exactly the children whose title equals menuName become selected, and all others are
        /// cleared.
        /// </summary>
        private void TopMenuUpdateSelection(BaseMenuItemViewModel mainMenuItem, String menuName)
        {
            foreach (BaseMenuItemViewModel child in mainMenuItem.Children)
            {
                // Titles are compared as plain strings, so if two children shared a description,
                // both would be marked.
                if (child.Title == menuName)
                {
                    child.IsSelected = true;
                }
                else
                {
                    child.IsSelected = false;
                }
            }
        }

        private void SetSelectedAndAvaliableResolutions()
        {
            // The current selection is read first because SetAvailableResolutions clears
            // _selectedResolution. Reversing these two steps would always lose the previous
            // choice.
            var currentResolution = SelectedResolution;
            SetAvailableResolutions();
            SelectedResolution = SetResolutionThatMatchesTimeInterval(currentResolution);
        }

        /// <summary>
        /// Builds the choices for the current range: the synchronized resolutions from the helper,
        /// or the stored one as a fallback, then Listed appended last. A non-positive
        /// wishedNumPoints means the global wished count is used, while InitData passes its own
        /// computed point count.
        /// </summary>
        protected override void SetAvailableResolutions(int wishedNumPoints = 0)
        {
            int wishedNumOfPoints = (wishedNumPoints > 0) ? (wishedNumPoints) : (Globals.GetWishedNumOfPoints(null));
            var avaliableResolutions = IntervalSynchronizedUtils.GetIntervalSynchronizedFromTimeInterval(_selectedStartDate, _selectedEndDate, wishedNumOfPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.MaxDurationHoursForResolutionsLessThanOneMinute);

            List<ValueAndDescription> temporaryAvailableResolutions = new List<ValueAndDescription>();

            // When no synchronized resolution fits the range, the view's stored resolution is
            // offered, so the list never holds only Listed while a stored resolution exists.
            if (avaliableResolutions.Count == 0 && ViewDataSource != null && ViewDataSource.Resolution != null)
            {
                avaliableResolutions.Add(ViewDataSource.Resolution.SyncIntervalEnum);

            }

            // Each resolution becomes a value and description pair for the selection list.
            foreach (var resolution in avaliableResolutions)
            {
                var patternItem = new ValueAndDescription();
                patternItem.Value = resolution;
                patternItem.Description = EnumHelper.Description(resolution);
                temporaryAvailableResolutions.Add(patternItem);
            }

            // Listed goes last, after the synchronized choices.
            var listedResolution = new ValueAndDescription();
            listedResolution.Value = IntervalSynchronized.Listed;
            listedResolution.Description = EnumHelper.Description(IntervalSynchronized.Listed);
            temporaryAvailableResolutions.Add(listedResolution);

            // The list is built separately and assigned in one step, then both properties are
            // announced together.
            _availableResolutions = temporaryAvailableResolutions;
            // The selection is cleared here, which disables the query commands, until a caller
            // assigns a resolution again.
            _selectedResolution = null;

            RaisePropertyChanged("AvailableResolutions", "SelectedResolution");
        }

        private IntervalSynchronized? SetResolutionThatMatchesTimeInterval(IntervalSynchronized? currentResolution)
        {
            int wishedNumOfPoints = Globals.GetWishedNumOfPoints(null);
            //pick new resolution so full height can be drawn if current is not eligible according to new time frame
            IntervalSynchronized? retValue = currentResolution;
            // Falls back to Listed when there is no current resolution, or when the current one is
            // not valid for the new start and end. Listed always exists because
            // SetAvailableResolutions appends it.
            if (currentResolution == null || !IntervalSynchronizedUtils.IsResolutionValidForGivenTimeInterval(SelectedStartDate, SelectedEndDate, currentResolution.Value, wishedNumOfPoints, 6))
            {
                retValue = IntervalSynchronized.Listed;
            }

            return retValue;
        }

        /// <summary>
        /// Disabled while a query runs or charts load. The field is null until the Actions menu is
        /// first built, and until then the call does nothing.
        /// </summary>
        private void SetIsEnabledCloneViewMenuItem()
        {
            if (_cloneViewMenuItem != null)
            {
                _cloneViewMenuItem.IsEnabled = !(_isQueryRunning || _isDataLoading);
            }
        }

        /// <summary>
        /// Re-evaluates the range commands and enables each dropdown's parent item with the same
        /// CanExecuteQueryCommandHandler result, so menus and toolbar buttons stay in step.
        /// </summary>
        protected override void RaiseDisableEnableTopMenuPanel()
        {
            QueryCommand.RaiseCanExecuteChanged();
            BackCommand.RaiseCanExecuteChanged();
            AppendBackCommand.RaiseCanExecuteChanged();
            ForwardCommand.RaiseCanExecuteChanged();
            AppendForwardCommand.RaiseCanExecuteChanged();
            ExpandTimeIntervalCommand.RaiseCanExecuteChanged();

            // The result is computed once, after the commands are refreshed, and applied to every
            // parent item.
            bool executeQuery = CanExecuteQueryCommandHandler();
            // Index 0 of each collection is the single parent item, so disabling it disables the
            // whole submenu.
            TabHeaderMenuItems[0].IsEnabled = executeQuery;
            IntervalMenuItems[0].IsEnabled = executeQuery;
            AppendBackMenuItems[0].IsEnabled = executeQuery;
            AppendForwardMenuItems[0].IsEnabled = executeQuery;
            ForwardMenuItems[0].IsEnabled = executeQuery;
            BackMenuItems[0].IsEnabled = executeQuery;
            ExpandTimeIntervalMenuItems[0].IsEnabled = executeQuery;
        }

        protected override void ChangeName()
        {
            // The dialog is seeded with the container's name, not this pane's.
            string displayName = _investigationDialogController.RenameCommand(_investegationViewContainer.DisplayName);
            // A rename goes through only when the name is non-blank and differs from the current
            // one. It is also copied to the master and its data source.
            if (!String.IsNullOrWhiteSpace(displayName) && !_investegationViewContainer.DisplayName.Equals(displayName))
            {
                // The comparison is case-sensitive, so a change of case alone counts as a rename.
                _investegationViewContainer.DisplayName = displayName;

                if (_investegationViewContainer.MasterVM != null)
                {
                    _investegationViewContainer.MasterVM.DisplayName = displayName;
                    _investegationViewContainer.MasterVM.ViewDataSource.DisplayName = displayName;
                }

            }
        }

        /// <summary>
        /// Collects a measurement point for each available feeder of each mapped selected
        /// component, converts the range to UTC, and publishes a switch to the scheduling module
        /// carrying them. The server is resolved from the first component only, which
        /// CanCreateNewTask keeps unambiguous. Exceptions are logged and no switch happens.
        /// </summary>
        private void CreateNewTask()
        {
            try
            {
                // With no selected components the method does nothing.
                if (_viewDataSource.SelectedComponents.Count > 0)
                {
                    // Nothing is published when there are no components or the server is not
                    // connected.
                    var serverNode = _viewDataSource.SelectedComponents.First();

                    var server = _investigationService.GetDataService().GetRootServerByURL(serverNode.Item1);
                    if (server != null && server.ConnectionState == ConnectionState.LoggedIn)
                    {
                        var selectedComponentsAndTags = new List<ComponentMeasurementPoint>();
                        foreach (var item in _viewDataSource.SelectedComponents)
                        {
                            SystemElectricalMap currentElectricalMap;
                            // Components with no electrical map add no measurement points. Each
                            // mapped feeder adds one point.
                            if (_viewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent.TryGetValue(item.Item2, out currentElectricalMap))
                            {
                                foreach (var feederIndex in currentElectricalMap.GetAvailableFeeders())
                                {
                                    // Example: component A with feeders 1 and 2 plus component B
                                    // without a map give two points, both for A.
                                    var componentMeasurementPoint = new ComponentMeasurementPoint(item.Item2,  feederIndex);
                                    selectedComponentsAndTags.Add(componentMeasurementPoint);
                                }
                            }
                        }
                        var selectedComponentsAndTagsCollection = new TaskSelectedComponentsAndTags(selectedComponentsAndTags);

                        // The local range is wrapped and converted to UTC. The UTC offset sent
                        // along is the one in force at the UTC start.
                        var startTime = new PQZDateTime(SelectedStartDate);
                        var endTime = new PQZDateTime(SelectedEndDate);
                        var utcStartTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(startTime);
                        var utcEndTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(endTime);
                        var newDataMeasurementTagArg = new SwitchToTasksArgs(utcStartTime, utcEndTime, LocalizationSettings.Instance.UtcOffset.GetUtcOffset(utcStartTime.DateTime), server.GetServerCompositeKey(), Guid.Empty, selectedComponentsAndTagsCollection);

                        var args = new SwitchModulesEventsArgs("ScheduleModule", newDataMeasurementTagArg);

                        _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(args);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// A task is offered only when every selected component sits on one server and scheduling
        /// is allowed on that server.
        /// </summary>
        private bool CanCreateNewTask()
        {
            return !HasMoreOneServer() && CanRunTask();
        }

        private bool CanRunTask()
        {
            // Only the first component's server is checked. HasMoreOneServer guarantees that it is
            // the only one.
            Server rootServer = null;
            foreach (var item in _viewDataSource.SelectedComponents)
            {
                rootServer = _investigationService.GetDataService().GetRootServerByURL(item.Item1);
                break;
            }

            // With no selected components, or with a URL that resolves to no server, no task can
            // be created.
            if (rootServer == null)
            {
                return false;
            }

            // Scheduling rights are checked against that server's ID and URL.
            return ((IUISecurityProvider)_securityService).Validate(SecurityActions.Scheduling, rootServer.InnerID, rootServer.URL) == SecurityState.Allowed;
        }

        private bool HasMoreOneServer()
        {
            // URLs are compared with the default string comparer, so URLs that differ only in case
            // count as different servers. An empty selection gives false.
            HashSet<String> serversHolder = new HashSet<String>();
            foreach (var item in _viewDataSource.SelectedComponents)
            {
                serversHolder.Add(item.Item1);
            }

            return serversHolder.Count > 1;
        }

        /// <summary>
        /// The dialog controller receives the live data source.
        /// </summary>
        private void SaveViewAsTemplate()
        {
            _investigationDialogController.SaveInvestigationViewAsTemplateCommand(_viewDataSource);
        }

        /// <summary>
        /// Templates need an idle view whose charts reference at most one measurement component.
        /// </summary>
        private bool CanSaveTemplate()
        {
            return (!_isQueryRunning && !_isDataLoading && !IsViewContainsMoreThanOneComponent());
        }

        /// <summary>
        /// IDs are collected across all charts into a set, so several charts of one component still
        /// count once. A view with no charts counts as having at most one.
        /// </summary>
        private bool IsViewContainsMoreThanOneComponent()
        {
            HashSet<Guid> measurementComponentIDs = new HashSet<Guid>();
            foreach (ChartDataSourceBase chartDataSource in _viewDataSource.ChartsContainer)
            {
                foreach (Guid componentID in chartDataSource.GetAllComponentsIDs())
                {
                    measurementComponentIDs.Add(componentID);
                }
            }

            return measurementComponentIDs.Count > 1;
        }

        /// <summary>
        /// Uses this pane's own ID as MasterID. The item is offered only while no slave is visible.
        /// </summary>
        private void AddSlavePaneWizard()
        {
            SlaveActionsEventsArgs args = new SlaveActionsEventsArgs()
            {
                MasterID = ID,
                SlaveAction = SlaveActions.AddSlaveWizard
            };

            _eventAggregator.GetEvent<SlaveActionsEvent>().Publish(args);
        }

        /// <summary>
        /// The clone is published before the slave action, so handlers receive the copied view
        /// first. Both events carry the master's ID.
        /// </summary>
        private void OpenSlavePaneInNewView()
        {
            CloneSlaveView();

            SlaveActionsEventsArgs args = new SlaveActionsEventsArgs()
            {
                MasterID = _investegationViewContainer.MasterVM.ID,
                SlaveAction = SlaveActions.OpenSlaveInNewView
            };

            _eventAggregator.GetEvent<SlaveActionsEvent>().Publish(args);
        }

        /// <summary>
        /// Asks for the slave to be closed under the master's ID, and this pane does nothing else
        /// here.
        /// </summary>
        private void CloseSlavePane()
        {
            SlaveActionsEventsArgs args = new SlaveActionsEventsArgs()
            {
                MasterID = _investegationViewContainer.MasterVM.ID,
                SlaveAction = SlaveActions.CloseSlaveInNewView
            };

            _eventAggregator.GetEvent<SlaveActionsEvent>().Publish(args);
        }

        /// <summary>
        /// Decides from the stored flag rather than from each chart, so all trend charts of the
        /// master switch the same way.
        /// </summary>
        private void ShowHideSlaveRangeMarker()
        {

            foreach (var provider in _investegationViewContainer.MasterVM.GetChartProviders())
            {
                TrendChartBehavior trendProvider = provider as TrendChartBehavior;

                if (trendProvider != null)
                {
                    if (ViewDisplaySettings.IsSlaveRangeAdornerVisible)
                    {
                        trendProvider.HideAdorner();
                    }
                    else
                    {
                        trendProvider.ShowAdorner();
                    }
                }
            }

            // The stored flag toggles after the adorners are shown or hidden, and the menu is
            // rebuilt so its caption matches.
            ViewDisplaySettings.IsSlaveRangeAdornerVisible = !ViewDisplaySettings.IsSlaveRangeAdornerVisible;

            InitViewTopPanelMenuItems();

        }
        #endregion

        #region Event Handlers

        #region InvestigationViewChart

        /// <summary>
        /// A null or unknown ID does nothing. Otherwise the chart is unhooked and cleaned up before
        /// it is removed from the map, the visible list and the stored data source list, so it can
        /// no longer report query starts to this view.
        /// </summary>
        internal override void DeleteInvestigationViewChart(Guid? investigationViewChartID)
        {
            ChartViewModelBase chartViewModel;
            if (investigationViewChartID != null && _chartsViewModelMap.TryGetValue((Guid)investigationViewChartID, out chartViewModel))
            {
                chartViewModel.NotifyParentViewQueryStartedEvent -= ChartDataQueryStartedEventHandler;
                chartViewModel.CleanUp();
                _chartsViewModelMap.Remove((Guid)investigationViewChartID);
                ChartsContainer.Remove(chartViewModel);
                _viewDataSource.ChartsContainer.Remove(chartViewModel.ChartDataSource);
                // With no charts left, the master adorner is marked as absent.
                if (ChartsContainer.Count == 0)
                {
                    _investegationViewContainer.IsMasterAdornerExist = false;
                }

                // Only the field is cleared, so no SelectedItem notification is raised for the
                // deleted chart.
                if (_selectedItem != null)
                {
                    if (_selectedItem.ID.Equals((Guid)investigationViewChartID))
                    {
                        _selectedItem = null;
                    }
                }
                // Removing a chart can change the component count, so the template check is
                // re-evaluated, and the crosshair item is rechecked against the remaining charts.
                SaveViewAsATemplateCommand.RaiseCanExecuteChanged();
                CreateNewTaskCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("IsViewTopPanelEnabled");
                CheckTrendExistToDisableMenuButton();
            }

        }

        #endregion

        #region SelectedTimeChanges

        /// <summary>
        /// Ranges are built in local time. All keeps the previous range if the data-range request
        /// fails or returns nothing, and the query still runs on that range.
        /// </summary>
        private async void CalculateStartEndTimeAccordingTimeIntervalTypeAndRunQuery(TimeIntervalType _selectedTimeIntervalType)
        {
            try
            {
                // utcNow holds the current time already converted to local, and every preset below
                // is built from it.
                DateTime utcNow = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(PQZDateTime.UtcNowTelroLor).DateTime;
                switch (_selectedTimeIntervalType)
                {
                    case TimeIntervalType.All:
                       
                        // When run from a menu command on the UI thread, the continuation after
                        // this await returns to that thread, so the field writes and QueryCommand
                        // run there like the other presets.
                        var startEndTimeResult = await _investigationService.GetComponentsDataStartEndTimeAsync(_viewDataSource.SelectedComponents, CancellationToken.None);
                        if (startEndTimeResult.ResponseStatus == PQZStatus.OK && startEndTimeResult.Response != null)
                        {
                            var startDateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startEndTimeResult.Response.Item1);
                            var endDateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startEndTimeResult.Response.Item2);
                            _selectedStartDate = startDateTime.DateTime;
                            _selectedEndDate = endDateTime.DateTime;
                        }
                        break;
                    case TimeIntervalType.ThisMonth:
                        // Example: at 14:20:10.5 on the 15th, ThisMonth spans the 1st at 00:00 to
                        // the 15th at 14:20:10.5, and Today spans the 15th at 00:00 to 14:20:10.5,
                        // keeping the milliseconds.
                        _selectedStartDate = new DateTime(utcNow.Year, utcNow.Month, 1);
                        _selectedEndDate = utcNow;
                        break;
                    case TimeIntervalType.ThisWeek:
                        _selectedStartDate = DateTimeUtils.GetStartOfWeekDateTime(utcNow, LocalizationSettings.Instance.WeekStartsAt);
                        _selectedEndDate = utcNow;
                        break;
                    case TimeIntervalType.Today:
                        _selectedStartDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day);
                        _selectedEndDate = utcNow;
                        break;
                    case TimeIntervalType.LastMonth:
                        // LastMonth and LastWeek end at today's local midnight and reach back 30
                        // or 7 days.
                        _selectedEndDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day);
                        _selectedStartDate = SelectedEndDate.AddDays(-30);
                        break;
                    case TimeIntervalType.LastWeek:
                        // Example: at 14:20 on the 15th, LastWeek spans the 8th at 00:00 to the
                        // 15th at 00:00, so today's hours are left out.
                        _selectedEndDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day);
                        _selectedStartDate = SelectedEndDate.AddDays(-7);
                        break;
                    case TimeIntervalType.Yesterday:
                        // Yesterday and LastHour end at the current second, with the milliseconds
                        // dropped.
                        _selectedEndDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day, utcNow.Hour, utcNow.Minute, utcNow.Second);
                        // Yesterday is the 24 hours before now, not the previous calendar day.
                        // LastHour at 14:20:10.5 spans 13:20:10 to 14:20:10.
                        _selectedStartDate = SelectedEndDate.AddDays(-1);
                        break;
                    case TimeIntervalType.LastHour:
                        _selectedEndDate = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day, utcNow.Hour, utcNow.Minute, utcNow.Second);
                        _selectedStartDate = SelectedEndDate.AddHours(-1);
                        break;
                }

                RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
                // Presets change the width, so the resolution list is recomputed before querying.
                SetSelectedAndAvaliableResolutions();

                IsQueryRunning = true;
                QueryCommand.Execute();
            }
            catch (Exception ex)
            {
                // A failure clears the running flag so the range commands become usable again.
                IsQueryRunning = false;
                _logger.Log("Failed to change interval and run a query: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Back and Forward shift both bounds by the same span. The width is unchanged, so the
        /// resolution is left as it is.
        /// </summary>
        private void CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum timeSpan)
        {
            try
            {
                switch (timeSpan)
                {
                    case TimeSpanEnum.Second:
                        // Example: 10:00–12:00 with Hour becomes 09:00–11:00, and the two-hour
                        // width is kept.
                        _selectedStartDate = _selectedStartDate.AddSeconds(-1);
                        _selectedEndDate = _selectedEndDate.AddSeconds(-1);
                        break;
                    case TimeSpanEnum.Minute:
                        _selectedStartDate = _selectedStartDate.AddMinutes(-1);
                        _selectedEndDate = _selectedEndDate.AddMinutes(-1);
                        break;
                    case TimeSpanEnum.Hour:
                        _selectedStartDate = _selectedStartDate.AddHours(-1);
                        _selectedEndDate = _selectedEndDate.AddHours(-1);
                        break;
                    case TimeSpanEnum.Day:
                        _selectedStartDate = _selectedStartDate.AddDays(-1);
                        _selectedEndDate = _selectedEndDate.AddDays(-1);
                        break;
                    case TimeSpanEnum.Week:
                        _selectedStartDate = _selectedStartDate.AddDays(-7);
                        _selectedEndDate = _selectedEndDate.AddDays(-7);
                        break;
                    case TimeSpanEnum.Month:
                        // AddMonths and AddYears clamp to the last day of the target month. When
                        // one bound falls on a day that a shorter month lacks, the two bounds can
                        // move by different numbers of days.
                        _selectedStartDate = _selectedStartDate.AddMonths(-1);
                        _selectedEndDate = _selectedEndDate.AddMonths(-1);
                        break;
                    case TimeSpanEnum.Year:
                        _selectedStartDate = _selectedStartDate.AddYears(-1);
                        _selectedEndDate = _selectedEndDate.AddYears(-1);
                        break;
                }

                RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");

                IsQueryRunning = true;
                QueryCommand.Execute();
            }
            catch (Exception ex)
            {
                IsQueryRunning = false;
                _logger.Log("Failed to perform back and run a query: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Append Back moves only the start, so the range widens and the resolutions are
        /// recomputed.
        /// </summary>
        private void CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum timeSpan)
        {
            try
            {
                switch (timeSpan)
                {
                    case TimeSpanEnum.Second:
                        // Example: 10:00–12:00 with Day becomes 10:00 on the previous day to
                        // 12:00, a 26-hour range.
                        _selectedStartDate = _selectedStartDate.AddSeconds(-1);
                        break;
                    case TimeSpanEnum.Minute:
                        _selectedStartDate = _selectedStartDate.AddMinutes(-1);
                        break;
                    case TimeSpanEnum.Hour:
                        _selectedStartDate = _selectedStartDate.AddHours(-1);
                        break;
                    case TimeSpanEnum.Day:
                        _selectedStartDate = _selectedStartDate.AddDays(-1);
                        break;
                    case TimeSpanEnum.Week:
                        _selectedStartDate = _selectedStartDate.AddDays(-7);
                        break;
                    case TimeSpanEnum.Month:
                        _selectedStartDate = _selectedStartDate.AddMonths(-1);
                        break;
                    case TimeSpanEnum.Year:
                        _selectedStartDate = _selectedStartDate.AddYears(-1);
                        break;
                }

                RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
                SetSelectedAndAvaliableResolutions();

                IsQueryRunning = true;
                QueryCommand.Execute();
            }
            catch (Exception ex)
            {
                IsQueryRunning = false;
                _logger.Log("Failed to perform append back and run a query: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Mirror of the back shift: both bounds move later by the chosen span and the resolution
        /// is kept. The end may move past the current time.
        /// </summary>
        private void CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum timeSpan)
        {
            try
            {
                switch (timeSpan)
                {
                    case TimeSpanEnum.Second:
                        _selectedEndDate = _selectedEndDate.AddSeconds(1);
                        _selectedStartDate = _selectedStartDate.AddSeconds(1);
                        break;
                    case TimeSpanEnum.Minute:
                        _selectedEndDate = _selectedEndDate.AddMinutes(1);
                        _selectedStartDate = _selectedStartDate.AddMinutes(1);
                        break;
                    case TimeSpanEnum.Hour:
                        _selectedEndDate = _selectedEndDate.AddHours(1);
                        _selectedStartDate = _selectedStartDate.AddHours(1);
                        break;
                    case TimeSpanEnum.Day:
                        _selectedEndDate = _selectedEndDate.AddDays(1);
                        _selectedStartDate = _selectedStartDate.AddDays(1);
                        break;
                    case TimeSpanEnum.Week:
                        _selectedEndDate = _selectedEndDate.AddDays(7);
                        _selectedStartDate = _selectedStartDate.AddDays(7);
                        break;
                    case TimeSpanEnum.Month:
                        _selectedEndDate = _selectedEndDate.AddMonths(1);
                        _selectedStartDate = _selectedStartDate.AddMonths(1);
                        break;
                    case TimeSpanEnum.Year:
                        _selectedEndDate = _selectedEndDate.AddYears(1);
                        _selectedStartDate = _selectedStartDate.AddYears(1);
                        break;
                }

                RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");

                IsQueryRunning = true;
                QueryCommand.Execute();
            }
            catch (Exception ex)
            {
                IsQueryRunning = false;
                _logger.Log("Failed to perform forward and run a query: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Moves only the end later, widening the range, so the resolutions are recomputed as in
        /// the append back path. Example: 10:00–12:00 with Week keeps its start and ends seven days
        /// later at 12:00.
        /// </summary>
        private void CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum timeSpan)
        {
            try
            {
                switch (timeSpan)
                {
                    case TimeSpanEnum.Second:
                        _selectedEndDate = _selectedEndDate.AddSeconds(1);
                        break;
                    case TimeSpanEnum.Minute:
                        _selectedEndDate = _selectedEndDate.AddMinutes(1);
                        break;
                    case TimeSpanEnum.Hour:
                        _selectedEndDate = _selectedEndDate.AddHours(1);
                        break;
                    case TimeSpanEnum.Day:
                        _selectedEndDate = _selectedEndDate.AddDays(1);
                        break;
                    case TimeSpanEnum.Week:
                        _selectedEndDate = _selectedEndDate.AddDays(7);
                        break;
                    case TimeSpanEnum.Month:
                        _selectedEndDate = _selectedEndDate.AddMonths(1);
                        break;
                    case TimeSpanEnum.Year:
                        _selectedEndDate = _selectedEndDate.AddYears(1);
                        break;
                }

                RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
                SetSelectedAndAvaliableResolutions();

                IsQueryRunning = true;
                QueryCommand.Execute();
            }
            catch (Exception ex)
            {
                IsQueryRunning = false;
                _logger.Log("Failed to perform append forward and run a query: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Only refreshes the resolution list for a hand-edited range. The query waits until
        /// QueryCommand runs.
        /// </summary>
        private void OnTimeRangeLostFocus()
        {
            SetSelectedAndAvaliableResolutions();
        }

        private void CalculateStartEndTimeAccordingExpandTimeIntervalAndRunQuery(ZoomOutLevelEnum zoomOutLevel)
        {
            try
            {
                double zoomRatio = 0;
                switch (zoomOutLevel)
                {
                    case ZoomOutLevelEnum.X1_5:
                        zoomRatio = 1.5;
                        break;
                    case ZoomOutLevelEnum.X2:
                        zoomRatio = 2;
                        break;
                    case ZoomOutLevelEnum.X3:
                        zoomRatio = 3;
                        break;
                    case ZoomOutLevelEnum.X4:
                        zoomRatio = 4;
                        break;
                    case ZoomOutLevelEnum.X5:
                        zoomRatio = 5;
                        break;
                    case ZoomOutLevelEnum.X10:
                        zoomRatio = 10;
                        break;
                    // Any other level falls back to a factor of 2, the same as X2.
                    default:
                        zoomRatio = 2;
                        break;
                }

                // If the start ticks are smaller than the shift, the method returns before
                // changing anything, so the range is left as it was and no query runs.
                TimeSpan zoomRange = _selectedEndDate - _selectedStartDate;
                // Each side grows by half the extra width, so the range stays centred. For
                // example, a 10-hour range at ratio 2 gives (20h - 10h) / 2 = 5h, and the new
                // range spans 20 hours. At ratio 1.5 the same range gains 2.5h on each side.
                long difference = (long)((zoomRange.Ticks * zoomRatio - zoomRange.Ticks) / 2.0);

                //Can't go before DateTime.MinValue.
                if (_selectedStartDate.Ticks < difference)
                    return;

                _selectedStartDate = _selectedStartDate.AddTicks(-difference);
                _selectedEndDate = _selectedEndDate.AddTicks(difference);

                RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
                SetSelectedAndAvaliableResolutions();

                IsQueryRunning = true;
                QueryCommand.Execute();

                // A widened inverted pane asks the master to grow so that it contains it.
                if (DualPaneViewType == DualPaneViewType.Inverted)
                {
                    // The master check runs right after QueryCommand.Execute returns, against the
                    // fields already updated above, not after this pane's data arrives.
                    _investegationViewContainer.MasterVM.SlaveZoomOutPassedTheMasterFrameCheck();
                }


            }
            catch (Exception ex)
            {
                IsQueryRunning = false;
                _logger.Log("Failed to perform zoom out and run a query: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Also false while a query runs, so the history cannot move during a query.
        /// </summary>
        private bool CanNavigateNextTimeFrame()
        {
            return (_timeFramesHistory.CanMoveNext() && !_isQueryRunning);
        }

        private void NavigateNextTimeFrame()
        {
            // The guard is repeated here, so a direct call cannot move the history while a query
            // runs.
            if (!CanNavigateNextTimeFrame())
            {
                return;
            }

            SetStartTimeEndTimeFromTimeFrameHistoryAndRunQuery(true);
        }

        private bool CanNavigatePreviousTimeFrame()
        {
            return (_timeFramesHistory.CanMoveBack() && !_isQueryRunning);
        }

        private void NavigatePreviousTimeFrame()
        {
            if (!CanNavigatePreviousTimeFrame())
            {
                return;
            }

            SetStartTimeEndTimeFromTimeFrameHistoryAndRunQuery(false);
        }

        private void SetStartTimeEndTimeFromTimeFrameHistoryAndRunQuery(bool moveNext)
        {
            try
            {
                // If the history cannot move, nothing changes and no query runs.
                if (!(moveNext ? _timeFramesHistory.MoveNext() : _timeFramesHistory.MoveBack()))
                {
                    return;
                }

                Tuple<DateTime, DateTime> timeFrame = _timeFramesHistory.Current;
                _selectedStartDate = timeFrame.Item1;
                RaisePropertyChanged("SelectedStartDate");
                _selectedEndDate = timeFrame.Item2;
                RaisePropertyChanged("SelectedEndDate");

                SetSelectedAndAvaliableResolutions();

                IsQueryRunning = true;
                // Unlike the other paths, RunQuery is called directly, which skips
                // QueryCommandHandler's empty-view check and its dispatcher hop.
                RunQuery(false, true);
            }
            catch (Exception ex)
            {
                IsQueryRunning = false;
                _logger.Log("Failed to perform history query " + ex.Message, Category.Exception, Priority.Low);
            }
        }
        #endregion

        #region QueryCommand

        /// <summary>
        /// A query needs a chosen resolution and a range whose end is strictly after its start. An
        /// empty or reversed range disables every query command.
        /// </summary>
        private bool CanExecuteQueryCommandHandler()
        {
            bool retVal = true;
            if (!_selectedResolution.HasValue)
            {
                retVal = false;
            }

            if (SelectedEndDate <= SelectedStartDate)
            {
                retVal = false;
            }

            return retVal;
        }

        private void QueryCommandHandler()
        {
            // An empty view never starts a query. If a caller already set IsQueryRunning to true,
            // it is cleared in that case.
            if (ChartsContainer.Count > 0)
            {
                // The query is queued at Background priority and then run through the current
                // synchronization context, so RunQuery executes on the dispatcher thread after
                // pending UI work.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    Task.Factory.StartNew(() =>
                    {
                        RunQuery(true, true);
                    }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                }), DispatcherPriority.Background);
            }
            else
            {
                IsQueryRunning = false;
            }
        }

        private void RunQuery(bool isNeedToSaveHistory, bool isNeedToResizeTimeRanges = true)
        {
            // Callers must set IsQueryRunning to true before calling this. When it is false, this
            // path cancels every chart's pending query, unhooks the update handler and resets the
            // loading counters instead of querying.
            if (!_isQueryRunning)
            {
                foreach (ChartViewModelBase chartProvider in ChartsContainer)
                {
                    chartProvider.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
                    chartProvider.CancelChartDataQuery();
                }

                _isDataLoading = false;
                _currentLoadingItemsCounter = 0;
                _currentQueryItemsCount = 0;
                
                return;
            }

            if (!_selectedResolution.HasValue)
            {
                return;
            }

            DateTime valueStart = SelectedStartDate;
            // Local dates outside the PQZDateTime range are clamped to its limits before the UTC
            // conversion, so an extreme expand or shift does not fail when it is converted.
            PQZDateTime selectedStartDate = (valueStart < PQZDateTime.MinValue.DateTime) ? (PQZDateTime.MinValue) : (new PQZDateTime(SelectedStartDate));
            DateTime valueEnd = SelectedEndDate;
            PQZDateTime selectedEndDate = (valueEnd > PQZDateTime.MaxValue.DateTime) ? (PQZDateTime.MaxValue) : (new PQZDateTime(SelectedEndDate));
            // The clamped local range is written to the data source in UTC here, replacing
            // whatever the property setters stored.
            _viewDataSource.StartTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(selectedStartDate);
            _viewDataSource.EndTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(selectedEndDate);
            // For the Listed resolution the sample interval is derived from the range length and a
            // point count. For example, 1 day (86400 s) over 1440 wished points gives 60 s per
            // point.
            if (_selectedResolution == IntervalSynchronized.Listed)
            {
                PQZTimeSpan timeRange = _viewDataSource.EndTime - _viewDataSource.StartTime;
                if (ChartsContainer.Count > 0)
                {
                    foreach (var chart in ChartsContainer)
                    {
                        // The first trend chart found sets the interval from its own width and
                        // ends the loop. Non-trend charts keep overwriting the interval using a
                        // fixed 1920 width, so a trend chart anywhere in the container always
                        // wins.
                        if (chart is TrendChartViewModel)
                        {
                            int wishedNumOfPoints = Globals.GetWishedNumOfPoints(chart.GetChartWidth());
                            double timeIntervalInSeconds = timeRange.TotalSeconds / wishedNumOfPoints;
                            _viewDataSource.Resolution = new SyncInterval(timeIntervalInSeconds);
                            break;
                        }
                        else
                        {
                            int wishedNumOfPoints = Globals.GetWishedNumOfPoints(1920);
                            double timeIntervalInSeconds = timeRange.TotalSeconds / wishedNumOfPoints;
                            _viewDataSource.Resolution = new SyncInterval(timeIntervalInSeconds);
                        }
                    }
                }
            }
            else
            {
                // Synchronized resolutions are stored as their fixed interval.
                _viewDataSource.Resolution = new SyncInterval((IntervalSynchronized)_selectedResolution);
            }

            // A frame is pushed only when it differs from the current history entry, so re-running
            // the same range does not fill the stack with duplicates. Navigating through history
            // passes false, so that replay never adds new entries.
            if (_timeFramesHistory.IsEmpty || _timeFramesHistory.Current.Item1 != SelectedStartDate || _timeFramesHistory.Current.Item2 != SelectedEndDate)
            {
                if (isNeedToSaveHistory)
                {
                    _timeFramesHistory.Add(new Tuple<DateTime, DateTime>(SelectedStartDate, SelectedEndDate));
                }
            }

            // The counters are set before any chart is asked for data. A chart that reports back
            // synchronously then decrements a value that already holds the full count.
            _currentQueryItemsCount = ChartsContainer.Count;
            _currentLoadingItemsCounter = ChartsContainer.Count;
            _isDataLoading = true;
            InvalidateTimeSyncObject();
            foreach (ChartViewModelBase chartProvider in ChartsContainer)
            {
                // Each chart's handler is attached just before its request, and
                // ChartDataUpdatedEventHandler detaches it after the first update, so each chart
                // is counted once per query.
                chartProvider.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
                chartProvider.GetInvestigationViewChartData(false, true);
            }

            // Adorners and partner checks use the new range as soon as the requests are sent, not
            // after data arrives.
            MasterAndSlaveTimeChangeAdornerActions();

            if (DualPaneViewType == DualPaneViewType.Regular && _investegationViewContainer.IsSlaveVisible)
            {
                // A master pushes its new range to a visible slave, which clamps itself inside it.
                // An inverted pane instead checks whether it now sticks out of the master.
                _investegationViewContainer.SlaveVM.MasterTimeFramePassedTheSlaveTimeFrameCheck();
            }

            if (DualPaneViewType == DualPaneViewType.Inverted)
            {
                SlaveTimeFramePassedMasterTimeFrameCheck();
            }

            // The pending-change flag is cleared once a query has been issued for the current
            // range.
            IsSelectedTimeChanged = false;
        }

        #endregion
        /// <summary>
        /// Creates a view model for each stored chart data source that the security rules allow and
        /// maps it by data source ID. When there are stored charts, the view starts in its loading
        /// state.
        /// </summary>
        protected override void InitCharts()
        {
            if (_viewDataSource == null)
            {
                return;
            }
            if (_viewDataSource.ChartsContainer != null && _viewDataSource.ChartsContainer.Count > 0)
            {

                _isDataLoading = true;
                // The loading counter starts at the number of stored data sources, even those
                // whose chart is not created.
                _currentLoadingItemsCounter = _viewDataSource.ChartsContainer.Count();

                foreach (ChartDataSourceBase chartDataSource in _viewDataSource.ChartsContainer)
                {
                    if (chartDataSource.ChartDisplaySettings != null)
                    {
                        // Each stored chart with display settings takes the view's horizontal
                        // crosshair mode before its view model is created.
                        chartDataSource.ChartDisplaySettings.TrendHorizontalCrosshairMode = _viewDataSource.ViewDisplaySettings.TrendChartHorizontalCrosshairMode;
                    }

                    if (IsChartAllowedToBeCreated(chartDataSource))
                    {

                        ChartViewModelBase chartViewModel = _chartFactory.CreateChart(chartDataSource);
                        InitTimeRanges(chartViewModel);
                        // The query-started handler lets a chart that queries on its own mark the
                        // view busy. DeleteInvestigationViewChart removes it again.
                        chartViewModel.NotifyParentViewQueryStartedEvent += ChartDataQueryStartedEventHandler;
                        _chartsViewModelMap.Add(chartDataSource.ID, chartViewModel);
                        ChartsContainer.Add(chartViewModel);
                    }
                }

                // The first chart is selected and expanded.
                if (ChartsContainer.Count > 0)
                {
                    SelectedItem = ChartsContainer[0];
                    ChartsContainer[0].IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Unsupported chart types are still created when a view is loaded or cloned, but are never
        /// created for a newly inserted view.
        /// </summary>
        private bool IsChartAllowedToBeCreated(ChartDataSourceBase chartDataSource)
        {
            bool isChartTypeSupported = false;

            switch (chartDataSource.ChartType)
            {
                case ChartDisplayType.ScatterSwells:
                case ChartDisplayType.ScatterEvents:
                    isChartTypeSupported = _securityService.IsScatterChartSupported();
                    break;
                case ChartDisplayType.Phasor:
                    isChartTypeSupported = _securityService.IsPhasorChartSupported();
                    break;
                // PhasorCycle is always allowed, unlike Phasor, which depends on the security
                // service.
                case ChartDisplayType.PhasorCycle:
                    isChartTypeSupported = true;
                    break;
                default:
                    isChartTypeSupported = true;
                    break;
            }

            bool retValue = true;
            if (!isChartTypeSupported)
            {
                var currentMode = _mode;
                switch (currentMode)
                {
                    //Loading or cloning of views that contain UnSupported chart types.
                    case CreationMode.LoadFromWorkspace:
                    case CreationMode.Clone:
                        retValue = true;
                        break;
                    case CreationMode.InsertNew:
                        retValue = false;
                        break;
                    // Any other creation mode refuses unsupported types, as InsertNew does.
                    default:
                        retValue = false;
                        break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Each chart unhooks itself after its first update. The view's query ends when the last
        /// chart queried in this round has reported.
        /// </summary>
        private void ChartDataUpdatedEventHandler(object sender, EventArgs e)
        {

            ChartViewModelBase chartProvider = sender as ChartViewModelBase;

            if (chartProvider == null)
            {
                return;
            }

            chartProvider.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
            // Example: three charts queried give a count of 3, and the third update brings it to 0
            // and ends the query.
            _currentQueryItemsCount--;

            if (_currentQueryItemsCount == 0)
            {
                IsQueryRunning = false;
            }
        }

        /// <summary>
        /// Covers queries started by a chart on its own. Only the first such chart is tracked while
        /// no view query is running, and its completion clears IsQueryRunning.
        /// </summary>
        protected override void ChartDataQueryStartedEventHandler(object sender, EventArgs e)
        {
            ChartViewModelBase chartProvider = sender as ChartViewModelBase;

            if (chartProvider == null)
            {
                return;
            }

            // While a view query is running, chart-started queries are ignored, and the view
            // query's own counting ends the busy state.
            if (IsQueryRunning)
            {
                return;
            }

            IsQueryRunning = true;
            // A separate handler is used, so the view-query counter is not touched by this chart's
            // update.
            chartProvider.ChartDataUpdatedEvent += ChartDataQueryFinishedEventHandler;
        }

        /// <summary>
        /// The chart's first update removes this handler and ends the busy state, whether or not
        /// other charts are still loading.
        /// </summary>
        private void ChartDataQueryFinishedEventHandler(object sender, EventArgs e)
        {
            ChartViewModelBase chartProvider = sender as ChartViewModelBase;

            if (chartProvider == null)
            {
                return;
            }

            chartProvider.ChartDataUpdatedEvent -= ChartDataQueryFinishedEventHandler;
            IsQueryRunning = false;
        }

        #region Master And Slave Actions Events

        /// <summary>
        /// Returns true only for a regular pane without a slave, so the caller goes on to clone the
        /// view. Otherwise the drill goes to the slave (regular pane) or is republished as an
        /// across-time drill-in (inverted pane), and the clone is skipped.
        /// </summary>
        private bool MasterAndSlaveRightValidationRules(DrillInAndCloneViewEventArgs cloneDrillEventArgs, PQZDateTime startTime, PQZDateTime endTime)
        {
            InvestigationDrillInEventArgs investigationDrillInEventArgs = null;

            if (DualPaneViewType == DualPaneViewType.Regular && !_investegationViewContainer.IsSlaveVisible)
            {
                return true;
            }
            else if (DualPaneViewType == DualPaneViewType.Regular)
            {
                // A container that reports a visible slave but has no slave view model makes the
                // drill do nothing.
                if (_investegationViewContainer.SlaveVM == null)
                {
                    return false;
                }

                // A middle click also marks the master adorner as present and resizes it
                // immediately. Other clicks only make sure the slave range marker is shown and
                // rebuild the menu to match.
                if (cloneDrillEventArgs.IsMiddleClick)
                {
                    // IgnoreAdornerAction is raised before the slave moves, so adorner updates
                    // that honour it are skipped. The forced call below still redraws the marker
                    // for the new slave range.
                    _investegationViewContainer.IgnoreAdornerAction = true;
                    _investegationViewContainer.SlaveVM.SetTimeFrame(startTime, endTime);
                    _investegationViewContainer.IsMasterAdornerExist = true;
                    MasterAndSlaveTimeChangeAdornerActions(false);

                }
                else
                {
                    _investegationViewContainer.IgnoreAdornerAction = true;
                    _investegationViewContainer.SlaveVM.SetTimeFrame(startTime, endTime);
                    if (!ViewDataSource.ViewDisplaySettings.IsSlaveRangeAdornerVisible)
                    {
                        ViewDataSource.ViewDisplaySettings.IsSlaveRangeAdornerVisible = true;
                        InitViewTopPanelMenuItems();

                    }

                }
            }
            else
            {
                // The drag is republished as an across-time drill-in, with its source IDs and
                // diagram values copied unchanged. Middle-click status is not carried over.
                investigationDrillInEventArgs =
                    new InvestigationDrillInEventArgs()
                    {
                        Action = DrillInAction.AcrossTime,
                        ChartType = cloneDrillEventArgs.ChartType,
                        SourceChartID = cloneDrillEventArgs.SourceChartID,
                        SourceViewID = cloneDrillEventArgs.SourceViewID,
                        XCurrentValue = cloneDrillEventArgs.XCurrentValue,
                        XDiagramCurrentValue = cloneDrillEventArgs.XDiagramCurrentValue,
                        XDiagramStartValue = cloneDrillEventArgs.XDiagramStartValue,
                        XEndIntervalValue = cloneDrillEventArgs.XEndIntervalValue,
                        XStartValue = cloneDrillEventArgs.XStartValue
                    };

                _eventAggregator.GetEvent<InvestigationDrillInEvent>().Publish(investigationDrillInEventArgs);
            }

            return false;
        }

        /// <summary>
        /// Zooms this pane into a range dragged on one of its charts. The drag's start and current
        /// indices are mapped to local times over the view's range, adjusted for daylight saving,
        /// and applied if the result is positive. Statistics charts, other navigation modes and
        /// other actions are ignored.
        /// </summary>
        private void InvestigationDrillInEventHandler(InvestigationDrillInEventArgs drillEventArgs)
        {
            try
            {
                if (!ValidateChartBelongsToView(drillEventArgs.SourceChartID))
                {
                    return;
                }
                if (_viewDataSource.ViewDisplaySettings.NavigationMode != NavigationModeEnum.SeparateViews)
                {
                    return;
                }

                if (drillEventArgs.Action != DrillInAction.AcrossTime)
                {
                    return;
                }

                // A zero-width drag selects no range and is ignored.
                if (drillEventArgs.XDiagramCurrentValue == drillEventArgs.XDiagramStartValue)
                {
                    return;
                }

                if (drillEventArgs.ChartType == ChartDisplayType.Statistics)
                {
                    return;
                }

                PQZDateTime oldStartTime;
                PQZDateTime oldEndTime;

                // The data source holds UTC, so its bounds are converted to local time before the
                // indices are mapped onto them.
                PQZDateTime nonLocalStartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(_viewDataSource.StartTime);
                PQZDateTime nonLocalEndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(_viewDataSource.EndTime);

                // Dragging right-to-left swaps the start and end indices, so that the start always
                // maps from the smaller index.
                if (drillEventArgs.XDiagramCurrentValue > drillEventArgs.XDiagramStartValue)
                {
                    // Energy charts map indices with DateTimeUtils. Other charts use the time sync
                    // object built from the loaded data.
                    if (drillEventArgs.ChartType == ChartDisplayType.Energy)
                    {
                        oldStartTime = DateTimeUtils.MapPointIndexToPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);

                        oldEndTime = DateTimeUtils.MapPointIndexToPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                    }
                    else
                    {
                        oldStartTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);

                        oldEndTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                    }
                }
                else
                {

                    if (drillEventArgs.ChartType == ChartDisplayType.Energy)
                    {
                        oldStartTime = DateTimeUtils.MapPointIndexToPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                        oldEndTime = DateTimeUtils.MapPointIndexToPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);

                    }
                    else
                    {
                        oldStartTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                        oldEndTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                    }
                }

                // When the range crosses a daylight-saving change, both bounds are shifted by the
                // same rule, taken from the state at the range start.
                if (DateTimeUtils.IsDayLightSavingPeriodChanged(nonLocalStartTime, nonLocalEndTime))
                {
                    bool fallingBack = false; ;
                    var isWithinDLS = DateTimeUtils.IsDateTimeWithinDLS(nonLocalStartTime, out fallingBack);
                    oldStartTime = DateTimeUtils.AdjustTimeAccordingDLS(isWithinDLS, oldStartTime);
                    oldEndTime = DateTimeUtils.AdjustTimeAccordingDLS(isWithinDLS, oldEndTime);
                }

                // The range is applied only when it is still positive after mapping and
                // adjustment.
                if (oldEndTime.DateTime > oldStartTime.DateTime)
                {
                    _selectedStartDate = oldStartTime.DateTime;
                    _selectedEndDate = oldEndTime.DateTime;

                    RaisePropertyChanged("SelectedStartDate", "SelectedEndDate");
                    SetSelectedAndAvaliableResolutions();

                    IsQueryRunning = true;
                    QueryCommand.Execute();
                }
            }
            catch (Exception ex)
            {
                IsQueryRunning = false;
                _logger.Log("Failed to perform drill in and run a query: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Maps the dragged range like InvestigationDrillInEventHandler, but Statistics is not
        /// excluded and Energy also goes through the time sync object. The dual-pane rules run
        /// before the daylight-saving adjustment, and only a regular pane without a slave goes on
        /// to publish a clone of this view narrowed to the range. Errors are logged without
        /// touching IsQueryRunning.
        /// </summary>
        private void DrillInAndCloneViewEventHandler(DrillInAndCloneViewEventArgs drillEventArgs)
        {
            try
            {
                if (!ValidateChartBelongsToView(drillEventArgs.SourceChartID))
                {
                    return;
                }
                if (_viewDataSource.ViewDisplaySettings.NavigationMode != NavigationModeEnum.SeparateViews)
                {
                    return;
                }

                if (drillEventArgs.Action != DrillInAndCloneViewAction.AcrossTime)
                {
                    return;
                }

                if (drillEventArgs.XDiagramCurrentValue == drillEventArgs.XDiagramStartValue)
                {
                    return;
                }

                PQZDateTime oldStartTime;
                PQZDateTime oldEndTime;

                PQZDateTime nonLocalStartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(_viewDataSource.StartTime);
                PQZDateTime nonLocalEndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(_viewDataSource.EndTime);

                if (drillEventArgs.XDiagramCurrentValue > drillEventArgs.XDiagramStartValue)
                {
                    // For an inverted pane the mapped times are not used further, because
                    // MasterAndSlaveRightValidationRules republishes the raw indices and returns
                    // false.
                    if (DualPaneViewType == DualPaneViewType.Regular)
                    {
                        oldStartTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);

                        oldEndTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                    }
                    else
                    {
                        oldStartTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);

                        oldEndTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                    }
                }
                else
                {
                    oldStartTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                    oldEndTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(nonLocalStartTime, nonLocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                }

                // A regular master with a slave moves the slave using these unadjusted local
                // times. The daylight-saving adjustment below applies only to the clone.
                if (!MasterAndSlaveRightValidationRules(drillEventArgs, oldStartTime, oldEndTime))
                {
                    return;
                }

                if (DateTimeUtils.IsDayLightSavingPeriodChanged(nonLocalStartTime, nonLocalEndTime))
                {
                    bool fallingBack = false; ;
                    var isWithinDLS = DateTimeUtils.IsDateTimeWithinDLS(nonLocalStartTime, out fallingBack);
                    oldStartTime = DateTimeUtils.AdjustTimeAccordingDLS(isWithinDLS, oldStartTime);
                    oldEndTime = DateTimeUtils.AdjustTimeAccordingDLS(isWithinDLS, oldEndTime);
                }

                if (oldEndTime.DateTime > oldStartTime.DateTime)
                {
                    var cloneInvestigationViewContainerEventArgs = new CloneInvestigationViewEventArgs();
                    cloneInvestigationViewContainerEventArgs.InvestigationViewID = ID;
                    // The clone gets the drilled range in UTC and a Listed-style interval: range
                    // seconds divided by the wished point count. Its charts request data when they
                    // load.
                    cloneInvestigationViewContainerEventArgs.ViewDataSource = (InvestigationViewDataSource)_viewDataSource.Clone();

                    PQZDateTime utcOldStartTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(oldStartTime);
                    PQZDateTime utcOldEndTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(oldEndTime);

                    cloneInvestigationViewContainerEventArgs.ViewDataSource.StartTime = utcOldStartTime;
                    cloneInvestigationViewContainerEventArgs.ViewDataSource.EndTime = utcOldEndTime;

                    // Example: a two-hour drag (7200 s) with 720 wished points gives 10 s per
                    // point.
                    PQZTimeSpan timeRange = oldEndTime - oldStartTime;
                    int wishedNumOfPoints = Globals.GetWishedNumOfPoints(null);
                    double timeIntervalInSeconds = timeRange.TotalSeconds / wishedNumOfPoints;
                    cloneInvestigationViewContainerEventArgs.ViewDataSource.Resolution = new SyncInterval(timeIntervalInSeconds);

                    foreach (ChartDataSourceBase chartDataSource in cloneInvestigationViewContainerEventArgs.ViewDataSource.ChartsContainer)
                    {
                        // Unlike CloneSlaveView, these charts fetch data for the narrowed range as
                        // soon as they load.
                        chartDataSource.ISNeedSendRequestForDataOnLoading = true;
                    }
                    _eventAggregator.GetEvent<ChartManipulationEvent>().Publish(cloneInvestigationViewContainerEventArgs);
                }
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to perform drill in and clone view: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        private void EventsActionButtonCommandHandler(EventsActionButtonEventArgs eventsActionButtonEventArgs)
        {
            // The event is broadcast, so only events for this view are handled.
            if (eventsActionButtonEventArgs == null || eventsActionButtonEventArgs.EventDataSource == null || eventsActionButtonEventArgs.InvestigationViewID != this.ID)
            {
                return;
            }

            // Without a slave, the event opens through chart manipulation. With a slave, a regular
            // master moves the slave to the event and an inverted pane moves itself.
            if (DualPaneViewType == DualPaneViewType.Regular && !_investegationViewContainer.IsSlaveVisible)
            {
                var args = new AddEventInvestigationViewEventArgs()
                {
                    EventDataSource = eventsActionButtonEventArgs.EventDataSource,
                    InvestigationViewID = eventsActionButtonEventArgs.InvestigationViewID
                };

                _eventAggregator.GetEvent<ChartManipulationEvent>().Publish(args);
            }
            else if (_investegationViewContainer.IsSlaveVisible)
            {
                // When a slave is visible, an entry without an event item is ignored. An inverted
                // pane in a container with no visible slave takes neither branch.
                var eventItem = eventsActionButtonEventArgs.EventDataSource.Event;

                if (eventItem != null)
                {
                    if (DualPaneViewType == DualPaneViewType.Regular)
                    {
                        _investegationViewContainer.SlaveVM.SetTimeFrameFromEvent(eventsActionButtonEventArgs.EventDataSource, eventItem.StartTime, eventItem.EndTime);
                    }
                    else
                    {
                        SetTimeFrameFromEvent(eventsActionButtonEventArgs.EventDataSource, eventItem.StartTime, eventItem.EndTime);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The base handler sees every event first. This override then reacts only to offset
        /// updates for its own view.
        /// </summary>
        protected override void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            base.ChartManipulationEventHandler(chartManipulationEventArgs);

            if (chartManipulationEventArgs.InvestigationViewID != ID)
            {
                return;
            }

            if (chartManipulationEventArgs is ChartOffsetUpdatedEventArgs)
            {
                UpdateChartsMaxOffset();
            }
        }

        /// <summary>
        /// Only visible charts with a finite offset count. The result is at least 0, even when no
        /// chart qualifies.
        /// </summary>
        public override void UpdateChartsMaxOffset()
        {
            double maxOffset = 0;
            // Example: visible offsets 40 and NaN plus a hidden 90 give 40, which is published as
            // the maximum for this view.
            foreach (ChartViewModelBase chartProvider in _chartsViewModelMap.Values)
            {
                if (chartProvider.IsVisible && !Double.IsNaN(chartProvider.ChartOffset) && !Double.IsInfinity(chartProvider.ChartOffset) && chartProvider.ChartOffset > maxOffset)
                {
                    maxOffset = chartProvider.ChartOffset;
                }
            }

            SetChartOffsetEventArgs setChartOffsetEventArgs = new SetChartOffsetEventArgs();
            setChartOffsetEventArgs.InvestigationViewID = ID;
            setChartOffsetEventArgs.MaxOffset = maxOffset;
            _eventAggregator.GetEvent<ChartManipulationEvent>().Publish(setChartOffsetEventArgs);
        }

        #endregion
    }
}
