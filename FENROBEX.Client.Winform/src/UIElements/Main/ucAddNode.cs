/*
 * Provides the control for adding one or more nodes under a parent component, in one of two modes:
 * create nodes with a new database, or attach nodes to existing databases. The user fills in
 * database engine credentials and picks either the devices or the databases, and AddNode copies
 * the control values into an AddNodeArgs snapshot. OnDoBackgroundWork then calls the repository
 * once per device IP or database name, records failures in three flags, and
 * OnBackgroundWorkComplete turns those flags into a message. Two separate BackgroundWorkers test
 * the engine or database connection behind a modal progress dialog and report through
 * eOperationComplete. The TextChanged handlers and chkSaveSettings work together: any credential
 * edit unchecks the box, and unchecking resets the stored engine settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Linq;

using DevExpress.XtraEditors;
using DevExpress.Utils;

using FENROBEX.Logger;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Client.Winform.UIElements.Preferences.Utils;


namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucAddNode : ucBase
    {
        /// <summary>
        /// The component the new nodes are created under. It must be set before AddNode or either
        /// Test button is used, because the workers dereference it without a null check.
        /// </summary>
        private SolsaVelRecord _ParentComponent = null;
        /// <summary>
        /// Re-entrancy guard. While it is true, the three credential ValueChanged handlers return
        /// at once, so a value written in code does not re-run button evaluation or the
        /// filled-fields notification.
        /// </summary>
        private bool _IgnoreControlEvents = false;
        /// <summary>
        /// These three flags are reset at the start of every add run and read afterwards in
        /// OnBackgroundWorkComplete, so they describe only the most recent run.
        /// </summary>
        private bool _OneOrMoreNodesFailedCreation = false;
        private bool _OneOrMoreNodesAlreadyExist = false;
        /// <summary>
        /// Set when an existing database holds an older component. It does not make the overall
        /// result false; it only changes the completion message.
        /// </summary>
        private bool _OneOrMoreNodesNeedUpgrade = false;


        /// <summary>
        /// Plain field-backed property with no change notification; setting it has no effect on the
        /// controls already shown.
        /// </summary>
        public SolsaVelRecord ParentComponent
        {
            get { return _ParentComponent; }
            set { _ParentComponent = value; }
        }


        /// <summary>
        /// Builds the controls, loads a one-row engine list, leaves the database picker and
        /// database Test button disabled until a database mode or name enables them, and hooks F1
        /// help.
        /// </summary>
        public ucAddNode()
        {
            InitializeComponent();
            //---Fill-up forms
            cmdSelectDatabase.Enabled = false;

            // The engine lookup is bound by its "Key" column, which is both the display and the
            // value member, so EditValue holds the engine name string itself.
            DataTable tbl = new DataTable("DatabaseEngine");
            tbl.Columns.Add("Key", typeof(string));
            tbl.Rows.Add(new object[] { "SQL Server" });
            cboDatabaseEngine.Properties.DataSource = tbl;
            cboDatabaseEngine.Properties.ValueMember = "Key";
            //---

            cmdTestDB.Enabled = false;
            //---Set focus
            cboDatabaseEngine.Focus();
            //---
            bgWorker.WorkerSupportsCancellation = false;
            // Help requests are forwarded to eHelpActivated instead of being handled here.
            this.HelpRequested += new HelpEventHandler(ucAddNode_HelpRequested);
        }


        /// <summary>
        /// Load language for UI Elements
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            // Labels get ":" appended after translation, while group captions and buttons are used
            // exactly as translated.
            lblDescription.Text = LanguagePack.Instance.Translate("Server_AddNode_Description");

            grpDatabaseEngine.Text = LanguagePack.Instance.Translate("Server_AddNode_Group_DatabaseEngine");
            cmdSQLExpressInstall.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_SQLExpressInstall");
            lblSelectDatabaseEngine.Text = LanguagePack.Instance.Translate("Server_AddNode_SelectDatabaseEngine") + ":";
            lblDatabaseServerName.Text = LanguagePack.Instance.Translate("Server_AddNode_DatabaseServerName") + ":";
            lblDatabaseUserName.Text = LanguagePack.Instance.Translate("Server_AddNode_DatabaseUserName") + ":";
            lblDatabasePassword.Text = LanguagePack.Instance.Translate("Server_AddNode_DatabasePassword") + ":";

            grpDatabase.Text = LanguagePack.Instance.Translate("Server_AddNode_Group_Database");

            grpProperties.Text = LanguagePack.Instance.Translate("Server_AddNode_Group_Properties");
            lblVirtualName.Text = LanguagePack.Instance.Translate("Server_AddNode_VirtualName") + ":";
            lblDeviceIP.Text = LanguagePack.Instance.Translate("Server_AddNode_DeviceIP") + ":";

            cmdTestDB.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_TestDB");
            cmdTestEngine.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_TestDBEngine");

            chkSaveSettings.Text = LanguagePack.Instance.Translate("Server_AddNode_CheckBox_SaveSettings");
            lblDatabaseTest.Text = LanguagePack.Instance.Translate("Server_AddNode_DatabaseTest") + ":";

            //---GMT
            lblGMTOffset.Text = LanguagePack.Instance.Translate("Server_AddNode_GMTOffset") + ":";
            cmdSetDefaults.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_SetDefaults");
        }


        protected override void OnLoad(EventArgs e)
        {
            // Order matters here. The three text fields are filled before the checkbox is set,
            // because each TextChanged unchecks chkSaveSettings; setting the checkbox last keeps
            // its final state.
            optDatabase.SelectedIndex = 0;
            cboDatabaseEngine.EditValue = Settings.Default.DatabaseEngine;
            txtDatabaseServerName.Text = Settings.Default.DatabaseServerName;
            txtDatabaseUserName.Text = Settings.Default.DatabaseUsername;
            // Filling from stored settings raises ValueChanged, so the Test engine button state
            // and the filled notification are evaluated from the loaded values.
            txtDatabasePassword.Text = Settings.Default.DatabasePassword;
            //
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text) && string.IsNullOrEmpty(txtDatabaseUserName.Text) &&
                string.IsNullOrEmpty(txtDatabasePassword.Text))
            {
                // With nothing stored, the box starts unchecked. If it was already unchecked, no
                // CheckedChanged is raised and the settings are not rewritten.
                chkSaveSettings.Checked = false;
            }
            else
            {
                // Checking raises CheckedChanged, which writes the just-loaded values straight
                // back to the settings and saves them.
                chkSaveSettings.Checked = true;
                // The filled notification is sent when any one of the three fields has stored
                // text, not only when all three do.
                NotifyDBEngineFieldsAreFilled(true);
            }

            //---Enable/Disable SQL Express Install button? - CORE ENGINE CALL!
            if (SQLExpressDetection.IsFENROBEXInstanceInstalled())
            {
                // The install button stays enabled only while the repository-side detection
                // reports no instance installed.
                cmdSQLExpressInstall.Enabled = false;
            }

            //---Fill GMT list
            FillGMTList();
            // The local offset is split into two-digit strings that match the lookup rows built by
            // FillGMTList. For example, -05:30 has Hours -5 and Minutes -30, which become "-05"
            // and "30".
            TimeSpan GMTOffset = Globals.GetGMTOffset();
            // "D2" on a negative number keeps the sign, so -5 becomes "-05", which is a row in the
            // hours list. An offset with zero hours becomes "00" and carries no sign.
            cboGMTHours.EditValue = GMTOffset.Hours.ToString("D2");
            cboGMTMins.EditValue = Math.Abs(GMTOffset.Minutes).ToString("D2");
        }


        /// <summary>
        /// Called when Add node operation is triggered
        /// </summary>
        public bool AddNode()
        {
            // Only the server name and user name are required here. An empty password is accepted,
            // unlike in cmdSelectDatabase_Click.
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                ShowMessage(
                    LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingServerName"),
                    string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (string.IsNullOrEmpty(txtDatabaseUserName.Text))
            {
                ShowMessage(
                    LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissinUsername"),
                    string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            //---Build args
            AddNodeArgs args = new AddNodeArgs();
            // ThreadName is a BackgroundArgsBase field; the base worker machinery receives it
            // along with the rest of the snapshot.
            args.ThreadName = "AddNode";

            args.ParentComponent = _ParentComponent;
            args.DatabaseServerName = txtDatabaseServerName.Text;
            args.DatabaseName = txtDatabaseName.Text;
            args.DatabaseUserName = txtDatabaseUserName.Text;
            args.DatabasePassword = txtDatabasePassword.Text;
            args.VirtualName = txtVirtualName.Text;
            // Cleared first so the field is never left unset if neither branch below assigns it.
            args.DeviceIP = string.Empty;
            // The device picker stores the real IP list in Tag, so Tag wins over the typed text
            // when present and the field is locked.
            if (txtDeviceIP.Tag != null && !txtDeviceIP.Enabled)
                args.DeviceIP = txtDeviceIP.Tag.ToString().Trim();
            else
                args.DeviceIP = txtDeviceIP.Text.Trim();

            //---Get GMT
            int GMTMins = Convert.ToInt32(cboGMTMins.EditValue);
            // The sign lives only on the hours string, so minutes are negated to match. For "-05"
            // and "30" this gives -5 hours and -30 minutes, so new TimeSpan(-5, -30, 0) is -05:30.
            // For "00" the minutes stay positive.
            if (cboGMTHours.EditValue.ToString().StartsWith("-"))
                GMTMins = -GMTMins;
            // Convert.ToInt32 parses the signed hour string directly, so "-05" gives -5. The
            // offset is sent as ticks inside the args.
            TimeSpan GMTOffset = new TimeSpan(Convert.ToInt32(cboGMTHours.EditValue), GMTMins, 0);
            args.GMTOffset = GMTOffset.Ticks;
            //---


            //---Run background worker;
            DoBackgroundWork(args, false);

            // True means the background run was started, not that any node was created. The
            // outcome arrives later through OnBackgroundWorkComplete.
            return true;
        }


        /// <summary>
        /// Fill up fields for testing purposes
        /// </summary>
        public void FillUpUserFields()
        {
            // Each assignment raises the TextChanged and ValueChanged handlers, so the
            // save-settings box is unchecked and the Test engine button is re-evaluated.
            txtDatabaseServerName.Text = @"localhost";
            txtDatabaseUserName.Text = @"sa";
            txtDatabasePassword.Text = @"PASSWORD_PLACEHOLDER";
        }


        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            // Reset before any work so an early return still leaves the flags showing no failures.
            _OneOrMoreNodesFailedCreation = false;
            _OneOrMoreNodesAlreadyExist = false;
            _OneOrMoreNodesNeedUpgrade = false;

            // The worker reads the args snapshot for field values. The mode choice below is still
            // read from optDatabase.
            SolsaVelRecord RelatedComponent = ((AddNodeArgs)e.Argument).ParentComponent;

            string DatabaseServerName = ((AddNodeArgs)e.Argument).DatabaseServerName;
            string DatabaseName = ((AddNodeArgs)e.Argument).DatabaseName;
            string DatabaseUserName = ((AddNodeArgs)e.Argument).DatabaseUserName;
            string DatabasePassword = ((AddNodeArgs)e.Argument).DatabasePassword;
            string VirtualName = ((AddNodeArgs)e.Argument).VirtualName;
            string DeviceIP = ((AddNodeArgs)e.Argument).DeviceIP;
            long GMTOffset = ((AddNodeArgs)e.Argument).GMTOffset;

            //---Build node creation data
            NodeCreationData nodeCreationData = new NodeCreationData();
            nodeCreationData.DatabaseServerName = DatabaseServerName;
            nodeCreationData.DatabaseUserID = DatabaseUserName;
            nodeCreationData.DatabasePassword = DatabasePassword;
            nodeCreationData.ParentPhysicalName = RelatedComponent.PhysicalName;
            nodeCreationData.NodeName = VirtualName;
            nodeCreationData.DeviceIP = DeviceIP;
            nodeCreationData.GMTOffset = GMTOffset;

            //---Get & Check server name
            string ServerPhysicalName = RelatedComponent.RelatedServer.PhysicalName;
            // Without a server physical name, nothing is attempted and the result is false. No
            // progress is reported and no flag is set, so the completion message comes from the
            // false result.
            if (string.IsNullOrEmpty(ServerPhysicalName))
            {
                e.Result = false;
                return;
            }
            else
            {
                SolsaVelServerRecord component = RelatedComponent.RelatedServer;
                // The repository calls run under the logged-in user's credentials; when nobody is
                // logged in, both stay empty strings.
                FENROBEX.Server.Common.Security.UserData userLoggedIn = component.GetUserLoggedInData();
                string userName = string.Empty;
                string userPassword = string.Empty;
                if (userLoggedIn != null)
                {
                    userName = userLoggedIn.UserName;
                    userPassword = userLoggedIn.Password;
                    // A root admin account with an empty user name is sent as "admin".
                    if (string.IsNullOrEmpty(userName) && userLoggedIn.Type == FENROBEX.Server.Common.Security.UserTypes.RootAdmin)
                        userName = "admin";
                }

                try
                {
                    string[] DeviceNames;
                    string[] VirtualNames;
                    // Index 0 is the "NewDatabase" radio item: one new-database node is created
                    // per device IP. Any other index attaches one node per database name.
                    if (optDatabase.SelectedIndex == 0)
                    {

                        // Multiple devices arrive as a single ";"-joined string from the device
                        // picker. An empty DeviceIP still yields one item, so one creation attempt
                        // is made.
                        if (DeviceIP.Contains(";"))
                            DeviceNames = DeviceIP.Split(';');
                        else
                        {
                            DeviceNames = new string[1];
                            DeviceNames[0] = DeviceIP;
                        }


                        if (VirtualName.Contains(";"))
                            VirtualNames = VirtualName.Split(';');
                        else
                        {
                            VirtualNames = new string[1];
                            VirtualNames[0] = VirtualName;
                        }



                        // Each item adds 100/N percent, truncated to an integer. With 3 devices
                        // each step adds 33, so progress reads 0, 33, 66, 99, and the final
                        // ReportProgress(100) below finishes it.
                        double percValue1 = 1.0 / DeviceNames.Length;
                        double percValue2 = percValue1 * 100.0;
                        int ActualPerc = 0;
                        bgWorker.ReportProgress(ActualPerc);

                        // Names are paired with devices by position. Device x takes name x, and
                        // the device IP itself is the name when VirtualName is empty or there are
                        // fewer names than devices.
                        for (int x = 0; x < DeviceNames.Length; x++)
                        {
                            // With no name entered for this device, the node is named after its
                            // device IP.
                            if (string.IsNullOrEmpty(VirtualName) || x >= VirtualNames.Length)
                                nodeCreationData.NodeName = DeviceNames[x];
                            else
                                nodeCreationData.NodeName = VirtualNames[x];

                            nodeCreationData.DeviceIP = DeviceNames[x];
                            try
                            {
                                // Each creation is attempted on its own. A failure is logged and
                                // flagged, and the loop moves on to the remaining devices.
                                FENROBEXRepository.Instance.CreateNode(userName, userPassword, DataSourceType.SQL, ServerPhysicalName, nodeCreationData);
                            }
                            catch
                            {
                                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Failed to create node with new database.", "system");
                                e.Result = false;
                                // The flag, not e.Result, decides the outcome, because e.Result is
                                // overwritten after the loop.
                                _OneOrMoreNodesFailedCreation = true;
                            }

                            ActualPerc += (int)percValue2;
                            bgWorker.ReportProgress(ActualPerc);
                        }
                    }
                    else
                    {

                        string[] DatabaseNames;


                        // In this mode the NodeName stays the typed VirtualName and the DeviceIP
                        // stays the args value for every database; only DatabaseName and
                        // PhysicalName change per item.
                        if (DatabaseName.Contains(";"))
                            DatabaseNames = DatabaseName.Split(';');
                        else
                        {
                            DatabaseNames = new string[1];
                            DatabaseNames[0] = DatabaseName;
                        }

                        double percValue1 = 1.0 / DatabaseNames.Length;
                        double percValue2 = percValue1 * 100.0;
                        int ActualPerc = 0;
                        bgWorker.ReportProgress(ActualPerc);


                        foreach (string nodeName in DatabaseNames)
                        {
                            // The database name also serves as the node's physical name.
                            nodeCreationData.DatabaseName = nodeName;
                            nodeCreationData.PhysicalName = nodeName;

                            try
                            {
                                FENROBEXRepository.Instance.CreateNodeWithExistingDB(userName, userPassword, DataSourceType.SQL, ServerPhysicalName, nodeCreationData);
                            }
                            catch (ComponentExistsException)
                            {
                                // A database that already hosts a component is flagged separately,
                                // so the completion message can say the node exists instead of
                                // reporting a general failure.
                                e.Result = false;
                                _OneOrMoreNodesAlreadyExist = true;
                            }
                            catch (OlderComponentException)
                            {
                                // An older component still counts as success for this item. Only
                                // the upgrade flag and a warning are recorded.
                                e.Result = true;
                                _OneOrMoreNodesNeedUpgrade = true;
                                Globals.Log.Report(FENROBEX.Logger.LogType.Warning, "Failed to set GMT offset to component due to older version of component.", "system");
                            }
                            catch
                            {
                                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Failed to create node with existing database.", "system");
                                e.Result = false;
                                _OneOrMoreNodesFailedCreation = true;
                            }


                            ActualPerc += (int)percValue2;
                            bgWorker.ReportProgress(ActualPerc);
                        }

                    }


                    // The final result is true only when no item failed or already existed. Items
                    // that need an upgrade still leave it true.
                    if (_OneOrMoreNodesFailedCreation == false && _OneOrMoreNodesAlreadyExist == false)
                    {
                        bgWorker.ReportProgress(100);
                        e.Result = true;
                    }
                    else
                    {
                        bgWorker.ReportProgress(100);
                        e.Result = false;
                    }
                }
                catch (Exception ex)
                {
                    Globals.Log.Report(FENROBEX.Logger.LogType.Error, "The following exception occurred while trying to create a node:", ex, "system");
                    // A null result marks an exception that escaped the per-item handling.
                    // OnBackgroundWorkComplete treats it as failure when no flag is set.
                    e.Result = null;
                }
            }
        }

        protected override string OnBackgroundWorkerProgressChanged(int progress)
        {
            // Passes through unchanged, so progress text is whatever the base class produces for
            // the percentage.
            return base.OnBackgroundWorkerProgressChanged(progress);
        }

        protected override string OnBackgroundWorkComplete(object result, bool isCancelled, Exception exception)
        {
            // Checks run in priority order: a worker exception, then failed creation, already
            // existing, needing upgrade, and finally the plain result. Only the first match
            // decides the message.
            if (exception != null)
            {
                return LanguagePack.Instance.Translate("Server_AddNode_CouldNotCreateNode");
            }
            else if (_OneOrMoreNodesFailedCreation)
            {
                return LanguagePack.Instance.Translate("Server_AddNode_CouldNotCreateNode");
            }
            else if (_OneOrMoreNodesAlreadyExist)
            {
                return LanguagePack.Instance.Translate("Server_AddNode_NodeAlreadyExists");
            }
            else if (_OneOrMoreNodesNeedUpgrade)
            {
                return LanguagePack.Instance.Translate("Server_AddNode_FailedToUpdateGMTOffsetDueToOldVersion");
            }
            else
            {
                // This is reached only when no flag is set. A null result from an exception that
                // escaped the loop counts as failure.
                bool opResult = result is bool && (bool)result;
                if (opResult)
                    return LanguagePack.Instance.Translate("Server_AddNode_NodeAdded");
                else
                    return LanguagePack.Instance.Translate("Server_AddNode_NodeAddingFailed");
            }
        }

        private void EvalTestEngineButtonState()
        {
            // This checks raw, untrimmed text, while the filled notification trims. A password of
            // only spaces therefore enables Test but reports the fields as not filled.
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text) ||
                string.IsNullOrEmpty(txtDatabaseUserName.Text) || string.IsNullOrEmpty(txtDatabasePassword.Text))
                cmdTestEngine.Enabled = false;
            else
                cmdTestEngine.Enabled = true;
        }


        private void FillDatabaseEngineData(string DatabaseServerName, string DatabaseUserName, string DatabasePassword)
        {
            try
            {
                // Writing the three fields in code under the guard skips the ValueChanged
                // handlers. The TextChanged handlers do not check the guard, so the save-settings
                // box is still unchecked.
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
        /// Fill up GMT hours and mins
        /// </summary>
        private void FillGMTList()
        {
            // Hours run from -12 to +13 as strings: first "-12" down to "-01", then "00" to "13",
            // giving 26 rows. These strings must match the format written by OnLoad and parsed by
            // AddNode.
            DataTable tblGMTHours = new DataTable();
            DataColumn columnGMTHour = new DataColumn("GMTHours");
            tblGMTHours.Columns.Add(columnGMTHour);
            string[] arrGMTHour = new string[1];
            // One array is reused for every row. Rows.Add copies the values into a new row, so
            // later writes to the array do not change rows already added.
            for (int i = 12; i > 0; i--)
            {
                arrGMTHour[0] = "-" + i.ToString("D2");
                tblGMTHours.Rows.Add(arrGMTHour);
            }
            for (int i = 0; i < 14; i++)
            {
                if (i == 0)
                {
                    // For i = 0 this builds "00", the same text "D2" would produce, so it matches
                    // the "00" that OnLoad writes for a zero-hour offset.
                    arrGMTHour[0] = "0" + i.ToString();
                }
                else
                {
                    arrGMTHour[0] = i.ToString("D2");
                }
                tblGMTHours.Rows.Add(arrGMTHour);
            }
            cboGMTHours.Properties.DataSource = tblGMTHours;
            // These integer EditValues are only initial values; OnLoad replaces them with strings
            // right after this method returns.
            cboGMTHours.EditValue = 0;

            DataTable tblGMTMins = new DataTable();
            DataColumn columnGMTMins = new DataColumn("GMTMins");
            tblGMTMins.Columns.Add(columnGMTMins);
            // Minutes are listed as "00" to "59" with no sign. AddNode derives the sign from the
            // hours value.
            for (int i = 0; i < 60; i++)
            {
                arrGMTHour[0] = i.ToString("D2");
                tblGMTMins.Rows.Add(arrGMTHour);
            }
            cboGMTMins.Properties.DataSource = tblGMTMins;
            cboGMTMins.EditValue = 0;
        }


        #region [ Events ]
        /// <summary>
        /// Raised when either Test worker finishes. Result is null whenever the worker reported an
        /// error, and Message holds the translated outcome text.
        /// </summary>
        public delegate void NotifyOperationComplete__delegate(object Result, bool IsCancelled, Exception Error, string Message);
        public event NotifyOperationComplete__delegate eOperationComplete;
        private void NotifyOperationComplete(object Result, bool IsCancelled, Exception Error, string Message)
        {
            if (eOperationComplete != null)
                eOperationComplete(Result, IsCancelled, Error, Message);
        }

        /// <summary>
        /// Lets the host react to whether all three engine fields hold non-blank text.
        /// </summary>
        public delegate void NotifyDBEngineFieldsAreFilled__delegate(bool areFilled);
        public event NotifyDBEngineFieldsAreFilled__delegate eDBEngineFieldsAreFilled;
        private void NotifyDBEngineFieldsAreFilled(bool areFilled)
        {
            if (eDBEngineFieldsAreFilled != null)
                eDBEngineFieldsAreFilled(areFilled);
        }


        /// <summary>
        /// Forwards this control's help requests to the host.
        /// </summary>
        public delegate void NotifyHelpActivated__delegate(object sender, HelpEventArgs hlpevent);
        public event NotifyHelpActivated__delegate eHelpActivated;
        private void NotifyHelpActivated(object sender, HelpEventArgs hlpevent)
        {
            if (eHelpActivated != null)
                eHelpActivated(sender, hlpevent);
        }


        private void ucAddNode_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            NotifyHelpActivated(sender, hlpevent);
            // Marking the event handled stops it from bubbling further up the control chain.
            hlpevent.Handled = true;
        }
        #endregion


        #region [ Add Node ]
        /// <summary>
        /// Snapshot of the add-node inputs handed to the base background worker as e.Argument.
        /// </summary>
        private class AddNodeArgs : BackgroundArgsBase
        {
            public SolsaVelRecord ParentComponent;
            public string DatabaseServerName;
            public string DatabaseName;
            public string DatabaseUserName;
            public string DatabasePassword;
            public string VirtualName;
            public string DeviceIP;
            public long GMTOffset;
        }
        #endregion


        #region [ Test DB Engine ]
        /// <summary>
        /// Inputs for the engine-only test. No database name is needed, because the check passes
        /// null for it.
        /// </summary>
        private class TestEngineArgs : BackgroundArgsBase
        {
            public string DatabaseServerName;
            public string DatabaseUserName;
            public string DatabasePassword;
        }

        private void cmdTestEngine_Click(object sender, EventArgs e)
        {
            // Silently does nothing unless all three fields have text, mirroring the rule in
            // EvalTestEngineButtonState.
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
                return;
            if (string.IsNullOrEmpty(txtDatabaseUserName.Text))
                return;
            if (string.IsNullOrEmpty(txtDatabasePassword.Text))
                return;

            TestEngineArgs args = new TestEngineArgs();
            args.ThreadName = "CheckDBEngineConnection";
            args.DatabaseServerName = txtDatabaseServerName.Text;
            args.DatabaseUserName = txtDatabaseUserName.Text;
            args.DatabasePassword = txtDatabasePassword.Text;

            // A cancel request still pending from an earlier run blocks a new start, and the user
            // is warned instead.
            if (bgwTestDBEngine.CancellationPending == false)
            {
                // The worker is started before the modal dialog opens. ShowDialog then blocks this
                // handler until the dialog closes, while the worker reports through its completion
                // handler.
                bgwTestDBEngine.RunWorkerAsync(args);
                frmProgressStatus frm = new frmProgressStatus(this,
                    LanguageManager.Translate("Server_AddNode_CheckDBEngineConnection_TestConnection"),
                     true, false, true, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.ShowDialog(this.FindForm());
            }
            else
            {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"),
                    String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void bgwTestDBEngine_DoWork(object sender, DoWorkEventArgs e)
        {
            string serverName = ((TestEngineArgs)e.Argument).DatabaseServerName;
            string userName = ((TestEngineArgs)e.Argument).DatabaseUserName;
            string userPassword = ((TestEngineArgs)e.Argument).DatabasePassword;

            try
            {
                SolsaVelManagerRecord manager = null;
                // The manager is found through the parent itself when it is a server record, and
                // otherwise through the parent's related server.
                if (_ParentComponent is SolsaVelServerRecord)
                    manager = FENROBEXRepository.Instance.GetManager(((SolsaVelServerRecord)_ParentComponent).PhysicalName);
                else
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);

                // Passing null as the database name tests only that the engine accepts the
                // credentials.
                bool result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(
                     manager.ManagerURL, manager.Binding, serverName, null,
                    userName, userPassword);


                e.Result = result;
            }
            catch (CommunicationException)
            {
                // Only communication failures become a false result. Any other exception leaves
                // the worker with an error, which the completion handler reports as "could not
                // connect".
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error while trying to check if SQL instance is running.", "system");
                e.Result = false;
            }
        }

        private void bgwTestDBEngine_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string retMessage = string.Empty;
            // The error branch comes first because e.Result must not be read when the worker
            // threw.
            if (e.Error != null)
            {
                retMessage = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");
            }
            else if ((bool)e.Result == true)
            {
                retMessage = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_ConnectionOK");
            }
            else
            {
                retMessage = LanguagePack.Instance.Translate("Server_AddNode_CheckDBEngineConnection_BadConnection");
            }
            // The raw result is forwarded only when there was no error, so listeners see null for
            // errors and a bool otherwise.
            NotifyOperationComplete((e.Error != null) ? null : e.Result, e.Cancelled, e.Error, retMessage);
        }

        private void bgwTestDBEngine_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
        #endregion


        #region [ Test DB ]
        private class TestDBArgs : BackgroundArgsBase
        {
            public string DatabaseServerName;
            public string DatabaseName;
            public string DatabaseUserName;
            public string DatabasePassword;
        }


        private void cmdTestDB_Click(object sender, EventArgs e)
        {
            // The password is not required for the database test, unlike the engine test.
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
                return;
            if (string.IsNullOrEmpty(txtDatabaseName.Text))
                return;

            TestDBArgs args = new TestDBArgs();
            args.ThreadName = "CheckDBConnection";
            args.DatabaseServerName = txtDatabaseServerName.Text;
            args.DatabaseName = txtDatabaseName.Text;
            args.DatabaseUserName = txtDatabaseUserName.Text;
            args.DatabasePassword = txtDatabasePassword.Text;

            if (bgwTestDBConnection.CancellationPending == false)
            {
                bgwTestDBConnection.RunWorkerAsync(args);
                frmProgressStatus frm = new frmProgressStatus(this,
                    LanguagePack.Instance.Translate("Server_AddNode_CheckDBConnection_TestingConnection"),
                    true, false, true, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.ShowDialog(this.FindForm());
            }
            else
            {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationCannotBePerformed"),
                    String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        void frm_eOperationCancelled()
        {
            // Only one worker is cancelled per call. The database-connection worker is checked
            // first, and the engine worker only when the other is not running or already
            // cancelling.
            if (bgwTestDBConnection.IsBusy && bgwTestDBConnection.CancellationPending == false)
                bgwTestDBConnection.CancelAsync();
            else if (bgwTestDBEngine.IsBusy && bgwTestDBEngine.CancellationPending == false)
                bgwTestDBEngine.CancelAsync();
        }

        private void bgwTestDBConnection_DoWork(object sender, DoWorkEventArgs e)
        {
            string serverName = ((TestDBArgs)e.Argument).DatabaseServerName;
            string userName = ((TestDBArgs)e.Argument).DatabaseUserName;
            string userPassword = ((TestDBArgs)e.Argument).DatabasePassword;
            string databaseName = ((TestDBArgs)e.Argument).DatabaseName;

            //---First connect to SQL engine
            try
            {
                SolsaVelManagerRecord manager = null;
                if (_ParentComponent is SolsaVelServerRecord)
                    manager = FENROBEXRepository.Instance.GetManager(((SolsaVelServerRecord)_ParentComponent).PhysicalName);
                else
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);

                // Stage one tests the engine alone. Its result stands when no database name was
                // given.
                e.Result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(
                    manager.ManagerURL, manager.Binding, serverName, null,
                    userName, userPassword);
            }
            catch (CommunicationException)
            {
                e.Result = false;
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error checking SQL instance running.", "system");
                return;
            }

            // An empty database name ends the check with the engine-only result from stage one.
            if (string.IsNullOrEmpty(databaseName))
            {
                return;
            }
            if (e.Cancel)
                return;


            try
            {
                SolsaVelManagerRecord manager = null;
                if (_ParentComponent is SolsaVelServerRecord)
                    manager = FENROBEXRepository.Instance.GetManager(((SolsaVelServerRecord)_ParentComponent).PhysicalName);
                else
                    manager = FENROBEXRepository.Instance.GetManager(_ParentComponent.RelatedServer.PhysicalName);

                // Stage two overwrites the engine result with the database-specific result. It
                // runs even when stage one returned false.
                e.Result = FENROBEXRepository.Instance.CheckSQLDatabaseConnection(
                manager.ManagerURL, manager.Binding,
                    serverName, databaseName, userName, userPassword);
            }
            catch (CommunicationException)
            {
                e.Result = false;
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error checking SQL database connection.", "system");
                return;
            }
        }

        private void bgwTestDBConnection_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        private void bgwTestDBConnection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string retMessage = string.Empty;
            // Same message selection as the engine test, but with the database-specific message
            // keys.
            if (e.Error != null)
            {
                retMessage = LanguagePack.Instance.Translate("Server_AddNode_CouldNotConnectToServer");
            }
            else if ((bool)e.Result == true)
            {
                retMessage = LanguagePack.Instance.Translate("Server_AddNode_CheckDBConnection_ConnectionOK");
            }
            else
            {
                retMessage = LanguagePack.Instance.Translate("Server_AddNode_CheckDBConnection_BadConnection");
            }
            NotifyOperationComplete((e.Error != null) ? null : e.Result, e.Cancelled, e.Error, retMessage);
        }
        #endregion

        private void txtDatabaseServerName_ValueChanged(object sender, EventArgs e)
        {
            if (_IgnoreControlEvents)
                return;

            // The Test engine button is re-evaluated on every user edit before the filled
            // notification is sent.
            EvalTestEngineButtonState();
            try
            {
                // The guard is held while the engine picker button is enabled, so any handler
                // triggered meanwhile returns early.
                _IgnoreControlEvents = true;
                cmdSelectDatabaseEngine.Enabled = true;
            }
            finally
            {
                _IgnoreControlEvents = false;
            }

            //---Ensure database engine fields are 100% filled
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) ||
                    string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) ||
                    string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                // The notification uses trimmed text, so whitespace-only fields count as empty.
                // This same check is repeated in the user name and password handlers.
                NotifyDBEngineFieldsAreFilled(false);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            //---
        }

        /// <summary>
        /// Same sequence as the server name handler: guard check, button evaluation, picker enable,
        /// then the trimmed filled notification.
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

            //---Ensure database engine fields are 100% filled
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) ||
                    string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) ||
                    string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            //---
        }

        /// <summary>
        /// Same sequence as the other two credential handlers, fired by password edits.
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

            //---Ensure database engine fields are 100% filled
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text.Trim()) ||
                    string.IsNullOrEmpty(txtDatabaseUserName.Text.Trim()) ||
                    string.IsNullOrEmpty(txtDatabasePassword.Text.Trim()))
            {
                NotifyDBEngineFieldsAreFilled(false);
            }
            else
            {
                NotifyDBEngineFieldsAreFilled(true);
            }
            //---
        }

        /// <summary>
        /// Select Device IP / Name form
        /// </summary>
        private void cmdSelectDeviceIP_Click(object sender, EventArgs e)
        {
            frmSelectBase<ucSelectDevices> frm = new frmSelectBase<ucSelectDevices>();
            frm.Component = _ParentComponent;
            frm.LoadLanguage();
            frm.ShowDialog(this.FindForm());

            // Nothing changes when the picker was cancelled or returned nothing, or when its
            // selection is not a non-empty dictionary of IP to name.
            if (frm.Canceled == false && frm.SelectedItem != null)
            {
                Dictionary<string, string> selectedDevices = frm.SelectedItem as Dictionary<string, string>;
                if (selectedDevices == null || selectedDevices.Count == 0)
                    return;

                // A single device keeps both fields editable. AddNode reads the typed text here,
                // because Tag is used only while the field is disabled.
                if (selectedDevices.Count == 1)
                {
                    foreach (KeyValuePair<string, string> kvp in selectedDevices)
                    {
                        txtDeviceIP.Text = kvp.Key;
                        txtDeviceIP.Tag = kvp.Key;
                        txtVirtualName.Text = kvp.Value;
                        txtDeviceIP.Enabled = true;
                        txtVirtualName.Enabled = true;
                    }
                }
                else if (selectedDevices.Count > 1)
                {
                    string ips = string.Empty;
                    string names = string.Empty;
                    // Devices with an empty IP key are skipped. Each remaining pair is prefixed
                    // with ";", so IPs and names stay aligned by position.
                    foreach (KeyValuePair<string, string> kvp in selectedDevices)
                    {
                        if (!string.IsNullOrEmpty(kvp.Key))
                        {
                            ips = ips + ";" + kvp.Key;
                            names = names + ";" + kvp.Value;
                        }
                    }
                    // Removes the leading ";": for keys ipA and ipB the string ";ipA;ipB" becomes
                    // "ipA;ipB", which OnDoBackgroundWork later splits back into two devices.
                    ips = ips.Remove(0, 1);
                    txtDeviceIP.Text = ips;
                    txtDeviceIP.Tag = ips;
                    // Locking the field makes AddNode take the list from Tag, and it stops a hand
                    // edit from breaking the pairing between IPs and names.
                    txtDeviceIP.Enabled = false;
                    txtVirtualName.Text = names.Remove(0, 1);
                    txtVirtualName.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Select Database form
        /// </summary>
        private void cmdSelectDatabase_Click(object sender, EventArgs e)
        {
            //---Ensure database engine fields are filled
            if (string.IsNullOrEmpty(txtDatabaseServerName.Text))
            {
                // Browsing databases needs all three engine fields, because the server name, user
                // name and password are passed to the picker dialog.
                ShowMessage(
                    LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingServerName"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrEmpty(txtDatabaseUserName.Text))
            {
                ShowMessage(
                    LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissinUsername"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrEmpty(txtDatabasePassword.Text))
            {
                ShowMessage(
                    LanguagePack.Instance.Translate("Server_AddNode_MessageError_MissingPassword"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            //---

            string connectionString = txtDatabaseServerName.Text;
            string userName = txtDatabaseUserName.Text;
            string password = txtDatabasePassword.Text;

            // The picker is asked to include node databases and leave out server databases.
            List<FENROBEX.Server.Common.SolsaVel.SolsaVelType> includeComponents = new List<FENROBEX.Server.Common.SolsaVel.SolsaVelType>();
            List<FENROBEX.Server.Common.SolsaVel.SolsaVelType> discardComponents = new List<FENROBEX.Server.Common.SolsaVel.SolsaVelType>();
            includeComponents.Add(FENROBEX.Server.Common.SolsaVel.SolsaVelType.Node);
            discardComponents.Add(FENROBEX.Server.Common.SolsaVel.SolsaVelType.Server);
            frmSelectDatabases frm = new frmSelectDatabases(connectionString, userName, password, includeComponents, discardComponents);
            frm.Component = _ParentComponent;
            frm.LoadLanguage();
            frm.ShowDialog(this.FindForm());

            if (frm.Canceled == false && frm.SelectedItem != null)
            {
                string selectedItem = frm.SelectedItem as string;
                if (selectedItem != null)
                {
                    // Setting the text raises txtDatabaseName_EditValueChanged, which enables
                    // Test. The check below runs after it and has the final say.
                    txtDatabaseName.Text = selectedItem;
                }

                //---Enable / Disable Test buttons
                if (selectedItem.Contains(";"))
                {
                    // A ";"-joined selection means several databases, and the database test checks
                    // only one name, so Test is disabled.
                    cmdTestDB.Enabled = false;
                }
                else
                {
                    cmdTestDB.Enabled = true;
                }
                //---

            }
        }


        /// <summary>
        /// Empty handler: choosing an engine changes nothing else on the control.
        /// </summary>
        private void cboDatabaseEngine_ValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Checking the box saves the current engine fields. Unchecking returns these four to their
        /// defaults and leaves other settings as they are.
        /// </summary>
        private void chkSaveSettings_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSaveSettings.Checked == true)
            {
                // Checking the box saves nothing when the engine value converts to an empty
                // string.
                if (string.IsNullOrEmpty(cboDatabaseEngine.EditValue.ToString()))
                    return;

                Settings.Default["DatabaseEngine"] = cboDatabaseEngine.EditValue.ToString();
                Settings.Default["DatabaseServerName"] = txtDatabaseServerName.Text;
                Settings.Default["DatabaseUsername"] = txtDatabaseUserName.Text;
                Settings.Default.DatabasePassword = txtDatabasePassword.Text;
                Settings.Default.Save();
            }
            else
            {
                // The four engine settings go back to their declared defaults and are saved
                // immediately. This runs whenever any credential edit unchecks the box.
                Settings.Default["DatabaseEngine"] = Settings.Default.Properties["DatabaseEngine"].DefaultValue;
                Settings.Default["DatabaseServerName"] = Settings.Default.Properties["DatabaseServerName"].DefaultValue;
                Settings.Default["DatabaseUsername"] = Settings.Default.Properties["DatabaseUsername"].DefaultValue;
                Settings.Default["DatabasePassword"] = Settings.Default.Properties["DatabasePassword"].DefaultValue;
                Settings.Default.Save();
            }
        }


        private void cmdSelectDatabaseEngine_Click(object sender, EventArgs e)
        {
            frmSelectBase<ucSelectDatabaseServers> frm = new frmSelectBase<ucSelectDatabaseServers>();
            frm.Component = _ParentComponent;
            frm.LoadLanguage();
            frm.ShowDialog(this.FindForm());

            if (frm.Canceled == false && frm.SelectedItem != null)
            {
                DatabaseServerInfo info = frm.SelectedItem as DatabaseServerInfo;
                if (info != null)
                {
                    // Filled under the event guard, so the Test engine button and the filled
                    // notification keep their previous state after a server is picked.
                    FillDatabaseEngineData(info.ServerName, info.UserName, info.Password);
                }
            }
        }

        private void cmdSQLExpressInstall_Click(object sender, EventArgs e)
        {
            frmInstallSQLExpress frm = new frmInstallSQLExpress();
            // The callback disables the install button as soon as installation reports finished,
            // even before this dialog closes.
            frm.eNotifyInstallationFinished += new frmInstallSQLExpress.NotifyInstallationFinished__delegate(frm_eNotifyInstallationFinished);
            frm.ShowDialog();

            //---Update variables?
            if (frm.Canceled == false)
            {
                // Each of these three writes unchecks the save box through TextChanged, and the
                // check below runs last, so these values are the ones saved.
                txtDatabaseServerName.Text = @"(local)\FENROBEX";
                txtDatabaseUserName.Text = @"sa";
                txtDatabasePassword.Text = @"PASSWORD_PLACEHOLDER";
                chkSaveSettings.Checked = true;
            }
        }

        private void txtDatabaseServerName_TextChanged(object sender, EventArgs e)
        {
            // Any edit to a credential field unchecks the box, and that resets the stored engine
            // settings when it was checked. The user name and password handlers below do the same.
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

        private void optDatabase_ValueChanged(object sender, EventArgs e)
        {
            // The existing-database mode enables the database name and picker and locks the device
            // and name fields. The new-database mode does the reverse.
            if (optDatabase.EditValue.ToString() == "ExistingDatabase")
            {
                txtDatabaseName.Enabled = true;
                // Test is disabled in both modes. It is re-enabled only by a non-empty database
                // name or a single-database selection.
                cmdTestDB.Enabled = false;
                cmdSelectDatabase.Enabled = true;
                txtDeviceIP.Enabled = false;
                txtVirtualName.Enabled = false;
                cmdSelectDeviceIP.Enabled = false;
            }
            else
            {
                txtDatabaseName.Enabled = false;
                cmdTestDB.Enabled = false;
                cmdSelectDatabase.Enabled = false;
                txtDeviceIP.Enabled = true;
                txtVirtualName.Enabled = true;
                cmdSelectDeviceIP.Enabled = true;
            }
        }

        void frm_eNotifyInstallationFinished()
        {
            // Once installed, the install button stays disabled for the life of this control.
            cmdSQLExpressInstall.Enabled = false;
        }

        private void txtDatabaseName_EditValueChanged(object sender, EventArgs e)
        {
            // Any non-empty name enables Test, including a ";"-joined list typed by hand.
            if (!string.IsNullOrEmpty(txtDatabaseName.Text))
                cmdTestDB.Enabled = true;
            else
                cmdTestDB.Enabled = false;
        }

        private void cboDatabaseEngine_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LookUpEdit ctrl = sender as LookUpEdit;
            if (ctrl.Properties.DataSource == null) return;
            // The drop-down is sized to show every engine row without scrolling; with the single
            // row loaded in the constructor, that is one row.
            ctrl.Properties.DropDownRows = ((DataTable)ctrl.Properties.DataSource).Rows.Count;
        }

        private void cmdSetDefaults_Click(object sender, EventArgs e)
        {
            // Like any credential edit, these writes uncheck the save box, so stored settings are
            // reset and not replaced by these values.
            txtDatabaseServerName.Text = @"localhost\FENROBEX";
            txtDatabaseUserName.Text = @"sa";
            txtDatabasePassword.Text = @"PASSWORD_PLACEHOLDER";
        }
    }
}
