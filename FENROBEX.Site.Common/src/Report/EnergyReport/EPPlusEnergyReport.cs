/*
 * Fills the "Data" sheet of an Excel template with an energy report for one node, using EPPlus.
 * The constructor only stores the site meters, tariff list, time range and GMT offset.
 * CreateSingleWorkbook then opens the template and writes three blocks in order: a metadata block,
 * a per-tariff totals table and a per-interval records table. Save writes the result. Every write
 * goes through the shared _Row cursor, so the row numbers the metadata block reports depend on the
 * exact count and order of rows written after it. Call CreateSingleWorkbook before Save, and Close
 * to dispose the package.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Style;

using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Site.EnergyCollections;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.Common.Report.EnergyReport
{
    public class EPPlusEnergyReport
    {
        /// <summary>
        /// Only a sheet with exactly this name is filled; CreateSingleWorkbook throws if the
        /// template lacks it.
        /// </summary>
        private const string TEMPLATE_SHEET_NAME = "Data";
        /// <summary>
        /// Number format for energy values: four decimal places.
        /// </summary>
        private const string FLOAT_NUMBERS_FORAMT = "0.0000";
        /// <summary>
        /// Null until CreateSingleWorkbook runs; Save and Close both use it.
        /// </summary>
        private ExcelPackage _ExcelPackage;
        private ExcelWorksheet _CurrentSheet;
        private static Color BORDER_COLOR = Color.Black;
        /// <summary>
        /// Header fill colour; with the solid pattern set in CreateTableHeaders this gives headers
        /// with no visible fill.
        /// </summary>
        private Color DEFAULT_COLOR = Color.Transparent;

        private string _TemplateFilePath = String.Empty;
        /// <summary>
        /// Keyed by node name, then by energy type; each meter holds per-tariff totals and
        /// per-time, per-tariff values.
        /// </summary>
        private Dictionary<String, Dictionary<CodeEnergyType, TariffEnergyMeter>> _SiteTariffEnergyMeter;
        private List<Tariff> _TariffCollection;
        private DateTime _StartTime;
        private DateTime _EndTime;
        private TimeSpan _GMT;
        private string _SiteName;
        private string _CalendarFileName;

        /// <summary>
        /// Row cursor shared by every writer: each writes at _Row and the caller advances it, so
        /// the layout depends on the call order.
        /// </summary>
        private int _Row;

        /// <summary>
        /// Stores the inputs only; no file is opened until CreateSingleWorkbook is called.
        /// </summary>
        public EPPlusEnergyReport(string TemplateFilePath, string SiteName, string CalendarFileName, Dictionary<String, Dictionary<CodeEnergyType, TariffEnergyMeter>> SiteTariffEnergyMeter, List<Tariff> TariffCollection, DateTime StartTime, DateTime EndTime, TimeSpan GMT)
        {
            _TemplateFilePath = TemplateFilePath;
            _SiteTariffEnergyMeter = SiteTariffEnergyMeter;
            _TariffCollection = TariffCollection;
            _SiteName = SiteName;
            _StartTime = StartTime;
            _EndTime = EndTime;
            _GMT = GMT;
            _CalendarFileName = CalendarFileName;
        }

        /// <summary>
        /// Builds the report for one node in memory; nothing is written to disk until Save. A
        /// failure to open the template is rethrown with the original exception as its inner
        /// exception.
        /// </summary>
        public void CreateSingleWorkbook(string NodeName)
        {
            //Get the Worksheet template file
            try
            {
                FileInfo TemplateFile = new FileInfo(_TemplateFilePath);
                _ExcelPackage = new ExcelPackage(TemplateFile);
            }
            catch (Exception ex)
            {
                throw new Exception("Cannot open an Excel workbook, Please check if the template file is accessible.", ex);
            }

            //Getting a valid sheet
            if (TryGetSheetByName(_ExcelPackage.Workbook, TEMPLATE_SHEET_NAME, out _CurrentSheet))
            {
                InsertDataToCurrentSheet(NodeName, _ExcelPackage.Workbook);
            }
            else
                throw new Exception("Unknowen template sheet name!");

        }

        /// <summary>
        /// Returns the first sheet whose name matches exactly (case-sensitive); false on a null
        /// workbook, a workbook with no sheets, or no match.
        /// </summary>
        private bool TryGetSheetByName(ExcelWorkbook WorkBook, string SheetName, out ExcelWorksheet Sheet)
        {
            Sheet = null;
            if (WorkBook == null || WorkBook.Worksheets.Count < 1)
                return false;

            foreach (ExcelWorksheet worksheet in WorkBook.Worksheets)
            {
                if (worksheet.Name == SheetName)
                {
                    Sheet = worksheet;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes rows 1 to 12 of metadata, leaves row 13 blank, then the totals table from row 14
        /// and the records table after one more blank row. With N tariffs the totals header is row
        /// 14, tariff rows are 15 to 14+N, the records header is 16+N and the first record is 17+N.
        /// Throws KeyNotFoundException if NodeName is not in the site meter dictionary.
        /// </summary>
        private void InsertDataToCurrentSheet( string  NodeName, ExcelWorkbook CurrentWorkbook)
        {
            _Row = 1;

            
            int col1 = 1, col2 = 2;

            InsertText(_CurrentSheet, _Row, col1, "Site name");
            InsertText(_CurrentSheet, _Row, col2, _SiteName);
            _Row++;

            InsertText(_CurrentSheet, _Row, col1, "Node name");
            InsertText(_CurrentSheet, _Row, col2, NodeName);
            _Row++;

            InsertText(_CurrentSheet, _Row, col1, "Start Time");
            // Stored times are shifted by the GMT offset for display; e.g. 10:00 with a +02:00
            // offset shows as 12:00.
            InsertText(_CurrentSheet, _Row, col2, (_StartTime + _GMT), "MM/dd/yyyy HH:mm");
            _Row++;

            InsertText(_CurrentSheet, _Row, col1, "End Time");
            InsertText(_CurrentSheet, _Row, col2, (_EndTime + _GMT), "MM/dd/yyyy HH:mm");
            _Row++;                                              

            _CurrentSheet.Column(2).BestFit = true;

            InsertText(_CurrentSheet, _Row, col1, "Calendar file name");
            InsertText(_CurrentSheet, _Row, col2, _CalendarFileName);
            _Row++;

            InsertText(_CurrentSheet, _Row, col1, "Calendar file security code");
            InsertText(_CurrentSheet, _Row, col2, "XXXxxx");
            _Row++;

            _CurrentSheet.Column(1).BestFit = true;

            int NumberOfTariff = _TariffCollection.Count;
            InsertText(_CurrentSheet, _Row, col1, "Number of Tariffs");
            InsertText(_CurrentSheet, _Row, col2, NumberOfTariff);
            _Row++;

            // _Row is 8 here, so MetaRow is 14: the five remaining metadata rows (8–12), one blank
            // row and then the totals table header. Adding or removing a metadata row means
            // changing this offset too.
            int MetaRow = _Row+6;
            InsertText(_CurrentSheet, _Row, col1, "First tariff row:");
            InsertText(_CurrentSheet, _Row, col2, MetaRow+1);
            _Row++;
            
            InsertText(_CurrentSheet, _Row, col1, "Last Tariff row:");
            InsertText(_CurrentSheet, _Row, col2, MetaRow + NumberOfTariff);
            _Row++;

            // The record count comes only from the P_IN meter; it stays 0 when the node has no
            // P_IN meter.
            int NumberOfRecords = 0;
            if (_SiteTariffEnergyMeter[NodeName].ContainsKey(CodeEnergyType.P_IN))
                NumberOfRecords = _SiteTariffEnergyMeter[NodeName][CodeEnergyType.P_IN].TimeEnergyCollection.Count;

            InsertText(_CurrentSheet, _Row, 1, "Number of records:");
            InsertText(_CurrentSheet, _Row, 2, NumberOfRecords);
            _Row++;
            
            // First record row is N+17: N tariff rows after the header at MetaRow, one blank row
            // and the records header. E.g. 3 tariffs gives 20.
            int MetaRecordsRow = NumberOfTariff + MetaRow + 3;

            InsertText(_CurrentSheet, _Row, 1, "First record row:");
            InsertText(_CurrentSheet, _Row, 2, MetaRecordsRow);
            _Row++;

            InsertText(_CurrentSheet, _Row, 1, "Last record row:");
            
            // With no records the last row equals the first row, so both cells hold the same
            // number instead of an empty range.
            if(NumberOfRecords==0)
                InsertText(_CurrentSheet, _Row, 2, MetaRecordsRow);
            else
                InsertText(_CurrentSheet, _Row, 2, MetaRecordsRow+ NumberOfRecords-1);
            _Row++;

            // Blank row between the metadata block and the totals table.
            _Row++;
            
            InsertTotalTariffTable(NodeName, _CurrentSheet);

            _Row++; // Space bewteen the tables
            
            InsertTariffRecordsTable(NodeName, 1, _CurrentSheet);
            
        }

        /// <summary>
        /// Writes Value only into the top-left cell, then styles the whole range. The number format
        /// is always set to four decimals, whatever CellFormat was, because the later line
        /// overwrites the format set by the simple InsertText.
        /// </summary>
        private void InsertText(ExcelWorksheet ExcelWorksheet, int FromRow, int FromCol, int ToRow, int ToCol, object Value, Color Background, Color Forground, bool isBold= false, string CellFormat="", bool AddBorder = false)
        {
            InsertText(ExcelWorksheet, FromRow, FromCol, Value, CellFormat);

            using (ExcelRange range = ExcelWorksheet.Cells[FromRow, FromCol, ToRow, ToCol])
            {
                if (AddBorder)
                    SetRangeBorders(range, BORDER_COLOR, ExcelBorderStyle.Medium);

                range.Style.Numberformat.Format = FLOAT_NUMBERS_FORAMT;
                range.Style.Font.Bold = isBold;
                range.Style.Font.Color.SetColor(Forground);
                range.Style.Fill.BackgroundColor.SetColor(Background);
            }
        }

        /// <summary>
        /// Writes the header text into the top-left cell and merges the range, so a multi-cell
        /// header reads as one cell. When one row and one column are passed, as every caller here
        /// does, the merge covers a single cell.
        /// </summary>
        private void CreateTableHeaders(ExcelWorksheet ExcelWorksheet, int FromRow, int FromCol, int ToRow, int ToCol, string HeaderText, Color BackColor, bool AddBorders, bool IsBold, int FontSize, bool IsAutoFit = true)
        {
            ExcelWorksheet.Cells[FromRow, FromCol].Value = HeaderText;
            ExcelWorksheet.Cells[FromRow, FromCol, ToRow, ToCol].Merge = true;
            using (ExcelRange range = ExcelWorksheet.Cells[FromRow, FromCol, ToRow, ToCol])
            {
                // Backgound
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(BackColor);

                //Borders
                if (AddBorders)
                    SetRangeBorders(range, BORDER_COLOR, ExcelBorderStyle.Thin);
                
                //Text format
                range.Style.Font.Bold = IsBold;
                range.Style.Font.Size = FontSize;

                // Marks each column the header spans for best-fit width.
                if (IsAutoFit)
                    for (int Colcounter = FromCol; Colcounter <= ToCol; ++Colcounter)
                        ExcelWorksheet.Column(Colcounter).BestFit = true;
            }
        }

        /// <summary>
        /// Writes one row per time key of the node's P_IN meter, in the order that collection
        /// enumerates its keys. The columns are: time, summed P_IN, P_OUT, Q_IN, Q_OUT and S
        /// energy, tariff name and tariff ID. No rows follow the header when there is no P_IN
        /// meter.
        /// </summary>
        private void InsertTariffRecordsTable(string NodeName, int TableFirstCol, ExcelWorksheet CurrentSheet)
        {
            Dictionary<CodeEnergyType, TariffEnergyMeter> SiteMeters = _SiteTariffEnergyMeter[NodeName];

            // Header goes on the current row; data starts on the next.
            AddTariffRecordsTableHeaders(CurrentSheet); _Row++;

            List<DateTime> TimesCollection = new List<DateTime>();
            if (SiteMeters.ContainsKey( CodeEnergyType.P_IN))
                TimesCollection = new List<DateTime>(SiteMeters[CodeEnergyType.P_IN].TimeEnergyCollection.Keys);

            foreach (DateTime RecordTime in TimesCollection)
            {
                InsertTableText(CurrentSheet, _Row, TableFirstCol, RecordTime, Color.Black,"MM/dd/yyyy HH:mm");

                // Collects the tariffs that hold P_IN energy at this time; only P_IN is used to
                // name the tariff.
                List <Tariff> PotentialCollectionTariff= new List<Tariff>();

                double energy = 0;
               
                // Sums every tariff's share at this time, e.g. {T1: 1.5, T2: 0.5} gives 2.0 in the
                // KWh IN column.
                foreach (KeyValuePair<Tariff, double> keyPair in SiteMeters[CodeEnergyType.P_IN].TimeEnergyCollection[RecordTime])
                {
                    PotentialCollectionTariff.Add(keyPair.Key);
                     energy+= keyPair.Value;
                }
                  InsertTableText(CurrentSheet, _Row, TableFirstCol + 1, energy, Color.Black, FLOAT_NUMBERS_FORAMT);
                 
                
                energy = 0;
                // P_OUT, Q_IN, Q_OUT and S are indexed directly, without a ContainsKey check. Each
                // of these meters must exist and hold the same time keys as P_IN, or the lookup
                // throws.
                foreach (KeyValuePair<Tariff, double> keyPair in SiteMeters[CodeEnergyType.P_OUT].TimeEnergyCollection[RecordTime])
                {   energy+= keyPair.Value;  }

                InsertTableText(CurrentSheet, _Row, TableFirstCol + 2, energy, Color.Black, FLOAT_NUMBERS_FORAMT);
                
                energy = 0;
                foreach (KeyValuePair<Tariff, double> keyPair in SiteMeters[CodeEnergyType.Q_IN].TimeEnergyCollection[RecordTime])
                {
                    { energy+= keyPair.Value; }
                }
                InsertTableText(CurrentSheet, _Row, TableFirstCol + 3, energy, Color.Black, FLOAT_NUMBERS_FORAMT);
                
                energy = 0;
                foreach (KeyValuePair<Tariff, double> keyPair in SiteMeters[CodeEnergyType.Q_OUT].TimeEnergyCollection[RecordTime])
                {
                    {  energy+= keyPair.Value; }
                }
                InsertTableText(CurrentSheet, _Row, TableFirstCol + 4, energy, Color.Black, FLOAT_NUMBERS_FORAMT);
                
                energy = 0;
                foreach (KeyValuePair<Tariff, double> keyPair in SiteMeters[CodeEnergyType.S].TimeEnergyCollection[RecordTime])
                {
                    {  energy+= keyPair.Value; }
                }
                InsertTableText(CurrentSheet, _Row, TableFirstCol + 5, energy, Color.Black, FLOAT_NUMBERS_FORAMT);

                // Get only values for the ACTIVE_ENERGY_IMPORT as all other enegries are same values
                string TariffName = PotentialCollectionTariff[0].Name;
                int TariffID =  PotentialCollectionTariff[0].ID;
                string TariffID_Str = "--";
                Color TariffNameColor = Color.Black;
                // With more than one tariff the row shows a red message in the name column and
                // "--" in the ID column instead of a single tariff's name and ID.
                if (PotentialCollectionTariff.Count > 1)
                {
                    TariffName = "More than one tariff are exist!";
                    TariffID = -1;
                    TariffID_Str = "--";
                    TariffNameColor = Color.Red;
                }
               
                InsertTableText(CurrentSheet, _Row, TableFirstCol + 6, TariffName, TariffNameColor);
                if (PotentialCollectionTariff.Count > 1)
                    InsertTableText(CurrentSheet, _Row, TableFirstCol + 7, TariffID_Str, TariffNameColor);
                else
                    InsertTableText(CurrentSheet, _Row, TableFirstCol + 7, TariffID, TariffNameColor);

                _Row++;
            }

        }

        /// <summary>
        /// Applies the same style and colour to all four sides of the range.
        /// </summary>
        private void SetRangeBorders(ExcelRange Range, Color BorderColor, ExcelBorderStyle BorderStyle )
        {
            //Top
            Range.Style.Border.Top.Style = BorderStyle;
            Range.Style.Border.Top.Color.SetColor(BorderColor);

            //Bottom
            Range.Style.Border.Bottom.Style = BorderStyle;
            Range.Style.Border.Bottom.Color.SetColor(BorderColor);

            //Left
            Range.Style.Border.Left.Style = BorderStyle;
            Range.Style.Border.Left.Color.SetColor(BorderColor);

            //Right
            Range.Style.Border.Right.Style = BorderStyle;
            Range.Style.Border.Right.Color.SetColor(BorderColor);
        }

        /// <summary>
        /// Writes a value to one cell with no border or colour and marks its column for best fit.
        /// The default empty format leaves Excel's general format.
        /// </summary>
        private void InsertText(ExcelWorksheet ExcelWorksheet, int Row, int Col, object Value, string CellFormat = "")
        {
            ExcelWorksheet.Cells[Row, Col].Value = Value;
            ExcelWorksheet.Column(Col).BestFit = true;
            ExcelWorksheet.Cells[Row, Col].Style.Numberformat.Format = CellFormat;
        }
        /// <summary>
        /// Table-cell writer: like InsertText, but also sets the font colour and draws a thin black
        /// border around the single cell.
        /// </summary>
        private void InsertTableText(ExcelWorksheet ExcelWorksheet, int Row, int Col, object Value, Color FontColor,  string CellFormat = "")
        {
            ExcelWorksheet.Cells[Row, Col].Value = Value;
            ExcelWorksheet.Column(Col).BestFit = true;
            ExcelWorksheet.Cells[Row, Col].Style.Numberformat.Format = CellFormat;
            ExcelWorksheet.Cells[Row, Col].Style.Font.Color.SetColor(FontColor);

            using (ExcelRange range = ExcelWorksheet.Cells[Row, Col, Row, Col])
            {SetRangeBorders(range, BORDER_COLOR, ExcelBorderStyle.Thin);}
        }

      
        /// <summary>
        /// Writes the header row, then one row per tariff in _TariffCollection list order, so the
        /// tariff rows match the first/last tariff rows reported in the metadata.
        /// </summary>
        private void InsertTotalTariffTable(string NodeName, ExcelWorksheet CurrentSheet)
        {
            Dictionary<CodeEnergyType, TariffEnergyMeter> SiteMeters = _SiteTariffEnergyMeter[NodeName];

            AddTotalTariffTableHeaders(CurrentSheet);
            _Row++;
            //Add Data
            foreach (Tariff T in _TariffCollection)
            {
                // Column 1 is the first column; the totals table always starts at column A.
                AddTariffDataToTable(CurrentSheet, NodeName, T, 1);
                _Row++;
            }
        }
        /// <summary>
        /// Writes name, ID and the per-tariff totals of P_IN, P_OUT, Q_IN, Q_OUT and S for one
        /// tariff. A missing meter or a tariff absent from its totals gives 0 in the general format
        /// instead of four decimals. The lookup uses the Tariff object as the dictionary key, so it
        /// depends on Tariff's equality.
        /// </summary>
        private void AddTariffDataToTable(ExcelWorksheet CurrenSheet,string NodeName,Tariff T,int StartCol)
        {
            Dictionary<CodeEnergyType, TariffEnergyMeter> SiteMeters = _SiteTariffEnergyMeter[NodeName];

            //Adding tariff name cell
            InsertTableText(CurrenSheet, _Row, StartCol, T.Name, Color.Black);
            InsertTableText(CurrenSheet, _Row, StartCol+1, T.ID, Color.Black);


            if (SiteMeters.ContainsKey(CodeEnergyType.P_IN) && SiteMeters[CodeEnergyType.P_IN].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrenSheet, _Row, StartCol + 2, SiteMeters[CodeEnergyType.P_IN].EnergyPerTariffValues[T], Color.Black, FLOAT_NUMBERS_FORAMT);
            else
                InsertTableText(CurrenSheet, _Row, StartCol + 2, 0, Color.Black);

            if (SiteMeters.ContainsKey(CodeEnergyType.P_OUT) && SiteMeters[CodeEnergyType.P_OUT].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrenSheet, _Row, StartCol + 3, SiteMeters[CodeEnergyType.P_OUT].EnergyPerTariffValues[T], Color.Black, FLOAT_NUMBERS_FORAMT);
            else
               InsertTableText(CurrenSheet, _Row, StartCol + 3, 0, Color.Black); 

            if (SiteMeters.ContainsKey(CodeEnergyType.Q_IN) && SiteMeters[CodeEnergyType.Q_IN].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrenSheet, _Row, StartCol + 4, SiteMeters[CodeEnergyType.Q_IN].EnergyPerTariffValues[T], Color.Black, FLOAT_NUMBERS_FORAMT);
            else
                InsertTableText(CurrenSheet, _Row, StartCol + 4, 0, Color.Black);
            
            if (SiteMeters.ContainsKey(CodeEnergyType.Q_OUT) && SiteMeters[CodeEnergyType.Q_OUT].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrenSheet, _Row, StartCol + 5, SiteMeters[CodeEnergyType.Q_OUT].EnergyPerTariffValues[T], Color.Black, FLOAT_NUMBERS_FORAMT);
            else
                InsertTableText(CurrenSheet, _Row, StartCol + 5, 0, Color.Black);

            if (SiteMeters.ContainsKey(CodeEnergyType.S) && SiteMeters[CodeEnergyType.S].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrenSheet, _Row, StartCol + 6, SiteMeters[CodeEnergyType.S].EnergyPerTariffValues[T], Color.Black, FLOAT_NUMBERS_FORAMT);
            else
                InsertTableText(CurrenSheet, _Row, StartCol + 6, 0, Color.Black);
        }
        /// <summary>
        /// The header order must match the column offsets used in InsertTariffRecordsTable: eight
        /// columns from A.
        /// </summary>
        private void AddTariffRecordsTableHeaders(ExcelWorksheet CurrenSheet)
        {
            int ColIndex = 1;
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "Start Time", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KWh IN", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KWh OUT", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KVArh IN", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KVArh OUT", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KWAh", DEFAULT_COLOR, true, true, 10);

            ColIndex++;
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "Tariff name ", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "Tariff ID ", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
        }
        /// <summary>
        /// Seven headers whose order must match the offsets in AddTariffDataToTable: name, ID, then
        /// the five energy types.
        /// </summary>
        private void AddTotalTariffTableHeaders(ExcelWorksheet CurrenSheet)
        {
            int ColIndex = 1;

            var CellIndex = GetExcelColumnName(ColIndex) + _Row.ToString();
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "Tariff name", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            CellIndex = GetExcelColumnName(ColIndex) + _Row.ToString();
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "Tariff ID", DEFAULT_COLOR, true, true, 10);
            ColIndex++;

            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KWh IN", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KWh OUT", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KVArh IN", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KVArh OUT", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
            
            CreateTableHeaders(CurrenSheet, _Row, ColIndex, _Row, ColIndex, "KWAh", DEFAULT_COLOR, true, true, 10);
            ColIndex++;
        }

        /// <summary>
        /// Converts a 1-based column number to its letter name in bijective base 26. E.g. 28:
        /// (28-1)%26=1 gives 'B' and dividend (28-1)/26=1; then 0 gives 'A', so the result is "AB".
        /// For 26: modulo 25 gives 'Z' and dividend becomes 0, so the result is "Z". Zero or
        /// negative input returns an empty string.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                // 65 is the character code of 'A', so modulo 0–25 maps to 'A'–'Z'; each new letter
                // is prepended because lower digits come out first.
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (int)((dividend - modulo) / 26);
            }

            return columnName;
        }
        /// <summary>
        /// Writes the package to the given path; CreateSingleWorkbook must have run first, or
        /// _ExcelPackage is null.
        /// </summary>
        public void Save(string FileName)
        {
            FileInfo OutputFile = new FileInfo(FileName);
            _ExcelPackage.SaveAs(OutputFile);
        }

        /// <summary>
        /// Writes to the writer's underlying stream directly, bypassing the StreamWriter's own
        /// buffer.
        /// </summary>
        public void Save(StreamWriter Stream)
        {
            _ExcelPackage.SaveAs(Stream.BaseStream);
        }

        /// <summary>
        /// Disposes the package if one was opened; does nothing when CreateSingleWorkbook never
        /// ran.
        /// </summary>
        public void Close()
        {
            if (_ExcelPackage != null)
                _ExcelPackage.Dispose();
        }
    }
}
