/*
 * Static helpers for charts: they normalize waveform histograms against an ideal sine, decide
 * whether a parameter may be shown normalized, build legend names, filter measurement groups by
 * chart type, pick rounded axis steps, convert power-factor values and their CAP/IND labels,
 * convert and format angles, and validate threshold text. The class holds only constants, so calls
 * can come in any order. Some methods build on others: IsNorminalizationAllowed combines the chart
 * check and the unit check, NormalizeToCapInd calls the Load and Source helpers, CalculateStep
 * calls GetLog10, and the validators call IsStringMissing. NormalizeData reads one sinVector entry
 * per histogram column, and CalculateClearSineVector yields 1024 samples scaled from Info.Nominal.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Utils
{
    public static class CommonChartUtils
    {
        /// <summary>
        /// Bucket count across MinRange..MaxRange; NormalizeData divides the raw span by 1022
        /// (buckets minus two) but the normalized span by the full 1024.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_BUCKETS = 1024;
        /// <summary>
        /// Used two ways: its square root turns Info.Nominal into the sine peak, and the value
        /// itself scales the percentage limits in NormalizeData.
        /// </summary>
        private const float DEFAULT_NORMALIZED_RANGE_MULTIPLIER = 2f;
        private const float ONE_HUNDRED_PERCENTAGE = 100f;

        /// <summary>
        /// Samples in the single sine period built by CalculateClearSineVector.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_SAMPLES = 1024;

        /// <summary>
        /// Default number of labels displayed in chart control 
        /// </summary>
        public const int DEFAULT_NUMBER_OF_LABELS = 8;

        /// <summary>
        /// Normalize vector
        /// </summary>
        /// <param name="sinVector"></param>
        /// <param name="cyclicHistogramData"></param>
        /// <returns></returns>
        public static CyclicHistogramData NormalizeData(double[] sinVector, CyclicHistogramData cyclicHistogramData)
        {
            // The output keeps one sample set per input column, so Data.Length is preserved.
            var NewData = new WaveCycStatValueSampleData[cyclicHistogramData.Data.Length];
            // Width of one raw bucket; for MinRange -400 and MaxRange 400 it is 800 / 1022 ≈
            // 0.7828.
            var sampleTransform = (cyclicHistogramData.Info.MaxRange - cyclicHistogramData.Info.MinRange) / (double)(DEFAULT_NUMBER_OF_BUCKETS - 2);
            // Sine peak derived from the nominal value; nominal 230 gives about 325.27.
            var normalizedRangeConstant = (float)Math.Sqrt(DEFAULT_NORMALIZED_RANGE_MULTIPLIER) * cyclicHistogramData.Info.Nominal;

            // Calculate selected range for each samples
            var rangeVector = new uint[sinVector.Length];
            for (int i = 0; i < sinVector.Length; i++)
            {
                // Raw bucket index, rounded up, where the ideal sine sample for column i falls; a
                // sine value of 0 with MinRange -400 gives 400 / 0.7828 = 511.
                rangeVector[i] = (uint)Math.Ceiling((sinVector[i] - cyclicHistogramData.Info.MinRange) / sampleTransform);
            }

            // Calculate crop range in percent
            var normalizedMinValue = cyclicHistogramData.Info.MinRange / normalizedRangeConstant * ONE_HUNDRED_PERCENTAGE * DEFAULT_NORMALIZED_RANGE_MULTIPLIER;
            // Together with the line above, this expresses the raw limits relative to the sine
            // peak and scales them by 100 and by 2, so range ±400 with nominal 230 becomes about
            // ±245.96.
            var normalizedMaxValue = cyclicHistogramData.Info.MaxRange / normalizedRangeConstant * ONE_HUNDRED_PERCENTAGE * DEFAULT_NORMALIZED_RANGE_MULTIPLIER;
            // Width of one normalized bucket over all 1024 buckets; with the limits above, 491.92
            // / 1024 ≈ 0.4804.
            var normalizedSampleTransform = (normalizedMaxValue - normalizedMinValue) / (double)DEFAULT_NUMBER_OF_BUCKETS;

            // Map current result samples to a new range
            for (int i = 0; i < cyclicHistogramData.Data.Length; i++)
            {
                NewData[i] = new WaveCycStatValueSampleData();
                // Each entry pairs a raw bucket index (Key) with its count (Value).
                foreach (var rangeData in cyclicHistogramData.Data[i].SampleData)
                {
                    // Subtracts the column's sine bucket so the key becomes an offset from the
                    // ideal wave, then shifts it by the normalized minimum and divides by the
                    // normalized width, truncating. For example, key 520 minus 511 gives 9, and (9
                    // + 245.96) / 0.4804 ≈ 530.7, which becomes index 530.
                    var newIndex = (uint)(((int)(rangeData.Key - rangeVector[i]) - normalizedMinValue) / normalizedSampleTransform);
                    NewData[i].AddIndexAndCounter(newIndex, rangeData.Value);
                }
            }

            // Info is assigned from the input rather than rebuilt, so the result still reports the
            // original raw range and nominal.
            var normalizedData = new CyclicHistogramData
            {
                Info = cyclicHistogramData.Info,
                Data = NewData,
            };

            return normalizedData;
        }

        /// <summary>
        /// Builds one full period starting at 0 and stopping one step short of 2π; sample 256 is
        /// the peak, 512 is about 0 and 768 is the negative peak.
        /// </summary>
        public static double[] CalculateClearSineVector(CyclicHistogramData paramData)
        {
            var peack = (Math.Sqrt(DEFAULT_NORMALIZED_RANGE_MULTIPLIER) * paramData.Info.Nominal);
            double[] waveVector = new double[DEFAULT_NUMBER_OF_SAMPLES];
            for (int i = 0; i < waveVector.Length; i++)
            {
                waveVector[i] = peack * Math.Sin((i * 2 * Math.PI) / DEFAULT_NUMBER_OF_SAMPLES);
            }
            return waveVector;
        }

        /// <summary>
        /// The function is called when chart is displayed in Grid Display Mode. When Display mode is Grid 
        /// there is no chart context menu collection with 'available' options for given parameter. 
        /// Therefore in order to determine if the parameter can be displayed in primary units only 
        /// parameter unit code should be used.
        /// </summary>
        /// <param name="unitCode"></param>
        /// <returns></returns>
        public static bool IsUnitNorminalizationAllowed(string unitCode)
        {
            // Compares against enum member names produced by ToString, so unitCode must match a
            // name exactly, case included; null or any other code returns false.
            if (unitCode == UnitsEnum.STD_VOLT.ToString()
                || unitCode == UnitsEnum.STD_AMP.ToString()
                || unitCode == UnitsEnum.STD_WATTS.ToString()
                || unitCode == UnitsEnum.STD_VA.ToString()
                || unitCode == UnitsEnum.STD_VARS.ToString()
                || unitCode == UnitsEnum.STD_RADPERSEC.ToString())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The function determines if parameter displayed for given chart type can be
        /// displayed in secondary units or without units 
        /// </summary>
        /// <param name="chartType"></param>
        /// <returns></returns>
        public static bool IsChartNorminalizationAllowed(ChartDisplayType chartType)
        {
            // Only the listed chart types allow normalization; every other value, such as
            // Spectrum, Energy or RealTimeWaveform, falls to false.
            switch (chartType)
            {
                case ChartDisplayType.Trend:
                case ChartDisplayType.Grid:
                case ChartDisplayType.ScatterParameter:
                case ChartDisplayType.Statistics:
                case ChartDisplayType.Phasor:
                case ChartDisplayType.CyclicHistogram:
                case ChartDisplayType.Summary:
                case ChartDisplayType.RealTimeTrend:
                case ChartDisplayType.RealTimePhasor:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        public static bool IsNorminalizationAllowed(ChartDisplayMode displayMode, ChartDisplayType chartType, string unitsCode)
        {
            // All three checks must pass: parameter display mode, a chart type that allows it, and
            // a unit code from the allowed list.
            if (displayMode == ChartDisplayMode.Parameter
                && IsChartNorminalizationAllowed(chartType)
                && IsUnitNorminalizationAllowed(unitsCode))
            {
                return true;
            }
            return false;
        }

        public static bool IsNorminalizationAllowedForUnitIncludePercentageUnit(ChartDisplayMode displayMode, ChartDisplayType chartType, string unitsCode)
        {
            if (displayMode == ChartDisplayMode.Parameter && IsChartNorminalizationAllowed(chartType))
            {
                // Differs from IsNorminalizationAllowed only in also accepting the percent unit
                // code.
                if (IsUnitNorminalizationAllowed(unitsCode) || unitsCode == UnitsEnum.STD_PERCENT.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        public static string CreateParameterLegendName(ChartDataSourceBase chartDataSource, MeasurementParameterDataSource paramDS, bool displayComponentName = true,
            bool displayPhase = true, bool displayCalcBase = true, bool displayQuantity = true)
        {
            // Stays empty unless the name is requested, the chart has more than one component and
            // the name map holds this component's ID.
            var compName = string.Empty;
            var hasMultipleFeeders = false;
            try
            {
                // Counts every component ID from the data source; a single component means the
                // legend needs no component name.
                var hasMultipleComponents = chartDataSource.GetAllComponentsIDs().Count() > 1;
                // The map lookup is only attempted when a name is wanted and several components
                // exist; a missed lookup leaves compName null.
                if (displayComponentName & hasMultipleComponents && !chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(paramDS.ComponentID, out compName))
                {
                    // In case the key is not found the value in compName is null so use string.Empty instead
                    compName = string.Empty;
                }

                //Get the number of feeders for component
                SystemElectricalMap systemElectricalMap = null;
                // Runs whether or not the component name is shown, because the feeder flag is
                // passed to GetLegendName separately.
                chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent.TryGetValue(paramDS.ComponentID, out systemElectricalMap);
                // A missing map or a single feeder leaves hasMultipleFeeders false.
                if (systemElectricalMap != null && systemElectricalMap.FeedersCount > 1)
                {
                    hasMultipleFeeders = true;
                }
            }
            catch
            {
            }

            // An exception above, such as a missing parent data source, is swallowed, so the
            // legend is still built from whatever values were set before it; displayComponentName
            // only affects compName and is not passed on.
            return paramDS.GetLegendName(compName, hasMultipleFeeders, displayPhase, displayCalcBase, displayQuantity);
        }

        /// <summary>
        /// Returns a deferred LINQ query over compGroups, not a copy, so it is evaluated against
        /// the source each time the result is enumerated.
        /// </summary>
        public static IEnumerable<Group> FilterMeasurementGroupsByChartType(ChartDisplayType chartType, IEnumerable<Group> compGroups)
        {
            switch (chartType)
            {
                case ChartDisplayType.Spectrum:
                case ChartDisplayType.RealTimeSpectrum:
                    {
                        // Spectrum charts keep only the groups that AttributeHelper.IsHarmonic
                        // accepts.
                        compGroups = from x in compGroups where AttributeHelper.IsHarmonic(x) select x;
                        break;
                    }
                case ChartDisplayType.Phasor:
                case ChartDisplayType.RealTimePhasor:
                    {
                        // Phasor charts keep only harmonic RMS, interharmonic RMS and frequency
                        // groups.
                        compGroups = from x in compGroups where x.Equals(Group.HRMS) || x.Equals(Group.INTERHRMS) || x.Equals(Group.FRQ) select x;
                        break;
                    }
                case ChartDisplayType.CyclicHistogram:
                    {
                        // Cyclic histograms keep only the waveform group; Statistics below takes
                        // everything except it.
                        compGroups = from x in compGroups where x.Equals(Group.WAV) select x;
                        break;
                    }
                case ChartDisplayType.Statistics:
                    {
                        compGroups = from x in compGroups where !(x.Equals(Group.WAV)) select x;
                        break;
                    }

                case ChartDisplayType.Trend:
                case ChartDisplayType.Summary:
                    {
                        // Trend and summary charts drop the harmonic RMS, energy and frequency
                        // groups, which have their own chart types.
                        compGroups = from x in compGroups where !(
                                x.Equals(Group.INTERHRMS)
                                || x.Equals(Group.HRMS)
                                || x.Equals(Group.ENERGY_S)
                                || x.Equals(Group.ENERGY_P)
                                || x.Equals(Group.ENERGY_Q)
                                || x.Equals(Group.ENERGY_P_FUND)
                                || x.Equals(Group.ENERGY_Q_FUND)
                                || x.Equals(Group.FRQ)) select x;
                        break;
                    }

                case ChartDisplayType.Energy:
                    {
                        // Energy charts keep only the five energy groups.
                        compGroups = from x in compGroups where (x.Equals(Group.ENERGY_P_FUND)
                                || x.Equals(Group.ENERGY_S)
                                || x.Equals(Group.ENERGY_P)
                                || x.Equals(Group.ENERGY_Q)
                                || x.Equals(Group.ENERGY_Q_FUND)) select x;
                        break;
                    }

                // None returns the input sequence unfiltered.
                case ChartDisplayType.None:
                    {
                        break;
                    }

                case ChartDisplayType.RealTimeWaveform:
                case ChartDisplayType.Unipede:
                default:
                    {
                        // Waveform, Unipede and any unlisted type drop harmonic RMS, interharmonic
                        // RMS and frequency.
                        compGroups = from x in compGroups where !(x.Equals(Group.HRMS) || x.Equals(Group.INTERHRMS) || x.Equals(Group.FRQ)) select x;
                        break;
                    }
            }

            return compGroups;
        }

        /// <summary>
        /// Returns a rounded step of 1, 2, 5 or 10 times a power of ten; the span is split into
        /// numOfTicks - 1 intervals, so at least 2 ticks are expected. For 0..97 with 8 ticks,
        /// 13.857 gives pow 10 and step 1.39, so the result is 10; for 0..250 with 8 ticks, 35.71
        /// gives 3.57, so the result is 50.
        /// </summary>
        public static float CalculateStep(float min, float max, int numOfTicks)
        {
            float num = Math.Abs(max - min) / (numOfTicks - 1);
            int log10 = 1;
            log10 = GetLog10(num);
            float pow = Convert.ToSingle(Math.Pow(10, log10));
            // Mantissa of the raw step, rounded to two decimals before the thresholds below pick
            // 1, 2, 5 or 10.
            float step = Convert.ToSingle(Math.Round(num / pow, 2));
            float roundTo = 1;
            if (step < 1.5)
            {
                roundTo = 1;
            }
            else if (step < 3.5)
            {
                roundTo = 2;
            }
            else if (step < 7.5)
            {
                roundTo = 5;
            }
            else
            {
                roundTo = 10;
            }
            return roundTo * pow;
        }

        /// <summary>
        /// Returns the floor of log10, keeping num / 10^exponent in [1, 10).
        /// </summary>
        public static int GetLog10(double number)
        {
            int exponent;

            if (number < 1)
            {
                // Below 1 the log is negative, and a plain int cast would round toward zero; for
                // 0.035, log10 is -1.456, which floors to -2, so CalculateStep gets pow 0.01,
                // mantissa 3.5 and step 0.05.
                exponent = (int)Math.Floor(Math.Log10(number));

            }
            else
            {
                // At or above 1 the log is non-negative, so truncation equals floor.
                exponent = (int)Math.Log10(number);
            }
            return exponent;
        }

        public static float FindFirstRoundedPoint(float min, float step)
        {

            // Largest multiple of step not above min. C# % keeps the dividend's sign, so adding
            // step and taking % again handles negatives: min -7 with step 5 gives -7 - 3 = -10,
            // and min 7 gives 7 - 2 = 5.
            return (min - (((min % step) + step) % step));
        }

        public static List<Point> NormalizeCapIndPoints(List<Point> points, PowerFactorDisplayModeEnum powerFactorDisplayMode, bool ignoreConvertion)
        {
            if (points == null)
            {
                // A null list is passed through as null.
                return null;
            }

            var result = new List<Point>(points.Count);
            if (ignoreConvertion)
            {
                // Returns the caller's own list instance, not the empty result allocated above.
                return points;
            }

            // Only Load and Source are handled; any other mode returns the empty result list.
            switch (powerFactorDisplayMode)
            {
                case PowerFactorDisplayModeEnum.Load:
                    {
                        Point newPoint;
                        foreach (var point in points)
                        {
                            // Load mode keeps Y unchanged but still builds a new Point from Y,
                            // Status and UtcTimeStamp for each entry.
                            newPoint = new Point(point.Y, point.Status, point.UtcTimeStamp);
                            result.Add(newPoint);
                        }
                        break;
                    }
                case PowerFactorDisplayModeEnum.Source:
                    {
                        Point newPoint;
                        foreach (var point in points)
                        {
                            newPoint = ConvertPFValue(point);
                            result.Add(newPoint);
                        }
                        break;
                    }
            }


            return result;
        }
        /// <summary>
        /// Moves the value by 2 across zero: -0.8 becomes 1.2, 0.8 becomes -1.2 and 0 becomes 2.
        /// For inputs above -2 and up to 2, applying it twice gives back the input.
        /// </summary>
        public static Point ConvertPFValue(Point point)
        {
            Point newPoint;
            if (point.Y <= 0)
            {
                newPoint = new Point(point.Y + 2f, point.Status, point.UtcTimeStamp);
            }
            else
            {
                newPoint = new Point(point.Y - 2f, point.Status, point.UtcTimeStamp);
            }
            return newPoint;
        }

        /// <summary>
        /// Same shift rule as the Point overload, applied to a bare value.
        /// </summary>
        public static float ConvertPFValue(float point)
        {
            float newPoint;
            if (point <= 0)
            {
                newPoint = point + 2f;
            }
            else
            {
                newPoint = point - 2f;
            }
            return newPoint;
        }

        public static void NormalizeToCapIndIfNeeded(ref string units, ref double value, PowerFactorDisplayModeEnum powerFactorDisplayMode)
        {
            var isRawData = false;
            // Only values whose units match the description text of the CAP/IND unit are
            // converted; everything else is left untouched.
            if (units == UnitsEnum.STD_CAP_IND.Description().ToString())
            {
                // isRawData is always false here, so the value is converted and units becomes the
                // translated CAP or IND label.
                NormalizeToCapInd(ref units, ref value, powerFactorDisplayMode, isRawData);
            }
        }

        public static void NormalizeToCapInd(ref string units, ref double value, PowerFactorDisplayModeEnum powerFactorDisplayMode, bool isRawData)
        {
            double pf;
            // Starts as the input, so a mode other than Load or Source leaves both value and units
            // unchanged.
            var displayedValue = value;

            switch (powerFactorDisplayMode)
            {
                case PowerFactorDisplayModeEnum.Load:
                    {
                        if (isRawData)
                        {
                            pf = value;
                            // Raw data keeps the value and clears the units text.
                            units = "";
                        }
                        else
                        {
                            NormalizeLoadToCapInd(value, out pf, out displayedValue);
                            // CAP when pf is at most -1 or strictly between 0 and 1, otherwise
                            // IND. In Load mode, 0.9 shows 0.1 as CAP, and -0.9 shows 0.1 as IND.
                            if (pf <= -1 || (pf < 1 && pf > 0))
                            {
                                units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                            }
                            else
                            {
                                units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                            }
                        }

                        break;
                    }
                case PowerFactorDisplayModeEnum.Source:
                    {
                        if (isRawData)
                        {
                            pf = value;
                            units = "";
                        }
                        else
                        {
                            // In Source mode, -0.5 gives pf 1.5 and displays -0.5 as IND, while
                            // 0.5 gives pf -1.5 and displays -0.5 as CAP.
                            NormalizeSourceToCapInd(value, out pf, out displayedValue);
                            if (pf <= -1 || (pf < 1 && pf > 0))
                            {
                                units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                            }
                            else
                            {
                                units = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                            }
                        }

                        break;
                    }
            }

            value = displayedValue;
        }

        public static void NormalizeLoadToCapInd(double value, out double powerFactor, out double displayedValue)
        {
            powerFactor = value;
            // Displays the distance from unity power factor, so 0.95 and -0.95 both show 0.05.
            displayedValue = 1 - Math.Abs(powerFactor);
            // Rounded to six decimals, then cast to float, so the result carries float precision.
            displayedValue = (float)Math.Round(displayedValue, 6);
        }

        public static void NormalizeSourceToCapInd(double value, out double powerFactor, out double displayedValue)
        {
            // Applies the same ±2 shift as ConvertPFValue; value 0 takes the else branch, giving
            // pf -2, displayed -1.
            if (value < 0)
            {
                powerFactor = value + 2;
                displayedValue = 1 - powerFactor;
            }
            else
            {
                powerFactor = value - 2;
                displayedValue = powerFactor + 1;
            }

            displayedValue = (float)Math.Round(displayedValue, 6);
        }

        public static string ConvertAngleInRadiansToStringAccordingAngeMode(double valueDouble, AngleModeEnum angleMode, string precisionFormat)
        {
            string valueStr = string.Empty;
            switch (angleMode)
            {
                // No wrapping is done in this mode, and when Common.IsInteger accepts the value it
                // is printed with ToString instead of precisionFormat.
                case AngleModeEnum.From0ToTwoPiRadians:
                    {
                        if (!Common.IsInteger(valueDouble))
                        {
                            valueStr = string.Format(precisionFormat, valueDouble);
                        }
                        else
                        {
                            valueStr = valueDouble.ToString();
                        }
                    }
                    break;
                case AngleModeEnum.FromMinusPiToPiRadians:
                    {
                        // A single 2π shift: 4.0 becomes about -2.283. Negative inputs are left as
                        // they are.
                        if (valueDouble > Math.PI)
                        {
                            valueDouble -= 2 * Math.PI;
                        }
                        valueStr = string.Format(precisionFormat, valueDouble);
                    }
                    break;
                case AngleModeEnum.From0To360Degrees:
                    {
                        //value in degrees = (value in radians / PI) * 180
                        valueDouble = (valueDouble / Math.PI) * 180;
                        valueStr = string.Format(precisionFormat, valueDouble);
                    }
                    break;
                case AngleModeEnum.FromMinus180ToPlus180Degrees:
                    {
                        if (valueDouble > Math.PI)
                        {
                            valueDouble -= 2 * Math.PI;
                        }
                        //value in degrees = (value in radians / PI) * 180
                        valueDouble = (valueDouble / Math.PI) * 180;

                        // This mode formats with ToString, so precisionFormat is not applied.
                        valueStr = valueDouble.ToString();
                    }
                    break;
            }
            return valueStr;
        }

        /// <summary>
        /// From0ToTwoPiRadians has no case and returns the input unchanged.
        /// </summary>
        public static double ConvertAngleInRadiansToValueAccordingAngeMode(double valueDouble, AngleModeEnum angleMode)
        {
            double convertedValue = valueDouble;
            switch (angleMode)
            {
                case AngleModeEnum.FromMinusPiToPiRadians:
                    {
                        if (valueDouble > Math.PI)
                        {
                            convertedValue = valueDouble - 2 * Math.PI;
                        }
                    }
                    break;
                case AngleModeEnum.From0To360Degrees:
                    {
                        // Negative values are raised by 2π before conversion. For example,
                        // 0 radians gives 0 degrees.
                        if (valueDouble < 0) // Convert to from 0 to 2 PI radians
                        {
                            // For example, -π/2 becomes 3π/2 and then 270 degrees.
                            valueDouble += 2 * Math.PI;
                        }

                        //value in degrees = (value in radians / PI) * 180
                        convertedValue = (valueDouble / Math.PI) * 180;
                    }
                    break;
                case AngleModeEnum.FromMinus180ToPlus180Degrees:
                    {
                        if (valueDouble > Math.PI)
                        {
                            // A single shift, so 4.0 radians becomes about -2.283 and then about
                            // -130.8 degrees.
                            valueDouble -= 2 * Math.PI;
                        }

                        //value in degrees = (value in radians / PI) * 180
                        convertedValue = (valueDouble / Math.PI) * 180;
                    }
                    break;
            }
            return convertedValue;
        }

        public static string ConvertAngleInDegreesToStringAccordingAngeMode(double valueDouble, AngleModeEnum angleMode, string precisionFormat)
        {
            string valueStr = string.Empty;
            switch (angleMode)
            {
                case AngleModeEnum.From0ToTwoPiRadians:
                    {
                        // Plain conversion with no wrapping: 90 gives about 1.5708.
                        valueDouble = (valueDouble * Math.PI) / 180;

                        valueStr = string.Format(precisionFormat, valueDouble);
                    }
                    break;
                case AngleModeEnum.FromMinusPiToPiRadians:
                    {
                        // Wraps before converting: 270 becomes -90, then about -1.5708.
                        if (valueDouble > 180)
                        {
                            valueDouble -= 360;
                        }

                        valueDouble = (valueDouble * Math.PI) / 180;

                        valueStr = string.Format(precisionFormat, valueDouble);
                    }
                    break;
                case AngleModeEnum.From0To360Degrees:
                    {

                        if (!Common.IsInteger(valueDouble))
                        {
                            valueStr = string.Format(precisionFormat, valueDouble);
                        }
                        else
                        {
                            valueStr = valueDouble.ToString();
                        }
                    }
                    break;
                case AngleModeEnum.FromMinus180ToPlus180Degrees:
                    {
                        // 200 degrees becomes -160; whole results are printed with ToString,
                        // others with precisionFormat.
                        if (valueDouble > 180)
                        {
                            valueDouble -= 360;
                        }

                        if (!Common.IsInteger(valueDouble))
                        {
                            valueStr = string.Format(precisionFormat, valueDouble);
                        }
                        else
                        {
                            valueStr = valueDouble.ToString();
                        }
                    }
                    break;
            }
            return valueStr;
        }

        public static string GetAngleDescription(AngleModeEnum angleMode)
        {
            string desciption = string.Empty;
            // Only the two degree modes get the degrees label; every other mode, including the
            // radian modes, gets radians.
            if (angleMode == AngleModeEnum.From0To360Degrees || angleMode == AngleModeEnum.FromMinus180ToPlus180Degrees)
            {
                desciption = UnitsEnum.STD_DEGREES.Description();
            }
            else
            {
                desciption = UnitsEnum.STD_RADIANS.Description();
            }

            return desciption;
        }

        #region Thresholds Numbers Validation

        /// <summary>
        /// Returns null when the text is a valid positive float, otherwise the first matching
        /// translated error: empty, unparsable, zero, then negative.
        /// </summary>
        public static string ValidateFloatNumberEmptyOrZero(string value)
        {
            string errMsg = null;

            if (IsStringMissing(value))
            {
                errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
            }
            else
            {
                float number;
                // NumberStyles.Any with the invariant culture accepts exponents, currency signs,
                // parentheses and group separators, so "1,5" parses as 15, and only '.' is a
                // decimal point.
                if (float.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number) == false)
                {
                    errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidValue", "Invalid value");
                }
                else
                {
                    // Zero is checked before sign, so "-0" reports zero rather than negative.
                    if (number == 0)
                    {
                        errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeZero", "Value can't be zero");
                    }
                    else if (number < 0)
                    {
                        errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeNegative", "Value can't be negative");
                    }
                }
            }

            return errMsg;
        }

        /// <summary>
        /// Checks only presence and parsability; zero and negative values are accepted.
        /// </summary>
        public static string ValidateFloatNumber(string value)
        {
            string errMsg = null;

            if (IsStringMissing(value))
            {
                errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
            }
            else
            {
                float number;
                if (float.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number) == false)
                {
                    errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidValue", "Invalid value");
                }
               
            }

            return errMsg;
        }

        public static string ValidateIntegerNumberEmptyOrZero(string value, int maxValue)
        {
            string errMsg = null;

            if (IsStringMissing(value))
            {
                errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
            }
            else
            {
                int number;
                // Uses the current culture with default integer styles, so decimals such as "1.0"
                // and group separators are rejected as invalid.
                if (int.TryParse(value, out number) == false)
                {
                    errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidValue", "Invalid value");
                }
                else
                {
                    if (number == 0)
                    {
                        errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeZero", "Value can't be zero");
                    }
                    else if (number < 0)
                    {
                        errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeNegative", "Value can't be negative");
                    }
                    else if (number > maxValue)
                    {
                        // The translated text is a template with a {0} placeholder, filled with
                        // maxValue on the next line.
                        errMsg = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_ValueCanNotBeGreaterThan", "Value can't be greater than {0}");
                        errMsg = string.Format(errMsg, maxValue);
                    }
                }
            }

            return errMsg;
        }

        public static bool IsStringMissing(string value)
        {
            // True for null, empty, or text that is whitespace only after Trim.
            return String.IsNullOrEmpty(value) || value.Trim() == string.Empty;
        }

        #endregion

    }
}
