/*
 * Builds Excel energy reports through COM automation. For each node it writes a data sheet holding
 * site and period details, a table of totals per tariff and a table of records per timestamp, all
 * read from a map of energy meters keyed by node name. There are three entry points, and each
 * works on a workbook opened read-only from a template file. CreateSingleWorkbook fills the
 * template's existing Data sheet. CreateMultiSheets adds, for each node, a data sheet plus renamed
 * copies of every template sheet to that same workbook. CreateMultiWorkbooks builds one new
 * workbook per node, holding a Data sheet and a copy of the first template sheet. Every writer
 * finds its target through the workbook's active sheet, which sheet creation and copying change,
 * and all writers share the _Row cursor, so the calls for one sheet must run in the order shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Site;
using FENROBEX.Site.Common;
using FENROBEX.Site.Common.TOU_Data;
using FENROBEX.Site.EnergyCollections;

namespace FENROBEX.Site.Common.Report.EnergyReport
{
    /// <summary>
    /// Keeps one Excel application and the workbooks it opens. Each Create method assigns a new
    /// application to _ExcelApp, so the matching save and close calls must run before another
    /// Create call on the same instance.
    /// </summary>
    public class EnergyDynamicXLSReport
    {
        private const string REPORT_TEMPLATE_SHEET_NAME = @"Report_Template";
        private const string TARIFF_TEMPLATE_SHEET_NAME = @"Tariffs_Template";
        /// <summary>
        /// Four-decimal number format used for the energy columns of the records table and by the
        /// styled InsertText overload.
        /// </summary>
        private const string FLOAT_NUMBERS_FORAMT = "0.0000";

        /// <summary>
        /// Names of the template sheets. CreateMultiSheets copies every one of them per node and
        /// then deletes the originals; CreateMultiWorkbooks looks up only the first name.
        /// </summary>
        private List<string> _TemplateSheetNameSCollection;
        /// <summary>
        /// Fill colour passed to both header builders for every header cell.
        /// </summary>
        private Color DEFAULT_COLOR = Color.Transparent;
        private Microsoft.Office.Interop.Excel.Application _ExcelApp;
        private Microsoft.Office.Interop.Excel.Workbook _ExcelWorkbook;
        /// <summary>
        /// Meters by node name and then by energy type. The outer keys decide which nodes get
        /// sheets or workbooks. Each inner map is read for P_IN, P_OUT, Q_IN, Q_OUT and S.
        /// </summary>
        private Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> _SiteTariffEnergyMeter;
        /// <summary>
        /// Assigned only in CreateMultiWorkbooks and null before that, so SaveMultiWorkbooks and
        /// CloseMultiWorkbook depend on that call having run.
        /// </summary>
        private Dictionary<string, Microsoft.Office.Interop.Excel.Workbook> _WorkbbokPerNodeCollection;
        private String _TemplateFilePath = String.Empty;
        private List<Tariff> _TariffCollection;
        private DateTime _StartTime;
        private DateTime _EndTime;
        private TimeSpan _GMT;
        private string _SiteName;
        /// <summary>
        /// Shared row cursor. InsertDataToCurrentSheet resets it to 1, and each table writer writes
        /// at _Row and then advances it, so the row numbers printed on the sheet rely on that exact
        /// order.
        /// </summary>
        private int _Row = 0;

        /// <summary>
        /// Stores the template location, sheet names, meters, tariffs and report period for later
        /// calls. Excel is not started until one of the Create methods runs.
        /// </summary>
        public EnergyDynamicXLSReport(string TemplateFilePath, List<string> TemplateSheetNames, string SiteName,
                                      Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> SiteTariffEnergyMeter,
                                      List<Tariff> TariffCollection, DateTime StartTime, DateTime EndTime, TimeSpan GMT)
        {
            _TemplateFilePath = TemplateFilePath;
            _TemplateSheetNameSCollection = TemplateSheetNames;
            _SiteTariffEnergyMeter = SiteTariffEnergyMeter;
            _TariffCollection = TariffCollection;
            _SiteName = SiteName;
            _StartTime = StartTime;
            _EndTime = EndTime;
            _GMT = GMT;
        }

        /// <summary>
        /// Fills the template's own Data sheet for one node. The result remains the open template
        /// workbook, which SaveCurrentWorkbook writes out as a copy and Close releases.
        /// </summary>
        public void CreateSingleWorkbook(string NodeName)
        {
            try
            {
                // Any failure to start Excel is rethrown with a fixed message, keeping the
                // original exception as the inner exception.
                _ExcelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            }
            catch (Exception exc)
            {
                throw new Exception(@"Cannot create an Excel instance. MS Excel office not exist!", exc);
            }

            try
            {
                // The third argument opens the template read-only, so output goes out through
                // SaveCopyAs and the template file itself is never overwritten.
                _ExcelWorkbook = _ExcelApp.Workbooks.Open(_TemplateFilePath, 1, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
            }
            catch (Exception exc)
            {
                throw new Exception(@"Cannot open an Excel workbook, Please check if the template file is accessible.", exc);
            }

            Microsoft.Office.Interop.Excel.Worksheet DataWorkSheet;
            // Only a template with a sheet named exactly Data is accepted. Selecting that sheet
            // makes it the active sheet, which is where InsertDataToCurrentSheet writes.
            if (TryGetSheetByName(_ExcelWorkbook, @"Data", out DataWorkSheet))
            {
                DataWorkSheet.Select(System.Type.Missing);
                InsertDataToCurrentSheet(NodeName, _ExcelWorkbook);
            }
            else
                throw new Exception("Unknowen Template!");

        }

       
        /// <summary>
        /// Writes a copy of whichever workbook Excel has active. After CreateSingleWorkbook or
        /// CreateMultiSheets, that is the filled template workbook.
        /// </summary>
        public void SaveCurrentWorkbook(string FilePath)
        {
            Save(FilePath, _ExcelApp.ActiveWorkbook);
        }
        
        /// <summary>
        /// Discards unsaved changes, quits Excel and releases its COM wrapper, so save before
        /// calling this.
        /// </summary>
        public void Close()
        {
            if (_ExcelWorkbook != null)
            {
                CloseWorkbook(_ExcelWorkbook);
                _ExcelWorkbook = null;
            }

            if (_ExcelApp != null)
            {
                _ExcelApp.Quit();
                Marshal.ReleaseComObject(_ExcelApp);
            }
            // Forcing a collection and waiting for finalizers releases the remaining runtime
            // wrappers for sheets and ranges, which lets the Excel process exit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// For each node, fills a new sheet Data_&lt;node&gt;, then copies every template sheet as
        /// &lt;template&gt;_&lt;node&gt; with cell A1 naming that data sheet. The original template
        /// sheets are then deleted. For example, nodes N1 and N2 with template T give Data_N1,
        /// T_N1, Data_N2 and T_N2.
        /// </summary>
        public void CreateMultiSheets()
        {
            _ExcelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            _ExcelWorkbook = _ExcelApp.Workbooks.Open(_TemplateFilePath, 1, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
            foreach (string NodeName in _SiteTariffEnergyMeter.Keys)
            {
                CreateDataSheet(NodeName, @"Data_" + NodeName, _ExcelWorkbook);
                CreateReportTemplate(NodeName, _ExcelWorkbook);
            }

            try
            {
                // Deletion stops with an exception at the first listed template sheet that is not
                // found, after the sheets listed before it have already been removed.
                RemoveTemplates(_ExcelWorkbook);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Builds one workbook per node and keeps it open in _WorkbbokPerNodeCollection for
        /// SaveMultiWorkbooks. The template workbook is closed once every node is done.
        /// </summary>
        public void CreateMultiWorkbooks()
        {
            _ExcelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            _WorkbbokPerNodeCollection = new Dictionary<string, Microsoft.Office.Interop.Excel.Workbook>();

            // Open the template workbook. the template data will  be copied from this workbook
            Microsoft.Office.Interop.Excel.Workbook TemplateExcelWorkbook = _ExcelApp.Workbooks.Open(_TemplateFilePath, 1, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
            Microsoft.Office.Interop.Excel.Worksheet TemplateExcelSheet;

            // The lookup runs on the active workbook, which is the template just opened, and only
            // the first configured template name is used.
            if (TryGetSheetByName(_ExcelApp.ActiveWorkbook, _TemplateSheetNameSCollection[0], out TemplateExcelSheet) == false)
                throw new Exception("Template not found!");

            // Each node gets a fresh workbook trimmed down to a single sheet. That sheet, named
            // Empty_Sheet, stays last and acts as the anchor, since both Sheets.Add and Copy
            // insert before the last sheet. A duplicate node name would make Add throw, but
            // dictionary keys are unique.
            foreach (string NodeName in _SiteTariffEnergyMeter.Keys)
            {
                // create a single workbook
                Microsoft.Office.Interop.Excel.Workbook CurrentSheet = _ExcelApp.Workbooks.Add();

                // remove all extra sheets except the first one.
                while (CurrentSheet.Sheets.Count > 1)
                    ((Microsoft.Office.Interop.Excel.Worksheet)CurrentSheet.ActiveSheet).Delete();

                ((Microsoft.Office.Interop.Excel.Worksheet)CurrentSheet.ActiveSheet).Name = @"Empty_Sheet";

                // add the current excel workbook to the collection
                _WorkbbokPerNodeCollection.Add(NodeName, CurrentSheet);

                // create the data sheet
                CreateDataSheet(NodeName, @"Data", CurrentSheet);

                // Inserts the template sheet before Empty_Sheet and gives the copy the template
                // sheet's own name.
                this.AddSheetToWorkbook(CurrentSheet, TemplateExcelSheet);
            }

            // close the template excel
            CloseWorkbook(TemplateExcelWorkbook);
        }

        /// <summary>
        /// Closes every per-node workbook without saving and quits Excel, so call
        /// SaveMultiWorkbooks for each node first.
        /// </summary>
        public void CloseMultiWorkbook()
        {
            foreach (KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook> KeyValuePair in _WorkbbokPerNodeCollection)
            {
                // close the data workbook
                CloseWorkbook(KeyValuePair.Value);
            }

            if (_ExcelApp != null)
            {
                _ExcelApp.Quit();
                Marshal.ReleaseComObject(_ExcelApp);
            }
        }

        /// <summary>
        /// A node with no workbook is ignored without error. SaveCopyAs leaves the workbook open,
        /// so it can be saved more than once.
        /// </summary>
        public void SaveMultiWorkbooks(string NodeName, string FileName)
        {
            if (_WorkbbokPerNodeCollection.ContainsKey(NodeName))
                _WorkbbokPerNodeCollection[NodeName].SaveCopyAs(FileName);
        }

        private void Save(string FilePath, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook)
        {
            CurrentWorkbook.SaveCopyAs(FilePath);
        }

        /// <summary>
        /// Close(false) discards changes. A null book is skipped.
        /// </summary>
        private void CloseWorkbook(Microsoft.Office.Interop.Excel.Workbook book)
        {
            if (book != null)
            {
                book.Close(false, Type.Missing, Type.Missing);
                Marshal.ReleaseComObject(book);
            }
        }

        /// <summary>
        /// DisplayAlerts is turned off so Excel's confirmation prompt does not block each Delete.
        /// It is switched back on only after every name has been found and deleted.
        /// </summary>
        private void RemoveTemplates(Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook)
        {
            _ExcelApp.DisplayAlerts = false;
            foreach (string TemplateSheetName in _TemplateSheetNameSCollection)
            {
                Microsoft.Office.Interop.Excel.Worksheet ExistedSheet;
                if (TryGetSheetByName(CurrentWorkbook, TemplateSheetName, out ExistedSheet))
                    ExistedSheet.Delete();
                else
                    throw new Exception(@"Templtae not found (" + TemplateSheetName + @") , therefor it wont removed");
            }
            _ExcelApp.DisplayAlerts = true;
        }

         /// <summary>
         /// The new sheet becomes active, and InsertDataToCurrentSheet writes to the active sheet,
         /// so these two steps must stay in this order.
         /// </summary>
         private void CreateDataSheet(string NodeName, string SheetName, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook)
        {
            AddNewSheet(SheetName, CurrentWorkbook);
            InsertDataToCurrentSheet(NodeName, CurrentWorkbook);
        }

        /// <summary>
        /// Copies each template sheet from TemplateWorkbook into CurrentWorkbook, naming each copy
        /// &lt;template&gt;_&lt;node&gt; through AddTemplateToWorkbook.
        /// </summary>
        private void CreateReportTemplateMultiWorkbooks(string NodeName, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook, Microsoft.Office.Interop.Excel.Workbook TemplateWorkbook)
        {
            foreach (string TemplateSheetName in _TemplateSheetNameSCollection)
                AddTemplateToWorkbook(TemplateSheetName, NodeName, CurrentWorkbook, TemplateWorkbook);
        }

        /// <summary>
        /// Copy inserts the sheet before Book's last sheet and activates the new copy. That is why
        /// the rename goes through ActiveSheet, giving the copy the source sheet's name.
        /// </summary>
        private void AddSheetToWorkbook(Microsoft.Office.Interop.Excel.Workbook Book, Microsoft.Office.Interop.Excel.Worksheet Sheet)
        {
            Sheet.Copy(Book.Sheets[Book.Sheets.Count], Type.Missing);
            ((Microsoft.Office.Interop.Excel.Worksheet)Book.ActiveSheet).Name = Sheet.Name;
        }

        /// <summary>
        /// Source and destination are the same workbook here. The copy is active right after it is
        /// made, so AddDataToTemplateSheet writes into the new copy and not into the template.
        /// </summary>
        private void CreateReportTemplate(string NodeName, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook)
        {
            foreach (string TemplateSheetName in _TemplateSheetNameSCollection)
            {
                AddTemplateToWorkbook(TemplateSheetName, NodeName, CurrentWorkbook, CurrentWorkbook);
                AddDataToTemplateSheet(NodeName, CurrentWorkbook);
            }
        }

        /// <summary>
        /// Writes Data_&lt;node&gt; into cell A1 of the active sheet. This matches the data sheet
        /// name that CreateMultiSheets gives the same node.
        /// </summary>
        private void AddDataToTemplateSheet(string NodeName, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook)
        {
            Microsoft.Office.Interop.Excel.Worksheet TemplateSheet = (Microsoft.Office.Interop.Excel.Worksheet)(CurrentWorkbook.ActiveSheet);
            String TemplateSheetName = TemplateSheet.Name;
            InsertText(TemplateSheet, 1, 1, "Data_" + NodeName);
        }

        /// <summary>
        /// Throws FileNotFoundException when TemplateWorkbook has no sheet with the given name. The
        /// copy is named &lt;template&gt;_&lt;node&gt;; for example, Report and N1 give Report_N1.
        /// Excel limits sheet names to 31 characters, so a longer combined name makes the rename
        /// fail.
        /// </summary>
        private void AddTemplateToWorkbook(string TemplateSheetName, string NodeName, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook, Microsoft.Office.Interop.Excel.Workbook TemplateWorkbook)
        {
            // find the template inside the template workbook and add it to the current created workbook
            Microsoft.Office.Interop.Excel.Worksheet TemplateSheet;
            if (TryGetSheetByName(TemplateWorkbook, TemplateSheetName, out TemplateSheet) == false)
                throw new FileNotFoundException(@"template sheet (" + TemplateSheetName + @") not found!");

            TemplateSheet.Copy(CurrentWorkbook.Sheets[CurrentWorkbook.Sheets.Count], Type.Missing);
            ((Microsoft.Office.Interop.Excel.Worksheet)CurrentWorkbook.ActiveSheet).Name = TemplateSheetName + @"_" + NodeName;
        }

        /// <summary>
        /// Scans the sheets in order and returns the first whose name equals SheetName under C#
        /// ordinal, case-sensitive string comparison. A null workbook or one without sheets returns
        /// false with Sheet set to null.
        /// </summary>
        private bool TryGetSheetByName(Microsoft.Office.Interop.Excel.Workbook WorkBook, string SheetName, out Microsoft.Office.Interop.Excel.Worksheet Sheet)
        {
            Sheet = null;
            if (WorkBook == null || WorkBook.Sheets.Count < 1)
                return false;

            foreach (Microsoft.Office.Interop.Excel.Worksheet EcxelWorkSheet in WorkBook.Sheets)
                if (EcxelWorkSheet.Name == SheetName)
                {
                    Sheet = EcxelWorkSheet;
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Insert the Node defined properties to the current workbook
        /// </summary>
        private void InsertDataToCurrentSheet(string NodeName, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook)
        {
            // All writes in this method and the two table writers go to the active sheet, so the
            // caller must activate the target sheet first.
            Microsoft.Office.Interop.Excel.Worksheet CurrentSheet = (Microsoft.Office.Interop.Excel.Worksheet)CurrentWorkbook.ActiveSheet;
            // Label and value pairs go in columns A and B. Rows 1 to 7 hold the site, node, start,
            // end, calendar name, calendar code and tariff count, so _Row is 8 when the tariff row
            // numbers are computed.
            _Row = 1;
            int DataLabelsColumn1 = 1;
            int DataLabelsColumn2 = 2;

            // insert general info about the site
            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "Site name");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, _SiteName);
            _Row++;

            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "Node name");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, NodeName);
            _Row++;

            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "Start Time");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, _StartTime, "MM/dd/yyyy HH:mm");
            _Row++;

            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "End Time");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, _EndTime, "MM/dd/yyyy HH:mm");
            _Row++;

            ((Range)CurrentSheet.Cells[_Row, DataLabelsColumn2]).EntireColumn.AutoFit();

            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "Calendar file name");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, @"XXX");
            _Row++;

            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "Calendar file security code");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, @"XXXxxx");
            _Row++;

            ((Range)CurrentSheet.Cells[_Row, DataLabelsColumn1]).EntireColumn.AutoFit();

            Int32 NumberOfTariffs = _TariffCollection.Count;
            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "Number of Tariffs");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, NumberOfTariffs);
            _Row++;

            // _Row is 8 here, so FirstTariffRow is 14, which is where the total tariff table
            // header will land. The first tariff then sits one row lower. For example, with 3
            // tariffs the two rows report 15 and 17.
            int FirstTariffRow = _Row + 6;
            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "First tariff row:");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, FirstTariffRow + 1);
            _Row++;
            InsertText(CurrentSheet, _Row, DataLabelsColumn1, "Last Tariff row:");
            InsertText(CurrentSheet, _Row, DataLabelsColumn2, FirstTariffRow + NumberOfTariffs);
            _Row++;

            Int32 NumberOfRecords = 0;
            // The record count comes only from the P_IN meter. A node without P_IN reports zero
            // records and gets an empty records table.
            if (_SiteTariffEnergyMeter[NodeName].ContainsKey(CodeEnergyType.P_IN))
                NumberOfRecords = _SiteTariffEnergyMeter[NodeName][CodeEnergyType.P_IN].TimeEnergyCollection.Count;

            InsertText(CurrentSheet, _Row, 1, "Number of records:");
            InsertText(CurrentSheet, _Row, 2, NumberOfRecords);
            _Row++;

            // Tariff rows end at 14+N, a blank row follows, and the records header sits at 16+N,
            // so the first record lands at N+17. For example, 3 tariffs put the header at 19 and
            // the first record at 20; with 5 records the last record is row 24.
            int FirstRecordRow = NumberOfTariffs + FirstTariffRow + 3;

            InsertText(CurrentSheet, _Row, 1, "First record row:");
            InsertText(CurrentSheet, _Row, 2, FirstRecordRow);
            _Row++;
            InsertText(CurrentSheet, _Row, 1, "Last record row:");
            // With zero records, the last record row is reported equal to the first rather than
            // one less.
            if (NumberOfRecords == 0)
            {
                InsertText(CurrentSheet, _Row, 2, FirstRecordRow);
            }
            else
            {
                InsertText(CurrentSheet, _Row, 2, FirstRecordRow + NumberOfRecords - 1);
            }

            // The two increments move _Row from 12 to 14, the row FirstTariffRow assumed. Adding
            // or removing any row above would make the printed row numbers wrong.
            _Row++;
            _Row++;

            // insert the total tariff table
            InsertTotalTariffTable(NodeName, CurrentWorkbook);
            // This blank row, together with the header row, makes up the +3 offset in
            // FirstRecordRow.
            _Row++;

            // insert the tariff record table
            InsertTariffRecordsTable(NodeName, 1, CurrentWorkbook);
        }

        /// <summary>
        /// Writes the header at _Row, then one row per P_IN timestamp. The columns are time, then
        /// P_IN, P_OUT, Q_IN, Q_OUT and S totals, then the tariff label.
        /// </summary>
        private void InsertTariffRecordsTable(string NodeName, int TableFirstCol, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook)
        {
            Microsoft.Office.Interop.Excel.Worksheet CurrentSheet = (Microsoft.Office.Interop.Excel.Worksheet)CurrentWorkbook.ActiveSheet;
            Dictionary<CodeEnergyType, TariffEnergyMeter> SiteTariffEnergyMeter = _SiteTariffEnergyMeter[NodeName];
            AddTariffRecordsTableHeaders(CurrentWorkbook);
            _Row++;

            // create a sorted list of the time stamps
            List<DateTime> TimeStamps = new List<DateTime>();

            // Rows follow the order in which the P_IN collection enumerates its keys. Without
            // P_IN, only the header is written.
            if (SiteTariffEnergyMeter.ContainsKey(CodeEnergyType.P_IN))
                TimeStamps = new List<DateTime>(SiteTariffEnergyMeter[CodeEnergyType.P_IN].TimeEnergyCollection.Keys);

            double TotalValue;
            foreach (DateTime TimeStamp in TimeStamps)
            {
                InsertTableText(CurrentSheet, _Row, TableFirstCol, TimeStamp, "MM/dd/yyyy HH:mm");

                List<Tariff> TariffCollections = new List<Tariff>();
                TotalValue = 0.0;
                // Each energy column is the sum of that timestamp's values over all its tariffs.
                // The tariff keys from P_IN are collected only to label the row.
                foreach (KeyValuePair<Tariff, double> ValuePair in SiteTariffEnergyMeter[CodeEnergyType.P_IN].TimeEnergyCollection[TimeStamp])
                {
                    TariffCollections.Add(ValuePair.Key);
                    TotalValue += ValuePair.Value;
                }

                InsertTableText(CurrentSheet, _Row, TableFirstCol + 1, TotalValue, FLOAT_NUMBERS_FORAMT);

                TotalValue = 0.0;
                // P_OUT, Q_IN, Q_OUT and S are read without any presence check, so each of them
                // must hold an entry for every P_IN timestamp.
                foreach (KeyValuePair<Tariff, double> ValuePair in SiteTariffEnergyMeter[CodeEnergyType.P_OUT].TimeEnergyCollection[TimeStamp])
                    TotalValue += ValuePair.Value;

                InsertTableText(CurrentSheet, _Row, TableFirstCol + 2, TotalValue, FLOAT_NUMBERS_FORAMT);

                TotalValue = 0.0;
                foreach (KeyValuePair<Tariff, double> ValuePair in SiteTariffEnergyMeter[CodeEnergyType.Q_IN].TimeEnergyCollection[TimeStamp])
                    TotalValue += ValuePair.Value;

                InsertTableText(CurrentSheet, _Row, TableFirstCol + 3, TotalValue, FLOAT_NUMBERS_FORAMT);

                TotalValue = 0.0;
                foreach (KeyValuePair<Tariff, double> ValuePair in SiteTariffEnergyMeter[CodeEnergyType.Q_OUT].TimeEnergyCollection[TimeStamp])
                    TotalValue += ValuePair.Value;

                InsertTableText(CurrentSheet, _Row, TableFirstCol + 4, TotalValue, FLOAT_NUMBERS_FORAMT);

                TotalValue = 0.0;
                foreach (KeyValuePair<Tariff, double> ValuePair in SiteTariffEnergyMeter[CodeEnergyType.S].TimeEnergyCollection[TimeStamp])
                    TotalValue += ValuePair.Value;

                InsertTableText(CurrentSheet, _Row, TableFirstCol + 5, TotalValue, FLOAT_NUMBERS_FORAMT);

                // The tariff cell shows the ToString of the first tariff collected from P_IN for
                // this timestamp.
                string TariffName = TariffCollections[0].ToString();
                InsertTableText(CurrentSheet, _Row, TableFirstCol + 6, TariffName);
                _Row++;
            }
        }

        /// <summary>
        /// Writes the header at _Row, then one row per tariff in _TariffCollection order. On
        /// return, _Row points just past the last tariff row.
        /// </summary>
        private void InsertTotalTariffTable(string NodeName, Microsoft.Office.Interop.Excel.Workbook CurrentBook)
        {
            Microsoft.Office.Interop.Excel.Worksheet CurrentSheet = (Microsoft.Office.Interop.Excel.Worksheet)CurrentBook.ActiveSheet;
            Dictionary<CodeEnergyType, TariffEnergyMeter> SiteTariffEnergyMeter = _SiteTariffEnergyMeter[NodeName];

            AddTotalTariffTableHeaders(CurrentBook);
            _Row++;
        
            foreach (Tariff T in _TariffCollection)
            {
                AddTariffDataToTable(CurrentBook, NodeName, T, 1);
                _Row++;
            }
        }

        /// <summary>
        /// Starting at StartCol, writes the tariff name and ID, then the P_IN, P_OUT, Q_IN, Q_OUT
        /// and S totals. A missing energy type, or a tariff absent from that type's totals, writes
        /// 0 instead of failing. Tariffs are matched using the dictionary's equality for Tariff.
        /// </summary>
        private void AddTariffDataToTable(Microsoft.Office.Interop.Excel.Workbook CurrentBook, string NodeName, Tariff T, int StartCol)
        {
            Dictionary<CodeEnergyType, TariffEnergyMeter> SiteTariffEnergyMeter = _SiteTariffEnergyMeter[NodeName];
            Microsoft.Office.Interop.Excel.Worksheet CurrentSheet = (Microsoft.Office.Interop.Excel.Worksheet)CurrentBook.ActiveSheet;
            InsertTableText(CurrentSheet, _Row, StartCol, T.Name);
            InsertTableText(CurrentSheet, _Row, StartCol + 1, T.ID);

            if (SiteTariffEnergyMeter.ContainsKey(CodeEnergyType.P_IN) && SiteTariffEnergyMeter[CodeEnergyType.P_IN].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrentSheet, _Row, StartCol + 2, SiteTariffEnergyMeter[CodeEnergyType.P_IN].EnergyPerTariffValues[T]);
            else
                InsertTableText(CurrentSheet, _Row, StartCol + 2, 0);

            if (SiteTariffEnergyMeter.ContainsKey(CodeEnergyType.P_OUT) && SiteTariffEnergyMeter[CodeEnergyType.P_OUT].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrentSheet, _Row, StartCol + 3, SiteTariffEnergyMeter[CodeEnergyType.P_OUT].EnergyPerTariffValues[T]);
            else
                InsertTableText(CurrentSheet, _Row, StartCol + 3, 0);

            if (SiteTariffEnergyMeter.ContainsKey(CodeEnergyType.Q_IN) && SiteTariffEnergyMeter[CodeEnergyType.Q_IN].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrentSheet, _Row, StartCol + 4, SiteTariffEnergyMeter[CodeEnergyType.Q_IN].EnergyPerTariffValues[T]);
            else
                InsertTableText(CurrentSheet, _Row, StartCol + 4, 0);

            if (SiteTariffEnergyMeter.ContainsKey(CodeEnergyType.Q_OUT) && SiteTariffEnergyMeter[CodeEnergyType.Q_OUT].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrentSheet, _Row, StartCol + 5, SiteTariffEnergyMeter[CodeEnergyType.Q_OUT].EnergyPerTariffValues[T]);
            else
                InsertTableText(CurrentSheet, _Row, StartCol + 5, 0);

            if (SiteTariffEnergyMeter.ContainsKey(CodeEnergyType.S) && SiteTariffEnergyMeter[CodeEnergyType.S].EnergyPerTariffValues.ContainsKey(T))
                InsertTableText(CurrentSheet, _Row, StartCol + 6, SiteTariffEnergyMeter[CodeEnergyType.S].EnergyPerTariffValues[T]);
            else
                InsertTableText(CurrentSheet, _Row, StartCol + 6, 0);
        }

        /// <summary>
        /// Seven single-cell headers on the current _Row, starting at column A and matching the
        /// columns InsertTariffRecordsTable fills. Both range ends name the same cell, so no merge
        /// spans columns.
        /// </summary>
        private void AddTariffRecordsTableHeaders(Microsoft.Office.Interop.Excel.Workbook CurrentBook)
        {
            Microsoft.Office.Interop.Excel.Worksheet CurrentSheet = (Microsoft.Office.Interop.Excel.Worksheet)CurrentBook.ActiveSheet;

            int Col = 1;

            string CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "Start Time", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KWh IN", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KWh OUT", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KVArh IN", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KVArh OUT", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KWAh", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            string CellRange2 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "Tariff ", CellRange2, CellRange2, 0, DEFAULT_COLOR, true, true, 10);
            Col++;
        }

        /// <summary>
        /// Seven single-cell headers on the current _Row, in the same column order that
        /// AddTariffDataToTable fills.
        /// </summary>
        private void AddTotalTariffTableHeaders(Microsoft.Office.Interop.Excel.Workbook CurrentBook)
        {
            Microsoft.Office.Interop.Excel.Worksheet CurrentSheet = (Microsoft.Office.Interop.Excel.Worksheet)CurrentBook.ActiveSheet;
            int Col = 1;

            string CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "Tariff name", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;
            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "Tariff ID", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KWh IN", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KWh OUT", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KVArh IN", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KVArh OUT", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;

            CellRange1 = GetExcelColumnName(Col) + _Row.ToString();
            CreateTableHeaders(CurrentSheet, _Row, Col, "KWAh", CellRange1, CellRange1, 0, DEFAULT_COLOR, true, true, 10);
            Col++;
        }

        /// <summary>
        /// Passing the last sheet as the Before argument inserts the new sheet just ahead of it.
        /// The new sheet becomes active, so it is renamed through ActiveSheet.
        /// </summary>
        private void AddNewSheet(string SheetName, Microsoft.Office.Interop.Excel.Workbook CurrentWorkbook)
        {
            CurrentWorkbook.Sheets.Add(CurrentWorkbook.Sheets[CurrentWorkbook.Sheets.Count]);

            ((Microsoft.Office.Interop.Excel.Worksheet)CurrentWorkbook.ActiveSheet).Name = SheetName;
        }

        /// <summary>
        /// Puts the text in (Row, Col), then styles the range between the two cell references with
        /// a merge, fill, black borders and bold. FontSize is applied as the column width, and
        /// AutoFit, which is on by default, then resizes the column to its content.
        /// </summary>
        private void CreateTableHeaders(Microsoft.Office.Interop.Excel.Worksheet ExcelWorksheet,
                                        int Row, int Col, string HeaderText, string CellRange1,
                                        string CellRange2, int MergeColumnsNumber, Color BackColor, bool AddBorders,
                                        bool IsBold, int FontSize, bool IsAutoFit = true)
        {
            ExcelWorksheet.Cells[Row, Col] = HeaderText;
            Range xlfRange = ExcelWorksheet.Range[CellRange1, CellRange2];

            xlfRange.Merge(MergeColumnsNumber);
            xlfRange.Interior.Color = BackColor.ToArgb();
            if (AddBorders)
                xlfRange.Borders.Color = Color.Black.ToArgb();

            xlfRange.Font.Bold = IsBold;
            xlfRange.ColumnWidth = FontSize;
            if (IsAutoFit)
                xlfRange.Columns.AutoFit();
        }

        /// <summary>
        /// Applies CreateTableHeaders and then sets the font colour on the same range.
        /// </summary>
        private void CreateHeaders(Microsoft.Office.Interop.Excel.Worksheet ExcelWorksheet,
                                        int Row, int Col, string HeaderText, string CellRange1,
                                        string CellRange2, int MergeColumnsNumber, Color BackColor, bool AddBorders,
                                        bool IsBold, int FontSize, Color Foreground, bool IsAutoFit = true)
        {

            CreateTableHeaders(ExcelWorksheet, Row, Col, HeaderText, CellRange1, CellRange2, MergeColumnsNumber, BackColor,
                               AddBorders, IsBold, FontSize, IsAutoFit);

            Range xlfRange = ExcelWorksheet.Range[CellRange1, CellRange2];
            xlfRange.Font.Color = Foreground;
        }
        /// <summary>
        /// Writes one table cell with its value, a fitted column, the given number format and a
        /// black border. Both table bodies use this, while the label block above the tables uses
        /// the borderless InsertText.
        /// </summary>
        private void InsertTableText(Microsoft.Office.Interop.Excel.Worksheet ExcelWorksheet,
                                    int Row, int Col, object Value, string CellFormat = @"")
        {

            ExcelWorksheet.Cells[Row, Col] = Value;

            ((Range)ExcelWorksheet.Cells[Row, Col]).EntireColumn.AutoFit();
            ((Range)ExcelWorksheet.Cells[Row, Col]).NumberFormat = CellFormat;
            ((Range)ExcelWorksheet.Cells[Row, Col]).Borders.Color= Color.Black.ToArgb();

        }

        /// <summary>
        /// Writes the cell through the plain overload, then styles the range between the two
        /// references with a border, the fixed four-decimal format, bold, and font and fill
        /// colours.
        /// </summary>
        private void InsertText(Microsoft.Office.Interop.Excel.Worksheet ExcelWorksheet,
                                int Row, int Col, object Value, string CellRange1, string CellRange2, Color Background, Color Forground,
                                bool isBold = false, string CellFormat = @"", bool AddBorder = false)
        {
            InsertText(ExcelWorksheet, Row, Col, Value, CellFormat);
            Range Range = ExcelWorksheet.Range[CellRange1, CellRange2];
            Range.Borders.Color = Color.Black.ToArgb();
            Range.NumberFormat = FLOAT_NUMBERS_FORAMT;
            Range.Font.Bold = isBold;
            Range.Font.Color = Forground;
            Range.Interior.Color = Background;

            if (AddBorder)
            {
                Range.Borders.Color = Color.Black.ToArgb();
            }
        }

        /// <summary>
        /// Writes a label or value with the given number format and fits its column, without adding
        /// a border.
        /// </summary>
        private void InsertText(Microsoft.Office.Interop.Excel.Worksheet ExcelWorksheet,
                                int Row, int Col, object Value, string CellFormat = @"")
        {

            ExcelWorksheet.Cells[Row, Col] = Value;

            ((Range)ExcelWorksheet.Cells[Row, Col]).EntireColumn.AutoFit();

            ((Range)ExcelWorksheet.Cells[Row, Col]).NumberFormat = CellFormat;

        }

        /// <summary>
        /// Turns a 1-based column number into letters in bijective base 26. Subtracting 1 before
        /// taking the remainder makes 26 map to Z instead of carrying. For example, 28 gives
        /// remainder 1 (B), the dividend becomes 1, then remainder 0 gives A, so the result is AB.
        /// Zero or a negative number gives an empty name.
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
