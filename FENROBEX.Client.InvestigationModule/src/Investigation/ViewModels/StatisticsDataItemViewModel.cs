/*
 * Turns the statistics attached to a measurement parameter data source into display strings for
 * one row of a statistics table. InitData picks the period or range statistics block and formats
 * the count, average, minimum, maximum, standard deviation, and low and high percentage values.
 * These are shown either as percentages of the nominal value or in the parameter's units, with
 * power factor and angle values first converted according to the workspace settings. The
 * constructor runs InitData once, and each change of StatisticsChartState runs it again and raises
 * change notifications for every string.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class StatisticsDataItemViewModel : NotificationObject
    {
        #region ========  Fields region  ========

        private bool _isVisible;
        /// <summary>
        /// Selects which statistics block InitData reads; it is changed through
        /// StatisticsChartState.
        /// </summary>
        private StatisticsChartStateEnum _statisticsChartState;
        /// <summary>
        /// Chosen once at construction, so every rebuild formats in the same mode.
        /// </summary>
        private readonly bool _isNormalizedMode;
        /// <summary>
        /// Passed to the legend name builder on each rebuild.
        /// </summary>
        private readonly bool _displayParameterFeeder;

        #endregion


        #region ========  Constructors region  ========

       /// <summary>
       /// The strings stay null when the source holds no statistics, because InitData then returns
       /// before setting any of them.
       /// </summary>
       public StatisticsDataItemViewModel(MeasurementParameterDataSource parameterDataSource, StatisticsChartStateEnum statisticsChartState = StatisticsChartStateEnum.Period, bool isNormalizedMode = false, bool displayParameterFeeder = false, bool isVisible = true)
        {
            ParameterDataSource = parameterDataSource;
            
            _statisticsChartState = statisticsChartState;
            _isVisible = isVisible;
            _isNormalizedMode = isNormalizedMode;
            _displayParameterFeeder = displayParameterFeeder;
            
            InitData(_displayParameterFeeder);
        }

        #endregion


        #region ========  Properties region  ========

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

        public StatisticsChartStateEnum StatisticsChartState
        {
            get
            {
                return _statisticsChartState;
            }
            set
            {
                // Changing the state rebuilds every string from the other statistics block, and
                // each rebuilt value raises a change notification so bound text updates.
                _statisticsChartState = value;

                InitData(_displayParameterFeeder);

                RaisePropertyChanged("StatisticsChartState");
                RaisePropertyChanged("ParameterName", "StatisticType", "Count", "AvgValue", "MinValue", "MaxValue",
                    "StdDeviation", "PercentageLowValue", "PercentageHighValue", "CountFlagged");
            }
        }

        /// <summary>
        /// Plain flag for binding; it does not affect the formatted strings.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;

                RaisePropertyChanged("IsVisible");
            }
        }

        public MeasurementParameterDataSource ParameterDataSource { get; private set; }

        #endregion


        #region ========  Methods region  ========

        /// <summary>
        /// Rebuilds the strings in place. When the source data is not StatisticsData nothing
        /// changes. When the chosen block is missing, only StatisticType is updated and the other
        /// strings keep their earlier values.
        /// </summary>
        private void InitData(bool displayParameterFeeder)
        {
            // Only StatisticsData carries the period and range blocks and the nominal value used
            // below.
            StatisticsData statisticsData = ParameterDataSource.Data as StatisticsData;
            if (statisticsData == null)
            {
                return;
            }

            StatisticsMeasurementInfo statisticsMeasurementInfo;
            
            // Period reads the global statistics; any other state reads the range statistics.
            if (_statisticsChartState == StatisticsChartStateEnum.Period)
            {
                StatisticType = EnumHelper.Description(StatisticsChartStateEnum.Period);
                statisticsMeasurementInfo = statisticsData.GlobalStatistics;
            }
            else
            {
                StatisticType = EnumHelper.Description(StatisticsChartStateEnum.Range);
                statisticsMeasurementInfo = statisticsData.RangeStatistics;
            }
           
            if (statisticsMeasurementInfo == null)
            {
                return;
            }

            // Count and CountFlagged are shown as raw integers in either mode.
            Count = statisticsMeasurementInfo.Count.ToString();
            // The legend name uses the feeder flag passed to InitData; the other arguments are
            // fixed.
            ParameterName = ParameterDataSource.GetLegendName(null, displayParameterFeeder, true, true, false);
            
            // Normalized mode divides each value by the nominal and multiplies by 100, then
            // formats it with the percentage format and appends the percent unit text. For
            // example, an average of 231 with a nominal of 230 gives about 100.43. Standard
            // deviation is left empty in this mode.
            if (_isNormalizedMode)
            {
                float avg = statisticsMeasurementInfo.AvgValue / statisticsData.Nominal * 100;
                float min = statisticsMeasurementInfo.MinValue / statisticsData.Nominal * 100;
                float max = statisticsMeasurementInfo.MaxValue / statisticsData.Nominal * 100;
                float percentageLowValue = statisticsMeasurementInfo.PercentageLowValue / statisticsData.Nominal * 100;
                float percentageHighValue = statisticsMeasurementInfo.PercentageHighValue / statisticsData.Nominal * 100;

                string percentageFormat = LocalizationSettings.Instance.NumberFormatSettings.PercentagePercigionFormat;

                AvgValue = string.Format(percentageFormat, avg) + EnumHelper.Description(UnitsEnum.STD_PERCENT);
                MinValue = string.Format(percentageFormat, min) + EnumHelper.Description(UnitsEnum.STD_PERCENT);
                MaxValue = string.Format(percentageFormat, max) + EnumHelper.Description(UnitsEnum.STD_PERCENT);
                PercentageLowValue = string.Format(percentageFormat, percentageLowValue) + EnumHelper.Description(UnitsEnum.STD_PERCENT);
                PercentageHighValue = string.Format(percentageFormat, percentageHighValue) + EnumHelper.Description(UnitsEnum.STD_PERCENT);
                StdDeviation = string.Empty;
            }
            else
            {
                // Values in units use the culture and decimal place count from the localization
                // settings. Each value keeps its own units string because the conversions below
                // may change it value by value.
                var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
                ushort decimalPlacesCount = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

                double avg = statisticsMeasurementInfo.AvgValue;
                string avgUnits = ParameterDataSource.Units;
                double min = statisticsMeasurementInfo.MinValue;
                string minUnits = ParameterDataSource.Units;
                double max = statisticsMeasurementInfo.MaxValue;
                string maxUnits = ParameterDataSource.Units;
                double stdDev = statisticsMeasurementInfo.StdDeviation;
                string stdDevUnits = ParameterDataSource.Units;
                double percentageLowValue = statisticsMeasurementInfo.PercentageLowValue;
                string percentageLowValueUnits = ParameterDataSource.Units;
                double percentageHighValue = statisticsMeasurementInfo.PercentageHighValue;
                string percentageHighValueUnits = ParameterDataSource.Units;

                // Power factor values go through NormalizeToCapIndIfNeeded with the power factor
                // display mode, which takes both the value and its units by reference and may
                // change either.
                if (ParameterDataSource.Units == EnumHelper.Description(UnitsEnum.Cos).ToString())
                {
                    var powerFactorDisplayModeEnum = FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref avgUnits, ref avg, powerFactorDisplayModeEnum);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref minUnits, ref min, powerFactorDisplayModeEnum);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref maxUnits, ref max, powerFactorDisplayModeEnum);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref stdDevUnits, ref stdDev, powerFactorDisplayModeEnum);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref percentageLowValueUnits, ref percentageLowValue, powerFactorDisplayModeEnum);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref percentageHighValueUnits, ref percentageHighValue, powerFactorDisplayModeEnum);
                } 
                else if (ParameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                {
                    var angleMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
                    avg = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(avg, angleMode);
                    min = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(min, angleMode);
                    max = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(max, angleMode);
                    stdDev = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(stdDev, angleMode);
                    percentageLowValue = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(percentageLowValue, angleMode);
                    percentageHighValue = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(percentageHighValue, angleMode);
                    string angeDescription = CommonChartUtils.GetAngleDescription(angleMode);
                    percentageHighValueUnits = angeDescription;
                    percentageLowValueUnits = angeDescription;
                    stdDevUnits = angeDescription;
                    maxUnits = angeDescription;
                    minUnits = angeDescription;
                    avgUnits = angeDescription;
                }

                // Format combines each value with its units using the chosen culture and decimal
                // places.
                AvgValue = avg.Format(avgUnits, cultureInfo, decimalPlacesCount);
                MinValue = min.Format(minUnits, cultureInfo, decimalPlacesCount);
                MaxValue = max.Format(maxUnits, cultureInfo, decimalPlacesCount);
                PercentageLowValue = percentageLowValue.Format(percentageLowValueUnits, cultureInfo, decimalPlacesCount);
                StdDeviation = stdDev.Format(stdDevUnits, cultureInfo, decimalPlacesCount);
                PercentageHighValue = percentageHighValue.Format(percentageHighValueUnits, cultureInfo, decimalPlacesCount);
            }
            // Set after both branches, so it is filled whenever a statistics block was found.
            CountFlagged = statisticsMeasurementInfo.CountFlagged.ToString();
        }

        #endregion
    }
}
