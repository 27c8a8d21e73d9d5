/*
 * Shows a table of indices for one chart view model and keeps it in step with that view model. The
 * behavior attaches to a WPF Grid whose DataContext is an IEEE1366ChartViewModel and finds the
 * GridControl named "IEEE1366IndicesGrid" inside it. It loads a style dictionary, builds fixed
 * columns, a read-only table view and a Tools menu, subscribes to view-model and aggregator
 * events, and then either asks the view model for data or binds the existing workspace at once.
 * Each data update runs on the UI dispatcher: it rebuilds the workspace, rebinds the grid and
 * refreshes the menu labels. For export, the behavior renders the grid to PNG at a requested size
 * and reports which columns belong in an ASCII export.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FENROBEX.Client.Investigation.Behaviors.Chart
{
    /// <summary>
    /// Attached to the view's root Grid. It implements the provider interfaces so export code can
    /// request images and column layout from it without touching the grid directly.
    /// </summary>
    public class IEEE1366ChartBehavior : Behavior<Grid>, INotifyPropertyChanged, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        #region Protected members

        /// <summary>
        /// Taken from the Grid's DataContext during initialisation. If the DataContext is not this
        /// view-model type, initialisation stops and the behavior stays inert.
        /// </summary>
        protected IEEE1366ChartViewModel _chartViewModel;
        protected GridControl _grid;
        /// <summary>
        /// Captured in OnAttached before any subscription. Handlers use it to reach the UI thread,
        /// and GetImage uses it to render there.
        /// </summary>
        protected Dispatcher _dispatcher;
        /// <summary>
        /// Holds the header and row styles read by CreateTableViewImpl, so InitInternals must run
        /// before the table view is built.
        /// </summary>
        protected ResourceDictionary _resources;

        protected const string LOCAL_STYLE_PATH = @"/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";

        #endregion

        #region  public properties

        /// <summary>
        /// Bound as the ItemsSource of the tools menu. It holds a single root "Tools" item whose
        /// Children are rebuilt by SetToolsMenu; it stays null if the menu is not found.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

        protected IEEE1366ChartViewModel EventsChartVM => _chartViewModel;

        /// <summary>
        /// The null-conditional yields null when no view model was found.
        /// </summary>
        public ChartDataSourceBase ChartDataSource => EventsChartVM?.EventsChartDataSource;

        /// <summary>
        /// This and ChartDisplayMode read the view model without a null check, so they require that
        /// InitBehaivior found one.
        /// </summary>
        public String ChartDisplayName => _chartViewModel.DisplayName;

        public ChartDisplayMode ChartDisplayMode => _chartViewModel.ChartDisplaySettings.DisplayMode;

        #endregion

        #region Protected methods

        /// <summary>
        /// The dispatcher is stored first because the handlers subscribed during InitBehaivior use
        /// it.
        /// </summary>
        protected override void OnAttached()
        {
            _dispatcher = AssociatedObject.Dispatcher;
            InitBehaivior();
            base.OnAttached();
        }

        /// <summary>
        /// Each early return leaves the behavior with no columns, no menu and no subscriptions. The
        /// order matters: InitInternals loads the styles that CreateTableView reads, and
        /// subscriptions come after the menu exists, so data updates can refresh it.
        /// </summary>
        private void InitBehaivior()
        {
            Grid mainGrid = AssociatedObject;
            if (mainGrid == null) return;
            _grid = (GridControl)mainGrid.FindName("IEEE1366IndicesGrid");
            if (_grid == null) return;
            _chartViewModel = mainGrid.DataContext as IEEE1366ChartViewModel;
            if (_chartViewModel == null) return;

            InitInternals();

            InitGrid();
            CreateGridColumns();

            CreateTableView();
            CreateChartToolsPanel();
            SubscibeToEvents();

            // When a request is needed, the data arrives later through ChartDataUpdatedEvent.
            // Otherwise the view model's current workspace is bound right away on this thread.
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
        /// Virtual so derived behaviors can add subscriptions. The aggregator subscription receives
        /// manipulation events from every investigation view.
        /// </summary>
        protected virtual void SubscibeToEvents()
        {
            _chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
            _chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
            _chartViewModel.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
        }

        /// <summary>
        /// Queues the rebuild on the dispatcher captured at attach time, so the grid is touched
        /// only on its own thread whichever thread raises the event. BeginInvoke returns without
        /// waiting.
        /// </summary>
        protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
            _dispatcher.BeginInvoke(new Action(ChartDataUpdatedEventHandlerAsync));
        }

        protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
        {
            _dispatcher.BeginInvoke(new Action<ChartOptionsEventArgs>(ChartOptionsUpdatedEventHandlerThredSafe), chartOptions);
        }

        protected void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {

        }

        private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            ClearChartItems();
        }

        protected void ClearChartItems()
        {
        }

        /// <summary>
        /// The aggregator event is shared across views, so the ParentViewID check keeps other
        /// views' events out. Only tree-filter arguments are acted on; other kinds, including the
        /// SplitToChartsEventArgs this behavior publishes, fall through.
        /// </summary>
        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            if (chartManipulationEventArgs.InvestigationViewID != _chartViewModel.ParentViewID) return;

            if (chartManipulationEventArgs is FilterChartByTreeEventArgs)
            {
                FilterChartByTreeEventArgs filterChartByTreeEventArgs = chartManipulationEventArgs as FilterChartByTreeEventArgs;
                FilterChartByTreeEventHandler(filterChartByTreeEventArgs);
            }
        }

        private void FilterChartByTreeEventHandler(FilterChartByTreeEventArgs filterChartByTreeEventArgs)
        {
            try
            {
                // Any exception from applying the filter is logged here instead of reaching the
                // publisher of the event.
                _chartViewModel.SetFilter(filterChartByTreeEventArgs);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void InitInternals()
        {
            // A relative component URI into this module's assembly. If the loaded root is not a
            // ResourceDictionary, the as-cast leaves _resources null.
            Uri uri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            _resources = Application.LoadComponent(uri) as ResourceDictionary;
        }

        private void InitGrid()
        {
            _grid.MouseDoubleClick += _grid_MouseDoubleClick;
        }
        /// <summary>
        /// FieldName is the enum member's name, so the row objects in Workspace must expose
        /// properties with these exact names. Headers come from each member's Description(). The
        /// order of Add fixes the column order, from Indice to Description.
        /// </summary>
        private void CreateGridColumns()
        {
            GridColumn column;

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = IEEE1366ColumnType.Indice.ToString();
            column.Header = IEEE1366ColumnType.Indice.Description();
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = IEEE1366ColumnType.IndiceName.ToString();
            column.Header = IEEE1366ColumnType.IndiceName.Description();
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = IEEE1366ColumnType.Standard.ToString();
            column.Header = IEEE1366ColumnType.Standard.Description();
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = IEEE1366ColumnType.DateTime.ToString();
            column.Header = IEEE1366ColumnType.DateTime.Description();
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = IEEE1366ColumnType.Value.ToString();
            column.Header = IEEE1366ColumnType.Value.Description();
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = IEEE1366ColumnType.Unit.ToString();
            column.Header = IEEE1366ColumnType.Unit.Description();
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = IEEE1366ColumnType.Units.ToString();
            column.Header = IEEE1366ColumnType.Units.Description();
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = IEEE1366ColumnType.Description.ToString();
            column.Header = IEEE1366ColumnType.Description.Description();
            _grid.Columns.Add(column);
        }

        private void CreateTableView()
        {
            _grid.View = CreateTableViewImpl();
            // The view is assigned first, then multi-row selection is enabled.
            _grid.SelectionMode = MultiSelectMode.MultipleRow;
        }

        /// <summary>
        /// Builds a read-only row-navigation view with no search panel, group panel, column moving
        /// or filtering. AutoWidth stretches the columns to fill the width, and Smart best-fit
        /// sizes them; the styles come from the loaded dictionary.
        /// </summary>
        private TableView CreateTableViewImpl()
        {
            TableView view = new TableView() { AutoWidth = true, BestFitMode = DevExpress.Xpf.Core.BestFitMode.Smart };

            view.ShowSearchPanelFindButton = false;
            view.ShowSearchPanelMode = ShowSearchPanelMode.Never;
            view.AllowEditing = false;
            view.AllowBandMoving = false;
            view.AllowColumnMoving = false;
            view.AllowColumnFiltering = false;
            view.ColumnHeaderContentStyle = (Style)_resources["tableHeaderContentStyle"];
            view.RowStyle = (Style)_resources["tableRowSlaveSelectedContentStyle"];
            view.NavigationStyle = DevExpress.Xpf.Grid.GridViewNavigationStyle.Row;
            view.RowDetailsVisibilityMode = RowDetailsVisibilityMode.Visible;
            view.ShowGroupPanel = false;
            return view;
        }

        protected virtual void CreateChartToolsPanel()
        {
            // The menu sits inside the ContentControl's template, so Template.FindName finds it
            // only once the template has been applied. If it is absent, ToolsPanelMenuItems stays
            // null and SetToolsMenu does nothing.
            ContentControl toolsPanelContentControl = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");
            if (toolsPanelContentControl == null) return;
            Menu toolsMenu = (Menu)toolsPanelContentControl.Template.FindName("chartToolsMenu", toolsPanelContentControl);
            if (toolsMenu != null)
            {
                ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();
                BaseMenuItemViewModel toolsMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null);
                ToolsPanelMenuItems.Add(toolsMenuItem);
                Binding binding = new Binding("ToolsPanelMenuItems");
                // DataContext is set to the behavior so the "ToolsPanelMenuItems" binding path
                // resolves against this object.
                toolsMenu.DataContext = this;
                toolsMenu.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                SetToolsMenu();
            }
        }

        /// <summary>
        /// Runs after every data update and every aggregation toggle. It clears and recreates the
        /// children so each label matches the current flags. First() relies on the single root item
        /// added in CreateChartToolsPanel.
        /// </summary>
        private void SetToolsMenu()
        {
            if (ToolsPanelMenuItems == null) return;
            BaseMenuItemViewModel toolsMenu = ToolsPanelMenuItems.First();
            if (toolsMenu == null) return;
            toolsMenu.Children.Clear();

            string text = string.Empty;
            // The label names the action that will happen next. For example, IsPQEventsAggregated
            // false shows "Aggregate PQ events"; after toggling and rebuilding, the same item
            // reads "Separate PQ events".
            if (!_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated)
                text = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_AggregatePQEventsMenuItemTitle", "Aggregate PQ events");
            else
                text = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SeparatePQEventsMenuItemTitle", "Separate PQ events");

            BaseMenuItemViewModel aggregatePQEventsMenu = new BaseMenuItemViewModel(text, new DelegateCommand(AggregateSeparatePQEventsCommandHandler));
            toolsMenu.Children.Add(aggregatePQEventsMenu);

            if (!_chartViewModel.ChartDisplaySettings.HideMaskedEvents)
                text = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideMaskedPQEventsMenuItemTitle", "Hide masked events");
            else
                text = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowMaskedPQEventsMenuItemTitle", "Show masked events");

            BaseMenuItemViewModel showHideMaskedEventsMenu = new BaseMenuItemViewModel(text, new DelegateCommand(ShowHideMakedPQEventsCommandHandler));
            toolsMenu.Children.Add(showHideMaskedEventsMenu);

            // Splitting appears only when there are at least two components. With ComponentCount 2
            // the item is added; with 1 it is left out.
            if (EventsChartVM.ComponentCount > 1)
            {
                BaseMenuItemViewModel splitToChartsMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle", "Split to charts"), new DelegateCommand(SplitToCharts));
                toolsMenu.Children.Add(splitToChartsMenu);
            }

            BaseMenuItemViewModel exportChartToExcelMenu = CreateExportMenuItem();
            toolsMenu.Children.Add(exportChartToExcelMenu);
        }

        /// <summary>
        /// Exports the grid's current view to a CSV file in the temp folder, named with a new GUID
        /// so repeated exports do not overwrite each other. Process.Start then opens the file with
        /// the shell's handler for .csv. Any failure is caught, and nothing is shown to the user.
        /// </summary>
        private BaseMenuItemViewModel CreateExportMenuItem()
        {
            return new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel"), new DelegateCommand(() =>
            {
                try
                {
                    var path = Path.Combine(Path.GetTempPath(), string.Format("{0}.csv", Guid.NewGuid()));
                    _grid.View.ExportToCsv(path);
                    Process.Start(path);
                }
                catch (Exception) 
                { 

                }
            }));
        }

        /// <summary>
        /// Publishes a request carrying this chart's ID and its parent view's ID on the shared
        /// aggregator. The behavior's own manipulation handler does not act on this argument type.
        /// </summary>
        public void SplitToCharts()
        {
            try
            {
                SplitToChartsEventArgs splitToChartsArgs = new SplitToChartsEventArgs();

                splitToChartsArgs.InvestigationViewID = _chartViewModel.ParentViewID;
                splitToChartsArgs.ChartID = _chartViewModel.ID;

                _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(splitToChartsArgs);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Flips the masked-events flag and rebuilds the workspace. The call after that rebinds
        /// ItemsSource and refreshes the menu, so the Hide/Show label follows the new state.
        /// </summary>
        private void ShowHideMakedPQEventsCommandHandler()
        {
            _chartViewModel.ChartDisplaySettings.HideMaskedEvents = !_chartViewModel.ChartDisplaySettings.HideMaskedEvents;
            EventsChartVM.RebuildWorkspace(true);
            ChartDataUpdatedEventHandlerAsync();
        }

        protected void ChartDataUpdatedEventHandlerAsync()
        {
            // Checked before the try, so a call after detaching does not reach the finally block,
            // which dereferences _grid and _chartViewModel.
            if (_chartViewModel == null || AssociatedObject == null) return;
            try
            {
                // Disabling the grid and calling BeginInit batches the rebind. The finally block
                // always ends the init, re-enables the grid, clears IsDataLoading and notifies the
                // parent view, even when the rebuild throws, so the loading state is never left
                // set.
                _grid.IsEnabled = false;
                _grid.BeginInit();
                _chartViewModel?.RebuildWorkspace(true);
                // ItemsSource is reassigned after the rebuild so the grid picks up the freshly
                // built workspace.
                _grid.ItemsSource = _chartViewModel?.Workspace;

                SetToolsMenu();
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception, false);
            }
            finally
            {
                _grid.EndInit();
                _grid.IsEnabled = true;
                _chartViewModel.IsDataLoading = false;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
        }

        private void AggregateSeparatePQEventsCommandHandler()
        {
            try
            {
                // Only switching from separated to aggregated asks for a duration. If the dialog
                // is cancelled the flag is restored and the method returns without rebuilding
                // the workspace.
                bool isPQEventsAggregatedInitState = _chartViewModel.ChartDisplaySettings.IsPQEventsAggregated;
                // The flag is flipped before the dialog opens, which is why the cancel branch
                // restores it.
                _chartViewModel.ChartDisplaySettings.IsPQEventsAggregated = !_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated;
                if (!isPQEventsAggregatedInitState)
                {
                    double aggregatedDuration;
                    // The stored duration is passed as the dialog's starting value, and only a
                    // confirmed value replaces it.
                    if (_chartViewModel.DialogController.OpenEventAggregationDuration(
                        _chartViewModel.ChartDisplaySettings.EventAggregatedDuration, out aggregatedDuration))
                    {
                        _chartViewModel.ChartDisplaySettings.EventAggregatedDuration = aggregatedDuration;
                    }
                    else
                    {
                        _chartViewModel.ChartDisplaySettings.IsPQEventsAggregated = isPQEventsAggregatedInitState;
                        return;
                    }
                }
                // Rebuilds the workspace and refreshes the menu labels. This path does not
                // reassign the grid's ItemsSource.
                EventsChartVM.RebuildWorkspace(false);
                SetToolsMenu();
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception, false);
            }
        }

        #endregion

        #region Events handlers

        private void _grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region IChartLayoutProvider

        /// <summary>
        /// For an ASCII export, returns seven column types: the grid's columns without Indice, in
        /// the grid's order. Any other export type gets an empty list. The result is always
        /// delivered through the returned task.
        /// </summary>
        public async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            await Task.Delay(1);

            if (additionalDataType == ExportAdditionalDataType.Acsii)
            {
                return new List<IEEE1366ColumnType>() { IEEE1366ColumnType.IndiceName, IEEE1366ColumnType.Standard, IEEE1366ColumnType.DateTime, IEEE1366ColumnType.Value, IEEE1366ColumnType.Unit, IEEE1366ColumnType.Units, IEEE1366ColumnType.Description };
            }

            return new List<IEEE1366ColumnType>();
        }

        #endregion

        #region IImagesProvider

        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            // Invoke blocks the calling thread until the render finishes on the UI thread at
            // Background priority, so the stream is filled when GetImage returns.
            _dispatcher.Invoke(new Action<Stream, int?, int?, int?>(RenderChartToImage), DispatcherPriority.Background, new object[] { stream, width, height, imageNumber });
        }

        /// <summary>
        /// Renders the grid to PNG at export size. The parent is resized, laid out, rendered, and
        /// then restored in finally.
        /// </summary>
        protected virtual void RenderChartToImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            // A null or non-positive width or height falls back to the investigation settings. For
            // example, width 0 and height 600 use the settings width and 600.
            int imageWidth = width != null && width.Value > 0 ? width.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int imageHeigth = height != null && height.Value > 0 ? height.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;
            double initWidth = imageWidth;
            double initHeigth = imageHeigth;
            Grid gridImageParent = null;
            GridControl gridNode = _grid;
            bool closeChart = false;
            try
            {
                // A hidden chart is shown only for the render. closeChart records that it must be
                // hidden again in finally.
                if (!_chartViewModel.IsVisible)
                {
                    _chartViewModel.IsVisible = true;
                    closeChart = true;
                }

                gridImageParent = gridNode.Parent as Grid;
                if (gridImageParent != null)
                {
                    // Width and Height may be NaN when the parent sizes automatically. Writing the
                    // saved values back in finally then returns it to automatic sizing.
                    initWidth = gridImageParent.Width;
                    initHeigth = gridImageParent.Height;
                    gridImageParent.Width = imageWidth;
                    gridImageParent.Height = imageHeigth;
                    // UpdateLayout forces measure and arrange at the new size, so the grid renders
                    // at the export dimensions and not at its on-screen size.
                    gridImageParent.UpdateLayout();
                }

                // The pixel size is scaled by the DPI ratio, and the height is reduced by the grid
                // export margin before the bitmap is allocated at the default DPI.
                imageWidth = (int)(imageWidth * Globals.DEFAULT_DPI_RATIO);
                imageHeigth = (int)(imageHeigth * Globals.DEFAULT_DPI_RATIO) - Globals.EXPORT_GRID_HEIGHT_MARGIN;
                RenderTargetBitmap renderTarget = new RenderTargetBitmap(imageWidth, imageHeigth, Globals.DEFAULT_DPI, Globals.DEFAULT_DPI, PixelFormats.Pbgra32);
                renderTarget.Render(gridNode);

                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(renderTarget));
                // The PNG is written at the stream's current position, and the stream stays open
                // for the caller.
                pngEncoder.Save(stream);
            }
            catch { }
            finally
            {
                if (closeChart)
                    _chartViewModel.IsVisible = false;

                if (gridImageParent != null)
                {
                    gridImageParent.Width = initWidth;
                    gridImageParent.Height = initHeigth;
                    gridImageParent.UpdateLayout();
                }
            }
        }

        #endregion
    }
}
