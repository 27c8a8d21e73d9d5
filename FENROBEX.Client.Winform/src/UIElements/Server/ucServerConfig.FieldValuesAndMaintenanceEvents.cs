/*
 * Fills the server configuration screen from saved settings and tracks later edits.
 * InitSMSSettings binds fixed option tables to the serial-port lookups. SetFieldsValues walks a
 * ServerParameter-to-value dictionary, converts each value into its control and resets the
 * matching label through SetLabelStatus. The Enable* helpers and SetRemoteSettings switch groups
 * of controls on or off, and some of them also change check states or clear text. The
 * CheckStateChanged handlers pass Enabled states down the chain from database maintenance to
 * logger shrink to the by-rows and by-time options, while the CheckedChanged and EditValueChanged
 * handlers report edits to SetFieldChanged unless IsLoadingData is true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.ServiceProcess;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Server.Common.Server;

namespace FENROBEX.Client.Winform.UIElements.Server
{
    public partial class ucServerConfig : ucComponentConfigBase
    {
        #region Public Members

        #endregion

        #region Private Members

        #region UI

        #region Control Initialization

        /// <summary>
        /// Builds one single-column DataTable for each serial option and binds it to its lookup.
        /// The column is always named "key" and serves as both DisplayMember and ValueMember, so a
        /// lookup's EditValue is the same value its list shows. Each call creates new tables, which
        /// replace any earlier data source.
        /// </summary>
        private void InitSMSSettings()
        {
            //Ports
            DataTable table = new DataTable();
            DataColumn dc = new DataColumn("key", typeof(string));
            table.Columns.Add(dc);
            // Produces 256 rows, COM1 through COM256; a saved Port value such as "COM3" is matched
            // against these strings.
            for (int i = 1; i <= 256; i++)
            {
                table.Rows.Add(new object[] { "COM" + i });
            }
            cboPort.Properties.DataSource = table;
            cboPort.Properties.DisplayMember = "key";
            cboPort.Properties.ValueMember = "key";

            //Baud rate
            DataTable table2 = new DataTable();
            // The column is Int32 while the rows below are added as strings; DataTable converts
            // each one on insert, so "9600" is stored as the integer 9600, and a saved BaudRate
            // must be an integer to match a row.
            dc = new DataColumn("key", typeof(Int32));
            table2.Columns.Add(dc);
            table2.Rows.Add(new object[] { "110" });
            table2.Rows.Add(new object[] { "300" });
            table2.Rows.Add(new object[] { "1200" });
            table2.Rows.Add(new object[] { "2400" });
            table2.Rows.Add(new object[] { "4800" });
            table2.Rows.Add(new object[] { "9600" });
            table2.Rows.Add(new object[] { "14400" });
            table2.Rows.Add(new object[] { "19200" });
            table2.Rows.Add(new object[] { "38400" });
            table2.Rows.Add(new object[] { "57600" });
            table2.Rows.Add(new object[] { "115200" });
            table2.Rows.Add(new object[] { "230400" });
            table2.Rows.Add(new object[] { "460800" });
            table2.Rows.Add(new object[] { "921600" });
            cboBaudRate.Properties.DataSource = table2;
            cboBaudRate.Properties.DisplayMember = "key";
            cboBaudRate.Properties.ValueMember = "key";

            //Data bits
            DataTable table3 = new DataTable();
            // Offers 4 to 8 data bits as Int32 values.
            dc = new DataColumn("key", typeof(Int32));
            table3.Columns.Add(dc);
            table3.Rows.Add(new object[] { 4 });
            table3.Rows.Add(new object[] { 5 });
            table3.Rows.Add(new object[] { 6 });
            table3.Rows.Add(new object[] { 7 });
            table3.Rows.Add(new object[] { 8 });
            cboDataBits.Properties.DataSource = table3;
            cboDataBits.Properties.DisplayMember = "key";
            cboDataBits.Properties.ValueMember = "key";

            //Parity
            DataTable table4 = new DataTable();
            // Parity entries are plain strings, so a saved Parity value has to equal one of these
            // five texts to select a row.
            dc = new DataColumn("key", typeof(string));
            table4.Columns.Add(dc);
            table4.Rows.Add(new object[] { "None" });
            table4.Rows.Add(new object[] { "Odd" });
            table4.Rows.Add(new object[] { "Even" });
            table4.Rows.Add(new object[] { "Mark" });
            table4.Rows.Add(new object[] { "Space" });
            cboParity.Properties.DataSource = table4;
            cboParity.Properties.DisplayMember = "key";
            cboParity.Properties.ValueMember = "key";

            //Stop bits
            DataTable table5 = new DataTable();
            // A Double column lets 1.5 be stored; the integer literals 1 and 2 are kept as 1.0 and
            // 2.0.
            dc = new DataColumn("key", typeof(Double));
            table5.Columns.Add(dc);
            table5.Rows.Add(new object[] { 1 });
            table5.Rows.Add(new object[] { 1.5 });
            table5.Rows.Add(new object[] { 2 });
            cboStopBits.Properties.DataSource = table5;
            cboStopBits.Properties.DisplayMember = "key";
            cboStopBits.Properties.ValueMember = "key";

            //Flow Control
            DataTable table6 = new DataTable();
            // Flow control options are strings, including the slash in "Xon/Xoff".
            dc = new DataColumn("key", typeof(String));
            table6.Columns.Add(dc);
            table6.Rows.Add(new object[] { "None" });
            table6.Rows.Add(new object[] { "Hardware" });
            table6.Rows.Add(new object[] { "Xon/Xoff" });
            cboFlowControl.Properties.DataSource = table6;
            cboFlowControl.Properties.DisplayMember = "key";
            cboFlowControl.Properties.ValueMember = "key";
        }

        #endregion

        #region Control methods

        /// <summary>
        /// Sets Enabled on the SMTP gateway, default sender and attachments controls from the
        /// argument, and sets the four proxy controls to disabled whatever the argument is; no
        /// check state or text is changed.
        /// </summary>
        private void EnableEmailSettings(bool enable)
        {
            txtSMTPGateway.Enabled = enable;
            txtDefaultServerEmail.Enabled = enable;
            chkAllowAttachments.Enabled = enable;

            txtProxyAddress.Enabled = false;
            txtProxyPassword.Enabled = false;
            txtProxyUsername.Enabled = false;
            chkEnableProxySettings.Enabled = false;
        }

        /// <summary>
        /// Switches all six serial lookups, the reattempt count box and the connection test button
        /// together; their values are left as they are.
        /// </summary>
        private void EnableSMSSettings(bool enable)
        {
            cboBaudRate.Enabled = enable;
            cboDataBits.Enabled = enable;
            cboFlowControl.Enabled = enable;
            cboParity.Enabled = enable;
            cboPort.Enabled = enable;
            cboStopBits.Enabled = enable;
            cmdTestConnection.Enabled = enable;
            txtSMSReattempts.Enabled = enable;
        }

        /// <summary>
        /// Sets the maintenance check box itself, not only the controls under it, so when the state
        /// actually changes this call raises chkEnableDatabaseMaintenance's CheckedChanged and
        /// CheckStateChanged handlers.
        /// </summary>
        private void EnableDatabaseMaintenanceSettings(bool enable)
        {
            chkEnableDatabaseMaintenance.Checked = enable;
            // The two logger limit boxes are also set by EnableLoggerSettings; whichever of the
            // two methods runs last decides whether they are enabled.
            txtLimitLoggerByRows.Enabled = enable;
            txtLimitLoggerByTimeInterval.Enabled = enable;
            chkShrinkLog.Enabled = enable;
            chkTruncateLog.Enabled = enable;
            chkShrinkDatabase.Enabled = enable;
            chkReindex.Enabled = enable;
            chkRemoveNullRows.Enabled = enable;
        }

        /// <summary>
        /// Checks or clears the logger shrink box, which can raise
        /// chkEnableLoggerShrink_CheckStateChanged. The Enabled assignments below run after that
        /// handler, so they override it. For example, with maintenance unchecked,
        /// EnableLoggerSettings(true) still ends with all four logger controls enabled.
        /// </summary>
        private void EnableLoggerSettings(bool enable)
        {
            chkEnableLoggerShrink.Checked = enable;
            chkShrinkLoggerByRows.Enabled = enable;
            chkShrinkLoggerByTime.Enabled = enable;
            txtLimitLoggerByRows.Enabled = enable;
            txtLimitLoggerByTimeInterval.Enabled = enable;
        }

        #endregion

        #region Database

        #region Setting fields values

        /// <summary>
        /// Copies each saved server parameter into its control. Text keys are cast straight to
        /// string, so their values must be strings or null. Most flag keys go through bool.TryParse
        /// on ToString(), so a boxed true, "True" or " false " are read correctly, while "1" or
        /// "yes" leave the box unchecked. Every key that has a control resets its label to
        /// LabelStatus.Default.
        /// </summary>
        private void SetFieldsValues(Dictionary<ServerParameter, object> Params)
        {
            // The order in which the dictionary is enumerated decides the order of the cases
            // below. That order matters for the entries that read other controls' current states.
            foreach (KeyValuePair<ServerParameter, object> param in Params)
            {
                switch (param.Key)
                {
                    case ServerParameter.VirtualName:
                        txtVirtualName.Text = (string)param.Value;
                        SetLabelStatus(lblVirtualName, LabelStatus.Default);
                        break;
                    case ServerParameter.ComponentsFolder:
                        txtComponentsFolder.Text = (string)param.Value;
                        SetLabelStatus(lblComponentsFolder, LabelStatus.Default);
                        break;
                    case ServerParameter.EnableDatabaseMaintenance:
                        bool enableDatabaseMaintenance;
                        // A value that does not parse clears the box instead of keeping its
                        // earlier state; most flag cases below follow the same pattern.
                        if (bool.TryParse(param.Value.ToString(), out enableDatabaseMaintenance))
                        {
                            chkEnableDatabaseMaintenance.Checked = enableDatabaseMaintenance;
                        }
                        else
                        {
                            chkEnableDatabaseMaintenance.Checked = false;
                        }
                        SetLabelStatus(lblEnableDatabaseMaintenance, LabelStatus.Default);
                        break;
                    case ServerParameter.EnableShrinkLogger:
                        bool enableShrinkLogger;
                        if (bool.TryParse(param.Value.ToString(), out enableShrinkLogger))
                        {
                            chkEnableLoggerShrink.Checked = enableShrinkLogger;
                        }
                        else
                        {
                            chkEnableLoggerShrink.Checked = false;
                        }
                        SetLabelStatus(lblEnableShrinkLogger, LabelStatus.Default);
                        break;
                    case ServerParameter.ShrinkLoggerByRows:
                        bool enableShrinkLoggerByRows;
                        if (bool.TryParse(param.Value.ToString(), out enableShrinkLoggerByRows))
                        {
                            chkShrinkLoggerByRows.Checked = enableShrinkLoggerByRows;
                        }
                        else
                        {
                            chkShrinkLoggerByRows.Checked = false;

                        }
                        // Reads the two parent check boxes as they stand when this entry is
                        // reached. All three boxes must be checked for the rows limit box to be
                        // enabled.
                        bool enableLogger = chkShrinkLoggerByRows.Checked && (chkEnableLoggerShrink.Checked && chkEnableDatabaseMaintenance.Checked);
                        txtLimitLoggerByRows.Enabled = enableLogger;
                        SetLabelStatus(lblShrinkLoggerByRows, LabelStatus.Default);
                        break;
                    case ServerParameter.ShrinkLoggerByTime:
                        bool enableShrinkLoggerByTime;
                        if (bool.TryParse(param.Value.ToString(), out enableShrinkLoggerByTime))
                        {
                            chkShrinkLoggerByTime.Checked = enableShrinkLoggerByTime;
                        }
                        else
                        {
                            chkShrinkLoggerByTime.Checked = false;
                        }
                        // Uses the same three-way condition as the rows case, applied here to the
                        // time interval box.
                        txtLimitLoggerByTimeInterval.Enabled = (chkShrinkLoggerByTime.Checked && (chkEnableLoggerShrink.Checked && chkEnableDatabaseMaintenance.Checked));
                        SetLabelStatus(lblShrinkLoggerByTime, LabelStatus.Default);
                        break;
                    case ServerParameter.ShrinkLoggerByRowsInterval:
                        Int32 logger;
                        // Non-numeric or out-of-range text leaves the current limit as it was:
                        // "5000" shows 5000, while "5k" keeps the previous value.
                        if (Int32.TryParse(param.Value.ToString(), out logger))
                        {
                            //this value that it is showing is the rows
                            txtLimitLoggerByRows.EditValue = logger;
                        }
                        SetLabelStatus(lblShrinkLoggerByRows, LabelStatus.Default);
                        break;
                    case ServerParameter.ShrinkLoggerByTimeInterval:
                        TimeSpan days;
                        // Only the whole-day part of the TimeSpan is shown. "7" parses as 7 days
                        // and shows 7, "3.12:00:00" shows 3, and "12:00:00" shows 0 because the
                        // hours are dropped. An unparseable value keeps the previous number.
                        if (TimeSpan.TryParse(param.Value.ToString(), out days))
                        {
                            txtLimitLoggerByTimeInterval.EditValue = days.Days;
                        }
                        SetLabelStatus(lblShrinkLoggerByTime, LabelStatus.Default);
                        break;
                    case ServerParameter.RemoveNullRowsEnabled:
                        bool enabledRemoveNullRows;
                        if (bool.TryParse(param.Value.ToString(), out enabledRemoveNullRows))
                        {
                            chkRemoveNullRows.Checked = enabledRemoveNullRows;
                        }
                        else
                        {
                            chkRemoveNullRows.Checked = false;
                        }
                        SetLabelStatus(lblRemoteNullRows, LabelStatus.Default);
                        break;
                    case ServerParameter.Reindex:
                        bool enabledReindex;
                        if (bool.TryParse(param.Value.ToString(), out enabledReindex))
                        {
                            chkReindex.Checked = enabledReindex;
                        }
                        else
                        {
                            chkReindex.Checked = false;
                        }
                        SetLabelStatus(lblReindex, LabelStatus.Default);
                        break;
                    case ServerParameter.ShrinkDatabase:
                        bool enabledShrinkDatabase;
                        if (bool.TryParse(param.Value.ToString(), out enabledShrinkDatabase))
                        {
                            chkShrinkDatabase.Checked = enabledShrinkDatabase;
                        }
                        else
                        {
                            chkShrinkDatabase.Checked = false;
                        }
                        SetLabelStatus(lblShrinkDatabase, LabelStatus.Default);
                        break;
                    case ServerParameter.ShrinkLog:
                        bool enabledShrinkLog;
                        if (bool.TryParse(param.Value.ToString(), out enabledShrinkLog))
                        {
                            chkShrinkLog.Checked = enabledShrinkLog;
                        }
                        else
                        {
                            chkShrinkLog.Checked = false;
                        }
                        SetLabelStatus(lblShrinkLog, LabelStatus.Default);
                        break;
                    case ServerParameter.TruncateLog:
                        bool enabledTruncateLog;
                        if (bool.TryParse(param.Value.ToString(), out enabledTruncateLog))
                        {
                            chkTruncateLog.Checked = enabledTruncateLog;
                        }
                        else
                        {
                            chkTruncateLog.Checked = false;
                        }
                        SetLabelStatus(lblTruncateLog, LabelStatus.Default);
                        break;
                    case ServerParameter.AllowAttachments:
                        bool enabledAllowAttachments;
                        if (bool.TryParse(param.Value.ToString(), out enabledAllowAttachments))
                        {
                            chkAllowAttachments.Checked = enabledAllowAttachments;
                        }
                        else
                        {
                            chkAllowAttachments.Checked = false;
                        }
                        SetLabelStatus(lblAllowAttachments, LabelStatus.Default);
                        break;
                    case ServerParameter.DefaultSenderEmail:
                        txtDefaultServerEmail.Text = (string)param.Value;
                        SetLabelStatus(lblDefaultSenderEmail, LabelStatus.Default);
                        break;
                    case ServerParameter.SMTPGateway:
                        txtSMTPGateway.Text = (string)param.Value;
                        SetLabelStatus(lblSMTPGateway, LabelStatus.Default);
                        break;
                    case ServerParameter.Username:
                        txtUsername.Text = (string)param.Value;
                        SetLabelStatus(lblUsername, LabelStatus.Default);
                        break;
                    case ServerParameter.Password:
                        txtPassword.Text = (string)param.Value;
                        SetLabelStatus(lblPassword, LabelStatus.Default);
                        break;
                    case ServerParameter.Proxy:
                        txtProxyAddress.Text = (string)param.Value;
                        SetLabelStatus(lblProxy, LabelStatus.Default);
                        break;
                    case ServerParameter.ProxyUsername:
                        txtProxyUsername.Text = (string)param.Value;
                        SetLabelStatus(lblProxyUsername, LabelStatus.Default);
                        break;
                    case ServerParameter.ProxyPassword:
                        txtProxyPassword.Text = (string)param.Value;
                        SetLabelStatus(lblProxyPassword, LabelStatus.Default);
                        break;
                    case ServerParameter.EnabledProxySettings:
                        // This flag is unboxed directly, unlike the parsed flags above. It needs a
                        // boxed bool: a string such as "True", or null, throws instead of falling
                        // back to false.
                        chkEnableProxySettings.Checked = (bool)(param.Value);
                        SetLabelStatus(lblEnableProxySettings, LabelStatus.Default);
                        break;
                    case ServerParameter.BaudRate:
                        // The value is assigned as is; to select a row it must equal one of the
                        // Int32 entries built in InitSMSSettings.
                        cboBaudRate.EditValue = param.Value;
                        SetLabelStatus(lblBaudRate, LabelStatus.Default);
                        break;
                    case ServerParameter.Port:
                        // Expected as a string such as "COM1" so that it matches a row of the port
                        // table.
                        cboPort.EditValue = param.Value;
                        SetLabelStatus(lblPorts, LabelStatus.Default);
                        break;
                    case ServerParameter.DataBits:
                        cboDataBits.EditValue = param.Value;
                        SetLabelStatus(lblDataBits, LabelStatus.Default);
                        break;
                    case ServerParameter.FlowControl:
                        cboFlowControl.EditValue = param.Value;
                        SetLabelStatus(lblFlowControl, LabelStatus.Default);
                        break;
                    case ServerParameter.Parity:
                        cboParity.EditValue = param.Value;
                        SetLabelStatus(lblParity, LabelStatus.Default);
                        break;
                    case ServerParameter.NumberOfReattempts:
                        // The reattempt count is passed straight to the editor without any
                        // parsing.
                        txtSMSReattempts.EditValue = param.Value;
                        SetLabelStatus(lblSMSSendReattempts, LabelStatus.Default);
                        break;
                    case ServerParameter.StopBits:
                        // To select a row this must match one of the Double entries 1, 1.5 or 2.
                        cboStopBits.EditValue = param.Value;
                        SetLabelStatus(lblStopBits, LabelStatus.Default);
                        break;
                    case ServerParameter.EnableSecurityPassword:
                        bool enableSecurityPassword;
                        if (bool.TryParse(param.Value.ToString(), out enableSecurityPassword))
                        {
                            chkEnableSecurityPassword.Checked = enableSecurityPassword;
                        }
                        else
                        {
                            chkEnableSecurityPassword.Checked = false;
                        }
                        SetLabelStatus(lblEnableSecurityPassword, LabelStatus.Default);
                        break;
                    case ServerParameter.EnableSecurity:
                        bool enableSecurity;
                        // When the value does not parse, TryParse has set enableSecurity to false,
                        // so the security settings are disabled while the check box keeps its
                        // earlier state.
                        if (bool.TryParse(param.Value.ToString(), out enableSecurity))
                        {
                            chkEnableSecurity.Checked = enableSecurity;
                            // EnableSecuritySettings reads rgSecurity as it is now. The
                            // LocalWebServerAdministratorSecurity entry may change the radio group
                            // later in the loop, and the SetRemoteSettings call after the loop
                            // then decides the final state of the remote controls.
                            EnableSecuritySettings(enableSecurity);
                        }
                        else
                        {
                            EnableSecuritySettings(enableSecurity);
                        }
                        SetLabelStatus(lblEnableSecurity, LabelStatus.Default);
                        break;
                    case ServerParameter.LocalWebServerAdministratorSecurity:
                        bool localWebServerAdminSecurity;
                        if (bool.TryParse(param.Value.ToString(), out localWebServerAdminSecurity))
                        {

                            // EnableSecurity is looked up in Params directly instead of being read
                            // from chkEnableSecurity, so the result does not depend on whether
                            // that entry has been handled yet.
                            object chkState;
                            bool securityEnabled;
                            // The local/remote choice is applied only when the same dictionary
                            // also holds EnableSecurity with a value that parses as true.
                            if (Params.TryGetValue(ServerParameter.EnableSecurity, out chkState) && bool.TryParse(chkState.ToString(), out securityEnabled) && securityEnabled)
                            {
                                // True selects "local" and false selects "remote". When security
                                // is not enabled, rgSecurity keeps its previous value.
                                if (localWebServerAdminSecurity)
                                {
                                    rgSecurity.EditValue = "local";
                                }
                                else
                                {
                                    rgSecurity.EditValue = "remote";
                                }
                            }
                        }
                        else
                        {
                            chkEnableSecurity.Checked = false;
                        }
                        SetLabelStatus(lblRemote, LabelStatus.Default);
                        SetLabelStatus(lblLocal, LabelStatus.Default);
                        break;
                    case ServerParameter.RemoteWebServerURL:

                        // A null URL disables and empties the URL box; the rgSecurity check after
                        // the loop can still enable it again.
                        if (param.Value == null)
                        {
                            SetRemoteSettings(false);
                        }
                        else
                        {
                            // Enabling first may fill an empty box with HTTP_PREFIX, but the next
                            // line replaces that with the saved URL.
                            SetRemoteSettings(true);
                            txtURL.Text = param.Value.ToString();
                        }
                        SetLabelStatus(lblRemote, LabelStatus.Default);
                        SetLabelStatus(lblLocal, LabelStatus.Default);
                        break;
                    case ServerParameter.WebServerAdministratorAccount:
                        // The same stored value fills both the password and its confirmation, so
                        // the two match after a load; null leaves both boxes and the label
                        // unchanged.
                        if (param.Value != null)
                        {
                            txtAdminPassword.Text = param.Value.ToString();
                            txtVerifyAdminPassword.Text = param.Value.ToString();
                            SetLabelStatus(lblAdminPassword, LabelStatus.Default);
                        }
                        break;
                    case ServerParameter.WebServerAdministratorRemoteAccount:
                        if (param.Value != null)
                        {
                            txtRemoteAdminPassword.Text = param.Value.ToString();
                            SetLabelStatus(lblRemoteServerAdminPassword, LabelStatus.Default);
                        }
                        break;
                    // These keys have no control on this screen; each case only breaks, which has
                    // the same effect as the default branch.
                    case ServerParameter.DatabaseName:
                        break;
                    case ServerParameter.DatabaseServerName:
                        break;
                    case ServerParameter.ExecuteSqlFile:
                        break;
                    case ServerParameter.LoggerSettings:
                        break;
                    case ServerParameter.ExceptionSettings:
                        break;
                    case ServerParameter.LastOpenLogDate:
                        break;
                    case ServerParameter.SMTPPort:
                        break;
                    case ServerParameter.ExceptionLoggerActivatedMode:
                        break;
                    case ServerParameter.ExceptionLoggerToSQLActivated:
                        break;
                    case ServerParameter.CurrentDatabaseScripts:
                        break;
                    case ServerParameter.BackupScriptPath:
                        break;
                    case ServerParameter.FilesPath:
                        break;
                    case ServerParameter.SQLServerBackupPath:
                        break;
                    case ServerParameter.SendingEmailsTempDirectory:
                        break;
                    case ServerParameter.EnableReindex:
                        break;
                    case ServerParameter.EnableTruncateLog:
                        break;
                    case ServerParameter.EnableShrinkLog:
                        break;
                    case ServerParameter.EnableShrinkDatabase:
                        break;
                    case ServerParameter.ExceptionLoggerWMI:
                        break;
                    case ServerParameter.ExceptionLoggerInMemory:
                        break;
                    case ServerParameter.ExceptionLoggerToXML:
                        break;
                    case ServerParameter.ExceptionLoggerToXMLFilePath:
                        break;
                    case ServerParameter.ExceptionLoggerToTextfile:
                        break;
                    case ServerParameter.ExceptionLoggerToTextfilePath:
                        break;
                    case ServerParameter.WebServerRemoteURL:
                        break;
                    default:
                        break;
                }
            }

            // Runs once after every entry has been handled. A "local" radio value disables and
            // empties the URL box, even if RemoteWebServerURL supplied one. Any other value,
            // including null, enables the remote settings and keeps the URL, or fills in
            // HTTP_PREFIX when the box is empty.
            if ((string)rgSecurity.EditValue == "local")
            {
                SetRemoteSettings(false);
            }
            else
            {
                SetRemoteSettings(true);
            }
        }

        #region Security

        /// <summary>
        /// Turns the local admin password controls, the show button and the radio group on or off,
        /// then handles the remote controls by mode. In "local" mode every remote control is
        /// disabled, whatever the value of enable.
        /// </summary>
        private void EnableSecuritySettings(bool enable)
        {
            txtAdminPassword.Enabled = enable;
            txtVerifyAdminPassword.Enabled = enable;
            chkEnableSecurityPassword.Enabled = enable;
            cmdShow.Enabled = enable;
            rgSecurity.Enabled = enable;
            if ((string)(rgSecurity.EditValue) == "local")
            {
                txtRemoteAdminPassword.Enabled = false;
                cmdTestRemoteAdminPassword.Enabled = false;
                txtURL.Enabled = false;
                cmdRemoteServers.Enabled = false;
            }
            else
            {
                // In remote mode, enabling turns on only the URL box and the server picker; the
                // remote password box and its test button keep their current state.
                if (enable)
                {
                    txtURL.Enabled = true;
                    cmdRemoteServers.Enabled = true;
                }
                else
                {
                    // In remote mode, disabling also empties the URL and resets the remote label.
                    txtRemoteAdminPassword.Enabled = false;
                    cmdTestRemoteAdminPassword.Enabled = false;
                    txtURL.Enabled = false;
                    txtURL.Text = string.Empty;
                    cmdRemoteServers.Enabled = false;
                    SetLabelStatus(lblRemote, LabelStatus.Default);
                }
            }
        }

        #endregion
        #region Remote

        /// <summary>
        /// Enables or disables the URL box and the server picker together, and always resets both
        /// remote labels. Disabling clears the URL through EditValue and turns off the remote
        /// password test button; enabling leaves that button as it is.
        /// </summary>
        private void SetRemoteSettings(bool enable)
        {
            txtURL.Enabled = enable;
            if (!enable)
            {
                txtURL.EditValue = string.Empty;
                cmdTestRemoteAdminPassword.Enabled = false;
            }
            else
            {
                // Fills in HTTP_PREFIX only when the box is empty, so an existing URL is kept.
                if (string.IsNullOrEmpty(txtURL.Text))
                {
                    txtURL.Text = HTTP_PREFIX;
                }
            }
            cmdRemoteServers.Enabled = enable;
            SetLabelStatus(lblRemote, LabelStatus.Default);
            SetLabelStatus(lblRemoteServerAdminPassword, LabelStatus.Default);
        }

        #endregion

        #endregion

        #endregion

        #region Control events

        #region TextChanged, keypress

        /// <summary>
        /// Like every other CheckedChanged and EditValueChanged handler in this region, it returns
        /// at once while IsLoadingData is true, so values written while data is loading are not
        /// reported. Otherwise it passes the field name and its label to SetFieldChanged.
        /// </summary>
        private void txtVirtualName_ValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("VirtualName", lblVirtualName);
        }

        private void txtComponentsFolder_EditValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ComponentsFolder", lblComponentsFolder);
        }

        private void chkEnableDatabaseMaintenance_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("EnableDatabaseMaintenance", lblEnableDatabaseMaintenance);
        }

        /// <summary>
        /// Has no IsLoadingData check, so it also runs when SetFieldsValues or
        /// EnableDatabaseMaintenanceSettings changes the box. That keeps the Enabled state of the
        /// maintenance options in step with the check state even while data is loading.
        /// </summary>
        private void chkEnableDatabaseMaintenance_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkEnableDatabaseMaintenance.CheckState == CheckState.Checked)
            {
                chkReindex.Enabled = true;
                chkShrinkLog.Enabled = true;
                chkTruncateLog.Enabled = true;
                chkShrinkDatabase.Enabled = true;
                chkEnableLoggerShrink.Enabled = true;
                chkRemoveNullRows.Enabled = true;
            }
            else
            {
                chkReindex.Enabled = false;
                chkShrinkLog.Enabled = false;
                chkTruncateLog.Enabled = false;
                chkShrinkDatabase.Enabled = false;
                chkRemoveNullRows.Enabled = false;
            }
        }

        private void chkReindex_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("Reindex", lblReindex);
        }

        private void chkTruncateLog_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("TruncateLog", lblTruncateLog);
        }

        private void chkShrinkLog_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkLog", lblShrinkLog);
        }

        private void chkShrinkDatabase_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkDatabase", lblShrinkDatabase);
        }

        /// <summary>
        /// Interval edits are reported under the label of their related check box; here that is the
        /// Reindex label.
        /// </summary>
        private void txtReindexInterval_EditValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ReindexInterval", lblReindex);
        }

        private void txtTruncateInterval_EditValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("TruncateInterval", lblTruncateLog);
        }

        private void txtShrinkLogInterval_EditValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkLogInterval", lblShrinkLog);
        }

        private void txtShrinkDatabaseInterval_EditValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkDatabaseInterval", lblShrinkDatabase);
        }

        private void chkEnableLoggerShrink_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("EnableShrinkLogger", lblEnableShrinkLogger);
        }

        private void chkShrinkLoggerByTime_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkLoggerByTime", lblShrinkLoggerByTime);
        }

        private void chkShrinkLoggerByRows_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkLoggerByRows", lblShrinkLoggerByRows);
        }

        /// <summary>
        /// Reported under the main logger shrink label, not under a by-rows or by-time label.
        /// </summary>
        private void txtShrinkLoggerInterval_EditValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkLoggerInterval", lblEnableShrinkLogger);
        }

        /// <summary>
        /// Uses the same name, ShrinkLoggerByTimeInterval, as the key that SetFieldsValues loads
        /// into this box as a day count.
        /// </summary>
        private void txtLimitLoggerByTimeInterval_EditValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkLoggerByTimeInterval", lblShrinkLoggerByTime);
        }

        /// <summary>
        /// Uses the same name, ShrinkLoggerByRowsInterval, as the key that SetFieldsValues loads
        /// into this box as a row count.
        /// </summary>
        private void txtLimitLoggerByRows_EditValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData) { return; }
            SetFieldChanged("ShrinkLoggerByRowsInterval", lblShrinkLoggerByRows);
        }

        /// <summary>
        /// Both the logger shrink box and the maintenance box must be checked to enable the two
        /// mode check boxes; otherwise the modes and both limit boxes are disabled. Enabling does
        /// not turn the limit boxes back on, because those follow the handler of their own mode
        /// check box.
        /// </summary>
        private void chkEnableLoggerShrink_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkEnableLoggerShrink.CheckState == CheckState.Checked && chkEnableDatabaseMaintenance.CheckState == CheckState.Checked)
            {
                chkShrinkLoggerByRows.Enabled = true;
                chkShrinkLoggerByTime.Enabled = true;
            }
            else
            {
                chkShrinkLoggerByRows.Enabled = false;
                chkShrinkLoggerByTime.Enabled = false;
                txtLimitLoggerByRows.Enabled = false;
                txtLimitLoggerByTimeInterval.Enabled = false;
            }
        }

        /// <summary>
        /// Sets the interval box from this check box alone, without looking at the parent boxes.
        /// The logger shrink handler disables the box again when it runs with a parent unchecked.
        /// </summary>
        private void chkShrinkLoggerByTime_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkShrinkLoggerByTime.CheckState == CheckState.Checked)
            {
                txtLimitLoggerByTimeInterval.Enabled = true;
            }
            else
            {
                txtLimitLoggerByTimeInterval.Enabled = false;
            }
        }

        /// <summary>
        /// Applies the same rule to the rows limit box, again without looking at the parent boxes.
        /// </summary>
        private void chkShrinkLoggerByRows_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkShrinkLoggerByRows.CheckState == CheckState.Checked)
            {
                txtLimitLoggerByRows.Enabled = true;
            }
            else
            {
                txtLimitLoggerByRows.Enabled = false;
            }
        }

        #endregion

        #endregion

        #endregion

        #endregion

    }
}
