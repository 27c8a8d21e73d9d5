/*
 * Shows the billing rows of a BaseBillingWidgetViewModel in a DevExpress GridControl, grouped by
 * billing date and then charge type, with cost sums per group and for the whole table. It also
 * answers the widget export calls: the Excel export hook, a PNG rendering of the grid, and the
 * name, time range and resolution details for the layout. OnAttached hooks DataContextChanged and
 * Loaded. DataContextChanged picks up the view model, installs the export hook and calls
 * InitBehaivior. Loaded subscribes DataSourceChanged, which rebuilds the grid through
 * InitBehaivior on the dispatcher. The handlers share _chartViewModel, _dataSource, _grid,
 * _resources and _numericFormat, and _numericFormat must be read in OnAttached before any columns
 * or summaries are built.
 */
namespace FENROBEX.Client.EnergyModule.Behaviors
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Threading;
	using System.ComponentModel;
	using DevExpress.Xpf.Grid;
	using System.Windows.Interactivity;
	using System.Windows.Media;
	using FENROBEX.Client.EnergyModule.Data;
	using DevExpress.Data;
	using DevExpress.Utils;
	using FENROBEX.Client.EnergyModule.ViewModel;
	using FENROBEX.Translator;
	using FENROBEX.CommonUI.Data;
	using FENROBEX.Data.LocalizationSettings;
	using FENROBEX.Client.EnergyModule.Data.Widgets;
	using FENROBEX.CommonUI.Enums;
	using FENROBEX.Client.EnergyModule.Utils;
	using DevExpress.Xpf.Editors.Settings;
	using TelroLor;
	using System.Windows.Media.Imaging;
	using FENROBEX.Client.Infrastructers.Data;
	using FENROBEX.CommonUI.Utils;
	using FENROBEX.Data;
	using FENROBEX.Data.Common;
	using System.IO;
	using DevExpress.Xpf.Editors;
	using FENROBEX.Data.LocalizationSettings.Enums;

	public class BillingChartBehavior : Behavior<GridControl>, IWidgetCommonLayoutProvider, IWidgetBillingLayoutProvider, IImageProvider
	{
		/// <summary>
		/// Relative pack URI of the module's style dictionary; InitBehaivior loads it into
		/// _resources, and CreateTableView reads "tableHeaderContentStyle" from it.
		/// </summary>
		protected const string LOCAL_STYLE_PATH = "/FENROBEX.Client.EnergyModule;component/Resources/Styles/Styles.xaml";
		/// <summary>
		/// 3.125 equals DEFAULT_DPI 300 divided by WPF's 96 units per inch, so a size in WPF units
		/// times this ratio is the pixel count at 300 DPI.
		/// </summary>
		public static readonly float DEFAULT_DPI_RATIO = 3.125f;
		/// <summary>
		/// Works out to (int)(15 × 3.125) = (int)46.875 = 46 pixels, taken off the exported image
		/// height.
		/// </summary>
		public static readonly int EXPORT_GRID_HEIGHT_MARGIN = (int)(15 * DEFAULT_DPI_RATIO);
		public static readonly float DEFAULT_DPI = 300f;
		/// <summary>
		/// Makes sure _numericFormat is read only on the first attach. That format string is joined
		/// into the display formats of the quantity, cost and summary cells.
		/// </summary>
		private bool isSubscribed = false;
		protected GridControl _grid = null;
		protected BaseBillingWidgetViewModel _chartViewModel = null;
		protected ResourceDictionary _resources = null;
		private CustomWidgetBaseViewModel _dataSource = null;
		private string _numericFormat;
		/// <summary>
		/// Gives the view model's WidgetData, or null when there is no view model or no data; most
		/// callers check for null before using it.
		/// </summary>
		private WidgetBillingData BillingData
		{
			get
			{
				if (this._chartViewModel != null && this._chartViewModel.WidgetData != null)
				{
					return this._chartViewModel.WidgetData;
				}
				return null;
			}
		}
		public GridControl Grid
		{
			get
			{
				return _grid;
			}
		}
		public BillingChartBehavior()
		{
		}

		/// <summary>
		/// Clears _dataSource first so a source from the previous data context is not kept.
		/// ExportChartData is set only when no export delegate is present, so an existing one is
		/// never replaced. Then the whole grid is rebuilt for the new context.
		/// </summary>
		private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			_chartViewModel = AssociatedObject.DataContext as BaseBillingWidgetViewModel;
			_dataSource = null;
			if (_chartViewModel != null)
			{
				_dataSource = _chartViewModel.WidgetBaseVM;
			}
			if (_dataSource != null && _dataSource.GridDataSource != null && _dataSource.GridDataSource.ExportData == null)
			{
				_dataSource.GridDataSource.ExportData = ExportChartData;
			}
			InitBehaivior();
		}

		/// <summary>
		/// An Excel request exports the current grid view to the caller's stream as xlsx. Any
		/// exception thrown during the export is turned into PQZStatus.ExportFailed instead of
		/// being passed to the caller.
		/// </summary>
		private PQZStatus ExportChartData(Stream stream, ExportDataType type)
		{
			try
			{
				switch (type)
				{
					case ExportDataType.Excel:
						// The export runs on the grid's dispatcher because it touches UI objects.
						// The cast expects the TableView that CreateTableView assigns.
						this.Dispatcher.Invoke(() => ((TableView)this._grid.View).ExportToXlsx(stream));
						break;
					case ExportDataType.Csv:
						break;
					case ExportDataType.CycleData:
						break;
				}
			}
			catch (Exception)
			{
				return PQZStatus.ExportFailed;
			}
			return PQZStatus.OK;
		}

		/// <summary>
		/// Fills in the view model and data source if DataContextChanged has not done so, and
		/// ignores data contexts of any other type. It then subscribes to the billing data's change
		/// event.
		/// </summary>
		private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.AssociatedObject.DataContext == null)
				{
					return;
				}

				if (_chartViewModel == null)
				{
					if (!(this.AssociatedObject.DataContext is BaseBillingWidgetViewModel))
					{
						return;
					}
					_chartViewModel = this.AssociatedObject.DataContext as BaseBillingWidgetViewModel;
				}

				if (_dataSource == null)
				{
					_dataSource = _chartViewModel.WidgetBaseVM;
				}

				if (_dataSource != null && _dataSource.GridDataSource != null && _dataSource.GridDataSource.ExportData == null)
				{
					_dataSource.GridDataSource.ExportData = ExportChartData;
				}

				if (_dataSource != null)
				{
					// Removing the handler before adding it keeps one subscription from this
					// instance when Loaded is raised more than once.
					BillingData.DataSourceChanged -= DataSourceChanged;
					BillingData.DataSourceChanged += DataSourceChanged;
				}
			}
			catch (Exception exc)
			{
				UILoggerUtils.LogException(exc);
			}
		}

		/// <summary>
		/// isInit keeps the DataContextChanged and Loaded handlers from being attached twice if
		/// OnAttached runs again.
		/// </summary>
		bool isInit = false;
		bool isLoaded = false;
		protected override void OnAttached()
		{
			base.OnAttached();

			if (!this.isSubscribed)
			{
				this.isSubscribed = true;

				// Read once, so every column and summary built later uses this same format string.
				_numericFormat = LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat;
			}

			if (!isInit)
			{
				this.AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
				this.AssociatedObject.Loaded += AssociatedObject_Loaded;
				isInit = true;
			}
		}

		/// <summary>
		/// Rebuilds the grid from the current view model, so it can run many times. The order
		/// matters: _resources must be loaded before CreateTableView looks up its style, and
		/// columns must exist before GroupBy finds them by field name. A data context that is not a
		/// billing view model collapses the grid. With no rows, the grid gets an empty list and no
		/// columns, view or groups are rebuilt.
		/// </summary>
		private void InitBehaivior()
		{
			try
			{
				// Render widget on the screen
				Dispatcher.CurrentDispatcher.Invoke(() =>
				{
					_grid = this.AssociatedObject;
					if (this._grid == null)
					{
						return;
					}
					_grid.Visibility = Visibility.Visible;
					if (!(this._chartViewModel is BaseBillingWidgetViewModel))
					{
						_grid.Visibility = Visibility.Collapsed;
						return;
					}
					if (this._chartViewModel != null && this._chartViewModel.Parent != null)
					{
						this._chartViewModel.Parent.Behavior = this;
					}

					// A new list is assigned on every rebuild, so the grid rebinds to a snapshot
					// instead of tracking the view model's collection.
					List<SimpleBillingRowData> modelRows = new List<SimpleBillingRowData>();
					foreach (var modelRow in _chartViewModel.Rows)
					{
						modelRows.Add(modelRow as SimpleBillingRowData);
					}
					_grid.ItemsSource = modelRows;

					var res = new Uri(BillingChartBehavior.LOCAL_STYLE_PATH, UriKind.Relative);
					_resources = Application.LoadComponent(res) as ResourceDictionary;
					// With no rows there is no sample row to build columns from, so the method
					// stops here and AutoExpandAllGroups is not set.
					if (this._chartViewModel.Rows.Count == 0)
					{
						return;
					}

					// Only the first row is checked; its type decides the layout and its Currency
					// is used in every cost format.
					if (this._chartViewModel.Rows.First() is SimpleBillingRowData)
					{
						var simpleRow = this._chartViewModel.Rows.First() as SimpleBillingRowData;
						CreateSimpleBillingGridColumns(simpleRow);
						CreateTableView();
						// The first GroupBy call becomes the outer level: billing dates hold
						// charge-type groups.
						GroupBy(EnergyChartUtils.GetPropertyName<string>(() => simpleRow.BillingDate));
						GroupBy(EnergyChartUtils.GetPropertyName<string>(() => simpleRow.ChargeType));
						CreateSummarySimpleRow(simpleRow);
					}
					_grid.AutoExpandAllGroups = true;
				});
			}
			catch (Exception exc)
			{
				UILoggerUtils.LogException(exc);
			}
		}

		/// <summary>
		/// Looks up the column by field name, so CreateSimpleBillingGridColumns must have created
		/// it first.
		/// </summary>
		private void GroupBy(string groupedBy)
		{
			_grid.GroupBy(_grid.Columns[groupedBy], false);
		}

		/// <summary>
		/// Clears both summary collections first so a rebuild does not add duplicates. Both the
		/// group footer and the table footer sum the Total field. In compare mode they also sum
		/// ComparedTotal. Each label is joined with the numeric format and the currency; for
		/// instance, a format of {0:N2} and currency EUR would give "Total:{0:N2}EUR".
		/// </summary>
		private void CreateSummarySimpleRow(SimpleBillingRowData simpleRow)
		{
			_grid.GroupSummary.Clear();
			_grid.TotalSummary.Clear();
			GridSummaryItem totalCost = new GridSummaryItem();
			totalCost.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.Total);
			totalCost.SummaryType = SummaryItemType.Sum;
			totalCost.DisplayFormat = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_Total", "Total:") + _numericFormat + simpleRow.Currency;
			// Puts the group sum in the group footer under the Total column; this works with
			// GroupSummaryDisplayMode.AlignByColumns set in CreateTableView.
			totalCost.ShowInGroupColumnFooter = EnergyChartUtils.GetPropertyName(() => simpleRow.Total);
			_grid.GroupSummary.Add(totalCost);

			totalCost = new GridSummaryItem();
			totalCost.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.Total);
			totalCost.SummaryType = SummaryItemType.Sum;
			totalCost.DisplayFormat = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_TotalBillingCost", "Total Billing cost:") + _numericFormat + simpleRow.Currency;
			totalCost.ShowInGroupColumnFooter = EnergyChartUtils.GetPropertyName(() => simpleRow.Total);
			_grid.TotalSummary.Add(totalCost);

			// The compared sums are added only when the resolution object has CompareTo set, which
			// matches the compare columns created in CreateSimpleBillingGridColumns.
			if (BillingData != null && BillingData.ResolutionObject != null && BillingData.ResolutionObject.CompareTo)
			{
				totalCost = new GridSummaryItem();
				totalCost.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.ComparedTotal);
				totalCost.SummaryType = SummaryItemType.Sum;
				totalCost.DisplayFormat = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_TotalCompareBillingCost", "Total Compared Billing cost:") + _numericFormat + simpleRow.Currency;
				totalCost.ShowInGroupColumnFooter = EnergyChartUtils.GetPropertyName(() => simpleRow.ComparedTotal);
				_grid.TotalSummary.Add(totalCost);

				totalCost = new GridSummaryItem();
				totalCost.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.ComparedTotal);
				totalCost.SummaryType = SummaryItemType.Sum;
				totalCost.DisplayFormat = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_Total", "Total:") + _numericFormat + simpleRow.Currency;
				totalCost.ShowInGroupColumnFooter = EnergyChartUtils.GetPropertyName(() => simpleRow.ComparedTotal);
				_grid.GroupSummary.Add(totalCost);
			}
		}

		/// <summary>
		/// Clears and re-adds the columns in this order: charge type, billing date, charge name,
		/// tariff, quantity, compared quantity (compare mode only), units, cost, compared cost
		/// (compare mode only). Moving, grouping and sorting are turned off on each column. A null
		/// row returns before the clear, so the existing columns stay.
		/// </summary>
		private void CreateSimpleBillingGridColumns(SimpleBillingRowData simpleRow)
		{
			if (simpleRow == null)
			{
				return;
			}

			_grid.Columns.Clear();

			// Add columns
			var column = new GridColumn();
			// The first two columns have a fixed width of 100. The columns after them set only a
			// minimum width, so best fit can widen them.
			column.Width = 100;
			column.AllowResizing = DefaultBoolean.True;
			column.AllowMoving = DefaultBoolean.False;
			column.AllowGrouping = DefaultBoolean.False;
			column.AllowSorting = DefaultBoolean.False;
			column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.ChargeType);
			column.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ChartDisplayType_Energy", "Energy");
			_grid.Columns.Add(column);

			column = new GridColumn();
			column.Width = 100;
			column.AllowResizing = DefaultBoolean.True;
			column.AllowMoving = DefaultBoolean.False;
			column.AllowGrouping = DefaultBoolean.False;
			column.AllowSorting = DefaultBoolean.False;
			column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.BillingDate);
			column.Header = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_BillingDate", "Billing Date");
			_grid.Columns.Add(column);

			column = new GridColumn();
			column.MinWidth = 100;
			column.AllowResizing = DefaultBoolean.True;
			column.AllowMoving = DefaultBoolean.False;
			column.AllowGrouping = DefaultBoolean.False;
			column.AllowSorting = DefaultBoolean.False;
			column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.ChargeName);
			column.Header = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Charge", "Charge");
			_grid.Columns.Add(column);

			column = new GridColumn();
			column.MinWidth = 100;
			column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.TariffName);
			column.Header = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Tariff", "Tariff");
			column.AllowMoving = DefaultBoolean.False;
			column.AllowGrouping = DefaultBoolean.False;
			column.AllowSorting = DefaultBoolean.False;
			_grid.Columns.Add(column);

			column = new GridColumn();
			column.MinWidth = 100;
			column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.Quantity);
			column.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_QuantityCaption", "Quantity");
			column.AllowMoving = DefaultBoolean.False;
			column.AllowGrouping = DefaultBoolean.False;
			column.AllowSorting = DefaultBoolean.False;
			// Only Sum is offered as a total summary for the quantity column.
			column.AllowedTotalSummaries = DevExpress.Xpf.Grid.AllowedTotalSummaries.Sum;
			var billingQuantityEditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
			billingQuantityEditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Default;
			billingQuantityEditSettings.DisplayFormat = _numericFormat;
			billingQuantityEditSettings.ShowTooltipForTrimmedText = true;
			column.EditSettings = billingQuantityEditSettings;
			_grid.Columns.Add(column);

			// The compare columns appear only when the resolution object has CompareTo set.
			if (BillingData != null && BillingData.ResolutionObject != null && BillingData.ResolutionObject.CompareTo)
			{
				var comparedLocalTimestamps = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Date);
				column = new GridColumn();
				column.MinWidth = 100;
				column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.ComparedQuantity);
				column.Header = TranslationManager.Instance.TranslateOrSetDefault("Energy_CompareQuantity_Title", "Compared Quantity");
				column.AllowMoving = DefaultBoolean.False;
				column.AllowGrouping = DefaultBoolean.False;
				column.AllowSorting = DefaultBoolean.False;
				column.AllowedTotalSummaries = DevExpress.Xpf.Grid.AllowedTotalSummaries.Sum;
				billingQuantityEditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
				billingQuantityEditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Default;
				billingQuantityEditSettings.DisplayFormat = _numericFormat;
				column.EditSettings = billingQuantityEditSettings;
				billingQuantityEditSettings.ShowTooltipForTrimmedText = true;
				_grid.Columns.Add(column);
			}

			column = new GridColumn();
			column.MinWidth = 40;
			column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.ChargeUnits);
			column.Header = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_GeneralTab_Units", "Units");
			column.AllowMoving = DefaultBoolean.False;
			column.AllowGrouping = DefaultBoolean.False;
			column.AllowSorting = DefaultBoolean.False;
			billingQuantityEditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
			billingQuantityEditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Default;
			billingQuantityEditSettings.ShowTooltipForTrimmedText = true;
			column.EditSettings = billingQuantityEditSettings;
			_grid.Columns.Add(column);

			// The cost cells use the numeric format followed by the first row's currency.
			column = new GridColumn();
			column.MinWidth = 150;
			column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.Total);
			column.Header = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_Cost", "Cost");
			column.AllowMoving = DefaultBoolean.False;
			column.AllowGrouping = DefaultBoolean.False;
			column.AllowSorting = DefaultBoolean.False;
			column.EditSettings = billingQuantityEditSettings;
			billingQuantityEditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
			billingQuantityEditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Default;
			billingQuantityEditSettings.ShowTooltipForTrimmedText = true;
			billingQuantityEditSettings.DisplayFormat = _numericFormat + simpleRow.Currency;
			column.EditSettings = billingQuantityEditSettings;
			_grid.Columns.Add(column);

			if (BillingData != null && BillingData.ResolutionObject != null && BillingData.ResolutionObject.CompareTo)
			{
				var comparedLocalTimestamps = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Date);
				column = new GridColumn();
				column.MinWidth = 150;
				column.FieldName = EnergyChartUtils.GetPropertyName(() => simpleRow.ComparedTotal);
				column.Header = TranslationManager.Instance.TranslateOrSetDefault("Energy_CompareCost_Title", "Compared Cost");
				column.AllowMoving = DefaultBoolean.False;
				column.AllowGrouping = DefaultBoolean.False;
				column.AllowSorting = DefaultBoolean.False;
				column.AllowedTotalSummaries = DevExpress.Xpf.Grid.AllowedTotalSummaries.Sum;
				billingQuantityEditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
				billingQuantityEditSettings.HorizontalContentAlignment = DevExpress.Xpf.Editors.Settings.EditSettingsHorizontalAlignment.Default;
				billingQuantityEditSettings.ShowTooltipForTrimmedText = true;
				billingQuantityEditSettings.DisplayFormat = _numericFormat + simpleRow.Currency;
				column.EditSettings = billingQuantityEditSettings;
				_grid.Columns.Add(column);
			}
		}

		/// <summary>
		/// A new read-only TableView is built on each rebuild, with row navigation and no
		/// selection. The search panel opens only by hotkey, and best fit measures visible rows
		/// only. Group footers and the total summary row are shown, with group sums aligned under
		/// their columns. If the style key is absent from _resources, the header style becomes
		/// null.
		/// </summary>
		private void CreateTableView()
		{
			TableView view = new TableView();
			view.AllowBestFit = true;
			view.BestFitMode = DevExpress.Xpf.Core.BestFitMode.VisibleRows;
			view.ShowSearchPanelFindButton = false;
			view.ShowSearchPanelMode = ShowSearchPanelMode.HotKey;
			view.AllowEditing = false;
			view.ColumnHeaderContentStyle = _resources["tableHeaderContentStyle"] as Style;
			view.NavigationStyle = DevExpress.Xpf.Grid.GridViewNavigationStyle.Row;
			view.RowDetailsVisibilityMode = DevExpress.Xpf.Grid.RowDetailsVisibilityMode.Visible;
			view.ShowTotalSummary = true;
			view.ShowGroupPanel = false;
			view.ShowGroupPanelsForUngroupedDetails = false;
			view.ShowGroupFooters = true;
			view.GroupSummaryDisplayMode = DevExpress.Xpf.Grid.GroupSummaryDisplayMode.AlignByColumns;
			_grid.View = view;
			this._grid.SelectionMode = MultiSelectMode.None;
		}

		/// <summary>
		/// If _dataSource is still unset, the grid's Tag is used as its source. The rebuild is sent
		/// through the dispatcher because the event may come from another thread, and any error
		/// from it is logged instead of being thrown.
		/// </summary>
		private void DataSourceChanged(object sender, EventArgs e)
		{
			if (_dataSource == null)
			{
				_dataSource = this.AssociatedObject.Tag as CustomWidgetBaseViewModel;
			}
			this.Dispatcher.Invoke(() =>
			{
				try
				{
					InitBehaivior();
				}
				catch (Exception exc)
				{
					UILoggerUtils.LogException(exc);
				}
			});
		}

		/// <summary>
		/// Needs _chartViewModel to be set; the result is the translated label, " - ", then the
		/// view model's DisplayName.
		/// </summary>
		public string GetWidgetName()
		{
			return TranslationManager.Instance.TranslateOrSetDefault("Common_Export_ReportBilling_STR", "Billing") +" - " + _chartViewModel.DisplayName;
		}
		/// <summary>
		/// Needs BillingData and a non-empty ChartTimeVector; First and Last throw on an empty
		/// sequence.
		/// </summary>
		public PQZDateTime GetWidgetStartTime()
		{
			return this.BillingData.ChartTimeVector.First();
		}
		public PQZDateTime GetWidgetEndTime()
		{
			return this.BillingData.ChartTimeVector.Last();
		}
		/// <summary>
		/// The compare range is the main range moved back by CompareOffset. For example, a start
		/// tick T and an offset O give T − O.
		/// </summary>
		public PQZDateTime GetWidgetCompareStartTime()
		{
			return new PQZDateTime(this.BillingData.ChartTimeVector.First().TicksTelroLor - this.BillingData.CompareOffset.TicksTelroLor);
		}
		public PQZDateTime GetWidgetCompareEndTime()
		{
			return new PQZDateTime(this.BillingData.ChartTimeVector.Last().TicksTelroLor - this.BillingData.CompareOffset.TicksTelroLor);
		}

		/// <summary>
		/// Gives the description of the resolution enum, or an empty string when no resolution data
		/// exists.
		/// </summary>
		public string GetResolution()
		{
			if (BillingData != null && BillingData.ResolutionObject != null)
			{
				return EnumHelper.Description(BillingData.ResolutionObject.Resolution);
			}
			return String.Empty;
		}

		/// <summary>
		/// In compare mode this gives CompareToResolution, while GetCompareResolution gives
		/// SubResolution. Outside compare mode this gives SubResolution.
		/// </summary>
		public string GetSubResolution()
		{
			if (BillingData != null && BillingData.ResolutionObject != null && BillingData.ResolutionObject.CompareTo)
			{
				return EnumHelper.Description(BillingData.ResolutionObject.CompareToResolution);
			}
			else if (BillingData != null && BillingData.ResolutionObject != null)
			{
				return EnumHelper.Description(BillingData.ResolutionObject.SubResolution);
			}
			return String.Empty;
		}

		public ChartDisplayType GetChartType()
		{
			return ChartDisplayType.Billing;
		}

		public string GetCompareResolution()
		{
			if (BillingData != null && BillingData.ResolutionObject != null && BillingData.ResolutionObject.CompareTo)
			{
				return EnumHelper.Description(BillingData.ResolutionObject.SubResolution);
			}
			return String.Empty;
		}

		/// <summary>
		/// Needs BillingData and its ResolutionObject to be set. Outside compare mode it gives a
		/// zero span.
		/// </summary>
		public PQZTimeSpan GetCompareOffset()
		{
			if (BillingData.ResolutionObject.CompareTo)
			{
				return BillingData.CompareOffset;
			}
			return PQZTimeSpan.Zero;
		}

		/// <summary>
		/// Dispatcher.Invoke runs synchronously, and Background priority lets pending layout and
		/// render work at higher priority finish before the grid is captured.
		/// </summary>
		public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
		{
			this.Dispatcher.Invoke(new Action<Stream, int?, int?>(RenderGridToImage), DispatcherPriority.Background, stream, width, height);
		}

		/// <summary>
		/// Temporarily resizes the hosting Grid to the requested size, renders at 300 DPI to PNG,
		/// and restores the old size in finally. A missing or non-positive size falls back to the
		/// workspace export settings. For example, 800 × 600 gives a bitmap of 2500 pixels by 1875
		/// − 46 = 1829 pixels.
		/// </summary>
		protected void RenderGridToImage(Stream stream, int? width = null, int? height = null)
		{
			int GridWidth = width.HasValue && width.Value > 0 ? width.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
			int GridHeight = height.HasValue && height.Value > 0 ? height.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

			double gridWidth = GridWidth;
			double gridHeight = GridHeight;
			System.Windows.Controls.Grid visualhostingGrid = null;
			try
			{
				// Resizing happens only when the direct visual parent is a Grid; otherwise the
				// control renders at its current layout size.
				visualhostingGrid = VisualTreeHelper.GetParent(AssociatedObject) as System.Windows.Controls.Grid;
				if (visualhostingGrid != null)
				{
					// The saved values may be NaN for auto sizing, and NaN is restored as it is.
					gridWidth = visualhostingGrid.Width;
					gridHeight = visualhostingGrid.Height;
					visualhostingGrid.Width = GridWidth;
					visualhostingGrid.Height = GridHeight;
					visualhostingGrid.UpdateLayout();
				}

				// Converts the size from WPF units to pixels at 300 DPI. The height also loses the
				// 46-pixel margin.
				GridWidth = (int)(GridWidth*DEFAULT_DPI_RATIO);
				GridHeight = (int)(GridHeight*DEFAULT_DPI_RATIO) - EXPORT_GRID_HEIGHT_MARGIN;

				// At 300 DPI the visual is scaled by 300/96, so its layout size in units fills the
				// pixel size computed above.
				RenderTargetBitmap rtb = new RenderTargetBitmap(GridWidth, GridHeight, DEFAULT_DPI, DEFAULT_DPI, PixelFormats.Pbgra32);
				rtb.Render(AssociatedObject);

				PngBitmapEncoder png = new PngBitmapEncoder();
				png.Frames.Add(BitmapFrame.Create(rtb));
				// The PNG is written to the caller's stream, and this method does not close it.
				png.Save(stream);

			}
			catch (Exception exc)
			{
				UILoggerUtils.LogException(exc);
			}
			finally
			{
				// Restores the parent's size even after a failed render, so the on-screen layout
				// goes back to what it was.
				if (visualhostingGrid != null)
				{
					visualhostingGrid.Width = gridWidth;
					visualhostingGrid.Height = gridHeight;
					visualhostingGrid.UpdateLayout();
				}
			}
		}
	}
}
