/*
 * Lets an operator enter a SQL Server name, user name and password, then rewrites the connection
 * string of the record held in Component and either restarts its server or reloads it.
 * ModifyConnection copies the fields into an argument object on the UI thread, saves or resets the
 * stored settings, and passes the work to the inherited background runner. OnDoBackgroundWork
 * checks the new server through the record's manager before writing anything, and
 * OnBackgroundWorkComplete turns its result into a translated message. A separate BackgroundWorker
 * behind the Test button checks the same values without writing anything and reports through
 * eOperationComplete. Each text edit re-evaluates the Test button and raises
 * eReadyForDBModification, except while _IgnoreControlEvents is set. Component must be set before
 * ModifyConnection or a test runs, because both read it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Server.Common;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Network.Database;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// Changes the SQL Server connection of a server or component record, then restarts the server
    /// or reloads the component. It can also test a connection and keep the entered values in user
    /// settings.
    /// </summary>
    public class ucModifyCompConnectionToDB : ucBase
    {
        /// <summary>
        /// Raised when the connection test finishes. Result is null whenever Error is set.
        /// </summary>
        public delegate void NotifyOperationComplete__delegate(object Result, bool IsCancelled, Exception Error, String Message);
        /// <summary>
        /// Reports whether server, user name and password are all filled in.
        /// </summary>
        public delegate void NotifyReadyForDBModification__delegate(Boolean ready);

        /// <summary>
        /// Values copied from the form on the UI thread, so the worker never reads controls.
        /// </summary>
        private class UpdateConnectionArgs : BackgroundArgsBase
        {
            /// <summary>
            /// The record whose connection string is rewritten; the worker resolves its server and
            /// manager from it.
            /// </summary>
            public Utils.SolsaVelRecord Component;
            public String DatabaseServerName;
            public String DatabaseName;
            /// <summary>
            /// ModifyConnection always sets SqlServer here, whatever the lookup shows.
            /// </summary>
            public DataSourceType DataSourceType;
            public String DatabaseUserName;
            public String DatabasePassword;
        }
        /// <summary>
        /// Values for the Test button's own worker, kept apart from the modify operation.
        /// </summary>
        private class TestEngineArgs : BackgroundArgsBase
        {
            /// <summary>
            /// No database name is carried; the test passes null in its place.
            /// </summary>
            public String DatabaseServerName;
            public String DatabaseUserName;
            public String DatabasePassword;
        }

        /// <summary>
        /// When true, the text handlers return early. Set it only inside try/finally so it is
        /// always cleared.
        /// </summary>
        Boolean _IgnoreControlEvents = false;
        /// <summary>
        /// Read on the UI thread when the args are built and read directly by
        /// bgwTestDBEngine_DoWork on its worker thread.
        /// </summary>
        Utils.SolsaVelRecord _Component;
        public bool IsFinishedSuccessfully { get { return _IsFinishedSuccessfully; } }
        /// <summary>
        /// Written only on the worker thread in OnDoBackgroundWork. It starts false and becomes
        /// true only when the update and the restart or refresh calls all return.
        /// </summary>
        private bool _IsFinishedSuccessfully = false;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.GroupControl grpDatabaseEngine;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.LookUpEdit cboDatabaseEngine;
        private DevExpress.XtraEditors.TextEdit txtDatabaseServerName;
        private DevExpress.XtraEditors.LabelControl lblSelectDatabaseEngine;
        private DevExpress.XtraEditors.CheckEdit chkSaveSettings;
        private DevExpress.XtraEditors.LabelControl lblDatabasePassword;
        private DevExpress.XtraEditors.LabelControl lblDatabaseUserName;
        private DevExpress.XtraEditors.LabelControl lblDatabaseServerName;
        private DevExpress.XtraEditors.TextEdit txtDatabasePassword;
        private DevExpress.XtraEditors.TextEdit txtDatabaseUserName;
        private DevExpress.XtraEditors.SimpleButton cmdTestEngine;
        private DevExpress.XtraEditors.SimpleButton cmdSelectDatabaseEngine;
        private System.ComponentModel.BackgroundWorker bgwTestDBEngine;

        public event NotifyOperationComplete__delegate eOperationComplete;
        public event NotifyReadyForDBModification__delegate eReadyForDBModification;

        /// <summary>
        /// Plain pass-through to _Component, with no checks, so null can be set; the consumers
        /// below dereference it.
        /// </summary>
        public Utils.SolsaVelRecord Component
        {
            get { return _Component; }
            set { _Component = value; }
        }
        /// <summary>
        /// The lookup gets a one-column table whose Key column serves as both value and display
        /// text, so EditValue holds the engine name as a string.
        /// </summary>
        public ucModifyCompConnectionToDB()
        {
            InitializeComponent();

            // Bind the Database Engine Lookup control
            DataTable dataTableStates = new DataTable("DatabaseEngine");
            dataTableStates.Columns.Add("Key", typeof(String));
            // The only row, so "SQL Server" is the only value the lookup can show as selected.
            dataTableStates.Rows.Add(new object[] { "SQL Server" });

            cboDatabaseEngine.Properties.DataSource = dataTableStates;
            cboDatabaseEngine.Properties.ValueMember = "Key";

            cboDatabaseEngine.Focus();
        }

        /// <summary>
        /// Replaces the designer captions with translated text, one key per control. The Save
        /// settings caption is not among them and keeps its designer text.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            lblDescription.Text = LanguageManager.Translate("Component_ModifyComponentDBConnection_Description");
            grpDatabaseEngine.Text = LanguageManager.Translate("Component_ModifyComponentDBConnection_Group_DatabaseEngine");
            lblSelectDatabaseEngine.Text = LanguageManager.Translate("Component_ModifyComponentDBConnection_SelectDatabaseEngine");
            lblDatabaseServerName.Text = LanguageManager.Translate("Component_ModifyComponentDBConnection_DatabaseServerName");
            lblDatabaseUserName.Text = LanguageManager.Translate("Component_ModifyComponentDBConnection_DatabaseUserName");
            lblDatabasePassword.Text = LanguageManager.Translate("Component_ModifyComponentDBConnection_DatabasePassword");
            cmdTestEngine.Text = LanguageManager.Translate("Component_ModifyComponentDBConnection_Cmd_TestDBEngine");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The engine is restored from settings. With only one row, "SQL Server", any other
            // stored value will not match the lookup.
            cboDatabaseEngine.EditValue = Settings.Default.DatabaseEngine;
            // Setting each Text raises that field's EditValueChanged handler when the text
            // changes. Loading settings therefore also updates the Test button and raises
            // eReadyForDBModification.
            txtDatabaseServerName.Text = Settings.Default.DatabaseServerName;
            txtDatabaseUserName.Text = Settings.Default.DatabaseUsername;
            txtDatabasePassword.Text = Settings.Default.DatabasePassword;

            // The box is checked when any one of the three fields has saved text. Setting it to
            // true raises CheckedChanged, which writes the values just loaded back to settings.
            // Setting it to false from its default raises nothing.
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) && string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) && string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                chkSaveSettings.Checked = false;
            }
            else
            {
                chkSaveSettings.Checked = true;
            }
        }
        /// <summary>
        /// Test is enabled only when all three fields contain more than whitespace.
        /// </summary>
        private void EvalTestEngineButtonState()
        {
            // Example: server "srv", user "  ", password "x" gives a user name that trims to
            // empty, so the button is disabled.
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) || string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) || string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                cmdTestEngine.Enabled = false;
            }
            else
            {
                cmdTestEngine.Enabled = true;
            }
        }
        /// <summary>
        /// While the flag is set, the text handlers return early. Values picked here therefore do
        /// not update the Test button state or raise eReadyForDBModification.
        /// </summary>
        private void FillDatabaseEngineData(String DatabaseServerName, String DatabaseUserName, String DatabasePassword)
        {
            try
            {
                // Set inside the try so the finally always clears it, even if a text assignment
                // throws.
                _IgnoreControlEvents = true;

                txtDatabaseServerName.Text = DatabaseServerName;
                txtDatabaseUserName.Text = DatabaseUserName;
                txtDatabasePassword.Text = DatabasePassword;
            }
            finally
            {
                _IgnoreControlEvents = false;
            }
        }
        /// <summary>
        /// With the box checked, the four values are written to user settings. This is skipped when
        /// the engine value is empty. With the box unchecked, those four settings return to
        /// their defaults and other settings are left as they are.
        /// </summary>
        private void SaveOrResetDatabaseDetails()
        {
            // Called from the checkbox handler and again from ModifyConnection, so the settings
            // follow the box each time either runs.
            if (chkSaveSettings.Checked)
            {
                if (string.IsNullOrEmpty(cboDatabaseEngine.EditValue.ToString()))
                {
                    return;
                }
                else
                {
                    // Three values go through the string indexer and the password through its
                    // typed property. All four reach the same settings store before the single
                    // Save.
                    Settings.Default["DatabaseEngine"] = cboDatabaseEngine.EditValue.ToString();
                    Settings.Default["DatabaseServerName"] = txtDatabaseServerName.Text;
                    Settings.Default["DatabaseUsername"] = txtDatabaseUserName.Text;
                    Settings.Default.DatabasePassword = txtDatabasePassword.Text;
                    Settings.Default.Save();
                }
            }
            else
            {
                // Each value is taken from its property's declared default, so the next OnLoad
                // fills the fields from those defaults and leaves the box unchecked if all three
                // are empty.
                Settings.Default["DatabaseEngine"] = Settings.Default.Properties["DatabaseEngine"].DefaultValue;
                Settings.Default["DatabaseServerName"] = Settings.Default.Properties["DatabaseServerName"].DefaultValue;
                Settings.Default["DatabaseUsername"] = Settings.Default.Properties["DatabaseUsername"].DefaultValue;
                Settings.Default["DatabasePassword"] = Settings.Default.Properties["DatabasePassword"].DefaultValue;
                Settings.Default.Save();
            }
        }
        /// <summary>
        /// Returns false only when the server name is empty, and does no other checks. True means
        /// the background work has started, not that it succeeded. Read IsFinishedSuccessfully
        /// after completion to learn the outcome.
        /// </summary>
        public bool ModifyConnection()
        {
            // Only the server name is required here, and it is not trimmed. User name and password
            // may be empty, unlike for the Test button.
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                MessageBox.Show(this, LanguageManager.Translate("Component_ModifyComponentDBConnection_MissingEngineMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            UpdateConnectionArgs args = new UpdateConnectionArgs();

            args.ThreadName = "UpdateComponentConnection";
            args.Component = _Component;
            args.DatabaseServerName = txtDatabaseServerName.Text;
            // The database name is taken from the component, so it requires Component to be set
            // before this call.
            args.DatabaseName = _Component.PhysicalName;
            // Fixed to SqlServer to match the single engine row in the lookup.
            args.DataSourceType = DataSourceType.SqlServer;
            args.DatabaseUserName = txtDatabaseUserName.Text;
            args.DatabasePassword = txtDatabasePassword.Text;

            // Settings are saved or reset before the change is tried. They persist even if the
            // change later fails.
            SaveOrResetDatabaseDetails();

            // The caller gets true as soon as the work is handed off, before the worker has
            // finished.
            DoBackgroundWork(args, false);

            return true;
        }
        /// <summary>
        /// Runs on the background worker. e.Result is true only when the connection check and the
        /// update both succeed. It is false when either fails, and null after an unexpected
        /// exception or a missing manager. OnBackgroundWorkComplete shows the failure text for
        /// anything but true.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            // Get the data from the arguments
            Utils.SolsaVelRecord component = ((UpdateConnectionArgs)e.Argument).Component;
            // Every value is read from the args copy, so edits made while the worker runs do not
            // change this run.
            String DatabaseServerName = ((UpdateConnectionArgs)e.Argument).DatabaseServerName;
            String DatabaseName = ((UpdateConnectionArgs)e.Argument).DatabaseName;
            DataSourceType DataSourceType = ((UpdateConnectionArgs)e.Argument).DataSourceType;
            String DatabaseUserName = ((UpdateConnectionArgs)e.Argument).DatabaseUserName;
            String DatabasePassword = ((UpdateConnectionArgs)e.Argument).DatabasePassword;

            try
            {
                // A server record is its own target. Any other component goes through its
                // RelatedServer, because the update, restart and refresh calls are all made by
                // server name.
                Utils.SolsaVelServerRecord server = null;
                if ((component) is Utils.SolsaVelServerRecord)
                {
                    server = (component as Utils.SolsaVelServerRecord); //The server
                }
                else
                {
                    server = component.RelatedServer; //The server
                }
                // The manager is found by the server's physical name. For a server record this is
                // the record's own name.
                Utils.SolsaVelManagerRecord manager = Utils.FENROBEXRepository.Instance.GetManager(server.PhysicalName);
                // With no manager this returns before setting e.Result or _IsFinishedSuccessfully.
                // The result stays null, so the operator sees the failure message.
                if (manager == null)
                {
                    return;
                }
                // Progress runs 10, 30, 70, 100 across the steps that follow.
                bgWorker.ReportProgress(10);

                //Check if SQL instance is running:
                try
                {
                    // The new server is checked through the manager before anything is written. A
                    // false result or a CommunicationException stops here, so the stored
                    // connection string is left as it was.
                    bool result = manager.CheckSQLDatabaseConnection(DatabaseServerName, null, DatabaseUserName, DatabasePassword);
                    // A false answer is logged with fixed text, progress jumps to 100, and the
                    // result is false, so the failure message follows.
                    if (!result)
                    {
                        Globals.Log.Report(Logger.LogType.Error, "Error while trying to check if SQL instance is running.", "system");

                        bgWorker.ReportProgress(100);

                        _IsFinishedSuccessfully = false;

                        e.Result = false;

                        return;
                    }

                    // Reached only when the check returned true.
                    bgWorker.ReportProgress(30);
                }
                catch (FENROBEX.Server.Common.CommunicationException ex)
                {
                    Globals.Log.Report(Logger.LogType.Error, "Error while trying to check if SQL instance is running.", "system");

                    bgWorker.ReportProgress(100);

                    _IsFinishedSuccessfully = false;

                    e.Result = false;

                    return;
                }

                // Try to modify the connection to the database and the associated query strings
                if (server.UpdateComponentConnectionString(component.PhysicalName, DatabaseServerName, DatabaseName, DataSourceType, DatabaseUserName, DatabasePassword))
                {
                    // A server must restart to pick up its new connection, and then every cached
                    // entry for it is cleaned and refreshed. Any other component is removed from
                    // the repository first so that the refresh reloads it.
                    if ((component) is Utils.SolsaVelServerRecord)
                    {
                        // The restart is requested before the cached entries are cleaned and
                        // refreshed. If either call throws, the outer catch leaves a null result.
                        manager.RestartServer();

                        bgWorker.ReportProgress(70);

                        //Refresh the server
                        Utils.FENROBEXRepository.Instance.ServerCleanAndRefreshAll(server.PhysicalName);
                    }
                    else
                    {
                        // The component is removed by server and component name first, so
                        // ServerAllRefresh loads it again from the server.
                        Utils.FENROBEXRepository.Instance.RemoveComponentFromRepository(server.PhysicalName, component.PhysicalName);

                        bgWorker.ReportProgress(70);
						
						Utils.FENROBEXRepository.Instance.ServerAllRefresh(server.PhysicalName);
                    }

                    // Success is recorded only after the restart or refresh calls return without
                    // throwing.
                    _IsFinishedSuccessfully = true;

                    e.Result = true;
                }
                else
                {
                    // UpdateComponentConnectionString returned false, so nothing is restarted or
                    // refreshed and the result is false.
                    _IsFinishedSuccessfully = false;

                    e.Result = false;
                }

                // Reached after either branch of the update. The check failures above report 100
                // themselves, and the missing-manager return reports no progress at all.
                bgWorker.ReportProgress(100);
            }
            catch (Exception ex)
            {
                // Any other exception is logged and swallowed, so the worker sees no error. The
                // failure shows up only through the null result.
                Globals.Log.Report(Logger.LogType.Error, "The following exception occurred while trying to update a component's connection string:", ex, "system");

                // Null is not a bool, so OnBackgroundWorkComplete shows the failure text for it.
                e.Result = null;

                _IsFinishedSuccessfully = false;
            }
        }

        /// <summary>
        /// isCancelled is never read. Example: result true gives the success text; false, null or
        /// any exception gives the failure text.
        /// </summary>
        protected override string OnBackgroundWorkComplete(object result, bool isCancelled, Exception exception)
        {
            if (exception != null)
            {
                return LanguagePack.Instance.Translate("Component_ModifyComponentDBConnection_ModifyingConnectionFailed");
            }

            if (result is bool && (bool)result)
            {
                return LanguagePack.Instance.Translate("Component_ModifyComponentDBConnection_ModifyingConnectionSuccessful");
            }

            return LanguagePack.Instance.Translate("Component_ModifyComponentDBConnection_ModifyingConnectionFailed");
        }

        /// <summary>
        /// Opens the server picker modally with the current component. A valid pick fills the three
        /// fields without running the text handlers.
        /// </summary>
        private void cmdSelectDatabaseEngine_Click(object sender, EventArgs e)
        {
            // A new picker is built on each click, and LoadLanguage is called before it is shown.
            Preferences.Utils.frmSelectBase<Preferences.Utils.ucSelectDatabaseServers> frm = new Preferences.Utils.frmSelectBase<Preferences.Utils.ucSelectDatabaseServers>();
            frm.LoadLanguage();
            frm.Component = _Component;
            frm.ShowDialog(this.FindForm());

            if (frm.Canceled)
            {
                // Cancelling the picker, or picking something that is not a DatabaseServerInfo,
                // leaves the fields unchanged.
                return;
            }

            if (frm.SelectedItem != null)
            {
                DatabaseServerInfo item = (frm.SelectedItem as DatabaseServerInfo);
                if (item != null)
                {
                    // The password comes from the picked item along with the name and user, so all
                    // three fields are replaced together.
                    FillDatabaseEngineData(item.ServerName, item.UserName, item.Password);
                }
            }
        }

        /// <summary>
        /// These checks do not trim the text, unlike EvalTestEngineButtonState. A field holding
        /// only spaces gets past them.
        /// </summary>
        private void cmdTestEngine_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                return;
            }

            if (string.IsNullOrEmpty(txtDatabaseUserName.Text))
            {
                return;
            }

            if (string.IsNullOrEmpty(txtDatabasePassword.Text))
            {
                return;
            }

            // The values are copied here on the UI thread, because the worker must not read the
            // controls.
            TestEngineArgs args = new TestEngineArgs();

            args.ThreadName = "CheckDBEngineConnection";
            args.DatabaseServerName = txtDatabaseServerName.Text;
            args.DatabaseUserName = txtDatabaseUserName.Text;
            args.DatabasePassword = txtDatabasePassword.Text;

            // A worker still shutting down after a cancel cannot be started again. The operator
            // gets a warning instead of a second run.
            if (!bgwTestDBEngine.IsBusy)
            {
                // The worker starts before the dialog is shown, so a fast check can finish before
                // ShowDialog runs.
                bgwTestDBEngine.RunWorkerAsync(args);

                frmProgressStatus frm = new frmProgressStatus(this,
                    LanguageManager.Translate("Component_ModifyComponentDBConnection_CheckDBEngineConnection_TestConnection"), true, false, true,
                    frmProgressStatus.StatusIcon.NoIcon);

                // The handler is attached to this dialog instance only. Each Test click builds a
                // new dialog.
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);

                // The progress dialog is modal. The cancel event only asks the worker to stop; the
                // connection check already under way runs to its end.
                frm.ShowDialog(this.FindForm());

                return;
            }

            MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        /// <summary>
        /// The CancellationPending check keeps repeated cancel clicks from calling CancelAsync
        /// again. Because bgwTestDBEngine_DoWork never sets e.Cancel, RunWorkerCompleted still sees
        /// Cancelled as false and receives the check's result.
        /// </summary>
        private void frm_eOperationCancelled()
        {
            if (bgwTestDBEngine.IsBusy && !bgwTestDBEngine.CancellationPending)
            {
                bgwTestDBEngine.CancelAsync();
            }
        }
        /// <summary>
        /// This uses the repository with the manager's URL and binding rather than calling the
        /// manager directly. The manager is looked up the same way as in OnDoBackgroundWork.
        /// </summary>
        private void bgwTestDBEngine_DoWork(object sender, DoWorkEventArgs e)
        {
            // The credentials come from the args copy, but _Component is read directly on this
            // worker thread.
            String DatabaseServerName = ((TestEngineArgs)e.Argument).DatabaseServerName;
            String DatabaseUserName = ((TestEngineArgs)e.Argument).DatabaseUserName;
            String DatabasePassword = ((TestEngineArgs)e.Argument).DatabasePassword;

            try
            {
                Utils.SolsaVelManagerRecord manager = null;
                // Same branching as OnDoBackgroundWork: a server record names its own manager, and
                // any other record goes through RelatedServer.
                if (_Component is Utils.SolsaVelServerRecord)
                {
                    manager = Utils.FENROBEXRepository.Instance.GetManager(_Component.PhysicalName);
                }
                else
                {
                    manager = Utils.FENROBEXRepository.Instance.GetManager(_Component.RelatedServer.PhysicalName);
                }

                // Null is passed for the database name. The boolean answer becomes e.Result as it
                // stands.
                bool result = Utils.FENROBEXRepository.Instance.CheckSQLDatabaseConnection(manager.ManagerURL, manager.Binding, DatabaseServerName, null, DatabaseUserName, DatabasePassword);

                e.Result = result;
            }
            catch (FENROBEX.Server.Common.CommunicationException ex)
            {
                Globals.Log.Report(Logger.LogType.Error, "Error while trying to check if SQL instance is running.", "system");

                // Only CommunicationException becomes a plain false. Any other exception leaves
                // DoWork and reaches RunWorkerCompleted as e.Error.
                e.Result = false;
            }
        }
        /// <summary>
        /// Runs on the thread that started the worker and picks one of three messages: could not
        /// connect on error, OK on true, bad connection on false.
        /// </summary>
        private void bgwTestDBEngine_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            String message = string.Empty;

            if (e.Error != null)
            {
                message = LanguagePack.Instance.Translate("Component_ModifyComponentDBConnection_CouldNotConnectToServer");
            }
            else
            {
                // Result is read only when Error is null, since RunWorkerCompletedEventArgs.Result
                // throws once an error is set.
                if ((Boolean)e.Result)
                {
                    message = LanguagePack.Instance.Translate("Component_ModifyComponentDBConnection_CheckDBEngineConnection_ConnectionOK");
                }
                else
                {
                    message = LanguagePack.Instance.Translate("Component_ModifyComponentDBConnection_CheckDBEngineConnection_BadConnection");
                }
            }

            // The result is passed on only when there was no error, so listeners get null together
            // with the exception.
            NotifyOperationComplete(e.Error == null ? e.Result : null, e.Cancelled, e.Error, message);
        }

        /// <summary>
        /// Without subscribers nothing happens. Listeners receive the message already translated.
        /// </summary>
        private void NotifyOperationComplete(object Result, bool IsCancelled, Exception Error, String Message)
        {
            if (eOperationComplete != null)
            {
                eOperationComplete(Result, IsCancelled, Error, Message);
            }
        }
        /// <summary>
        /// The three text handlers share one rule: eReadyForDBModification(true) fires only when
        /// all three trimmed fields are non-empty, and false otherwise. It is raised on every edit,
        /// even when the state has not changed.
        /// </summary>
        private void txtDatabaseServerName_ValueChanged(object sender, EventArgs e)
        {
            // Returns before anything else, so text set by FillDatabaseEngineData leaves the Test
            // button and the ready state as they were.
            if (_IgnoreControlEvents)
            {
                return;
            }

            this.EvalTestEngineButtonState();

            try
            {
                // Setting the flag around this assignment keeps any handler it triggers from
                // running again.
                _IgnoreControlEvents = true;

                // The picker button is re-enabled on every edit; nothing in this file disables it.
                cmdSelectDatabaseEngine.Enabled = true;
            }
            finally
            {
                _IgnoreControlEvents = false;
            }

            // Example: server "srv", user "sa" and password "" give false, because the trimmed
            // password is empty.
            if (!String.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) &&
                !String.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) &&
                !String.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                NotifyReadyForDBModification(true);
            }
            else
            {
                NotifyReadyForDBModification(false);
            }
        }

        /// <summary>
        /// Same steps as txtDatabaseServerName_ValueChanged. A change to the shared rule must be
        /// made in all three handlers.
        /// </summary>
        private void txtDatabaseUserName_EditValueChanged(object sender, EventArgs e)
        {
            if (_IgnoreControlEvents)
            {
                return;
            }

            this.EvalTestEngineButtonState();

            try
            {
                _IgnoreControlEvents = true;

                // Guarded like the server handler, so handlers raised by this assignment return
                // early.
                cmdSelectDatabaseEngine.Enabled = true;
            }
            finally
            {
                _IgnoreControlEvents = false;
            }

            if (!String.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) &&
                !String.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) &&
                !String.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                NotifyReadyForDBModification(true);
            }
            else
            {
                NotifyReadyForDBModification(false);
            }
        }
        /// <summary>
        /// Same steps and rule as the other two text handlers; only the control that raised the
        /// event differs.
        /// </summary>
        private void txtDatabasePassword_EditValueChanged(object sender, EventArgs e)
        {
            if (_IgnoreControlEvents)
            {
                return;
            }

            this.EvalTestEngineButtonState();

            try
            {
                _IgnoreControlEvents = true;

                cmdSelectDatabaseEngine.Enabled = true;
            }
            finally
            {
                _IgnoreControlEvents = false;
            }

            if (!String.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) &&
                !String.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) &&
                !String.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                NotifyReadyForDBModification(true);
            }
            else
            {
                NotifyReadyForDBModification(false);
            }
        }

        /// <summary>
        /// Each toggle acts at once. Checking saves the current values, and unchecking resets the
        /// saved connection values to their defaults.
        /// </summary>
        private void chkSaveSettings_CheckedChanged(object sender, EventArgs e)
        {
            // Runs for user toggles and for the set to true in OnLoad. Unchecking resets only the
            // saved settings, and the fields keep their text.
            SaveOrResetDatabaseDetails();
        }

        private void cboDatabaseEngine_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The sender is the lookup this handler is wired to in InitializeComponent.
            LookUpEdit edit = sender as LookUpEdit;
            if (edit.Properties.DataSource == null)
            {
                return;
            }
            // The drop-down shows exactly as many rows as the table has. With the single SQL
            // Server row it shows one row and no scroll bar.
            edit.Properties.DropDownRows = (edit.Properties.DataSource as System.Data.DataTable).Rows.Count;
        }
        /// <summary>
        /// Raised synchronously from the text handlers on every edit they do not skip.
        /// </summary>
        private void NotifyReadyForDBModification(Boolean ready)
        {
            if (eReadyForDBModification != null)
            {
                eReadyForDBModification(ready);
            }
        }

        /// <summary>
        /// components is never assigned in InitializeComponent, so it stays null and only the base
        /// disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a description label above a group holding a four-column, five-row
        /// table with the engine lookup, the server name with its picker button, user name, masked
        /// password with the Test button, and the Save settings box. It also attaches every event
        /// handler this control uses, and turns on WorkerSupportsCancellation, which CancelAsync
        /// needs.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.grpDatabaseEngine = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cboDatabaseEngine = new DevExpress.XtraEditors.LookUpEdit();
            this.txtDatabaseServerName = new DevExpress.XtraEditors.TextEdit();
            this.lblSelectDatabaseEngine = new DevExpress.XtraEditors.LabelControl();
            this.chkSaveSettings = new DevExpress.XtraEditors.CheckEdit();
            this.lblDatabasePassword = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseUserName = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseServerName = new DevExpress.XtraEditors.LabelControl();
            this.txtDatabasePassword = new DevExpress.XtraEditors.TextEdit();
            this.txtDatabaseUserName = new DevExpress.XtraEditors.TextEdit();
            this.cmdSelectDatabaseEngine = new DevExpress.XtraEditors.SimpleButton();
            this.cmdTestEngine = new DevExpress.XtraEditors.SimpleButton();
            this.bgwTestDBEngine = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabaseEngine)).BeginInit();
            this.grpDatabaseEngine.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDatabaseEngine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseServerName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveSettings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabasePassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseUserName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblDescription.Location = new System.Drawing.Point(10, 10);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(488, 13);
            this.lblDescription.TabIndex = 46;
            this.lblDescription.Text = "This operation will modify the connection string of a component to its database. ";
            // 
            // grpDatabaseEngine
            // 
            this.grpDatabaseEngine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDatabaseEngine.Controls.Add(this.tableLayoutPanel1);
            this.grpDatabaseEngine.Location = new System.Drawing.Point(10, 42);
            this.grpDatabaseEngine.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDatabaseEngine.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDatabaseEngine.Name = "grpDatabaseEngine";
            this.grpDatabaseEngine.Size = new System.Drawing.Size(496, 163);
            this.grpDatabaseEngine.TabIndex = 44;
            this.grpDatabaseEngine.Text = "Database Engine";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.cboDatabaseEngine, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtDatabaseServerName, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblSelectDatabaseEngine, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.chkSaveSettings, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.lblDatabasePassword, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblDatabaseUserName, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblDatabaseServerName, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtDatabasePassword, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.txtDatabaseUserName, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cmdSelectDatabaseEngine, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmdTestEngine, 3, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 21);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(486, 133);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // cboDatabaseEngine
            // 
            this.cboDatabaseEngine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cboDatabaseEngine.EditValue = "<Null>";
            this.cboDatabaseEngine.Location = new System.Drawing.Point(124, 3);
            this.cboDatabaseEngine.Name = "cboDatabaseEngine";
            this.cboDatabaseEngine.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDatabaseEngine.Properties.Appearance.Options.UseFont = true;
            this.cboDatabaseEngine.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboDatabaseEngine.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboDatabaseEngine.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Key", "Key")});
            this.cboDatabaseEngine.Properties.DisplayMember = "Key";
            this.cboDatabaseEngine.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboDatabaseEngine.Properties.NullText = "";
            this.cboDatabaseEngine.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboDatabaseEngine.Properties.ShowFooter = false;
            this.cboDatabaseEngine.Properties.ShowHeader = false;
            this.cboDatabaseEngine.Properties.ShowLines = false;
            this.cboDatabaseEngine.Properties.ValueMember = "Key";
            this.cboDatabaseEngine.Size = new System.Drawing.Size(112, 19);
            this.cboDatabaseEngine.TabIndex = 1;
            this.cboDatabaseEngine.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cboDatabaseEngine_QueryPopUp);
            // 
            // txtDatabaseServerName
            // 
            this.txtDatabaseServerName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDatabaseServerName.EditValue = "";
            this.txtDatabaseServerName.Location = new System.Drawing.Point(124, 30);
            this.txtDatabaseServerName.Name = "txtDatabaseServerName";
            this.txtDatabaseServerName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseServerName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseServerName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseServerName.Size = new System.Drawing.Size(112, 19);
            this.txtDatabaseServerName.TabIndex = 4;
            this.txtDatabaseServerName.EditValueChanged += new System.EventHandler(this.txtDatabaseServerName_ValueChanged);
            // 
            // lblSelectDatabaseEngine
            // 
            this.lblSelectDatabaseEngine.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblSelectDatabaseEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectDatabaseEngine.Appearance.Options.UseFont = true;
            this.lblSelectDatabaseEngine.Location = new System.Drawing.Point(3, 6);
            this.lblSelectDatabaseEngine.Name = "lblSelectDatabaseEngine";
            this.lblSelectDatabaseEngine.Size = new System.Drawing.Size(115, 13);
            this.lblSelectDatabaseEngine.TabIndex = 44;
            this.lblSelectDatabaseEngine.Text = "Select database engine:";
            // 
            // chkSaveSettings
            // 
            this.chkSaveSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.chkSaveSettings.AutoSizeInLayoutControl = true;
            this.chkSaveSettings.Location = new System.Drawing.Point(3, 111);
            this.chkSaveSettings.Name = "chkSaveSettings";
            this.chkSaveSettings.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSaveSettings.Properties.Appearance.Options.UseFont = true;
            this.chkSaveSettings.Properties.Caption = "Save settings";
            this.chkSaveSettings.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkSaveSettings.Size = new System.Drawing.Size(115, 19);
            this.chkSaveSettings.TabIndex = 8;
            this.chkSaveSettings.CheckedChanged += new System.EventHandler(this.chkSaveSettings_CheckedChanged);
            // 
            // lblDatabasePassword
            // 
            this.lblDatabasePassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDatabasePassword.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabasePassword.Appearance.Options.UseFont = true;
            this.lblDatabasePassword.Location = new System.Drawing.Point(3, 87);
            this.lblDatabasePassword.Name = "lblDatabasePassword";
            this.lblDatabasePassword.Size = new System.Drawing.Size(49, 13);
            this.lblDatabasePassword.TabIndex = 47;
            this.lblDatabasePassword.Text = "Password:";
            // 
            // lblDatabaseUserName
            // 
            this.lblDatabaseUserName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDatabaseUserName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseUserName.Appearance.Options.UseFont = true;
            this.lblDatabaseUserName.Location = new System.Drawing.Point(3, 60);
            this.lblDatabaseUserName.Name = "lblDatabaseUserName";
            this.lblDatabaseUserName.Size = new System.Drawing.Size(51, 13);
            this.lblDatabaseUserName.TabIndex = 46;
            this.lblDatabaseUserName.Text = "Username:";
            // 
            // lblDatabaseServerName
            // 
            this.lblDatabaseServerName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDatabaseServerName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseServerName.Appearance.Options.UseFont = true;
            this.lblDatabaseServerName.Location = new System.Drawing.Point(3, 33);
            this.lblDatabaseServerName.Name = "lblDatabaseServerName";
            this.lblDatabaseServerName.Size = new System.Drawing.Size(110, 13);
            this.lblDatabaseServerName.TabIndex = 45;
            this.lblDatabaseServerName.Text = "Database server name:";
            // 
            // txtDatabasePassword
            // 
            this.txtDatabasePassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDatabasePassword.Location = new System.Drawing.Point(124, 84);
            this.txtDatabasePassword.Name = "txtDatabasePassword";
            this.txtDatabasePassword.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabasePassword.Properties.Appearance.Options.UseFont = true;
            this.txtDatabasePassword.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabasePassword.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtDatabasePassword.Properties.PasswordChar = '*';
            this.txtDatabasePassword.Size = new System.Drawing.Size(112, 19);
            this.txtDatabasePassword.TabIndex = 6;
            this.txtDatabasePassword.EditValueChanged += new System.EventHandler(this.txtDatabasePassword_EditValueChanged);
            // 
            // txtDatabaseUserName
            // 
            this.txtDatabaseUserName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDatabaseUserName.Location = new System.Drawing.Point(124, 57);
            this.txtDatabaseUserName.Name = "txtDatabaseUserName";
            this.txtDatabaseUserName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseUserName.Properties.Appearance.Options.UseFont = true;
            this.txtDatabaseUserName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDatabaseUserName.Size = new System.Drawing.Size(112, 19);
            this.txtDatabaseUserName.TabIndex = 5;
            this.txtDatabaseUserName.EditValueChanged += new System.EventHandler(this.txtDatabaseUserName_EditValueChanged);
            // 
            // cmdSelectDatabaseEngine
            // 
            this.cmdSelectDatabaseEngine.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmdSelectDatabaseEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectDatabaseEngine.Appearance.Options.UseFont = true;
            this.cmdSelectDatabaseEngine.Appearance.Options.UseTextOptions = true;
            this.cmdSelectDatabaseEngine.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.cmdSelectDatabaseEngine.Location = new System.Drawing.Point(242, 28);
            this.cmdSelectDatabaseEngine.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectDatabaseEngine.Name = "cmdSelectDatabaseEngine";
            this.cmdSelectDatabaseEngine.Size = new System.Drawing.Size(23, 23);
            this.cmdSelectDatabaseEngine.TabIndex = 3;
            this.cmdSelectDatabaseEngine.Text = "...";
            this.cmdSelectDatabaseEngine.Click += new System.EventHandler(this.cmdSelectDatabaseEngine_Click);
            // 
            // cmdTestEngine
            // 
            this.cmdTestEngine.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.cmdTestEngine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdTestEngine.Appearance.Options.UseFont = true;
            this.cmdTestEngine.Appearance.Options.UseTextOptions = true;
            this.cmdTestEngine.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.cmdTestEngine.Location = new System.Drawing.Point(408, 82);
            this.cmdTestEngine.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdTestEngine.Name = "cmdTestEngine";
            this.cmdTestEngine.Size = new System.Drawing.Size(75, 23);
            this.cmdTestEngine.TabIndex = 7;
            this.cmdTestEngine.Text = "Test";
            this.cmdTestEngine.Click += new System.EventHandler(this.cmdTestEngine_Click);
            // 
            // bgwTestDBEngine
            // 
            this.bgwTestDBEngine.WorkerSupportsCancellation = true;
            this.bgwTestDBEngine.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwTestDBEngine_DoWork);
            this.bgwTestDBEngine.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwTestDBEngine_RunWorkerCompleted);
            // 
            // ucModifyCompConnectionToDB
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.grpDatabaseEngine);
            this.Name = "ucModifyCompConnectionToDB";
            this.Size = new System.Drawing.Size(516, 213);
            ((System.ComponentModel.ISupportInitialize)(this.grpDatabaseEngine)).EndInit();
            this.grpDatabaseEngine.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDatabaseEngine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseServerName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveSettings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabasePassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDatabaseUserName.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
