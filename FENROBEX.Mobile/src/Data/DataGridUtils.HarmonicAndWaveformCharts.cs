/*
 * Fetches instant measurement values for a component over the binary gateway connection and turns
 * them into harmonic chart series, plus helpers for phasor angles, phasor legend labels and table
 * cell text. RefreshHarmonicChart sorts the fetched parameter/value pairs, scales them by a
 * phase-based factor and finds their range. It derives a unit prefix and display multiplier from
 * the largest value, then, on the main thread, clears and refills each caller-supplied collection,
 * one per contiguous block of sorted values. It returns the fetch status, legend labels, prefix
 * text and value range. RefreshWaveformChart only performs the fetch, and each private helper
 * works on its own inputs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Exception = System.Exception;
using Android.Widget;
using Android.App;
using Android.Graphics;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Data.RealTime.Enums;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// dataSourceList must hold one collection per series, in series order. quantityNum is the
        /// number of consecutive sorted values per harmonic: 1 gives one value per point, and any
        /// other value takes the pair path that reads items i and i+1. When the fetch fails, the
        /// container is null or empty, the final return passes back the fetch status, an empty
        /// legend list, an empty prefix and the untouched sentinel range.
        /// </summary>
        public async static Task<Tuple<PQZStatus, List<string>, string, float, float>> RefreshHarmonicChart(Guid compGuid, MyChart chart, HashSet<MeasurementParameterBase> msrPrmSet,
            List<ObservableCollection<LineDataPoint>> dataSourceList, int quantityNum, int maxHarmonicNum, bool isOnlyRefresh, SecondarySelectionType secondarySelectionType, HarmonicPrmSelectionType harmonicPrmSelectionType)
        {
            // These act as sentinels until a real value is seen. In the single-value path
            // minDataValue is updated from every valid value.
            float maxDataValue = float.MinValue;
            float minDataValue = float.MaxValue;
            string valuePowerPrefixForChart = "";
            List<string> msrPrmNameForChartLegendList = new List<string>();
            // Only the parameters in msrPrmSet are requested, and Item2 of the result decides
            // whether any plotting happens at all.
            Tuple<MeasurementParameterAndValueContainer, PQZStatus> measurementParameterAndValueContainerResultTuple =
                await FENROBEXApplication.Instance.GetInstantData(compGuid, msrPrmSet, GatewayConnectionTypeEnum.Binary);
            if (measurementParameterAndValueContainerResultTuple.Item2 == PQZStatus.OK)
            {
                MeasurementParameterAndValueContainer measurementParameterAndValueContainer =
                    measurementParameterAndValueContainerResultTuple.Item1;
                if (measurementParameterAndValueContainer != null)
                {
                    if (0 < measurementParameterAndValueContainer.GetAllMeasurementsParameter().Count())
                    {
                        SortHarmonicMsrPrmAndValue msrPrmAndValueComperer = new SortHarmonicMsrPrmAndValue();
                        List<MeasurementParameterAndValue> msrPrmAndValList =
                            measurementParameterAndValueContainer.GetAllMeasurementsParameterAndValues().ToList();
                        // The plotting loops slice this sorted list into contiguous runs of
                        // totalNumHarmonics entries, one run per series, so the index arithmetic
                        // below relies on this ordering.
                        msrPrmAndValList.Sort(msrPrmAndValueComperer);

                        // The lowest harmonic in the sorted list becomes the x position of each
                        // series' first point.
                        int firstHarmonicNum = (int)msrPrmAndValList.First().MeasurementParameter.HarmonicNum;
                        int harmonicAddativity = 1;
                        // Points per series. Example: firstHarmonicNum 1 and maxHarmonicNum 25
                        // give 24, plus 1 makes 25 points with step 1. With All or Odd the step
                        // becomes 2: ceil(24/2) = 12, plus 1 makes 13 points.
                        int totalNumHarmonics=(maxHarmonicNum-firstHarmonicNum);
                        bool isAddativityChanged = false;
                        if (harmonicPrmSelectionType == HarmonicPrmSelectionType.All ||
                            harmonicPrmSelectionType == HarmonicPrmSelectionType.Odd)
                        {
                            if (secondarySelectionType == SecondarySelectionType.HarmonicVoltage ||
                                secondarySelectionType == SecondarySelectionType.HarmonicCurrents)
                            {
                                // With All on harmonic voltage or current, the first point sits at
                                // firstHarmonicNum and the next at firstHarmonicNum + 1 before the
                                // step of 2 continues. With first 1 and 13 points this traces x =
                                // 1, 2, 4, ..., 24.
                                if (harmonicPrmSelectionType == HarmonicPrmSelectionType.All)
                                     isAddativityChanged = true;

                            }
                            harmonicAddativity = 2;
                            totalNumHarmonics = (int)Math.Ceiling((totalNumHarmonics) / (double)harmonicAddativity);
                        }
                        totalNumHarmonics++;


                        // One factor, chosen from the phase of the first sorted parameter,
                        // multiplies every value in both paths.
                        float mulFactor = FENROBEXApplication.Instance.GeneralConnectionGateway.GetMultFactor((msrPrmAndValList.First().MeasurementParameter as NetworkFeederMeasurementParameter).Phase);


                        int harmonicIndex = 0;
                        // From here totalNumHarmonics counts list entries per series rather than
                        // points. With quantityNum 2 and 13 points it becomes 26.
                        totalNumHarmonics *= quantityNum;
                        if (quantityNum == 1)
                        {
                            List<float> harmonicMsrPrmList = new List<float>();
                            // Every sorted entry yields exactly one slot, so harmonicMsrPrmList
                            // stays index-aligned with msrPrmAndValList. Null or non-float entries
                            // become NaN placeholders instead of being skipped.
                            for (int i = 0; i < msrPrmAndValList.Count; i += quantityNum)
                            {
                                if (msrPrmAndValList[i] != null && msrPrmAndValList[i].MeasurementValue is FENROBEXValue<float> msrPrmValue)
                                {
                                    float value = msrPrmValue.Value * mulFactor;
                                    harmonicMsrPrmList.Add(value);
                                    // Without this check the ternaries would pick a NaN, because
                                    // comparisons with NaN are false, and that NaN would then
                                    // stick as the bound.
                                    if (!float.IsNaN(value))
                                    {
                                        maxDataValue = maxDataValue > value ? maxDataValue : value;
                                        minDataValue = minDataValue < value ? minDataValue : value;
                                    }

                                }
                                else
                                {
                                    harmonicMsrPrmList.Add(float.NaN);
                                }
                            }

                            double multiplyDataBy = 1.00;
                            // If maxDataValue is still float.MinValue, no valid value was found.
                            // The multiplier then stays 1 and minDataValue is reset to 0, while
                            // the returned maximum remains float.MinValue.
                            if (float.MinValue != maxDataValue)
                            {
                                int largestValueDigitNum = NumericFormatUtils.GetValuePower(maxDataValue);
                                valuePowerPrefixForChart = NumericFormatUtils.GetPrefixKey(maxDataValue);
                                string unitForSeries =
                            MsrPrmTranslator.GetMsrPrmUnits(msrPrmAndValList[0].MeasurementParameter);
                                valuePowerPrefixForChart += unitForSeries;
                                // The multiplier comes from the largest value's power, so every
                                // plotted point is scaled to match the prefix shown with the unit.
                                multiplyDataBy = FENROBEXApplication.GetMultiplyFactor("", largestValueDigitNum, "%");
                            }
                            else
                            {
                                string unitForSeries =
                            MsrPrmTranslator.GetMsrPrmUnits(msrPrmAndValList[0].MeasurementParameter);
                                valuePowerPrefixForChart = unitForSeries;
                                minDataValue = 0;
                            }

                            int seriesNum = 0;

                            // The collections feeding the chart are cleared and refilled inside
                            // this main-thread callback. The legend list returned below is the
                            // same instance that this callback fills.
                            InvokeOnMainThread.InvokedOnMainThread(() =>
                            {
                                // Each iteration builds one series: i jumps to the start of the
                                // next contiguous run, and seriesNum picks the matching
                                // collection. Example: 75 entries with 25 per series give i = 0,
                                // 25, 50 and three series.
                                for (int i = 0; i < msrPrmAndValList.Count; i += totalNumHarmonics)
                                {
                                    if (!isOnlyRefresh)
                                    {
                                        string legendLabelString =
                                            MsrPrmTranslator.GetMsrPrmPhaseForGraphLegend(msrPrmAndValList[i]
                                                .MeasurementParameter);
                                        msrPrmNameForChartLegendList.Add(legendLabelString);
                                    }

                                    ObservableCollection<LineDataPoint> dataCollection = dataSourceList[seriesNum];
                                    dataCollection.Clear();
                                    // harmonicIndex advances by one per point while h advances by
                                    // the step. The list therefore holds the selected harmonics
                                    // back to back, and the step only shapes the x coordinates.
                                    // Example: first 1, step 2, 13 points plots x = 1, 3, ..., 25
                                    // from 13 consecutive values.
                                    harmonicIndex = i;
                                    int h = firstHarmonicNum;
                                    int plotted = 0;

                                    if(isAddativityChanged)
                                    {
                                        float value = harmonicMsrPrmList[harmonicIndex];
                                        dataCollection.Add(new LineDataPoint(h,value* multiplyDataBy));
                                        h++;
                                        harmonicIndex++;
                                        plotted++;
                                    }
                                    // plotted already counts the extra first point, so each series
                                    // ends up with exactly totalNumHarmonics points either way.
                                    while (plotted < totalNumHarmonics)
                                    {
                                        float value = harmonicMsrPrmList[harmonicIndex];
                                        dataCollection.Add(new LineDataPoint(h, value* multiplyDataBy));
                                        h += harmonicAddativity;
                                        harmonicIndex++;
                                        plotted++;
                                    }

                                    seriesNum++;
                                }
                                // The axis title changes only on a refresh. On a first build only
                                // legend labels are collected, and the prefix goes back in the
                                // tuple.
                                if (isOnlyRefresh)
                                {
                                    chart.Chart.PrimaryAxis.Title.Text =
                                         SharedString.ToString("Harmonics (" + valuePowerPrefixForChart + ")");
                                }
                            });
                            return new Tuple<PQZStatus, List<string>, string, float, float>(
                                measurementParameterAndValueContainerResultTuple.Item2, msrPrmNameForChartLegendList,
                                valuePowerPrefixForChart, minDataValue, maxDataValue);
                        }
                        else
                        {
                            List<float> harmonicMsrPrmList = new List<float>();
                            // In the pair path, entry i supplies the y value and entry i+1 the x
                            // value of one harmonic. Each step appends x and then y, so the list
                            // holds two slots per step.
                            for (int i = 0; i < msrPrmAndValList.Count; i += quantityNum)
                            {
                                if (msrPrmAndValList[i] != null && msrPrmAndValList[i + 1] != null)
                                {
                                    float xVal, yVal;
                                    if (msrPrmAndValList[i].MeasurementValue is FENROBEXValue<float> msrPrmValue)
                                    {

                                        yVal = msrPrmValue.Value;

                                        // A missing or non-float partner becomes NaN, and NaN
                                        // times the factor stays NaN.
                                        msrPrmValue = msrPrmAndValList[i + 1].MeasurementValue as FENROBEXValue<float>;
                                        xVal = msrPrmValue?.Value ?? float.NaN;
                                        xVal *= mulFactor;
                                        yVal *= mulFactor;

                                        harmonicMsrPrmList.Add(xVal);
                                        harmonicMsrPrmList.Add(yVal);


                                        // The maximum here comes only from x values and the
                                        // minimum only from y values, so the returned range mixes
                                        // the two quantities.
                                        if (!float.IsNaN(xVal))
                                        {
                                            maxDataValue = maxDataValue > xVal ? maxDataValue : xVal;
                                        }

                                        if (!float.IsNaN(yVal))
                                        {
                                            minDataValue = minDataValue < yVal ? minDataValue : yVal;
                                        }

                                    }
                                    else
                                    {
                                        harmonicMsrPrmList.Add(float.NaN);
                                        harmonicMsrPrmList.Add(float.NaN);
                                    }
                                }
                                else
                                {
                                    harmonicMsrPrmList.Add(float.NaN);
                                    harmonicMsrPrmList.Add(float.NaN);
                                }
                            }

                            // In this path the prefix, unit and multiplier are derived from
                            // maxDataValue, whatever its value, with no sentinel branch.
                            int largestValueDigitNum = NumericFormatUtils.GetValuePower(maxDataValue);
                            valuePowerPrefixForChart = NumericFormatUtils.GetPrefixKey(maxDataValue);
                            string unitForSeries =
                                MsrPrmTranslator.GetMsrPrmUnits(msrPrmAndValList[0].MeasurementParameter);
                            valuePowerPrefixForChart += unitForSeries;

                            double multiplyDataBy = FENROBEXApplication.GetMultiplyFactor("", largestValueDigitNum, "%");

                            int seriesNum = 0;
                            InvokeOnMainThread.InvokedOnMainThread(() =>
                            {
                                // i walks harmonicMsrPrmList in runs of totalNumHarmonics slots. j
                                // steps by 2 because each point consumes an x/y pair, so 26 slots
                                // yield 13 points. The legend reads msrPrmAndValList[i], which
                                // lines up with the slot index when quantityNum is 2, because both
                                // lists then have two entries per harmonic.
                                for (int i = 0; i < harmonicMsrPrmList.Count; i += totalNumHarmonics)
                                {
                                    if (!isOnlyRefresh)
                                    {
                                        string legendLabelString =
                                            MsrPrmTranslator.GetMsrPrmPhaseForGraphLegend(msrPrmAndValList[i]
                                                .MeasurementParameter);
                                        msrPrmNameForChartLegendList.Add(legendLabelString);
                                    }

                                    ObservableCollection<LineDataPoint> dataCollection = dataSourceList[seriesNum];
                                    dataCollection.Clear();
                                    harmonicIndex = i;
                                    int h = firstHarmonicNum;
                                    // x always steps by harmonicAddativity here; the first-point
                                    // offset of the single-value path is not applied.
                                    for (int j = 0; j < totalNumHarmonics; j += 2)
                                    {
                                        float xVal = harmonicMsrPrmList[harmonicIndex];
                                        float yVal = harmonicMsrPrmList[harmonicIndex + 1];
                                        // The point takes the harmonic number, then y, then x,
                                        // with both values scaled by the same multiplier.
                                        dataCollection.Add(new LineDataPoint(h, yVal * multiplyDataBy, xVal * multiplyDataBy));
                                        h += harmonicAddativity;
                                        harmonicIndex += 2;
                                    }

                                    seriesNum++;
                                }

                                // Unlike the single-value path, this path sets the axis title on
                                // every call, and it sets no parentheses around the prefix.
                                chart.Chart.PrimaryAxis.Title.Text =
                                    SharedString.ToString("Harmonics " + valuePowerPrefixForChart);
                            });
                            return new Tuple<PQZStatus, List<string>, string, float, float>(
                                measurementParameterAndValueContainerResultTuple.Item2, msrPrmNameForChartLegendList,
                                valuePowerPrefixForChart, minDataValue, maxDataValue);
                        }
                    }
                }
            }

            return new Tuple<PQZStatus, List<string>, string, float, float>(
                measurementParameterAndValueContainerResultTuple.Item2, msrPrmNameForChartLegendList,
                "", minDataValue, maxDataValue);
        }

        /// <summary>
        /// Performs only the binary instant-data fetch for msrPrmSet and returns the container and
        /// status exactly as received. chart, dataSourceList and isOnlyRefresh do not affect the
        /// result.
        /// </summary>
        public async static Task<Tuple<MeasurementParameterAndValueContainer, PQZStatus>> RefreshWaveformChart(Guid compGuid, MyChart chart, HashSet<MeasurementParameterBase> msrPrmSet,
            List<ObservableCollection<LineDataPoint>> dataSourceList, bool isOnlyRefresh)
        {
            Tuple<MeasurementParameterAndValueContainer, PQZStatus> measurementParameterAndValueContainerResultTuple =
                await FENROBEXApplication.Instance.GetInstantData(compGuid, msrPrmSet, GatewayConnectionTypeEnum.Binary);
            return measurementParameterAndValueContainerResultTuple;
        }

        /// <summary>
        /// Converts radians to degrees when isAngleInDegree is false and shifts negative angles by
        /// adding 360 once. It then widens the caller's running range through the ref parameters,
        /// so the caller must seed them for the first angle to replace them. Example: -π/2 rad
        /// becomes -90 and then 270, and -30 degrees becomes 330. An input below -360 stays
        /// negative after the single addition.
        /// </summary>
        private static float GetAngleInCorrectFormat(float ang, bool isAngleInDegree, ref float maxAngle,
            ref float minAngle)
        {
            if (isAngleInDegree)
            {
                if (ang < 0)
                {
                    ang = ang + 360;
                }

                if (maxAngle < ang)
                {
                    maxAngle = ang;
                }

                if (ang < minAngle)
                {
                    minAngle = ang;
                }
            }
            else
            {
                // 180/π converts radians to degrees: 1 rad becomes about 57.3.
                ang = ang * (float)(180.0d / Math.PI);
                if (ang < 0)
                {
                    ang = ang + 360;
                }

                if (maxAngle < ang)
                {
                    maxAngle = ang;
                }

                if (ang < minAngle)
                {
                    minAngle = ang;
                }
            }

            return ang;
        }

        /// <summary>
        /// Adds nothing when isOnlyRefresh is true, so labels are built only on a first render. For
        /// Unbalance every parameter gets a label. Otherwise only even indexes do, giving one label
        /// per pair of consecutive parameters; for example, six parameters yield labels from
        /// indexes 0, 2 and 4.
        /// </summary>
        private static void BuildPhasorChartPhaseLegendLabels(List<MeasurementParameterBase> msrPrmList,PhasorPrmsEnum phasorSupportedPrmsEnum, bool isOnlyRefresh, List<string> msrPrmNameForChartLegendList)
        {
            for (int i = 0; i < msrPrmList.Count; i++)
            {
                if (!isOnlyRefresh)
                {
                    if (phasorSupportedPrmsEnum == PhasorPrmsEnum.Unbalance)
                    {
                        string legendLabelString =
                            MsrPrmTranslator.GetMsrPrmPhaseForGraphLegend(msrPrmList[i]);
                        msrPrmNameForChartLegendList.Add(legendLabelString);
                    }
                    else if (i % 2 == 0)
                    {
                        string legendLabelString =
                            MsrPrmTranslator.GetMsrPrmPhaseForGraphLegend(msrPrmList[i]);
                        msrPrmNameForChartLegendList.Add(legendLabelString);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the parameter at startMsrPrmNum + colNum, multiplies its value by multFactor and
        /// formats it with that parameter's unit. Example: start 3 and column 2 read index 5, which
        /// is past the end of a five-element list, so the fallback text is returned.
        /// </summary>
        private static string GetFormatedValue(List<MeasurementParameterBase> msrPrmList, MeasurementParameterAndValueContainer measurementParameterAndValueContainer, int startMsrPrmNum, int colNum, float multFactor)
        {
            int tempAddr = startMsrPrmNum + colNum;
            string valueToString = GetNanValTranslation();
            // The bounds check comes first so the list is never indexed out of range. A missing
            // container entry, a null value, a non-float value or NaN each keep the fallback text.
            if (tempAddr < msrPrmList.Count &&
                    measurementParameterAndValueContainer.TryGetValue(msrPrmList[tempAddr], out var tempMsrPrmVal) && null != tempMsrPrmVal.MeasurementValue)
            {
                if(tempMsrPrmVal.MeasurementValue is FENROBEXValue<float> tempMsrPrmValueFloat && !float.IsNaN(tempMsrPrmValueFloat.Value))
                {
                    string unitFromMsrPrmValue =
                        MsrPrmTranslator.GetMsrPrmUnits(msrPrmList[tempAddr]);
                
                    valueToString = FENROBEXApplication.Instance.GetFormatedPrmValue(unitFromMsrPrmValue,tempMsrPrmValueFloat.Value* multFactor);
                }
            }

            return valueToString;
        }

        /// <summary>
        /// Single source of the fallback text that GetFormatedValue shows for missing or NaN
        /// values.
        /// </summary>
        private static string GetNanValTranslation()
        {
            return "";
        }
    }
}
