/*
 * Maintains the view model behind one investigation tab: an ordered set of chart view models that
 * renders one view's data source, plus the menus and commands acting on all those charts. Three
 * lists must stay in the same order: ChartsContainer, which the UI binds to; _chartsViewModelMap,
 * keyed by chart data source ID; and _viewDataSource.ChartsContainer. Each add, move, split and
 * delete path updates them together. Display toggles flip a value in ViewDisplaySettings, push it
 * to every chart, then rebuild the Actions menu so its labels match. Export and clipboard copy
 * render each chart through its layout provider and stack the bitmaps vertically.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Derived classes supply data loading, menus, resolutions and charts through the abstract
    /// members. This base implements IViewLayoutProvider through ViewDataSource and
    /// GetChartProviders, and IImageProvider through GetImage.
    /// </summary>
    public abstract class InvestigationViewViewModelBase : BaseNamedViewModel, IViewLayoutProvider, IImageProvider
    {
        /// <summary>
        /// Stores the collaborators, builds the commands and the chart factory, and fills in
        /// default display settings when needed. It also captures the constructing thread's
        /// dispatcher and subscribes to ChartManipulationEvent. CleanUp must be called later to
        /// undo that subscription.
        /// </summary>
        public InvestigationViewViewModelBase(IEventAggregator eventAggregator,
                                              ILoggerFacade logger,
                                              IInvestigationService investigationService,
                                              IInvestigationDialogController investigationDialogController,
                                              InvestigationViewDataSource viewDataSource,
                                              InvestigationViewModel investigationsViewsHolder,
                                              CreationMode mode,
                                              InvestigationViewContainerViewModelBase investegationViewContainer)
            : base(string.Empty)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _investigationService = investigationService;
            _investigationDialogController = investigationDialogController;
            _viewDataSource = viewDataSource;
            _investigationViewsHolder = investigationsViewsHolder;
            _mode = mode;
            _investigationViewContainer = investegationViewContainer;

            // The add, legend, normalize and background commands have predicates that read
            // _isQueryRunning and _isDataLoading. They report that they cannot execute while a
            // query or a data load is in progress.
            AddNewInvestigationViewChartCommand = new DelegateCommand(AddNewInvestigationViewChart, CanExecuteAddNewInvestigationViewChart);
            ShowHideLegendCommand = new DelegateCommand(ShowHideLegendCommandHandler, CanShowHideLegendCommandHandler);
            ChangeCrosshairModeCommand = new DelegateCommand(ChangeCrosshairModeCommandHandler);
            NormalizeChartsCommand = new DelegateCommand(NormalizeChartsCommandHandler, CanNormalizeChartsCommandHandler);
            ChangeChartsBackgroundColorCommand = new DelegateCommand(ChangeChartsBackgroundColorCommandHandler, CanChangeChartsBackgroundColorCommandHandler);
            MoveChartUpCommand = new DelegateCommand<Guid?>(MoveChartUp);
            MoveChartDownCommand = new DelegateCommand<Guid?>(MoveChartDown);

            // The factory gets this view as its parent, so each chart it builds belongs to this
            // view.
            _chartFactory = new ChartViewModelFactory(_eventAggregator, _logger, _investigationService, _investigationDialogController, this);
            // ChartsContainer holds display order and _chartsViewModelMap gives lookup by data
            // source ID. Every path in this class that adds or removes a chart touches both.
            ChartsContainer = new ObservableCollection<ChartViewModelBase>();
            _chartsViewModelMap = new Dictionary<Guid, ChartViewModelBase>();

            // Defaults are applied only when the data source has no settings object, so an
            // existing one is kept unchanged. Most defaults come from the workspace-wide
            // investigation settings. The legend starts visible, navigation starts at regular zoom
            // and fit starts at Show_All.
            if (_viewDataSource.ViewDisplaySettings == null)
            {
                _viewDataSource.ViewDisplaySettings = new ViewDisplaySettings()
                {
                    IsLegendBoxVisible = true,
                    ChartDisplayMode = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ChartsDisplayMode,
                    ChartsBackgroundColor = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.DefaultChartsBackgroundColor,
                    CurveMode = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ChartsCurveMode,
                    NumberOfRanges = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges,
                    TrendChartHorizontalCrosshairMode = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.TrendChartsHorizontalCrosshairMode,
                    NavigationMode = NavigationModeEnum.RegularZoom,
                    BestFitMode = FitModeEnum.Show_All,
                };
            }
            _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();

            DeleteInvestigationViewChartCommand = new DelegateCommand<Guid?>(DeleteInvestigationViewChart);

            // Dispatcher.CurrentDispatcher returns the dispatcher of the thread running this
            // constructor, normally the UI thread that creates the view model.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Every view model receives every ChartManipulationEvent;
            // ChartManipulationEventHandler drops the ones meant for another view by comparing
            // IDs.
            _eventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
        }

        /// <summary>
        /// Unlike IsTrendChartExist, this check counts only trend charts that are currently
        /// visible. It iterates a snapshot list rather than the live collection.
        /// </summary>
        internal bool HasTrends()
        {
            List<ChartViewModelBase> liest = ChartsContainer.ToList();
            foreach (ChartViewModelBase chart in liest)
            {
                if (chart.ChartType == ChartDisplayType.Trend && chart.IsVisible)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Despite its field-like name, this property wraps the crosshair menu item. Until a
        /// derived class assigns _crosshairModeMenuItem, reads return false and writes are silently
        /// ignored.
        /// </summary>
        public bool _crosshairModeMenuItemEnabled
        {
            get
            {
                if (_crosshairModeMenuItem == null)
                    return false;

                return _crosshairModeMenuItem.IsEnabled;
            }
            set
            {
                if (_crosshairModeMenuItem == null)
                    return;

                _crosshairModeMenuItem.IsEnabled = value;
            }
        }

        /// <summary>
        /// The view's identity comes from its data source. It is compared against event arguments
        /// and passed to the views holder when moving the tab.
        /// </summary>
        public Guid ID
        {
            get { return _viewDataSource.ID; }
        }

        public IEnumerable<ValueAndDescription> AvailableResolutions
        {
            get { return _availableResolutions; }
        }

        /// <summary>
        /// The abstract initialisation hooks are never called by this base class. Derived classes
        /// decide when and in what order they run.
        /// </summary>
        protected abstract void InitData();
        protected abstract void InitMenus();
        protected abstract void SetAvailableResolutions(int wishedPoints = 0);
        protected abstract void InitCharts();
        public abstract void SetStartAndEndTimeAccordingToData();

        /// <summary>
        /// After storing the value the setter calls RaiseDisableEnableTopMenuPanel. That method is
        /// empty here, so a derived class can refresh its top menu when the resolution changes.
        /// </summary>
        public virtual IntervalSynchronized? SelectedResolution
        {
            get { return _selectedResolution; }

            set
            {
                _selectedResolution = value;
                RaisePropertyChanged("SelectedResolution");
                RaiseDisableEnableTopMenuPanel();
            }
        }

        public TimeSyncObject TimeSyncObj
        {
            get { return _viewDataSource.TimeSyncObj; }
        }

        public ViewDisplaySettings ViewDisplaySettings
        {
            get { return _viewDataSource.ViewDisplaySettings; }
        }

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The setter returns early when the incoming chart already has IsSelected set, even if
        /// _selectedItem is a different chart. Otherwise it clears the previous chart's flag, then
        /// sets the new one. ChartSelectionChangedHandler fires only for a non-null value. Example:
        /// with A selected, setting B gives A.IsSelected = false, B.IsSelected = true, the
        /// selection event, then PropertyChanged. Setting null only deselects A and raises
        /// PropertyChanged.
        /// </summary>
        public ChartViewModelBase SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (value != null && value.IsSelected)
                    return;

                if (_selectedItem != null)
                    _selectedItem.IsSelected = false;

                _selectedItem = value;

                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = true;
                    RaiseChartSelectionChanged();
                }

                RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// No setter: derived classes change this state through the protected _isDataLoaded field.
        /// </summary>
        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
        }

        /// <summary>
        /// Backed by _isDataLoading, which NormalizeChartsCommandHandler sets to true. Nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool IsChartsDataLoading
        {
            get { return _isDataLoading; }
        }

        /// <summary>
        /// ChartDataQueryStartedEventHandler sets this to true before running QueryCommand. The
        /// add, normalize and background commands stay disabled while it is true.
        /// </summary>
        public virtual bool IsQueryRunning
        {
            get { return _isQueryRunning; }
            set
            {
                _isQueryRunning = value;
                RaisePropertyChanged("IsQueryRunning");
            }
        }

        /// <summary>
        /// These read-through getters rely on the constructor having guaranteed a non-null
        /// ViewDisplaySettings. The command handlers that change the settings do not raise
        /// PropertyChanged for these properties.
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get
            {
                return ViewDisplaySettings.ChartDisplayMode;
            }
        }

        public ChartCurveMode CurveMode
        {
            get
            {
                return ViewDisplaySettings.CurveMode;
            }
        }

        public TrendChartHorizontalCrosshairMode TrendChartHorizontalCrosshairMode
        {
            get
            {
                return ViewDisplaySettings.TrendChartHorizontalCrosshairMode;
            }
        }

        public Color ChartsBackgroundColor
        {
            get
            {
                return ViewDisplaySettings.ChartsBackgroundColor;
            }
        }

        public bool IsLegendBoxVisible
        {
            get
            {
                return ViewDisplaySettings.IsLegendBoxVisible;
            }
        }

        public bool IsSlaveRangeAdornerVisible
        {
            get
            {
                return ViewDisplaySettings.IsSlaveRangeAdornerVisible;
            }
        }

        /// <summary>
        /// Choosing Best_Fit reorders the charts so all trend charts sit together at the top. This
        /// happens only when trend and non-trend charts are mixed; other modes are just stored.
        /// </summary>
        public FitModeEnum BestFitMode
        {
            get
            {
                return ViewDisplaySettings.BestFitMode;
            }
            set
            {
                ViewDisplaySettings.BestFitMode = value;

                if (ViewDisplaySettings.BestFitMode == FitModeEnum.Best_Fit && ShouldGroupCharts())
                {
                    GroupViewModelsOnBestFeat();
                }

                RaisePropertyChanged("BestFitMode");
            }
        }

        /// <summary>
        /// Returns true only when at least one trend chart and at least one non-trend chart exist.
        /// An empty view or a view of a single kind gives false.
        /// </summary>
        private bool ShouldGroupCharts()
        {
            var charts = ChartsContainer.ToList();
            bool found = false;
            bool foundOther = false;

            foreach (ChartViewModelBase item in charts)
            {
                if (item.ChartType != ChartDisplayType.Trend)
                {
                    foundOther = true;
                }
                else
                {
                    found = true;
                }
            }

            return found && foundOther ? true : false;
        }

        /// <summary>
        /// Works in two passes over a snapshot of ChartsContainer. The first pass only detects
        /// whether trend charts are split by other charts. The second pass moves every trend chart
        /// to the top in its original order, keeping the non-trend charts in their relative order.
        /// </summary>
        private void GroupViewModelsOnBestFeat()
        {
            if (ViewDisplaySettings.BestFitMode == FitModeEnum.Best_Fit)
            {
                var chartsList = ChartsContainer.ToList();
                int trendIndex = -1;
                bool found = false;

                // FIND
                for (int idx = 0; idx < chartsList.Count; idx++)
                {
                    // trendIndex tracks the last trend seen in an unbroken run that starts at the
                    // first trend. Example [T, X, T]: idx 0 gives trendIndex 0; at idx 2, 0 < 1
                    // sets found. For [X, T, T] the run continues (1 then 2), so nothing is moved.
                    // A contiguous trend block anywhere in the list counts as already grouped.
                    var chart = chartsList[idx];
                    if (chart.ChartType == ChartDisplayType.Trend)
                    {
                        if (trendIndex < 0)
                        {
                            trendIndex = idx;
                        }
                        else
                        {
                            if (trendIndex < idx - 1)
                            {
                                found = true;
                                break;
                            }

                            trendIndex++;
                        }
                    }
                }

                // INSERT
                if (found)
                {
                    // Snapshot indexes stay valid while moving. Moving an item from idx to an
                    // earlier slot shifts only the items between those two slots, so every later
                    // snapshot index still matches its live position. Example [T, X, T]: the first
                    // T stays at 0, then Move(2, 1) gives [T, T, X].
                    trendIndex = -1;
                    for (int idx = 0; idx < chartsList.Count; idx++)
                    {
                        var chart = chartsList[idx];
                        if (chart.ChartType == ChartDisplayType.Trend)
                        {
                            if (trendIndex < 0)
                            {
                                // The first trend is moved to slot 0 if it is not already there.
                                // Each following trend goes to the next slot after the trends
                                // already placed.
                                if (idx > 0)
                                {
                                    ChartsContainer.Move(idx, 0);
                                }

                                trendIndex = 1;
                            }
                            else
                            {
                                if (trendIndex < idx)
                                {
                                    ChartsContainer.Move(idx, trendIndex);
                                }

                                trendIndex++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The setter stores the mode, then applies it to every chart currently in the view. Charts
        /// added later do not receive it from this setter.
        /// </summary>
        public NavigationModeEnum NavigationMode
        {
            get
            {
                return ViewDisplaySettings.NavigationMode;
            }
            set
            {
                ViewDisplaySettings.NavigationMode = value;

                SetNavigationModeToAllCharts();

                RaisePropertyChanged("NavigationMode");
            }
        }

        public bool IsSelectedTimeChanged { get; protected set; }

        /// <summary>
        /// Null until InitTabHeaderMenuItems runs. Each call to that method replaces the
        /// collection.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> TabHeaderMenuItems { get; private set; }

        /// <summary>
        /// Assigned by derived classes. ChartDataQueryStartedEventHandler calls Execute on it, so
        /// it must be set before any chart can report a query start.
        /// </summary>
        public DelegateCommand QueryCommand { get; protected set; }

        public ObservableCollection<ChartViewModelBase> ChartsContainer { get; private set; }

        public DelegateCommand<Guid?> DeleteInvestigationViewChartCommand { get; private set; }

        /// <summary>
        /// InitViewTopPanelMenuItems replaces this collection on every display toggle and then
        /// raises PropertyChanged for it.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ViewTopPanelMenuItems { get; protected set; }

        public DelegateCommand AddNewInvestigationViewChartCommand { get; private set; }

        public DelegateCommand NormalizeChartsCommand { get; private set; }

        public DelegateCommand ChangeChartsBackgroundColorCommand { get; private set; }

        public DelegateCommand ShowHideLegendCommand { get; private set; }

        public DelegateCommand ChangeCrosshairModeCommand { get; private set; }

        public DelegateCommand<Guid?> MoveChartUpCommand { get; private set; }

        public DelegateCommand<Guid?> MoveChartDownCommand { get; private set; }

        public virtual DateTime SelectedStartDate { get; set; }

        public virtual DateTime SelectedEndDate { get; set; }

        /// <summary>
        /// Calls CleanUp on every chart in the map and undoes the constructor's event subscription.
        /// The chart collections themselves are left filled.
        /// </summary>
        public virtual void CleanUp()
        {
            foreach (ChartViewModelBase chartVM in _chartsViewModelMap.Values)
            {
                chartVM.CleanUp();
            }

            _eventAggregator.GetEvent<ChartManipulationEvent>().Unsubscribe(ChartManipulationEventHandler);
        }

        /// <summary>
        /// The empty virtual hooks below carry master/slave time-frame coordination and loading
        /// notifications. Only derived views give them behaviour.
        /// </summary>
        public virtual void OnChartDataLoadingFinished()
        {
        }

        public virtual void RefreshMasterTopMenuPanel()
        {
        }

        public virtual void SlaveZoomOutPassedTheMasterFrameCheck()
        {
        }

        public virtual void SlaveTimeFramePassedMasterTimeFrameCheck()
        {
        }

        public virtual void MasterTimeFramePassedTheSlaveTimeFrameCheck()
        {
        }

        public virtual void SetMasterTimeFrameFromSlave(DateTime newStartTime, DateTime newEndTime)
        {
        }

        public virtual void SetTimeFrameFromEvent(EventDataSource eventDataSource, TelroLor.PQZDateTime newStartTime, TelroLor.PQZDateTime newEndTime)
        {
        }

        public virtual void SetTimeFrame(TelroLor.PQZDateTime startTime, TelroLor.PQZDateTime endTime)
        {
        }

        public virtual void ResizeMasterAdorner(TelroLor.PQZDateTime masterStartTime, TelroLor.PQZDateTime masterEndTime, TelroLor.PQZDateTime slaveStartTime, TelroLor.PQZDateTime slaveEndTime)
        {
        }

        public virtual void RemoveMasterChartsAdorner()
        {
        }

        /// <summary>
        /// Must only be called after InitTabHeaderMenuItems has created the two move items. Before
        /// that both fields are null.
        /// </summary>
        public void SetMoveViewLeftRightIsEnabled(bool isMoveLeftMenuItemEnabled, bool isMoveRightMenuItemEnabled)
        {
            _moveViewLeft.IsEnabled = isMoveLeftMenuItemEnabled;
            _moveViewRight.IsEnabled = isMoveRightMenuItemEnabled;
        }

        public virtual void UpdateChartsMaxOffset()
        {
        }

        public InvestigationViewDataSource GetViewDataSource()
        {
            return _viewDataSource;
        }

        /// <summary>
        /// Marks the time sync object as out of sync with the data and copies the view data
        /// source's current start and end times into it.
        /// </summary>
        public void InvalidateTimeSyncObject()
        {
            TimeSyncObj.IsSyncWithData = false;
            TimeSyncObj.StartTimeOfData = _viewDataSource.StartTime;
            TimeSyncObj.EndTimeOfData = _viewDataSource.EndTime;
        }



        /// <summary>
        /// Checks membership by scanning the data source list, not _chartsViewModelMap. Returns
        /// false for an unknown ID or an empty view.
        /// </summary>
        public bool ValidateChartBelongsToView(Guid chartID)
        {
            bool chartBelongsToView = false;
            foreach (ChartDataSourceBase chartDataSource in _viewDataSource.ChartsContainer)
            {
                if ((chartDataSource.ID == chartID))
                {
                    chartBelongsToView = true;
                    break;
                }
            }

            return chartBelongsToView;
        }

        /// <summary>
        /// Creates a chart holding a single data item, copying its look from sourceChartVM through
        /// a clone of that chart's settings object. The item is made visible first. The new chart
        /// is told not to request data when it loads. It then becomes the selection and is
        /// expanded.
        /// </summary>
        public virtual void CreateNewChartFromDataSourceItem(IDataSourceBase dataSourceItem, ChartViewModelBase sourceChartVM)
        {
            dataSourceItem.SetIsVisible(true);

            if (sourceChartVM is ScatterEventsChartViewModel)
            {
                ScatterEventsChartViewModel scatterEventsChartVM = sourceChartVM as ScatterEventsChartViewModel;

                // Scatter event charts carry their own settings type, so they get a
                // ScatterEventsChartDataSource with a cloned ScatterEventsChartSettings. The other
                // branch reuses the source chart's type and clones its ChartDisplaySettings.
                ScatterEventsChartDataSource scatterEventsChartDataSource = new ScatterEventsChartDataSource(
                        ChartDisplayType.ScatterChart,
                        (ScatterEventsChartSettings)scatterEventsChartVM.ScatterEventsChartDataSource.ScatterEventsChartSettings.Clone());

                scatterEventsChartDataSource.AddDataSourceItem(dataSourceItem);

                ChartViewModelBase newChartViewModel = CreateChartViewModel(scatterEventsChartDataSource);
                newChartViewModel.ISNeedSendRequestForDataOnLoading = false;

                SelectedItem = newChartViewModel;
                newChartViewModel.IsExpanded = true;
            }
            else
            {
                MeasurementParametersChartDataSource measurementParametersChartDataSource = new MeasurementParametersChartDataSource(sourceChartVM.ChartType);
                measurementParametersChartDataSource.ChartDisplaySettings = (ChartDisplaySettings)sourceChartVM.ChartDisplaySettings.Clone();
                measurementParametersChartDataSource.AddDataSourceItem(dataSourceItem);
                ChartViewModelBase newChartViewModel = CreateChartViewModel(measurementParametersChartDataSource);
                newChartViewModel.ISNeedSendRequestForDataOnLoading = false;
                SelectedItem = newChartViewModel;
                newChartViewModel.IsExpanded = true;
            }
        }

        /// <summary>
        /// The crosshair menu item is enabled whenever any trend chart exists, visible or hidden.
        /// </summary>
        protected void CheckTrendExistToDisableMenuButton()
        {
            if (IsTrendChartExist())
            {
                _crosshairModeMenuItemEnabled = true;

            }
            else
            {
                _crosshairModeMenuItemEnabled = false;
            }
        }

        protected bool IsTrendChartExist()
        {
            foreach (ChartViewModelBase viewModelBase in ChartsContainer)
            {
                if (viewModelBase.ChartType == ChartDisplayType.Trend)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new collection on each call: rename, clone, move left and move right.
        /// References to the clone and move items are kept so their enabled state can be changed
        /// later.
        /// </summary>
        protected void InitTabHeaderMenuItems()
        {
            TabHeaderMenuItems = new ObservableCollection<BaseMenuItemViewModel>();

            // TranslateOrSetDefault takes a translation key and the English text to use as the
            // fallback.
            BaseMenuItemViewModel renameViewMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_TabHeaderMenu_Rename", "Rename"), new DelegateCommand(ChangeName));
            TabHeaderMenuItems.Add(renameViewMenuItem);

            BaseMenuItemViewModel cloneViewMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_View_ActionsPanel_CloneView", "Clone view"), new DelegateCommand(() => { CloneView(); }));
            TabHeaderMenuItems.Add(cloneViewMenuItem);
            _cloneViewMenuItem = cloneViewMenuItem;

            // The lambdas read ID when the item is clicked and ask the views holder to shift this
            // tab one position.
            _moveViewLeft = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_TabHeaderMenu_MoveLeft", "Move left"), new DelegateCommand(() => { _investigationViewsHolder.MoveInvestigationViewLeft(ID); }));
            TabHeaderMenuItems.Add(_moveViewLeft);

            _moveViewRight = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_TabHeaderMenu_MoveRight", "Move right"), new DelegateCommand(() => { _investigationViewsHolder.MoveInvestigationViewRight(ID); }));
            TabHeaderMenuItems.Add(_moveViewRight);
        }

        /// <summary>
        /// Packages deep clones of the master view's data source, and of the slave's when the slave
        /// is visible and exists, into a CloneInvestigationViewContainerEventArgs. It publishes
        /// them on ChartManipulationEvent. This class's own handler only acts on split requests, so
        /// the clone is left to another subscriber.
        /// </summary>
        protected virtual void CloneView()
        {
            CloneInvestigationViewContainerEventArgs args = new CloneInvestigationViewContainerEventArgs();
            args.InvestigationViewID = _investegationViewContainer.MasterVM.ID;
            args.MasterViewDataSource = (InvestigationViewDataSource)_investegationViewContainer.MasterVM.ViewDataSource.Clone();

            // Every chart data source in the clones is flagged not to send a data request on
            // loading.
            foreach (ChartDataSourceBase chartDataSource in args.MasterViewDataSource.ChartsContainer)
            {
                chartDataSource.ISNeedSendRequestForDataOnLoading = false;
            }

            if ((_investegationViewContainer.IsSlaveVisible) && (_investegationViewContainer.SlaveVM != null))
            {
                args.SlaveViewDataSource = (InvestigationViewDataSource)_investegationViewContainer.SlaveVM._viewDataSource.Clone();

                foreach (ChartDataSourceBase chartDataSource in args.SlaveViewDataSource.ChartsContainer)
                {
                    chartDataSource.ISNeedSendRequestForDataOnLoading = false;
                }
            }

            _eventAggregator.GetEvent<ChartManipulationEvent>().Publish(args);
        }

        /// <summary>
        /// Registers a chart in all three places and returns its view model. The data source is
        /// appended and given its parent link before the factory builds the chart. The chart's
        /// query-start event is then hooked to this view. Dictionary.Add throws if a chart with the
        /// same ID is already registered, before the chart reaches ChartsContainer.
        /// </summary>
        protected ChartViewModelBase CreateChartViewModel(ChartDataSourceBase chartDataSource)
        {
            _viewDataSource.ChartsContainer.Add(chartDataSource);
            chartDataSource.ParentViewDataSource = _viewDataSource;
            ChartViewModelBase chartVM = _chartFactory.CreateChart(chartDataSource);
            chartVM.NotifyParentViewQueryStartedEvent += ChartDataQueryStartedEventHandler;
            _chartsViewModelMap.Add(chartDataSource.ID, chartVM);
            ChartsContainer.Add(chartVM);
            return chartVM;
        }

        protected virtual void RaiseDisableEnableTopMenuPanel()
        {
        }

        /// <summary>
        /// Rebuilds the whole Actions menu from the current settings rather than editing items in
        /// place. The legend item says Hide when legends are visible and Show when they are not.
        /// The display-mode item names the current mode. The toggle handlers call this method after
        /// each change so the labels stay correct.
        /// </summary>
        protected virtual void InitViewTopPanelMenuItems()
        {
            List<BaseMenuItemViewModel> items = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel actions = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ActionsCaption", "Actions"), null);

            BaseMenuItemViewModel addNewInvestigationViewChartMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddNewInvestigationChart_MenuTitle", "Add new chart"), AddNewInvestigationViewChartCommand);
            actions.Children.Add(addNewInvestigationViewChartMenuItem);

            string legendText = string.Empty;
            if (ViewDisplaySettings.IsLegendBoxVisible == true)
                legendText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_HideChartsLegendBoxes", "Hide charts legend boxes");
            else
                legendText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ViewMenu_MenuItem_ShowChartsLegendBoxes", "Show charts legend boxes");
            BaseMenuItemViewModel showChartsLegendsMenuItem = new BaseMenuItemViewModel(legendText, ShowHideLegendCommand);
            actions.Children.Add(showChartsLegendsMenuItem);

            BaseMenuItemViewModel changeChartsBackgroundColorMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_ChangeChartsBackgroundColorCaption", "Change charts background color"), ChangeChartsBackgroundColorCommand);
            actions.Children.Add(changeChartsBackgroundColorMenuItem);

            string chartsDisplayModeText = string.Empty;
            if (ViewDisplaySettings.ChartDisplayMode == ChartDisplayMode.Regular)
                chartsDisplayModeText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_RegularDisplayMode", "Regular display mode");
            else
                chartsDisplayModeText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_NormalizedDisplayMode", "Normalized display mode");

            BaseMenuItemViewModel changeChartDisplayMode = new BaseMenuItemViewModel(chartsDisplayModeText, NormalizeChartsCommand);
            actions.Children.Add(changeChartDisplayMode);

            BaseMenuItemViewModel export = CreateExportMenuItem();
            actions.Children.Add(export);
            // The export item is kept so SetIsEnabledExportMenuItem can enable or disable it
            // later.
            _exportMenuItem = export;
            items.Add(actions);

            ViewTopPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>(items);

            RaisePropertyChanged("ViewTopPanelMenuItems");
            // Replacing the collection alone is not enough: the container is also asked to refresh
            // the top menu panel that shows these items.
            _investigationViewContainer.RefreshTopMenuPanel();
        }

        /// <summary>
        /// Opens the add-chart wizard pre-filled with this view's components, time range,
        /// resolution and view type. A null result leaves the view unchanged.
        /// </summary>
        private void AddNewInvestigationViewChart()
        {
            AddInvestigationDataSource investigationDataSource = new AddInvestigationDataSource();
            investigationDataSource.SelectedComponents = _viewDataSource.SelectedComponents;
            investigationDataSource.StartTime = _viewDataSource.StartTime;
            investigationDataSource.EndTime = _viewDataSource.EndTime;
            investigationDataSource.Resolution = _viewDataSource.Resolution;
            investigationDataSource.ViewDisplayType = _viewDataSource.ViewType;

            IEnumerable<ChartDataSourceBase> chartsDataSource = _investigationDialogController.AddInvestigationViewChartWizardCommand(investigationDataSource);

            if (chartsDataSource != null)
            {
                foreach (ChartDataSourceBase chartDataSource in chartsDataSource)
                {
                    ChartViewModelBase chartViewModel = CreateChartViewModel(chartDataSource);

                    // A new trend chart inherits the time ranges drawn on existing trend charts.
                    // Its arrival also enables the crosshair menu item.
                    if (chartViewModel.ChartType == ChartDisplayType.Trend)
                    {
                        AddExistingTimeRanges(chartViewModel);
                        _crosshairModeMenuItemEnabled = true;
                    }

                }

                // The chart view model for the first returned data source is looked up by ID in
                // the map and selected.
                if (chartsDataSource != null && chartsDataSource.Count() != 0)
                {
                    SelectedItem = _chartsViewModelMap[chartsDataSource.First().ID];
                }
            }

            // Notifies bindings of IsViewTopPanelEnabled even when the wizard returned nothing.
            RaisePropertyChanged("IsViewTopPanelEnabled");
        }

        /// <summary>
        /// Finds the first chart whose TrendChartBehavior holds a non-empty StripsDict. It assigns
        /// that StripsDict object to the TimeRangesDict of chartVM's first TrendChartBehavior and
        /// returns at once. chartVM is already in ChartsContainer by the time this runs, so it is
        /// scanned as well. Any exception is logged and ignored.
        /// </summary>
        private void AddExistingTimeRanges(ChartViewModelBase chartVM)
        {
            try
            {
                foreach (ChartViewModelBase chartViewModelBase in ChartsContainer)
                {
                    foreach (Behavior behavior in chartViewModelBase.AvailableBehaviors)
                    {
                        TrendChartBehavior trendChartBehaviorExisting = behavior as TrendChartBehavior;
                        if (trendChartBehaviorExisting != null)
                        {
                            if (trendChartBehaviorExisting.TimeRangeEvents != null &&
                                trendChartBehaviorExisting.TimeRangeEvents.StripsDict != null &&
                                trendChartBehaviorExisting.TimeRangeEvents.StripsDict.Count > 0)
                            {
                                foreach (Behavior behavior1 in chartVM.AvailableBehaviors)
                                {
                                    TrendChartBehavior trendChartBehaviorNew = behavior1 as TrendChartBehavior;
                                    if (trendChartBehaviorNew != null)
                                    {
                                        trendChartBehaviorNew.TimeRangesDict = trendChartBehaviorExisting.TimeRangeEvents.StripsDict;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private bool CanExecuteAddNewInvestigationViewChart()
        {
            return !_isQueryRunning && !_isDataLoading;
        }

        /// <summary>
        /// Flips between Regular and Normalized. For example, a view in Regular sends Normalized to
        /// every chart, then stores Normalized in the settings. The loading counter is set to the
        /// chart count and _isDataLoading to true, which disables the guarded commands and export
        /// until a derived class clears it.
        /// </summary>
        protected virtual void NormalizeChartsCommandHandler()
        {
            _currentLoadingItemsCounter = ChartsContainer.Count;
            _isDataLoading = true;

            ChartDisplayMode chartDisplayMode = ViewDisplaySettings.ChartDisplayMode == ChartDisplayMode.Regular ? ChartDisplayMode.Normalized : ChartDisplayMode.Regular;

            foreach (ChartViewModelBase chart in ChartsContainer)
            {
                chart.SetChartDisplayMode(chartDisplayMode);
            }

            ViewDisplaySettings.ChartDisplayMode = chartDisplayMode;

            InitViewTopPanelMenuItems();
        }

        private bool CanNormalizeChartsCommandHandler()
        {
            return !_isQueryRunning && !_isDataLoading;
        }

        /// <summary>
        /// A null colour from the dialog means nothing was chosen, so the view is left untouched.
        /// Otherwise the colour goes to every chart and into the settings, and the menu is rebuilt.
        /// </summary>
        private void ChangeChartsBackgroundColorCommandHandler()
        {
            Color? newColor = _investigationDialogController.GetColorCommand(ViewDisplaySettings.ChartsBackgroundColor);

            if (newColor == null)
                return;

            _currentLoadingItemsCounter = ChartsContainer.Count;

            foreach (ChartViewModelBase chart in ChartsContainer)
            {
                chart.SetChartBackgroundColor((Color)newColor);
            }

            ViewDisplaySettings.ChartsBackgroundColor = (Color)newColor;

            InitViewTopPanelMenuItems();
        }

        private bool CanChangeChartsBackgroundColorCommandHandler()
        {
            return !_isQueryRunning && !_isDataLoading;
        }

        /// <summary>
        /// Each chart receives the negation of the old setting before the setting itself is
        /// flipped, so charts and settings end up agreeing. Example: with legends visible, every
        /// chart gets false and then the setting becomes false.
        /// </summary>
        private void ShowHideLegendCommandHandler()
        {
            foreach (ChartViewModelBase chart in ChartsContainer)
            {
                chart.SetChartLegendVisibility(!ViewDisplaySettings.IsLegendBoxVisible);
            }

            ViewDisplaySettings.IsLegendBoxVisible = !ViewDisplaySettings.IsLegendBoxVisible;
            InitViewTopPanelMenuItems();
        }

        private bool CanShowHideLegendCommandHandler()
        {
            // && binds tighter than ||, so Profile views can toggle legends even while a query or
            // a data load is running.
            return !_isQueryRunning && !_isDataLoading || ViewDataSource.ViewType == ViewDisplayType.Profile;
        }

        /// <summary>
        /// A null or unknown ID is ignored, as is a chart already at the top. The data source list
        /// is updated with a remove followed by an insert at the same target index. Example: a
        /// chart at index 2 ends at index 1 in both lists, relying on the two lists sharing the
        /// same order.
        /// </summary>
        internal void MoveChartUp(Guid? investigationViewChartID)
        {
            ChartViewModelBase chartViewModel;
            if (investigationViewChartID.HasValue && _chartsViewModelMap.TryGetValue(investigationViewChartID.Value, out chartViewModel))
            {
                int index = ChartsContainer.IndexOf(chartViewModel);
                if (index != 0)
                {
                    chartViewModel.ISNeedSendRequestForDataOnLoading = false;
                    ChartsContainer.Move(index, index - 1);

                    _viewDataSource.ChartsContainer.Remove(chartViewModel.ChartDataSource);
                    _viewDataSource.ChartsContainer.Insert(index - 1, chartViewModel.ChartDataSource);
                }
            }
        }

        /// <summary>
        /// Mirror of MoveChartUp. The last chart cannot move down, and the data source list is
        /// updated to the same target index, for example from index 1 to index 2.
        /// </summary>
        internal void MoveChartDown(Guid? investigationViewChartID)
        {
            ChartViewModelBase chartViewModel;
            if (investigationViewChartID.HasValue && _chartsViewModelMap.TryGetValue(investigationViewChartID.Value, out chartViewModel))
            {
                int index = ChartsContainer.IndexOf(chartViewModel);
                if (index != ChartsContainer.Count - 1)
                {
                    chartViewModel.ISNeedSendRequestForDataOnLoading = false;
                    ChartsContainer.Move(index, index + 1);

                    _viewDataSource.ChartsContainer.Remove(chartViewModel.ChartDataSource);
                    _viewDataSource.ChartsContainer.Insert(index + 1, chartViewModel.ChartDataSource);
                }
            }
        }

        /// <summary>
        /// Applies only to TrendChartViewModel. The first TrendChartBehavior found gets a fresh
        /// dictionary, which stays empty when the view has no stored time ranges. The method
        /// returns after that one behavior.
        /// </summary>
        internal void InitTimeRanges(ChartViewModelBase chartViewModel)
        {
            TrendChartViewModel trendChartViewModel = chartViewModel as TrendChartViewModel;
            if (trendChartViewModel != null)
            {
                foreach (var behavior in trendChartViewModel.AvailableBehaviors)
                {
                    TrendChartBehavior trendChartBehavior = behavior as TrendChartBehavior;
                    if (trendChartBehavior != null)
                    {
                        trendChartBehavior.TimeRangesDict = new Dictionary<Guid, Infrastructers.Events.InvestigationEvents.TimeRangeMeasure.RangeMeasurement>();
                        if (_viewDataSource.TimeRanges == null)
                            return;

                        foreach (var rangeObject in _viewDataSource.TimeRanges)
                        {
                            Guid id = rangeObject.Key;
                            // Each stored tuple holds start time, end time, colour and an optional
                            // custom name, in that order.
                            Tuple<TelroLor.PQZDateTime, TelroLor.PQZDateTime, Color, string> timeRangeOnView = rangeObject.Value;

                            Infrastructers.Events.InvestigationEvents.TimeRangeMeasure.RangeMeasurement rangeMeasure =
                                new Infrastructers.Events.InvestigationEvents.TimeRangeMeasure.RangeMeasurement(
                                       timeRangeOnView.Item1, timeRangeOnView.Item2);
                            rangeMeasure.ID = id;

                            rangeMeasure.Strip = new Strip(0d, 0d);
                            Color stripColor = timeRangeOnView.Item3;

                            if (!string.IsNullOrEmpty(timeRangeOnView.Item4))
                            {
                                rangeMeasure.CustomName = timeRangeOnView.Item4;
                            }
                            // The strip is filled with the range colour at 10% opacity and
                            // outlined in the full colour. Its Tag holds the range ID so a strip
                            // can be matched back to its entry in TimeRangesDict.
                            rangeMeasure.Strip.Brush = new SolidColorBrush(stripColor) { Opacity = 0.1 };

                            rangeMeasure.Strip.BorderColor = stripColor;
                            rangeMeasure.Strip.Tag = id;
                            trendChartBehavior.TimeRangesDict.Add(id, rangeMeasure);
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new Export parent item on each call. Word export is left out for Profile
        /// views; Excel export and clipboard copy are always present.
        /// </summary>
        protected BaseMenuItemViewModel CreateExportMenuItem()
        {
            string exportMenuitem = TranslationManager.Instance.TranslateOrSetDefault("Investigation_View_ActionsPanel_Export", "Export");
            BaseMenuItemViewModel export = new BaseMenuItemViewModel(exportMenuitem, null);

            if (_viewDataSource.ViewType != ViewDisplayType.Profile)
            {
                BaseMenuItemViewModel exportView1 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_View_ActionsPanel_ExportViewToDoc", "Export view to Word"), new DelegateCommand(() => { ExportView(ExportDataType.Word); }));
                export.Children.Add(exportView1);
            }

            BaseMenuItemViewModel exportView0 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_View_ActionsPanel_ExportViewToExcel", "Export view to Excel"), new DelegateCommand(() => { ExportView(ExportDataType.Excel); }));
            export.Children.Add(exportView0);

            BaseMenuItemViewModel copyViewToClipboard = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_View_Actions_CopyViewToClipboard", "Copy view to clipboard"), new DelegateCommand(() => { CopyViewToClipboard(); }));
            export.Children.Add(copyViewToClipboard);

            return export;
        }

        protected void ExportView(ExportDataType exportDataType)
        {
            // Passes this view model to the dialog controller, which receives both the view and
            // the chosen export format.
            _investigationDialogController.ExportViewDataCommand(this, exportDataType);

        }

        /// <summary>
        /// Does nothing until InitViewTopPanelMenuItems has created the export item. Afterwards it
        /// disables export while a query or data load is in progress.
        /// </summary>
        protected void SetIsEnabledExportMenuItem()
        {
            if (_exportMenuItem != null)
            {
                _exportMenuItem.IsEnabled = !_isQueryRunning && !_isDataLoading;
            }
        }

        /// <summary>
        /// Renders the exportable charts into one stacked bitmap. It skips logger calculation, time
        /// composition, scatter and flicker charts, and any chart marked invisible. It returns null
        /// when none remain or when any step throws.
        /// </summary>
        private Bitmap GetViewImage(int? width = null, int? height = null, bool isBestFitScreen = true)
        {
            Bitmap result = null;

            try
            {
                IEnumerable<IChartLayoutProvider> chartProviders = GetChartProviders();

                chartProviders = chartProviders.Where((cl => ((cl.ChartDataSource.ChartType != ChartDisplayType.LoggerCalculation)
                && (cl.ChartDataSource.ChartType != ChartDisplayType.TimeComposition)
                && (cl.ChartDataSource.ChartType != ChartDisplayType.ScatterChart)
                && (cl.ChartDataSource.ChartType != ChartDisplayType.FlickerChart)
                && cl.ChartDataSource.ChartDisplaySettings.IsChartVisible)));

                int? fixedImageWidthInPx = null;
                int? onlyOneImageHeightInPx = null;

                int count = chartProviders.Count();

                if (count == 0)
                    return result;

                // With best fit, 50 px of the requested height is set aside for the trend panel
                // and given back to the last chart. Example: width 1000, height 900, 3 charts
                // gives 850 / 3 = 283 px each, and the last chart gets 333. Without best fit each
                // chart gets at least 220 px. Example: a height of 500 with 3 charts becomes 660,
                // so each chart gets 220.
                int trendPanelHeight = 50;

                if (isBestFitScreen)
                {
                    height -= trendPanelHeight;
                }
                else
                {
                    if (height < (220 * count))
                    {
                        height = 220 * count;
                    }
                }
                if (width != null && height != null && count != 0)
                {
                    int chartWidth = width.Value;
                    int chartHeight = height.Value / count;

                    if (chartWidth != 0 && chartHeight != 0)
                    {
                        fixedImageWidthInPx = chartWidth;
                        onlyOneImageHeightInPx = chartHeight;

                    }
                }

                List<Bitmap> imageParts = new List<Bitmap>();
                foreach (IChartLayoutProvider cl in chartProviders)
                {
                    // last image is trend panel
                    if (isBestFitScreen && (cl).Equals(chartProviders.Last()) && onlyOneImageHeightInPx != null)
                    {
                        onlyOneImageHeightInPx += trendPanelHeight;
                    }

                    using (MemoryStream ms = new MemoryStream())
                    {
                        // If no size was derived, the first chart with a non-zero stored
                        // ChartHeight or ChartWidth sets it. That value is then reused for every
                        // later chart because the variables are not reset.
                        if (onlyOneImageHeightInPx == null || onlyOneImageHeightInPx == 0)
                        {
                            if (cl.ChartDataSource.ChartDisplaySettings.ChartHeight != 0)
                            {
                                onlyOneImageHeightInPx = (int)cl.ChartDataSource.ChartDisplaySettings.ChartHeight;
                            }
                        }

                        if (fixedImageWidthInPx == null || fixedImageWidthInPx == 0)
                        {
                            if (cl.ChartDataSource.ChartDisplaySettings.ChartWidth != 0)
                            {
                                fixedImageWidthInPx = (int)cl.ChartDataSource.ChartDisplaySettings.ChartWidth;
                            }
                        }
                        cl.GetImage(ms, fixedImageWidthInPx, onlyOneImageHeightInPx);

                        Bitmap chartImage = new Bitmap(ms);
                        // Power vector images are painted onto a white background: the bitmap is
                        // filled white, then the chart image decoded again from the stream is
                        // drawn over it.
                        if (cl.ChartDataSource.ChartType == ChartDisplayType.PowerVectors)
                        {
                            Graphics gr = Graphics.FromImage(chartImage);
                            gr.FillRectangle(new SolidBrush(System.Drawing.Color.White), 0, 0, chartImage.Width, chartImage.Height);
                            gr.DrawImage(Image.FromStream(ms), 0, 0);
                        }

                        imageParts.Add(chartImage);
                    }
                }

                result = MergeImages(imageParts);
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Uses best-fit layout only when the view is in Best_Fit mode, with the workspace's export
        /// size. The image is scaled down by DEFAULT_DPI_RATIO before it is placed on the
        /// clipboard. Any failure is swallowed and the clipboard is left unchanged.
        /// </summary>
        public void CopyViewToClipboard()
        {
            try
            {
                bool isBestFitScreen = false;
                if (BestFitMode == FitModeEnum.Best_Fit)
                {
                    isBestFitScreen = true;
                }

                var tmpBitmap = GetViewImage(Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportViewImageWidthInPx, Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportViewImageHeightInPx, isBestFitScreen);
                if (tmpBitmap != null)
                {
                    tmpBitmap = ResizeImage(tmpBitmap, (int)(tmpBitmap.Width / Globals.DEFAULT_DPI_RATIO), (int)(tmpBitmap.Height / Globals.DEFAULT_DPI_RATIO));
                    DataObject obj = new DataObject();
                    obj.SetData(DataFormats.Bitmap, tmpBitmap, true);
                    // Passing true asks WPF to keep the data on the clipboard after the
                    // application exits.
                    Clipboard.SetDataObject(obj, true);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Stacks images top to bottom, each drawn at its own size and left-aligned, with 1 px
        /// added after each one. The canvas is as wide as the widest image. Example: heights 100
        /// and 200 give a 301 px canvas, with the second image starting at row 101.
        /// </summary>
        private Bitmap MergeImages(IEnumerable<Bitmap> images)
        {
            IList<Bitmap> imgList = images as IList<Bitmap> ?? images.ToList();

            int width = 0;

            int height = 1;

            foreach (Bitmap image in imgList)
            {
                height += image.Height;
                width = image.Width > width ? image.Width : width;
            }

            Bitmap retImg = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
            // The merged bitmap is stamped with DEFAULT_DPI whatever the resolution of its parts.
            retImg.SetResolution(Globals.DEFAULT_DPI, Globals.DEFAULT_DPI);
            using (Graphics g = Graphics.FromImage(retImg))
            {
                int currentHeight = 0;

                foreach (Bitmap image in imgList)
                {
                    int w = image.Width;
                    int h = image.Height;

                    Size s = new Size(w, h);
                    g.DrawImage(
                        image,
                        new Rectangle(new Point(0, currentHeight), s),
                        new Rectangle(new Point(), image.Size),
                        GraphicsUnit.Pixel);

                    currentHeight += h + 1;

                }
            }
            return retImg;
        }

        /// <summary>
        /// Returns a new bitmap of the requested size that keeps the source's DPI; the source image
        /// is not disposed. SourceCopy overwrites pixels instead of blending them. The TileFlipXY
        /// wrap mode gives bicubic sampling mirrored pixels past the edges, so no semi-transparent
        /// fringe appears at the borders.
        /// </summary>
        public static Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, width, height);
            System.Drawing.Bitmap destImage = new System.Drawing.Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        private void ChangeCrosshairModeCommandHandler()
        {
            // Flips the horizontal crosshair mode between Enable and Disable in the settings. The
            // TrendChartHorizontalCrosshairMode getter passed to each behavior below then returns
            // the new value.
            ViewDataSource.ViewDisplaySettings.TrendChartHorizontalCrosshairMode = TrendChartHorizontalCrosshairMode == TrendChartHorizontalCrosshairMode.Enable ? TrendChartHorizontalCrosshairMode.Disable : TrendChartHorizontalCrosshairMode.Enable;

            foreach (ChartViewModelBase chart in ChartsContainer)
            {
                // Only trend and real-time trend charts carry crosshair behaviors; other chart
                // types are skipped.
                switch (chart.ChartType)
                {
                    case ChartDisplayType.Trend:
                        foreach (Behavior behavior in chart.AvailableBehaviors)
                        {
                            if (behavior is TrendChartBehavior)
                            {
                                TrendChartBehavior trendChartBehavior = behavior as TrendChartBehavior;
                                if (trendChartBehavior != null)
                                    trendChartBehavior.ChangeCrosshairMode(true, TrendChartHorizontalCrosshairMode);
                            }
                        }
                        break;

                    case ChartDisplayType.RealTimeTrend:
                        foreach (Behavior behavior in chart.AvailableBehaviors)
                        {
                            if (behavior is RealTimeTrendChartBehavior)
                            {
                                RealTimeTrendChartBehavior trendChartBehavior = behavior as RealTimeTrendChartBehavior;
                                if (trendChartBehavior != null)
                                    trendChartBehavior.ChangeCrosshairMode(true, TrendChartHorizontalCrosshairMode);
                            }
                        }
                        break;
                }

                // The menu rebuild sits inside the loop, so it runs once for each chart, and not
                // at all when the view has no charts.
                InitViewTopPanelMenuItems();
            }
        }

        /// <summary>
        /// Removes the chart everywhere it is registered, after unhooking its query event and
        /// letting it clean up. A null or unknown ID does nothing. When the deleted chart was
        /// selected, only the backing field is cleared, so no selection event or SelectedItem
        /// change notification fires. Crosshair availability is rechecked because the last trend
        /// chart may have gone.
        /// </summary>
        internal virtual void DeleteInvestigationViewChart(Guid? investigationViewChartID)
        {
            ChartViewModelBase chartViewModel;

            if (investigationViewChartID.HasValue && _chartsViewModelMap.TryGetValue(investigationViewChartID.Value, out chartViewModel))
            {
                chartViewModel.NotifyParentViewQueryStartedEvent -= ChartDataQueryStartedEventHandler;
                chartViewModel.CleanUp();
                _chartsViewModelMap.Remove(investigationViewChartID.Value);
                ChartsContainer.Remove(chartViewModel);
                _viewDataSource.ChartsContainer.Remove(chartViewModel.ChartDataSource);

                if (_selectedItem != null)
                {
                    if (_selectedItem.ID.Equals(investigationViewChartID.Value))
                    {
                        _selectedItem = null;
                    }
                }

                RaisePropertyChanged("IsViewTopPanelEnabled");
                CheckTrendExistToDisableMenuButton();
            }
        }

        /// <summary>
        /// Events for other views are ignored. Among the argument types this class handles only
        /// split requests; derived classes can override to handle more.
        /// </summary>
        protected virtual void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            if (chartManipulationEventArgs.InvestigationViewID != ID)
                return;

            if (chartManipulationEventArgs is SplitToChartsEventArgs)
            {
                SplitToChartsEventArgs ev = chartManipulationEventArgs as SplitToChartsEventArgs;

                SplitChartToCharts(ev);
            }
        }

        /// <summary>
        /// Replaces one chart with the charts its SplitToCharts returns, inserted in order at its
        /// position, then deletes the original. Example: splitting the chart at index 2 into three
        /// puts the new charts at 2, 3 and 4 and pushes the source to 5. Deleting it leaves the
        /// first new chart at index 2, which is then selected. An unknown ID or an empty split
        /// result changes nothing.
        /// </summary>
        private void SplitChartToCharts(SplitToChartsEventArgs splitChartArgs)
        {
            ChartViewModelBase sourceChartVM = null;
            if (!_chartsViewModelMap.TryGetValue(splitChartArgs.ChartID, out sourceChartVM))
                return;

            int sourceChartIndex = ChartsContainer.IndexOf(sourceChartVM);
            int newChartInsertIndex = sourceChartIndex;

            IEnumerable<ChartDataSourceBase> chartsDataSource = sourceChartVM.SplitToCharts();

            if (chartsDataSource == null || chartsDataSource.Count() == 0)
                return;

            foreach (ChartDataSourceBase chartDataSource in chartsDataSource)
            {
                ChartViewModelBase newChartVM = _chartFactory.CreateChart(chartDataSource);
                newChartVM.NotifyParentViewQueryStartedEvent += ChartDataQueryStartedEventHandler;
                _viewDataSource.ChartsContainer.Insert(newChartInsertIndex, chartDataSource);
                _chartsViewModelMap.Add(chartDataSource.ID, newChartVM);
                ChartsContainer.Insert(newChartInsertIndex, newChartVM);
                // Statistics charts fetch their data when they load; the other split charts are
                // flagged not to send a request on loading.
                if (chartDataSource is StatisticsChartDataSource)
                {
                    newChartVM.ISNeedSendRequestForDataOnLoading = true;
                }
                else
                {
                    newChartVM.ISNeedSendRequestForDataOnLoading = false;
                }
                newChartInsertIndex++;
            }

            DeleteInvestigationViewChart(splitChartArgs.ChartID);
            SelectedItem = ChartsContainer[sourceChartIndex];
            RaiseChartSplitActionEvent();
        }

        /// <summary>
        /// Keeps the old name when the dialog returns null, blank or the same name. Otherwise the
        /// data source is updated first and then DisplayName.
        /// </summary>
        protected virtual void ChangeName()
        {
            string newName = _investigationDialogController.RenameCommand(DisplayName);

            if (string.IsNullOrWhiteSpace(newName) == false && DisplayName.Equals(newName) == false)
            {
                _viewDataSource.DisplayName = newName;
                DisplayName = newName;
            }
        }

        private void SetNavigationModeToAllCharts()
        {
            foreach (ChartViewModelBase chartViewModelBase in ChartsContainer)
            {
                chartViewModelBase.SetChartNavigationMode(ViewDisplaySettings.NavigationMode);
            }
        }

        /// <summary>
        /// Many charts may report a query start. Only the first one, reported while no query is
        /// running, executes QueryCommand; later reports are ignored until a derived class sets
        /// IsQueryRunning back to false. Senders that are not chart view models are ignored.
        /// </summary>
        protected virtual void ChartDataQueryStartedEventHandler(object sender, EventArgs e)
        {
            if (sender is ChartViewModelBase == false)
                return;

            if (IsQueryRunning == true)
                return;

            IsQueryRunning = true;

            QueryCommand.Execute();
        }

        #region Private Fields

        protected ChartViewModelBase _selectedItem;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly ILoggerFacade _logger;
        protected readonly IInvestigationService _investigationService;
        protected readonly IInvestigationDialogController _investigationDialogController;

        protected InvestigationViewModel _investigationViewsHolder;
        protected InvestigationViewContainerViewModelBase _investigationViewContainer;

        protected readonly ChartViewModelFactory _chartFactory;
        /// <summary>
        /// Key is the chart data source ID, the same ID commands receive as their Guid? parameter.
        /// </summary>
        protected Dictionary<Guid, ChartViewModelBase> _chartsViewModelMap;
        protected CreationMode _mode;

        protected bool _isSelected;
        protected bool _isQueryRunning;
        protected bool _isDataLoading;
        protected bool _isDataLoaded;
        protected InvestigationViewDataSource _viewDataSource;

        private BaseMenuItemViewModel _moveViewLeft;
        private BaseMenuItemViewModel _moveViewRight;

        protected BaseMenuItemViewModel _cloneViewMenuItem;
        protected InvestigationViewContainerViewModel _investegationViewContainer;

        /// <summary>
        /// Set to the chart count when normalizing or changing the background colour; this class
        /// does not read it.
        /// </summary>
        protected int _currentLoadingItemsCounter;
        protected int _currentQueryItemsCount;

        protected IEnumerable<ValueAndDescription> _availableResolutions;
        protected IntervalSynchronized? _selectedResolution;

        protected BaseMenuItemViewModel _exportMenuItem;

        protected ISecurityService _securityService;

        protected Dispatcher _dispatcher;

        protected BaseMenuItemViewModel _crosshairModeMenuItem;

        #endregion Private Fields

        #region Events

        /// <summary>
        /// ChartSelectionChangedHandler fires from the SelectedItem setter, and only when a
        /// non-null chart becomes selected.
        /// </summary>
        public delegate void ChartSelectionChanged();

        public event ChartSelectionChanged ChartSelectionChangedHandler;

        protected void RaiseChartSelectionChanged()
        {
            ChartSelectionChangedHandler?.Invoke();
        }

        public delegate void ChartSplitActionEvent();

        /// <summary>
        /// ChartSplitActionEventHandler fires after a split has inserted the new charts, removed
        /// the source chart and selected the first new chart.
        /// </summary>
        public event ChartSplitActionEvent ChartSplitActionEventHandler;

        protected void RaiseChartSplitActionEvent()
        {
            ChartSplitActionEventHandler?.Invoke();
        }

        #endregion Events

        #region IViewLayoutProvider Implementation

        public InvestigationViewDataSource ViewDataSource
        {
            get { return _viewDataSource; }
        }

        public int DragAndDropSourceChartIndex { get; internal set; }

        /// <summary>
        /// Returns a new list in ChartsContainer order. Charts whose GetChartLayoutProvider returns
        /// null are left out.
        /// </summary>
        public IEnumerable<IChartLayoutProvider> GetChartProviders()
        {
            List<IChartLayoutProvider> chartProviders = new List<IChartLayoutProvider>();

            foreach (ChartViewModelBase chartVM in ChartsContainer)
            {
                IChartLayoutProvider chartLayoutProvider = chartVM.GetChartLayoutProvider();
                if (chartLayoutProvider != null)
                {
                    chartProviders.Add(chartLayoutProvider);
                }
            }

            return chartProviders;
        }

        #endregion IViewLayoutProvider Implementation

        #region IImageProvider Implemenation

        /// <summary>
        /// Null or non-positive sizes fall back to the workspace export sizes, and best-fit layout
        /// is always used. The result is scaled down by DEFAULT_DPI_RATIO and written to the stream
        /// as PNG. When no chart qualifies, GetViewImage returns null, the resize then throws, and
        /// the empty catch leaves the stream unwritten.
        /// </summary>
        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            try
            {
                int widthToPass = (width != null && width > 0) ? (int)width : Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportViewImageWidthInPx;
                int heightToPass = (height != null && height > 0) ? (int)height : Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportViewImageHeightInPx;
                Bitmap image = GetViewImage(widthToPass, heightToPass, true);

                image = ResizeImage(image, (int)(image.Width / Globals.DEFAULT_DPI_RATIO), (int)(image.Height / Globals.DEFAULT_DPI_RATIO));

                image.Save(stream, ImageFormat.Png);
            }
            catch (Exception)
            {
            }
        }
        #endregion IImageProvider Implemenation
    }
}
