/*
 * Lists the servers from the shared repository that have security enabled, leaving out the
 * initiating server, in a DevExpress grid, and lets the user pick one of them with a radio-style
 * check column. On load, the grid columns are created first and the DataTable is bound after them.
 * Grid columns and table columns share names taken from the ColumnHeaders enum, so the bound
 * values land in the matching grid columns. The Selection column has no table column: its checked
 * state comes from the CustomUnboundColumnData handler, which compares each row with the last
 * clicked row. A click, or a change in the check editor, looks up the server by its hidden
 * physical name and exposes it through SelectedSecurityServer. InitiatingServer must be set before
 * the control loads for that server to be left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;



using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Security;
using FENROBEX.Server.Common;
using System.Net;

namespace FENROBEX.Client.Winform.UIElements.Security
{
    public partial class ucSelectSecurityServer : ucBase
    {
        #region Column Header
        /// <summary>
        /// Each member's name is used as the grid column Name and FieldName and, except for
        /// Selection, as the DataTable column name, so renaming a member changes all of them
        /// together.
        /// </summary>
        private enum ColumnHeaders
        {
            Selection = 0,
            ServerName,
            ServerPhysicalName,
            URL,
            IsDone
        }
        #endregion // Column Header

        public ucSelectSecurityServer()
        {
            InitializeComponent();
            
            //Set Grid Customization
            gvServers.OptionsView.ShowGroupPanel = false;
            // The filter panel is also turned off here, on top of the options the designer sets on
            // the view.
            gvServers.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
        }


        #region Event Methods

        protected override void OnUILoadLanguage()
        {
            // This replaces the designer's fixed caption with the translated text.
            lblTitle.Text = LanguageManager.Translate("SecurityServerSelection_Description");
        }

        protected override void OnLoad(EventArgs e)
        {
            // The columns are created before the data source is bound, so the grid uses these
            // definitions, including the unbound Selection column, and matches the table's columns
            // to them by field name.
            CreateGridColumns();
            PopulateGrid();
        }


        //Create Columns of Servers Grid
        private void CreateGridColumn(ColumnHeaders header, string translation)
        {
            GridColumn column = gvServers.Columns.Add();
            column.Name = header.ToString();
            column.Caption = translation;
            column.FieldName = header.ToString();
            // Count already includes the column just added, so the indices follow the order of the
            // calls: Selection gets 1, ServerName 2 and so on, which keeps the creation order on
            // screen.
            column.VisibleIndex = gvServers.Columns.Count;
            column.OptionsColumn.AllowMove = false;
            // Every column is read-only here; only the Selection case below turns editing back on.
            column.OptionsColumn.AllowEdit = false;

            switch (header)
            {
                case ColumnHeaders.Selection:
                    column.OptionsColumn.AllowSort = DefaultBoolean.False;
                    column.OptionsColumn.FixedWidth = true;
                    column.OptionsFilter.AllowFilter = false;
                    // Because the Selection column is unbound, the grid asks
                    // gvServers_CustomUnboundColumnData for its value instead of reading the
                    // DataTable.
                    column.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
                    column.OptionsColumn.AllowEdit = true;
                    column.Width = 60;

                    // A new check editor is created for this column only, and its EditValueChanged
                    // handler records the chosen server.
                    RepositoryItemCheckEdit cbSelection = new RepositoryItemCheckEdit();
                    cbSelection.EditValueChanged += new EventHandler(rSelection_EditValueChanged);
                    cbSelection.Name = "rSelection";
                    cbSelection.AutoHeight = false;
                    cbSelection.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(((((((DevExpress.XtraEditors.Controls.CheckStyles.Standard | DevExpress.XtraEditors.Controls.CheckStyles.UserDefined1)
                                    | DevExpress.XtraEditors.Controls.CheckStyles.UserDefined2)
                                    | DevExpress.XtraEditors.Controls.CheckStyles.UserDefined3)
                                    | DevExpress.XtraEditors.Controls.CheckStyles.Radio)
                                    | DevExpress.XtraEditors.Controls.CheckStyles.Check)
                                    | DevExpress.XtraEditors.Controls.CheckStyles.UserDefined4)));


                    column.ColumnEdit = cbSelection;
                    break;

                // The physical name stays hidden but is the key that the selection handlers use to
                // look the server up.
                case ColumnHeaders.ServerPhysicalName:
                    column.Visible = false;
                    break;

                case ColumnHeaders.IsDone:
                    column.Visible = false;
                    break;

                default:
                    break;
            }

        }

        void rSelection_EditValueChanged(object sender, EventArgs e)
        {
            // The handler reads the focused row, not the editor's value, and uses that row's
            // hidden physical name to fetch the server record.
            int selectcellindex = gvServers.FocusedRowHandle;
            object physicalname = gvServers.GetRowCellValue(selectcellindex, ColumnHeaders.ServerPhysicalName.ToString());
            // If no physical name can be read for the focused row, the method returns and the
            // previous selection stays as it was.
            if (physicalname == null)
            {
                return;
            }
            _SelectedSecurityServer = FENROBEXRepository.Instance.GetServer((string)physicalname);
        }

        private void CreateGridColumns()
        {
            CreateGridColumn(ColumnHeaders.Selection, LanguageManager.Translate("SecurityServerSelection_Grid_Selection"));
            CreateGridColumn(ColumnHeaders.ServerName, LanguageManager.Translate("SecurityServerSelection_Grid_ServerName"));
            // The hidden columns get empty captions because they are never shown.
            CreateGridColumn(ColumnHeaders.ServerPhysicalName, string.Empty);
            CreateGridColumn(ColumnHeaders.URL, LanguageManager.Translate("SecurityServerSelection_Grid_URL"));
            CreateGridColumn(ColumnHeaders.IsDone, string.Empty);
        }

        /// <summary>
        /// Builds a table with the four bound columns, one row per listed server, and sets IsDone
        /// to false in every row.
        /// </summary>
        private void PopulateGrid()
        {
            // Construct Data table
            DataTable dt = new DataTable();
            DataColumn c1;
            c1 = new DataColumn(ColumnHeaders.ServerName.ToString(), typeof(string));
            dt.Columns.Add(c1);
            c1 = new DataColumn(ColumnHeaders.ServerPhysicalName.ToString(), typeof(string));
            dt.Columns.Add(c1);
            c1 = new DataColumn(ColumnHeaders.URL.ToString(), typeof(string));
            dt.Columns.Add(c1);
            c1 = new DataColumn(ColumnHeaders.IsDone.ToString(), typeof(bool));
            dt.Columns.Add(c1);
            // This stays 0, so each population resets PrevCheckedRow to row handle 0.
            int prevCheckedRow = 0;

            //Populate Data
            List<SolsaVelServerRecord> securityServerList = FENROBEXRepository.Instance.GetAllServers();
            foreach (SolsaVelServerRecord server in securityServerList)
            {
                // The initiating server is matched by physical name; if InitiatingServer was never
                // set, this comparison is against null.
                if (server.PhysicalName == _InitiatingServerPhysicalName)
                {
                    continue;
                }

                if (!server.IsSecurityEnabled)
                {
                    continue;
                }

                string serverurl = string.Empty;

                // For a server on the same machine as the client, the URL is rebuilt from the IP
                // address resolved for the server's URL, with a fixed scheme and path.
                if (server.CheckIfServerAndClientOnSameMachine(Globals.GetAllLocalMachineAddresses(false)))
                {
                    IPAddress ip = Globals.GetIPAddressOfMachine(server.ServerURL.ToString());
                    serverurl = "http://" + ip.ToString() + "/fenrobex";
                    dt.Rows.Add(new object[] { server.VirtualName, server.PhysicalName, serverurl, false });
                }
                else
                {
                    // Other servers keep the URL stored on their record.
                    dt.Rows.Add(new object[] { server.VirtualName, server.PhysicalName, server.ServerURL, false });
                }

            }

            grdServers.DataSource = dt;            
            PrevCheckedRow = prevCheckedRow;
            // Column widths are fitted to the bound data after binding; the Selection column keeps
            // its fixed width of 60.
            gvServers.BestFitColumns();
        }

        private void gvServers_ShowingEditor(object sender, CancelEventArgs e)
        {
            // Cancels the editor on the Selection cell of any row whose IsDone value is true. The
            // cast needs a non-null IsDone, which PopulateGrid supplies as false in every row.
            GridView View = sender as GridView;
            DataRow dr = View.GetDataRow(View.FocusedRowHandle);
            bool IsDone = (bool)dr[ColumnHeaders.IsDone.ToString()];

            if (View.FocusedColumn.FieldName == ColumnHeaders.Selection.ToString())
            {
                if (IsDone == true)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Holds the row object that the Selection column reports as checked. Only one row can
        /// match it, which gives the column its radio-button behaviour.
        /// </summary>
        private DataRowView _CheckedRow;
        /// <summary>
        /// Clicking on the radio button selection
        /// </summary>
        private void gvServers_Click(object sender, EventArgs e)
        {
            GridView View = sender as GridView;
            int[] selectedRows = View.GetSelectedRows();

            int selectcellindex = gvServers.FocusedRowHandle;
            object physicalname = gvServers.GetRowCellValue(selectcellindex, ColumnHeaders.ServerPhysicalName.ToString());
            if (physicalname == null)
            { 
                return; 
            }
            // The lookup is the same as in rSelection_EditValueChanged, so either way of selecting
            // leaves the same server in _SelectedSecurityServer.
            _SelectedSecurityServer = FENROBEXRepository.Instance.GetServer((string)physicalname);

            //For refreshing
            _CheckedRow = ((DataRowView)View.GetRow(selectcellindex));
            // Both rows are redrawn so their unbound values are read again. For example, with
            // PrevCheckedRow at 0 and a click on row 3, row 0 is refreshed (now unchecked),
            // PrevCheckedRow becomes 3, and row 3 is refreshed (now checked).
            View.RefreshRow(PrevCheckedRow);
            PrevCheckedRow = selectcellindex;
            View.RefreshRow(PrevCheckedRow);
        }

        private void gvServers_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (e.Column.FieldName == ColumnHeaders.Selection.ToString())
            {
                // Only read requests are answered; values written to the column are ignored, so
                // the check state comes from _CheckedRow alone.
                if (e.IsGetData)
                {
                    // The comparison is by reference, so the row object stored on click must be
                    // the same instance that GetRow returns here.
                    e.Value = ReferenceEquals(gvServers.GetRow(e.RowHandle), _CheckedRow);
                }
            }
        }

        // Updates a cell of the servers grid; may be called from another thread.
        private void UpdateCellValue(ColumnHeaders header, int rowIndex, object val)
        {
            // When called off the UI thread, Invoke runs the update on the control's thread and
            // waits for it to finish.
            if (this.InvokeRequired)
            {
                this.Invoke(new updateCellValue__delegate(updateCellValue__thread), new object[] { header, rowIndex, val });
                return;
            }

            this.updateCellValue__thread(header, rowIndex, val);
        }

        private delegate void updateCellValue__delegate(ColumnHeaders header, int rowIndex, object val);
        private void updateCellValue__thread(ColumnHeaders header, int rowIndex, object val)
        {
            // The cell is addressed by the enum member's name, which is the column's field name.
            gvServers.SetRowCellValue(rowIndex, header.ToString(), val);
        }

        #endregion // Event Methods

        #region Properties

        /// <summary>
        /// Set through InitiatingServer and used only to leave that server out of the list.
        /// </summary>
        private string _InitiatingServerPhysicalName;
        private SolsaVelServerRecord _SelectedSecurityServer;
        /// <summary>
        /// The row handle last refreshed as checked, so the next click can redraw it as unchecked.
        /// </summary>
        private int PrevCheckedRow;

        public SolsaVelServerRecord SelectedSecurityServer
        {
            // Stays null until the user picks a server.
            get { return _SelectedSecurityServer; }
        }

        public string InitiatingServer
        {
            set { _InitiatingServerPhysicalName = value; }
            get { return _InitiatingServerPhysicalName; }
        }

        #endregion // Properties
    }
}
