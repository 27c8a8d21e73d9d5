/*
 * Builds a weekly heat map of energy use or cost. The grid has 24 hour rows by 7 day columns, plus
 * a last row of day names. LoadData fetches series through the energy proxy and caches them per
 * aggregation. It then sums each sample into the hour/day cell that its local timestamp falls in,
 * and finds the minimum and maximum of the filled cells. Each cell then gets its value, a tooltip
 * and a 0–1 density. Setting SelectedAggregation reloads on a background task. A queried reload
 * first re-checks which options are enabled and clears both caches, and a lock keeps loads from
 * overlapping.
 */
using DevExpress.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.View;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    /// <summary>
    /// View model behind the table: Rows is the bound grid, and AggregateOptions with
    /// SelectedAggregation choose which series fills it.
    /// </summary>
    public class ConsumptionByTimeOfDayViewModel : FENROBEX.Client.Infrastructers.ViewModels.VisualStateViewModel
    {
        private FENROBEX.Client.EnergyModule.Data.IEnergyDataSource _dataSource;
        /// <summary>
        /// The user's current choice. _loadAggregation is a copy taken at the start of each load,
        /// so SetConsumption picks units for the aggregation actually being drawn even if the
        /// selection changes while a load runs.
        /// </summary>
        private ConsumptionTableAggregationViewModel _selectedAggregation;

        /// <summary>
        /// Series caches, one per aggregation, where null means not fetched. A queried load sets
        /// both to null, while a load started by a selection change reuses whatever is cached.
        /// </summary>
        private List<FENROBEX.Data.EnergyModule.SeriesBase> _measurementCacheSeries;
        private List<FENROBEX.Data.EnergyModule.SeriesBase> _costCacheSeries;
        private IEnergyCommunication _energyCommunication;
        /// <summary>
        /// Held for the whole of LoadData, so a load triggered while another runs waits instead of
        /// writing into the shared caches and Rows at the same time.
        /// </summary>
        private readonly object _loadLock = new object();
        private ConsumptionTableAggregationViewModel _loadAggregation;

        /// <summary>
        /// Builds the fixed 25-row layout once: rows 0–23 hold an hour caption and seven density
        /// cells, and row 24 holds the day names. No data is loaded here; only the options are
        /// created and the first one is selected.
        /// </summary>
        public ConsumptionByTimeOfDayViewModel(IEnergyCommunication energyCommunication, IEnergyDataSource ds) : base()
        {
            this._dataSource = ds;
            this._energyCommunication = energyCommunication;
            this.Rows = new System.Collections.ObjectModel.ObservableCollection<ConsumptionRow>();

            // Row index equals hour of day, which SetConsumption relies on when it writes
            // Rows[hours].
            for (int i = 0; i < 24; i++)
            {
                var cr = new ConsumptionRow();
                cr.Day1 = new DensityCellViewModel();
                cr.Day2 = new DensityCellViewModel();
                cr.Day3 = new DensityCellViewModel();
                cr.Day4 = new DensityCellViewModel();
                cr.Day5 = new DensityCellViewModel();
                cr.Day6 = new DensityCellViewModel();
                cr.Day7 = new DensityCellViewModel();
                cr.Caption = new CaptionCellViewModel(EnergyUtils.FormatHour(i));
                this.Rows.Add(cr);
            }
            // Day-name row ordered from the configured week start. Its day slots are
            // CaptionCellViewModel, so the DensityCellViewModel cast in SetDayValue yields null
            // for them, and LoadData only writes rows 0–23 anyway.
            var lastRow = new ConsumptionRow();
            var weekStart = LocalizationSettings.Instance.WeekStartsAt;
            lastRow.Day1 = new CaptionCellViewModel(EnergyUtils.ConvertDayIndexToCaption(0, weekStart));
            lastRow.Day2 = new CaptionCellViewModel(EnergyUtils.ConvertDayIndexToCaption(1, weekStart));
            lastRow.Day3 = new CaptionCellViewModel(EnergyUtils.ConvertDayIndexToCaption(2, weekStart));
            lastRow.Day4 = new CaptionCellViewModel(EnergyUtils.ConvertDayIndexToCaption(3, weekStart));
            lastRow.Day5 = new CaptionCellViewModel(EnergyUtils.ConvertDayIndexToCaption(4, weekStart));
            lastRow.Day6 = new CaptionCellViewModel(EnergyUtils.ConvertDayIndexToCaption(5, weekStart));
            lastRow.Day7 = new CaptionCellViewModel(EnergyUtils.ConvertDayIndexToCaption(6, weekStart));
            lastRow.Caption = new CaptionCellViewModel("");
            this.Rows.Add(lastRow);

            CreateAggregationOptions();
        }

        /// <summary>
        /// Runs a full load under _loadLock. isQueried true means a new query, so option
        /// availability is re-checked and both caches are dropped so that series are fetched again.
        /// Any exception puts the view into the error state with a message and is logged, not
        /// rethrown.
        /// </summary>
        public void LoadData(bool isQueried)
        {
            lock (_loadLock)
            {
            try
            {
                // Loading state and message are set first so the view shows progress while the
                // blocking proxy calls below run.
                VisualState = WizardVisualState.Loading;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");

                System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();

                stopWatch = System.Diagnostics.Stopwatch.StartNew();

                IEnergyProxy energyProxy = _energyCommunication.GetProxy();
                // Indexed [hour, day]. Every cell starts at 0, and a cell that gets no sample
                // keeps 0.
                double[,] weghtsMatrix = new double[24, 7];

                for (int i = 0; i < 24; i++)
                {
                    for (int j = 0; j < 7; j++)
                    {
                        weghtsMatrix[i, j] = 0;
                    }
                }

                ConsumptionRawData dataObjects = this._dataSource.GetData();
                // Seeds for the min/max scan. If no cell is touched they stay at double.MaxValue
                // and double.MinValue, every 0 cell is then below minval, and SetDensityValue
                // returns density 0 for all of them.
                double minval = double.MaxValue;
                double maxval = double.MinValue;

                // The options are refreshed before the snapshot below, so the load uses a
                // selection that was switched away from a now-disabled option.
                if (isQueried)
                {
                    UpgateAggregationOptions();
                    this._measurementCacheSeries = null;
                    this._costCacheSeries = null;
                }

                // Snapshot read by SetConsumption for units, so every cell in this pass uses the
                // same aggregation.
                this._loadAggregation = this._selectedAggregation;
                switch (this._loadAggregation.Aggregation)
                {
                    case ConsumptionTableAggregation.Consumption:

                        // Fetched once per query: Wh-per-hour energy grouped by site and feeders.
                        // .Result blocks this thread until the proxy task finishes. On a non-OK
                        // status the cache stays null, and AggregateValues then throws inside the
                        // try, which ends in the error state.
                        if (this._measurementCacheSeries == null)
                        {
                            var pTask = energyProxy.GetEnergyMeasurementSeries(GroupingType.Site, GroupingType.Feeders, new List<MeasurementParameterBase>() { FENROBEX.Client.EnergyModule.Utils.EnergyUtils.CreateParameterByUnits(ChargeUnitsEnum.WhPerHour, 0, _energyCommunication.GetProxy().GetSyncInterval()) }, true);
                            if (pTask.Result.ResponseStatus == PQZStatus.OK)
                            {
                                this._measurementCacheSeries = pTask.Result.Response;
                            }
                        }

                        AggregateValues(weghtsMatrix, dataObjects, ref minval, ref maxval);

                        break;
                    case ConsumptionTableAggregation.Cost:

                        if (this._costCacheSeries == null)
                        {
                            // Only the first billing map entry is used. Each Wh-per-hour
                            // consumption charge is appended to sparams, and a cost request is
                            // sent after each append carrying all parameters so far. With charges
                            // A then B the calls carry [A], then [A, B]. Each OK response replaces
                            // the cache, so the last OK one remains.
                            var tbmap = energyProxy.GetBillingMap();
                            if (tbmap != null && tbmap.Count > 0)
                            {
                                var item = tbmap.First().Value;
                                var p = item.ChargeCollection.Items.Where(x => x.GetUnits() == ChargeUnitsEnum.WhPerHour && x.ChargeType == ChargeTypeEnum.Consumption);
                                var sparams = new List<SelectedParametersData>();
                                foreach (var pchargeData in p)
                                {
                                    var sparam = new SelectedParametersData()
                                    {
                                        MeasurementParameter = FENROBEX.Client.EnergyModule.Utils.EnergyUtils.CreateParameterByUnits(ChargeUnitsEnum.WhPerHour, 0, _energyCommunication.GetProxy().GetSyncInterval()),
                                        ParameterGroup = EnergyParameterType.EnergyByTOU,
                                        PhaseCharge = new ChargeViewModel(new Tuple<Guid, string>(item.TouConfigurationID, item.ConfigurationCollection.CalendarName), new Tuple<int, string>(pchargeData.ID, pchargeData.Name)),
                                    };
                                    sparams.Add(sparam);
                                    var cTask = energyProxy.GetEnergyCostSeries(GroupingType.Site, GroupingType.Feeders, sparams, true);
                                    if (cTask.Result.ResponseStatus == PQZStatus.OK)
                                    {
                                        this._costCacheSeries = cTask.Result.Response;
                                    }
                                }
                            }
                        }

                        AggregateCosts(weghtsMatrix, dataObjects, ref minval, ref maxval);

                        break;
                }

                // All 168 cells are written on every load, using the min and max of the touched
                // cells only.
                for (int i = 0; i < 24; i++)
                {
                    for (int j = 0; j < 7; j++)
                    {
                        var val = weghtsMatrix[i, j];
                        SetConsumption(val, i, j, minval, maxval);
                    }
                }

                // Clearing state and message hides the loading indicator once all cells are
                // written.
                VisualState = WizardVisualState.None;
                NotificationMessage = string.Empty;

                stopWatch.Stop();
            }
            catch (Exception ex)
            {
                // Cells keep whatever values they had before the failed load; only the state and
                // message change.
                VisualState = WizardVisualState.Error;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_CalculationError_Message", "Calculation error!");
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
            }
        }

        /// <summary>
        /// Filled once by CreateAggregationOptions, with one entry per ConsumptionTableAggregation
        /// value. The enabled flags are later updated in place.
        /// </summary>
        public ObservableCollection<ConsumptionTableAggregationViewModel> AggregateOptions { get; private set; }

        /// <summary>
        /// The setter stores the choice and starts LoadData(false) on a thread-pool task, so cached
        /// series are reused. If a load is running, the new one waits on _loadLock. The setter
        /// raises no property change itself.
        /// </summary>
        public ConsumptionTableAggregationViewModel SelectedAggregation
        {
            get
            {
                return this._selectedAggregation;
            }
            set
            {
                this._selectedAggregation = value;
                Task.Run(() =>
                {
                    LoadData(false);
                }
                );
            }
        }



        /// <summary>
        /// Creates the options only when the collection is empty. Billing-based options whose
        /// selected feeders fail the billing check start disabled. The first option is selected
        /// whether or not it is enabled.
        /// </summary>
        private void CreateAggregationOptions()
        {
            if (AggregateOptions == null)
            {
                AggregateOptions = new System.Collections.ObjectModel.ObservableCollection<ConsumptionTableAggregationViewModel>();
            }
            if (AggregateOptions.Count == 0)
            {
                foreach (var item in EnumHelper.GetAllValuesAndDescriptions<ConsumptionTableAggregation>())
                {
                    ConsumptionTableAggregationViewModel model = new ConsumptionTableAggregationViewModel((ConsumptionTableAggregation)item.Value);
                    if (IsBillingAggragationType((ConsumptionTableAggregation)item.Value))
                    {
                        if (!EnergyUtils.CheckBillingOfSelectedFeedersAreOK(this._dataSource, model))
                        {
                            model.IsEnabled = false;
                        }
                    }
                    AggregateOptions.Add(model);
                }
            }
            this._selectedAggregation = AggregateOptions.First();
        }

        /// <summary>
        /// Runs before each queried load and repeats the billing check for every billing-type
        /// option. If the current selection is disabled, the first enabled option is taken. If none
        /// is enabled, the selection stays as it was. The field is written rather than the
        /// property, so no second load starts, and the notification only refreshes the bound
        /// selection.
        /// </summary>
        private void UpgateAggregationOptions()
        {
            foreach (var item in AggregateOptions)
            {
                if (IsBillingAggragationType(item.Aggregation))
                {
                    EnergyUtils.CheckBillingOfSelectedFeedersAreOK(this._dataSource, item);
                }
            }

            if (!_selectedAggregation.IsEnabled)
            {
                foreach (var item in AggregateOptions)
                {
                    if (item.IsEnabled)
                    {
                        this._selectedAggregation = item;
                        break;
                    }
                }
                RaisePropertyChanged("SelectedAggregation");
            }
        }

        /// <summary>
        /// Only Cost counts as billing-based; Consumption and any other value give false.
        /// </summary>
        private bool IsBillingAggragationType(ConsumptionTableAggregation item)
        {
            switch (item)
            {
                case ConsumptionTableAggregation.Consumption:
                    return false;
                case ConsumptionTableAggregation.Cost:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 25 rows fixed by the constructor: 24 hour rows and the day-name row.
        /// </summary>
        public ObservableCollection<ConsumptionRow> Rows { get; set; }

        /// <summary>
        /// Builds a one-hour record starting at timeStamp, with start and end converted from UTC to
        /// local time. When the feeder has an active consumption parameter, ConsumptionAct takes
        /// its values in that hour. If any exist, ConsumptionBilling gets one entry spanning the
        /// first to last point of the whole consumption time vector, with the feeder's total
        /// consumption. Otherwise only the times are set.
        /// </summary>
        private static CostEnergyObject InitEnergyObject(ConsumptionRawData data, Tuple<ServerCompositeKey, Guid, uint> feeder, int i, PQZDateTime timeStamp)
        {
            PQZTimeSpan duration = PQZTimeSpan.FromHours(1);
            CostEnergyObject result = null;
            var endTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStamp.Add(duration));
            result = new CostEnergyObject();
            result.StartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStamp).DateTime;
            result.EndTime = endTime.DateTime;
            MeasurementParameterAndValues actpars;
            if (data.ConsumptionActiveParameter.TryGetValue(feeder, out actpars))
            {
                result.ConsumptionAct = EnergyUtils.GetValues(timeStamp, timeStamp.Add(duration), actpars, data.ConsumptionTimeVector, true);

                if (result.ConsumptionAct.Count > 0)
                {
                    DateTime startActDateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(data.ConsumptionTimeVector[0]).DateTime;
                    DateTime endActDateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(data.ConsumptionTimeVector[data.ConsumptionTimeVector.Count - 1]).DateTime;
                    result.ConsumptionBilling = new List<Tuple<DateTime, DateTime, double>>() { new Tuple<DateTime, DateTime, double>(startActDateTime, endActDateTime, data.GetTotalPerFeederConsumption(feeder)) };
                }
            }

            return result;
        }

        /// <summary>
        /// Cost samples are summed as read into their local hour/day cell. Each series is cast to
        /// SeriesDateTime, and Values and TimeStamps are read at the same index.
        /// </summary>
        private void AggregateCosts(double[,] weghtsMatrix, ConsumptionRawData dataObjects, ref double minval, ref double maxval)
        {
            bool[,] touched = new bool[24, 7];
            foreach (var series in this._costCacheSeries)
            {
                var s = series as FENROBEX.Data.EnergyModule.SeriesDateTime;
                for (int i = 0; i < s.Values.Count; i++)
                {
                    var v = (double)s.Values[i];

                    int day = -1;
                    int hour = -1;
                    if (TryGetIndex(s.TimeStamps[i], out day, out hour))
                    {
                        weghtsMatrix[hour, day] += v;
                        // Min and max are taken from the final sums after all samples are
                        // added. Cells never touched stay 0 and are not counted in min/max.
                        touched[hour, day] = true;
                    }
                }
            }
            UpdateMinMax(weghtsMatrix, touched, ref minval, ref maxval);
        }

        /// <summary>
        /// Same accumulation over the measurement cache. Every sample of every series adds its
        /// value to the cell for its local hour and day, and the cell is marked touched.
        /// </summary>
        private void AggregateValues(double[,] weghtsMatrix, ConsumptionRawData dataObjects, ref double minval, ref double maxval)
        {
            bool[,] touched = new bool[24, 7];
            foreach (var series in this._measurementCacheSeries)
            {
                var s = series as FENROBEX.Data.EnergyModule.SeriesDateTime;
                for (int i = 0; i < s.Values.Count; i++)
                {
                    var v = (double)s.Values[i];

                    int day = -1;
                    int hour = -1;
                    if (TryGetIndex(s.TimeStamps[i], out day, out hour))
                    {
                        GetValueAccordingAggregation(s.TimeStamps[i], v);
                        weghtsMatrix[hour, day] += v;
                        touched[hour, day] = true;
                    }
                }
            }
            UpdateMinMax(weghtsMatrix, touched, ref minval, ref maxval);
        }

        /// <summary>
        /// Only touched cells compete, so zeros from empty hours do not pull the minimum down.
        /// Example: touched cells summing to 8 and 20, plus untouched 0 cells, give minval 8 and
        /// maxval 20. The untouched cells then get density 0, because 0 &lt; 8.
        /// </summary>
        private static void UpdateMinMax(double[,] weghtsMatrix, bool[,] touched, ref double minval, ref double maxval)
        {
            for (int h = 0; h < 24; h++)
            {
                for (int d = 0; d < 7; d++)
                {
                    if (touched[h, d])
                    {
                        var avg = weghtsMatrix[h, d];
                        maxval = (maxval < avg) ? avg : maxval;
                        minval = (minval > avg) ? avg : minval;
                    }
                }
            }
        }

        /// <summary>
        /// Units come from the first cached series of the aggregation being loaded, and stay empty
        /// if that cache holds no series. The cell at Rows[hours], column days, then gets its
        /// density, raw value and formatted tooltip.
        /// </summary>
        private void SetConsumption(double v, int hours, int days, double minval, double maxval)
        {
            string units = string.Empty;
            switch (this._loadAggregation.Aggregation)
            {
                case ConsumptionTableAggregation.Consumption:
                    units = _measurementCacheSeries.Count > 0 ? _measurementCacheSeries.First().Units : units;
                    break;
                case ConsumptionTableAggregation.Cost:
                    units = _costCacheSeries?.Count > 0 ? _costCacheSeries?.First().Units : units;
                    break;
            }

            var row = Rows[hours];
            var density = SetDensityValue(v, minval, maxval);
            row.SetDayValue(days, density, v, units);
        }

        /// <summary>
        /// Scales v linearly into 0–1 between minval and maxval. Example: min 8, max 20 and v 14
        /// give (14 − 8) / 12 = 0.5. Equal min and max give 0 for every cell, and values below min
        /// are clamped to 0.
        /// </summary>
        private double SetDensityValue(double v, double minval, double maxval)
        {
            double absdiff = Math.Abs(maxval - minval);
            if (absdiff == 0)
            {
                return 0;
            }

            if (v < minval)
            {
                return 0;
            }
            return ((v - minval) / absdiff);
        }

        /// <summary>
        /// Reads the selected aggregation, not the loading snapshot. Consumption values pass
        /// unchanged, and Cost values are divided by 1000, so 2500 becomes 2.5.
        /// </summary>
        private Double GetValueAccordingAggregation(TelroLor.PQZDateTime pQZDateTime, Double bv)
        {
            double v = bv;

            switch (this._selectedAggregation.Aggregation)
            {
                case ConsumptionTableAggregation.Consumption:
                    break;
                case ConsumptionTableAggregation.Cost:
                    v /= 1000;//kWh -> MWh
                    break;
            }
            return v;
        }

        /// <summary>
        /// Returns false only for NaN; infinities and negative values count as valid.
        /// </summary>
        private bool IsValidValue(FENROBEXValue<float> bv)
        {
            if (float.IsNaN(bv.Value))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts the UTC timestamp to local time with the configured offset. The local hour
        /// (0–23) becomes the row and the weekday becomes the column. Every path returns true, so
        /// every sample lands in some cell.
        /// </summary>
        private bool TryGetIndex(PQZDateTime utcPQZDateTime, out int day, out int hour)
        {
            day = 0;
            hour = 0;
            DayOfWeek weekStart = DayOfWeek.Monday;

            // Today takes the current thread culture's first day of week. Only a Monday result
            // changes the column mapping below.
            switch (LocalizationSettings.Instance.WeekStartsAt)
            {
                case WeekStartsAtEnum.Today:
                    weekStart = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    break;
                case WeekStartsAtEnum.Sunday:
                    weekStart = DayOfWeek.Sunday;
                    break;
                case WeekStartsAtEnum.Monday:
                    weekStart = DayOfWeek.Monday;
                    break;
            }

            var pqzDateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(utcPQZDateTime);
            hour = pqzDateTime.Hour;
            // With a Monday week start, Monday is column 0 and Sunday is 6. With any other start,
            // including a culture-derived Saturday, Sunday is 0 and Saturday is 6. Example: a
            // local Sunday gives column 6 under Monday start and 0 otherwise.
            switch (pqzDateTime.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    day = weekStart == DayOfWeek.Monday ? 6 : 0;
                    break;
                case DayOfWeek.Monday:
                    day = weekStart == DayOfWeek.Monday ? 0 : 1;
                    break;
                case DayOfWeek.Tuesday:
                    day = weekStart == DayOfWeek.Monday ? 1 : 2;
                    break;
                case DayOfWeek.Wednesday:
                    day = weekStart == DayOfWeek.Monday ? 2 : 3;
                    break;
                case DayOfWeek.Thursday:
                    day = weekStart == DayOfWeek.Monday ? 3 : 4;
                    break;
                case DayOfWeek.Friday:
                    day = weekStart == DayOfWeek.Monday ? 4 : 5;
                    break;
                case DayOfWeek.Saturday:
                    day = weekStart == DayOfWeek.Monday ? 5 : 6;
                    break;
            }

            return true;
        }
    }

    /// <summary>
    /// Common base that lets a row slot hold either a density cell or a caption cell.
    /// </summary>
    public class ConsumptionCellBaseViewModel : NotificationObject
    {
        public ConsumptionCellBaseViewModel()
            : base()
        {

        }
    }

    /// <summary>
    /// One grid row: seven day slots plus a caption slot. Hour rows hold DensityCellViewModel in
    /// the day slots, and the last row holds captions.
    /// </summary>
    public class ConsumptionRow
    {
        public ConsumptionCellBaseViewModel Day1 { get; set; }
        public ConsumptionCellBaseViewModel Day2 { get; set; }
        public ConsumptionCellBaseViewModel Day3 { get; set; }
        public ConsumptionCellBaseViewModel Day4 { get; set; }
        public ConsumptionCellBaseViewModel Day5 { get; set; }
        public ConsumptionCellBaseViewModel Day6 { get; set; }
        public ConsumptionCellBaseViewModel Day7 { get; set; }
        public ConsumptionCellBaseViewModel Caption { get; set; }

        /// <summary>
        /// Maps index 0–6 to Day1–Day7. An index outside that range, or a slot that is not a
        /// DensityCellViewModel, is ignored. Summary is set before the tooltip because the tooltip
        /// formats sup.Summary with the units, the configured culture and the configured decimal
        /// places.
        /// </summary>
        internal void SetDayValue(int dayOfWeekIndex, double density, double realValue, string units)
        {
            DensityCellViewModel sup = null;
            switch (dayOfWeekIndex)
            {
                case 0:
                    sup = this.Day1 as DensityCellViewModel;
                    break;
                case 1:
                    sup = this.Day2 as DensityCellViewModel;
                    break;
                case 2:
                    sup = this.Day3 as DensityCellViewModel;
                    break;
                case 3:
                    sup = this.Day4 as DensityCellViewModel;
                    break;
                case 4:
                    sup = this.Day5 as DensityCellViewModel;
                    break;
                case 5:
                    sup = this.Day6 as DensityCellViewModel;
                    break;
                case 6:
                    sup = this.Day7 as DensityCellViewModel;
                    break;
            }

            if (sup != null)
            {
                sup.Density = density;
                sup.Summary = realValue;
                sup.SummaryToolTip = NumericFormatUtils.Format(sup.Summary, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
            }
        }
    }

    /// <summary>
    /// Every setter raises change notification on each assignment, even when the value is the same,
    /// so bound cells refresh on each load.
    /// </summary>
    public class DensityCellViewModel : ConsumptionCellBaseViewModel
    {
        private double _density;
        private string _toolTip = string.Empty;
        private double _summary;

        public double Density
        {
            get
            {
                return this._density;
            }
            set
            {
                this._density = value;
                this.RaisePropertyChanged("Density");
            }
        }
        public double Summary
        {
            get
            {
                return _summary;
            }
            set
            {
                this._summary = value;
                RaisePropertyChanged("Summary");
            }
        }
        public string SummaryToolTip
        {
            get
            {
                return _toolTip;
            }
            set
            {
                _toolTip = value;
                RaisePropertyChanged("SummaryToolTip");
            }
        }
    }

    /// <summary>
    /// Holds a parameter's display text, with change notification, and its ParameterType.
    /// </summary>
    public class ConsumptionParameterViewModel : BaseConsumptionWindowViewModel
    {
        private string _value = string.Empty;

        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
                this.RaisePropertyChanged("Value");
            }
        }

        public ParameterType Type { get; set; }
    }
}
