/*
 * Builds the per-interval compliance table of a statistic report, and sets Y-axis labels for a
 * chart diagram. AddIntervalTable first scans the rule summaries to fix choices that hold for the
 * whole table: cap/ind display, whether the min and max column pairs exist, how row names are
 * built, and whether the range is one week. It then emits one row per shown parameter statistic
 * and records column widths from the first kept row. Last, it builds the header row from those
 * widths, in the same column order. Cell values go through UpdateTableCellVal, which uses the
 * shared per-column number info. UpdateAxisY is independent and touches only the diagram's Y axis.
 */
using DevExpress.XtraReports.UI;
using DevExpress.XtraCharts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.CommonReport.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using System.Drawing;
using FENROBEX.Translator;
using FENROBEX.PQZBinary;
using TelroLor;

namespace FENROBEX.CommonReport
{
    public partial class StatisticParamReportBase : XtraReport
    {
    /// <summary>
    /// In cap/ind mode this adds one custom label per integer tick, from the truncated minimum up
    /// to the rounded-up maximum. Each label shows the tick after NormalizeToCapInd, with its
    /// suffix. Otherwise it keeps DevExpress value labels and only appends the unit prefix pattern.
    /// </summary>
    private static void UpdateAxisY(XYDiagram diagram, bool isCapInd, string unitPrefixPattern, float minValue, float maxValue)
    {
        if (isCapInd)
        {
            // Math.Ceiling rounds the top up, but the int cast truncates toward zero. So min 0.4
            // and max 2.3 give ticks 0, 1, 2 and 3, and a min of -1.5 starts the ticks at -1.
            int ceiling = (int)Math.Ceiling(maxValue);
            int floor = (int)minValue;
            for (int i = floor; i <= ceiling; i++)
            {
                // suffixStr starts as null and is filled by NormalizeToCapInd together with the
                // normalized number. The label keeps the raw integer i as its axis position, so
                // only the shown text changes.
                string suffixStr = null;
                double numToShowOnAxisInCapInd = i;
                CommonChartUtils.NormalizeToCapInd(ref suffixStr, ref numToShowOnAxisInCapInd, PowerFactorDisplayModeEnum.CapInd, false);
                diagram.AxisY.CustomLabels.Add(new CustomAxisLabel($"{numToShowOnAxisInCapInd}{suffixStr}", i));
            }
        }
        else
        {
            // The doubled braces escape to a literal {V}, the DevExpress value placeholder, so
            // each label reads as the value followed by unitPrefixPattern.
            diagram.AxisY.Label.TextPattern = $"{{V}}{unitPrefixPattern}";
        }
    }

        /// <summary>
        /// Adds and returns an interval table.
        /// </summary>
        /// <param name="unitType"></param>
        /// <param name="limitNumOfDigitsAfterPointDouble"></param>
        /// <param name="intervalOrProbSummaryList"></param>
        /// <param name="complianceStatisticParamSummary"></param>
        /// <param name="isPercentOfTimeNeeded"></param>
        /// <param name="preTranslationStr"></param>
        protected virtual XRTable AddIntervalTable(
            string unitType,
            string limitNumOfDigitsAfterPointDouble,
            List<ComplianceStatisticRuleSummary> intervalOrProbSummaryList,
            ComplianceStatisticParamSummary complianceStatisticParamSummary,
            bool isPercentOfTimeNeeded,
            string preTranslationStr,
            BaseReportTask baseReport,
            bool isShowPercentageInResult
        )
        {
            // If the header style is not in the container, this leaves null. The same variable is
            // later reused to carry the current data row's style into GetStatisticResCell.
            XRControlStyle intervalHeaderStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out intervalHeaderStyle);



            // The table joins the Detail band before it is filled and sits at DetailBandPostionY
            // across the full page width. BeginInit below pairs with the EndInit just before the
            // return.
            XRTable legendTable = new XRTable();

            Detail.Controls.Add(legendTable);
            legendTable.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            legendTable.KeepTogether = true;
            legendTable.CanGrow = true;
            legendTable.Borders = DevExpress.XtraPrinting.BorderSide.All;
            legendTable.BeginInit();
            legendTable.WidthF = _pageWidth;
            legendTable.LocationF = new System.Drawing.PointF(0, DetailBandPostionY);

            // The header row is added first so it stays row 0. Its cells are only added after all
            // data rows, once the column widths are known.
            XRTableRow headerRow = new XRTableRow();
            legendTable.Rows.Add(headerRow);
            headerRow.Styles.Style = intervalHeaderStyle;
            Detail.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);

            // These flags hold for the whole table. The two limit flags decide whether every row
            // gets the min and max column pairs. isPhasseChannelNeeded is set by reference in
            // GetMsrPrmNameForTable and decides the leading name column.
            bool isExistMinLimit = false;
            bool isExistMaxLimit = false;
            bool isPhasseChannelNeeded = false;


            float columnWidth;
            bool isFirstItr = true;
            // Holds the widths of the first kept row's cells in column order: phase, time, min
            // limit, min value, max limit, max value, result. The header reads them back by index
            // in that same order, so the two sequences must stay in step.
            List<float> columnsWidths = new List<float>();

            XRControlStyle evenRowsStyle;
            // If the even or odd row style is missing, this yields null, and reading its Name for
            // the first row would then throw.
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out evenRowsStyle);

            XRControlStyle oddRowsStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out oddRowsStyle);

            // Counts only rows that are actually added, so the stripes alternate over visible rows
            // even when skipped entries fall between them.
            int curStyleRowCount = 0;

            int summaryCount = intervalOrProbSummaryList.Count;
            List<MeasurementParameterBase> msrParams = new List<MeasurementParameterBase>();
            CultureInfo cultureInfoForNumberFormat = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            // Number format info is built once from all summaries, so every row in a column shares
            // one scale. The header reads each column's BiggestPower from it for the unit prefix.
            Dictionary<ColumnType, ColumnInfoForNumberFormat> columnTypeToColumnInfo = GetColumnInfoForNumberingFormat(intervalOrProbSummaryList);

            HashSet<string> uniqueGroupCodes = new HashSet<string>();
            HashSet<SyncInterval> uniqueSyncIntervals = new HashSet<SyncInterval>();



            bool isSwellParameterExists = false;
            bool notToShowTWColumn = false;
            bool isCapInd = false;

            //iterate over measured params and pick out those with swell events
            //add uniqueGroupCodes to the total code hashset
            for (int itr = 0; itr < summaryCount; itr++)
            {
                // Only the first parameter of each rule summary is inspected. First throws if that
                // summary's map is empty.
                MeasurementParameterBase msrParam = (from o in intervalOrProbSummaryList[itr].ParamToStatisticRes
                                                     select o.Key).First();

                // A half-cycle sag interval sets both flags. The flags are only passed on to
                // GetMsrPrmNameForTable, where they shape each row's name.
                if (msrParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Sag10msecHalfCycle)
                {
                    isSwellParameterExists = true;
                    notToShowTWColumn = true;
                }

                uniqueGroupCodes.Add(msrParam.GroupCode);
                uniqueSyncIntervals.Add(msrParam.SyncInterval);
            }

            // Mixed group codes set the same flag as a half-cycle interval, and mixed sync
            // intervals set notToShowTWColumn. For example, two summaries with different group
            // codes but one interval set only isSwellParameterExists.
            if (uniqueGroupCodes.Count > 1)
            {
                isSwellParameterExists = true;
            }
            if (uniqueSyncIntervals.Count > 1)
            {
                notToShowTWColumn = true;
            }

            // Cap/ind display depends only on the first code the set enumerates; a code that does
            // not parse as Group leaves isCapInd false. With zero summaries the set is empty and
            // First throws, so at least one summary is required.
            if (Enum.TryParse(uniqueGroupCodes.First(), out Group grp))
            {
                isCapInd = IsCapInd(grp);
            }

            // Only the first map entry's compliance range is used to measure the report length.
            Tuple<long, long> complianceTimes = complianceStatisticParamSummary.SyncIntervalToComplianceTimeRangeMap.First().Value;
            long start = complianceTimes.Item1;
            long end = complianceTimes.Item2;
            TimeRangeInTicks complianceTimeRange = new TimeRangeInTicks(start, end);
            bool isReportIsOneWeekLong = false;
            PQZTimeSpan timeDiff = new PQZTimeSpan(complianceTimeRange.EndTime - complianceTimeRange.StartTime);
            // The week check is an exact equality. A range that is not exactly seven days, even
            // slightly longer, leaves the flag false.
            if(timeDiff.TotalDays == 7)
            {
                isReportIsOneWeekLong = true;
            }


            // This second pass fixes the limit columns for the whole table. If any summary's first
            // statistic defines a high or low limit, every row gets that column pair, so the
            // columns line up even for rows without the limit.
            for (int itr = 0; itr < summaryCount; itr++)
            {
                StatisticSummary msrStatistic = (from o in intervalOrProbSummaryList[itr].ParamToStatisticRes
                                                 select o.Value).First();
                if (!float.IsNaN(msrStatistic.HighLimit.LimitDefinition))
                {
                    isExistMaxLimit = true;
                }
                if (!float.IsNaN(msrStatistic.LowLimit.LimitDefinition))
                {
                    isExistMinLimit = true;
                }
            }
            // Serves only as the out target of the presentation getters; each call overwrites it.
            RuleLimitTypeEnum limitType = default;

            StatisticSummary statisticSummary;
            for (int i_IntOrPrb = 0; i_IntOrPrb < summaryCount; i_IntOrPrb++)
            {
                foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> msrPrmToStats in intervalOrProbSummaryList[i_IntOrPrb].ParamToStatisticRes)
                {
                    //assignments
                    statisticSummary = msrPrmToStats.Value;

                    XRTableCell msrPrmValCell;
                    XRTableRow valuesRow = null;

                    // This is set to true for each visited pair before the skip check. After the
                    // loop it is true whenever any pair was reached, whatever value was passed in,
                    // and it controls the Time [%] header cell.
                    isPercentOfTimeNeeded = true;
                    // A statistic the parameter summary does not want shown gives no row, and it
                    // does not advance striping or width capture.
                    if(!complianceStatisticParamSummary.IsNeedToShowResult(statisticSummary.Result))
                    {
                        continue;
                    }


                    {
                        // These per-row flags become true when their column pair is emitted. They
                        // go false only when this row's limit has no definition, and a row left
                        // with both false is dropped below.
                        bool isMinLimitExist = false;
                        bool isMaxLimitExist = false;

                        ///Start of Iterating

                        valuesRow = new XRTableRow();

                        // Even counts take the even style and odd counts the odd one; both assign
                        // EvenStyleName. intervalHeaderStyle now holds the row style that the
                        // result cell receives.
                        if (curStyleRowCount % 2 == 0)
                        {
                            intervalHeaderStyle = evenRowsStyle;
                            valuesRow.EvenStyleName = evenRowsStyle.Name;
                        }
                        else
                        {
                            intervalHeaderStyle = oddRowsStyle;
                            valuesRow.EvenStyleName = oddRowsStyle.Name;
                        }


                        string msrPrmName = string.Empty;
                        MeasurementParameterBase msrPrm = msrPrmToStats.Key;
                        // Returns the row name and can switch isPhasseChannelNeeded by reference.
                        // The flag is read right after this call, and again when the header is
                        // built.
                        msrPrmName = GetMsrPrmNameForTable(msrPrm, isSwellParameterExists, notToShowTWColumn, isReportIsOneWeekLong, ref isPhasseChannelNeeded, baseReport);



                        if (isPhasseChannelNeeded)
                        {
                            msrPrmValCell = new XRTableCell();
                            msrPrmValCell.Text = msrPrmName;
                            msrPrmValCell.CanGrow = true;
                            // The name column's width is measured from the first kept row's text
                            // with the report graphics, plus 1. Later rows take columnsWidths[0],
                            // so a longer later name does not widen the column.
                            if (isFirstItr)
                            {
                                columnWidth = this.PrintingSystem.Graph.MeasureString(
                                    msrPrmValCell.Text,
                                    msrPrmValCell.Font
                                ).Width + 1;
                                msrPrmValCell.WidthF = columnWidth;
                                columnsWidths.Add(columnWidth);
                            }
                            else
                            {
                                msrPrmValCell.WidthF = columnsWidths[0];
                            }
                            valuesRow.Cells.Add(msrPrmValCell);
                        }
                        float timePercentLimit = intervalOrProbSummaryList[i_IntOrPrb].TimePercentLimit;
                        msrPrmValCell = new XRTableCell();
                        // The time limit is formatted as a percentage without a unit, using the
                        // configured percentage decimal places; the header cell carries the [%].
                        msrPrmValCell.Text = NumericFormatUtils.FormatPercentValueWithoutUnits(timePercentLimit, cultureInfoForNumberFormat, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        valuesRow.Cells.Add(msrPrmValCell);
                        if (isFirstItr)
                        {
                            columnsWidths.Add(msrPrmValCell.WidthF);
                        }

                        float minLimitDef = msrPrmToStats.Value.LowLimit.LimitDefinition;
                        //allocating table value cells
                        //here: for every measured parameter of the crnt xml group code
                        //writes the low limit and the min value if exist
                        if (isExistMinLimit)
                        {

                            isMinLimitExist = true;


                            // Both min cells are added before their text is set. This fixes their
                            // position right after the time cell, whichever branch fills them.
                            XRTableCell minLimitMsrCell = new XRTableCell();
                            XRTableCell minValMsrCell = new XRTableCell();


                            valuesRow.Cells.Add(minLimitMsrCell);
                            valuesRow.Cells.Add(minValMsrCell);

                            // The limit shown can be NaN even when LimitDefinition exists. With no
                            // definition, the cell shows No Limit but still shows the measured
                            // minimum. With a definition but no presentable value, both cells are
                            // blank. With a presentable limit, both values are shown.
                            float limitValue = msrPrmToStats.Value.LowLimit.GetLimitForPresentation(out limitType);
                            float msrMin = statisticSummary.GetMinValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);

                            if (float.IsNaN(limitValue))
                            {
                                if (float.IsNaN(msrPrmToStats.Value.LowLimit.LimitDefinition))
                                {
                                    isMinLimitExist = false;
                                    minLimitMsrCell.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_NoLimit", "No Limit");

                                    if (float.IsNaN(msrMin))
                                    {
                                        // A NaN measured minimum shows the translated Report
                                        // Duration Is Too Long only under the
                                        // EvaluationPeriodIsTooBigDBFailure status; otherwise the
                                        // cell stays blank.
                                        if (statisticSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                                        {
                                            minValMsrCell.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                                        }
                                        else
                                        {
                                            minValMsrCell.Text = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        UpdateTableCellVal(unitType, cultureInfoForNumberFormat, columnTypeToColumnInfo, isCapInd, minValMsrCell, msrMin, ColumnType.MinVal);
                                    }
                                }
                                else
                                {
                                    // The limit is defined but not presentable: both cells are
                                    // empty, yet isMinLimitExist stays true, so the row is kept.
                                    minLimitMsrCell.Text = string.Empty;
                                    minValMsrCell.Text = string.Empty;
                                }
                            }
                            else
                            {
                                // The limit uses the MinLimit column info, so it matches the unit
                                // prefix in that column's header.
                                UpdateTableCellVal(unitType, cultureInfoForNumberFormat, columnTypeToColumnInfo, isCapInd, minLimitMsrCell, limitValue, ColumnType.MinLimit);

                                if (float.IsNaN(msrMin))
                                {
                                    if (statisticSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                                    {
                                        minValMsrCell.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                                    }
                                    else
                                    {
                                        minValMsrCell.Text = string.Empty;
                                    }
                                }
                                else
                                {
                                    UpdateTableCellVal(unitType, cultureInfoForNumberFormat, columnTypeToColumnInfo, isCapInd, minValMsrCell, msrMin, ColumnType.MinVal);
                                }
                            }

                            // The widths are recorded in cell order, limit then value, to match
                            // the header's min pair.
                            if (isFirstItr)
                            {
                                columnsWidths.Add(minLimitMsrCell.WidthF);
                                columnsWidths.Add(minValMsrCell.WidthF);
                            }

                        }

                        float maxLimitDef = msrPrmToStats.Value.HighLimit.LimitDefinition;
                        //allocating table value cells
                        if (isExistMaxLimit)
                        {

                            // This block mirrors the min block for HighLimit and the measured
                            // maximum, and places the max pair after the min pair.
                            isMaxLimitExist = true;



                            XRTableCell maxLimitMsrCell = new XRTableCell();
                            valuesRow.Cells.Add(maxLimitMsrCell);
                            XRTableCell maxValMsrCell = new XRTableCell();
                            valuesRow.Cells.Add(maxValMsrCell);

                            float limitValue = msrPrmToStats.Value.HighLimit.GetLimitForPresentation(out limitType);
                            float msrMax = statisticSummary.GetMaxValForPresentation(out limitType, MinMaxTypeEnum.MeasuredMinMax);

                            if (float.IsNaN(limitValue))
                            {
                                // With no high-limit definition, this cell shows No Limit and the
                                // row may be dropped if the low side also had none.
                                if (float.IsNaN(msrPrmToStats.Value.HighLimit.LimitDefinition))
                                {
                                    isMaxLimitExist = false;
                                    maxLimitMsrCell.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_NoLimit", "No Limit");

                                    if (float.IsNaN(msrMax))
                                    {
                                        if (statisticSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                                        {
                                            maxValMsrCell.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                                        }
                                        else
                                        {
                                            maxValMsrCell.Text = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        UpdateTableCellVal(unitType, cultureInfoForNumberFormat, columnTypeToColumnInfo, isCapInd, maxValMsrCell, msrMax, ColumnType.MaxVal);
                                    }
                                }
                                else
                                {
                                    // The high limit is defined but not presentable: both cells
                                    // stay blank and the row still counts as having a limit.
                                    maxLimitMsrCell.Text = string.Empty;
                                    maxValMsrCell.Text = string.Empty;
                                }
                            }
                            else
                            {
                                UpdateTableCellVal(unitType, cultureInfoForNumberFormat, columnTypeToColumnInfo, isCapInd, maxLimitMsrCell, limitValue, ColumnType.MaxLimit);

                                if (float.IsNaN(msrMax))
                                {
                                    if (statisticSummary.ProbLowHighStatus == ComplianceResultEnum.EvaluationPeriodIsTooBigDBFailure)
                                    {
                                        maxValMsrCell.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_EvaluationPeriodIsTooBigDBFailure", "Report Duration Is Too Long");
                                    }
                                    else
                                    {
                                        maxValMsrCell.Text = string.Empty;
                                    }
                                }
                                else
                                {
                                    UpdateTableCellVal(unitType, cultureInfoForNumberFormat, columnTypeToColumnInfo, isCapInd, maxValMsrCell, msrMax, ColumnType.MaxVal);
                                }
                            }

                            if (isFirstItr)
                            {
                                columnsWidths.Add(maxLimitMsrCell.WidthF);
                                columnsWidths.Add(maxValMsrCell.WidthF);
                            }

                        }

                        // Built from the result, the result tag and both valid-data percentages,
                        // with the current row and its stripe style. The cell it returns supplies
                        // the last recorded column width.
                        XRTableCell msrResultCell = CommonReportRes.GetStatisticResCell(
                                                                                           baseReport,
                                                                                           valuesRow,
                                                                                           statisticSummary.Result,
                                                                                           complianceStatisticParamSummary.ResultTag,
                                                                                           statisticSummary.ValidDataPercent,
                                                                                           statisticSummary.ValidDataPercentByTarget,
                                                                                           limitNumOfDigitsAfterPointDouble,
                                                                                           intervalHeaderStyle,
                                                                                           preTranslationStr,
                                                                                           isShowPercentageInResult: isShowPercentageInResult
                                                                                       );

                        // A row with no defined limit on either side is dropped here; with no
                        // limit columns in the table, every row is. If it was the would-be first
                        // row, the captured widths are cleared and isFirstItr stays true, so the
                        // next kept row measures again.
                        if (!isMaxLimitExist && !isMinLimitExist)
                        {
                            if (isFirstItr)
                            {
                                columnsWidths.Clear();
                            }
                            continue;
                        }

                        if (isFirstItr)
                        {
                            columnsWidths.Add(msrResultCell.WidthF);
                            isFirstItr = false;
                        }

                        // The stripe counter advances only here, for rows that are kept.
                        curStyleRowCount++;
                        legendTable.Rows.Add(valuesRow);

                        ///End of Iterating
                    }
                }
            }

            // reg_min_done is never set, so the header is built exactly when columnsWidths is
            // non-empty, that is, when at least one data row was kept. Otherwise the table returns
            // with an empty header row.
            bool reg_min_done = false;
            int columnWidthsItr = 0;

            if (columnsWidths.Count > 0 && !reg_min_done)
            {
                // The header cells are appended in the capture order, and columnWidthsItr walks
                // columnsWidths one step per cell.
                if (isPhasseChannelNeeded)
                {
                    XRTableCell phaseChCell = new XRTableCell();
                    phaseChCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                    phaseChCell.WordWrap = true;
                    phaseChCell.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Phase_Channel", "Phase/Channel");
                    headerRow.Cells.Add(phaseChCell);
                    phaseChCell.WidthF = columnsWidths[columnWidthsItr];
                    columnWidthsItr++;
                }

                // Always true once any pair was visited, and every kept row has a time cell, so
                // this width slot exists.
                if (isPercentOfTimeNeeded)
                {
                    XRTableCell percentCell = new XRTableCell();
                    percentCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                    percentCell.WordWrap = true; ;
                    percentCell.Text = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Time_Percent", "Time [%]");
                    headerRow.Cells.Add(percentCell);
                    percentCell.WidthF = columnsWidths[columnWidthsItr];
                    columnWidthsItr++;
                }
                // With a unit and outside cap/ind mode, each title ends in brackets holding the
                // GetPrefixKey result for that column's BiggestPower followed by unitType. The
                // dictionary indexer throws KeyNotFoundException if that column type is missing.
                if (isExistMinLimit)
                {
                    XRTableCell regMinCell = new XRTableCell();
                    regMinCell.WordWrap = true;
                    if (!string.IsNullOrEmpty(unitType) && !isCapInd)
                    {

                        string regMinColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Reg_Min", "Regulation min");
                        string suffix = $"{NumericFormatUtils.GetPrefixKey(columnTypeToColumnInfo[ColumnType.MinLimit].BiggestPower)}{unitType}";
                        regMinCell.Text = $"{regMinColTitle}[{suffix}]";
                        regMinCell.WidthF = columnsWidths[columnWidthsItr];
                        regMinCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        columnWidthsItr++;
                        headerRow.Cells.Add(regMinCell);

                        regMinCell = new XRTableCell();
                        regMinCell.WordWrap = true;
                        regMinCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        string msrMinColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Msr_Min", "Measured min");
                        suffix = $"{NumericFormatUtils.GetPrefixKey(columnTypeToColumnInfo[ColumnType.MinVal].BiggestPower)}{unitType}";
                        regMinCell.Text = $"{msrMinColTitle}[{suffix}]";
                        regMinCell.WidthF = columnsWidths[columnWidthsItr];
                        columnWidthsItr++;
                        headerRow.Cells.Add(regMinCell);
                    }
                    else
                    {
                        // In cap/ind mode or with no unit, the titles stay plain, since cap/ind
                        // cells carry their own suffix from UpdateTableCellVal.
                        string regMinColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Reg_Min", "Regulation min");

                        regMinCell.Text = regMinColTitle;
                        regMinCell.WidthF = columnsWidths[columnWidthsItr];
                        regMinCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        columnWidthsItr++;
                        headerRow.Cells.Add(regMinCell);

                        regMinCell = new XRTableCell();
                        regMinCell.WordWrap = true;
                        string msrMinColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Msr_Min", "Measured min");
                        regMinCell.Text = msrMinColTitle;
                        regMinCell.WidthF = columnsWidths[columnWidthsItr];
                        regMinCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        columnWidthsItr++;
                        headerRow.Cells.Add(regMinCell);
                    }
                }
                // Mirrors the min header pair for the max columns, using the MaxLimit and MaxVal
                // column info.
                if (isExistMaxLimit)
                {
                    XRTableCell regMaxCell = new XRTableCell();
                    regMaxCell.WordWrap = true;
                    if (!string.IsNullOrEmpty(unitType) && !isCapInd)
                    {
                        string suffix = $"{NumericFormatUtils.GetPrefixKey(columnTypeToColumnInfo[ColumnType.MaxLimit].BiggestPower)}{unitType}";
                        string regMaxColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Reg_Max", "Regulation max");
                        regMaxCell.Text = $"{regMaxColTitle}[{suffix}]";
                        regMaxCell.WidthF = columnsWidths[columnWidthsItr];
                        regMaxCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        columnWidthsItr++;
                        headerRow.Cells.Add(regMaxCell);

                        regMaxCell = new XRTableCell();
                        regMaxCell.WordWrap = true;
                        regMaxCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        string msrMaxColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Msr_Max", "Measured max");
                        suffix = $"{NumericFormatUtils.GetPrefixKey(columnTypeToColumnInfo[ColumnType.MaxVal].BiggestPower)}{unitType}";
                        regMaxCell.Text = $"{msrMaxColTitle}[{suffix}]";
                        regMaxCell.WidthF = columnsWidths[columnWidthsItr];
                        columnWidthsItr++;
                        headerRow.Cells.Add(regMaxCell);
                    }
                    else
                    {
                        string regMaxColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Reg_Max", "Regulation max");
                        regMaxCell.Text = regMaxColTitle;
                        regMaxCell.WidthF = columnsWidths[columnWidthsItr];
                        regMaxCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        columnWidthsItr++;
                        headerRow.Cells.Add(regMaxCell);

                        regMaxCell = new XRTableCell();
                        regMaxCell.WordWrap = true;
                        string msrMaxColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Msr_Max", "Measured max");
                        regMaxCell.Text = msrMaxColTitle;
                        regMaxCell.WidthF = columnsWidths[columnWidthsItr];
                        regMaxCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        columnWidthsItr++;
                        headerRow.Cells.Add(regMaxCell);
                    }
                }
                // The result column is always last and takes the final recorded width.
                XRTableCell resultCell = new XRTableCell();
                resultCell.WordWrap = true;
                string resultColTitle = baseReport.TranslateOrSetDefault($"{preTranslationStr}_Result", "Result [% within the limits]");
                resultCell.Text = resultColTitle;
                resultCell.WidthF = columnsWidths[columnWidthsItr];
                resultCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                columnWidthsItr++;
                headerRow.Cells.Add(resultCell);
            }

            // EndInit closes the BeginInit batch, after the data rows and the header cells are all
            // in place.
            legendTable.EndInit();
            return legendTable;
        }


        /// <summary>
        /// Every call site passes isCapInd as the fourth argument. When it is false, the value is
        /// formatted with unitType through the column's shared number info. When it is true, the
        /// value goes through the cap/ind path below.
        /// </summary>
        private void UpdateTableCellVal(string unitType, CultureInfo cultureInfoForNumberFormat, Dictionary<ColumnType, ColumnInfoForNumberFormat> columnTypeToColumnInfo, bool isNeedToDisplayUnitsInTableCellsPF, XRTableCell msrValueCell, float msrValue, ColumnType columnType)
        {
            if (!isNeedToDisplayUnitsInTableCellsPF)
            {
                msrValueCell.Text = GetFormatedValue(columnTypeToColumnInfo[columnType], msrValue, unitType, cultureInfoForNumberFormat);
            }
            else
            {
                // The suffix starts as unitType and NormalizeToCapInd rewrites both it and the
                // number. The normalized value is formatted with that suffix as its unit, and the
                // suffix is then also appended after a space.
                string suffixStr = unitType;
                double numToShowOnAxisInCapInd = msrValue;
                CommonChartUtils.NormalizeToCapInd(ref suffixStr, ref numToShowOnAxisInCapInd, PowerFactorDisplayModeEnum.CapInd, false);
                msrValueCell.Text =
                    GetFormatedValue(columnTypeToColumnInfo[columnType], (float)numToShowOnAxisInCapInd, suffixStr, cultureInfoForNumberFormat)
                    + " " + suffixStr;
            }
        }
    }
}
