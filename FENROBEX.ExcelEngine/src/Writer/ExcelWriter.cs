/*
 * Builds a spreadsheet export step by step on one file path: the constructor creates the package
 * and its stylesheet, and each later call reopens the file, adds or extends a sheet, saves and
 * closes it. Configuration, event and measurement content is first gathered into DataTables, whose
 * column names become header cells and whose rows become spreadsheet rows. A data sheet is created
 * by a first call, and later chunks are appended by streaming the old sheet into a replacement
 * part. Three fields carry state between calls: _sheetDataCounter picks sheet ids and the part to
 * append to, _lastRecordedPoint drops timestamps already written, and _stopTask halts writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Data;
using System.Windows.Forms;
using CommonTasks = FENROBEX.Data.Common.NumericFormatUtils;

using System.Text;

using PQZDateTime = TelroLor.PQZDateTime;
using PQZTimeSpan = TelroLor.PQZTimeSpan;

namespace FENROBEX.ExcelEngine.Writer
{
    /// <summary>
    /// Keeps no document open between calls, because every method that touches the workbook opens
    /// the file at _filePath itself. A data sheet's first write, with firstTime true, must come
    /// before any append to it, since appends use the part chosen by _sheetDataCounter.
    /// </summary>
    public class ExcelWriter
    {
        /// <summary>
        /// Seconds-only format used after the total minutes for durations longer than an hour.
        /// </summary>
        private readonly string EVENT_DURATION_SECONDS_PART_FORMAT = @"\:ss\.ffffff";
        /// <summary>
        /// Minutes, seconds and six fractional digits, with the colon and dot escaped as a custom
        /// TimeSpan format needs; used for durations of one hour or less.
        /// </summary>
        private readonly string EVENT_DURATION_FORMAT = @"mm\:ss\.ffffff";

        
        const string DEFAULT_NODE_VIRTUAL_NAME = "";
        const double DEFAULT_NOMINAL_FREQUENCY = 50;
        /// <summary>
        /// Count of letters in the A to Z list that WriteConfigurationsToExcelSheet builds for cell
        /// column references.
        /// </summary>
        const int NUM_OF_ENGLISH_LETTERS = 26;
        const int START_CONFIGURATION_PAGE_COLUMN = 2;
        /// <summary>
        /// Row index of the first label and value row in WriteConfigurationsToExcelSheet; the rows
        /// below it are placed at fixed offsets from this value.
        /// </summary>
        const int START_CONFIGURATION_PAGE_ROW = 3;
        /// <summary>
        /// Sheet name used by both CreateOpeningSheet and CreateConfigurationFirstPage.
        /// </summary>
        const string CONFIGURATION_SHEET_TITLE = "Configuration";
        /// <summary>
        /// Name of the sheet added by CreateEventLog.
        /// </summary>
        const string EVENTS_LOG_SHEET_TITLE = "Events";
        /// <summary>
        /// Title text used in three places: the title cell of the opening sheet, the first column
        /// name of the configuration DataTable, and the top cell written by
        /// WriteConfigurationsToExcelSheet.
        /// </summary>
        const string DEFAULT_CONFIGURATION_HEADER = "FENROBEX Parameter Export Report";
        /// <summary>
        /// Used both as the minimum tick gap between distinct timestamps and as the two-digit
        /// padding threshold for the offset.
        /// </summary>
        const int MIN_DELTA_BETWEEN_SAME_DATES = 10;
        private const int FIRST_CONFIGURATION_COLUMN = 1;
        private const int LAST_CONFIGURATION_COLUMN = 3;
        private const int FIRST_PAGE_AFTER_CONFIGURATION = 2;
        /// <summary>
        /// Font named both in the stylesheet and when measuring text for column widths, so the
        /// measured widths match the font the cells are shown in.
        /// </summary>
        private const string FONT_FAMILY = "Calibri";

        /// <summary>
        /// Electrical maps parsed from configuration records. GetConfigurationRecordFromContainer
        /// adds one for each record that holds a readable map, and nothing in this class clears the
        /// list, so it grows with every chunk read.
        /// </summary>
        private List<FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime> _electricalMapping = new List<FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime>();
        /// <summary>
        /// Phase to channel dictionaries built alongside _electricalMapping, one per parsed map, so
        /// both lists use the same index for the same map.
        /// </summary>
        private List<Dictionary<FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, uint>> _phaseToChannelNumber = new List<Dictionary<FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, uint>>();

        #region Property

        /// <summary>
        /// Set once by StopTask and never cleared; after that, every write method returns without
        /// output.
        /// </summary>
        bool _isStreamWriteable = true;
        /// <summary>
        /// Path given to the constructor; every later call opens the package again by this path.
        /// </summary>
        string _filePath;
        /// <summary>
        /// Counts sheets added through InsertDataWithDataTableUsingOpenxml and
        /// InsertEmptyDataTableUsingOpenxml. Each new sheet takes id counter + 2 and then advances
        /// the counter, and appends use the counter as an index into the worksheet parts. Example:
        /// starting at 0, the first new sheet gets id 2 and leaves the counter at 1, so the next
        /// append reads part 1 (part 0 being the constructor's unlisted part), and the next new
        /// sheet gets id 3.
        /// </summary>
        uint _sheetDataCounter;
        /// <summary>
        /// Ticks of the last timestamp written to a data sheet, in the zone-shifted time used for
        /// rows. It is set at the end of WriteConfAndDataToWorksheet and set to zero by
        /// ResetLastPointMeasured.
        /// </summary>
        long _lastRecordedPoint;
        /// <summary>
        /// Stop flag set by StopTask. It is read at the start of CreateConfigurationFirstPage,
        /// CreateEventLog and the data writing path, and inside that path's loops.
        /// </summary>
        bool _stopTask = false;


        #endregion


        #region Public Methods

        /// <summary>
        /// Creates the file on disk with an empty sheet list and styles, then closes it. Every
        /// later call reopens the file by path, so the file must not be held open elsewhere.
        /// </summary>
        public ExcelWriter(string OutputFullPath)
        {
            //! Set Properties
            _filePath = OutputFullPath;

            //! Create Excel Spreadsheet Document and Workbook
            SpreadsheetDocument xlPackage = SpreadsheetDocument.Create(_filePath, SpreadsheetDocumentType.Workbook);
            // AddWorkbookPart makes this the package's main workbook part, so WorkbookPart on the
            // package returns it in the next line.
            WorkbookPart workbookPart = xlPackage.AddWorkbookPart();
            xlPackage.WorkbookPart.Workbook = new Workbook();

            // Create new worksheets, rows and cells
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();

            // create DocumentFormat.OpenXml.Spreadsheet.SheetData as a member object
            SheetData sheetData = new DocumentFormat.OpenXml.Spreadsheet.SheetData();
            // This worksheet part is never given a Sheet entry, yet it still counts among the
            // workbook's worksheet parts, which later methods index by _sheetDataCounter.
            worksheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(sheetData);

            // A left-to-right view tied to workbook view 0; each method here that creates a sheet
            // adds the same view.
            SheetViews sheetViews = new SheetViews();
            SheetView sheetView = new SheetView()
            {
                RightToLeft = false,
                WorkbookViewId = (UInt32Value)0U
            };
            sheetViews.Append(sheetView);
            worksheetPart.Worksheet.Append(sheetViews);

            //! Save all new Data
            xlPackage.WorkbookPart.Workbook.AppendChild(new Sheets());
            // The stylesheet is added once when the file is created, and every later StyleIndex
            // refers to it.
            xlPackage.WorkbookPart.AddNewPart<WorkbookStylesPart>().Stylesheet = CreateStyleSheet();

            // Saves the workbook and closes the package. The empty Sheets list added above lets
            // later methods append sheet entries without creating the list first.
            xlPackage.WorkbookPart.Workbook.Save();
            xlPackage.Close();
        }

        /// <summary>
        /// Adds a sheet named by CONFIGURATION_SHEET_TITLE that holds only the report title, with
        /// the sheet id fixed at 1. It does not change _sheetDataCounter, so sheets created later
        /// through the data path still start at id 2.
        /// </summary>
        public void CreateOpeningSheet(Guid compID, string compVirtualName, long startTime, long endTime, PQZTimeSpan GMTOffset)
        {
            //! Open file (as read/write)
            SpreadsheetDocument xlPackage = SpreadsheetDocument.Open(_filePath, true);
            WorkbookPart workbookPart = xlPackage.WorkbookPart;
            // A package read back from disk should already hold the workbook written by the
            // constructor; a new one is created only when it is missing.
            if (workbookPart.Workbook == null)
            {
                xlPackage.WorkbookPart.Workbook = new Workbook();
            }

            // Create new worksheets, rows and cells
            WorksheetPart worksheetPart = xlPackage.WorkbookPart.AddNewPart<WorksheetPart>();

            // create DocumentFormat.OpenXml.Spreadsheet.SheetData as a member object
            SheetData sheetData = new DocumentFormat.OpenXml.Spreadsheet.SheetData();
            worksheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(sheetData);

            SheetViews sheetViews = new SheetViews();
            SheetView sheetView = new SheetView()
            {
                RightToLeft = false,
                WorkbookViewId = (UInt32Value)0U
            };
            sheetViews.Append(sheetView);
            worksheetPart.Worksheet.Append(sheetViews);

            // Add Sheets to the Workbook.
            Sheets sheets = xlPackage.WorkbookPart.Workbook.Sheets;
            // The opening sheet always takes id 1; data sheets start from 2.
            uint sheetID = 1;
            string wbTitle = CONFIGURATION_SHEET_TITLE;
            // The entry links the sheet name and id to the new part by relationship id, and is
            // appended after any sheets already in the constructor's Sheets list. Without this
            // entry the part would not appear as a sheet.
            Sheet sheetMetaData = new Sheet()
            {
                 Id = xlPackage.WorkbookPart.GetIdOfPart(worksheetPart),
                 SheetId = sheetID,
                 Name = wbTitle
            };
            sheets.Append(sheetMetaData);

            // Constructing header
            Column colData = new Column();
            Row emptyRow = new Row();
            Row rowTemp;
            rowTemp = new Row();
            // StyleIndex 1 selects the filled header format from the stylesheet.
            Cell Test = new Cell()
            {
                DataType = CellValues.String,
                CellValue = new CellValue(DEFAULT_CONFIGURATION_HEADER),
                StyleIndex = 1
            };
            rowTemp.AppendChild(Test);
            sheetData.AppendChild(colData);
            sheetData.AppendChild(emptyRow);
            // The empty row goes in before the title row, so the title ends up in the second row
            // of the sheet.
            sheetData.AppendChild(rowTemp);

            // Saves and closes, leaving nothing open for the next call.
            xlPackage.WorkbookPart.Workbook.Save();
            xlPackage.Close();
        }

        /// <summary>
        /// After a reset, CalculateFirstIndexToWrite treats every timestamp of 10 ticks or more as
        /// new. The next data write then starts from its first row instead of skipping points up to
        /// the previous chunk's end.
        /// </summary>
        public void ResetLastPointMeasured()
        {
            _lastRecordedPoint = 0;
        }

        /// <summary>
        /// Writes the configuration summary sheet. The ids and names of all components are each
        /// joined into one string, the summary table is built from them, and the table is added as
        /// a new sheet through InsertDataWithDataTableUsingOpenxml, which advances
        /// _sheetDataCounter.
        /// </summary>
        public void CreateConfigurationFirstPage(List<Guid> compID, List<string> compVirtualName, long startTime, long endTime, PQZTimeSpan PQZOffset,
            IEnumerable<FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData> lowResTypes,
            IEnumerable<FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData> highResTypes,
            FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData? waveResType,
            FENROBEX.Data.Tasks.ExportDataTask.Enums.EnergyResolutionTypeData? energyResType)
        {
            if (_stopTask)
                return;

            StringBuilder idSb = new StringBuilder();
            StringBuilder nameSb = new StringBuilder();

            // Uses the first entry without a check, so compID and compVirtualName must both be
            // non-empty and the same length.
            idSb.Append(compID[0].ToString());
            nameSb.Append(compVirtualName[0].ToString());
            // Appends the entries after the first with ", " before each. Example: ids X, Y and Z
            // give "X, Y, Z", and the names are joined the same way in step.
            for (int i=1; i<compID.Count; i++)
            {
                idSb.Append(", ");
                nameSb.Append(", ");


                idSb.Append(compID[i].ToString());
                nameSb.Append(compVirtualName[i].ToString());


            }

            // The joined strings fill the name and physical name rows; the time range and offset
            // are formatted inside the table builder.
            DataTable dt = CreateConfigurationSheetAsDataTable(idSb.ToString(), nameSb.ToString(), startTime, endTime, PQZOffset, lowResTypes, highResTypes, waveResType, energyResType);

            DataSet dataSet = new DataSet();

            dataSet.Tables.Add(dt);

            List<string> logarr = new List<string>();
            logarr.Add(CONFIGURATION_SHEET_TITLE);

            // The configuration sheet is always written as a new sheet, with its values kept as
            // strings.
            InsertDataWithDataTableUsingOpenxml(ExcelSheetTypeEnum.ConfigurationSheet, dt, true, CONFIGURATION_SHEET_TITLE, false);
        }

        /// <summary>
        /// Adds the event log as its own sheet titled Events, with each column as wide as its
        /// widest cell. Like the configuration sheet, it takes the next sheet id and advances
        /// _sheetDataCounter.
        /// </summary>
        public void CreateEventLog(List<SortedSet<FENROBEX.Data.Events.EventBase>> eventsLog, List<string> compName, PQZTimeSpan GMTOffset)
        {
            if (_stopTask)
                return;

            DataTable dt = CreateEventsLogDataTable(eventsLog, compName, GMTOffset);

            DataSet dataSet = new DataSet();

            dataSet.Tables.Add(dt);

            InsertDataWithDataTableUsingOpenxml(ExcelSheetTypeEnum.EventsLogSheet, dt, true, EVENTS_LOG_SHEET_TITLE, false);
        }

        /// <summary>
        /// Turns one records container into rows of a data sheet. With firstTime true, a sheet
        /// named sheetTitle is created with a header row; with false, the rows are appended to the
        /// part selected by _sheetDataCounter and sheetTitle is not read. compsNames and
        /// componentElectricalMap are matched to the container's data records by index.
        /// </summary>
        public void WriteDataToWorksheet(FENROBEX.Data.RecordsContainer.FENROBEXRecordsContainer PQZrecords, bool firstTime, string sheetTitle, List<string> compsNames, List<FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime> componentElectricalMap, bool formatValues, out List<string> logError, FENROBEX.Data.RecordsContainer.Records.EventsRecord eventsForFlagData = null)
        {
            // Set before the stop check, so the out parameter holds an empty list even when
            // nothing is written.
            logError = new List<string>();

            if (_stopTask)
                return;
            if (!(PQZrecords is null))
            {
                // Reading the configuration records also parses any electrical maps they hold into
                // _electricalMapping and _phaseToChannelNumber.
                List<FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord> configurationRecord = GetConfigurationRecordFromContainer(PQZrecords, out logError);
                // Any error logged while reading records aborts the write, and the log is handed
                // back to the caller.
                if (logError.Count > 0) return;

                // Replaces the log from the configuration step, which is empty if execution gets
                // here.
                List<FENROBEX.Data.RecordsContainer.Records.BaseDataRecord> baseDataRecords = GetDataRecordsFromContainer(PQZrecords, out logError);
                if (logError.Count > 0) return;

                // The first configuration record supplies the time zone offset, and the data
                // records are used in container order.
                WriteConfAndDataToWorksheet(configurationRecord, baseDataRecords, componentElectricalMap, compsNames, firstTime, sheetTitle, eventsForFlagData, formatValues);
            }
            else
            {
                // With no container, null record lists are passed on, and the first-record lookups
                // in the writer need them.
                WriteConfAndDataToWorksheet(null, null,componentElectricalMap, compsNames, firstTime, sheetTitle,null, formatValues);

            }
        }


        /// <summary>
        /// Adds a named sheet with no rows and the next sheet id. logError is set to null here, not
        /// to an empty list as in WriteDataToWorksheet, so callers that read it must allow for
        /// null.
        /// </summary>
        public void WriteEmptyWorkSheet(string sheetTitle, out List<string> logError)
        {
            logError = null;

            InsertEmptyDataTableUsingOpenxml(sheetTitle);
        }

        /// <summary>
        /// Appends a header row and one row per event to the SheetData of the worksheet part at
        /// index _sheetDataCounter. It creates no sheet of its own; it adds rows to a part that
        /// already exists.
        /// </summary>
        public void InsertEventsLogFromList(List<FENROBEX.Data.Events.EventBase> Events, PQZTimeSpan GMTOffset)
        {
            SpreadsheetDocument xlPackage = SpreadsheetDocument.Open(_filePath, true);
            WorkbookPart workbookPart = xlPackage.WorkbookPart;
            if (workbookPart.Workbook == null)
            {
                xlPackage.WorkbookPart.Workbook = new Workbook();
            }

            // Copies the parts into a list so they can be indexed; _sheetDataCounter must be below
            // the number of worksheet parts.
            List<WorksheetPart> parts = new List<WorksheetPart>(workbookPart.GetPartsOfType<WorksheetPart>());

            // get the top sheet
            SheetData sheetData = parts[(int)_sheetDataCounter].Worksheet.GetFirstChild<SheetData>();

            // The new rows come after any rows already in that SheetData.
            FillSheetDataWithEventsLog(Events, GMTOffset, sheetData);

            xlPackage.WorkbookPart.Workbook.Save();
            xlPackage.Close();



        }

        /// <summary>
        /// Only sets the flag; write paths that are running see it at their next check and return.
        /// Nothing in this class clears it, so once stopped the writer stays stopped.
        /// </summary>
        public void StopTask()
        {
            _stopTask = true;
        }

        #endregion Public Methods


        #region IDisposable


        /// <summary>
        /// Does nothing, since no document is held open between calls.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the two-column label and value table for the configuration sheet. Rows go in a
        /// fixed order: component names, component ids, start date, end date and time offset. Then
        /// the low, high, waveform and energy resolution rows follow, each only when given. Labels
        /// come from the translation manager, each followed by a colon.
        /// </summary>
        private DataTable CreateConfigurationSheetAsDataTable(string compID, string compVirtualName, long startTime, long endTime, PQZTimeSpan PQZOffset,
            IEnumerable<FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData> lowResTypes, 
            IEnumerable<FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData> highResTypes, 
            FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData? waveResType, 
            FENROBEX.Data.Tasks.ExportDataTask.Enums.EnergyResolutionTypeData? energyResType)
        {
            DataTable table = new DataTable();

            // Configuration Headers
            table.Columns.Add(new DataColumn(DEFAULT_CONFIGURATION_HEADER, typeof(string)));
            // A run of spaces makes the value column's header cell look blank while keeping its
            // name distinct from the first column's, since a DataTable rejects duplicate column
            // names.
            table.Columns.Add(new DataColumn("                        ", typeof(string)));

            // Fetches the localized full date-time pattern without nanoseconds; the event table
            // and data rows use the same pattern.
            string dateTimeFormat = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.FullDateTimeWithoutNano, true);

            // The offset is added to the raw tick values before formatting, so both dates are
            // shown shifted by it.
            PQZDateTime startTimeDateTime = new PQZDateTime(startTime + PQZOffset.TicksTelroLor);
            PQZDateTime endTimeDateTime = new PQZDateTime(endTime + PQZOffset.TicksTelroLor);
            string sDateTime = startTimeDateTime.ToString(dateTimeFormat, 0);
            string eDateTime = endTimeDateTime.ToString(dateTimeFormat, 0);
            // compVirtualName and compID already hold every component joined with ", ", so all of
            // them fit in one value cell each.
            table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_NodeName", "Components Name") + ":", compVirtualName);
            table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_NodePhysicalName", "Components Physical Name") + ":", compID.ToString());

            table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_StartDate", "Start Date") + ":", sDateTime);
            table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_EndDate", "End Date") + ":", eDateTime);

            // A zero offset gets "+".
            string sign = "+";
            if (PQZOffset.TicksTelroLor < 0)
                sign = "-";

            var hours = PQZOffset.Hours;
            // Zero-pads hours and minutes below 10 to two digits, for example 5 h 30 min gives
            // "+05:30". The sign comes from the total ticks, since the hour and minute parts may
            // be negative.
            var sh = hours < (int)MIN_DELTA_BETWEEN_SAME_DATES ? "0" + hours.ToString() : hours.ToString();

            var minutes = PQZOffset.Minutes;
            var sm = minutes < (int)MIN_DELTA_BETWEEN_SAME_DATES ? "0" + minutes.ToString() : minutes.ToString();

            // The value cell reads the translated GMT label, a space, the sign, and then hours and
            // minutes separated by a colon.
            table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_GMTOffset", "Time Offset") + ":", Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_GMT", "GMT") + " " + sign + sh + ":" + sm);

            // A null or empty list adds no row.
            if (lowResTypes != null && lowResTypes.Count() > 0)
            {
                string resTypes = string.Empty;
                foreach (var resolutionType in lowResTypes)
                {
                    // Each description is followed by ", ". Example: two types with descriptions A
                    // and B build "A, B, " before the trim below.
                    resTypes += Translator.EnumHelper.Description(resolutionType) + ", ";
                }
                // Removes the trailing ", " left by the loop; the guard above makes sure at least
                // one entry was appended.
                resTypes = resTypes.Remove(resTypes.Length - 2, 2);
                table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_LowResolution", "Low Resolution") + ":", resTypes);
            }

            // Follows the same rule as the low resolution row: no row when the list is null or
            // empty, otherwise the descriptions joined with ", ".
            if (highResTypes != null && highResTypes.Count() > 0)
            {
                string resTypes = string.Empty;
                foreach (var resolutionType in highResTypes)
                {
                    resTypes += Translator.EnumHelper.Description(resolutionType) + ", ";
                }
                resTypes = resTypes.Remove(resTypes.Length - 2, 2);
                table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_HighResolution", "High Resolution") + ":", resTypes);


            }

            // Waveform and energy resolutions are single optional values, and each gives one row
            // only when it has a value.
            if (waveResType.HasValue)
            {
                string resType = Translator.EnumHelper.Description(waveResType.Value);
                table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_WaveformResolution", "Waveform Resolution") + ":", resType);

            }

            if (energyResType.HasValue)
            {
                string resType = Translator.EnumHelper.Description(energyResType.Value);
                table.Rows.Add(Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_EnergyResolution", "Energy Resolution") + ":", resType);

            }

            return table;
        }

        /// <summary>
        /// Builds the event log table with ten text columns named by translated headers. Each
        /// component's events become rows in the order of its SortedSet, placed after the previous
        /// component's rows. PQ events fill every column; system events leave phases, value and
        /// deviation blank; events of any other type add no row.
        /// </summary>
        private DataTable CreateEventsLogDataTable(List<SortedSet<FENROBEX.Data.Events.EventBase>> eventsLogs, List<string> compNames, PQZTimeSpan GMToffset)
        {
            DataTable table = new DataTable();

            // --- TOP LEFT -----
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_COMP_NAME", "Component name"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_ID", "Event ID"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_NAME", "Name"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_PHASES", "Phases"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_SEVERITY", "Severity"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_STARTTIME", "Start time"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_ENDTIME", "End time"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_DURATION", "Duration"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_VALUE", "Value"), typeof(string)));
            table.Columns.Add(new DataColumn(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_DEVIATION", "Value (% from ref.)"), typeof(string)));

            // Component names and event sets are matched by index, so eventsLogs needs at least as
            // many entries as compNames.
            if (eventsLogs.Count > 0)
            {
                for (int index = 0; index < compNames.Count; index++)
                {
                    string compName = compNames[index];
                    // Fetched for each component; the same pattern is used for both start and end
                    // times.
                    string dateTimeFormat = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.FullDateTimeWithoutNano, true);

                    // A null or empty set adds no rows for that component.
                    if (eventsLogs[index] != null && eventsLogs[index].Count > 0)
                    {
                        foreach (var eventObject in eventsLogs[index])
                        {

                            // Each event is tried as a PQEvent first; anything else is tried as a
                            // SystemEvent.
                            FENROBEX.Data.Events.PQEvent PQEventObject = eventObject as FENROBEX.Data.Events.PQEvent;
                            if (PQEventObject != null)
                            {
                                string phaseStr = CreateStringFromListInt(PQEventObject.VoltagePhases, PQEventObject.CurrentPhases);
                                // Times are shifted by the given offset before formatting; the
                                // duration below comes from the event's own Duration, which the
                                // offset does not change.
                                string startTime = (PQEventObject.StartTime + GMToffset).ToString(dateTimeFormat, 0);
                                string endTime = (PQEventObject.EndTime + GMToffset).ToString(dateTimeFormat, 0);
                                string duration = "";
                                // Durations of more than an hour are shown as total minutes
                                // followed by the seconds part, because the mm format wraps at 60.
                                // Example: 75 min 3 s gives "75:03.000000".
                                if (PQEventObject.Duration > PQZTimeSpan.FromHours(1))
                                {
                                    duration = ((int)eventObject.Duration.TotalMinutes).ToString() + PQEventObject.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_SECONDS_PART_FORMAT);
                                }
                                else
                                {
                                    duration = PQEventObject.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_FORMAT);
                                }
                                // The class description is the default name.
                                string eventClass = Translator.EnumHelper.Description(PQEventObject.Class);
                                // PQField events show their own description instead of the class
                                // name.
                                if (eventObject.Class == Data.Events.Enums.EventClass.PQField)
                                {
                                    eventClass = PQEventObject.Description;
                                }

                                // Values follow the header order: component name, event id taken
                                // from SystemIndex, name, phases, severity, start, end, duration,
                                // value and deviation.
                                table.Rows.Add(compName, eventObject.SystemIndex, eventClass, phaseStr, eventObject.Severity, startTime, endTime, duration, PQEventObject.Value, PQEventObject.Deviation);
                            }

                            else
                            {
                                FENROBEX.Data.Events.SystemEvent systemEvent = eventObject as FENROBEX.Data.Events.SystemEvent;

                                if (systemEvent != null)
                                {

                                    string phaseStr = "";
                                    // System events have no phase list, so the phases cell stays
                                    // empty.
                                    string startTime = (systemEvent.StartTime + GMToffset).ToString(dateTimeFormat, 0);
                                    string endTime = "";
                                    string duration = "";
                                    // A system event whose end is MinValue or MaxValue is treated
                                    // as open, so its end time and duration stay empty.
                                    if (systemEvent.EndTime != PQZDateTime.MinValue && systemEvent.EndTime != PQZDateTime.MaxValue)
                                    {
                                        endTime = (systemEvent.EndTime + GMToffset).ToString(dateTimeFormat, 0);

                                        if (systemEvent.Duration > PQZTimeSpan.FromHours(1))
                                        {
                                            duration = ((int)eventObject.Duration.TotalMinutes).ToString() + systemEvent.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_SECONDS_PART_FORMAT);
                                        }
                                        else
                                        {
                                            duration = systemEvent.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_FORMAT);

                                        }

                                    }
                                    string eventClass = Translator.EnumHelper.Description(systemEvent.Class);

                                    // The last two cells are empty strings, so value and deviation
                                    // stay blank for system events.
                                    table.Rows.Add(compName, systemEvent.SystemIndex, eventClass, phaseStr, systemEvent.Severity, startTime, endTime, duration, "", "");
                                }
                            }

                        }
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Joins the descriptions of the voltage phase tags, then the current phase tags, with ","
        /// and no spaces. A null argument is skipped, and when both give no tags the result is
        /// empty. Example: voltage tags A and B and current tag C give "A,B,C".
        /// </summary>
        private string CreateStringFromListInt(FENROBEX.Data.Common.EventPhases voltages, FENROBEX.Data.Common.EventPhases currrents)
        {
            string retVal = string.Empty;
            if (voltages != null)
            {
                foreach (var voltage in voltages.GetPhasesAsTags(true))
                {
                    retVal += Translator.EnumHelper.Description(voltage)+",";

                }
            }
            if (currrents != null)
            {
                foreach (var current in currrents.GetPhasesAsTags(false))
                {
                    retVal += Translator.EnumHelper.Description(current) + ",";

                }
            }
            if (!string.IsNullOrEmpty(retVal))
            {
                // Drops the trailing comma; voltage tags are listed before current tags.
                retVal = retVal.Remove(retVal.Length - 1, 1);
            }

            return retVal;
        }

        /// <summary>
        /// Builds a column element covering the 1-based range from StartColumnIndex to
        /// EndColumnIndex; CustomWidth marks the width as set explicitly.
        /// </summary>
        private DocumentFormat.OpenXml.Spreadsheet.Column CreateColumnData(UInt32 StartColumnIndex, UInt32 EndColumnIndex, double ColumnWidth)
        {
            DocumentFormat.OpenXml.Spreadsheet.Column column;
            column = new Column {
                Min = StartColumnIndex,
                Max = EndColumnIndex,
                Width = ColumnWidth,
                CustomWidth = true
            };
            return column;
        }

        /// <summary>
        /// Runs the data write for one chunk. It reads the zone offset from the first configuration
        /// record, collects one text column per measurement for each component, shifts the shared
        /// timestamps by the offset, skips the ones already written, builds and inserts the row
        /// table, then records the last timestamp. Both record lists must be non-null and
        /// non-empty, since their first entries are read without a check.
        /// </summary>
        private void WriteConfAndDataToWorksheet(List<FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord> configurationRecord, List<FENROBEX.Data.RecordsContainer.Records.BaseDataRecord> baseDataRecords, List<FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime> componentElectricalMap, List<string> compsNames, bool firstTime, string sheetTitle, FENROBEX.Data.RecordsContainer.Records.EventsRecord eventsForFlagData, bool formatValues)
        {

            if (_stopTask)
                return;

            // 3.1. Reading configurations to set valid time span
            Data.Configurations.ConfigurationParameterAndValue OffsetconfigurationParameterAndValue;
            // Offset in ticks. It stays 0 when no offset is configured, and the timestamps are
            // then written unshifted.
            Int64 GMTOffset = 0;

            // The offset is taken from the first configuration record only; if absent or of
            // another type it stays zero, meaning no shift.
            if (configurationRecord.First().Configuration.TryGetValue(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(Data.Configurations.Enums.StandardConfigurationEnum.TimeZoneOffsetNoDST), out OffsetconfigurationParameterAndValue))
            {
                Data.Common.Values.FENROBEXValue<long> FENROBEXValueOffset = (OffsetconfigurationParameterAndValue.ConfigurationValue as Data.Common.Values.FENROBEXValue<long>);
                if (!(FENROBEXValueOffset is null))
                {
                    GMTOffset = FENROBEXValueOffset.Value;
                }
            }
            // Wraps the same ticks; it is used below only for the fallback range times.
            PQZTimeSpan timeZone = new PQZTimeSpan(GMTOffset);

            // The recorded range is taken from the configuration when present, and otherwise from
            // the first data record.
            PQZDateTime todTime = default;
            if (!configurationRecord.First().Configuration.TryGetConfigurationValue<PQZDateTime>(Data.Configurations.Enums.StandardConfigurationEnum.RecorderFirstMeasurementTimeInPqzFile, out todTime))
            {
                // Falls back to the first data record's times, shifted by the zone offset, when
                // the configuration does not hold the recorded range.
                todTime = baseDataRecords.First().StartTime + timeZone; // If not defined in configuration (should never happen)
            }

            PQZDateTime eodTime = default;
            if (!configurationRecord.First().Configuration.TryGetConfigurationValue<PQZDateTime>(Data.Configurations.Enums.StandardConfigurationEnum.RecorderLastMeasurementTimeInPqzFile, out eodTime))
            {
                eodTime = baseDataRecords.First().EndTime + timeZone; // If not defined in configuration (should never happen)
            }


            // Each entry pairs a column header with one text value per timestamp, and the list
            // order is the column order in the sheet.
            List<Tuple<string, List<string>>> measureAndData = new List<Tuple<string, List<string>>>();
            // 3.2. Adding a Data Record to the workbook (on the second page)
            if (compsNames.Count > 1)
            {
                // We have to sort it because of the multi recordesInput
                for (int i = 0; i < compsNames.Count; i++)
                {
                    // The record, component name and map lists are matched by index, so they must
                    // be the same length and in the same order.
                    List<Tuple<string, List<string>>> TMeasureAndData = GetDataFromDataRec(baseDataRecords[i].MeasurementContainer, compsNames[i], componentElectricalMap[i], formatValues);
                    // With several components, each component's columns are sorted by name so the
                    // column order is stable across chunks; the order of the components themselves
                    // is kept.
                    TMeasureAndData.Sort((x, y) => String.Compare(x.Item1, y.Item1));
                    measureAndData.AddRange(TMeasureAndData);

                }
            }
            else
            {
                // With one component, the names carry no component prefix and the column order
                // follows the container.
                List<Tuple<string, List<string>>> TMeasureAndData = GetDataFromDataRec(baseDataRecords.First().MeasurementContainer, string.Empty, componentElectricalMap.First(), formatValues);
                measureAndData.AddRange(TMeasureAndData);
            }

            List<PQZDateTime> timeVector;
            // Timestamps come from the first data record only, so all components share one time
            // column and every component's values must line up with it.
            timeVector = baseDataRecords.First().DataTimeStamps;
            for (int i = 0; i < timeVector.Count; i++)
            {
                if (_stopTask)
                    return;
                // Shifts each stored timestamp in place by the time zone offset, so the list
                // inside the data record is changed and a second pass over the same record would
                // shift it again.
                timeVector[i] = timeVector[i].AddPQZDateTimeTicks(GMTOffset);
            }

            // Must run after the offset shift, because _lastRecordedPoint is stored in shifted
            // ticks.
            int headerSize = CalculateFirstIndexToWrite(timeVector);
            // Left null, so CreateDataTableFromInput adds no flag column.
            List<int> flagData = null;



            
            // headerSize is the index of the first new timestamp, and only rows from there on go
            // into the table.
            DataTable dt = CreateDataTableFromInput(headerSize, timeVector, measureAndData, flagData);

            // Where WriteDataToExcelSheet allows it, values are written as numbers; an append
            // instead goes through the streamed path, which types cells by parsing.
            InsertDataWithDataTableUsingOpenxml(ExcelSheetTypeEnum.DataSheet, dt, firstTime, sheetTitle, true);
            // Remembers the last written tick so the next call to CalculateFirstIndexToWrite drops
            // overlapping points; zero when there was no data, which makes every later point count
            // as new.
            _lastRecordedPoint = timeVector.Count == 0 ? 0 : timeVector.Last().TicksTelroLor;
        }

        /// <summary>
        /// Writes a DataTable as a sheet in one of two ways. A first write adds a worksheet part
        /// with a view, column widths, a header row and data rows, registers it under sheetTitle
        /// with the next sheet id, and advances _sheetDataCounter. Otherwise the part at index
        /// _sheetDataCounter is copied into a new part with the table's rows added at the end, the
        /// sheet entry is pointed at the new part, and the old part is deleted. No header or widths
        /// are written on that path, and writeDataAsNumber is not read.
        /// </summary>
        private void InsertDataWithDataTableUsingOpenxml(ExcelSheetTypeEnum sheetType, DataTable dataAsDataTable,bool isWritingTheSheetFirstTime, string sheetTitle, bool writeDataAsNumber)
        {
            // Only the first-write branch assigns and uses this id.
            UInt32Value currentSheetID = 2; 
            if (isWritingTheSheetFirstTime)
            {
                // The using block disposes the package at the end, which closes the file.
                using (SpreadsheetDocument xlPackage = SpreadsheetDocument.Open(_filePath, true))
                {
               
                    WorkbookPart workbookPart = xlPackage.WorkbookPart;
                    if (workbookPart.Workbook == null)
                    {
                        workbookPart.Workbook = new Workbook();
                    }

                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();

                    // The empty worksheet is filled in the order views, columns, sheet data, which
                    // is the order the worksheet schema requires for these elements.
                    worksheetPart.Worksheet = new Worksheet();

                    SheetViews sheetViews = new SheetViews();
                    SheetView sheetView = new SheetView()
                    {
                        RightToLeft = false,
                        WorkbookViewId = (UInt32Value)0U
                    };
                    sheetViews.Append(sheetView);
                    worksheetPart.Worksheet.Append(sheetViews);

                    // Widths are computed from the table before any rows are written: from header
                    // text for data sheets, and from all cells for the other two kinds.
                    Columns columns = CreateColumnsAccordingToSheetType(sheetType, dataAsDataTable);
                    worksheetPart.Worksheet.Append(columns);

                    SheetData sheetData = new SheetData();
                    worksheetPart.Worksheet.Append(sheetData);


                    // Relies on the Sheets list added by the constructor.
                    Sheets sheets = workbookPart.Workbook.Sheets;

                    // Sheet ids start at 2 because id 1 is used by the configuration opening
                    // sheet; the counter is advanced after use, so it now indexes the part just
                    // added for later appends.
                    currentSheetID = _sheetDataCounter++ + 2;
                    Sheet sheet = new Sheet()
                    {
                        Id = workbookPart.GetIdOfPart(worksheetPart),
                        SheetId = currentSheetID,
                        Name = sheetTitle
                    };

                    sheets.Append(sheet);

                        // The header row goes first and the data rows after it, so the header is
                        // row 1.
                        WriteHeadersToExcelSheet(dataAsDataTable, sheetData);
                        

                        WriteDataToExcelSheet(dataAsDataTable, sheetData, writeDataAsNumber);

                        // Saves before the using block closes the package.
                        xlPackage.WorkbookPart.Workbook.Save();
                    
                }

            }
            else
            {
                using (SpreadsheetDocument xlPackage = SpreadsheetDocument.Open(_filePath, true))
                {
                    WorkbookPart workbookPart = xlPackage.WorkbookPart;
                    // Picks the worksheet part by _sheetDataCounter, the same counter that was
                    // advanced when the sheet was first created, so appends go to the most
                    // recently created sheet only if the part order matches creation order.
                    WorksheetPart original = workbookPart.WorksheetParts.ElementAt((int)_sheetDataCounter);

                    // A new empty part that receives the copied sheet plus the new rows.
                    WorksheetPart replacement = workbookPart.AddNewPart<WorksheetPart>();

                    // The relationship ids of both parts are needed to find the workbook's sheet
                    // entry and repoint it.
                    string origninalSheetId = workbookPart.GetIdOfPart(original);
                    string replacementPartId = workbookPart.GetIdOfPart(replacement);

                    // Streams the existing sheet into a new part and appends the new rows just
                    // before SheetData closes, so old rows are kept without loading the whole
                    // sheet into memory.
                    WriteToSheet(dataAsDataTable, original, replacement);

                    // Finds the workbook's sheet entry whose relationship id names the original
                    // part; First() below needs such an entry to exist.
                    var sheets = workbookPart.Workbook.Descendants<Sheet>().Where(s => s.Id.Value.Equals(origninalSheetId));
                    
                    // Repoints the workbook's sheet entry to the replacement part before the
                    // original is deleted; deleting first would leave the sheet entry pointing at
                    // a missing part.
                    sheets.First().Id.Value = replacementPartId;

                    // Deletes the old part and its relationship, leaving only the replacement
                    // linked to the sheet entry.
                    workbookPart.DeletePart(original);

                }
            }


            
           

        }

        /// <summary>
        /// Streams originalPart into replacementPart element by element and adds the table's rows
        /// just before SheetData closes. Cells are copied whole, and every other element is copied
        /// as a matching start and end tag with its attributes, so rows, views and columns keep
        /// their structure.
        /// </summary>
        private static void WriteToSheet(DataTable dataAsDataTable, WorksheetPart originalPart, WorksheetPart replacementPart)
        {

            OpenXmlReader reader = OpenXmlReader.Create(originalPart);
            OpenXmlWriter writer = OpenXmlWriter.Create(replacementPart);

            while (reader.Read())
            {
                // LoadCurrentElement reads the cell together with all its children, so the loop
                // never sees those children as separate elements.
                if (reader.ElementType == typeof(Cell))
                {
                    // EXTRACT AND WRITE ELEMENT.
                    writer.WriteElement(reader.LoadCurrentElement());
                }
                else if (reader.ElementType == typeof(SheetData))
                {
                    // The reader meets SheetData twice, once at its start tag and once at its end
                    // tag.
                    if (reader.IsStartElement)
                    {
                        writer.WriteStartElement(reader);

                    }
                    else
                    {
                        // New rows are written when the reader reaches the end of SheetData, which
                        // places them after all existing rows.
                        foreach (DataRow dataRow in dataAsDataTable.Rows)
                        {
                            // New rows carry no RowIndex, so they follow the existing rows in
                            // document order.
                            Row contentRow = new Row();
                            // Opens the row tag; the cells are written inside it, and the tag is
                            // closed after the last column.
                            writer.WriteStartElement(contentRow);

                            for (int columnIndex = 0; columnIndex < dataAsDataTable.Columns.Count; columnIndex++)
                            {
                                // Every cell starts as a string with style 0, and the parse below
                                // may change its type.
                                Cell newCell = new Cell
                                {
                                    DataType = CellValues.String,
                                    CellValue = new CellValue(dataRow[columnIndex].ToString()),
                                    StyleIndex = 0
                                };
                                // Any cell text that parses as a double is stored as a number, so
                                // localized decimal text may be typed differently depending on the
                                // current culture.
                                if (double.TryParse(dataRow[columnIndex].ToString(), out double c))
                                {
                                    newCell.DataType = CellValues.Number;

                                }
                                writer.WriteElement(newCell);


                            }
                            writer.WriteEndElement();


                        }

                        // Closes SheetData only after all the new rows, so they stay inside it.
                        writer.WriteEndElement();
                    }
                }
                else if (reader.IsStartElement)
                {
                    // Any other element, including Row, is copied as its start tag; its end tag
                    // comes through the branch below.
                    writer.WriteStartElement(reader);
                }
                else if (reader.IsEndElement)
                {
                    writer.WriteEndElement();
                }
            }
            // Closing the writer finishes the replacement part's content; the reader is closed as
            // well.
            reader.Close();
            writer.Close();
        }

    
        /// <summary>
        /// Adds a sheet with the next data sheet id and no rows.
        /// </summary>
        private void InsertEmptyDataTableUsingOpenxml( string sheetTitle)
        {
            SpreadsheetDocument xlPackage = SpreadsheetDocument.Open(_filePath, true);
            WorkbookPart workbookPart = xlPackage.WorkbookPart;
            // Create workbook if not present
            if (workbookPart.Workbook == null)
            {
                workbookPart.Workbook = new Workbook();
            }

            // Add blank table
            DataTable emptySheetAsDataTable = new DataTable();
            // Takes the next sheet id and advances the counter exactly as a first data write does,
            // so later appends count this sheet's part.
            UInt32Value currentSheetID = _sheetDataCounter++ + 2;

            // Create new worksheets, rows and cells
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();

            // create DocumentFormat.OpenXml.Spreadsheet.SheetData as a member object
            SheetData sheetData = new DocumentFormat.OpenXml.Spreadsheet.SheetData();
            // SheetData stays empty; no header and no rows are written.
            worksheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(sheetData);

            SheetViews sheetViews = new SheetViews();
            SheetView sheetView = new SheetView()
            {
                RightToLeft = false,
                WorkbookViewId = (UInt32Value)0U
            };
            sheetViews.Append(sheetView);
            worksheetPart.Worksheet.Append(sheetViews);

            // Relies on the Sheets list added by the constructor.
            Sheets sheets = workbookPart.Workbook.Sheets;

            Sheet sheet = new Sheet()
            {
                Id = xlPackage.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = currentSheetID,
                Name = sheetTitle
            };
            sheets.Append(sheet);

            xlPackage.WorkbookPart.Workbook.Save();
            xlPackage.Close();
            
        }

        /// <summary>
        /// Write the rows of the data table into the given sheetData
        /// </summary>
        /// <param name="dataAsDataTable">The data to write</param>
        /// <param name="sheetData">The sheetData to write into</param>
        /// <param name="writeDataAsNumber">Whether the data columns are written as numbers</param>
        private void WriteDataToExcelSheet(DataTable dataAsDataTable, SheetData sheetData, bool writeDataAsNumber)
        {
            foreach (DataRow dataRow in dataAsDataTable.Rows)
            {
                // Rows have no RowIndex, so each one follows the header and the rows before it.
                Row contentRow = new Row();

                for (int columnIndex = 0; columnIndex < dataAsDataTable.Columns.Count; columnIndex++)
                {
                    Cell newCell = new Cell
                    {
                        DataType = CellValues.String,
                        CellValue = new CellValue(dataRow[columnIndex].ToString()),
                        StyleIndex = 0
                    };

                    // When writeDataAsNumber is false, as for the configuration and event sheets,
                    // every cell stays a string.
                    if (writeDataAsNumber)
                    {
                        // The first column holds the date text and is always kept as a string;
                        // values containing a space, such as a number followed by a unit, also
                        // stay strings.
                        if (columnIndex > 0 && !dataRow[columnIndex].ToString().Contains(" "))
                        {
                            newCell.DataType = CellValues.Number;
                            
                        }
                    }
                   
                    contentRow.AppendChild(newCell);
                }
                sheetData.AppendChild(contentRow);
            }
        }

        /// <summary>
        /// Write the column headers of the data table to sheetData
        /// </summary>
        /// <param name="dataAsDataTable">The data whose column names are written</param>
        /// <param name="sheetData">SheetData - Where to save the new columns data in</param>
        private void WriteHeadersToExcelSheet(DataTable dataAsDataTable, SheetData sheetData)
        {
            Row rowTemp;
            rowTemp = new Row();
            // One cell per column, in column order, all in style 1, the filled and centered header
            // format.
            foreach (DataColumn col in dataAsDataTable.Columns)
            {
                Cell columnHeader = new Cell
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(col.ColumnName),
                    StyleIndex = 1
                };
                rowTemp.AppendChild(columnHeader);
            }
            sheetData.AppendChild(rowTemp);

        }

        /// <summary>
        /// Write ConfigurationsData to sheetData
        /// </summary>
        private void WriteConfigurationsToExcelSheet(Guid compID, string compVirtualName, long startTime, long endTime, PQZTimeSpan PQZOffset, FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData? lowResType,
            FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData? highResType, FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData? waveResType, SheetData sheetData, DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheet)
        {
            // Enumerates the character codes A to Z and casts each to char, giving the 26 letters
            // in order.
            List<char> allColumns = new List<char>((char[])Enumerable.Select(Enumerable.Range('A', NUM_OF_ENGLISH_LETTERS), i => (char)i).ToArray());
            // Items 1 to 3 of that list are B, C and D; labels go in column B and values in column
            // C.
            List<char> columns = allColumns.GetRange(1, 3);

            // Constructing header
            Row rowTemp;
            // 2 - Document area
            rowTemp = new Row
            {
                RowIndex = 2                
            };
            // Builds a fixed layout in columns B to D starting at row 2, with explicit cell
            // references. It uses style indices 9 and 10, which are beyond the four cell formats
            // that CreateStyleSheet defines.
            TextCell testCell = new TextCell(columns[0].ToString(), DEFAULT_CONFIGURATION_HEADER, 2)
            {
                StyleIndex = 10
            };
            rowTemp.Append(testCell);
            sheetData.Append(rowTemp);


            // --- TOP LEFT -----
            // 1 - Nodes: 
            rowTemp = new Row
            {
                RowIndex = START_CONFIGURATION_PAGE_ROW
            };
            // Each row pairs a translated label in column B with its value in column C, both given
            // the same row index.
            testCell = new TextCell(
                columns[0].ToString(),
                Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_NodeName", "Node Name") + ":",
                START_CONFIGURATION_PAGE_ROW)
            {
                StyleIndex = 9
            };

            rowTemp.Append(testCell);

            testCell = new TextCell(columns[1].ToString(), compVirtualName, START_CONFIGURATION_PAGE_ROW)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);

            sheetData.Append(rowTemp);


            // 2 - Nodes Physical names: 
            rowTemp = new Row
            {
                RowIndex = Convert.ToUInt32(START_CONFIGURATION_PAGE_ROW + 1)
            };
            // The physical names row sits one row below the node name row.
            testCell = new TextCell(
                columns[0].ToString(),
                Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_NodePhysicalName", "Node Physical Name") + ":",
                START_CONFIGURATION_PAGE_ROW + 1)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);
            testCell = new TextCell(columns[1].ToString(), compID.ToString(), START_CONFIGURATION_PAGE_ROW + 1)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);
            sheetData.Append(rowTemp);


            // 3 - Start time:
            string dateTimeFormat = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.FullDateTimeWithoutNano, true);
            // The offset is added in ticks before formatting, so start and end are shown shifted
            // by it.
            PQZDateTime startTimeDateTime = new PQZDateTime(startTime + PQZOffset.TicksDateTimeFormat);
            string date = startTimeDateTime.ToString(dateTimeFormat, 0);


            rowTemp = new Row
            {
                RowIndex = START_CONFIGURATION_PAGE_ROW + 2
            };
            testCell = new TextCell(
                columns[0].ToString(),
                Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_StartDate", "Start Date") + ":",
                START_CONFIGURATION_PAGE_ROW + 2)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);
            testCell = new TextCell(columns[1].ToString(), date, START_CONFIGURATION_PAGE_ROW + 2)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);
            sheetData.Append(rowTemp);


            // 4 - End time:
            PQZDateTime endTimeDateTime = new PQZDateTime(endTime + PQZOffset.TicksDateTimeFormat);
            date = endTimeDateTime.ToString(dateTimeFormat, 0);


            rowTemp = new Row
            {
                RowIndex = START_CONFIGURATION_PAGE_ROW + 3
            };
            testCell = new TextCell(
                columns[0].ToString(),
                Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_EndDate", "End Date") + ":",
                START_CONFIGURATION_PAGE_ROW + 3)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);
            testCell = new TextCell(columns[1].ToString(), date, START_CONFIGURATION_PAGE_ROW + 3)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);
            sheetData.Append(rowTemp);


            rowTemp = new Row
            {
                RowIndex = START_CONFIGURATION_PAGE_ROW + 4
            };
            // Converted to System.TimeSpan from the same ticks so that its Hours and Minutes parts
            // can be read.
            System.TimeSpan offsetTS = new System.TimeSpan(PQZOffset.TicksDateTimeFormat);
            testCell = new TextCell(
                columns[0].ToString(),
                Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_GMTOffset", "GMT Offset") + ":",
                START_CONFIGURATION_PAGE_ROW + 4)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);
            // Hours and minutes are written as plain integers joined by a colon. Example: 5 h 30
            // min gives 5:30.
            testCell = new TextCell(columns[1].ToString(), offsetTS.Hours.ToString() + ":" + offsetTS.Minutes.ToString(), START_CONFIGURATION_PAGE_ROW + 4)
            {
                StyleIndex = 9
            };
            rowTemp.Append(testCell);
            sheetData.Append(rowTemp);

            // Optional resolution rows follow the five fixed rows, and each one that is present
            // moves the next down by one row.
            int numOfRaws = 5;
            // A null resolution adds no row and leaves numOfRaws unchanged.
            if (lowResType != null)
            {
                rowTemp = new Row
                {
                    RowIndex = Convert.ToUInt32(START_CONFIGURATION_PAGE_ROW + numOfRaws)
                };
                string lowResStr = Translator.EnumHelper.Description(lowResType.Value);
                testCell = new TextCell(
                    columns[0].ToString(),
                    Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_LowResolution", "Low Resolution") + ":",
                    START_CONFIGURATION_PAGE_ROW + numOfRaws)
                {
                    StyleIndex = 9
                };
                rowTemp.Append(testCell);
                testCell = new TextCell(columns[1].ToString(), lowResStr, START_CONFIGURATION_PAGE_ROW + numOfRaws)
                {
                    StyleIndex = 9
                };
                rowTemp.Append(testCell);
                sheetData.Append(rowTemp);
                // Moves the next optional row one row down.
                numOfRaws++;
            }
            if (highResType != null)
            {
                rowTemp = new Row
                {
                    RowIndex = Convert.ToUInt32(START_CONFIGURATION_PAGE_ROW + numOfRaws)
                };
                string highResStr = Translator.EnumHelper.Description(highResType.Value);
                testCell = new TextCell(
                    columns[0].ToString(),
                    Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_HighResolution", "High Resolution") + ":",
                    START_CONFIGURATION_PAGE_ROW + numOfRaws)
                {
                    StyleIndex = 9
                };
                rowTemp.Append(testCell);
                testCell = new TextCell(columns[1].ToString(), highResStr, START_CONFIGURATION_PAGE_ROW + numOfRaws)
                {
                    StyleIndex = 9
                };
                rowTemp.Append(testCell);
                sheetData.Append(rowTemp);
                numOfRaws++;
            }
            // The waveform row is the last one, so numOfRaws is not advanced after it.
            if (waveResType != null)
            {
                rowTemp = new Row
                {
                    RowIndex = Convert.ToUInt32(START_CONFIGURATION_PAGE_ROW + numOfRaws)
                };
                string waveResStr = Translator.EnumHelper.Description(waveResType.Value);
                testCell = new TextCell(
                    columns[0].ToString(),
                    Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEXExcelWritter_CreateExcelSheet_WaveformResolution", "Waveform Resolution") + ":",
                    START_CONFIGURATION_PAGE_ROW + numOfRaws)
                {
                    StyleIndex = 9
                };
                rowTemp.Append(testCell);
                testCell = new TextCell(columns[1].ToString(), waveResStr, START_CONFIGURATION_PAGE_ROW + numOfRaws)
                {
                    StyleIndex = 9
                };
                rowTemp.Append(testCell);
                sheetData.Append(rowTemp);
            }

        }

        /// <summary>
        /// Writes the events into an existing SheetData: a header row of nine fixed English labels,
        /// then one row per event in list order. All cells are strings. Times use each value's
        /// default text with the offset added, not the localized pattern used by
        /// CreateEventsLogDataTable.
        /// </summary>
        private void FillSheetDataWithEventsLog(List<FENROBEX.Data.Events.EventBase> Events, PQZTimeSpan GMTOffset, SheetData sheetData)
        {
            // --- TOP LEFT -----
            // First line (with column names)
            Row rowTemp = new Row();
            Cell testCell = new Cell()
            {
                DataType = CellValues.String,
                CellValue = new CellValue ("ID"),
                StyleIndex = 1
            }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("Name"),
                    StyleIndex = 1
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("Phases"),
                    StyleIndex = 1
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("Severity"),
                    StyleIndex = 1
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("Start time"),
                    StyleIndex = 1
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("End time"),
                    StyleIndex = 1
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("Duration"),
                    StyleIndex = 1
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("Value"),
                    StyleIndex = 1
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("Deviation"),
                    StyleIndex = 1
                }; rowTemp.AppendChild(testCell);
            sheetData.AppendChild(rowTemp);

            // Each event gives one row, with nine cells for a PQ event and seven otherwise.
            foreach (var eventObject in Events)
            {
                rowTemp = new Row();

                // Data from container
                FENROBEX.Data.Events.PQEvent PQEventObject = null;
                // For events that are not PQ events, PQEventObject stays null, which decides the
                // phases text and whether the last two cells are written.
                if(eventObject is FENROBEX.Data.Events.PQEvent)
                {
                    PQEventObject = eventObject as FENROBEX.Data.Events.PQEvent;
                }
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(eventObject.ObjectID.ToString()),
                    StyleIndex = 4
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(eventObject.Class.ToString()),
                    StyleIndex = 4
                }; rowTemp.AppendChild(testCell);
                // Only voltage phases are written here, as the phase object's own text; current
                // phases are not included.
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(PQEventObject is null ? string.Empty : PQEventObject.VoltagePhases.ToString()),
                    StyleIndex = 4
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(eventObject.Severity.ToString()),
                    StyleIndex = 4
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue((eventObject.StartTime+GMTOffset).ToString()),
                    StyleIndex = 4
                }; rowTemp.AppendChild(testCell);
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue((eventObject.EndTime + GMTOffset).ToString()),
                    StyleIndex = 4
                }; rowTemp.AppendChild(testCell);
                // The duration is computed from start and end as given, before any offset.
                PQZTimeSpan temp = eventObject.EndTime - eventObject.StartTime;
                testCell = new Cell()
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(temp.ToString()),
                    StyleIndex = 4
                }; rowTemp.AppendChild(testCell);
                // Value and deviation are written only for PQ events, so other rows are
                // shorter than the header.
                if (!(PQEventObject is null))
                {
                    testCell = new Cell()
                    {
                        DataType = CellValues.String,
                        CellValue = new CellValue(PQEventObject.Value.ToString()),
                        StyleIndex = 4
                    }; rowTemp.AppendChild(testCell);
                    testCell = new Cell()
                    {
                        DataType = CellValues.String,
                        CellValue = new CellValue(PQEventObject.Deviation.ToString()),
                        StyleIndex = 4
                    }; rowTemp.AppendChild(testCell);
                }
                sheetData.AppendChild(rowTemp);


            }

        }

        /// <summary>
        /// Builds the row table for a data sheet. Column 0 holds the formatted date and time, then
        /// comes one text column per measure named by its header, then an int flag column when
        /// flags are given. It writes TimeVector.Count - firstIndexToWrite rows; for example, 100
        /// timestamps with firstIndexToWrite 3 give 97 rows, for indices 3 to 99. Headers must all
        /// differ, since a DataTable rejects duplicate column names.
        /// </summary>
        private DataTable CreateDataTableFromInput(int firstIndexToWrite, List<PQZDateTime> TimeVector, List<Tuple<string, List<string>>> Data, List<int> flagData)
        {
            DataTable table = new DataTable();

            DataColumn timeColumn = new DataColumn(Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Export_DateAndTime", "Date and Time"), typeof(string));
            table.Columns.Add(timeColumn);

            // Measure columns follow the order of Data.
            foreach (var measure in Data)
            {
                DataColumn measureColumn = new DataColumn(measure.Item1, typeof(string));
                table.Columns.Add(measureColumn);
            }

            if (flagData != null && flagData.Count > 0)
            {
                // The flag column is typed int, unlike the text columns before it.
                DataColumn flagColumn = new DataColumn("[FLAG]", typeof(int));
                table.Columns.Add(flagColumn);
            }

            string dateTimeFormat = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.FullDateTimeWithoutNano, true);

            // Writes only the rows from firstIndexToWrite onward. A stop request returns the rows
            // built so far, which are still inserted by the caller.
            for (int rowIndex = 0; rowIndex < TimeVector.Count - firstIndexToWrite; rowIndex++)
            {
                if (_stopTask)
                    return table;

                DataRow dataRow = table.NewRow();
                // The time index is offset by firstIndexToWrite, so the first table row is the
                // first new timestamp.
                PQZDateTime time = TimeVector[firstIndexToWrite + rowIndex];
                // Dates use the localized pattern, so the first column is text.
                dataRow[0] = time.ToString(dateTimeFormat, 0);

                // Column 0 holds the date, so measures start at column 1.
                int columnIndex = 1;
                foreach (var measure in Data)
                {
                    // Empty value lists and blank entries leave the cell null, which is written as
                    // an empty string. Each non-empty list is indexed by the time index, so it
                    // must be at least as long as the time vector.
                    if (measure.Item2.Count > 0 && !string.IsNullOrEmpty(measure.Item2[firstIndexToWrite + rowIndex]))
                    {
                        dataRow[columnIndex] = measure.Item2[firstIndexToWrite + rowIndex];
                    }
                    // Advances even when the cell is left empty, so each measure stays in its own
                    // column.
                    columnIndex++;
                }

                if (flagData != null && flagData.Count > 0)
                {
                    // The flag column is appended after all measure columns, so columnIndex
                    // already points past the last measure here.
                    dataRow[columnIndex] = flagData[firstIndexToWrite + rowIndex];
                }

                table.Rows.Add(dataRow);
            }

            return table;
        }

        private int CalculateFirstIndexToWrite(List<PQZDateTime> timeVector)
        {
            int timeHeaderSize = 0;
            // Returns the index of the first new timestamp; rows before it are treated as a header
            // already present in the sheet.
            for (; timeHeaderSize < timeVector.Count; timeHeaderSize++)
            {                
                // Ticks in the shifted time, the same scale as _lastRecordedPoint.
                var ss = (timeVector[timeHeaderSize]).TicksTelroLor;
                // Skips every timestamp already written by the previous chunk: a point is kept
                // only when it is at or after _lastRecordedPoint and at least 10 ticks away from
                // it, so a repeated boundary sample is not written twice. When all points are old,
                // the result equals the count and no rows are written.
                if ((_lastRecordedPoint <= ss) && (Math.Abs(_lastRecordedPoint-ss) >= MIN_DELTA_BETWEEN_SAME_DATES))
                    break;        
            }
            // Example: with _lastRecordedPoint at 1000 and timestamps 990, 1000, 1005 and 1010,
            // the first three fail (earlier, equal, and only 5 ticks later) and 1010 passes, so 3
            // is returned. The scan stops at the first point that passes, and the points after it
            // are not checked.
            return timeHeaderSize;
        }

        /// <summary>
        /// Returns true when the record has at least one parameter with a non-empty value list. It
        /// returns false when the parameter list is null or empty, or when every value list is null
        /// or empty.
        /// </summary>
        private bool ValidateDataRecNotEmpty(FENROBEX.Data.RecordsContainer.Records.BaseDataRecord dataRec)
        {
            IEnumerable<FENROBEX.Data.Measurements.MeasurementParameterAndValues> parameters = dataRec.MeasurementContainer.GetAllMeasurementsParameterAndValues();

            if (parameters == null
                || parameters.Count() == 0)
            {
                return false;
            }

            foreach (var p in parameters)
            {
                if (p.MeasurementValues != null
                   && p.MeasurementValues.Count > 0)
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Turns a measurement container into one header and value list per parameter, in the
        /// container's parameter order. Power factor parameters are built from the container's
        /// shared capacitive and inductive points, UINT1 groups are read as bytes, and all others
        /// as floats, scaled to a unit prefix when formatValues is set. Bad points become empty
        /// strings in every branch.
        /// </summary>
        private List<Tuple<string, List<string>>> GetDataFromDataRec(FENROBEX.Data.Measurements.MeasurementParameterAndValuesContainer parameterAndBase, string compName, FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime componentElectricalMap, bool formatValues)
        {
            List<Tuple<string, List<string>>> TupleList = new List<Tuple<string, List<string>>>();
            FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter standardMeasurementParameter;
            FENROBEX.Data.Measurements.Enums.Group group;
            List < Data.Common.Values.BaseDataValue<float>> allCapPoints = null;
            List<Data.Common.Values.BaseDataValue<float>> allIndPoints = null;
            // The capacitive and inductive point lists are read once and shared by every power
            // factor parameter in this container.
            FENROBEX.Data.Measurements.Utils.PowerFactorParametersUtils.GetPFPoints(parameterAndBase, out allCapPoints, out allIndPoints);
            foreach (FENROBEX.Data.Measurements.MeasurementParameterBase parameter in parameterAndBase.GetAllMeasurementsParameter())
            {

                List<string> data = new List<string>();
                string measure = CreateParameterDisplayName(parameter);
                // With a component name, the header is that name, a space, and then the parameter
                // name; with an empty compName, the parameter name is used alone.
                if (!string.IsNullOrEmpty(compName))
                    measure = compName + " " + measure;

                standardMeasurementParameter = parameter as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter;
                string unitPrefix = string.Empty;
                if (standardMeasurementParameter != null)
                {
                    group = standardMeasurementParameter.Group;
                    if (FENROBEX.Data.Measurements.Utils.IsGroupTypeUtil.IsPowerFactorParameter(group))
                    {
                        List<Data.Common.Values.BaseDataValue<float>> values = parameterAndBase[parameter].GetBaseDataValue<float>();
                        // Power factor columns are built from the shared capacitive and inductive
                        // point lists, one value per point pair, and not from this parameter's own
                        // values. The two lists are indexed together, so they must be the same
                        // length.
                        for (int i = 0; i < allCapPoints.Count; i++)
                        {
                            Data.Common.Values.BaseDataValue<float> capPoint = allCapPoints[i];
                            Data.Common.Values.BaseDataValue<float> indPoint = allIndPoints[i];
                            Data.Common.Values.BaseDataValue<float> normalizedPF = FENROBEX.Data.Measurements.Utils.PowerFactorParametersUtils.NormalizedCapIndPoint(capPoint, group, standardMeasurementParameter.Quantity, indPoint);
                            // Bad points become empty strings, so each column keeps one entry per
                            // timestamp and stays aligned with the time vector.
                            if (normalizedPF.Status != Data.Common.Values.DataValueStatus.Bad)
                            {
                                double displayValue = FENROBEX.Data.Measurements.Utils.PowerFactorParametersUtils.GetPFDisplayValue(normalizedPF, group, out unitPrefix);
                                // FormatValueToStr joins the value and unit with a space, so these
                                // cells stay text in WriteDataToExcelSheet.
                                data.Add(FormatValueToStr((float)displayValue, unitPrefix));
                            }
                            else
                            {
                                data.Add(string.Empty);
                            }
                        }
                        TupleList.Add(new Tuple<string, List<string>>(measure, data));
                        // Skips the generic branch below, which would otherwise add a second entry
                        // for the same parameter.
                        continue;
                    }
                }
                else
                {
                    // Parameters that are not standard are treated as the CUSTOM group, and their
                    // value type is looked up from that group.
                    group = FENROBEX.Data.Measurements.Enums.Group.CUSTOM;
                }

                if (FENROBEX.Data.Measurements.MeasurementParameterFactory.GetTypeFromGroup(group) == Data.Configurations.Enums.FENROBEXType.UINT1)
                {
                    var values = parameterAndBase[parameter].GetBaseDataValue<byte>();
                    
                    foreach (Data.Common.Values.BaseDataValue<byte> value in values)
                    {
                        if (value.Status != Data.Common.Values.DataValueStatus.Bad)
                        {
                            // Good points must be FENROBEXValue<byte>, since the cast throws for
                            // any other type.
                            data.Add(((Data.Common.Values.FENROBEXValue<byte>)value).Value.ToString());
                        }
                        else
                        {
                            data.Add(string.Empty);
                        }
                    }
                }
                else
                {
                    // Floats are read for every group whose type is not UINT1.
                    List<Data.Common.Values.BaseDataValue<float>> values = parameterAndBase[parameter].GetBaseDataValue<float>();
                    int power = 0;
                    string dataUnits = string.Empty;
                    // the data should be in non prefixed units
                    if (formatValues)
                    {
                        // With formatValues off, power stays 0 and no unit is added, so the raw
                        // values are written.
                        GetPrefixedUnits(parameter, componentElectricalMap, values, out power, out dataUnits);
                    }
                    if (!string.IsNullOrEmpty(dataUnits))
                    {
                        // The unit text goes into the header in square brackets. Example: header H
                        // with unit text U becomes "H [U]".
                        measure = string.Format("{0} [{1}]", measure, dataUnits);
                    }
                    // if power is 0, the data will already be in non prefixed format and we don't need to do anything
                    // otherwise we need to reduce the data to the prefixed scale
                    if (power > 0 || power < 0)
                    {
                        foreach (var value in values)
                        {

                            // Bad points become empty cells before any scaling is tried.
                            if (value.Status != Data.Common.Values.DataValueStatus.Bad)
                            {
                                float newVal = ((Data.Common.Values.FENROBEXValue<float>)value).Value;
                                // Scaling is applied only for powers -4 to 8; outside that range
                                // the raw value is written, even though the header may already
                                // carry the prefixed unit.
                                if (power >= -4 && power <= 8)
                                {
                                    // Divides by 1000 to the power, for example power 2 turns
                                    // 1,500,000 into 1.5 with a mega-prefixed unit.
                                    newVal = (float)(newVal / (Math.Pow(1000, power)));
                                }
                                // A NaN after scaling is written as an empty string.
                                data.Add(FormatNumberToStr(newVal));
                            }
                            else
                            {
                                data.Add(string.Empty);
                            }

                        }
                    }
                    // otherwise add it as is
                    else
                    {
                        foreach (var value in values)
                        {
                            if (value.Status != Data.Common.Values.DataValueStatus.Bad)
                            {
                                // With power 0, values are written unscaled in invariant culture.
                                data.Add(FormatNumberToStr(((Data.Common.Values.FENROBEXValue<float>)value).Value));
                            }
                            else
                            {
                                data.Add(string.Empty);
                            }
                        }
                    }
                }
                TupleList.Add(new Tuple<string, List<string>>(measure, data));
            }
            return TupleList;
        }

        /// <summary>
        /// Writes NaN as an empty string and any other value in invariant culture, so the decimal
        /// separator is always a dot and the text can be stored as a spreadsheet number.
        /// </summary>
        private string FormatNumberToStr(float value)
        {
            return float.IsNaN(value) ? string.Empty : value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses string.Format without a culture, so the number follows the current culture, unlike
        /// FormatNumberToStr.
        /// </summary>
        private string FormatValueToStr(float normalizedVal, string units)
        {
            return string.Format("{0} {1}", normalizedVal, units);
        }

        /// <summary>
        /// Chooses a unit prefix for a column from its largest value. The channel type, looked up
        /// only for channel parameters, selects the units code. With no code, or with the Cbsf or
        /// Unknownf codes, the method returns power 0 and an empty prefix. Otherwise the power
        /// comes from the largest good value, and the prefix is the prefix key followed by the unit
        /// text.
        /// </summary>
        private void GetPrefixedUnits(
            FENROBEX.Data.Measurements.MeasurementParameterBase parameter,
            FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime componentElectricalMap,
            List<Data.Common.Values.BaseDataValue<float>> data,
            out int power,
            out string prefix)
        {
            power = 0;
            prefix = string.Empty;
            const FENROBEX.Data.Configurations.Enums.ChannelTypeEnum DEFAULT_CHANNEL_TYPE = FENROBEX.Data.Configurations.Enums.ChannelTypeEnum.NotDefine;
            FENROBEX.Data.Configurations.Enums.ChannelTypeEnum channelType = DEFAULT_CHANNEL_TYPE;
            // Only channel parameters have a channel type; other parameters keep NotDefine.
            FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter channelParameter = parameter as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;
            if (channelParameter != null)
            {
                Data.Configurations.SystemElectricalMapping.ChannelTypesSortedByTime ch;
                componentElectricalMap.ChannelTypeMapping.TryGetValue(channelParameter.ChannelNumber, out ch);
                // Uses the latest channel type for the channel; the channel number must be in the
                // mapping, since a missing key leaves ch unset.
                channelType = ch.SortedList.Last().Type;
            }
            // An empty units code means the parameter has no unit, so no prefix or scaling is
            // applied.
            string unitsCode = FENROBEX.Data.Measurements.Utils.UnitsUtility.GetUnitsCode(parameter, channelType);
            if (string.IsNullOrEmpty(unitsCode))
            {
                return;
            }
            string usableUnitsCode = unitsCode;
            FENROBEX.Data.Common.Units.UnitsEnum unitsEnum;
            // When the code names a UnitsEnum member, its description becomes the unit text;
            // otherwise the code itself is used.
            if (Enum.TryParse<FENROBEX.Data.Common.Units.UnitsEnum>(usableUnitsCode, out unitsEnum))
            {
                usableUnitsCode = Translator.EnumHelper.Description(unitsEnum);
            }
            // Cbsf and Unknownf units return before any prefix is set, so those columns get no
            // unit in their header and are not scaled.
            if (unitsCode == FENROBEX.Data.Common.Units.UnitsEnum.Cbsf.ToString())
            {
                unitsCode = Translator.EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.Cbsf);
                return;
            }
            if (unitsCode == FENROBEX.Data.Common.Units.UnitsEnum.Unknownf.ToString())
            {
                unitsCode = Translator.EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.STD_UNKNOWN);
                return;
            }
            if (data != null)
            {
                // Tracks the largest signed value, not the largest magnitude, and skips NaN and
                // bad points. If no usable value is found, power stays 0 and no unit is returned.
                float maxValueAbs = float.MinValue;
                foreach (var value in data)
                {
                    // The cast runs before the status check, so every entry, bad ones included,
                    // must be a FENROBEXValue<float>.
                    float floatValue = ((Data.Common.Values.FENROBEXValue<float>)value).Value;
                    if (!float.IsNaN(floatValue) && value.Status != Data.Common.Values.DataValueStatus.Bad && floatValue > maxValueAbs)
                    {
                        maxValueAbs = floatValue;
                    }
                }
                if (maxValueAbs != float.MinValue)
                {
                    // The power and the prefix key both come from NumericFormatUtils, and
                    // GetDataFromDataRec divides the values by 1000 to that power.
                    power = Data.Common.NumericFormatUtils.GetValuePower(maxValueAbs);
                    prefix = Data.Common.NumericFormatUtils.GetPrefixKey(power) + usableUnitsCode;
                }
            }
        }

        /// <summary>
        /// Builds a column name from the parameter's parts, separated by commas. Channel parameters
        /// give group, base (left out when BU), channel number and quantity, plus the harmonic
        /// number for harmonic parameters. Feeder parameters give group, then base, phase, harmonic
        /// and quantity, each only when set. Custom parameters give group and quantity, and any
        /// other type gives an empty name.
        /// </summary>
        private string CreateParameterDisplayName(FENROBEX.Data.Measurements.MeasurementParameterBase parameter)
        {
            string name = "";
            if (parameter is FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter)
            {
                FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter channelParameter = parameter as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;

                name = Translator.EnumHelper.Description(channelParameter.Group) + ", ";
                if (channelParameter.CalcultionBase != FENROBEX.Data.Measurements.Enums.CalculationBase.BU)
                {
                    // The base is followed by "," with no space, while the other parts are joined
                    // with ", ".
                    name = name + Translator.EnumHelper.Description(channelParameter.CalcultionBase) + ",";
                }
                name = name + Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Channel","Channel") + " " + channelParameter.ChannelNumber.ToString() + ", " + Translator.EnumHelper.Description(channelParameter.Quantity);
                if (channelParameter.IsHarmonicParameter)
                {
                    name = name + ", " + Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption","Harmonic") + " " + channelParameter.HarmonicNum.ToString();
                }
            }
            else if (parameter is FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
            {
                FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter feederParameter = parameter as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;


                name += Translator.EnumHelper.Description(feederParameter.Group);
                if (feederParameter.CalcultionBase != FENROBEX.Data.Measurements.Enums.CalculationBase.BU)
                {
                    name = name + "," + Translator.EnumHelper.Description(feederParameter.CalcultionBase);
                }
                if (feederParameter.Phase != FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.None)
                {
                    name = name + ", " + Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Phase", "Phase") + " " + Translator.EnumHelper.Description(feederParameter.Phase);
                }
                if (feederParameter.IsHarmonicParameter)
                {
                    name = name + ", " + Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption","Harmonic") + " " + feederParameter.HarmonicNum.ToString();
                }
                if (feederParameter.Quantity != FENROBEX.Data.Measurements.Enums.QuantityEnum.NONE)
                {
                    name = name + ", " + Translator.EnumHelper.Description(feederParameter.Quantity);
                }
            }
            else if (parameter is FENROBEX.Data.Measurements.CustomParameter.CustomMeasurementParameter)
            {
                FENROBEX.Data.Measurements.CustomParameter.CustomMeasurementParameter customParameter = parameter as FENROBEX.Data.Measurements.CustomParameter.CustomMeasurementParameter;

                // The custom group string serves as both the translation key and its default, so
                // an untranslated group shows as itself.
                name = name + Translator.TranslationManager.Instance.TranslateOrSetDefault(customParameter.Group, customParameter.Group) + ", " +
                    Translator.EnumHelper.Description(customParameter.Quantity);
            }
            return name;
        }

        /// <summary>
        /// Collects the data records in container order. With none, it returns null and a log
        /// holding one error; otherwise it returns the list and an empty log.
        /// </summary>
        private List<FENROBEX.Data.RecordsContainer.Records.BaseDataRecord> GetDataRecordsFromContainer(FENROBEX.Data.RecordsContainer.FENROBEXRecordsContainer PQZrecords, out List<string> log)
        {
            List<FENROBEX.Data.RecordsContainer.Records.BaseDataRecord> baseDataRecords = new List<FENROBEX.Data.RecordsContainer.Records.BaseDataRecord>();
            foreach (FENROBEX.Data.RecordsContainer.Records.FENROBEXRecordBase record in PQZrecords.GetRecords())
            {
                if (record is FENROBEX.Data.RecordsContainer.Records.BaseDataRecord)
                {
                    baseDataRecords.Add((FENROBEX.Data.RecordsContainer.Records.BaseDataRecord)(record));
                }
                
            }

            if (baseDataRecords.Count == 0)
            {
                // The log carries the error, and callers return early when it is not empty.
                ThrowExceptionWithLog("PQZ must contain at least one data record", out log);
                return null;
            }
            log = new List<string>();
            return baseDataRecords;
        }

        /// <summary>
        /// Collects the configuration records and, for each one holding an electrical map string,
        /// parses the map and stores it with its phase to channel dictionary. With no configuration
        /// records, it returns a list holding one null entry and a one-line error log, and no maps
        /// are read.
        /// </summary>
        private List<FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord> GetConfigurationRecordFromContainer(FENROBEX.Data.RecordsContainer.FENROBEXRecordsContainer PQZrecords, out List<string> log)
        {
            List<FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord> configuratorRecords = new List<FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord>();
            foreach (FENROBEX.Data.RecordsContainer.Records.FENROBEXRecordBase record in PQZrecords.GetRecords())
            {
                if (record is FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord)
                {
                    configuratorRecords.Add((FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord)(record));
                }
            }

            if (configuratorRecords.Count == 0)
            {
                // Adds a null record so the caller sees a non-empty list; the caller has to check
                // the log before using it.
                configuratorRecords.Add(ThrowExceptionWithLog( "PQZ must contain at least one configuration record", out log));
                return configuratorRecords;
            }

            Data.Configurations.ConfigurationParameterAndValue configurationParameterAndValue;
            foreach (var configurationRecord in configuratorRecords)
            {
                string electricalMap = null;
                // The map is stored as a string parameter, and a value of any other type is
                // ignored.
                if (configurationRecord.Configuration.TryGetValue(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(Data.Configurations.Enums.StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP), out configurationParameterAndValue))
                {
                    Data.Common.Values.FENROBEXValue<string> FENROBEXValueBase = (configurationParameterAndValue.ConfigurationValue as Data.Common.Values.FENROBEXValue<string>);
                    if (!(FENROBEXValueBase is null))
                    {
                        electricalMap = FENROBEXValueBase.Value;
                    }
                }

                if (!string.IsNullOrEmpty(electricalMap))
                {
                    FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime map = FENROBEX.Data.Configurations.Utilities.XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(electricalMap);
                    // A map that parses to null is skipped, so both lists only receive parsed
                    // maps.
                    if (map != null)
                    {
                        _electricalMapping.Add(map);
                        BuildPhaseToChannelNumberDictionary(map);
                    }

                }
            }

            log = new List<string>();
            return configuratorRecords;
        }

        /// <summary>
        /// Builds a phase to channel dictionary from a map and appends it to _phaseToChannelNumber;
        /// a null map adds nothing. Channels with no phase entries are skipped.
        /// </summary>
        private void BuildPhaseToChannelNumberDictionary(FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime map)
        {
            if (map != null)
            {
                Dictionary<FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, uint> phaseToChannelMap = new Dictionary<FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum, uint>();
                // One phase dictionary is added per mapping, even if it ends up empty, so
                // _phaseToChannelNumber stays in step with _electricalMapping.
                _phaseToChannelNumber.Add(phaseToChannelMap);
                // Channels are visited in the key order of ChannelToPhaseMapping. Example:
                // channels 1 and 2 both on phase A and channel 3 on phase B, visited in that
                // order, give A to 1 and B to 3.
                foreach (uint channelNum in map.ChannelToPhaseMapping.Keys)
                {
                    if (map.ChannelToPhaseMapping[channelNum].SortedList.Count > 0)
                    {
                        // Takes the last phase entry for each channel. When two channels map to
                        // the same phase, the first channel found is kept.
                        int phaseIndex = map.ChannelToPhaseMapping[channelNum].SortedList.Count;
                        FENROBEX.Data.Configurations.SystemElectricalMapping.PhaseAndTimes phase = map.ChannelToPhaseMapping[channelNum].SortedList[phaseIndex - 1];
                        if (!phaseToChannelMap.ContainsKey(phase.Phase))
                            phaseToChannelMap.Add(phase.Phase, channelNum);
                    }
                }
            }
        }

        /// <summary>
        /// Throws nothing: it returns null and a new log holding only the given message.
        /// </summary>
        private FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord ThrowExceptionWithLog(string error, out List<string> log)
        {
            log = new List<string>();
            log.Add(error);
            return null;
        }

        /// <summary>
        /// Builds the stylesheet that the constructor adds once: one font, five fills, one border,
        /// one cell style format, four cell formats and the Normal cell style, appended in the
        /// element order the stylesheet schema requires. Each Count attribute equals the number of
        /// children appended, so adding a font, fill or format also means raising its Count.
        /// </summary>
        private DocumentFormat.OpenXml.Spreadsheet.Stylesheet CreateStyleSheet()
        {
            DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheet = new DocumentFormat.OpenXml.Spreadsheet.Stylesheet();

            // STYLESHEET 0 (fonts)
            DocumentFormat.OpenXml.Spreadsheet.Fonts fonts = new DocumentFormat.OpenXml.Spreadsheet.Fonts() { Count = (UInt32Value)1U, KnownFonts = true };

            // STYLESHEET 1
            DocumentFormat.OpenXml.Spreadsheet.Font font = new DocumentFormat.OpenXml.Spreadsheet.Font();
            DocumentFormat.OpenXml.Spreadsheet.FontSize fontSize = new DocumentFormat.OpenXml.Spreadsheet.FontSize() { Val = 11D };           
            DocumentFormat.OpenXml.Spreadsheet.Color color = new DocumentFormat.OpenXml.Spreadsheet.Color() { Theme = (UInt32Value)1U };
            DocumentFormat.OpenXml.Spreadsheet.FontName fontName = new DocumentFormat.OpenXml.Spreadsheet.FontName() { Val = FONT_FAMILY };
            DocumentFormat.OpenXml.Spreadsheet.FontFamilyNumbering fontFamilyNumbering = new DocumentFormat.OpenXml.Spreadsheet.FontFamilyNumbering() { Val = 2 };
            DocumentFormat.OpenXml.Spreadsheet.FontScheme fontScheme = new DocumentFormat.OpenXml.Spreadsheet.FontScheme() { Val = FontSchemeValues.Minor };
            font.Append(fontSize);
            font.Append(color);
            font.Append(fontName);
            font.Append(fontFamilyNumbering);
            font.Append(fontScheme);

            fonts.Append(font);

            // STYLESHEET 2
            DocumentFormat.OpenXml.Spreadsheet.Fills fills = new DocumentFormat.OpenXml.Spreadsheet.Fills() { Count = (UInt32Value)5U };

            // FILL - 0
            DocumentFormat.OpenXml.Spreadsheet.Fill fill = new DocumentFormat.OpenXml.Spreadsheet.Fill();
            // Fills 0 and 1, the none and gray125 patterns, are the two fills that spreadsheet
            // applications expect first, so the custom fills start at index 2.
            DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFill = new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = PatternValues.None };
            fill.Append(patternFill);

            // FILL - 1
            DocumentFormat.OpenXml.Spreadsheet.Fill fill2 = new DocumentFormat.OpenXml.Spreadsheet.Fill();
            DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFill2 = new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = PatternValues.Gray125 };
            fill2.Append(patternFill2);

            // FILL - 02
            DocumentFormat.OpenXml.Spreadsheet.Fill fill3 = new DocumentFormat.OpenXml.Spreadsheet.Fill();
            DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFill3 = new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = PatternValues.Solid };
            // Solid fills set the foreground color, and the background color index is the same for
            // all three.
            DocumentFormat.OpenXml.Spreadsheet.ForegroundColor foregroundColor = new DocumentFormat.OpenXml.Spreadsheet.ForegroundColor() { Rgb = "b1d8ff" };
            DocumentFormat.OpenXml.Spreadsheet.BackgroundColor backgroundColor = new DocumentFormat.OpenXml.Spreadsheet.BackgroundColor() { Indexed = (UInt32Value)64U };

            patternFill3.Append(foregroundColor);
            patternFill3.Append(backgroundColor);
            fill3.Append(patternFill3);

            // FILL - 3
            DocumentFormat.OpenXml.Spreadsheet.Fill fill4 = new DocumentFormat.OpenXml.Spreadsheet.Fill();
            DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFill4 = new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = PatternValues.Solid };
            DocumentFormat.OpenXml.Spreadsheet.ForegroundColor foregroundColor2 = new DocumentFormat.OpenXml.Spreadsheet.ForegroundColor() { Rgb = "FF0070C0" };
            DocumentFormat.OpenXml.Spreadsheet.BackgroundColor backgroundColor2 = new DocumentFormat.OpenXml.Spreadsheet.BackgroundColor() { Indexed = (UInt32Value)64U };

            patternFill4.Append(foregroundColor2);
            patternFill4.Append(backgroundColor2);
            fill4.Append(patternFill4);

            // FILL - 4
            DocumentFormat.OpenXml.Spreadsheet.Fill fill5 = new DocumentFormat.OpenXml.Spreadsheet.Fill();
            DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFill5 = new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = PatternValues.Solid };
            DocumentFormat.OpenXml.Spreadsheet.ForegroundColor foregroundColor3 = new DocumentFormat.OpenXml.Spreadsheet.ForegroundColor() { Rgb = "FFFFFF00" };
            DocumentFormat.OpenXml.Spreadsheet.BackgroundColor backgroundColor3 = new DocumentFormat.OpenXml.Spreadsheet.BackgroundColor() { Indexed = (UInt32Value)64U };

            patternFill5.Append(foregroundColor3);
            patternFill5.Append(backgroundColor3);
            fill5.Append(patternFill5);

            fills.Append(fill);
            fills.Append(fill2);
            fills.Append(fill3);
            fills.Append(fill4);
            fills.Append(fill5);

            // STYLESHEET 3
            DocumentFormat.OpenXml.Spreadsheet.Borders borders = new DocumentFormat.OpenXml.Spreadsheet.Borders() { Count = (UInt32Value)1U };

            // A single border with thin lines on the left, right, top and bottom, and an empty
            // diagonal.
            DocumentFormat.OpenXml.Spreadsheet.Border border1 = new DocumentFormat.OpenXml.Spreadsheet.Border();

            DocumentFormat.OpenXml.Spreadsheet.LeftBorder leftBorder = new DocumentFormat.OpenXml.Spreadsheet.LeftBorder() { Style = BorderStyleValues.Thin };
            DocumentFormat.OpenXml.Spreadsheet.Color color1 = new DocumentFormat.OpenXml.Spreadsheet.Color() { Indexed = (UInt32Value)64U };

            leftBorder.Append(color1);

            DocumentFormat.OpenXml.Spreadsheet.RightBorder rightBorder = new DocumentFormat.OpenXml.Spreadsheet.RightBorder() { Style = BorderStyleValues.Thin };
            DocumentFormat.OpenXml.Spreadsheet.Color color2 = new DocumentFormat.OpenXml.Spreadsheet.Color() { Indexed = (UInt32Value)64U };

            rightBorder.Append(color2);

            DocumentFormat.OpenXml.Spreadsheet.TopBorder topBorder = new DocumentFormat.OpenXml.Spreadsheet.TopBorder() { Style = BorderStyleValues.Thin };
            DocumentFormat.OpenXml.Spreadsheet.Color color3 = new DocumentFormat.OpenXml.Spreadsheet.Color() { Indexed = (UInt32Value)64U };

            topBorder.Append(color3);

            DocumentFormat.OpenXml.Spreadsheet.BottomBorder bottomBorder = new DocumentFormat.OpenXml.Spreadsheet.BottomBorder() { Style = BorderStyleValues.Thin };
            DocumentFormat.OpenXml.Spreadsheet.Color color4 = new DocumentFormat.OpenXml.Spreadsheet.Color() { Indexed = (UInt32Value)64U };

            bottomBorder.Append(color4);
            DocumentFormat.OpenXml.Spreadsheet.DiagonalBorder diagonalBorder = new DocumentFormat.OpenXml.Spreadsheet.DiagonalBorder();

            border1.Append(leftBorder);
            border1.Append(rightBorder);
            border1.Append(topBorder);
            border1.Append(bottomBorder);
            border1.Append(diagonalBorder);

            borders.Append(border1);

            // STYLESHEET 4
            DocumentFormat.OpenXml.Spreadsheet.CellStyleFormats cellStyleFormats = new DocumentFormat.OpenXml.Spreadsheet.CellStyleFormats() { Count = (UInt32Value)1U };
            // Base style format 0, which the Normal cell style and all four cell formats refer to.
            DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat = new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U };

            cellStyleFormats.Append(cellFormat);

            // STYLESHEET 5
            DocumentFormat.OpenXml.Spreadsheet.CellFormats cellFormats = new DocumentFormat.OpenXml.Spreadsheet.CellFormats() { Count = (UInt32Value)4U };
            // Cell format indices used by cells: 0 is plain left aligned; 1 is the header style
            // with fill 2 and centered text; 2 and 3 use fills 3 and 4.
            DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat2 = new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U, Alignment = new DocumentFormat.OpenXml.Spreadsheet.Alignment() { ReadingOrder = (UInt32Value)1U, Horizontal = HorizontalAlignmentValues.Left } };
            DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat3 = new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)2U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U, ApplyFill = true, Alignment = new DocumentFormat.OpenXml.Spreadsheet.Alignment() { ReadingOrder = (UInt32Value)1U, Horizontal = HorizontalAlignmentValues.Center } };
            DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat4 = new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)3U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U, ApplyFill = true, Alignment = new DocumentFormat.OpenXml.Spreadsheet.Alignment() { ReadingOrder = (UInt32Value)1U, Horizontal = HorizontalAlignmentValues.Center } };
            DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat5 = new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)4U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U, ApplyFill = true, Alignment = new DocumentFormat.OpenXml.Spreadsheet.Alignment() { ReadingOrder = (UInt32Value)1U, Horizontal = HorizontalAlignmentValues.Center } };

            cellFormats.Append(cellFormat2);
            cellFormats.Append(cellFormat3);
            cellFormats.Append(cellFormat4);
            cellFormats.Append(cellFormat5);

            // STYLESHEET 6
            DocumentFormat.OpenXml.Spreadsheet.CellStyles cellStyles = new DocumentFormat.OpenXml.Spreadsheet.CellStyles() { Count = (UInt32Value)1U };
            // The Normal style points at style format 0.
            DocumentFormat.OpenXml.Spreadsheet.CellStyle cellStyle = new DocumentFormat.OpenXml.Spreadsheet.CellStyle() { Name = "Normal", FormatId = (UInt32Value)0U, BuiltinId = (UInt32Value)0U };

            cellStyles.Append(cellStyle);
            DocumentFormat.OpenXml.Spreadsheet.DifferentialFormats differentialFormats = new DocumentFormat.OpenXml.Spreadsheet.DifferentialFormats() { Count = (UInt32Value)0U };
            // Empty differential formats, plus default table and pivot style names.
            DocumentFormat.OpenXml.Spreadsheet.TableStyles tableStyles = new DocumentFormat.OpenXml.Spreadsheet.TableStyles() { Count = (UInt32Value)0U, DefaultTableStyle = "TableStyleMedium2", DefaultPivotStyle = "PivotStyleMedium9" };

            DocumentFormat.OpenXml.Spreadsheet.StylesheetExtensionList stylesheetExtensionList = new DocumentFormat.OpenXml.Spreadsheet.StylesheetExtensionList();

            DocumentFormat.OpenXml.Spreadsheet.StylesheetExtension stylesheetExtension = new DocumentFormat.OpenXml.Spreadsheet.StylesheetExtension()
            {
                Uri = "{EB79DEF2-80B8-43e5-95BD-54CBDDF9020C}"
            };

            stylesheetExtensionList.Append(stylesheetExtension);

            // Finished styleSheet

            stylesheet.Append(fonts);
            stylesheet.Append(fills);
            stylesheet.Append(borders);
            stylesheet.Append(cellStyleFormats);
            stylesheet.Append(cellFormats);
            stylesheet.Append(cellStyles);
            stylesheet.Append(differentialFormats);
            stylesheet.Append(tableStyles);
            stylesheet.Append(stylesheetExtensionList);

            return stylesheet;
        }
 
        /// <summary>
        /// Creates one width entry per DataTable column, numbered from 1 to match the spreadsheet's
        /// column order.
        /// </summary>
        private DocumentFormat.OpenXml.Spreadsheet.Columns CreateColumnsAccordingToSheetType(ExcelSheetTypeEnum sheetType, DataTable dataAsDataTable)
        {
            DocumentFormat.OpenXml.Spreadsheet.Columns columns = new DocumentFormat.OpenXml.Spreadsheet.Columns();
            switch (sheetType)
            {
                case ExcelSheetTypeEnum.DataSheet:
                    

                    // Data sheet columns are sized by header text only, plus 2, because data cells
                    // are short numbers while headers are long.
                    for (uint i = 0; i < dataAsDataTable.Columns.Count; i++)
                    {
                        double width = GetWidth(FONT_FAMILY, 11, dataAsDataTable.Columns[(int)i].ColumnName);


                        columns.Append(CreateColumnData(i + 1, i + 1, width + 2));

                    }
                    break;
                case ExcelSheetTypeEnum.ConfigurationSheet:
                case ExcelSheetTypeEnum.EventsLogSheet:
                    for (uint i = 0; i < dataAsDataTable.Columns.Count; i++)
                    {
                        // Configuration and event sheets are sized by their widest cell or header,
                        // plus 1.
                        double width = GetWidthByColumnMostWidthest(dataAsDataTable, (int)i);


                        // The extra unit of width leaves a margin beyond the widest text.
                        columns.Append(CreateColumnData(i + 1, i + 1, width +1));

                    }
                    break;
                default:
                    // Only the three sheet kinds above have a layout.
                    throw new NotSupportedException("Excel Sheet Type not supported");

            }
            return columns;
        }

        /// <summary>
        /// Returns the widest measured text in a column, header included. Example: a header width
        /// of 8.5 and cell widths of 6 and 12.3 give 12.3. Every cell is measured, so the time
        /// taken grows with the number of rows.
        /// </summary>
        private double GetWidthByColumnMostWidthest(DataTable dataAsDataTable, int columnIndex)
        {
            double widthestContentWidthInColumn = GetWidth(FONT_FAMILY, 11, dataAsDataTable.Columns[columnIndex].ColumnName);
            for (int rowIndex = 0; rowIndex < dataAsDataTable.Rows.Count; rowIndex++)
            {
                widthestContentWidthInColumn = Math.Max(widthestContentWidthInColumn, GetWidth(FONT_FAMILY, 11, dataAsDataTable.Rows[rowIndex][columnIndex].ToString()));
            }
            return widthestContentWidthInColumn;
        }


        /// <summary>
        /// Creates a System.Drawing font of the given family and point size, and measures the text
        /// with it.
        /// </summary>
        private double GetWidth(string font, int fontSize, string text)
        {
            System.Drawing.Font stringFont =  new System.Drawing.Font(font, fontSize);

            return GetWidth(stringFont, text);
        }

        private double GetWidth(System.Drawing.Font stringFont, string text)
        {
            // Converts measured pixel width to spreadsheet column width units, taking 7 px as one
            // character with an 18/256 padding offset and adding 0.2. Example: 77 px gives
            // ((77/7*256)-18)/256 + 0.2 = 11 - 0.0703 + 0.2 = 11.13.
            double width = (double)Math.Round((decimal)(((TextRenderer.MeasureText(text, stringFont).Width / (double)7 * 256) - 18) / 256) +
                        (decimal)0.2, 2);


            return width;
        }

        #endregion
    }
}
