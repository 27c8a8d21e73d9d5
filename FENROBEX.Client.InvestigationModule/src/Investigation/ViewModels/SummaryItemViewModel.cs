/*
 * A read-only row of the summary table. The constructor reads its series' SummaryData once and
 * turns the minimum, maximum and average into culture-formatted strings with unit labels. Exactly
 * one of four paths applies: normalization to percent of nominal, power factor handling by display
 * mode, angle conversion by angle mode, or plain formatting. The properties have private setters
 * and raise no change notifications, so new settings show only in newly built rows. In UI debug
 * mode, the converted numbers are also kept in the Elrelin properties.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Globalization;
using FENROBEX.Client.Investigation;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class SummaryItemViewModel
    {
        protected const float ONE_HUNDRED_PERCENTAGE = 100.0f;
        /// <summary>
        /// Translated once per instance. "Nominal" is used when the translation key yields nothing.
        /// </summary>
        protected readonly string NOMINAL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");

        #region Constructor
        public SummaryItemViewModel(MeasurementParameterDataSource paramDataSource, string compName, bool displayParameterFeeder = false, bool isNormalizationMode = false)
        {
            this.ParameterDataSource = paramDataSource;
            InitData(compName, displayParameterFeeder, isNormalizationMode);
        }
        #endregion
        public MeasurementParameterDataSource ParameterDataSource { get; private set; }

        public string Component { get; private set; }
        public string Parameter { get; private set; }
        public string Min { get; private set; }
        public string Max { get; private set; }
        public string Average { get; private set; }

        public string ElrelinParameter { get; private set; }
        public double ElrelinMin { get; private set; }
        public double ElrelinMax { get; private set; }
        public double ElrelinAvg { get; private set; }
        public string ElrelinCompID { get; private set; }
        public string ElrelinUnits { get; private set; }

        #region Private Methods
        private void InitData(string compName, bool displayParameterFeeder, bool isNormalizationMode)
        {
            SummaryData data = this.ParameterDataSource.Data as SummaryData;

            this.Component = compName;
            // The legend name includes the feeder when displayParameterFeeder is true.
            this.Parameter = ParameterDataSource.GetLegendName(null, displayParameterFeeder);

            string unitsToFormat = ParameterDataSource.Units;
            // Percentage units get the percentage decimal places; all other units get the general
            // number places. The normalization path may change this choice later.
            ushort percision = unitsToFormat == EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.Percentage) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            CultureInfo culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            // When the series data is not SummaryData, Min, Max, Average and the Elrelin
            // properties all stay null or zero.
            if (data != null)
            {
                double min = data.Min;
                string minLbl = unitsToFormat;
                double max = data.Max;
                string maxLbl = unitsToFormat;
                double avg = data.Avg;
                string avgLbl = unitsToFormat;

                // Only the power factor path clears this flag. The angle path leaves it set, so
                // the block below formats the angle values again with the same inputs.
                bool isStandardProcessing = true;

                if (isNormalizationMode)
                {
                    string nomunitsToFormat = unitsToFormat;
                    ushort nomPercision = percision;

                    // The nominal is formatted in the original units and precision, before they
                    // switch to percent below.
                    string nomStr = NumericFormatUtils.Format(data.Nominal, nomunitsToFormat, culture, nomPercision, null, false);

                    this.Parameter += " (" + NOMINAL_CAPTION + ": " + nomStr + ")";
 
                    // This switch must come after the nominal is formatted, or the nominal would
                    // show percentage precision.
                    percision = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;
                    unitsToFormat = EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.Percentage);

                    // Example: minimum 207 with nominal 230 gives 207 / 230 * 100 = 90 percent.
                    // The nominal comes unchecked from SummaryData, so a nominal of zero divides
                    // by zero.
                    min = (data.Min / data.Nominal) * ONE_HUNDRED_PERCENTAGE;
                    minLbl = unitsToFormat;
                    max = (data.Max / data.Nominal) * ONE_HUNDRED_PERCENTAGE;
                    maxLbl = unitsToFormat;
                    avg = (data.Avg / data.Nominal) * ONE_HUNDRED_PERCENTAGE;
                    avgLbl = unitsToFormat;
                }

                else if (unitsToFormat == EnumHelper.Description(UnitsEnum.PowerFactor).ToString())
                {
                    FENROBEX.CommonUI.Enums.PowerFactorDisplayModeEnum mode = Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;

                    if (mode == FENROBEX.CommonUI.Enums.PowerFactorDisplayModeEnum.Normal)
                    {
                        // In normal mode, the minimum and maximum are swapped when they are out of
                        // order, so 0.98 and 0.95 become 0.95 and 0.98. The average is left as it
                        // is.
                        if (min > max)
                        {
                            double tempMax = min;
                            min = max;
                            max = tempMax;
                        }
                    }

                    else if (mode == FENROBEX.CommonUI.Enums.PowerFactorDisplayModeEnum.CapacitorInductor)
                    {
                        // Each value is cast to float before ConvertPFValue, so it loses double
                        // precision.
                        min = CommonChartUtils.ConvertPFValue((float)min);
                        max = CommonChartUtils.ConvertPFValue((float)max);
                        avg = CommonChartUtils.ConvertPFValue((float)avg);
                    }

                    // These calls may change both the label and the value by reference, depending
                    // on the mode.
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref minLbl, ref min, mode);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref maxLbl, ref max, mode);
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref avgLbl, ref avg, mode);

                    // Only a finite, non-NaN value that is not double.MinValue or MaxValue is
                    // shown; anything else becomes an empty string. Math.Round uses
                    // round-half-to-even by default, so 0.125 at two places gives 0.12.
                    if (double.IsNaN(min) == false && double.MinValue != min && double.MaxValue != min && double.IsInfinity(min) == false)
                    {
                        // Adding string.Empty changes nothing, so the text is the rounded value,
                        // one space, then the label.
                        this.Min = Math.Round(min, percision).ToString(culture) + " " + string.Empty + minLbl;
                    }

                    else
                    {
                        this.Min = string.Empty;
                    }

                    if (double.IsNaN(max) == false && double.MinValue != max && double.MaxValue != max && double.IsInfinity(max) == false)
                    {
                        this.Max = Math.Round(max, percision).ToString(culture) + " " + string.Empty + maxLbl;
                    }

                    else
                    {
                        this.Max = string.Empty;
                    }

                    if (double.IsNaN(avg) == false && double.MinValue != avg && double.MaxValue != avg && double.IsInfinity(avg) == false)
                    {
                        this.Average = Math.Round(avg, percision).ToString(culture) + " " + string.Empty + avgLbl;
                    }

                    else
                    {
                        this.Average = string.Empty;
                    }

                    // Clearing the flag keeps the plain formatting below from replacing the
                    // Math.Round strings built above.
                    isStandardProcessing = false;
                }

                else if (unitsToFormat == EnumHelper.Description(UnitsEnum.Angle).ToString())
                {
                    // The label comes from the angle mode. The three values are converted from
                    // radians into that mode.
                    unitsToFormat = CommonChartUtils.GetAngleDescription(Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                    min = CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(min, Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                    minLbl = unitsToFormat;
                    max = CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(max, Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                    maxLbl = unitsToFormat;
                    avg = CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(avg, Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                    avgLbl = unitsToFormat;

                    this.Min = NumericFormatUtils.Format(min, minLbl, culture, percision, null, true);
                    this.Max = NumericFormatUtils.Format(max, maxLbl, culture, percision, null, true);
                    this.Average = NumericFormatUtils.Format(avg, avgLbl, culture, percision, null, true);
                }

                // Reached by the plain and normalization paths, which both format the possibly
                // converted values with their labels.
                if (isStandardProcessing)
                {
                    this.Min = NumericFormatUtils.Format(min, minLbl, culture, percision, null, true);
                    this.Max = NumericFormatUtils.Format(max, maxLbl, culture, percision, null, true);
                    this.Average = NumericFormatUtils.Format(avg, avgLbl, culture, percision, null, true);
                }
                
                // The Elrelin properties are filled only in UI debug mode and hold the values
                // after conversion, not the raw data.
                if(Infrastructers.Data.FENROBEXClientWorkspace.Instance.UIDebug)
                {
                    this.ElrelinParameter = this.ParameterDataSource.Parameter.ToString();
                    this.ElrelinMin = min;
                    this.ElrelinMax = max;
                    this.ElrelinAvg = avg;
                    this.ElrelinCompID = this.ParameterDataSource.ComponentID.ToString();
                    // Unlike ElrelinMin, ElrelinMax and ElrelinAvg, this holds the series'
                    // original units, even when the values were converted to percent or to another
                    // angle mode.
                    this.ElrelinUnits = this.ParameterDataSource.Units;
                
                }
            }
        }
        #endregion
    }
}
