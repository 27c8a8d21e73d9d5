/*
 * Shows a checklist grid of known servers, plus server configuration entries that match no server,
 * and resets the selected ones in a background job. PopulateGridView builds a DataTable from the
 * repository's servers and configurations. Check-box edits and the Select All / Unselect All
 * context menu report through eSelectionChanged whether anything is selected. DeleteManagerFiles
 * asks for two confirmations and starts OnDoBackgroundWork, which looks up each selected row's
 * manager, deletes its configuration file, restarts its server unless the row is
 * configuration-only, and records the outcome in the row's RowError and Status image. A row whose
 * RowError is "Success" is skipped on later runs, drawn in light gray and has its check box
 * locked, and after the loop the repository is stopped, cleared and refreshed even if the loop
 * throws.
 */
namespace FENROBEX.Client.Winform.UIElements.Main
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Text;
    using FENROBEX.Client.Winform.Utils;
    using FENROBEX.Client;
    using FENROBEX.Client.Winform;
    using FENROBEX.Client.Winform.Properties;

    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraEditors.Repository;


    public partial class ucMultiProgressServers : ucMutliProgressBase
    {
        public delegate void NotifyCondifurationDeletionFinished__delegate();
        public delegate void NotifySelectionChanged__delegate(Boolean isAnySelected);
        public event NotifyCondifurationDeletionFinished__delegate eCondifurationDeletionFinished;
        /// <summary>
        /// Raised with true when at least one row is, or has just become, selected and with false
        /// when none is; NotifySelectionChanged skips the call when nobody subscribes.
        /// </summary>
        public event NotifySelectionChanged__delegate eSelectionChanged;


        


        /// <summary>
        /// Argument handed to DoBackgroundWork; OnDoBackgroundWork casts e.Argument back to this
        /// type to reach the grid view, so passing any other argument type would throw
        /// InvalidCastException there.
        /// </summary>
        private class BackgroundArgs : ucBase.BackgroundArgsBase
        {
            public GridView GridView;
        }

        /// <summary>
        /// Each member's ToString is both the DataTable column name and the grid field name, so
        /// renaming a member changes which column it binds to.
        /// </summary>
        public enum ColumnHeaders
        {
            Selection,
            ID,
            ServerName,
            URL,
            Status,
            Remarks,
            IsInConfigurationOnly
        }

        enum RepositoryItemType
        {
            Button
        }

        private delegate void UpdateGrid__delegate(Boolean begin);
        private delegate void SetFocusedRow__delegate(Int32 rowHandle);

        
        
        private SolsaVelServerRecord _Server = null;
        private ucPQZIPViewer.Filter _PQZIPFilter;
        private Int32 _TotalResults = 0;
        /// <summary>
        /// Set by Select All and cleared by Unselect All and at the end of each background run; it
        /// decides which single item the context menu offers. Single check-box edits do not change
        /// it.
        /// </summary>
        private Boolean _IsAllSelected;


        public SolsaVelServerRecord Server
        { 
            get { return _Server; }
            set { _Server = value; }
        }

        public ucPQZIPViewer.Filter PQZIPFilter
        {
            get { return _PQZIPFilter; }
            set { _PQZIPFilter = value; }
        }

        public Int32 TotalResults
        {
            get { return _TotalResults; }
            set { _TotalResults = value; }
        }

        /// <summary>
        /// Reads the grid view's row count rather than the DataTable's.
        /// </summary>
        public Int32 TotalRecordsLoaded
        {
            get { return gvProgress.RowCount; }
        }

        

        public ucMultiProgressServers()
        {
            this.InitializeComponent();

            _IsAllSelected = false;
        }


        /// <summary>
        /// Override this protected method to load language from LanguagePack before showing the form
        /// </summary>
        ///
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            // The group panel caption is set here, after the base call, so it follows the current
            // language pack.
            this.gvProgress.GroupPanelText = LanguageManager.Translate("MultipleServersReset_Grp_Title");
        }

        /// <summary>
        /// Override the OnLoad function
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnLoad(EventArgs e)
        {
            this.MaximizeGrid();

            this.CreateGridColumns(ucMutliProgressBase.Operation.DeleteManagersConfigurations);

            // FilterView looks columns up by field name, so it has to run after the columns have
            // been created.
            this.FilterView();

            // Data is bound last, after the columns and their visibility are set.
            this.LoadData();
        }
        
        protected override void PopulateGridView()
        {
            // Columns are added in this order: Selection, ID, ServerName, URL, Remarks,
            // IsInConfigurationOnly, Status. The object arrays passed to Rows.Add below are
            // positional and must follow this order, not the ColumnHeaders order.
            DataTable dt = new DataTable();
            DataColumn dataColumn = new DataColumn(ColumnHeaders.Selection.ToString(), typeof(System.Boolean));
            dt.Columns.Add(dataColumn);

            dataColumn = new DataColumn(ColumnHeaders.ID.ToString(), typeof(System.String));
            dt.Columns.Add(dataColumn);

            dataColumn = new DataColumn(ColumnHeaders.ServerName.ToString(), typeof(System.String));
            dt.Columns.Add(dataColumn);

            dataColumn = new DataColumn(ColumnHeaders.URL.ToString(), typeof(System.String));
            dt.Columns.Add(dataColumn);

            dataColumn = new DataColumn(ColumnHeaders.Remarks.ToString(), typeof(System.String));
            dt.Columns.Add(dataColumn);

            dataColumn = new DataColumn(ColumnHeaders.IsInConfigurationOnly.ToString(), typeof(System.Boolean));
            dt.Columns.Add(dataColumn);

            
            // Status holds an Image so the grid can show the check, warning or error icon that the
            // background run sets.
            dataColumn = new DataColumn(ColumnHeaders.Status.ToString(), typeof(Image));
            dt.Columns.Add(dataColumn);

            // Collects the physical names of listed servers so that configuration entries without
            // a matching server can be found below.
            HashSet<String> physicalnames = new HashSet<string>();

            List<SolsaVelServerRecord> servers = FENROBEXRepository.Instance.GetAllServers();

            foreach (SolsaVelServerRecord server in servers)
            {
                // Listed servers start unchecked and not configuration-only; ID takes the physical
                // name and ServerName the virtual name, Remarks is empty and Status a blank icon.
                dt.Rows.Add(new object[] { false,
                                           server.PhysicalName, 
                                           server.VirtualName,
                                           server.ServerURL.ToString(), 
                                           null,
                                           false,
                                           Properties.Resources.EmptyIcon});
                physicalnames.Add(server.PhysicalName);
            }

            Boolean notify = false;;
            Dictionary<String, ServerConfigDetails> dict = FENROBEXRepository.Instance.ServerConfigurations;
            foreach (KeyValuePair<String, ServerConfigDetails> entry in dict)
            {
                // Only entries whose physical name matches no listed server are added. For
                // example, servers A and B plus configurations for B and C give three rows: A, B,
                // and a configuration-only row for C.
                if (!physicalnames.Contains(entry.Value.PhysicalName))
                {
                    // Such an entry has no virtual name, so its physical name fills both ID and
                    // ServerName; it starts checked, flagged configuration-only, with a translated
                    // remark.
                    dt.Rows.Add(new object[]{true, 
                                             entry.Value.PhysicalName, 
                                             entry.Value.PhysicalName,
                                             entry.Value.ServerURL.ToString(),
                                             LanguageManager.Translate("MultipleServersReset_Remark2_Text"),
                                             true,
                                             Properties.Resources.EmptyIcon});

                    notify = true;
                }
            }

            this.grdProgress.DataSource = dt;
            this.gvProgress.BestFitColumns();

            // Configuration-only rows start checked, so listeners learn at once that a selection
            // exists; when none was added, no event is raised here.
            if (notify)
            {
                this.NotifySelectionChanged(true);
            }
        }

        /// <summary>
        /// Runs on the background worker: walks every grid row, processes the checked ones not yet
        /// marked Success, and reports each outcome through the row's Status image, Remarks and
        /// RowError.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            try
            {
                this.UpdateMouseIcon(Cursors.WaitCursor);

                GridView view = ((BackgroundArgs)e.Argument).GridView;

                Int32 total = 0;
                Double progress = 0.0;
                // total counts every row visited, checked or not, so progress follows position in
                // the grid. With 4 rows, processing the third reports 3 / 4 * 100 = 75.
                for (int i = 0; i < gvProgress.RowCount; i++)
                {
                    total++;

                    DataRow row = gvProgress.GetDataRow(i);
                    
                    Boolean selected = (Boolean)row[ColumnHeaders.Selection.ToString()];

                    // Unchecked rows and rows finished in an earlier run are skipped, so a later
                    // run only handles rows that failed or were newly checked.
                    if (!selected || row.RowError == "Success")
                    {
                        continue;
                    }

                    String id = (String)row[ColumnHeaders.ID.ToString()];
                    Boolean isInConfigurationOnly = (Boolean)row[ColumnHeaders.IsInConfigurationOnly.ToString()];
                    
                    try
                    {
                        progress = (Double)total / (Double)view.RowCount * 100.0;
                        
                        SolsaVelManagerRecord manager = FENROBEXRepository.Instance.GetManager(id);
                        // An ID with no manager has nothing to delete; the row is marked Success
                        // with a check icon right away.
                        if (manager == null)
                        {
                            bgWorker.ReportProgress((Int32) progress);
                            this.UpdateDataRowErrorText(row, "Success");
                            this.UpdateGridView((DataView)view.DataSource, ColumnHeaders.Status.ToString(), i, Properties.Resources.check);
                            this.SetFocusedRow(i);

                            continue;

                        }

                        Boolean success = manager.DeleteManagerConfigurationFile();
                        
                        bgWorker.ReportProgress((Int32) progress);
                        if (success)
                        {
                            // Only rows backed by a listed server are restarted;
                            // configuration-only rows have no server to restart.
                            if (!isInConfigurationOnly)
                            {
                                if (manager.RestartServer())
                                {
                                    this.UpdateGridView((DataView)view.DataSource, ColumnHeaders.Status.ToString(), i, Properties.Resources.check);
                                    this.UpdateDataRowErrorText(row, "Success");
                                }
                                else
                                {
                                    // A failed restart still counts as Success because the file
                                    // was deleted: the row gets a warning icon and a translated
                                    // remark instead of the check icon, and is not processed
                                    // again.
                                    this.UpdateGridView((DataView)view.DataSource, ColumnHeaders.Status.ToString(), i, Properties.Resources.warning);
                                    this.UpdateGridView((DataView)view.DataSource, ColumnHeaders.Remarks.ToString(), i, LanguageManager.Translate("MultipleServersReset_Remark_Text"));
                                    this.UpdateDataRowErrorText(row, "Success");
                                }
                            }
                            else
                            {
                                this.UpdateGridView((DataView)view.DataSource, ColumnHeaders.Status.ToString(), i, Properties.Resources.check);
                                this.UpdateDataRowErrorText(row, "Success");
                            }
                        }
                        else
                        {
                            // A failed deletion marks the row Error, leaving it eligible for
                            // another run.
                            this.UpdateGridView((DataView)view.DataSource, ColumnHeaders.Status.ToString(), i, Properties.Resources.error1);
                            this.UpdateDataRowErrorText(row, "Error");
                        }

                        this.SetFocusedRow(i);
                    }
                    catch (Exception exp)
                    {
                        // The exception message goes into RowError, which is not "Success", so the
                        // row stays eligible for a later run; the loop then moves on to the next
                        // row.
                        DataRow row1 = view.GetDataRow(i);
                        this.UpdateDataRowErrorText(row1, exp.Message);

                        e.Result = false;
                        this.UpdateGridView((DataView)view.DataSource, ColumnHeaders.Status.ToString(), i, Properties.Resources.error1);
                        Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error while trying to delete configuration file of manager associated with " + id, "system");
                    }

                    e.Result = true;

                }

                // If the run followed Select All, listeners are told false and the flag is
                // cleared, so the context menu offers Select All again.
                if (this._IsAllSelected)
                {
                    this.NotifySelectionChanged(false);
                }
                this._IsAllSelected = false;
            }
            finally
            {
                // Runs even if the loop throws. Repository sync is stopped, waiting at most five
                // seconds, before the servers configuration file is deleted and the in-memory
                // configurations and repositories are cleared and reloaded.
                FENROBEXRepository.Instance.StopSyncRepositories(TimeSpan.FromSeconds(5));
                FENROBEXRepository.Instance.DeleteServersConfigurationFile();

                FENROBEXRepository.Instance.ServerConfigurations.Clear();
                FENROBEXRepository.Instance.ClearRepositories();
                FENROBEXRepository.Instance.CleanAndRefreshAll(); 
                // The cursor is restored only after the repository refresh has returned.
                this.UpdateMouseIcon(Cursors.Default);
            }
        }

        /// <summary>
        /// Reports whether any row is checked after a check box changes. A check needs no scan; an
        /// uncheck scans all rows and reports true at the first still-checked row, otherwise false.
        /// Unchecking one of two checked rows therefore reports true.
        /// </summary>
        protected override void OnRepositoryItemCheckedChanged(Boolean isChecked)
        {
            
            if (isChecked)
            {
                this.NotifySelectionChanged(true);
                return;
            }

            for (int i = 0; i < gvProgress.RowCount; i++)
            {
                DataRow row = gvProgress.GetDataRow(i);

                if ((Boolean)row[ColumnHeaders.Selection.ToString()] == true)
                {
                    this.NotifySelectionChanged(true);
                    return;
                }
            }

            this.NotifySelectionChanged(false);
        }

        /// <summary>
        /// Adds the text columns with translated captions; the operation argument is not used here.
        /// </summary>
        protected override void OnCreateGridColumns(Operation operation)
        {

            this.CreateColumn(ColumnHeaders.ServerName.ToString(), LanguageManager.Translate("MultipleServersReset_Grd_Column_ServerName"));
            this.CreateColumn(ColumnHeaders.URL.ToString(), LanguageManager.Translate("MultipleServersReset_Grd_Column_URL"));
            this.CreateColumn(ColumnHeaders.Remarks.ToString(), LanguageManager.Translate("MultipleServersReset_Grd_Column_Remarks"));
            this.CreateColumn(ColumnHeaders.IsInConfigurationOnly.ToString(), LanguageManager.Translate("MultipleServersReset_Grd_Column_IsInConfiuration"));
        }

        /// <summary>
        /// Starts the reset only after two OK/Cancel warnings, both defaulting to Cancel, are
        /// accepted; cancelling either returns without changing anything.
        /// </summary>
        public void DeleteManagerFiles()
        {
            // The translated message uses '$' as a line separator; each piece becomes its own
            // line, so "a$b" shows as two lines.
            String[] strmsg1 = LanguageManager.Translate("Preferences_ResetSystem_Msg_ResetSystem").Split(new char[] { '$' });
            StringBuilder msg = new StringBuilder();
            for (int i = 0; i < strmsg1.Length; i++)
            {
                msg.AppendLine(strmsg1[i]);
            }

            DialogResult result = MessageBox.Show(this, 
                                                  msg.ToString(), 
                                                  String.Empty, 
                                                  MessageBoxButtons.OKCancel, 
                                                  MessageBoxIcon.Warning, 
                                                  MessageBoxDefaultButton.Button2);

            if (result == DialogResult.Cancel)
            {
                return;
            }

            result = MessageBox.Show(this, 
                                     LanguageManager.Translate("Preferences_ResetSystem_Msg2_ResetSystem"),
                                     String.Empty, 
                                     MessageBoxButtons.OKCancel, 
                                     MessageBoxIcon.Warning, 
                                     MessageBoxDefaultButton.Button2);

            if (result == DialogResult.Cancel)
            {
                return;
            }

            BackgroundArgs args = new BackgroundArgs();
            args.ThreadName = "DeleteManagerFiles";
            // OnDoBackgroundWork reads the grid through this field.
            args.GridView = this.gvProgress;

            this.DoBackgroundWork(args, false);
        }

        /// <summary>
        /// Rebuilds the data source, then turns on auto column width, filtering, column moving and
        /// sorting.
        /// </summary>
        public void LoadData()
        {
            this.PopulateGridView();

            this.gvProgress.OptionsView.ColumnAutoWidth = true;
            this.gvProgress.OptionsCustomization.AllowFilter = true;
            this.gvProgress.OptionsCustomization.AllowColumnMoving = true;
            this.gvProgress.OptionsCustomization.AllowSort = true;
            
        }

        /// <summary>
        /// Hides the ID and IsInConfigurationOnly columns and keeps them and Selection out of the
        /// column customization form, so the user cannot bring them back from there.
        /// </summary>
        private void FilterView()
        {
            this.gvProgress.Columns[ColumnHeaders.ID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            this.gvProgress.Columns[ColumnHeaders.ID.ToString()].Visible = false;

            this.gvProgress.Columns[ColumnHeaders.Selection.ToString()].OptionsColumn.ShowInCustomizationForm = false;

            this.gvProgress.Columns[ColumnHeaders.IsInConfigurationOnly.ToString()].Visible = false;
            this.gvProgress.Columns[ColumnHeaders.IsInConfigurationOnly.ToString()].OptionsColumn.ShowInCustomizationForm = false;


        }

        /// <summary>
        /// Rebuilt on each right-button release, the menu holds one item: Select All while
        /// _IsAllSelected is false, otherwise Unselect All. Captions come from the server-side
        /// language pack.
        /// </summary>
        private void CreateContextMenu()
        {
            this.contextMenuGrid.Items.Clear();

            ToolStripMenuItem item;
            if (!this._IsAllSelected)
            {
                item = new ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("PQZIPViewer_GridContextMenu_SelectAll"),
                                             null,
                                             new EventHandler(SelectAll_Click));
                if (!this.contextMenuGrid.Items.Contains(item))
                {
                    this.contextMenuGrid.Items.Add(item);
                }
            }
            else
            {
                item = new ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("PQZIPViewer_GridContextMenu_UnselectAll"),
                                             null,
                                             new EventHandler(UnselectAll_Click));
                if (!this.contextMenuGrid.Items.Contains(item))
                {
                    this.contextMenuGrid.Items.Add(item);
                }
            }

            
        }


        /// <summary>
        /// Checks every row in the view, including rows already marked Success, which the
        /// background run still skips; then sets the flag that flips the menu and tells listeners a
        /// selection exists.
        /// </summary>
        private void SelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gvProgress.RowCount; i++)
            {
                DataRow row = gvProgress.GetDataRow(i);

                if ((Boolean)row[ColumnHeaders.Selection.ToString()] == false)
                {
                    row[ColumnHeaders.Selection.ToString()] = true;
                }
            }

            this._IsAllSelected = true;

            this.NotifySelectionChanged(true);
        }

        /// <summary>
        /// Clears every row's check box, resets the flag and reports that nothing is selected.
        /// </summary>
        private void UnselectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gvProgress.RowCount; i++)
            {
                DataRow row = gvProgress.GetDataRow(i);

                if ((Boolean)row[ColumnHeaders.Selection.ToString()] == true)
                {
                    row[ColumnHeaders.Selection.ToString()] = false;
                }
            }

            this._IsAllSelected = false;

            this.NotifySelectionChanged(false);
        }
        
        /// <summary>
        /// Runs BeginDataUpdate or EndDataUpdate on the UI thread, going through Invoke, which
        /// waits for the UI thread, when called from another thread.
        /// </summary>
        private void UpdateGrid(Boolean begin)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateGrid__delegate(this.UpdateGrid__thread), new object[] {begin});
            }
            else
            {
                UpdateGrid__thread(begin);
            }
        }

        private void UpdateGrid__thread(Boolean begin)
        {
            if (begin)
            {
                this.gvProgress.BeginDataUpdate();
            }
            else
            {
                this.gvProgress.EndDataUpdate();
            }
        }

        /// <summary>
        /// Moves grid focus to the given row handle on the UI thread; the background run calls it
        /// after each processed row so the grid follows progress.
        /// </summary>
        private void SetFocusedRow(Int32 rowHandle)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetFocusedRow__delegate(this.SetFocusedRow__thread), new object[] { rowHandle });
            }
            else
            {
                SetFocusedRow__thread(rowHandle);
            }

        }

        private void SetFocusedRow__thread(Int32 rowHandle)
        {
            this.gvProgress.FocusedRowHandle = rowHandle;
        }




        /// <summary>
        /// Draws rows whose RowError is "Success" in light gray, setting finished rows apart from
        /// those still to process.
        /// </summary>
        private void gridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null) return;

            DataRow row = view.GetDataRow(e.RowHandle);
            if (row == null) return;

            if (row.RowError == "Success")
            {
                e.Appearance.ForeColor = Color.LightGray;
            }
        }

        /// <summary>
        /// Blocks the check-box editor on a row already marked Success, so a finished row cannot be
        /// rechecked by clicking; other columns and rows edit normally.
        /// </summary>
        private void gvProgress_ShowingEditor(object sender, CancelEventArgs e)
        {
            GridView view = sender as GridView;

            DataRow row = view.GetDataRow(view.FocusedRowHandle);
            String errorText = row.RowError;


            if (view.FocusedColumn.FieldName == ColumnHeaders.Selection.ToString()
                && errorText == "Success")
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Only the right button rebuilds the menu, so its single item matches _IsAllSelected.
        /// </summary>
        private void grdProgress_MouseUp(object sender, MouseEventArgs e)
        {

            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.CreateContextMenu();
            }
        }



        /// <summary>
        /// Raises eCondifurationDeletionFinished when it has subscribers.
        /// </summary>
        private void NotifyCondifurationDeletionFinished()
        {
            if(this.eCondifurationDeletionFinished != null)
            {
                this.eCondifurationDeletionFinished();
            }

        }

        /// <summary>
        /// Invokes handlers directly on the calling thread with no Invoke, so calls from
        /// OnDoBackgroundWork reach them on the worker thread.
        /// </summary>
        private void NotifySelectionChanged(Boolean isAnySelected)
        {
            if (this.eSelectionChanged != null)
            {
                this.eSelectionChanged(isAnySelected);
            }
        }
    }
}
