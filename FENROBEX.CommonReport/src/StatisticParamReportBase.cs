/*
 * Builds the body of a statistics report from DevExpress bands. It places titled header labels,
 * range-area trend charts, scatter charts, translated text labels and page breaks one below
 * another. Two vertical cursors are shared by all these methods: PositionY for the report header
 * and DetailBandPostionY for the detail band. Each Add method places its control at the current
 * cursor and then moves that cursor down, so the order of calls sets the order on the page. Every
 * control is sized to _pageWidth, which the constructor fixes from the page width minus both side
 * margins.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.AdditionalInfo;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;

namespace FENROBEX.CommonReport
{
    public partial class StatisticParamReportBase : XtraReport
    {
        /// <summary>
        /// Extra height added below the two header labels when ReportHeader's height is set.
        /// </summary>
        private const int DESCRIPTION_TO_TABLE_MARGIN = 10;
        /// <summary>
        /// Fixed height of a scatter chart; trend charts with fewer than seven groups take their
        /// height from GetChartHeight instead.
        /// </summary>
        protected const int CHART_HEIGHT = 460;
        protected const int HARMONIC_CHART_HEIGHT = 600;
        /// <summary>
        /// The scatter chart's Y range is cut into this many rows of cells, and only the first
        /// point falling in each cell is drawn.
        /// </summary>
        protected const int POINTS_MAX_NUM_AXIS_Y = 43;
        /// <summary>
        /// The number of cell columns across the scatter chart's X range, paired with
        /// POINTS_MAX_NUM_AXIS_Y.
        /// </summary>
        protected const int POINTS_MAX_NUM_AXIS_X = 74;
        /// <summary>
        /// Percentage of the Y range added to the side margin of a trend chart when its data does
        /// not reach the axis bounds.
        /// </summary>
        protected const int PERCENTAGE_OF_AXIS_RANGE = 6;

        /// <summary>
        /// Vertical cursor inside ReportHeader, advanced by AddComplianceParamHeader.
        /// </summary>
        public float PositionY { get; protected set; }
        /// <summary>
        /// Vertical cursor inside the Detail band; each chart, text label and page break is placed
        /// here and then pushes it down.
        /// </summary>
        public float DetailBandPostionY { get; protected set; }

        protected DevExpress.XtraReports.UI.DetailBand Detail;
        protected DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        protected DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        protected DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
        protected DevExpress.XtraReports.UI.PageHeaderBand PageHeader;
        protected DevExpress.XtraReports.UI.PageFooterBand PageFooter;
        protected DevExpress.XtraReports.UI.TopMarginBand topMarginBand1;
        protected DevExpress.XtraReports.UI.DetailBand detailBand1;
        protected DevExpress.XtraReports.UI.BottomMarginBand bottomMarginBand1;
        protected XRTable harmonicHeaderTable;

        /// <summary>
        /// Usable width between the side margins, computed once in the constructor; later margin
        /// changes do not update it.
        /// </summary>
        protected int _pageWidth;
        protected string _dateFormat;
        /// <summary>
        /// Measured text height of the two header labels, reset on every AddComplianceParamHeader
        /// call.
        /// </summary>
        protected float _totalLabelsHeight;

        private static string _fontFamily;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Picks the font family for axis titles once, when the type is first used; later changes
        /// to BaseReportTask.SelectedFontType are not seen.
        /// </summary>
        static StatisticParamReportBase()
        {
            if (BaseReportTask.SelectedFontType == null)
            {
                _fontFamily = "Tahoma";
            }
            else
            {
                _fontFamily = BaseReportTask.SelectedFontType;
            }
        }

        /// <summary>
        /// Styles are loaded before the margins are set. The margins must be set before _pageWidth
        /// is derived, because it subtracts both of them.
        /// </summary>
        public StatisticParamReportBase(IEnumerable<XRControlStyle> styleContainer, int sideMargin)
        {
            InitializeComponent(styleContainer);
            this.Margins.Left = sideMargin;
            this.Margins.Right = sideMargin;
            PositionY = 0;
            DetailBandPostionY = 0;
            _pageWidth = this.PageWidth - (this.Margins.Left + this.Margins.Right);
        }

        /// <summary>
        /// Adds a page break at the current detail cursor and moves the cursor down by one unit, so
        /// the next control lands after the break.
        /// </summary>
        public void AddPageBreakToReport()
        {
            XRPageBreak pageBreak = new XRPageBreak();
            pageBreak.LocationF = new PointF(0F, DetailBandPostionY);
            DetailBandPostionY += 1F;

            Detail.Controls.Add(pageBreak);
        }

        /// <summary>
        /// Registers every given style in the report's style sheet and then adds all bands, between
        /// BeginInit and EndInit.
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
            {
                this.StyleSheet.Add(style);
            }

            this.topMarginBand1.Name = "topMarginBand1";
            this.detailBand1.Name = "detailBand1";
            this.bottomMarginBand1.Name = "bottomMarginBand1";
            // 
            // Bands
            // 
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

        /// <summary>
        /// Writes the parameter name in the title style and the description under it, then makes
        /// ReportHeader tall enough for both labels plus DESCRIPTION_TO_TABLE_MARGIN.
        /// </summary>
        public void AddComplianceParamHeader(string paramName, string paramDesc)
        {
            this.ReportHeader.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);

            XRLabel labelParamName = new XRLabel();
            ReportHeader.Controls.Add(labelParamName);
            labelParamName.LocationF = new PointF(0, PositionY);
            labelParamName.Text = paramName;
            labelParamName.WidthF = _pageWidth;
            XRControlStyle boldStyle;
            // If the title style is not in the container, TryGetValue leaves boldStyle null and
            // the label keeps its default style.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TitleStyle, out boldStyle);
            labelParamName.Styles.Style = boldStyle;
            PositionY += labelParamName.HeightF;
            // Assignment, not addition, so a second header call starts the measured height afresh.
            _totalLabelsHeight = base.PrintingSystem.Graph.MeasureString(labelParamName.Text).Height;

            XRLabel labelParamDesc = new XRLabel();
            ReportHeader.Controls.Add(labelParamDesc);
            // One unit below the name label so the two labels do not touch.
            labelParamDesc.LocationF = new PointF(0, PositionY + 1);
            labelParamDesc.Text = paramDesc;
            labelParamDesc.WidthF = _pageWidth;
            ReportHeader.HeightF = labelParamName.HeightF + labelParamDesc.HeightF + DESCRIPTION_TO_TABLE_MARGIN;

            _totalLabelsHeight += base.PrintingSystem.Graph.MeasureString(labelParamDesc.Text).Height;

            // PositionY already holds the name label's height, and this adds the whole header
            // height on top of it.
            PositionY += ReportHeader.HeightF;
        }

        /// <summary>
        /// Draws one range-area series per measurement group from a table whose column 0 holds
        /// DateTime values and whose next columns come in low/high pairs. An optional last column
        /// marks flagged rows. Limit lines, a flagged-data series and axis ranges are added
        /// afterwards. Returns without adding anything when the table is null or empty.
        /// </summary>
        public void AddChart(DataTable table,
                             ChartSummaryInfo chartSummaryInfo,
                             ComplianceRegularPrmData compliancePrmData,
                             List<string> msrPrmGroupNameList,
                             List<Color> colorList,
                             string chartTitle,
                             string unitType,
                             float minDataValue,
                             float maxDataValue,
                             float maxValue,
                             bool isCapInd,
                             bool isChapterContainsSeveralCharts,
                             AdditionalReportInfo additionalReportInfo,
                             BaseReportTask baseReport,
                             string preTranslationStr,
                             bool hasFlaggedData = false)
        {
            float minValue = minDataValue;
            var panel = new XRChart();
            if (table == null || table.Rows.Count == 0)
            {
                return;
            }
            // An explicit cast: a null summary stays null, but a summary of another type throws
            // here.
            StatisticChartSummaryInfo summaryInfo = (StatisticChartSummaryInfo)chartSummaryInfo;
            string dateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.CustomWithMonthDayYear, true);

            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            ushort valuePrecision = BaseReportTask.GetValuePrecision(unitType);

            int msrPrmGroupNum = 0;
            // With flagged data the table has 2n+2 columns, so (2n+2-1)/2 = n groups. Without it
            // the table has 2n+1 columns and /2 gives n. For example, three groups with flags make
            // 8 columns: (8-1)/2 = 3.
            if (hasFlaggedData)
            {
                msrPrmGroupNum = (table.Columns.Count - 1) / 2;
            }
            else
            {
                msrPrmGroupNum = table.Columns.Count / 2;
            }

            Detail.Controls.Add(panel);
            // Charts grow with the number of groups so the legend and bands stay readable: fewer
            // than 7 groups use GetChartHeight, 7 to 11 use 800 and 12 or more use 1400.
            if (msrPrmGroupNum < 7)
            {
                panel.HeightF = GetChartHeight();
            }
            else if (msrPrmGroupNum < 12)
            {
                panel.HeightF = 800;
            }
            else
            {
                panel.HeightF = 1400;
            }
            panel.LocationF = new PointF(0, DetailBandPostionY);
            // The extra 4 units keep a gap before the next detail control.
            DetailBandPostionY += panel.HeightF + 4;
            // The scaling power comes from maxValue as passed in, before AddChartLimits or the
            // limit lists can widen it.
            int valuePower = NumericFormatUtils.GetValuePower((double)maxValue);
            double multiplyBy = BaseReportTask.GetMultiplyFactor(unitType, valuePower);
            string prefix;
            // With a factor of 1 the axis label shows the bare unit; otherwise a prefix key for
            // the power is put in front of it.
            if(multiplyBy == 1)
            {
                prefix = unitType;
            }
            else
            {
                prefix = NumericFormatUtils.GetPrefixKey(valuePower) + unitType;
            }

            panel.WidthF = _pageWidth;
            panel.DataSource = table;
            // Group i reads columns 2i+1 and 2i+2 as its low and high values. For i = 0 these are
            // columns 1 and 2; for i = 1, columns 3 and 4. msrPrmGroupNameList and colorList must
            // hold at least msrPrmGroupNum entries.
            for (int i = 0; i < msrPrmGroupNum; i++)
            {
                var series = new Series(msrPrmGroupNameList[i], ViewType.RangeArea);
                series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
                panel.Series.Add(series);
                var lineSeriesView = (AreaSeriesView)series.View;
                if (colorList != null)
                {
                    lineSeriesView.Color = colorList[i];
                }
                series.DataSource = table;
                series.ArgumentScaleType = ScaleType.DateTime;
                series.ArgumentDataMember = table.Columns[0].ColumnName;
                series.ValueScaleType = ScaleType.Numerical;
                series.ValueDataMembers.AddRange(new string[] { table.Columns[(i * 2) + 1].ColumnName, table.Columns[(i * 2) + 2].ColumnName});
            }
            XYDiagram diagram = panel.Diagram as XYDiagram;

            // Filled by AddChartLimits through its out parameter and left null when there is no
            // compliance data, so the loop further down is skipped.
            List<ConstantLine> untilLines = null;
            if (compliancePrmData != null)
            {
                AddChartLimits(compliancePrmData, minDataValue, maxDataValue, culture, valuePrecision,
                               multiplyBy, isCapInd, prefix, baseReport, preTranslationStr, out untilLines, ref maxValue, ref minValue);
                RuleMinMaxLimits limits = compliancePrmData.RuleLimits;
                // Widens the range so every limit stays on the chart. A high limit below the
                // current minimum lowers the minimum, and a low limit above the current maximum
                // raises the maximum. LowLimitList is read with HighLimitList's count, so both
                // lists must be the same length.
                for (int i = 0; i < limits.HighLimitList.Count; i++)
                {
                    if (limits.HighLimitList[i] < minValue)
                    {
                        minValue = limits.HighLimitList[i];
                    }
                    if (limits.LowLimitList[i] > maxValue)
                    {
                        maxValue = limits.LowLimitList[i];
                    }
                }
            }
            // The four bounds are scaled by multiplyBy only after AddChartLimits and the limit
            // comparison, which both work on the unscaled values.
            maxValue = (float)(maxValue * multiplyBy);
            minValue = (float)(minValue * multiplyBy);
            maxDataValue = (float)(maxDataValue * multiplyBy);
            minDataValue = (float)(minDataValue * multiplyBy);

            // Flagged rows are drawn as red inverted triangles on a point series that reads the
            // table's last column.
            if (hasFlaggedData)
            { 
                var series = new Series(baseReport.TranslateOrSetDefault("Common_COMPLIANCE_FlaggedData", "Flagged data"), ViewType.Point);
                series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
                panel.Series.Add(series);
                var lineSeriesView = (PointSeriesView)series.View;
                lineSeriesView.PointMarkerOptions.Kind = MarkerKind.InvertedTriangle;
                lineSeriesView.PointMarkerOptions.Size = 10;
                lineSeriesView.Color = Color.Red;
                series.DataSource = table;
                series.ArgumentScaleType = ScaleType.DateTime;
                series.ArgumentDataMember = table.Columns[0].ColumnName;
                series.ValueScaleType = ScaleType.Numerical;

                // Uses maxValue after scaling, so the markers sit 0.75% above the top of the
                // range. For example, with maxValue 200 each flagged row is set to 201.5.
                double val = maxValue * 1.0075;
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // Only cells holding a real, non-NaN double are moved; other cells are left as
                    // they are and produce no marker. The table passed in is changed in place.
                    if (table.Rows[i][table.Columns.Count - 1] is double && !double.IsNaN((double)table.Rows[i][table.Columns.Count - 1]))
                    {
                        table.Rows[i][table.Columns.Count - 1] = val;
                    }
                }
                series.ValueDataMembers.AddRange(new string[] { table.Columns[(msrPrmGroupNum * 2) + 1].ColumnName });
            }

            if (untilLines != null)
            {
                for (int i = 0; i < untilLines.Count; i++)
                {
                    diagram.AxisY.ConstantLines.Add(untilLines[i]);
                }
            }

            Legend legend = panel.Legend;
            LegendStyle(legend);
            // The X range runs from the first row's time to the last row's, so rows are expected
            // in ascending time order; column 0 must hold DateTime values or the casts throw.
            DateTime startTime = (DateTime)table.Rows[0].ItemArray[0];
            DateTime endTime = (DateTime)table.Rows[table.Rows.Count - 1].ItemArray[0];
            TimeSpan diff = endTime - startTime;
            diagram.AxisX.DateTimeScaleOptions.MeasureUnit = DateTimeMeasureUnit.Second;
            // A span over one day puts grid lines on days and labels them with the localized date
            // format; shorter spans use hourly grid lines labelled with the hour only.
            if (diff.TotalDays > 1)
            {
                diagram.AxisX.DateTimeScaleOptions.GridAlignment = DateTimeGridAlignment.Day;
                diagram.AxisX.Label.TextPattern = "{A:" + dateTimeFormat + "}";
            }
            else
            {
                diagram.AxisX.DateTimeScaleOptions.GridAlignment = DateTimeGridAlignment.Hour;
                diagram.AxisX.Label.TextPattern = "{A:HH}";
            }
            // The minor tick count comes from the report settings and is truncated to int.
            diagram.AxisX.MinorCount = (int)additionalReportInfo.NumOfMinorTicksInTrend;
            diagram.AxisX.DateTimeScaleOptions.GridSpacing = 1;

            diagram.AxisX.Title.Text = chartTitle;
            diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;

            UpdateAxisY(diagram, isCapInd, prefix, minValue, maxValue);
            // Set after UpdateAxisY, so this pattern with the unit prefix replaces any label
            // pattern set inside that call.
            diagram.AxisY.Label.TextPattern = "{V}" + prefix;
            // Without a usable fixed range from the summary (none given, or equal low and high),
            // the range is taken from the computed bounds and a margin is added.
            if (summaryInfo == null || summaryInfo.AxisYLowLimit == summaryInfo.AxisYHighLimit)
            {
                if (hasFlaggedData)
                {
                    // Adds 0.8% so the flagged markers at +0.75% fit inside the range.
                    maxValue = (float) (maxValue*1.008);//add 0.8% to have empty line for having enough place to draw flaggedData
                }
                diagram.AxisY.VisualRange.SetMinMaxValues(minValue, maxValue);
                diagram.AxisY.WholeRange.SetMinMaxValues(minValue, maxValue);
                var rightSideMargin = maxValue - maxDataValue;
                var leftSideMargin = minDataValue - minValue;
                // The larger of the gap above the data maximum and the gap below the data minimum.
                var sideMargin = leftSideMargin < rightSideMargin ? rightSideMargin : leftSideMargin;
                // When the data touches the bounds, the margin is 4% of the range, at least 2. For
                // example, a range of 0 to 100 gives 4, and 0 to 20 gives 0.8, raised to 2.
                if (0 == sideMargin)
                {
                    var marg = ((float)maxValue - (float)minValue)*4/100; //4%
                    if(marg >2)
                        diagram.AxisY.VisualRange.SideMarginsValue = marg;// specify the margins using absolute values  
                    else
                        diagram.AxisY.VisualRange.SideMarginsValue = 2;//this is for not to go above limit from low and height of chart
                }else
                {
                    // Otherwise the gap is widened by 6% of the range, or by 4 when that is 2 or
                    // less. For example, with bounds 0 to 100 and data 10 to 90 the gap is 10,
                    // giving 10 + 6 = 16.
                    var marg = ((float)maxValue - (float)minValue)*PERCENTAGE_OF_AXIS_RANGE/100;
                    if (marg > 2)
                        diagram.AxisY.VisualRange.SideMarginsValue = sideMargin + marg;// specify the margins using absolute values         
                    else
                        diagram.AxisY.VisualRange.SideMarginsValue = sideMargin + 4;//this is for not to go above limit from low and height of chart
                }
                
            }else
            {
                // A fixed range from the summary is used exactly, with no side margin.
                diagram.AxisY.VisualRange.SetMinMaxValues(summaryInfo.AxisYLowLimit, summaryInfo.AxisYHighLimit);
                diagram.AxisY.WholeRange.SetMinMaxValues(summaryInfo.AxisYLowLimit, summaryInfo.AxisYHighLimit);
                diagram.AxisY.VisualRange.SideMarginsValue = 0;
            }
            diagram.AxisX.VisualRange.SetMinMaxValues(startTime, endTime);
            diagram.AxisX.WholeRange.SetMinMaxValues(startTime, endTime);
        }

        /// <summary>
        /// Looks up the text under preTranslationStr + "_" + code, falling back to the code itself.
        /// It adds the text as a multiline label kept on one page, 3 units below the cursor.
        /// </summary>
        public void AddTextField(TxtFieldSummaryInfo txtFieldSummaryInfo,
                                 BaseReportTask baseReport, string preTranslationStr)
        {
            string translatedText = baseReport.TranslateOrSetDefault(preTranslationStr + "_" +
                                                       txtFieldSummaryInfo.TxtFieldCode, txtFieldSummaryInfo.TxtFieldCode);
            XRLabel panel = new XRLabel();
            panel.LocationF = new PointF(0, DetailBandPostionY + 3);
            panel.Text = translatedText;
            panel.WidthF = _pageWidth;
            panel.Multiline = true;
            panel.KeepTogether = true;
            // The height is read as the label currently reports it, before the text is laid out at
            // print time.
            DetailBandPostionY += panel.HeightF + 3;
            Detail.Controls.Add(panel);
        }

        /// <summary>
        /// Plots X/Y pairs as a thinned scatter chart with the compliance limit lines. Both ranges
        /// are cut into a grid of cells, and only the first point falling in each cell is drawn, so
        /// dense data keeps its shape with far fewer markers. Returns early when there is no X
        /// data; dataAxisY must be at least as long as dataAxisX.
        /// </summary>
        public void AddScatterPrmChart(ComplianceScatterPrmData compliancePrmData,
                                    List<float> dataAxisX,
                                    List<float> dataAxisY,
                                    string unitTypeX,
                                    string unitTypeY,
                                    string chartTitle,
                                    float minDataValueX,
                                    float maxDataValueX,
                                    float minDataValueY,
                                    float maxDataValueY,
                                    BaseReportTask baseReport,
                                    string preTranslationStr)
        {
            float maxValue = maxDataValueY;
            float minValue = minDataValueY;

            if (dataAxisX == null || dataAxisX.Count == 0)
            {
                return;
            }

            RuleMinMaxLimits limits = compliancePrmData.RuleLimits;
            // Raises the Y maximum to the highest non-NaN high limit so every limit line fits on
            // the axis.
            for (int i = 0, cnt = limits.HighLimitList.Count; i < cnt; ++i)
            {
                if (!float.IsNaN(limits.HighLimitList[i]) && maxValue < limits.HighLimitList[i])
                {
                    maxValue = limits.HighLimitList[i];
                }
            }

            var axisYTitle = MsrPrmTranslator.GetMsrPrmNameForGraphAxis(compliancePrmData.MsrPrmY);
            var axisXTitle = MsrPrmTranslator.GetMsrPrmNameForGraphAxis(compliancePrmData.MsrPrmX);
            var seriesTitle = MsrPrmTranslator.GetMsrPrmNameForScatterGraphLegend(compliancePrmData.MsrPrmX) + ", " +
                        MsrPrmTranslator.GetMsrPrmNameForScatterGraphLegend(compliancePrmData.MsrPrmY);

            double multByY;
            string prefixY;
            // The Y factor and prefix come from the maximum after limits are applied; the X ones
            // come from the data maximum alone.
            GetMultByAndUnitPrefix(unitTypeY, maxValue, out multByY, out prefixY);

            double multByX;
            string prefixX;
            GetMultByAndUnitPrefix(unitTypeX, maxDataValueX, out multByX, out prefixX);

            var panel = new XRChart();
            Detail.Controls.Add(panel);
            panel.Titles.Add(ChartTitleStyle(chartTitle));
            panel.HeightF = CHART_HEIGHT;
            panel.LocationF = new PointF(0, DetailBandPostionY);
            DetailBandPostionY += panel.HeightF + 4;
            panel.WidthF = _pageWidth;

            Legend legend = panel.Legend;
            LegendStyle(legend);

            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            ushort valuePrecision = BaseReportTask.GetValuePrecision(unitTypeY);
            List<ConstantLine> constantLines;
            // AddChartLimits may widen maxValue and minValue through ref, and the grid below is
            // built on those widened bounds in unscaled units.
            AddChartLimits(compliancePrmData, minDataValueY, maxDataValueY, culture, valuePrecision, multByY, false, prefixY, baseReport, preTranslationStr, out constantLines, ref maxValue, ref minValue);

            float chartWidthByY = Math.Abs(maxValue - minValue);
            float chartWidthByX = Math.Abs(maxDataValueX - minDataValueX);

            float axisPercentage = 0;

            maxValue += chartWidthByY * axisPercentage;
            float maxValueX = maxDataValueX + chartWidthByX * axisPercentage;
            minValue -= chartWidthByY * axisPercentage;
            float minValueX = minDataValueX - chartWidthByX * axisPercentage;

            // Cell sizes in unscaled units. For example, a Y range of 0 to 43 gives rows 1 high,
            // and an X range of 0 to 74 gives columns 1 wide.
            float rowWidth = (maxValue - minValue) / POINTS_MAX_NUM_AXIS_Y;
            float colomnWidth = (maxValueX - minValueX) / POINTS_MAX_NUM_AXIS_X;

            List<List<TrianglePos>> chartPanel = new List<List<TrianglePos>>();
            TrianglePos tri = null;
            float smallY = minValue;
            float smallX = minValueX;
            // Each pass builds one row of cells. The inner loop stops before maxValueX, and one
            // last cell closes the row at exactly maxValueX. With columns 1 wide from 0 to 74,
            // that makes 73 cells plus the closing one, 74 in all.
            for (float curPosY = minValue + rowWidth; curPosY < maxValue; curPosY += rowWidth)
            {
                smallX = minValueX;
                List<TrianglePos> lst = new List<TrianglePos>();
                chartPanel.Add(lst);
                for (float curPosX = minValueX + colomnWidth; curPosX < maxValueX; curPosX += colomnWidth)
                {
                    tri = new TrianglePos(smallX, curPosX, smallY, curPosY);
                    lst.Add(tri);
                    smallX = curPosX;
                }
                {
                    // The closing cell of the row, from the last inner boundary to maxValueX.
                    tri = new TrianglePos(smallX, maxValueX, smallY, curPosY);
                    lst.Add(tri);
                }
                smallY = curPosY;
            }
            //最后一列会有些区域不包含在field的计算中，所以单加一列
            smallX = minValueX;
            {
                List<TrianglePos> lst = new List<TrianglePos>();
                chartPanel.Add(lst);
                // Same column steps as the rows above, but spanning from the last row boundary up
                // to maxValue, so the top strip of the range is covered.
                float endPosX = smallX + colomnWidth;
                while (endPosX < maxValueX)
                {
                    tri = new TrianglePos(smallX, endPosX, smallY, maxValue);
                    lst.Add(tri);
                    smallX = endPosX;
                    endPosX = smallX + colomnWidth;
                }
                tri = new TrianglePos(smallX, maxValueX, smallY, maxValue);
                lst.Add(tri);
            }

            //计算每个点应该被分配到哪个区块
            var series = new Series(seriesTitle, ViewType.Point);
            series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            panel.Series.Add(series);
            var diagram = panel.Diagram as XYDiagram;

            // The number of cells per row is taken from row 0 and used for every row.
            int maxRowNum = chartPanel.Count;
            int maxPosNum = chartPanel[0].Count;
            for (int i = 0; i < dataAxisX.Count; i++)
            {
                // Finds the first row whose Y span, read from its first cell, contains the point.
                // Bounds are inclusive, so a point on a boundary goes to the lower row.
                int k = 0;
                for (; k < maxRowNum; k++)
                {
                    tri = chartPanel[k][0];
                    if (tri.SmallY <= dataAxisY[i] && dataAxisY[i] <= tri.BigY)
                    {
                        break;
                    }
                }
                // Within that row, the first cell whose X span contains the point takes it. A
                // point is plotted, scaled into display units, only if the cell is still empty.
                // The unscaled pair is stored in the cell so later points in it are skipped.
                for (int j = 0; j < maxPosNum; j++)
                {
                    tri = chartPanel[k][j];
                    if (tri.SmallX <= dataAxisX[i] && dataAxisX[i] <= tri.BigX)
                    {
                        if (tri.XYPoint == null)
                        {
                            series.Points.Add(new SeriesPoint(dataAxisX[i] * multByX, new double[] { dataAxisY[i] * multByY }));
                            tri.XYPoint = new Tuple<float, float>((float)dataAxisX[i], (float)dataAxisY[i]);
                        }
                        break;
                    }
                }
            }

            // The limit lines returned by AddChartLimits go onto the Y axis.
            for (int i = 0; i < constantLines.Count; i++)
            {
                diagram.AxisY.ConstantLines.Add(constantLines[i]);
            }

            // set Axis titles
            diagram.AxisY.Title.Text = axisYTitle;
            diagram.AxisY.Title.Font = new System.Drawing.Font(_fontFamily, 10f, FontStyle.Regular);
            diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            diagram.AxisX.Title.Text = axisXTitle;
            diagram.AxisX.Title.Font = new System.Drawing.Font(_fontFamily, 10f, FontStyle.Regular);

            diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;

            // Labels show the value followed by the unit prefix for each axis.
            diagram.AxisX.Label.TextPattern = "{A}" + prefixX;
            diagram.AxisY.Label.TextPattern = "{V}" + prefixY;
            // Axis ranges are set in display units by applying the same factors used for the
            // plotted points.
            diagram.AxisY.VisualRange.SetMinMaxValues(minValue * multByY, maxValue * multByY);
            diagram.AxisY.WholeRange.SetMinMaxValues(minValue * multByY, maxValue * multByY);
            diagram.AxisX.VisualRange.SetMinMaxValues(minValueX * multByX, maxValueX * multByX);
            diagram.AxisX.WholeRange.SetMinMaxValues(minValueX * multByX, maxValueX * multByX);
        }
    }
}
