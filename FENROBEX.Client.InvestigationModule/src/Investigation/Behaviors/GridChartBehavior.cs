/*
 * Shows a grid chart's measurement series as a DevExpress table: one row per point index, a
 * time-stamp column and, for each workspace parameter, a value column plus optional status and max
 * columns. Cells reach the grid through unbound columns whose Tag selects a cell in each RowData.
 * Rows built by FillRowData and columns added by AddSeriesColumnToGrid must therefore append in
 * the same order and number. A full rebuild clears columns, rows and units, recreates them, and
 * restores saved widths and positions. View-model events drive rebuilds, single add/remove,
 * visibility and the tools menu, which sends resolution, mode and status choices back.
 */
using FENROBEX.Data.Common.Units;
namespace FENROBEX.Client.Investigation.Behaviors
{
    using DevExpress.Xpf.Charts;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Editors.Settings;
    using DevExpress.Xpf.Grid;
    using Microsoft.Practices.Prism.Commands;
    using FENROBEX.Client.Investigation.Utils;
    using FENROBEX.Client.Investigation.ViewModels;
    using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.Data.Investigation;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Measurements.Utils;
    using FENROBEX.Translator;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Threading;
    using Microsoft.Practices.Prism.Events;
    using FENROBEX.CommonUI.Utils;
    using DevExpress.Data;
    using DevExpress.Data.Extensions;
    using DevExpress.Xpf.Editors;
    using Microsoft.Practices.Prism.MefExtensions.Modularity;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Events;
    using FENROBEX.Client.Investigation.Data;
    using FENROBEX.Data;
    using FENROBEX.Data.LocalizationSettings.Enums;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;

    /// <summary>
    /// Attaches to the Grid that holds a GridControl named pointsGrid and a chart element. It also
    /// serves as layout and export provider: GetAdditionalData answers with grid contents, while
    /// ChartDisplayMode, ChartDataSource and ChartDisplayName come from the view model.
    /// </summary>
    public class GridChartBehavior : Behavior<Grid>, INotifyPropertyChanged, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        /// <summary>
        /// Relative pack path of the module's style dictionary, loaded by InitInternals;
        /// CreateTableView reads the optimizedTableCellContentStyle resource from it.
        /// </summary>
        protected const string LOCAL_STYLE_PATH = @"/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";
        /// <summary>
        /// UI dispatcher of the associated Grid, captured on attach and used to move event
        /// handling, width reads and export reads onto the UI thread.
        /// </summary>
        protected Dispatcher _dispatcher;
        /// <summary>
        /// Assigned only when the DataContext is a GridChartViewModel, so GridChartVM returns the
        /// same object; null before init and after detaching.
        /// </summary>
        protected ChartViewModelBase _chartViewModel;
        protected ResourceDictionary _resources;
        protected GridControl _grid;

        /// <summary>
        /// Items source of the grid; row i holds the time stamp and the formatted cells of point
        /// index i for every column after the time stamp.
        /// </summary>
        protected BindingList<RowData> _rowDataList;
        /// <summary>
        /// Row count of the last build: the largest Points count among the workspace series, used
        /// by CreateRows and by AddSeries to fill existing rows.
        /// </summary>
        protected int _numberOfRows;

        /// <summary>
        /// Fallback width for new columns, and for saved widths whose ActualWidth is 0.
        /// </summary>
        protected const int DEFAULT_GRID_COLUMN_WIDTH = 140;

        /// <summary>
        /// Units text per parameter. Its keys are also the sources whose VisualStateUpdatedEvent
        /// ClearChartItems detaches, and a non-empty map is the condition for capturing widths.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, string> _paramSourceToUnits;

        /// <summary>
        /// Columns created for each parameter, in the order value, status, max, max status, with
        /// the optional ones left out; used for visibility, removal and width saving.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, List<GridColumn>> _paramSourceToColumns;
        /// <summary>
        /// Widths captured before a rebuild, in the same order as the parameter's column list;
        /// AddSeriesColumnToGrid reads entries 0 and 1 of each list.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, List<double>> _currentParamSourceToColumnsWidth;

        /// <summary>
        /// Used both as field name and as header of the time-stamp column.
        /// </summary>
        protected readonly string TIME_STAMP_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_GridChart_TimeStampColumnCaption", "Time Stamp");
        /// <summary>
        /// Resolved once per instance in the field initializer, so every row this behavior builds
        /// uses the same format string.
        /// </summary>
        protected readonly string POINT_DATE_TIME_FORMAT = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDateTimeFormatMilliseconds, true);
        /// <summary>
        /// Factor that turns a value-to-Nominal ratio into a percentage in FillRowData.
        /// </summary>
        protected const float ONE_HUNDRED_PERCENTAGE = 100.0f;
        /// <summary>
        /// Width given to the time-stamp column on the next build; SavePreviousParametersState
        /// updates it from column 0.
        /// </summary>
        protected double _currentTimeStampGridColumnWidth = DEFAULT_GRID_COLUMN_WIDTH;
        /// <summary>
        /// Visible index of each column at the last snapshot. Keys are the old column objects, so
        /// new columns are matched to them by column-chooser caption.
        /// </summary>
        protected Dictionary<GridColumn, int> _gridColumnsVisualPositions;
        /// <summary>
        /// Prefix of every status column header, including the trailing dash, so status captions
        /// can be recognized with StartsWith.
        /// </summary>
        protected readonly string STATUS_HEADER_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Grid_MenuItem_StatusColumnCaption", "Status") + " - ";

        /// <summary>
        /// Initializes a new instance of the <see cref="GridChartBehavior"/> class.
        /// </summary>
        public GridChartBehavior()
        {
            // The collections exist from construction, so ClearChartItems and the handlers can use
            // them before the first build.
            _rowDataList = new BindingList<RowData>();
            _paramSourceToUnits = new Dictionary<MeasurementParameterDataSource, string>();
            _paramSourceToColumns = new Dictionary<MeasurementParameterDataSource, List<GridColumn>>();
            _currentParamSourceToColumnsWidth = new Dictionary<MeasurementParameterDataSource, List<double>>();
        }

        /// <summary>
        /// Root of the tools menu, bound as ItemsSource of chartToolsMenu; the property raises no
        /// change notification, so it is assigned before the binding is set.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

        /// <summary>
        /// Typed view of _chartViewModel; null whenever _chartViewModel is null.
        /// </summary>
        protected GridChartViewModel GridChartVM { get { return _chartViewModel as GridChartViewModel; } }

        /// <summary>
        /// Called when [attached].
        /// </summary>
        protected override void OnAttached()
        {
            // The dispatcher is captured before init because GetChartWidth, handed to the view
            // model during init, relies on it.
            _dispatcher = AssociatedObject.Dispatcher;
            InitBehaivior();
            base.OnAttached();
        }

        /// <summary>
        /// Called when [detaching].
        /// </summary>
        protected override void OnDetaching()
        {
            // Handlers are removed first because UnSubscribeFromEvents reads _grid and
            // _chartViewModel, which are cleared right after.
            UnSubscribeFromEvents();
            _grid = null;
            _chartViewModel = null;
            base.OnDetaching();
        }

        /// <summary>
        /// Inits the behaivior.
        /// </summary>
        protected void InitBehaivior()
        {
            var control = AssociatedObject;
            if (control == null)
                return;

            // A missing pointsGrid element ends init with nothing subscribed; the cast throws only
            // if the element exists and is not a GridControl.
            _grid = (GridControl)control.FindName("pointsGrid");
            if (_grid == null)
                return;

            // Without a GridChartViewModel the behavior stays inert, and OnDetaching then skips
            // unsubscribing because _chartViewModel is null.
            _chartViewModel = control.DataContext as GridChartViewModel;
            if (_chartViewModel == null)
                return;

            // Gives the view model a callback that reports the width of the chart element.
            _chartViewModel.GetChartWidth = GetChartWidth;

            // Resources must be loaded before CreateTableView, which takes the cell style from
            // them. The tools menu and the subscriptions come after the grid view exists.
            InitInternals();
            CreateTableView();
            CreateChartToolsPanel();
            SubscibeToEvents();

            // When the view model must fetch data first, the grid is built later, when
            // ChartDataUpdatedEvent fires. Otherwise it is built now from the data already present
            // and the column positions are snapshotted.
            if (_chartViewModel.ISNeedSendRequestForDataOnLoading)
            {             
                _chartViewModel.GetInvestigationViewChartData(true, false);
                return;
            }

            ChartDataUpdatedEventHandlerAsync();
            SavePreviousColumnsPosition();
        }

        /// <summary>
        /// Returns 1920 when no element named chart is found.
        /// </summary>
        protected double GetChartWidth()
        {
            ChartControl chart = (ChartControl)AssociatedObject.FindName("chart");
            if (chart == null) return 1920; //Default

            // Invoke runs synchronously on the UI thread, so a caller on a background thread still
            // gets the chart's width; ActualWidth is 0 before layout.
            return _dispatcher.Invoke<double>(() => (chart as FrameworkElement).ActualWidth);
        }

        /// <summary>
        /// Subscibes to events.
        /// </summary>
        protected virtual void SubscibeToEvents()
        {
            // Two grid handlers are attached: one supplies cell values for the unbound columns,
            // the other sorts string cells by numeric value.
            _chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
            _grid.CustomUnboundColumnData += SetGridUnboundColumnDataEventHandler;
            _grid.CustomColumnSort += _grid_CustomColumnSort;

            // These two events exist only on GridChartViewModel, hence the use of GridChartVM.
            GridChartVM.ChartAddRemoveParameterEvent += ChartAddRemoveParameterEventHandler;
            GridChartVM.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
            _chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
        }

        /// <summary>
        /// Uns the subscribe from events.
        /// </summary>
        protected virtual void UnSubscribeFromEvents()
        {
            // Nothing was subscribed if init stopped before assigning _chartViewModel. Once it is
            // set, _grid is also set, so the grid handlers are removed without a null check.
            if (_chartViewModel != null)
            {
                _chartViewModel.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
                if (GridChartVM != null)
                {
                    GridChartVM.ChartAddRemoveParameterEvent -= ChartAddRemoveParameterEventHandler;
                    GridChartVM.NotifyChartBehaviorQueryStartedEvent -= NotifyChartBehaviorQueryStartedEventHandler;
                }
                _chartViewModel.ChartOptionsUpdatedEvent -= ChartOptionsUpdatedEventHandler;

                _grid.CustomUnboundColumnData -= SetGridUnboundColumnDataEventHandler;
                _grid.CustomColumnSort -= _grid_CustomColumnSort;
            }
        }
        /// <summary>
        /// Charts the data updated event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
            // The rebuild is queued on the UI dispatcher at Normal priority, so the event may come
            // from any thread and returns before the grid changes.
            _dispatcher.BeginInvoke(new Action(ChartDataUpdatedEventHandlerAsync), DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Charts the data updated event handler async.
        /// </summary>
        protected void ChartDataUpdatedEventHandlerAsync()
        {
            // Records whether BeginInit is open, so the catch block closes it only when needed and
            // init calls stay balanced.
            bool isInitOpen = false;
            try
            {
                if ((_chartViewModel == null) || (AssociatedObject == null)) { return; }

                // The grid is disabled and put in init mode so that all the column and row changes
                // below are applied as one batch.
                _grid.IsEnabled = false;
                _grid.BeginInit();
                isInitOpen = true;

                // Widths are captured from the current columns before ClearChartItems destroys
                // them.
                SavePreviousParametersState();
                ClearChartItems();
                // The order matters. Units need an empty map, the row count must be known before
                // rows are created, and rows exist before columns, so the unbound data handler
                // finds a cell for every column.
                GetParametersUnits();
                CalculateNumberOfRows();
                CreateRows();
                CreatUnboundColumns();

                // Columns are created visible according to each parameter's IsVisible; a sorting
                // type other than NoSorting then hides the groups it excludes.
                if (GridChartVM.SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.NoSorting)
                {
                    SetSeriesVisibilityByMeasurementParameterSortingType(GridChartVM.SelectedMeasurementParameterSortingType);
                }

                SetToolsMenu();

                _grid.EndInit();
                isInitOpen = false;
                _grid.IsEnabled = true;
                // Saved visible indexes are reapplied only while status columns are hidden.
                if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is false)
                {
                    ReorderColumnsPosition();
                }
                // The loading flag is cleared and the parent notified here and again in the catch
                // block, so the loading state ends on success and on failure.
                _chartViewModel.IsDataLoading = false;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
            catch (Exception e)
            {
                // After logging, the grid is re-enabled and BeginInit is closed if still open, so
                // a failed build leaves the grid usable.
                UILoggerUtils.LogException(e);
                if (isInitOpen)
                {
                    _grid.EndInit();
                }
                if (_grid != null)
                {
                    _grid.IsEnabled = true;
                }
                if (_chartViewModel != null)
                {
                    _chartViewModel.IsDataLoading = false;
                    _chartViewModel.NotifyParentViewLoadingDataFinished();
                }
            }
        }



        /// <summary>
        /// Snapshots column widths so the next build keeps the current sizing. An ActualWidth of 0,
        /// as on a column not yet laid out, falls back to 140. Any exception is caught and dropped,
        /// so a failure here never stops a rebuild.
        /// </summary>
        private void SavePreviousParametersState()
        {
            try
            {
                if (_grid != null && _grid.Columns != null && _grid.Columns.Count != 0)
                {
                    // Column 0 is the time-stamp column, since CreatUnboundColumns adds it first.
                    _currentTimeStampGridColumnWidth = _grid.Columns[0].ActualWidth > 0 ? _grid.Columns[0].ActualWidth : DEFAULT_GRID_COLUMN_WIDTH;
                }
                // Skipped when no units were recorded, which keeps the widths saved by the
                // previous call.
                if (_paramSourceToUnits != null && _paramSourceToUnits.Count != 0)
                {
                    _currentParamSourceToColumnsWidth.Clear();

                    // Iterates a copy of the map; the column lists themselves are shared with
                    // _paramSourceToColumns.
                    Dictionary<MeasurementParameterDataSource, List<GridColumn>> copyOfParamSourceToColumns = new Dictionary<MeasurementParameterDataSource, List<GridColumn>>();

                    foreach (var keyValue in _paramSourceToColumns)
                    {
                        copyOfParamSourceToColumns[keyValue.Key] = keyValue.Value;
                    }

                    // Only parameters still in the workspace get widths; entries for other
                    // parameters were dropped by the Clear above.
                    foreach (MeasurementParameterDataSource workspaceParamSource in GridChartVM.Workspace)
                    {
                        if (copyOfParamSourceToColumns.ContainsKey(workspaceParamSource))
                        {
                            _currentParamSourceToColumnsWidth[workspaceParamSource] = new List<double>();

                            foreach (var col in copyOfParamSourceToColumns[workspaceParamSource])
                            {
                                double colWidth = col.ActualWidth > 0 ? col.ActualWidth : DEFAULT_GRID_COLUMN_WIDTH;
                                _currentParamSourceToColumnsWidth[workspaceParamSource].Add(colWidth);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //uneccessaary exception
            }
        }

        /// <summary>
        /// Records each current column's VisibleIndex. It is called at init and when a query
        /// starts, before ClearChartItems removes the columns.
        /// </summary>
        private void SavePreviousColumnsPosition()
        {
            _gridColumnsVisualPositions = new Dictionary<GridColumn, int>();

            foreach (var col in _grid.Columns)
            {
                _gridColumnsVisualPositions.Add(col, col.VisibleIndex);
            }
        }

        /// <summary>
        /// Must run after ClearChartItems, because Dictionary.Add throws when a parameter is
        /// already a key.
        /// </summary>
        private void GetParametersUnits()
        {
            foreach (MeasurementParameterDataSource paramSource in GridChartVM.Workspace)
            {
                if (paramSource.Quantity != QuantityType.TotalHarmonicRMS) // not to use unit of THD
                {
                    _paramSourceToUnits.Add(paramSource, paramSource.Units);
                }
            }
        }

        /// <summary>
        /// Builds one RowData per point index, each with a time stamp and, for each workspace
        /// parameter in order, the cells that FillRowData appends.
        /// </summary>
        private void CreateRows()
        {
            // Powers depend on the whole series, so they are computed once per parameter rather
            // than once per row.
            Dictionary<MeasurementParameterDataSource, Tuple<int, int>> paramSourceToMaxMinPowers = new Dictionary<MeasurementParameterDataSource, Tuple<int, int>>();

            foreach (MeasurementParameterDataSource paramSource in GridChartVM.Workspace)
            {
                Tuple<int, int> powers = GetMaxPowerForMinMaxParameter(paramSource);
                paramSourceToMaxMinPowers[paramSource] = powers;
            }

            //going over columns and creating a row for each point
            for (int i = 0; i < _numberOfRows; i++)
            {
                RowData rowData = new RowData();

                TelroLor.PQZDateTime startTime;
                // Real sample times are used when the time vector covers this index; they are
                // stored as UTC and shifted by the configured local offset.
                if (GridChartVM.TimeVector != null && GridChartVM.TimeVector.IsValidIndex(i))
                {
                    startTime = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(GridChartVM.TimeVector[i]);
                }
                else
                {
                    // Otherwise TimeSyncObj derives the time from the local start and end, the row
                    // count and the row index.
                    startTime = GridChartVM.TimeSyncObj.MapPointIndexToLocalPQZDateTime(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime, _numberOfRows, i);
                }

                rowData.TimeStamp = startTime.ToString(POINT_DATE_TIME_FORMAT);

                foreach (MeasurementParameterDataSource paramSource in GridChartVM.Workspace)
                {
                    // Normalization depends on display mode, chart type and units code, so it is
                    // decided per parameter.
                    bool isNormNeeded = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, paramSource.GetUnitsCode());

                    FillRowData(paramSource, paramSourceToMaxMinPowers[paramSource], i, rowData, isNormNeeded);
                }

                _rowDataList.Add(rowData);
            }

            // The same BindingList instance is assigned on every build; the unbound data handler
            // reads its rows by index.
            _grid.ItemsSource = _rowDataList;
        }

        /// <summary>
        /// Clears the chart items.
        /// </summary>
        protected void ClearChartItems()
        {
            // ToList snapshots the keys before the map is cleared below; this detaches the handler
            // that AddSeriesColumnToGrid attached.
            foreach (MeasurementParameterDataSource paramSource in _paramSourceToUnits.Keys.ToList())
            {
                paramSource.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
            }

            // The width and position caches are not cleared here, so the next build can restore
            // them.
            _rowDataList.Clear();
            _paramSourceToUnits.Clear();

            _grid.Columns.Clear();
            _paramSourceToColumns.Clear();
        }

        /// <summary>
        /// Serves the unbound cells. Tag 0 is the time stamp, and Tag n reads
        /// ColumnsProperties[n-1] of the row at ListSourceRowIndex. Example: with columns time, A
        /// value, A status, B value, the column with Tag 3 reads cell 2.
        /// </summary>
        private void SetGridUnboundColumnDataEventHandler(object sender, GridColumnDataEventArgs e)
        {
            // int.Parse requires a numeric Tag; every column gets one from CreateGridColumn, and
            // RemoveSeries renumbers them.
            int colIndex = int.Parse(e.Column.Tag.ToString());

            if (colIndex == 0) //time stamp
            {
                if (e.IsGetData)
                {
                    e.Value = _rowDataList[e.ListSourceRowIndex].TimeStamp;
                }
                if (e.IsSetData)
                {
                    _rowDataList[e.ListSourceRowIndex].TimeStamp = e.Value.ToString();
                }
            }

            //properties
            else
            {
                if (e.IsGetData)
                {
                    e.Value = _rowDataList[e.ListSourceRowIndex].ColumnsProperties[colIndex - 1];
                }
                if (e.IsSetData)
                {
                    _rowDataList[e.ListSourceRowIndex].ColumnsProperties[colIndex - 1] = (string)e.Value;
                }
            }
        }

        /// <summary>
        /// Orders cells by numeric value instead of by text, so 10 comes after 9 rather than before
        /// it.
        /// </summary>
        private void _grid_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            // The casts rely on string cells, which holds because all columns are created as
            // UnboundColumnType.String and filled with strings.
            var arg1 = ToFloat((string)e.Value1);
            var arg2 = ToFloat((string)e.Value2);

            e.Result = arg1.CompareTo(arg2);
            e.Handled = true;
        }

        /// <summary>
        /// float.TryParse writes 0 to the out value when parsing fails, so text that is not a
        /// number compares as 0; float.CompareTo places NaN before every number.
        /// </summary>
        private float ToFloat(string val)
        {
            float ret = float.NaN;
            float.TryParse(val, out ret);
            return ret;
        }

        /// <summary>
        /// Keeps a parameter's columns in step with its visibility when that is changed elsewhere.
        /// Updates sent by the widget are ignored, and only visibility changes are applied, to all
        /// of that parameter's columns.
        /// </summary>
        protected void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            if (args.Source == DataVisualStateUpdatedEventSender.Widget)
                return;

            MeasurementParameterDataSource paramSourceUpdated = source as MeasurementParameterDataSource;
            if (paramSourceUpdated == null) return;

            List<GridColumn> cols;
            if (_paramSourceToColumns.TryGetValue(paramSourceUpdated, out cols))
            {
                if (args.IsVisibilityUpdated)
                {
                    foreach (var col in cols)
                    {
                        col.Visible = paramSourceUpdated.IsVisible;
                    }
                }
            }
        }

        /// <summary>
        /// Queues option handling on the UI dispatcher, passing the event args through as the
        /// single argument.
        /// </summary>
        protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
        {
            _dispatcher.BeginInvoke(new Action<ChartOptionsEventArgs>(ChartOptionsUpdatedEventHandlerThredSafe), DispatcherPriority.Normal, chartOptions);
        }

        protected void ChartOptionsUpdatedEventHandlerThredSafe( ChartOptionsEventArgs chartOptions)
        {
            try
            {
                // A display-mode change needs a full rebuild because headers, units and cell
                // values depend on normalization.
                if (chartOptions.IsChartDisplayModeChanged)
                {
                    ChartDataUpdatedEventHandlerAsync();
                }

                // Sorting is applied after a possible rebuild, so it acts on the new columns.
                if (chartOptions.ParameterSortingType.HasValue )
                {
                    SetSeriesVisibilityByMeasurementParameterSortingType(chartOptions.ParameterSortingType.Value);
                }
                SetToolsMenu();
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// For each component that has a parameter container, shows or hides the columns of the
        /// channel, network-feeder and custom groups. Components without a container are skipped,
        /// and a null or empty ID list does nothing.
        /// </summary>
        protected void SetSeriesVisibilityByMeasurementParameterSortingType(MeasurementParameterSortingType parameterSortingType)
        {
            var componentIDs = _chartViewModel.ChartDataSource.GetAllComponentsIDs();

            if (componentIDs == null || componentIDs.Count() == 0) { return; }
            foreach (var componentID in componentIDs)
            {
                ComponentParametersContainer paramsContainer;
                bool isParamsContantainerFound = GridChartVM.ParametersChartDataSource.TryGetParameterContainer(componentID, out paramsContainer);
                if (!isParamsContantainerFound) { continue; }

                switch (parameterSortingType)
                {
                    case MeasurementParameterSortingType.Channel:
                        DisplayChannelParameterSeries(paramsContainer);
                        break;
                    case MeasurementParameterSortingType.NetworkFeeder:
                        DisplayNetworkFeederParameterSeries(paramsContainer);
                        break;
                    case MeasurementParameterSortingType.Custom:
                        DisplayCustomParameterSereis(paramsContainer);
                        break;
                    case MeasurementParameterSortingType.NoSorting:
                        DisplayAllParameterSeriers(paramsContainer);
                        break;
                }


            }
        }

        /// <summary>
        /// Shows the columns of every visible parameter in all three groups; columns of parameters
        /// whose IsVisible is false keep their current state.
        /// </summary>
        protected void DisplayAllParameterSeriers(ComponentParametersContainer paramsContainer)
        {
            List<GridColumn> gridCols = null;

            foreach (var channelParam in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(channelParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        if (channelParam.IsVisible == true)
                        {
                            col.Visible = true;
                        }
                    }
                }
            }

            foreach (var networkFeederParam in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(networkFeederParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        if (networkFeederParam.IsVisible == true)
                        {
                            col.Visible = true;
                        }
                    }
                }
            }

            foreach (var customParam in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(customParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        if (customParam.IsVisible == true)
                        {
                            col.Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides every channel and network-feeder column, and shows the columns of custom
        /// parameters whose IsVisible is true.
        /// </summary>
        protected void DisplayCustomParameterSereis(ComponentParametersContainer paramsContainer)
        {
            List<GridColumn> gridCols = null;

            foreach (var channelParam in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(channelParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        col.Visible = false;
                    }
                }
            }

            foreach (var networkFeederParam in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(networkFeederParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        col.Visible = false;
                    }
                }
            }

            foreach (var customParam in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(customParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        if (customParam.IsVisible == true)
                        {
                            col.Visible = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hides every channel and custom column, and shows the columns of network-feeder
        /// parameters whose IsVisible is true.
        /// </summary>
        protected void DisplayNetworkFeederParameterSeries(ComponentParametersContainer paramsContainer)
        {
            List<GridColumn> gridCols = null;

            foreach (var channelParam in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(channelParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        col.Visible = false;
                    }
                }
            }

            foreach (var networkFeederParam in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(networkFeederParam, out gridCols))
                {

                    foreach (var col in gridCols)
                    {
                        if (networkFeederParam.IsVisible == true)
                        {
                            col.Visible = true;
                        }
                    }
                }
            }

            foreach (var customParam in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(customParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        col.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hides every network-feeder and custom column, and shows the columns of channel
        /// parameters whose IsVisible is true.
        /// </summary>
        protected void DisplayChannelParameterSeries(ComponentParametersContainer paramsContainer)
        {
            List<GridColumn> gridCols = null;

            foreach (var channelParam in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(channelParam, out gridCols))
                {
                    foreach (var col in gridCols)
                    {
                        if (channelParam.IsVisible == true)
                        {
                            col.Visible = true;
                        }
                    }
                }
            }

            foreach (var networkFeederParam in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(networkFeederParam, out gridCols))
                {

                    foreach (var col in gridCols)
                    {
                        col.Visible = false;
                    }
                }
            }

            foreach (var customParam in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToColumns.TryGetValue(customParam, out gridCols))
                {

                    foreach (var col in gridCols)
                    {
                        col.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Charts the add remove parameter event handler.
        /// </summary>
        /// <param name="addRemoveParameterArgs">The <see cref="AddRemoveParameterArgs"/> instance containing the event data.</param>
        protected void ChartAddRemoveParameterEventHandler(AddRemoveParameterArgs addRemoveParameterArgs)
        {
            // Adds or removes one parameter without a full rebuild, batched between BeginInit and
            // EndInit. The tools menu is refreshed so the split item's enabled state follows the
            // parameter count.
            _grid.BeginInit();

            if (addRemoveParameterArgs.Action == FENROBEX.Client.Investigation.Enums.AddRemoveParameterActionType.Add)
            {
                AddSeries(addRemoveParameterArgs.ParameterDataSource, addRemoveParameterArgs.ParameterOriginalResolution);
            }
            else
            {
                RemoveSeries(addRemoveParameterArgs.ParameterDataSource);
            }

            SetToolsMenu();

            _grid.EndInit();
        }

        /// <summary>
        /// Adds the series.
        /// </summary>
        /// <param name="parameterDataSource">The series data source.</param>
        /// <param name="paramOriginalResolution">The original resolution of the parameter.</param>
        protected void AddSeries(MeasurementParameterDataSource parameterDataSource, SyncInterval paramOriginalResolution)
        {
            // The units entry is added before the resolution check, so it is present either way;
            // Add throws if the parameter is already a key.
            _paramSourceToUnits.Add(parameterDataSource, parameterDataSource.Units);

            // A parameter at another resolution is not placed into the existing rows; instead all
            // data is requested again and the grid is rebuilt when it arrives.
            if (!IsSameResolution(paramOriginalResolution))
            {
                _chartViewModel.GetInvestigationViewChartData(true, true);
                return;
            }

            bool isNormNeeded = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, parameterDataSource.GetUnitsCode());
            Tuple<int, int> powers = GetMaxPowerForMinMaxParameter(parameterDataSource);

            // New cells are appended to the end of each existing row, matching the columns that
            // AddSeriesColumnToGrid appends at the end.
            for (int i = 0; i < _numberOfRows; i++)
            {
                RowData currentRow = _rowDataList[i];
                FillRowData(parameterDataSource, powers, i, currentRow, isNormNeeded);
            }

            AddSeriesColumnToGrid(parameterDataSource);
        }

        /// <summary>
        /// Compares the parameter's original resolution with the grid's. With view resolution set
        /// to Auto, the interval is the range in seconds over the wished point count: a 24-hour
        /// range (86400 s) with 1000 wished points gives 86.4 s. Any exception yields false, which
        /// makes AddSeries request the data again.
        /// </summary>
        private bool IsSameResolution(SyncInterval paramOriginalResolution)
        {
            try
            {
                SyncInterval workspaceResolution;
                if (GridChartVM.UseViewResolution)
                {
                    IntervalSynchronized intervalSyncInSec = GridChartVM.ParentInvestigationView.SelectedResolution.Value;

                    if (intervalSyncInSec == IntervalSynchronized.Auto)
                    {
                        var duration = GridChartVM.ChartDataSource.ParentViewDataSource.EndTime - GridChartVM.ChartDataSource.ParentViewDataSource.StartTime;
                        int wishedNumOfPoints = Globals.GetWishedNumOfPoints();

                        workspaceResolution = new SyncInterval(duration.TotalSeconds / wishedNumOfPoints);
                    }
                    else
                    {
                        workspaceResolution = new SyncInterval(intervalSyncInSec);
                    }

                }
                else
                {
                    workspaceResolution = GridChartVM.Resolution;
                }

                return workspaceResolution.Equals(paramOriginalResolution);
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Removes the series.
        /// </summary>
        /// <param name="parameterDataSource">The series data source.</param>
        protected void RemoveSeries(MeasurementParameterDataSource parameterDataSource)
        {
            // A parameter that has no columns is ignored.
            if (_paramSourceToColumns.ContainsKey(parameterDataSource))
            {
                foreach (GridColumn col in _paramSourceToColumns[parameterDataSource])
                {
                    // Cell indexes are one less than column positions because column 0 is the time
                    // stamp; IndexOf uses collection order, the order in which the Tags were
                    // assigned.
                    int colIndex = _grid.Columns.IndexOf(col) - 1;

                    foreach (RowData rowData in _rowDataList)
                    {
                        // The cell is removed from every row before its column goes, so the
                        // remaining cells shift left in step with the columns.
                        rowData.ColumnsProperties.RemoveAt(colIndex);
                    }

                    _grid.Columns.Remove(col);
                    // Tags are renumbered to each column's new position, so Tag-1 still indexes
                    // the right cell. Example: removing column 1 from [time, A, B, C] changes B's
                    // Tag from 2 to 1 and C's from 3 to 2.
                    foreach (GridColumn c in _grid.Columns)
                    {
                        c.Tag = _grid.Columns.IndexOf(c);
                    }
                }

                _paramSourceToColumns.Remove(parameterDataSource);
                _paramSourceToUnits.Remove(parameterDataSource);
                // Detaches the handler attached in AddSeriesColumnToGrid.
                parameterDataSource.VisualStateUpdatedEvent -= seriesDataSource_VisualStateUpdatedEvent;
            }
        }

        /// <summary>
        /// When a query starts, positions and widths are saved before the columns are cleared, so
        /// the rebuild that follows the new data can restore them.
        /// </summary>
        private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            SavePreviousColumnsPosition();
            SavePreviousParametersState();
            ClearChartItems();
        }

        /// <summary>
        /// Builds a read-only table view; the cell style comes from _resources, so InitInternals
        /// must have run first.
        /// </summary>
        private void  CreateTableView()
        {
            TableView tableView = new TableView();

            tableView.AllowBestFit = true;
            tableView.BestFitMode = BestFitMode.Smart;
            tableView.ShowSearchPanelFindButton = false;
            tableView.ShowSearchPanelMode = ShowSearchPanelMode.Never;
            tableView.AllowEditing = false;
            tableView.CellStyle = _resources["optimizedTableCellContentStyle"] as Style;
            tableView.NavigationStyle = GridViewNavigationStyle.None;
            tableView.RowDetailsVisibilityMode = RowDetailsVisibilityMode.Visible;
            tableView.AllowHorizontalScrollingVirtualization = true;
            _grid.View = tableView;
        }

        /// <summary>
        /// Reapplies saved visible indexes to the new columns, matching them by column-chooser
        /// caption because the column objects are recreated on each build. Columns without a
        /// matching caption keep their position.
        /// </summary>
        private void ReorderColumnsPosition()
        {
            if (_gridColumnsVisualPositions == null) { return; }

            foreach (var col in _grid.Columns)
            {
                foreach (var oldColKey in _gridColumnsVisualPositions.Keys)
                {
                    if (oldColKey.ActualColumnChooserHeaderCaption.ToString() == col.ActualColumnChooserHeaderCaption.ToString())
                    {
                        (col as BaseColumn).VisibleIndex = _gridColumnsVisualPositions[oldColKey];
                    }
                }
            }
        }

        /// <summary>
        /// For each status column with no saved caption match, takes the column just before it in
        /// the collection. If a saved column has that column's caption at position p, every saved
        /// position at or above p is raised by one and the column before is recorded at p.
        /// </summary>
        private void UpdateOldColumnsWithStatuses()
        {
            foreach (GridColumn col in _grid.Columns)
            {

                if (col.ActualColumnChooserHeaderCaption.ToString().StartsWith(STATUS_HEADER_CAPTION))
                {
                    bool found = _gridColumnsVisualPositions.Keys.Any(x => x.ActualColumnChooserHeaderCaption.ToString() == col.ActualColumnChooserHeaderCaption.ToString());
                    if (!found)
                    {
                        int i = _grid.Columns.IndexOf(col);
                        i--;
                        var colBefor = _grid.Columns[i];
                        
                        foreach (var key in _gridColumnsVisualPositions.Keys)
                        {
                            if (key.ActualColumnChooserHeaderCaption.ToString() == colBefor.ActualColumnChooserHeaderCaption.ToString())
                            {
                                int itemValue = _gridColumnsVisualPositions[key];

                                for (int oldColIndex=0;oldColIndex < _gridColumnsVisualPositions.Count; oldColIndex++)
                                {
                                    if (_gridColumnsVisualPositions.ElementAt(oldColIndex).Value >= itemValue)
                                    {
                                        var currentKey = _gridColumnsVisualPositions.ElementAt(oldColIndex).Key;
                                        var currentVal = _gridColumnsVisualPositions.ElementAt(oldColIndex).Value;

                                        _gridColumnsVisualPositions[currentKey] = _gridColumnsVisualPositions[currentKey] + 1;
                                    }
                                }
                                _gridColumnsVisualPositions.Add(colBefor, itemValue);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the time-stamp column with Tag 0 and its restored width, then each parameter's
        /// columns in workspace order, which is the order CreateRows filled the cells in.
        /// </summary>
        private void CreatUnboundColumns()
        {
            GridColumn col = CreateGridColumn(TIME_STAMP_TITLE, TIME_STAMP_TITLE, 0, _currentTimeStampGridColumnWidth, true, UnboundColumnType.String);
            _grid.Columns.Add(col);

            foreach (MeasurementParameterDataSource parameterDataSource in GridChartVM.Workspace)
            {
                AddSeriesColumnToGrid(parameterDataSource);
            }
        }

        /// <summary>
        /// Appends a parameter's columns and records them in _paramSourceToColumns: value, status
        /// when ShowValuesStatus is true, and for MinMaxAvg a max column with its own status. Each
        /// column's Tag is the column count before it is added, which is its index. Also attaches
        /// the visual-state handler.
        /// </summary>
        private void AddSeriesColumnToGrid(MeasurementParameterDataSource paramDataSource)
        {
            paramDataSource.VisualStateUpdatedEvent += seriesDataSource_VisualStateUpdatedEvent;

            bool isNormNeeded = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, paramDataSource.GetUnitsCode());

            var displayNames = GridChartVM.CreateDisplayNameForSingleParameter(paramDataSource);

            // The units get a magnitude prefix from the series values unless percentage or angle
            // units apply.
            string units = GetPrefixedUnits(paramDataSource, isNormNeeded, QuantityEnum.Value);

            string header = string.Empty;
            // Energy headers show only the display name; Wh cells are formatted through
            // NumericFormatUtils.Format with the unit text passed in.
            bool isUnitsEnergy = paramDataSource.GetUnitsCode() == UnitsEnum.Wh.ToString();
            if (paramDataSource.Quantity != QuantityType.TotalHarmonicRMS) //not to use unit of THD
            {
                header = isUnitsEnergy ? displayNames.ElementAt(0) : "[" + units + "] " + displayNames.ElementAt(0);
            }
            else
            {
                // Harmonic RMS headers show the units followed by the configured percentile.
                header = string.Format("{0} [{1} {2}%]", displayNames.ElementAt(0), units, _chartViewModel.ChartDisplaySettings.PercentileSettings.Percentile);
            }

            // Entry 0 of the saved widths belongs to the value column.
            double pointValColumnWidth = DEFAULT_GRID_COLUMN_WIDTH;
            if (_currentParamSourceToColumnsWidth.ContainsKey(paramDataSource) && _currentParamSourceToColumnsWidth[paramDataSource].Count != 0)
            {
                pointValColumnWidth = _currentParamSourceToColumnsWidth[paramDataSource][0];
            }

            var pointValColumn = CreateGridColumn(displayNames.ElementAt(0), header, _grid.Columns.Count, pointValColumnWidth, paramDataSource.IsVisible, UnboundColumnType.String);

            // When UIDebug is set, each column gets a Name built from parameter, units and
            // component ID, with characters replaced that an element Name cannot contain.
            if (Infrastructers.Data.FENROBEXClientWorkspace.Instance.UIDebug)
            {
                string unitsValue = CommonInvestigationUtils.ReplaceSpecialCharsInUnitsSTR(paramDataSource.Units);
                pointValColumn.Name = (paramDataSource.Parameter.ToString()).Replace(".", "LLL").Replace(":", "MMM") + "NNN" + unitsValue + "OOO" + paramDataSource.ComponentID.ToString().Replace("-", "");
            }
            _grid.Columns.Add(pointValColumn);

            // Add throws if the parameter already has columns, so ClearChartItems or RemoveSeries
            // must have run for it first.
            _paramSourceToColumns.Add(paramDataSource, new List<GridColumn>() { pointValColumn });
            if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
            {
                string statusHeader = STATUS_HEADER_CAPTION + displayNames.ElementAt(0);
                pointValColumn = CreateGridColumn("Status" + displayNames.ElementAt(0), statusHeader, _grid.Columns.Count, pointValColumnWidth, paramDataSource.IsVisible, UnboundColumnType.String);
                _grid.Columns.Add(pointValColumn);
                _paramSourceToColumns[paramDataSource].Add(pointValColumn);
            }
            // second series in case Min/Max/Average
            double maxValColumnWidth = DEFAULT_GRID_COLUMN_WIDTH;
            // Entry 1 of the saved widths is used for the max column.
            if (_currentParamSourceToColumnsWidth.ContainsKey(paramDataSource) && _currentParamSourceToColumnsWidth[paramDataSource].Count > 1)
            {
                maxValColumnWidth = _currentParamSourceToColumnsWidth[paramDataSource][1];
            }

            if (paramDataSource.Quantity == QuantityType.MinMaxAvg)
            {

                units = GetPrefixedUnits(paramDataSource, isNormNeeded, QuantityEnum.MaxMin);
                var secondHeader = isUnitsEnergy ? displayNames.ElementAt(1) : "[" + units + "] " + displayNames.ElementAt(1);
                var maxVal = CreateGridColumn(displayNames.ElementAt(1), secondHeader, _grid.Columns.Count, maxValColumnWidth, paramDataSource.IsVisible, UnboundColumnType.String);

                // The cloned parameter with MaxMin quantity is used only to build the max column's
                // debug Name.
                var parameter = paramDataSource.Parameter.Clone() as MeasurementParameterBase;
                parameter.Quantity = QuantityEnum.MaxMin;

                if (Infrastructers.Data.FENROBEXClientWorkspace.Instance.UIDebug)
                {
                    string unitsValue = CommonInvestigationUtils.ReplaceSpecialCharsInUnitsSTR(paramDataSource.Units);
                    maxVal.Name = (parameter.ToString()).Replace(".", "LLL").Replace(":", "MMM") + "NNN" + unitsValue + "OOO" + paramDataSource.ComponentID.ToString().Replace("-", "");
                }
                _grid.Columns.Add(maxVal);
                _paramSourceToColumns[paramDataSource].Add(maxVal);
                if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
                {
                    string statusMaxHeader = STATUS_HEADER_CAPTION + displayNames.ElementAt(1);
                    maxVal = CreateGridColumn("Status" + displayNames.ElementAt(1), statusMaxHeader, _grid.Columns.Count, pointValColumnWidth, true, UnboundColumnType.String);
                    _grid.Columns.Add(maxVal);
                    _paramSourceToColumns[paramDataSource].Add(maxVal);
                }
            }
        }

        /// <summary>
        /// Creates an unbound column whose Tag is the cell index used by the data handler; string
        /// columns use custom sorting, so _grid_CustomColumnSort decides their order.
        /// </summary>
        private GridColumn CreateGridColumn(string fieldName, string header, int columnIndex, double width, bool isVisible, UnboundColumnType columnType)
        {
            var column = new GridColumn
            {
                Width = width,
                HorizontalHeaderContentAlignment = HorizontalAlignment.Left,
                EditSettings = new TextEditSettings { HorizontalContentAlignment = EditSettingsHorizontalAlignment.Left },
                UnboundType = columnType,
                FieldName = fieldName,
                Header = header,
                Tag = columnIndex,
                Visible = isVisible
            };

            if (columnType == UnboundColumnType.String)
            {
                column.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            }

            return column;
        }

        /// <summary>
        /// Returns the value power and, for MinMaxAvg, the max-value power, each taken from the
        /// second item of the series' min/max pair. Each is 0 when there is no SeriesData, the pair
        /// is null or that item is NaN.
        /// </summary>
        private Tuple<int, int> GetMaxPowerForMinMaxParameter(MeasurementParameterDataSource parameterDataSource)
        {
            Tuple<float, float> minMaxValues = null;
            int pointPower = 0;
            int maxPointPower = 0;

            SeriesData seriesData = parameterDataSource.Data as SeriesData;

            if (seriesData != null)
            {
                //generating strings for point values of current parameter
                minMaxValues = seriesData.GetMinMaxOfPointsValues();
                if (minMaxValues != null && !float.IsNaN(minMaxValues.Item2))
                {
                    pointPower = NumericFormatUtils.GetValuePower(minMaxValues.Item2);
                }
                else
                {
                    pointPower = 0;
                }

                if (parameterDataSource.Quantity == QuantityType.MinMaxAvg)
                {

                    //generating strings for max point values of current parameter
                    minMaxValues = seriesData.GetMinMaxOfMaxPointsValues();
                    if (minMaxValues != null && !float.IsNaN(minMaxValues.Item2))
                    {
                        maxPointPower = NumericFormatUtils.GetValuePower(minMaxValues.Item2);
                    }
                    else
                    {
                        maxPointPower = 0;
                    }
                }
            }

            return new Tuple<int, int>(pointPower, maxPointPower);
        }

        /// <summary>
        /// Builds the unit label: percentage for normalized or percentage units, the angle-mode
        /// description for radians, otherwise a prefix key from the power of the second min/max
        /// item, placed before the units. Without SeriesData or with a NaN item, no prefix is
        /// added.
        /// </summary>
        private string GetPrefixedUnits(MeasurementParameterDataSource paramDataSource, bool isNormalized, QuantityEnum quantity)
        {
            string units = paramDataSource.Units;
            string prefixKey = string.Empty;

            if (isNormalized || paramDataSource.GetUnitsCode() == UnitsEnum.Percentage.ToString())
            {
                units = EnumHelper.Description(UnitsEnum.Percentage);
            }
            else if(paramDataSource.GetUnitsCode() == FENROBEX.Data.Common.Units.UnitsEnum.STD_RADIANS.ToString())
            {
                units = CommonChartUtils.GetAngleDescription(Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
            }
            else
            {
                Tuple<float, float> minMaxValues = null;
                SeriesData seriesData = paramDataSource.Data as SeriesData;

                if (seriesData != null)
                {
                    //generating strings for point values of current parameter

                    if (quantity == QuantityEnum.Value)
                    {
                        minMaxValues = seriesData.GetMinMaxOfPointsValues();
                    }
                    else
                    {
                        minMaxValues = seriesData.GetMinMaxOfMaxPointsValues();
                    }

                    if (minMaxValues != null && !float.IsNaN(minMaxValues.Item2))
                    {
                        prefixKey = NumericFormatUtils.GetPrefixKey(NumericFormatUtils.GetValuePower(minMaxValues.Item2));
                    }
                }
            }

            return prefixKey + units;
        }

        /// <summary>
        /// Appends this parameter's cells for one row in the order AddSeriesColumnToGrid adds
        /// columns: value, status if shown, then for MinMaxAvg the max value and its status. Each
        /// branch appends the same count, including NaN placeholders, so cell indexes stay aligned
        /// with column Tags.
        /// </summary>
        private void FillRowData(MeasurementParameterDataSource parameterDataSource, Tuple<int, int> maxPowerForMinMaxValues, int rowIndex, RowData rowData, bool isNormalizeNeeded)
        {
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            List<FENROBEX.CommonUI.Data.Point> normalizedPoints = null;
            List<FENROBEX.CommonUI.Data.Point> normalizedMaxPoints = null;

            float val = float.NaN;

            ushort decimalPlaces;
            int pointPower;
            int maxPointPower;

            // Numbers are written with the culture from the localization number settings, so
            // separators follow the configured number format.
            System.Globalization.CultureInfo currentCulture = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            // Percentage and normalized values use percentage decimals and power 0, so they are
            // rounded without magnitude scaling.
            if (parameterDataSource.GetUnitsCode() == UnitsEnum.Percentage.ToString() || isNormalizeNeeded)
            {
                decimalPlaces = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;
                pointPower = 0;
                maxPointPower = 0;
            }
            else if (parameterDataSource.GetUnitsCode() == FENROBEX.Data.Common.Units.UnitsEnum.STD_RADIANS.ToString())
            {
                // Angle values use number decimals and power 0; they are converted to the
                // configured angle mode below.
                decimalPlaces = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                pointPower = 0;
                maxPointPower = 0;
            }
            else
            {
                decimalPlaces = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                pointPower = maxPowerForMinMaxValues.Item1;
                maxPointPower = maxPowerForMinMaxValues.Item2;
            };


            if (seriesData != null)
            {
                //add point value
                if (seriesData.Points.Count > rowIndex && !float.IsNaN(seriesData.Points[rowIndex].Y))
                {
                    // This branch runs only when the series reaches this row and Y is not NaN;
                    // shorter series get NaN cells for the extra rows.
                    val = seriesData.Points[rowIndex].Y;
                    if (isNormalizeNeeded)
                    {
                        // Normalization gives percent of nominal: Y = 231 with Nominal = 230 gives
                        // about 100.43.
                        val = val / seriesData.Nominal * ONE_HUNDRED_PERCENTAGE;
                    }
                    else if (parameterDataSource.GetUnitsCode()== FENROBEX.Data.Common.Units.UnitsEnum.STD_RADIANS.ToString())
                    {
                        val = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(val, Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                    }

                    // Energy cells go through cap/ind normalization and formatting with their unit
                    // text instead of plain rounding.
                    if (parameterDataSource.GetUnitsCode() == UnitsEnum.Wh.ToString())
                    {

                        // Both whole series are normalized here for this single row.
                        normalizedPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                        normalizedMaxPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.MaxPoints, FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);

                        double minMaxValue;
                        // Shows the smaller of the normalized point and max point at this row, or
                        // the point alone when there is no max point at this row.
                        if (normalizedMaxPoints.Count > rowIndex)
                        {
                            minMaxValue = normalizedPoints[rowIndex].Y < normalizedMaxPoints[rowIndex].Y ? normalizedPoints[rowIndex].Y : normalizedMaxPoints[rowIndex].Y;
                        }
                        else
                        {
                            minMaxValue = normalizedPoints[rowIndex].Y;
                        }

                        string whUnits = EnumHelper.Description(UnitsEnum.Wh);
                        string prefix = string.Empty;
                        var energySignMode = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;

                        // May change both the unit text and the value by reference, according to
                        // the power-factor display mode.
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref whUnits, ref minMaxValue, energySignMode);
                        prefix = FENROBEX.Data.Common.NumericFormatUtils.Format(minMaxValue, whUnits, currentCulture, decimalPlaces);

                        rowData.ColumnsProperties.Add(prefix);
                    }
                    else
                    {
                        // Other values are rounded with the series power and the configured
                        // decimal places, then written with the localization culture.
                        val = (float)NumericFormatUtils.RoundValue(val, pointPower, decimalPlaces);
                        rowData.ColumnsProperties.Add(val.ToString(currentCulture));
                    }

                    // The status cell follows its value cell, just as the status column follows
                    // the value column.
                    if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
                    {
                        rowData.ColumnsProperties.Add(EnumHelper.Description(seriesData.Points[rowIndex].Status));
                    }
                }
                else
                {
                    // A missing or NaN point still takes a cell, written as NaN text; the grid
                    // export writes text equal to NaN as empty.
                    rowData.ColumnsProperties.Add(float.NaN.ToString(currentCulture));
                    if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
                    {
                        if (seriesData.Points.Count > rowIndex)
                        {
                            rowData.ColumnsProperties.Add(EnumHelper.Description(seriesData.Points[rowIndex].Status));
                        }
                        else
                        {
                            rowData.ColumnsProperties.Add(EnumHelper.Description(DataValueStatus.None));
                        }
                    }
                }

                //if needed add max value 
                if (parameterDataSource.Quantity == QuantityType.MinMaxAvg)
                {
                    // The max cells come after the value cell and its status cell.
                    if (seriesData.MaxPoints != null && seriesData.MaxPoints.Count > rowIndex && !float.IsNaN(seriesData.MaxPoints[rowIndex].Y))
                    {
                        val = seriesData.MaxPoints[rowIndex].Y;

                        if (isNormalizeNeeded)
                        {
                            val = val / seriesData.Nominal * ONE_HUNDRED_PERCENTAGE;
                        }
                        else if (parameterDataSource.GetUnitsCode() == FENROBEX.Data.Common.Units.UnitsEnum.STD_RADIANS.ToString())
                        {
                            val = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(val, Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                        }
                        if (parameterDataSource.GetUnitsCode() == UnitsEnum.Wh.ToString())
                        {
                            // The normalized lists are reused when the value branch already built
                            // them for this row.
                            if (normalizedPoints == null || normalizedMaxPoints == null)
                            {
                                normalizedPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                                normalizedMaxPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.MaxPoints, FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                            }
                            // Shows the larger normalized Y when the point exists at this row,
                            // otherwise the max point's Y.
                            double minMaxValue = normalizedPoints.Count > rowIndex && normalizedPoints[rowIndex].Y > normalizedMaxPoints[rowIndex].Y ? normalizedPoints[rowIndex].Y : normalizedMaxPoints[rowIndex].Y;

                            string whUnits = EnumHelper.Description(UnitsEnum.Wh);
                            string prefix = string.Empty;
                            var energySignMode = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;

                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref whUnits, ref minMaxValue, energySignMode);
                            prefix = FENROBEX.Data.Common.NumericFormatUtils.Format(minMaxValue, whUnits, currentCulture, decimalPlaces);

                            rowData.ColumnsProperties.Add(prefix);
                        }
                        else
                        {
                            val = (float)NumericFormatUtils.RoundValue(val, maxPointPower, decimalPlaces);
                            rowData.ColumnsProperties.Add(val.ToString(currentCulture));
                        }
                        if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
                        {
                            rowData.ColumnsProperties.Add(EnumHelper.Description(seriesData.MaxPoints[rowIndex].Status));
                        }
                    }
                    else
                    {
                        rowData.ColumnsProperties.Add(float.NaN.ToString(currentCulture));
                        if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
                        {
                            if (seriesData.MaxPoints != null && seriesData.MaxPoints.Count > rowIndex)
                            {
                                rowData.ColumnsProperties.Add(EnumHelper.Description(seriesData.MaxPoints[rowIndex].Status));
                            }
                            else
                            {
                                rowData.ColumnsProperties.Add(DataValueStatus.None.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // Without SeriesData, placeholders keep the parameter's cell count equal to its
                // column count.
                rowData.ColumnsProperties.Add(float.NaN.ToString(currentCulture));
                if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
                {
                    rowData.ColumnsProperties.Add(EnumHelper.Description(DataValueStatus.None));
                }
                if (parameterDataSource.Quantity == QuantityType.MinMaxAvg)
                {
                    rowData.ColumnsProperties.Add(float.NaN.ToString(currentCulture));
                    if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
                    {
                        rowData.ColumnsProperties.Add(DataValueStatus.None.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Row count is the longest Points list among the workspace series, or 0 when no parameter
        /// has SeriesData. Example: series with 96 and 48 points give 96 rows.
        /// </summary>
        private void CalculateNumberOfRows()
        {
            var count = 0;
            foreach (MeasurementParameterDataSource paramDataSource in GridChartVM.Workspace)
            {
                SeriesData sd = paramDataSource.Data as SeriesData;
                if (sd != null && sd.Points.Count > count)
                {
                    count = sd.Points.Count;
                }
            }
            _numberOfRows = count;
        }

        /// <summary>
        /// Create chart tools panel
        /// </summary>
        protected virtual void CreateChartToolsPanel()
        {
            // Without the content control, or the menu in its template, no tools menu is built,
            // and SetToolsMenu then returns early on the null collection.
            var toolsPanelContentControl = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");
            if (toolsPanelContentControl == null)
            {
                return;
            }

            Menu chartToolsMenu = (Menu)toolsPanelContentControl.Template.FindName("chartToolsMenu", toolsPanelContentControl);
            if (chartToolsMenu != null)
            {
                ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();

                BaseMenuItemViewModel chartMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null);
                ToolsPanelMenuItems.Add(chartMenuItem);

                // The menu binds to this behavior rather than to the view model, so its
                // DataContext is set to this.
                var toolsMenuItemsBinding = new Binding("ToolsPanelMenuItems");
                chartToolsMenu.DataContext = this;

                chartToolsMenu.SetBinding(ItemsControl.ItemsSourceProperty, toolsMenuItemsBinding);

                SetToolsMenu();
            }
        }

        /// <summary>
        /// Sets the tools menu.
        /// </summary>
        protected virtual void SetToolsMenu()
        {
            // Runs after every rebuild or change; does nothing until CreateChartToolsPanel has
            // created the root item.
            if (ToolsPanelMenuItems == null)
            {
                return;
            }

            // The children of the single root item are rebuilt on each call, so titles and enabled
            // states match the current settings.
            BaseMenuItemViewModel menuItem = ToolsPanelMenuItems.First();
            menuItem.Children.Clear();

            string splitToChartsMenuTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle", "Split to charts");
            ICommand splitToChartsCommand = new DelegateCommand(SplitToCharts);
            BaseMenuItemViewModel splitToChartMenuItem = new BaseMenuItemViewModel(splitToChartsMenuTitle, splitToChartsCommand);
            // Splitting needs at least two parameters with columns.
            splitToChartMenuItem.IsEnabled = _paramSourceToColumns != null && _paramSourceToColumns.Count > 1;
            menuItem.Children.Add(splitToChartMenuItem);

            string exportToExcelMenuTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportToExcelMenuItemTitle", "Export to Excel");
            ICommand exportToExcellCommand = new DelegateCommand(() => ExportData(ExportDataType.ExportToExcell));
            BaseMenuItemViewModel exportToExcelMenuItem = new BaseMenuItemViewModel(exportToExcelMenuTitle, exportToExcellCommand);
            menuItem.Children.Add(exportToExcelMenuItem);

            string modeTitle = string.Empty;
            // The item offers the mode opposite to the current one.
            ChartDisplayMode newDisplayMode = ChartDisplayMode.Regular;
            if (_chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
            {
                modeTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_RegularDisplayMode", "Regular display mode");
                newDisplayMode = ChartDisplayMode.Regular;
            }
            else
            {
                modeTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_NormalizedDisplayMode", "Normalized display mode");
                newDisplayMode = ChartDisplayMode.Normalized;
            }

            ICommand setDisplayModeCommand = new DelegateCommand(() => SetChartDisplayMode(newDisplayMode));
            var displayMode = new BaseMenuItemViewModel(modeTitle, setDisplayModeCommand);
            menuItem.Children.Add(displayMode);

            string resolutiontitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_GridChartResolution", "Resolution");
            string viewResolutiontitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_GridChartViewResolution", "View");

            string resolutionValue = string.Empty;
            if (GridChartVM.UseViewResolution)
            {
                resolutionValue = viewResolutiontitle;
            }
            else
            {
                // A resolution of exactly 604800 seconds (seven days) that is not event-based is
                // labeled 7 days; any other shows its enum description.
                resolutionValue = GridChartVM.Resolution.TimeIntervalInSec == TimeSpan.FromDays(7).TotalSeconds && GridChartVM.Resolution.SyncIntervalEnum != IntervalSynchronized.EventBase ? TranslationManager.Instance.TranslateOrSetDefault("Common_Measurements_IntervalSynchronized_7DAY", "7 days") : EnumHelper.Description(GridChartVM.Resolution.SyncIntervalEnum);
            }

            BaseMenuItemViewModel changeResolutionMenuItem = new BaseMenuItemViewModel(string.Format("{0} ({1})", resolutiontitle, resolutionValue), null);

            var resTypes = GetAvailableResolutions();

            bool isEventBaseExists = resTypes.Contains(IntervalSynchronized.EventBase);

            foreach (var resolution in resTypes)
            {
                // Each foreach iteration has its own variable, so each command keeps its own
                // resolution.
                ICommand setChartResolutionCommand = new DelegateCommand(() => SetChartResolution(resolution));
                BaseMenuItemViewModel resMI = new BaseMenuItemViewModel(EnumHelper.Description(resolution), setChartResolutionCommand);
                changeResolutionMenuItem.Children.Add(resMI);

                // The 7-days choice is placed right after the event-based item.
                if (resolution == IntervalSynchronized.EventBase && isEventBaseExists)
                {
                    ICommand set7DaysResolutionCommand = new DelegateCommand(() => SetChartResolution(TimeSpan.FromDays(7)));
                    BaseMenuItemViewModel  resolution7DaysMI = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_Measurements_IntervalSynchronized_7DAY", "7 days"), set7DaysResolutionCommand);
                    changeResolutionMenuItem.Children.Add(resolution7DaysMI);
                }
            }

            //View resolution
            ICommand setChartViewResolutionCommand = new DelegateCommand(SetChartResolutionToView);
            BaseMenuItemViewModel viewResMI = new BaseMenuItemViewModel(viewResolutiontitle, setChartViewResolutionCommand);
            changeResolutionMenuItem.Children.Add(viewResMI);

            menuItem.Children.Add(changeResolutionMenuItem);

            //show/hide values status
            string showHideValuesStatusTitle = string.Empty;
            // The item toggles the current status-column setting, and choosing it triggers a full
            // rebuild.
            bool newValueStatusFlag = false;
            if (_chartViewModel.ChartDisplaySettings.ShowValuesStatus is true)
            {
                showHideValuesStatusTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Grid_MenuItem_HideValuesStatus", "Hide status column");
                newValueStatusFlag = false;
            }
            else
            {
                showHideValuesStatusTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Grid_MenuItem_ShowValuesStatus", "Show status column");
                newValueStatusFlag = true;
            }

            ICommand setShowHideVluesStatusCommand = new DelegateCommand(() => SetShowHideVluesStatus(newValueStatusFlag));
            BaseMenuItemViewModel showHideValuesStatusMenuItem = new BaseMenuItemViewModel(showHideValuesStatusTitle, setShowHideVluesStatusCommand);
            menuItem.Children.Add(showHideValuesStatusMenuItem);

            //show/hide percentile status
            if (Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.EnablePercentileValuesInGridChart)
            {
                // The percentile toggle appears only when it is enabled in the investigation
                // settings.
                string showHidePercentileStatusTitle = string.Empty;
                bool newPercentileStatusFlag = false;
                if (_chartViewModel.ChartDisplaySettings.ShowPercentileValues is true)
                {
                    showHideValuesStatusTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Grid_MenuItem_HidePercentileValue", "Hide percentile value");
                    newPercentileStatusFlag = false;
                }
                else
                {
                    showHideValuesStatusTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Grid_MenuItem_ShowPercentileValue", "Show percentile value");
                    newPercentileStatusFlag = true;
                }

                ICommand showHidePercentileStatus = new DelegateCommand(() => SetShowPercentileValueVluesStatus(newPercentileStatusFlag));
                BaseMenuItemViewModel showHidePercentileStatusMenuItem = new BaseMenuItemViewModel(showHideValuesStatusTitle, showHidePercentileStatus);
                menuItem.Children.Add(showHidePercentileStatusMenuItem);
            }

        }

        /// <summary>
        /// Requests a split by publishing an event with the view and chart IDs on the view model's
        /// aggregator.
        /// </summary>
        protected void SplitToCharts()
        {
            var eventArg = new SplitToChartsEventArgs();
            eventArg.InvestigationViewID = _chartViewModel.ParentViewID;
            eventArg.ChartID = _chartViewModel.ID;
            
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(eventArg);
        }

        /// <summary>
        /// Export is delegated to the dialog controller, with this behavior passed as the provider.
        /// </summary>
        protected void ExportData(ExportDataType exportDataType)
        {
            GridChartVM.InvestigationDialogController.ExportChartDataCommand(this, exportDataType);
        }

        /// <summary>
        /// Sets the chart display mode.
        /// </summary>
        /// <param name="chartDisplayMode">The chart display mode.</param>
        protected void SetChartDisplayMode(FENROBEX.CommonUI.Enums.ChartDisplayMode chartDisplayMode)
        {
            // Runs the rebuild synchronously, on the thread of the menu command.
            _chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;
            ChartDataUpdatedEventHandlerAsync();
        }

        protected void SetShowHideVluesStatus(bool showValuesStatus)
        {
            // Status columns and cells are added or removed only by a full rebuild.
            _chartViewModel.ChartDisplaySettings.ShowValuesStatus = showValuesStatus;
            ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// Turning percentiles on asks the dialog controller for settings, starting from the
        /// chart's current ones, the workspace defaults, or InterruptionsPhase at 95. A null answer
        /// turns the flag back off and requests no data. Otherwise, and whenever the flag is turned
        /// off, data are requested again.
        /// </summary>
        protected void SetShowPercentileValueVluesStatus(bool showStatus)
        {
            bool retPercentileStatus = false;
            _chartViewModel.ChartDisplaySettings.ShowPercentileValues = showStatus;

            if (showStatus)
            {
                Tuple<CalculationBase, double> currentPercentileSettings;
                if (_chartViewModel.ChartDisplaySettings.PercentileSettings == null)
                {
                    if (Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.EnablePercentileValuesInGridChart)
                    {
                        currentPercentileSettings = new Tuple<CalculationBase, double>(FENROBEXClientWorkspace.Instance.InvestigationSettings.GetBasedOnResolution(), FENROBEXClientWorkspace.Instance.InvestigationSettings.PercentileValue);
                    }
                    else
                    {
                        currentPercentileSettings = new Tuple<CalculationBase, double>(CalculationBase.InterruptionsPhase, 95);
                    }
                }
                else
                {
                    currentPercentileSettings = new Tuple<CalculationBase, double>(_chartViewModel.ChartDisplaySettings.PercentileSettings.Interval, _chartViewModel.ChartDisplaySettings.PercentileSettings.Percentile);
                }
                
                var percentileInputData = GridChartVM.InvestigationDialogController.GetPercentileConfigurationsChartDataCommand(currentPercentileSettings);
                if (percentileInputData != null)
                {
                    _chartViewModel.ChartDisplaySettings.PercentileSettings = new FENROBEX.CommonUI.Data.Investigation.PercentileSettings { Interval = percentileInputData.Item1, Percentile = percentileInputData.Item2 };
                }
                else
                {
                    retPercentileStatus = true;
                    _chartViewModel.ChartDisplaySettings.ShowPercentileValues = false;
                }
                   
            }

            if (!retPercentileStatus)
            {
                _chartViewModel.GetInvestigationViewChartData(true, true);
            }
        }

        private HashSet<IntervalSynchronized> GetAvailableResolutions()
        {
            // The offered resolutions depend on the local range, the auto-sync point limit and the
            // hours limit for sub-minute resolutions. Auto is always added, and the set holds each
            // value once.
            int samples = GridChartVM.GetAutoSyncMaxNumberOfPointsPerQuery();
            DateTime start = GridChartVM.LocalStartTime.DateTime;
            DateTime end = GridChartVM.LocalEndTime.DateTime;
            HashSet<IntervalSynchronized> resTypes = IntervalSynchronizedUtils.GetIntervalSynchronizedFromTimeInterval(start, end, samples, Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.MaxDurationHoursForResolutionsLessThanOneMinute);
            resTypes.Add(IntervalSynchronized.Auto);

            return resTypes;
        }

        /// <summary>
        /// Choosing an explicit resolution turns off view resolution and requests the data again;
        /// the grid rebuilds when the data arrive.
        /// </summary>
        private void SetChartResolution(TimeSpan time)
        {
            GridChartVM.SetChartResolution(time);
            GridChartVM.UseViewResolution = false;
            _chartViewModel.GetInvestigationViewChartData(true, false);
        }
        private void SetChartResolution(IntervalSynchronized resolution)
        {
            GridChartVM.SetChartResolution(resolution, GridChartVM.GetAutoSyncMaxNumberOfPointsPerQuery());
            GridChartVM.UseViewResolution = false;
            _chartViewModel.GetInvestigationViewChartData(true, false);
        }

        private void SetChartResolutionToView()
        {
            GridChartVM.UseViewResolution = true;
            _chartViewModel.GetInvestigationViewChartData(true, false);
        }

        private void InitInternals()
        {
            // The relative URI is resolved as a pack URI into the module assembly's resources.
            var uri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            _resources = Application.LoadComponent(uri) as ResourceDictionary;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        public void GetImage(System.IO.Stream stream, int? width = default(int?), int? height = default(int?), int? imageNumber = default(int?))
        {

        }

        #region  IChartLayoutProvider

        /// <summary>
        /// The layout provider members read directly from the view model's current settings.
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get
            {
                return _chartViewModel.ChartDisplaySettings.DisplayMode;
            }
        }
        public ChartDataSourceBase ChartDataSource
        {
            get
            {
                return _chartViewModel.ChartDataSource;
            }
        }
       public string ChartDisplayName
        {
            get { return _chartViewModel.DisplayName; }

        }
         
        #endregion

        /// <summary>
        /// Answers export queries: angle mode and power-factor mode from the investigation
        /// settings, or, for GridData, a tuple of visible headers and rows of display texts. Any
        /// other type gives null.
        /// </summary>
        public async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            object retObj = null;
            switch (additionalDataType)
            {
                case ExportAdditionalDataType.AngleMode:
                    retObj = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
                    break;
                case ExportAdditionalDataType.PowerFactorDisplayMode:
                    retObj = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                    break;
                case ExportAdditionalDataType.GridData:
                    // Grid access must happen on the UI thread; Invoke is synchronous, so retObj
                    // is set before the method returns.
                    _dispatcher.Invoke(()=>
                    {
                        try
                        {
                            var view = _grid.View;

                            List<List<string>> dataValues = new List<List<string>>();
                            List<string> headers = new List<string>();

                            // Columns are ordered by VisibleIndex, so the export follows the
                            // on-screen order.
                            var columns = _grid.Columns.OrderBy(column => column.VisibleIndex).ToList();

                            foreach (var col in columns)
                            {
                                if (col.Visible)
                                {
                                    // Headers are cast with as, so a non-string header becomes
                                    // null.
                                    headers.Add(col.Header as string);
                                }
                            }

                            // The row count comes from the items source, which is the RowData
                            // list.
                            var rowCount = (_grid.ItemsSource as System.Collections.ICollection).Count;

                            for (int i = 0; i < rowCount; i++)
                            {
                                var dataRow = _grid.GetRow(i);
                                var rowDataList = new List<string>();

                                foreach (var col in columns)
                                {
                                    if (col.Visible)
                                    {
                                        var displyValue = _grid.GetCellDisplayText(i, col);
                                        // Cells whose display text equals double NaN text in the
                                        // current culture are exported empty.
                                        if (displyValue ==  double.NaN.ToString())
                                        {
                                            displyValue = string.Empty;
                                        }
                                        rowDataList.Add(displyValue);
                                    }
                                }
                                dataValues.Add(rowDataList);
                            }
                            retObj = new Tuple<List<string>, List<List<string>>>(headers,dataValues);
                        }

                        catch( Exception e)
                        {
                            // Failures are logged, and the result stays null.
                            UILoggerUtils.LogException(e);
                        }
                    });

                    
                    break;
                default:
                    break;

            }
            return retObj;
        }
    }
}
