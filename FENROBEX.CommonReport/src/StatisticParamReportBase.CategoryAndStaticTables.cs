/*
 * Builds parts of a DevExpress report's detail band: a category compliance table with one row per
 * displayed measurement parameter, and a static table filled from a DataTable. Both tables span
 * _pageWidth and are placed at the running vertical position DetailBandPostionY. The category
 * table first scans every rule summary to decide how parameter names are labelled, then adds the
 * data rows, and only afterwards builds the header cells from the widths recorded on the first
 * data row. Number formatting is prepared up front: a per-column pass finds the largest value and
 * its limit type and derives a power of ten from it. GetFormatedValue and the header's unit prefix
 * both use that power, so every value in a column shares one scale, while SetColumnUnitType
 * records whether a column is shown as a percentage or as absolute values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using FENROBEX.AddOn.Views;
using FENROBEX.CommonReport.Enums;
using FENROBEX.CommonTask;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using TelroLor;


namespace FENROBEX.CommonReport
{
    public partial class StatisticParamReportBase : XtraReport
    {
        /// <summary>
        /// Builds a table of up to three columns (an optional parameter label, the measured maximum
        /// and the result) for the category summaries and adds it to the Detail band at
        /// DetailBandPostionY. It does not advance DetailBandPostionY itself. The header row is
        /// added first but filled last, because its cell widths are copied from the first displayed
        /// data row. If no summary passes IsNeedToShowResult, the table holds only an empty header
        /// row.
        /// </summary>
        protected virtual XRTable AddCategoryTable(string unitType, string limitNumOfDigitsAfterPointDouble, List<ComplianceStatisticRuleSummary> categorySummaryList,
                                                   ComplianceStatisticParamSummary complianceStatisticParamSummary, bool isPercentOfTimeNeeded, string preTranslationStr, BaseReportTask baseReport)
        {
            // If the style container lacks this key, headerStyle stays null and the header row
            // gets no style.
            XRControlStyle headerStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out headerStyle);

            XRTable complianceTableWithRules = new XRTable();
            Detail.Controls.Add(complianceTableWithRules);

            complianceTableWithRules.TextAlignment = TextAlignment.MiddleLeft;
            complianceTableWithRules.KeepTogether = true;
            complianceTableWithRules.CanGrow = true;
            complianceTableWithRules.Borders = BorderSide.Left | BorderSide.Right | BorderSide.Top | BorderSide.Bottom;
            // Width and location are set, and all rows and cells are added, between BeginInit and
            // EndInit; EndInit is called just before the method returns.
            complianceTableWithRules.BeginInit();
            complianceTableWithRules.WidthF = _pageWidth;
            complianceTableWithRules.LocationF = new PointF(0, DetailBandPostionY);

            // Added as the first row so it stays above the data rows, although its cells are only
            // created after the data loop.
            XRTableRow complianceTableHeaderRow = new XRTableRow();
            complianceTableWithRules.Rows.Add(complianceTableHeaderRow);
            complianceTableHeaderRow.Styles.Style = headerStyle;

            // Resets the Detail band's own location to its origin; the table's place inside the
            // band comes from LocationF above.
            Detail.LocationFloat = new DevExpress.Utils.PointFloat(0, 0);

            // isLeftColumnNeeded is updated by reference in GetMsrPrmNameForTable.
            // isFilterColumnsEqualWidth is true only until the first displayed row has been built,
            // and columnsWidth collects that row's cell widths in column order for the header.
            bool isLeftColumnNeeded = false;
            bool isFilterColumnsEqualWidth = true;
            List<float> columnsWidth = new List<float>();

            // Both row styles must be present, because their Name is read for every displayed row;
            // a missing entry stays null and fails there.
            XRControlStyle tableColumnEvenStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out tableColumnEvenStyle);
            XRControlStyle tableColumnOddStyle;
            CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out tableColumnOddStyle);

            int currentRowIndex = 0;
            int totalComplianceStatisticRuleSummaryCount = categorySummaryList.Count;

            IFormatProvider cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // Scans all summaries before any row is built so the MaxVal column's power of ten is
            // known in advance; the same entry scales each value and supplies the unit prefix in
            // the header.
            Dictionary<ColumnType, ColumnInfoForNumberFormat> columnInfoForNumberFormat = GetColumnInfoForCategoryNumberingFormat(categorySummaryList);

            HashSet<string> engineesDesignationSet = new HashSet<string>();

            HashSet<SyncInterval> syncIntervalSet = new HashSet<SyncInterval>();

            // Labels need the group code when any parameter is interval-aggregated or the
            // parameters span more than one group code. They need the synchronization when any
            // parameter is interval-aggregated or there is more than one distinct sync interval.
            bool isNeedToShowEngineeNames = false;
            bool isNeedToShowSynchronization = false;
            // is there more then one group and synchronization type 

            for (int r = 0; r < totalComplianceStatisticRuleSummaryCount; r++)
            {
                // Only the first parameter of each summary is inspected, and First() throws on a
                // summary whose ParamToStatisticRes is empty.
                MeasurementParameterBase currMsrPrm = categorySummaryList[r].ParamToStatisticRes.First().Key;
                SyncInterval interval = currMsrPrm.SyncInterval;
                if(interval.SyncIntervalEnum == Data.Measurements.Enums.IntervalSynchronized.IntervalAggregated)
                {
                    isNeedToShowEngineeNames = true;
                    isNeedToShowSynchronization = true;
                }
                engineesDesignationSet.Add(currMsrPrm.GroupCode);
                syncIntervalSet.Add(currMsrPrm.SyncInterval);
            }

            // Example: group codes A, A, B give a set of two, so names are shown; A, A, A give a
            // set of one and leave the flag as the loop set it.
            if (1 < engineesDesignationSet.Count)
            {
                isNeedToShowEngineeNames = true;
            }
            if(1 < syncIntervalSet.Count)
            {
                isNeedToShowSynchronization = true;
            }

            // Only the first entry of the map defines the time range, and an empty map makes
            // First() throw.
            Tuple<long, long> startEndTime = complianceStatisticParamSummary.SyncIntervalToComplianceTimeRangeMap.First().Value;
            long start = startEndTime.Item1;
            long end = startEndTime.Item2;

            TimeRangeInTicks parsedTimeRange = new TimeRangeInTicks(start, end);

            bool isLastWeek = false;
            PQZTimeSpan timeSpan = new PQZTimeSpan(parsedTimeRange.EndTime - parsedTimeRange.StartTime);

            // Only a span of exactly seven days sets isLastWeek; six days and 23 hours, or eight
            // days, leave it false. The flag is passed on to GetMsrPrmNameForTable.
            if (timeSpan.TotalDays == 7)
            {
                isLastWeek = true;
            }
            for (int r = 0; r < totalComplianceStatisticRuleSummaryCount; r++)
            {
                foreach (var keyValPair in categorySummaryList[r].ParamToStatisticRes)
                {
                    var stasticSummary = keyValPair.Value;

                    XRTableCell currentCell;

                    XRTableRow row = null;

                    isPercentOfTimeNeeded = true;

                    // A rejected result produces no row and does not advance currentRowIndex, so
                    // the even/odd alternation counts only displayed rows.
                    if (complianceStatisticParamSummary.IsNeedToShowResult(stasticSummary.Result))
                    {
                        row = new XRTableRow();

                        // From here on headerStyle holds the current row's style and is handed to
                        // GetStatisticResCell, so the result cell follows the even/odd pattern.
                        // Example: the first displayed row (index 0) gets the even style and the
                        // second gets the odd style.
                        if (currentRowIndex % 2 == 0)
                        {
                            headerStyle = tableColumnEvenStyle;
                            row.EvenStyleName = tableColumnEvenStyle.Name;
                        }
                        else
                        {
                            headerStyle = tableColumnOddStyle;
                            row.EvenStyleName = tableColumnOddStyle.Name;
                        }

                        string measureParamButtonText = string.Empty;
                        MeasurementParameterBase currentMeasurementParameter = keyValPair.Key;

                        // May switch isLeftColumnNeeded on through the ref argument. The header's
                        // decision to add a Phase/Channel cell uses whatever value the flag holds
                        // after the last row.
                        measureParamButtonText = GetMsrPrmNameForTable(currentMeasurementParameter, isNeedToShowEngineeNames, isNeedToShowSynchronization,
                                                                        isLastWeek, ref isLeftColumnNeeded, baseReport);

                        if (isLeftColumnNeeded)
                        {
                            currentCell = new XRTableCell();
                            currentCell.Text = measureParamButtonText;
                            currentCell.CanGrow = true;

                            // On the first displayed row the label cell is sized to its measured
                            // text width plus one unit, and that width becomes columnsWidth[0].
                            // Later rows reuse it so every label cell has the same width as the
                            // header cell.
                            if (isFilterColumnsEqualWidth)
                            {
                                currentCell.WidthF = PrintingSystem.Graph.MeasureString(currentCell.Text, currentCell.Font).Width + 1;
                                columnsWidth.Add(currentCell.WidthF);
                            }
                            else
                            {
                                currentCell.WidthF = columnsWidth[0];
                            }

                            row.Cells.Add(currentCell);
                        }

                        #region Column 2 - Measured max value
                        XRTableCell currentCell2 = new XRTableCell();
                        row.Cells.Add(currentCell2);

                        float msrVal = stasticSummary.MeasuredMaxVal;
                        // NaN marks a missing maximum and is shown as an empty cell instead of
                        // being formatted.
                        if (!float.IsNaN(msrVal))
                        {
                            // The cast requires GetCulture to return a CultureInfo instance;
                            // otherwise it throws InvalidCastException.
                            currentCell2.Text = GetFormatedValue(columnInfoForNumberFormat[ColumnType.MaxVal], msrVal, unitType, (CultureInfo)cultureInfo );
                        }
                        else
                        {
                            currentCell2.Text = string.Empty;
                        }

                        // The width recorded here is the cell's width as it stands, not a measured
                        // text width.
                        if (isFilterColumnsEqualWidth)
                        {
                            columnsWidth.Add(currentCell2.WidthF);
                        }
                        #endregion

                        #region Column 3 - Result
                        // The row and the style chosen above are passed in; here only the returned
                        // cell's width is used, for the header.
                        XRTableCell resultTableCell = CommonReportRes.GetStatisticResCell(baseReport, row, stasticSummary.Result,
                                                                      complianceStatisticParamSummary.ResultTag, stasticSummary.ValidDataPercent, stasticSummary.ValidDataPercentByTarget,
                                                                      limitNumOfDigitsAfterPointDouble,
                                                                      headerStyle, preTranslationStr, true);
                        if (isFilterColumnsEqualWidth)
                        {
                            columnsWidth.Add(resultTableCell.WidthF);
                        }
                        #endregion

                        // From here on no widths are recorded, so columnsWidth holds exactly the
                        // widths of the first displayed row.
                        if (isFilterColumnsEqualWidth)
                        {
                            isFilterColumnsEqualWidth = false;
                        }

                        currentRowIndex++;
                        complianceTableWithRules.Rows.Add(row);
                    }
                }
            }

            // columnNum walks columnsWidth in the order the first data row recorded its widths, so
            // each header cell takes the width of the cell below it.
            bool isHeaderVisible = false;
            int columnNum = 0;
            // Create Filter Headers
            if ((0 < columnsWidth.Count) && !isHeaderVisible)
            {
                // Reached only when at least one data row was displayed, since columnsWidth is
                // filled only then.
                XRTableCell currentCell;
                // Column 1 - Phase/channel designation
                if (isLeftColumnNeeded)
                {
                    currentCell = new XRTableCell();
                    currentCell.TextAlignment = TextAlignment.MiddleLeft;
                    currentCell.WordWrap = true;
                    // Each translation key is preTranslationStr plus a fixed suffix, and the
                    // English text is used when no translation exists.
                    currentCell.Text = baseReport.TranslateOrSetDefault(preTranslationStr + "_Phase_Channel", "Phase/Channel");
                    complianceTableHeaderRow.Cells.Add(currentCell);
                    currentCell.WidthF = columnsWidth[columnNum];
                    columnNum++;
                }

                // Column 2 - Measured max 
                if (!string.IsNullOrEmpty(unitType))
                {
                    currentCell = new XRTableCell();
                    currentCell.WordWrap = true;
                    currentCell.TextAlignment = TextAlignment.MiddleLeft;
                    string maxValTitle = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                    // The unit is the prefix key for the MaxVal column's biggest power followed by
                    // unitType, matching the scale GetFormatedValue applied to each value, giving
                    // a title such as "Measured max[" + prefix + unitType + "]".
                    string measUnit = NumericFormatUtils.GetPrefixKey(columnInfoForNumberFormat[ColumnType.MaxVal].BiggestPower) + unitType;
                    currentCell.Text = maxValTitle + "[" + measUnit + "]";
                    currentCell.WidthF = columnsWidth[columnNum];
                    columnNum++;
                    complianceTableHeaderRow.Cells.Add(currentCell);
                }
                else
                {
                    // Without a unit type the title is shown alone, with no bracketed unit.
                    currentCell = new XRTableCell();
                    currentCell.WordWrap = true;
                    string maxValTitle = baseReport.TranslateOrSetDefault(preTranslationStr + "_Msr_Max", "Measured max");
                    currentCell.Text = maxValTitle;
                    currentCell.WidthF = columnsWidth[columnNum];
                    currentCell.TextAlignment = TextAlignment.MiddleLeft;
                    columnNum++;
                    complianceTableHeaderRow.Cells.Add(currentCell);
                }

                // Column 3 - Result 
                currentCell = new XRTableCell();
                currentCell.WordWrap = true;
                string resultTitle = baseReport.TranslateOrSetDefault(preTranslationStr + "_Category_Result", "Result");
                currentCell.Text = resultTitle;
                currentCell.WidthF = columnsWidth[columnNum];
                currentCell.TextAlignment = TextAlignment.MiddleLeft;
                columnNum++;
                complianceTableHeaderRow.Cells.Add(currentCell);
            }

            complianceTableWithRules.EndInit();

            return complianceTableWithRules;
        }


        /// <summary>
        /// Places an optional title label and then a bordered table filled from staticDataTable at
        /// DetailBandPostionY. It advances that position past each of them so the next control
        /// starts below.
        /// </summary>
        public XRTable AddStaticTable(DataTable staticDataTable, string staticTableHeader, string chartTitle, string preTranslationStr, BaseReportTask baseReport)
        {
            // A null title adds no label and leaves DetailBandPostionY unchanged, whereas an empty
            // string still adds a label.
            if (chartTitle != null)
            {
                XRLabel currChartTitle = new XRLabel();
                currChartTitle.WidthF = _pageWidth;
                currChartTitle.LocationF = new PointF(0, DetailBandPostionY);
                Detail.Controls.Add(currChartTitle);
                currChartTitle.Text = chartTitle;
                XRControlStyle currChartTitleStyle;
                CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TitleStyle, out currChartTitleStyle);
                currChartTitle.Styles.Style = currChartTitleStyle;

                // Moves the position below the label with a 4-unit gap so the table does not
                // overlap it.
                DetailBandPostionY += currChartTitle.HeightF + 4;
            }
            XRTable staticTable = new XRTable();
            Detail.Controls.Add(staticTable);

            staticTable.TextAlignment = TextAlignment.MiddleLeft;
            staticTable.KeepTogether = true;
            staticTable.CanGrow = true;
            staticTable.Borders = BorderSide.Left | BorderSide.Right | BorderSide.Top | BorderSide.Bottom;
            staticTable.BeginInit();
            staticTable.WidthF = _pageWidth;
            staticTable.LocationF = new PointF(0, DetailBandPostionY);

            // Rows are filled by the static helper on EventParamReportBase, which is passed this
            // report; this class's own AddRowsToStaticTable is not called here.
            EventParamReportBase.AddRowsToStaticTable(staticDataTable, staticTableHeader, baseReport, this, staticTable);

            staticTable.EndInit();

            // Advances past the table with a 14-unit gap before the next control; HeightF is read
            // after EndInit.
            DetailBandPostionY += staticTable.HeightF + 14;
            return staticTable;
        }

        /// <summary>
        /// Appends a header row to staticTable, followed by one table row per DataTable row with
        /// one cell per column. It does not set the table's size or position.
        /// </summary>
        public void AddRowsToStaticTable(DataTable staticDataTable, string staticTableHeader, BaseReportTask baseReport, XRTable staticTable)
        {
            // The header row is always added, and it has no cells when the header text is null or
            // empty.
            XRTableRow staticTableHeaderRow = new XRTableRow();
            staticTable.Rows.Add(staticTableHeaderRow);
            staticTableHeaderRow.TextAlignment = TextAlignment.MiddleLeft;
            staticTableHeaderRow.Borders = BorderSide.Left | BorderSide.Right | BorderSide.Top | BorderSide.Bottom;

            if (!string.IsNullOrEmpty(staticTableHeader))
            {
                XRTableCell staticTableHeaderRowCell = new XRTableCell();
                // The header text serves as both translation key and default, so text with no
                // translation is shown as is.
                staticTableHeaderRowCell.Text = baseReport.TranslateOrSetDefault(staticTableHeader, staticTableHeader);
                staticTableHeaderRowCell.WordWrap = true;
                staticTableHeaderRowCell.Multiline = true;
                staticTableHeaderRowCell.TextAlignment = TextAlignment.MiddleLeft;
                staticTableHeaderRow.Cells.Add(staticTableHeaderRowCell);
            }

            DataRowCollection staticDataTableRowCollection = staticDataTable.Rows;

            // Each row gets one cell per DataTable column, so an empty DataTable yields only the
            // header row.
            for (int rowIndex = 0; rowIndex < staticDataTable.Rows.Count; rowIndex++)
            {
                XRTableRow staticTableRow = new XRTableRow();
                staticTable.Rows.Add(staticTableRow);

                for (int colIndex = 0; colIndex < staticDataTable.Columns.Count; colIndex++)
                {
                    // DBNull values become an empty string through ToString. Like the header, each
                    // cell value is looked up as a translation key with itself as the fallback.
                    string rowValue = staticDataTableRowCollection[rowIndex][colIndex].ToString();

                    XRTableCell staticTableRowCell = new XRTableCell();
                    staticTableRow.Cells.Add(staticTableRowCell);
                    staticTableRowCell.TextAlignment = TextAlignment.MiddleLeft;
                    staticTableRowCell.Text = baseReport.TranslateOrSetDefault((string)rowValue, (string)rowValue);
                    staticTableRowCell.Multiline = true;
                    staticTableRowCell.CanGrow = true;
                }
            }
        }

        /// <summary>
        /// For a list of rule summaries, finds the largest presented value in each of four columns
        /// (max limit, min limit, min value, max value) and the limit type of the value that set
        /// it. It then derives each column's power of ten from that largest value. ResultPercent is
        /// created but never updated and gets no power.
        /// </summary>
        protected Dictionary<ColumnType, ColumnInfoForNumberFormat> GetColumnInfoForNumberingFormat(
           List<ComplianceStatisticRuleSummary> complianceStatisticRuleSummaryList)
        {
            int totalComplianceStatisticRuleSummaryCount = complianceStatisticRuleSummaryList.Count;
            Dictionary<ColumnType, ColumnInfoForNumberFormat> columnTypeToColumnInfo = new Dictionary<ColumnType, ColumnInfoForNumberFormat>();

            columnTypeToColumnInfo[ColumnType.MaxLimit] = new ColumnInfoForNumberFormat();
            columnTypeToColumnInfo[ColumnType.MaxVal] = new ColumnInfoForNumberFormat();
            columnTypeToColumnInfo[ColumnType.MinLimit] = new ColumnInfoForNumberFormat();
            columnTypeToColumnInfo[ColumnType.MinVal] = new ColumnInfoForNumberFormat();
            columnTypeToColumnInfo[ColumnType.ResultPercent] = new ColumnInfoForNumberFormat();

            // Reused as the out argument of each presentation call below, so it holds the limit
            // type belonging to the value just read.
            RuleLimitTypeEnum ruleLimitType;
            for (int r = 0; r < totalComplianceStatisticRuleSummaryCount; r++)
            {
                foreach (var keyValPair in complianceStatisticRuleSummaryList[r].ParamToStatisticRes)
                {
                    var stasticSummary = keyValPair.Value;

                    // A value updates the column only if it is not NaN and exceeds the current
                    // BiggestNum. Example: max values 230, 400 and 12 leave BiggestNum at 400 with
                    // the limit type of the 400 entry; the type of a smaller value is never
                    // recorded.
                    float ruleHighLimit = stasticSummary.HighLimit.GetLimitForPresentation(out ruleLimitType);
                    if (!float.IsNaN(ruleHighLimit) && (columnTypeToColumnInfo[ColumnType.MaxLimit].BiggestNum < ruleHighLimit))
                    {
                        SetColumnUnitType(columnTypeToColumnInfo, ruleLimitType, ColumnType.MaxLimit);
                        columnTypeToColumnInfo[ColumnType.MaxLimit].BiggestNum = ruleHighLimit;
                    }


                    // For the low limit, too, the largest value is kept, not the smallest.
                    float ruleLowLimit = stasticSummary.LowLimit.GetLimitForPresentation(out ruleLimitType);
                    if (!float.IsNaN(ruleLowLimit) && (columnTypeToColumnInfo[ColumnType.MinLimit].BiggestNum < ruleLowLimit))
                    {
                        SetColumnUnitType(columnTypeToColumnInfo, ruleLimitType, ColumnType.MinLimit);
                        columnTypeToColumnInfo[ColumnType.MinLimit].BiggestNum = ruleLowLimit;
                    }

                    // Both measured extremes are read with
                    // MinMaxTypeEnum.SelectedForNominalVoltages.
                    float msrMinVal = stasticSummary.GetMinValForPresentation(out ruleLimitType, MinMaxTypeEnum.SelectedForNominalVoltages);
                    if (!float.IsNaN(msrMinVal) && (columnTypeToColumnInfo[ColumnType.MinVal].BiggestNum < msrMinVal))
                    {
                        SetColumnUnitType(columnTypeToColumnInfo, ruleLimitType, ColumnType.MinVal);
                        columnTypeToColumnInfo[ColumnType.MinVal].BiggestNum = msrMinVal;
                    }

                    float msrMaxVal = stasticSummary.GetMaxValForPresentation(out ruleLimitType, MinMaxTypeEnum.SelectedForNominalVoltages);
                    if (!float.IsNaN(msrMaxVal) && (columnTypeToColumnInfo[ColumnType.MaxVal].BiggestNum < msrMaxVal))
                    {
                        SetColumnUnitType(columnTypeToColumnInfo, ruleLimitType, ColumnType.MaxVal);
                        columnTypeToColumnInfo[ColumnType.MaxVal].BiggestNum = msrMaxVal;
                    }
                }
            }
            // Powers are computed once, after the scan; if no value updated a column, its power
            // comes from the BiggestNum that ColumnInfoForNumberFormat starts with.
            columnTypeToColumnInfo[ColumnType.MaxVal].BiggestPower = NumericFormatUtils.GetValuePower(columnTypeToColumnInfo[ColumnType.MaxVal].BiggestNum);
            columnTypeToColumnInfo[ColumnType.MaxLimit].BiggestPower = NumericFormatUtils.GetValuePower(columnTypeToColumnInfo[ColumnType.MaxLimit].BiggestNum);
            columnTypeToColumnInfo[ColumnType.MinVal].BiggestPower = NumericFormatUtils.GetValuePower(columnTypeToColumnInfo[ColumnType.MinVal].BiggestNum);
            columnTypeToColumnInfo[ColumnType.MinLimit].BiggestPower = NumericFormatUtils.GetValuePower(columnTypeToColumnInfo[ColumnType.MinLimit].BiggestNum);

            return columnTypeToColumnInfo;
        }

        /// <summary>
        /// Category variant: uses the raw MeasuredMaxVal and MeasuredMinVal of each summary,
        /// ignores limits, and marks every updated column as absolute values. Only the MaxVal,
        /// MinVal and ResultPercent entries exist, so asking this map for MaxLimit or MinLimit
        /// throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<ColumnType, ColumnInfoForNumberFormat> GetColumnInfoForCategoryNumberingFormat(
         List<ComplianceStatisticRuleSummary> complianceStatisticRuleSummaryList)
        {
            int totalComplianceStatisticRuleSummaryCount = complianceStatisticRuleSummaryList.Count;
            Dictionary<ColumnType, ColumnInfoForNumberFormat> columnTypeToColumnInfo = new Dictionary<ColumnType, ColumnInfoForNumberFormat>();

            columnTypeToColumnInfo[ColumnType.MaxVal] = new ColumnInfoForNumberFormat();
            columnTypeToColumnInfo[ColumnType.MinVal] = new ColumnInfoForNumberFormat();
            columnTypeToColumnInfo[ColumnType.ResultPercent] = new ColumnInfoForNumberFormat();

            for (int r = 0; r < totalComplianceStatisticRuleSummaryCount; r++)
            {
                foreach (var keyValPair in complianceStatisticRuleSummaryList[r].ParamToStatisticRes)
                {
                    var stasticSummary = keyValPair.Value;

                    float msrMaxVal = stasticSummary.MeasuredMaxVal;
                    if (!float.IsNaN(msrMaxVal) && (columnTypeToColumnInfo[ColumnType.MaxVal].BiggestNum < msrMaxVal))
                    {
                        SetColumnUnitType(columnTypeToColumnInfo, RuleLimitTypeEnum.AbsoluteValue, ColumnType.MaxVal);
                        columnTypeToColumnInfo[ColumnType.MaxVal].BiggestNum = msrMaxVal;
                    }

                    // As with the maximum, the largest of the minimum values is kept.
                    float msrMinVal = stasticSummary.MeasuredMinVal;
                    if (!float.IsNaN(msrMinVal) && (columnTypeToColumnInfo[ColumnType.MinVal].BiggestNum < msrMinVal))
                    {
                        SetColumnUnitType(columnTypeToColumnInfo, RuleLimitTypeEnum.AbsoluteValue, ColumnType.MinVal);
                        columnTypeToColumnInfo[ColumnType.MinVal].BiggestNum = msrMinVal;
                    }
                }
            }
            columnTypeToColumnInfo[ColumnType.MaxVal].BiggestPower = NumericFormatUtils.GetValuePower(columnTypeToColumnInfo[ColumnType.MaxVal].BiggestNum);
            columnTypeToColumnInfo[ColumnType.MinVal].BiggestPower = NumericFormatUtils.GetValuePower(columnTypeToColumnInfo[ColumnType.MinVal].BiggestNum);

            return columnTypeToColumnInfo;
        }

        /// <summary>
        /// Formats a value without its unit for a table cell. A percent column, or a unitType of
        /// "%", gets percentage formatting with the configured percentage decimal places; any other
        /// value is scaled by the column's BiggestPower and uses the configured number decimal
        /// places.
        /// </summary>
        protected string GetFormatedValue(ColumnInfoForNumberFormat columnInfoForNumberFormat, float value, string unitType, CultureInfo cultureInfo)
        {
            if (columnInfoForNumberFormat.RuleLimitType == RuleLimitTypeEnum.Percent || unitType == "%")
            {
                return NumericFormatUtils.FormatPercentValueWithoutUnits(value, cultureInfo,
                                                      LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
            }

            // Scaling by the column's power, not by each value's own, keeps every cell in the
            // column on the prefix shown in the header.
            return NumericFormatUtils.FormatValueWithoutUnits(value, cultureInfo, columnInfoForNumberFormat.BiggestPower,
                                                                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, false);
        }

        /// <summary>
        /// Stores the limit type on the column's entry: Percent stays Percent and every other value
        /// becomes AbsoluteValue. The entry must already exist in the dictionary, or the indexer
        /// throws.
        /// </summary>
        protected void SetColumnUnitType(Dictionary<ColumnType, ColumnInfoForNumberFormat> columnTypeToColumnInfo, RuleLimitTypeEnum ruleLimitType, ColumnType columnType)
        {
            switch (ruleLimitType)
            {
                case RuleLimitTypeEnum.Percent:
                    columnTypeToColumnInfo[columnType].RuleLimitType = RuleLimitTypeEnum.Percent;
                    break;
                case RuleLimitTypeEnum.AbsoluteValue:
                    columnTypeToColumnInfo[columnType].RuleLimitType = RuleLimitTypeEnum.AbsoluteValue;
                    break;
                // Any limit type not listed above falls back to AbsoluteValue, so a column is
                // shown as a percentage only for an explicit Percent.
                default:
                    columnTypeToColumnInfo[columnType].RuleLimitType = RuleLimitTypeEnum.AbsoluteValue;
                    break;
            }
        }
    }
}
