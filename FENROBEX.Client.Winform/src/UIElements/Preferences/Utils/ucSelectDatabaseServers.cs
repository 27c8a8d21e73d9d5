/*
 * A user control that lets the user pick a database server from one of two tabbed grids, one
 * listing local engines and one listing network engines, both found through the repository's
 * manager record for the current component. RefreshData loads whichever tab _CurrentTab names, and
 * OnGetData and OnUILoadData both expect that tab as their first parameter. A grid's non-null
 * DataSource marks its tab as loaded, so switching tabs fetches a list only for a tab that has no
 * data yet. SelectedItem is rebuilt from the active grid on click, double click and tab change.
 */
namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraTab;
    using FENROBEX.Client.Winform.UIElements;
    using FENROBEX.Client.Winform.Utils;
    using FENROBEX.Logger;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Network.Database;

    public partial class ucSelectDatabaseServers : ucSelectBase
    {
        /// <summary>
        /// Active tab; starts as LocalServers in the constructor and is changed only by the tab
        /// control's page-changed handler, while RefreshData, GetCurrentGrid and GetCurrentView all
        /// read it.
        /// </summary>
        CurrentTab _CurrentTab;

        public ucSelectDatabaseServers()
        {
            InitializeComponent();
            this._CurrentTab = CurrentTab.LocalServers;
        }

        /// <summary>
        /// Reloads only the active tab, not both.
        /// </summary>
        public override void RefreshData()
        {
            this.LoadData(this._CurrentTab);
        }

        protected override void OnUIBeforeGetData(Progress Progress, params object[] Parameters)
        {
            this.UpdateMouseIcon(Cursors.WaitCursor);
            this.lblDescription.Text = LanguagePack.Instance.Translate("General_SelectDatabaseServers_SearchingDescription");
        }

        /// <summary>
        /// Returns null when the component is null, when no manager record is found, or when the
        /// search fails, and OnUILoadData shows each of these as the error message.
        /// </summary>
        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            CurrentTab lTab = (CurrentTab)Parameters[0];
            try
            {               
                this.UpdateMouseIcon(Cursors.WaitCursor);

                SolsaVelManagerRecord lRepositoryServer = null;
                // For a server record the manager is looked up by PhysicalName first and then by
                // the text of ServerURL; any other non-null component uses its related server's
                // PhysicalName.
                if (this.Component is SolsaVelServerRecord)
                {
                    lRepositoryServer = FENROBEXRepository.Instance.GetManager(this.Component.PhysicalName);
                    if (lRepositoryServer == null)
                        lRepositoryServer = FENROBEXRepository.Instance.GetManager(this.Component.ServerURL.ToString());
                    if (lRepositoryServer == null)
                        return null;
                }
                else if (this.Component != null)
                    lRepositoryServer = FENROBEXRepository.Instance.GetManager(this.Component.RelatedServer.PhysicalName);


                if (lRepositoryServer == null)
                    return null;


                List<DatabaseServerInfo> lReturnValue = null;
                switch (lTab)
                {
                    case CurrentTab.LocalServers:
                        {
                            lReturnValue = FENROBEXRepository.Instance.FindSQLServerLocalEngines(lRepositoryServer.ManagerURL, lRepositoryServer.Binding);
                            break;
                        };

                    case CurrentTab.NetworkServers:
                        {
                            lReturnValue = FENROBEXRepository.Instance.FindSQLServerNetworkEngines(lRepositoryServer.ManagerURL, lRepositoryServer.Binding);
                            break;
                        };

                    default:
                        // An unknown tab value throws here, but the catch below turns it into a
                        // logged error and a null result.
                        throw new NotSupportedException();
                }

                return lReturnValue;
            }
            catch
            {
                // Every failure is logged with the same fixed text, and the exception itself is
                // not recorded.
                Globals.Log.Report(LogType.Error, "Error while searching for available database servers.", "system");
                return null;
            }
            finally
            {
                // Restores the cursor on every path out of the method, including the early null
                // returns.
                this.UpdateMouseIcon(Cursors.Default);
            }
        }

        /// <summary>
        /// Shows the result in the grid and label of the tab the data was fetched for, which
        /// Parameters names; this tab is not read from _CurrentTab.
        /// </summary>
        protected override void OnUILoadData(Progress Progress, object DataObj, params object[] Parameters)
        {
            CurrentTab lTab = (CurrentTab)Parameters[0];
            List<DatabaseServerInfo> lList = DataObj as List<DatabaseServerInfo>;

            this.lblDescription.Text = LanguagePack.Instance.Translate("General_SelectDatabaseServers_TitleDescription");

            
            GridControl lGrid=null;
            GridView lView=null;
            LabelControl lLblMessage=null;
            switch (lTab)
            {
                case CurrentTab.LocalServers:
                    {
                        lGrid = this.grdLocalServers;
                        lView = this.gvLocalServers;
                        lLblMessage = this.lblLocalServersMessage;
                        break;
                    };

                case CurrentTab.NetworkServers:
                    {
                        lGrid = this.grdNetworkServers;
                        lView = this.gvNetworkServers;
                        lLblMessage = this.lblNetworkServersMessage;
                        break;
                    };

                default:
                    throw new NotSupportedException();
            }


            // A null list means the lookup or search failed: a red message replaces the grid. The
            // cleared DataSource keeps IsLoaded false, so the next switch to this tab searches
            // again.
            if (lList == null)
            {
                lLblMessage.Text = LanguagePack.Instance.Translate("General_SelectDatabaseServers_ErrorLocatingDatabaseServers");
                lLblMessage.Appearance.ForeColor = Color.Red;
                lLblMessage.Visible = true;
                lGrid.Visible = false;
                lGrid.DataSource = null;
            }
            else if (lList.Count == 0)
            {
                // An empty list gets a grey message and also clears DataSource, so this tab is
                // likewise searched again when it is next selected.
                lLblMessage.Text = LanguagePack.Instance.Translate("General_SelectDatabaseServers_NoDatabaseServersFound");
                lLblMessage.Appearance.ForeColor = Color.Gray;
                lLblMessage.Visible = true;
                lGrid.Visible = false;
                lGrid.DataSource = null;
            }
            else
            {
                // Two columns: the visible name and the whole DatabaseServerInfo object, which
                // GetSelectedDatabaseServer reads back by the column name "ServerInfo".
                DataTable lTable = new DataTable();
                lTable.BeginInit();
                DataColumn lColumn = new DataColumn("ServerName", typeof(string));
                lColumn.Caption = LanguagePack.Instance.Translate("General_SelectDatabaseServers_Column_ServerName");
                lTable.Columns.Add(lColumn);
                lColumn = new DataColumn("ServerInfo", typeof(DatabaseServerInfo));
                lTable.Columns.Add(lColumn);
                lTable.EndInit();

                foreach (DatabaseServerInfo lDatabase in lList)
                {
                    DataRow lRow = lTable.NewRow();
                    lRow.BeginEdit();
                    lRow["ServerName"] = lDatabase.ServerName;
                    lRow["ServerInfo"] = lDatabase;
                    lRow.EndEdit();
                    lTable.Rows.Add(lRow);
                }

                lGrid.DataSource = lTable;

                lGrid.Visible = true;

                // These column lookups must come after DataSource is assigned, because they rely
                // on the view having created its columns from the bound table.
                lView.Columns["ServerInfo"].Visible = false;

                lLblMessage.Visible = false;

                lView.Columns["ServerName"].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                // Turns off focused-row highlighting on both views until a click on a grid turns
                // it back on for that grid's view.
                this.gvLocalServers.OptionsSelection.EnableAppearanceFocusedRow = false;
                this.gvNetworkServers.OptionsSelection.EnableAppearanceFocusedRow = false;
            }





            // Runs for all three outcomes, so the load is reported finished even after an error.
            this.NotifyLoadFinished();
            this.UpdateMouseIcon(Cursors.Default);
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            this.lblDescription.Text = LanguagePack.Instance.Translate("General_SelectDatabaseServers_TitleDescription");
            this.xtraTabControl1.TabPages[0].Text = LanguagePack.Instance.Translate("General_SelectDatabaseServers_Tab_LocalServers");
            this.xtraTabControl1.TabPages[1].Text = LanguagePack.Instance.Translate("General_SelectDatabaseServers_Tab_NerworkServers");
        }


        /// <summary>
        /// Reads only the first selected row. For example, if GetSelectedRows returns {3}, the
        /// result is the ServerInfo cell of row 3. Returns null when nothing is selected or when
        /// that cell holds no DatabaseServerInfo.
        /// </summary>
        DatabaseServerInfo GetSelectedDatabaseServer()
        {
            GridView lCurrentView = this.GetCurrentView();
            int[] lRowIndexes = null;
            // Comparing the view name gives the same view that GetCurrentView returned.
            if(lCurrentView.Name=="gvLocalServers")
            {
                lRowIndexes = this.gvLocalServers.GetSelectedRows();
            }
            else
            {
                lRowIndexes = this.gvNetworkServers.GetSelectedRows();
            }
            
            if (lRowIndexes.Length == 0)
                return null;

            return lCurrentView.GetRowCellValue(lRowIndexes[0], "ServerInfo") as DatabaseServerInfo;
        }

        /// <summary>
        /// True only when OnUILoadData bound a table, which happens only when at least one server
        /// was found.
        /// </summary>
        bool IsLoaded()
        {
            if (this.GetCurrentGrid().DataSource == null)
                return false;
            else
                return true;
        }

        DevExpress.XtraGrid.GridControl GetCurrentGrid()
        {
            switch (this._CurrentTab)
            {
                case CurrentTab.LocalServers:
                    {
                        return this.grdLocalServers;
                    };

                case CurrentTab.NetworkServers:
                    {
                        return this.grdNetworkServers;
                    };

                default:
                    throw new NotSupportedException();
            }
        }

        GridView GetCurrentView()
        {
            switch (this._CurrentTab)
            {
                case CurrentTab.LocalServers:
                    {
                        return this.gvLocalServers;
                    };

                case CurrentTab.NetworkServers:
                    {
                        return this.gvNetworkServers;
                    };

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Attached to the grid's Click event. It takes the clicked selection as the result and
        /// restores the focused-row highlight that OnUILoadData turned off.
        /// </summary>
        private void grdLocalServers_AfterRowActivate(object sender, EventArgs e)
        {
            this.SelectedItem = this.GetSelectedDatabaseServer();
            this.gvLocalServers.OptionsSelection.EnableAppearanceFocusedRow = true;
        }

        private void grdLocalServers_BeforeRowDeactivate(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SelectedItem = null;
        }

        private void grdNetworkServers_AfterRowActivate(object sender, EventArgs e)
        {
            this.SelectedItem = this.GetSelectedDatabaseServer();
            this.gvNetworkServers.OptionsSelection.EnableAppearanceFocusedRow = true;
        }

        private void grdNetworkServers_BeforeRowDeactivate(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SelectedItem = null;
        }

        /// <summary>
        /// Page index 0 maps to LocalServers and any other index to NetworkServers, which matches
        /// the enum values.
        /// </summary>
        private void xtraTabControl1_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            if (this.xtraTabControl1.SelectedTabPageIndex == 0)
            {
                this._CurrentTab = CurrentTab.LocalServers;
            }
            else
            {
                this._CurrentTab = CurrentTab.NetworkServers;
            }

            // A loaded tab keeps its grid selection, so switching back restores the earlier choice
            // as SelectedItem.
            if (this.IsLoaded())
            {
                this.SelectedItem = this.GetSelectedDatabaseServer();
            }
            else
            {
                this.SelectedItem = null;
                // Skips starting a second load while one is already running. In that case this tab
                // stays empty until it is selected again or refreshed.
                if (this.IsLoadingData == false)
                {
                    this.NotifyLoadStarted();
                    this.RefreshData();
                }
            };
        }

        /// <summary>
        /// Sets CloseParent even when no row is selected, so the result can be null.
        /// </summary>
        private void grdLocalServers_DoubleClick(object sender, EventArgs e)
        {
            this.SelectedItem = this.GetSelectedDatabaseServer();
            this.CloseParent = true;
        }

        private void grdNetworkServers_DoubleClick(object sender, EventArgs e)
        {
            this.SelectedItem = this.GetSelectedDatabaseServer();
            this.CloseParent = true;
        }

        /// <summary>
        /// Values match the tab page order, index 0 for local and 1 for network, which the
        /// page-changed handler relies on.
        /// </summary>
        enum CurrentTab
        {
            LocalServers = 0,
            NetworkServers = 1
        }
    }
}
