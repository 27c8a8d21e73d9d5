/*
 * Lets the user pick a database engine, enter a server name, user name and password, and test that
 * connection through a manager found from the parent record. Each user edit to a text field runs
 * EvalTestEngineButtonState and raises the fields-filled event. FillDatabaseEngineData sets the
 * fields with _IgnoreControlEvents raised, so those handlers return early. The test runs on
 * bgwTestDBEngine with a snapshot of the fields; its completion handler re-enables the buttons and
 * raises the tested and operation-complete events. Preset buttons and checkboxes fill credentials,
 * and the save checkbox writes or resets the stored application settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Server.Common.Network;
using FENROBEX.Logger;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    public partial class ucDBEngineDetails : ucBase
    {
        #region Arguments
        /// <summary>
        /// Carries copies of the three text values into DoWork, which runs on a worker thread where
        /// the WinForms controls should not be read.
        /// </summary>
        private class TestEngineArgs : BackgroundArgsBase
        {
            public String DatabaseServerName;
            public String DatabaseUserName;
            public String DatabasePassword;
        }
        #endregion

        #region Delegate
        /// <summary>
        /// Raised once per finished engine test; Result is null when the worker threw, otherwise
        /// the worker's result (true, false or null).
        /// </summary>
        public delegate void NotifyOperationComplete__delegate(Object Result, Boolean IsCancelled, Exception Error, String Message);
        public event NotifyOperationComplete__delegate eOperationComplete;

        /// <summary>
        /// Raised after each user edit of a text field; true only when all three fields are
        /// non-blank after trimming.
        /// </summary>
        public delegate void NotifyDBEngineFieldsAreFilled__delegate(Boolean areFilled);
        public event NotifyDBEngineFieldsAreFilled__delegate eDBEngineFieldsAreFilled;

        /// <summary>
        /// Raised after each test with true only when the worker finished without error or
        /// cancellation and returned Boolean true.
        /// </summary>
        public delegate void NotifyDBengineIsTested__delegate(Boolean isTested);
        public event NotifyDBengineIsTested__delegate eDBengineIsTested;
        #endregion

        #region Private Member
        /// <summary>
        /// DoWork reads this on the worker thread to choose the manager, so it is expected to be
        /// set before Test is clicked.
        /// </summary>
        private SolsaVelRecord _ParentComponent;
        /// <summary>
        /// While true, the three text ValueChanged handlers return at once, so programmatic fills
        /// do not re-run button and notification logic.
        /// </summary>
        private Boolean _IgnoreControlEvents;
        #endregion

        #region Public Properties
        public SolsaVelRecord ParentComponent { get { return _ParentComponent; } set { _ParentComponent = value; } }

        /// <summary>
        /// Returns the raw text, untrimmed, as typed or filled.
        /// </summary>
        public String ServerEngine { get { return this.txtDatabaseServerName.Text; } }

        public String Username { get { return this.txtDatabaseUserName.Text; } }

        public String Password { get { return this.txtDatabasePassword.Text; } }

        #endregion

        public ucDBEngineDetails()
        {
            InitializeComponent();
            cboDatabaseEngine.Properties.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("key"));

            // A one-row table, so "SQL Server" is the only engine the lookup offers, and it is
            // selected below.
            System.Data.DataTable dt = new System.Data.DataTable("DatabaseEngine");
            dt.Columns.Add("Key", typeof(String));
            dt.Rows.Add(new object[] { "SQL Server" });
            cboDatabaseEngine.Properties.DataSource = dt;
            cboDatabaseEngine.Properties.ValueMember = "Key";

            // The install button is disabled when a SQL instance with this name already exists on
            // the machine.
            if (SQLServerInstaller.IsSQLInstanceExists("FENROBEX")) { cmdSQLExpressInstall.Enabled = false; }          

            cboDatabaseEngine.EditValue = "SQL Server";
            cboDatabaseEngine.Focus();
        }

        #region Form Events
        /// <summary>
        /// Starting with three empty fields leaves the Test button disabled until the user fills
        /// all of them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.txtDatabasePassword.Text = String.Empty;
            this.txtDatabaseServerName.Text = String.Empty;
            this.txtDatabaseUserName.Text = String.Empty;
            EvalTestEngineButtonState();
        }

        protected override void OnUILoadLanguage()
        {
            this.grpDatabaseEngine.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_Group");
            this.cmdSQLExpressInstall.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_Cmd_SQLExpress");
            // The label texts get a trailing colon after translation; button and checkbox texts do
            // not.
            this.lblSelectDatabaseEngine.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_SelectDatabaseEngine") + ":";
            this.lblDatabaseServerName.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_DatabaseServerName") + ":";
            this.lblDatabaseUserName.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_Username") + ":";
            this.lblDatabasePassword.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_Password") + ":";
            this.cmdTestEngine.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_Cmd_Test");
            this.chkSaveSettings.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_Checkbox_SaveSettings");
            this.chkSetDefaultCredentials.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("DBEngineData_Checkbox_SetDefaultCredentials");
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Fills fixed values; the server here is plain "localhost", unlike the named instance used
        /// by the default-credentials checkbox.
        /// </summary>
        public void FillUpUserFields() 
        {
            this.txtDatabaseServerName.Text = "localhost";
            this.txtDatabaseUserName.Text = "sa";
            this.txtDatabasePassword.Text = "DEFAULT_SA_PASSWORD";           
        }

        /// <summary>
        /// Checks the engine, server, user and password in that order and shows a message for the
        /// first failure only; for example a server name of "   " trims to empty, so the server
        /// error is shown and false is returned.
        /// </summary>
        public Boolean ValidateUserFields() 
        {            
            Boolean isValid = true;
            String err = String.Empty;

            // Only an empty-string engine fails here; a null EditValue skips this check and moves
            // on to the text fields.
            if (this.cboDatabaseEngine.EditValue != null && ((String)this.cboDatabaseEngine.EditValue) == "")
            {
                err = LanguageManager.Translate("DBEngineData_ServerEngineErrMsg");
                isValid = false;
            }            
            else if (String.IsNullOrEmpty(this.txtDatabaseServerName.Text.Trim()))
            {
                err = LanguageManager.Translate("DBEngineData_ServerNameErrMsg");
                isValid = false;
            }
            else if (String.IsNullOrEmpty(this.txtDatabaseUserName.Text.Trim()))
            {
                err = LanguageManager.Translate("DBEngineData_UsernameErrMsg");
                isValid = false;
            }
            else if (String.IsNullOrEmpty(this.txtDatabasePassword.Text.Trim()))
            {
                err = LanguageManager.Translate("DBEngineData_PasswordErrMsg");
                isValid = false;
            }

            if (!isValid)
            {
                MessageBox.Show(this, err, String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            return isValid;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Whitespace-only text counts as empty, so "  " in any field keeps Test disabled.
        /// </summary>
        private void EvalTestEngineButtonState()
        {
            if (String.IsNullOrEmpty(this.txtDatabaseServerName.Text.Trim()) || String.IsNullOrEmpty(this.txtDatabaseUserName.Text.Trim()) || String.IsNullOrEmpty(this.txtDatabasePassword.Text.Trim()))
            {
                this.cmdTestEngine.Enabled = false;
            }
            else
            {
                this.cmdTestEngine.Enabled = true;
            }
        }
    
        /// <summary>
        /// The flag stays raised while all three fields are set, so the ValueChanged handlers skip,
        /// and finally clears it even if a setter throws.
        /// </summary>
        private void FillDatabaseEngineData(String DatabaseServerName, String DatabaseUserName, String DatabasePassword)
        {
            try
            {
                this._IgnoreControlEvents = true;

                this.txtDatabaseServerName.Text = DatabaseServerName;
                this.txtDatabaseUserName.Text = DatabaseUserName;
                this.txtDatabasePassword.Text = DatabasePassword;

            }
            finally
            {
                this._IgnoreControlEvents = false;
            }
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Checking fills the named local instance with fixed credentials; unchecking clears all
        /// three fields.
        /// </summary>
        private void chkSetDefaultCredentials_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSetDefaultCredentials.Checked)
            {
                this.txtDatabaseServerName.Text = "localhost\\FENROBEX";
                this.txtDatabaseUserName.Text = "sa";
                this.txtDatabasePassword.Text = "DEFAULT_SA_PASSWORD";
            }
            else {
                this.txtDatabaseServerName.Text = string.Empty;
                this.txtDatabaseUserName.Text = string.Empty;
                this.txtDatabasePassword.Text = string.Empty;
            }
        }

        /// <summary>
        /// Shows the installer modally; its finished event disables this button, and unless the
        /// dialog was cancelled the fields get the local named instance and the save box is
        /// checked.
        /// </summary>
        private void cmdSQLExpressInstall_Click(object sender, EventArgs e)
        {
            frmInstallSQLExpress frm = new frmInstallSQLExpress();
            frm.eNotifyInstallationFinished += new frmInstallSQLExpress.NotifyInstallationFinished__delegate(frm_eNotifyInstallationFinished);
            frm.ShowDialog();

            if (!frm.Canceled)
            {
                this.txtDatabaseServerName.Text = "(local)\\FENROBEX";
                this.txtDatabaseUserName.Text = "sa";
                this.txtDatabasePassword.Text = "DEFAULT_SA_PASSWORD";
                this.chkSaveSettings.Checked = true;                
            }
        }
        
        /// <summary>
        /// These guards do not trim, unlike EvalTestEngineButtonState, so they only stop truly
        /// empty fields.
        /// </summary>
        private void cmdTestEngine_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(this.txtDatabaseServerName.Text)) { return; }
            if (String.IsNullOrEmpty(this.txtDatabaseUserName.Text)) { return; }
            if (String.IsNullOrEmpty(this.txtDatabasePassword.Text)) { return; }

            TestEngineArgs targs = new TestEngineArgs();
            targs.ThreadName = "CheckDBEngineConnection";
            targs.DatabaseServerName = this.txtDatabaseServerName.Text;
            targs.DatabaseUserName = this.txtDatabaseUserName.Text;
            targs.DatabasePassword = this.txtDatabasePassword.Text;

            // A test is started only when no cancellation is pending on the worker; otherwise the
            // user gets a cannot-perform message.
            if (!this.bgwTestDBEngine.CancellationPending)
            {
                this.bgwTestDBEngine.RunWorkerAsync(targs);
                // Both buttons stay disabled until bgwTestDBEngine_RunWorkerCompleted turns them
                // back on.
                this.cmdTestEngine.Enabled = false;
                this.cmdSelectDatabaseEngine.Enabled = false;
                                
                // The progress dialog is modal, and its cancel event is routed to
                // frm_eOperationCancelled.
                frmProgressStatus frmProgress = new frmProgressStatus(this, LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_TestConnection"), true, false, true, frmProgressStatus.StatusIcon.NoIcon);                
                frmProgress.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frmProgress.ShowDialog(this.FindForm());                
            }
            else
            {                
                MessageBox.Show(this, LanguagePack.Instance.Translate("General_Msg_OperationCannotBePerformed"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Cancels at most one worker per call, preferring bgwTestDBConnection when it is busy and
        /// not already cancelling.
        /// </summary>
        private void frm_eOperationCancelled()
        {
            if (this.bgwTestDBConnection.IsBusy && !this.bgwTestDBConnection.CancellationPending)
            {
                this.bgwTestDBConnection.CancelAsync();
            }
            else if (this.bgwTestDBEngine.IsBusy && !this.bgwTestDBEngine.CancellationPending)
            {
                this.bgwTestDBEngine.CancelAsync();
            }
        }

        /// <summary>
        /// The manager is looked up by the server record's physical name, then by its URL, or, for
        /// other record types, by the related server's physical name.
        /// </summary>
        private void bgwTestDBEngine_DoWork(object sender, DoWorkEventArgs e)
        {
            TestEngineArgs targs = (TestEngineArgs)e.Argument;
            String DatabaseServerName = targs.DatabaseServerName;
            String DatabaseUserName = targs.DatabaseUserName;
            String DatabasePassword = targs.DatabasePassword;

            var relatedServer = this._ParentComponent.RelatedServer;

            try
            {
                SolsaVelManagerRecord manager = null;

                if (this._ParentComponent is SolsaVelServerRecord)
                {
                    manager = FENROBEXRepository.Instance.GetManager(this._ParentComponent.PhysicalName);
                    if (manager == null)
                    {
                        manager = FENROBEXRepository.Instance.GetManager(this._ParentComponent.ServerURL.ToString());
                        // With no manager found the method returns without setting e.Result, so
                        // the completion handler sees null and reports a bad connection.
                        if (manager == null) { return; }
                    }
                }
                else
                {
                    manager = FENROBEXRepository.Instance.GetManager(this._ParentComponent.RelatedServer.PhysicalName);
                }

                // The boolean from the repository check becomes the worker's result as is.
                bool isWorking = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(manager.ManagerURL, manager.Binding, DatabaseServerName, null, DatabaseUserName, DatabasePassword);

                e.Result = isWorking;
            }
            catch (CommunicationException)
            {
                // Only a CommunicationException is turned into a false result here; any other
                // exception reaches the completion handler as e.Error.
                Globals.Log.Report(LogType.FileOnly, "Error while trying to check if SQL instance is running.", "system");
                e.Result = false;
            }
        }

        /// <summary>
        /// Chooses the message: an error gives could-not-connect, a Boolean true gives
        /// connection-OK, and anything else, false or null, gives bad-connection.
        /// </summary>
        private void bgwTestDBEngine_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            String msg = "";

            if (e.Error != null)
            {
                msg = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");

            }
            else if (e.Result is Boolean && ((Boolean)e.Result))
            {
                msg = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_ConnectionOK");
            }
            else
            {
                msg = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_BadConnection");
            }

            this.cmdTestEngine.Enabled = true;
            this.cmdSelectDatabaseEngine.Enabled = true;

            // For example a null result from a missing manager gives false here even though no
            // error occurred.
            NotifyDBengineIsTested(e.Error == null && !e.Cancelled && e.Result is Boolean && (Boolean)e.Result);

            // The result is suppressed on error so listeners see null alongside the exception.
            NotifyOperationComplete((e.Error != null) ? null : e.Result, e.Cancelled, e.Error, msg);
        }

        private void bgwTestDBEngine_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Keeps the install button disabled once installation reports it has finished.
        /// </summary>
        private void frm_eNotifyInstallationFinished()
        {            
            cmdSQLExpressInstall.Enabled = false;
        }

        /// <summary>
        /// Opens the server picker for the parent record; only a DatabaseServerInfo selection from
        /// a non-cancelled dialog fills the fields.
        /// </summary>
        private void cmdSelectDatabaseEngine_Click(object sender, EventArgs e)
        {
            frmSelectBase<ucSelectDatabaseServers> frm = new frmSelectBase<ucSelectDatabaseServers>();
            frm.Component = this._ParentComponent;
            frm.LoadLanguage();
            frm.ShowDialog(this.FindForm());
            if (!frm.Canceled)
            {
                if (frm.SelectedItem != null)
                {
                    DatabaseServerInfo dbinfo = frm.SelectedItem as DatabaseServerInfo;
                    if (dbinfo != null)
                    {                     
                        // This fill happens under _IgnoreControlEvents, so the Test button state
                        // and the fields-filled event are not refreshed by it.
                        FillDatabaseEngineData(dbinfo.ServerName, dbinfo.UserName, dbinfo.Password);
                    }
                }
            }
        }

        /// <summary>
        /// Checked writes the engine and the three field values and saves; an empty engine string
        /// returns before anything is written.
        /// </summary>
        private void chkSaveSettings_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSaveSettings.Checked)
            {
                var _db_engine = this.cboDatabaseEngine.EditValue.ToString();
        
                if (String.IsNullOrEmpty(_db_engine)) { return; }

                FENROBEX.Client.Winform.Properties.Settings.Default["DatabaseEngine"] = _db_engine;
                FENROBEX.Client.Winform.Properties.Settings.Default["DatabaseServerName"] = this.txtDatabaseServerName.Text;
                FENROBEX.Client.Winform.Properties.Settings.Default["DatabaseUsername"] = this.txtDatabaseUserName.Text;
                FENROBEX.Client.Winform.Properties.Settings.Default.DatabasePassword = this.txtDatabasePassword.Text;
                
                FENROBEX.Client.Winform.Properties.Settings.Default.Save();

            }
            else
            { 
                // Unchecked resets each of the four settings to its declared default value and
                // saves.
                FENROBEX.Client.Winform.Properties.Settings.Default["DatabaseEngine"] = FENROBEX.Client.Winform.Properties.Settings.Default.Properties["DatabaseEngine"].DefaultValue;
                FENROBEX.Client.Winform.Properties.Settings.Default["DatabaseServerName"] = FENROBEX.Client.Winform.Properties.Settings.Default.Properties["DatabaseServerName"].DefaultValue;
                FENROBEX.Client.Winform.Properties.Settings.Default["DatabaseUsername"] = FENROBEX.Client.Winform.Properties.Settings.Default.Properties["DatabaseUsername"].DefaultValue;
                FENROBEX.Client.Winform.Properties.Settings.Default["DatabasePassword"] = FENROBEX.Client.Winform.Properties.Settings.Default.Properties["DatabasePassword"].DefaultValue;
                FENROBEX.Client.Winform.Properties.Settings.Default.Save();
            }
        }

        private void cboDatabaseEngine_EditValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Skips during programmatic fills; otherwise refreshes the Test button, enables server
        /// selection, and reports whether all three fields are filled.
        /// </summary>
        private void txtDatabaseServerName_ValueChanged(object sender, EventArgs e)
        {
            if (this._IgnoreControlEvents) { return; }
            
            EvalTestEngineButtonState();          
                     
            try
            {
                // The flag is held while the select button is enabled so handlers hit by that
                // change return early.
                this._IgnoreControlEvents = true;
                this.cmdSelectDatabaseEngine.Enabled = true;
                
            }
            finally
            { 
                this._IgnoreControlEvents = false;
            }

            // Same trimmed three-field test as EvalTestEngineButtonState, so the event value
            // always matches the Test button's enabled state after a user edit.
            if (String.IsNullOrEmpty(this.txtDatabaseServerName.Text.Trim()) || String.IsNullOrEmpty(this.txtDatabaseUserName.Text.Trim()) || String.IsNullOrEmpty(this.txtDatabasePassword.Text.Trim()))
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
        }

        /// <summary>
        /// Same steps as the server-name handler, run for edits to the user name.
        /// </summary>
        private void txtDatabaseUserName_ValueChanged(object sender, EventArgs e)
        {
            if (this._IgnoreControlEvents) { return; }

            EvalTestEngineButtonState();

            try
            {
                this._IgnoreControlEvents = true;
                this.cmdSelectDatabaseEngine.Enabled = true;

            }
            finally
            {
                this._IgnoreControlEvents = false;
            }

            if (String.IsNullOrEmpty(this.txtDatabaseServerName.Text.Trim()) || String.IsNullOrEmpty(this.txtDatabaseUserName.Text.Trim()) || String.IsNullOrEmpty(this.txtDatabasePassword.Text.Trim()))
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
        }

        /// <summary>
        /// Same steps as the server-name handler, run for edits to the password.
        /// </summary>
        private void txtDatabasePassword_ValueChanged(object sender, EventArgs e)
        {
            if (this._IgnoreControlEvents) { return; }

            EvalTestEngineButtonState();

            try
            {
                this._IgnoreControlEvents = true;
                this.cmdSelectDatabaseEngine.Enabled = true;
            }
            finally
            {
                this._IgnoreControlEvents = false;
            }

            if (String.IsNullOrEmpty(this.txtDatabaseServerName.Text.Trim()) || String.IsNullOrEmpty(this.txtDatabaseUserName.Text.Trim()) || String.IsNullOrEmpty(this.txtDatabasePassword.Text.Trim()))
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
        }
        #endregion

        #region Notifications
        /// <summary>
        /// With no subscribers the event field is null and these notify methods do nothing.
        /// </summary>
        private void NotifyOperationComplete(Object Result, Boolean IsCancelled, Exception Error, String Message)
        {
            if (this.eOperationComplete != null)
            {
                this.eOperationComplete(Result, IsCancelled, Error, Message);
            }
        }

        private void NotifyDBEngineFieldsAreFilled(Boolean areFilled)
        {
            if (this.eDBEngineFieldsAreFilled != null)
            {
                this.eDBEngineFieldsAreFilled(areFilled);
            }
        }

        private void NotifyDBengineIsTested(Boolean isTested)
        {
            if (this.eDBengineIsTested != null)
            {
                this.eDBengineIsTested(isTested);
            }
        }
        #endregion

    }
}
