/*
 * Builds two kinds of DevExpress tables into the report's Detail band: a sequence compliance table
 * showing limits, allowed and maximum sequence crossings and a result for each parameter, and a
 * statistics table showing count, average, extremes, deviation and percentiles for each parameter.
 * Both methods use the same layout steps. Each creates an XRTable at DetailBandPostionY spanning
 * _pageWidth, fills the data rows first and records the cell widths of the first complete row. It
 * then builds the header row, whose cells take those widths in the same column order. The styles
 * come from the shared CustomStyles container, and every table change sits between BeginInit and
 * EndInit. IsCapInd is a separate check that reports whether a statistics group belongs to the
 * listed capacitor and induction groups.
 */
namespace FENROBEX.CommonReport
{
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.LocalizationSettings;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.Statistics;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Results;
    using FENROBEX.Translator;
    using TelroLor;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using FENROBEX.CommonReport.Enums;

    public partial class StatisticParamReportBase : XtraReport
    {
        /// <summary>
        /// Returns null and adds nothing to Detail when the list is empty; otherwise returns a
        /// table that is already attached to Detail. Columns, in order: an optional phase/channel
        /// name, an optional regulation min, an optional regulation max, allowed sequence
        /// crossings, maximum sequence crossings, and the result. Only results that
        /// complianceStatisticParamSummary.IsNeedToShowResult accepts produce rows.
        /// </summary>
        private XRTable AddSequenceTable(string unitType, string limitNumOfDigitsAfterPointDouble,
            List<ComplianceStatisticRuleSummary> sequenceSummaryList, ComplianceStatisticParamSummary complianceStatisticParamSummary,
            string preTranslationStr, BaseReportTask baseReport)
        {
            // This is the only exit before the table exists, so callers must handle a null result
            // for an empty list.
            if (sequenceSummaryList.Count == 0) { return null; }
            XRControlStyle style, tableHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeader);
            var table = new XRTable();
            // The table joins the Detail band before it is filled; later changes are batched by
            // BeginInit below.
            Detail.Controls.Add(table);
            table.TextAlignment = TextAlignment.MiddleCenter;
            table.KeepTogether = true;
            table.CanGrow = true;
            table.Borders = BorderSide.All;
            // Paired with EndInit just before the return, so every row and cell change is applied
            // as one batch.
            table.BeginInit();
            table.WidthF = _pageWidth;
            table.LocationF = new PointF(0, DetailBandPostionY);
            var headerRow = new XRTableRow();
            table.Rows.Add(headerRow);
            headerRow.Styles.Style = tableHeader;
            // Resets the Detail band origin; the table's own LocationF carries the vertical
            // offset.
            Detail.LocationFloat = new DevExpress.Utils.PointFloat(0, 0);
            var needToShowHighLimit = false;
            XRTableCell cell;
            var needToShowLowLimit = false;
            var isLongString = false;
            bool isFirstRow = true;
            // Holds the widths of the first complete row, one entry for each column in column
            // order, and is read back by index when the header cells are sized.
            var maxSeqNumWidthInches = new List<float>();

            XRControlStyle evenRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowsStyle);
            XRControlStyle oddRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out oddRowsStyle);
            int rowCounter = 0;
            int sequenceSummaryCount = sequenceSummaryList.Count;
            HashSet<string> groupCodes = new HashSet<string>();

            bool needToUseNameToTranslate = false;
            bool isOptionalMsrPrm = false;

            // First pass: decides which columns exist before any row is built, so every row and
            // the header share the same column set. One shown result with a defined low limit
            // turns on the min column for the whole table.
            for (int i = 0; i < sequenceSummaryCount; i++)
            {
                var prms = sequenceSummaryList[i];
                // Each summary must hold at least one parameter, because First() throws on an
                // empty map; only that first key decides the sync interval and group code.
                var firstParam = prms.ParamToStatisticRes.First().Key;
                // If any summary's first parameter uses this sync interval, both flags apply to
                // every row's name, not only to that summary's rows.
                if (firstParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Sliding150270CyclesAndAllAvailable1SecSlidingBy1Cycle)
                {
                    needToUseNameToTranslate = true;
                    isOptionalMsrPrm = true;
                }
                groupCodes.Add(firstParam.GroupCode);
                foreach (var kvp in prms.ParamToStatisticRes)
                {
                    if (!complianceStatisticParamSummary.IsNeedToShowResult(kvp.Value.Result)) { continue; }
                    if (!float.IsNaN(kvp.Value.LowLimit.LimitDefinition)) { needToShowLowLimit = true; }
                    if (!float.IsNaN(kvp.Value.HighLimit.LimitDefinition)) { needToShowHighLimit = true; }
                }
            }
            // Two or more distinct group codes across the summaries also force name-based
            // translation, so that rows from different groups stay distinguishable.
            if (groupCodes.Count > 1) { needToUseNameToTranslate = true; }

            // Only the first entry of the sync-interval map supplies the time range used for the
            // week check.
            Tuple<long, long> beginEndTime = complianceStatisticParamSummary.SyncIntervalToComplianceTimeRangeMap.First().Value;
            long begin = beginEndTime.Item1;
            long end = beginEndTime.Item2;
            TimeRangeInTicks timeRangeInTicks = new TimeRangeInTicks(begin, end);

            var isOptionalParamForWeek = false;
            var dateDiff = new PQZTimeSpan(timeRangeInTicks.EndTime - timeRangeInTicks.StartTime);
            // Exact equality: a range of exactly seven days sets the flag, while a range one tick
            // longer or shorter does not.
            if (dateDiff.TotalDays == 7)
            {
                isOptionalParamForWeek = true;
            }

            var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // Column info for the min and max limit columns, computed over all summaries; each
            // cell and the matching header unit prefix use the same entry.
            var columnTypeToValInfo = GetColumnInfoForNumberingFormat(sequenceSummaryList);
            RuleLimitTypeEnum ruleLimitType = default(RuleLimitTypeEnum);

            // Second pass: adds one row for each shown parameter result. A row is appended to the
            // table before its limits are checked.
            for (int i = 0; i < sequenceSummaryCount; i++)
            {
                var paramToResult = sequenceSummaryList[i];

                foreach (var paramToResultKvp in paramToResult.ParamToStatisticRes)
                {
                    var summaryForRule = paramToResultKvp.Value;
                    if (!complianceStatisticParamSummary.IsNeedToShowResult(summaryForRule.Result)) { continue; }
                    bool showLowLimitInRow = false;
                    bool showHighLimitInRow = false;
                    XRTableRow row = new XRTableRow();
                    table.Rows.Add(row);

                    // rowCounter grows only after a row passes the limit check, so the alternation
                    // counts complete rows. The chosen style is also passed to the result cell.
                    if (rowCounter % 2 == 0)
                    {
                        style = evenRowsStyle;
                        row.EvenStyleName = evenRowsStyle.Name;
                    }
                    else
                    {
                        style = oddRowsStyle;
                        row.EvenStyleName = oddRowsStyle.Name;
                    }
                    var phaseAndChannelString = string.Empty;
                    MeasurementParameterBase msrPrmsObj = paramToResultKvp.Key;
                    // isLongString is passed by ref; the callee decides whether the name column
                    // appears, and the same flag controls the header cell later.
                    phaseAndChannelString = GetMsrPrmNameForTable(msrPrmsObj, needToUseNameToTranslate, isOptionalMsrPrm, isOptionalParamForWeek, ref isLongString, baseReport);

                    // The name cell comes first in the row, which matches the first header cell
                    // added when isLongString is set.
                    if (isLongString)
                    {
                        cell = new XRTableCell();
                        cell.Text = phaseAndChannelString;
                        cell.CanGrow = true;
                        if (isFirstRow)
                        {
                            // The first complete row measures its name with the cell font; later
                            // rows reuse that width through index 0, so the name column stays
                            // uniform.
                            var needWidthInInch = this.PrintingSystem.Graph.MeasureString(cell.Text, cell.Font).Width;
                            cell.WidthF = needWidthInInch;
                            maxSeqNumWidthInches.Add(needWidthInInch);
                        }
                        else
                        {
                            cell.WidthF = maxSeqNumWidthInches[0];
                        }
                        row.Cells.Add(cell);
                    }

                    // Set in the first pass when any shown row has a defined low limit; then every
                    // row gets a low-limit cell, so the columns line up with the header.
                    if (!float.IsNaN(summaryForRule.LowLimit.LimitDefinition)) { needToShowLowLimit = true; }
                    // A cell is added even when this row's limit is undefined, keeping the columns
                    // aligned. Three outcomes: a presentation value gives formatted text; no value
                    // and no definition give "No Limit" and the row is not counted as showing a
                    // limit; a definition with no presentation value gives an empty cell that
                    // still counts.
                    if (needToShowLowLimit)
                    {
                        showLowLimitInRow = true;
                        XRTableCell paramLowLimitCell = new XRTableCell();
                        row.Cells.Add(paramLowLimitCell);
                        // ruleLimitType is overwritten by each GetLimitForPresentation call and is
                        // not read in this method.
                        float valueLowLimit = summaryForRule.LowLimit.GetLimitForPresentation(out ruleLimitType);

                        if (float.IsNaN(valueLowLimit))
                        {
                            if (float.IsNaN(summaryForRule.LowLimit.LimitDefinition))
                            {
                                showLowLimitInRow = false;
                                paramLowLimitCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                            }
                            else
                            {
                                paramLowLimitCell.Text = string.Empty;
                            }
                        }
                        else
                        {
                            paramLowLimitCell.Text =
                               GetFormatedValue(
                                   columnTypeToValInfo[ColumnType.MinLimit],
                                   valueLowLimit, 
                                   unitType,
                                   cultureInfo);
                        }
                        // Only the first complete row records widths; the header reads them back
                        // in the same order.
                        if (isFirstRow) { maxSeqNumWidthInches.Add(paramLowLimitCell.WidthF); }
                    }

                    // Same three-way handling as the low limit, using the MaxLimit column info for
                    // formatting.
                    if (!float.IsNaN(summaryForRule.HighLimit.LimitDefinition)) { needToShowHighLimit = true; }
                    if (needToShowHighLimit)
                    {
                        showHighLimitInRow = true;
                        XRTableCell paramHighLimitCell = new XRTableCell();
                        row.Cells.Add(paramHighLimitCell);
                        float valueHighLimit = summaryForRule.HighLimit.GetLimitForPresentation(out ruleLimitType);
                        if (float.IsNaN(valueHighLimit))
                        {
                            if (float.IsNaN(summaryForRule.HighLimit.LimitDefinition))
                            {
                                showHighLimitInRow = false;
                                paramHighLimitCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_NoLimit", "No Limit");
                            }
                            else
                            {
                                paramHighLimitCell.Text = string.Empty;
                            }
                        }
                        else
                        {
                            paramHighLimitCell.Text =
                               GetFormatedValue(
                                   columnTypeToValInfo[ColumnType.MaxLimit],
                                   valueHighLimit, 
                                   unitType,
                                   cultureInfo);
                        }
                        if (isFirstRow) { maxSeqNumWidthInches.Add(paramHighLimitCell.WidthF); }
                    }

                    // Example: both definitions are NaN, so both cells read "No Limit" and both
                    // flags are false; the rest of the row is skipped. If this was the first
                    // candidate row, its partial widths are cleared, so the next row provides the
                    // header widths instead.
                    if (!showLowLimitInRow && !showHighLimitInRow)
                    {
                        if (isFirstRow) { maxSeqNumWidthInches.Clear(); }
                        continue;
                    }

                    // These summaries must be SequenceSummary instances, because their crossing
                    // counts are read directly below.
                    SequenceSummary summaryForRuleSeq = summaryForRule as SequenceSummary;
                    XRTableCell maxAllowedSeqFlickersCell = new XRTableCell();
                    row.Cells.Add(maxAllowedSeqFlickersCell);
                    // NaN shows as an empty cell; any other value uses float.ToString(), which
                    // formats with the current culture rather than cultureInfo.
                    if (float.IsNaN(summaryForRuleSeq.AllowedNumSequenceFails))
                    {
                        maxAllowedSeqFlickersCell.Text = string.Empty;
                    }
                    else
                    {
                        maxAllowedSeqFlickersCell.Text = summaryForRuleSeq.AllowedNumSequenceFails.ToString();
                    }
                    if (isFirstRow) { maxSeqNumWidthInches.Add(maxAllowedSeqFlickersCell.WidthF); }

                    XRTableCell maxSeqFlickersCell = new XRTableCell();
                    row.Cells.Add(maxSeqFlickersCell);
                    if (float.IsNaN(summaryForRuleSeq.MaxNumOfSequenceFails))
                    {
                        maxSeqFlickersCell.Text = string.Empty;
                    }
                    else
                    {
                        maxSeqFlickersCell.Text = summaryForRuleSeq.MaxNumOfSequenceFails.ToString();
                    }
                    if (isFirstRow) { maxSeqNumWidthInches.Add(maxSeqFlickersCell.WidthF); }

                    // Builds the result cell from the result, its tag, and the valid-data
                    // percentages, using the row's alternating style; its width is recorded as the
                    // last column.
                    XRTableCell resCell = CommonReportRes.GetStatisticResCell(baseReport, row, 
                        summaryForRule.Result, complianceStatisticParamSummary.ResultTag,
                        summaryForRule.ValidDataPercent, summaryForRule.ValidDataPercentByTarget,
                        limitNumOfDigitsAfterPointDouble, style, preTranslationStr, true);

                    // isFirstRow is cleared only here, after a full row, so a skipped row never
                    // fixes the header widths.
                    if (isFirstRow)
                    {
                        maxSeqNumWidthInches.Add(resCell.WidthF);
                        isFirstRow = false;
                    }
                    rowCounter++;
                }
            }

            // i1 makes the loop body run exactly once. i2 walks maxSeqNumWidthInches in the order
            // the row cells were added, so each header cell takes its column's width.
            int i1 = 0;
            int i2 = 0;
            while (i1 == 0)
            {
                // Must come first and use the same isLongString condition as the row cells, or
                // every later header width shifts by one column.
                if (isLongString)
                {
                    var headerCell = new XRTableCell();
                    headerCell.TextAlignment = TextAlignment.MiddleCenter;
                    headerCell.WordWrap = true;
                    var phaseString =
                        baseReport.TranslateOrSetDefault(preTranslationStr + "_Phase_Channel", "Phase/Channel");
                    headerCell.Text = phaseString;
                    headerRow.Cells.Add(headerCell);
                    // When no row completed, the list is shorter than the column count, and header
                    // cells keep their default width.
                    if (maxSeqNumWidthInches.Count > i2) { headerCell.WidthF = maxSeqNumWidthInches[i2]; }
                    i2++;
                }

                // Added only when the first pass found a defined low limit, which matches the rows
                // that received a low-limit cell.
                if (needToShowLowLimit)
                {
                    var headerMinLimitCell = new XRTableCell();
                    headerMinLimitCell.WordWrap = true;
                    if (!string.IsNullOrEmpty(unitType))
                    {
                        // The unit suffix is the prefix key for the column's BiggestPower followed
                        // by unitType. The cell values are formatted from the same column info, so
                        // the bracketed unit matches them.
                        var maxPowerNumbers = NumericFormatUtils.GetPrefixKey((float?)columnTypeToValInfo[ColumnType.MinLimit].BiggestPower) + unitType;
                        var regMinStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Min", "Regulation min");
                        headerMinLimitCell.Text = regMinStr + "[" + maxPowerNumbers + "]";
                        if (maxSeqNumWidthInches.Count > i2) { headerMinLimitCell.WidthF = maxSeqNumWidthInches[i2]; }
                        headerMinLimitCell.TextAlignment = TextAlignment.MiddleCenter;
                        i2++;
                        headerRow.Cells.Add(headerMinLimitCell);
                        headerMinLimitCell = new XRTableCell();
                        headerMinLimitCell.WordWrap = true;
                    }
                    else
                    {
                        // Without a unit type, the header shows only the translated label with no
                        // bracket.
                        var regMinStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Min", "Regulation min");
                        headerMinLimitCell.Text = regMinStr;
                        if (maxSeqNumWidthInches.Count > i2) { headerMinLimitCell.WidthF = maxSeqNumWidthInches[i2]; }
                        headerMinLimitCell.TextAlignment = TextAlignment.MiddleCenter;
                        i2++;
                        headerRow.Cells.Add(headerMinLimitCell);
                        headerMinLimitCell = new XRTableCell();
                        headerMinLimitCell.WordWrap = true;
                    }
                }

                // Mirrors the min-limit header, using the MaxLimit column info and the "_Reg_Max"
                // translation key.
                if (needToShowHighLimit)
                {
                    var headerMaxLimitCell = new XRTableCell();
                    headerMaxLimitCell.WordWrap = true;
                    if (!string.IsNullOrEmpty(unitType))
                    {
                        var maxPowerNumbers = NumericFormatUtils.GetPrefixKey((float?)columnTypeToValInfo[ColumnType.MaxLimit].BiggestPower) + unitType;
                        var regMaxStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                        headerMaxLimitCell.Text = regMaxStr + "[" + maxPowerNumbers + "]";
                        if (maxSeqNumWidthInches.Count > i2) { headerMaxLimitCell.WidthF = maxSeqNumWidthInches[i2]; }
                        headerMaxLimitCell.TextAlignment = TextAlignment.MiddleCenter;
                        i2++;
                        headerRow.Cells.Add(headerMaxLimitCell);
                        headerMaxLimitCell = new XRTableCell();
                        headerMaxLimitCell.WordWrap = true;
                    }
                    else
                    {
                        var regMaxStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Reg_Max", "Regulation max");
                        headerMaxLimitCell.Text = regMaxStr;
                        if (maxSeqNumWidthInches.Count > i2) { headerMaxLimitCell.WidthF = maxSeqNumWidthInches[i2]; }
                        headerMaxLimitCell.TextAlignment = TextAlignment.MiddleCenter;
                        i2++;
                        headerRow.Cells.Add(headerMaxLimitCell);
                        headerMaxLimitCell = new XRTableCell();
                        headerMaxLimitCell.WordWrap = true;
                    }
                }

                // The two crossing columns and the result column are always present in every row,
                // so their headers are added unconditionally.
                var headerMaxNumOfFlickers = new XRTableCell();
                headerMaxNumOfFlickers.WordWrap = true;
                if (maxSeqNumWidthInches.Count > i2) { headerMaxNumOfFlickers.WidthF = maxSeqNumWidthInches[i2]; }
                headerMaxNumOfFlickers.TextAlignment = TextAlignment.MiddleCenter;
                headerMaxNumOfFlickers.Text =
                    baseReport.TranslateOrSetDefault(preTranslationStr + "_AllowSequence", "Allow Sequence Cross");
                headerRow.Cells.Add(headerMaxNumOfFlickers);
                i2++;

                var headerMaxNumOfSeqFlickers = new XRTableCell();
                headerMaxNumOfSeqFlickers.WordWrap = true;
                if (maxSeqNumWidthInches.Count > i2) { headerMaxNumOfSeqFlickers.WidthF = maxSeqNumWidthInches[i2]; }
                headerMaxNumOfSeqFlickers.TextAlignment = TextAlignment.MiddleCenter;
                headerMaxNumOfSeqFlickers.Text =
                    baseReport.TranslateOrSetDefault(preTranslationStr + "_MaxSequence", "Max Sequence Cross");
                headerRow.Cells.Add(headerMaxNumOfSeqFlickers);
                i2++;


                // The result header is last, matching the result cell added last in each row.
                var headerResult = new XRTableCell();
                headerResult.WordWrap = true;
                var resultStr = baseReport.TranslateOrSetDefault(preTranslationStr + "_Result", "Result [% within the limits]");
                headerResult.Text = resultStr;
                if (maxSeqNumWidthInches.Count > i2) { headerResult.WidthF = maxSeqNumWidthInches[i2]; }
                headerResult.TextAlignment = TextAlignment.MiddleCenter;

                i2++;

                headerRow.Cells.Add(headerResult);
                i1++;
            }
            // Applies the batched changes. The table's height depends on its row count, and its
            // position on DetailBandPostionY as read at the start.
            table.EndInit();
            return table;
        }

        /// <summary>
        /// Builds one row for each RegularStatisticParameterValue, with ten columns, then builds
        /// the translated header row. The table is added to Detail and is not returned.
        /// </summary>
        internal void AddStatiticsTable(List<StatisticsParameterValue> statisticsPrmsValue, StatisticsChartSummaryInfo statisticsChartSummary, BaseReportTask baseReport)
        {
            XRControlStyle tableHeader;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out tableHeader);
            var table = new XRTable();
            Detail.Controls.Add(table);
            table.TextAlignment = TextAlignment.MiddleCenter;
            table.KeepTogether = true;
            table.CanGrow = true;
            table.Borders = BorderSide.All;
            table.BeginInit();
            table.WidthF = _pageWidth;
            table.LocationF = new PointF(0, DetailBandPostionY);
            var headerRow = new XRTableRow();
            table.Rows.Add(headerRow);
            headerRow.Styles.Style = tableHeader;
            Detail.LocationFloat = new DevExpress.Utils.PointFloat(0, 0);
            XRTableCell cell;
            // The widths of the first row's ten cells are recorded into widthForHeader; the header
            // cells then reuse them by index.
            bool isFirstRow = true;
            var widthForHeader = new List<float>();

            XRControlStyle evenRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowsStyle);
            XRControlStyle oddRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out oddRowsStyle);
            var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            int rowCounter = 0;

            foreach (var statisticsParamToValue in statisticsPrmsValue)
            {
                // Other value kinds are skipped without adding a row or advancing rowCounter, so
                // the alternating styles stay in sequence.
                var paramVal = statisticsParamToValue as RegularStatisticParameterValue;
                if (paramVal == null) { continue; }
                XRTableRow row = new XRTableRow();
                // Even-counted rows get the even style name and the others get the odd one; both
                // are assigned through EvenStyleName.
                if (rowCounter % 2 == 0)
                {
                    row.EvenStyleName = evenRowsStyle.Name;
                }
                else
                {
                    row.EvenStyleName = oddRowsStyle.Name;
                }

                MeasurementParameterBase param = paramVal.Parameter;
                // The legend name is the default; feeder parameters are replaced by their phase
                // description and channel parameters by their channel number.
                string phaseOrChannel = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(param, false);
                if (param is NetworkFeederMeasurementParameter)
                {
                    phaseOrChannel = EnumHelper.Description((param as NetworkFeederMeasurementParameter).Phase);
                }
                else if (param is ChannelMeasurementParameter)
                {
                    phaseOrChannel = (param as ChannelMeasurementParameter).ChannelNumber.ToString();
                }


                cell = new XRTableCell();
                cell.Text = phaseOrChannel;
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                cell = new XRTableCell();
                cell.Text = EnumHelper.Description(statisticsChartSummary.StatisticsMode);
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                cell = new XRTableCell();
                var interval = paramVal.GlobalStatistics;
                // Range mode reads the range statistics; every other mode reads the global
                // statistics. All the following cells use the chosen set.
                if (statisticsChartSummary.StatisticsMode == StatisticsModeEnum.Range)
                {
                    interval = paramVal.RangeStatistics;
                }
                cell.Text = interval.Count.ToString();
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                cell = new XRTableCell();
                cell.Text = interval.CountFlagged.ToString();
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                // Average, minimum, maximum, deviation and both percentiles are all formatted with
                // the parameter's unit, the number culture, and the configured decimal places.
                var unit = MsrPrmTranslator.GetMsrPrmUnits(param);
                var tmpStr = NumericFormatUtils.Format(interval.AvgValue, unit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                cell = new XRTableCell();
                cell.Text = tmpStr;
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                tmpStr = NumericFormatUtils.Format(interval.MinValue, unit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                cell = new XRTableCell();
                cell.Text = tmpStr;
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                tmpStr = NumericFormatUtils.Format(interval.MaxValue, unit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                cell = new XRTableCell();
                cell.Text = tmpStr;
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                tmpStr = NumericFormatUtils.Format(interval.StdDeviation, unit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                cell = new XRTableCell();
                cell.Text = tmpStr;
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                tmpStr = NumericFormatUtils.Format(interval.PercentageLowValue, unit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                cell = new XRTableCell();
                cell.Text = tmpStr;
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }

                tmpStr = NumericFormatUtils.Format(interval.PercentageHighValue, unit, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                cell = new XRTableCell();
                cell.Text = tmpStr;
                row.Cells.Add(cell);
                if (isFirstRow) { widthForHeader.Add(cell.WidthF); }
                // The row is attached only after all ten cells exist, unlike the sequence table,
                // which attaches the row first.
                table.Rows.Add(row);
                rowCounter++;
            }

            // Translation key prefix shared by the ten header labels.
            string str = "Investigation_StatisticsDataGridColumnType_";
            // Order must match the ten cells added for each row, because header widths are taken
            // by index. The percentile labels append the configured values, for example
            // "Percentage Low: 5" when PercentileLow is 5.
            List<string> columnHeader = new List<string>() {
                baseReport.TranslateOrSetDefault(str + "ParameterName", "Parameter Name"),
                baseReport.TranslateOrSetDefault(str + "StatisticType", "Statistic Type"),
                baseReport.TranslateOrSetDefault(str + "Count", "Count"),
                baseReport.TranslateOrSetDefault(str + "CountFlagged", "Flagged Data Count"),
                baseReport.TranslateOrSetDefault(str + "AvgValue", "Average"),
                baseReport.TranslateOrSetDefault(str + "MinValue", "Minimum"),
                baseReport.TranslateOrSetDefault(str + "MaxValue", "Maximum"),
                baseReport.TranslateOrSetDefault(str + "StdDeviation", "Standard Deviation"),
                baseReport.TranslateOrSetDefault(str + "PercentageLowValue", "Percentage Low")+string.Format(": {0}", statisticsChartSummary.PercentileLow),
                baseReport.TranslateOrSetDefault(str + "PercentageHighValue", "Percentage High")+string.Format(": {0}", statisticsChartSummary.PercentileHigh)
            };
            // If no regular value produced a row, widthForHeader is empty and the header cells
            // keep their default widths.
            for (int i = 0; i < columnHeader.Count; i++)
            {
                XRTableCell headerCell = new XRTableCell();
                headerCell.TextAlignment = TextAlignment.MiddleCenter;
                headerCell.WordWrap = true;
                headerCell.Text = columnHeader[i];
                headerRow.Cells.Add(headerCell);
                if (widthForHeader.Count > i) { headerCell.WidthF = widthForHeader[i]; }
            }
            table.EndInit();
        }

        /// <summary>
        /// Returns true for nine capacitor groups and two induction groups, and false for every
        /// other group.
        /// </summary>
        internal static bool IsCapInd(Group group)
        {
            switch (group)
            {
                case Group.Capacitor_SwitchingActivityStatisticsGroup:
                case Group.Capacitor_StatusRangeStatisticsGroup:
                case Group.Capacitor_CurrentRangeStatisticsGroup:
                case Group.Capacitor_VoltageRangeStatisticsGroup_Type3:
                case Group.Capacitor_VoltageRangeStatisticsGroup:
                case Group.Capacitor_CurrentRangeStatisticsGroup_Type3:
                case Group.Capacitor_SwitchingActivityStatisticsGroup_Type3:
                case Group.Capacitor_ThermalRangeStatisticsGroup:
                case Group.Capacitor_ThermalRangeStatisticsGroup_Type3:
                case Group.Induction_DriverEfficiencyIndexStatisticsGroup_Type3:
                case Group.Induction_ThermalRangeStatisticsGroup_Type3:
                    return true;
                default:
                    return false;
            }
        }
    }
}
