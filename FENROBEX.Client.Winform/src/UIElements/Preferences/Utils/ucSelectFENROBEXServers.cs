/*
 * Lets the user view and edit a list of server URLs in a one-column grid. LoadData copies the URL
 * collection stored in application settings into a DataTable, binds it to the grid, sorts it
 * descending and then reports completion through the base class. Any cell edit raises
 * eGridValuesChanged. ServersUrls rebuilds the list from the grid's rows, so it reflects edits,
 * additions and deletions made in the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Properties;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    public partial class ucSelectFENROBEXServers : ucSelectBase
    {
        /// <summary>
        /// Constructeur.
        /// </summary>
        public ucSelectFENROBEXServers()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Positionne le source des FENROBEX disponibles.
        /// </summary>
        public void LoadData()
        {
            StringCollection serversURLs = Settings.Default.ServersURLs;

            // initialisation du datatable
            DataTable dataFENROBEXSources = new DataTable();
            dataFENROBEXSources.BeginInit();

            DataColumn colName = new DataColumn("Server", typeof(string));
            colName.Caption = LanguagePack.Instance.Translate("SelectFENROBEXServers_Grid_Column_Servers");

            dataFENROBEXSources.Columns.Add(colName);
            dataFENROBEXSources.EndInit();

            // A null settings value leaves the table empty, so the grid shows only its new-item
            // row at the bottom.
            if (serversURLs != null)
            {
                DataRow newRow;
                foreach (string serverURL in serversURLs)
                {
                    newRow = dataFENROBEXSources.NewRow();
                    newRow.BeginEdit();
                    newRow["Server"] = serverURL;
                    newRow.EndEdit();

                    dataFENROBEXSources.Rows.Add(newRow);
                }
            }

            // mise à jour des colonnes de la grille
            grdServersList.DataSource = dataFENROBEXSources;
            grdServersList.Visible = true;

            gvServerList.OptionsSelection.EnableAppearanceFocusedRow = false;
            // The "Server" grid column exists only after the DataTable is bound on the lines
            // above, so this must come after the binding.
            gvServerList.Columns["Server"].SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
            
            NotifyLoadFinished();
        }

        protected override void OnUILoadLanguage()
        {
            
            base.OnUILoadLanguage();

            lblDescription.Text = LanguagePack.Instance.Translate("SelectFENROBEXServers_Description");
        }

        /// <summary>
        /// Raised for every committed cell edit, including the first value typed into a new row.
        /// </summary>
        private void gridView1_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            NotifyGridValuesChanged();
        }

        public List<string> ServersUrls
        {
            get
            {
                List<string> urls = new List<string>();
                // Indices follow the grid's visual order, so the result keeps the descending sort:
                // for "alpha" and "beta", "beta" comes first.
                for (int i = 0; i < gvServerList.RowCount; i++)
                {
                    DataRow row = gvServerList.GetDataRow(i);
                    if (row != null)
                    {
                        // A DBNull cell yields null through "as", so blank and empty cells are
                        // both skipped.
                        string url = row["Server"] as string;
                        if (!String.IsNullOrEmpty(url))
                        {
                            urls.Add(url);
                        }
                    }
                }
                return urls;
            }
        }

        public delegate void NotifyGridValuesChanged__delegate();
        public event NotifyGridValuesChanged__delegate eGridValuesChanged;

        private void NotifyGridValuesChanged()
        {
            // With no subscriber, the edit is simply not reported.
            if (eGridValuesChanged != null)
                eGridValuesChanged();
        }
    }
}
