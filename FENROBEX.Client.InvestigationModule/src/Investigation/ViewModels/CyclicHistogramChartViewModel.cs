/*
 * Turns cyclic histogram statistics for one measurement parameter into heatmap points for a chart,
 * together with its legend text, Y axis converter and Tools menu. GetChartData fetches the data,
 * and UpdateData checks it and copies it into the first series data source. CreateWorkspace then
 * builds the axis converter, sums the sample counts of the first row, fills the legend and turns
 * every row into a DoubleHeatmapPoint through GetPoints. Each row holds 1024 buckets of counts,
 * which are mapped to colour values, optionally summed into fewer buckets and overlaid with grid
 * cells. Display mode, Y scaling, grid and legend settings live in ChartDisplaySettings, and the
 * menu commands that change them recalculate the points and rebuild the menu so that labels and
 * points match the new settings.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interactivity;
using System.Windows.Media;
using FENROBEX.Data.Common;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.InvestigationModule.Behaviors;
using System.Windows;

namespace FENROBEX.Client.Investigation.ViewModels
{
  public class CyclicHistogramChartViewModel : ParametersChartViewModel
  {
    #region Class members

    /// <summary>
    /// Turns a ratio into a percentage when SetAxisConverter expresses the Y range against the
    /// nominal peak.
    /// </summary>
    protected const float ONE_HUNDRED_PERCENTAGE = 100.0f;

    /// <summary>
    /// Count threshold, one above NUM_CYCLES_3600. Bucket counts above 3600 fall on the logarithmic
    /// gradient, and SetLegend shows the dynamic scale only when the total cycle count exceeds this
    /// value, labelling the gradient's low end as this value's percentage of the total.
    /// </summary>
    private static readonly int DEFAULT_DYNAMIC_RANGE_MIN = 3601;
    /// <summary>
    /// Colour values written into heatmap cells: 0 for a bucket with no samples and 1 for a grid
    /// cell. They are kept apart from the band values 2 to 5 and the gradient values 6 to 100 that
    /// GetPoints uses for counted buckets.
    /// </summary>
    private static readonly double DEFAULT_ZERO_COLOR_VALUE = 0;
    private static readonly double DEFAULT_GRID_COLOR_VALUE = 1;
    /// <summary>
    /// The loop in AddGrid runs i from 1 to 30, so up to 30 lines are marked above the sine value
    /// and 30 below it.
    /// </summary>
    private static readonly int DEFAULT_NUMBER_OF_GRID_LINES = 31;

    /// <summary>
    /// Upper bounds of the count bands in GetPoints: 1–10, 11–30, 31–180 and 181–3600 samples in a
    /// bucket map to the fixed colour values 2, 3, 4 and 5.
    /// </summary>
    private static readonly uint NUM_CYCLES_1 = 1;
    private static readonly uint NUM_CYCLES_10 = 10;
    private static readonly uint NUM_CYCLES_30 = 30;
    private static readonly uint NUM_CYCLES_180 = 180;
    private static readonly uint NUM_CYCLES_3600 = 3600;

    /// <summary>
    /// The gradient for counts above 3600 spans colour values 6 to 100, a width of 94. Its
    /// logarithmic top is log10(100) = 2, which stands for a 100 % share of all cycles.
    /// </summary>
    private static readonly double DEFAULT_GRADIENT_RANGE_MAX = 100.0;
    private static readonly double DEFAULT_GRADIENT_RANGE_MIN = 6.0;
    private static readonly double DEFAULT_GRADIENT_RANGE = DEFAULT_GRADIENT_RANGE_MAX - DEFAULT_GRADIENT_RANGE_MIN;
    private static readonly double DEFAULT_LOG_RANGE_MAX_VALUE = Math.Log10(DEFAULT_GRADIENT_RANGE_MAX);
    /// <summary>
    /// Number of amplitude buckets per histogram row. GetPoints builds a 1024-element row, and
    /// AggregateData reduces it to 512, 256 or 128 cells by summing neighbours.
    /// </summary>
    private static readonly int DEFAULT_NUMBER_OF_BUCKETS = 1024;

    /// <summary>
    /// SetLegend fills the legend fields on every workspace build, while SetAxisConverter replaces
    /// the axis converter as a whole.
    /// </summary>
    private bool _showDynamicScale;
    private string _legendGradientDynamicRangeMin;
    private string _legendName;
    private CustomAxisValueConverter _axisYValueConverter;

    /// <summary>
    /// Caption representing a nominal value.
    /// </summary>
    protected readonly string NOMINAL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");

    /// <summary>
    /// Extra factor on the normalized Y axis bounds in SetAxisConverter; a MaxRange equal to the
    /// nominal peak becomes 1 × 100 × 2 = 200.
    /// </summary>
    protected float DEFAULT_NORMALIZED_RANGE_MULTIPLIER = 2.0f;

    #endregion

    #region Constructor

    /// <summary>
    /// Registers the heatmap behaviour, builds the Tools menu from the current
    /// ChartDisplaySettings, turns off parameter sorting and check/uncheck, then calls CreateTree.
    /// </summary>
    public CyclicHistogramChartViewModel(IEventAggregator eventAggregator,
      ILoggerFacade logger,
      IInvestigationService investigationService,
      IInvestigationDialogController investigationDialogController,
      ChartDataSourceBase chartDataSource,
      InvestigationViewViewModelBase parentInvestigationViewVM) : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
    {
      AvailableBehaviors = new List<Behavior>()
      {
        new CyclicHistogramChartBehavior()
      };

      InitToolsPanelMenu();
      DisplayMeasurementParameterSortingTypes = false;
      EnableParametersCheckUncheckFeature = false;
      CreateTree();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Requests cyclic histogram data for ParametersChartDataSource, passing the token of the
    /// current query's cancellation source.
    /// </summary>
    protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
    {
      return await _investigationService.GetInvestigationViewChartCyclicHistogramDataAsync(ParametersChartDataSource, _currentQueryCancellationTokenSource.Token);
    }

    /// <summary>
    /// Copies the validated statistic's Data and Info into the CyclicHistogramData already held by
    /// the first series data source instead of replacing that object. When ValidateData returns
    /// null it has already set the status and cleared the data. Any exception inside the try, such
    /// as a data object that is not a CyclicHistogramData, sets status NO_DATA and clears the data.
    /// </summary>
    protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
    {
      // Only the first series is used. This call sits outside the try, so an empty list throws to
      // the caller.
      MeasurementParameterDataSource parametersDataSource = ParametersChartDataSource.GetAllParameterSeriesDataSourceList().First();

      try
      {
        WaveCycleStatisticParameterValue parameterValue = ValidateData(data, parametersDataSource);

        if (parameterValue != null)
        {
          CyclicHistogramData Data = parametersDataSource.Data as CyclicHistogramData;

          Data.Data = parameterValue.Data;
          Data.Info = parameterValue.Info;
        }
      }
      catch
      {
        parametersDataSource.Status = PQZStatus.NO_DATA;
        parametersDataSource.Data.Clear();
      }
    }

    // Create chart object with axis labels and captions
    protected override void CreateWorkspace()
    {
      // Order matters here: the axis converter and legend are set before the points, and SetLegend
      // and GetPoints both need the total count. An exception leaves Items as they were.
      try
      {
        MeasurementParameterDataSource parametersDataSource = ParametersChartDataSource.GetAllParameterSeriesDataSourceList().First();

        CyclicHistogramData paramData = parametersDataSource.Data as CyclicHistogramData;

        if (paramData != null && paramData.Info != null && paramData.Data != null)
        {
          SetAxisConverter(parametersDataSource, paramData);

          // Count all samples from the statistics data
          uint count = 0;
          // The total is taken from the first row only; for example SampleData {3:5, 7:2} gives
          // count 7. GetPoints scales every row by this same total.
          foreach (KeyValuePair<uint, uint> x in paramData.Data.First().SampleData)
          {
            count += x.Value;
          }

          SetLegend(parametersDataSource, paramData, count);

          // Create distribution points one by one
          var points = GetPoints(paramData, count);

          // Items is an auto-property with no notification of its own, so replacing the collection
          // needs this explicit change notification.
          Items = new ObservableCollection<DoubleHeatmapPoint>(points);
          RaisePropertyChanged("Items");
        }
      }
      catch
      {
      }
    }

    // Clear the chart points
    protected override void ClearWorkspace()
    {
      // Does nothing when CreateWorkspace has never produced points.
      if (Items != null)
      {
        Items.Clear();
        RaisePropertyChanged("Items");
      }
    }

    /// <summary>
    /// Sets the legend text directly; the next CreateWorkspace overwrites it through SetLegend.
    /// </summary>
    public void SetLegendName(string name)
    {
      LegendName = name;
    }

    public override void SetChartLegendVisibility(bool isVisible)
    {
      SetLegendBoxVisibility(isVisible);
    }

    public override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
    {
      // The mode is stored first because SetAxisConverter, GetPoints and InitToolsPanelMenu all
      // read it. The menu is rebuilt so the toggle item offers the opposite mode and the grid
      // submenu appears only in regular mode. paramData must not be null here.
      ChartDisplaySettings.DisplayMode = chartDisplayMode;

      MeasurementParameterDataSource parametersDataSource = ParametersChartDataSource.GetAllParameterSeriesDataSourceList().First();
      CyclicHistogramData paramData = parametersDataSource.Data as CyclicHistogramData;
      
      if (paramData.Data != null)
      {
        SetAxisConverter(parametersDataSource, paramData);
      }

      RecalculateChartData();

      InitToolsPanelMenu();
      NotifyParentViewLoadingDataFinished();
    }

    public override void SetChartBackgroundColor(Color newColor)
    {
      // Routes the chart background to GradientRangeZeroColor, which reads and writes
      // ChartDisplaySettings.BackgroundColor.
      GradientRangeZeroColor = newColor;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the points for the chart.
    /// </summary>
    public ObservableCollection<DoubleHeatmapPoint> Items { get; set; }

    /// <summary>
    /// Holds one root Tools item whose children InitToolsPanelMenu rebuilds.
    /// </summary>
    public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

    public CustomAxisValueConverter AxisYValueConverter
    {
      get { return _axisYValueConverter; }
      set
      {
        _axisYValueConverter = value;
        RaisePropertyChanged("AxisYValueConverter");
      }
    }

    public bool ShowDynamicScale
    {
      get { return _showDynamicScale; }
      set
      {
        _showDynamicScale = value;
        RaisePropertyChanged("ShowDynamicScale");
      }
    }

    public string LegendGradientDynamicRangeMin
    {
      get { return _legendGradientDynamicRangeMin; }
      set
      {
        _legendGradientDynamicRangeMin = value;
        RaisePropertyChanged("LegendGradientDynamicRangeMin");
      }
    }

    /// <summary>
    /// Wraps ChartDisplaySettings rather than a field, so a change is stored in the settings object
    /// and raises a notification under this property's name.
    /// </summary>
    public Color GradientRangeZeroColor
    {
      get { return ChartDisplaySettings.BackgroundColor; }
      set
      {
        ChartDisplaySettings.BackgroundColor = value;
        RaisePropertyChanged("GradientRangeZeroColor");
      }
    }

    public Color GridLinesColor
    {
      get { return ChartDisplaySettings.GridLinesColor; }
      set
      {
        ChartDisplaySettings.GridLinesColor = value;
        RaisePropertyChanged("GridLinesColor");
      }
    }

    public string LegendName
    {
      get { return _legendName; }
      set
      {
        _legendName = value;
        RaisePropertyChanged("LegendName");
      }
    }

    public bool IsLegendBoxVisible
    {
      get { return ChartDisplaySettings.IsLegendBoxVisible; }
      set
      {
        ChartDisplaySettings.IsLegendBoxVisible = value;
        RaisePropertyChanged("IsLegendBoxVisible");
      }
    }

    /// <summary>
    /// Backed by IsGridLinesVisible but notified as IsSineGridVisible. In regular mode GetPoints
    /// reads it to decide whether AddGrid overlays the sine-relative grid.
    /// </summary>
    public bool IsSineGridVisible
    {
      get { return ChartDisplaySettings.IsGridLinesVisible; }
      set
      {
        ChartDisplaySettings.IsGridLinesVisible = value;
        RaisePropertyChanged("IsSineGridVisible");
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Sets the status on the data source and returns the wave cycle statistic, or null when there
    /// is no data, the first container or segment is not OK, or the first statistics value is not a
    /// WaveCycleStatisticParameterValue. Only the first container, segment and statistics value are
    /// examined.
    /// </summary>
    private static WaveCycleStatisticParameterValue ValidateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data, MeasurementParameterDataSource paramDataSource)
    {
      // A null result counts as no data available.
      if (data == null)
      {
        paramDataSource.Status = PQZStatus.No_Data_Available;
        paramDataSource.Data.Clear();
        return null;
      }

      // Only the first container is checked, then its first segment; a non-OK status at either
      // level is copied to the data source.
      var dataContainer = data.First();
      if (dataContainer.Status != PQZStatus.OK)
      {
        paramDataSource.Status = dataContainer.Status;
        paramDataSource.Data.Clear();
        return null;
      }

      var dataSegment = dataContainer.Configuration.First();
      if (dataSegment.Status != PQZStatus.OK)
      {
        paramDataSource.Status = dataSegment.Status;
        paramDataSource.Data.Clear();
        return null;
      }

      var paramValues = dataSegment.Configuration as ComponentStatisticsData;
      var statisticsValueObject = paramValues.StatisticsValues.First();
      var statisticsValue = statisticsValueObject as WaveCycleStatisticParameterValue;

      if (statisticsValue == null)
      {
        // A statistics value of another type reports its own status; a null value reports
        // No_Data_Available.
        paramDataSource.Status = statisticsValueObject != null ? statisticsValueObject.Status : PQZStatus.No_Data_Available;
        paramDataSource.Data.Clear();

        return statisticsValue;
      }
      else
      {
        paramDataSource.Status = PQZStatus.OK;
      }

      return statisticsValue;
    }

    private List<DoubleHeatmapPoint> GetPoints(CyclicHistogramData paramData, uint counter)
    {
      // To store the points for the chart
      var points = new List<DoubleHeatmapPoint>();
      // With no rows the chart gets an empty point list.
      if (paramData.Data == null || paramData.Data.Count() == 0)
      {
        //If there is no data then return empty list.
        return points;
      }

      CyclicHistogramData exportData = paramData;

      // Log of the 3601-cycle threshold as a percentage of the total. With counter = 360100 this
      // is log10(1) = 0, and exportdrange = 2 − 0 = 2, the log span from the threshold percentage
      // up to 100 %.
      double drangeMin = Math.Log10(DEFAULT_DYNAMIC_RANGE_MIN / (double)counter * 100);
      double exportdrange = (DEFAULT_LOG_RANGE_MAX_VALUE - drangeMin);
      // The sine vector is computed from the data before normalization. It is used to normalize in
      // Normalized mode and to place grid lines in regular mode.
      double[] SineVector = CommonChartUtils.CalculateClearSineVector(exportData);
      if (ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
      {
        exportData = CommonChartUtils.NormalizeData(SineVector, exportData);
      }

      // Create chart points one by one (one for each data row)
      int index = 0;

      // One heatmap point per row, with the row index as its X position.
      foreach (var row in exportData.Data)
      {
        // Initialize data for a chart point

        var dataRow = new double[DEFAULT_NUMBER_OF_BUCKETS];
        for (int i = 0; i < DEFAULT_NUMBER_OF_BUCKETS; i++)
        {
          uint x;

          double doubleData;

          // SampleData is sparse; a bucket missing from it gets the zero colour value.
          if (!row.SampleData.TryGetValue((uint)i, out x))
          {
            doubleData = DEFAULT_ZERO_COLOR_VALUE;
          }
          else
          {
            if (x >= NUM_CYCLES_1 && x <= NUM_CYCLES_10)
            {
              doubleData = 2;
            }
            else if (x > NUM_CYCLES_10 && x <= NUM_CYCLES_30)
            {
              doubleData = 3;
            }
            else if (x > NUM_CYCLES_30 && x <= NUM_CYCLES_180)
            {
              doubleData = 4;
            }
            else if (x > NUM_CYCLES_180 && x <= NUM_CYCLES_3600)
            {
              doubleData = 5;
            }
            else
            {
              // Log-scaled percentage. With counter = 360100 and x = 36010 the share is 10 %,
              // log10(10) = 1, normalized = (1 − 0) / 2 = 0.5, and the colour value is 6 + 0.5 ×
              // 94 = 53. x = 3601 gives 6, and x = counter gives 100.
              var normalized = (Math.Log10((x / (double)counter) * 100) - drangeMin) / exportdrange;
              doubleData = DEFAULT_GRADIENT_RANGE_MIN + normalized * DEFAULT_GRADIENT_RANGE;
            }
          }

          dataRow[i] = doubleData;
        }

        // Aggregation runs before any grid marking, so grid indices refer to the reduced row
        // length.
        dataRow = AggregateData(dataRow, ChartDisplaySettings.AxisYScalingType);
        if (ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
        {
          // In Normalized mode a single cell, at half the scaling type's integer value plus one,
          // gets the grid colour. This gives one horizontal line across every row; the sine grid
          // is drawn only in regular mode.
          dataRow[((int)ChartDisplaySettings.AxisYScalingType) / 2 + 1] = DEFAULT_GRID_COLOR_VALUE;
        }
        else
        {
          if (IsSineGridVisible)
          {
            dataRow = AddGrid(index, SineVector, dataRow, ChartDisplaySettings.AxisYScalingType, exportData.Info);
          }
        }

        // The post-increment gives each row the next X position.
        var hmPoint = new DoubleHeatmapPoint(index++, dataRow);
        points.Add(hmPoint);
      }

      return points;
    }

    /// <summary>
    /// Sums neighbouring buckets of a 1024-element row: pairs for _512, groups of four for _256 and
    /// groups of eight for _128. _1024 and any other value return the input array itself. For
    /// example, with _256 the buckets 0–3 holding 2, 2, 0 and 5 become ret[0] = 9.
    /// </summary>
    private double[] AggregateData(double[] doubleData, CyclicHistogramAxisYScalingType cyclicHistogramAxisYScalingType)
    {
      double[] ret = null;
      switch (cyclicHistogramAxisYScalingType)
      {
        case CyclicHistogramAxisYScalingType._512:
          ret = new double[512];
          for (int i = 0; i < doubleData.Length; i += 2)
          {
            ret[i / 2] = doubleData[i] + doubleData[i + 1];
          }
          break;
        case CyclicHistogramAxisYScalingType._256:
          ret = new double[256];
          for (int i = 0; i < doubleData.Length; i += 4)
          {
            ret[i / 4] = doubleData[i] + doubleData[i + 1] + doubleData[i + 2] + doubleData[i + 3];
          }
          break;
        case CyclicHistogramAxisYScalingType._128:
          ret = new double[128];
          // Any exception in the eight-way sum is swallowed, and cells not yet written stay at 0.
          try
          {
            for (int i = 0; i < doubleData.Length; i += 8)
            {
              ret[i / 8] = doubleData[i] + doubleData[i + 1] + doubleData[i + 2] + doubleData[i + 3] +
                  doubleData[i + 4] + doubleData[i + 5] + doubleData[i + 6] + doubleData[i + 7];
            }
          }
          catch
          {
          }
          break;
        case CyclicHistogramAxisYScalingType._1024:
        default:
          ret = doubleData;
          break;
      }
      return ret;
    }

    private void SetLegend(MeasurementParameterDataSource paramDataSource, CyclicHistogramData paramData, uint count)
    {
      // Percentages use the percentage decimal places in Normalized mode and the number decimal
      // places otherwise. The cycle count below uses the same precision.
      ushort precision = ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

      // Shown only when the total exceeds 3601. For example, count = 360100 gives 3601 / 360100 ×
      // 100 = 1 %, which labels the gradient's low end.
      if (count > DEFAULT_DYNAMIC_RANGE_MIN)
      {
        double drangeFirstValuePercentage = ((double)DEFAULT_DYNAMIC_RANGE_MIN / (double)count) * 100;
        LegendGradientDynamicRangeMin = NumericFormatUtils.Format(drangeFirstValuePercentage, "%", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), precision);
        ShowDynamicScale = true;
      }
      else
      {
        LegendGradientDynamicRangeMin = string.Empty;
        ShowDynamicScale = false;
      }

      // The legend is the parameter name plus the total cycle count, and in Normalized mode also
      // the nominal value.
      LegendName = CommonChartUtils.CreateParameterLegendName(ChartDataSource, paramDataSource, true, true, true, true) +
        " (" + NumericFormatUtils.Format(count, string.Empty, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), precision) + " cycles)";
      if (ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
      {
        LegendName += " [" + NOMINAL_CAPTION + ":" + paramData.Info.Nominal.ToString() + "]";
      }
    }

    /// <summary>
    /// Builds a new Y axis converter from the range and the scaling type's integer value. In
    /// Normalized mode the range is given as percent of the nominal peak (√2 × Nominal), times 2:
    /// with Nominal = 230 the divider is about 325.27, so MaxRange = 325.27 maps to 1 × 100 × 2 =
    /// 200. Regular mode uses the raw range and the data source's units.
    /// </summary>
    private void SetAxisConverter(MeasurementParameterDataSource paramDataSource, CyclicHistogramData paramData)
    {
      float min, max;
      string units;

      if (ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
      {
        float nominalDivider = (float)Math.Sqrt(2) * paramData.Info.Nominal;
        min = paramData.Info.MinRange / nominalDivider * ONE_HUNDRED_PERCENTAGE * DEFAULT_NORMALIZED_RANGE_MULTIPLIER;
        max = paramData.Info.MaxRange / nominalDivider * ONE_HUNDRED_PERCENTAGE * DEFAULT_NORMALIZED_RANGE_MULTIPLIER;
        units = UnitsEnum.STD_PERCENT.Description();
      }
      else
      {
        min = paramData.Info.MinRange;
        max = paramData.Info.MaxRange;
        units = paramDataSource.Units;
      }

      this.AxisYValueConverter = new CustomAxisValueConverter(min, max, (int)ChartDisplaySettings.AxisYScalingType, units);
    }
    #endregion

    #region Menu
    /// <summary>
    /// Creates the root Tools item on the first call; later calls clear and refill its children so
    /// labels and commands match the current settings. The legend and display mode commands capture
    /// values computed at build time, so each toggle must rebuild this menu.
    /// </summary>
    private void InitToolsPanelMenu()
    {
      BaseMenuItemViewModel toolsMenuItem;
      if (ToolsPanelMenuItems == null)
      {
        ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();
        toolsMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null);
        ToolsPanelMenuItems.Add(toolsMenuItem);
      }
      else
      {
        toolsMenuItem = ToolsPanelMenuItems.First();
        toolsMenuItem.Children.Clear();
      }

      string legendText = string.Empty;
      bool displayLegendBox;
      if (IsLegendBoxVisible)
      {
        legendText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
        displayLegendBox = false;
      }
      else
      {
        legendText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowLegendMenuItemTitle", "Show legend box");
        displayLegendBox = true;
      }
      var legendMenuItem = new BaseMenuItemViewModel(legendText, new DelegateCommand(() => { SetLegendBoxVisibility(displayLegendBox); }));
      toolsMenuItem.Children.Add(legendMenuItem);

      var resetZoomMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_CyclicHistogram_ResetZoomMenuItemTitle", "Reset zoom to 100%"), new DelegateCommand(this.ResetZoom));
      toolsMenuItem.Children.Add(resetZoomMenuItem);

      var exportMenuItem = this.CreateExportMenuItem();
      toolsMenuItem.Children.Add(exportMenuItem);

      var changeBackgroundColorMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeBackgroundColorMenuItemTitle", "Change background color"), new DelegateCommand(this.ChangeBackgroundColor));
      toolsMenuItem.Children.Add(changeBackgroundColorMenuItem);

      var editChartTitleMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_EditChartTitleMenuItemTitle", "Edit chart title"), new DelegateCommand(this.EditChartTitle));
      toolsMenuItem.Children.Add(editChartTitleMenuItem);

      var editAccisYScaleMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_CyclicHistogram_EditAxisYScaleMenuItemTitle", "Edit axis Y scale"), new DelegateCommand(this.EditAxisYScale));
      toolsMenuItem.Children.Add(editAccisYScaleMenuItem);

      // The grid submenu is offered only in regular mode, matching GetPoints, which draws the sine
      // grid only there.
      if (ChartDisplaySettings.DisplayMode != ChartDisplayMode.Normalized)
      {
        var gridMenuItem = this.CreateGridMenuItem();
        toolsMenuItem.Children.Add(gridMenuItem);
      }

      string newDisplayModeString = string.Empty;
      ChartDisplayMode newDisplayMode = ChartDisplayMode.Regular;
      if (ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
      {
        newDisplayModeString = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_RegularDisplayMode", "Regular display mode");
        newDisplayMode = ChartDisplayMode.Regular;
      }
      else
      {
        newDisplayModeString = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_NormalizedDisplayMode", "Normalized display mode");
        newDisplayMode = ChartDisplayMode.Normalized;
      }
      var displayModeItem = new BaseMenuItemViewModel(newDisplayModeString, new DelegateCommand(() => { SetChartDisplayMode(newDisplayMode); }));
      toolsMenuItem.Children.Add(displayModeItem);
    }

    /// <summary>
    /// Each export entry raises the chart options event with one flag set.
    /// </summary>
    private BaseMenuItemViewModel CreateExportMenuItem()
    {
      var exportMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_Export", "Export"), null);

      var copyChartToClipboardCommand = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_CopyChartToClipboard", "Copy chart to clipboard"), new DelegateCommand(this.CopyChartToClipboard));
      exportMenuItem.Children.Add(copyChartToClipboardCommand);
      var exportChartToImageCommand = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToImage", "Export chart to image"), new DelegateCommand(this.ExportChartToImage));
      exportMenuItem.Children.Add(exportChartToImageCommand);
      var exportChartToExcelCommand = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel"), new DelegateCommand(this.ExportChartToMSExcel));
      exportMenuItem.Children.Add(exportChartToExcelCommand);

      return exportMenuItem;
    }

    private BaseMenuItemViewModel CreateGridMenuItem()
    {
      string itemText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_CyclicHistogram_ToolsPanel_GridMenuItemTitle", "Grid");
      var gridMenuItem = new BaseMenuItemViewModel(itemText, null);

      // The label shows the current state, so the menu must be rebuilt after a toggle;
      // ShowHideGridLines does this.
      if (IsSineGridVisible)
      {
        itemText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_CyclicHistogram_ToolsPanel_HideGridLinesMenuItemTitle", "Hide grid lines");
      }
      else
      {
        itemText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_CyclicHistogram_ToolsPanel_ShowGridLinesMenuItemTitle", "Show grid lines");
      }
      var showHideGridLineMenuItem = new BaseMenuItemViewModel(itemText, new DelegateCommand(this.ShowHideGridLines));
      gridMenuItem.Children.Add(showHideGridLineMenuItem);

      itemText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_CyclicHistogram_ToolsPanel_ChangeGridLinesColorMenuItemTitle", "Change grid lines color");
      var changeGridLinesColorMenuItem = new BaseMenuItemViewModel(itemText, new DelegateCommand(this.ChangeGridLinesColor));
      gridMenuItem.Children.Add(changeGridLinesColorMenuItem);

      itemText = TranslationManager.Instance.TranslateOrSetDefault("Investigation_CyclicHistogram_ToolsPanel_ChangeGridLinesSpacingMenuItemTitle", "Change grid lines spacing");
      var changeGridLinesSpacingMenuItem = new BaseMenuItemViewModel(itemText, new DelegateCommand(this.ChangeGridLinesSpacing));
      gridMenuItem.Children.Add(changeGridLinesSpacingMenuItem);

      return gridMenuItem;
    }

    /// <summary>
    /// Zoom and export actions raise the chart options event with one flag set on a fresh arguments
    /// object.
    /// </summary>
    private void ResetZoom()
    {
      ChartOptionsEventArgs args = new ChartOptionsEventArgs();
      args.ResetZoom = true;
      this.RaiseChartOptionsUpdatedEvent(args);
    }

    private void CopyChartToClipboard()
    {
      ChartOptionsEventArgs args = new ChartOptionsEventArgs();
      args.CopyChartToClipboard = true;
      this.RaiseChartOptionsUpdatedEvent(args);
    }

    private void ExportChartToImage()
    {
      ChartOptionsEventArgs args = new ChartOptionsEventArgs();
      args.ExportChartToImage = true;
      this.RaiseChartOptionsUpdatedEvent(args);
    }

    private void ExportChartToMSExcel()
    {
      ChartOptionsEventArgs args = new ChartOptionsEventArgs();
      args.ExportChartToMSExcel = true;
      this.RaiseChartOptionsUpdatedEvent(args);
    }

    /// <summary>
    /// Rebuilds the menu so the legend item switches between show and hide.
    /// </summary>
    protected void SetLegendBoxVisibility(bool isLegendBoxVisible)
    {
      IsLegendBoxVisible = isLegendBoxVisible;
      this.InitToolsPanelMenu();
    }

    private void ChangeBackgroundColor()
    {
      // A null result leaves the colour unchanged.
      Color? result = InvestigationDialogController.GetColorCommand(GradientRangeZeroColor);
      if (result != null)
      {
        GradientRangeZeroColor = (Color)result;
      }
    }

    private void EditChartTitle()
    {
      string result = InvestigationDialogController.RenameCommand(DisplayName);

      // Blank names are rejected, and the assignment is skipped when the name is unchanged.
      if (!string.IsNullOrWhiteSpace(result) && !DisplayName.Equals(result))
      {
        DisplayName = result;
      }
    }

    private void EditAxisYScale()
    {
      try
      {
        // When the scaling changes, the axis converter is rebuilt before the points because both
        // depend on the bucket count. Exceptions are swallowed.
        CyclicHistogramAxisYScalingType? result = InvestigationDialogController.GetYScaleTypeCommand(ChartDisplaySettings.AxisYScalingType);
        if (result != null && result != ChartDisplaySettings.AxisYScalingType)
        {
          this.ChartDisplaySettings.AxisYScalingType = (CyclicHistogramAxisYScalingType)result;
          MeasurementParameterDataSource parametersDataSource = ParametersChartDataSource.GetAllParameterSeriesDataSourceList().First();
          CyclicHistogramData paramData = parametersDataSource.Data as CyclicHistogramData;
          if (paramData.Data != null)
          {
            SetAxisConverter(parametersDataSource, paramData);
          }
          this.RecalculateChartData();
        }
      }
      catch
      {
      }
    }

    private void ShowHideGridLines()
    {
      try
      {
        // The points are recalculated because grid lines are written into the cell values, not
        // drawn separately.
        this.IsSineGridVisible = !this.IsSineGridVisible;
        this.RecalculateChartData();
        this.InitToolsPanelMenu();
      }
      catch
      {
      }
    }

    private void ChangeGridLinesColor()
    {
      Color? result = InvestigationDialogController.GetColorCommand(GridLinesColor);
      if (result != null)
      {
        GridLinesColor = (Color)result;
      }
    }

    private void ChangeGridLinesSpacing()
    {
      try
      {
        // A spacing change also needs the points recalculated, since AddGrid reads
        // GridLinesSpacing while building rows.
        CyclicHistogramGridLinesSpacingEnum? result = InvestigationDialogController.ChangeGridLinesSpacingCommand(this.ChartDisplaySettings.GridLinesSpacing);
        if (result != null && result != this.ChartDisplaySettings.GridLinesSpacing)
        {
          this.ChartDisplaySettings.GridLinesSpacing = (CyclicHistogramGridLinesSpacingEnum)result;
          this.RecalculateChartData();
        }
      }
      catch
      {
      }
    }
    #endregion

    #region Chart grid

    /// <summary>
    /// Marks grid cells around the sine value for this row. samples is the scaling type's integer
    /// value minus 2, and sampleWidth is the amplitude span per cell. Each step i places a cell i ×
    /// spacing × √2 × Nominal above and below sinVector[sampleIndex], where spacing is
    /// GridLinesSpacing's integer value divided by 100. Indices past samples are skipped. For
    /// example, with range −400 to 400 and samples = 800, sampleWidth = 1, so a line at −390 lands
    /// in cell 10.
    /// </summary>
    private double[] AddGrid(int sampleIndex, double[] sinVector, double[] doubleData, CyclicHistogramAxisYScalingType cyclicHistogramAxisYScalingType, WaveCycleStatisticMeasurmentInfo info)
    {
      int samples = ((int)cyclicHistogramAxisYScalingType) - 2;

      double sampleWidth = (double)(info.MaxRange - info.MinRange) / ((double)samples);
      double inverseDivider = Math.Sqrt(2) * info.Nominal;
      double gridLinesSpacing = ((int)(this.ChartDisplaySettings.GridLinesSpacing) / 100.0);

      for (int i = 1; i < DEFAULT_NUMBER_OF_GRID_LINES; i++)
      {
        uint yIndex = (uint)Math.Ceiling(((sinVector[sampleIndex] + gridLinesSpacing * i * inverseDivider) - info.MinRange) / sampleWidth);
        if (yIndex <= samples)
        {
          doubleData[yIndex] = DEFAULT_GRID_COLOR_VALUE;
        }
        yIndex = (uint)Math.Ceiling(((sinVector[sampleIndex] - gridLinesSpacing * i * inverseDivider) - info.MinRange) / sampleWidth);
        if (yIndex <= samples)
        {
          doubleData[yIndex] = DEFAULT_GRID_COLOR_VALUE;
        }
      }
      return doubleData;
    }
    
    /// <summary>
    /// Rebuilds Items from the current data and settings, using the same first-row count as
    /// CreateWorkspace, but leaves the legend and axis converter as they are. Callers that change
    /// the axis must call SetAxisConverter first.
    /// </summary>
    private void RecalculateChartData()
    {
      CyclicHistogramData paramData = ParametersChartDataSource.GetAllParameterSeriesDataSourceList().First().Data as CyclicHistogramData;
      if (paramData.Data != null)
      {
        uint count = 0;
        foreach (KeyValuePair<uint, uint> x in paramData.Data.First().SampleData)
        {
          count += x.Value;
        }
        var points = GetPoints(paramData, count);
        Items = new ObservableCollection<DoubleHeatmapPoint>(points);
        RaisePropertyChanged("Items");
      }
    }
    
    #endregion
  }
}
