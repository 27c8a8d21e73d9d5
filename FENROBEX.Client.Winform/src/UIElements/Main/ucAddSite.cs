/*
 * Collects database engine credentials, a choice between a new and an existing database, and a
 * site name, then creates one site per database entry on a background worker and reports the
 * outcome as a translated message. On load, connection values come from stored user settings. They
 * reach the repository through small argument classes filled from the controls, and the Save
 * Settings check box either writes them back or restores the defaults. Two BackgroundWorkers run
 * the engine and database connection tests behind a modal progress dialog, and their results reach
 * the host through eOperationComplete. The credential handlers share the _IgnoreControlEvents flag
 * so programmatic fills skip re-evaluation, while eDBEngineFieldsAreFilled tells the host whether
 * all three fields are non-empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Server;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Client.Winform.UIElements.Preferences.Utils;
using FENROBEX.Server.Common.Network.Database;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucAddSite : ucBase
    {
        /// <summary>
        /// The site's parent in the component tree. When it is a server record it is used directly;
        /// otherwise its RelatedServer locates the server and manager. The test workers dereference
        /// it without a null check, so it must be assigned before any test or add runs.
        /// </summary>
        SolsaVelRecord _ParentComponent;

        /// <summary>
        /// Set while code fills the credential fields itself, so the three ValueChanged handlers
        /// return at once instead of re-evaluating buttons and notifying the host.
        /// </summary>
        bool _IgnoreControlEvents = false;

        //
        // some flags for multiple choice (so we can add several components at once)
        bool _OneOrMoreSitesFailedCreation = false;
        /// <summary>
        /// Both flags are reset at the start of each OnDoBackgroundWork run and read afterwards by
        /// OnBackgroundWorkComplete, which turns them into the final message.
        /// </summary>
        bool _OneOrMoreSitesAlreadyExist = false;

        public SolsaVelRecord ParentComponent
        {
            get { return _ParentComponent; }
            set { _ParentComponent = value; }
        }

        public ucAddSite(): base()
        {
            // InitializeComponent must run first, since it creates and wires every control touched
            // below.
            InitializeComponent();

            // disable options to let explicitly know when we are to use existing databases
            cmdSelectDatabase.Enabled = false;

            // insert contents to cboDatabaseEngine
            DataTable dt = new DataTable("DatabaseEngine");
            // A one-column table bound to the engine lookup. Its single row means the lookup
            // offers one engine, and cboDatabaseEngine_QueryPopUp sizes the drop-down from this
            // row count.
            dt.Columns.Add("Key", typeof(String));
            dt.Rows.Add(new object[] { "SQL Server" });

            cboDatabaseEngine.Properties.DataSource = dt;
            cboDatabaseEngine.Properties.ValueMember = "Key";

            cmdTestDB.Enabled = false;

            // Assigning EditValue raises the designer-wired change handler, so
            // optDatabase_ValueChanged sets the New Database state: name field and selector
            // disabled, virtual name enabled.
            optDatabase.EditValue = "NewDatabase";

            // Help requests are forwarded to the host through eHelpActivated and marked handled.
            HelpRequested += new HelpEventHandler(ucAddSite_HelpRequested);
        }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguagePack.Instance.Translate("Server_AddSite_Description");

            // 1st group
            grpDatabaseEngine.Text = LanguagePack.Instance.Translate("Server_AddSite_Group_DatabaseEngine");
            cmdSQLExpressInstall.Text = LanguagePack.Instance.Translate("Server_AddSite_Cmd_SQLExpressInstall");
            // A colon is appended in code to the label captions, replacing the designer text with
            // the translated one.
            lblSelectDatabaseEngine.Text = LanguagePack.Instance.Translate("Server_AddSite_SelectDatabaseEngine") + ":";
            lblDatabaseServerName.Text = LanguagePack.Instance.Translate("Server_AddSite_DatabaseServerName") + ":";
            lblDatabaseUserName.Text = LanguagePack.Instance.Translate("Server_AddSite_DatabaseUserName") + ":";
            lblDatabasePassword.Text = LanguagePack.Instance.Translate("Server_AddSite_DatabasePassword") + ":";
            
            // 2nd group
            grpDatabase.Text = LanguagePack.Instance.Translate("Server_AddSite_Group_Database");

            // 3rd group
            grpProperties.Text = LanguagePack.Instance.Translate("Server_AddSite_Group_Properties");
            lblVirtualName.Text = LanguagePack.Instance.Translate("Server_AddSite_VirtualName");

            cmdTestDB.Text = LanguagePack.Instance.Translate("Server_AddSite_cmd_TestDB");
            cmdTestEngine.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_TestDBEngine");
            chkSaveSettings.Text = LanguagePack.Instance.Translate("Server_AddSite_CheckBox_SaveSettings");
            lblDatabaseTest.Text = LanguagePack.Instance.Translate("Server_AddSite_DatabaseTest") + ":";

            cmdSetDefaults.Text = LanguagePack.Instance.Translate("Server_AddSite_Cmd_SetDefaults");
        }

        /// <summary>
        /// Restores the stored connection values, sets Save Settings to match them, and disables
        /// the SQL Express install button when the instance is already detected.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // fill up controls with user date
            cboDatabaseEngine.EditValue = Properties.Settings.Default.DatabaseEngine;
            // Each assignment raises TextChanged, which clears Save Settings, and
            // EditValueChanged, which re-evaluates Test and notifies the host. The check box state
            // is settled only after all three fields are filled.
            txtDatabaseServerName.Text = Properties.Settings.Default.DatabaseServerName;
            txtDatabaseUserName.Text = Properties.Settings.Default.DatabaseUsername;
            txtDatabasePassword.Text = Properties.Settings.Default.DatabasePassword;

            // The box is checked when any one stored value is non-empty. For example, a stored
            // server name with empty user and password still checks it and reports the fields as
            // filled, whereas the ValueChanged handlers require all three.
            if (
                (String.IsNullOrEmpty(txtDatabaseServerName.Text))
                && (String.IsNullOrEmpty(txtDatabaseUserName.Text))
                && (String.IsNullOrEmpty(txtDatabasePassword.Text))
                )
            {
                chkSaveSettings.Checked = false;
            }
            else
            {
                // Checking raises chkSaveSettings_CheckedChanged, which writes the just-loaded
                // values back and saves them.
                chkSaveSettings.Checked = true;
                NotifyDBEngineFieldsAreFilled(true);
            }

            // verify if FENROBEX instance is already installed
            if (SQLExpressDetection.IsFENROBEXInstanceInstalled())
            {
                cmdSQLExpressInstall.Enabled = false;
            }
        }

        /// <summary>
        /// Validates server and user name (the password may be empty), copies the form values into
        /// AddSiteArgs and hands them to DoBackgroundWork. A true return means only that validation
        /// passed and the work was started; the outcome is computed by OnDoBackgroundWork and
        /// turned into text by OnBackgroundWorkComplete.
        /// </summary>
        public bool AddSite()
        {
            if (String.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddSite_MessageError_MissingServerName"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (String.IsNullOrEmpty(txtDatabaseUserName.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddSite_MessageError_MissinUsername"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            AddSiteArgs Args = new AddSiteArgs();
            Args.ThreadName = "AddSite";

            Args.ParentComponent = this._ParentComponent;

            Args.DatabaseServerName = txtDatabaseServerName.Text;
            // May hold several names separated by ';' when chosen in the database selector;
            // OnDoBackgroundWork splits it.
            Args.DatabaseName = txtDatabaseName.Text;
            Args.DatabaseUserName = txtDatabaseUserName.Text;
            Args.DatabasePassword = txtDatabasePassword.Text;
            Args.VirtualName = txtVirtualName.Text;

            DoBackgroundWork(Args, false);

            return true;
        }

        /// <summary>
        /// Fills the credential fields with fixed local values. The TextChanged handlers then clear
        /// Save Settings, so these values are not stored unless the box is checked again.
        /// </summary>
        public void FillUpUserFields()
        {
            txtDatabaseServerName.Text = "localhost";
            txtDatabaseUserName.Text = "sa";
            txtDatabasePassword.Text = "<sa-password>";
        }

        #region Background Processing

        /// <summary>
        /// Splits the database field on ';', resolves the server and the credentials to act with,
        /// then calls the repository once per entry, choosing new or existing database from
        /// optDatabase. Failures set the two shared flags rather than stopping the loop, and
        /// e.Result ends true only when no entry failed or already existed.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            int progress;

            String parentPhysicalName = String.Empty;

            // Reset per run so a previous run's outcome cannot leak into OnBackgroundWorkComplete.
            _OneOrMoreSitesFailedCreation = false;
            _OneOrMoreSitesAlreadyExist = false;

            SolsaVelRecord Parent = ((AddSiteArgs)e.Argument).ParentComponent;
            if (Parent != null)
            {
                parentPhysicalName = Parent.PhysicalName;
            }

            String databaseServerName = ((AddSiteArgs)e.Argument).DatabaseServerName;
            String databaseName = ((AddSiteArgs)e.Argument).DatabaseName;
            String databaseUserName = ((AddSiteArgs)e.Argument).DatabaseUserName;
            String databasePassword = ((AddSiteArgs)e.Argument).DatabasePassword;

            String virtualName = ((AddSiteArgs)e.Argument).VirtualName;

            String[] arrDatabaseName = null;

            // For example, "SalesDB;HRDB" yields two entries and two create calls. A trailing ';'
            // adds an empty entry, and an empty field gives one empty entry.
            if (databaseName.Contains(';'))
            {
                arrDatabaseName = databaseName.Split(';');
            }
            else
            {
                arrDatabaseName = new String[] { databaseName };
            }

            // Shared by every iteration. Only the existing-database branch overwrites DatabaseName
            // and PhysicalName per entry, so with New Database each entry leads to a call with
            // identical data.
            NodeCreationData nodeData = new NodeCreationData();
            nodeData.DatabaseServerName = databaseServerName;
            nodeData.DatabaseUserID = databaseUserName;
            nodeData.DatabasePassword = databasePassword;
            nodeData.ParentPhysicalName = parentPhysicalName;
            nodeData.NodeName = virtualName;

            String serverPhysicalName = String.Empty;
            // A server parent supplies its own physical name; any other parent is mapped through
            // RelatedServer.
            if (Parent is SolsaVelServerRecord)
            {
                serverPhysicalName = Parent.PhysicalName;
            }
            else
            {
                serverPhysicalName = Parent.RelatedServer.PhysicalName;
            }

            // Without a server name there is nothing to create on, so the run ends with a false
            // result before any progress is reported.
            if (String.IsNullOrEmpty(serverPhysicalName))
            {
                e.Result = false;
                return;
            }

            // retrieve the server we are working with
            SolsaVelServerRecord Server = FENROBEXRepository.Instance.GetServer(serverPhysicalName);

            try
            {
                if (arrDatabaseName != null)
                {
                    // Percent per entry, truncated when added to progress. With 3 entries each
                    // step is 33.33, added as 33, giving 33, 66 and 99; with 4 entries, steps of
                    // 25 reach 100.
                    double incrementSteps = 1.0/arrDatabaseName.Length;
                    double progressIncrement = incrementSteps*100;

                    progress = 0;
                    bgWorker.ReportProgress(progress);

                    #region User credentials logic

                    String userName = String.Empty;
                    String password = String.Empty;

                    // With security off, both strings stay empty and are passed to the repository
                    // as they are.
                    if (Server.IsSecurityEnabled)
                    {
                        UserData loggedInUserData = Server.GetUserLoggedInData();

                        userName = loggedInUserData.UserName;
                        password = loggedInUserData.Password;

                        if ((String.IsNullOrEmpty(userName)) || (String.IsNullOrEmpty(password)))
                        {
                            // When the logged-in data lacks a user or password, configuration is
                            // tried first. The parent's RelatedServer logged-in data then
                            // overrides it when present, and an Admin-type user name is replaced
                            // with "admin".
                            FENROBEXRepository.Instance.GetUserCredentialsFromConfiguration(serverPhysicalName, out userName, out password);

                            // however, if the configuration does not give us that info, let's hard code
                            // it for the admin case
                            UserData Data = Parent.RelatedServer.GetUserLoggedInData();
                            if (Data != null)
                            {
                                userName = Data.UserName;
                                password = Data.Password;

                                if (Data.Type == UserTypes.Admin)
                                {
                                    userName = "admin";
                                }
                            }
                        }
                    }

                    #endregion

                    foreach (String databaseToUse in arrDatabaseName)
                    {
                        //using new database
                        if (optDatabase.SelectedIndex == 0)
                        {
                            try
                            {
                                // Index 0 is the "NewDatabase" item, in the order the designer
                                // adds the radio items.
                                FENROBEXRepository.Instance.CreateSite(userName, password, ServerOperation.ListeningTransactionNode,
                                    DataSourceType.UFSocket,
                                    serverPhysicalName, nodeData);
                            }
                            catch
                            {
                                // The failure is logged and flagged, and the loop moves on to the
                                // next entry.
                                Globals.Log.Report(FENROBEX.Logger.LogType.Error,
                                            "Error while trying to create site with new database.", "system");

                                e.Result = false;
                                _OneOrMoreSitesFailedCreation = true;
                            }

                        }
                        // using existing database
                        else
                        {
                            // The selected database name doubles as the site's physical name.
                            nodeData.DatabaseName = databaseToUse;
                            nodeData.PhysicalName = databaseToUse;

                            try
                            {
                                FENROBEXRepository.Instance.CreateSiteWithExistingDB(userName, password, ServerOperation.ListeningTransactionNode,
                                    DataSourceType.UFSocket,
                                    serverPhysicalName, nodeData);
                            }
                            catch (ComponentExistsException)
                            {
                                // An existing component is recorded apart from other failures, so
                                // the completion message can say the site already exists.
                                e.Result = false;
                                _OneOrMoreSitesAlreadyExist = true;
                            }
                            catch
                            {
                                Globals.Log.Report(FENROBEX.Logger.LogType.Error,
                                            "Error while trying to create site with existing database.", "system");

                                e.Result = false;
                                _OneOrMoreSitesFailedCreation = true;
                            }
                        }

                        // Progress is reported after each entry, whether it succeeded or not.
                        progress += (Int32) progressIncrement;
                        bgWorker.ReportProgress(progress);

                        // The flags are never cleared inside the loop. Once any entry fails or
                        // already exists, e.Result stays false for the rest of the run even if
                        // later entries succeed.
                        if ((!_OneOrMoreSitesFailedCreation) && (!_OneOrMoreSitesAlreadyExist))
                        {
                            e.Result = true;
                        }
                        else
                        {
                            progress = 100;
                            e.Result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions outside the per-entry handlers, such as those from the server or
                // credential lookups, end the run as a creation failure.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error,
                            "The following exception occurred while trying to create a site:", ex, "system");
                e.Result = false;
                _OneOrMoreSitesFailedCreation = true;
            }
        }

        protected override string OnBackgroundWorkerProgressChanged(int progress)
        {
            // Adds nothing to the base handling.
            return base.OnBackgroundWorkerProgressChanged(progress);
        }

        /// <summary>
        /// Checks in order. An exception or any failed entry gives the could-not-create text, which
        /// takes priority over already-exists when both happened. A null result then counts as
        /// added, and otherwise the Boolean result picks added or failed.
        /// </summary>
        protected override String OnBackgroundWorkComplete(object result, bool isCancelled, Exception exception)
        {
            if (exception != null)
            {
                return LanguagePack.Instance.Translate("Server_AddSite_CouldNotCreateSite");
            }

            if (_OneOrMoreSitesFailedCreation)
            {
                return LanguagePack.Instance.Translate("Server_AddSite_CouldNotCreateSite");
            }

            if (_OneOrMoreSitesAlreadyExist)
            {
                return LanguagePack.Instance.Translate("Server_AddSite_SiteAlreadyExists");
            }

            if (result == null)
            {
                if (_OneOrMoreSitesFailedCreation)
                {
                    return LanguagePack.Instance.Translate("Server_AddSite_SiteAddingFailed");
                }
                else
                {
                    return LanguagePack.Instance.Translate("Server_AddSite_SiteAdded");
                }
            }

            if (((Boolean)result) == true)
            {
                return LanguagePack.Instance.Translate("Server_AddSite_SiteAdded");
            }

            return LanguagePack.Instance.Translate("Server_AddSite_SiteAddingFailed");
        }

        #endregion

        /// <summary>
        /// Enables Test only when all three credential fields hold more than whitespace; a password
        /// of "  ", for example, keeps it disabled.
        /// </summary>
        void EvalTestEngineButtonState()
        {
            if (
                    (String.IsNullOrEmpty(txtDatabaseServerName.Text.Trim())) ||
                    (String.IsNullOrEmpty(txtDatabaseUserName.Text.Trim())) ||
                    (String.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
                )
            {
                cmdTestEngine.Enabled = false;
            }
            else
            {
                cmdTestEngine.Enabled = true;
            }
        }

        /// <summary>
        /// Fills the three credential fields from a chosen server entry with _IgnoreControlEvents
        /// set, so the ValueChanged handlers skip their work. The unguarded TextChanged handlers
        /// still clear Save Settings, and the finally block restores the flag even if an assignment
        /// throws.
        /// </summary>
        private void FillDatabaseEngineData(String DatabaseServerName, String DatabaseUserName, String DatabasePassword)
		{
            try
            {
                _IgnoreControlEvents = true;
                this.txtDatabaseServerName.Text = DatabaseServerName;
                this.txtDatabaseUserName.Text = DatabaseUserName;
                this.txtDatabasePassword.Text = DatabasePassword;
            }
            finally
            {
                _IgnoreControlEvents = false;
            }
        }

        /// <summary>
        /// A fixed fill like FillUpUserFields, but with an instance-qualified server name; each
        /// assignment clears Save Settings through TextChanged.
        /// </summary>
        private void cmdSetDefaults_Click(object sender, EventArgs e)
        {
            // fill up controls with user date
            txtDatabaseServerName.Text = "localhost\\FENROBEX";
            txtDatabaseUserName.Text = "sa";
            txtDatabasePassword.Text = "<sa-password>";
        }

        private void ucAddSite_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            NotifyHelpActivated(sender, hlpevent);
            hlpevent.Handled = true;
        }

        /// <summary>
        /// The pattern shared by the three credential handlers: skip during programmatic fills,
        /// re-evaluate Test, enable the engine selector button, then tell the host whether all
        /// three trimmed fields are non-empty.
        /// </summary>
        private void txtDatabaseServerName_ValueChanged(object sender, EventArgs e)
        {
            if (_IgnoreControlEvents)
            {
                return;
            }

            EvalTestEngineButtonState();

            try
			{
				// The flag is set around the enable step and restored in finally, so any handler
				// re-entered from here returns early.
				_IgnoreControlEvents = true;
                cmdSelectDatabaseEngine.Enabled = true;
			}
			finally
			{
				_IgnoreControlEvents = false;
			}

            // notify parent form that there are at least three objects to be evaluated
            if (
                    (!String.IsNullOrEmpty(txtDatabaseServerName.Text.Trim())) &&
                    (!String.IsNullOrEmpty(txtDatabaseUserName.Text.Trim())) &&
                    (!String.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
                    )
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
        }

        /// <summary>
        /// Same steps as txtDatabaseServerName_ValueChanged; a change to any one field re-checks
        /// all three.
        /// </summary>
        private void txtDatabaseUserName_ValueChanged(object sender, EventArgs e)
        {
            if (_IgnoreControlEvents)
            {
                return;
            }

            EvalTestEngineButtonState();

            try
            {
                _IgnoreControlEvents = true;
                cmdSelectDatabaseEngine.Enabled = true;
            }
            finally
            {
                _IgnoreControlEvents = false;
            }

            // notify parent form that there are at least three objects to be evaluated
            if (
                    (!String.IsNullOrEmpty(txtDatabaseServerName.Text.Trim())) &&
                    (!String.IsNullOrEmpty(txtDatabaseUserName.Text.Trim())) &&
                    (!String.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
                )
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
        }

        /// <summary>
        /// Same steps again; the host receives false as soon as the password becomes blank or
        /// whitespace.
        /// </summary>
        private void txtDatabasePassword_ValueChanged(object sender, EventArgs e)
        {
            if (_IgnoreControlEvents)
            {
                return;
            }

            EvalTestEngineButtonState();

            try
            {
                _IgnoreControlEvents = true;
                cmdSelectDatabaseEngine.Enabled = true;
            }
            finally
            {
                _IgnoreControlEvents = false;
            }

            // notify parent form that there are at least three objects to be evaluated
            if (
                    (!String.IsNullOrEmpty(txtDatabaseServerName.Text.Trim())) &&
                    (!String.IsNullOrEmpty(txtDatabaseUserName.Text.Trim())) &&
                    (!String.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
                )
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
        }

        /// <summary>
        /// Repeats the checks of EvalTestEngineButtonState, but without trimming, so
        /// whitespace-only values pass here.
        /// </summary>
        private void cmdTestEngine_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                return;
            }

            if (String.IsNullOrEmpty(txtDatabaseUserName.Text))
            {
                return;
            }

            if (String.IsNullOrEmpty(txtDatabasePassword.Text))
            {
                return;
            }

            TestEngineArgs Arg = new TestEngineArgs();
            Arg.ThreadName = "CheckDBEngineConnection";

            Arg.DatabaseServerName = txtDatabaseServerName.Text;
            Arg.DatabaseUserName = txtDatabaseUserName.Text;
            Arg.DatabasePassword = txtDatabasePassword.Text;

            // A pending cancellation means an earlier test has not wound down yet, so the test is
            // refused with a message instead of restarting the worker.
            if (!bgwTestDBEngine.CancellationPending)
            {
                bgwTestDBEngine.RunWorkerAsync(Arg);

                // The dialog opens modally after the worker has started, so the test may already
                // be running. Cancelling the dialog goes to frm_eOperationCancelled.
                frmProgressStatus frm = new frmProgressStatus(this, LanguageManager.Translate("Server_AddNode_CheckDBEngineConnection_TestConnection"), true, false, true, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.ShowDialog(this.FindForm());
            }
            else
            {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Checks that the engine accepts the credentials by asking the parent server's manager to
        /// connect with no database name. Only CommunicationException becomes a false result; any
        /// other exception reaches RunWorkerCompleted as e.Error.
        /// </summary>
        private void bgwTestDBEngine_DoWork(object sender, DoWorkEventArgs e)
        {
            String serverName = ((TestEngineArgs) e.Argument).DatabaseServerName;
            String userName = ((TestEngineArgs) e.Argument).DatabaseUserName;
            String password = ((TestEngineArgs) e.Argument).DatabasePassword;
            
            try
            {
                SolsaVelManagerRecord managerRecord = null; 

                // The manager is found from the parent's own physical name for a server, otherwise
                // through RelatedServer, as in OnDoBackgroundWork.
                if (_ParentComponent is SolsaVelServerRecord)
                {
                    managerRecord = FENROBEXRepository.Instance.GetManager(_ParentComponent.PhysicalName);
                }
                else
                {
                    managerRecord = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);
                }

                bool result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(managerRecord.ManagerURL, managerRecord.Binding,
                                                                               serverName, null, userName, password);
                
                e.Result = result;
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error while checking is SQL instance is running", "system");

                e.Result = false;
            }
        }

        /// <summary>
        /// An error gives the could-not-connect text and passes a null result; otherwise the
        /// Boolean result picks the OK or bad-connection text.
        /// </summary>
        private void bgwTestDBEngine_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            String Message = String.Empty;
            if (e.Error != null)
            {
                Message = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");
            }
            else
            {
                if (((bool)e.Result) == true)
                {
                    Message = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_ConnectionOK");
                }
                else
                {
                    Message = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_BadConnection");
                }
            }

            NotifyOperationComplete((e.Error != null) ? null : e.Result, e.Cancelled, e.Error, Message);
        }

        /// <summary>
        /// Progress reporting is enabled in the designer, but DoWork does not report, so nothing is
        /// done here.
        /// </summary>
        private void bgwTestDBEngine_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // do nothing
        }

        /// <summary>
        /// Needs only the server and database names; user and password are passed as typed, even
        /// when empty.
        /// </summary>
        private void cmdTestDB_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                return;
            }

            if (String.IsNullOrEmpty(txtDatabaseName.Text))
            {
                return;
            }

            TestDBArgs Args = new TestDBArgs();
            Args.ThreadName = "CheckDBConnection";
            Args.DatabaseServerName = txtDatabaseServerName.Text;
            Args.DatabaseName = txtDatabaseName.Text;
            Args.DatabaseUserName = txtDatabaseUserName.Text;
            Args.DatabasePassword = txtDatabasePassword.Text;

            if (!bgwTestDBConnection.CancellationPending)
            {
                bgwTestDBConnection.RunWorkerAsync(Args);

                frmProgressStatus frm = new frmProgressStatus(this, LanguagePack.Instance.Translate("Server_AddNode_CheckDBConnection_TestingConnection"), true, false, true, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.ShowDialog(this.FindForm());
            }
            else
            {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// A shared cancel handler for both test dialogs. The connection worker is checked first,
        /// and at most one worker is cancelled per call.
        /// </summary>
        private void frm_eOperationCancelled()
        {
            if ((bgwTestDBConnection.IsBusy) && (!bgwTestDBConnection.CancellationPending))
            {
                // CancelAsync only sets CancellationPending; the worker still finishes through
                // RunWorkerCompleted.
                bgwTestDBConnection.CancelAsync();
            }
            else if ((bgwTestDBEngine.IsBusy) && (!bgwTestDBEngine.CancellationPending))
            {
                bgwTestDBEngine.CancelAsync();
            }
        }

        /// <summary>
        /// Works in two stages: first the engine without a database, then the named database when
        /// one is given. The second result replaces the first, so a failed engine check does not
        /// stop the database check. cmdTestDB_Click refuses an empty name, so on that path the
        /// second stage runs.
        /// </summary>
        private void bgwTestDBConnection_DoWork(object sender, DoWorkEventArgs e)
        {
            String serverName = ((TestDBArgs)e.Argument).DatabaseServerName;
            String userName = ((TestDBArgs)e.Argument).DatabaseUserName;
            String password = ((TestDBArgs)e.Argument).DatabasePassword;
            String databaseName = ((TestDBArgs)e.Argument).DatabaseName;
            
            bool result = false;

            #region Test Case # 2
            try
            {
                SolsaVelManagerRecord managerRecord = null;

                if (_ParentComponent is SolsaVelServerRecord)
                {
                    managerRecord = FENROBEXRepository.Instance.GetManager(_ParentComponent.PhysicalName);
                }
                else
                {
                    managerRecord = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);
                }

                result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(managerRecord.ManagerURL, managerRecord.Binding, serverName, null, userName, password);
            }
            catch (CommunicationException)
            {
                e.Result = false;
                return;
            }

            // With no database name the engine result alone is the answer.
            if (String.IsNullOrEmpty(databaseName))
            {
                e.Result = result;
                return;
            }
            #endregion

            #region Test Case # 3

            // only test specific database is case you already selected one
            if (e.Cancel)
            {
                return;
            }

            try
            {
                SolsaVelManagerRecord managerRecord = null;

                if (_ParentComponent is SolsaVelServerRecord)
                {
                    managerRecord = FENROBEXRepository.Instance.GetManager(_ParentComponent.PhysicalName);
                }
                else
                {
                    managerRecord = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);
                }

                result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(managerRecord.ManagerURL, managerRecord.Binding,
                                                                           serverName, databaseName, userName, password);
            }
            catch (CommunicationException)
            {
                // The engine stage returns silently on a communication error; only this stage logs
                // it.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error,
                            "Error while checking SQL database connection.", "system");

                e.Result = false;
                return;
            }

            e.Result = result;
            #endregion
        }

        private void bgwTestDBConnection_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // do nothing
        }

        /// <summary>
        /// Mirrors bgwTestDBEngine_RunWorkerCompleted and reuses the engine-check message keys.
        /// </summary>
        private void bgwTestDBConnection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            String Message = String.Empty;
            if (e.Error != null)
            {
                Message = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");
            }
            else
            {
                if (((bool)e.Result) == true)
                {
                    Message = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_ConnectionOK");
                }
                else
                {
                    Message = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_BadConnection");
                }
            }

            NotifyOperationComplete((e.Error != null) ? null : e.Result, e.Cancelled, e.Error, Message);
        }

        /// <summary>
        /// Requires all three credential fields, then opens the database selector for manager
        /// types, with the cluster structure database type excluded. The chosen string goes into
        /// txtDatabaseName.
        /// </summary>
        private void cmdSelectDatabase_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingServerName"), "",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (String.IsNullOrEmpty(txtDatabaseUserName.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissinUsername"), "",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (String.IsNullOrEmpty(txtDatabasePassword.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingPassword"), "",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            String serverName = txtDatabaseServerName.Text;
            String userName = txtDatabaseUserName.Text;
            String password = txtDatabasePassword.Text;

            List<SolsaVelType> Managers = new List<SolsaVelType>();
            List<SolsaVelType> ExcludedDatabases = new List<SolsaVelType>();
            
            // ClusterStructureManager is the manager type to query, and ClusterStructureDatabase
            // is the type kept out of the list.
            Managers.Add(SolsaVelType.ClusterStructureManager);
            ExcludedDatabases.Add(SolsaVelType.ClusterStructureDatabase);

            frmSelectDatabases frm = new frmSelectDatabases(serverName, userName, password, Managers, ExcludedDatabases);
            frm.Component = this._ParentComponent;
            frm.LoadLanguage();
            frm.ShowDialog(this.FindForm());

            if ((!frm.Canceled) && (frm.SelectedItem != null))
            {
                String DatabaseTitle = frm.SelectedItem as String;
                if (DatabaseTitle != null)
                {
                    // Setting the text raises txtDatabaseName_EditValueChanged, which enables Test
                    // for any non-empty name. The check below runs after it and disables Test
                    // again for a ';'-separated multi-selection, since the test takes a single
                    // database name.
                    txtDatabaseName.Text = DatabaseTitle;
                }

                if (DatabaseTitle.Contains(';'))
                {
                    cmdTestDB.Enabled = false;
                }
                else
                {
                    cmdTestDB.Enabled = true;
                }
            }
        }

        private void cboDatabaseEngine_ValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Checking the box saves the current values, and unchecking it returns the four stored
        /// connection values to their defaults. Because editing any credential field unchecks the
        /// box, they are reset after every manual edit.
        /// </summary>
        private void chkSaveSettings_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSaveSettings.Checked)
            {
                // Save writes the four values to the user settings store, so the next OnLoad
                // restores them.
                Properties.Settings.Default.DatabaseEngine = cboDatabaseEngine.EditValue.ToString();
                Properties.Settings.Default.DatabaseServerName = txtDatabaseServerName.Text;
                Properties.Settings.Default.DatabaseUsername = txtDatabaseUserName.Text;
                Properties.Settings.Default.DatabasePassword = txtDatabasePassword.Text;
                Properties.Settings.Default.Save();
            }
            else
            {
                // Each setting is assigned the default declared on its SettingsProperty and then
                // saved, so the next OnLoad sees the defaults.
                Properties.Settings.Default["DatabaseEngine"] = Properties.Settings.Default.Properties["DatabaseEngine"].DefaultValue;
                Properties.Settings.Default["DatabaseServerName"] = Properties.Settings.Default.Properties["DatabaseServerName"].DefaultValue;
                Properties.Settings.Default["DatabaseUsername"] = Properties.Settings.Default.Properties["DatabaseUsername"].DefaultValue;
                Properties.Settings.Default["DatabasePassword"] = Properties.Settings.Default.Properties["DatabasePassword"].DefaultValue;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Opens the database server selector. Only a DatabaseServerInfo selection fills the
        /// fields; any other item type is ignored.
        /// </summary>
        private void cmdSelectDatabaseEngine_Click(object sender, EventArgs e)
        {
            frmSelectBase<ucSelectDatabaseServers> frm = new frmSelectBase<ucSelectDatabaseServers>();
            frm.Component = this._ParentComponent;
            frm.LoadLanguage();
            frm.ShowDialog(this.FindForm());

            if ((!frm.Canceled) && (frm.SelectedItem != null))
            {
                DatabaseServerInfo databaseServerInfo = frm.SelectedItem as DatabaseServerInfo;

                if (databaseServerInfo != null)
                {
                    FillDatabaseEngineData(databaseServerInfo.ServerName, databaseServerInfo.UserName, databaseServerInfo.Password);
                }
            }
        }

        /// <summary>
        /// Runs the SQL Express installer dialog. Unless it was cancelled, the local instance
        /// credentials are filled and Save Settings is checked last, so the stored values are first
        /// reset through the TextChanged handlers and then overwritten with the new ones.
        /// </summary>
        private void cmdSQLExpressInstall_Click(object sender, EventArgs e)
        {
            frmInstallSQLExpress frm = new frmInstallSQLExpress();
            frm.eNotifyInstallationFinished += new frmInstallSQLExpress.NotifyInstallationFinished__delegate(frm_eNotifyInstallationFinished);
            frm.ShowDialog();

            if (!frm.Canceled)
            {
                // fill up controls with user date
                txtDatabaseServerName.Text = @"(local)\FENROBEX";
                txtDatabaseUserName.Text = "sa";
                txtDatabasePassword.Text = "<sa-password>";
                chkSaveSettings.Checked = true;
            }
        }

        /// <summary>
        /// Raised by the installer dialog; disables the install button, as OnLoad does when the
        /// instance is detected.
        /// </summary>
        private void frm_eNotifyInstallationFinished()
        {
            cmdSQLExpressInstall.Enabled = false;
        }

        private void txtDatabaseServerName_TextChanged(object sender, EventArgs e)
        {
            // The three TextChanged handlers have no _IgnoreControlEvents guard, so programmatic
            // fills clear the box as well.
            chkSaveSettings.Checked = false;
        }

        private void txtDatabaseUserName_TextChanged(object sender, EventArgs e)
        {
            chkSaveSettings.Checked = false;
        }

        private void txtDatabasePassword_TextChanged(object sender, EventArgs e)
        {
            chkSaveSettings.Checked = false;
        }

        private void txtDatabaseName_EditValueChanged(object sender, EventArgs e)
        {
            // Enables Test for any non-empty name; unlike cmdSelectDatabase_Click, it does not
            // look for ';'.
            if (!String.IsNullOrEmpty(txtDatabaseName.Text))
                this.cmdTestDB.Enabled = true;
            else
                this.cmdTestDB.Enabled = false;
        }

        private void optDatabase_ValueChanged(object sender, EventArgs e)
        {
            // Wired to both SelectedIndexChanged and EditValueChanged, so it can run twice per
            // click with the same outcome. Existing Database enables the name field and selector
            // and disables the virtual name; New Database does the reverse. Test is disabled on
            // every switch until a name is entered or chosen.
            if (optDatabase.EditValue.ToString() == "ExistingDatabase")
            {
                this.txtDatabaseName.Enabled = true;
                this.cmdTestDB.Enabled = false;
                this.cmdSelectDatabase.Enabled = true;
                this.txtVirtualName.Enabled = false;
            }
            else
            {
                this.txtDatabaseName.Enabled = false;
                this.cmdTestDB.Enabled = false;
                this.cmdSelectDatabase.Enabled = false;
                this.txtVirtualName.Enabled = true;
            }
        }

        private void cboDatabaseEngine_QueryPopUp(object sender, CancelEventArgs e)
        {
            LookUpEdit combo = sender as LookUpEdit;

            if (combo.Properties.DataSource == null) {
                return;
            }

            // Sizes the drop-down to the bound table's row count (one row for the single engine),
            // overriding the designer's three.
            combo.Properties.DropDownRows = ((DataTable)combo.Properties.DataSource).Rows.Count;
        }

        // notification to parent class when operation has been completed
        public event NotifyOperationComplete__delegate eOperationComplete;
        /// <summary>
        /// Raised from the test workers' completion handlers with the translated message; nothing
        /// happens when the host has not subscribed.
        /// </summary>
        private void NotifyOperationComplete(object Result, bool IsCancelled, Exception Error, String Message)
        {
            if (eOperationComplete != null)
            {
                eOperationComplete(Result, IsCancelled, Error, Message);
            }
        }

        // notification to parent class when the database engine fields change
        public event NotifyDBEngineFieldsAreFilled__delegate eDBEngineFieldsAreFilled;
        /// <summary>
        /// Called on load and from the three ValueChanged handlers to tell the host whether the
        /// credential fields count as filled.
        /// </summary>
        private void NotifyDBEngineFieldsAreFilled(bool areFilled)
        {
            if (eDBEngineFieldsAreFilled != null)
            {
                eDBEngineFieldsAreFilled(areFilled);
            }
        }

        public event NotifyHelpActivated__delegate eHelpActivated;
        private void NotifyHelpActivated(object sender, HelpEventArgs hlpevent)
        {
            if (eHelpActivated != null)
            {
                eHelpActivated(sender, hlpevent);
            }
        }

        /// <summary>
        /// Values copied from the controls when AddSite runs and read by OnDoBackgroundWork;
        /// ThreadName comes from BackgroundArgsBase.
        /// </summary>
        private class AddSiteArgs : BackgroundArgsBase
        {
            public SolsaVelRecord ParentComponent;
            public String DatabaseServerName;
            public String DatabaseName;
            public String DatabaseUserName;
            public String DatabasePassword;
            public String VirtualName;
        }

        /// <summary>
        /// Credentials for the engine-only test, copied in cmdTestEngine_Click.
        /// </summary>
        private class TestEngineArgs : BackgroundArgsBase
        {
            public String DatabaseServerName;
            public String DatabaseUserName;
            public String DatabasePassword;
        }

        /// <summary>
        /// Credentials plus database name for the two-stage test in bgwTestDBConnection_DoWork.
        /// </summary>
        private class TestDBArgs : BackgroundArgsBase
        {
            public String DatabaseServerName;
            public String DatabaseName;
            public String DatabaseUserName;
            public String DatabasePassword;
        }

        /// <summary>
        /// Signatures of the three public events raised toward the host.
        /// </summary>
        public delegate void NotifyDBEngineFieldsAreFilled__delegate(bool areFilled);
        public delegate void NotifyHelpActivated__delegate(object sender, HelpEventArgs hlpevent);
        public delegate void NotifyOperationComplete__delegate(object Result, bool IsCancelled, Exception Error, String Message);
    }
}
