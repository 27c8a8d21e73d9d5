/*
 * Shows the details of one server that is about to be removed and carries out the removal. The
 * language hook puts translated text on the labels. The data hooks fill the ID and name at once,
 * then fetch the database server and database name. The remove-database checkbox is disabled
 * before that fetch and enabled again only when both values arrive. RemoveServer reads the two
 * checkbox choices on the UI thread and passes them to background work. That work deletes the
 * server through its manager, then drops it from the repository and configuration.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Server;
using FENROBEX.Logger;
using System.ComponentModel;
using System.Drawing;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucRemoveLocalServer : ucCompStatusBase
    {
        #region c'tor
        public ucRemoveLocalServer()
            : base()
        {
            InitializeComponent();
        }
        #endregion

        #region UI Initialization
        /// <summary>
        /// Replaces the designer's English captions with translated text. Field labels and checkbox
        /// captions get a trailing colon appended.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_Description");
            txtSiteToRemoveTitle.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_SiteToRemoveTitle");
            lblPhysicalName.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_PhysicalName") + ":";
            lblVirtualName.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_VirtualName") + ":";
            lblDatabaseServerName.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_DatabaseServerName") + ":";
            lblDatabaseName.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_DatabaseName") + ":";
            chkRemoveDatabase.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_RemoveDatabase") + ":";
            lblRemoveDatabaseDesc.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_RemoveDatabaseDescription");
            chkDeleteBaseDirectory.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_DeleteBaseDirectory") + ":";
            lblDeleteBaseDirectoryDesc.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_DeleteBaseDirectoryDescription");
        }

        /// <summary>
        /// If the record is not a server record, or the status lookup fails, txtVirtualName keeps
        /// whatever text it already had. Removing the database stays disabled until OnUILoadData
        /// confirms that database details exist.
        /// </summary>
        protected override void OnUIBeforeGetData(Progress Progress, SolsaVelRecord Component)
        {
            txtPhysicalName.Text = Component.PhysicalName;
            if (Component is SolsaVelServerRecord)
            {
                object val = null;
                if ((Component as SolsaVelServerRecord).TryGetStatus(ServerParameter.ServerName, out val))
                    txtVirtualName.Text = val.ToString();
            }
            chkRemoveDatabase.Enabled = false;
        }

        /// <summary>
        /// Asks for just the two database parameters. The `as` cast means this needs Component to
        /// be a SolsaVelServerRecord.
        /// </summary>
        protected override object OnGetData(Progress Progress, SolsaVelRecord Component)
        {
            return (Component as SolsaVelServerRecord).GetServerStatus(
                    new HashSet<ServerParameter>()
                            {
                                ServerParameter.DataBaseServer,
                                ServerParameter.DatabaseName
                            }
                );
        }

        protected override void OnUILoadData(Progress Progress, object Data, SolsaVelRecord Component)
        {
            var dic = Data as Dictionary<ServerParameter, object>;
            // Both keys must be present for the database option to be offered. If either is
            // missing, both values show no data and the checkbox stays disabled. The values are
            // cast to string.
            if ((dic != null) && (dic.ContainsKey(ServerParameter.DataBaseServer)) && (dic.ContainsKey(ServerParameter.DatabaseName)))
            {
                SetLableValue(txtDatabaseServerName, (string)dic[ServerParameter.DataBaseServer]);
                SetLableValue(txtDatabaseName, (string)dic[ServerParameter.DatabaseName]);

                // Sets the description back to gray normal text, because an earlier load may have
                // left the red warning there.
                SetLableValue(lblRemoveDatabaseDesc, FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_RemoveDatabaseDescription"), Color.Gray);
                chkRemoveDatabase.Enabled = true;

            }
            else
            {
                SetLableNoData(txtDatabaseServerName);
                SetLableNoData(txtDatabaseName);
                SetLableValue(lblRemoveDatabaseDesc, FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveServer_RemoveDatabaseNotAvailableWarning"), Color.Red);
                chkRemoveDatabase.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// Holds the values captured on the UI thread, so the background work never reads controls
        /// directly.
        /// </summary>
        private class BackgroundArgs : BackgroundArgsBase
        {
            public string CompPhysicalName;
            public bool DeleteBaseDirectory;
            public bool RemoveDatabase;
        }
        /// <summary>
        /// Remove current server from repository and optionally delete its database and folder
        /// </summary>
        public void RemoveServer()
        {
            var args = new BackgroundArgs();
            args.ThreadName = "RemoveServer";
            var server = Component as SolsaVelServerRecord;
            // For the default server, the key used to find and remove it is its URL string rather
            // than its physical name.
            if (Component.PhysicalName == Globals.Default_Server)
                args.CompPhysicalName = server.ServerURL.ToString();
            else
                args.CompPhysicalName = Component.PhysicalName;
            args.DeleteBaseDirectory = chkDeleteBaseDirectory.Checked;
            args.RemoveDatabase = chkRemoveDatabase.Checked;
            // Locks both choices once they are captured, so the screen keeps matching what the
            // background work was told to do.
            chkDeleteBaseDirectory.Enabled = false;
            chkRemoveDatabase.Enabled = false;
            DoBackgroundWork(args, false);
        }

        /// <summary>
        /// Each path sets e.Result. A server that can no longer be found counts as success after
        /// its repository entry is removed. A failed delete or any exception gives false and shows
        /// a message.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            var CompPhysicalName = ((BackgroundArgs)e.Argument).CompPhysicalName;
            bool DeleteBaseDirectory = ((BackgroundArgs)e.Argument).DeleteBaseDirectory;
            bool RemoveDatabase = ((BackgroundArgs)e.Argument).RemoveDatabase;
            UpdateMouseIcon(Cursors.WaitCursor);
            try
            {
                var server = FENROBEXRepository.Instance.GetServer(CompPhysicalName);
                if (server == null)   // server was removed from location
                {
                    // remove server from Repository
                    FENROBEXRepository.Instance.RemoveComponentFromRepository(CompPhysicalName, CompPhysicalName);
                    e.Result = true;
                    return;
                }
                // Looks up the manager by the found server's own PhysicalName, which can differ
                // from CompPhysicalName when the default server was keyed by URL.
                var manager = FENROBEXRepository.Instance.GetManager(server.PhysicalName);
                if (!manager.DeleteServer(RemoveDatabase, DeleteBaseDirectory))
                {
                    // error
                    e.Result = false;
                    ShowMessage(this.LanguageManager.Translate("Server_RemoveServer_ErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    // remove it from repository and from configuration
                    FENROBEXRepository.Instance.RemoveServerFromConfigurationAndRepository(CompPhysicalName);
                    e.Result = true;
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Report(LogType.Error, "Error while trying to delete server " + CompPhysicalName, "system");
                ShowMessage(ex.Message);
                e.Result = false;
            }
            finally
            {
                // Runs on every path, including the early return for a missing server, so the wait
                // cursor never stays on.
                UpdateMouseIcon(Cursors.Default);
            }
        }
    }
}
