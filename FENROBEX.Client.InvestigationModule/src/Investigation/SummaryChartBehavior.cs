/*
 * Attaches to a WPF Grid and fills a DevExpress GridControl named pointsGrid with summary rows
 * (name, value, min, average, max) taken from the SummaryChartViewModel in the Grid's DataContext.
 * On attach it loads local styles, builds columns, a read-only table view and a Tools menu. It
 * then subscribes to the view model and either requests data or shows the items already loaded.
 * Data and option events are queued onto the Grid's dispatcher, where the grid items are replaced
 * and the menu is rebuilt. The same instance is handed to the export controller as the chart
 * provider.
 */
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using System.ComponentModel;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using System.Windows;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;
using System.Windows.Data;
using System.Windows.Threading;
using System.IO;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Views;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.Views;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;

namespace FENROBEX.Client.Investigation {
    public class SummaryChartBehavior : Behavior<Grid>, INotifyPropertyChanged, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider {


        protected const string LOCAL_STYLE_PATH = @"/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";

        /// <summary>
        /// Dispatcher of the associated Grid, captured on attach; the data and options handlers
        /// queue their work through it.
        /// </summary>
        protected Dispatcher _dispatcher;
        /// <summary>
        /// Set only when the DataContext is a SummaryChartViewModel and cleared on detach; queued
        /// handlers check it for null, so events that land late do nothing.
        /// </summary>
        protected ChartViewModelBase _chartViewModel;
        protected ResourceDictionary _resources;
        protected GridControl _grid;

        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

        /// <summary>
        /// Null whenever _chartViewModel is null or is not a SummaryChartViewModel.
        /// </summary>
        protected SummaryChartViewModel SummaryChartVM { get { return _chartViewModel as SummaryChartViewModel; } }


        public SummaryChartBehavior()
        {

        }

        protected override void OnAttached()
        {
            // Captured before InitBehaivior because initialization subscribes handlers that queue
            // through it.
            _dispatcher = this.AssociatedObject.Dispatcher;
            InitBehaivior();
            base.OnAttached();
        }


        protected override void OnDetaching()
        {
            // Must run before _chartViewModel is cleared, since removing the handlers needs the
            // view model reference.
            UnSubscribeFromEvents();
            _grid = null;
            _chartViewModel = null;
            base.OnDetaching();
        }


        /// <summary>
        /// Virtual so derived behaviors can add subscriptions. It is called only after
        /// InitBehaivior has confirmed the view model is a SummaryChartViewModel, so SummaryChartVM
        /// is non-null here.
        /// </summary>
        protected virtual void SubscibeToEvents()
        {
            this._chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
            this._chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
            this.SummaryChartVM.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
        }


        protected virtual void UnSubscribeFromEvents()
        {
            if (_chartViewModel != null)
            {
                this._chartViewModel.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
                this._chartViewModel.ChartOptionsUpdatedEvent -= ChartOptionsUpdatedEventHandler;
                if (this.SummaryChartVM != null)
                {
                    this.SummaryChartVM.NotifyChartBehaviorQueryStartedEvent -= NotifyChartBehaviorQueryStartedEventHandler;
                }
            }
        }


        protected void InitBehaivior()
        {
            // Each failed lookup returns silently, leaving the behavior inert with no
            // subscriptions and no menu.
            var parentGrid = AssociatedObject as Grid;
            if (parentGrid == null)
            {
                return;
            }
            _grid = (GridControl)parentGrid.FindName("pointsGrid");
            if (_grid == null)
            {
                return;
            }
            this._chartViewModel = parentGrid.DataContext as SummaryChartViewModel;
            if (this._chartViewModel == null)
            {
                return;
            }

            // Order matters: the styles must load before the table view reads its cell style, and
            // the menu must exist before the data path calls SetToolsMenu. Subscribing comes last,
            // so no handler runs against a half-built grid.
            InitInternals();
            InitGrid();
            CreateGridColumns();
            CreateTableView();
            CreateChartToolsPanel();
            SubscibeToEvents();

            // A view model that needs loading starts a query whose ChartDataUpdatedEvent later
            // fills the grid; otherwise the existing items are shown at once on this thread.
            if (this._chartViewModel.ISNeedSendRequestForDataOnLoading)
            {
                _chartViewModel.GetInvestigationViewChartData(true, true);
            }
            else
            {
                ChartDataUpdatedEventHandlerAsync();
            }
        }

        /// <summary>
        /// Only queues the work; the grid is touched later on the UI thread at Normal priority.
        /// </summary>
        protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
            _dispatcher.BeginInvoke(new Action(ChartDataUpdatedEventHandlerAsync), System.Windows.Threading.DispatcherPriority.Normal);
        }


        /// <summary>
        /// Runs synchronously. It is called directly from initialization and recalculation, and
        /// through the dispatcher from the data event.
        /// </summary>
        protected void ChartDataUpdatedEventHandlerAsync()
        {
            try
            {
                if (this._chartViewModel == null || this.AssociatedObject == null)
                {
                    return;
                }

                // The grid is disabled and wrapped in BeginInit/EndInit so the item swap and the
                // menu rebuild happen as one batched update.
                this._grid.IsEnabled = false;
                this._grid.BeginInit();

                // A new collection is assigned each time, so the grid rebinds to it instead of
                // observing SummaryItems directly.
                var items = BuidSummaryItemList();
                this._grid.ItemsSource = items;

                SetToolsMenu();

                this._grid.EndInit();
                this._grid.IsEnabled = true;

                // Cleared only after the grid holds the new items; the parent view is then told
                // that loading finished.
                this._chartViewModel.IsDataLoading = false;
                this._chartViewModel.NotifyParentViewLoadingDataFinished();
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Copies SummaryItems in order into a fresh ObservableCollection holding the same item
        /// instances; an empty source gives an empty grid.
        /// </summary>
        private ObservableCollection<SummaryItemViewModel> BuidSummaryItemList()
        {
            ObservableCollection<SummaryItemViewModel> result = new ObservableCollection<SummaryItemViewModel>();
            foreach (var item in SummaryChartVM.SummaryItems)
            {
                result.Add(item);
            }
            return result;
        }


        protected void ClearChartItems()
        {
            if (this._grid != null)
            {
                this._grid.ItemsSource = null;
            }
        }


        /// <summary>
        /// Empties the grid when a query starts, so old rows are not shown while loading. Unlike
        /// the other handlers, it runs directly on the thread that raises the event.
        /// </summary>
        void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            ClearChartItems();
        }


        /// <summary>
        /// Passes the options object through BeginInvoke so the handler runs on the UI thread.
        /// </summary>
        protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
        {
            _dispatcher.BeginInvoke(new Action<ChartOptionsEventArgs>(ChartOptionsUpdatedEventHandlerThredSafe), DispatcherPriority.Normal, chartOptions);
        }

        protected void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            try
            {
                // Only a display-mode change needs the data recomputed; that path also reloads the
                // grid and menu, and the menu is rebuilt below for every options change.
                if (chartOptions.IsChartDisplayModeChanged)
                {
                    RecalculateChartData();
                }

                SetToolsMenu();
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }


        private void InitGrid()
        {
        }


        private void InitInternals()
        {
            // Relative pack URI into this assembly's Styles.xaml; loaded here because
            // CreateTableView reads a cell style from it.
            Uri uri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            this._resources = Application.LoadComponent(uri) as ResourceDictionary;
        }


        private void CreateTableView()
        {
            // The view is read-only, has no search panel and no cell navigation, best-fits columns
            // in smart mode and always shows row details.
            TableView view = new DevExpress.Xpf.Grid.TableView();
            view.AllowBestFit = true;
            view.BestFitMode = BestFitMode.Smart;
            view.ShowSearchPanelFindButton = false;
            view.ShowSearchPanelMode = ShowSearchPanelMode.Never;
            view.AllowEditing = false;
            view.CellStyle = (Style)_resources["optimizedTableCellContentStyle"];
            view.NavigationStyle = GridViewNavigationStyle.None;
            view.RowDetailsVisibilityMode = RowDetailsVisibilityMode.Visible;
            view.AllowHorizontalScrollingVirtualization = true;
           
            this._grid.View = view;
        }

        private void CreateGridColumns()
        {
            // Each FieldName is the enum member's name, so the grid binds to the item property
            // with that name; headers come from the enum's Description.
            GridColumn column = new GridColumn();
            column.MinWidth = 80;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = SummaryChartColumnType.Name.ToString();
            column.Header = SummaryChartColumnType.Name.Description();
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.MinWidth = 150;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = SummaryChartColumnType.Value.ToString();
            column.Header = SummaryChartColumnType.Value.Description();
            _grid.Columns.Add(column);


            column = new GridColumn();
            column.MinWidth = 50;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = SummaryChartColumnType.Min.ToString();
            column.Header = SummaryChartColumnType.Min.Description();
            // The three statistic columns get text edit settings only to left-align their cell
            // content, matching the left-aligned headers.
            column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
            column.EditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Left;
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.MinWidth = 50;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = SummaryChartColumnType.Avg.ToString();
            column.Header = SummaryChartColumnType.Avg.Description();
            column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
            column.EditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Left;
            _grid.Columns.Add(column);

            column = new GridColumn();
            column.MinWidth = 50;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
            column.FieldName = SummaryChartColumnType.Max.ToString();
            column.Header = SummaryChartColumnType.Max.Description();
            column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
            column.EditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Left;
            _grid.Columns.Add(column);
        }


        protected virtual void CreateChartToolsPanel()
        {
            // If this ContentControl or the menu in its template is missing, ToolsPanelMenuItems
            // stays null and SetToolsMenu later does nothing.
            var cc = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");

            if (cc == null)
            {
                return;
            }

            var toolbarMenu = (Menu)cc.Template.FindName("chartToolsMenu", cc);

            if (toolbarMenu != null)
            {
                // A single "Tools" root item holds every entry; SetToolsMenu rebuilds its
                // children.
                ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();
                var toolbarMenuItem = new BaseMenuItemViewModel("Tools", null);
                ToolsPanelMenuItems.Add(toolbarMenuItem);

                // The collection is assigned before the binding is set because ToolsPanelMenuItems
                // raises no change notification, so a later replacement would not reach the menu.
                var binding = new Binding("ToolsPanelMenuItems");
                toolbarMenu.DataContext = this;
                toolbarMenu.SetBinding(Menu.ItemsSourceProperty, binding);

                SetToolsMenu();
            }
        }

        /// <summary>
        /// Clears and refills the root's children on each call, so repeated calls do not duplicate
        /// entries. It needs the single root item that CreateChartToolsPanel adds.
        /// </summary>
        protected virtual void SetToolsMenu()
        {
            if (this.ToolsPanelMenuItems == null)
            {
                return;
            }
            var toolMenuItemVM = this.ToolsPanelMenuItems.First();
            toolMenuItemVM.Children.Clear();

            var exportToExcelMenuTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportToExcelMenuItemTitle", "Export to Excel");
            toolMenuItemVM.Children.Add(new BaseMenuItemViewModel(exportToExcelMenuTitle, new DelegateCommand(() => { ExportData(ExportDataType.ExportToExcel); }), null));

            string modeTitle = string.Empty;
            ChartDisplayMode newDisplayMode = ChartDisplayMode.Normalized;
            // The toggle's title names the current mode and its command switches to the other one.
            // In Regular mode it reads "Regular display mode" and sets Normalized; in any other
            // mode it reads "Normalized display mode" and sets Regular.
            if (this._chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Regular)
            {
                modeTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_RegularDisplayMode", "Regular display mode");
                newDisplayMode = ChartDisplayMode.Normalized;
            }
            else
            {
                modeTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_NormalizedDisplayMode", "Normalized display mode");
                newDisplayMode = ChartDisplayMode.Regular;
            }


            var chartDisplayModeMenuItem = new BaseMenuItemViewModel(
                modeTitle,
                new DelegateCommand(() => { SetChartDisplayMode(newDisplayMode); }), null);
            toolMenuItemVM.Children.Add(chartDisplayModeMenuItem);
        }


        protected void SplitToCharts()
        {
            // Publishes a ChartManipulationEvent through the view model's event aggregator,
            // carrying the parent view ID and this chart's ID.
            var eventArgs = new FENROBEX.Client.Infrastructers.Events.InvestigationEvents.SplitToChartsEventArgs();
            eventArgs.InvestigationViewID = _chartViewModel.ParentViewID;
            eventArgs.ChartID = _chartViewModel.ID;
            _chartViewModel.EventAggregator.GetEvent<FENROBEX.Client.Infrastructers.Events.InvestigationEvents.ChartManipulationEvent>().Publish(eventArgs);
        }

        protected void ExportData(ExportDataType exportDataType)
        {
            // Passes this behavior as the provider, so the export controller can read the display
            // mode, data source, name and additional data from it.
            this.SummaryChartVM.InvestigationDialogController.ExportChartDataCommand(this, exportDataType);
        }

        protected void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            // Writes to the view model's display settings, then recalculates and reloads on the
            // calling thread, which for menu commands is the UI thread.
            this._chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;
            RecalculateChartData();
        }


        private void RecalculateChartData()
        {
            // The view model recomputes its items first, and the grid then reloads them
            // synchronously.
            this.SummaryChartVM.RecalculateWorkspace();
            ChartDataUpdatedEventHandlerAsync();

        }



        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate so that a handler removed between the null check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
        }


        #endregion

        #region IChartLayoutProvider Members

        /// <summary>
        /// These pass-throughs need an attached behavior, because _chartViewModel is null before a
        /// successful attach and after detach.
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get { return this._chartViewModel.ChartDisplaySettings.DisplayMode; }
        }

        public ChartDataSourceBase ChartDataSource { get { return _chartViewModel.ChartDataSource; } }

        public string ChartDisplayName
        {
            get { return this._chartViewModel.DisplayName; }
        }

        #endregion

        #region IDataProvider Members

        /// <summary>
        /// Contains no await, so the returned task is already complete. Only angle mode and power
        /// factor display mode are supplied, both read from global settings; any other type yields
        /// null.
        /// </summary>
        public async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            switch (additionalDataType)
            {
                case ExportAdditionalDataType.Phasor_AngleMode:
                    {
                        return FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
                    }
                case ExportAdditionalDataType.PowerFactor_DisplayMode:
                    {
                        return FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                    }
            }
            return null;
        }

        #endregion
    }
}
