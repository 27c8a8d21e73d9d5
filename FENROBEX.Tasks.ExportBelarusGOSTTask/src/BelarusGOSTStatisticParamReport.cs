/*
 * Builds the harmonic compliance section of a DevExpress XtraReports statistics report by adding
 * labels and tables straight into the Detail band and the report header. Each builder places its
 * controls at a running vertical position held by the base class (DetailBandPostionY, or PositionY
 * for the title) and then advances it. Calls must therefore be made in the order the parts should
 * appear on the page. AddHarmonicTable flattens rule summaries into one sorted list, and the
 * topology picks the layout: one row per harmonic with a column per phase, or one row per item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using DevExpress.XtraPrinting;
using FENROBEX.AddOn.Views;

namespace FENROBEX.Tasks.ExportBelarusGOSTTask
{
    /// <summary>
    /// Report section that lays out harmonic compliance results, reusing the base class's styles,
    /// page width and band positions, and supplying its own chart height, harmonic table, title and
    /// signature block.
    /// </summary>
    public class BelarusGOSTStatisticParamReport : StatisticParamReportBase
    {
       /// <summary>
       /// Fixed value handed back by GetChartHeight for charts drawn by the base report.
       /// </summary>
       protected const int CHART_HEIGHT = 420;
        #region ctor
        /// <summary>
        /// Passes the style collection and side margin unchanged to the base class; nothing else is
        /// set up here.
        /// </summary>
        public BelarusGOSTStatisticParamReport(IEnumerable<XRControlStyle> styleContainer, 
            int sideMargin) : base(styleContainer, sideMargin) { }
        #endregion ctor

        /// <summary>
        /// Writes a time-range line and then a harmonic table at DetailBandPostionY, advancing the
        /// position past both. Every (parameter, statistic) pair of every rule becomes one list
        /// item tagged with its rule's time percent limit. For four-wire topologies, items are read
        /// in consecutive groups of three, one per phase, so the list needs at least three items
        /// and should hold a multiple of three. Other topologies give one row per item.
        /// </summary>
        public override void AddHarmonicTable(long startTime, long endTime, PQZTimeSpan GMTOffset, List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList, string unitType, TopologyEnum complianceTopologyEnum, string limitNumOfDigitsAfterPointDouble, bool isPrintTimeLable, string preTranslationStr, BaseReportTask baseReport)
        {
            #region Print Time report
            // Both ends are shifted by the GMT offset's TimeSpan before formatting, so the printed
            // times follow that offset rather than the raw timestamps.
            DateTime startDt = new PQZDateTime(startTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            DateTime endDt = new PQZDateTime(endTime).DateTime + GMTOffset.TimeSpanDateTimeFormat;
            XRControlStyle regularStyle;
            // If the key is missing from the container, regularStyle stays null.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.NormalStringReducedHeigth, out regularStyle);
            XRLabel ReportTime = new XRLabel();
            Detail.Controls.Add(ReportTime);
            ReportTime.Styles.Style = regularStyle;
            // Placed at the current band position across the full page width; once the text is
            // set, the position moves down by the label height plus a 4-unit gap.
            ReportTime.LocationF = new System.Drawing.PointF(0, base.DetailBandPostionY);

            //Translate or set default values - Start time  End time
            string strStart = baseReport.TranslateOrSetDefault(preTranslationStr + "_Start_Time", "Start time");
            string strEnd = baseReport.TranslateOrSetDefault(preTranslationStr + "_End_Time", "End time");

            // One format, taken from the localization settings, is used for both ends:
            // slash-separated date, full year, time without seconds.
            string DateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateDivSlashCustomTimeNoSecFullYear, true);
            ReportTime.Text = $"{strStart}: {startDt.ToString(DateFormat)}    {strEnd}: {endDt.ToString(DateFormat)}";
            ReportTime.WidthF = _pageWidth;
            this.DetailBandPostionY += ReportTime.HeightF + 4;
            #endregion

            // Culture from the number format settings, used for every percentage cell in the
            // table.
            CultureInfo cultruteInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            List<HarmonicMsrPrmAndStatisticSummary> harmonicItemList = new List<HarmonicMsrPrmAndStatisticSummary>();

            // Flattens the rules: a rule with N parameters adds N items, each carrying that rule's
            // TimePercentLimit. For example, two rules with 3 parameters each give 6 items.
            foreach (ComplianceStatisticRuleSummary StatisticRulesSummary in StatisticRulesSummaryList)
            {   
                foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> ParamToStatisticRes in StatisticRulesSummary.ParamToStatisticRes)
                {
                    var item = new HarmonicMsrPrmAndStatisticSummary(StatisticRulesSummary.TimePercentLimit, ParamToStatisticRes.Key, ParamToStatisticRes.Value);
                    harmonicItemList.Add(item);
                }
            }
            // Sorted with the item type's own comparison. The four-wire layout relies on this
            // order putting each harmonic's three phase entries next to each other, in the same
            // phase order as items 0 to 2, whose names label the phase columns.
            harmonicItemList.Sort();

            XRControlStyle tableHeaderStyleByfunc;
            // Header style shared by the side header labels, the phase header table and the header
            // row of the one-column layout.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeaderStyleByfunc);
            XRTable HarmonicHeadertbl;
            XRControlStyle style, oddStyle, evenStyle;

            // In the four-wire layout this table holds only value rows under a separately built
            // header; in the other layout its first row is the header.
            HarmonicHeadertbl = new XRTable();
            Detail.Controls.Add(HarmonicHeadertbl);
            HarmonicHeadertbl.TextAlignment = TextAlignment.MiddleCenter;
            HarmonicHeadertbl.KeepTogether = false;
            HarmonicHeadertbl.CanGrow = true;
            HarmonicHeadertbl.Borders = BorderSide.All;

            // Row styles alternate per data row. Their Name is read in the loops, so both styles
            // must exist in the container.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out oddStyle);
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenStyle);

            // Matched by the EndInit after all rows are added at the end of the method; only then
            // is the table height read to advance the band position.
            HarmonicHeadertbl.BeginInit();
            HarmonicHeadertbl.WidthF = _pageWidth;

            // Four-wire topologies, with or without ground, get the three-phase layout; any other
            // topology falls to the one-column layout.
            if (complianceTopologyEnum == TopologyEnum.ThreeLine4Wires || complianceTopologyEnum == TopologyEnum.ThreeLine4WiresWithGround)
            {
                    #region Headers

                    // The page is split into nine equal columns: three header labels on the left
                    // and a two-row header table over the six right columns. For a page width of
                    // 900, width is 100, the labels start at 0, 100 and 200, and the table spans
                    // 300 to 900.
                    float width = _pageWidth / 9f;
                    XRTable headerTbl = new XRTable();
                    Detail.Controls.Add(headerTbl);
                    headerTbl.LocationF = new System.Drawing.PointF(3 * width, base.DetailBandPostionY);
                    headerTbl.WidthF = 6 * width;
                    headerTbl.Styles.Style = tableHeaderStyleByfunc;
                    headerTbl.TextAlignment = TextAlignment.MiddleCenter;
                    headerTbl.KeepTogether = false;
                    headerTbl.CanGrow = true;
                    headerTbl.Borders = BorderSide.All;
                    headerTbl.BeginInit();

                    // Stand-alone label over the harmonic number column; its height is set to 60
                    // once the header table is finished.
                    XRLabel ReqirementNumberhdrLabel = new XRLabel();
                    Detail.Controls.Add(ReqirementNumberhdrLabel);
                    ReqirementNumberhdrLabel.Styles.Style = tableHeaderStyleByfunc;
                    string harmonicHeaderTranslationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonic", "Harmonic");
                    ReqirementNumberhdrLabel.Text = harmonicHeaderTranslationStr;
                    ReqirementNumberhdrLabel.LocationF = new System.Drawing.PointF(0, base.DetailBandPostionY);
                    ReqirementNumberhdrLabel.TextAlignment = TextAlignment.MiddleCenter;
                    ReqirementNumberhdrLabel.WidthF = width;


                    XRLabel harmonicTimeLimitPersentageHeaderLabel = new XRLabel();
                    Detail.Controls.Add(harmonicTimeLimitPersentageHeaderLabel);
                    harmonicTimeLimitPersentageHeaderLabel.LocationF = new System.Drawing.PointF(width, base.DetailBandPostionY);
                    harmonicTimeLimitPersentageHeaderLabel.WidthF = width;
                    harmonicTimeLimitPersentageHeaderLabel.TextAlignment = TextAlignment.MiddleCenter;
                    harmonicTimeLimitPersentageHeaderLabel.Styles.Style = tableHeaderStyleByfunc;
                    // This layout uses the _Time_Percent key and appends the unit in brackets when
                    // unitType is non-empty, giving "Time Percent Limit [unit]".
                    string harmonicTimeLimitPersentageHeaderLabelTranslationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Time_Percent", "Time Percent Limit");
                    if (!String.IsNullOrEmpty(unitType))
                    {
                        harmonicTimeLimitPersentageHeaderLabel.Text = harmonicTimeLimitPersentageHeaderLabelTranslationStr + " [" + unitType + "]";
                    }
                    else
                    {
                        harmonicTimeLimitPersentageHeaderLabel.Text = harmonicTimeLimitPersentageHeaderLabelTranslationStr ;
                    }

                    XRLabel MaximumLimittblLabel = new XRLabel();
                    Detail.Controls.Add(MaximumLimittblLabel);
                    MaximumLimittblLabel.LocationF = new System.Drawing.PointF(width * 2, base.DetailBandPostionY);
                    MaximumLimittblLabel.WidthF = width;
                    MaximumLimittblLabel.TextAlignment = TextAlignment.MiddleCenter;
                    MaximumLimittblLabel.Styles.Style = tableHeaderStyleByfunc;
                    string maxLimitHeaderLabelTranslationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                    if (!String.IsNullOrEmpty(unitType))
                    {
                        MaximumLimittblLabel.Text = maxLimitHeaderLabelTranslationStr + " [" + unitType + "]";
                    }
                    else
                    {
                        MaximumLimittblLabel.Text = maxLimitHeaderLabelTranslationStr;
                    }


                    // Row one holds two cells three columns wide, for measured max and result. Row
                    // two holds six single-column cells: the three phase names, repeated once
                    // under each.
                    XRTableRow headerRow1 = new XRTableRow();
                    XRTableRow headerRow2 = new XRTableRow();
                    headerTbl.Rows.Add(headerRow1);
                    headerTbl.Rows.Add(headerRow2);

                    XRTableCell tableheaderCell = new XRTableCell();
                    tableheaderCell.WidthF = 3 * width;
                    headerRow1.Cells.Add(tableheaderCell);
                    // Here the unit is appended in parentheses with no space before it, unlike the
                    // bracketed units of the other headers.
                    string MessuredMaxHeaderStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                    if (!String.IsNullOrEmpty(unitType))
                    {
                        tableheaderCell.Text = MessuredMaxHeaderStr + "(" + unitType + ")";
                    }
                    else
                    {
                        tableheaderCell.Text = MessuredMaxHeaderStr;
                    }


                    tableheaderCell = new XRTableCell();
                    tableheaderCell.WidthF = 3 * width;
                    headerRow1.Cells.Add(tableheaderCell);
                    tableheaderCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result (% within the limits)");

                    // Phase names come from the first three sorted items and are reused for the
                    // result columns. A name stays null, leaving its cells empty, when the item is
                    // neither a feeder nor a channel parameter.
                    string HarmonicAStr = null;
                    string HarmonicBStr = null;
                    string HarmonicCStr = null;

                    tableheaderCell = new XRTableCell();
                    headerRow2.Cells.Add(tableheaderCell);
                    // Feeder parameters are named by the description of their Phase enum value,
                    // channel parameters by their channel number; the same rule repeats for items
                    // 1 and 2.
                    if (harmonicItemList[0].MsrPrm is NetworkFeederMeasurementParameter)
                    {

                        HarmonicAStr = harmonicItemList[0].MsrPrm != null ? EnumHelper.Description((harmonicItemList[0].MsrPrm as NetworkFeederMeasurementParameter).Phase) : null;
                        tableheaderCell.Text = HarmonicAStr;
                    }
                    else if (harmonicItemList[0].MsrPrm is ChannelMeasurementParameter)
                    {
                        HarmonicAStr = harmonicItemList[0].MsrPrm != null ? (harmonicItemList[0].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString() : null;
                        tableheaderCell.Text = HarmonicAStr;
                    }


                    tableheaderCell.WidthF = width;

                    tableheaderCell = new XRTableCell();
                    headerRow2.Cells.Add(tableheaderCell);
                    if (harmonicItemList[1].MsrPrm is NetworkFeederMeasurementParameter)
                    {

                        HarmonicBStr = harmonicItemList[1].MsrPrm != null ? EnumHelper.Description((harmonicItemList[1].MsrPrm as NetworkFeederMeasurementParameter).Phase) : null;
                        tableheaderCell.Text = HarmonicBStr;
                    }
                    else if (harmonicItemList[1].MsrPrm is ChannelMeasurementParameter)
                    {
                        HarmonicBStr = harmonicItemList[1].MsrPrm != null ? (harmonicItemList[1].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString() : null;
                        tableheaderCell.Text = HarmonicBStr;
                    }
                    tableheaderCell.WidthF = width;

                    tableheaderCell = new XRTableCell();
                    headerRow2.Cells.Add(tableheaderCell);
                    if (harmonicItemList[2].MsrPrm is NetworkFeederMeasurementParameter)
                    {

                        HarmonicCStr = harmonicItemList[2].MsrPrm != null ? EnumHelper.Description((harmonicItemList[2].MsrPrm as NetworkFeederMeasurementParameter).Phase) : null;
                        tableheaderCell.Text = HarmonicCStr;
                    }
                    else if (harmonicItemList[2].MsrPrm is ChannelMeasurementParameter)
                    {
                        HarmonicCStr = harmonicItemList[2].MsrPrm != null ? (harmonicItemList[2].MsrPrm as ChannelMeasurementParameter).ChannelNumber.ToString() : null;
                        tableheaderCell.Text = HarmonicCStr;
                    }
                    tableheaderCell.WidthF = width;

                    tableheaderCell = new XRTableCell();
                    tableheaderCell.Text = HarmonicAStr;
                    tableheaderCell.WidthF = width;
                    headerRow2.Cells.Add(tableheaderCell);

                    tableheaderCell = new XRTableCell();
                    tableheaderCell.Text = HarmonicBStr;
                    tableheaderCell.WidthF = width;
                    headerRow2.Cells.Add(tableheaderCell);

                    tableheaderCell = new XRTableCell();
                    tableheaderCell.Text = HarmonicCStr;
                    tableheaderCell.WidthF = width;
                    headerRow2.Cells.Add(tableheaderCell);

                    headerTbl.EndInit();
                // The three side labels get their height after the header table is complete; the
                // band position advances by the header table's height alone.
                MaximumLimittblLabel.HeightF = 60;
                harmonicTimeLimitPersentageHeaderLabel.HeightF = 60;
                ReqirementNumberhdrLabel.HeightF = 60;
                this.DetailBandPostionY += headerTbl.HeightF;
                    #endregion

                // The value table starts directly under the header table.
                HarmonicHeadertbl.LocationF = new System.Drawing.PointF(0, base.DetailBandPostionY);

                // Integer division by three gives the number of harmonic rows. For example, 30
                // items give 10 rows, and item groups start at indexes 0, 3, 6 and so on.
                int harmonicListCount = harmonicItemList.Count / 3;//three phases
                int harmonicItemIndex = 0;
                // Out target for the presentation calls below; each call overwrites it.
                RuleLimitTypeEnum limitType = default(RuleLimitTypeEnum);
                for (int i = 0; i < harmonicListCount; i++)
                {
                    XRTableRow row = new XRTableRow();
                    HarmonicHeadertbl.Rows.Add(row);

                    // i counts from zero, so the first row (i = 0) gets the odd style and the
                    // second the even one. The chosen style is also passed to the result cells.
                    if (i % 2 == 0)
                    {
                        style = oddStyle;
                        row.EvenStyleName = oddStyle.Name;
                    }
                    else
                    {
                        style = evenStyle;
                        row.EvenStyleName = evenStyle.Name;
                    }

                    // First item of the group. The row's harmonic number, time percent limit and
                    // regulation limit are all read from it, not from the other two phases.
                    harmonicItemIndex = 3 * i;

                    XRTableCell cell = new XRTableCell();
                    cell.Text = harmonicItemList[harmonicItemIndex].MsrPrm.HarmonicNum.ToString();
                    row.Cells.Add(cell);



                    cell = new XRTableCell();
                    cell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(harmonicItemList[harmonicItemIndex].TimePercentLimit, cultruteInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    row.Cells.Add(cell);


                    cell = new XRTableCell();
                    row.Cells.Add(cell);
                    // NaN from the presentation limit means there is no high limit to show, so the
                    // translated No Limit text replaces a number.
                    float limit = harmonicItemList[harmonicItemIndex].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out limitType);
                    if (float.IsNaN(limit))
                    {
                        cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                    }
                    else
                    {
                        cell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(limit, cultruteInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }


                    cell = new XRTableCell();
                    row.Cells.Add(cell);
                    // Measured maximum of the first phase. When it is NaN, the cell shows a
                    // translated message if the status reports the database failure for a too-long
                    // evaluation period, and stays empty otherwise.
                    float reglimit = harmonicItemList[harmonicItemIndex].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.Value);
                    if (float.IsNaN(reglimit))
                    {
                        if (harmonicItemList[harmonicItemIndex].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                        {
                            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            cell.Text = String.Empty;
                        }
                    }
                    else
                    {
                        cell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(reglimit, cultruteInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }


                    cell = new XRTableCell();
                    row.Cells.Add(cell);
                    // Same measured-maximum rule for the second phase, at index plus one.
                    reglimit = harmonicItemList[harmonicItemIndex + 1].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.Value);
                    if (float.IsNaN(reglimit))
                    {
                        if (harmonicItemList[harmonicItemIndex + 1].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                        {
                            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            cell.Text = String.Empty;
                        }
                    }
                    else
                    {
                        cell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(reglimit, cultruteInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }


                    cell = new XRTableCell();
                    row.Cells.Add(cell);
                    // Same measured-maximum rule for the third phase, at index plus two.
                    reglimit = harmonicItemList[harmonicItemIndex + 2].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.Value);
                    if (float.IsNaN(reglimit))
                    {
                        if (harmonicItemList[harmonicItemIndex + 2].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                        {
                            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            cell.Text = String.Empty;
                        }
                    }
                    else
                    {
                        cell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(reglimit, cultruteInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }


                        // The shared helper handles each phase in turn, in the same order as the
                        // measured columns. It receives the row, that item's result and valid-data
                        // percentages, and the row's alternating style.
                        CommonReportRes.GetStatisticResCell(baseReport, row, harmonicItemList[harmonicItemIndex].CompliancePrmSummary.Result, null, harmonicItemList[harmonicItemIndex].CompliancePrmSummary.ValidDataPercent, harmonicItemList[harmonicItemIndex].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, style, preTranslationStr, false);

                        CommonReportRes.GetStatisticResCell(baseReport, row, harmonicItemList[harmonicItemIndex + 1].CompliancePrmSummary.Result, null, harmonicItemList[harmonicItemIndex + 1].CompliancePrmSummary.ValidDataPercent, harmonicItemList[harmonicItemIndex + 1].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, style, preTranslationStr, false);
                        CommonReportRes.GetStatisticResCell(baseReport, row, harmonicItemList[harmonicItemIndex + 2].CompliancePrmSummary.Result, null, harmonicItemList[harmonicItemIndex + 2].CompliancePrmSummary.ValidDataPercent, harmonicItemList[harmonicItemIndex + 2].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, style, preTranslationStr, false);

                    }
            }
            else
            {
                // One-column layout: the header is the first row of the data table itself, so the
                // table starts at the current position.
                HarmonicHeadertbl.LocationF = new System.Drawing.PointF(0, base.DetailBandPostionY);

                #region Headers
                XRTableRow headerRow = new XRTableRow();
                HarmonicHeadertbl.Rows.Add(headerRow);
                headerRow.Styles.Style = tableHeaderStyleByfunc;

                XRTableCell cell = new XRTableCell();
                headerRow.Cells.Add(cell);
                string harmonicHeaderTranslationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Harmonic", "Harmonic");
                cell.Text = harmonicHeaderTranslationStr;


                cell = new XRTableCell();
                headerRow.Cells.Add(cell);
                // This layout uses the _TimePercentLimit key and shows no unit in this header.
                string timeLimitPersentageHeaderTranslationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_TimePercentLimit", "Time Percent Limit"); 
                cell.Text = timeLimitPersentageHeaderTranslationStr;

                cell = new XRTableCell();
                headerRow.Cells.Add(cell);
                string maxLimitHeaderTranslationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                if (!String.IsNullOrEmpty(unitType))
                {
                    cell.Text = maxLimitHeaderTranslationStr + " [" + unitType + "]";
                }
                else
                {
                    cell.Text = maxLimitHeaderTranslationStr;
                }

                cell = new XRTableCell();
                headerRow.Cells.Add(cell);
                string messuredMaxHeaderTranslationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                if (!String.IsNullOrEmpty(unitType))
                {
                    cell.Text = messuredMaxHeaderTranslationStr + " [" + unitType + "]";
                }
                else
                {
                    cell.Text = messuredMaxHeaderTranslationStr;
                }

                cell = new XRTableCell();
                headerRow.Cells.Add(cell);
                string witinLimitHeaderTranslationStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result (% within the limits)");
                cell.Text = witinLimitHeaderTranslationStr;

                #endregion

                // One row per list item, whatever its measured parameter or phase.
                int totalHarmonics = harmonicItemList.Count;
                RuleLimitTypeEnum limitType = default(RuleLimitTypeEnum);
                for (int i = 0; i < totalHarmonics; i++)
                {
                    XRTableRow row = new XRTableRow();
                    HarmonicHeadertbl.Rows.Add(row);

                    if (i % 2 == 0)
                    {
                        style = oddStyle;
                            row.EvenStyleName = oddStyle.Name;
                        }
                    else
                    {
                        style = evenStyle;
                        row.EvenStyleName = evenStyle.Name;
                    }

                    cell = new XRTableCell();
                    cell.Text = harmonicItemList[i].MsrPrm.HarmonicNum.ToString();
                    row.Cells.Add(cell);


                    cell = new XRTableCell();
                    cell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(harmonicItemList[i].TimePercentLimit, cultruteInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    row.Cells.Add(cell);

                    cell = new XRTableCell();
                    // As in the three-phase layout, a NaN limit shows the translated No Limit
                    // text.
                    float limit = harmonicItemList[i].CompliancePrmSummary.HighLimit.GetLimitForPresentation(out limitType);
                    if (float.IsNaN(limit))
                    {
                        cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit"); ;
                    }
                    else
                        {
                        cell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(limit, cultruteInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        }

                    row.Cells.Add(cell);


                    cell = new XRTableCell();
                    // A NaN measured maximum shows the too-long-period message for the database
                    // failure status, and an empty cell otherwise.
                    float reglimit = harmonicItemList[i].CompliancePrmSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.Value);
                    if (float.IsNaN(reglimit))
                    {
                        if (harmonicItemList[i].CompliancePrmSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                        {
                            cell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                        }
                        else
                        {
                            cell.Text = String.Empty;
                        }
                    }
                    else
                    {
                        cell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(reglimit, cultruteInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                    }
                    row.Cells.Add(cell);


                    // Result cell for this item, built by the shared helper with the row's
                    // alternating style.
                    CommonReportRes.GetStatisticResCell(baseReport, row, harmonicItemList[i].CompliancePrmSummary.Result, null, harmonicItemList[i].CompliancePrmSummary.ValidDataPercent, harmonicItemList[i].CompliancePrmSummary.ValidDataPercentByTarget, limitNumOfDigitsAfterPointDouble, style, preTranslationStr, false);

                    }
            }

            // Closes the BeginInit started before the topology branch. The band position then
            // moves past the table plus a 4-unit gap.
            HarmonicHeadertbl.EndInit();
            this.DetailBandPostionY +=  (HarmonicHeadertbl.HeightF + 4);
        }

        /// <summary>
        /// Chart height used by the base report for this section, always CHART_HEIGHT.
        /// </summary>
        protected override int GetChartHeight()
        {
            return CHART_HEIGHT;
        }

        /// <summary>
        /// Adds a fixed two-line Russian-language title with blank fill-in fields to the report
        /// header, not the Detail band. It is placed at DetailBandPostionY but advances PositionY
        /// by its height plus 6.
        /// </summary>
        public void AddTitle()
        {
            XRControlStyle titleStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.UnitRegularFont, out titleStyle);
            var titleLbl = new XRLabel();
            titleLbl.Styles.Style = titleStyle;
            titleLbl.LocationF = new System.Drawing.PointF(0, this.DetailBandPostionY);
            titleLbl.TextAlignment = TextAlignment.MiddleLeft;
            titleLbl.WidthF = _pageWidth;
            titleLbl.CanGrow = true;
            titleLbl.WordWrap = true;
            titleLbl.Multiline = true;
            // The newline splits the title into two lines; Multiline and WordWrap let the label
            // show both and wrap long text within the page width.
            titleLbl.Text = "Приложение 1\nк протоколу испытаний электрической энергии №____________от «____» _____________ 20___ г";
            ReportHeader.Controls.Add(titleLbl);
            PositionY = PositionY + titleLbl.HeightF + 6;
        }

        public void AddTemplateForManualSignature()
        {
            // The master report's shared builder makes the label at the current position and full
            // page width. It is added to the Detail band, and the position moves down by its
            // height.
            var label = BelarusGOSTMasterReport.BuildManualSignLabel(0, DetailBandPostionY, _pageWidth);
            Detail.Controls.Add(label);
            DetailBandPostionY += label.HeightF;
        }

        #region Disposing
        /// <summary>
        /// On explicit disposal, releases the components container when it exists, then lets the
        /// base report release its own resources. Calls with disposing false skip the container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Container released by Dispose; it stays null unless assigned.
        /// </summary>
        private System.ComponentModel.IContainer components;

    }
}
