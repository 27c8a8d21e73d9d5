/*
 * Lists the job records held in the shared `_Components` collection in a grid, then deletes the
 * checked ones on a background worker. On load, `PopulateGridView` builds a DataTable with
 * Selection, ID, Name and Status columns and binds it. `OnUILoadLanguage` sets the title and adds
 * the translated Name column. `DeleteJobs` passes the grid view to the worker in `BackgroundArgs`,
 * and `OnDoBackgroundWork` deletes each checked job through its parent site, reports progress, and
 * stamps the row with a status image and error text. The row style handler greys out rows whose
 * error text is "Success".
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.Properties;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using System.ComponentModel;
using System.Drawing;
using FENROBEX.Server.Common.Network.SolsaVel;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucMultiProgressJobs : ucMutliProgressBase
    {
        #region Background Worker Args

        /// <summary>
        /// Carries the grid view to the worker, which reads the bound DataView and row count from
        /// it.
        /// </summary>
        public class BackgroundArgs : ucBase.BackgroundArgsBase
        {
            public GridView GridView;
        }
        #endregion

        #region Constructor

        public ucMultiProgressJobs()
        {
            InitializeComponent();

            this.HideTitle = true;

        }
        #endregion

        #region Event Overrides

        protected override void OnLoad(EventArgs e)
        {

            // The grid is filled when the control loads, so `_Components` must be set before then
            // or the table stays empty.
            PopulateGridView();
            MaximizeGrid();
        }

        #endregion
        #region Public Methods


        protected override void OnUILoadLanguage()
        {
            this.lblTitle.Text = LanguagePack.Instance.Translate("Server_RemoveMultipleJobs_Title");
            CreateGridColumns(_Operation);
        }

        protected override void OnCreateGridColumns(ucMutliProgressBase.Operation operation)
        {


            GridColumn gridColumn1 = this.gvProgress.Columns.Add();

            gridColumn1.Name = "Name";
            gridColumn1.Caption = LanguagePack.Instance.Translate("Server_RemoveMultipleJobs_GridColumn_JobName");
            gridColumn1.FieldName = "Name";
            // The column count already includes this new column, so this places it after every
            // existing column.
            gridColumn1.VisibleIndex = this.gvProgress.Columns.Count;

            gridColumn1.OptionsColumn.AllowMove = false;
            gridColumn1.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            gridColumn1.OptionsColumn.ReadOnly = true;
            gridColumn1.OptionsColumn.AllowEdit = false;
            gridColumn1.OptionsFilter.AllowFilter = false;
        }


        protected override void PopulateGridView()
        {
            DataTable dataTable = new DataTable();

            // These column names are read back by name in `OnDoBackgroundWork` and
            // `gridView1_RowStyle`, so renaming one here breaks those lookups.
            DataColumn column = new DataColumn("Selection", typeof(Boolean));
            dataTable.Columns.Add(column);

            DataColumn columnId = new DataColumn("ID", typeof(String));
            dataTable.Columns.Add(columnId);

            DataColumn column1 = new DataColumn("Name", typeof(String));
            dataTable.Columns.Add(column1);

            DataColumn column2 = new DataColumn("Status", typeof(Image));
            dataTable.Columns.Add(column2);


            if (_Components != null)
            {
                // Only `JobRecord` values are listed, and only event-triggered or scheduled jobs;
                // any other trigger type gets no row. Every row starts checked.
                foreach (JobRecord JobRecord in _Components.Values.OfType<JobRecord>())
                {
                    if (JobRecord.Job.TrigType == JobBase.TriggerType.EventTriggered)
                    {
                        dataTable.Rows.Add(new object[]  { true
                                                              ,JobRecord.Job.JobID 
                                                              , JobRecord.Job.JobName
                                                              ,Resources.Event});
                    }
                    else if (JobRecord.Job.TrigType == JobBase.TriggerType.Scheduled)
                    {
                        dataTable.Rows.Add(new object[]  { true
                                                              ,JobRecord.Job.JobID 
                                                              , JobRecord.Job.JobName
                                                              ,Resources.job_16x16});                        
                    }
                }
            }
            this.grdProgress.DataSource = dataTable;

            gvProgress.BestFitColumns();

        }

        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            try
            {
                UpdateMouseIcon(Cursors.WaitCursor);

                BackgroundArgs BackgroundArgs = (BackgroundArgs)e.Argument;
                GridView gridView = BackgroundArgs.GridView;

                int taskNumber = 0;
                Double percentComplete = 0;
                // `taskNumber` counts every row, checked or not, so progress tracks position in
                // the grid. For example, reaching the 3rd of 4 rows reports 75 percent.
                for (int i = 0; i < gvProgress.RowCount; i++)
                {
                    taskNumber++;

                    DataRow row = gvProgress.GetDataRow(i);
                    // Unchecked rows are skipped but still counted toward progress.
                    if (((bool)row["Selection"]) == true)
                    {
                        string id = (string)row["ID"];
                        try
                        {

                            // IDs missing from `_Components`, or entries whose parent is not a
                            // `SolsaVelSiteRecord`, are passed over silently with no status image.
                            if (this._Components.ContainsKey(id))
                            {
                                JobRecord csr = this._Components[id] as JobRecord;
                                if (csr != null)
                                {
                                    SolsaVelSiteRecord ps = csr.ParentComponent as SolsaVelSiteRecord;
                                    if (ps != null)
                                    {
                                        ps.DeleteJob(csr, 30);
                                        percentComplete = ((double)taskNumber / (double)gridView.RowCount) * 100;
                                        bgWorker.ReportProgress((int)percentComplete);

                                        // `e.Result` holds the outcome of the last processed row,
                                        // so a later success overwrites an earlier failure.
                                        e.Result = true;
                                        UpdateGridView((DataView)gridView.DataSource,
                                                "Status", i, Resources.check);
                                        // `gridView1_RowStyle` looks for exactly this text to grey
                                        // the row and lock the Selection column.
                                        UpdateDataRowErrorText(row, "Success");
                                        // Queues the parent site's jobs on its server for a
                                        // repository refresh, so other views pick up the deletion.
                                        FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ps.RelatedServer.PhysicalName, ps.PhysicalName, FENROBEX.Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Job);
                                    }
                                }
                            }

                        }
                        catch (Exception ex2)
                        {
                            // A failed row gets the exception message as its error text and the
                            // error image, and the job ID is logged.
                            DataRow row2 = gridView.GetDataRow(i);
                            UpdateDataRowErrorText(row2, ex2.Message);
                            e.Result = false;
                            UpdateGridView((DataView)gridView.DataSource,
                                "Status", i, Resources.error1);
                            Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error while trying to delete job ID " + id, "system");
                        }
                    }
                }
            }
            finally
            {
                // Restores the cursor even when an exception escapes the loop.
                UpdateMouseIcon(Cursors.Default);
            }

        }

        #endregion

        public void DeleteJobs()
        {
            BackgroundArgs backgroundArgs = new BackgroundArgs();
            backgroundArgs.ThreadName = "RemoveJobs";
            // The worker reads this view back from `e.Argument` in `OnDoBackgroundWork`.
            backgroundArgs.GridView = this.gvProgress;

            DoBackgroundWork(backgroundArgs, false);

        }

        protected void gridView1_RowStyle(object sender, RowStyleEventArgs e)
        {
            GridView View = sender as GridView;
            if (View == null) return;

            // Rows with no backing DataRow keep their default style.
            DataRow row = View.GetDataRow(e.RowHandle);
            if (row == null) return;
            if (row.RowError == "Success")
            {
                e.Appearance.ForeColor = Color.LightGray;
                // This sets ReadOnly on the whole Selection column, not just this row, once any
                // row shows success.
                View.Columns["Selection"].OptionsColumn.ReadOnly = true;
            }
        }
    }
}
