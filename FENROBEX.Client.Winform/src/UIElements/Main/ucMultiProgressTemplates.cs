/*
 * Shows a grid of template records taken from _Components and deletes the checked ones as
 * background work, reporting progress row by row. PopulateGridView builds a DataTable in which
 * every template starts checked, and OnCreateGridColumns adds the Name column to gvProgress.
 * DeleteTemplates packs gvProgress into BackgroundArgs and starts the work, which
 * OnDoBackgroundWork carries out. Each processed row gets a status icon, plus either "Success" or
 * an error message as its row error text. gridView1_RowStyle reads that text to grey out rows that
 * have finished.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using System.Data;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Controls;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Network;
using System.Linq;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public class ucMultiProgressTemplates : ucMutliProgressBase
    {
        public ucMultiProgressTemplates()
        {
            InitializeComponent();

            HideTitle = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            PopulateGridView();
            MaximizeGrid();
        }

        protected override void OnUILoadLanguage()
        {
            lblTitle.Text = LanguagePack.Instance.Translate("Server_RemoveMultipleTemplates_Title");
            gvProgress.GroupPanelText = LanguagePack.Instance.Translate("Server_RemoveMultipleTemplates_GridCaption");
            // Runs after the title and group caption are translated; the Name column caption below
            // is also taken from the language pack.
            CreateGridColumns(_Operation);
        }

        protected override void OnCreateGridColumns(Operation operation)
        {
            //Add Name column
            GridColumn name = gvProgress.Columns.Add();
            name.Name = "Name";
            name.Caption = LanguagePack.Instance.Translate("Server_RemoveMultipleTemplates_GridColumn_TemplatesName");
            name.FieldName = "Name";
            // Columns.Add has already counted the new column, so this index places it after every
            // existing column.
            name.VisibleIndex = gvProgress.Columns.Count;
            name.OptionsColumn.AllowMove = false;
            // The column is display only: it cannot be moved, sorted, filtered or edited, matching
            // the grid-wide options set in InitializeComponent.
            name.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            name.OptionsColumn.ReadOnly = true;
            name.OptionsColumn.AllowEdit = false;
            name.OptionsFilter.AllowFilter = false;
        }

        protected override void PopulateGridView()
        {
            // Other code depends on these column names: OnDoBackgroundWork reads Selection and ID,
            // the Name grid column binds to Name, and Status receives the result icon.
            DataTable dt = new DataTable();

            // Declare DataColumn variable.
            DataColumn column;

            // Create new DataColumn, set DataType, ColumnName and add to DataTable.
            column = new DataColumn("Selection", typeof(System.Boolean));
            dt.Columns.Add(column);

            // Create second column.
            column = new DataColumn("ID", typeof(System.String));
            dt.Columns.Add(column);

            // Create third column.
            column = new DataColumn("Name", typeof(System.String));
            dt.Columns.Add(column);

            // Create fourth column.
            column = new DataColumn("Status", typeof(System.Drawing.Image));
            dt.Columns.Add(column);

            // With no components, the grid is bound to an empty table.
            if (_Components != null)
            {
                //For each template
                foreach (TemplateRecord template in _Components.Values.OfType<TemplateRecord>())
                {
                    // Every row starts checked, so by default all listed templates are deleted;
                    // the ID is stored as a string and parsed back to int before lookup.
                    dt.Rows.Add(new object[] { true, template.TemplateId, template.TemplateName, Resources.template });
                }
            }

            grdProgress.DataSource = dt;

            // A value of -1 makes best fit measure every row rather than a limited sample.
            gvProgress.BestFitMaxRowCount = -1;
            gvProgress.BestFitColumns();
        }

        protected override void OnDoBackgroundWork(System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Set the cursor
                UpdateMouseIcon(Cursors.WaitCursor);

                // Cast the background argument
                GridView myGrid = ((BackgroundArgs)e.Argument).GridView;

                // rowCount counts every row visited, checked or not, so progress reflects the
                // row's position in the grid.
                int rowCount = 0;
                double percentage = 0;
                for (int rowHandle = 0; rowHandle < gvProgress.RowCount; rowHandle++)
                {
                    rowCount++;

                    //Get the row
                    DataRow row = gvProgress.GetDataRow(rowHandle);

                    //Is this row selected?
                    if ((bool)row["Selection"])
                    {
                        // The parse sits outside the inner try, so a non-numeric ID ends the whole
                        // loop; the finally block still restores the cursor.
                        int jobID = int.Parse((string)row["ID"]);
                        try
                        {
                            //Do we have that job
                            if (_Components.ContainsKey(jobID))
                            {
                                TemplateRecord template = _Components[jobID] as TemplateRecord;
                                if (template != null)
                                {
                                    SolsaVelSiteRecord solsaVelSiteRecord = template.Component as SolsaVelSiteRecord;
                                    if (solsaVelSiteRecord != null)
                                    {
                                        // Deletion goes through the site record that owns the
                                        // template; a template whose Component is not a
                                        // SolsaVelSiteRecord is skipped with no status change.
                                        solsaVelSiteRecord.DeleteTemplate(template.TemplateId, 30);

                                        // Example: with 4 rows, finishing the checked third row
                                        // reports 3 / 4 * 100 = 75; unchecked rows report nothing,
                                        // so progress jumps to the next checked row's position.
                                        percentage = ((double)rowCount / (double)myGrid.RowCount) * 100;
                                        bgWorker.ReportProgress(((int)percentage));

                                        // e.Result is overwritten for each row, so it ends up
                                        // holding the outcome of the last checked row that
                                        // succeeded or failed.
                                        e.Result = true;

                                        //Update status
                                        UpdateGridView((DataView)myGrid.DataSource, "Status", rowHandle, Resources.check);

                                        //Set the error field
                                        UpdateDataRowErrorText(row, "Success");

                                        // Queues the owning site, identified by its server and
                                        // site physical names, for a repository refresh.
                                        FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(solsaVelSiteRecord.RelatedServer.PhysicalName, solsaVelSiteRecord.PhysicalName, FENROBEX.Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Set the error field
                            DataRow f = myGrid.GetDataRow(rowHandle);
                            // The exception message becomes the row error; only "Success" greys a
                            // row, so failed rows keep their normal color.
                            UpdateDataRowErrorText(f, ex.Message);

                            e.Result = false;

                            //Update status
                            UpdateGridView((DataView)myGrid.DataSource, "Status", rowHandle, Resources.error1);
                            // The log records only the ID, while the exception message stays on
                            // the grid row.
                            Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error while trying to delete job ID " + jobID, "system");
                        }
                    }
                }
            }
            finally
            {
                // Set the cursor
                UpdateMouseIcon(Cursors.Default);

            }
        }

        /// <summary>
        /// The grid view travels in BackgroundArgs, so the worker reads the same view that
        /// PopulateGridView filled.
        /// </summary>
        public void DeleteTemplates()
        {
            BackgroundArgs bArgs = new BackgroundArgs();
            bArgs.ThreadName = "RemoveTemplates";
            bArgs.GridView = gvProgress;
            DoBackgroundWork(bArgs, false);
        }

        protected void gridView1_RowStyle(object sender, RowStyleEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null) 
                return;

            DataRow row = view.GetDataRow(e.RowHandle);
            if (row == null)
                return;

            // Rows that were deleted successfully are greyed out; setting ReadOnly on the
            // Selection column applies to that column for all rows, not just this one.
            if (row.RowError == "Success")
            {
                e.Appearance.ForeColor = Color.LightGray;
                view.Columns["Selection"].OptionsColumn.ReadOnly = true;
            }
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer-owned components before the base class cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.grdProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvProgress)).BeginInit();
            this.SuspendLayout();
            // 
            // grdProgress
            // 
            this.grdProgress.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grdProgress.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            repositoryItemCheckEdit1});
            this.grdProgress.Size = new System.Drawing.Size(542, 294);
            // 
            // gvProgress
            // 
            this.gvProgress.OptionsCustomization.AllowColumnMoving = false;
            this.gvProgress.OptionsCustomization.AllowFilter = false;
            this.gvProgress.OptionsCustomization.AllowSort = false;
            this.gvProgress.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gvProgress.OptionsView.ShowIndicator = false;
            // 
            // lblTitle
            // 
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.Options.UseFont = true;
            // 
            // repositoryItemCheckEdit1
            // 
            repositoryItemCheckEdit1.AutoHeight = false;
            repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // ucMultiProgressTemplates
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucMultiProgressTemplates";
            this.Size = new System.Drawing.Size(542, 321);
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvProgress)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Carries the grid view to OnDoBackgroundWork, which reads from it the rows, the data
        /// source and the row count used for progress.
        /// </summary>
        public class BackgroundArgs : ucBase.BackgroundArgsBase
        {
            public GridView GridView;

            public BackgroundArgs()
            {
            }
        }
    }
}
