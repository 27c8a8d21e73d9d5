/*
 * Collects the settings for a new server and creates it: the database engine connection, a new or
 * existing database, and a display name. Text changes in the three engine fields update the Test
 * button, raise eDBEngineFieldsAreFilled, and untick Save Settings. Two BackgroundWorker instances
 * run the engine and database connection tests while a modal progress form is shown; their
 * completion handlers report through eOperationComplete. AddServer copies the fields into an
 * AddServerArgs and hands them to the base class's DoBackgroundWork, which runs OnDoBackgroundWork
 * off the UI thread. The shared flag _ServerFailedCreation then picks the message in
 * OnBackgroundWorkComplete. _Server must be assigned before AddServer or either test runs, because
 * all three read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Logger;
using FENROBEX.DBFramework;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Preferences.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucAddServer : ucBase
    {

        #region Events

        /// <summary>
        /// Raised when either connection test finishes, with the boxed result, the cancel flag, any
        /// error and a translated message for the host to show.
        /// </summary>
        public event NotifyOperationComplete__delegate eOperationComplete;
        public delegate void NotifyOperationComplete__delegate(object Result,
                                                               bool IsCancelled,
                                                               Exception Error,
                                                               string Message);
        /// <summary>
        /// Copies nothing and raises the event only when a handler is attached, so the control
        /// works without a host listening.
        /// </summary>
        private void NotifyOperationComplete(object Result,
                                             bool IsCancelled,
                                             Exception Error,
                                             string Message)
        {
            if (eOperationComplete != null)
                eOperationComplete(Result, IsCancelled, Error, Message);
        }

        /// <summary>
        /// Tells the host whether server name, user name and password all hold non-blank text, so
        /// the host can enable or disable its own next step.
        /// </summary>
        public event NotifyDBEngineFieldsAreFilled__delegate eDBEngineFieldsAreFilled;
        public delegate void NotifyDBEngineFieldsAreFilled__delegate(bool areFilled);
        /// <summary>
        /// Called with true from OnLoad when saved settings exist, and with true or false from each
        /// engine field's value-changed handler.
        /// </summary>
        private void NotifyDBEngineFieldsAreFilled(bool areFilled)
        {
            if (eDBEngineFieldsAreFilled != null)
                eDBEngineFieldsAreFilled(areFilled);
        }

        /// <summary>
        /// Passes F1 help requests up to the host instead of letting them bubble through the
        /// WinForms parent chain.
        /// </summary>
        public event NotifyHelpActivated__delegate eHelpActivated;
        public delegate void NotifyHelpActivated__delegate(object sender, System.Windows.Forms.HelpEventArgs hlpevent);
        /// <summary>
        /// Same null-guarded raise pattern as NotifyOperationComplete.
        /// </summary>
        private void NotifyHelpActivated(object sender, HelpEventArgs hlpevent)
        {
            if (eHelpActivated != null)
                eHelpActivated(sender, hlpevent);
        }

        #endregion

        #region Background Arguments

        /// <summary>
        /// Snapshot of the form fields for server creation, taken on the UI thread so the
        /// background work reads plain strings rather than controls.
        /// </summary>
        private class AddServerArgs : BackgroundArgsBase
        {
            public string DatabaseServerName;
            public string DatabaseName;
            public string DatabaseUserName;
            public string DatabasePassword;
            public string VirtualName;
            public string URL;
        }

        /// <summary>
        /// Inputs for the engine test; no database name is needed to check that the SQL engine
        /// answers.
        /// </summary>
        private class TestEngineArgs : BackgroundArgsBase
        {
            public string DatabaseServerName;
            public string DatabaseUserName;
            public string DatabasePassword;
        }

        /// <summary>
        /// Inputs for the database connection test, which also carry the database name picked in
        /// the Database group.
        /// </summary>
        private class TestDBArgs : BackgroundArgsBase
        {
            public string DatabaseServerName;
            public string DatabaseName;
            public string DatabaseUserName;
            public string DatabasePassword;
        }

        #endregion

        #region Internal members

        /// <summary>
        /// The record whose ServerURL and PhysicalName drive creation and the manager lookup; it
        /// stays null until the host sets Server.
        /// </summary>
        private SolsaVelServerRecord _Server = null;
        public SolsaVelServerRecord Server
        {
            get { return _Server; }
            set { _Server = value; }
        }

        /// <summary>
        /// Set while fields are filled programmatically so the value-changed handlers return early
        /// and skip button and event updates.
        /// </summary>
        bool _IgnoreControlEvents = false;
        /// <summary>
        /// Set by OnDoBackgroundWork when any creation attempt fails and read by
        /// OnBackgroundWorkComplete; nothing in this class sets it back to false.
        /// </summary>
        private bool _ServerFailedCreation = false;

        #endregion
        
        #region Constructor

        /// <summary>
        /// Builds the engine dropdown from a one-row DataTable and puts the form into new-database
        /// mode before any settings are loaded.
        /// </summary>
        public ucAddServer()
        {
            InitializeComponent();

            // Picking an existing database only makes sense after the user switches optDatabase to
            // Existing Database, so the picker starts disabled.
            cmdSelectDatabase.Enabled = false;
            // Create the database engine dropdown.
            DataTable DT = new DataTable("DatabaseEngine");
            // The column name must match ValueMember and DisplayMember set below, otherwise the
            // lookup shows and returns nothing.
            DT.Columns.Add("Key", typeof(string));
            // Add current database engines.
            DT.Rows.Add((object)"SQL Server");
            // Bind database engines to the dropdown.
            cboDatabaseEngine.Properties.DataSource = DT;
            cboDatabaseEngine.Properties.ValueMember = "Key";
            cboDatabaseEngine.Properties.DisplayMember = "Key";

            cmdTestDB.Enabled = false;

            // Selects the first radio item, whose value is "NewDatabase"; this is the same state
            // optDatabase_ValueChanged sets for that choice, with the database name field disabled
            // and the virtual name field enabled.
            optDatabase.EditValue = "NewDatabase";

            // Hooked in code rather than in the designer; the handler forwards the request and
            // marks it handled.
            this.HelpRequested += new HelpEventHandler(ucAddServer_HelpRequested);
        }

        #endregion

        #region LoadLanguage and DoBackgroundWork

        /// <summary>
        /// Replaces the designer's English captions with translated text; the label captions get a
        /// trailing colon appended here, so the translation keys are expected to hold bare words.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguagePack.Instance.Translate("Server_AddServer_Description");
            grpDatabaseEngine.Text = LanguagePack.Instance.Translate("Server_AddSite_Group_DatabaseEngine");
            cmdSQLExpressInstall.Text = LanguagePack.Instance.Translate("Server_AddSite_Cmd_SQLExpressInstall");
            // For example, if the key translates to "Select database engine", the label reads
            // "Select database engine:".
            lblSelectDatabaseEngine.Text = LanguagePack.Instance.Translate("Server_AddSite_SelectDatabaseEngine") + ":";
            lblDatabaseServerName.Text = LanguagePack.Instance.Translate("Server_AddSite_DatabaseServerName") + ":";
            lblDatabaseUserName.Text = LanguagePack.Instance.Translate("Server_AddSite_DatabaseUserName") + ":";
            lblDatabasePassword.Text = LanguagePack.Instance.Translate("Server_AddSite_DatabasePassword") + ":";
            grpDatabase.Text = LanguagePack.Instance.Translate("Server_AddSite_Group_Database");
            grpProperties.Text = LanguagePack.Instance.Translate("Server_AddSite_Group_Properties");
            lblVirtualName.Text = LanguagePack.Instance.Translate("Server_AddSite_VirtualName") + ":";
            cmdTestDB.Text = LanguagePack.Instance.Translate("Server_AddSite_cmd_TestDB");
            cmdTestEngine.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_TestDBEngine");
            chkSaveSettings.Text = LanguagePack.Instance.Translate("Server_AddSite_CheckBox_SaveSettings");
            lblDatabaseTest.Text = LanguagePack.Instance.Translate("Server_AddSite_DatabaseTest") + ":";
            cmdSetDefaults.Text = LanguagePack.Instance.Translate("Server_AddServer_Cmd_SetDefaults");
            // Items are addressed by position: index 0 is the NewDatabase item and index 1 is
            // ExistingDatabase, matching the order set in InitializeComponent.
            optDatabase.Properties.Items[0].Description = LanguagePack.Instance.Translate("Server_AddServer_NewDatabase");
            optDatabase.Properties.Items[1].Description = LanguagePack.Instance.Translate("Server_AddServer_ExistingDatabase");
        }

        /// <summary>
        /// Restores the last saved engine settings, ticks Save Settings when any are present, and
        /// disables the install button once the instance is detected.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Each Text assignment below fires TextChanged, which unticks chkSaveSettings; while
            // the box is already unticked that causes no change, so the saved values are not reset
            // while they are being read.
            cboDatabaseEngine.EditValue = Properties.Settings.Default.DatabaseEngine;
            txtDatabaseServerName.Text = Properties.Settings.Default.DatabaseServerName;
            txtDatabaseUserName.Text = Properties.Settings.Default.DatabaseUsername;
            txtDatabasePassword.Text = Properties.Settings.Default.DatabasePassword;
            // Ticking the box here fires chkSaveSettings_CheckedChanged, which writes the loaded
            // values straight back to settings; all three fields blank leaves the box unticked and
            // raises no fields-filled event.
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) &&
                string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) &&
                string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                chkSaveSettings.Checked = false;
            }
            else
            {
                chkSaveSettings.Checked = true;
                NotifyDBEngineFieldsAreFilled(true);
            }

            // Once the dedicated SQL Express instance is found on this machine, the install button
            // is disabled so it cannot be run again.
            if (SQLExpressDetection.IsFENROBEXInstanceInstalled())
                cmdSQLExpressInstall.Enabled = false;
        }

        /// <summary>
        /// Validates server and user name, then starts creation in the background and returns true
        /// right away; the outcome arrives later through OnBackgroundWorkComplete. The password is
        /// not checked here, so an empty one is passed on as is.
        /// </summary>
        public bool AddServer()
        {
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddSite_MessageError_MissingServerName"),
                    string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (string.IsNullOrEmpty(txtDatabaseUserName.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddSite_MessageError_MissinUsername"),
                   string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // ThreadName comes from BackgroundArgsBase and labels this unit of work for the base
            // class.
            AddServerArgs arg = new AddServerArgs();
            arg.ThreadName = "AddServer";
            arg.DatabaseServerName = txtDatabaseServerName.Text;
            arg.DatabaseName = txtDatabaseName.Text;
            arg.DatabaseUserName = txtDatabaseUserName.Text;
            arg.DatabasePassword = txtDatabasePassword.Text;
            arg.VirtualName = txtVirtualName.Text;
            // Dereferences _Server, so the Server property must be set before calling AddServer.
            arg.URL = _Server.ServerURL.ToString();

            // Launch and forget.
            DoBackgroundWork(arg, false);

            return true;
        }

        /// <summary>
        /// Fills the engine fields with a local default server and account; each assignment fires
        /// the same change handlers as typing would.
        /// </summary>
        public void FillUpUserFields()
        {
            txtDatabaseServerName.Text = "localhost";
            txtDatabaseUserName.Text = "sa";
            txtDatabasePassword.Text = "<DEFAULT_SA_PASSWORD>";
        }

        /// <summary>
        /// Runs on the base class's worker thread: splits the database name list, creates the
        /// server once per entry, reports progress in equal shares, and records success or failure
        /// in e.Result and _ServerFailedCreation.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            string parentPhysicalName = string.Empty;
            string databaseServerName = ((AddServerArgs)e.Argument).DatabaseServerName;
            string databaseName = ((AddServerArgs)e.Argument).DatabaseName;
            string databaseUserName = ((AddServerArgs)e.Argument).DatabaseUserName;
            string databasePassword = ((AddServerArgs)e.Argument).DatabasePassword;
            string nodeVirtualName = ((AddServerArgs)e.Argument).VirtualName;
            string URL = ((AddServerArgs)e.Argument).URL;
            string[] dbArray = null;

            // Dissect database names when multiple databases are defined.
            if (databaseName.Contains(';'))
            {
                // Example: "DbA;DbB" splits into two entries, so the loop below runs twice and
                // each pass is worth half of the progress bar.
                dbArray = databaseName.Split(';');
            }
            else
            {
                // A single name, including an empty one, still yields a one-element array, so the
                // loop always runs at least once.
                dbArray = new string[1];
                dbArray[0] = databaseName;
            }

            // One NodeCreationData is built and shared by every pass of the loop; PhysicalName and
            // DatabaseName take the full, unsplit text.
            NodeCreationData nodeData = new NodeCreationData();
            nodeData.DatabaseServerName = databaseServerName;
            nodeData.DatabaseUserID = databaseUserName;
            nodeData.DatabasePassword = databasePassword;
            nodeData.ParentPhysicalName = parentPhysicalName;
            nodeData.NodeName = nodeVirtualName;
            nodeData.DatabaseName = databaseName;
            // With an empty database name the physical name is empty, which is the case that sends
            // the server URL as connectionURI below.
            nodeData.PhysicalName = databaseName;

            // Stays empty whenever a database name was given; for the new-database path it becomes
            // the server URL only when no name was entered.
            string connectionURI = string.Empty;

            // Fill up URLs.
            if (string.IsNullOrEmpty(nodeData.PhysicalName))
                connectionURI = URL;

            // The outer catch covers anything thrown outside the per-database try blocks, such as
            // the progress reports or RefreshAll.
            try
            {
                if (dbArray != null)
                {
                    // Example: three entries give segment 0.3333 and percentpiece 33.33;
                    // truncating each share to 33 ends the run at 99 rather than 100.
                    double segment = 1.0 / dbArray.Length;
                    double percentpiece = segment * 100;
                    // Starting at zero lets the progress display reset before the first create
                    // call, which may take a while.
                    Int32 currentProgress = 0;
                    bgWorker.ReportProgress(currentProgress);

                    foreach (string dbName in dbArray)
                    {
                        // Check if the operation requires the creation of a new database.
                        if (optDatabase.SelectedIndex == 0)
                        {
                            try
                            {
                                 if (string.IsNullOrEmpty(URL))
                                     FENROBEXRepository.Instance.CreateServer(new Uri(Globals.ServerHttpURL), DataSourceType.SqlServer, connectionURI, nodeData);
                                 else
                                     FENROBEXRepository.Instance.CreateServer(new Uri(URL), DataSourceType.SqlServer, connectionURI, nodeData);
                                // The share is added only after CreateServer returns, so a failed
                                // pass adds nothing to the progress.
                                currentProgress += (Int32)percentpiece;
                            }
                            catch
                            {
                                // Failures are swallowed here and only logged; the loop moves on
                                // to the next entry with the failure flag left set.
                                e.Result = false;
                                Globals.Log.Report(LogType.Error, "Error creating Server with new database.", "system");
                                _ServerFailedCreation = true;
                            }
                        }
                        else // Create the site referencing the existing database.
                        {
                            try
                            {
                                 // Unlike the new-database path, this path has no fallback when
                                 // URL is empty, so new Uri throws and the outer catch records the
                                 // failure.
                                 FENROBEXRepository.Instance.CreateServerWithExistingDB(new Uri(URL), DataSourceType.SqlServer, databaseName, nodeData);
                                 currentProgress += (Int32)percentpiece;
                            }
                            catch
                            {
                                e.Result = false;
                                Globals.Log.Report(LogType.Error, "Error creating Server with existing database.", "system");
                                _ServerFailedCreation = true;
                            }
                        }

                        // Inform the progress.
                        bgWorker.ReportProgress(currentProgress);

                        // No need to log result because logging is being done in the service.
                        if (!_ServerFailedCreation)
                        {
                            // RefreshAll runs after every successful pass, so the repository is
                            // reloaded once per database entry.
                            e.Result = true;
                            // Refresh repository
                            FENROBEXRepository.Instance.RefreshAll();
                        }
                        else
                        {
                            // Jumps the bar to 100 on failure so the progress display completes
                            // instead of stopping partway.
                            currentProgress = 100;
                            e.Result = false;
                            _ServerFailedCreation = true;
                        }

                        // Inform the progress.
                        bgWorker.ReportProgress(currentProgress);
                    } // foreach
                }
            }
            catch (Exception Ex)
            {
                // Logs the exception itself, unlike the inner catches, so unexpected errors keep
                // their details in the log.
                Globals.Log.Report(LogType.Error,"The following exception occurred while trying to create a server:", Ex, "system");
                e.Result = false;
                _ServerFailedCreation = true;
            }
        }

        /// <summary>
        /// Adds nothing to the base behaviour; the base's returned string is passed through
        /// unchanged.
        /// </summary>
        protected override string OnBackgroundWorkerProgressChanged(int progress)
        {
            return base.OnBackgroundWorkerProgressChanged(progress);
        }

        /// <summary>
        /// Picks the message for the finished creation run; an exception wins first, then the
        /// failure flag, then the boolean result.
        /// </summary>
        protected override string OnBackgroundWorkComplete(object result, bool isCancelled, Exception exception)
        {
            // Returning early here also avoids the (bool)result cast, which would fail if an
            // exception left no result.
            if (exception != null)
                return LanguagePack.Instance.Translate("Server_AddServer_CouldNotCreateServer");

            // When no exception is thrown, ServerFailedCreation determines the result - because the underlying service prints exception messages.
            if (_ServerFailedCreation)
                return LanguagePack.Instance.Translate("Server_AddServer_CouldNotCreateServer");
            else
            {
                // By default the routine returns true, but just in case we handle it.
                if ((bool)result)
                    return LanguagePack.Instance.Translate("Server_AddServer_ServerAdded");
                else
                    return LanguagePack.Instance.Translate("Server_AddServer_ServerAddingFailed");
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Enables the engine Test button only when all three fields hold non-blank text; text of
        /// only spaces counts as empty because of Trim.
        /// </summary>
        private void EvalTestEngineButtonState()
        {
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) ||
                string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) ||
                string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                cmdTestEngine.Enabled = false;
            }
            else
                cmdTestEngine.Enabled = true;
        }

        /// <summary>
        /// Fills the three engine fields with the handlers muted, so the value-changed handlers do
        /// not re-evaluate buttons or raise eDBEngineFieldsAreFilled.
        /// </summary>
        private void FillDatabaseEngineData(string DatabaseServerName, 
                                            string DatabaseUserName, 
                                            string DatabasePassword)
        {
            try
            {
                // TextChanged handlers do not check this flag, so Save Settings is still unticked
                // by these assignments.
                _IgnoreControlEvents = true;
                txtDatabaseServerName.Text = DatabaseServerName;
                txtDatabaseUserName.Text = DatabaseUserName;
                txtDatabasePassword.Text = DatabasePassword;
            }
            finally
            {
                // Reset in finally so an exception while setting text cannot leave every
                // value-changed handler silenced.
                _IgnoreControlEvents = false;
            }
        }
        #endregion

        #region ControlEvents

        /// <summary>
        /// Puts the default named instance and account into the fields; the TextChanged handlers
        /// fire and untick Save Settings, which resets the stored settings if it was ticked.
        /// </summary>
        private void cmdSetDefaults_Click(object sender, EventArgs e)
        {
            txtDatabaseServerName.Text = "localhost\\FENROBEX";
            txtDatabaseUserName.Text = "sa";
            txtDatabasePassword.Text = "<DEFAULT_SA_PASSWORD>";
        }

        /// <summary>
        /// Forwarding and then setting Handled stops the default WinForms help from also firing for
        /// this control.
        /// </summary>
        void ucAddServer_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Send the message to the parent
            NotifyHelpActivated(sender, hlpevent);

            // Without this, the request would keep bubbling to parent controls after the host has
            // handled it.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Shared pattern for the three engine fields: skip while muted, update the Test button,
        /// enable the server picker, then report whether all three fields are filled.
        /// </summary>
        private void txtDatabaseServerName_ValueChanged(object sender, EventArgs e)
        {
            // True only inside FillDatabaseEngineData, so server picks filled by that method skip
            // this logic.
            if (_IgnoreControlEvents)
                return;

             EvalTestEngineButtonState();

             // The flag is raised around enabling the picker button so any handler triggered by
             // that change sees the muted state.
             try
             {
                 _IgnoreControlEvents = true;
                 cmdSelectDatabaseEngine.Enabled = true;
             }
             finally
             {
                 _IgnoreControlEvents = false;
             }

            // Same check as EvalTestEngineButtonState, but sent to the host as an event rather
            // than applied to a button.
            if (!string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) &&
                !string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) &&
                !string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
        }

        /// <summary>
        /// Same steps as txtDatabaseServerName_ValueChanged, run when the user name value changes.
        /// </summary>
        private void txtDatabaseUserName_ValueChanged(object sender, EventArgs e)
        {
            if (_IgnoreControlEvents)
                return;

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

            if (!string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) &&
                !string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) &&
                !string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
        }

        /// <summary>
        /// Same steps as txtDatabaseServerName_ValueChanged, run when the password value changes.
        /// </summary>
        private void txtDatabasePassword_ValueChanged(object sender, EventArgs e)
        {
            if (_IgnoreControlEvents)
                return;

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

            if (!string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) &&
                !string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) &&
                !string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
        }

        /// <summary>
        /// Starts the engine test on bgwTestDBEngine and blocks on a modal progress form until the
        /// user closes or cancels it; any empty field makes the click do nothing.
        /// </summary>
        private void cmdTestEngine_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
                return;

            if (string.IsNullOrEmpty(txtDatabaseUserName.Text))
                return;

            if (string.IsNullOrEmpty(txtDatabasePassword.Text))
                return;


            // Values are captured here on the UI thread because DoWork runs on a worker thread.
            TestEngineArgs arg = new TestEngineArgs();
            arg.ThreadName = "CheckDBEngineConnection";
            arg.DatabaseServerName = txtDatabaseServerName.Text;
            arg.DatabaseUserName = txtDatabaseUserName.Text;
            arg.DatabasePassword = txtDatabasePassword.Text;

            // A worker still finishing a cancel is refused with a warning instead of being started
            // again.
            if (!bgwTestDBEngine.CancellationPending)
            {
                bgwTestDBEngine.RunWorkerAsync(arg);

                // Open test connection
                frmProgressStatus frm = new frmProgressStatus(this, LanguageManager.Translate("Server_AddServer_CheckDBEngineConnection_TestConnection"),
                                                              true, false, true, frmProgressStatus.StatusIcon.NoIcon);
                // Cancelling the progress form routes to frm_eOperationCancelled, which calls
                // CancelAsync on whichever test worker is busy.
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                // Owned by the containing form so the dialog stays on top of it and blocks input
                // to it.
                frm.ShowDialog(this.FindForm() as IWin32Window);
            }
            else
            {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"), string.Empty, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Asks the manager that owns this server to check that the SQL engine answers with the
        /// given credentials; every failure becomes a logged false result.
        /// </summary>
        private void bgwTestDBEngine_DoWork(object sender, DoWorkEventArgs e)
        {
            string DatabaseServerName = ((TestEngineArgs)e.Argument).DatabaseServerName;
            string DatabaseUserName = ((TestEngineArgs)e.Argument).DatabaseUserName;
            string DatabasePassword = ((TestEngineArgs)e.Argument).DatabasePassword;

            try
            {
                SolsaVelManagerRecord aManager = null;

                // Resolves the manager by the server's PhysicalName, so Server must be set and
                // known to the repository.
                aManager = FENROBEXRepository.Instance.GetManager(this.Server.PhysicalName);
                bool Result = FENROBEXRepository.Instance.CheckSQLEngineRunning(aManager.ManagerURL,
                                                                           aManager.Binding,
                                                                           DatabaseServerName,
                                                                           DataSourceType.SqlServer,
                                                                           DatabaseUserName,
                                                                           DatabasePassword);
                // The boolean from the service goes out unchanged; true means the engine answered.
                e.Result = Result;
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error,"Error while trying to check if SQL engine is running.", "system");
                e.Result = false;
            }
            catch (Exception)
            {
                Globals.Log.Report(LogType.Error,"Error while trying to check if SQL engine is running.", "system");
                e.Result = false;
            }
        }

        /// <summary>
        /// Turns the engine test outcome into a translated message and passes the raw result,
        /// cancel flag and error on to the host.
        /// </summary>
        private void bgwTestDBEngine_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string Msg = string.Empty;
            if (e.Error != null)
            {
                Msg = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");
            }
            else
            {
                // The cast relies on DoWork always storing a bool, which both of its catch blocks
                // also do.
                if ((bool)e.Result == true)
                    Msg = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_ConnectionOK");
                else
                    Msg = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_BadConnection");
            }

            // The host gets the message and decides how to show it; this control shows nothing
            // itself.
            NotifyOperationComplete(e.Result, e.Cancelled, e.Error, Msg);
        }

        private void bgwTestDBEngine_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// Starts the database connection test in the same way as the engine test; a missing server
        /// name or database name makes the click do nothing.
        /// </summary>
        private void cmdTestDB_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
                return;

            // Unlike the engine test, empty user name and password are let through here.
            if (string.IsNullOrEmpty(txtDatabaseName.Text))
                return;

            TestDBArgs arg = new TestDBArgs();
            arg.ThreadName = "CheckDBConnection";
            arg.DatabaseServerName = txtDatabaseServerName.Text;
            arg.DatabaseName = txtDatabaseName.Text;
            arg.DatabaseUserName = txtDatabaseUserName.Text;
            arg.DatabasePassword = txtDatabasePassword.Text;

            // Same guard as the engine test: a worker with a cancel still pending is refused.
            if (!bgwTestDBConnection.CancellationPending)
            {
                bgwTestDBConnection.RunWorkerAsync(arg);

                // Open test connection
                frmProgressStatus frm = new frmProgressStatus(this, LanguagePack.Instance.Translate("Server_AddNode_CheckDBConnection_TestingConnection"), true, false, true, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.ShowDialog(this.FindForm() as IWin32Window);
            }
            else
            {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"), string.Empty, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Shared by both progress forms; the connection worker is checked first, and only one
        /// worker is cancelled per call.
        /// </summary>
        private void frm_eOperationCancelled()
        {
            if (bgwTestDBConnection.IsBusy && !bgwTestDBConnection.CancellationPending)
                bgwTestDBConnection.CancelAsync();
            else if (bgwTestDBEngine.IsBusy && !bgwTestDBEngine.CancellationPending)
                bgwTestDBEngine.CancelAsync();
        }

        /// <summary>
        /// Asks the manager to check a connection to the SQL server and stores the boolean in
        /// e.Result; a communication failure stores false instead.
        /// </summary>
        private void bgwTestDBConnection_DoWork(object sender, DoWorkEventArgs e)
        {
            string DatabaseServerName = ((TestDBArgs)e.Argument).DatabaseServerName;
            string DatabaseUserName = ((TestDBArgs)e.Argument).DatabaseUserName;
            string DatabasePassword = ((TestDBArgs)e.Argument).DatabasePassword;
            string DatabaseName = ((TestDBArgs)e.Argument).DatabaseName;

            bool Result = false;

            try
            {

                SolsaVelManagerRecord aManager = null;

                // Same PhysicalName lookup as the engine test, so it needs Server set before the
                // click.
                aManager = FENROBEXRepository.Instance.GetManager(this.Server.PhysicalName);
                Result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(aManager.ManagerURL, aManager.Binding, DatabaseServerName, null, DatabaseUserName, DatabasePassword);
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error,"Error while trying to check if SQL instance is running.", "system");
                e.Result = false;
                return;
            }

            // With no database name the first check alone decides the result and the method stops
            // here.
            if (string.IsNullOrEmpty(DatabaseName))
            {
                e.Result = Result;
                return;
            }

            // Stops before the second round trip when e.Cancel is already set.
            if (e.Cancel)
                return;

            try
            {
                SolsaVelManagerRecord aManager = null;

                aManager = FENROBEXRepository.Instance.GetManager(this.Server.PhysicalName);
                Result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(aManager.ManagerURL, aManager.Binding, DatabaseServerName, null, DatabaseUserName, DatabasePassword);
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error,"Error while trying to check SQL database connection.", "system");
                e.Result = false;
                return;
            }

            // Holds the value of the last check that ran.
            e.Result = Result;
        }

        private void bgwTestDBConnection_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// Same message selection as the engine test, but the result passed to the host is null
        /// when the worker ended with an error.
        /// </summary>
        private void bgwTestDBConnection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string Msg = string.Empty;
            if (e.Error != null)
            {
                Msg = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");
            }
            else
            {
                if ((bool)e.Result == true)
                    Msg = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_ConnectionOK");
                else
                    Msg = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_BadConnection");
            }

            // Passing null on error spares the host from reading a result that was never set.
            NotifyOperationComplete((e.Error != null) ? null : e.Result, e.Cancelled, e.Error, Msg);
        }

        /// <summary>
        /// Opens the database picker for the entered engine, then copies the chosen name into the
        /// field and enables Test only for a single database.
        /// </summary>
        private void cmdSelectDatabase_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingServerName"), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (string.IsNullOrEmpty(txtDatabaseUserName.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissinUsername"), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (string.IsNullOrEmpty(txtDatabasePassword.Text))
            {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingPassword"), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string DatabaseServerName = txtDatabaseServerName.Text;
            string DatabaseUserName = txtDatabaseUserName.Text;
            string DatabasePassword = txtDatabasePassword.Text;

            // The picker gets two lists: component types it may show and one type it requires,
            // passed as built here.
            List<SolsaVelType> AllowedComponentTypes = new List<SolsaVelType>();
            List<SolsaVelType> RequiredComponentTypes = new List<SolsaVelType>();

            AllowedComponentTypes.Add(SolsaVelType.FENROBEXSun);
            AllowedComponentTypes.Add(SolsaVelType.FENROBEXGeneva);
            RequiredComponentTypes.Add(SolsaVelType.FENROBEXUniverse);

            frmSelectDatabases frmSD = new frmSelectDatabases(DatabaseServerName,
                                                              DatabaseUserName,
                                                              DatabasePassword,
                                                              AllowedComponentTypes,
                                                              RequiredComponentTypes);
            // The picker receives the server record and builds its text through LoadLanguage
            // before it is shown modally.
            frmSD.Component = this.Server;
            frmSD.LoadLanguage();
            frmSD.ShowDialog();

            // Nothing changes when the picker is cancelled or returns no selection.
            if (!frmSD.Canceled)
            {
                if (frmSD.SelectedItem != null)
                {
                    // A selection that is not a string gives null here, and the Contains call
                    // below then throws.
                    string Database = frmSD.SelectedItem as string;
                    if (Database != null)
                        txtDatabaseName.Text = Database;

                    // This is a workaround until the external database reference context work.
                    if (Database.Contains(';'))
                        cmdTestDB.Enabled = false;
                    else
                        cmdTestDB.Enabled = true;
                }
            }
        }

        private void cboDatabaseEngine_ValueChanged(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Ticking saves the current field values, and unticking resets those four settings to their
        /// defaults. cboDatabaseEngine.EditValue must be non-null when ticking, or ToString throws.
        /// </summary>
        private void chkSaveSettings_CheckedChanged(object sender, EventArgs e)
        {
            // Saving happens at once on every tick or untick, so a TextChanged that unticks the
            // box also wipes the stored values.
            if (chkSaveSettings.Checked == true)
            {
                Properties.Settings.Default.DatabaseEngine = cboDatabaseEngine.EditValue.ToString();
                Properties.Settings.Default.DatabaseServerName = txtDatabaseServerName.Text;
                Properties.Settings.Default.DatabaseUsername = txtDatabaseUserName.Text;
                Properties.Settings.Default.DatabasePassword = txtDatabasePassword.Text;
                Properties.Settings.Default.Save();
            }
            else
            {
                // The string indexer is used so each setting can be set to the DefaultValue
                // declared for it in the settings metadata.
                Properties.Settings.Default["DatabaseEngine"] = Properties.Settings.Default.Properties["DatabaseEngine"].DefaultValue;
                Properties.Settings.Default["DatabaseServerName"] = Properties.Settings.Default.Properties["DatabaseServerName"].DefaultValue;
                Properties.Settings.Default["DatabaseUsername"] = Properties.Settings.Default.Properties["DatabaseUsername"].DefaultValue;
                Properties.Settings.Default["DatabasePassword"] = Properties.Settings.Default.Properties["DatabasePassword"].DefaultValue;
                Properties.Settings.Default.Save();
            }
        }
 
        /// <summary>
        /// Opens the server picker and fills the engine fields from the chosen DatabaseServerInfo;
        /// any exception from the picker is swallowed and leaves the fields as they were.
        /// </summary>
        private void cmdSelectDatabaseEngine_Click(object sender, EventArgs e)
        {
            try
            {
                // frmSelectBase hosts a ucSelectDatabaseServers and exposes the user's choice
                // through SelectedItem and Canceled.
                frmSelectBase<ucSelectDatabaseServers> frm = new frmSelectBase<ucSelectDatabaseServers>();
                frm.Component = this.Server;
                frm.LoadLanguage();
                frm.ShowDialog();

                if (!frm.Canceled)
                {
                    if (frm.SelectedItem != null)
                    {
                        // A selection of any other type is ignored without a message.
                        DatabaseServerInfo DSI = frm.SelectedItem as DatabaseServerInfo;
                        if (DSI != null)
                        {
                            // Goes through FillDatabaseEngineData so the value-changed handlers
                            // stay muted while the three fields change together.
                            FillDatabaseEngineData((DSI).ServerName, (DSI).UserName,
                                                   (DSI).Password);
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Runs the SQL Express installer dialog and, unless it was cancelled, points the fields at
        /// the installed instance and saves them.
        /// </summary>
        private void cmdSQLExpressInstall_Click(object sender, EventArgs e)
        {
            frmInstallSQLExpress frm = new frmInstallSQLExpress();
            frm.eNotifyInstallationFinished += new frmInstallSQLExpress.NotifyInstallationFinished__delegate(frm_eNotifyInstallationFinished);
            frm.ShowDialog();

            if (!frm.Canceled)
            {
                // These assignments untick Save Settings through TextChanged; the explicit tick
                // below then saves the new values.
                txtDatabaseServerName.Text = @"(local)\FENROBEX";
                txtDatabaseUserName.Text = "sa";
                txtDatabasePassword.Text = "<DEFAULT_SA_PASSWORD>";
                // Ticking after the text is set is what stores these values, since
                // chkSaveSettings_CheckedChanged reads the fields at that moment.
                chkSaveSettings.Checked = true;
            }
        }

        /// <summary>
        /// Raised by the installer when it finishes, so the install button is turned off even
        /// before the dialog closes.
        /// </summary>
        void frm_eNotifyInstallationFinished()
        {
            cmdSQLExpressInstall.Enabled = false;
        }

        /// <summary>
        /// Any edit to the server name, whether typed or set in code, unticks Save Settings and so
        /// resets the stored values.
        /// </summary>
        private void txtDatabaseServerName_TextChanged(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Enables database Test only while a database name is present.
        /// </summary>
        private void txtDatabaseName_EditValueChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtDatabaseName.Text))
            {
                cmdTestDB.Enabled = true;
            }
            else
            {
                cmdTestDB.Enabled = false;
            }
        }

        /// <summary>
        /// Switches between picking an existing database and creating a new one by turning the
        /// matching inputs on and off.
        /// </summary>
        private void optDatabase_ValueChanged(object sender, EventArgs e)
        {
            // The values compared are the item values "NewDatabase" and "ExistingDatabase" set in
            // InitializeComponent, not the translated captions.
            if (optDatabase.EditValue.ToString() == "ExistingDatabase")
            {
                txtDatabaseName.Enabled = true;
                cmdTestDB.Enabled = false;
                cmdSelectDatabase.Enabled = true;
                txtVirtualName.Enabled = false;
                
            }
            else
            {
                txtDatabaseName.Enabled = false;
                cmdTestDB.Enabled = false;
                cmdSelectDatabase.Enabled = false;
                txtVirtualName.Enabled = true;
            }
        }

        /// <summary>
        /// Sizes the dropdown to its data before it opens so every engine row shows without
        /// scrolling.
        /// </summary>
        private void cboDatabaseEngine_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LookUpEdit le = sender as LookUpEdit;
            if (le.Properties.DataSource == null)
                return;

            // With the one-row table built in the constructor, this sets DropDownRows to 1.
            le.Properties.DropDownRows = ((DataTable)le.Properties.DataSource).Rows.Count;
        }

        #endregion
    }
}
