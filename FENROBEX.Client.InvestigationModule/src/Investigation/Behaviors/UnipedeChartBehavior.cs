/*
 * Shows power-quality dip and swell tables for a UnipedeChartViewModel inside a WPF Grid that
 * contains two DevExpress grids, named dipInterruptionGrid and swellGrid, plus a tools panel. When
 * attached, it loads a style dictionary, builds banded columns and read-only table views for both
 * grids, creates a Tools menu and subscribes to view-model and event-aggregator events. It then
 * either asks the view model to request data or fills the grids at once. Data updates are
 * marshalled to the UI dispatcher, rebuild the view model's workspace and rebind both grids. Menu
 * commands toggle aggregation or masked events, publish a split request, or export the grids to
 * CSV, and image export renders one grid to a PNG stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Threading;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Data;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Infrastructers.Data;
using System.Threading.Tasks;
using DevExpress.Xpf.Editors.Settings;
using System.Windows.Input;
using System.IO;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI;
using DevExpress.Xpf.Charts;
using FENROBEX.Translator;
using System.Security.Permissions;
using Microsoft.Win32;

namespace FENROBEX.Client.Investigation.Behaviors
{
    public class UnipedeChartBehavior : Behavior<System.Windows.Controls.Grid>, INotifyPropertyChanged, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        /// <summary>
        /// Pack-relative URI, resolved against this module's assembly by InitInternals.
        /// </summary>
        protected const string LOCAL_STYLE_PATH = @"/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";
        /// <summary>
        /// Captured in OnAttached before any handler runs, because every event handler and GetImage
        /// marshal their work through it.
        /// </summary>
        protected Dispatcher _dispatcher;
        protected UnipedeChartViewModel _chartViewModel;
        /// <summary>
        /// Filled by InitInternals and read by CreateTableViewImpl for header and row styles, so it
        /// must be loaded before the table views are created.
        /// </summary>
        protected ResourceDictionary _resources;
        protected GridControl _gridDips;
        protected GridControl _gridSwells;

        #region Bindings

        /// <summary>
        /// Holds the single root "Tools" item created in CreateChartToolsPanel, whose children
        /// SetToolsMenu rebuilds; the menu binds to this property by name with this behavior as its
        /// DataContext.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

        #endregion Bindings

        #region Properties
        protected UnipedeChartViewModel EventsChartVM
        {
            get { return _chartViewModel; }
        }

        /// <summary>
        /// Returns null rather than throwing when no view model is attached, which covers
        /// attachment having stopped early and the time after detaching.
        /// </summary>
        public ChartDataSourceBase ChartDataSource
        {
            get
            {
                if (EventsChartVM == null)
                {
                    return null;
                }

                return EventsChartVM.EventsChartDataSource;
            }
        }

        /// <summary>
        /// Unlike ChartDataSource, this and ChartDisplayName dereference the view model directly,
        /// so they need a successful attach.
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get { return _chartViewModel.ChartDisplaySettings.DisplayMode; }
        }

        public string ChartDisplayName
        {
            get { return _chartViewModel.DisplayName; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The dispatcher is stored first because InitBehaivior can already call code that depends
        /// on it.
        /// </summary>
        protected override void OnAttached()
        {
            _dispatcher = AssociatedObject.Dispatcher;
            InitBehaivior();
            base.OnAttached();
        }

        /// <summary>
        /// Stops silently at the first missing piece: the Grid, either named GridControl, or a
        /// DataContext of type UnipedeChartViewModel. In that case nothing is subscribed and the
        /// grids stay empty. A named element that exists but is not a GridControl makes the cast
        /// throw.
        /// </summary>
        private void InitBehaivior()
        {
            System.Windows.Controls.Grid grid = AssociatedObject;

            if(grid == null)
            {
                return;
            }

            _gridDips = (GridControl)grid.FindName("dipInterruptionGrid");

            if(_gridDips == null)
            {
                return;
            }

            _gridSwells = (GridControl)grid.FindName("swellGrid");

            if (_gridSwells == null)
            {
                return;
            }

            _chartViewModel = grid.DataContext as UnipedeChartViewModel;

            if (_chartViewModel == null)
            {
                return;
            }

            // Order matters: styles load before the table views that read them, and columns,
            // views, menu and subscriptions all exist before any data is bound.
            InitInternals();
            InitGrid();
            CreateGridColumns();
            CreateTableView();
            CreateChartToolsPanel();
            SubscibeToEvents();

            // When the view model asks for a request on load, data is fetched through it;
            // otherwise the grids are filled right away on this thread.
            if (_chartViewModel.ISNeedSendRequestForDataOnLoading)
            {
                _chartViewModel.GetInvestigationViewChartData(true, false);
            }
            else
            {
                ChartDataUpdatedEventHandlerAsync();
            }
        }

        /// <summary>
        /// Queues the refresh on the UI dispatcher without waiting, so the grids are touched only
        /// on their owning thread whatever thread raised the event.
        /// </summary>
        protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
            _dispatcher.BeginInvoke(new Action(ChartDataUpdatedEventHandlerAsync),
                                    System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Despite its name this runs synchronously on the caller's thread. It is reached through
        /// the dispatcher, directly from InitBehaivior and from
        /// ShowHideMakedPQEventsCommandHandler. The guard makes a refresh that was queued before
        /// OnDetaching cleared the fields do nothing.
        /// </summary>
        protected void ChartDataUpdatedEventHandlerAsync()
        {
            if (_chartViewModel == null || _gridDips == null || AssociatedObject == null)
            {
                return;
            }

            try
            {
                // The dips grid is disabled and held in BeginInit while the workspace is rebuilt
                // and both ItemsSources are swapped.
                _gridDips.IsEnabled = false;
                _gridDips.BeginInit();

                ClearChartItems();

                _chartViewModel?.RebuildWorkspace(true);
                _gridDips.ItemsSource = _chartViewModel?.WorkspaceDips;
                _gridSwells.ItemsSource = _chartViewModel?.WorkspaceSwells;

                // Refreshes the menu titles so they match the display flags after the rebuild.
                SetToolsMenu();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                // Runs even when the rebuild throws, so the grid is re-enabled and the loading
                // state is cleared and reported to the parent view instead of staying stuck.
                _gridDips.EndInit();
                _gridDips.IsEnabled = true;

                _chartViewModel.IsDataLoading = false;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
        }

        protected void ClearChartItems()
        {
        }

        protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
        {
            // The options arguments go to the UI-thread method as the BeginInvoke parameter.
            _dispatcher.BeginInvoke(new Action<ChartOptionsEventArgs>(ChartOptionsUpdatedEventHandlerThredSafe),
                                    System.Windows.Threading.DispatcherPriority.Normal, chartOptions);
        }

        protected void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
        }

        private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            ClearChartItems();
        }

        /// <summary>
        /// ChartManipulationEvent travels through the shared event aggregator, so events whose
        /// InvestigationViewID differs from this chart's ParentViewID belong to another view and
        /// are ignored.
        /// </summary>
        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            if (_chartViewModel == null || chartManipulationEventArgs.InvestigationViewID != _chartViewModel.ParentViewID)
            {
                return;
            }

            // Only tree filters are handled here; other manipulation types, including the
            // SplitToChartsEventArgs this behavior publishes, fall through.
            if (chartManipulationEventArgs is FilterChartByTreeEventArgs)
            {
                FilterChartByTreeEventArgs filterChartByTreeEventArgs = chartManipulationEventArgs as FilterChartByTreeEventArgs;
                FilterChartByTreeEventHandler(filterChartByTreeEventArgs);
            }
        }

        /// <summary>
        /// Errors from the view model's filter are logged and not rethrown, so they do not escape
        /// into the aggregator's publish call.
        /// </summary>
        private void FilterChartByTreeEventHandler(FilterChartByTreeEventArgs filterChartByTreeEventArgs)
        {
            try
            {
                _chartViewModel.SetFilter(filterChartByTreeEventArgs);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Each subscription here is removed in OnDetaching; an override that adds or drops one
        /// must keep the two methods in step.
        /// </summary>
        protected virtual void SubscibeToEvents()
        {
            _chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
            _chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
            _chartViewModel.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
        }

        protected virtual void CreateChartToolsPanel()
        {
            // The cast throws if the named element exists but is not a ContentControl; a missing
            // element just leaves the panel without a menu.
            var contentControl = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");

            if (contentControl == null)
            {
                return;
            }

            // The menu lives inside the ContentControl's template, so it is looked up in the
            // template with the control as templated parent rather than through AssociatedObject.
            var menuItem = (Menu)contentControl.Template.FindName("chartToolsMenu", contentControl);

            if (menuItem != null)
            {
                // The collection is created and filled before the binding is set, so the menu sees
                // the root item when the binding first resolves.
                ToolsPanelMenuItems = new System.Collections.ObjectModel.ObservableCollection<BaseMenuItemViewModel>();

                var menuItemVM = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null, null);
                ToolsPanelMenuItems.Add(menuItemVM);
                var bindingMenuItems = new Binding("ToolsPanelMenuItems");
                menuItem.DataContext = this;
                menuItem.SetBinding(ItemsControl.ItemsSourceProperty, bindingMenuItems);
                SetToolsMenu();
            }
        }

        /// <summary>
        /// Rebuilds the children of the root item on every call, so each title names the action a
        /// click will perform under the current flags. For example, with aggregation off the first
        /// entry reads "Aggregate PQ events".
        /// </summary>
        private void SetToolsMenu()
        {
            if(ToolsPanelMenuItems == null)
            {
                return;
            }

            // CreateChartToolsPanel is the only place that assigns the collection, and it always
            // adds the root item, so First() finds it whenever the collection exists.
            var menuItemVM = ToolsPanelMenuItems.First();

            if (menuItemVM == null)
            {
                return;
            }

            menuItemVM.Children.Clear();

            string title = string.Empty;

            if (!_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated)
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_AggregatePQEventsMenuItemTitle", "Aggregate PQ events");
            }
            else
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SeparatePQEventsMenuItemTitle", "Separate PQ events");
            }

            var aggregateMenuItemVM = new BaseMenuItemViewModel(title, new DelegateCommand(AggregateSeparatePQEventsCommandHandler), null);
            menuItemVM.Children.Add(aggregateMenuItemVM);

            if (!_chartViewModel.ChartDisplaySettings.HideMaskedEvents)
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideMaskedPQEventsMenuItemTitle", "Hide masked events");
            }
            else
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowMaskedPQEventsMenuItemTitle", "Show masked events");
            }

            var showMaskedEventsVM = new BaseMenuItemViewModel(title, new DelegateCommand(ShowHideMakedPQEventsCommandHandler), null);
            menuItemVM.Children.Add(showMaskedEventsVM);

            BaseMenuItemViewModel splitToChartsMenuItemVM;
            // Split is offered only when the view model reports more than one component. With 3
            // components the entry appears; with 1 it does not.
            if (EventsChartVM.ComponentCount > 1)
            {
                title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle", "Split to charts");
                ICommand command = new DelegateCommand(SplitToCharts);
                splitToChartsMenuItemVM = new BaseMenuItemViewModel(title, command, null);
                menuItemVM.Children.Add(splitToChartsMenuItemVM);
            }

            // Export is always the last child, after the two toggles and the optional split entry.
            var exportMenuItem = CreateExportMenuItem();
            menuItemVM.Children.Add(exportMenuItem);
        }

        /// <summary>
        /// Each grid is written to its own temporary CSV named by a fresh GUID, so repeated exports
        /// do not overwrite each other. Process.Start then opens each file with the application the
        /// shell associates with .csv. Any exception ends the export silently, and if the dips
        /// export fails the swells file is not written.
        /// </summary>
        private BaseMenuItemViewModel CreateExportMenuItem()
        {
            return  new BaseMenuItemViewModel(
                TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel"),
                new DelegateCommand(() =>
                       {
                           try
                           {
                               var filepath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.csv");
                               _gridDips.View.ExportToCsv(filepath);
                               System.Diagnostics.Process.Start(filepath);

                               filepath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.csv");
                               _gridSwells.View.ExportToCsv(filepath);
                               System.Diagnostics.Process.Start(filepath);
                           }
                           catch (Exception)
                           {
                           }
                       }), null);
        }

        /// <summary>
        /// Publishes the parent view ID and this chart's ID on the shared ChartManipulationEvent so
        /// subscribers can tell which chart to split. Failures are logged rather than thrown back
        /// into the menu command.
        /// </summary>
        public void SplitToCharts()
        {
            try
            {
                SplitToChartsEventArgs splitToChartsEventArgs = new SplitToChartsEventArgs();

                splitToChartsEventArgs.InvestigationViewID = _chartViewModel.ParentViewID;
                splitToChartsEventArgs.ChartID = _chartViewModel.ID;

                _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(splitToChartsEventArgs);

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Flips the masked-events flag and rebuilds the workspace. The direct refresh call then
        /// rebinds both grids and refreshes the menu title on this thread.
        /// </summary>
        private void ShowHideMakedPQEventsCommandHandler()
        {
            _chartViewModel.ChartDisplaySettings.HideMaskedEvents = !_chartViewModel.ChartDisplaySettings.HideMaskedEvents;

            EventsChartVM.RebuildWorkspace(true);

            ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// Worked case: with aggregation off, isNeedArggregation is true and the flag becomes true.
        /// The dialog opens with the current duration: OK stores the new duration, Cancel sets the
        /// flag back to false. With aggregation on, no dialog opens and the flag simply becomes
        /// false.
        /// </summary>
        private void AggregateSeparatePQEventsCommandHandler()
        {
            try
            {
                // The flag flips before the dialog; if the dialog is cancelled, the flag is
                // restored and the method returns without rebuilding the workspace or the
                // menu.
                bool isNeedArggregation = !_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated;
                _chartViewModel.ChartDisplaySettings.IsPQEventsAggregated = !_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated;

                if (isNeedArggregation)
                {
                    double eventDuration;

                    if (_chartViewModel.DialogController.OpenEventAggregationDuration(_chartViewModel.ChartDisplaySettings.EventAggregatedDuration, out eventDuration))
                    {
                        _chartViewModel.ChartDisplaySettings.EventAggregatedDuration = eventDuration;
                    }
                    else
                    {
                        _chartViewModel.ChartDisplaySettings.IsPQEventsAggregated = !isNeedArggregation;
                        return;
                    }
                }

                // The workspace is rebuilt with false, unlike the true passed on the other refresh
                // paths, and the menu is rebuilt afterwards so the toggle title follows the new
                // flag.
                EventsChartVM.RebuildWorkspace(false);

                SetToolsMenu();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

#endregion Methods

#region Chart table internal

        /// <summary>
        /// CreateTableViewImpl runs once per grid, so each grid gets its own view object with
        /// identical settings, and both allow multi-row selection.
        /// </summary>
        private void CreateTableView()
        {
            _gridDips.View = CreateTableViewImpl();
            _gridDips.SelectionMode = MultiSelectMode.MultipleRow;

            _gridSwells.View = CreateTableViewImpl();
            _gridSwells.SelectionMode = MultiSelectMode.MultipleRow;
        }

        /// <summary>
        /// Builds a read-only view: editing, column moving, band moving and column filtering are
        /// off and the group panel is hidden, while the search panel always shows. Navigation moves
        /// by whole row. Both style lookups read _resources, which InitInternals must already have
        /// loaded.
        /// </summary>
        private TableView CreateTableViewImpl()
        {
            var view = new TableView
            {
                AutoWidth = true,
                BestFitMode = DevExpress.Xpf.Core.BestFitMode.Smart,
            };
            view.ShowSearchPanelFindButton = false;
            view.ShowSearchPanelMode = ShowSearchPanelMode.Always;
            view.AllowEditing = false;
            view.AllowBandMoving = false;
            view.AllowColumnMoving = false;
            view.AllowColumnFiltering = false;
            view.ColumnHeaderContentStyle = (Style)_resources["tableHeaderContentStyle"];
            view.RowStyle = (Style)_resources["tableRowSlaveSelectedContentStyle"];
            view.NavigationStyle = GridViewNavigationStyle.Row;
            view.RowDetailsVisibilityMode = RowDetailsVisibilityMode.Visible;
            view.ShowGroupPanel = false;

            return view;
        }

        /// <summary>
        /// Each grid gets two header bands: an unnamed first band holding the Minima column and a
        /// "Duration (ms)" band holding the rest. Field names come from the EventColumnType names
        /// via ToString, so the workspace rows must expose properties with exactly those names, and
        /// headers come from Description().
        /// </summary>
        private void CreateGridColumns()
        {
            var dipBand0 = new GridControlBand();
            dipBand0.Header = "";
            dipBand0.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
            _gridDips.Bands.Add(dipBand0);
            dipBand0.VisibleIndex = 0;

            var dipBand = new GridControlBand();
            dipBand.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Duration", "Duration (ms)");
            dipBand.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
            _gridDips.Bands.Add(dipBand);
            dipBand.VisibleIndex = 1;
            GridColumn column = new GridColumn();

            column = new GridColumn();

            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;

            // Dip columns are VDip, V1Dip, V2Dip, V3Dip and Tang under the duration band.
            column.FieldName = EventColumnType.Minima.ToString();
            column.Header = EventColumnType.Minima.Description();
            dipBand0.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = EventColumnType.VDip.ToString();
            column.Header = EventColumnType.VDip.Description();
            dipBand.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = EventColumnType.V1Dip.ToString();
            column.Header = EventColumnType.V1Dip.Description();
            dipBand.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = EventColumnType.V2Dip.ToString();
            column.Header = EventColumnType.V2Dip.Description();
            dipBand.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = EventColumnType.V3Dip.ToString();
            column.Header = EventColumnType.V3Dip.Description();
            dipBand.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = EventColumnType.Tang.ToString();
            column.Header = EventColumnType.Tang.Description();
            dipBand.Columns.Add(column);

            // The swell grid repeats the layout with VSwell, V1Swell and Tang.
            var swellBand0 = new GridControlBand();
            swellBand0.Header = "";
            swellBand0.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
            _gridSwells.Bands.Add(swellBand0);

            var swellBand = new GridControlBand();
            swellBand.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Duration", "Duration (ms)");
            swellBand.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
            _gridSwells.Bands.Add(swellBand);

            column = new GridColumn();

            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;

            column.FieldName = EventColumnType.Minima.ToString();
            column.Header = EventColumnType.Minima.Description();
            swellBand0.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = EventColumnType.VSwell.ToString();
            column.Header = EventColumnType.VSwell.Description();
            swellBand.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = EventColumnType.V1Swell.ToString();
            column.Header = EventColumnType.V1Swell.Description();
            swellBand.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = EventColumnType.Tang.ToString();
            column.Header = EventColumnType.Tang.Description();
            swellBand.Columns.Add(column);
        }

        /// <summary>
        /// Only the dips grid gets the double-click handler.
        /// </summary>
        private void InitGrid()
        {
            _gridDips.MouseDoubleClick += _grid_MouseDoubleClick;
        }

        private void _grid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        #endregion Chart table internal

        #region Internals

        /// <summary>
        /// LoadComponent throws if the resource is missing; if the resource's root is not a
        /// ResourceDictionary, the as-cast leaves _resources null.
        /// </summary>
        private void InitInternals()
        {
            var pathUri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            _resources = Application.LoadComponent(pathUri) as ResourceDictionary;
        }
        #endregion Internals

        #region Overrides of Behavior<Grid>

        /// <summary>
        /// The event subscriptions made on attach are removed here.
        /// </summary>
        protected override void OnDetaching()
        {
            // The view model is null when attach stopped before finding it; in that case nothing
            // was subscribed and there is nothing to remove.
            if (_chartViewModel != null)
            {
                _chartViewModel.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
                _chartViewModel.ChartOptionsUpdatedEvent -= ChartOptionsUpdatedEventHandler;
                _chartViewModel.NotifyChartBehaviorQueryStartedEvent -= NotifyChartBehaviorQueryStartedEventHandler;
                _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Unsubscribe(ChartManipulationEventHandler);
            }

            // Clearing these fields makes ChartDataUpdatedEventHandlerAsync return at its guard
            // for any refresh still queued on the dispatcher.
            _gridDips = null;
            _chartViewModel = null;

            base.OnDetaching();
        }

        #endregion Overrides of Behavior<Grid>

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged

        #region IImageProvider

        /// <summary>
        /// Awaiting Task.Delay(1) makes the method yield before choosing its result. The CSV-data
        /// request returns a fixed list of twelve column types; every other request type gets an
        /// empty list.
        /// </summary>
        public async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            await Task.Delay(1);

            if (additionalDataType == ExportAdditionalDataType.ExportChartToCSVData)
            {
                return new List<EventColumnType>() {
                                                                        EventColumnType.Article61000Comp,
                                                                        EventColumnType.DateCode,
                                                                        EventColumnType.EventDateCode,
                                                                        EventColumnType.FaultLocation,
                                                                        EventColumnType.FaultLocationR,
                                                                        EventColumnType.Int,
                                                                        EventColumnType.LimitSeverity,
                                                                        EventColumnType.LimitVDipV1,
                                                                        EventColumnType.FENROBEXObject,
                                                                        EventColumnType.SagSwellGroupID,
                                                                        EventColumnType.SagSwellLine,
                                                                        EventColumnType.SagSwellStage,
                                                                    };
            }

            return new List<EventColumnType>() { };
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until rendering finishes, so the stream holds the PNG when this
        /// returns. Background priority lets higher-priority dispatcher work run first.
        /// </summary>
        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            _dispatcher.Invoke(new Action<Stream, int?, int?, int?>(RenderChartToImage), System.Windows.Threading.DispatcherPriority.Background, new object[] { stream, width, height, imageNumber });
        }

        /// <summary>
        /// A width or height counts only when it is positive; otherwise the workspace export
        /// defaults apply. For example, width 800 with height 0 gives 800 by the default height. An
        /// imageNumber that is null or 0 selects the dips grid, and any other value, such as 1,
        /// selects the swells grid.
        /// </summary>
        protected virtual void RenderChartToImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            int imageWith = width.HasValue && width.Value > 0? width.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int imageHeight = height.HasValue && height.Value > 0 ? height.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            // The saved sizes start as the requested size; they are only overwritten and restored
            // when the grid's parent is a Grid.
            double originalParentControlWidth = imageWith;
            double originalParentControlHeight = imageHeight;
            System.Windows.Controls.Grid parentControl = null;
            var grid = (!imageNumber.HasValue || imageNumber.Value == 0)? _gridDips : _gridSwells;
            bool wasInvisible = false;

            try
            {
                // IsVisible is forced on for the render and set back in finally only if this call
                // changed it.
                if (!_chartViewModel.IsVisible)
                {
                    _chartViewModel.IsVisible = true;

                    wasInvisible = true;
                }

                parentControl = grid.Parent as System.Windows.Controls.Grid;

                if (parentControl != null)
                {
                    originalParentControlWidth = parentControl.Width;
                    originalParentControlHeight = parentControl.Height;
                    // The parent takes the requested size and UpdateLayout forces an immediate
                    // layout pass, so the grid is arranged at that size before it is rendered.
                    parentControl.Width = imageWith;
                    parentControl.Height = imageHeight;
                    parentControl.UpdateLayout();
                }

                // Pixel dimensions are scaled by DEFAULT_DPI_RATIO, and the height also loses
                // EXPORT_GRID_HEIGHT_MARGIN. The int casts truncate, and a height that falls to
                // zero or below makes the bitmap constructor throw into the catch.
                imageWith = (int)(imageWith * Globals.DEFAULT_DPI_RATIO);
                imageHeight = (int)(imageHeight * Globals.DEFAULT_DPI_RATIO) - Globals.EXPORT_GRID_HEIGHT_MARGIN;

                // Encodes one Pbgra32 frame at DEFAULT_DPI as a PNG into the caller's stream,
                // which is not closed or rewound here.
                var image = new System.Windows.Media.Imaging.RenderTargetBitmap(imageWith, imageHeight, Globals.DEFAULT_DPI, Globals.DEFAULT_DPI, System.Windows.Media.PixelFormats.Pbgra32);

                image.Render(grid);
                var pngImage = new System.Windows.Media.Imaging.PngBitmapEncoder();
                pngImage.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image));
                pngImage.Save(stream);

                return;
            }
            catch
            {
            }
            finally
            {
                if (wasInvisible)
                {
                    _chartViewModel.IsVisible = false;
                }

                if (parentControl != null)
                {
                    // Restores the saved Width and Height. When the parent had no explicit size,
                    // the saved value is WPF's default NaN, so restoring it returns the parent to
                    // automatic sizing.
                    parentControl.Width = originalParentControlWidth;
                    parentControl.Height = originalParentControlHeight;
                    parentControl.UpdateLayout();
                }
            }
        }

        #endregion IImageProvider
    }
}
