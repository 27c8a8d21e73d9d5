/*
 * Builds a harmonic compliance section in the report's Detail band: a start/end time label, then a
 * table of harmonic limits, measured maxima and results. The per-parameter summaries from every
 * statistic rule are flattened into one list and sorted. For Wye and single-phase-with-neutral
 * topologies, a two-level header is drawn and each data row covers three consecutive sorted
 * entries, one per phase or channel. Other topologies get a flat table with one row per entry.
 * Every control is placed at the shared DetailBandPostionY, which the method advances after each
 * block so later sections land below it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace FENROBEX.CommonReport
{
    public partial class StatisticParamReportBase : XtraReport
    {
        #region Methods

        /// <summary>
        /// Adds the time label and harmonic table at the current band position and leaves
        /// DetailBandPostionY just below the table plus a 4-unit gap. The header phase labels read
        /// allList[0] to allList[2], so the three-phase branch needs at least three summaries.
        /// </summary>
        public virtual void AddHarmonicTable2(long startTime, long endTime, PQZTimeSpan GMTOffset, List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList,string unitType, TopologyEnum complianceTopologyEnum,string limitNumOfDigitsAfterPointDouble, string preTranslationStr, BaseReportTask baseReport)
        {
            // Both timestamps are converted through PQZDateTime and shifted by the GMT offset, so
            // the label shows offset-adjusted times rather than the raw stored values.
            DateTime startDateTime = new PQZDateTime(startTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            DateTime endtDateTime = new PQZDateTime(endTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;

            //// Print start and end dates.
            XRControlStyle DateTitleStyle;
            // TryGetValue leaves the style null when the key is not registered, and the label then
            // gets no container style.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.DateTitleStyle, out DateTitleStyle);

            XRLabel SrtTimeLable = new XRLabel();
            Detail.Controls.Add(SrtTimeLable);
            SrtTimeLable.Styles.Style = DateTitleStyle;
            SrtTimeLable.LocationF = new PointF(0f, DetailBandPostionY);

            string dateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Full_Medium_Date_Medium_Time_No_Time_Zone, true);
            string beginTimeText = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
            string endTimeText = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time");
            // With default translations the text reads like "Start time: <date>    End time:
            // <date>", both dates using the full medium date and time format without a time zone.
            SrtTimeLable.Text = string.Format("{0}: {1}    {2}: {3}", beginTimeText, startDateTime.ToString(dateTimeFormat), endTimeText, endtDateTime.ToString(dateTimeFormat));
            SrtTimeLable.WidthF = this._pageWidth;
            // Moves the band position below the label, with a 4-unit gap before the table header.
            DetailBandPostionY += SrtTimeLable.HeightF + 4;

            // Flattens every rule's parameter-to-statistic map into one list, keeping each rule's
            // time percent limit with each entry.
            List<HarmonicMsrPrmAndStatisticSummary> allList = new List<HarmonicMsrPrmAndStatisticSummary>();
            foreach (var statisticRuleSummary in StatisticRulesSummaryList)
            {
                foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> item in statisticRuleSummary.ParamToStatisticRes)
                {
                    HarmonicMsrPrmAndStatisticSummary summary = new HarmonicMsrPrmAndStatisticSummary(statisticRuleSummary.TimePercentLimit, item.Key, item.Value);
                    allList.Add(summary);
                }
            }
            // The three-phase branch reads three consecutive entries per harmonic row and takes
            // the harmonic number and limit from the first of them, so it relies on this sort
            // keeping a harmonic's phases adjacent and in header order.
            allList.Sort();

            XRControlStyle tableHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeaderStyle);
            // This main table holds the data rows in both branches, and only the header layout
            // differs between them.
            XRTable table = new XRTable();
            Detail.Controls.Add(table);
            table.TextAlignment = TextAlignment.MiddleCenter;
            // Allowing the table to split across pages and grow keeps long harmonic lists from
            // being forced onto a single page.
            table.KeepTogether = false;
            table.CanGrow = true;
            table.Borders = BorderSide.Left | BorderSide.Right | BorderSide.Top | BorderSide.Bottom;

            //style for even rows
            XRControlStyle rowEvenRowStyle;
            // Both row styles must be registered in the container, because each data row reads the
            // style's Name.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out rowEvenRowStyle);
            XRControlStyle rowOddRowStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out rowOddRowStyle);

            // Row and cell additions below are wrapped in BeginInit/EndInit, and the table's
            // HeightF is read only after EndInit.
            table.BeginInit();

            table.WidthF = this._pageWidth;

            int i;
            // Receives the limit type from each presentation call, and its value is overwritten on
            // every call.
            RuleLimitTypeEnum limitType = default(RuleLimitTypeEnum);
            string text;
            // The Wye and single-phase-with-neutral topologies use the grouped three-column
            // layout, and every other topology falls to the flat layout.
            if (complianceTopologyEnum == TopologyEnum.ThreePhaseWYE || complianceTopologyEnum == TopologyEnum.SINGLE_PHASE_AND_NEUTRAL_BASED)
            {
                #region three_phase || single
                // Splits the page into eight equal columns. For example, a page width of 800 gives
                // 100 per column: Harmonic at 0, Regulation max at 100, and the sub-table spanning
                // 200 to 800.
                float tableWidth = this._pageWidth / 8f;
                // table header
                XRTable subTable = new XRTable();
                Detail.Controls.Add(subTable);
                // The sub-table holds the six phase-specific header columns to the right of the
                // two side labels, which are placed separately as standalone labels.
                subTable.LocationF = new PointF(2 * tableWidth, DetailBandPostionY);
                subTable.WidthF = 6 * tableWidth;
                subTable.Styles.Style = tableHeaderStyle;
                subTable.TextAlignment = TextAlignment.MiddleCenter;
                subTable.KeepTogether = false;
                subTable.CanGrow = true;
                subTable.Borders = BorderSide.Left | BorderSide.Right | BorderSide.Top | BorderSide.Bottom;

                subTable.BeginInit();

                // Harmonic and Regulation max apply to all three phases, so they are standalone
                // labels beside the sub-table instead of cells in it.
                XRLabel HarmLabel = new XRLabel();
                Detail.Controls.Add(HarmLabel);
                HarmLabel.Styles.Style = tableHeaderStyle;
                text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonic", "Harmonic");
                HarmLabel.Text = text;
                HarmLabel.LocationF = new PointF(0f, DetailBandPostionY);
                HarmLabel.TextAlignment = TextAlignment.MiddleCenter;
                HarmLabel.WidthF = tableWidth;

                XRLabel RegMaxLabel = new XRLabel();
                Detail.Controls.Add(RegMaxLabel);
                RegMaxLabel.LocationF = new PointF(tableWidth, DetailBandPostionY);
                RegMaxLabel.WidthF = tableWidth;
                RegMaxLabel.TextAlignment = TextAlignment.MiddleCenter;
                RegMaxLabel.Styles.Style = tableHeaderStyle;
                text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                // A non-empty unit is appended in brackets, so a unit of "%" gives "Regulation
                // max[%]". A null or empty unit leaves the plain text.
                if (!string.IsNullOrEmpty(unitType))
                {
                    RegMaxLabel.Text = text + "[" + unitType + "]";
                }
                else
                {
                    RegMaxLabel.Text = text;
                }

                // The sub-table's first row holds the two group titles, and the second row holds
                // the phase or channel labels under each group.
                XRTableRow subHeaderRow = new XRTableRow();
                subTable.Rows.Add(subHeaderRow);
                XRTableRow subProbRow = new XRTableRow();
                subTable.Rows.Add(subProbRow);
                XRTableCell MsrMaxCell = new XRTableCell();
                subHeaderRow.Cells.Add(MsrMaxCell);
                // Each group title spans three columns, one per phase. With a column width of 100
                // that is 300 units.
                MsrMaxCell.WidthF = 3 * tableWidth;

                text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                if (!string.IsNullOrEmpty(unitType))
                {
                    MsrMaxCell.Text = text + "[" + unitType + "]";
                }
                else
                {
                    MsrMaxCell.Text = text;
                }

                XRTableCell ResultCell = new XRTableCell();
                subHeaderRow.Cells.Add(ResultCell);
                ResultCell.WidthF = 3 * tableWidth;
                ResultCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result [% within the limits]");

                // Phase labels are kept so they can be repeated under the Result group.
                string phase1Str = null, phase2Str = null, phase3Str = null;
                XRTableCell prbSumCell = new XRTableCell();
                subProbRow.Cells.Add(prbSumCell);
                // A feeder parameter is labelled by its phase description and a channel parameter
                // by its channel number. Any other parameter type leaves the label null and the
                // cell empty.
                if (allList[0].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase1Str = (allList[0].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    prbSumCell.Text = phase1Str;
                }
                else if (allList[0].MsrPrm is ChannelMeasurementParameter)
                {
                    phase1Str = (allList[0].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    prbSumCell.Text = phase1Str;
                }
                prbSumCell.WidthF = tableWidth;
                prbSumCell = new XRTableCell();
                subProbRow.Cells.Add(prbSumCell);
                if (allList[1].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase2Str = (allList[1].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    prbSumCell.Text = phase2Str;
                }
                else if (allList[1].MsrPrm is ChannelMeasurementParameter)
                {
                    phase2Str = (allList[1].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    prbSumCell.Text = phase2Str;
                }
                prbSumCell.WidthF = tableWidth;
                prbSumCell = new XRTableCell();
                subProbRow.Cells.Add(prbSumCell);
                if (allList[2].MsrPrm is NetworkFeederMeasurementParameter)
                {
                    phase3Str = (allList[2].MsrPrm as NetworkFeederMeasurementParameter).Phase.Description();
                    prbSumCell.Text = phase3Str;
                }
                else if (allList[2].MsrPrm is ChannelMeasurementParameter)
                {
                    phase3Str = (allList[2].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString();
                    prbSumCell.Text = phase3Str;
                }
                prbSumCell.WidthF = tableWidth;

                // Repeats the three phase labels under the Result group, giving six phase cells
                // that line up with the three measured and three result columns.
                prbSumCell = new XRTableCell();
                prbSumCell.Text = phase1Str;
                prbSumCell.WidthF = tableWidth;
                subProbRow.Cells.Add(prbSumCell);
                prbSumCell = new XRTableCell();
                prbSumCell.Text = phase2Str;
                prbSumCell.WidthF = tableWidth;
                subProbRow.Cells.Add(prbSumCell);
                prbSumCell = new XRTableCell();
                prbSumCell.Text = phase3Str;
                prbSumCell.WidthF = tableWidth;
                subProbRow.Cells.Add(prbSumCell);

                // Ends the sub-table's init block, after which its HeightF is read to position the
                // data table.
                subTable.EndInit();

                // The side labels get a fixed height of 40, while the band position below advances
                // by the sub-table's own height.
                HarmLabel.HeightF = 40;
                RegMaxLabel.HeightF = 40;

                // The data table starts directly under the two-row header, with no extra gap.
                DetailBandPostionY += subTable.HeightF;
                table.LocationF = new PointF(0f, DetailBandPostionY);

                XRTableCell cell;

                // Integer division gives one row per group of three. For example, 10 entries give
                // 3 rows, and the tenth entry has no row.
                int rowCount = allList.Count / 3;
                XRControlStyle rowStyle;
                int index = 0;
                for (i = 0; i < rowCount; i++)
                {
                    XRTableRow dataRow = new XRTableRow();
                    table.Rows.Add(dataRow);
                    // Rows alternate between the even and odd styles by index, and the chosen
                    // style is also passed to the result cells.
                    if (i % 2 == 0)
                    {
                        rowStyle = rowEvenRowStyle;
                        dataRow.EvenStyleName = rowEvenRowStyle.Name;
                    }
                    else
                    {
                        rowStyle = rowOddRowStyle;
                        dataRow.EvenStyleName = rowOddRowStyle.Name;
                    }
                    // Row i uses entries i*3 to i*3+2. For example, row 2 reads entries 6, 7 and
                    // 8.
                    index = i * 3;

                    //harmonic cell
                    cell = new XRTableCell();
                    // The harmonic number and the limit come only from the first entry of the
                    // group and stand for all three phases.
                    cell.Text = allList[index].MsrPrm.HarmonicNum.ToString();
                    dataRow.Cells.Add(cell);

                    //limit cell
                    cell = new XRTableCell();
                    dataRow.Cells.Add(cell);
                    // A NaN limit shows the translated "No Limit". Otherwise the limit is written
                    // with default float formatting, not the caller's digits format.
                    float limit = allList[index].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out limitType);
                    if (float.IsNaN(limit))
                    {
                        cell.Text=baseReport.TranslateOrSetDefault(preTranslationStr+"_NoLimit","No Limit");
                    }
                    else
                    {
                        cell.Text=limit.ToString();
                    }

                    //measured max cell
                    cell = new XRTableCell();
                    dataRow.Cells.Add(cell);
                    // The measured maximum of the first phase. A NaN value with an OutOfPeriodFail
                    // status shows the duration message, and any other NaN leaves the cell blank.
                    float val = allList[index].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(val))
                    {
                        if (allList[index].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.OutOfPeriodFail)
                        {
                            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            cell.Text = string.Empty;
                        }
                    }
                    else
                    {
                        // Real values use the caller's format string, so a format such as "0.00"
                        // shows 3.14159 as 3.14.
                        cell.Text = val.ToString(limitNumOfDigitsAfterPointDouble);
                    }
                    cell = new XRTableCell();
                    dataRow.Cells.Add(cell);
                    // Same handling as above for the second phase in the group.
                    val = allList[index + 1].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(val))
                    {
                        if (allList[index + 1].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.OutOfPeriodFail)
                        {
                            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            cell.Text = string.Empty;
                        }
                    }
                    else
                    {
                        cell.Text = val.ToString(limitNumOfDigitsAfterPointDouble);
                    }
                    cell = new XRTableCell();
                    dataRow.Cells.Add(cell);
                    // Same handling for the third phase in the group.
                    val = allList[index + 2].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(val))
                    {
                        if (allList[index + 2].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.OutOfPeriodFail)
                        {
                            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            cell.Text = string.Empty;
                        }
                    }
                    else
                    {
                        cell.Text = val.ToString(limitNumOfDigitsAfterPointDouble);
                    }

                    //Result cells
                    CommonReportRes.GetStatisticResCell(baseReport, dataRow, allList[index].CompliancePrmSummary.Result, null, allList[index].CompliancePrmSummary.ValidDataPercent, allList[index].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, rowStyle, preTranslationStr, true);
                    // The result cells are appended for the second and third entries after the
                    // first entry's result cell, matching the three result columns in header
                    // order. They use the row's style and the valid-data percentages.
                    CommonReportRes.GetStatisticResCell(baseReport, dataRow, allList[index + 1].CompliancePrmSummary.Result, null, allList[index + 1].CompliancePrmSummary.ValidDataPercent, allList[index + 1].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, rowStyle, preTranslationStr, true);
                    CommonReportRes.GetStatisticResCell(baseReport, dataRow, allList[index + 2].CompliancePrmSummary.Result, null, allList[index + 2].CompliancePrmSummary.ValidDataPercent, allList[index + 2].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, rowStyle, preTranslationStr, true);
                }

                #endregion
            }
            else
            {
                #region other topology
                // table header
                table.LocationF = new PointF(0f, DetailBandPostionY);

                // The flat layout uses a single header row inside the main table with four
                // columns, and has no per-phase grouping.
                XRTableRow subHeaderRow = new XRTableRow();
                table.Rows.Add(subHeaderRow);
                subHeaderRow.Styles.Style = tableHeaderStyle;
                XRTableCell HarmCell = new XRTableCell();
                subHeaderRow.Cells.Add(HarmCell);
                text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonic", "Harmonic");
                HarmCell.Text = text;

                XRTableCell RegMaxCell = new XRTableCell();
                subHeaderRow.Cells.Add(RegMaxCell);
                text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                // Same bracketed unit suffix rule as the Wye header.
                if (!string.IsNullOrEmpty(unitType))
                {
                    RegMaxCell.Text = text + "[" + unitType + "]";
                }
                else
                {
                    RegMaxCell.Text = text;
                }

                XRTableCell MsrMaxCell = new XRTableCell();
                subHeaderRow.Cells.Add(MsrMaxCell);
                text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                if (!string.IsNullOrEmpty(unitType))
                {
                    MsrMaxCell.Text = text + "[" + unitType + "]";
                }
                else
                {
                    MsrMaxCell.Text = text;
                }
                XRTableCell ResultCell = new XRTableCell();
                subHeaderRow.Cells.Add(ResultCell);
                text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result [% within the limits]");
                ResultCell.Text = text;

                // Every sorted entry gets its own row, so nothing is grouped or dropped here.
                int rowCount = allList.Count;
                XRControlStyle rowStyle;
                for (i = 0; i < rowCount; i++)
                {
                    XRTableRow dataRow = new XRTableRow();
                    table.Rows.Add(dataRow);
                    if (i % 2 == 0)
                    {
                        rowStyle = rowEvenRowStyle;
                        dataRow.EvenStyleName = rowEvenRowStyle.Name;
                    }
                    else
                    {
                        rowStyle = rowOddRowStyle;
                        dataRow.EvenStyleName = rowOddRowStyle.Name;
                    }

                    XRTableCell cell = new XRTableCell();
                    // Each row shows the harmonic number, limit, measured max and result of its
                    // own entry only.
                    cell.Text = allList[i].MsrPrm.HarmonicNum.ToString();
                    dataRow.Cells.Add(cell);

                    cell = new XRTableCell();
                    // A NaN limit shows "No Limit". Otherwise the limit is written with default
                    // float formatting.
                    float limit = allList[i].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out limitType);
                    if (float.IsNaN(limit))
                    {
                        cell.Text=baseReport.TranslateOrSetDefault(preTranslationStr+"_NoLimit","No Limit");
                    }
                    else
                    {
                        cell.Text=limit.ToString();
                    }
                    dataRow.Cells.Add(cell);

                    cell = new XRTableCell();
                    // The NaN and out-of-period handling matches the grouped layout, applied to a
                    // single value.
                    float val = allList[i].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);
                    if (float.IsNaN(val))
                    {
                        if (allList[i].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.OutOfPeriodFail)
                        {
                            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            cell.Text = string.Empty;
                        }
                    }
                    else
                    {
                        cell.Text = val.ToString(limitNumOfDigitsAfterPointDouble);
                    }
                    dataRow.Cells.Add(cell);

                    // Result cell
                    CommonReportRes.GetStatisticResCell(baseReport, dataRow, allList[i].CompliancePrmSummary.Result, null, allList[i].CompliancePrmSummary.ValidDataPercent, allList[i].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, rowStyle, preTranslationStr, true);
                }
                #endregion
            }

            // Closes the init block opened before the branch, for whichever layout was built.
            table.EndInit();

            // Moves the shared band position below the finished table, with a 4-unit gap for the
            // next section.
            DetailBandPostionY += table.HeightF + 4;
        }

        #endregion Methods
    }
}
