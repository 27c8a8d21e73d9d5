/*
 * Shows a confirmation panel for removing one site and then removes it through the site's related
 * server. OnUIBeforeGetData fills in what the record already holds, OnGetData asks the site for
 * its database server name and database name, and OnUILoadData shows them and decides whether the
 * remove-database option may be used. RemoveSite copies the two checkbox choices into a
 * BackgroundArgs object, locks both checkboxes and starts the background work. OnDoBackgroundWork
 * calls RemoveComponent on the server and drops the site from FENROBEXRepository only when that
 * call reports success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraEditors;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Site;
using System.ComponentModel;



namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// UC to remove an existing site.
    /// </summary>
    public partial class ucRemoveLocalSite : ucCompStatusBase
    {
        /// <summary>
        /// Holds the values the background work needs, copied when RemoveSite runs, so
        /// OnDoBackgroundWork reads only these values and never the controls.
        /// </summary>
        private class BackgroundArgs : ucBase.BackgroundArgsBase
        {
            public string      CompPhysicalName;
            public bool        DeleteBaseDirectory;
            public bool        RemoveDatabase;
        }

        public ucRemoveLocalSite()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A method that is called when the UI should load the language pack
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblDescription.Text                 = LanguagePack.Instance.Translate("Server_RemoveSite_Description");
            txtSiteToRemoveTitle.Text           = LanguagePack.Instance.Translate("Server_RemoveSite_SiteToRemoveTitle");
            lblPhysicalName.Text                = LanguagePack.Instance.Translate("Server_RemoveSite_PhysicalName")     + ":";
            lblVirtualName.Text                 = LanguagePack.Instance.Translate("Server_RemoveSite_VirtualName")      + ":";
            lblDatabaseServerName.Text          = LanguagePack.Instance.Translate("Server_RemoveSite_DatabaseServerName")+ ":";
            lblDatabaseName.Text                = LanguagePack.Instance.Translate("Server_RemoveSite_DatabaseName")      + ":";
            chkRemoveDatabase.Text              = LanguagePack.Instance.Translate("Server_RemoveSite_RemoveDatabase")    + ":";
            lblRemoveDatabaseDesc.Text          = LanguagePack.Instance.Translate("Server_RemoveSite_RemoveDatabaseDescription");
            chkDeleteBaseDirectory.Text         = LanguagePack.Instance.Translate("Server_RemoveSite_DeleteBaseDirectory") + ":";
            lblDeleteBaseDirectoryDesc.Text     = LanguagePack.Instance.Translate("Server_RemoveSite_DeleteBaseDirectoryDescription");

        }

        protected override void OnUIBeforeGetData(Progress Progress, SolsaVelRecord Component)
        {
            txtPhysicalName.Text = Component.PhysicalName;
            // Only site records carry a virtual name; for other records the label keeps its
            // designer text of "...".
            if (Component is SolsaVelSiteRecord)
            {
                object vCompVirtualName;
                ((SolsaVelSiteRecord)Component).TryGetStatus(SiteParameter.Name, out vCompVirtualName);
                // When no name status is returned, the label keeps whatever text it had before.
                if (vCompVirtualName != null)
                {
                    txtVirtualName.Text = vCompVirtualName.ToString();
                }
            }
            // The option stays off until OnUILoadData has received both database fields.
            chkRemoveDatabase.Enabled = false;
        }

        protected override object OnGetData(Progress Progress, SolsaVelRecord Component)
        {
            HashSet<SiteParameter> vStatusParameters = new HashSet<SiteParameter>();
            vStatusParameters.Add(SiteParameter.DatabaseServerName);
            vStatusParameters.Add(SiteParameter.DatabaseName);

            // Only the two database fields are asked for; OnUILoadData checks for both keys.
            return ((SolsaVelSiteRecord)Component).GetSiteStatus(vStatusParameters);
        }

        protected override void OnUILoadData(Progress Progress, object Data, SolsaVelRecord Component)
        {
            Dictionary<SiteParameter, object> vParameters = Data as Dictionary<SiteParameter, object>;

            // Both keys must be present. Data that is not a Dictionary<SiteParameter, object>
            // becomes null through "as" and takes the else branch.
            if ((vParameters != null) && (vParameters.ContainsKey(SiteParameter.DatabaseServerName)) && 
                                         (vParameters.ContainsKey(SiteParameter.DatabaseName       )))
            {
                SetLableValue(txtDatabaseServerName, (string) vParameters[(SiteParameter.DatabaseServerName)]);
                SetLableValue(txtDatabaseName      , (string) vParameters[(SiteParameter.DatabaseName)]);
                // Sets the gray description again, because an earlier load may have left the red
                // warning on this label.
                SetLableValue(lblRemoveDatabaseDesc, LanguagePack.Instance.Translate("Server_RemoveSite_RemoveDatabaseDescription"), Color.Gray);
                chkRemoveDatabase.Enabled = true;
            }
            else
            {
                SetLableNoData(txtDatabaseServerName);
                SetLableNoData(txtDatabaseName);
                // Without database details the checkbox is disabled, so its Checked value, true
                // from the designer, is still read as is by RemoveSite.
                SetLableValue(lblRemoveDatabaseDesc, LanguagePack.Instance.Translate("Server_RemoveSite_RemoveDatabaseNotAvailableWarning"), Color.Red);
                chkRemoveDatabase.Enabled = false;
            }
        }

        /// <summary>
        /// Removes the local site 
        /// </summary>
        public void RemoveSite()
        {
            //** -- Get the site parameters --**
            BackgroundArgs vArgs                 = new BackgroundArgs();
            vArgs.ThreadName                     = "RemoveSite";
            vArgs.CompPhysicalName               = Component.PhysicalName;
            vArgs.DeleteBaseDirectory            = chkDeleteBaseDirectory.Checked;
            // The checkbox states are read here, before both are disabled below, so the user's
            // choice is kept even though the controls lock.
            vArgs.RemoveDatabase                 = chkRemoveDatabase.Checked;

            chkDeleteBaseDirectory.Enabled       = false;
            chkRemoveDatabase.Enabled            = false;

            // The work runs in OnDoBackgroundWork, which receives vArgs as e.Argument.
            DoBackgroundWork(vArgs, false);
        }

        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            //**-- Get arguments --**
            string vCompPhysicalName    = ((BackgroundArgs)e.Argument).CompPhysicalName;
            bool   vDeleteBaseDirectory = ((BackgroundArgs)e.Argument).DeleteBaseDirectory;
            bool   vRemoveDatabase      = ((BackgroundArgs)e.Argument).RemoveDatabase;


            //** -- Notify UI -- **
            UpdateMouseIcon(Cursors.WaitCursor);

            //** -- Start Background Work -- **
            try
            {
                SolsaVelServerRecord vComponentServerRecord = this.Component.RelatedServer;
                if (vComponentServerRecord == null)
                {
                    // With no related server the method returns without setting e.Result and
                    // without showing a message; the finally block still restores the cursor.
                    return;
                }
                
                // Passes the physical name together with both choices; a false return means the
                // server did not remove the site.
                bool vRemoveSiteResult = vComponentServerRecord.RemoveComponent(vCompPhysicalName, vRemoveDatabase, vDeleteBaseDirectory);
                if (!vRemoveSiteResult)
                {    
                    e.Result = false;
                    ShowMessage(LanguageManager.Translate("Server_RemoveSite_ErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The site is removed from the local repository only after the server confirms the
                // removal, so a failed removal leaves the repository entry in place.
                FENROBEXRepository.Instance.RemoveComponentFromRepository(vComponentServerRecord.PhysicalName, vCompPhysicalName);
                e.Result = true;

            }
            catch (Exception vException)
            {
                // Any exception, including one from the repository call, is logged, its message is
                // shown to the user, and the result becomes false.
                Globals.Log.Report(LogType.Error, "Error while trying to delete site " + vCompPhysicalName, "system");
                ShowMessage(vException.Message);
                e.Result = false;
            }
            finally
            {
                //** -- Notify UI -- **
                UpdateMouseIcon(Cursors.Default);
            }
        }
    }
}
