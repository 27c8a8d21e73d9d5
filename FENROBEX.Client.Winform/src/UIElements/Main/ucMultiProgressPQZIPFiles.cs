/*
 * Lists PQZIP file records fetched from a node record in a DevExpress grid, and deletes the rows
 * the user checks. The caller sets FENROBEXNodeComponent, PQZIPFilter and TotalResults, then calls
 * LoadData. LoadData goes through PopulateGridView and LoadPQZIPFiles to build a DataTable, and
 * then raises eFileLoadingFinished. Checkbox changes and the Select All / Unselect All context
 * menu raise eSelectionChanged, and _IsAllSelected decides which menu item is offered.
 * DeletePQZIPFiles asks for confirmation and starts background work; OnDoBackgroundWork then sends
 * one delete request per checked row. It records the outcome in the row's RowError, which the
 * cell-style and editor handlers read to grey out finished rows and lock them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Node.PQZIP;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// Derives from ucMutliProgressBase, which supplies grdProgress, gvProgress, lblTitle,
    /// toolTipController1 and bgWorker; this class declares none of them.
    /// </summary>
    public class ucMultiProgressPQZIPFiles : ucMutliProgressBase
    {
        private System.ComponentModel.IContainer components = null;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private RepositoryItemCheckEdit repositoryItemCheckEdit2;
        private ContextMenuStrip contextMenuGrid;

        /// <summary>
        /// Node that both supplies the file list and receives the delete requests; while it is
        /// null, LoadPQZIPFiles returns an empty list without querying anything.
        /// </summary>
        private SolsaVelNodeRecord _FENROBEXNodeComponent = null;
        /// <summary>
        /// Chooses which pair of flags LoadPQZIPFiles passes to GetPQZIPFilesInfo.
        /// </summary>
        private ucPQZIPViewer.Filter _PQZIPFilter;
        /// <summary>
        /// Upper bound passed to GetPQZIPFilesInfo; a value of zero makes LoadPQZIPFiles return an
        /// empty list before any request is made.
        /// </summary>
        private int _TotalResults = 0;
        /// <summary>
        /// Set by Select All and cleared by Unselect All and after every delete run;
        /// CreateContextMenu reads it to decide which of the two items to show.
        /// </summary>
        private bool _IsAllSelected = false;

        public SolsaVelNodeRecord FENROBEXNodeComponent
        {
            get { return _FENROBEXNodeComponent; }
            set { _FENROBEXNodeComponent = value; }
        }

        public ucPQZIPViewer.Filter PQZIPFilter
        {
            get { return _PQZIPFilter; }
            set { _PQZIPFilter = value; }
        }

        public int TotalResults
        {
            get { return _TotalResults; }
            set { _TotalResults = value; }
        }

        /// <summary>
        /// Read from the view rather than from the bound DataTable, so it counts rows as the view
        /// holds them.
        /// </summary>
        public int TotalRecordsLoaded
        {
            get { return gvProgress.RowCount; }
        }

        #region Event

        /// <summary>
        /// Raised by LoadData with the view's row count once the table is bound.
        /// </summary>
        public delegate void NotifyFileLoadingFinished__delegate(int totalFiles);
        public event NotifyFileLoadingFinished__delegate eFileLoadingFinished;
        private void NotifyFileLoadingFinished(int totalFiles)
        {
            if (eFileLoadingFinished != null)
            {
                eFileLoadingFinished(totalFiles);
            }
        }

        /// <summary>
        /// Raised with true when at least one row is checked and false when none are, so the host
        /// can enable or disable its delete action.
        /// </summary>
        public delegate void NotifySelectionChanged__delegate(bool isAnySelected);
        public event NotifySelectionChanged__delegate eSelectionChanged;
        private void NotifySelectionChanged(bool isAnySelected)
        {
            if (eSelectionChanged != null)
            {
                eSelectionChanged(isAnySelected);
            }
        }
        #endregion

        public ucMultiProgressPQZIPFiles()
        {
            InitializeComponent();
            _IsAllSelected = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Besides the layout settings, this wires the handlers the rest of the class depends on:
        /// right mouse release rebuilds the context menu, RowCellStyle greys finished rows,
        /// ShowingEditor locks them, and the tooltip shows a file's directory.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            RepositoryItemCheckEdit selectionCheckEdit = new RepositoryItemCheckEdit();
            this.repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            this.repositoryItemCheckEdit2 = new RepositoryItemCheckEdit();
            this.contextMenuGrid = new ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.grdProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(selectionCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).BeginInit();
            this.SuspendLayout();
            //
            // grdProgress
            //
            this.grdProgress.ContextMenuStrip = this.contextMenuGrid;
            this.grdProgress.LookAndFeel.SkinName = "FENROBEXDefault";
            //
            // selectionCheckEdit
            //
            selectionCheckEdit.AutoHeight = false;
            selectionCheckEdit.Name = "repositoryItemCheckEdit1";
            this.grdProgress.RepositoryItems.AddRange(new RepositoryItem[] {
                selectionCheckEdit,
                this.repositoryItemCheckEdit1,
                this.repositoryItemCheckEdit2});
            this.grdProgress.MouseUp += new MouseEventHandler(this.grdProgress_MouseUp);
            //
            // gvProgress
            //
            this.gvProgress.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            this.gvProgress.OptionsView.ShowIndicator = false;
            this.gvProgress.RowCellStyle += new RowCellStyleEventHandler(this.gridView1_RowCellStyle);
            this.gvProgress.ShowingEditor += new CancelEventHandler(this.gvProgress_ShowingEditor);
            //
            // lblTitle
            //
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.Options.UseFont = true;
            //
            // toolTipController1
            //
            this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipGridController_GetActiveObjectInfo);
            //
            // repositoryItemCheckEdit1
            //
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            //
            // repositoryItemCheckEdit2
            //
            this.repositoryItemCheckEdit2.AutoHeight = false;
            this.repositoryItemCheckEdit2.Name = "repositoryItemCheckEdit2";
            //
            // contextMenuGrid
            //
            this.contextMenuGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.contextMenuGrid.Name = "contextMenuGrid";
            this.contextMenuGrid.Size = new System.Drawing.Size(61, 4);
            //
            // ucMultiProgressPQZIPFiles
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.HideTitle = true;
            this.Name = "ucMultiProgressPQZIPFiles";
            this.Controls.SetChildIndex(this.grdProgress, 0);
            this.Controls.SetChildIndex(this.lblTitle, 0);
            ((System.ComponentModel.ISupportInitialize)(selectionCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Sets the group panel caption after the base has applied its own translations.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            gvProgress.GroupPanelText = LanguageManager.Translate("PQZIPViewer_GridView_Caption");
        }

        /// <summary>
        /// FilterView runs last because it looks up grid columns by name, so those columns must
        /// already exist in the view when it runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            MaximizeGrid();
            CreateGridColumns(Operation.DeletePQZIPFiles);

            FilterView();
        }

        /// <summary>
        /// Rebuilds the whole table on each call and rebinds it, so any earlier check marks and
        /// Success/Error states are lost.
        /// </summary>
        protected override void PopulateGridView()
        {
            DataTable dt = new DataTable();
            // The column order here must match the positional values passed to dt.Rows.Add below;
            // adding or moving a column means changing both places.
            DataColumn column = new DataColumn(ColumnHeaders.Selection.ToString(), typeof(bool));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.ID.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.Filename.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.FilePath.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.FileStatus.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.FileDirectory.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.Message.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.FileSequence.ToString(), typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.SessionSequence.ToString(), typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.CreationDate.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.CloseReason.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.StartBinaryTime.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.EndBinaryTime.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.LastModifyDate.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.InsertDate.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.DownloadDate.ToString(), typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn(ColumnHeaders.Status.ToString(), typeof(Image));
            dt.Columns.Add(column);

            List<PQZIPFileInfo> liPqzipFiles = LoadPQZIPFiles();
            foreach (PQZIPFileInfo qzf in liPqzipFiles)
            {
                // FileInfo splits the stored path into its parts: "D:\cache\f1.pqzip" gives
                // Filename "f1.pqzip" and FilePath "D:\cache".
                FileInfo fi = new FileInfo(qzf.FileName);
                string filename = fi.Name;
                string directory = fi.DirectoryName;
                PQZIPFileStatus? fileStatus = qzf.Status;
                string fileDir = qzf.FileDirectory;
                string message = qzf.Message;
                int? fileSeq = qzf.FileSequence;
                int? sessionSeq = qzf.SessionSequence;
                DateTime? creationDate = null;
                if (qzf.CreationDate != null) creationDate = Globals.FromUTCToLocalTime(qzf.CreationDate.Value);
                // Creation, insert and download dates are also left empty when they equal
                // DateTime.MinValue. All dates are converted to local time and written day-first
                // with the invariant culture, so the output does not depend on the user's culture;
                // because they are stored as strings, the grid sorts these columns as text.
                string creationDateStr = (creationDate == null || creationDate == DateTime.MinValue) ? null : creationDate.Value.ToString("dd/MM/yyyy HH:mm:ss",
                                System.Globalization.CultureInfo.InvariantCulture);
                PQZIPFileCloseReason? closeReason = qzf.CloseReason;
                DateTime? startTime = null;
                if (qzf.StartBinaryTime != null) startTime = Globals.FromUTCToLocalTime(qzf.StartBinaryTime.Value);
                // A missing start, end or last-modify time is shown as an empty cell.
                string startTimeStr = (startTime == null) ? null : startTime.Value.ToString("dd/MM/yyyy HH:mm:ss",
                                System.Globalization.CultureInfo.InvariantCulture);
                DateTime? endTime = null;
                if (qzf.EndBinaryTime != null) endTime = Globals.FromUTCToLocalTime(qzf.EndBinaryTime.Value);
                string endTimeStr = (endTime == null) ? null : endTime.Value.ToString("dd/MM/yyyy HH:mm:ss",
                                System.Globalization.CultureInfo.InvariantCulture);
                DateTime? lastModifyDate = null;
                if (qzf.LastModifyDate != null) lastModifyDate = Globals.FromUTCToLocalTime(qzf.LastModifyDate.Value);
                string lastModifyDateStr = (lastModifyDate == null) ? null : lastModifyDate.Value.ToString("dd/MM/yyyy HH:mm:ss",
                                System.Globalization.CultureInfo.InvariantCulture);
                DateTime? insertDate = null;
                if (qzf.InsertDate != null) insertDate = Globals.FromUTCToLocalTime(qzf.InsertDate.Value);
                string insertDateTimeStr = (insertDate == null || insertDate == DateTime.MinValue) ? null : insertDate.Value.ToString("dd/MM/yyyy HH:mm:ss",
                                System.Globalization.CultureInfo.InvariantCulture);
                DateTime? downloadDate = null;
                if (qzf.DownloadDate != null) downloadDate = Globals.FromUTCToLocalTime(qzf.DownloadDate.Value);
                string downloadDateStr = (downloadDate == null || downloadDate == DateTime.MinValue) ? null : downloadDate.Value.ToString("dd/MM/yyyy HH:mm:ss",
                                System.Globalization.CultureInfo.InvariantCulture);

                // Values are positional and follow the column order above. Selection starts
                // unchecked, ID is filled with the file name, and Status starts with the empty
                // icon. Each record must carry a Status and a CloseReason, because .Value throws
                // on a null nullable.
                dt.Rows.Add(false, filename, filename, directory, fileStatus.Value.ToString(), fileDir, message, fileSeq, sessionSeq,
                    creationDateStr, closeReason.Value.ToString(), startTimeStr, endTimeStr, lastModifyDateStr, insertDateTimeStr, downloadDateStr,
                    Resources.EmptyIcon);
            }

            grdProgress.DataSource = dt;
            // Sizes the columns to the newly bound content.
            gvProgress.BestFitColumns();
        }

        /// <summary>
        /// Walks the view row by row and sends one delete request per checked row that has not
        /// already succeeded. The result is written back into the row: the Status icon, the check
        /// mark and RowError. Those marks are what make a second run skip rows that were already
        /// deleted.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            try
            {
                UpdateMouseIcon(Cursors.WaitCursor);
                GridView gridView = ((BackgroundArgs)e.Argument).GridView;

                //
                // Delete files on server
                //
                int step = 0;
                double progress = 0;

                for (int j = 0; j < gvProgress.RowCount; j++)
                {
                    // step counts every row, skipped ones included, so progress follows the row
                    // position. With 4 rows and only the third checked, step is 3 when the request
                    // is sent and the report is 3/4*100 = 75.
                    step++;

                    DataRow row = gvProgress.GetDataRow(j);
                    // Unchecked rows are skipped; the row must hold a bool here, which
                    // PopulateGridView always writes.
                    if ((bool)row["Selection"] == false) continue;
                    if (row.RowError == "Success")
                        continue; //If success in dataset it will not process row.

                    // The combined path is used only in the log message; the server request sends
                    // the bare file name.
                    string dir = (string)row[ColumnHeaders.FilePath.ToString()];
                    string filename = (string)row[ColumnHeaders.Filename.ToString()];
                    string file = Path.Combine(dir, filename);

                    try
                    {
                        Dictionary<string, object> cmdParam = new Dictionary<string, object>();
                        cmdParam.Add("Filename", filename);

                        // The result is cast to bool; a null or non-bool reply throws and is
                        // handled by the catch below like any other failure.
                        object resultObject = _FENROBEXNodeComponent.RequestOperation(
                            OperationRequestType.DeleteCachedPqzipfile, cmdParam, 120);
                        progress = (step / (double)gridView.RowCount) * 100.0d;
                        bgWorker.ReportProgress((Int32)progress);

                        if ((bool)resultObject)
                        {
                            // On success the row is marked Success and unchecked. RowCellStyle
                            // then greys it, ShowingEditor stops it from being checked again, and
                            // later runs skip it.
                            UpdateGridView((DataView)gridView.DataSource, "Status", j, Resources.check);
                            UpdateGridView((DataView)gridView.DataSource, "Selection", j, false);
                            UpdateDataRowErrorText(row, "Success");
                        }
                        else
                        {
                            UpdateGridView((DataView)gridView.DataSource, "Status", j, Resources.error1);
                            UpdateDataRowErrorText(row, "Error");
                        }
                        // Called from the worker, so SetFocusedRow marshals the focus change onto
                        // the UI thread.
                        SetFocusedRow(j);
                    }
                    catch (Exception ex)
                    {
                        // The exception message becomes the row's RowError. Because it is not
                        // "Success", the row stays eligible, and a later run will try it again if
                        // it is still checked.
                        DataRow eventRow = gridView.GetDataRow(j);
                        UpdateDataRowErrorText(eventRow, ex.Message);
                        e.Result = false;
                        UpdateGridView((DataView)gridView.DataSource, "Status", j, Resources.error1);
                        Globals.Log.Report(Logger.LogType.Error, "Error while trying to delete file " + file, "system");
                    }
                    e.Result = true;
                }
                // After a Select All, hosts are told nothing is selected, and the flag is reset so
                // the next right-click offers Select All again.
                if (_IsAllSelected == true)
                {
                    NotifySelectionChanged(false);
                }
                _IsAllSelected = false;
            }
            finally
            {
                // Runs even when the loop throws, so the wait cursor never stays on screen.
                UpdateMouseIcon(Cursors.Default);
            }
        }

        /// <summary>
        /// Checking a box proves that something is selected, so the event fires at once. Unchecking
        /// one needs a scan, because other rows may still be checked.
        /// </summary>
        protected override void OnRepositoryItemCheckedChanged(bool isChecked)
        {
            if (isChecked == true)
            {
                NotifySelectionChanged(true);
                return;
            }
            //Maybe another record is already checked. Check if any else is checked
            for (int i = 0; i < gvProgress.RowCount; i++)
            {
                DataRow row = gvProgress.GetDataRow(i);
                if ((bool)row["Selection"] == true)
                {
                    NotifySelectionChanged(true);
                    return;
                }
            }
            NotifySelectionChanged(false);
        }

        /// <summary>
        /// Only captioned data columns are created here; Selection, ID and Status get no caption in
        /// this method.
        /// </summary>
        protected override void OnCreateGridColumns(Operation operation)
        {
            //
            // Filename
            //
            CreateColumn(ColumnHeaders.Filename.ToString(), LanguageManager.Translate("PQZIPViewer_Column_Filename"));

            //
            // Directory
            //
            CreateColumn(ColumnHeaders.FilePath.ToString(), LanguageManager.Translate("PQZIPViewer_Column_FilePath"));

            CreateColumn(ColumnHeaders.FileStatus.ToString(), LanguageManager.Translate("PQZIPViewer_Column_Status"));

            CreateColumn(ColumnHeaders.FileDirectory.ToString(), LanguageManager.Translate("PQZIPViewer_Column_FileDirectory"));

            CreateColumn(ColumnHeaders.Message.ToString(), LanguageManager.Translate("PQZIPViewer_Column_Message"));

            CreateColumn(ColumnHeaders.FileSequence.ToString(), LanguageManager.Translate("PQZIPViewer_Column_FileSequence"));

            CreateColumn(ColumnHeaders.SessionSequence.ToString(), LanguageManager.Translate("PQZIPViewer_Column_SessionSequence"));

            CreateColumn(ColumnHeaders.CreationDate.ToString(), LanguageManager.Translate("PQZIPViewer_Column_CreationDate"));

            CreateColumn(ColumnHeaders.CloseReason.ToString(), LanguageManager.Translate("PQZIPViewer_Column_CloseReason"));

            CreateColumn(ColumnHeaders.StartBinaryTime.ToString(), LanguageManager.Translate("PQZIPViewer_Column_StartBinaryTime"));

            CreateColumn(ColumnHeaders.EndBinaryTime.ToString(), LanguageManager.Translate("PQZIPViewer_Column_EndBinaryTime"));

            CreateColumn(ColumnHeaders.LastModifyDate.ToString(), LanguageManager.Translate("PQZIPViewer_Column_LastModifyDate"));

            CreateColumn(ColumnHeaders.InsertDate.ToString(), LanguageManager.Translate("PQZIPViewer_Column_InsertDate"));

            CreateColumn(ColumnHeaders.DownloadDate.ToString(), LanguageManager.Translate("PQZIPViewer_Column_DownloadDate"));
        }

        /// <summary>
        /// Adds a column edited through a single red Reset glyph button. The width is derived from
        /// the enum name: "Reset".Length * 10 = 50 pixels, and it is not fixed.
        /// </summary>
        private void CreateColumnWithRepositoryItem(ColumnHeaders name, string translation, RepositoryItemType type)
        {
            GridColumn column = CreateColumn(name.ToString(), translation);
            switch (type)
            {
                case RepositoryItemType.Button:
                    RepositoryItemButtonEdit button = new RepositoryItemButtonEdit();
                    button.Name = "cmdReset";
                    button.TextEditStyle = TextEditStyles.DisableTextEditor;
                    EditorButton resetButton = new EditorButton();
                    resetButton.Caption = LanguageManager.Translate("PQZIPViewer_Button_Reset");
                    resetButton.Appearance.ForeColor = System.Drawing.Color.Red;
                    resetButton.Kind = ButtonPredefines.Glyph;
                    //Only one item allowed
                    button.Buttons.Clear();
                    button.Buttons.Add(resetButton);
                    grdProgress.RepositoryItems.Add(button);
                    column.ColumnEdit = button;
                    column.OptionsColumn.AllowEdit = true;
                    column.Width = ColumnHeaders.Reset.ToString().Length * 10;
                    column.OptionsColumn.FixedWidth = false;
                    break;
            }
        }

        /// <summary>
        /// The No button is the default, so pressing Enter cancels the deletion. The view travels
        /// to the worker inside BackgroundArgs, where OnDoBackgroundWork reads it back from
        /// e.Argument.
        /// </summary>
        public void DeletePQZIPFiles()
        {
            DialogResult dialogResult = MessageBox.Show(this, LanguageManager.Translate("PQZIPViewer_Msg_Delete"),
                string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (dialogResult == DialogResult.No) return;

            BackgroundArgs args = new BackgroundArgs();
            args.ThreadName = "DeletePQZIPFiles";
            args.GridView = gvProgress;

            DoBackgroundWork(args, false);
        }

        #region Methods

        /// <summary>
        /// Callers must set the node, filter and TotalResults before this call; otherwise
        /// LoadPQZIPFiles yields an empty grid and the event reports 0.
        /// </summary>
        public void LoadData()
        {
            PopulateGridView();
            gvProgress.OptionsView.ColumnAutoWidth = true;
            gvProgress.OptionsCustomization.AllowFilter = true;
            gvProgress.OptionsCustomization.AllowColumnMoving = true;
            gvProgress.OptionsCustomization.AllowSort = true;
            NotifyFileLoadingFinished(gvProgress.RowCount);
        }

        /// <summary>
        /// Hides the technical columns. ID, Selection and FilePath are also kept out of the
        /// customization form, so users cannot bring them back. FilePath is shown instead through
        /// the Filename tooltip. The other hidden columns stay in the form and can be re-shown by
        /// the user.
        /// </summary>
        private void FilterView()
        {

            gvProgress.Columns[ColumnHeaders.ID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvProgress.Columns[ColumnHeaders.ID.ToString()].Visible = false;
            gvProgress.Columns[ColumnHeaders.Selection.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvProgress.Columns[ColumnHeaders.FilePath.ToString()].Visible = false;
            gvProgress.Columns[ColumnHeaders.FilePath.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvProgress.Columns[ColumnHeaders.FileSequence.ToString()].Visible = false;
            gvProgress.Columns[ColumnHeaders.FileSequence.ToString()].OptionsColumn.ShowInCustomizationForm = true;
            gvProgress.Columns[ColumnHeaders.EndBinaryTime.ToString()].Visible = false;
            gvProgress.Columns[ColumnHeaders.EndBinaryTime.ToString()].OptionsColumn.ShowInCustomizationForm = true;
            gvProgress.Columns[ColumnHeaders.Message.ToString()].Visible = false;
            gvProgress.Columns[ColumnHeaders.Message.ToString()].OptionsColumn.ShowInCustomizationForm = true;
            gvProgress.Columns[ColumnHeaders.SessionSequence.ToString()].Visible = false;
            gvProgress.Columns[ColumnHeaders.SessionSequence.ToString()].OptionsColumn.ShowInCustomizationForm = true;
            gvProgress.Columns[ColumnHeaders.StartBinaryTime.ToString()].Visible = false;
            gvProgress.Columns[ColumnHeaders.StartBinaryTime.ToString()].OptionsColumn.ShowInCustomizationForm = true;
            gvProgress.Columns[ColumnHeaders.Status.ToString()].OptionsColumn.ShowInCustomizationForm = true;
        }

        /// <summary>
        /// Maps the filter to the two flags of GetPQZIPFilesInfo: All sends (true, true), Processed
        /// sends (true, false) and Unprocessed sends (false, true). Any other filter value leaves
        /// the result null.
        /// </summary>
        private List<PQZIPFileInfo> LoadPQZIPFiles()
        {
            if (_FENROBEXNodeComponent == null) return new List<PQZIPFileInfo>();
            if (_TotalResults == 0) return new List<PQZIPFileInfo>();

            List<PQZIPFileInfo> liPqzip = null;

            switch (_PQZIPFilter)
            {
                case ucPQZIPViewer.Filter.All:
                    liPqzip = _FENROBEXNodeComponent.GetPQZIPFilesInfo(true, true, _TotalResults);
                    break;
                case ucPQZIPViewer.Filter.Processed:
                    liPqzip = _FENROBEXNodeComponent.GetPQZIPFilesInfo(true, false, _TotalResults);
                    break;
                case ucPQZIPViewer.Filter.Unprocessed:
                    liPqzip = _FENROBEXNodeComponent.GetPQZIPFilesInfo(false, true, _TotalResults);
                    break;
            }
            return liPqzip;
        }

        /// <summary>
        /// Clears and rebuilds the menu on each right-click, so it holds exactly one item that
        /// matches _IsAllSelected.
        /// </summary>
        private void CreateContextMenu()
        {
            contextMenuGrid.Items.Clear();
            ToolStripMenuItem menuLoadPQZIP = null;

            if (!_IsAllSelected)
            {
                menuLoadPQZIP = new ToolStripMenuItem(LanguagePack.Instance.Translate("PQZIPViewer_GridContextMenu_SelectAll"), null, new EventHandler(SelectAll_Click));
                if (!contextMenuGrid.Items.Contains(menuLoadPQZIP))
                {
                    contextMenuGrid.Items.Add(menuLoadPQZIP);
                }
            }
            else
            {
                menuLoadPQZIP = new ToolStripMenuItem(LanguagePack.Instance.Translate("PQZIPViewer_GridContextMenu_UnselectAll"), null, new EventHandler(UnselectAll_Click));
                if (!contextMenuGrid.Items.Contains(menuLoadPQZIP))
                {
                    contextMenuGrid.Items.Add(menuLoadPQZIP);
                }
            }

        }

        /// <summary>
        /// Checks every row of the view, including rows already marked Success; the delete loop
        /// skips those anyway because it tests RowError first.
        /// </summary>
        private void SelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gvProgress.RowCount; i++)
            {
                DataRow row = gvProgress.GetDataRow(i);
                if ((bool) row["Selection"] == false)
                {
                    row["Selection"] = true;
                }
            }
            _IsAllSelected = true;
            NotifySelectionChanged(true);
        }
        /// <summary>
        /// Unchecks every row and tells hosts that nothing is selected.
        /// </summary>
        private void UnselectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gvProgress.RowCount; i++)
            {
                DataRow row = gvProgress.GetDataRow(i);
                if ((bool)row["Selection"] == true)
                {
                    row["Selection"] = false;
                }
            }
            _IsAllSelected = false;
            NotifySelectionChanged(false);
        }

        /// <summary>
        /// Members are used through ToString() as DataTable column names and grid field names, so
        /// renaming a member renames the column it refers to. Reset is used only to work out the
        /// width of the button column.
        /// </summary>
        public enum ColumnHeaders
        {
            Selection = 0,
            Filename = 1,
            FilePath = 2,
            FileStatus = 3,
            FileDirectory = 4,
            Message = 5,
            FileSequence = 6,
            SessionSequence = 7,
            CreationDate = 8,
            CloseReason = 9,
            StartBinaryTime = 10,
            EndBinaryTime = 11,
            LastModifyDate = 12,
            InsertDate = 13,
            DownloadDate = 14,
            Reset = 15,
            Status = 16,
            ID = 17
        }

        private enum RepositoryItemType
        {
            Button = 0
        }

        /// <summary>
        /// Carries the grid view from DeletePQZIPFiles to OnDoBackgroundWork through
        /// DoWorkEventArgs.Argument.
        /// </summary>
        private class BackgroundArgs : ucBase.BackgroundArgsBase
        {
            public GridView GridView;
        }

        #endregion

        #region Delegates

        private delegate void SetFocusedRow__delegate(int rowHandle);

        private delegate void UpdateGrid__delegate(bool begin);

        #endregion

        /// <summary>
        /// Marshals BeginDataUpdate and EndDataUpdate onto the UI thread with a blocking Invoke
        /// when it is called from another thread.
        /// </summary>
        private void UpdateGrid(bool begin)
        {
            if (InvokeRequired)
            {
                Invoke(new UpdateGrid__delegate(UpdateGrid__thread), new object[] { begin });
            }
            else
            {
                UpdateGrid__thread(begin);
            }
        }

        private void UpdateGrid__thread(bool begin)
        {
            if (begin)
            {
                gvProgress.BeginDataUpdate();
            }
            else
            {
                gvProgress.EndDataUpdate();
            }
        }

        /// <summary>
        /// Invoke blocks the worker until the UI thread has moved the focus, so the focused row
        /// stays in step with the row just processed.
        /// </summary>
        private void SetFocusedRow(int rowHandle)
        {
            if (InvokeRequired)
            {
                Invoke(new SetFocusedRow__delegate(SetFocusedRow__thread), new object[] { rowHandle });
            }
            else
            {
                SetFocusedRow__thread(rowHandle);
            }
        }

        private void SetFocusedRow__thread(int rowHandle)
        {
            gvProgress.FocusedRowHandle = rowHandle;
        }

        /// <summary>
        /// Greys only rows whose RowError is exactly "Success"; rows marked Error or holding an
        /// exception message keep their normal color.
        /// </summary>
        private void gridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null) return;
            DataRow row = view.GetDataRow(e.RowHandle);
            // Handles with no underlying DataRow return null here and are left unstyled.
            if (row == null) return;

            if (row.RowError == "Success")
            {
                e.Appearance.ForeColor = System.Drawing.Color.LightGray;
            }
        }

        /// <summary>
        /// Cancels the editor only for the Selection cell of a Success row, so a file already
        /// deleted cannot be checked again; every other cell can still be edited.
        /// </summary>
        private void gvProgress_ShowingEditor(object sender, CancelEventArgs e)
        {
            GridView view = sender as GridView;
            DataRow focusedRow = view.GetDataRow(view.FocusedRowHandle);
            string errorText = focusedRow.RowError;
            if (view.FocusedColumn.FieldName == ColumnHeaders.Selection.ToString() && errorText == "Success")
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Shows the row's FilePath as the tooltip text when the pointer is over a data row in the
        /// column whose Name equals the Filename header; for every other position no tooltip
        /// information is set.
        /// </summary>
        private void toolTipGridController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo;

            hitInfo = gvProgress.CalcHitInfo(e.ControlMousePosition);
            int rowHandle = hitInfo.RowHandle;

            // Negative handles, such as headers and empty space, get no tooltip.
            if (rowHandle < 0)
                return;

            if (hitInfo.Column == null)
                return;

            if (hitInfo.Column.Name != ColumnHeaders.Filename.ToString())
                return;

            // The directory string is used both as the tooltip's identifying object and as its
            // text.
            var _ControlContainer = (string)gvProgress.GetRowCellValue(rowHandle, ColumnHeaders.FilePath.ToString());

            DevExpress.Utils.ToolTipControlInfo infos = new DevExpress.Utils.ToolTipControlInfo(_ControlContainer, null);
            infos.Text = _ControlContainer;
            e.Info = infos;
        }

        /// <summary>
        /// Rebuilds the menu on right mouse release so its single item matches the current
        /// _IsAllSelected state.
        /// </summary>
        private void grdProgress_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {

                CreateContextMenu();

            }
        }
    }
}
