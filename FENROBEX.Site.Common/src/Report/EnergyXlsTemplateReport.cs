/*
 * Builds an Excel workbook of energy and tariff figures per node by copying two template sheets
 * out of a read-only template workbook through Excel interop. Create opens the template and starts
 * a new workbook. For each node it appends a filled copy of the report sheet and then of the
 * tariffs sheet. Save writes a copy to disk and Close shuts Excel down, so the calls go Create,
 * Save, Close. Values land in cells found through workbook defined names, each deleted once
 * filled, and the charge cells written into each report sheet are gathered in _TotalChargeCells
 * and summed into its total-charges cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using Excel = Microsoft.Office.Interop.Excel;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Site.EnergyCollections;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.Common.Report
{
    /// <summary>
    /// This class is used to insert data to energy excel template file
    /// </summary>
    public partial class EnergyXlsTemplateReport
    {
        /// <summary>
        /// Names of the two sheets OpenTemplate looks for in the template workbook; if either is
        /// missing, the report stops with FileNotFoundException.
        /// </summary>
        const string REPORT_TEMPLATE_SHEET_NAME = "Report_Template";
        const string TARIFF_TEMPLATE_SHEET_NAME = "Tariffs_Template";
        /// <summary>
        /// Number format for non-zero energy values, with four decimals, so 12.5 shows as 12.5000.
        /// </summary>
        const string FLOAT_NUMBERS_FORAMT = "0.0000";
        private string _TemplateFilePath = string.Empty;
        /// <summary>
        /// The Excel instance and workbooks are kept for the object's lifetime, created during
        /// Create and released by Close; the template sheets belong to _TemplatesWorkBook and are
        /// only copied from.
        /// </summary>
        private Excel.Application _ExcelApp = null;
        private Excel.Workbook _ExcelWorkbook = null;
        private Excel.Workbook _TemplatesWorkBook = null;
        private Excel.Worksheet _ReportTemplateSheet = null;
        private Excel.Worksheet _TariffsTemplateSheet = null;

        /// <summary>
        /// List of cells for calculating total charge, 
        /// repopulated for each tariff data section
        /// </summary>
        private List<string> _TotalChargeCells;
        /// <summary>
        /// Only stores the path; Excel is not started until Create runs.
        /// </summary>
        public EnergyXlsTemplateReport(string TemplatePath)
        {
            _TemplateFilePath = TemplatePath;
            _TotalChargeCells = new List<string>();
        }

        /// <summary>
        /// Create Site report
        /// </summary>
        /// <param name="SiteName"></param>
        /// <param name="SiteTariffEnergyMeter">Site tariff and energy data, Node Name per Tariff Energy Meter</param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="GMT"></param>
        public void Create(string SiteName, Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> SiteTariffEnergyMeter, DateTime StartTime, DateTime EndTime, TimeSpan GMT)
        {
            // OpenTemplate must run first, because it starts the Excel instance that the output
            // workbook is added to.
            OpenTemplate();
            _ExcelWorkbook = _ExcelApp.Workbooks.Add(1);
            // Nodes are handled in dictionary enumeration order, and each one adds a report sheet
            // followed by a tariffs sheet.
            foreach (KeyValuePair<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> NodeTariffEnergyMeters in SiteTariffEnergyMeter)
            {
                AddNodeSheetsToWorkBook(SiteName, NodeTariffEnergyMeters.Key, StartTime, EndTime, GMT, NodeTariffEnergyMeters.Value);
            }
        }

        /// <summary>
        /// Save report
        /// </summary>
        /// <param name="FilePath"></param>
        public void Save(string FilePath)
        {
            // SaveCopyAs writes the workbook to FilePath and leaves the in-memory workbook open,
            // so Close is still needed afterwards.
            _ExcelWorkbook.SaveCopyAs(FilePath);
        }

        /// <summary>
        /// Close all excel files
        /// </summary>
        public void Close()
        {
            // Closes the output workbook without saving, then quits Excel; ReleaseComObject drops
            // the interop references. The null checks let Close run even when Create failed before
            // these fields were assigned, as happens when AddNodeSheetsToWorkBook calls it on
            // failure.
            if (_ExcelWorkbook != null)
            {
                _ExcelWorkbook.Close(false, Type.Missing, Type.Missing);
                Marshal.ReleaseComObject(_ExcelWorkbook);
            }
            if (_ExcelApp != null)
            {
                _ExcelApp.Quit();
                Marshal.ReleaseComObject(_ExcelApp);
            }
        }

        /// <summary>
        /// Open report (energy) and tariff template declared defined names
        /// </summary>
        private void OpenTemplate()
        {
            _ExcelApp = new Excel.ApplicationClass();
            // The template is opened read-only, so filling copies of its sheets does not alter the
            // file on disk.
            _TemplatesWorkBook = _ExcelApp.Workbooks.Open(_TemplateFilePath, 1, true, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
            // Both template sheets must exist, and the tariffs sheet is checked first.
            if (!TryGetSheetByName(_TemplatesWorkBook, TARIFF_TEMPLATE_SHEET_NAME, out _TariffsTemplateSheet))
            {
                throw new FileNotFoundException("Tariff template sheet not found!");
            }
            if (!TryGetSheetByName(_TemplatesWorkBook, REPORT_TEMPLATE_SHEET_NAME, out _ReportTemplateSheet))
            {
                throw new FileNotFoundException("Report template sheet not found!");
            }
        }

        /// <summary>
        /// Create Report for separate node
        /// </summary>
        /// <param name="SiteName"></param>
        /// <param name="NodeName"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="GMT"></param>
        /// <param name="TariffMeterPerEnergyType"></param>
        private void AddNodeSheetsToWorkBook(string SiteName, string NodeName, DateTime StartTime, DateTime EndTime, TimeSpan GMT, Dictionary<CodeEnergyType, TariffEnergyMeter> TariffMeterPerEnergyType)
        {
            // The P_IN meter's tariff list sets the rows on both sheets for this node, so a node
            // without a P_IN entry throws KeyNotFoundException here.
            List<Tariff> TariffCollection = TariffMeterPerEnergyType[CodeEnergyType.P_IN].TariffDictionary;
            // Create All Info then Throw exception for log
            // -- First Energy report
            try
            {
                // A failure while filling either sheet closes the workbook and quits Excel before
                // the exception passes on to Create's caller.
                CreateNodeReportSheet(SiteName, NodeName, StartTime, EndTime, GMT, TariffMeterPerEnergyType, TariffCollection);
            }
            catch (Exception ex)
            {
                Close();
                throw ex;
            }
            // -- Then Tariffs
            try
            {
                CreateNodeTariffsSheet(SiteName, NodeName, StartTime, EndTime, GMT, TariffMeterPerEnergyType, TariffCollection);
            }
            catch (Exception ex)
            {
                Close();
                throw ex;
            }
        }

        /// <summary>
        /// Create node Tariffs sheet
        /// </summary>
        /// <param name="SiteName"></param>
        /// <param name="NodeName"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="GMT"></param>
        /// <param name="TariffEnergyMeterObject"></param>
        /// <param name="TariffCollection"></param>
        private void CreateNodeTariffsSheet(string SiteName, string NodeName, DateTime StartTime, DateTime EndTime, TimeSpan GMT, Dictionary<CodeEnergyType, TariffEnergyMeter> TariffEnergyMeterObject, List<Tariff> TariffCollection)
        {
            // Copy with a Before argument inserts the template copy ahead of the output workbook's
            // current last sheet and makes the copy active, which is why the rename and every
            // named-cell lookup below act on it.
            _TariffsTemplateSheet.Copy(_ExcelWorkbook.Sheets[_ExcelWorkbook.Sheets.Count], Type.Missing);
            // Rename sheet and switch into it
            ((Excel.Worksheet)_ExcelWorkbook.ActiveSheet).Name = "Tariffs_" + NodeName;
            // Each placeholder follows the same pattern: write the value into the named cell, then
            // delete the name so a later lookup of that name does not land on this already filled
            // sheet; a missing name is only passed to NotifyCodeNotFound.
            if (!TrySetCellValue("Tariffs_Site_Name", SiteName))
            {
                NotifyCodeNotFound("Tariffs_Site_Name");
            }
            else
            {
                RemoveCode("Tariffs_Site_Name");
            }
            if (!TrySetCellValue("Tariffs_Node_Name", NodeName))
            {
                NotifyCodeNotFound("Tariffs_Node_Name");
            }
            else
            {
                RemoveCode("Tariffs_Node_Name");
            }
            if (!TrySetCellValue("Tariffs_Dates_Start_Time", StartTime, "MM/dd/yyyy HH:mm"))
            {
                NotifyCodeNotFound("Tariffs_Dates_Start_Time");
            }
            else
            {
                RemoveCode("Tariffs_Dates_Start_Time");
            }
            if (!TrySetCellValue("Tariffs_Dates_End_Time", EndTime, "MM/dd/yyyy HH:mm"))
            {
                NotifyCodeNotFound("Tariffs_Dates_End_Time");
            }
            else
            {
                RemoveCode("Tariffs_Dates_End_Time");
            }
            if (!TrySetCellValue("Tariffs_Number", TariffCollection.Count))
            {
                NotifyCodeNotFound("Tariffs_Number");
            }
            else
            {
                RemoveCode("Tariffs_Number");
            }
            // Insert Insert data
            if (!TryGetCellByCode("Tariffs_First_Tariff_Cell", out Excel.Range FirstTariffCell))
            {
                NotifyCodeNotFound("Tariffs_First_Tariff_Cell");
            }
            else
            {
                InsertTariffsData(FirstTariffCell, TariffEnergyMeterObject, TariffCollection);
                RemoveCode("Tariffs_First_Tariff_Cell");
            }
        }

        /// <summary>
        /// Insert Tariffs data and Energy consumption
        /// </summary>
        /// <param name="FirstTariffCell"></param>
        /// <param name="TariffCollection"></param>
        private void InsertTariffsData(Excel.Range FirstTariffCell, Dictionary<CodeEnergyType, TariffEnergyMeter> TariffEnergyMeterObject, List<Tariff> TariffCollection)
        {
            // Writes one row per tariff from the marked cell: name, then ID, then one energy
            // column per type at offset 2 plus the type's index. For example, starting at column C
            // (3), a Q_IN value goes to column 3 + 2 + 2 = 7, which is G.
            Excel.Worksheet ActiveSheet = (Excel.Worksheet)_ExcelWorkbook.ActiveSheet;
            int Row = FirstTariffCell.Row;
            int Col = FirstTariffCell.Column;
            foreach (Tariff tariff in TariffCollection)
            {
                InsertText(ActiveSheet, Row, Col, tariff.Name);
                InsertText(ActiveSheet, Row, Col + 1, tariff.ID);
                // Only the types present in the dictionary are written; a type other than the five
                // handled by GetEnergyIndexByType throws ArgumentException.
                foreach (KeyValuePair<CodeEnergyType, TariffEnergyMeter> TariffEnergyMeterPair in TariffEnergyMeterObject)
                {
                    var EnergyIndex = GetEnergyIndexByType(TariffEnergyMeterPair.Key);
                    var energyValues = TariffEnergyMeterPair.Value.EnergyPerTariffValues;
                    var energyValue = 0.0f;
                    // A tariff with no entry for this energy type is written as 0.
                    if (energyValues.ContainsKey(tariff))
                    {
                        energyValue = energyValues[tariff];
                    }
                    // Non-zero values get four decimals; zero is written with an empty format so
                    // it shows plainly.
                    if (energyValue != 0)
                    {
                        InsertText(ActiveSheet, Row, Col + 2 + EnergyIndex, energyValue, FLOAT_NUMBERS_FORAMT);
                    }
                    else
                    {
                        InsertText(ActiveSheet, Row, Col + 2 + EnergyIndex, energyValue);
                    }
                }
                // Increment row
                Row++;
            }
        }

        /// <summary>
        /// Energy type: KWh = 0, KVarh = 2
        /// </summary>
        /// <param name="codeEnergyType"></param>
        /// <returns></returns>
        private int GetEnergyIndexByType(CodeEnergyType codeEnergyType)
        {
            // Maps each energy type to its column offset in the tariff table. The order P_IN,
            // P_OUT, Q_IN, Q_OUT, S sets the column order, so changing it moves values into other
            // columns of the sheet.
            switch (codeEnergyType)
            {
                case CodeEnergyType.P_IN: // Import KWh Usage
                    return 0;
                case CodeEnergyType.P_OUT: // Export KWh Usage
                    return 1;
                case CodeEnergyType.Q_IN: // Import KVArh Usage
                    return 2;
                case CodeEnergyType.Q_OUT: // Export Kvarh Usage
                    return 3;
                case CodeEnergyType.S: // KVAh Usage
                    return 4;
                default:
                    throw new ArgumentException("Code Energy Not Exist");
            }
        }

        /// <summary>
        /// Create node Energy report
        /// </summary>
        /// <param name="NodeName"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="GMT"></param>
        /// <param name="TariffEnergyMeterObject"></param>
        /// <param name="TariffCollection"></param>
        private void CreateNodeReportSheet(string SiteName, string NodeName, DateTime StartTime, DateTime EndTime, TimeSpan GMT, Dictionary<CodeEnergyType, TariffEnergyMeter> TariffEnergyMeterObject, List<Tariff> TariffCollection)
        {
            // Uses the same copy-and-activate step as the tariffs sheet. Because every copy goes
            // in front of the workbook's final sheet, the sheets end up in creation order with the
            // workbook's initial sheet last.
            _ReportTemplateSheet.Copy(_ExcelWorkbook.Sheets[_ExcelWorkbook.Sheets.Count], Type.Missing);
            // Rename sheet and switch into it
            ((Excel.Worksheet)_ExcelWorkbook.ActiveSheet).Name = "Report_" + NodeName;
            if (!TrySetCellValue("Report_Node_Name", NodeName))
            {
                NotifyCodeNotFound("Report_Node_Name");
            }
            else
            {
                RemoveCode("Report_Node_Name");
            }
            if (!TrySetCellValue("Report_Dates_Start_Time", StartTime, "MM/dd/yyyy HH:mm"))
            {
                NotifyCodeNotFound("Report_Dates_Start_Time");
            }
            else
            {
                RemoveCode("Report_Dates_Start_Time");
            }
            if (!TrySetCellValue("Report_Dates_End_Time", EndTime, "MM/dd/yyyy HH:mm"))
            {
                NotifyCodeNotFound("Report_Dates_End_Time");
            }
            else
            {
                RemoveCode("Report_Dates_End_Time");
            }
            // The kWh and kVArh tables each add their charge-cell addresses to _TotalChargeCells,
            // so both must run before the total formula is built below.
            if (!TryGetCellByCode("Report_First_Tariff_KWA_Usage_Period", out Excel.Range KWhFirstTariff))
            {
                NotifyCodeNotFound("Report_First_Tariff_KWA_Usage_Period");
            }
            else
            {
                InsertKwhTariffsData(KWhFirstTariff, TariffEnergyMeterObject, TariffCollection);
                RemoveCode("Report_First_Tariff_KWA_Usage_Period");
            }
            if (!TryGetCellByCode("Report_First_Tariff_KVarh_Usage_Period", out Excel.Range KVarhFirstTariff))
            {
                NotifyCodeNotFound("Report_First_Tariff_KVarh_Usage_Period");
            }
            else
            {
                InsertKVarhTariffsData(KVarhFirstTariff, TariffEnergyMeterObject, TariffCollection);
                RemoveCode("Report_First_Tariff_KVarh_Usage_Period");
            }
            // Total Charges
            // ---- Calculate total charge sum function
            string SumFunction = "=SUM(";
            // Joins the collected cell addresses into one formula: P10, P11 and P20 give
            // =SUM(P10,P11,P20), and with no tariffs the text is =SUM().
            for (int i = 0; i < _TotalChargeCells.Count; i++)
            {
                SumFunction += _TotalChargeCells[i];
                if (i != _TotalChargeCells.Count - 1)
                {
                    SumFunction += ",";
                }
            }
            SumFunction += ")";
            // Because the string begins with "=", Excel stores the value written through Value2 as
            // a formula rather than as text.
            if (!TrySetCellValue("Report_Total_Charges", SumFunction, FLOAT_NUMBERS_FORAMT))
            {
                NotifyCodeNotFound("Report_Total_Charges");
                return;
            }
            else
            {
                RemoveCode("Report_Total_Charges");
            }
            // Clear charges list
            _TotalChargeCells.Clear();
        }

        /// <summary>
        /// Scans the sheets in workbook order and returns the first one whose name equals SheetName
        /// exactly, with case counting; Sheet stays null when no sheet matches.
        /// </summary>
        private bool TryGetSheetByName(Excel.Workbook WorkBook, string SheetName, out Excel.Worksheet Sheet)
        {
            Sheet = null;
            if (WorkBook == null || WorkBook.Sheets.Count < 1)
            {
                return false;
            }
            foreach (Excel.Worksheet WorkSheet in WorkBook.Sheets)
            {
                if (WorkSheet.Name == SheetName)
                {
                    Sheet = WorkSheet;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Insert Tariffs + Kwh Data in each row from the cell ActiveRow,ActiveColumn
        /// </summary>
        /// <param name="KWhFirstTariff"></param>
        private void InsertKwhTariffsData(Excel.Range KWhFirstTariff, Dictionary<CodeEnergyType, TariffEnergyMeter> TariffEnergyMeterObject, List<Tariff> TariffDictionary)
        {
            // Writes one row per tariff: the name in the marked column, the P_IN plus P_OUT sum
            // one column to the right, and three columns to the right a formula multiplying the
            // next column's value by that sum. Starting at M10, the name goes to M10, the sum to
            // N10 and =O10*N10 to P10, and P10 is recorded for the total.
            Excel.Worksheet ActiveSheet = (Excel.Worksheet)_ExcelWorkbook.ActiveSheet;
            int Row = KWhFirstTariff.Row;
            int Col = KWhFirstTariff.Column;
            foreach (Tariff tariff in TariffDictionary)
            {
                InsertText(ActiveSheet, Row, Col, tariff.Name);
                // Kwh
                var kwhAndKwhRcvSum = 0.0f;
                // Both the P_IN and the P_OUT entries must exist in the dictionary; a tariff
                // missing from either one simply adds nothing to the sum.
                if (TariffEnergyMeterObject[CodeEnergyType.P_IN].EnergyPerTariffValues.ContainsKey(tariff))
                {
                    kwhAndKwhRcvSum += TariffEnergyMeterObject[CodeEnergyType.P_IN].EnergyPerTariffValues[tariff];
                }
                if (TariffEnergyMeterObject[CodeEnergyType.P_OUT].EnergyPerTariffValues.ContainsKey(tariff))
                {
                    kwhAndKwhRcvSum += TariffEnergyMeterObject[CodeEnergyType.P_OUT].EnergyPerTariffValues[tariff];
                }
                if (kwhAndKwhRcvSum != 0)
                {
                    InsertText(ActiveSheet, Row, Col + 1, kwhAndKwhRcvSum, FLOAT_NUMBERS_FORAMT);
                }
                else
                {
                    InsertText(ActiveSheet, Row, Col + 1, kwhAndKwhRcvSum);
                }
                // Calculate total charge
                string colName = GetExcelColumnName(Col + 1);
                // Column numbers become letters for the A1-style formula, which is written as a
                // cell value so Excel evaluates it.
                string tariffNameCell = GetExcelColumnName(Col + 2);
                string totalChargeCell = "=" + tariffNameCell + Row + "*" + colName + Row; // e.g. = M159 * N159 
                string TotalChargeCol = GetExcelColumnName(Col + 3);
                InsertText(ActiveSheet, Row, Col + 3, totalChargeCell);
                // Save charge cell
                _TotalChargeCells.Add(TotalChargeCol + Row);
                // Increment row
                Row++;
            }
        }

        /// <summary>
        /// Insert Tariffs + Kvarh Data in each row 
        /// use starting cell coordinates to insert
        /// </summary>
        /// <param name="KVarhFirstTariff">excel cell coordinates</param>
        private void InsertKVarhTariffsData(Excel.Range KVarhFirstTariff, Dictionary<CodeEnergyType, TariffEnergyMeter> TariffEnergyMeterObject, List<Tariff> TariffDictionary)
        {
            // Uses the same layout as the kWh table but sums Q_IN and Q_OUT; its charge cells join
            // the same list, so the total covers both tables.
            Excel.Worksheet ActiveSheet = (Excel.Worksheet)_ExcelWorkbook.ActiveSheet;
            int Row = KVarhFirstTariff.Row;
            int Col = KVarhFirstTariff.Column;
            foreach (Tariff tariff in TariffDictionary)
            {
                InsertText(ActiveSheet, Row, Col, tariff.Name);
                // Kvarh
                var kvarhAndKvarhRcvSum = 0.0f;
                if (TariffEnergyMeterObject[CodeEnergyType.Q_IN].EnergyPerTariffValues.ContainsKey(tariff))
                {
                    kvarhAndKvarhRcvSum += TariffEnergyMeterObject[CodeEnergyType.Q_IN].EnergyPerTariffValues[tariff];
                }
                if (TariffEnergyMeterObject[CodeEnergyType.Q_OUT].EnergyPerTariffValues.ContainsKey(tariff))
                {
                    kvarhAndKvarhRcvSum += TariffEnergyMeterObject[CodeEnergyType.Q_OUT].EnergyPerTariffValues[tariff];
                }
                if (kvarhAndKvarhRcvSum != 0)
                {
                    InsertText(ActiveSheet, Row, Col + 1, kvarhAndKvarhRcvSum, FLOAT_NUMBERS_FORAMT);
                }
                else
                {
                    InsertText(ActiveSheet, Row, Col + 1, kvarhAndKvarhRcvSum);
                }
                // Calculate total charge
                string colName = GetExcelColumnName(Col + 1);
                string tariffNameCell = GetExcelColumnName(Col + 2);
                string totalChargeCell = "=" + tariffNameCell + Row + "*" + colName + Row; // e.g. = M159 * N159 
                string TotalChargeCol = GetExcelColumnName(Col + 3);
                InsertText(ActiveSheet, Row, Col + 3, totalChargeCell);
                // Save charge cell
                _TotalChargeCells.Add(TotalChargeCol + Row);
                // Increment row
                Row++;
            }
        }

        /// <summary>
        /// Get value cell indicated by CellCode
        /// </summary>
        /// <param name="CellCode">Cell code name</param>
        /// <param name="CellRange">returned ouput value for cell found, null if code not found</param>
        /// <returns>returned true if code exist</returns>
        private bool TryGetCellByCode(string CellCode, out Excel.Range CellRange)
        {
            // Looks up the code among the active workbook's defined names, lets Excel's Goto
            // select the named range, and returns that selection. The range's Row and Column give
            // the top-left cell that the insert methods count from.
            CellRange = null;
            var code = _ExcelApp.ActiveWorkbook.Names.Item(CellCode);
            //Check and get if names exists and replace placeholder
            if (code != null)
            {
                _ExcelApp.Goto(CellCode);
                CellRange = _ExcelApp.Selection as Excel.Range;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Try to insert value in cell identified by CellCode
        /// </summary>
        /// <param name="CellCode">Cell code name</param>
        /// <param name="Value">object value to be inserted in the code cell</param>
        /// <param name="CellFormat">cell format</param>
        /// <returns>returned true if cell code exist</returns>
        private bool TrySetCellValue(string CellCode, object Value, string CellFormat = "")
        {
            // Selects the named range, sets its number format before its value, writes the value
            // into every selected cell, and widens the column to fit.
            var code = _ExcelApp.ActiveWorkbook.Names.Item(CellCode);
            //Check and get if names exists and replace placeholder
            if (code != null)
            {
                _ExcelApp.Goto(CellCode);
                Excel.Range selection = _ExcelApp.Selection as Excel.Range;
                selection.Cells.NumberFormat = CellFormat;
                selection.Value2 = Value;
                selection.EntireColumn.AutoFit();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes only the defined name and leaves the cell contents in place; the callers in this
        /// class ignore the result.
        /// </summary>
        private bool RemoveCode(string code)
        {
            var MyCode = _ExcelApp.ActiveWorkbook.Names.Item(code);
            if (MyCode != null)
            {
                MyCode.Delete();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes header text at Row, Col, merges the CellRange1:CellRange2 block, fills it with
        /// BackColor, optionally draws black borders, and sets bold; FontSize is applied as the
        /// column width.
        /// </summary>
        private void CreateHeaders(Excel.Worksheet ExcelWorksheet, int Row, int Col, string HeaderText, string CellRange1, string CellRange2, int MergeColumnsNumber, System.Drawing.Color BackColor, bool AddBorders, bool IsBold, int FontSize)
        {
            ExcelWorksheet.Cells[Row, Col] = HeaderText;
            Excel.Range r = ExcelWorksheet.get_Range(CellRange1, CellRange2);
            r.Merge(MergeColumnsNumber);
            r.Interior.Color = BackColor.ToArgb();
            if (AddBorders)
            {
                r.Borders.Color = System.Drawing.Color.Black.ToArgb();
            }
            r.Font.Bold = IsBold;
            r.ColumnWidth = FontSize;
        }

        /// <summary>
        /// Builds the header as in the overload above, then sets the font colour on the same range.
        /// </summary>
        private void CreateHeaders(Excel.Worksheet ExcelWorksheet, int Row, int Col, string HeaderText, string CellRange1, string CellRange2, int MergeColumnsNumber, System.Drawing.Color BackColor, bool AddBorders, bool IsBold, int FontSize, System.Drawing.Color Foreground)
        {
            CreateHeaders(ExcelWorksheet, Row, Col, HeaderText, CellRange1, CellRange2, MergeColumnsNumber, BackColor, AddBorders, IsBold, FontSize);
            Excel.Range r = ExcelWorksheet.get_Range(CellRange1, CellRange2);
            r.Font.Color = Foreground;
        }

        /// <summary>
        /// Writes the value into one cell, then styles the CellRange1:CellRange2 block with black
        /// borders, the four-decimal format, the given boldness and autofitted columns; the block's
        /// format is set after the cell's own CellFormat, so it wins for any cell inside the block.
        /// </summary>
        private void InsertText(Excel.Worksheet ExcelWorksheet, int Row, int Col, object Value, string CellRange1, string CellRange2, bool isBold = false, string CellFormat = "")
        {
            InsertText(ExcelWorksheet, Row, Col, Value, CellFormat);
            Excel.Range r = ExcelWorksheet.get_Range(CellRange1, CellRange2);
            r.Borders.Color = System.Drawing.Color.Black.ToArgb();
            r.NumberFormat = FLOAT_NUMBERS_FORAMT;
            r.Font.Bold = isBold;
            r.EntireColumn.AutoFit();
        }

        /// <summary>
        /// Assigns the value to a single cell and then sets its number format; the empty default
        /// format is the one used for zero values.
        /// </summary>
        private void InsertText(Excel.Worksheet ExcelWorksheet, int Row, int Col, object Value, string CellFormat = "")
        {
            ExcelWorksheet.Cells[Row, Col] = Value;
            ((Excel.Range)ExcelWorksheet.Cells[Row, Col]).NumberFormat = CellFormat;
        }

        /// <summary>
        /// Converts a 1-based column number to letters in base 26 with no zero digit, building from
        /// the rightmost letter. For 28, 27 % 26 = 1 gives B and the dividend becomes 1, then 0
        /// gives A, so the result is AB. For 26, modulo 25 gives Z and the dividend becomes 0.
        /// Numbers below 1 give an empty string.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = string.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }
    }
}
