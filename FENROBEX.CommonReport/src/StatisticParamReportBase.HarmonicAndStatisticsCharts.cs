/*
 * Builds DevExpress charts for a statistics report and stacks them down the Detail band.
 * AddHarmonicChart draws measured per-harmonic low/high pairs as range bars, either three phase
 * series or one depending on topology. It then overlays compliance limits as stepped line series
 * through AddLimitSeriesToHarmonics. AddStatisticsChart draws one bar per value, labelled with the
 * value range that MapPointIndexToRange gives for its index. Both chart methods place their chart
 * at the shared DetailBandPostionY and advance it by the chart height plus 4, so the next control
 * lands beneath. LegendStyle, ChartTitleStyle, GetMultByAndUnitPrefix and AddChartLimits supply
 * shared styling, unit scaling and labelled horizontal limit lines.
 */
#region Using Directives

using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using System;
using System.Linq;
using FENROBEX.CommonTask;

#endregion

namespace FENROBEX.CommonReport; 

public partial class StatisticParamReportBase : XtraReport
{
    /// <summary>
    /// Adds a 600-high harmonic chart at the current band position. Measured values become range
    /// bars keyed by harmonic number, limit sets from complianceHarmonicPrmData become line series,
    /// and the legend and axes are styled last.
    /// </summary>
    public void AddHarmonicChart(List<MeasurementParameterAndValues> msrPrmAndValues,
        ComplianceHarmonicPrmData complianceHarmonicPrmData, List<string> msrPrmGroupNameList,
        List<Color> colorList, float timePercentile, string chartTitle,
        string unitType, bool isChapterContainsSeveralCharts, TopologyEnum complianceTopologyEnum)
    {
        // Starts at the opposite extremes so the first compared value replaces them; both are
        // overwritten from the series bounds after the switch.
        float totalMaxValue = Single.MinValue;
        float totalMinValue = Single.MaxValue;
        // If the topology matches no case below, no value is read and these keep their starting
        // extremes.
        float seriesMaxValue = Single.MinValue; // used for axis scale
        float seriesMinValue = Single.MaxValue; // used for axis scale
            
        // Установка гистограммы  
        XRChart myChart = new XRChart();
        myChart.WidthF = _pageWidth;
        Detail.Controls.Add(myChart);
        myChart.HeightF = 600;
        // The chart takes the band's current Y, and the shared position then moves past the chart
        // plus a 4-unit gap, so later controls are placed below it.
        myChart.LocationF = new PointF(0, DetailBandPostionY);
        DetailBandPostionY += (int) myChart.HeightF + 4;
        List<Series> seriesList = new List<Series>();
        // Only these four topologies add measured series; any other leaves the chart with limit
        // series only.
        switch (complianceTopologyEnum)
        {
            case TopologyEnum.kTopLL:
            case TopologyEnum.kTopLLLG:
            {
                int prmAndValuesCount = msrPrmAndValues.Count;
                // Phase series take names and colours by position, so msrPrmGroupNameList and
                // colorList need at least three entries here.
                Series seriesVA = new Series(msrPrmGroupNameList[0], ViewType.SideBySideRangeBar);
                seriesList.Add(seriesVA);
                // The cast relies on the side-by-side range bar view being a bar view; it exposes
                // Color and FillStyle.
                BarSeriesView castedSeries = (BarSeriesView)seriesVA.View;
                castedSeries.Color = colorList[0];
                castedSeries.FillStyle.FillMode = FillMode.Solid;
                Series seriesVB = new Series(msrPrmGroupNameList[1], ViewType.SideBySideRangeBar);
                seriesList.Add(seriesVB);
                BarSeriesView castedSeriesVB = (BarSeriesView)seriesVB.View;
                castedSeriesVB.Color = colorList[1];
                castedSeriesVB.FillStyle.FillMode = FillMode.Solid;

                Series seriesVC = new Series(msrPrmGroupNameList[2], ViewType.SideBySideRangeBar);
                seriesList.Add(seriesVC);
                BarSeriesView castedSeriesVC = (BarSeriesView)seriesVC.View;
                castedSeriesVC.Color = colorList[2];
                castedSeriesVC.FillStyle.FillMode = FillMode.Solid;

                // Bar labels are hidden, so values are read only against the axis.
                seriesVA.LabelsVisibility = DefaultBoolean.False;
                seriesVB.LabelsVisibility = DefaultBoolean.False;
                seriesVC.LabelsVisibility = DefaultBoolean.False;

                // Entries come in groups of six per harmonic: low/high for A, then B, then C. For
                // example, i = 0 reads entries 0 to 5 and i = 6 reads 6 to 11 for the next
                // harmonic.
                for (int i = 0; i < prmAndValuesCount; i += 6)
                {
                    // The harmonic number of the group's first entry is the argument for all three
                    // phase points.
                    Nullable<int> harmonicNum = msrPrmAndValues[i].MeasurementParameter.HarmonicNum;

                    // A - N
                    float value;
                    float value1;
                    // Only the low entry's values are checked for null; when they are null, both
                    // ends become 0, so the bar collapses at zero and can pull seriesMinValue down
                    // to 0.
                    if (msrPrmAndValues[i].MeasurementValues != null)
                    {
                        // Each entry contributes only its first value, read as a float.
                        value1 = ((FENROBEXValue<float>)msrPrmAndValues[i].MeasurementValues.First() as BaseDataValue<float>)
                            .Value;
                        value = ((FENROBEXValue<float>)msrPrmAndValues[i + 1].MeasurementValues.First() as BaseDataValue<float>)
                            .Value;
                    }
                    else
                    {
                        value1 = 0;
                        value = 0;
                    }

                    // The upper bound is taken from high values only and the lower bound from low
                    // values only, since those are the bar ends.
                    if (seriesMaxValue < value)
                    {
                        seriesMaxValue = value;
                    }

                    if (seriesMinValue > value1)
                    {
                        seriesMinValue = value1;
                    }

                    // A range point spans low to high at one harmonic; low 1.2 and high 3.4 at
                    // harmonic 5 draws a bar from 1.2 to 3.4 above argument 5.
                    SeriesPoint seriesPointA = new SeriesPoint(harmonicNum, new object[] { value1, value });
                    seriesList[0].Points.Add(seriesPointA);

                    // B - N
                    if (msrPrmAndValues[i + 2].MeasurementValues != null)
                    {
                        value1 = ((FENROBEXValue<float>)msrPrmAndValues[i + 2].MeasurementValues.First() as
                                BaseDataValue<float>).Value;
                        value = ((FENROBEXValue<float>)msrPrmAndValues[i + 3].MeasurementValues.First() as
                                BaseDataValue<float>)
                            .Value;
                    }
                    else
                    {
                        value1 = 0;
                        value = 0;
                    }

                    if (seriesMaxValue < value)
                    {
                        seriesMaxValue = value;
                    }

                    if (seriesMinValue > value1)
                    {
                        seriesMinValue = value1;
                    }

                    SeriesPoint seriesPointB = new SeriesPoint(harmonicNum, new object[] { value1, value });
                    seriesList[1].Points.Add(seriesPointB);

                    // C - N
                    if (msrPrmAndValues[i + 4].MeasurementValues != null)
                    {
                        value1 = ((FENROBEXValue<float>)msrPrmAndValues[i + 4].MeasurementValues.First() as BaseDataValue<float>)
                            .Value;
                        value = ((FENROBEXValue<float>)msrPrmAndValues[i + 5].MeasurementValues.First() as BaseDataValue<float>)
                            .Value;
                    }
                    else
                    {
                        value1 = 0;
                        value = 0;
                    }

                    if (seriesMaxValue < value)
                    {
                        seriesMaxValue = value;
                    }

                    if (seriesMinValue > value1)
                    {
                        seriesMinValue = value1;
                    }

                    SeriesPoint seriesPointC = new SeriesPoint(harmonicNum, new object[] { value1, value });
                    seriesList[2].Points.Add(seriesPointC);
                }

                // Зная, где будут графики, нужно добавить графики к области.
                myChart.Series.Add(seriesList[0]);
                myChart.Series.Add(seriesList[1]);
                myChart.Series.Add(seriesList[2]);
                break;
            }
            // Single-series layouts pair entries as low then high for each harmonic.
            case TopologyEnum.kTopLN:
            case TopologyEnum.kTopLLG:
            {
                var prmAndValuesCount = msrPrmAndValues.Count;
                // One series needs no side-by-side placement, so a plain range bar view is used.
                Series seriesNN = new Series(msrPrmGroupNameList[0], ViewType.RangeBar);
                seriesList.Add(seriesNN);
                BarSeriesView castedSeries = (BarSeriesView)seriesNN.View;
                castedSeries.Color = colorList[0];
                castedSeries.FillStyle.FillMode = FillMode.Solid;
                seriesNN.LabelsVisibility = DefaultBoolean.False;

                // Entry i is the low and i + 1 the high; i = 4 reads entries 4 and 5.
                for (int i = 0; i < prmAndValuesCount; i += 2)
                {
                    float value;
                    float value1;
                    var harmonicNum = msrPrmAndValues[i].MeasurementParameter.HarmonicNum;
                    if (msrPrmAndValues[i].MeasurementValues != null)
                    {
                        value1 = ((FENROBEXValue<float>)msrPrmAndValues[i].MeasurementValues.First() as BaseDataValue<float>).Value;
                        value = ((FENROBEXValue<float>)msrPrmAndValues[i + 1].MeasurementValues.First() as
                                BaseDataValue<float>).Value;
                    }
                    else
                    {
                        value1 = 0;
                        value = 0;
                    }

                    if (seriesMaxValue < value)
                    {
                        seriesMaxValue = value;
                    }

                    if (seriesMinValue > value1)
                    {
                        seriesMinValue = value1;
                    }

                    SeriesPoint seriesPointA = new SeriesPoint(harmonicNum, new object[] { value1, value });
                    seriesList[0].Points.Add(seriesPointA);
                }

                // Зная, где будут графики, нужно добавить графики к области.
                myChart.Series.Add(seriesList[0]);
                break;
            }
        }

        totalMaxValue = seriesMaxValue; // рассчитали макс и мин ольтаж по серии.
        totalMinValue = seriesMinValue;

        // Keys are sorted ascending so limit segments are added in harmonic order;
        // AddLimitSeriesToHarmonics treats index 0 as the leftmost segment.
        List<int> allHarmonicsList =
            complianceHarmonicPrmData.HarmonicNumToRuleMap.Keys.ToList(); // Get all harmonics list
        allHarmonicsList.Sort(); // сортировка

        #region Add limit series

        // Limit sets take these colours by index, wrapping after the third.
        List<Color> colorForLimitList =
            new List<Color>() { Color.Red, Color.Orange, Color.Olive };

        // The first map entry's rule list decides which limit sets exist and their time percents.
        // Every harmonic's list is then indexed with the same limit number. First throws if the
        // map is empty.
        List<RuleMinMaxLimit> ruleMinMaxLimitList = complianceHarmonicPrmData.HarmonicNumToRuleMap
            .First((x) => true).Value;
        // Если используем перцентиль (-1 - без перцентиля) 
        if (timePercentile != -1)
        {
            // Stays 0 when no set's TimePercent matches, so the first limit set is drawn then. For
            // example, timePercentile 95 with TimePercents [99, 95] gives 1.
            int tempLimitNum = 0;
            for (int kk = 0; kk < ruleMinMaxLimitList.Count; kk++)
            {
                // Exact float equality, so the percentile must equal the stored TimePercent
                // exactly.
                if (timePercentile == ruleMinMaxLimitList[kk].TimePercent)
                {
                    tempLimitNum = kk;
                    break;
                }
            }

            AddLimitSeriesToHarmonics(complianceHarmonicPrmData, ref totalMaxValue,
                ref totalMinValue, myChart, allHarmonicsList,
                colorForLimitList, ruleMinMaxLimitList, tempLimitNum);
        }
        else
        {
            // Without a percentile, each limit set becomes its own line series, and each call can
            // widen the total bounds.
            for (int i = 0; i < ruleMinMaxLimitList.Count; i++)
            {
                // We should iterate all compliance limit sets (by time, probability, etc) => i is matching the limit number 
                AddLimitSeriesToHarmonics(complianceHarmonicPrmData, ref totalMaxValue,
                    ref totalMinValue, myChart, allHarmonicsList,
                    colorForLimitList, ruleMinMaxLimitList,
                    i); // We should iterate all compliance limit sets (by time, probability, etc) => i is matching the limit number 
            }
        }

        #endregion

        // as yields null if the diagram is not an XYDiagram; the result is passed on unchecked.
        var diagram = myChart.Diagram as XYDiagram;

        #region Configure legend

        Legend lgnd = myChart.Legend;
        LegendStyle(lgnd);

        #endregion

        // The last entry's harmonic number bounds the axis; Last throws on an empty list and
        // .Value throws if that number is null.
        int numberOfLastHarmonic = msrPrmAndValues.Last().MeasurementParameter.HarmonicNum.Value;
        UpdateAxisAppearenceHarmonic(diagram, unitType, chartTitle, numberOfLastHarmonic);
    }


    /// <summary>
    /// Adds one line series for limit set limitNum. Each harmonic with a non-NaN HighLimit gets a
    /// horizontal segment from h - 0.45 to h + 0.45 at that limit. The segment also widens the ref
    /// bounds.
    /// </summary>
    private static void AddLimitSeriesToHarmonics(ComplianceHarmonicPrmData complianceHarmonicPrmData,
        ref float totalMaxValue, ref float totalMinValue, XRChart myChart, List<int> harmonicNumList,
        List<Color> colorForLimitList, List<RuleMinMaxLimit> ruleMinMaxLimitList, int limitNum)
    {
        // Colour wraps by index: with three colours, limit set 3 is drawn in the first colour
        // again.
        Color limitColor =
            colorForLimitList[limitNum % colorForLimitList.Count];

        // Create series
        Series limitSeries = new Series("Limit " + ruleMinMaxLimitList[limitNum].TimePercent + "% Of Time",
            ViewType.Line);
        ((LineSeriesView)limitSeries.View).Color = limitColor;
        limitSeries.LabelsVisibility = DefaultBoolean.False;
        // Markers are hidden so only the stepped line shows, without dots at segment ends.
        LineSeriesView seriesView = (LineSeriesView)limitSeries.View;

        seriesView.MarkerVisibility = DefaultBoolean.False;

        // Add point for each harmonic
        for (int i = 0; i < harmonicNumList.Count; i++)
        {
            // Half-width of each segment around its harmonic number; 0.45 leaves a 0.1 gap between
            // neighbouring harmonics.
            const double HARMONIC_NUMBER_DELTA = 0.45;
            // Limit series
            float valueLimit = complianceHarmonicPrmData.HarmonicNumToRuleMap[harmonicNumList[i]][limitNum].HighLimit;

            // Check if limit needs updating the totalMaxValue/totalMinValue (thus our char Y scale)
            if (!float.IsNaN(valueLimit))
            {
                // Set limit series point
                if (valueLimit > totalMaxValue)
                {
                    // The bounds include every drawn limit, so a limit above all measurements
                    // still raises totalMaxValue.
                    totalMaxValue = valueLimit;
                }

                if (valueLimit < totalMinValue)
                {
                    totalMinValue = valueLimit;
                }

                SeriesPoint seriesPoint;


                // Extra offset placing the value-less point 0.05 before each segment start.
                const double MINIMAL_DELTA_FROM_MIDLLE_TO_LINE_END = 0.05;

                // The first segment has no earlier segment, so it starts directly with its left
                // end.
                if (i == 0)
                {
                    seriesPoint = new SeriesPoint(harmonicNumList[i] - HARMONIC_NUMBER_DELTA,
                        new double[] { valueLimit });
                    seriesPoint.Color = limitColor;
                    limitSeries.Points.Add(seriesPoint);
                }
                else
                {
                    // An argument-only point with no value at h - 0.5, which separates this
                    // segment from the previous one. For harmonic 3, the points are 2.5 (no
                    // value), 2.55 and 3.45.
                    seriesPoint = new SeriesPoint(harmonicNumList[i] - (HARMONIC_NUMBER_DELTA +
                        MINIMAL_DELTA_FROM_MIDLLE_TO_LINE_END));
                    limitSeries.Points.Add(seriesPoint);

                    seriesPoint = new SeriesPoint(harmonicNumList[i] - HARMONIC_NUMBER_DELTA,
                        new double[] { valueLimit });
                    seriesPoint.Color = limitColor;
                    limitSeries.Points.Add(seriesPoint);
                }

                // The right end at h + 0.45 completes the flat segment; a NaN limit skips the
                // harmonic entirely, so its slot has no segment.
                seriesPoint = new SeriesPoint(harmonicNumList[i] + HARMONIC_NUMBER_DELTA,
                    new double[] { valueLimit });
                seriesPoint.Color = limitColor;
                limitSeries.Points.Add(seriesPoint);
            }
        }

        // Add limit series to the chart
        myChart.Series.Add(limitSeries);
    }

    /// <summary>
    /// Splits minValue..maxValue into equal slices and returns the bounds of slice index. With
    /// 0..100, 10 ranges and index 3, the width is 10 and the result is (30, 40). Zero ranges give
    /// an infinite or NaN width, not an exception, since the arithmetic is float.
    /// </summary>
    private Tuple<float, float> MapPointIndexToRange(float minValue, float maxValue, float numberOfRanges,
        float index)
    {
        float rangeWidth = (maxValue - minValue) / numberOfRanges;
        float start = minValue + rangeWidth * index;
        float end = start + rangeWidth;
        return new Tuple<float, float>(start, end);
    }

    /// <summary>
    /// Builds the chart title: wrapped over at most two lines, centred and docked on top, in bold
    /// 14 of the report font.
    /// </summary>
    private ChartTitle ChartTitleStyle(string chartTitle)
    {
        ChartTitle chartTitle1 = new ChartTitle();
        chartTitle1.Text = chartTitle;
        chartTitle1.WordWrap = true;
        chartTitle1.MaxLineCount = 2;
        chartTitle1.Alignment = StringAlignment.Center;
        chartTitle1.Dock = ChartTitleDockStyle.Top;
        chartTitle1.Font = new Font(_fontFamily, 14, FontStyle.Bold);
        chartTitle1.TextColor = Color.Black;
        // Uses the same margin as descriptions use before tables.
        chartTitle1.Indent = DESCRIPTION_TO_TABLE_MARGIN;
        return chartTitle1;
    }

    /// <summary>
    /// The charts' legend: under the diagram, centred, its items left to right in the report font.
    /// </summary>
    protected void LegendStyle(Legend legend)
    {
        legend.Visibility = DefaultBoolean.True;
        legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;
        legend.AlignmentVertical = LegendAlignmentVertical.BottomOutside;
        legend.Direction = LegendDirection.LeftToRight;
        legend.Font = new Font(_fontFamily, 8);
        legend.TextColor = Color.Black;
    }

    /// <summary>
    /// Draws the statistics of each parameter as bars: one bar per range of LowRange..HighRange
    /// split into numberOfRanges, its height the number of values in that range (the same in both
    /// statistics modes). Values that are not regular statistics draw no bars.
    /// </summary>
    public void AddStatisticsChart(List<StatisticsParameterValue> statisticsPrmsValue, string chartTitle,
        bool isChapterContainsSeveralCharts, BaseReportTask baseReport, StatisticsModeEnum statisticsMode, uint numberOfRanges)
    {
        // The number format culture from the localization settings drives how range bounds are
        // written in bar labels.
        var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
        var panel = new XRChart();
        Detail.Controls.Add(panel);
        // Unlike the harmonic chart's fixed 600, the height comes from GetChartHeight.
        panel.HeightF = GetChartHeight();
        panel.WidthF = _pageWidth;
        panel.LocationF = new PointF(0, DetailBandPostionY);
        // Advances the shared band position past this chart plus a 4-unit gap, as AddHarmonicChart
        // does.
        DetailBandPostionY += panel.HeightF + 4;

        // OfType filters out other statistic kinds, so they add no series at all.
        foreach (var paramValue in statisticsPrmsValue.OfType<RegularStatisticParameterValue>())
        {
            // A parameter with null Values adds no series, but later parameters are still drawn.
            if (paramValue.Values == null) { continue; }
            string unit = MsrPrmTranslator.GetMsrPrmUnits(paramValue.Parameter);
            // Precision follows the unit string, so every bar label of one parameter uses the same
            // number of decimals.
            ushort precision = BaseReportTask.GetValuePrecision(unit);
            var series = new Series(MsrPrmTranslator.GetMsrPrmNameForGraphLegend(paramValue.Parameter, true), ViewType.Bar);
            series.LabelsVisibility = DefaultBoolean.False;
            for (int i = 0; i < paramValue.Values.Count; i++)
            {
                // Bar i is labelled with slice i of LowRange..HighRange; with LowRange 0,
                // HighRange 100 and numberOfRanges 10, bar 3 spans 30 to 40.
                Tuple<float, float> range = MapPointIndexToRange(paramValue.LowRange, paramValue.HighRange, numberOfRanges, i);
                string argument = NumericFormatUtils.Format(range.Item1, unit, culture, precision) + " - " + NumericFormatUtils.Format(range.Item2, unit, culture, precision);
                // The argument is a string, so bars are placed as categories in the order added,
                // and the bar height is the stored count.
                series.Points.Add(new SeriesPoint(argument, new double[] { paramValue.Values[i] }));
            }
            panel.Series.Add(series);
        }

        // Title and legend are added after all series so the legend lists every series.
        panel.Titles.Add(ChartTitleStyle(chartTitle));
        LegendStyle(panel.Legend);
    }

    /// <summary>
    /// Picks a display scale from the magnitude of maxDataValue. The power gives the multiplier
    /// that values are scaled by, and a factor other than 1 also puts the power's prefix before the
    /// unit in the axis label.
    /// </summary>
    private static void GetMultByAndUnitPrefix(string unitType, float maxDataValue, out double multiplyBy,
        out string unitPrefixPatternY)
    {
        int valuePower = NumericFormatUtils.GetValuePower(maxDataValue);
        multiplyBy = BaseReportTask.GetMultiplyFactor(unitType, valuePower);
        // A factor of exactly 1 means no scaling, so the plain unit is used with no prefix.
        if (multiplyBy == 1)
        {
            unitPrefixPatternY = unitType;
        }
        else
        {
            string prefix = NumericFormatUtils.GetPrefixKey(valuePower);
            unitPrefixPatternY = prefix + unitType;
        }
    }

    /// <summary>
    /// Builds horizontal limit lines for one compliance parameter: orange dash-dot lines for target
    /// limits and red dashed lines for rule limits. Each line is titled with its time percent,
    /// translated label, scaled value and unit. Only rule limits widen maxValue and minValue.
    /// </summary>
    private static void AddChartLimits(CompliancePrmChartInfo compliancePrmData
        , float minDataValue
        , float maxDataValue
        , CultureInfo cultureInfoForNumberFormat
        , ushort numPrecision
        , double multiplyBy
        , bool isCapInd
        , string unitPrefixPattern
        , BaseReportTask baseReport
        , string preTranslationStr
        , out List<ConstantLine> constantLineList
        , ref float maxValue
        , ref float minValue)
    {
        #region Add Limit lines

        // Rule limit lists are indexed by the count of HighLimitList, so LowLimitList and
        // TimePercentList must be at least as long; the same holds for the target lists below.
        var ruleLimits = compliancePrmData.RuleLimits;
        var byTargetLimits = compliancePrmData.RuleLimitsByTarget;
        var ruleLimitsCount = ruleLimits.HighLimitList.Count;
        // Holds raw limit values that already have a line, so a later rule line on the same value
        // can move its title to the other side.
        HashSet<float> distinctLimitValues = new HashSet<float>();
        constantLineList = new List<ConstantLine>();

        for (int i = 0; i < byTargetLimits.HighLimitList.Count; i++)
        {
            // A NaN limit or a time percent of 0 draws no line.
            if (!float.IsNaN(byTargetLimits.HighLimitList[i]) && byTargetLimits.TimePercentList[i] != 0)
            {
                // Рисуем линию
                float highLimitByTarget = byTargetLimits.HighLimitList[i];
                ConstantLine constantLineByTargetHigh = new ConstantLine("Constant Line 1");
                constantLineList.Add(constantLineByTargetHigh);
                // constantLine.Title - теперь используется для вывода подписи
                double highLimitByTargetValue = highLimitByTarget * multiplyBy;
                // The line sits at the scaled value, matching the axis after multiplyBy; a limit
                // of 0.23 with multiplyBy 1000 lies at 230.
                constantLineByTargetHigh.AxisValue = highLimitByTargetValue;
                constantLineByTargetHigh.Visible = true;
                constantLineByTargetHigh.ShowInLegend = false;
                constantLineByTargetHigh.LegendText = "Some Threshold";
                constantLineByTargetHigh.ShowBehind = false;
                constantLineByTargetHigh.Title.Visible = true;
                // Looks up a key built from preTranslationStr, with a plain English default text.
                string translationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_TargetMaxLimit",
                    "target max limit");

                // Plain values use the shared unit label; in capacitive/inductive mode,
                // NormalizeToCapInd may convert the value and supplies its own unit text.
                if (isCapInd == false)
                {
                    string limitStr =
                        NumericFormatUtils.FormatPercentValueWithoutUnits(highLimitByTargetValue, cultureInfoForNumberFormat,
                            numPrecision);
                    string value = byTargetLimits.TimePercentList[i] + "% " + translationStr + " " + limitStr +
                                    unitPrefixPattern;
                    constantLineByTargetHigh.Title.Text = value;
                }
                else
                {
                    string unitWithPrefixStr = null;
                    double convertedLimitValue = highLimitByTargetValue;
                    // unitWithPrefixStr starts null, and whatever NormalizeToCapInd returns in it
                    // ends the title.
                    CommonChartUtils.NormalizeToCapInd(ref unitWithPrefixStr, ref convertedLimitValue,
                        PowerFactorDisplayModeEnum.kActualDisplay,
                        false);
                    string limitStr = NumericFormatUtils.FormatPercentValueWithoutUnits(convertedLimitValue,
                        cultureInfoForNumberFormat, numPrecision);
                    string value = byTargetLimits.TimePercentList[i] + "% " + translationStr + " " + limitStr +
                                    unitWithPrefixStr;
                    constantLineByTargetHigh.Title.Text = value;
                }

                constantLineByTargetHigh.Title.TextColor = Color.DarkOrange;
                constantLineByTargetHigh.Title.EnableAntialiasing = DefaultBoolean.False;
                constantLineByTargetHigh.Title.Font = new Font(_fontFamily, 8, FontStyle.Regular);

                // The target high limit title sits above its line, while the target low limit
                // title goes below.
                constantLineByTargetHigh.Title.ShowBelowLine = false;
                constantLineByTargetHigh.Color = Color.DarkOrange;
                constantLineByTargetHigh.LineStyle.DashStyle = DashStyle.DashDot; //Set line to dashed
                constantLineByTargetHigh.LineStyle.Thickness = 1; //Set line thickness
                // The raw, unscaled value is recorded, so later comparisons are made before
                // scaling.
                distinctLimitValues.Add(highLimitByTarget);
            }

            // Checked on its own, so one index can draw a high line, a low line, both or neither.
            if (!float.IsNaN(byTargetLimits.LowLimitList[i]) && byTargetLimits.TimePercentList[i] != 0)
            {
                float lowLimitByTarget = byTargetLimits.LowLimitList[i];
                ConstantLine constantLine = new ConstantLine("Constant Line 1");
                constantLineList.Add(constantLine);
                // constantLine.Title - теперь используется для вывода подписи
                double lowLimitByTargetValue = lowLimitByTarget * multiplyBy;
                constantLine.AxisValue = lowLimitByTargetValue;
                constantLine.Visible = true;
                constantLine.ShowInLegend = false;
                constantLine.LegendText = "Some Threshold";
                constantLine.ShowBehind = false;
                constantLine.Title.Visible = true;
                string translationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_TargetMinLimit",
                    "min limit");

                if (isCapInd == false)
                {
                    string limitStr =
                        NumericFormatUtils.FormatPercentValueWithoutUnits(lowLimitByTargetValue, cultureInfoForNumberFormat,
                            numPrecision);
                    string value = byTargetLimits.TimePercentList[i] + "% " + translationStr + " " + limitStr +
                                    unitPrefixPattern;
                    constantLine.Title.Text = value;
                }
                else
                {
                    string unitWithPrefixStr = null;
                    double convertedLimitValue = lowLimitByTargetValue;
                    CommonChartUtils.NormalizeToCapInd(ref unitWithPrefixStr, ref convertedLimitValue,
                        PowerFactorDisplayModeEnum.kActualDisplay,
                        false);
                    string limitStr = NumericFormatUtils.FormatPercentValueWithoutUnits(convertedLimitValue,
                        cultureInfoForNumberFormat, numPrecision);
                    string value = byTargetLimits.TimePercentList[i] + "% " + translationStr + " " + limitStr +
                                    unitWithPrefixStr;
                    constantLine.Title.Text = value;
                }

                constantLine.Title.TextColor = Color.DarkOrange;
                constantLine.Title.Antialiasing = false;
                constantLine.Title.Font = new Font(_fontFamily, 8, FontStyle.Regular);
                constantLine.Title.ShowBelowLine = true;

                constantLine.Color = Color.DarkOrange;
                constantLine.LineStyle.DashStyle = DashStyle.DashDot; //Set line to dashed
                constantLine.LineStyle.Thickness = 1; //Set line thickness
                distinctLimitValues.Add(lowLimitByTarget);
            }
        }

        // Rule limits come after target limits so distinctLimitValues already holds every drawn
        // target value when titles are aligned.
        for (int i = 0; i < ruleLimitsCount; i++)
        {
            // Рисуем линию максимального лимита
            if (!float.IsNaN(ruleLimits.HighLimitList[i]) && ruleLimits.TimePercentList[i] != 0)
            {
                float limitValue = ruleLimits.HighLimitList[i];
                ConstantLine constantLine = new ConstantLine("Constant Line 1");
                constantLineList.Add(constantLine);
                // constantLine.Title - теперь используется для вывода подписи
                float curMaxValue = maxDataValue < limitValue ? limitValue : maxDataValue;
                if (maxValue < curMaxValue) maxValue = curMaxValue;
                // The bound tracks the raw limit, and only the line position and title use the
                // scaled value.
                double limitValueRecalculated = limitValue * multiplyBy;
                constantLine.AxisValue = limitValueRecalculated;
                constantLine.Visible = true;
                constantLine.ShowInLegend = false;
                constantLine.LegendText = "Some Threshold";
                constantLine.ShowBehind = false;
                constantLine.Title.Visible = true;
                string translationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_MaxLimit",
                    "max limit");

                if (isCapInd == false)
                {
                    string limitStr =
                        NumericFormatUtils.FormatPercentValueWithoutUnits(limitValueRecalculated, cultureInfoForNumberFormat,
                            numPrecision);
                    string value = ruleLimits.TimePercentList[i] + "% " + translationStr + " " + limitStr +
                                    unitPrefixPattern;
                    constantLine.Title.Text = value;
                }
                else
                {
                    string unitWithPrefixStr = null;
                    double convertedLimitValue = limitValueRecalculated;
                    CommonChartUtils.NormalizeToCapInd(ref unitWithPrefixStr, ref convertedLimitValue,
                        PowerFactorDisplayModeEnum.kActualDisplay,
                        false);
                    string limitStr = NumericFormatUtils.FormatPercentValueWithoutUnits(convertedLimitValue,
                        cultureInfoForNumberFormat, numPrecision);
                    string value = ruleLimits.TimePercentList[i] + "% " + translationStr + " " + limitStr +
                                    unitWithPrefixStr;
                    constantLine.Title.Text = value;
                }

                // Rule limit titles are red, apart from the orange target titles; this high limit
                // title is placed below its line.
                constantLine.Title.TextColor = Color.Red;
                constantLine.Title.Antialiasing = false;
                constantLine.Title.Font = new Font(_fontFamily, 8, FontStyle.Regular);
                constantLine.Title.ShowBelowLine = true;

                // When a line with the same raw value already exists, the title goes to the right
                // so the two titles do not overlap; otherwise it stays on the left.
                if (distinctLimitValues.Contains(limitValue))
                {
                    constantLine.Title.Alignment = ConstantLineTitleAlignment.Far; // right alignment
                }
                else
                {
                    constantLine.Title.Alignment = ConstantLineTitleAlignment.Near; // left alignment
                }

                constantLine.Color = Color.Red;
                constantLine.LineStyle.DashStyle = DashStyle.Dash; //Set line to dashed
                constantLine.LineStyle.Thickness = 1; //Set line thickness
                // Recording the value lets a later low line on the same value move its title to
                // the right.
                distinctLimitValues.Add(limitValue);
            }

            // рисуем линию минимального лимита
            if (!float.IsNaN(ruleLimits.LowLimitList[i]) && ruleLimits.TimePercentList[i] != 0)
            {
                float lowLimitValue = ruleLimits.LowLimitList[i];
                ConstantLine constantLine = new ConstantLine("Constant Line 1");
                constantLineList.Add(constantLine);
                // constantLine.Title - теперь используется для вывода подписи
                float curMinValue = minDataValue < lowLimitValue ? minDataValue : lowLimitValue;
                if (curMinValue < minValue) minValue = curMinValue;
                double lowLimitValueRecalculated = lowLimitValue * multiplyBy;
                constantLine.AxisValue = lowLimitValueRecalculated;
                constantLine.Visible = true;
                constantLine.ShowInLegend = false;
                constantLine.LegendText = "Some Threshold";
                constantLine.ShowBehind = false;
                constantLine.Title.Visible = true;
                string translationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_MinLimit",
                    "min limit");

                if (isCapInd == false)
                {
                    string limitStr =
                        NumericFormatUtils.FormatPercentValueWithoutUnits(lowLimitValueRecalculated, cultureInfoForNumberFormat,
                            numPrecision);
                    string value = ruleLimits.TimePercentList[i] + "% " + translationStr + " " + limitStr +
                                    unitPrefixPattern;
                    constantLine.Title.Text = value;
                }
                else
                {
                    string unitWithPrefixStr = null;
                    double convertedLimitValue = lowLimitValueRecalculated;
                    CommonChartUtils.NormalizeToCapInd(ref unitWithPrefixStr, ref convertedLimitValue,
                        PowerFactorDisplayModeEnum.kActualDisplay,
                        false);
                    string limitStr = NumericFormatUtils.FormatPercentValueWithoutUnits(convertedLimitValue,
                        cultureInfoForNumberFormat, numPrecision);
                    string value = ruleLimits.TimePercentList[i] + "% " + translationStr + " " + limitStr +
                                    unitWithPrefixStr;
                    constantLine.Title.Text = value;
                }

                constantLine.Title.TextColor = Color.Red;
                constantLine.Title.Antialiasing = false;
                constantLine.Title.Font = new Font(_fontFamily, 8, FontStyle.Regular);
                // The rule low title sits above its line, the reverse of the rule high title.
                constantLine.Title.ShowBelowLine = false;

                // Exact float match against earlier values, including this index's high limit if
                // the two are equal.
                if (distinctLimitValues.Contains(lowLimitValue))
                {
                    constantLine.Title.Alignment = ConstantLineTitleAlignment.Far; // right alignment
                }
                else
                {
                    constantLine.Title.Alignment = ConstantLineTitleAlignment.Near; // left alignment
                }

                constantLine.Color = Color.Red;
                constantLine.LineStyle.DashStyle = DashStyle.Dash; //Set line to dashed
                constantLine.LineStyle.Thickness = 1; //Set line thickness
                distinctLimitValues.Add(lowLimitValue);
            }
        }

        #endregion
    }
}
