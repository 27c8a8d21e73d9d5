/*
 * Provides the add-node panel. The user enters a database server and credentials, then either
 * creates nodes with a new database, from one or more device addresses that can each be copied
 * several times, or attaches one or more existing databases. AddNode captures the control values
 * into AddNodeArgs and hands them to the base class's background work, which calls
 * FENROBEXRepository once per node. Two separate BackgroundWorkers test the server connection and
 * the database connection behind a modal progress form and report through eOperationComplete. The
 * engine fields are loaded from settings and saved to them through the Save settings check box,
 * and the shared _IgnoreControlEvents flag lets programmatic fills skip the value-changed
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Preferences.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.DBFramework;
using FENROBEX.Client.Winform.Properties;

namespace FENROBEX.Client.Winform.UIElements.Main {
    public partial class ucAddNodes : ucBase {
        /// <summary>
        /// Parent record the new nodes are created under. The worker code reads its PhysicalName
        /// and RelatedServer, and the test workers choose the manager by whether it is a
        /// SolsaVelServerRecord, so it must be set before AddNode or either Test button is used.
        /// </summary>
        private SolsaVelRecord                      _ParentComponent;
        /// <summary>
        /// True while FillDatabaseEngineData or a value-changed handler is setting controls, so the
        /// three ValueChanged handlers return at once instead of re-running their button and
        /// notification logic; the TextChanged handlers do not check it.
        /// </summary>
        private bool                                    _IgnoreControlEvents;
        /// <summary>
        /// Set on the worker thread whenever a single CreateNode or CreateNodeWithExistingDB call
        /// throws, and reset at the start of each run. OnBackgroundWorkComplete checks it right
        /// after the exception case, so a partial failure is reported as a failure even when the
        /// other nodes were created.
        /// </summary>
        private bool                                    _OneOrMoreNodesFailedCreation;

        /// <summary>
        /// Values captured from the controls by AddNode and passed as the worker argument;
        /// OnDoBackgroundWork casts e.Argument to this type. DeviceIP, VirtualName and DatabaseName
        /// may each hold several entries joined by ';'.
        /// </summary>
        private class AddNodeArgs : BackgroundArgsBase {
            public SolsaVelRecord   ParentComponent;
            public string               DatabaseServerName;
            public string               DatabaseName;
            public string               DatabaseUserName;
            public string               DatabasePassword;
            public string               VirtualName;
            public string               DeviceIP;
            public long                 GMTOffset;
            /// <summary>
            /// Comes from txtNumberOfCopies, which holds at most five digits because of its mask;
            /// an empty box becomes 1.
            /// </summary>
            public int                  NumberOfCopies;
        }

        /// <summary>
        /// Server credentials for bgwTestDBEngine_DoWork; there is no database name because only
        /// the server connection is tested.
        /// </summary>
        private class TestEngineArgs : BackgroundArgsBase {
            public string               DatabaseServerName;
            public string               DatabaseUserName;
            public string               DatabasePassword;
        }

        /// <summary>
        /// Arguments for bgwTestDBConnection_DoWork, which tests the server first and then, when
        /// DatabaseName is non-empty, the named database.
        /// </summary>
        private class TestDBArgs : BackgroundArgsBase {
            public string               DatabaseServerName;
            public string               DatabaseName;
            public string               DatabaseUserName;
            public string               DatabasePassword;
        }

        /// <summary>
        /// Result is the worker's bool, or null when the worker threw; Message is the translated
        /// text chosen by the completion handler that raises the event.
        /// </summary>
        public delegate void NotifyOperationComplete__delegate(object Result, bool IsCancelled, Exception Error, string Message);
        public event NotifyOperationComplete__delegate eOperationComplete;
        /// <summary>
        /// Raises eOperationComplete only when it has subscribers; both test completion handlers
        /// call it from RunWorkerCompleted.
        /// </summary>
        private void NotifyOperationComplete(object Result, bool IsCancelled, Exception Error, string Message) {
            if (eOperationComplete != null) {
                eOperationComplete(Result, IsCancelled, Error, Message);
            }
        }

        /// <summary>
        /// areFilled is true when the server name and the user name are both non-empty.
        /// </summary>
        public delegate void NotifyDBEngineFieldsAreFilled__delegate(bool areFilled);
        public event NotifyDBEngineFieldsAreFilled__delegate eDBEngineFieldsAreFilled;
        /// <summary>
        /// Raised from OnLoad and from the server-name and user-name value handlers; the password
        /// handler never raises it, so the password does not count toward "filled".
        /// </summary>
        private void NotifyDBEngineFieldsAreFilled(bool areFilled) {
            if (eDBEngineFieldsAreFilled != null) {
                eDBEngineFieldsAreFilled(areFilled);
            }
        }

        public SolsaVelRecord ParentComponent {
            get {
                return _ParentComponent;
            }

            set {
                _ParentComponent = value;
            }
        }

        /// <summary>
        /// Both cmdSelectDatabase and cmdTestDB start disabled; they are enabled later by
        /// optDatabase_ValueChanged, cmdSelectDatabase_Click or txtDatabaseName_EditValueChanged.
        /// </summary>
        public ucAddNodes() : base() {
            this.InitializeComponent();

            this.cmdSelectDatabase.Enabled = false;

            // The table has a single "SQL Server" row under the designer's "Key" column, so
            // cboDatabaseEngine_QueryPopUp later shrinks the dropdown to one row.
            DataTable dataSource = new DataTable("DatabaseEngine");
            dataSource.Columns.Add("Key", System.Type.GetType("System.String"));
            dataSource.Rows.Add(new object[] { "SQL Server" });
            this.cboDatabaseEngine.Properties.DataSource = dataSource;
            this.cboDatabaseEngine.Properties.ValueMember = "Key";

            this.cmdTestDB.Enabled = false;
            this.cboDatabaseEngine.Focus();

            // bgWorker belongs to ucBase; with cancellation off, node creation started by AddNode
            // cannot be cancelled, unlike the two test workers.
            this.bgWorker.WorkerSupportsCancellation = false;
        }

        /// <summary>
        /// Replaces the designer captions with translated text; the trailing colon on labels is
        /// appended here rather than taken from the translation.
        /// </summary>
        protected override void OnUILoadLanguage() {
            this.lblDescription.Text = LanguagePack.Instance.Translate("Server_AddNode_Description");
            this.grpDatabaseEngine.Text = LanguagePack.Instance.Translate("Server_AddNode_Group_DatabaseEngine");
            this.cmdSQLExpressInstall.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_SQLExpressInstall");
            this.lblSelectDatabaseEngine.Text = LanguagePack.Instance.Translate("Server_AddNode_SelectDatabaseEngine") + ":";
            this.lblDatabaseServerName.Text = LanguagePack.Instance.Translate("Server_AddNode_DatabaseServerName") + ":";
            this.lblDatabaseUserName.Text = LanguagePack.Instance.Translate("Server_AddNode_DatabaseUserName") + ":";
            this.lblDatabasePassword.Text = LanguagePack.Instance.Translate("Server_AddNode_DatabasePassword") + ":";
            this.grpDatabase.Text = LanguagePack.Instance.Translate("Server_AddNode_Group_Database");
            this.grpProperties.Text = LanguagePack.Instance.Translate("Server_AddNode_Group_Properties");
            this.lblVirtualName.Text = LanguagePack.Instance.Translate("Server_AddNode_VirtualName") + ":";
            this.lblDeviceIP.Text = LanguagePack.Instance.Translate("Server_AddNode_DeviceIP") + ":";
            this.cmdTestDB.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_TestDB");
            this.cmdTestEngine.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_TestDBEngine");
            this.chkSaveSettings.Text = LanguagePack.Instance.Translate("Server_AddNode_CheckBox_SaveSettings");
            this.lblDatabaseTest.Text = LanguagePack.Instance.Translate("Server_AddNode_DatabaseTest") + ":";
            this.lblGMTOffset.Text = LanguagePack.Instance.Translate("Server_AddNode_GMTOffset") + ":";
        }

        protected override void OnLoad(EventArgs e) {
            // Selects "New Database"; the resulting value change runs optDatabase_ValueChanged,
            // which enables the device fields and locks the database ones.
            this.optDatabase.SelectedIndex                  = 0;
            this.cboDatabaseEngine.EditValue                = Settings.Default.DatabaseEngine;
            this.txtDatabaseServerName.Text                 = Settings.Default.DatabaseServerName;
            this.txtDatabaseUserName.Text                   = Settings.Default.DatabaseUsername;
            this.txtDatabasePassword.Text                   = Settings.Default.DatabasePassword;

            // The check box is set after the three texts because each text assignment raises
            // TextChanged, which unchecks it. Setting it to true afterwards raises CheckedChanged,
            // which writes the same values back into settings. Any one non-empty field counts
            // here, which differs from the value handlers.
            if( (string.IsNullOrEmpty(this.txtDatabaseServerName.Text)) &&
                (string.IsNullOrEmpty(this.txtDatabaseUserName.Text)) &&
                (string.IsNullOrEmpty(this.txtDatabasePassword.Text)) ) {
                    this.chkSaveSettings.Checked            = false;
            } else {
                this.chkSaveSettings.Checked                = true;
                
                // Filling Database Engine fields...
                NotifyDBEngineFieldsAreFilled(true);
            }

            // The install button stays disabled when the FENROBEX SQL Express instance is already
            // detected.
            if( SQLExpressDetection.IsFENROBEXInstanceInstalled() ) {
                this.cmdSQLExpressInstall.Enabled           = false;
            }

            // FillGMTList must run before the assignments below so that the "D2" strings match
            // rows in the lookup tables.
            this.FillGMTList();

            // Worked: an offset of -03:30 gives Hours -3 and Minutes -30. "D2" turns -3 into
            // "-03", a row FillGMTList builds, and Math.Abs gives "30", because the minutes list
            // has no negative entries.
            TimeSpan GMTOffset = Globals.GetGMTOffset();
            this.cboGMTHours.EditValue = GMTOffset.Hours.ToString("D2");
            this.cboGMTMins.EditValue = Math.Abs(GMTOffset.Minutes).ToString("D2");
        }

        /// <summary>
        /// Returns true only once the background work has been started. It returns false when the
        /// server name or user name is empty or when the user declines the copy prompt; an empty
        /// password is accepted here.
        /// </summary>
        public bool AddNode() {
            if( string.IsNullOrEmpty(this.txtDatabaseServerName.Text) ) {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingServerName"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            
            if( string.IsNullOrEmpty(this.txtDatabaseUserName.Text) ) {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissinUsername"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            AddNodeArgs args                = new AddNodeArgs();
            args.ThreadName                 = "AddNode";
            args.ParentComponent            = _ParentComponent;
            args.DatabaseServerName         = this.txtDatabaseServerName.Text;
            args.DatabaseName               = this.txtDatabaseName.Text;
            args.DatabaseUserName           = this.txtDatabaseUserName.Text;
            args.DatabasePassword           = this.txtDatabasePassword.Text;
            args.VirtualName                = this.txtVirtualName.Text;
            // A device picked from the dialog stores its address or addresses in the Tag, and that
            // takes precedence over the text box while the field is locked.
            args.DeviceIP                   = string.Empty;
            // A single picked device leaves the field enabled, so the possibly edited text is
            // used; several picked devices lock it, and then the joined list in the Tag is used.
            if( this.txtDeviceIP.Tag != null && !this.txtDeviceIP.Enabled ) {
                args.DeviceIP               = this.txtDeviceIP.Tag.ToString();
            } else {
                args.DeviceIP               = this.txtDeviceIP.Text;
            }
            
            // The mask "\d{0,5}" admits up to 99999, so int.Parse fits in an int. An empty box
            // means one copy, and a typed 0 leaves the creation loop with no iterations, so no
            // node is created.
            if( string.IsNullOrEmpty(this.txtNumberOfCopies.Text) ) {
                args.NumberOfCopies         = 1;
            } else {
                args.NumberOfCopies         = int.Parse(this.txtNumberOfCopies.Text);
            }

            // Asks only when more than one copy is requested; Button2 makes "No" the default, and
            // No returns false without starting any work.
            if( args.NumberOfCopies > 1 ) {
                StringBuilder sb        = new StringBuilder();
                sb.AppendLine("Creating copies of the featured node can take a long time.");
                sb.AppendLine("Do you wish to continue?");
                DialogResult result     = MessageBox.Show(this, sb.ToString(), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                if( result == DialogResult.No ) {
                return false;
            }
            }

            // Hands the captured args to the base class's DoBackgroundWork; OnDoBackgroundWork
            // below expects them as e.Argument.
            this.DoBackgroundWork(args, false);

            return true;
        }

        /// <summary>
        /// Public helper that fills the three engine fields with fixed values. Each assignment
        /// raises TextChanged, which unchecks Save settings, and the matching value-changed
        /// handler.
        /// </summary>
        public void FillUpUserFields() {
            this.txtDatabaseServerName.Text     = "localhost";
            this.txtDatabaseUserName.Text       = "sa";
            this.txtDatabasePassword.Text       = "<SQL_SA_PASSWORD>";
        }

        /// <summary>
        /// e.Result ends as true when every creation succeeded. It is false when the manager name
        /// is empty or any creation failed, and null when an unexpected exception escapes the
        /// loops.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e) {
            int progress;
            string[]                nodesToCopy             = null;
            string[]                devicesIP               = null;
            string[]                namePostfixTemplate     = null;

            _OneOrMoreNodesFailedCreation = false;

            SolsaVelRecord  parentComponent                     = ( (AddNodeArgs)e.Argument ).ParentComponent;
            string              DatabaseServerName                  = ( (AddNodeArgs)e.Argument ).DatabaseServerName;
            string              DatabaseName                        = ( (AddNodeArgs)e.Argument ).DatabaseName;
            string              DatabaseUserName                    = ( (AddNodeArgs)e.Argument ).DatabaseUserName;
            string              DatabasePassword                    = ( (AddNodeArgs)e.Argument ).DatabasePassword;
            string              VirtualName                         = ( (AddNodeArgs)e.Argument ).VirtualName;
            string              DeviceIP                            = ( (AddNodeArgs)e.Argument ).DeviceIP;
            long                GMTOffset                           = ( (AddNodeArgs)e.Argument ).GMTOffset;
            int                 NumberOfCopies                      = ( (AddNodeArgs)e.Argument ).NumberOfCopies;

            // One NodeCreationData is shared by every iteration. The loops overwrite NodeName and
            // DeviceIP (new database) or DatabaseName and PhysicalName (existing database) before
            // each repository call, so every other field carries the same value into every node.
            NodeCreationData nodeData                               = new NodeCreationData();
            nodeData.DatabaseServerName                             = DatabaseServerName;
            nodeData.DatabaseUserID                                 = DatabaseUserName;
            nodeData.DatabasePassword                               = DatabasePassword;
            nodeData.ParentPhysicalName                             = parentComponent.PhysicalName;
            nodeData.NodeName                                       = VirtualName;
            nodeData.GMTOffset                                      = GMTOffset;
            nodeData.DeviceIP                                       = DeviceIP;

            // Nodes are created through the manager of the parent's related server. An empty
            // physical name ends the work with false before any progress is reported.
            string managerPhysicalName                              = parentComponent.RelatedServer.PhysicalName;

            if( string.IsNullOrEmpty(managerPhysicalName) ) {
                e.Result                                = false;
                return;
            }

            string managerUserName, managerPassword;
            // The manager credentials come from configuration, not from the database user name and
            // password typed in this control.
            FENROBEXRepository.Instance.GetUserCredentialsFromConfiguration(managerPhysicalName, out managerUserName, out managerPassword);

            try {
                // Reads the radio group directly: index 0 is "New Database", and any other
                // selection takes the existing-database branch.
                if( this.optDatabase.SelectedIndex == 0 ) {
                    // Creating node with new DB
                    if( DeviceIP.Contains(';') ) {
                        devicesIP                                   = DeviceIP.Split(';');
                    } else {
                        devicesIP                                   = new string[1];
                        devicesIP[0]                                = DeviceIP;
                    }

                    if(VirtualName.Contains(';') ) {
                        namePostfixTemplate                         = VirtualName.Split(';');
                    } else {
                        namePostfixTemplate                         = new string[1];
                        namePostfixTemplate[0]                      = VirtualName;
                    }

                    // Worked: 2 devices and 2 copies give 1/(2*2) = 0.25, so 25 per iteration and
                    // progress 25, 50, 75, 100. With 3 devices and 1 copy each step is (int)33.33
                    // = 33, reaching 99, and the final ReportProgress(100) completes it.
                    double valuePerIteration                        = 1.0 / (devicesIP.Length * NumberOfCopies);
                    double percentPerIteration                      = valuePerIteration * 100;

                    progress                                        = 0;
                    this.bgWorker.ReportProgress(progress);

                    for( int n = 0; n < devicesIP.Length; n++ ) {
                        for( int i = 0; i < NumberOfCopies; i++ ) {
                            if( string.IsNullOrEmpty(VirtualName) ) {
                                nodeData.NodeName                       = devicesIP[n] + "_" + (i + 1).ToString("D5");
                            } else {
                                // The name list is indexed with the device index. Devices beyond
                                // the end of the name list are named after their address, as when
                                // no name is typed.
                                nodeData.NodeName                       = (n < namePostfixTemplate.Length ? namePostfixTemplate[n] : devicesIP[n]) + "_" + (i + 1).ToString("D5");
                            }
                            
                            nodeData.DeviceIP                           = devicesIP[n];
                            // Each node has its own try: a failure is logged and flagged, then the
                            // loop continues with the remaining nodes, so nodes created before or
                            // after it stay created.
                            try {
                                FENROBEXRepository.Instance.CreateNode(managerUserName, managerPassword, DataSourceType.SqlServer, managerPhysicalName, nodeData);
                            } catch {
                                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Failed to create node with new database.", "system" );
                                e.Result                                = false;
                                _OneOrMoreNodesFailedCreation           = true;
                            }

                            // Progress advances after a failed node as well, so it counts attempts
                            // rather than successes.
                            progress                                    += (int)percentPerIteration;
                            this.bgWorker.ReportProgress(progress);
                        }
                    }
                } else {
                    // Creating node with existing DB
                    if(DatabaseName.Contains(';') ) {
                        // The list comes from the database picker in cmdSelectDatabase_Click,
                        // which joins several names with ';'.
                        nodesToCopy                                 = DatabaseName.Split(';');
                    } else {
                        nodesToCopy                                 = new string[1];
                        nodesToCopy[0]                              = DatabaseName;
                    }

                    // Worked: 3 databases give (int)33.33 = 33 per step and 99 after the loop,
                    // then 100 is reported below.
                    double valuePerIteration                        = 1.0 / nodesToCopy.Length;
                    double percentPerIteration                      = valuePerIteration * 100;

                    progress                                        = 0;
                    this.bgWorker.ReportProgress(progress);

                    foreach( string currentDB in nodesToCopy ) {
                        // Each database name is used both as the database and as the node's
                        // PhysicalName.
                        nodeData.DatabaseName                       = currentDB;
                        nodeData.PhysicalName                       = currentDB;

                        try {
                            FENROBEXRepository.Instance.CreateNodeWithExistingDB(managerUserName, managerPassword, DataSourceType.SqlServer, managerPhysicalName, nodeData);
                        } catch {
                            Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Failed to create node with existing database.", "system");
                            e.Result                                = false;
                            _OneOrMoreNodesFailedCreation           = true;
                        }

                        progress                                    += (int)percentPerIteration;
                        this.bgWorker.ReportProgress(progress);
                    }
                }

                // Progress is pushed to 100 in both cases, so truncated steps never leave it
                // short. The final result follows the shared flag, which a later successful
                // creation never clears.
                if( !_OneOrMoreNodesFailedCreation ) {
                this.bgWorker.ReportProgress(100);
                    e.Result                                        = true;
                } else {
                    this.bgWorker.ReportProgress(100);
                    e.Result                                        = false;
                }

            } catch( Exception exc ) {
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "The following exception occurred while trying to create a node:", exc, "system");
                // A null result marks an unexpected exception, as distinct from false, which means
                // one or more creations failed. OnBackgroundWorkComplete reports a null result as
                // a failed addition.
                e.Result                                            = null;
            }
        }

        /// <summary>
        /// Passes the progress through unchanged; the returned string is whatever ucBase produces.
        /// </summary>
        protected override string OnBackgroundWorkerProgressChanged(int progress) {
            return base.OnBackgroundWorkerProgressChanged(progress);
        }

        /// <summary>
        /// The order of checks matters: an exception wins, then the shared failure flag, then a
        /// true result. A false or null result falls through to the "adding failed" message.
        /// Worked: if two of three nodes were created, the flag is set and the "could not create
        /// node" text is returned.
        /// </summary>
        protected override string OnBackgroundWorkComplete(object result, bool isCancelled, Exception exception) {
            if( exception != null) {
                return LanguagePack.Instance.Translate("Server_AddNode_CouldNotCreateNode");
            } else if( _OneOrMoreNodesFailedCreation ) {
                return LanguagePack.Instance.Translate("Server_AddNode_CouldNotCreateNode");
            } else if( result != null && (bool)result ) {
                return LanguagePack.Instance.Translate("Server_AddNode_NodeAdded");
            } else {
                return LanguagePack.Instance.Translate("Server_AddNode_NodeAddingFailed");
            }
        }

        /// <summary>
        /// The Test button is enabled only when all three fields are non-empty, the same conditions
        /// cmdTestEngine_Click checks before starting.
        /// </summary>
        private void EvalTestEngineButtonState() {
            if( (string.IsNullOrEmpty(this.txtDatabaseServerName.Text)) ||
                (string.IsNullOrEmpty(this.txtDatabaseUserName.Text)) ||
                (string.IsNullOrEmpty(this.txtDatabasePassword.Text)) ) {
                    this.cmdTestEngine.Enabled          = false;
            } else {
                this.cmdTestEngine.Enabled              = true;
    }
        }

        /// <summary>
        /// Used by cmdSelectDatabaseEngine_Click. The flag makes the three ValueChanged handlers
        /// return early, so the Test button state and eDBEngineFieldsAreFilled are not updated by
        /// this fill. The finally clears the flag even if an assignment throws. TextChanged still
        /// fires and unchecks Save settings.
        /// </summary>
        private void FillDatabaseEngineData(string DatabaseServerName, string DatabaseUserName, string DatabasePassword) {
            try {
                _IgnoreControlEvents                    = true;
                this.txtDatabaseServerName.Text         = DatabaseServerName;
                this.txtDatabaseUserName.Text           = DatabaseUserName;
                this.txtDatabasePassword.Text           = DatabasePassword;
            } finally {
                _IgnoreControlEvents                    = false;
            }
        }

        /// <summary>
        /// Hours run "-12" to "-01" and then "00" to "13", 26 rows in all; minutes run "00" to
        /// "59". The one values array is reused because each Rows.Add copies its items into a new
        /// row.
        /// </summary>
        private void FillGMTList() {
            DataTable dataSource                        = new DataTable();
            DataColumn valueColumn                      = new DataColumn("GMTHours");
            dataSource.Columns.Add(valueColumn);
            string[] values                             = { string.Empty };
            for( int i = 12; i > 0; i-- ) {
                values[0]                               = "-" + i.ToString("D2");
                dataSource.Rows.Add(values);
            }
            for( int i = 0; i < 14; i++ ) {
                if( i == 0 ) {
                    // "0" + "0" gives "00", the same text "D2" would give.
                    values[0]                           = "0" + i.ToString();
                } else {
                    values[0]                           = i.ToString("D2");
                }
                dataSource.Rows.Add(values);
            }

            this.cboGMTHours.Properties.DataSource      = dataSource;
            // OnLoad overwrites this with the current offset right after the call.
            this.cboGMTHours.EditValue                  = 0;

            /*-------------------------------------------*/

            DataTable dataSourceMins                    = new DataTable();
            DataColumn valueColumn2                     = new DataColumn("GMTMins");
            dataSourceMins.Columns.Add(valueColumn2);
            for( int i = 0; i < 60; i++ ) {
                values[0]                               = i.ToString("D2");
                dataSourceMins.Rows.Add(values);
            }

            this.cboGMTMins.Properties.DataSource       = dataSourceMins;
            this.cboGMTMins.EditValue                   = 0;
        }

        /// <summary>
        /// Returns silently if any engine field is empty, the same rule that
        /// EvalTestEngineButtonState uses for the button.
        /// </summary>
        private void cmdTestEngine_Click(object sender, EventArgs e) {
            if( string.IsNullOrEmpty(this.txtDatabaseServerName.Text) ) {
                return;
            }

            if( string.IsNullOrEmpty(this.txtDatabaseUserName.Text) ) {
                return;
            }

            if( string.IsNullOrEmpty(this.txtDatabasePassword.Text) ) {
                return;
            }

            var parameter                       = new TestEngineArgs();
            parameter.ThreadName                = "CheckDBEngineConnection";
            parameter.DatabaseServerName        = this.txtDatabaseServerName.Text;
            parameter.DatabaseUserName          = this.txtDatabaseUserName.Text;
            parameter.DatabasePassword          = this.txtDatabasePassword.Text;
            
            // A pending cancel from an earlier run blocks a new start and shows a warning instead.
            // Otherwise the worker starts first, the modal progress form blocks this handler, and
            // its cancel event goes to frm_eOperationCancelled.
            if( !this.bgwTestDBEngine.CancellationPending ) {
                this.bgwTestDBEngine.RunWorkerAsync(parameter);

                frmProgressStatus frm           = new frmProgressStatus(this, LanguageManager.Translate("Server_AddNode_CheckDBEngineConnection_TestConnection"), true, false, true, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.ShowDialog(this.FindForm());
            } else {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// A server parent uses its own physical name to find the manager; any other parent uses
        /// its related server's. The server is checked with a null database name. Only
        /// CommunicationException is caught and mapped to false; any other exception reaches
        /// RunWorkerCompleted as e.Error.
        /// </summary>
        private void bgwTestDBEngine_DoWork(object sender, DoWorkEventArgs e) {
            string DatabaseServerName           = ( (TestEngineArgs)e.Argument ).DatabaseServerName;
            string DatabaseUserName             = ( (TestEngineArgs)e.Argument ).DatabaseUserName;
            string DatabasePassword             = ( (TestEngineArgs)e.Argument ).DatabasePassword;

            try {
                SolsaVelManagerRecord manager = null;
                if( this._ParentComponent is SolsaVelServerRecord ) {
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.PhysicalName);
                } else {
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);
                }
                bool result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(manager.ManagerURL, manager.Binding, DatabaseServerName, null, DatabaseUserName, DatabasePassword);
                e.Result                        = result;
                return;
            } catch ( FENROBEX.Server.Common.CommunicationException ) {
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error while trying to check if SQL instance is running.", "system" );
                e.Result                        = false;
                return;
            }
        }

        /// <summary>
        /// When the worker threw, null is passed on instead of e.Result, because reading Result on
        /// a RunWorkerCompletedEventArgs that carries an Error throws.
        /// </summary>
        private void bgwTestDBEngine_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            string message                      = string.Empty;
            if( e.Error != null ) {
                message                         = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");
            } else {
                if( (bool)e.Result ) {
                    message                     = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_ConnectionOK");
                } else {
                    message                     = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_BadConnection");
                }
            }

            NotifyOperationComplete((e.Error != null) ? null : e.Result, e.Cancelled, e.Error, message);
        }

        /// <summary>
        /// Empty because the engine test never reports progress.
        /// </summary>
        private void bgwTestDBEngine_ProgressChanged(object sender, ProgressChangedEventArgs e) {
        }

        /// <summary>
        /// Requires only the server name and the database name; the user name and password are
        /// passed as typed. It uses the same CancellationPending guard and modal progress form as
        /// the engine test.
        /// </summary>
        private void cmdTestDB_Click(object sender, EventArgs e) {
            if( string.IsNullOrEmpty(this.txtDatabaseServerName.Text) ) {
                return;
            }

            if( string.IsNullOrEmpty(this.txtDatabaseName.Text) ) {
                return;
            }

            var parameter                       = new TestDBArgs();
            parameter.ThreadName                = "CheckDBConnection";
            parameter.DatabaseServerName        = this.txtDatabaseServerName.Text;
            parameter.DatabaseName              = this.txtDatabaseName.Text;
            parameter.DatabaseUserName          = this.txtDatabaseUserName.Text;
            parameter.DatabasePassword          = this.txtDatabasePassword.Text;

            if( !this.bgwTestDBConnection.CancellationPending ) {
                this.bgwTestDBConnection.RunWorkerAsync(parameter);

                frmProgressStatus frm           = new frmProgressStatus(this, LanguagePack.Instance.Translate("Server_AddNode_CheckDBConnection_TestingConnection"), true, false, true, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.ShowDialog(this.FindForm());
            } else {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Shared by both progress forms. The database worker is tried first; if it is busy and not
        /// already cancelling, a cancel is requested and the method returns, otherwise the engine
        /// worker is cancelled.
        /// </summary>
        void frm_eOperationCancelled() {
            if( this.bgwTestDBConnection.IsBusy && !this.bgwTestDBConnection.CancellationPending ) {
                this.bgwTestDBConnection.CancelAsync();
                return;
            }

            if( this.bgwTestDBEngine.IsBusy && !this.bgwTestDBEngine.CancellationPending ) {
                this.bgwTestDBEngine.CancelAsync();
            }
        }

        /// <summary>
        /// Two steps: the server is checked without a database, as in the engine test, and when the
        /// database name is empty that result is final. Otherwise the manager is looked up again
        /// and the named database is checked; this second check runs even after a false first
        /// result and replaces it.
        /// </summary>
        private void bgwTestDBConnection_DoWork(object sender, DoWorkEventArgs e) {
            string DatabaseServerName           = ( (TestDBArgs)e.Argument ).DatabaseServerName;
            string DatabaseUserName             = ( (TestDBArgs)e.Argument ).DatabaseUserName;
            string DatabasePassword             = ( (TestDBArgs)e.Argument ).DatabasePassword;
            string DatabaseName                 = ( (TestDBArgs)e.Argument ).DatabaseName;
            bool result;

            try {
                SolsaVelManagerRecord manager = null;
                if( this._ParentComponent is SolsaVelServerRecord ) {
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.PhysicalName);
                } else {
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);
                }
                result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(manager.ManagerURL, manager.Binding, DatabaseServerName, null, DatabaseUserName, DatabasePassword);
            } catch ( FENROBEX.Server.Common.CommunicationException ) {
                e.Result                        = false;
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error checking SQL instance running.", "system" );
                return;
            }
            
            if(string.IsNullOrEmpty(DatabaseName) ) {
                e.Result                        = result;
                return;
            }

            if( e.Cancel ) {
                return;
            }

            try {
                SolsaVelManagerRecord manager = null;
                if( this._ParentComponent is SolsaVelServerRecord ) {
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.PhysicalName);
                } else {
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);
                }
                result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(manager.ManagerURL, manager.Binding, DatabaseServerName, DatabaseName, DatabaseUserName, DatabasePassword);
                e.Result                        = result;
            } catch ( FENROBEX.Server.Common.CommunicationException ) {
                e.Result                        = false;
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error checking SQL database connection.", "system");
            }
        }

        private void bgwTestDBConnection_ProgressChanged(object sender, ProgressChangedEventArgs e) {
        }

        /// <summary>
        /// Same mapping as the engine completion handler, but with the database-connection
        /// messages.
        /// </summary>
        private void bgwTestDBConnection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            string message                      = string.Empty;
            if( e.Error != null ) {
                message                         = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");
            } else {
                if( (bool)e.Result ) {
                    message                     = LanguagePack.Instance.Translate("Server_AddNode_CheckDBConnection_ConnectionOK");
                } else {
                    message                     = LanguagePack.Instance.Translate("Server_AddNode_CheckDBConnection_BadConnection");
                }
            }

            NotifyOperationComplete((e.Error != null) ? null : e.Result, e.Cancelled, e.Error, message);
        }

        /// <summary>
        /// On a user edit it re-evaluates the Test button, enables the server picker, and reports
        /// whether the server name and user name are both filled.
        /// </summary>
        private void txtDatabaseServerName_ValueChanged(object sender, EventArgs e) {
            if( _IgnoreControlEvents ) {
                return;
            }

            this.EvalTestEngineButtonState();

            try {
                _IgnoreControlEvents                    = true;
                this.cmdSelectDatabaseEngine.Enabled    = true;
            } finally {
                _IgnoreControlEvents                    = false;
            }

            if( (!string.IsNullOrEmpty(this.txtDatabaseServerName.Text)) &&
                (!string.IsNullOrEmpty(this.txtDatabaseUserName.Text)) ) {
                    NotifyDBEngineFieldsAreFilled(true);
                } else {
                    NotifyDBEngineFieldsAreFilled(false);
                }
        }

        /// <summary>
        /// Same steps as the server-name handler, so either field change re-reports the filled
        /// state.
        /// </summary>
        private void txtDatabaseUserName_ValueChanged(object sender, EventArgs e) {
            if( _IgnoreControlEvents ) {
                return;
            }

            this.EvalTestEngineButtonState();

            try {
                _IgnoreControlEvents                        = true;
                this.cmdSelectDatabaseEngine.Enabled        = true;
            } finally {
                _IgnoreControlEvents                        = false;
            }

            if( (!string.IsNullOrEmpty(this.txtDatabaseServerName.Text)) &&
                (!string.IsNullOrEmpty(this.txtDatabaseUserName.Text)) ) {
                    NotifyDBEngineFieldsAreFilled(true);
                } else {
                    NotifyDBEngineFieldsAreFilled(false);
                }
        }

        /// <summary>
        /// Unlike the other two handlers it raises no filled notification.
        /// </summary>
        private void txtDatabasePassword_ValueChanged(object sender, EventArgs e) {
            if( _IgnoreControlEvents ) {
                return;
            }

            this.EvalTestEngineButtonState();

            try {
                _IgnoreControlEvents                        = true;
                this.cmdSelectDatabaseEngine.Enabled        = true;
            } finally {
                _IgnoreControlEvents                        = false;
            }
        }

        /// <summary>
        /// The picker returns a dictionary of address to name. The chosen addresses and names are
        /// written to the device and name fields for AddNode to pick up.
        /// </summary>
        private void cmdSelectDeviceIP_Click(object sender, EventArgs e) {
            frmSelectBase<ucSelectDevices> frm              = new frmSelectBase<ucSelectDevices>();
            frm.LoadLanguage();

            frm.ShowDialog(this.FindForm());
            if( !frm.Canceled ) {
                if( frm.SelectedItem != null ) {
                    Dictionary<string, string> selectedItem = frm.SelectedItem as Dictionary<string, string>;
                    if( selectedItem == null || selectedItem.Count == 0) {
                        return;
                    }

                    // One device: the address goes to both the text and the Tag, and the name to
                    // the name box. Both stay editable, so AddNode reads the text box.
                    if( selectedItem.Count == 1 ) {
                        foreach( KeyValuePair<string, string> pair in selectedItem ) {
                            this.txtDeviceIP.Text   = pair.Key;
                            this.txtDeviceIP.Tag    = pair.Key;
                            this.txtVirtualName.Text= pair.Value;
                            
                            this.txtDeviceIP.Enabled = true;
                            this.txtVirtualName.Enabled = true;

                        }
                    } else {
                        if( selectedItem.Count > 1 ) {
                            string keys             = string.Empty;
                            string values           = string.Empty;
                            foreach( KeyValuePair<string, string> pair in selectedItem ) {
                                if(!string.IsNullOrEmpty(pair.Key) ) {
                                    keys            += ";" + pair.Key;
                                    values          += ";" + pair.Value;
                    }
                            }
                            keys                    = keys.Remove(0, 1);
                            this.txtDeviceIP.Text   = keys;
                            this.txtDeviceIP.Tag    = keys;

                            // Locking the field makes AddNode take the joined list from the Tag.
                            this.txtDeviceIP.Enabled = false;
                            this.txtVirtualName.Text = values.Remove(0, 1);
                            this.txtVirtualName.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires all three engine fields, then opens the database picker with them, excluding
        /// FENROBEXServer types and filtering on FENROBEXEnvironment.
        /// </summary>
        private void cmdSelectDatabase_Click(object sender, EventArgs e) {
            if( string.IsNullOrEmpty(this.txtDatabaseServerName.Text) ) {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingServerName"), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            
            if( string.IsNullOrEmpty(this.txtDatabaseUserName.Text) ) {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissinUsername"), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if( string.IsNullOrEmpty(this.txtDatabasePassword.Text) ) {
                ShowMessage(LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingPassword"), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            string serverName                               = this.txtDatabaseServerName.Text;
            string serverUserName                           = this.txtDatabaseUserName.Text;
            string serverPassword                           = this.txtDatabasePassword.Text;
            List<SolsaVelType> excludedtypes            = new List<SolsaVelType>();
            List<SolsaVelType> filteredTypes            = new List<SolsaVelType>();
            excludedtypes.Add(SolsaVelType.FENROBEXServer);
            filteredTypes.Add(SolsaVelType.FENROBEXEnvironment);
            frmSelectDatabases frm                          = new frmSelectDatabases(serverName, serverUserName, serverPassword, excludedtypes, filteredTypes);
            frm.LoadLanguage();

            frm.ShowDialog(this.FindForm());
            if( !frm.Canceled ) {
                if( frm.SelectedItem != null ) {
                    // Setting the name raises EditValueChanged, which enables Test. The ';' check
                    // runs after it and disables Test again when several databases were picked,
                    // because the test takes a single name.
                    string selectedItem                     = frm.SelectedItem as string;
                    if( selectedItem != null ) {
                        this.txtDatabaseName.Text           = selectedItem;
                    }

                    if( selectedItem.Contains(';') ) {
                        this.cmdTestDB.Enabled              = false;
                    } else {
                        this.cmdTestDB.Enabled              = true;
                    }
                }
            }
        }

        private void cboDatabaseEngine_ValueChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Checking saves the engine, server, user name and password, unless the engine value is
        /// empty. Because every text edit unchecks the box, any edit resets the stored values, and
        /// they are saved again only when it is re-checked.
        /// </summary>
        private void chkSaveSettings_CheckedChanged(object sender, EventArgs e) {
            if (chkSaveSettings.Checked) {
                object value                        = this.cboDatabaseEngine.EditValue;
                if( string.IsNullOrEmpty( value.ToString() ) ) {
                    return;
                }

                Settings.Default["DatabaseEngine"]              = value.ToString();
                Settings.Default["DatabaseServerName"]          = this.txtDatabaseServerName.Text;
                Settings.Default["DatabaseUsername"]            = this.txtDatabaseUserName.Text;
                Settings.Default.DatabasePassword               = this.txtDatabasePassword.Text;
                Settings.Default.Save();
            } else {
                // Unchecking returns only the four database fields to their defaults.
                Settings.Default["DatabaseEngine"]              = Settings.Default.Properties["DatabaseEngine"].DefaultValue;
                Settings.Default["DatabaseServerName"]          = Settings.Default.Properties["DatabaseServerName"].DefaultValue;
                Settings.Default["DatabaseUsername"]            = Settings.Default.Properties["DatabaseUsername"].DefaultValue;
                Settings.Default["DatabasePassword"]            = Settings.Default.Properties["DatabasePassword"].DefaultValue;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// A picked DatabaseServerInfo is copied through FillDatabaseEngineData, which bypasses the
        /// value-changed handlers.
        /// </summary>
        private void cmdSelectDatabaseEngine_Click(object sender, EventArgs e) {
            frmSelectBase<ucSelectDatabaseServers> frm      = new frmSelectBase<ucSelectDatabaseServers>();
            frm.LoadLanguage();

            frm.ShowDialog(this.FindForm());
            if( !frm.Canceled ) {
                if( frm.SelectedItem != null ) {
                    DatabaseServerInfo selectedItem         = frm.SelectedItem as DatabaseServerInfo;
                    if( selectedItem != null ) {
                        this.FillDatabaseEngineData(selectedItem.ServerName, selectedItem.UserName, selectedItem.Password);
                    }
                }
            }
        }

        /// <summary>
        /// If the install is not cancelled, the three fields are set for the local instance. Save
        /// settings is checked last so the unchecks raised by those assignments are undone and the
        /// values are saved.
        /// </summary>
        private void cmdSQLExpressInstall_Click(object sender, EventArgs e) {
            frmInstallSQLExpress frm                        = new frmInstallSQLExpress();
            frm.eNotifyInstallationFinished += new frmInstallSQLExpress.NotifyInstallationFinished__delegate(frm_eNotifyInstallationFinished);
            frm.ShowDialog();

            if( !frm.Canceled ) {
                this.txtDatabaseServerName.Text         = @"(local)\FENROBEX";
                this.txtDatabaseUserName.Text           = "sa";
                this.txtDatabasePassword.Text           = "<SQL_SA_PASSWORD>";
                this.chkSaveSettings.Checked            = true;
            }
        }

        /// <summary>
        /// Any text change, typed or programmatic, unchecks Save settings. If it was checked,
        /// CheckedChanged resets the stored engine settings.
        /// </summary>
        private void txtDatabaseServerName_TextChanged(object sender, EventArgs e) {
            this.chkSaveSettings.Checked = false;
        }

        private void txtDatabaseUserName_TextChanged(object sender, EventArgs e) {
            this.chkSaveSettings.Checked = false;
        }

        private void txtDatabasePassword_TextChanged(object sender, EventArgs e) {
            this.chkSaveSettings.Checked = false;
        }

        /// <summary>
        /// Switches which fields are editable for each mode. Test is disabled in both cases until a
        /// database name is entered or picked.
        /// </summary>
        private void optDatabase_ValueChanged(object sender, EventArgs e) {
            if( this.optDatabase.EditValue.ToString() == "ExistingDatabase" ) {
                this.txtDatabaseName.Enabled            = true;
                this.cmdTestDB.Enabled                  = false;
                this.cmdSelectDatabase.Enabled          = true;
                this.txtDeviceIP.Enabled                = false;
                this.txtVirtualName.Enabled             = false;
                this.cmdSelectDeviceIP.Enabled          = false;
                this.txtNumberOfCopies.Enabled          = false;
            } else {
                this.txtDatabaseName.Enabled = false;
                this.cmdTestDB.Enabled                  = false;
                this.cmdSelectDatabase.Enabled          = false;
                this.txtDeviceIP.Enabled                = true;
                this.txtVirtualName.Enabled             = true;
                this.cmdSelectDeviceIP.Enabled          = true;
                this.txtNumberOfCopies.Enabled          = true;
            }
        }

        /// <summary>
        /// Raised by the installer dialog; disables the install button whether or not the dialog is
        /// later reported as cancelled.
        /// </summary>
        void frm_eNotifyInstallationFinished() {
            this.cmdSQLExpressInstall.Enabled           = false;
        }

        /// <summary>
        /// Test follows whether a name is present; cmdSelectDatabase_Click may override it right
        /// after setting the text.
        /// </summary>
        private void txtDatabaseName_EditValueChanged(object sender, EventArgs e) {
            if( !string.IsNullOrEmpty(this.txtDatabaseName.Text) ) {
                this.cmdTestDB.Enabled = true;
            } else {
                this.cmdTestDB.Enabled = false;
            }
        }

        /// <summary>
        /// Sizes the dropdown to the row count, so the constructor's one-row table shows one row
        /// instead of the designer's 3. A source that is not a DataTable leaves the setting
        /// unchanged.
        /// </summary>
        private void cboDatabaseEngine_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e) {
            LookUpEdit l = sender as LookUpEdit;
            if( l.Properties.DataSource as DataTable == null) {
                return;
            }
            l.Properties.DropDownRows = (l.Properties.DataSource as DataTable).Rows.Count;
        }
    }
}
