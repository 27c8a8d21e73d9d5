/*
 * Shows a node's ID, name and database details, then removes the node from its server on a
 * background thread, optionally removing its database and deleting its directory. Loading is split
 * across overrides: OnUIBeforeGetData fills what the record already holds, OnGetData asks the node
 * for its database server name and database name, and OnUILoadData turns that dictionary into
 * labels and the database checkbox state. RemoveNode copies the checkbox choices into
 * BackgroundArgs, and OnDoBackgroundWork asks the related server to remove the component and, on
 * success, drops it from the repository.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;
using System.ComponentModel;
using FENROBEX.Server.Common.Node;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using FENROBEX.Logger;
using System.Data.SqlClient;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucRemoveLocalNode : ucCompStatusBase
    {
        /// <summary>
        /// Holds the values the worker needs, copied from the controls on the UI thread so the
        /// worker reads only this object.
        /// </summary>
        private class BackgroundArgs : ucBase.BackgroundArgsBase
        {
            public string CompPhysicalName;
            public bool DeleteBaseDirectory;
            public bool RemoveDatabase;
        }

        public ucRemoveLocalNode()
        {
            InitializeComponent();
        }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguagePack.Instance.Translate("Server_RemoveNode_Description");
            txtNodeToRemoveTitle.Text = LanguagePack.Instance.Translate("Server_RemoveNode_NodeToRemoveTitle");
            // The colon is appended to each translated caption, matching the designer defaults
            // such as "ID:".
            lblPhysicalName.Text = LanguagePack.Instance.Translate("Server_RemoveNode_PhysicalName") + ":";
            lblVirtualName.Text = LanguagePack.Instance.Translate("Server_RemoveNode_VirtualName") + ":";
            lblDatabaseServerName.Text = LanguagePack.Instance.Translate("Server_RemoveNode_DatabaseServerName") + ":";
            lblDatabaseName.Text = LanguagePack.Instance.Translate("Server_RemoveNode_DatabaseName") + ":";
            chkRemoveDatabase.Text = LanguagePack.Instance.Translate("Server_RemoveNode_RemoveDatabase") + ":";
            lblRemoveDatabaseDesc.Text = LanguagePack.Instance.Translate("Server_RemoveNode_RemoveDatabaseDescription");
            chkDeleteBaseDirectory.Text = LanguagePack.Instance.Translate("Server_RemoveNode_DeleteBaseDirectory") + ":";
            lblDeleteBaseDirectoryDesc.Text = LanguagePack.Instance.Translate("Server_RemoveNode_DeleteBaseDirectoryDescription");
        }

        protected override void OnUIBeforeGetData(Progress Progress, SolsaVelRecord Component)
        {
            txtPhysicalName.Text = Component.PhysicalName;

            object vname;
            // The name is shown only for a node record with a VirtualName status; otherwise the
            // label keeps its "..." placeholder.
            if ((Component is SolsaVelNodeRecord) && (((SolsaVelNodeRecord)Component).TryGetStatus(NodeParameter.VirtualName, out vname)))
            {
                txtVirtualName.Text = vname.ToString();
            }

            // Stays disabled until OnUILoadData finds both database values.
            chkRemoveDatabase.Enabled = false;
        }

        protected override object OnGetData(Progress Progress, SolsaVelRecord Component)
        {
            HashSet<NodeParameter> p = new HashSet<NodeParameter>();
            p.Add(NodeParameter.DatabaseServerName);
            p.Add(NodeParameter.DatabaseName);
            // Assumes Component is a SolsaVelNodeRecord; any other record makes this cast throw.
            return ((SolsaVelNodeRecord)Component).GetNodeStatus(p);
        }

        protected override void OnUILoadData(Progress Progress, object Data, SolsaVelRecord Component)
        {
            // Both keys are required, so a reply holding only one of them takes the no-data
            // branch.
            Dictionary<NodeParameter, object> statuses = Data as Dictionary<NodeParameter, object>;
            if ((statuses.ContainsKey(NodeParameter.DatabaseServerName)) && (statuses.ContainsKey(NodeParameter.DatabaseName)))
            {
                SetLableValue(txtDatabaseServerName, statuses[NodeParameter.DatabaseServerName].ToString());
                SetLableValue(txtDatabaseName, statuses[NodeParameter.DatabaseName].ToString());
                SetLableValue(lblRemoveDatabaseDesc,
                    LanguagePack.Instance.Translate("Server_RemoveNode_RemoveDatabaseDescription"), Color.Gray);
                chkRemoveDatabase.Enabled = true;
            }
            else
            {
                SetLableNoData(txtDatabaseServerName);
                SetLableNoData(txtDatabaseName);
                // A red warning replaces the gray description when either value is missing.
                SetLableValue(lblRemoveDatabaseDesc,
                    LanguagePack.Instance.Translate("Server_RemoveNode_RemoveDatabaseNotAvailableWarning"), Color.Red);
                chkRemoveDatabase.Enabled = false;
            }
        }


        public void RemoveNode()
        {
            ucRemoveLocalNode.BackgroundArgs args = new ucRemoveLocalNode.BackgroundArgs();
            args.ThreadName = "RemoveNode";
            args.CompPhysicalName = this.Component.PhysicalName;
            args.DeleteBaseDirectory = chkDeleteBaseDirectory.Checked;
            args.RemoveDatabase = chkRemoveDatabase.Checked;

            // Locks both choices for the duration of the removal, since their values were already
            // captured in args.
            chkDeleteBaseDirectory.Enabled = false;
            chkRemoveDatabase.Enabled = false;

            DoBackgroundWork(args, false);
        }

        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            // The outer finally restores the default cursor on every path, including the early
            // returns and exceptions below.
            UpdateMouseIcon(System.Windows.Forms.Cursors.WaitCursor);

            string thisCompPhysicalName = ((BackgroundArgs)e.Argument).CompPhysicalName;
            bool thisDeleteBaseDirectory = ((BackgroundArgs)e.Argument).DeleteBaseDirectory;
            bool thisRemoveDatabase = ((BackgroundArgs)e.Argument).RemoveDatabase;
            try
            {
                try
                {
                    SolsaVelServerRecord srv = Component.RelatedServer;

                    // With no related server, the method returns without setting e.Result, so it
                    // stays null rather than true or false.
                    if (srv == null)
                        return;

                    // RemoveComponent takes the database flag before the directory flag, the
                    // reverse of the order in which they are read above.
                    if (!srv.RemoveComponent(thisCompPhysicalName, thisRemoveDatabase, thisDeleteBaseDirectory))
                    {
                        e.Result = false;
                        ShowMessage(LanguageManager.Translate("Server_RemoveNode_ErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // The repository entry is removed only after the server reports success, so a
                    // failed removal leaves it in place.
                    FENROBEXRepository.Instance.RemoveComponentFromRepository(srv.PhysicalName, thisCompPhysicalName);
                    e.Result = true;
                }
                catch (Exception ex)
                {
                    // The log entry records only the node name; the exception message goes to the
                    // user through ShowMessage.
                    Globals.Log.Report(LogType.Error, "Error while trying to delete node " + thisCompPhysicalName,
                        "system");
                    ShowMessage(ex.Message);
                    e.Result = false;
                }
            }
            finally
            {
                UpdateMouseIcon(System.Windows.Forms.Cursors.Default);
            }
        }
    }
}
