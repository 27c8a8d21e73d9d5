/*
 * Lists the SQL Server databases reachable through a FENROBEX manager and lets the user pick one
 * or more of them. Server name, user name and password come in through write-only setters and must
 * be non-empty before OnGetData runs. OnGetData finds the manager record for Component, asks the
 * repository for the database list, then narrows it by the include and exclude type lists.
 * OnUILoadData expects that result as a List<DatabaseInfo>: null means a lookup error, an empty
 * list means no databases, and anything else fills the grid. Clicks and double-clicks turn the
 * selected rows into SelectedItem as database names joined by semicolons, and a double-click also
 * sets CloseParent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

using DevExpress.Xpo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;

using FENROBEX.DBFramework;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    public partial class ucSelectDatabase : ucSelectBase
    {
        private string _ServerName;
        private string _DatabaseName;
        private string _UserName;
        private string _Password;
        /// <summary>
        /// When set and non-empty, only databases whose ComponentType parses to one of these types
        /// are kept; null or empty means no include filter.
        /// </summary>
        private List<SolsaVelType> _IncludeComponentTypes;
        /// <summary>
        /// Types removed from the result after the include pass; null or empty means nothing is
        /// removed.
        /// </summary>
        private List<SolsaVelType> _ExcludeComponentTypes;

        public string ServerName
        {
            set 
            {
                _ServerName = value;
            }
        }

        public string DatabaseName
        {
            set 
            {
                _DatabaseName = value;
            }
        }

        public string UserName
        {
            set 
            {
                _UserName = value;
            }
        }

        public string Password
        {
            set 
            {
                _Password = value;
            }
        }

        public List<SolsaVelType> IncludeComponentTypes
        {
            get 
            {
                return _IncludeComponentTypes;
            }
            set 
            {
                _IncludeComponentTypes = value;
            }
        }

        public List<SolsaVelType> ExcludeComponentTypes
        {
            get 
            {
                return _ExcludeComponentTypes;
            }
            set 
            {
                _ExcludeComponentTypes = value;
            }
        }

        /// <summary>
        /// Reads and writes the grid view's MultiSelect option directly; the designer sets it to
        /// true, so unless this is changed the user can select several rows and
        /// GetSelectedDatabases returns several names.
        /// </summary>
        public bool AllowMultiSelect
        {
            get
            {
                return gridView1.OptionsSelection.MultiSelect;
            }
            set
            {
                gridView1.OptionsSelection.MultiSelect = value;
            }
        }

        public ucSelectDatabase()
        {
            InitializeComponent();
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            // Change description
            lblDescription.Text = LanguagePack.Instance.Translate("General_SelectDatabase_TitleDescription");
        }

        /// <summary>
        /// Shows the wait cursor and a searching message; OnUILoadData restores the title text and
        /// the default cursor when it finishes.
        /// </summary>
        protected override void OnUIBeforeGetData(Progress Progress, params object[] Parameters)
        {
            UpdateMouseIcon(Cursors.WaitCursor);
            lblDescription.Text = LanguagePack.Instance.Translate("General_SelectDatabase_SearchDescription");
        }

        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            ICollection<DatabaseInfo> dbs = null;

            // Every failure inside this try, including the empty-credential checks below, is
            // caught, logged and turned into a null return, which OnUILoadData shows as an error
            // locating databases.
            try
            {
                // Validate
                if (String.IsNullOrEmpty(_Password))
                    throw new NullReferenceException("Database password cannot be null");
                if (String.IsNullOrEmpty(_UserName))
                    throw new NullReferenceException("Username cannot be null");
                if (String.IsNullOrEmpty(_ServerName))
                    throw new NullReferenceException("Server name cannot be null");

                // Get the server manager
                SolsaVelManagerRecord managerRecord = null;
                // A server record is looked up first by its physical name and then by its URL
                // string; if neither finds a manager, the method returns null, the same result as
                // an error. Any other component type uses the physical name of its related server.
                if (Component is SolsaVelServerRecord)
                {
                    managerRecord = FENROBEXRepository.Instance.GetManager(Component.PhysicalName);
                    if (managerRecord == null)
                    {
                        managerRecord = FENROBEXRepository.Instance.GetManager(Component.ServerURL.ToString());
                        if (managerRecord == null)
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    managerRecord = FENROBEXRepository.Instance.GetManager(Component.RelatedServer.PhysicalName);
                }
                // The manager's URL and binding select which endpoint runs the search; the
                // credentials are the ones given through the setters.
                dbs = FENROBEXRepository.Instance.FindSQLServerDatabaseList(managerRecord.ManagerURL, managerRecord.Binding, _ServerName, _UserName, _Password);
            }
            catch (Exception)
            {
                Globals.Log.Report(Logger.LogType.Error, "Error while searching for available SQL Server databases.", "system");
                return null;
            }

            // This list is what the dialog shows. With include types set, only the include pass adds entries to it.
            List<DatabaseInfo> dbList = (_IncludeComponentTypes != null && _IncludeComponentTypes.Count > 0) ? new List<DatabaseInfo>() : new List<DatabaseInfo>(dbs ?? new List<DatabaseInfo>());

            // Neither pass runs when both type lists are null or empty, so the full copy made
            // above is returned unchanged.
            if ((_ExcludeComponentTypes != null && _ExcludeComponentTypes.Count > 0) ||
                (_IncludeComponentTypes != null && _IncludeComponentTypes.Count > 0))
            {
                if (_IncludeComponentTypes != null && _IncludeComponentTypes.Count > 0)
                {
                    // Keyed by PhysicalName, so two included entries with the same physical name
                    // make Add throw, and that exception also leaves OnGetData because it is
                    // outside the try.
                    Dictionary<string, DatabaseInfo> filteredDBs = new Dictionary<string, DatabaseInfo>();
                    foreach (DatabaseInfo dbi in dbs)
                    {
                        // ComponentType must be an exact SolsaVelType name, or Enum.Parse
                        // throws. This is outside the try, so the error leaves OnGetData.
                        SolsaVelType dbType = (SolsaVelType)Enum.Parse(typeof(SolsaVelType), dbi.ComponentType);
                        if (_IncludeComponentTypes.Contains(dbType))
                        {
                            filteredDBs.Add(dbi.PhysicalName, dbi);
                            dbList.Add(dbi);
                        }
                    }
                    dbs = filteredDBs.Values;
                }

                // Exclusion works on the already filtered dbList, so an excluded type only removes
                // entries still in dbList.
                if (_ExcludeComponentTypes != null && _ExcludeComponentTypes.Count > 0 && dbList != null)
                {
                    // Iterating over a copy lets Remove change dbList without invalidating the
                    // enumerator. Example: entries of types A, B and C with include {A, B} and
                    // exclude {B} leave only the A entries.
                    foreach (DatabaseInfo dbi in new List<DatabaseInfo>(dbList))
                    {
                        SolsaVelType dbType = (SolsaVelType)Enum.Parse(typeof(SolsaVelType), dbi.ComponentType);
                        if (_ExcludeComponentTypes.Contains(dbType))
                        {
                            dbList.Remove(dbi);
                        }
                    }
                }
            }

            return dbList; 
        }

        protected override void OnUILoadData(Progress Progress, object DataObj, params object[] Parameters)
        {
            // A null here means OnGetData failed or returned nothing, or a data object of another
            // type was passed.
            List<DatabaseInfo> dbs = DataObj as List<DatabaseInfo>;

            lblDescription.Text = LanguagePack.Instance.Translate("General_SelectDatabase_TitleDescription");
            if (dbs == null)
            {
                lblMessage.Text = LanguagePack.Instance.Translate("General_SelectDatabase_ErrorLocatingDatabases");
                lblMessage.Appearance.ForeColor = Color.Red;
                lblMessage.Visible = true;
                grdDatabaseList.Visible = false;
            }
            else if (dbs.Count == 0)
            {
                lblMessage.Text = LanguagePack.Instance.Translate("General_SelectDatabase_NoDatabasesFound");
                lblMessage.Appearance.ForeColor = Color.Gray;
                lblMessage.Visible = true;
                grdDatabaseList.Visible = false;
            }
            else
            {
                // The column names are the keys used when filling rows and in
                // GetSelectedDatabases; only the captions are translated, so renaming a column
                // means changing every place that uses its name.
                DataTable table = new DataTable();
                table.BeginInit();
                DataColumn col = new DataColumn("Virtual Name", typeof(string));
                col.Caption = LanguagePack.Instance.Translate("General_SelectDatabase_Column_VirtualName");
                table.Columns.Add(col);
                col = new DataColumn("DatabaseName", typeof(string));
                col.Caption = LanguagePack.Instance.Translate("General_SelectDatabase_Column_DatabaseName");
                table.Columns.Add(col);
                col = new DataColumn("Version", typeof(string));
                col.Caption = LanguagePack.Instance.Translate("General_SelectDatabase_Column_Version");
                table.Columns.Add(col);
                table.EndInit();

                foreach (DatabaseInfo db in dbs)
                {
                    DataRow row = table.NewRow();
                    row.BeginEdit();
                    row["Virtual Name"] = db.VirtualName;
                    row["DatabaseName"] = db.DatabaseName;
                    row["Version"] = db.Version;
                    row.EndEdit();
                    table.Rows.Add(row);
                }

                grdDatabaseList.DataSource = table;
                grdDatabaseList.Visible = true;
                lblMessage.Visible = false;

                // Focused-row highlighting stays off after a load so that no row looks chosen
                // until the first click turns it back on.
                gridView1.OptionsSelection.EnableAppearanceFocusedRow = false;

                // Rows are shown in descending order of database name.
                gridView1.Columns["DatabaseName"].SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
            }

            NotifyLoadFinished();
            
            UpdateMouseIcon(Cursors.Default);
        }

        /// <summary>
        /// Returns null when the grid's first view has no rows, an empty string when rows exist but
        /// none is selected, and otherwise the selected database names joined by semicolons.
        /// </summary>
        private string GetSelectedDatabases()
        {
            if (grdDatabaseList.Views[0].RowCount == 0)
            {
                // No databases in the list, return null
                return null;
            }
            
            string strDatabaseNames = string.Empty;
            int[] rows = gridView1.GetSelectedRows();
            for (int i = 0; i < rows.Length; i++)
            {
                // Each name gets a leading separator; for selected rows named Alpha and Beta this
                // builds ";Alpha;Beta", and removing the first character below gives "Alpha;Beta".
                strDatabaseNames += ";" + gridView1.GetRowCellValue(rows[i], "DatabaseName");
            }
            if (!String.IsNullOrEmpty(strDatabaseNames))
            {
                strDatabaseNames = strDatabaseNames.Remove(0, 1);
            }
            return strDatabaseNames;
        }

        /// <summary>
        /// Wired to the view's Click event. An empty result becomes null, so SelectedItem is null
        /// both when the list is empty and when nothing is selected; the click also turns
        /// focused-row highlighting back on.
        /// </summary>
        private void grdDatabaseList_AfterRowActivate(object sender, EventArgs e)
        {
            string strDatabaseNames = GetSelectedDatabases();
            if(strDatabaseNames == string.Empty)
            {
                strDatabaseNames = null;
            }
            SelectedItem = strDatabaseNames;
            gridView1.OptionsSelection.EnableAppearanceFocusedRow = true;
        }

        private void grdDatabaseList_BeforeRowDeactivate(object sender, CancelEventArgs e)
        {
            SelectedItem = null;
        }

        /// <summary>
        /// Wired to both the view's and the grid control's DoubleClick events. Unlike the click
        /// handler, it passes an empty string on unchanged, and it asks the parent to close through
        /// CloseParent.
        /// </summary>
        private void grdDatabaseList_DoubleClick(object sender, EventArgs e)
        {
            SelectedItem = GetSelectedDatabases();

            // Close parent
            CloseParent = true;
        }

    }
}
