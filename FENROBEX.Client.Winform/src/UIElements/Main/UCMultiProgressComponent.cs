/*
 * Lists a set of nodes and sites in a grid and removes the ticked ones on a background worker,
 * each one through the server that owns it. PopulateGridView turns the base class's _Components
 * into DataTable rows and records which server owns each component. DeleteNodes locks the option
 * columns and starts the worker, and OnDoBackgroundWork then walks the grid rows. For each row it
 * reports progress, sets a status icon and writes the row error text, which gridView1_RowStyle
 * reads to grey out rows that were removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Network;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Site;
namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucMultiProgressComponent : ucMutliProgressBase
    {
        #region Class members
        /// <summary>
        /// Carries the grid view into the background work, where OnDoBackgroundWork reads it back
        /// from DoWorkEventArgs.Argument.
        /// </summary>
        private class BackgroundArgs: BackgroundArgsBase
        {
            public GridView GridView;
        }
        /// <summary>
        /// Maps a component's physical name to the physical name of its server. PopulateGridView
        /// fills it and OnDoBackgroundWork reads it to find the server that removes the component.
        /// </summary>
        private Dictionary<string, string> _ComponentServers;

        #endregion
        #region Constructor

        public ucMultiProgressComponent()
        {
            InitializeComponent();
            // Only the grid is shown, because the title label is hidden.
            this.HideTitle = true;
           _ComponentServers = new Dictionary<string, string>();
        }

        #endregion

        #region Overridden methods
        protected override void OnLoad(EventArgs e)
        {
            PopulateGridView();
            // The grid is populated before it is maximized, so the rows are in place when the grid
            // is resized.
            MaximizeGrid();
        }

        protected override void OnUILoadLanguage()
        {
            //set titles
            this.lblTitle.Text = LanguagePack.Instance.Translate("Server_RemoveMultipleComponents_Title");

            // The grid columns are rebuilt here, so the translated captions follow the current
            // language.
            CreateGridColumns(_Operation);           
        }
        protected override void OnCreateGridColumns(Operation operation)
        {
            GridColumn colName = gvProgress.Columns.Add();
            colName.Name = "Name";
            colName.Caption = LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_VirtualName");
            colName.FieldName = "Name";
            // Add has already counted the new column, so this VisibleIndex places it after every
            // column added before it.
            colName.VisibleIndex = gvProgress.Columns.Count;
            colName.OptionsColumn.AllowMove = false;
            colName.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            colName.OptionsColumn.ReadOnly = true;
            colName.OptionsColumn.AllowEdit = false;
            colName.OptionsFilter.AllowFilter  = false;

            GridColumn colRemDb = gvProgress.Columns.Add();
            colRemDb.Name = "RemoveDatabase";
            colRemDb.Caption = LanguagePack.Instance.Translate("Server_RemoveMultipleComponents_GridColumn_RemoveDatabase");
            colRemDb.FieldName = "RemoveDatabase";
            colRemDb.VisibleIndex = gvProgress.Columns.Count;
            colRemDb.OptionsColumn.AllowMove = false;
            colRemDb.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            colRemDb.OptionsFilter.AllowFilter = false;
            // The column takes its values from the DataTable field named in FieldName, and the
            // check edit below draws them as check boxes.
            colRemDb.UnboundType = DevExpress.Data.UnboundColumnType.Bound;
            
            DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit textRemDb = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            textRemDb.Name = "richkRemoveDB";
            textRemDb.AutoHeight = false;
            colRemDb.ColumnEdit = textRemDb;

            GridColumn colDelDir = gvProgress.Columns.Add();
            colDelDir.Name = "DeleteDir";
            colDelDir.Caption = LanguagePack.Instance.Translate("Server_RemoveMultipleComponents_GridColumn_DeleteDirectory");
            colDelDir.FieldName = "DeleteDir";
            colDelDir.VisibleIndex = gvProgress.Columns.Count;
            colDelDir.OptionsColumn.AllowMove = false;
            colDelDir.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            colDelDir.OptionsFilter.AllowFilter = false;
            colDelDir.UnboundType = DevExpress.Data.UnboundColumnType.Bound;
            
            DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit textDelDir = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            textDelDir.Name = "richkDeleteDir";
            textDelDir.AutoHeight = false;
            colDelDir.ColumnEdit = textDelDir;
        }

        protected override void PopulateGridView()
        {
            //initialise a datatable
            System.Data.DataTable dTable = new System.Data.DataTable();
            System.Data.DataColumn dColumn;

            //add columns to the datatable
            dColumn = new System.Data.DataColumn("Selection", typeof(System.Boolean));
            // The column order must match the Rows.Add calls below: Selection, ID, Name,
            // RemoveDatabase, DeleteDir, Status.
            dTable.Columns.Add(dColumn);   
            
            //Column for the server ID
            dColumn = new System.Data.DataColumn("ID", typeof(System.String));
            dTable.Columns.Add(dColumn);
            //Column for the server virtualname
            dColumn = new System.Data.DataColumn("Name", typeof(System.String));
            dTable.Columns.Add(dColumn);

            dColumn = new System.Data.DataColumn("RemoveDatabase", typeof(bool));
            dTable.Columns.Add(dColumn);

            dColumn = new System.Data.DataColumn("DeleteDir", typeof(bool));
            dTable.Columns.Add(dColumn);

            dColumn = new System.Data.DataColumn("Status", typeof(Image));
            dTable.Columns.Add(dColumn);

            //add a row for every record
            if (_Components != null)
            {
                // Dictionary.Add throws on a physical name that is already a key, so a duplicate
                // component, or a second run of this method without clearing the map, fails here.
                foreach (var node in _Components.Values.OfType<SolsaVelRecord>())
                {
                    var serverId = node.RelatedServer.PhysicalName;
                    _ComponentServers.Add(node.PhysicalName, serverId);
                    // The record's type is inferred from its physical name. A record whose name
                    // has neither marker still gets a server entry but no grid row.
                    if (node.PhysicalName.Contains("ELSNODE"))
                    {
                        object nodeName;
                        ((SolsaVelNodeRecord)node).TryGetStatus(NodeParameter.Name, out nodeName);
                        // A new row starts ticked, with both database removal and directory
                        // deletion on, and shows the node icon in Status.
                        dTable.Rows.Add(true, node.PhysicalName, nodeName, true, true,Resources.G4k_16x16);
                    }
                    else if (node.PhysicalName.Contains("ELSSITE"))
                    {
                        object siteName;
                        ((SolsaVelSiteRecord)node).TryGetStatus(SiteParameter.Name, out siteName);
                        dTable.Rows.Add(true, node.PhysicalName, siteName, true, true,Resources.Site_16x16);
                    }
            }
            }
                // Binding the table lets the grid columns read the matching fields through their
                // FieldName.
                grdProgress.DataSource = dTable;
                gvProgress.BestFitColumns();
        }

        #endregion

        #region Event handlers
        protected override void OnDoBackgroundWork(System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Set Cursor wait..
                UpdateMouseIcon(Cursors.WaitCursor);

                GridView view = ((BackgroundArgs)e.Argument).GridView;

                // Counts every row, ticked or not, so progress grows evenly across the whole grid.
                // For example, with 4 rows, a success on the second row reports 2 / 4 * 100 = 50.
                int currentRow = 0;
                double progress = 0;

                //loop thru all gridview rows
                for (int i = 0; i < gvProgress.RowCount; i++)
                {
                    currentRow += 1;

                    // Row index i is used as the row handle in both this call and the
                    // UpdateGridView and GetDataRow calls below.
                    DataRow row = gvProgress.GetDataRow(i);

                    //start the operation if chkbox selected
                    if ((bool)(row["Selection"]))
                    {
                        string componentName = (string)row["ID"];
                        bool removeDatabase = (bool)row["RemoveDatabase"];
                        bool deleteDir = (bool)row["DeleteDir"];

                        // Each component fails on its own: an unknown name, a missing server or a
                        // failed removal is caught, and the loop goes on to the next row.
                        try
                        {
                            var server = _ComponentServers[componentName];
                            SolsaVelServerRecord single = FENROBEXRepository.Instance.GetServer(server);
                            single.RemoveComponent(componentName,removeDatabase,deleteDir);

                            //update percentage
                            progress = ((double)(currentRow)) / ((double)(view.RowCount)) * 100;
                            // Progress is reported only after a successful removal, so a failed
                            // row does not move the bar.
                            bgWorker.ReportProgress((int)(progress));

                            //assign result
                            e.Result = true;
                            //update record status
                            UpdateGridView(((DataView)(view.DataSource)), "Status", i, Resources.check);
                            // Update data row errorText property (if any errors) and grid row will be highlight with a red star..
                            UpdateDataRowErrorText(row, "Success");

                            //Remove the component from the repository
                            FENROBEXRepository.Instance.RemoveComponentFromRepository(server, componentName);
                            
                        }
                        catch (Exception ex)
                        {
                            // e.Result is overwritten for each processed row, so when the loop
                            // ends it holds the outcome of the last ticked row. The text written
                            // to the row error here is not "Success", so the grey style in
                            // gridView1_RowStyle is not applied to this row.
                            DataRow errorRow = view.GetDataRow(i);
                            // Update data row errorText property (if any errors) and grid row will be highlight with a red star..
                            UpdateDataRowErrorText(errorRow, ex.Message);
                            e.Result = false;
                            //update record status
                            UpdateGridView(((DataView)(view.DataSource)), "Status", i, Resources.error1);

                            // Only the component name goes to the log; the exception message is
                            // shown in the row.
                            Globals.Log.Report(LogType.FileOnly, "Error while trying to delete component " + componentName, "system");
                        }
                    }
                }
            }
            finally
            {
                // Set Cursor wait..
                UpdateMouseIcon(Cursors.Default);
            }
        }

        /// <summary>
        /// Starts removing the ticked components in the background, with OnDoBackgroundWork doing
        /// the work.
        /// </summary>
        public void DeleteNodes()
        {
            var args = new BackgroundArgs();
            args.ThreadName = "RemoveComponents";
            args.GridView = gvProgress;
            // Locks the two option columns, so the choices cannot change while the worker reads
            // them.
            gvProgress.Columns["RemoveDatabase"].OptionsColumn.ReadOnly = true;
            gvProgress.Columns["DeleteDir"].OptionsColumn.ReadOnly = true;
            base.DoBackgroundWork(args, false);
        }
        #endregion

        
        /// <summary>
        /// Greys out the text of every row whose error text is "Success", which OnDoBackgroundWork
        /// sets after a removal.
        /// </summary>
        protected void gridView1_RowStyle(object sender, RowStyleEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null) return;
            DataRow row = view.GetDataRow(e.RowHandle);
            if (row == null) return;
            if (row.RowError == "Success")
            {
                e.Appearance.ForeColor = Color.LightGray;
                // These are column options, so once any row has succeeded, all three columns
                // become read-only for every row in the view.
                view.Columns["Selection"].OptionsColumn.ReadOnly = true;
                view.Columns["RemoveDatabase"].OptionsColumn.ReadOnly = true;
                view.Columns["DeleteDir"].OptionsColumn.ReadOnly = true;
            }
        }

      
    }
}
