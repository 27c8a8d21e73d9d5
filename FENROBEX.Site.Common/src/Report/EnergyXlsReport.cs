/*
 * Builds an Excel workbook through COM interop with one worksheet per node. Each sheet gets a
 * header block and, when the node's P_IN meter has tariffs, four tables: an editable tariff price
 * list, total energy, monthly energy and daily energy. Create calls CreateWorkbook and then
 * AddNodeDataToSheet for each node, which places every table at fixed row offsets. The price list
 * must be written first on each sheet because it sets _PriceFirstRowValue. The other tables use
 * that row to build formulas that multiply energy cells by the price cells, so totals recalculate
 * when a user types prices. Callers run Create, then Show or Save, then Close.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using System.Drawing;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Site.EnergyCollections;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.Common.Report
{
    /// <summary>
    /// Holds one Excel application and one workbook for its whole lifetime; Close quits Excel and
    /// releases both COM objects, and it needs Create to have run first.
    /// </summary>
    public class EnergyXlsReport
    {
        /// <summary>
        /// Number format that InsertText applies to every cell it writes, except the literal text
        /// "0"; it shows four decimal places.
        /// </summary>
        const string FLOAT_NUMBERS_FORAMT = "0.0000";

        Microsoft.Office.Interop.Excel.Application _ExcelApp;
        Workbook _ExcelWorkbook;
        /// <summary>
        /// Tariff and price columns are 1-based Excel indexes, H and I. This keeps the price list
        /// to the right of the A to D total energy table, which shares its rows.
        /// </summary>
        int _TariffColumn = 8;
        int _PriceColumn = 9;
        int _PriceFirstRowValue = 0;

        private Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> NodeTariffEnergyMeterCollection { get; set; }
        private string SiteName { get; set; }
        private DateTime StartTime { get; set; }
        private DateTime EndTime { get; set; }
        private TimeSpan GMT { get; set; }

        public EnergyXlsReport(string site, Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> siteTariffEnergyMeter, DateTime startTime, DateTime endTime, TimeSpan gMT)
        {
            // Starts an Excel instance through COM; it stays hidden until Show is called.
            _ExcelApp = new ApplicationClass();
            SiteName = site;
            NodeTariffEnergyMeterCollection = siteTariffEnergyMeter;
            StartTime = startTime;
            EndTime = endTime;
            GMT = gMT;
        }

        public void Show()
        {
            _ExcelApp.Visible = true;
        }

        public void Save(string FilePath)
        {
            // Writes a copy to FilePath without changing the open workbook's own saved state,
            // which is why Close can discard the workbook with false.
            _ExcelWorkbook.SaveCopyAs(FilePath);
        }

        public void Create()
        {
            CreateWorkbook();

            int i = 1;
            Worksheet currentSheet;
            foreach (KeyValuePair<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> item in NodeTariffEnergyMeterCollection)
            {
                // Sheets are indexed from 1, and CreateWorkbook added one sheet per node, so sheet
                // i exists for the i-th node in dictionary enumeration order.
                currentSheet = (Worksheet)_ExcelWorkbook.Sheets[i];

                currentSheet.Columns.AutoFit();
                // The node key becomes the sheet name, so keys must be valid Excel sheet names.
                currentSheet.Name = item.Key;

                AddNodeDataToSheet(currentSheet, item.Key, item.Value);

                i++;
            }
        }

        public void Close()
        {
            // Closes without saving, since Save only writes a copy. Quit ends the Excel instance,
            // and the ReleaseComObject calls drop the runtime wrappers so the process can exit.
            _ExcelWorkbook.Close(false, Type.Missing, Type.Missing);
            _ExcelApp.Quit();

            System.Runtime.InteropServices.Marshal.ReleaseComObject(_ExcelWorkbook);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(_ExcelApp);
        }

        private void AddNodeDataToSheet(Worksheet ExcelWorksheet, string NodeName, Dictionary<CodeEnergyType, TariffEnergyMeter> TariffEnergyMeter)
        {
            Range currentRange;
            int currentNodeRow = 2;

            int sumNumberOfRowsBetweenTables = 6;

            // Only the P_IN meter feeds the sheet; the dictionary indexer throws
            // KeyNotFoundException if the node has no P_IN entry.
            TariffEnergyMeter tariffEnergyMeter = TariffEnergyMeter[CodeEnergyType.P_IN];

            string excelRange = string.Format("{0}{1}", "B", currentNodeRow);
            currentRange = (Range)ExcelWorksheet.get_Range(excelRange, excelRange);
            currentRange.Font.Bold = true;
            ExcelWorksheet.Cells[currentNodeRow, 2] = "Energy Meter Report:";
            

            // Header rows step by two: title in row 2, node name in row 4, period in row 6, GMT in
            // row 8. After the further 2 and 4, the tables start at row 14.
            currentNodeRow += 2;

            excelRange = string.Format("{0}{1}", "A", currentNodeRow);
            currentRange = (Range)ExcelWorksheet.get_Range(excelRange, excelRange);
            currentRange.Font.Bold = true;
            ExcelWorksheet.Cells[currentNodeRow, 1] = "NodeName:";
            excelRange = string.Format("{0}{1}", "C", currentNodeRow);
            currentRange = (Range)ExcelWorksheet.get_Range(excelRange, excelRange);
            currentRange.Font.Bold = true;
            ExcelWorksheet.Cells[currentNodeRow, 3] = NodeName;

            currentNodeRow += 2;

            ExcelWorksheet.Cells[currentNodeRow, 1] = "Period Time:";
            ExcelWorksheet.Cells[currentNodeRow, 3] = string.Format("{0} - {1}", StartTime.ToString("MM/dd/yyyy HH:mm"), EndTime.ToString("MM/dd/yyyy HH:mm"));

            currentNodeRow += 2;

            ExcelWorksheet.Cells[currentNodeRow, 1] = "GMT:";
            // Components are written without zero padding, so an offset of two hours appears as
            // 2:0:0.
            ExcelWorksheet.Cells[currentNodeRow, 3] = string.Format("{0}:{1}:{2}", GMT.Hours, GMT.Minutes, GMT.Seconds);

            currentNodeRow += 2;

            currentNodeRow += 4;

            // N is the number of tariffs; with none, the sheet keeps only its header block.
            int RowsNumOfTable = tariffEnergyMeter.TariffDictionary.Count;

            if (RowsNumOfTable > 0)
            {
                AddTariffPriceTAble(ExcelWorksheet, currentNodeRow, tariffEnergyMeter.TariffDictionary);

                AddTotalEnergyTable(ExcelWorksheet, currentNodeRow, tariffEnergyMeter.EnergyPerTariffValues, tariffEnergyMeter.TariffDictionary);

                // Worked example with N = 3: the total table spans rows 14 to 19. The monthly
                // table then starts at 14 + 3 + 6 = 23 with its Total row on 30, and the daily
                // table starts at 23 + 3 + 8 = 34.
                currentNodeRow += RowsNumOfTable + sumNumberOfRowsBetweenTables;

                AddMonthlyEnergyTable(ExcelWorksheet, currentNodeRow, tariffEnergyMeter.MonthlyEnergyPerTariffValues, tariffEnergyMeter.TariffDictionary);

                currentNodeRow += RowsNumOfTable + sumNumberOfRowsBetweenTables + 2;

                AddDailyEnergyTable(ExcelWorksheet, currentNodeRow, tariffEnergyMeter.DailyEnergyPerTariffValues, tariffEnergyMeter.TariffDictionary);

                currentNodeRow += RowsNumOfTable + sumNumberOfRowsBetweenTables + 2;
            }
        }

        

        private void AddTariffPriceTAble(Worksheet ExcelWorksheet, int CurrentNodeRow, List<Tariff> list)
        {
            string excelColumn1 = GetExcelColumnName(_TariffColumn);
            string excelColumn2 = GetExcelColumnName(_PriceColumn);
            string excelRange = string.Format("{0}{1}", excelColumn1, CurrentNodeRow);

            ExcelWorksheet.Cells[CurrentNodeRow, _TariffColumn] = "Set tariffs prices for total energy price calculation";
            Range currentRange = (Range)ExcelWorksheet.get_Range(excelRange, excelRange);
            currentRange.Font.Color = ColorTranslator.ToOle(Color.Red);

            CurrentNodeRow++;
            // Price k is at row _PriceFirstRowValue + k, matching the k-th tariff of list; the
            // other tables rely on this same order.
            _PriceFirstRowValue = CurrentNodeRow + 1;
            CreateHeaders(ExcelWorksheet, CurrentNodeRow, _TariffColumn, "Tariff", string.Format("{0}{1}", excelColumn1, CurrentNodeRow), string.Format("{0}{1}", excelColumn1, CurrentNodeRow),
                            0, Color.LightGray, true, true, 10);

            CreateHeaders(ExcelWorksheet, CurrentNodeRow, _PriceColumn, "Price", string.Format("{0}{1}", excelColumn2, CurrentNodeRow), string.Format("{0}{1}", excelColumn2, CurrentNodeRow),
                            0, Color.LightGray, true, true, 10);

            int RowCounter = 1;
            foreach (Tariff item in list)
            {
                excelRange = string.Format("{0}{1}", excelColumn1, CurrentNodeRow + RowCounter);
                InsertText(ExcelWorksheet, CurrentNodeRow + RowCounter, _TariffColumn, item.Name, excelRange, excelRange, false);

                excelRange = string.Format("{0}{1}", excelColumn2, CurrentNodeRow + RowCounter);
                // The placeholder is the text "0", which InsertText leaves in General format
                // instead of applying the four-decimal format.
                InsertText(ExcelWorksheet, CurrentNodeRow + RowCounter, _PriceColumn, "0", excelRange, excelRange, false);
                RowCounter++;
            }
        }

        /// <summary>
        /// Lays out tariffs as rows and days as columns. Tariff names go in column A below a blank
        /// corner cell, and a Total row follows after one blank row. There is one column per
        /// dictionary key from column B onward, and each key is read as DateTime ticks.
        /// </summary>
        private void AddDailyEnergyTable(Microsoft.Office.Interop.Excel.Worksheet ExcelWorksheet, int CurrentNodeRow, System.Collections.Generic.Dictionary<long, System.Collections.Generic.Dictionary<FENROBEX.Site.Common.TOU_Data.Tariff, float>> dictionary, System.Collections.Generic.List<FENROBEX.Site.Common.TOU_Data.Tariff> TariffDic) {
            string excelRange = string.Format("{0}{1}", "A", CurrentNodeRow);
            ExcelWorksheet.Cells[CurrentNodeRow, 1] = "Daily Energy Meter Summery";
            Range currentRange = (Range)ExcelWorksheet.get_Range(excelRange, excelRange);
            currentRange.Font.Bold = true;

            CurrentNodeRow += 2;

            string excelColumn = "A";
            int RowCounter = 1;
            excelRange = string.Format("{0}{1}", excelColumn, CurrentNodeRow);
            CreateHeaders(ExcelWorksheet, CurrentNodeRow, 1, "",
                        excelRange, excelRange, 0, Color.Transparent, true, false, 10);


            foreach (Tariff item in TariffDic) {
                excelRange = string.Format("{0}{1}", excelColumn, CurrentNodeRow + RowCounter);
                CreateHeaders(ExcelWorksheet, CurrentNodeRow + RowCounter, 1, item.Name,
                                excelRange, excelRange, 0, Color.Transparent, true, true, 10);
                RowCounter++;
            }

            // The extra increment leaves one empty row between the last tariff and Total; with the
            // header at row R and N tariffs, Total is at R + N + 2.
            RowCounter++;
            int totalRow = CurrentNodeRow + RowCounter;

            excelRange = string.Format("{0}{1}", excelColumn, totalRow);
            CreateHeaders(ExcelWorksheet, totalRow, 1, "Total",
                        excelRange, excelRange, 0, Color.Transparent, true, true, 10);

            int ColCounter = 2;
            RowCounter = 0;
            foreach (KeyValuePair<long, Dictionary<Tariff, float>> item in dictionary)
            {
                // The key is read as ticks and shown as month/day/year.
                string tariffDate = new DateTime(item.Key).ToString("MM/dd/yyyy");
                // Columns run B, C and onward; past Z they continue as AA, AB through
                // GetExcelColumnName.
                string excelColumn2 = GetExcelColumnName(ColCounter);
                string CommonCellRange = string.Format("{0}{1}", excelColumn2, CurrentNodeRow);
                string correctSumEnergyFormula = string.Empty;
                RowCounter = 0;
                CreateHeaders(ExcelWorksheet, CurrentNodeRow, ColCounter, tariffDate,
                                CommonCellRange, CommonCellRange, 0, Color.Transparent, true, true, 10);
                // Values are written in the inner dictionary's enumeration order, and the k-th
                // entry is multiplied by price row _PriceFirstRowValue + k. Each day's entries
                // must therefore come in TariffDic order for names, values and prices to line up.
                foreach (KeyValuePair<Tariff, float> item2 in item.Value)
                {
                    string excelColumn3 = GetExcelColumnName(_PriceColumn);
                    string editedPriceExcelRange = string.Format("{0}{1}", excelColumn3, _PriceFirstRowValue + RowCounter);

                    excelRange = string.Format("{0}{1}", excelColumn2, CurrentNodeRow + RowCounter + 1);
                    InsertText(ExcelWorksheet, CurrentNodeRow + RowCounter + 1, ColCounter, item2.Value.ToString(), excelRange, excelRange, false);
                    // The first term opens the formula with = and later terms join with +, giving
                    // for two tariffs a formula like =(B26*I16)+(B27*I17).
                    if (RowCounter != 0)
                        correctSumEnergyFormula += "+";
                    else
                        correctSumEnergyFormula += "=";

                    correctSumEnergyFormula += "(" + excelRange + "*" + editedPriceExcelRange + ")";

                    RowCounter++;
                }

                excelRange = string.Format("{0}{1}", excelColumn2, totalRow);
                // An empty inner dictionary leaves the formula string empty, so the Total cell
                // gets blank text.
                InsertText(ExcelWorksheet, totalRow, ColCounter, correctSumEnergyFormula, excelRange, excelRange, false);

                ColCounter++;
            }
            CurrentNodeRow += RowCounter;
        }

		/// <summary>
		/// Uses the same layout and formula building as AddDailyEnergyTable. It differs only in a
		/// bold blank corner cell and column headers written as the month number, a hyphen and the
		/// year, without zero padding.
		/// </summary>
		private void AddMonthlyEnergyTable(Microsoft.Office.Interop.Excel.Worksheet ExcelWorksheet, int CurrentNodeRow, System.Collections.Generic.Dictionary<long, System.Collections.Generic.Dictionary<FENROBEX.Site.Common.TOU_Data.Tariff, float>> dictionary, System.Collections.Generic.List<FENROBEX.Site.Common.TOU_Data.Tariff> TariffDic) {
            string excelRange = string.Format("{0}{1}", "A", CurrentNodeRow);
            ExcelWorksheet.Cells[CurrentNodeRow, 1] = "Monthly Energy Meter Summery";
            Range currentRange = (Range)ExcelWorksheet.get_Range(excelRange, excelRange);
            currentRange.Font.Bold = true;

            CurrentNodeRow += 2;

            string excelColumn = "A";
            excelRange = string.Format("{0}{1}", excelColumn, CurrentNodeRow);
            CreateHeaders(ExcelWorksheet, CurrentNodeRow, 1, "",
                        excelRange, excelRange, 0, Color.Transparent, true, true, 10);

            int RowCounter = 1;
            foreach (Tariff item in TariffDic) {
                excelRange = string.Format("{0}{1}", excelColumn, CurrentNodeRow + RowCounter);
                CreateHeaders(ExcelWorksheet, CurrentNodeRow + RowCounter, 1, item.Name,
                                excelRange, excelRange, 0, Color.Transparent, true, true, 10);
                RowCounter++;
            }

            RowCounter++;
            int totalRow = CurrentNodeRow + RowCounter;
            excelRange = string.Format("{0}{1}", excelColumn, totalRow);
            CreateHeaders(ExcelWorksheet, totalRow, 1, "Total",
                        excelRange, excelRange, 0, Color.Transparent, true, true, 10);

            int ColCounter = 2;
            RowCounter = 0;
            foreach (KeyValuePair<long, Dictionary<Tariff, float>> item in dictionary)
            {
                DateTime time = new DateTime(item.Key);
                string tariffDate = string.Format("{0}-{1}", time.Month, time.Year);
                string excelColumn2 = GetExcelColumnName(ColCounter);
                string CommonCellRange = string.Format("{0}{1}", excelColumn2, CurrentNodeRow);
                string correctSumEnergyFormula = string.Empty;
                RowCounter = 0;
                CreateHeaders(ExcelWorksheet, CurrentNodeRow, ColCounter, tariffDate,
                                CommonCellRange, CommonCellRange, 0, Color.Transparent, true, true, 10);
                foreach (KeyValuePair<Tariff, float> item2 in item.Value)
                {
                    string excelColumn3 = GetExcelColumnName(_PriceColumn);
                    string editedPriceExcelRange = string.Format("{0}{1}", excelColumn3, _PriceFirstRowValue + RowCounter);

                    excelRange = string.Format("{0}{1}", excelColumn2, CurrentNodeRow + RowCounter + 1);
                    InsertText(ExcelWorksheet, CurrentNodeRow + RowCounter + 1, ColCounter, item2.Value.ToString(), excelRange, excelRange, false);
                    if (RowCounter != 0)
                        correctSumEnergyFormula += "+";
                    else
                        correctSumEnergyFormula += "=";

                    correctSumEnergyFormula += "(" + excelRange + "*" + editedPriceExcelRange + ")";

                    RowCounter++;
                }

                excelRange = string.Format("{0}{1}", excelColumn2, totalRow);
                InsertText(ExcelWorksheet, totalRow, ColCounter, correctSumEnergyFormula, excelRange, excelRange, false);

                ColCounter++;
            }
            CurrentNodeRow += RowCounter;
        }

        /// <summary>
        /// Writes one row per tariff in TariffDic order, with total energy in column B and, in
        /// column D, a formula multiplying that energy by the matching price cell. With
        /// CurrentNodeRow 14 the headers are on row 16 and the first tariff row on 17, so its
        /// formula is =B17*I16 when _PriceFirstRowValue is 16.
        /// </summary>
        private void AddTotalEnergyTable(Worksheet ExcelWorksheet, int CurrentNodeRow, Dictionary<Tariff, float> TariffDictionary, List<Tariff> TariffDic)
        {
            string excelRange = string.Format("{0}{1}", "A", CurrentNodeRow);
            ExcelWorksheet.Cells[CurrentNodeRow, 1] = "Total Energy Meter Summery";
            Range currentRange = (Range)ExcelWorksheet.get_Range(excelRange, excelRange);
            currentRange.Font.Bold = true;

            CurrentNodeRow += 2;

            string excelColumn = "A";
            string excelColumn2 = "B";
            // Column 4 (D) holds the per-tariff cost, leaving column C empty.
            int excelIndex = 4;
            excelRange = string.Format("{0}{1}", excelColumn, CurrentNodeRow);
            CreateHeaders(ExcelWorksheet, CurrentNodeRow, 1, "Tariff", excelRange, excelRange,
                            0, Color.Transparent, true, true, 10);

            string excelRange2 = string.Format("{0}{1}", excelColumn2, (CurrentNodeRow));
            CreateHeaders(ExcelWorksheet, CurrentNodeRow, 2, "Energy", excelRange2, excelRange2,
                            0, Color.Transparent, true, true, 10);

            excelRange2 = string.Format("{0}{1}", GetExcelColumnName(excelIndex), (CurrentNodeRow));
            CreateHeaders(ExcelWorksheet, CurrentNodeRow, excelIndex, "Total",
                            excelRange2, excelRange2, 0, Color.Transparent, true, true, 10);
            
            CurrentNodeRow++;
            int RowCounter = 0;
            foreach (Tariff item in TariffDic) {
                excelRange = string.Format("{0}{1}", excelColumn, (CurrentNodeRow + RowCounter));
                CreateHeaders(ExcelWorksheet, CurrentNodeRow + RowCounter, 1, item.Name,
                                excelRange, excelRange, 0, Color.Transparent, true, true, 10);

                excelRange2 = string.Format("{0}{1}", excelColumn2, (CurrentNodeRow + RowCounter));
                float val;
                // Energy is looked up by tariff key rather than by position; a tariff with no
                // entry shows "0", which keeps General format.
                if (TariffDictionary.TryGetValue(item, out val))
                {
                    InsertText(ExcelWorksheet, CurrentNodeRow + RowCounter, 2, val.ToString(), excelRange2, excelRange2, false);
                }else
                    InsertText(ExcelWorksheet, CurrentNodeRow + RowCounter, 2, "0", excelRange2, excelRange2, false);

                string correctSumEnergyFormula = string.Format("{0}{1}", GetExcelColumnName(excelIndex), (CurrentNodeRow + RowCounter));
                string excelRange3 = string.Format("{0}{1}", GetExcelColumnName(_PriceColumn), (_PriceFirstRowValue + RowCounter));
                InsertText(ExcelWorksheet, CurrentNodeRow + RowCounter, excelIndex, "=" + excelRange2 + "*" + excelRange3, correctSumEnergyFormula, correctSumEnergyFormula, false);

                RowCounter++;
            }
        }

        /// <summary>
        /// Adds a workbook and then inserts as many sheets as there are nodes before the active
        /// sheet, so Create can index sheets 1 through Count. Any sheets the new workbook already
        /// had remain after them.
        /// </summary>
        private void CreateWorkbook()
        {
            _ExcelWorkbook = _ExcelApp.Workbooks.Add(1);

            _ExcelWorkbook.Sheets.Add(Type.Missing, Type.Missing, NodeTariffEnergyMeterCollection.Count, Type.Missing);
        }

        /// <summary>
        /// Writes HeaderText to (Row, Col) and styles the range CellRange1:CellRange2 with a merge,
        /// a fill, optional black borders and bold. It also sets the column width to the FontSize
        /// value, which every shown caller passes as 10.
        /// </summary>
        private void CreateHeaders(Worksheet ExcelWorksheet, int Row, int Col, string HeaderText, string CellRange1, string CellRange2, int MergeColumnsNumber, Color BackColor, bool AddBorders, bool IsBold, int FontSize)
        {
            ExcelWorksheet.Cells[Row, Col] = HeaderText;

            Range currentRange = (Range)ExcelWorksheet.get_Range(CellRange1, CellRange2);
            // Every caller passes a single cell, so the merge leaves the layout unchanged.
            currentRange.Merge(MergeColumnsNumber);
            // The ARGB value of Color.Transparent carries white RGB bits, so those cells receive a
            // white fill; LightGray has equal channels and reads the same in either byte order.
            currentRange.Interior.Color = BackColor.ToArgb();
            
            if (AddBorders)
                currentRange.Borders.Color = Color.Black.ToArgb();
            
            currentRange.Font.Bold = IsBold;
            currentRange.ColumnWidth = FontSize;
        }

        /// <summary>
        /// Runs the base overload and then sets the font color of the same range.
        /// </summary>
        private void CreateHeaders(Worksheet ExcelWorksheet, int Row, int Col, string HeaderText, string CellRange1, string CellRange2, int MergeColumnsNumber, Color BackColor, bool AddBorders, bool IsBold, int FontSize, System.Drawing.Color Foreground)
        {
            CreateHeaders(ExcelWorksheet, Row, Col, HeaderText, CellRange1, CellRange2, MergeColumnsNumber, BackColor, AddBorders, IsBold, FontSize);
            
            Range currentRange = (Range)ExcelWorksheet.get_Range(CellRange1, CellRange2);
            currentRange.Font.Color = Foreground;
        }

        /// <summary>
        /// Writes Text to one cell with black borders. Excel turns numeric text into numbers and
        /// text beginning with = into a formula, which is how the total cells become live formulas.
        /// </summary>
        private void InsertText(Worksheet ExcelWorksheet, int Row, int Col, string Text, string CellRange1, string CellRange2, bool isBold = false)
        {
            ExcelWorksheet.Cells[Row, Col] = Text;

            Range currentRange = (Range)ExcelWorksheet.get_Range(CellRange1, CellRange2);
            currentRange.Borders.Color = Color.Black.ToArgb();
            // Only the exact text "0" skips the four-decimal format, so 0.5 shows as 0.5000 while
            // zero values and placeholder prices stay as 0.
            if (!Text.Equals("0"))
                currentRange.NumberFormat = FLOAT_NUMBERS_FORAMT;

            currentRange.Font.Bold = isBold;
        }

        /// <summary>
        /// Converts a 1-based column index to letters in bijective base 26. For 28, (28 - 1) % 26 =
        /// 1 gives B, and (28 - 1) / 26 = 1 then gives A, producing AB. Zero or negative input
        /// returns an empty string.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (int)((dividend - modulo) / 26);
            }

            return columnName;
        }
    }
}
