/*
 * Turns one parameter's StatisticsData into display strings for count, average, minimum, maximum,
 * standard deviation, low and high percentile values and flagged count. InitData selects global or
 * range statistics by mode and fills every text. In normalized mode the values are shown as a
 * percentage of Nominal; otherwise they are formatted in the parameter's units, adjusted for the
 * cap/ind power-factor mode or the angle mode. InitData runs in the constructor and again whenever
 * StatisticsChartState changes; IsVisible only raises a notification.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    public class StatisticsDataItemViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {

        /// <summary>
        /// The fields are assigned before InitData because InitData reads the mode and normalized
        /// flag.
        /// </summary>
        public StatisticsDataItemViewModel(MeasurementParameterDataSource parameterDataSource
            , StatisticsModeEnum statisticsChartState = StatisticsModeEnum.Global, bool isNormalizedMode = false, bool isVisible = true)
        {
            ParameterDataSource = parameterDataSource;
            _statisticsChartState = statisticsChartState;
            _isVisible = isVisible;
            _isNormalizedMode = isNormalizedMode;

            InitData();
        }



        /// <summary>
        /// These texts are set only by InitData and stay null if it returns early on the first run.
        /// </summary>
        public string ParameterName { get; private set; }

        public string StatisticType { get; private set; }

        public string Count { get; private set; }

        public string AvgValue { get; private set; }

        public string MinValue { get; private set; }

        public string MaxValue { get; private set; }

        public string StdDeviation { get; private set; }

        public string PercentageLowValue { get; private set; }

        public string PercentageHighValue { get; private set; }

        public string CountFlagged { get; private set; }

        private bool _isVisible;
        private StatisticsModeEnum _statisticsChartState;

        /// <summary>
        /// Changing the mode recomputes all texts and raises change notification for them and for
        /// StatisticsChartState, so bindings to the other properties are refreshed.
        /// </summary>
        public StatisticsModeEnum StatisticsChartState
        {
            get { return _statisticsChartState; }
            set
            {
                // The field must change before InitData runs, because InitData reads it to pick
                // the statistics set.
                _statisticsChartState = value;
                InitData();
                this.RaisePropertyChanged("ParameterName", "StatisticType", "Count", "AvgValue", "MinValue", "MaxValue",
                    "StdDeviation", "PercentageLowValue", "PercentageHighValue", "CountFlagged");
                this.RaisePropertyChanged("StatisticsChartState");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                this.RaisePropertyChanged("IsVisible");
            }
        }

        public MeasurementParameterDataSource ParameterDataSource { get; private set; }

        private bool _isNormalizedMode;

        /// <summary>
        /// If Data is not StatisticsData, nothing changes. If the chosen statistics are null, only
        /// StatisticType is updated and the other texts keep their previous values.
        /// </summary>
        private void InitData()
        {
            var parameterData = ParameterDataSource.Data as StatisticsData;
            if (parameterData == null)
                return;

            StatisticsMeasurementInfo statistics;

            // Any mode other than Global selects the range statistics.
            if (_statisticsChartState == StatisticsModeEnum.Global)
            {
                StatisticType = StatisticsChartStateEnum.Global.Description();
                statistics = parameterData.GlobalStatistics;
            }
            else
            {
                StatisticType = StatisticsChartStateEnum.Range.Description();
                statistics = parameterData.RangeStatistics;
            }

            if (statistics == null)
                return;

            Count = statistics.Count.ToString();

            ParameterName = ParameterDataSource.Parameter.GetParameterBaseDescTranslatedName();

            if (_isNormalizedMode)
            {
                // Each value is divided by Nominal and multiplied by 100; for example, an average
                // of 230 against a nominal of 230 becomes 100. StdDeviation is left empty in this
                // mode.
                var avg = statistics.AvgValue / parameterData.Nominal * 100;
                var min = statistics.MinValue / parameterData.Nominal * 100;
                var max = statistics.MaxValue / parameterData.Nominal * 100;
                var percentageLow = statistics.PercentageLowValue / parameterData.Nominal * 100;
                var percentageHigh = statistics.PercentageHighValue / parameterData.Nominal * 100;
                var formatString = LocalizationSettings.Instance.NumberFormatSettings.PercentagePercigionFormat;
                AvgValue = string.Format(formatString, avg) + UnitsEnum.STD_PERCENT.Description();
                MinValue = string.Format(formatString, min) + UnitsEnum.STD_PERCENT.Description();
                MaxValue = string.Format(formatString, max) + UnitsEnum.STD_PERCENT.Description();
                PercentageLowValue = string.Format(formatString, percentageLow) + UnitsEnum.STD_PERCENT.Description();
                PercentageHighValue = string.Format(formatString, percentageHigh) + UnitsEnum.STD_PERCENT.Description();
                StdDeviation = string.Empty;
            }
            else
            {
                // Each value keeps its own units variable because NormalizeToCapIndIfNeeded can
                // change the value and its unit together, one pair at a time.
                var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
                var decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

                double avg = statistics.AvgValue;
                var avgUnits = ParameterDataSource.Units;
                double min = statistics.MinValue;
                var minUnits = ParameterDataSource.Units;
                double max = statistics.MaxValue;
                var maxUnits = ParameterDataSource.Units;
                double stdev = statistics.StdDeviation;
                var stdevUnits = ParameterDataSource.Units;
                double percentageLow = statistics.PercentageLowValue;
                var percentageLowUnits = ParameterDataSource.Units;
                double percentageHigh = statistics.PercentageHighValue;
                var percentageHighUnits = ParameterDataSource.Units;

                // Power-factor parameters are recognised by comparing Units with the STD_CAP_IND
                // description text. Each value and unit pair is passed by ref and may be rewritten
                // according to the workspace's PowerFactorDisplayMode.
                if (ParameterDataSource.Units == UnitsEnum.STD_CAP_IND.Description().ToString())
                {
                    var powerFactorDisplayMode = FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                    CommonChartUtils.NormalizeToCapIndIfNeeded(
                        ref avgUnits, ref avg, powerFactorDisplayMode);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(
                       ref minUnits, ref min, powerFactorDisplayMode);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(
                      ref maxUnits, ref max, powerFactorDisplayMode);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(
                      ref stdevUnits, ref stdev, powerFactorDisplayMode);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(
                      ref percentageLowUnits, ref percentageLow, powerFactorDisplayMode);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(
                      ref percentageHighUnits, ref percentageHigh, powerFactorDisplayMode);
                }
                else if (ParameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    // Angles are converted from radians according to the workspace AngleMode and
                    // pass through a float cast, which rounds them to single precision. Every unit
                    // is replaced by the matching angle description.
                    var angleMode = FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
                    avg = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(statistics.AvgValue, angleMode);
                    min = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(statistics.MinValue, angleMode);
                    max = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(statistics.MaxValue, angleMode);
                    stdev = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(statistics.StdDeviation, angleMode);
                    percentageLow = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(statistics.PercentageLowValue, angleMode);
                    percentageHigh = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(statistics.PercentageHighValue, angleMode);
                    var curentUnits = CommonChartUtils.GetAngleDescription(angleMode);
                    percentageHighUnits = curentUnits;
                    percentageLowUnits = curentUnits;
                    stdevUnits = curentUnits;
                    maxUnits = curentUnits;
                    minUnits = curentUnits;
                    avgUnits = curentUnits;
                }

                // All six values use the same culture and decimal places from
                // NumberFormatSettings.
                AvgValue = NumericFormatUtils.Format(avg, avgUnits, cultureInfo, decimalPlaces);
                MinValue = NumericFormatUtils.Format(min, minUnits, cultureInfo, decimalPlaces);
                MaxValue = NumericFormatUtils.Format(max, maxUnits, cultureInfo, decimalPlaces);
                PercentageLowValue = NumericFormatUtils.Format(percentageLow, percentageLowUnits, cultureInfo, decimalPlaces);
                StdDeviation = NumericFormatUtils.Format(stdev, stdevUnits, cultureInfo, decimalPlaces);
                PercentageHighValue = NumericFormatUtils.Format(percentageHigh, percentageHighUnits, cultureInfo, decimalPlaces);
            }
            // The flagged count is set in both modes.
            CountFlagged = statistics.CountFlagged.ToString();
        }
    }
}
