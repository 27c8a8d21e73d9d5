/*
 * Base view model for one chart inside an investigation view. It holds the chart's data source and
 * shared display settings, passes parent view state through (navigation mode, time range, time
 * sync, resolution), and drives the data load. A load sets loading status and can notify the
 * parent view and chart behaviors. It then awaits the derived GetChartData and either reports
 * failure or runs UpdateData, CreateWorkspace, CreateTree and UpdateStatusAndStatusMessage in that
 * order, raising ChartDataUpdatedEvent at the end. Drill, drill-and-clone and server data update
 * events are subscribed in the constructor and unsubscribed in CleanUp; they update the status bar
 * text or the chart title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using FENROBEX.Data.LocalizationSettings;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Data.Configurations;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Client.Infrastructers.CustomControls;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Represent the base of any chart in the investigation view
    /// </summary>
    public abstract class ChartViewModelBase : NotificationObject
    {
        #region Variables

        protected const int CHART_DEFAULT_LODING_TIME_IN_MILLISECONDS = 200;
        public readonly IEventAggregator EventAggregator;
        public readonly ILoggerFacade Logger;
        protected readonly IInvestigationService _investigationService;
        public readonly IInvestigationDialogController InvestigationDialogController;
        public readonly IDialogController DialogController;
        /// <summary>
        /// Captured in the constructor from the creating thread; UpdateDataOnRefresh sends its
        /// property-change notifications through it, so they run on that thread.
        /// </summary>
        protected Dispatcher _dispatcher;

        /// <summary>
        /// Never null after construction because the constructor throws otherwise; most properties
        /// read through it, and through its ParentViewDataSource, without checks.
        /// </summary>
        protected ChartDataSourceBase _chartDataSource;
        /// <summary>
        /// Source of view-wide state (navigation mode, time sync, resolution, query flags) that
        /// many members read. It is dereferenced without null checks, for example in the IsVisible
        /// setter and the drill handlers.
        /// </summary>
        protected InvestigationViewViewModelBase _parentInvestigationViewVM;

        protected bool _isDataLoading;
        protected string _loadingDataMessage;
        protected bool _isSelected;
        protected bool _isExpanded;
        /// <summary>
        /// Set once by StartLoadChartToUI or EndLoadChartToUI; after that both return at once, so
        /// the temporary visibility override applies only to the first load.
        /// </summary>
        protected bool _isInitFinished;

        /// <summary>
        /// Replaced on each GetInvestigationViewChartData call; CancelChartDataQuery cancels it and
        /// sets it to null.
        /// </summary>
        protected CancellationTokenSource _currentQueryCancellationTokenSource;

        protected ChartDataStatus _status;
        protected string _statusMessage; // status bar message
        /// <summary>
        /// Initialized to empty, unlike _statusMessage, which starts null until the first status
        /// update.
        /// </summary>
        protected string _statusMassageTooltip = string.Empty;   // status bar tooltip message

        /// <summary>
        /// Cleared together with ComponentsNodes in ClearTreeCachedItems and CleanUp, so the map
        /// and the bound node collection are emptied at the same points.
        /// </summary>
        protected Dictionary<Guid, CommonInvestigationTreeViewModel> _componentIDToTreeBranchMap;

        /// <summary>
        /// Date-and-time pattern from the localization settings (24-hour option), read once per
        /// instance; both drill handlers format the selected range with it.
        /// </summary>
        protected readonly string DATE_TIME_FORMAT_WITHOUT_MILLISECONDS = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateAndTime24, true);
        /// <summary>
        /// Snapshot of IsChartVisible taken at the end of construction; EndLoadChartToUI compares
        /// against it to hide again a chart that StartLoadChartToUI made visible for its first
        /// load.
        /// </summary>
        protected bool _isChartVisibleBeforeInit = true;

        public List<LegendItemDisplayName> TimeRangeItemsList { get; set; } = new List<LegendItemDisplayName>();
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes an instance of ChartViewModelBase
        /// </summary>
        public ChartViewModelBase(IEventAggregator eventAggregator, ILoggerFacade logger, IInvestigationService investigationService, IInvestigationDialogController investigationDialogController, ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM)
        {
            // Injected dependencies are stored first; the dialog controller alone comes from the
            // service locator rather than the parameters.
            EventAggregator = eventAggregator;
            Logger = logger;
            _investigationService = investigationService;
            InvestigationDialogController = investigationDialogController;
            _parentInvestigationViewVM = parentInvestigationViewVM;
            DialogController = ServiceLocator.Current.GetInstance<IDialogController>();
            // The null check runs before any event subscription, so a failed construction leaves
            // no handlers registered with the aggregator.
            if (chartDataSource == null)
            {
                throw new ArgumentNullException("InvestigationViewChartDataSource:seriesContainerDataSource");
            }
            _chartDataSource = chartDataSource;
            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, so the
            // view model should be built on the thread that later notifications must reach.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _componentIDToTreeBranchMap = new Dictionary<Guid, CommonInvestigationTreeViewModel>();

            ComponentsNodes = new ObservableCollection<CommonInvestigationTreeViewModel>();

            // Register to Drill events
            EventAggregator.GetEvent<InvestigationDrillInEvent>().Subscribe(InvestigationDrillInEventHandler);
            // Each subscription made here has a matching Unsubscribe in CleanUp.
            EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Subscribe(DrillInAndCloneViewEventHandler);

            // Register to data updated event
            EventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(UpdateDataOnRefresh);

            // Initialize chart display settings
            if (_chartDataSource.ChartDisplaySettings == null)
            {
                // Settings are created only when the source has none, seeding each value from the
                // parent view's current choices; a source that already carries settings keeps its
                // own values.
                _chartDataSource.ChartDisplaySettings = new ChartDisplaySettings();
                _chartDataSource.ChartDisplaySettings.DisplayMode = _parentInvestigationViewVM.ChartDisplayMode;
                _chartDataSource.ChartDisplaySettings.IsLegendBoxVisible = _parentInvestigationViewVM.IsLegendBoxVisible;
                _chartDataSource.ChartDisplaySettings.BackgroundColor = _parentInvestigationViewVM.ChartsBackgroundColor;
                _chartDataSource.ChartDisplaySettings.CurveMode = _parentInvestigationViewVM.CurveMode;
                _chartDataSource.ChartDisplaySettings.TrendHorizontalCrosshairMode = _parentInvestigationViewVM.TrendChartHorizontalCrosshairMode;
                // Flagged data is included only when the workspace setting is IncludeFlags; any
                // other mode gives false.
                _chartDataSource.ChartDisplaySettings.IncludeFlaggedData = FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggedDataMode == FlaggedDataMode.IncludeFlags ? true : false;
            }
            // Read after the settings are guaranteed to exist, so a freshly created settings
            // object contributes its default IsChartVisible.
            _isChartVisibleBeforeInit = _chartDataSource.ChartDisplaySettings.IsChartVisible;
        }
        #endregion

        #region Properties

        public Guid ID
        {
            get
            {
                return _chartDataSource.ID;
            }
        }

        public Guid ParentViewID
        {
            get
            {
                return _chartDataSource.ParentViewDataSource.ID;
            }
        }

        public ChartDataSourceBase ChartDataSource
        {
            get
            {
                return _chartDataSource;
            }
        }

        /// <summary>
        /// This is the same object the data source holds, so changes made through it stay with the
        /// source.
        /// </summary>
        public ChartDisplaySettings ChartDisplaySettings
        {
            get
            {
                return _chartDataSource.ChartDisplaySettings;
            }
        }

        public IInvestigationService InvestigationService
        {
            get
            {
                return _investigationService;
            }
        }

        public virtual InvestigationViewViewModelBase ParentInvestigationView
        {
            get
            {
                return _parentInvestigationViewVM;
            }
        }

        /// <summary>
        /// Passes maxLength to each behavior that is a ChartBehaviorBase or an EnergyChartBehavior;
        /// other behavior types are skipped. AvailableBehaviors must be assigned first, since the
        /// loop enumerates it directly.
        /// </summary>
        internal void SetOffset(double maxLength)
        {
            foreach (Behavior cb in AvailableBehaviors)
            {
                if (cb is ChartBehaviorBase b)
                {
                    b.SetChartOffSet(maxLength);
                }
                else if (cb is EnergyChartBehavior )
                {
                    (cb as EnergyChartBehavior).SetChartOffSet(maxLength);
                }
            }
        }

        /// <summary>
        /// Optional callback that the IsVisible setter runs with the new value after notifying
        /// bindings.
        /// </summary>
        public Action<bool> OnVisibilityChangedHandler { get; set; }
        /// <summary>
        /// Returns the offset of the first ChartBehaviorBase found and stops there. An
        /// EnergyChartBehavior's offset is taken but the loop goes on, so a later matching behavior
        /// replaces it. Example: [Energy 12, ChartBase 30] gives 30, [ChartBase 30, Energy 12]
        /// gives 30, [Energy 12] alone gives 12. Exceptions are swallowed and return the value read
        /// so far, 0 if none.
        /// </summary>
        internal double GetAxisOffset()
        {
            double offsetvalue = 0;
            try
            {
                foreach (Behavior cb in AvailableBehaviors)
                {
                    if (cb is ChartBehaviorBase b)
                    {
                        offsetvalue = b.GetChartOffset();
                        break;
                    }
                    else if (cb is EnergyChartBehavior)
                    {
                        offsetvalue = (cb as EnergyChartBehavior).GetChartOffset();
                    }
                }
            }
            catch (Exception)
            {
                
            }
            return offsetvalue;
        }

        public bool IsVisible
        {
            set
            {
                // Writes straight into the shared display settings, notifies bindings, runs the
                // optional callback, then asks the parent view to recompute its charts' maximum
                // offset.
                _chartDataSource.ChartDisplaySettings.IsChartVisible = value;
                RaisePropertyChanged("IsVisible");
                OnVisibilityChangedHandler?.Invoke(value);
                _parentInvestigationViewVM.UpdateChartsMaxOffset();
            }

            get
            {
                return _chartDataSource.ChartDisplaySettings.IsChartVisible;
            }
        }

        public bool IsDataLoading
        {
            set
            {
                _isDataLoading = value;
                RaisePropertyChanged("IsDataLoading");
            }

            get
            {
                return _isDataLoading;
            }
        }

        public bool IsQueryRunningOnView
        {
            get
            {
                return _parentInvestigationViewVM.IsQueryRunning;
            }
        }

        public NavigationModeEnum NavigationMode
        {
            get
            {
                return _parentInvestigationViewVM.NavigationMode;
            }
        }

        public bool IsSelected
        {
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }

            get
            {
                return _isSelected;
            }
        }

        public bool IsExpanded
        {
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }

            get
            {
                return _isExpanded;
            }
        }

        /// <summary>
        /// The setter stores the raw name on the data source, but the getter returns
        /// CreateDisplayName, which derived classes may override, so reading back can give a
        /// different string from the one set.
        /// </summary>
        public string DisplayName
        {
            set
            {
                _chartDataSource.DisplayName = value;
                RaisePropertyChanged("DisplayName");
            }

            get
            {
                return CreateDisplayName();
            }
        }

        /// <summary>
        /// File-name-friendly variant of the display name: spaces, colons and slashes become
        /// underscores and parentheses are removed. Example: "Trend (A/B): 1" becomes
        /// "Trend_A/B):_1", then "Trend_A/B:_1", then "Trend_A_B__1".
        /// </summary>
        public string ExportDisplayName
        {
            get
            {
                return CreateDisplayName().Replace(" ", "_").Replace("(", "").Replace(")", "").Replace(":", "_").Replace("/", "_");
            }
        }

        /// <summary>
        /// Loading Data Chart Message.
        /// </summary>
        public string LoadingDataMessage
        {
            get { return _loadingDataMessage; }
            set 
            { 
                _loadingDataMessage = value;
                RaisePropertyChanged("LoadingDataMessage");
            }
        }

        public ChartDataStatus Status
        {
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }

            get
            {
                return _status;
            }
        }

        /// <summary>
        /// Error Status Message.
        /// </summary>
        public string StatusMessage
        {
            set
            {
                _statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }

            get
            {
                return _statusMessage;
            }
        }

        public string StatusMessageTooltip
        {
            set
            {
                _statusMassageTooltip = value;
                RaisePropertyChanged("StatusMessageTooltip");
            }

            get
            {
                return _statusMassageTooltip;
            }
        }

        /// <summary>
        /// Converts the parent view's start time, held in UTC, to local time with the configured
        /// UTC offset.
        /// </summary>
        public PQZDateTime LocalStartTime
        {
            get
            {
                PQZDateTime dateTime = _chartDataSource.ParentViewDataSource.StartTime;
                return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(dateTime);
            }
        }

        /// <summary>
        /// Shifts the end time by the UTC offset in force at the start time, not at the end time,
        /// so both ends move by the same amount. Example: with +2h in force at the start, an end of
        /// 10:00 gives 12:00.
        /// </summary>
        public PQZDateTime LocalEndTime
        {
            get
            {
                PQZDateTime dateTime = _chartDataSource.ParentViewDataSource.StartTime;
                PQZDateTime localEndTime = _chartDataSource.ParentViewDataSource.EndTime;
                PQZTimeSpan offset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(dateTime.DateTime);
                return localEndTime + offset;
            }
        }

        public virtual TimeSyncObject TimeSyncObj
        {
            get
            {
                return _parentInvestigationViewVM.TimeSyncObj;
            }
        }

        /// <summary>
        /// StartTime and EndTime return the parent view's stored times unchanged, unlike the Local*
        /// properties.
        /// </summary>
        public PQZDateTime StartTime
        {
            get
            {
                return _chartDataSource.ParentViewDataSource.StartTime;
            }
        }

        public PQZDateTime EndTime
        {
            get
            {
                return _chartDataSource.ParentViewDataSource.EndTime;
            }
        }

        public ChartDisplayType ChartType
        {
            get
            {
                return _chartDataSource.ChartType;
            }
        }

        /// <summary>
        /// Passes straight through to the data source, so the flag stays with the source rather
        /// than with this view model.
        /// </summary>
        public bool ISNeedSendRequestForDataOnLoading
        {
            get
            {
                return _chartDataSource.ISNeedSendRequestForDataOnLoading;
            }
            set
            {
                _chartDataSource.ISNeedSendRequestForDataOnLoading = value;
            }
        }

        /// <summary>
        /// Set up empty in the constructor and emptied again by ClearTreeCachedItems and CleanUp.
        /// </summary>
        public ObservableCollection<CommonInvestigationTreeViewModel> ComponentsNodes
        {
            get;
            set;
        }

        /// <summary>
        /// Assigned from outside after construction. SetOffset and CleanUp enumerate it without a
        /// null check, while GetChartLayoutProvider returns null for a null collection.
        /// </summary>
        public IEnumerable<Behavior> AvailableBehaviors
        {
            get;
            set;
        }

        public double ChartOffset { get; set; }
        public bool IsChartsDataLoading
        {
            get
            {
                return _parentInvestigationViewVM.IsChartsDataLoading;
            }
        }

        public FENROBEX.Data.Measurements.Enums.IntervalSynchronized? Resolution
        {
            get
            {
                return _parentInvestigationViewVM.SelectedResolution;
            }
        }

        /// <summary>
        /// Is initialized in Build Behavior method in Chart editor  
        /// </summary>
        public Func<double> GetChartWidth { get; set; }
        public int? OldIndex { get; set; }
        #endregion

        #region Events

        #region Events

        /// <summary>
        /// EventHandler is raised, when chart notify parent chart to start query to get new data.
        /// </summary>
        public event EventHandler<EventArgs> NotifyParentViewQueryStartedEvent;
        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation; handlers get this as sender and null
        /// args.
        /// </summary>
        protected void RaiseNotifyParentViewQueryStartedEvent()
        {
            EventHandler<EventArgs> handler = NotifyParentViewQueryStartedEvent;

            if (handler != null)
            {
                handler(this, null);
            }
        }

        /// <summary>
        /// EventHandler is raised, when chart notify chart behaviors to start query to get new data.
        /// </summary>
        public event EventHandler<EventArgs> NotifyChartBehaviorQueryStartedEvent;
        /// <summary>
        /// Same copy-then-invoke pattern; raised only when the load caller asks for it.
        /// </summary>
        protected void RaiseNotifyChartBehaviorQueryStartedEvent()
        {
            EventHandler<EventArgs> handler = NotifyChartBehaviorQueryStartedEvent;

            if (handler != null)
            {
                handler(this, null);
            }
        }

        /// <summary>
        /// EventHandler is raised, when chart notify parent chart that chart data has been updated or changed.
        /// </summary>
        public event EventHandler<EventArgs> ChartDataUpdatedEvent;
        /// <summary>
        /// Raised after a load that fails or completes and after a background color change, but not
        /// after a cancelled load.
        /// </summary>
        protected void RaiseChartDataUpdatedEvent()
        {
            ChartDataUpdatedEvent?.Invoke(this, null);
        }

        /// <summary>
        /// EventHandler is raised, when chart notify parent chart that chart options has been updated or changed.
        /// </summary>
        public delegate void ChartOptionsUpdated(ChartOptionsEventArgs chartOptions);
        /// <summary>
        /// Unlike the other events, handlers receive only the args, with no sender; each args
        /// object here sets just the flag or value of the option that changed.
        /// </summary>
        public event ChartOptionsUpdated ChartOptionsUpdatedEvent;
        protected void RaiseChartOptionsUpdatedEvent(ChartOptionsEventArgs chartOptions)
        {
            ChartOptionsUpdatedEvent?.Invoke(chartOptions);
        }

        #endregion

        #endregion

        #region Methods

        #region Abstract Methods

        /// <summary>
        /// Implemented by each chart type to run its query. The result nests outer containers keyed
        /// by a string around inner containers keyed by component Guid. A
        /// CanceledOperationFromCancellationToke status makes the caller drop the result without
        /// any status change.
        /// </summary>
        protected abstract Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData();
        #endregion

        #region Virtual Methods

        /// <summary>
        /// async void, so callers cannot await completion or catch exceptions; they learn the
        /// outcome through ChartDataUpdatedEvent and the Status, StatusMessage and IsDataLoading
        /// properties.
        /// </summary>
        public virtual async void GetInvestigationViewChartData(bool notifyParentViewQueryStarted, bool notifyChartBehaviorQueryStarted)
        {
            // Loading state is set before any notification, so bindings show progress before the
            // query starts.
            LoadingDataMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GettingChartData", "Getting chart data...");
            StatusMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GettingChartData", "Getting chart data...");
            Status = ChartDataStatus.Loading;
            IsDataLoading = true;

            if (notifyParentViewQueryStarted)
            {
                // Notify parent view to check if view is allowed to send the query.
                RaiseNotifyParentViewQueryStartedEvent();

                //Invalidate Time Sync for Periodic Charts only for data retrival is that Charts has strict start/end date.
                if (ChartType != ChartDisplayType.ScalarTrend && ChartType != ChartDisplayType.EnergyTrend)
                {
                    _parentInvestigationViewVM.InvalidateTimeSyncObject();
                }
            }

            if (notifyChartBehaviorQueryStarted)
            {
                // Notify Chart behaviors that query data is starting.
                RaiseNotifyChartBehaviorQueryStartedEvent();
            }

            // Initialize CancellationTokenSource.
            _currentQueryCancellationTokenSource = new CancellationTokenSource();

            // The await resumes on the captured synchronization context, so when started from the
            // UI thread the status updates below run there.
            FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>> result = await GetChartData();

            // A cancelled query returns without touching status or raising ChartDataUpdatedEvent.
            // CancelChartDataQuery has already reset the loading flag and messages when it is the
            // cause.
            if (result.ResponseStatus == FENROBEX.Data.Common.PQZStatus.CanceledOperationFromCancellationToke)
            {
                return;
            }
            else if (result.Response == null)
            {
                LoadingDataMessage = "";
                // Known statuses show their enum description; Unknown falls back to a generic
                // translated failure text.
                if (result.ResponseStatus != FENROBEX.Data.Common.PQZStatus.Unknown)
                    StatusMessage = EnumHelper.Description(result.ResponseStatus);
                else
                    StatusMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_RequestedOperationFailed", "Requested operation failed");
                StatusMessageTooltip = string.Empty;
                Status = ChartDataStatus.Fail;
                IsDataLoading = false;
                RaiseChartDataUpdatedEvent();
                return;
            }
            else if (result.ResponseStatus == FENROBEX.Data.Common.PQZStatus.TIME_OUT)
            {
                string message = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_TimeOut", "Timeout");
                StatusMessage = message;
                StatusMessageTooltip = message;
                LoadingDataMessage = "";
                Status = ChartDataStatus.Fail;
                IsDataLoading = false;
                RaiseChartDataUpdatedEvent();
                return;
            }
            else
            {
                // IsDataLoading stays true on this path; this method does not clear it.
                LoadingDataMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");

                StatusMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");
                StatusMessageTooltip = string.Empty;
                Status = ChartDataStatus.Loading;

                // The derived hooks run in this fixed order, so each can rely on the ones before
                // it having finished for this response.
                UpdateData(result.Response);
                CreateWorkspace();
                CreateTree();
                UpdateStatusAndStatusMessage();
            }

            RaiseChartDataUpdatedEvent();
        }

        protected virtual void CreateTree()
        {
            // Override in derived class if required
        }

        /// <summary>
        /// Empties both tree caches at once so the map and the bound nodes never disagree; derived
        /// code can call it before rebuilding the tree.
        /// </summary>
        protected virtual void ClearTreeCachedItems()
        {
            _componentIDToTreeBranchMap.Clear();
            ComponentsNodes.Clear();
        }

        protected virtual string CreateDisplayName()
        {
            return _chartDataSource.DisplayName;
        }

        protected virtual void UpdateStatusAndStatusMessage()
        {
        }

        /// <summary>
        /// Calling this with no query running, or twice, only resets the status fields, because the
        /// source is set to null after it is cancelled. The status ends as OK with a cancel
        /// message, not Fail.
        /// </summary>
        public void CancelChartDataQuery()
        {
            if (_currentQueryCancellationTokenSource != null)
            {
                _currentQueryCancellationTokenSource.Cancel();
                _currentQueryCancellationTokenSource = null;
            }

            LoadingDataMessage = "";
            IsDataLoading = false;
            StatusMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_RequestCancelByUser", "Request canceled by user");
            StatusMessageTooltip = string.Empty;
            Status = ChartDataStatus.OK;
        }

        /// <summary>
        /// Stores the choice in the shared settings before raising the event, so handlers reading
        /// ChartDisplaySettings see the new value.
        /// </summary>
        public virtual void SetChartLegendVisibility(bool isVisible)
        {
            ChartDisplaySettings.IsLegendBoxVisible = isVisible;

            ChartOptionsEventArgs args = new ChartOptionsEventArgs();
            args.IsLegendBoxVisibilityChanged = true;
            RaiseChartOptionsUpdatedEvent(args);
        }

        /// <summary>
        /// Navigation mode is not stored on this chart; it is only forwarded to listeners in the
        /// event args.
        /// </summary>
        public void SetChartNavigationMode(NavigationModeEnum navigationMode)
        {
            ChartOptionsEventArgs args = new ChartOptionsEventArgs();
            args.NavigationMode = navigationMode;
            RaiseChartOptionsUpdatedEvent(args);
        }

        /// <summary>
        /// The mode is stored for every chart type. Only types that allow normalization show a
        /// loading state and ask the view to redraw. Other types report loading finished to the
        /// parent at once, which also ends the first-load visibility override.
        /// </summary>
        public virtual void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            ChartDisplaySettings.DisplayMode = chartDisplayMode;

            if (CommonChartUtils.IsChartNorminalizationAllowed(ChartType))
            {
                IsDataLoading = true;
                LoadingDataMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");

                ChartOptionsEventArgs args = new ChartOptionsEventArgs();
                args.IsChartDisplayModeChanged = true;
                RaiseChartOptionsUpdatedEvent(args);
            }
            else
            {
                NotifyParentViewLoadingDataFinished();
            }
        }

        /// <summary>
        /// Besides the options event, this setter also raises ChartDataUpdatedEvent, which the
        /// other option setters do not.
        /// </summary>
        public virtual void SetChartBackgroundColor(Color newColor)
        {
            ChartDisplaySettings.BackgroundColor = newColor;

            ChartOptionsEventArgs args = new ChartOptionsEventArgs();
            args.IsBackgroundColorChanged = true;
            RaiseChartOptionsUpdatedEvent(args);

            RaiseChartDataUpdatedEvent();
        }

        /// <summary>
        /// Tree caches are cleared first, then each ChartBehaviorBase behavior is cleaned up, and
        /// EnergyChartBehavior and other types are left as they are. Last, the three aggregator
        /// subscriptions made in the constructor are removed.
        /// </summary>
        public virtual void CleanUp()
        {
            _componentIDToTreeBranchMap.Clear();

            ComponentsNodes.Clear();

            foreach (Behavior behavior in AvailableBehaviors)
            {
                if (behavior is ChartBehaviorBase chartBehavior)
                {
                    chartBehavior.Cleanup();
                }
            }

            // UnRegister from Drill events
            EventAggregator.GetEvent<InvestigationDrillInEvent>().Unsubscribe(InvestigationDrillInEventHandler);
            EventAggregator.GetEvent<DrillInAndCloneViewEvent>().Unsubscribe(DrillInAndCloneViewEventHandler);

            // UnRegister to Data refresh event
            EventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(UpdateDataOnRefresh);
        }

        /// <summary>
        /// Tells the parent this chart has finished, then restores the pre-load visibility through
        /// EndLoadChartToUI.
        /// </summary>
        public void NotifyParentViewLoadingDataFinished()
        {
            _parentInvestigationViewVM.OnChartDataLoadingFinished();
            EndLoadChartToUI();
        }

        /// <summary>
        /// Returns null when AvailableBehaviors is null or empty; otherwise it returns the first
        /// behavior implementing IChartLayoutProvider. Enumerable.First throws
        /// InvalidOperationException if behaviors exist but none implements it.
        /// </summary>
        public IChartLayoutProvider GetChartLayoutProvider()
        {
            IChartLayoutProvider behavior = null;
            if (AvailableBehaviors !=null && AvailableBehaviors.Count() != 0)
            {
                behavior = AvailableBehaviors.First(a => a is IChartLayoutProvider) as IChartLayoutProvider;
            }
            return behavior;
        }

        /// <summary>
        /// An already visible chart is marked finished at once, so a later EndLoadChartToUI does
        /// nothing. A hidden chart is made visible for building, and _isInitFinished stays false so
        /// EndLoadChartToUI can hide it again.
        /// </summary>
        public void StartLoadChartToUI()
        {
            if (_isInitFinished)
            {
                return;
            }
            if (_chartDataSource.ChartDisplaySettings.IsChartVisible)
            {
                _isInitFinished = true;
            }
            else
            {
                // Changes the setting directly rather than through IsVisible, so the visibility
                // callback and the parent's offset update do not run for this temporary show.
                _chartDataSource.ChartDisplaySettings.IsChartVisible = true;
                RaisePropertyChanged("IsVisible");
            }
        }

        public void EndLoadChartToUI()
        {
            if (_isInitFinished)
            {
                return;
            }
            // Marked finished before the check, so this runs at most once. Example: hidden at
            // construction and shown by StartLoadChartToUI, so it is hidden again here; visible at
            // construction, so it is left as is.
            _isInitFinished = true;
            if (!_isChartVisibleBeforeInit && _chartDataSource.ChartDisplaySettings.IsChartVisible)
            {
                _chartDataSource.ChartDisplaySettings.IsChartVisible = false;
                RaisePropertyChanged("IsVisible");
            }
        }
        #endregion

        #region Abstract Methods

        public abstract IEnumerable<ChartDataSourceBase> SplitToCharts();

        protected abstract void CreateWorkspace();

        protected abstract void ClearWorkspace();
        #endregion

        #region Private Methods

        /// <summary>
        /// Asks the service first. On a null or empty name it falls back to the investigation-level
        /// names map, and uses the translated N/A only when that map exists but has no non-empty
        /// entry. If the map is null, the null or empty service result is returned unchanged.
        /// </summary>
        protected string GetComponentName(string serverKey, Guid compID)
        {
            string compName = _investigationService.GetComponentName(serverKey, compID);

            if (string.IsNullOrEmpty(compName)) // Can happen if component IDs are having guids and server is not PQ
            {
                // Maintains map to get the component names.
                if (_chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap != null)
                {
                    if (!_chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(compID, out compName) || String.IsNullOrEmpty(compName))
                    {
                        compName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                    }
                }
            }
            return compName;
        }

        /// <summary>
        /// Looks up by component ID only; returns null when the per-component map is null or has no
        /// entry for the ID.
        /// </summary>
        public SystemElectricalMap GetComponentSystemElectricalMap(string serverKey, Guid compID)
        {
            SystemElectricalMap system = null;
            if (_chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent != null)
            {
                _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent.TryGetValue(compID, out system);
            }
            return system;
        }

        /// <summary>
        /// True only for a non-null, non-empty map whose FeedersCount is above 1. Example: 2
        /// feeders gives true, 1 gives false, and a missing map gives false.
        /// </summary>
        protected bool IsComponentHasAtleastTwoFeeders(string serverKey, Guid compID)
        {
            bool result = false;
            SystemElectricalMap sys = GetComponentSystemElectricalMap(serverKey, compID);

            if (sys != null && !sys.IsEmpty())
            {
                return sys.FeedersCount > 1;
            }
            return result;
        }
        #endregion

        #endregion

        #region Implementation of virtual methods
        /// <summary>
        /// The base ignores the data. It is called only with a non-null, non-timeout, non-cancelled
        /// response, just before CreateWorkspace.
        /// </summary>
        protected virtual void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
        }
        #endregion

        #region Event Handlers

        #region Virtual Methods

        /// <summary>
        /// Will be overridden to handle event specific logic for inherited class like DTTV and PV.
        /// In this class specific logic, will be called after performing generic logic.
        /// </summary>
        /// <param name="drillEventArgs"></param>
        protected virtual void InvestigationDrillInEventHandler(InvestigationDrillInEventArgs drillEventArgs)
        {
            // Validate the drill belongs to my parent view, if not ignore the event
            if (!_parentInvestigationViewVM.ValidateChartBelongsToView(drillEventArgs.SourceChartID))
            {
                return;
            }

            // Validate chart type, if drill is initiated on this type of chart.
            if (drillEventArgs.ChartType != ChartType)
            {
                return;
            }

            // Validate the drill belongs to chart view drill mode
            if (_parentInvestigationViewVM.NavigationMode != NavigationModeEnum.Drill)
            {
                return;
            }
            // For a finished drill on this very chart, the two x positions are ordered so the
            // start is the smaller one, and both are mapped to local times. Example: start 40,
            // current 10 gives startIndex 10 and currentIndex 40.
            if (drillEventArgs.Action == DrillInAction.Stop && drillEventArgs.SourceChartID == ID)
            {
                PQZDateTime startDate;
                PQZDateTime currentTimeStamp;
                double startIndex;
                double currentIndex;
                if (drillEventArgs.XDiagramCurrentValue > drillEventArgs.XDiagramStartValue)
                {
                    startDate = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime,LocalEndTime , drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                    currentTimeStamp = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                    startIndex = drillEventArgs.XDiagramStartValue;
                    currentIndex = drillEventArgs.XDiagramCurrentValue;
                }
                else
                {
                    startDate = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                    currentTimeStamp = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                    startIndex = drillEventArgs.XDiagramCurrentValue;
                    currentIndex = drillEventArgs.XDiagramStartValue;
                }

                FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure.TimeRangeResizeAllEventArgs t = new FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure.TimeRangeResizeAllEventArgs();
                t.StartSelectedTime = startDate;
                t.EndSelectedTime = currentTimeStamp;
                t.StartPoint = startIndex;
                t.EndPoint = currentIndex;
                t.EndOldInterval = drillEventArgs.XEndIntervalValue;
            }



            // Start and Stop reset the status bar to OK with no message on every chart that passed
            // the view, type and mode checks above, not only on the source chart.
            if (drillEventArgs.Action == DrillInAction.Start || drillEventArgs.Action == DrillInAction.Stop)
            {
                StatusMessage = string.Empty;
                StatusMessageTooltip = string.Empty;
                Status = ChartDataStatus.OK;
            }
            else if (drillEventArgs.Action == DrillInAction.NormalDrillIn)
            {
                // Do nothing. Handling is for Drill and Clone.
            }
            else if (drillEventArgs.Action == DrillInAction.Navigate)
            {
                // Do nothing
            }
            else if (drillEventArgs.Action == DrillInAction.DrillInProgress)
            {
                // A selection of zero width leaves the status unchanged.
                if (drillEventArgs.XDiagramCurrentValue != drillEventArgs.XDiagramStartValue)
                {
                    PQZDateTime startTime;
                    PQZDateTime endTime;
                    if (drillEventArgs.XDiagramCurrentValue > drillEventArgs.XDiagramStartValue)
                    {
                        startTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime,LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                        endTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                    }
                    else
                    {
                        startTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                        endTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                    }
                    PQZDateTime fromTime = startTime;
                    PQZDateTime toTime = endTime;
                    // When a daylight-saving change falls inside the view's range, only the
                    // displayed endpoints are adjusted; the duration below still uses the
                    // unadjusted times.
                    if (DateTimeUtils.IsDayLightSavingPeriodChanged(LocalStartTime, LocalEndTime))
                    {
                        bool isLessThanDLS = false;
                        bool isAfterFallStart = DateTimeUtils.IsDateTimeWithinDLS(LocalStartTime, out isLessThanDLS);
                        fromTime = DateTimeUtils.AdjustTimeAccordingDLS(isAfterFallStart, fromTime);
                        toTime = DateTimeUtils.AdjustTimeAccordingDLS(isAfterFallStart, toTime);
                    }

                    // A range that maps to equal or reversed times leaves the status unchanged.
                    if (endTime.DateTime > startTime.DateTime)
                    {
                        Status = ChartDataStatus.Loading;

                        // These labels are fixed English text, while the drill-and-clone handler
                        // builds translated labels.
                        const string FROM_STR = "From: ";
                        const string TO_STR = " To: ";
                        const string DURATION_STR = " Duration: ";

                        StatusMessage = FROM_STR + fromTime.DateTime.ToString(DATE_TIME_FORMAT_WITHOUT_MILLISECONDS) + TO_STR + toTime.DateTime.ToString(DATE_TIME_FORMAT_WITHOUT_MILLISECONDS) + DURATION_STR + DateTimeUtils.PQZTimeSpanToStringLiteral(endTime - startTime);
                        StatusMessageTooltip = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Will be overridden to handle event specific logic for inherited class like DTTV and PV.
        /// In this class specific logic, will be called after performing generic logic.
        /// </summary>
        /// <param name="drillAndCloneEventArgs"></param>
        protected virtual void DrillInAndCloneViewEventHandler(DrillInAndCloneViewEventArgs drillAndCloneEventArgs)
        {
            // Validate the drill&clone belongs to my parent view, if not ignore the event
            if (!_parentInvestigationViewVM.ValidateChartBelongsToView(drillAndCloneEventArgs.SourceChartID))
            {
                return;
            }

            // Validate chart type, if drill is initiated on this type of chart.
            if (drillAndCloneEventArgs.ChartType != ChartType)
            {
                return;
            }

            // Validate the drill&clone belongs to chart view drill&clone mode
            if (_parentInvestigationViewVM.NavigationMode != NavigationModeEnum.Drill)
            {
                return;
            }

            // Start and Stop clear the status as in the drill handler; only
            // DrillAndCloneInProgress produces a range message.
            if (drillAndCloneEventArgs.Action == DrillInAndCloneViewAction.Start || drillAndCloneEventArgs.Action == DrillInAndCloneViewAction.Stop)
            {
                StatusMessage = string.Empty;
                Status = ChartDataStatus.OK;
                StatusMessageTooltip = string.Empty;
            }
            else if (drillAndCloneEventArgs.Action == DrillInAndCloneViewAction.DrillAndCloneInProgress)
            {
                // Same ordering and mapping as the drill handler, but no daylight-saving
                // adjustment is applied before formatting.
                if (drillAndCloneEventArgs.XDiagramCurrentValue != drillAndCloneEventArgs.XDiagramStartValue)
                {
                    PQZDateTime startTime;
                    PQZDateTime endTime;
                    if (drillAndCloneEventArgs.XDiagramCurrentValue > drillAndCloneEventArgs.XDiagramStartValue)
                    {
                        startTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillAndCloneEventArgs.XEndIntervalValue, drillAndCloneEventArgs.XDiagramStartValue);
                        endTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillAndCloneEventArgs.XEndIntervalValue, drillAndCloneEventArgs.XDiagramCurrentValue);
                    }
                    else
                    {
                        startTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillAndCloneEventArgs.XEndIntervalValue, drillAndCloneEventArgs.XDiagramCurrentValue);
                        endTime = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, drillAndCloneEventArgs.XEndIntervalValue, drillAndCloneEventArgs.XDiagramStartValue);
                    }
                    if (endTime.DateTime > startTime.DateTime)
                    {
                        Status = ChartDataStatus.Loading;

                        string FROM_STR = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_StatusMsg_From", "From") + ": ";
                        string TO_STR = " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_StatusMsg_To", "To") + ": ";
                        string DURATION_STR = " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_StatusMsg_Duration", "Duration") + ": ";

                        StatusMessage = FROM_STR + startTime.DateTime.ToString(DATE_TIME_FORMAT_WITHOUT_MILLISECONDS) + TO_STR + endTime.DateTime.ToString(DATE_TIME_FORMAT_WITHOUT_MILLISECONDS) + DURATION_STR + DateTimeUtils.PQZTimeSpanToStringLiteral(endTime - startTime);
                        StatusMessageTooltip = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Will be overridden to handle event specific logic for inherited class like DTTV.
        /// In this class specific logic, will be called after performing generic logic.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void UpdateDataOnRefresh(BaseDataUpdatedEventArgs args)
        {
            // Only component updates are handled; other update kinds return at once.
            if (!(args is ComponentsDataUpdatedEventArgs))
            {
                return;
            }

            HashSet<Guid> comps = null;
            // Also ignored when the chart holds no components from the updated server, matched by
            // its root URL.
            if (!_chartDataSource.TryGetServerComponents(args.ServerKey.RootURL, out comps))
            {
                return;
            }

            ComponentsDataUpdatedEventArgs CompEventArgs = args as ComponentsDataUpdatedEventArgs;
            // Added components take precedence. If any added component belongs to this chart, only
            // DisplayName is re-notified. Updated components are checked only when none were
            // added, and they also trigger a title redraw. Example: added {A}, updated {B}, chart
            // holds {A, B}, so only DisplayName is notified.
            var addedComps = CompEventArgs.AddedComponents.Select(x => x.Item1).Intersect(comps);
            if (addedComps != null && addedComps.Count() > 0)
            {
                // Dispatcher.Invoke is synchronous, so the event handler waits until the
                // dispatcher thread has raised the notification.
                _dispatcher.Invoke(new Action<string>(RaisePropertyChanged), "DisplayName");
            }
            else
            {
                var updatedComps = CompEventArgs.UpdatedComponents.Select(x => x.Item1).Intersect(comps);
                if (updatedComps != null && updatedComps.Count() > 0)
                {
                    _dispatcher.Invoke(UpdateChartName);
                }
            }
        }

        /// <summary>
        /// Re-notifies DisplayName and asks listeners to redraw the title. Exceptions from either
        /// step are logged rather than rethrown, so the refresh handler returns normally.
        /// </summary>
        void UpdateChartName()
        {
            try
            {
                RaisePropertyChanged("DisplayName");
                ChartOptionsEventArgs args = new ChartOptionsEventArgs();
                args.IsChartTitleUpdated = true;
                RaiseChartOptionsUpdatedEvent(args);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
            
        }
        #endregion

        #endregion
    }
}
