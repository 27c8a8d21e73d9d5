/*
 * Builds a harmonic compliance table on the report's Detail band, starting at the vertical cursor
 * DetailBandPostionY and moving that cursor down past everything it adds. Every parameter result
 * of every statistic rule summary becomes one entry, and the entries are sorted. For the two
 * four-wire topologies, each run of three consecutive sorted entries becomes one row, with a
 * measured value and a result for each of three phases. Any other topology gets a single table
 * with one row per entry. Styles come from CustomStyles, the width from _pageWidth, and the text
 * from baseReport translations keyed by preTranslationStr.
 */
using System;
using System.Collections.Generic;

using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using System.Drawing;

using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;

using FENROBEX.Translator;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.Common;

using FENROBEX.CommonTask;
using TelroLor;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.CommonReport
{
    public partial class StatisticParamReportBase : XtraReport 
    {
        #region Virtual Methods
        /// <summary>
        /// Draws an optional time-range label, a header and one data row per harmonic (or per
        /// harmonic triple), then leaves DetailBandPostionY 4 units below the finished table so the
        /// next block can start there. unitType is appended in brackets to the value headers only
        /// when it is non-empty. limitNumOfDigitsAfterPointDouble and the row style are passed
        /// through to CommonReportRes.GetStatisticResCell for the result cells.
        /// </summary>
        public virtual void AddHarmonicTable(long startTime, long endTime,
            PQZTimeSpan GMTOffset,
            List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList,
            string unitType,
            TopologyEnum complianceTopologyEnum,
            string limitNumOfDigitsAfterPointDouble,
            bool isPrintTimeLable,
            string preTranslationStr,
            BaseReportTask baseReport)
        {
            // Create table title.
            var DTUtcStart = new PQZDateTime(startTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            // Both bounds get the same offset added to their DateTime. They are used only by the
            // time label, but they are computed even when the label is not printed.
            var DTUtcEnd = new PQZDateTime(endTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            // When enabled, the label takes the first line at the current cursor, and the header
            // then starts below it.
            if (isPrintTimeLable)
            {
                XRControlStyle DateTitleStyle;
                CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DateTitleStyle, out DateTitleStyle);
                var timeLable = new XRLabel();
                Detail.Controls.Add(timeLable);
                timeLable.Styles.Style = DateTitleStyle;
                // The label is pinned to the left edge at the cursor and later stretched to the
                // full page width.
                timeLable.LocationF = new PointF(0, DetailBandPostionY);
                var DateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.CommonDateTimeWithoutOffsetMSecFormat, true);
                var startTimeStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
                var endTimeStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time");
                timeLable.Text = string.Format("{0}: {1}    {2}: {3}", startTimeStr, DTUtcStart.ToString(DateTimeFormat), endTimeStr, DTUtcEnd.ToString(DateTimeFormat));
                timeLable.WidthF = _pageWidth;
                // Advances the cursor by the label height plus a 4-unit gap, the same gap left
                // after the table at the end.
                DetailBandPostionY += timeLable.HeightF + 4;
            }

            // Flattens the nested input into one list. Every pair in a rule summary's
            // ParamToStatisticRes becomes one entry that carries that rule's TimePercentLimit. For
            // example, two rules with three parameters each give six entries.
            var harmonicSummaryList = new List<HarmonicMsrPrmAndStatisticSummary>();

            foreach (var statisticRuleSummary in StatisticRulesSummaryList)
            {
                foreach (var compliancePrmRes in statisticRuleSummary.ParamToStatisticRes)
                {
                    var harmonicSummary = new HarmonicMsrPrmAndStatisticSummary(statisticRuleSummary.TimePercentLimit,
                                                                                compliancePrmRes.Key, compliancePrmRes.Value);
                    harmonicSummaryList.Add(harmonicSummary);
                }
            }

            // List.Sort without a comparer uses the entry type's own comparison, so the row order
            // and the phase-column order both come from that comparison. The four-wire branch
            // reads entries in consecutive triples, so its rows are only meaningful when the sort
            // places the three phases of one harmonic next to each other.
            harmonicSummaryList.Sort();

            XRControlStyle TableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out TableHeaderStyle);
            // The data table is added to the band first and positioned later. In the four-wire
            // branch that happens once the header height is known, and in the other branch it
            // happens immediately.
            var Table = new XRTable();
            Detail.Controls.Add(Table);
            Table.TextAlignment = TextAlignment.MiddleCenter;
            Table.KeepTogether = false;
            Table.CanGrow = true;
            Table.Borders = DevExpress.XtraPrinting.BorderSide.Left | BorderSide.Right | BorderSide.Top | BorderSide.Bottom;

            XRControlStyle EvenRowsStyle;
            // Data rows alternate between these two styles by row index, starting with the even
            // style on row 0.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out EvenRowsStyle);
            XRControlStyle OddRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out OddRowsStyle);

            // One culture object is read once and used to format every percentage value in both
            // branches.
            var NumberFormats = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            // The BeginInit here is matched by the single EndInit after the branches, so all rows
            // in either branch are built inside this init block.
            Table.BeginInit();
            Table.WidthF = _pageWidth;

            // Only ThreePhase4Wire and ThreePhase4WireLineToLine get the split per-phase layout.
            // Every other topology falls through to the flat five-column table.
            if (complianceTopologyEnum == TopologyEnum.ThreePhase4Wire || complianceTopologyEnum == TopologyEnum.ThreePhase4WireLineToLine)
            {
                // The page is divided into nine equal columns: harmonic, time limit, regulation
                // max, three measured-max phases and three result phases. For example, a width of
                // 900 gives columns 100 wide.
                float tableItemWidth = _pageWidth / 9f;
                ///Add table header
                harmonicHeaderTable = new XRTable();
                Detail.Controls.Add(harmonicHeaderTable);
                // The two-row header table covers only the right six columns (x from 3 to 9 column
                // widths). The three left columns are separate labels that are later stretched to
                // the height of both header rows.
                harmonicHeaderTable.LocationF = new PointF(3 * tableItemWidth, DetailBandPostionY);
                harmonicHeaderTable.WidthF = 6 * tableItemWidth;
                harmonicHeaderTable.Styles.Style = TableHeaderStyle;
                harmonicHeaderTable.TextAlignment = TextAlignment.MiddleCenter;
                harmonicHeaderTable.KeepTogether = false;
                harmonicHeaderTable.CanGrow = true;
                harmonicHeaderTable.Borders = DevExpress.XtraPrinting.BorderSide.Left | BorderSide.Right | BorderSide.Top | BorderSide.Bottom;

                harmonicHeaderTable.BeginInit();

                var HarmonicHeader = new XRLabel();
                Detail.Controls.Add(HarmonicHeader);
                HarmonicHeader.Styles.Style = TableHeaderStyle;
                // The translated caption is padded with trailing spaces before it is shown in the
                // first column.
                HarmonicHeader.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonic", "Harmonic") + "        ";
                HarmonicHeader.LocationF = new PointF(0, DetailBandPostionY);
                HarmonicHeader.TextAlignment = TextAlignment.MiddleCenter;
                HarmonicHeader.WidthF = tableItemWidth;

                // The time-percent-limit label sits in column 2 and the regulation-max label in
                // column 3, both at the same top y as the header table.
                var TimePercentLimitHeader = new XRLabel();
                Detail.Controls.Add(TimePercentLimitHeader);
                TimePercentLimitHeader.LocationF = new PointF(tableItemWidth, DetailBandPostionY);
                TimePercentLimitHeader.WidthF = tableItemWidth;
                TimePercentLimitHeader.TextAlignment = TextAlignment.MiddleCenter;
                TimePercentLimitHeader.Styles.Style = TableHeaderStyle;
                string regMaxStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_TimePercentLimit", "Time Percent Limit");
                // The unit is appended here without a separating space, while the regulation-max
                // and measured-max captions use a space before the bracket.
                if (!string.IsNullOrEmpty(unitType))
                {
                    TimePercentLimitHeader.Text = regMaxStr + "[" + unitType + "]";
                }
                else
                {
                    TimePercentLimitHeader.Text = regMaxStr;
                }

                var regMaxHeader = new XRLabel();
                Detail.Controls.Add(regMaxHeader);
                regMaxHeader.LocationF = new PointF(tableItemWidth * 2, DetailBandPostionY);
                regMaxHeader.WidthF = tableItemWidth;
                regMaxHeader.TextAlignment = TextAlignment.MiddleCenter;
                regMaxHeader.Styles.Style = TableHeaderStyle;
                regMaxStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                if (!string.IsNullOrEmpty(unitType))
                {
                    regMaxHeader.Text = regMaxStr + " [" + unitType + "]";
                }
                else
                {
                    regMaxHeader.Text = regMaxStr;
                }

                // Row 1 holds the two group captions, and row 2 holds the six per-phase captions
                // beneath them.
                var TableRowHeader1 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(TableRowHeader1);
                var TableRowHeader2 = new XRTableRow();
                harmonicHeaderTable.Rows.Add(TableRowHeader2);

                // Each group caption spans three columns (300 wide in the 900 example), so it sits
                // over its three phase cells.
                XRTableCell TableCell = new XRTableCell();
                TableCell.WidthF = 3 * tableItemWidth;
                TableRowHeader1.Cells.Add(TableCell);

                string tmp = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                if (!string.IsNullOrEmpty(unitType))
                {
                    TableCell.Text = tmp + " [" + unitType + "]";
                }
                else
                {
                    TableCell.Text = tmp;
                }

                float calculateCellFontHeight = (float)base.PrintingSystem.Graph.MeasureString(TableCell.Text, TableCell.Font).Height + 6;

                // The result group caption spans the last three columns.
                TableCell = new XRTableCell();
                TableCell.WidthF = 3 * tableItemWidth;
                TableRowHeader1.Cells.Add(TableCell);
                TableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result [% within the limits]");
                // These captions stay null unless a matching entry is found, and they are reused
                // for the three result-phase cells so that both groups show the same phase order.
                string Phase1Str = null;
                string Phase2Str = null;
                string Phase3Str = null;

                TableCell = new XRTableCell();
                TableRowHeader2.Cells.Add(TableCell);
                // The phase captions are taken from the first three sorted entries; a caption whose
                // entry is missing stays empty. The order of these three
                // is the column order used for every data row below.
                if (harmonicSummaryList.Count > 0 && harmonicSummaryList[0].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    Phase1Str = EnumHelper.Description((harmonicSummaryList[0].MsrPrm as NetworkFeederMeasurementParameter).Phase);
                    TableCell.Text = Phase1Str;
                }
                else if (harmonicSummaryList.Count > 0 && harmonicSummaryList[0].MsrPrm is ChannelMeasurementParameter)
                {
                    Phase1Str = (harmonicSummaryList[0].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    TableCell.Text = Phase1Str;
                }
                TableCell.WidthF = tableItemWidth;

                TableCell = new XRTableCell();
                TableRowHeader2.Cells.Add(TableCell);
                if (harmonicSummaryList.Count > 1 && harmonicSummaryList[1].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    Phase2Str = EnumHelper.Description((harmonicSummaryList[1].MsrPrm as NetworkFeederMeasurementParameter).Phase);
                    TableCell.Text = Phase2Str;
                }
                else if (harmonicSummaryList.Count > 1 && harmonicSummaryList[1].MsrPrm is ChannelMeasurementParameter)
                {
                    Phase2Str = (harmonicSummaryList[1].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    TableCell.Text = Phase2Str;
                }
                TableCell.WidthF = tableItemWidth;

                TableCell = new XRTableCell();
                TableRowHeader2.Cells.Add(TableCell);
                if (harmonicSummaryList.Count > 2 && harmonicSummaryList[2].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    Phase3Str = EnumHelper.Description((harmonicSummaryList[2].MsrPrm as NetworkFeederMeasurementParameter).Phase);
                    TableCell.Text = Phase3Str;
                }
                else if (harmonicSummaryList.Count > 2 && harmonicSummaryList[2].MsrPrm is ChannelMeasurementParameter)
                {
                    Phase3Str = (harmonicSummaryList[2].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    TableCell.Text = Phase3Str;
                }
                TableCell.WidthF = tableItemWidth;

                // The result group repeats the three phase captions in the same order as the
                // measured-max group, which matches the three result cells added to each data row.
                TableCell = new XRTableCell();
                TableCell.Text = Phase1Str;
                TableCell.WidthF = tableItemWidth;
                TableRowHeader2.Cells.Add(TableCell);

                TableCell = new XRTableCell();
                TableCell.Text = Phase2Str;
                TableCell.WidthF = tableItemWidth;
                TableRowHeader2.Cells.Add(TableCell);

                TableCell = new XRTableCell();
                TableCell.Text = Phase3Str;
                TableCell.WidthF = tableItemWidth;
                TableRowHeader2.Cells.Add(TableCell);

                harmonicHeaderTable.EndInit();
                // Adds the second row's caption height plus 2. For example, captions 14 units high
                // give 14 + 6 + 14 + 2 = 36 for each of the three left labels.
                calculateCellFontHeight += base.PrintingSystem.Graph.MeasureString(TableCell.Text, TableCell.Font).Height + 2;

                // The three left header labels take the computed two-row height so they line up
                // beside the header table.
                HarmonicHeader.HeightF = calculateCellFontHeight;
                TimePercentLimitHeader.HeightF = calculateCellFontHeight;
                regMaxHeader.HeightF = calculateCellFontHeight;
                // The cursor moves by the header table's height, so the data table begins directly
                // below the header.
                DetailBandPostionY += harmonicHeaderTable.HeightF;
                Table.LocationF = new PointF(0, DetailBandPostionY);

                // Integer division gives one row per complete triple. For example, 12 entries give
                // 4 rows, and with 10 entries the tenth entry (index 9) gets no row.
                int harmonicSummaryListCount = harmonicSummaryList.Count / 3;
                int tailHarmonicSummaryIndex = 0;

                RuleLimitTypeEnum evenLimitTypeEnum = default(RuleLimitTypeEnum);
                // The out variable is overwritten by every presentation call and is not read
                // afterwards in this method.
                for (int i = 0; i < harmonicSummaryListCount; i++)
                {
                    var TableRow = new XRTableRow();
                    Table.Rows.Add(TableRow);

                    XRControlStyle CurrentStyle;
                    // Row 0 gets EvenRowsStyle, row 1 gets OddRowsStyle, and so on. The chosen
                    // style is both set as the row's EvenStyleName and passed to the result cells.
                    if (i % 2 == 0)
                    {
                        CurrentStyle = EvenRowsStyle;
                        TableRow.EvenStyleName = EvenRowsStyle.Name;
                    }
                    else
                    {
                        CurrentStyle = OddRowsStyle;
                        TableRow.EvenStyleName = OddRowsStyle.Name;
                    }

                    // Row i uses entries 3i, 3i+1 and 3i+2. For example, row 2 reads entries 6, 7
                    // and 8.
                    tailHarmonicSummaryIndex = 3 * i;

                    var TableCellHarmonicNum = new XRTableCell();
                    // The harmonic number and the time limit come from the first entry of the
                    // triple and stand for the whole row.
                    TableCellHarmonicNum.Text = harmonicSummaryList[tailHarmonicSummaryIndex].MsrPrm.HarmonicNum.ToString();
                    TableRow.Cells.Add(TableCellHarmonicNum);

                    var TableCellTimePercentLimit = new XRTableCell();
                    TableCellTimePercentLimit.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(harmonicSummaryList[tailHarmonicSummaryIndex].TimePercentLimit,
                            NumberFormats, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    TableRow.Cells.Add(TableCellTimePercentLimit);

                    var TableHighCellVal = new XRTableCell();
                    TableRow.Cells.Add(TableHighCellVal);
                    // Only the first entry's high limit is shown. A NaN limit is displayed as the
                    // translated "No Limit" text instead of a number.
                    float highLimit = harmonicSummaryList[tailHarmonicSummaryIndex].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out evenLimitTypeEnum);
                    if (float.IsNaN(highLimit))
                    {
                        TableHighCellVal.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                    }
                    else
                    {
                        TableHighCellVal.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(highLimit, NumberFormats, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }


                    TableCell = new XRTableCell();
                    TableRow.Cells.Add(TableCell);

                    // A NaN maximum means no value to show. The cell is left empty unless the
                    // entry's status is DataBaseFailure, in which case it shows the translated
                    // "Report Duration Is Too Long" text.
                    float maxValue = harmonicSummaryList[tailHarmonicSummaryIndex].CompliancePrmSummary.GetMaxValForPresentation(out evenLimitTypeEnum, MinMaxTypeEnum.Upper);

                    if (float.IsNaN(maxValue))
                    {
                        if (harmonicSummaryList[tailHarmonicSummaryIndex].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.DataBaseFailure)
                        {
                            TableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            TableCell.Text = string.Empty;
                        }
                    }
                    else
                    {
                        TableCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(maxValue, NumberFormats, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }


                    TableCell = new XRTableCell();
                    TableRow.Cells.Add(TableCell);
                    // The second phase column reads the next entry and uses the same NaN and
                    // DataBaseFailure handling as the first.
                    var maxValue2 = harmonicSummaryList[tailHarmonicSummaryIndex + 1].CompliancePrmSummary.GetMaxValForPresentation(out evenLimitTypeEnum, MinMaxTypeEnum.Upper);
                    if (float.IsNaN(maxValue2))
                    {
                        if (harmonicSummaryList[tailHarmonicSummaryIndex + 1].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.DataBaseFailure)
                        {
                            TableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            TableCell.Text = string.Empty;
                        }
                    }
                    else
                    {
                        TableCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(maxValue2, NumberFormats, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    TableCell = new XRTableCell();
                    TableRow.Cells.Add(TableCell);
                    // The third phase column reads the last entry of the triple, which completes
                    // the six value cells before the result cells.
                    var maxValue3 = harmonicSummaryList[tailHarmonicSummaryIndex + 2].CompliancePrmSummary.GetMaxValForPresentation(out evenLimitTypeEnum, MinMaxTypeEnum.Upper);
                    if (float.IsNaN(maxValue3))
                    {
                        if (harmonicSummaryList[tailHarmonicSummaryIndex + 2].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.DataBaseFailure)
                        {
                            TableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            TableCell.Text = string.Empty;
                        }
                    }
                    else
                    {
                        TableCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(maxValue3, NumberFormats, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    // Each of the three calls receives the row, one entry's Result and its
                    // valid-data percentages, and the row style. Calls are made in triple order,
                    // so the result columns follow the same phase order as the measured values.
                    CommonReportRes.GetStatisticResCell(baseReport, 
                        TableRow, harmonicSummaryList[tailHarmonicSummaryIndex].CompliancePrmSummary.Result, 
                        null, harmonicSummaryList[tailHarmonicSummaryIndex].CompliancePrmSummary.ValidDataPercent,
                        harmonicSummaryList[tailHarmonicSummaryIndex].CompliancePrmSummary.ValidDataPercentByTarget, 
                        limitNumOfDigitsAfterPointDouble,
                        CurrentStyle, preTranslationStr, true);

                    CommonReportRes.GetStatisticResCell(baseReport,
                        TableRow, harmonicSummaryList[tailHarmonicSummaryIndex + 1].CompliancePrmSummary.Result,
                        null, harmonicSummaryList[tailHarmonicSummaryIndex + 1].CompliancePrmSummary.ValidDataPercent,
                        harmonicSummaryList[tailHarmonicSummaryIndex + 1].CompliancePrmSummary.ValidDataPercentByTarget,
                        limitNumOfDigitsAfterPointDouble,
                        CurrentStyle, preTranslationStr, true);

                    CommonReportRes.GetStatisticResCell(baseReport,
                        TableRow, harmonicSummaryList[tailHarmonicSummaryIndex + 2].CompliancePrmSummary.Result,
                        null, harmonicSummaryList[tailHarmonicSummaryIndex + 2].CompliancePrmSummary.ValidDataPercent,
                        harmonicSummaryList[tailHarmonicSummaryIndex + 2].CompliancePrmSummary.ValidDataPercentByTarget,
                        limitNumOfDigitsAfterPointDouble,
                        CurrentStyle, preTranslationStr, true);
                }
            }
            else
            {
                // In the flat layout the header is the first row of the data table itself, so the
                // table starts right at the cursor and no separate header table is used.
                Table.LocationF = new PointF(0, DetailBandPostionY);

                var TableHeaderRow = new XRTableRow();
                Table.Rows.Add(TableHeaderRow);
                TableHeaderRow.Styles.Style = TableHeaderStyle;

                var TableHeaderCell1 = new XRTableCell();
                TableHeaderRow.Cells.Add(TableHeaderCell1);
                var HarmonicHeader = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonic", "Harmonic");
                TableHeaderCell1.Text = HarmonicHeader;


                var TableHeaderCell2 = new XRTableCell();
                TableHeaderRow.Cells.Add(TableHeaderCell2);
                // Unlike the four-wire caption, this time-percent-limit caption gets no unit
                // suffix.
                var TimePercentLimit = baseReport.TranslateOrSetDefault(preTranslationStr + "_TimePercentLimit", "Time Percent Limit");
                TableHeaderCell2.Text = TimePercentLimit;

                var TableHeaderCell3 = new XRTableCell();
                TableHeaderRow.Cells.Add(TableHeaderCell3);
                string regMaxStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                if (!string.IsNullOrEmpty(unitType))
                {
                    TableHeaderCell3.Text = regMaxStr + "[" + unitType + "]";
                }
                else
                {
                    TableHeaderCell3.Text = regMaxStr;
                }

                // The measured-max caption is the fourth of five columns, followed by the result
                // caption.
                var TableHeaderCell4 = new XRTableCell();
                TableHeaderRow.Cells.Add(TableHeaderCell4);
                string tmp = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                if (!string.IsNullOrEmpty(unitType))
                {
                    TableHeaderCell4.Text = tmp + "[" + unitType + "]";
                }
                else
                {
                    TableHeaderCell4.Text = tmp;
                }

                var TableHeaderCell5 = new XRTableCell();
                TableHeaderRow.Cells.Add(TableHeaderCell5);
                var Result = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result [% within the limits]");
                TableHeaderCell5.Text = Result;

                // Each sorted entry gets its own row, so an empty list produces a table with only
                // the header row.
                int compliancePrmResCount = harmonicSummaryList.Count;
                RuleLimitTypeEnum evenLimitTypeEnum = default(RuleLimitTypeEnum);
                for (int i = 0; i < compliancePrmResCount; i++)
                {
                    var TableRow = new XRTableRow();
                    Table.Rows.Add(TableRow);

                    XRControlStyle CurrentStyle;
                    // Alternation starts at data row 0 with the even style, counting from the
                    // first data row rather than from the header row.
                    if (i % 2 == 0)
                    {
                        CurrentStyle = EvenRowsStyle;
                        TableRow.EvenStyleName = EvenRowsStyle.Name;
                    }
                    else
                    {
                        CurrentStyle = OddRowsStyle;
                        TableRow.EvenStyleName = OddRowsStyle.Name;
                    }

                    var TableCellHarmonicNum = new XRTableCell();
                    TableCellHarmonicNum.Text = harmonicSummaryList[i].MsrPrm.HarmonicNum.ToString();
                    TableRow.Cells.Add(TableCellHarmonicNum);

                    var TableCellTimePercentLimit = new XRTableCell();
                    TableCellTimePercentLimit.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(harmonicSummaryList[i].TimePercentLimit,
                            NumberFormats, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    TableRow.Cells.Add(TableCellTimePercentLimit);

                    var TableHighCellVal = new XRTableCell();
                    TableRow.Cells.Add(TableHighCellVal);

                    // The limit uses the same NaN handling as the four-wire branch and shows "No
                    // Limit" when no value is present.
                    float highLimit = harmonicSummaryList[i].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out evenLimitTypeEnum);
                    if (float.IsNaN(highLimit))
                    {
                        TableHighCellVal.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                    }
                    else
                    {
                        TableHighCellVal.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(highLimit, NumberFormats, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }

                    // The cell is created here but added to the row only after its text is set,
                    // which still makes it the fourth cell.
                    var TableCell = new XRTableCell();

                    float maxValue = harmonicSummaryList[i].CompliancePrmSummary.GetMaxValForPresentation(out evenLimitTypeEnum, MinMaxTypeEnum.Upper);

                    // Same rule as the four-wire branch: empty text for a NaN value, unless the
                    // status is DataBaseFailure.
                    if (float.IsNaN(maxValue))
                    {
                        if (harmonicSummaryList[i].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.DataBaseFailure)
                        {
                            TableCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            TableCell.Text = string.Empty;
                        }
                    }
                    else
                    {
                        TableCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(maxValue, NumberFormats, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }
                    TableRow.Cells.Add(TableCell);

                    // One call per row supplies the fifth, result column from this entry's Result
                    // and valid-data percentages.
                    CommonReportRes.GetStatisticResCell(baseReport, TableRow, harmonicSummaryList[i].CompliancePrmSummary.Result, null,
                        harmonicSummaryList[i].CompliancePrmSummary.ValidDataPercent, harmonicSummaryList[i].CompliancePrmSummary.ValidDataPercentByTarget,
                        limitNumOfDigitsAfterPointDouble,
                        CurrentStyle, preTranslationStr, true);
                }
            }
            Table.EndInit();

            // Leaves the cursor 4 units below the finished table, ready for the next block on the
            // Detail band.
            DetailBandPostionY += Table.HeightF + 4;
        }
        #endregion
    }
}
