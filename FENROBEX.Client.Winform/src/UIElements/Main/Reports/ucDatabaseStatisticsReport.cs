/*
 * Shows a database storage report in a read-only DevExpress grid, with one row per table group and
 * a closing total row. On load, the grid columns are created first; then BuildReport asks the
 * Component for statistics, turns each megabyte figure into a gigabyte string and binds a fresh
 * DataTable to the grid. Grid columns find their DataTable columns by name, because each column's
 * FieldName is the name of a GridColumns member. A hidden Data column holds the marker "TOTAL"
 * only on the summary row, and the cell-drawing handler reads that marker to paint the row red.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Client.Winform.UIElements.Main.Reports
{
    public partial class ucDatabaseStatisticsReport : ucBase
    {
        /// <summary>
        /// Divisor that turns megabyte values into gigabytes in decimal units, so 2500 MB is shown
        /// as 2.500 in the report.
        /// </summary>
        private const double MEGABYTES_IN_GIGABYTES = 1000;

        /// <summary>
        /// Source of the statistics; while it is null, BuildReport returns at once and leaves the
        /// grid as it was.
        /// </summary>
        private FENROBEX.Client.Winform.Utils.SolsaVelRecord _Component = null;

        /// <summary>
        /// Each member name is also the DataTable column name and the grid FieldName, so renaming a
        /// member breaks the binding unless the matching column name in BuildReport is renamed too.
        /// The member order here does not set the display order; the call order in
        /// CreateGridColumns does.
        /// </summary>
        private enum GridColumns
        {
            TableName,
            Data,
            Size,
            Percentage,
            IndexSize,
            Unused,
            TotalDataIndexReservedSize
        }

        /// <summary>
        /// Must be assigned before the control loads for OnLoad to fill the report; if it is set
        /// later, it only takes effect on the next BuildReport call.
        /// </summary>
        public FENROBEX.Client.Winform.Utils.SolsaVelRecord Component
        {
            get { return _Component; }
            set { _Component = value; }
        }

        #region Events forward
        public delegate void NotifyFormSizeChanged__delegate(int width, int height);
        public event NotifyFormSizeChanged__delegate eFormSizeChanged;
        /// <summary>
        /// Raises eFormSizeChanged with the given width and height; the null check skips the call
        /// when no handler is attached.
        /// </summary>
        private void NotifyFormSizeChanged(int width, int height)
        {
            if (eFormSizeChanged != null)
            {
                eFormSizeChanged(width, height);
            }
        }
        #endregion Events forward

        #region Constructor
        public ucDatabaseStatisticsReport()
        {
            InitializeComponent();   
        }
        #endregion Constructor

        #region Events management
        protected override void OnLoad(EventArgs e)
        {
            // Columns are created before the first build so that the bound DataTable fills these
            // configured columns by name.
            CreateGridColumns();
            BuildReport();
        }
        #endregion Events management

        #region Public methods

        /// <summary>
        /// Builds a new DataTable on each call and replaces the grid's data source, so calling it
        /// again refreshes the report instead of appending rows. Rows come in a fixed order: the
        /// node-specific rows or the server log row, depending on the statistics object's runtime
        /// type, then the events row, the other-tables row and the total row.
        /// </summary>
        public void BuildReport()
        {
            if (_Component == null)
                return;
            // The statistics come from the Component each time, so a rebuild shows whatever it
            // returns at that moment.
            DatabaseDataStatisticBase Stats = _Component.GetDatabaseStatistics();

            // A missing statistics object ends the build with the grid left as it was.
            if (Stats == null)
                return;

            // Every value is stored as a preformatted string, so the grid shows text exactly as
            // built here and never formats numbers itself.
            DataTable StatsTable = new DataTable();

            // Columns are added in the positional order that every Rows.Add call below relies on:
            // label, hidden marker, size, index size, unused, reserved total, percentage.
            DataColumn Col = new DataColumn("TableName", typeof(string));
            StatsTable.Columns.Add(Col);

            Col = new DataColumn("Data", typeof(string));
            StatsTable.Columns.Add(Col);

            Col = new DataColumn("Size", typeof(string));
            StatsTable.Columns.Add(Col);

            Col = new DataColumn("IndexSize", typeof(string));
            StatsTable.Columns.Add(Col);

            Col = new DataColumn("Unused", typeof(string));
            StatsTable.Columns.Add(Col);

            Col = new DataColumn("TotalDataIndexReservedSize", typeof(string));
            StatsTable.Columns.Add(Col);

            Col = new DataColumn("Percentage", typeof(string));
            StatsTable.Columns.Add(Col);

            // The nine node rows all follow one pattern: a translated table label, four MB figures
            // divided by 1000 and printed with three decimals plus the translated gigabyte unit,
            // and a percentage with two decimals. For example, 1234 MB gives "1.234" and 12.3456
            // gives "12.35%"; the decimal separator follows the current culture.
            if (Stats is DatabaseDataStatisticsNode)
            {
                DatabaseDataStatisticsNode StatsNode = Stats as DatabaseDataStatisticsNode;

                // The local named Data holds the row label and lands in the TableName column,
                // while the DataTable column named Data gets null, which marks an ordinary row.
                string Data = LanguageManager.Translate("DatabaseStatisticsReport_BinariesTable");
                string Size = (StatsNode.BinariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                string Percentage = StatsNode.BinariesInPercentage.ToString("F2") + "%";
                string Index = (StatsNode.BinariesIndexSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                string Unused = (StatsNode.BinariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                string Total = (StatsNode.BinariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                // Values map by position, so Total fills TotalDataIndexReservedSize and
                // Percentage, passed last, fills the Percentage column.
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_CBCBaseTable");
                Size = (StatsNode.CycleByCycleBaseSummariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.CycleByCycleBaseSummariesInPercentage.ToString("F2") + "%";
                Index = (StatsNode.CycleByCycleBaseSummariesIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.CycleByCycleBaseSummariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.CycleByCycleBaseSummariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_CBCHarmonicsTable");
                Size = (StatsNode.CycleByCycleHarmonicsSummariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.CycleByCycleHarmonicsSummariesInPercentage.ToString("F2") + "%";
                Index = (StatsNode.CycleByCycleHarmonicsSummariesIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.CycleByCycleHarmonicsSummariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.CycleByCycleHarmonicsSummariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_ClassA1012ClassATable");
                Size = (StatsNode.ClassA1012BaseSummariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.ClassA1012BaseSummariesInPercentage.ToString("F2") + "%";
                Index = (StatsNode.ClassA1012BaseSummariesIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.ClassA1012BaseSummariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.ClassA1012BaseSummariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_ClassA1012HarmonicsSummariesTable");
                Size = (StatsNode.ClassA1012HarmonicsSummariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.ClassA1012HarmonicsSummariesInPercentage.ToString("F2") + "%";
                Index = (StatsNode.ClassA1012HarmonicsSummariesIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.ClassA1012HarmonicsSummariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.ClassA1012HarmonicsSummariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_ClassA3SecBaseSummariesTable");
                Size = (StatsNode.ClassA3SecBaseSummariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.ClassA3SecBaseSummariesInPercentage.ToString("F2") + "%";
                Index = (StatsNode.ClassA3SecBaseSummariesIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.ClassA3SecBaseSummariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.ClassA3SecBaseSummariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_ClassA3SecHarmonicsSummariesTable");
                Size = (StatsNode.ClassA3SecHarmonicsSummariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.ClassA3SecHarmonicsSummariesInPercentage.ToString("F2") + "%";
                Index = (StatsNode.ClassA3SecHarmonicsSummariesIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.ClassA3SecHarmonicsSummariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.ClassA3SecHarmonicsSummariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_ClassA10MinBaseSummariesTable");
                Size = (StatsNode.ClassA10MinBaseSummariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.ClassA10MinBaseSummariesInPercentage.ToString("F2") + "%";
                Index = (StatsNode.ClassA10MinBaseSummariesIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.ClassA10MinBaseSummariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.ClassA10MinBaseSummariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_ClassA10MinHarmonicsSummariesTable");
                Size = (StatsNode.ClassA10MinHarmonicsSummariesUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.ClassA10MinHarmonicsSummariesInPercentage.ToString("F2") + "%";
                Index = (StatsNode.ClassA10MinHarmonicsSummariesIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.ClassA10MinHarmonicsSummariesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.ClassA10MinHarmonicsSummariesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);

                Data = LanguageManager.Translate("DatabaseStatisticsReport_StatisticsParametersTable");
                Size = (StatsNode.StatisticsParametersUsedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Percentage = StatsNode.StatisticsParametersInPercentage.ToString("F2") + "%";
                Index = (StatsNode.StatisticsParametersIndexInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Unused = (StatsNode.StatisticsParametersUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                Total = (StatsNode.StatisticsParametersReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage);
            }
            else if (Stats is DatabaseDataStatisticsSite)
            {

            }
            else if (Stats is DatabaseDataStatisticsServer)
            {
                // Server statistics add a single log-table row ahead of the shared rows.
                DatabaseDataStatisticsServer StatsServer = Stats as DatabaseDataStatisticsServer;

                string Data = LanguageManager.Translate("DatabaseStatisticsReport_LogTable");
                string Size = (StatsServer.LoggerSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                string Percentage = StatsServer.LoggerInPercentage.ToString("F2") + "%";
                string Index = (StatsServer.LoggerIndexSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                string Unused = (StatsServer.LoggerUnusedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                string Total = (StatsServer.LoggerReservedSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
                StatsTable.Rows.Add(Data, null, Size, Index, Unused, Total, Percentage); 
            }

            // The events and other-tables rows read members of the base statistics type, so they
            // are added whatever the runtime type is.
            string DataEvent = LanguageManager.Translate("DatabaseStatisticsReport_EventsTable");
            string SizeEvent = (Stats.EventSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            string PercentageEvent = Stats.EventInPercentage.ToString("F2") + "%";
            string IndexEvent = (Stats.EventIndexSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            string UnusedEvent = (Stats.EventUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            string TotalEvent = (Stats.EventReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            StatsTable.Rows.Add(DataEvent, null, SizeEvent, IndexEvent, UnusedEvent, TotalEvent, PercentageEvent);

            string DataOther = LanguageManager.Translate("DatabaseStatisticsReport_OtherTables");
            string SizeOther = (Stats.OtherTablesSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            string PercentageOther = Stats.OtherTablesInPercentage.ToString("F2") + "%";
            string IndexOther = (Stats.OtherTablesIndexSizeInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            string UnusedOther = (Stats.OtherTablesUnusedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            string TotalOther = (Stats.OtherTablesReservedInMB / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            StatsTable.Rows.Add(DataOther, null, SizeOther, IndexOther, UnusedOther, TotalOther, PercentageOther);            

            // The summary row puts "TOTAL" in the hidden Data column, which
            // gvReport_CustomDrawCell checks to style that row.
            string Title = LanguageManager.Translate("DatabaseStatisticsReport_TotalSize");
            string ReservedSize = (Stats.TotalReservedSize / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            // Used, unused and index totals are divided once and kept as doubles before being
            // formatted with three decimals and the gigabyte unit.
            double UsedSize = (Stats.TotalUsedSize / MEGABYTES_IN_GIGABYTES);
            double UnusedSize = (Stats.TotalUnusedSize / MEGABYTES_IN_GIGABYTES);
            string UsedSizeString = UsedSize.ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            string UnusedSizeString = UnusedSize.ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            double IndexSize = (Stats.TotalIndexSize / MEGABYTES_IN_GIGABYTES);
            string IndexSizeString = IndexSize.ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            string TotalSize = (Stats.TotalReservedSize / MEGABYTES_IN_GIGABYTES).ToString("F3") + " " + LanguageManager.Translate("General_GigaBytes");
            // Only six values are passed, so the Percentage cell of the total row is left at its
            // default DBNull and shows empty.
            StatsTable.Rows.Add(Title, "TOTAL", UsedSizeString, IndexSizeString, UnusedSizeString, TotalSize);

            // Binding replaces any earlier table, and BestFitColumns then resizes each column to
            // fit the new text.
            this.grdReport.DataSource = StatsTable;
            this.gvReport.BestFitColumns();
        }

        /// <summary>
        /// Adds one read-only, non-editable, unsortable, unfilterable column that cannot be moved,
        /// whose Name and FieldName are the enum member's name, so it binds to the DataTable column
        /// of the same name. VisibleIndex takes the column count after the add, so columns show in
        /// the order this method is called.
        /// </summary>
        private void CreateGridColumn(GridColumns caption, string translation)
        {
            GridColumn Column = this.gvReport.Columns.Add();
            Column.Name = caption.ToString();
            Column.Caption = translation;
            Column.FieldName = caption.ToString();
            Column.VisibleIndex = this.gvReport.Columns.Count;
            Column.OptionsColumn.AllowMove = false;
            Column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            Column.OptionsColumn.ReadOnly = true;            
            Column.OptionsColumn.AllowEdit = false;
            Column.OptionsFilter.AllowFilter = false;
            // The Data column only carries the total-row marker, so it stays bound for the draw
            // handler but is hidden from view.
            if (caption == GridColumns.Data)
            {
                Column.Visible = false;
            }
        }

        /// <summary>
        /// The call order here sets the display order: Percentage comes last even though it comes
        /// before IndexSize in the enum. Grid captions come from LanguagePack, while BuildReport's
        /// cell text uses LanguageManager.
        /// </summary>
        private void CreateGridColumns()
        {
            CreateGridColumn(GridColumns.TableName, LanguagePack.Instance.Translate("DatabaseStatisticsReport_Column_Table"));
            // The caption is left untranslated because this column is never shown.
            CreateGridColumn(GridColumns.Data, "Data");
            CreateGridColumn(GridColumns.Size, LanguagePack.Instance.Translate("DatabaseStatisticsReport_Column_Size"));
            CreateGridColumn(GridColumns.IndexSize, LanguagePack.Instance.Translate("DatabaseStatisticsReport_Column_IndexSize"));
            CreateGridColumn(GridColumns.Unused, LanguagePack.Instance.Translate("DatabaseStatisticsReport_Column_ReservedSpace"));
            CreateGridColumn(GridColumns.TotalDataIndexReservedSize, LanguagePack.Instance.Translate("DatabaseStatisticsReport_TotalDataIndexReservedSize"));
            CreateGridColumn(GridColumns.Percentage, LanguagePack.Instance.Translate("DatabaseStatisticsReport_Column_Percent"));
        }

        #endregion Private


        /// <summary>
        /// Styles the summary row. For the table, size, percentage and index-size cells, it reads
        /// the row's hidden Data value: ordinary rows, where it is DBNull, keep default drawing,
        /// and the "TOTAL" row is drawn in red with a 9-point regular font. The unused and
        /// reserved-total cells of that row are not in the checked list and keep default drawing.
        /// </summary>
        private void gvReport_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.Column.Name == GridColumns.TableName.ToString() || e.Column.Name == GridColumns.Size.ToString() ||
                e.Column.Name == GridColumns.Percentage.ToString() || e.Column.Name == GridColumns.IndexSize.ToString())
            {
                // The grid's data rows are the DataTable rows, so the hidden marker can be read
                // from the source row even though its column is not visible.
                DataRow Row = this.gvReport.GetDataRow(e.RowHandle) as DataRow;
                // Ordinary rows return here, and this check must come before the string cast
                // below, which would throw on DBNull.
                if (Row[GridColumns.Data.ToString()].Equals(DBNull.Value))
                {
                    return;
                }
                if ((string)Row[GridColumns.Data.ToString()] == "TOTAL")
                {
                    e.Appearance.ForeColor = System.Drawing.Color.Red;
                    // The new font keeps the current font family and only sets the size and style.
                    e.Appearance.Font = new Font(e.Appearance.Font.FontFamily, 9, FontStyle.Regular);                    
                }
            }
        }
    }
}
