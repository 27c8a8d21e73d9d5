/*
 * Lays out grid-compliance results as report controls: a probability table with pre-production,
 * production, farm contribution, GPS limit and result rows, a per-harmonic allowance table, a
 * sequence-fail table, a daily table over time ranges, and a farm contribution bar chart with
 * stepped limit lines. Most builders read the shared vertical cursor base.DetailBandPostionY for
 * the top of each new control and add the height they used, while AddSequenceTable returns its
 * table and leaves the cursor where it was. Tables are opened with BeginInit, filled row by row
 * and closed with EndInit, and a table shared across transposed sections stays open until the next
 * block starts or the method ends. Captions come from translation keys built on the caller's
 * prefix, numbers are formatted in the culture from LocalizationSettings, and the limit-line
 * helper scales every limit by one factor chosen from the largest data value.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Drawing.Printing;
using FENROBEX.PowerQuality.Enums;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;
using FENROBEX.PowerQuality;
using FENROBEX.CommonReport.Enums;
using FENROBEX.PowerQuality.Priredor.Results;
using FENROBEX.PowerQuality.Priredor;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Report section for a wind farm's grid-connection compliance. Each public Add method writes
    /// its controls into the Detail band at base.DetailBandPostionY and then advances that
    /// position, so the calls must run in the order the sections should appear on the page.
    /// </summary>
    public class PriredorStatisticParamReport : StatisticParamReportBase
    {
        #region Addhoc Constants

        /// <summary>
        /// Used both as the chart title indent and as the gap between a description and its table.
        /// </summary>
        private const int DESCRIPTION_TO_TABLE_MARGIN = 10;

        /// <summary>
        /// The same name is used to look the label up again in BeforePrintFarmContributionTable, so
        /// the two names must stay as they are.
        /// </summary>
        private const string FARM_CONTRIBUTION_TABLE_NAME = "farmContributionTable";
        /// <summary>
        /// Assigned to every farm contribution caption label that AddPriredorProbTable creates,
        /// which means one label per stacked block when sections are not transposed. When several
        /// blocks are built, several labels carry this same name, so a lookup by name cannot tell
        /// those blocks' labels apart and always lands on one of them.
        /// </summary>
        private const string FARM_CONTRIBUTION_LABEL_NAME = "farmContributionLabel";
        /// <summary>
        /// Shown when a farm contribution is NaN and the result is not Pass. A NaN contribution
        /// with a Pass result is left blank instead.
        /// </summary>
        private const string UNABLE_TO_CALCULATE_SIGN = "--";

        #endregion Addhoc Constants
        /// <summary>
        /// Only Dispose reads this container in the code here. Dispose releases it when it is not
        /// null and then hands over to the base class in either case.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The constructor does no setup of its own beyond passing the style collection and side
        /// margin to the base class. The page width and the Detail band cursor read by the builders
        /// below are not set here.
        /// </summary>
        public PriredorStatisticParamReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin)
          : base(styleContainer, sideMargin)
        {
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent(IEnumerable<XRControlStyle> styleContainer)
        {
            this.topMarginBand1 = new DevExpress.XtraReports.UI.TopMarginBand();
            this.detailBand1 = new DevExpress.XtraReports.UI.DetailBand();
            this.bottomMarginBand1 = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.PageHeader = new DevExpress.XtraReports.UI.PageHeaderBand();
            this.PageFooter = new DevExpress.XtraReports.UI.PageFooterBand();
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            foreach (XRControlStyle style in styleContainer)
                this.StyleSheet.Add(style);
            //
            // topMarginBand1
            //
            this.topMarginBand1.Name = "topMarginBand1";
            //
            // detailBand1
            //
            this.detailBand1.Name = "detailBand1";
            //
            // bottomMarginBand1
            //
            this.bottomMarginBand1.Name = "bottomMarginBand1";
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
                    this.PageHeader,
                    this.PageFooter,
                    this.Detail,
                    this.ReportHeader,
                    this.topMarginBand1,
                    this.detailBand1,
                    this.bottomMarginBand1});
            this.Version = "13.2";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a bold title of at most two lines, docked to the top of a chart and indented by
        /// the table margin.
        /// </summary>
        private ChartTitle ChartTitleStyle(string chartTitle)
        {
            // A new ChartTitle is built on every call, so each chart owns its own title object and
            // changing the text or font of one title does not affect another chart.
            ChartTitle title1 = new ChartTitle();
            title1.Text = chartTitle;
            title1.WordWrap = true;
            // WordWrap together with MaxLineCount 2 lets a long translated title break onto a
            // second line instead of running past the chart width.
            title1.MaxLineCount = 2;
            title1.Alignment = StringAlignment.Center;
            title1.Dock = ChartTitleDockStyle.Top;
            // The font and color are fixed in code instead of taken from the report style sheet,
            // so chart titles stay Tahoma 14 bold black whatever styles were handed to the
            // constructor.
            title1.Font = new Font("Tahoma", 14F, FontStyle.Bold);
            title1.TextColor = Color.Black;
            title1.Indent = DESCRIPTION_TO_TABLE_MARGIN;

            return title1;
        }

        /// <summary>
        /// Works out a scale factor and a prefixed unit from the largest value to be drawn. When
        /// the factor is 1 the unit has no prefix. Otherwise the prefix key for the value's power
        /// is put in front of the unit, so a factor below 1 gives something like "mV".
        /// </summary>
        private static void GetMultByAndUnitPrefix(string unitType, float maxDataValue,  out double multiplyBy, out string unitPrefixPatternY)
        {
            // The power of the largest value alone sets the prefix, so every value on the axis
            // shares one scale.
            int valuePower = NumericFormatUtils.GetValuePower(maxDataValue);
            // GetMultiplyFactor takes both the unit and the power, so two units with the same
            // largest value can still get different factors. The factor returned here is the one
            // every plotted value and every limit must be multiplied by so they share one axis
            // scale.
            multiplyBy = BaseReportTask.GetMultiplyFactor(unitType, valuePower);
            // A factor of exactly 1 marks the case with no rescaling, so the plain unit text is
            // returned with no prefix key in front of it.
            if (multiplyBy==1)
            {
                unitPrefixPatternY = unitType;
            }
            else
            {
                // The prefix key comes from the same power that picked the factor, so the unit
                // label and the scaled numbers refer to the same power. Changing one of the two
                // calls without the other would make the axis label disagree with its values.
                string keyForPrefix = NumericFormatUtils.GetPrefixKey(valuePower);
                unitPrefixPatternY = keyForPrefix + unitType;//eg mV
            }      
        }
        
        /// <summary>
        /// Adds dashed horizontal limit lines to a chart. Orange dash-dot lines are drawn first for
        /// the target limits, then red dashed lines for the rule limits. Limit values are
        /// multiplied by multiplyBy so they match the scaled axis. maxValue and minValue grow only
        /// to cover rule limits; target limits never widen the range.
        /// </summary>
        private static void AddChartLimits(CompliancePrmChartInfo compliancePrmData, float minDataValue, float maxDataValue, CultureInfo cultureInfoForNumberFormat, ushort numPrecision, double multiplyBy, string unitPrefixPattern, BaseReportTask baseReport, string preTranslationStr, out List<ConstantLine> constantLineList, ref float maxValue, ref float minValue)
        {
            // RuleLimits feeds the red dashed lines drawn in the second loop. They are the only
            // lines that can move the ref maxValue and minValue outward.
            RuleMinMaxLimits ruleLimits = compliancePrmData.RuleLimits;
            // RuleLimitsByTarget feeds the orange dash-dot lines drawn in the first loop. Those
            // lines get a position and a title but leave the ref range values as they were.
            RuleMinMaxLimits ruleLimitsByTarget = compliancePrmData.RuleLimitsByTarget;
            // Only the rule list's count bounds the second loop. Its low, high and time-percent
            // lists are read at the same index, so they must all be at least this long.
            int numOfRules = ruleLimits.HighLimitList.Count;
            // Holds every limit value already drawn. A red title whose value is already here goes
            // to the far end of its line so the two titles do not print on top of each other.
            HashSet<float> limits = new HashSet<float>(); 
            // Each call starts a fresh out list. Lines are appended in drawing order: for each
            // target rule its high line then its low line, then for each rule its high line then
            // its low line. Skipped limits leave no entry, so list indices do not map back to rule
            // indices.
            constantLineList = new List<ConstantLine>();

            // This loop is bounded by the target high list alone and reads the target low and
            // time-percent lists at the same index. Those two lists must therefore be at least as
            // long as the target high list, or the index read throws.
            for (int i = 0; i < ruleLimitsByTarget.HighLimitList.Count; i++)
            {
               
                // A rule with a NaN limit or a zero time percent gets no line. The same check
                // applies to every block below.
                if (!float.IsNaN(ruleLimitsByTarget.HighLimitList[i]) && ruleLimitsByTarget.TimePercentList[i]!=0)
                {
                    float highLimit = ruleLimitsByTarget.HighLimitList[i];
                    // Every line in this method is created with the same name, so lines are told
                    // apart only by their place in constantLineList, never by their name.
                    ConstantLine limitLineHigh = new ConstantLine("Constant Line 1");
                    constantLineList.Add(limitLineHigh);

                    // The limit is scaled into axis units. Example: a high limit of 0.0012 with
                    // multiplyBy 1000 gives an axis value of 1.2, which puts the line at the same
                    // height as data values scaled by the same factor.
                    double multipliedHighLimit = highLimit * multiplyBy;
                    // Formatted from the scaled value with numPrecision digits in the given
                    // culture, so the number in the title matches the axis labels. The unit text
                    // with its prefix is appended separately when the title is built below.
                    string highLimitStr = NumericFormatUtils.FormatPercentValueWithoutUnits(multipliedHighLimit, cultureInfoForNumberFormat, numPrecision);
                    limitLineHigh.AxisValue = multipliedHighLimit;
                    limitLineHigh.Visible = true;
                    // The lines are kept out of the legend, so the LegendText set on the next line
                    // is not displayed while ShowInLegend stays off.
                    limitLineHigh.ShowInLegend = false;
                    limitLineHigh.LegendText = "Some Threshold";
                    // With ShowBehind off the line is drawn over the series, so a bar or data line
                    // at the same height does not hide the limit.
                    limitLineHigh.ShowBehind = false;
                    limitLineHigh.Title.Visible = true;
                    string maxStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_TargetMaxLimit", "target max limit");
                    // The title reads "<time %>% <label> <scaled value><unit>", for example "95%
                    // target max limit 1.20mV".
                    limitLineHigh.Title.Text = ruleLimitsByTarget.TimePercentList[i] + "% " + maxStr + " " + highLimitStr + unitPrefixPattern;
                    // The orange title and line color set target limits apart from the red rule
                    // limits drawn in the second loop.
                    limitLineHigh.Title.TextColor = Color.DarkOrange;
                    limitLineHigh.Title.Antialiasing = false;
                    limitLineHigh.Title.Font = new Font("Tahoma", 8, FontStyle.Regular);
                    // High-limit titles sit above their line and low-limit titles sit below it,
                    // which keeps them apart when the two limits are close.
                    limitLineHigh.Title.ShowBelowLine = false;
                    limitLineHigh.Color = Color.DarkOrange;
                    // DashDot is used for target lines and plain Dash for rule lines, so the two
                    // kinds can still be told apart on a print without color.
                    limitLineHigh.LineStyle.DashStyle = DashStyle.DashDot;
                    limitLineHigh.LineStyle.Thickness = 1;

                    // The raw, unscaled limit is stored. The rule loop also checks raw values
                    // against this set, so the overlap test does not depend on multiplyBy.
                    limits.Add(highLimit);
                }
                
                // The low limit is checked on its own, so a target rule can produce a high line, a
                // low line, both or neither. The time-percent test is the same one used for the
                // high limit.
                if (!float.IsNaN(ruleLimitsByTarget.LowLimitList[i]) && ruleLimitsByTarget.TimePercentList[i] != 0)
                {
                    float lowLimit = ruleLimitsByTarget.LowLimitList[i];
                    ConstantLine limitLineLow = new ConstantLine("Constant Line 1");
                    constantLineList.Add(limitLineLow);

                    // Scaled the same way as the high limit. Example: 0.0008 with multiplyBy 1000
                    // gives 0.8 on the axis.
                    double multipliedLowLimit = lowLimit * multiplyBy;
                    limitLineLow.AxisValue = multipliedLowLimit;
                    string lowLimitStr = NumericFormatUtils.FormatPercentValueWithoutUnits(multipliedLowLimit, cultureInfoForNumberFormat, numPrecision);
                    limitLineLow.Visible = true;
                    limitLineLow.ShowInLegend = false;
                    limitLineLow.LegendText = "Some Threshold";
                    limitLineLow.ShowBehind = false;
                    limitLineLow.Title.Visible = true;
                    string minStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_TargetMinLimit", "min limit");
                    limitLineLow.Title.Text = ruleLimitsByTarget.TimePercentList[i] + "% " + minStr + " " + lowLimitStr + unitPrefixPattern;
                    limitLineLow.Title.TextColor = Color.DarkOrange;
                    limitLineLow.Title.Antialiasing = false;
                    limitLineLow.Title.Font = new Font("Tahoma", 8, FontStyle.Regular);
                    limitLineLow.Title.ShowBelowLine = true;
                    limitLineLow.Color = Color.DarkOrange;
                    limitLineLow.LineStyle.DashStyle = DashStyle.DashDot;
                    limitLineLow.LineStyle.Thickness = 1;

                    // High and low values share one set. A later rule line whose value equals any
                    // earlier target value, high or low, has its title moved to the far end.
                    limits.Add(lowLimit);
                }
            }

            // Rule limits are drawn after all target limits, so every target value is already in
            // the set when rule titles choose their alignment.
            for (int i = 0; i < numOfRules; i++)
            {
                // The same skip rule as the target loop: a NaN high limit or a time percent of
                // exactly zero adds no line and does not widen the range.
                if (!float.IsNaN(ruleLimits.HighLimitList[i]) && ruleLimits.TimePercentList[i]!=0)
                {
                    float highLimit = ruleLimits.HighLimitList[i];
                    ConstantLine limitLineHigh = new ConstantLine("Constant Line 1");
                    constantLineList.Add(limitLineHigh);
                    // The axis maximum must reach the higher of the data maximum and this limit,
                    // so the red line is never drawn off the chart. For example, data max 3 with
                    // limit 5 raises maxValue to 5.
                    float tempVlaue = maxDataValue < highLimit ? highLimit : maxDataValue;
                    // maxValue only ever rises here. If the caller passed in a value already
                    // larger than both the data maximum and this limit, that value is kept.
                    if (maxValue < tempVlaue)
                    {
                        maxValue = tempVlaue;
                    }
                    // The range check above works on unscaled values, while the line itself is
                    // placed at the scaled value.
                    double multipliedHighLimit = highLimit * multiplyBy;
                    limitLineHigh.AxisValue = multipliedHighLimit;
                    limitLineHigh.Visible = true;
                    limitLineHigh.ShowInLegend = false;
                    limitLineHigh.LegendText = "Some Threshold";
                    limitLineHigh.ShowBehind = false;
                    string highLimitStr = NumericFormatUtils.FormatPercentValueWithoutUnits(multipliedHighLimit, cultureInfoForNumberFormat, numPrecision);
                    limitLineHigh.Title.Visible = true;
                    // Rule titles use the _MaxLimit and _MinLimit keys, while target titles use
                    // _TargetMaxLimit and _TargetMinLimit, so the two kinds can be worded
                    // differently per language.
                    string maxStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_MaxLimit", "max limit");
                    limitLineHigh.Title.Text = ruleLimits.TimePercentList[i] + "% "+ maxStr + " " + highLimitStr + unitPrefixPattern;
                    limitLineHigh.Title.TextColor = Color.Red;
                    limitLineHigh.Title.Antialiasing = false;
                    limitLineHigh.Title.Font = new Font("Tahoma", 8, FontStyle.Regular);
                    // Rule titles sit on the opposite side from target titles: rule highs below
                    // their line and rule lows above, while target highs sit above and target lows
                    // below.
                    limitLineHigh.Title.ShowBelowLine = true;
                    // Alignment is chosen before this limit is added to the set, so only lines
                    // drawn earlier with the same value push this title to the far end.
                    if (limits.Contains(highLimit))
                    {
                        // Far alignment moves this title to the other end of the line from the
                        // near-aligned rule titles. Example: a target high of 1.5 drawn first puts
                        // the title of a rule high of 1.5 at the far end.
                        limitLineHigh.Title.Alignment = ConstantLineTitleAlignment.Far;
                    }
                    else
                    {
                        limitLineHigh.Title.Alignment = ConstantLineTitleAlignment.Near;
                    }
                    limitLineHigh.Color = Color.Red;
                    limitLineHigh.LineStyle.DashStyle = DashStyle.Dash;
                    limitLineHigh.LineStyle.Thickness = 1;

                    // Adding the value only after the alignment check means a further rule at a
                    // later index with the same value also goes to the far end, not just the first
                    // repeat.
                    limits.Add(highLimit);
                    
                }

                if (!float.IsNaN(ruleLimits.LowLimitList[i]) && ruleLimits.TimePercentList[i] != 0)
                {
                    // Mirrors the rule high block using the low list. A NaN low limit or a zero
                    // time percent again adds no line and leaves minValue unchanged.
                    float lowLimit = ruleLimits.LowLimitList[i];
                    ConstantLine limitLineLow = new ConstantLine("Constant Line 1");
                    constantLineList.Add(limitLineLow);
                    // Mirrors the high-limit case: the axis minimum is lowered to the smaller of
                    // the data minimum and this limit.
                    float tempVlaue = minDataValue < lowLimit ? minDataValue : lowLimit;
                    // minValue only ever falls here. A smaller value passed in by the caller is
                    // kept.
                    if (tempVlaue < minValue)
                    {
                        minValue = tempVlaue;
                    }
                    double multipliedLowLimit = lowLimit * multiplyBy;
                    string lowLimitStr = NumericFormatUtils.FormatPercentValueWithoutUnits(multipliedLowLimit, cultureInfoForNumberFormat, numPrecision);
                    limitLineLow.AxisValue = multipliedLowLimit;
                    limitLineLow.Visible = true;
                    limitLineLow.ShowInLegend = false;
                    limitLineLow.LegendText = "Some Threshold";
                    limitLineLow.ShowBehind = false;
                    limitLineLow.Title.Visible = true;
                    string lowStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_MinLimit", "min limit");
                    limitLineLow.Title.Text = ruleLimits.TimePercentList[i] + "% " + lowStr + " " + lowLimitStr + unitPrefixPattern;
                    limitLineLow.Title.TextColor = Color.Red;
                    limitLineLow.Title.Antialiasing = false;
                    limitLineLow.Title.Font = new Font("Tahoma", 8, FontStyle.Regular);
                    limitLineLow.Title.ShowBelowLine = false;
                    // Example: a target low of 0.9 followed by a rule low of 0.9 puts this title
                    // at the far end, while a rule low of 0.85 with no earlier match stays near.
                    if (limits.Contains(lowLimit))
                    {
                        limitLineLow.Title.Alignment = ConstantLineTitleAlignment.Far;
                    }
                    else
                    {
                        limitLineLow.Title.Alignment = ConstantLineTitleAlignment.Near;
                    }
                    limitLineLow.Color = Color.Red;
                    limitLineLow.LineStyle.DashStyle = DashStyle.Dash;
                    limitLineLow.LineStyle.Thickness = 1;

                    // Recorded so that a later rule with the same value, high or low, also moves
                    // its title to the far end.
                    limits.Add(lowLimit);
                }
            }
        }

        /// <summary>
        /// Sets up the harmonic chart axes. The X axis has one grid step per harmonic with an
        /// offset of 1, so ticks fall on whole harmonic numbers.
        /// </summary>
        private static void UpdateAxisAppearenceHarmonic(XYDiagram diagram, string unitType, string chartTitle, int maxHarmonicNum)
        {
            // The chart title text becomes the X axis title here, and the title is made visible
            // explicitly.
            diagram.AxisX.Title.Text = chartTitle;
            diagram.AxisX.Title.Visibility = DefaultBoolean.True;
            // The unit follows the value with no space between them, so a value of 2 with unit V
            // prints as 2V. Any scale prefix must already be part of unitType, since nothing here
            // adds one.
            diagram.AxisY.Label.TextPattern = "{V}" + unitType;
            // A side margin of one axis unit leaves room on both sides of the first and last
            // harmonic so their bars are not cut at the plot edge.
            diagram.AxisX.VisualRange.SideMarginsValue = 1;
            // Grid spacing 1 with the offset of 1 below gives one grid line at every whole
            // harmonic number starting from 1, which is where the bars sit.
            diagram.AxisX.NumericScaleOptions.GridSpacing = 1;
            // Minor tick marks are hidden, since no values lie between two harmonic numbers.
            diagram.AxisX.Tickmarks.MinorVisible = false;
            diagram.AxisX.NumericScaleOptions.GridOffset = 1;

            // Custom labels "1".."N" are added only when the highest harmonic is exactly 25, 40 or
            // 50. Any other count keeps the default numeric labels.
            if (25 == maxHarmonicNum)
            {
                // Labels are added in ascending order, so each label's list index is one less than
                // the number it shows. The AxisValue assignments below rely on that index order.
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("2"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("4"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("5"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("6"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("7"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("8"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("9"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("11"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("12"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("13"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("14"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("15"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("16"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("17"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("18"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("19"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("20"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("21"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("22"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("23"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("24"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("25"));

                // Each label index is one less than its harmonic: label k sits at axis value k+1.
                diagram.AxisX.CustomLabels[0].AxisValue = 1;
                diagram.AxisX.CustomLabels[1].AxisValue = 2;
                diagram.AxisX.CustomLabels[2].AxisValue = 3;
                diagram.AxisX.CustomLabels[3].AxisValue = 4;
                diagram.AxisX.CustomLabels[4].AxisValue = 5;
                diagram.AxisX.CustomLabels[5].AxisValue = 6;
                diagram.AxisX.CustomLabels[6].AxisValue = 7;
                diagram.AxisX.CustomLabels[7].AxisValue = 8;
                diagram.AxisX.CustomLabels[8].AxisValue = 9;
                diagram.AxisX.CustomLabels[9].AxisValue = 10;
                diagram.AxisX.CustomLabels[10].AxisValue = 11;
                diagram.AxisX.CustomLabels[11].AxisValue = 12;
                diagram.AxisX.CustomLabels[12].AxisValue = 13;
                diagram.AxisX.CustomLabels[13].AxisValue = 14;
                diagram.AxisX.CustomLabels[14].AxisValue = 15;
                diagram.AxisX.CustomLabels[15].AxisValue = 16;
                diagram.AxisX.CustomLabels[16].AxisValue = 17;
                diagram.AxisX.CustomLabels[17].AxisValue = 18;
                diagram.AxisX.CustomLabels[18].AxisValue = 19;
                diagram.AxisX.CustomLabels[19].AxisValue = 20;
                diagram.AxisX.CustomLabels[20].AxisValue = 21;
                diagram.AxisX.CustomLabels[21].AxisValue = 22;
                diagram.AxisX.CustomLabels[22].AxisValue = 23;
                diagram.AxisX.CustomLabels[23].AxisValue = 24;
                diagram.AxisX.CustomLabels[24].AxisValue = 25;
            }
            else if (40 == maxHarmonicNum)
            {
                // The same pattern as the 25 case, continued to 40. The index-based AxisValue
                // assignments below assume these are the only custom labels on this axis.
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("2"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("4"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("5"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("6"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("7"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("8"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("9"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("11"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("12"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("13"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("14"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("15"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("16"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("17"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("18"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("19"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("20"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("21"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("22"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("23"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("24"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("25"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("26"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("27"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("28"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("29"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("30"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("31"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("32"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("33"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("34"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("35"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("36"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("37"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("38"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("39"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("40"));

                diagram.AxisX.CustomLabels[0].AxisValue = 1;
                diagram.AxisX.CustomLabels[1].AxisValue = 2;
                diagram.AxisX.CustomLabels[2].AxisValue = 3;
                diagram.AxisX.CustomLabels[3].AxisValue = 4;
                diagram.AxisX.CustomLabels[4].AxisValue = 5;
                diagram.AxisX.CustomLabels[5].AxisValue = 6;
                diagram.AxisX.CustomLabels[6].AxisValue = 7;
                diagram.AxisX.CustomLabels[7].AxisValue = 8;
                diagram.AxisX.CustomLabels[8].AxisValue = 9;
                diagram.AxisX.CustomLabels[9].AxisValue = 10;
                diagram.AxisX.CustomLabels[10].AxisValue = 11;
                diagram.AxisX.CustomLabels[11].AxisValue = 12;
                diagram.AxisX.CustomLabels[12].AxisValue = 13;
                diagram.AxisX.CustomLabels[13].AxisValue = 14;
                diagram.AxisX.CustomLabels[14].AxisValue = 15;
                diagram.AxisX.CustomLabels[15].AxisValue = 16;
                diagram.AxisX.CustomLabels[16].AxisValue = 17;
                diagram.AxisX.CustomLabels[17].AxisValue = 18;
                diagram.AxisX.CustomLabels[18].AxisValue = 19;
                diagram.AxisX.CustomLabels[19].AxisValue = 20;
                diagram.AxisX.CustomLabels[20].AxisValue = 21;
                diagram.AxisX.CustomLabels[21].AxisValue = 22;
                diagram.AxisX.CustomLabels[22].AxisValue = 23;
                diagram.AxisX.CustomLabels[23].AxisValue = 24;
                diagram.AxisX.CustomLabels[24].AxisValue = 25;
                diagram.AxisX.CustomLabels[25].AxisValue = 26;
                diagram.AxisX.CustomLabels[26].AxisValue = 27;
                diagram.AxisX.CustomLabels[27].AxisValue = 28;
                diagram.AxisX.CustomLabels[28].AxisValue = 29;
                diagram.AxisX.CustomLabels[29].AxisValue = 30;
                diagram.AxisX.CustomLabels[30].AxisValue = 31;
                diagram.AxisX.CustomLabels[31].AxisValue = 32;
                diagram.AxisX.CustomLabels[32].AxisValue = 33;
                diagram.AxisX.CustomLabels[33].AxisValue = 34;
                diagram.AxisX.CustomLabels[34].AxisValue = 35;
                diagram.AxisX.CustomLabels[35].AxisValue = 36;
                diagram.AxisX.CustomLabels[36].AxisValue = 37;
                diagram.AxisX.CustomLabels[37].AxisValue = 38;
                diagram.AxisX.CustomLabels[38].AxisValue = 39;
                diagram.AxisX.CustomLabels[39].AxisValue = 40;
            }
            else if (50 == maxHarmonicNum)
            {
                // The same pattern again, for 50 harmonics, with labels and axis values assigned
                // in the same index order.
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("1"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("2"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("3"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("4"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("5"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("6"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("7"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("8"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("9"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("10"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("11"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("12"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("13"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("14"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("15"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("16"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("17"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("18"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("19"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("20"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("21"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("22"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("23"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("24"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("25"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("26"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("27"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("28"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("29"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("30"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("31"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("32"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("33"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("34"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("35"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("36"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("37"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("38"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("39"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("40"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("41"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("42"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("43"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("44"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("45"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("46"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("47"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("48"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("49"));
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel("50"));
                diagram.AxisX.CustomLabels[0].AxisValue = 1;
                diagram.AxisX.CustomLabels[1].AxisValue = 2;
                diagram.AxisX.CustomLabels[2].AxisValue = 3;
                diagram.AxisX.CustomLabels[3].AxisValue = 4;
                diagram.AxisX.CustomLabels[4].AxisValue = 5;
                diagram.AxisX.CustomLabels[5].AxisValue = 6;
                diagram.AxisX.CustomLabels[6].AxisValue = 7;
                diagram.AxisX.CustomLabels[7].AxisValue = 8;
                diagram.AxisX.CustomLabels[8].AxisValue = 9;
                diagram.AxisX.CustomLabels[9].AxisValue = 10;
                diagram.AxisX.CustomLabels[10].AxisValue = 11;
                diagram.AxisX.CustomLabels[11].AxisValue = 12;
                diagram.AxisX.CustomLabels[12].AxisValue = 13;
                diagram.AxisX.CustomLabels[13].AxisValue = 14;
                diagram.AxisX.CustomLabels[14].AxisValue = 15;
                diagram.AxisX.CustomLabels[15].AxisValue = 16;
                diagram.AxisX.CustomLabels[16].AxisValue = 17;
                diagram.AxisX.CustomLabels[17].AxisValue = 18;
                diagram.AxisX.CustomLabels[18].AxisValue = 19;
                diagram.AxisX.CustomLabels[19].AxisValue = 20;
                diagram.AxisX.CustomLabels[20].AxisValue = 21;
                diagram.AxisX.CustomLabels[21].AxisValue = 22;
                diagram.AxisX.CustomLabels[22].AxisValue = 23;
                diagram.AxisX.CustomLabels[23].AxisValue = 24;
                diagram.AxisX.CustomLabels[24].AxisValue = 25;
                diagram.AxisX.CustomLabels[25].AxisValue = 26;
                diagram.AxisX.CustomLabels[26].AxisValue = 27;
                diagram.AxisX.CustomLabels[27].AxisValue = 28;
                diagram.AxisX.CustomLabels[28].AxisValue = 29;
                diagram.AxisX.CustomLabels[29].AxisValue = 30;
                diagram.AxisX.CustomLabels[30].AxisValue = 31;
                diagram.AxisX.CustomLabels[31].AxisValue = 32;
                diagram.AxisX.CustomLabels[32].AxisValue = 33;
                diagram.AxisX.CustomLabels[33].AxisValue = 34;
                diagram.AxisX.CustomLabels[34].AxisValue = 35;
                diagram.AxisX.CustomLabels[35].AxisValue = 36;
                diagram.AxisX.CustomLabels[36].AxisValue = 37;
                diagram.AxisX.CustomLabels[37].AxisValue = 38;
                diagram.AxisX.CustomLabels[38].AxisValue = 39;
                diagram.AxisX.CustomLabels[39].AxisValue = 40;
                diagram.AxisX.CustomLabels[40].AxisValue = 41;
                diagram.AxisX.CustomLabels[41].AxisValue = 42;
                diagram.AxisX.CustomLabels[42].AxisValue = 43;
                diagram.AxisX.CustomLabels[43].AxisValue = 44;
                diagram.AxisX.CustomLabels[44].AxisValue = 45;
                diagram.AxisX.CustomLabels[45].AxisValue = 46;
                diagram.AxisX.CustomLabels[46].AxisValue = 47;
                diagram.AxisX.CustomLabels[47].AxisValue = 48;
                diagram.AxisX.CustomLabels[48].AxisValue = 49;
                diagram.AxisX.CustomLabels[49].AxisValue = 50;
            }
        }

        #endregion Private Methods

        #region Partial Methods For Detail Section
        /// <summary>
        /// Builds the probability table block. It has a pre-production row and a production row for
        /// each time-percent rule, then farm contribution rows, then the GPS limit and result rows.
        /// Sections are the rule summaries grouped by SectionName. The list must not be empty,
        /// because First() is read straight away.
        /// </summary>
        public void AddPriredorProbTable(long preProdStartTime, long preProdEndTime, long prodStartTime, long prodEndTime, List<ComplianceStatisticRuleSummary> priredorProbSummaryList, ComplianceStatisticParamSummary complianceStatisticParamSummary, PQZTimeSpan GMTOffset, bool isPercentOfTimeNeeded, bool isPrintTimeLable, string preTranslationStr, BaseReportTask baseReport)
        {
            RuleLimitTypeEnum ruleLimitType;
            // When requested, the two date lines are written first, so the table starts below them
            // at the cursor they advance.
            if (isPrintTimeLable)
            {
                AddTimeRangeLables(preProdStartTime, preProdEndTime, prodStartTime, prodEndTime, GMTOffset, preTranslationStr, baseReport);
            }

            XRControlStyle style;
            // The style lookup result is not used further in this method.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EXTRA_STYLE_APPLY_TO_ALL_VEXTAS_TABLE, out style);
            // Goes false as soon as any row's presented high limit differs from the first row of
            // its section. That forces one column per parameter row instead of a shared layout.
            bool sameLimitValForAllPrms = true;

            // GroupBy keeps sections in the order their first summary appears in the input list.
            // That order becomes the left-to-right order of transposed column groups or the
            // top-to-bottom order of stacked blocks.
            var prmGroups = priredorProbSummaryList.GroupBy(x => x.SectionName);

            // The parameter count is taken from the first summary only. Every summary is expected
            // to hold the same number of parameters, since the header and data cells are sized
            // from this number.
            int numOfParams = (priredorProbSummaryList.First().ParamToStatisticRes.Count());
            // Culture for all number formatting in this method, read once from the shared
            // localization settings.
            CultureInfo cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // numOfSections counts distinct SectionName values. It drives the transpose decision
            // and the fixed-height rule for a single-row farm contribution block.
            var numOfSections = prmGroups.Count();
            // numOfRows is reset for each section, so after the loop it holds the last section's
            // row count. It is set to 1 when rows are expanded per summary, and later checks read
            // it as a single-row flag.
            int numOfRows = 0;
            // numOfRowsInRule stays 0 until the first section sets it. A section can never count
            // zero rows, since every group holds at least one summary.
            int numOfRowsInRule = 0;
            bool rowsDifferBetweenSections = false;
            // reGroupSentsOfRows is the layout actually drawn: either the per-section dictionary
            // itself, or one single-summary entry per key when limits differ.
            Dictionary<string, List<ComplianceStatisticRuleSummary>> reGroupSentsOfRows = new Dictionary<string, List<ComplianceStatisticRuleSummary>>();
            // reGroupSnetsOfRows holds each section's summaries sorted by time percent, keyed by
            // section name, in the order the sections were grouped.
            Dictionary<string, List<ComplianceStatisticRuleSummary>> reGroupSnetsOfRows = new Dictionary<string, List<ComplianceStatisticRuleSummary>>();
            foreach (var section in prmGroups)
            {
                numOfRows = 0;
                // The out ruleLimitType from this call is the one later put into limitParameters,
                // so the number format follows the rule limit type of the last section read.
                float highLimit = section.First().ParamToStatisticRes.Values.First().HighLimit.GetLimitForPresentation(out ruleLimitType);
                // Sorting by TimePercentLimit makes rows in every section follow the same
                // probability order. This matters when sections are transposed into shared rows.
                List<ComplianceStatisticRuleSummary> sectionStats = section.OrderBy(x => x.TimePercentLimit).ToList();
                // Dictionary.Add throws on a repeated key, but GroupBy yields each section name
                // once, so the keys here never collide.
                reGroupSnetsOfRows.Add(section.Key, sectionStats);
                int numOfrowsInSection = 0;
                // This pass walks the unsorted group. It only counts rows and compares limits, so
                // the order of rules does not matter here.
                foreach (var row in section)
                {
                    float highLImitFromRow = row.ParamToStatisticRes.Values.First().HighLimit.GetLimitForPresentation(out ruleLimitType);
                    // An exact float comparison: limits that differ only slightly still count as
                    // different and switch the table to the per-summary layout.
                    if (highLimit != highLImitFromRow)
                    {
                        sameLimitValForAllPrms = false;
                    }

                    numOfrowsInSection++;
                    numOfRows++;
                }
                // The first section sets the expected row count. Any later section with a
                // different count marks the sections as uneven.
                if (numOfRowsInRule == 0)
                {
                    numOfRowsInRule = numOfrowsInSection;
                }
                else if(numOfrowsInSection != numOfRowsInRule){
                    // Only a mismatch with the first section's count is caught, and the flag never
                    // turns back off once set.
                    rowsDifferBetweenSections = true;
                }

            }
            bool needTransposeTable = false;
            int numOfColumnSections = 0;
            // Sections can share one set of rows and sit side by side as column groups only when
            // limits agree, row counts agree, and there are fewer than three sections or only one
            // parameter. Otherwise each section gets its own stacked block.
            if (sameLimitValForAllPrms && !rowsDifferBetweenSections && (numOfSections < 3 || numOfParams == 1))
            {
                // Example: two sections, each with P95 and P99 rules and one shared limit, give
                // one set of tables with two column groups side by side and two row pairs.
                needTransposeTable = true;
                numOfColumnSections = numOfSections;
                // The drawn layout is the section dictionary itself, so each pass of the drawing
                // loop below handles a whole section.
                reGroupSentsOfRows = reGroupSnetsOfRows;
            }
            else
            {
                needTransposeTable = false;
                // Stacked layout: each block spans the full table width as a single column group.
                numOfColumnSections = 1;

                if (!sameLimitValForAllPrms)
                {
                    //expand row by params
                    numOfRows = 1;
                    // The suffix only ever gets longer, so every key differs. For example,
                    // sections A and B with two rows each give A__, A___, B_____ and B______.
                    string keyExtender = String.Empty;

                    // Entries go into reGroupSentsOfRows, which is still empty here, so each
                    // summary becomes its own block with its own GPS limit and result cell.
                    foreach (var section in reGroupSnetsOfRows)
                    {
                        keyExtender += "_";
                        string tempKeyStr = section.Key;
                        foreach (var paramStat in section.Value)
                        {
                            keyExtender += "_";
                            // Each single-summary list makes row.Count 1 for its block, which
                            // matches numOfRows being set to 1 above.
                            reGroupSentsOfRows.Add(tempKeyStr + keyExtender, new List<ComplianceStatisticRuleSummary> { paramStat });
                        }
                    }
                }
                else
                {
                    // Limits agree but row counts differ, or there are three or more sections with
                    // several parameters, so each section becomes its own stacked block with its
                    // rules in sorted order.
                    reGroupSentsOfRows = reGroupSnetsOfRows;
                }
            }

            // Used only as a source of the default cell font for measuring text. It is never added
            // to a table and is dropped once widths are known.
            XRTableCell dummycell = new XRTableCell();
            // The width of the "P<probability>" header column is measured on a sample "P952" text
            // in the default cell font.
            float headerPrmWidth = base.PrintingSystem.Graph.MeasureString("P95" + 2.ToString(), dummycell.Font).Width;
            // Translated pre-production caption, printed in the first cell of every pre-production
            // row and used when sizing the label column.
            string unitStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Pre_Prod", "Pre-Prod");
            string prodStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Prod", "Prod");
            string farmContributionStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Farm_Contribution", "Farm contribution");
            string gpsStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_GPS_Limit", "GPS Limits");
            string resultStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result_Without_Percent", "Result");

            // The longest caption is chosen by character count, not rendered width, and only the
            // chosen text is measured. A shorter caption made of wide letters could therefore need
            // more room than the measured one.
            string maxStrToTake = unitStr;
            if (maxStrToTake.Length < prodStr.Length)
                maxStrToTake = prodStr;
            if (maxStrToTake.Length < gpsStr.Length)
                maxStrToTake = gpsStr;
            // The label column is sized to the longest of the pre-prod, prod and GPS captions plus
            // one digit, capped at 77.
            var sectionWidth = base.PrintingSystem.Graph.MeasureString(maxStrToTake + 8.ToString(), dummycell.Font).Width;
            // Caps the label column so a long translated caption cannot take more than 77 units of
            // the page width away from the parameter columns.
            if (sectionWidth > 77)
                sectionWidth = 77;

            // Parameter columns start to the right of the label column and the probability column.
            float startPosPrms = sectionWidth + headerPrmWidth;
            // Page width available to the tables. Parameter columns share whatever remains after
            // the label and probability columns.
            int pageWidth = this._pageWidth;
            float forTable = pageWidth - startPosPrms;
            float cellWidthPrm = 0;
            float cellWidthHarmonic;
            // Decides how wide one parameter cell and one whole column section are, depending on
            // whether a max cell is needed.
            if (numOfParams > 1)
            {
                // Each column section gets one cell per parameter plus a "max" cell. For example,
                // 3 parameters in 2 sections over 600 units give 600 / 8 = 75 per cell and 4 × 75
                // = 300 per section.
                int factor = ((numOfParams + 1) * numOfColumnSections);
                cellWidthPrm = forTable / factor;
                // cellWidthHarmonic is the width of a whole column section. It is used for the
                // section header, the GPS limit and the result cells so each sits over its
                // section's parameter and max cells.
                cellWidthHarmonic = (numOfParams + 1) * cellWidthPrm;
            }
            else
            {
                // With one parameter, few sections and single-row sections, the label column is
                // widened to fit the farm contribution caption, capped at 110, and the table space
                // is worked out again.
                if (numOfColumnSections < 4 && numOfRows == 1)
                {
                    // numOfRows is 1 either when rows were expanded per summary or when the last
                    // section holds a single rule.
                    if (maxStrToTake.Length < farmContributionStr.Length)
                        maxStrToTake = farmContributionStr;
                    // The caption is measured again with the farm contribution text included,
                    // since that label shares this column with the pre-prod and prod captions.
                    sectionWidth = base.PrintingSystem.Graph.MeasureString(maxStrToTake + 8.ToString(), dummycell.Font).Width;
                    if (sectionWidth > 110)
                        sectionWidth = 110;
                    // Moving startPosPrms also moves where the header table begins and how wide
                    // the GPS caption cells become.
                    startPosPrms = sectionWidth + headerPrmWidth;
                    forTable = pageWidth - startPosPrms;
                }
                // With one parameter there is no max cell, so each column section is one cell and
                // the table width is split evenly between sections. Example: 2 sections over 500
                // units give 250 each.
                var factor = numOfColumnSections;
                cellWidthPrm = forTable / factor;
                cellWidthHarmonic = cellWidthPrm;
            }
            dummycell = null;
            reGroupSentsOfRows.Keys.ToList();
            // sectionIdx counts blocks already drawn, and block 0 always opens new tables.
            var sectionIdx = 0;

            // The tables are declared outside the loop so transposed sections can keep adding
            // cells to the tables the first section opened.
            XRTable tblBundle = null;
            XRTable allowanceTable = null;
            XRTable gpsLimitTable = null;
            XRTable tblSpec = null;

            // These header rows also outlive one pass: a transposed section adds its header cells
            // to the rows made for the first section.
            XRTableRow headTablerow = null;
            XRTableRow secondrow = null;
            // tempCell ends up holding the last caption cell made for tblSpec. Its font is used
            // later to measure farm contribution heights, so at least one pass that creates
            // captions must run first, which block 0 guarantees.
            XRTableCell tempCell = null;
            foreach (var section in reGroupSentsOfRows)
            {
                List<ComplianceStatisticRuleSummary> row = section.Value;

                StatisticSummary tempStatisticSummary;
                // The GPS limit printed for the block comes from the first summary's first
                // parameter. In the transposed case every section was already checked to present
                // the same limit.
                float highLimit = row.First().ParamToStatisticRes.Values.First().HighLimit.GetLimitForPresentation(out ruleLimitType);
                // The unit comes from the first parameter of the block and is used for every value
                // printed in it.
                string unitType = MsrPrmTranslator.GetMsrPrmUnits(row.First().ParamToStatisticRes.First().Key);

                // Largest production value across every rule and parameter in the block. NaN never
                // passes the comparison, so it cannot become the maximum.
                float maxValue = float.MinValue;
                foreach (var rule in row)
                {
                    foreach (var eachrow in rule.ParamToStatisticRes)
                    {
                        float temp = eachrow.Value.ProbHighVal;
                        if (maxValue < temp)
                        {
                            maxValue = temp;
                        }
                    }
                }

                ColumnInfoForNumberFormat limitParameters = new ColumnInfoForNumberFormat();
                limitParameters.RuleLimitType = ruleLimitType;
                limitParameters.BiggestNum = maxValue;
                // The power of the largest value fixes the prefix for the whole block, so every
                // cell in it is printed on one scale.
                limitParameters.BiggestPower = NumericFormatUtils.GetValuePower(maxValue);

                // New tables are made for the first section and for every section when not
                // transposed. When transposed, later sections add cells to the same tables. The
                // previous tables are closed with EndInit before new ones open.
                if (sectionIdx == 0 || !needTransposeTable)
                {
                    // Null only on the first block, when no earlier table is open.
                    if(tblBundle!=null){
                        tblBundle.EndInit();
                        tblSpec.EndInit();
                    }
                    tblBundle = new XRTable();
                    this.Detail.Controls.Add(tblBundle);
                    tblBundle.TextAlignment = TextAlignment.MiddleCenter;
                    // KeepTogether asks the layout not to split this table across a page break.
                    tblBundle.KeepTogether = true;
                    tblBundle.CanGrow = true;

                    tblBundle.BeginInit();
                    // The header table covers only the parameter columns, to the right of the
                    // label and probability columns.
                    tblBundle.WidthF = pageWidth - startPosPrms;
                    tblBundle.LocationF = new PointF(startPosPrms, base.DetailBandPostionY);
                    headTablerow = new XRTableRow();
                    headTablerow.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right;
                    // The first header row holds one section caption cell for each column section.
                    tblBundle.Rows.Add(headTablerow);
                    // A second header row with phase names and "max" exists only when there is
                    // more than one parameter. secondrow stays null otherwise, which skips the
                    // block below.
                    if (numOfParams > 1)
                    {
                        secondrow = new XRTableRow();
                        secondrow.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right;
                        tblBundle.Rows.Add(secondrow);
                    }

                    // The cursor moves past the header table at the height it has at this point,
                    // before any of its cells are filled.
                    base.DetailBandPostionY = base.DetailBandPostionY + tblBundle.HeightF;

                    // tblSpec holds the pre-production and production row pairs. It spans the full
                    // page width and starts with the label and probability cells.
                    tblSpec = new XRTable();
                    this.Detail.Controls.Add(tblSpec);
                    tblSpec.TextAlignment = TextAlignment.MiddleCenter;
                    tblSpec.KeepTogether = true;
                    tblSpec.CanGrow = true;

                    tblSpec.BeginInit();
                    tblSpec.WidthF = pageWidth;
                    tblSpec.LocationF = new PointF(0, base.DetailBandPostionY);
                    base.DetailBandPostionY = base.DetailBandPostionY + tblSpec.HeightF;
                }

                //define section
                XRTableCell sectionCell = new XRTableCell();
                // The translation key adds the section name to the prefix, and the raw section
                // name is passed as the default text.
                sectionCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_" + row.First().SectionName, row.First().SectionName);

                // The section header unit gets the prefix for the largest production value, so the
                // values under it are read in that scale.
                string unitStrToUse = String.Concat(NumericFormatUtils.GetPrefixKey(limitParameters.BiggestPower), unitType);
                // String.Concat treats a null prefix or unit as empty text, so the bracket is left
                // off only when both are empty.
                if (!String.IsNullOrEmpty(unitStrToUse))
                {
                    sectionCell.Text = sectionCell.Text + "[" + unitStrToUse + "]";
                }
                // Each header cell takes the whole column section width so it lines up over that
                // section's parameter and max cells below.
                sectionCell.WidthF = cellWidthHarmonic;
                headTablerow.Cells.Add(sectionCell);
                // secondrow was set when the first block was opened and numOfParams never changes,
                // so it is non-null exactly when there is more than one parameter.
                if (secondrow != null)
                {
                    int index = 0;
                    XRTableCell tempCell2 = null;
                    // Phase headers come from the first rule only. Every rule must list its
                    // parameters in the same order, or the values below would sit under the wrong
                    // phase.
                    foreach (var eachrow in row.First().ParamToStatisticRes)
                    {
                        // The phase header expects every parameter to be a
                        // NetworkFeederMeasurementParameter. Any other type gives a null here.
                        NetworkFeederMeasurementParameter tempCompliancePrm = eachrow.Key as NetworkFeederMeasurementParameter;
                        tempCell2 = new XRTableCell();
                        tempCell2.WidthF = cellWidthPrm;
                        tempCell2.Text = tempCompliancePrm.Phase.Description();
                        secondrow.Cells.Add(tempCell2);
                        index++;
                    }
                    // The max header cell closes each column section, matching the max cell added
                    // to every data row below.
                    tempCell2 = new XRTableCell();
                    tempCell2.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Max", "max");
                    tempCell2.WidthF = cellWidthPrm;
                    secondrow.Cells.Add(tempCell2);
                }

                // header end
                bool firstInSection = true;
                // If tblSpec already has rows, this is a later transposed section. Its cells are
                // appended to existing rows rather than creating new ones.
                if (tblSpec.Rows.Count > 0)
                {
                    // Later transposed sections skip creating captions and find the existing rows
                    // by index instead.
                    firstInSection = false;
                }
                // Each rule adds, or extends, one pre-production row and one production row.
                for (int i = 0; i < row.Count; i++)
                {
                    XRTableRow tempHeaderRow;
                    XRTableRow tempTableRow;
                    // In the pre-production and production rows, the first two cells hold the
                    // caption and "P<probability>". They are created only once, for the first
                    // section.
                    float probability = row[i].TimePercentLimit;
                    if (firstInSection)
                    {
                        // The two rows are added as a pair so rule i lands at rows 2i and 2i+1,
                        // which the else branch relies on.
                        tempHeaderRow = new XRTableRow();
                        tempTableRow = new XRTableRow();
                        tblSpec.Rows.Add(tempHeaderRow);
                        tblSpec.Rows.Add(tempTableRow);

                        tempHeaderRow.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right;
                        tempTableRow.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right;

                        tempCell = new XRTableCell();
                        tempCell.WidthF = sectionWidth;
                        tempCell.Text = unitStr;
                        tempHeaderRow.Cells.Add(tempCell);
                        XRTableCell tempCell2 = new XRTableCell();
                        tempCell2.WidthF = sectionWidth;
                        tempCell2.Text = prodStr;
                        tempTableRow.Cells.Add(tempCell2);

                        tempCell2 = new XRTableCell();
                        tempCell2.WidthF = headerPrmWidth;
                        // float.ToString uses the current culture, so a probability such as 99.5
                        // may print with a comma as the decimal mark.
                        tempCell2.Text = "P" + probability.ToString();
                        tempHeaderRow.Cells.Add(tempCell2);
                        tempCell2 = new XRTableCell();
                        tempCell2.WidthF = headerPrmWidth;
                        tempCell2.Text = "P" + probability.ToString();
                        tempTableRow.Cells.Add(tempCell2);
                    }
                    else
                    {
                        // The rows come in pairs: row 2i is pre-production and row 2i+1 is
                        // production for rule i. This relies on every section having the same
                        // sorted row order.
                        tempHeaderRow = tblSpec.Rows[i * 2];
                        // Rule i's production row, directly after its pre-production row.
                        tempTableRow = tblSpec.Rows[i * 2 + 1];
                    }

                    // float.MinValue marks "no value seen". The max cell is left blank when it is
                    // still there.
                    float low = float.MinValue;
                    float max = float.MinValue;

                    // One pre-production cell and one production cell per parameter, in the
                    // dictionary's order, matching the phase headers.
                    foreach (var eachrow in row[i].ParamToStatisticRes)
                    {
                        tempStatisticSummary = eachrow.Value;
                        XRTableCell tempLowRangeCell = new XRTableCell();
                        // The pre-production row shows ProbLowVal and the production row shows
                        // ProbHighVal.
                        tempLowRangeCell.Text = GetFormatedValue(limitParameters, tempStatisticSummary.ProbLowVal, unitType, cultureInfo);
                        tempLowRangeCell.WidthF = cellWidthPrm;
                        tempHeaderRow.Cells.Add(tempLowRangeCell);

                        XRTableCell tempHighRangeCell = new XRTableCell();
                        tempHighRangeCell.Text = GetFormatedValue(limitParameters, tempStatisticSummary.ProbHighVal, unitType, cultureInfo);
                        tempHighRangeCell.WidthF = cellWidthPrm;
                        tempTableRow.Cells.Add(tempHighRangeCell);
                        // Comparisons with NaN are false, so a NaN parameter value never becomes
                        // the row maximum.
                        if (low < tempStatisticSummary.ProbLowVal)
                        {
                            low = tempStatisticSummary.ProbLowVal;
                        }
                        if (max < tempStatisticSummary.ProbHighVal)
                        {
                            max = tempStatisticSummary.ProbHighVal;
                        }
                    }
                    // The max column shows the largest ProbLowVal in the pre-production row and
                    // the largest ProbHighVal in the production row, across all parameters.
                    if (numOfParams > 1)
                    {
                        XRTableCell tempMaxCell = new XRTableCell();
                        // A row whose values were all NaN keeps the marker and gets a blank max
                        // cell instead of a formatted float.MinValue.
                        if (low != float.MinValue)
                        {
                            tempMaxCell.Text = GetFormatedValue(limitParameters, low, unitType, cultureInfo);
                        }
                        else
                        {
                            tempMaxCell.Text = String.Empty;
                        }
                        tempMaxCell.WidthF = cellWidthPrm;
                        tempHeaderRow.Cells.Add(tempMaxCell);
                        tempMaxCell = new XRTableCell();
                        if (max != float.MinValue)
                        {
                            tempMaxCell.Text = GetFormatedValue(limitParameters, max, unitType, cultureInfo);
                        }
                        else
                        {
                            tempMaxCell.Text = String.Empty;
                        }
                        tempMaxCell.WidthF = cellWidthPrm;
                        tempTableRow.Cells.Add(tempMaxCell);
                    }
                }

                //Farm Contribution
                {
                    // tempStr and farmContribLabel stay null for later transposed sections, which
                    // skips the height handling after the loop.
                    string tempStr = null;
                    XRLabel farmContribLabel = null;
                    // The farm contribution label and table follow the same rule as the main
                    // tables: new ones for each block, shared when transposed.
                    if (sectionIdx == 0 || !needTransposeTable)
                    {
                        // Closes the previous block's allowance table before a new one opens.
                        if (allowanceTable != null)
                        {
                            allowanceTable.EndInit();
                        }
                        tempStr = farmContributionStr;

                        farmContribLabel = new XRLabel();
                        this.Detail.Controls.Add(farmContribLabel);
                        farmContribLabel.Name = FARM_CONTRIBUTION_LABEL_NAME;
                        // The trailing spaces pad the caption text.
                        farmContribLabel.Text = tempStr + "        ";
                        // The label and the allowance table share the same top so they read as one
                        // row.
                        farmContribLabel.LocationF = new PointF(0, base.DetailBandPostionY);
                        farmContribLabel.TextAlignment = TextAlignment.MiddleCenter;
                        // The label has no right or bottom border, so it joins the allowance table
                        // to its right.
                        farmContribLabel.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top;
                        // The label takes the label column width, so it sits under the pre-prod
                        // and prod captions.
                        farmContribLabel.WidthF = sectionWidth;
                        farmContribLabel.CanGrow = true;

                        allowanceTable = new XRTable();
                        allowanceTable.Name = FARM_CONTRIBUTION_TABLE_NAME;
                        this.Detail.Controls.Add(allowanceTable);
                        allowanceTable.TextAlignment = TextAlignment.MiddleCenter;
                        allowanceTable.KeepTogether = true;
                        allowanceTable.CanGrow = true;

                        allowanceTable.BeginInit();
                        // The allowance table starts right after the label column, so its P cell
                        // lines up under tblSpec's probability column.
                        allowanceTable.WidthF = pageWidth - sectionWidth;
                        allowanceTable.LocationF = new PointF(sectionWidth, base.DetailBandPostionY);
                    }
                    // Running sum of measured text heights, one entry per rule.
                    float cellHeight = 0;
                    for (int i = 0; i < row.Count; i++)
                    {

                        XRTableRow tempHeaderRow;
                        float probability = row[i].TimePercentLimit;
                        // firstInSection comes from tblSpec, so transposed sections also reuse the
                        // allowance rows by index.
                        if (firstInSection)
                        {
                            tempHeaderRow = new XRTableRow();
                            tempHeaderRow.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right;
                            allowanceTable.Rows.Add(tempHeaderRow);

                            XRTableCell  tempCell2 = new XRTableCell();
                            tempCell2.WidthF = headerPrmWidth;
                            tempCell2.Text = "P" + probability.ToString();
                            tempHeaderRow.Cells.Add(tempCell2);
                        }
                        else
                        {
                            // Allowance rows are one per rule, so index i matches rule i here,
                            // unlike the paired rows in tblSpec.
                            tempHeaderRow = allowanceTable.Rows[i];
                        }

                        // Stays null with one parameter, or when no contribution in the row is a
                        // number. Either way, the height step below then measures only the
                        // probability caption.
                        string maximumValStr = null;
                        float max = float.MinValue;

                        foreach (var eachrow in row[i].ParamToStatisticRes)
                        {
                            // The explicit cast requires every summary to be a PriredorSummary,
                            // and any other type throws InvalidCastException.
                            PriredorSummary prodPrmSummary = (PriredorSummary)eachrow.Value;
                            XRTableCell tempLowRangeCell = new XRTableCell();
                            tempLowRangeCell.WidthF = cellWidthPrm;
                            // NaN alone is not "unable to calculate". A NaN with a Pass result
                            // prints as the formatted NaN value.
                            if (float.IsNaN(prodPrmSummary.FarmContribution) && prodPrmSummary.Result != ComplianceResultEnum.Pass)
                            {
                                tempLowRangeCell.Text = UNABLE_TO_CALCULATE_SIGN;
                            }
                            else
                            {
                                tempLowRangeCell.Text = GetFormatedValue(limitParameters, prodPrmSummary.FarmContribution, unitType, cultureInfo);
                            }
                            tempHeaderRow.Cells.Add(tempLowRangeCell); 

                            // NaN contributions are left out of the row maximum, so one missing
                            // phase does not hide the others.
                            if (!Single.IsNaN(prodPrmSummary.FarmContribution) && max < prodPrmSummary.FarmContribution)
                            {
                                max = prodPrmSummary.FarmContribution;
                            }
                        }
                        // A max cell is added only with several parameters, matching the max
                        // header column.
                        if (numOfParams > 1)
                        {
                            XRTableCell tempMaxCell = new XRTableCell();
                            // Example: contributions 0.4, NaN and 0.7 give a max of 0.7. If every
                            // contribution is NaN, the marker stays and the row's result decides
                            // between a blank cell and the dash sign.
                            if (max != float.MinValue)
                            {
                                maximumValStr = GetFormatedValue(limitParameters, max, unitType, cultureInfo);
                                tempMaxCell.Text = maximumValStr;
                            }
                            else if (row[i].Result == ComplianceResultEnum.Pass)
                            {
                                tempMaxCell.Text = String.Empty;
                            }
                            else
                            {
                                tempMaxCell.Text = UNABLE_TO_CALCULATE_SIGN;
                            }
                            tempMaxCell.WidthF = cellWidthPrm;
                            tempHeaderRow.Cells.Add(tempMaxCell);
                        }
                        // Each row's height adds the taller of its max-value text and its
                        // probability caption. This running total decides whether the caption
                        // label or the rows set the block height.
                        if (maximumValStr != null)
                        {
                            // Only heights are used. tempCell is the last caption cell created for
                            // tblSpec, so its font stands in for the table font.
                            var tempWidth = base.PrintingSystem.Graph.MeasureString(maximumValStr, tempCell.Font).Height;
                            var widthProb = base.PrintingSystem.Graph.MeasureString("P"+probability.ToString(), tempCell.Font).Height;
                            tempWidth = tempWidth > widthProb ? tempWidth : widthProb;
                            cellHeight += tempWidth;
                        }else{
                            var heightProb = base.PrintingSystem.Graph.MeasureString("P" + probability.ToString(), tempCell.Font).Height;
                            cellHeight += heightProb;
                        }
                    }
                    // Only blocks that created a new label move the cursor here. Later transposed
                    // sections leave it where the first section put it.
                    if (farmContribLabel != null)
                    {
                        // Measured without the padding spaces that were added to the label text.
                        float lableHeight = base.PrintingSystem.Graph.MeasureString(tempStr, tempCell.Font).Height;
                        // With a single row, if the caption is taller than the rows, every
                        // allowance row is stretched to the caption height plus 10 so the two line
                        // up.
                        if (lableHeight > cellHeight && numOfRows == 1)
                        {
                            // Example: a caption 30 high over rows totalling 20 makes every row
                            // and the label 40 high, and the cursor moves by 40.
                            lableHeight = lableHeight + 10F;
                            foreach (XRTableRow allowanceTablerow in allowanceTable.Rows)
                            {
                                allowanceTablerow.HeightF = lableHeight;
                            }

                            farmContribLabel.HeightF = lableHeight;

                            base.DetailBandPostionY = base.DetailBandPostionY + lableHeight;
                        }
                        else if (numOfRows == 1)
                        {
                            // With a single row and more than two section-parameter cells in
                            // total, the label and table get a fixed height of 60.
                            if (numOfSections * numOfParams > 2)
                            {
                                cellHeight =  60; 

                                foreach (XRTableRow allowanceTablerow in allowanceTable.Rows)
                                {
                                    allowanceTablerow.HeightF = cellHeight;
                                }
                                // define heigh of label
                                farmContribLabel.HeightF = cellHeight;
                                // Setting the table height too keeps the cursor step below equal
                                // to the fixed 60.
                                allowanceTable.HeightF = cellHeight;

                                base.DetailBandPostionY = base.DetailBandPostionY + allowanceTable.HeightF;
                            }
                            else
                            {
                                // The label is made 18 taller than the measured rows, while the
                                // cursor moves by the table's own height.
                                farmContribLabel.HeightF = cellHeight+18;

                                base.DetailBandPostionY = base.DetailBandPostionY + allowanceTable.HeightF;
                            }
                        }
                        else
                        {
                            // With several rows, the label grows by 4 per row on top of the
                            // measured text so it roughly matches the table rows.
                            farmContribLabel.HeightF = cellHeight + (row.Count * 4);

                            // The cursor follows the table height, not the label height.
                            base.DetailBandPostionY = base.DetailBandPostionY + allowanceTable.HeightF;
                        }
                    }
                }

                //GPS Limits Table.
                if (sectionIdx == 0 || !needTransposeTable)
                {
                    // Closes the previous GPS table before a new one opens.
                    if (gpsLimitTable != null)
                    {
                        gpsLimitTable.EndInit();
                    }
                    // Two rows, limit then result, each starting with a caption cell as wide as
                    // the label and probability columns together.
                    gpsLimitTable = new XRTable();
                    this.Detail.Controls.Add(gpsLimitTable);
                    gpsLimitTable.TextAlignment = TextAlignment.MiddleCenter;
                    gpsLimitTable.KeepTogether = true;
                    gpsLimitTable.CanGrow = true;
                    // All four borders are drawn, unlike the upper tables, whose rows leave the
                    // bottom edge open.
                    gpsLimitTable.Borders = DevExpress.XtraPrinting.BorderSide.All;

                    gpsLimitTable.BeginInit();
                    gpsLimitTable.WidthF = pageWidth;
                    gpsLimitTable.LocationF = new PointF(0, base.DetailBandPostionY);
                    XRTableRow tempHeaderRow = new XRTableRow();

                    gpsLimitTable.Rows.Add(tempHeaderRow);
                    tempHeaderRow.Borders = DevExpress.XtraPrinting.BorderSide.All;
                    XRTableCell gpsLimitTableCell = new XRTableCell();
                    gpsLimitTableCell.WidthF = startPosPrms;
                    gpsLimitTableCell.TextAlignment = TextAlignment.MiddleCenter;
                    gpsLimitTableCell.Text = gpsStr;
                    tempHeaderRow.Cells.Add(gpsLimitTableCell);

                    XRTableRow tempHeaderRow2 = new XRTableRow();
                    gpsLimitTable.Rows.Add(tempHeaderRow2);
                    tempHeaderRow2.Borders = DevExpress.XtraPrinting.BorderSide.All;
                    XRTableCell resultTableCell = new XRTableCell();
                    resultTableCell.WidthF = startPosPrms;
                    resultTableCell.TextAlignment = TextAlignment.MiddleCenter;
                    resultTableCell.Text = resultStr;
                    tempHeaderRow2.Cells.Add(resultTableCell);

                    // The cursor moves past the GPS table at its current height, before the
                    // section cells are added.
                    base.DetailBandPostionY = base.DetailBandPostionY + gpsLimitTable.HeightF;

                }
                {
                    // This part runs for every section, so transposed sections add their limit and
                    // result cells side by side in the shared GPS table.
                    XRTableCell gpsLimitCell = new XRTableCell();
                    // One limit cell for each section, aligned under that section's header cells
                    // by using cellWidthHarmonic.
                    gpsLimitCell.Text = GetFormatedValue(limitParameters, highLimit, unitType, cultureInfo);
                    gpsLimitCell.WidthF = cellWidthHarmonic;
                    gpsLimitCell.TextAlignment = TextAlignment.MiddleCenter;
                    // Row 0 is the limit row and row 1 the result row, in the order they were
                    // created above.
                    gpsLimitTable.Rows[0].Cells.Add(gpsLimitCell);
                    // ADD ResultSign
                    {
                        // The section result starts at NoData and each rule's result is folded
                        // into it, so one result cell covers all probabilities of the section.
                        ComplianceResultEnum sectionResult = ComplianceResultEnum.NoData;
                        for (int i = 0; i < row.Count; i++)
                        {
                            // How two results combine is decided by
                            // UpdateComplianceRuleOrParamResult. This loop feeds in each rule's
                            // result in sorted order.
                            UpdateRes.UpdateComplianceRuleOrParamResult(row[i].Result, ref sectionResult, null);
                        }

                        XRTableRow resultRow = gpsLimitTable.Rows[1];

                        // The result cell copies the limit cell's borders and background, and its
                        // borders are then set to All.
                        XRTableCell resultTableCellLimit = CommonReportRes.GetStatisticResCell(baseReport, resultRow, sectionResult, null, gpsLimitCell.Borders, gpsLimitCell.BackColor, preTranslationStr, -1, false);
                        resultTableCellLimit.WidthF = cellWidthHarmonic;
                        resultTableCellLimit.Borders = DevExpress.XtraPrinting.BorderSide.All;
                        resultRow.Cells.Add(resultTableCellLimit);
                        // Adds a small gap after each section. This runs even when transposed
                        // sections share one table.
                        base.DetailBandPostionY = base.DetailBandPostionY + 8 ;
                        // Incremented at the end of every block, so the next block knows it is not
                        // the first.
                        sectionIdx++;
                    }
                }
            }

            // Closes the last open tables. The loop opens them but closes each only when the next
            // block begins.
            tblBundle.EndInit();
            // These calls need at least one block to have run. An empty list would already have
            // thrown at First().
            allowanceTable.EndInit();
            gpsLimitTable.EndInit();
            tblSpec.EndInit();

            // Leaves space below the whole block.
            base.DetailBandPostionY = base.DetailBandPostionY + 20;
        }

        /// <summary>
        /// Builds the harmonic table. There is one row per harmonic for three-phase, wye-grounded
        /// and single-channel topologies, and one row per parameter for other topologies.
        /// </summary>
        public void AddPriredorHarmonicTable(long preProdStartTime, long preProdEndTime, long prodStartTime, long prodEndTime, PQZTimeSpan GMTOffset, List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList, string unitType, TopologyEnum complianceTopologyEnum, string limitNumOfDigitsAfterPointDouble, bool isPrintTimeLable, string preTranslationStr, BaseReportTask baseReport)
        {
            // When requested, the two date lines are written first, at the current cursor.
            if (isPrintTimeLable)
            {
                AddTimeRangeLables(preProdStartTime, preProdEndTime, prodStartTime, prodEndTime, GMTOffset, preTranslationStr, baseReport);
            }
            // One entry per rule and parameter. Each entry carries its rule's time percent so
            // entries can be sorted and printed as a flat list.
            List<HarmonicMsrPrmAndStatisticSummary> harmonicMsrPrmAndSummaryList = new List<HarmonicMsrPrmAndStatisticSummary>();
            foreach (var statRules in StatisticRulesSummaryList)
            {
                foreach (var eachrow in statRules.ParamToStatisticRes)
                {
                    // Flattens every rule and parameter into one list. Each entry keeps its rule's
                    // time percent.
                    HarmonicMsrPrmAndStatisticSummary pair = new HarmonicMsrPrmAndStatisticSummary(statRules.TimePercentLimit, eachrow.Key, eachrow.Value);
                    harmonicMsrPrmAndSummaryList.Add(pair);
                }

            }

            // The sort order comes from HarmonicMsrPrmAndStatisticSummary's comparison. The
            // per-phase branch reads the list in groups of three, so entries of the same harmonic
            // must end up next to each other in phase order.
            harmonicMsrPrmAndSummaryList.Sort();
            // alternateStyle is the header style for the labels and the header table.
            XRControlStyle alternateStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EXTRA_STYLE_APPLY_TO_ALL_VEXTAS_TABLE, out alternateStyle);

            // dummycell supplies only the default font family for the size-8 fonts below.
            XRTableCell dummycell = new XRTableCell();

            // Holds the data rows. The column headings are drawn by separate labels and a two-row
            // header table above it.
            XRTable spectableHeader = new XRTable();
            // Font size 8 is set with UseFont off so the style sheet font does not replace it.
            spectableHeader.Font = new Font(dummycell.Font.FontFamily, 8);
            spectableHeader.StylePriority.UseFont = false;
            this.Detail.Controls.Add(spectableHeader);
            spectableHeader.TextAlignment = TextAlignment.MiddleCenter;
            // KeepTogether is off so a long harmonic list can break across pages.
            spectableHeader.KeepTogether = false;
            spectableHeader.CanGrow = true;
            spectableHeader.Borders = DevExpress.XtraPrinting.BorderSide.All;

            XRControlStyle evenRowStyle;
            // Both row styles must be present in the container, since their names are read for
            // every data row.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowStyle);
            XRControlStyle oddRowStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out oddRowStyle);

            CultureInfo cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            spectableHeader.BeginInit();
            spectableHeader.WidthF = _pageWidth;
            
            
            // Per-phase topologies show three phases per harmonic row. Any other topology falls to
            // the one-parameter-per-row layout.
            if (complianceTopologyEnum == TopologyEnum.ThreePhase || complianceTopologyEnum == TopologyEnum.WyeGrounded || complianceTopologyEnum == TopologyEnum.SingleChannel)
            {
                // The page is split into 14 equal columns: harmonic, diversity factor, 3 pre-prod,
                // 3 prod, 3 farm contribution, max, allowance and % allowance.
                float cellWidth = (float)_pageWidth / 14;

                harmonicHeaderTable = new XRTable();
                harmonicHeaderTable.StylePriority.UseFont = false;
                harmonicHeaderTable.Font = new Font(harmonicHeaderTable.Font.FontFamily, 8);
                this.Detail.Controls.Add(harmonicHeaderTable);
                // The two-row header table covers columns 2 to 11. The labels to its left and
                // right take the full two-row height.
                harmonicHeaderTable.LocationF = new PointF(2 * cellWidth, base.DetailBandPostionY);
                // Ten columns wide: 3 pre-prod, 3 prod, 3 farm contribution and 1 max.
                harmonicHeaderTable.WidthF = 10 * cellWidth;
                harmonicHeaderTable.Styles.Style = alternateStyle;
                harmonicHeaderTable.TextAlignment = TextAlignment.MiddleCenter;
                harmonicHeaderTable.KeepTogether = false;
                harmonicHeaderTable.CanGrow = true;
                harmonicHeaderTable.Borders = DevExpress.XtraPrinting.BorderSide.All;
                harmonicHeaderTable.BeginInit();

                // The harmonic label fills column 0, and its trailing spaces pad the text.
                XRLabel lable1 = new XRLabel();
                lable1.Font = new Font(dummycell.Font.FontFamily, 8);
                this.Detail.Controls.Add(lable1);
                lable1.Styles.Style = alternateStyle;
                String translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonic", "Harmonic");
                lable1.Text = translateVal + "        ";
                lable1.StylePriority.UseFont = false;
                lable1.Font = new Font(lable1.Font.FontFamily, 8);
                lable1.LocationF = new PointF(0, base.DetailBandPostionY);
                lable1.TextAlignment = TextAlignment.MiddleCenter;
                lable1.WidthF = cellWidth;

                // The diversity factor label fills column 1.
                XRLabel lable2 = new XRLabel();
                lable2.Font = new Font(dummycell.Font.FontFamily, 8);
                this.Detail.Controls.Add(lable2);
                lable2.LocationF = new PointF(cellWidth, base.DetailBandPostionY);
                lable2.WidthF = cellWidth;
                lable2.TextAlignment = TextAlignment.MiddleCenter;
                lable2.Styles.Style = alternateStyle;
                lable2.StylePriority.UseFont = false;
                lable2.Font = new Font(lable2.Font.FontFamily, 8);
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Diversity_factor", "Diversity factor");
                lable2.Text = translateVal;

                XRTableRow phaseRow1 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(phaseRow1);
                XRTableRow phaseRow2 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(phaseRow2);

                // First header row: pre-prod and prod captions over three columns each, then a
                // blank cell.
                XRTableCell harmonicCell = new XRTableCell();
                harmonicCell.WidthF = 3 * cellWidth;
                phaseRow1.Cells.Add(harmonicCell);
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Pre_Prod", "Pre-prod");
                // The unit is bracketed after the caption only when one is given.
                if (!String.IsNullOrEmpty(unitType))
                    harmonicCell.Text = translateVal + " [" + unitType + "]";
                else
                    harmonicCell.Text = translateVal;
                // The side labels are made as tall as both header rows: each row's text height
                // plus 6.
                float lableHeightDiv = base.PrintingSystem.Graph.MeasureString(harmonicCell.Text, harmonicCell.Font).Height + 6;


                harmonicCell = new XRTableCell();
                harmonicCell.WidthF = 3 * cellWidth;
                phaseRow1.Cells.Add(harmonicCell);

                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Prod", "Prod");
                if (!String.IsNullOrEmpty(unitType))
                    harmonicCell.Text = translateVal + " [" + unitType + "]";
                else
                    harmonicCell.Text = translateVal;
                phaseRow1.Cells.Add(harmonicCell);
                harmonicCell = new XRTableCell();
                // The 4-column blank cell sits over the three farm contribution columns and their
                // max column.
                harmonicCell.WidthF = 4 * cellWidth;
                // The blank cell leaves the farm contribution group without a caption in this row.
                harmonicCell.Text = "";
                phaseRow1.Cells.Add(harmonicCell);

                // Phase names are read once and reused for the prod and farm groups, so all three
                // groups show the same order.
                String phase1 = null;
                String phase2 = null;
                String phase3 = null;

                harmonicCell = new XRTableCell();
                phaseRow2.Cells.Add(harmonicCell);
                // Phase names come from the first three sorted entries and are reused for the prod
                // and farm groups. At least three entries are needed.
                if (harmonicMsrPrmAndSummaryList[0].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    // Feeder parameters show their phase description, and channel parameters below
                    // show their channel number. Any other type leaves both the cell text and the
                    // stored name null.
                    phase1 = (harmonicMsrPrmAndSummaryList[0].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    harmonicCell.Text = phase1;

                }
                else if (harmonicMsrPrmAndSummaryList[0].MsrPrm is ChannelMeasurementParameter)
                {
                    phase1 = (harmonicMsrPrmAndSummaryList[0].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    harmonicCell.Text = phase1;

                }

                harmonicCell.WidthF = cellWidth;
                
                harmonicCell = new XRTableCell();
                phaseRow2.Cells.Add(harmonicCell);
                if (harmonicMsrPrmAndSummaryList[1].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase2 = (harmonicMsrPrmAndSummaryList[1].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    harmonicCell.Text = phase2;
                }
                else if (harmonicMsrPrmAndSummaryList[1].MsrPrm is ChannelMeasurementParameter)
                {
                    phase2 = (harmonicMsrPrmAndSummaryList[1].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    harmonicCell.Text = phase2;

                }
                harmonicCell.WidthF = cellWidth;

                harmonicCell = new XRTableCell();
                phaseRow2.Cells.Add(harmonicCell);
                if (harmonicMsrPrmAndSummaryList[2].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase3 = (harmonicMsrPrmAndSummaryList[2].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    harmonicCell.Text = phase3;
                }
                else if (harmonicMsrPrmAndSummaryList[2].MsrPrm is ChannelMeasurementParameter)
                {
                    phase3 = (harmonicMsrPrmAndSummaryList[2].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    harmonicCell.Text = phase3;

                }
                harmonicCell.WidthF = cellWidth;
                
                // The prod group repeats the three names.
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase1;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase2;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase3;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);

                // The farm contribution group repeats them a third time.
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase1;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);
                harmonicCell = new XRTableCell();
                harmonicCell.Font = new Font(harmonicCell.Font.FontFamily, 8);
                harmonicCell.Text = phase2;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase3;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);


                // The max header cell closes the farm contribution group.
                harmonicCell = new XRTableCell();
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Max", "max");
                harmonicCell.Text = translateVal;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);

                harmonicHeaderTable.EndInit();

                // The second header row is measured from the max cell, the last one made, and its
                // height plus 6 is added to the first row's.
                lableHeightDiv = lableHeightDiv + base.PrintingSystem.Graph.MeasureString(harmonicCell.Text, harmonicCell.Font).Height + 6;
                lable2.HeightF = lableHeightDiv;
                lable1.HeightF = lableHeightDiv;

                // The allowance label fills column 12 and % allowance column 13, both at the full
                // header height.
                XRLabel lable3 = new XRLabel();
                lable3.Font = new Font(dummycell.Font.FontFamily, 8);
                this.Detail.Controls.Add(lable3);
                lable3.StylePriority.UseFont = false;
                lable3.LocationF = new PointF(cellWidth * 12, base.DetailBandPostionY);
                lable3.WidthF = cellWidth;
                lable3.TextAlignment = TextAlignment.MiddleCenter;
                lable3.Styles.Style = alternateStyle;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_allowance", "Allowance");
                lable3.Text = translateVal;
                lable3.HeightF = lableHeightDiv;

                XRLabel lable4 = new XRLabel();
                lable4.Font = new Font(dummycell.Font.FontFamily, 8);
                this.Detail.Controls.Add(lable4);
                lable4.StylePriority.UseFont = false;
                lable4.LocationF = new PointF(cellWidth * 13, base.DetailBandPostionY);
                lable4.WidthF = cellWidth;
                lable4.TextAlignment = TextAlignment.MiddleCenter;
                lable4.Styles.Style = alternateStyle;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_allowancePercentage", "% Allowance");
                lable4.Text = translateVal;
                lable4.HeightF = lableHeightDiv;
                
                // The cursor moves by the header table height, while the labels use the measured
                // sum instead.
                base.DetailBandPostionY = base.DetailBandPostionY + harmonicHeaderTable.HeightF;

                // Data rows start directly below the header.
                spectableHeader.LocationF = new PointF(0, base.DetailBandPostionY);

                // Integer division: a trailing group of fewer than three entries gets no row.
                int sectionNum = harmonicMsrPrmAndSummaryList.Count / 3;
                int idx = 0;
                PriredorSummary priredorSummary;
                RuleLimitTypeEnum ruleLimitType ;
                float highLimit;
                bool isAllFarmContributionEmpty;
                float largestFarmCont;
                int i;
                int j;
                // Example: 75 sorted entries give 25 rows, one per harmonic, with entries 3i, 3i+1
                // and 3i+2 as the three phases.
                for (i = 0; i < sectionNum; i++)
                {
                    XRTableRow tempRow = new XRTableRow();
                    spectableHeader.Rows.Add(tempRow);


                    // Rows alternate between the even and odd style.
                    if (i % 2 == 0)
                    {
                        // Only EvenStyleName is set, to the even or odd style name depending on
                        // row parity.
                        tempRow.EvenStyleName = evenRowStyle.Name;
                    }
                    else
                    {
                        tempRow.EvenStyleName = oddRowStyle.Name;
                    }

                    idx = 3 * i;

                    XRTableCell tempCell = new XRTableCell();
                    tempCell.Font = new Font(tempCell.Font.FontFamily, 8);
                    // The harmonic number comes from the group's first entry.
                    tempCell.Text = harmonicMsrPrmAndSummaryList[idx].MsrPrm.HarmonicNum.ToString();
                    tempRow.Cells.Add(tempCell);

                    tempCell = new XRTableCell();
                    tempCell.Font = new Font(tempCell.Font.FontFamily, 8);
                    // The diversity factor is read from the first phase of the group only.
                    priredorSummary = (PriredorSummary)harmonicMsrPrmAndSummaryList[idx].CompliancePrmSummary;
                    tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)priredorSummary.AlfaFactor, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    tempRow.Cells.Add(tempCell);

                    // Three pre-production cells, one per phase. NaN prints blank.
                    for (j = 0; j < 3; j++)
                    {
                        tempCell = new XRTableCell();
                        tempCell.Font = new Font(tempCell.Font.FontFamily, 8);
                        tempRow.Cells.Add(tempCell);
                        float probLowVal = harmonicMsrPrmAndSummaryList[idx + j].CompliancePrmSummary.ProbLowVal;
                        if (float.IsNaN(probLowVal))
                        {
                            tempCell.Text = String.Empty;
                        }
                        else
                        {
                            tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)probLowVal, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        }
                    }

                    // Three production cells. NaN again prints blank.
                    for (j = 0; j < 3; j++)
                    {
                        tempCell = new XRTableCell();
                        tempCell.Font = new Font(tempCell.Font.FontFamily, 8);
                        tempRow.Cells.Add(tempCell);

                        float probHighVal = harmonicMsrPrmAndSummaryList[idx + j].CompliancePrmSummary.ProbHighVal;
                        if (Single.IsNaN(probHighVal))
                        {
                            tempCell.Text = String.Empty;
                        }
                        else
                        {
                            tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)probHighVal, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        }
                    }

                    // The limit comes from the first phase and serves the allowance percentage for
                    // all three phases.
                    highLimit = harmonicMsrPrmAndSummaryList[idx].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out ruleLimitType);

                    // Farm indication
                    isAllFarmContributionEmpty = true;
                    // isAllFarmContributionEmpty stays true only when every phase is NaN with a
                    // Pass result. In that case the max cell is blank instead of "--".
                    largestFarmCont = float.MinValue;
                    // Three farm contribution cells, one per phase.
                    for (j = 0; j < 3; j++)
                    {
                        tempCell = new XRTableCell();
                        tempCell.Font = new Font(tempCell.Font.FontFamily, 8);
                        tempRow.Cells.Add(tempCell);

                        priredorSummary = (PriredorSummary)harmonicMsrPrmAndSummaryList[idx + j].CompliancePrmSummary;
                        float largestLowFarmContribution = priredorSummary.FarmContribution; 
                        if (Single.IsNaN(largestLowFarmContribution))
                        {
                            if(priredorSummary.Result == ComplianceResultEnum.Pass){
                                tempCell.Text = String.Empty;
                            }else{
                                isAllFarmContributionEmpty = false;
                                tempCell.Text = UNABLE_TO_CALCULATE_SIGN;
                            }
                        }
                        else
                        {
                            // Any phase with a number also clears the empty flag.
                            isAllFarmContributionEmpty = false;
                            if (largestFarmCont < largestLowFarmContribution)
                            {
                                largestFarmCont = largestLowFarmContribution;
                            }
                            tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)largestLowFarmContribution, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        }

                    }

                    // Example: contributions 0.2, NaN with a failed result and 0.5 show 0.2, --,
                    // 0.5 and a max of 0.5.
                    tempCell = new XRTableCell();
                    tempCell.Font = new Font(tempCell.Font.FontFamily, 8);
                    tempRow.Cells.Add(tempCell);
                    if (largestFarmCont != float.MinValue)
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)largestFarmCont, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }
                    else if (isAllFarmContributionEmpty)
                    {
                        tempCell.Text = String.Empty;
                    }
                    else
                    {
                        // Reached when no phase had a number and at least one NaN phase had a
                        // result other than Pass.
                        tempCell.Text = UNABLE_TO_CALCULATE_SIGN;
                    }

                    tempCell = new XRTableCell();
                    tempCell.Font = new Font(tempCell.Font.FontFamily, 8);
                    tempRow.Cells.Add(tempCell);
                    // The limit is printed with no NaN check.
                    tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)highLimit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);

                    tempCell = new XRTableCell();
                    tempCell.Font = new Font(tempCell.Font.FontFamily, 8);
                    tempRow.Cells.Add(tempCell);
                    if (largestFarmCont != float.MinValue)
                    {
                        // The allowance percentage is the largest phase contribution over the
                        // limit. For example, 0.6 against a limit of 1.5 gives 40. A zero limit
                        // gives an infinite or NaN result.
                        float percentOfFarmTolimit = largestFarmCont / highLimit * 100;
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)percentOfFarmTolimit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }
                    else
                    {
                        // Blank when no phase had a numeric contribution.
                        tempCell.Text = String.Empty;
                    }
                } 

            }
            else// three line phase parameters
            {
                // The page is split into 7 columns: harmonic, diversity factor, pre-prod, prod,
                // farm contribution, allowance and % allowance.
                float cellWidth = _pageWidth / 7;

                harmonicHeaderTable = new XRTable();
                harmonicHeaderTable.Font = new Font(harmonicHeaderTable.Font.FontFamily, 8);
                harmonicHeaderTable.StylePriority.UseFont = false;
                this.Detail.Controls.Add(harmonicHeaderTable);
                // Here the header table covers only columns 2 to 4: pre-prod, prod and farm.
                harmonicHeaderTable.LocationF = new PointF(2 * cellWidth, base.DetailBandPostionY);
                harmonicHeaderTable.WidthF = 3 * cellWidth;
                harmonicHeaderTable.Styles.Style = alternateStyle;
                harmonicHeaderTable.TextAlignment = TextAlignment.MiddleCenter;
                harmonicHeaderTable.KeepTogether = false;
                harmonicHeaderTable.CanGrow = true;
                harmonicHeaderTable.Borders = DevExpress.XtraPrinting.BorderSide.All;
                harmonicHeaderTable.BeginInit();

                XRLabel lable1 = new XRLabel();
                lable1.StylePriority.UseFont = false;
                lable1.Font = new Font(dummycell.Font.FontFamily, 8);
                this.Detail.Controls.Add(lable1);
                lable1.Styles.Style = alternateStyle;
                // The key here is _Harmonics, while the per-phase layout uses _Harmonic.
                String translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonics", "Harmonics");
                lable1.Text = translateVal + "        ";
                lable1.LocationF = new PointF(0, base.DetailBandPostionY);
                lable1.TextAlignment = TextAlignment.MiddleCenter;
                lable1.WidthF = cellWidth;

                XRLabel lable2 = new XRLabel();
                lable2.StylePriority.UseFont = false;
                lable2.Font = new Font(dummycell.Font.FontFamily, 8);
                this.Detail.Controls.Add(lable2);
                lable2.LocationF = new PointF(cellWidth, base.DetailBandPostionY);
                lable2.WidthF = cellWidth;
                lable2.TextAlignment = TextAlignment.MiddleCenter;
                lable2.Styles.Style = alternateStyle;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Diversity_factor", "Diversity factor");
                lable2.Text = translateVal;

                XRTableRow phaseRow1 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(phaseRow1);
                XRTableRow phaseRow2 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(phaseRow2);

                XRTableCell harmonicCell = new XRTableCell();
                harmonicCell.WidthF = cellWidth;
                phaseRow1.Cells.Add(harmonicCell);
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Pre_Prod", "Pre-prod");
                if (!String.IsNullOrEmpty(unitType))
                    harmonicCell.Text = translateVal + " [" + unitType + "]";
                else
                    harmonicCell.Text = translateVal;
                // Header height is measured as in the per-phase layout: the first row's text
                // height plus 6.
                float lableHeightDiv = base.PrintingSystem.Graph.MeasureString(harmonicCell.Text, harmonicCell.Font).Height + 6;


                harmonicCell = new XRTableCell();
                harmonicCell.WidthF = cellWidth;
                phaseRow1.Cells.Add(harmonicCell);

                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Prod", "Prod");
                if (!String.IsNullOrEmpty(unitType))
                    harmonicCell.Text = translateVal + " [" + unitType + "]";
                else
                    harmonicCell.Text = translateVal;
                // Adds the same cell a second time, after the one added above.
                phaseRow1.Cells.Add(harmonicCell);
                harmonicCell = new XRTableCell();
                harmonicCell.WidthF = cellWidth;
                harmonicCell.Text = "";
                phaseRow1.Cells.Add(harmonicCell);

                // One name shared by all columns, since each row is one parameter.
                String phase = null;

                harmonicCell = new XRTableCell();
                phaseRow2.Cells.Add(harmonicCell);
                if (harmonicMsrPrmAndSummaryList[0].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase = (harmonicMsrPrmAndSummaryList[0].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    harmonicCell.Text = phase;

                }
                else if (harmonicMsrPrmAndSummaryList[0].MsrPrm is ChannelMeasurementParameter)
                {
                    phase = (harmonicMsrPrmAndSummaryList[0].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    harmonicCell.Text = phase;

                }
                harmonicCell.WidthF = cellWidth;

                // The prod and farm columns repeat the same name.
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);

                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);

                harmonicHeaderTable.EndInit();
                // The second row is measured from the last phase cell.
                lableHeightDiv = lableHeightDiv + base.PrintingSystem.Graph.MeasureString(harmonicCell.Text, harmonicCell.Font).Height + 6;
                lable2.HeightF = lableHeightDiv;
                lable1.HeightF = lableHeightDiv;

                // The allowance label sits at column 5 and % allowance at column 6.
                XRLabel lable3 = new XRLabel();
                lable3.StylePriority.UseFont = false;
                lable3.Font = new Font(dummycell.Font.FontFamily, 8);
                this.Detail.Controls.Add(lable3);
                lable3.LocationF = new PointF(cellWidth * 5, base.DetailBandPostionY);
                lable3.WidthF = cellWidth;
                lable3.TextAlignment = TextAlignment.MiddleCenter;
                lable3.Styles.Style = alternateStyle;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_allowance", "allowance");
                lable3.Text = translateVal;
                lable3.HeightF = lableHeightDiv;

                XRLabel lable4 = new XRLabel();
                lable4.StylePriority.UseFont = false;
                lable4.Font = new Font(dummycell.Font.FontFamily, 8);
                this.Detail.Controls.Add(lable4);
                lable4.LocationF = new PointF(cellWidth * 6, base.DetailBandPostionY);
                lable4.WidthF = cellWidth;
                lable4.TextAlignment = TextAlignment.MiddleCenter;
                lable4.Styles.Style = alternateStyle;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_allowancePercentage", "% allowance");
                lable4.Text = translateVal;
                lable4.HeightF = lableHeightDiv;

                base.DetailBandPostionY = base.DetailBandPostionY + harmonicHeaderTable.HeightF;

                spectableHeader.LocationF = new PointF(0, base.DetailBandPostionY);

                // Each parameter gets its own row here, so no grouping by three is needed.
                int sectionNum = harmonicMsrPrmAndSummaryList.Count;
                PriredorSummary priredorSummary;
                int i;
                RuleLimitTypeEnum ruleLimitType;

                float highLimit;
                // Rows follow the sorted list order.
                for (i = 0; i < sectionNum; i++)
                {
                    XRTableRow tempRow = new XRTableRow();
                    spectableHeader.Rows.Add(tempRow);


                    if (i % 2 == 0)
                    {
                        tempRow.EvenStyleName = evenRowStyle.Name;
                    }
                    else
                    {
                        tempRow.EvenStyleName = oddRowStyle.Name;
                    }
                    int idx1 = i;

                    XRTableCell tempCell = new XRTableCell();
                    // The harmonic number in the first column tells the rows apart.
                    tempCell.Text = harmonicMsrPrmAndSummaryList[idx1].MsrPrm.HarmonicNum.ToString();
                    tempRow.Cells.Add(tempCell);

                    tempCell = new XRTableCell();
                    priredorSummary = (PriredorSummary)harmonicMsrPrmAndSummaryList[idx1].CompliancePrmSummary;
                    tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)priredorSummary.AlfaFactor, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    tempRow.Cells.Add(tempCell);

                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);
                    float probLowVal = harmonicMsrPrmAndSummaryList[idx1].CompliancePrmSummary.ProbLowVal;
                    if (Single.IsNaN(probLowVal))
                    {
                        tempCell.Text = String.Empty;
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)probLowVal, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    
                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);

                    float probHighVal = harmonicMsrPrmAndSummaryList[idx1].CompliancePrmSummary.ProbHighVal;
                    if (Single.IsNaN(probHighVal))
                    {
                        tempCell.Text = String.Empty;
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)probHighVal, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    // Read before the farm cell so the percentage cell below can divide by it.
                    highLimit = harmonicMsrPrmAndSummaryList[idx1].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out ruleLimitType);

                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);

                    priredorSummary = (PriredorSummary)harmonicMsrPrmAndSummaryList[idx1].CompliancePrmSummary;
                    float largestLowFarmContribution = priredorSummary.FarmContribution; 
                    // NaN with a Pass result shows blank, and NaN with any other result shows the
                    // dash sign.
                    if (float.IsNaN(largestLowFarmContribution))
                    {
                        if(priredorSummary.Result == ComplianceResultEnum.Pass){
                            tempCell.Text = String.Empty;
                        }else{
                            tempCell.Text = UNABLE_TO_CALCULATE_SIGN;
                        }
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)largestLowFarmContribution, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);
                    tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)highLimit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);

                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);
                    // The percentage is shown only when the contribution is a number. Otherwise
                    // the cell is blank even when the contribution shows "--".
                    if (!float.IsNaN(largestLowFarmContribution))
                    {
                        // Example: a contribution of 0.3 against a limit of 1.2 gives 25.
                        float percentOfFarmTolimit = largestLowFarmContribution / highLimit * 100;
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)percentOfFarmTolimit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }
                    else
                    {
                        tempCell.Text = String.Empty;
                    }
                } 
            }

            // Closes the data table opened before the topology branch. Both branches fill it.
            spectableHeader.EndInit();

            // The final table height is known only after EndInit, so the position advances here.
            base.DetailBandPostionY = base.DetailBandPostionY + spectableHeader.HeightF + 4;

        }
        
        /// <summary>
        /// Writes two lines with the start and end of the pre-production and production periods.
        /// The tick times are shifted by the GMT offset and shown in the date format only.
        /// </summary>
        private void AddTimeRangeLables(long preProdStartTime, long preProdEndTime, long prodStartTime, long prodEndTime, PQZTimeSpan GMTOffset, string preTranslationStr, BaseReportTask baseReport)
        {
            // Each tick count becomes a DateTime and is shifted by the same offset.
            DateTime preProdStart = new PQZDateTime(preProdStartTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            DateTime preProdEnd = new PQZDateTime(preProdEndTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            DateTime prodStart = new PQZDateTime(prodStartTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            DateTime prodEnd = new PQZDateTime(prodEndTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            // The key here is _PreProd, while the tables use _Pre_Prod.
            string preProdStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_PreProd", "Pre-Prod");
            string prodStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Prod", "Prod");

            XRControlStyle chartHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EXTRA_STYLE_CHART_HEADER, out chartHeaderStyle);

            XRLabel timeLable = new XRLabel();
            this.Detail.Controls.Add(timeLable);
            timeLable.Styles.Style = chartHeaderStyle;
            timeLable.LocationF = new PointF(0, base.DetailBandPostionY);
            // The format holds the date only, so times on the same day print the same.
            string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateFormat, true);

            string startTimeHeader = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
            string endTimeHeader = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time");

            // Example text: "Pre-Prod Start time: <date>    Pre-Prod End time: <date>".
            timeLable.Text = String.Format("{0}: {1}    {2}: {3}", preProdStr + " " + startTimeHeader, preProdStart.ToString(dateFormat), preProdStr + " " + endTimeHeader, preProdEnd.ToString(dateFormat));
            timeLable.WidthF = this._pageWidth;
            // The cursor moves by the label's height plus 4. The text is not measured.
            base.DetailBandPostionY = base.DetailBandPostionY + timeLable.HeightF + 4;

            // A second label for the production period, placed below the first.
            timeLable = new XRLabel();
            this.Detail.Controls.Add(timeLable);
            timeLable.Styles.Style = chartHeaderStyle;
            timeLable.LocationF = new PointF(0, base.DetailBandPostionY);
            timeLable.Text = String.Format("{0}: {1}    {2}: {3}", prodStr + " " + startTimeHeader, prodStart.ToString(dateFormat), prodStr + " " + endTimeHeader, prodEnd.ToString(dateFormat));
            timeLable.WidthF = this._pageWidth;
            base.DetailBandPostionY = base.DetailBandPostionY + timeLable.HeightF + 4;

        }

        /// <summary>
        /// Builds the sequence table. It shows optional phase, low-limit and high-limit columns,
        /// allowed and maximum sequence fails, and the result. Returns null for an empty list.
        /// Column widths come from the first row actually added, and the header row is filled in
        /// last.
        /// </summary>
        private XRTable AddSequenceTable(string unitType, string limitNumOfDigitsAfterPointDouble, List<ComplianceStatisticRuleSummary> sequenceSummaryList, ComplianceStatisticParamSummary complianceStatisticParamSummary, string preTranslationStr, BaseReportTask baseReport)
        {
            // An empty list returns before any control is added.
            if (sequenceSummaryList.Count == 0)
            {
                return null;
            }

            XRControlStyle alternateStyle;
            XRControlStyle headerStyle;
            // headerStyle is the shared table style, and alternateStyle is set for each row below.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EXTRA_STYLE_APPLY_TO_ALL_VEXTAS_TABLE, out headerStyle);

            XRTable sequenceTable = new XRTable();
            this.Detail.Controls.Add(sequenceTable);
            sequenceTable.TextAlignment = TextAlignment.MiddleCenter;
            sequenceTable.KeepTogether = true;
            sequenceTable.CanGrow = true;
            sequenceTable.Borders = DevExpress.XtraPrinting.BorderSide.All;

            sequenceTable.BeginInit();
            sequenceTable.WidthF = this._pageWidth;
            sequenceTable.LocationF = new PointF(0, base.DetailBandPostionY);

            XRTableRow headerRow = new XRTableRow();
            // The header row is added first so it sits on top, but it is filled only after the
            // data rows have fixed the column widths.
            sequenceTable.Rows.Add(headerRow);
            headerRow.Styles.Style = headerStyle;
            // Resets the Detail band's own location to the band origin.
            this.Detail.LocationFloat = new PointFloat(0, 0);

            // These column flags only switch on, and the header reads their final values.
            bool isHighLimitColumn = false;
            bool isLowLimitColumn = false;
            bool isPhaseColumn = false;
            float cellWidth;
            bool isFirstRow = true;
            // Widths in column order: phase, low limit, high limit, allowed fails, max fails and
            // result, each only if present.
            List<float> columnWidths = new List<float>();

            XRControlStyle evenRowStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowStyle);
            XRControlStyle oddRowStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out oddRowStyle);

            // rowIdx counts shown rows only and is used for striping.
            int rowIdx = 0;
            int numOfRules = sequenceSummaryList.Count;
            HashSet<string> groupCodes = new HashSet<string>();
            bool isSeveralGroups = false;
            bool isCustomInterval = false;
            // A custom sync interval, or more than one group code, makes parameter names include
            // group information.
            for (int i = 0; i < numOfRules; i++)
            {
                // Only the first parameter of each rule is checked for group and interval.
                MeasurementParameterBase msrPrm = sequenceSummaryList[i].ParamToStatisticRes.First().Key;
                if (msrPrm.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Custom)
                {
                    isSeveralGroups = true;
                    isCustomInterval = true;
                }
                groupCodes.Add(msrPrm.GroupCode);
            }
            if (1 < groupCodes.Count)
            {
                isSeveralGroups = true;
            }

            // Only the first time range in the map is used for the week check.
            Tuple<long, long> complianceTimeRange = complianceStatisticParamSummary.SyncIntervalToComplianceTimeRangeMap.First().Value;
            TimeRangeInTicks timeRange = new TimeRangeInTicks(complianceTimeRange.Item1, complianceTimeRange.Item2);
            bool isWeekRange = false;
            PQZTimeSpan rangeSpan = new PQZTimeSpan(timeRange.EndTime - timeRange.StartTime);
            // Only a range of exactly 7 days counts as a week. Any other length is treated as a
            // plain range when names are built.
            if (rangeSpan.TotalDays == 7)
            {
                isWeekRange = true;
            }

            CultureInfo cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // Number formats per column come from all summaries together, so every row in a column
            // shares one scale.
            Dictionary<ColumnType, ColumnInfoForNumberFormat> columnInfos = base.GetColumnInfoForNumberingFormat(sequenceSummaryList);
            RuleLimitTypeEnum ruleLimitType;

            for (int i = 0; i < numOfRules; i++)
            {
                foreach (var paramStat in sequenceSummaryList[i].ParamToStatisticRes)
                {
                    StatisticSummary statisticSummary = paramStat.Value;
                    // Results the summary says not to show are skipped before a row is created, so
                    // they do not affect row striping.
                    if (!complianceStatisticParamSummary.IsNeedToShowResult(statisticSummary.Result))
                    {
                        continue;
                    }

                    bool isHighLimitShown = false;
                    bool isLowLimitShown = false;
                    XRTableRow tempRow = new XRTableRow();
                    sequenceTable.Rows.Add(tempRow);
                    // alternateStyle follows the row parity and is passed on to the result cell.
                    if (rowIdx % 2 == 0)
                    {
                        alternateStyle = evenRowStyle;
                        tempRow.EvenStyleName = evenRowStyle.Name;
                    }
                    else
                    {
                        alternateStyle = oddRowStyle;
                        tempRow.EvenStyleName = oddRowStyle.Name;
                    }

                    // GetMsrPrmNameForTable can switch isPhaseColumn on. Once on, it stays on for
                    // all later rows.
                    string msrPrmName = base.GetMsrPrmNameForTable(paramStat.Key, isSeveralGroups, isCustomInterval, isWeekRange, ref isPhaseColumn, baseReport);
                    if (isPhaseColumn)
                    {
                        XRTableCell nameCell = new XRTableCell();
                        nameCell.Text = msrPrmName;
                        nameCell.CanGrow = true;
                        // Only the first row measures the name width.
                        if (isFirstRow)
                        {
                            cellWidth = base.PrintingSystem.Graph.MeasureString(nameCell.Text, nameCell.Font).Width;
                            nameCell.WidthF = cellWidth;
                            columnWidths.Add(cellWidth);
                        }
                        else
                        {
                            nameCell.WidthF = columnWidths[0];
                        }
                        tempRow.Cells.Add(nameCell);
                    }

                    // A limit column turns on the first time any row defines that limit and stays
                    // on. Earlier rows can therefore have fewer cells than the header.
                    if (!float.IsNaN(statisticSummary.LowLimit.LimitDefinition))
                    {
                        isLowLimitColumn = true;
                    }
                    if (isLowLimitColumn)
                    {
                        isLowLimitShown = true;
                        XRTableCell lowLimitCell = new XRTableCell();
                        tempRow.Cells.Add(lowLimitCell);
                        float lowLimit = statisticSummary.LowLimit.GetLimitForPresentation(out ruleLimitType);
                        if (float.IsNaN(lowLimit))
                        {
                            // An undefined limit prints "No Limit" and does not count as shown. A
                            // defined limit that presents as NaN prints blank and still counts.
                            if (float.IsNaN(statisticSummary.LowLimit.LimitDefinition))
                            {
                                isLowLimitShown = false;
                                lowLimitCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                            }
                            else
                            {
                                lowLimitCell.Text = String.Empty;
                            }
                        }
                        else
                        {
                            lowLimitCell.Text = GetFormatedValue(columnInfos[ColumnType.LowLimit], lowLimit, unitType, cultureInfo);
                        }
                        // The cell's current width is recorded. It is not measured from the cell's
                        // text.
                        if (isFirstRow)
                        {
                            columnWidths.Add(lowLimitCell.WidthF);
                        }
                    }

                    if (!float.IsNaN(statisticSummary.HighLimit.LimitDefinition))
                    {
                        isHighLimitColumn = true;
                    }
                    if (isHighLimitColumn)
                    {
                        isHighLimitShown = true;
                        XRTableCell highLimitCell = new XRTableCell();
                        tempRow.Cells.Add(highLimitCell);
                        float highLimit = statisticSummary.HighLimit.GetLimitForPresentation(out ruleLimitType);
                        if (float.IsNaN(highLimit))
                        {
                            if (float.IsNaN(statisticSummary.HighLimit.LimitDefinition))
                            {
                                isHighLimitShown = false;
                                highLimitCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                            }
                            else
                            {
                                highLimitCell.Text = String.Empty;
                            }
                        }
                        else
                        {
                            highLimitCell.Text = GetFormatedValue(columnInfos[ColumnType.HighLimit], highLimit, unitType, cultureInfo);
                        }
                        if (isFirstRow)
                        {
                            columnWidths.Add(highLimitCell.WidthF);
                        }
                    }

                    // A row with neither limit shown stays in the table with only the cells added
                    // so far. If it is the first row, the collected widths are dropped so the next
                    // row sets them.
                    if (!isLowLimitShown && !isHighLimitShown)
                    {
                        if (isFirstRow)
                        {
                            columnWidths.Clear();
                        }
                        continue;
                    }

                    // Every shown summary is assumed to be a SequenceSummary. Any other type gives
                    // a null here.
                    SequenceSummary sequenceSummary = statisticSummary as SequenceSummary;

                    XRTableCell allowedFailsCell = new XRTableCell();
                    tempRow.Cells.Add(allowedFailsCell);
                    // NaN counts print as blank.
                    if (float.IsNaN(sequenceSummary.AllowedNumSequenceFails))
                    {
                        allowedFailsCell.Text = String.Empty;
                    }
                    else
                    {
                        // ToString uses the current culture with default float formatting.
                        allowedFailsCell.Text = sequenceSummary.AllowedNumSequenceFails.ToString();
                    }
                    if (isFirstRow)
                    {
                        columnWidths.Add(allowedFailsCell.WidthF);
                    }

                    XRTableCell maxFailsCell = new XRTableCell();
                    tempRow.Cells.Add(maxFailsCell);
                    if (float.IsNaN(sequenceSummary.MaxNumOfSequenceFails))
                    {
                        maxFailsCell.Text = String.Empty;
                    }
                    else
                    {
                        maxFailsCell.Text = sequenceSummary.MaxNumOfSequenceFails.ToString();
                    }
                    if (isFirstRow)
                    {
                        columnWidths.Add(maxFailsCell.WidthF);
                    }

                    // GetStatisticResCell adds the result cell to tempRow and returns it. Only its
                    // width is kept here.
                    XRTableCell resultCell = CommonReportRes.GetStatisticResCell(baseReport, tempRow, statisticSummary.Result, complianceStatisticParamSummary.ResultTag, statisticSummary.ValidDataPercent, statisticSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, alternateStyle, preTranslationStr, true);
                    // isFirstRow turns off only when a row reaches this point, so widths come from
                    // the first row that showed a limit.
                    if (isFirstRow)
                    {
                        columnWidths.Add(resultCell.WidthF);
                        isFirstRow = false;
                    }
                    rowIdx++;
                }
            }

            // header
            int columnIdx = 0;
            string translateVal;
            // Header cells are added in the same order as the data cells and take their widths
            // from columnWidths by a running index.
            if (isPhaseColumn)
            {
                XRTableCell phaseHeaderCell = new XRTableCell();
                phaseHeaderCell.TextAlignment = TextAlignment.MiddleCenter;
                phaseHeaderCell.WordWrap = true;
                phaseHeaderCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Phase_Channel", "Phase/Channel");
                headerRow.Cells.Add(phaseHeaderCell);
                phaseHeaderCell.WidthF = columnWidths[columnIdx];
                columnIdx++;
            }
            if (isLowLimitColumn)
            {
                XRTableCell lowLimitHeaderCell = new XRTableCell();
                lowLimitHeaderCell.WordWrap = true;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Min", "Regulation min");
                if (!String.IsNullOrEmpty(unitType))
                {
                    // The header unit uses the prefix for the largest low-limit power, matching
                    // how the column values were formatted.
                    string unitStr = String.Concat(NumericFormatUtils.GetPrefixKey(columnInfos[ColumnType.LowLimit].BiggestPower), unitType);
                    lowLimitHeaderCell.Text = translateVal + "[" + unitStr + "]";
                }
                else
                {
                    lowLimitHeaderCell.Text = translateVal;
                }
                lowLimitHeaderCell.WidthF = columnWidths[columnIdx];
                lowLimitHeaderCell.TextAlignment = TextAlignment.MiddleCenter;
                columnIdx++;
                headerRow.Cells.Add(lowLimitHeaderCell);
            }
            if (isHighLimitColumn)
            {
                XRTableCell highLimitHeaderCell = new XRTableCell();
                highLimitHeaderCell.WordWrap = true;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                if (!String.IsNullOrEmpty(unitType))
                {
                    string unitStr = String.Concat(NumericFormatUtils.GetPrefixKey(columnInfos[ColumnType.HighLimit].BiggestPower), unitType);
                    highLimitHeaderCell.Text = translateVal + "[" + unitStr + "]";
                }
                else
                {
                    highLimitHeaderCell.Text = translateVal;
                }
                highLimitHeaderCell.WidthF = columnWidths[columnIdx];
                highLimitHeaderCell.TextAlignment = TextAlignment.MiddleCenter;
                columnIdx++;
                headerRow.Cells.Add(highLimitHeaderCell);
            }

            // The allowed-fails, max-fails and result headers are always added.
            XRTableCell allowSequenceHeaderCell = new XRTableCell();
            allowSequenceHeaderCell.WordWrap = true;
            allowSequenceHeaderCell.WidthF = columnWidths[columnIdx];
            allowSequenceHeaderCell.TextAlignment = TextAlignment.MiddleCenter;
            allowSequenceHeaderCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_AllowSequence", "Allow Sequence Cross");
            headerRow.Cells.Add(allowSequenceHeaderCell);
            columnIdx++;

            XRTableCell maxSequenceHeaderCell = new XRTableCell();
            maxSequenceHeaderCell.WordWrap = true;
            maxSequenceHeaderCell.WidthF = columnWidths[columnIdx];
            maxSequenceHeaderCell.TextAlignment = TextAlignment.MiddleCenter;
            maxSequenceHeaderCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_MaxSequence", "Max Sequence Cross");
            headerRow.Cells.Add(maxSequenceHeaderCell);
            columnIdx++;

            XRTableCell resultHeaderCell = new XRTableCell();
            resultHeaderCell.WordWrap = true;
            resultHeaderCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result [% within the limits]");
            resultHeaderCell.WidthF = columnWidths[columnIdx];
            resultHeaderCell.TextAlignment = TextAlignment.MiddleCenter;
            columnIdx++;
            headerRow.Cells.Add(resultHeaderCell);

            sequenceTable.EndInit();
            // The caller places the returned table. This method does not advance
            // DetailBandPostionY.
            return sequenceTable;
        }

        /// <summary>
        /// Builds a daily limit table over time ranges. For per-phase topologies, each row is one
        /// day with three phases side by side. For other topologies, each row is one parameter.
        /// </summary>
        private void AddTableForSpecificMsrPrmInTimeRange<T>(PQZTimeSpan GMTOffset, string unitType, TopologyEnum complianceTopologyEnum, List<T> msrPrmAndSummaryList, string limitNumOfDigitsAfterPointDouble, string preTranslationStr, string startDateFormat, BaseReportTask baseReport) where T : MsrPrmAndStatisticInTimeRangeSummary
        {
            XRControlStyle alternateStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EXTRA_STYLE_APPLY_TO_ALL_VEXTAS_TABLE, out alternateStyle);

            XRTable spectableHeader = new XRTable();
            this.Detail.Controls.Add(spectableHeader);
            spectableHeader.TextAlignment = TextAlignment.MiddleCenter;
            spectableHeader.KeepTogether = false;
            spectableHeader.CanGrow = true;
            spectableHeader.Borders = DevExpress.XtraPrinting.BorderSide.All;

            XRControlStyle evenRowStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowStyle);
            XRControlStyle oddRowStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out oddRowStyle);

            CultureInfo cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            spectableHeader.BeginInit();
            spectableHeader.WidthF = _pageWidth;
            string translateVal;

            // WyeGrounded falls to the per-parameter layout here, unlike in the harmonic table.
            if (complianceTopologyEnum == TopologyEnum.ThreePhase || complianceTopologyEnum == TopologyEnum.SingleChannel)
            {
                // The page is split into 9 columns: day, time percent, regulation max, 3 measured
                // max and 3 results.
                float cellWidth = (float)_pageWidth / 9;

                harmonicHeaderTable = new XRTable();
                this.Detail.Controls.Add(harmonicHeaderTable);
                // The two-row header table covers columns 3 to 8. The three labels on the left
                // take its full height.
                harmonicHeaderTable.LocationF = new PointF(3 * cellWidth, base.DetailBandPostionY);
                harmonicHeaderTable.WidthF = 6 * cellWidth;
                harmonicHeaderTable.Styles.Style = alternateStyle;
                harmonicHeaderTable.TextAlignment = TextAlignment.MiddleCenter;
                harmonicHeaderTable.KeepTogether = false;
                harmonicHeaderTable.CanGrow = true;
                harmonicHeaderTable.Borders = DevExpress.XtraPrinting.BorderSide.All;
                harmonicHeaderTable.BeginInit();

                // The day, time percent and regulation max labels fill columns 0 to 2.
                XRLabel lable1 = new XRLabel();
                this.Detail.Controls.Add(lable1);
                lable1.Styles.Style = alternateStyle;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Day", "Day");
                lable1.Text = translateVal + "        ";
                lable1.LocationF = new PointF(0, base.DetailBandPostionY);
                lable1.TextAlignment = TextAlignment.MiddleCenter;
                lable1.WidthF = cellWidth;

                XRLabel lable2 = new XRLabel();
                this.Detail.Controls.Add(lable2);
                lable2.LocationF = new PointF(cellWidth, base.DetailBandPostionY);
                lable2.WidthF = cellWidth;
                lable2.TextAlignment = TextAlignment.MiddleCenter;
                lable2.Styles.Style = alternateStyle;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_TimePercentLimit", "Time Percent Limit");
                if (!String.IsNullOrEmpty(unitType))
                    lable2.Text = translateVal + "[" + unitType + "]";
                else
                    lable2.Text = translateVal;

                XRLabel lable3 = new XRLabel();
                this.Detail.Controls.Add(lable3);
                lable3.LocationF = new PointF(cellWidth * 2, base.DetailBandPostionY);
                lable3.WidthF = cellWidth;
                lable3.TextAlignment = TextAlignment.MiddleCenter;
                lable3.Styles.Style = alternateStyle;
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                if (!String.IsNullOrEmpty(unitType))
                    lable3.Text = translateVal + " [" + unitType + "]";
                else
                    lable3.Text = translateVal;

                XRTableRow phaseRow1 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(phaseRow1);
                XRTableRow phaseRow2 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(phaseRow2);

                // First header row: measured max over three columns and result over three columns.
                XRTableCell harmonicCell = new XRTableCell();
                harmonicCell.WidthF = 3 * cellWidth;
                phaseRow1.Cells.Add(harmonicCell);
                translateVal =  baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                if (!String.IsNullOrEmpty(unitType))
                    harmonicCell.Text = translateVal + " [" + unitType + "]";
                else
                    harmonicCell.Text = translateVal;
                float lableHeightDiv = base.PrintingSystem.Graph.MeasureString(harmonicCell.Text, harmonicCell.Font).Height + 6;

                harmonicCell = new XRTableCell();
                harmonicCell.WidthF = 3 * cellWidth;
                phaseRow1.Cells.Add(harmonicCell);
                // The result caption has no unit.
                harmonicCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result [% within the limits]");
                
                String phase1 = null;
                String phase2 = null;
                String phase3 = null;
                harmonicCell = new XRTableCell();
                phaseRow2.Cells.Add(harmonicCell);
                // Phase names come from the first three entries, so the list must hold at least
                // three, in phase order for each day.
                if (msrPrmAndSummaryList[0].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase1 = (msrPrmAndSummaryList[0].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    harmonicCell.Text = phase1;

                }
                else if (msrPrmAndSummaryList[0].MsrPrm is ChannelMeasurementParameter)
                {
                    phase1 = (msrPrmAndSummaryList[0].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    harmonicCell.Text = phase1;

                }
                harmonicCell.WidthF = cellWidth;
                
                harmonicCell = new XRTableCell();
                phaseRow2.Cells.Add(harmonicCell);
                if (msrPrmAndSummaryList[1].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase2 = (msrPrmAndSummaryList[1].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    harmonicCell.Text = phase2;
                }
                else if (msrPrmAndSummaryList[1].MsrPrm is ChannelMeasurementParameter)
                {
                    phase2 = (msrPrmAndSummaryList[1].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    harmonicCell.Text = phase2;

                }
                harmonicCell.WidthF = cellWidth;
                
                harmonicCell = new XRTableCell();
                phaseRow2.Cells.Add(harmonicCell);
                if (msrPrmAndSummaryList[2].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase3 = (msrPrmAndSummaryList[2].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    harmonicCell.Text = phase3;
                }
                else if (msrPrmAndSummaryList[2].MsrPrm is ChannelMeasurementParameter)
                {
                    phase3 = (msrPrmAndSummaryList[2].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    harmonicCell.Text = phase3;

                }
                harmonicCell.WidthF = cellWidth;


                // The result group repeats the three names.
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase1;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase2;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);
                harmonicCell = new XRTableCell();
                harmonicCell.Text = phase3;
                harmonicCell.WidthF = cellWidth;
                phaseRow2.Cells.Add(harmonicCell);

                harmonicHeaderTable.EndInit();
                lableHeightDiv = lableHeightDiv + base.PrintingSystem.Graph.MeasureString(harmonicCell.Text, harmonicCell.Font).Height + 6;
                lable2.HeightF = lableHeightDiv;
                lable1.HeightF = lableHeightDiv;
                lable3.HeightF = lableHeightDiv;

                base.DetailBandPostionY = base.DetailBandPostionY + harmonicHeaderTable.HeightF;

                spectableHeader.LocationF = new PointF(0, base.DetailBandPostionY);
                RuleLimitTypeEnum ruleLimitType;
                // Integer division: trailing entries that do not make a full group of three get no
                // row.
                int sectionNum = msrPrmAndSummaryList.Count / 3;
                int idx = 0;
                float highLimit;
                // Example: 21 entries give 7 day rows.
                for (int i = 0; i < sectionNum; i++)
                {
                    // The row is added to the table only after all its cells are filled, unlike
                    // the other tables in this file.
                    XRTableRow tempRow = new XRTableRow();


                    // alternateStyle is reassigned for each row and passed to the result cells.
                    if (i % 2 == 0)
                    {
                        alternateStyle = evenRowStyle;
                        tempRow.EvenStyleName = evenRowStyle.Name;
                    }
                    else
                    {
                        alternateStyle = oddRowStyle;
                        tempRow.EvenStyleName = oddRowStyle.Name;
                    }

                    idx = 3 * i;

                    XRTableCell tempCell = new XRTableCell();
                    // The day cell shows the start time shifted by the GMT offset, in the format
                    // the caller gives.
                    DateTime startTime = msrPrmAndSummaryList[idx].StartTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
                    tempCell.Text = startTime.ToString(startDateFormat);
                    tempRow.Cells.Add(tempCell);

                    tempCell = new XRTableCell();
                    // Time percent and limit come from the first phase of the group only.
                    tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)msrPrmAndSummaryList[idx].TimePercentLimit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    tempRow.Cells.Add(tempCell);

                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);
                    highLimit = msrPrmAndSummaryList[idx].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out ruleLimitType);
                    if (float.IsNaN(highLimit))
                    {
                        // A NaN limit prints "No Limit" rather than blank.
                        tempCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)highLimit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);
                    // The measured max is the presented maximum. When it is NaN and the status is
                    // DBFailure, the cell says the report period was too long instead of being
                    // blank.
                    float largestLowFarmContribution = msrPrmAndSummaryList[idx].CompliancePrmSummary.GetMaxValForPresentation(out ruleLimitType, MinMaxTypeEnum.MeasuredMinMax); 
                    if (float.IsNaN(largestLowFarmContribution))
                    {
                        if(msrPrmAndSummaryList[idx].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.DBFailure)
                        {
                            tempCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            tempCell.Text = String.Empty;
                        }
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)largestLowFarmContribution, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);
                    // Second phase, under the same rules as the first.
                    largestLowFarmContribution = msrPrmAndSummaryList[idx + 1].CompliancePrmSummary.GetMaxValForPresentation(out ruleLimitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(largestLowFarmContribution))
                    {
                        if(msrPrmAndSummaryList[idx+1].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.DBFailure)
                        {
                            tempCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            tempCell.Text = String.Empty;
                        }
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)largestLowFarmContribution, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    tempCell = new XRTableCell();
                    tempRow.Cells.Add(tempCell);
                    // Third phase.
                    largestLowFarmContribution = msrPrmAndSummaryList[idx + 2].CompliancePrmSummary.GetMaxValForPresentation(out ruleLimitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(largestLowFarmContribution))
                    {
                        if(msrPrmAndSummaryList[idx+2].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.DBFailure)
                        {
                            tempCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            tempCell.Text = String.Empty;
                        }
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)largestLowFarmContribution, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    // Result cells are added straight to tempRow by GetStatisticResCell, one per
                    // phase, using the row's alternating style.
                    CommonReportRes.GetStatisticResCell(baseReport, tempRow, msrPrmAndSummaryList[idx].CompliancePrmSummary.Result, null, msrPrmAndSummaryList[idx].CompliancePrmSummary.ValidDataPercent, msrPrmAndSummaryList[idx].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, alternateStyle, preTranslationStr, true);
                    CommonReportRes.GetStatisticResCell(baseReport, tempRow, msrPrmAndSummaryList[idx+1].CompliancePrmSummary.Result, null, msrPrmAndSummaryList[idx+1].CompliancePrmSummary.ValidDataPercent, msrPrmAndSummaryList[idx+1].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, alternateStyle, preTranslationStr, true);
                    CommonReportRes.GetStatisticResCell(baseReport, tempRow, msrPrmAndSummaryList[idx+2].CompliancePrmSummary.Result, null, msrPrmAndSummaryList[idx+2].CompliancePrmSummary.ValidDataPercent, msrPrmAndSummaryList[idx+2].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, alternateStyle, preTranslationStr, true);

                    spectableHeader.Rows.Add(tempRow);
                }

            }
            else// three line phase parameters
            {
                // There is no separate header table, so the cursor is not moved before the header
                // row.
                spectableHeader.LocationF = new PointF(0, base.DetailBandPostionY);
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Day", "Day");
                // In this layout the column header is the first data row of the same table, not a
                // separate header table.
                XRTableRow tempRow = new XRTableRow();
                spectableHeader.Rows.Add(tempRow);
                tempRow.Styles.Style = alternateStyle;

                XRTableCell tempCell = new XRTableCell();
                tempRow.Cells.Add(tempCell);
                tempCell.Text = translateVal;

                tempCell = new XRTableCell();
                tempRow.Cells.Add(tempCell);
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_TimePercentLimit", "Time Percent Limit");
                tempCell.Text = translateVal;

                tempCell = new XRTableCell();
                tempRow.Cells.Add(tempCell);
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                if (!String.IsNullOrEmpty(unitType))
                    tempCell.Text = translateVal + "[" + unitType + "]";
                else
                    tempCell.Text = translateVal;

                tempCell = new XRTableCell();
                tempRow.Cells.Add(tempCell);
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");

                if (!String.IsNullOrEmpty(unitType))
                    tempCell.Text = translateVal + "[" + unitType + "]";
                else
                    tempCell.Text = translateVal;

                tempCell = new XRTableCell();
                tempRow.Cells.Add(tempCell);
                translateVal = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result [% within the limits]");
                tempCell.Text = translateVal;

                // Each entry is one row.
                int sectionNum = msrPrmAndSummaryList.Count;
                for (int i = 0; i < sectionNum; i++)
                {
                    tempRow = new XRTableRow();
                    spectableHeader.Rows.Add(tempRow);


                    if (i % 2 == 0)
                    {
                        alternateStyle = evenRowStyle;
                        tempRow.EvenStyleName = evenRowStyle.Name;
                    }
                    else
                    {
                        alternateStyle = oddRowStyle;
                        tempRow.EvenStyleName = oddRowStyle.Name;
                    }
                    int idx1 = i;
                    tempCell = new XRTableCell();
                    // The start time is shifted by the offset and printed in the caller's format.
                    DateTime startTime = msrPrmAndSummaryList[idx1].StartTime.DateTime + GMTOffset.TimeSpanDateTimeFormat;
                    tempCell.Text = startTime.ToString(startDateFormat);
                    tempRow.Cells.Add(tempCell);

                    // The second cell holds the harmonic number, while the header's second column
                    // reads "Time Percent Limit". Rows therefore have one more cell than the
                    // header.
                    tempCell = new XRTableCell();
                    tempCell.Text = msrPrmAndSummaryList[idx1].MsrPrm.HarmonicNum.ToString();
                    tempRow.Cells.Add(tempCell);

                    tempCell = new XRTableCell();
                    tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)msrPrmAndSummaryList[idx1].TimePercentLimit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    tempRow.Cells.Add(tempCell);

                    tempCell = new XRTableCell();
                    RuleLimitTypeEnum ruleLimitType;
                    float highLimit = msrPrmAndSummaryList[idx1].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out ruleLimitType);
                    if (Single.IsNaN(highLimit))
                    {
                        tempCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)highLimit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    tempRow.Cells.Add(tempCell);

                    tempCell = new XRTableCell();
                    float largestLowFarmContribution = msrPrmAndSummaryList[idx1].CompliancePrmSummary.GetMaxValForPresentation(out ruleLimitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (Single.IsNaN(largestLowFarmContribution))
                    {
                        if(msrPrmAndSummaryList[idx1].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.DBFailure)
                        {
                            tempCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            tempCell.Text = String.Empty;
                        }
                    }
                    else
                    {
                        tempCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits((double)largestLowFarmContribution, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    tempRow.Cells.Add(tempCell);
                    CommonReportRes.GetStatisticResCell(baseReport, tempRow, msrPrmAndSummaryList[idx1].CompliancePrmSummary.Result, null, msrPrmAndSummaryList[idx1].CompliancePrmSummary.ValidDataPercent, msrPrmAndSummaryList[idx1].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, alternateStyle, preTranslationStr, true);
                }

            }
            spectableHeader.EndInit();

            // The cursor moves by the table height plus a gap of 4.
            base.DetailBandPostionY = base.DetailBandPostionY + spectableHeader.HeightF + 4;
        }


        /// <summary>
        /// Integral values use the default ToString with no decimals, for example 5 gives "5".
        /// Other values use the given format, for example 2.345 with "0.00" gives "2.35". The (int)
        /// cast truncates, so values outside the int range do not compare as integral.
        /// </summary>
        private string GetRealNumberStringRepresanation(string limitNumOfDigitsAfterPointDouble, float realNumber)
        {
            
            string floatNumberStr;
            // NaN never equals anything, so it takes the format branch.
            if ((int)realNumber != realNumber)
            {
                floatNumberStr = realNumber.ToString(limitNumOfDigitsAfterPointDouble);
            }
            else
            {
                floatNumberStr = realNumber.ToString();
            }

            return floatNumberStr;
        }

        #endregion Partial Methods For Detail Section

        #region Partial Methods For Bands' Events

        /// <summary>
        /// Draws the farm contribution as bars for each harmonic, with one step-shaped limit line
        /// per rule index. A single chart goes into its own group footer band and is set up in
        /// BeforePrintChart. When the chapter has several charts, each goes into the Detail band at
        /// a fixed height of 600.
        /// </summary>
        public void AddPriredorHarmonicChart(CompliancePriredorHarmonicPrmData complianceHarmonicPrmData, Color seriesColor, Color limitColor, string chartTitle, string unitType, bool isChapterContainsSeveralCharts, string preTranslationStr, BaseReportTask baseReport)
        {
            float maxTableValue = float.MinValue;
            float minTableValue = float.MaxValue;
            float maxValueOfData = float.MinValue;

            XRChart chart1 = new XRChart();
            chart1.WidthF = this._pageWidth;

            // Single-chart mode puts the chart in its own band, while several charts share the
            // Detail band.
            if (!isChapterContainsSeveralCharts)
            {
                chart1.BeforePrint += new PrintEventHandler(this.BeforePrintChart);
                chart1.LocationF = new PointF(0, 0);
                // Each call in this mode adds a new group footer band to the report.
                GroupFooterBand chartBand = new GroupFooterBand();
                chartBand.Controls.Add(chart1);
                this.Bands.AddRange(new Band[] { chartBand });
            }
            else
            {
                this.Detail.Controls.Add(chart1);
                chart1.HeightF = 600;
                chart1.LocationF = new PointF(0, base.DetailBandPostionY);
                // The cursor moves past the fixed height of 600 plus 4.
                base.DetailBandPostionY = base.DetailBandPostionY + chart1.HeightF + 4;
            }

            string tempTransVal = preTranslationStr + "_FarmContribution";
            string farmConributionStr = baseReport.TranslateOrSetDefault(tempTransVal, "Farm Contribution");
            tempTransVal = preTranslationStr + "_GPSAllowance";
            string GPSStr = baseReport.TranslateOrSetDefault(tempTransVal, "GPS Allowance");

            // Computed but not used below.
            int numDataSeries = complianceHarmonicPrmData.HarmonicNumToRuleMap.Count;

            // One bar series, named after the translated farm contribution caption.
            Series barSeries = new Series(farmConributionStr, ViewType.Bar);
            BarSeriesView barSeriesView = (BarSeriesView)barSeries.View;
            barSeriesView.Color = seriesColor;
            barSeriesView.FillStyle.FillMode = FillMode.Solid;
            barSeries.LabelsVisibility = DefaultBoolean.False;
            
            float tempMaxValue = float.MinValue;
            // The map must not be empty, because First() and Last() are read from it below.
            foreach(var colData in complianceHarmonicPrmData.HarmonicNumToRuleMap)
            {
                int harmonicNum = colData.Key;
                // Only the first rule's PrmVal is plotted for each harmonic.
                float dataValue = colData.Value.First().PrmVal;
                // A NaN contribution is drawn as a zero bar so the harmonic still shows on the
                // axis.
                if (float.IsNaN(dataValue))
                    dataValue = 0;

                SeriesPoint pointBar = new SeriesPoint(harmonicNum, dataValue);
                barSeries.Points.Add(pointBar);

                if (tempMaxValue < dataValue)
                {
                    tempMaxValue = dataValue;
                }
            }
           
            chart1.Series.Add(barSeries);

            maxValueOfData = tempMaxValue;
            maxTableValue = tempMaxValue;
            // The value range always starts at zero, or at the lowest limit if that is lower.
            minTableValue = 0;

            // Keys are sorted so the limit steps are drawn from left to right.
            List<int> harmonicNums = complianceHarmonicPrmData.HarmonicNumToRuleMap.Keys.ToList();
            harmonicNums.Sort(); // To ascending order

            List<Color> ruleColors = new List<Color>();
            ruleColors.Add(Color.Red);
            ruleColors.Add(Color.Orange);
            ruleColors.Add(Color.Olive);

            // The number of limit lines comes from the first harmonic's rule list. Every harmonic
            // must have at least that many rules, because each is read by the same index below.
            List<RuleMinMaxLimit> ruleForHarmonicLimits = complianceHarmonicPrmData.HarmonicNumToRuleMap.First().Value;
            // One line series per rule index, all named with the GPS caption and drawn in
            // limitColor.
            for (int i = 0; i < ruleForHarmonicLimits.Count; i++)
            {
                Series lineSeries = new Series(GPSStr, ViewType.Line);
                LineSeriesView lineSeriesView = (LineSeriesView)lineSeries.View;
                lineSeriesView.Color = limitColor;
                lineSeries.LabelsVisibility = DefaultBoolean.False;
                lineSeriesView.MarkerVisibility = DefaultBoolean.False;

                for (int j = 0; j < harmonicNums.Count; j++)
                {
                    // Each limit is drawn as a flat segment from h-0.45 to h+0.45, matching the
                    // bar width.
                    double point1XValue = 0.45;

                    // A NaN limit adds no points, so the line joins directly from the previous
                    // harmonic to the next one.
                    float highLimit = complianceHarmonicPrmData.HarmonicNumToRuleMap[harmonicNums[j]][i].HighLimit;
                    // A NaN limit skips this harmonic.
                    if (Single.IsNaN(highLimit))
                    {
                        continue;
                    }

                    if (highLimit > maxTableValue)
                    {
                        maxTableValue = highLimit;
                    }
                    if (highLimit < minTableValue)
                    {
                        minTableValue = highLimit;
                    }

                    SeriesPoint tempPoint1;
                    // The first harmonic needs no break point before it.
                    if (j == 0)
                    {
                        tempPoint1 = new SeriesPoint(harmonicNums[j] -point1XValue, highLimit);
                        tempPoint1.Color = limitColor;
                        lineSeries.Points.Add(tempPoint1);

                    }
                    else
                    {
                        // A point with no value just left of each segment breaks the line between
                        // harmonics. Without it the segments would be joined by sloped lines.
                        tempPoint1 = new SeriesPoint(harmonicNums[j] - point1XValue  - 0.05);
                        lineSeries.Points.Add(tempPoint1);

                        tempPoint1 = new SeriesPoint(harmonicNums[j] - point1XValue, highLimit);
                        tempPoint1.Color = limitColor;
                        lineSeries.Points.Add(tempPoint1);
                    }

                    lineSeries.Points.Add(tempPoint1);

                    // Right end of the step. Example: harmonic 5 gives points at 4.55 and 5.45,
                    // with the break point at 4.5.
                    SeriesPoint tempPoint2 = new SeriesPoint(harmonicNums[j] + point1XValue, highLimit);
                    tempPoint2.Color = limitColor;
                    lineSeries.Points.Add(tempPoint2);
                }

                // Each rule's line is added once all its points are in place.
                chart1.Series.Add(lineSeries);

            }

            XYDiagram diagram = chart1.Diagram as XYDiagram;

            Legend legend = chart1.Legend;
            LegendStyle(legend);

            // The last harmonic after sorting is the highest, and only that value decides the axis
            // labels.
            int lastHarmonicNum = harmonicNums.Last();
            UpdateAxisAppearenceHarmonic(diagram, unitType, chartTitle, lastHarmonicNum);
        }

        /// <summary>
        /// Print handler for the farm contribution table. For a single-row table it sets the row
        /// height from the named label's height plus 26, so the label and row end level. The label
        /// is looked up by name in the root report's Detail band, so only the first label with that
        /// name is found.
        /// </summary>
        public void BeforePrintFarmContributionTable(object sender, PrintEventArgs e)
        {
            // The handler must be attached to an XRTable, because the cast throws otherwise.
            XRTable allowanceTable = (XRTable)sender;
            XRLabel label = (XRLabel)allowanceTable.RootReport.Bands[BandKind.Detail].Controls[FARM_CONTRIBUTION_LABEL_NAME];
            // Tables with several rows keep their own heights.
            if (allowanceTable.Rows.Count == 1)
            {
                foreach (XRTableRow sameHeightForRaw in allowanceTable.Rows)
                {
                    // Example: a label 40 high gives a row 66 high.
                    sameHeightForRaw.HeightF = label.HeightF + 26;
                }
            }
            return;
        }

        #endregion Partial Methods For Bands' Events


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The disposing flag is true for an explicit Dispose call, and components is disposed
            // only then.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base report's own disposal runs in both cases.
            base.Dispose(disposing);
        }
    }
}
