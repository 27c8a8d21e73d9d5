/*
 * Shows one server's configuration in a tabbed editor and lets the user change it, with a page for
 * each area: general, data, database maintenance, logger, email, SMS and security. OnGetData
 * fetches a fixed list of parameters from each server record and returns them keyed by physical
 * name. It also keeps the first server record in _Server. OnUILoadData then fills the controls
 * from the first component's entry, clears the change tracking and finishes loading. Last, it may
 * lock the security page, based on the server's binding, whether client and server share a
 * machine, and the stored username. OnLoad and OnUILoadLanguage set the controls' starting enabled
 * state and their translated captions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Server;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using FENROBEX.Server.Common;
using System.ServiceModel;
using System.Net.Security;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using System.ServiceModel.Security;

namespace FENROBEX.Client.Winform.UIElements.Server
{
    /// <summary>
    /// Display the configuration settings of a server, and allow them to view/change these settings
    /// </summary>
    public partial class ucServerConfig : ucComponentConfigBase
    {
        #region Constants

        private const string HTTP_PREFIX = @"http://";
        private const string HTTPS_PREFIX = @"https://";
        private const string NETPIPE_PREFIEX = @"net.pipe://";
        private const string FENROBEX_POSTFIX = @"/fenrobex";

        private const string CERTIFICATES_FOLDER = "Certificates";
        private const string SERVER_AUTHORITY_CERT = "DevServerAuthority.cer";
        private const string CLIENT_AUTHORITY_CERT = "DevClientAuthority.cer";
        private const string SERVER_CERT = "serverCert.pfx";
        private const string CLIENT_CERT = "clientCert.pfx";
        private const string CERTIFICATE_PASSWORD = "FENROBEX";

        #endregion

        #region Controls

        private IContainer components;
        private XtraTabControl xtraTabControl1;
        private XtraTabPage tabServerGeneral;
        private GroupControl grpGeneral;
        private TextEdit textEdit1;
        private LabelControl labelControl1;
        private TextEdit textEdit2;
        private LabelControl labelControl2;
        private XtraTabPage tabData;
        private XtraTabPage tabServerDatabase;
        private TableLayoutPanel tableLayoutPanel1;
        private GroupControl grpData;
        private TableLayoutPanel tableLayoutPanel2;
        private LabelControl lblComponentsFolder;
        private TextEdit txtComponentsFolder;
        private GroupControl grpDatabase;
        private XtraTabPage tabEmail;
        private XtraTabPage tabSMS;
        private GroupControl grpEmailSettings;
        private TableLayoutPanel tableLayoutPanel4;
        private TextEdit txtDefaultServerEmail;
        private LabelControl lblDefaultSenderEmail;
        private TextEdit txtSMTPGateway;
        private LabelControl lblSMTPGateway;
        private LabelControl lblAllowAttachments;
        private CheckEdit chkAllowAttachments;
        private GroupControl grpModemSettings;
        private TableLayoutPanel tableLayoutPanel5;
        private LabelControl lblDataBits;
        private LabelControl lblPorts;
        private LabelControl lblBaudRate;
        private LabelControl lblStopBits;
        private LabelControl lblParity;
        private LookUpEdit cboPort;
        private LookUpEdit cboFlowControl;
        private LookUpEdit cboDataBits;
        private LookUpEdit cboBaudRate;
        private LabelControl lblFlowControl;
        private LookUpEdit cboParity;
        private LookUpEdit cboStopBits;
        private LabelControl lblTestConnection;
        private SimpleButton cmdTestConnection;
        private LabelControl lblSMSSendReattempts;
        private SpinEdit txtSMSReattempts;
        private LabelControl lblPassword;
        private LabelControl lblUsername;
        private TextEdit txtUsername;
        private TextEdit txtPassword;
        private GroupControl grpProxy;
        private TableLayoutPanel tableLayoutPanel7;
        private LabelControl lblProxyPassword;
        private TextEdit txtProxyAddress;
        private LabelControl lblProxy;
        private LabelControl lblProxyUsername;
        private TextEdit txtProxyUsername;
        private TextEdit txtProxyPassword;
        private SimpleButton cmdGeneralReset;
        private SimpleButton cmdDataReset;
        private SimpleButton cmdDatabaseReset;
        private SimpleButton cmdEmailReset;
        private SimpleButton cmdSMSReset;
        private GroupControl grpTestSettings;
        private TableLayoutPanel tableLayoutPanel8;
        private SimpleButton cmdTestEmail;
        private TextEdit txtTestEmailAddress;
        private LabelControl lblEmailTestAddress;
        private GroupControl grpTestSMSSettings;
        private TableLayoutPanel tableLayoutPanel9;
        private SimpleButton cmdTestSMS;
        private TextEdit txtTestSMS;
        private LabelControl lblTestSMS;
        private LabelControl lblEnableProxySettings;
        private CheckEdit chkEnableProxySettings;
        private XtraTabPage tabSecurity;
        private GroupControl grpSecurity;
        private TableLayoutPanel tableLayoutPanel10;
        private TextEdit txtURL;
        private SimpleButton cmdRemoteServers;
        private RadioGroup rgSecurity;
        private LabelControl lblEnableSecurity;
        private CheckEdit chkEnableSecurity;
        private LabelControl lblInstruction;
        private TableLayoutPanel tableLayoutPanel11;
        private TextEdit txtAdminPassword;
        private LabelControl lblAdminPassword;
        private LabelControl lblLocal;
        private LabelControl lblRemote;
        private TableLayoutPanel tableLayoutPanel12;
        private TextEdit txtRemoteAdminPassword;
        private LabelControl lblRemoteServerAdminPassword;
        private TextEdit textEdit3;
        private TextEdit txtVerifyAdminPassword;
        private LabelControl lblVerifyPassword;
        private TableLayoutPanel tableLayoutPanel3;
        private CheckEdit chkShrinkDatabase;
        private CheckEdit chkShrinkLog;
        private CheckEdit chkTruncateLog;
        private CheckEdit chkReindex;
        private LabelControl lblShrinkDatabase;
        private LabelControl lblShrinkLog;
        private LabelControl lblTruncateLog;
        private LabelControl lblEnableDatabaseMaintenance;
        private LabelControl lblReindex;
        private CheckEdit chkEnableDatabaseMaintenance;
        private LabelControl lblRemoteNullRows;
        private CheckEdit chkRemoveNullRows;
        private LabelControl lblEnableSecurityPassword;
        private CheckEdit chkEnableSecurityPassword;
        private LabelControl lblSecurityMsg;
        private SimpleButton cmdShow;
        private XtraTabPage tabLogger;
        private GroupControl grpLogger;
        private TableLayoutPanel tableLayoutPanel13;
        private LabelControl lblLimitLoggerByTimeDays;
        private LabelControl lblLimitLoggerByTimeInterval;
        private LabelControl lblEnableShrinkLogger;
        private CheckEdit chkEnableLoggerShrink;
        private LabelControl lblShrinkLoggerByTime;
        private CheckEdit chkShrinkLoggerByTime;
        private SpinEdit txtLimitLoggerByTimeInterval;
        private LabelControl lblShrinkLoggerByRows;
        private CheckEdit chkShrinkLoggerByRows;
        private LabelControl lblLimitLoggerByRowsInterval;
        private SpinEdit txtLimitLoggerByRows;
        private LabelControl lblLimitLoggerByRows;
        private SimpleButton cmdLoggerReset;
        private TextEdit txtVirtualName;
        private LabelControl lblVirtualName;
        private SimpleButton cmdTestRemoteAdminPassword;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the control and sets the starting flags that OnLoad and OnUILoadData read later.
        /// </summary>
        public ucServerConfig()
        {
            // Must run before the lines below, because they set properties on controls; those
            // controls would still be null before this call.
            InitializeComponent();

            // Field initializers run before the constructor body, so these true values replace the
            // false defaults declared on the fields. As a result, OnLoad enables the email and SMS
            // sections.
            _EnableEmailNotification = true;
            _EnableSMSNotification = true;
            _EnablePopupNotification = true;

            _RecipientsEmails = new List<string>();
            _RecipientsPhones = new List<string>();

            // The test buttons start disabled; nothing here enables them.
            cmdTestEmail.Enabled = false;
            cmdTestSMS.Enabled = false;
            _AdminPasswordChanged = false;
            // Stays true until OnUILoadData has applied the loaded values, so code that checks it
            // can tell programmatic field changes from user edits.
            _IsDataLoading = true;
            // Hidden by default; OnUILoadData shows it only when it restricts security editing for
            // the current session.
            lblSecurityMsg.Visible = false;

            _ChangeBinding = true;
            _CancelApply = false;
            _IsSecurityOn = false;
        }

        #endregion

        /// <summary>
        /// Passes this control's own tab control to the base helper, so callers need only the tab
        /// name.
        /// </summary>
        public override void SetSelectedTab(string TabName)
        {
            base.SetSelectedTab(xtraTabControl1, TabName);
        }

        /// <summary>
        /// These declared defaults never take effect, because the constructor sets all three flags
        /// to true.
        /// </summary>
        private bool _EnableEmailNotification = false;
        private bool _EnableSMSNotification = false;
        private bool _EnablePopupNotification = false;

        /// <summary>
        /// Both lists are created empty in the constructor, so they are never null once the control
        /// exists.
        /// </summary>
        private List<string> _RecipientsEmails;
        private List<string> _RecipientsPhones;

        /// <summary>
        /// Set by OnGetData to the first server record it reads. OnUILoadData uses it for the
        /// same-machine, binding and credential checks, so OnGetData has to run first.
        /// </summary>
        private SolsaVelServerRecord _Server;

        /// <summary>
        /// Change and loading flags; _IsDataLoading is cleared once values are bound in
        /// OnUILoadData.
        /// </summary>
        private bool _AdminPasswordChanged;
        private bool _IsDataLoading;
        private bool _ChangeBinding;
        private bool _CancelApply;
        private bool _IsSecurityOn;

        /// <summary>
        /// Read-only view of _CancelApply, which starts false in the constructor.
        /// </summary>
        public bool CancelApply
        {
            get
            {
                return _CancelApply;
            }
        }



        /// <summary>
        /// Loads the UI Interface with a set of default settings
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The base load runs first, so the calls below change the control's state after any
            // base setup is done.
            base.OnLoad(e);

            InitSMSSettings();
            // Both arguments are true at this point because of the constructor, so the email and
            // SMS pages start enabled. Database maintenance and logger settings start disabled.
            EnableEmailSettings(_EnableEmailNotification);
            EnableSMSSettings(_EnableSMSNotification);
            EnableDatabaseMaintenanceSettings(false);
            EnableLoggerSettings(false);
            txtComponentsFolder.Enabled = false;   // Set the Root Components Folder to be disabled

            // The Data page is hidden; its components folder box is also disabled just above, so
            // it cannot be edited from here.
            tabData.PageVisible = false;           // The Data tab will not be on screen
            // Security enabling starts allowed; OnUILoadData may disable it again after data
            // loads.
            chkEnableSecurity.Enabled = true;
        }

        /// <summary>
        /// Load the given interface with the chosen language
        /// If there is no set language, the required language will be initialized
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            // The base captions are set first; every caption below then comes from
            // LanguagePack.Instance.Translate for the current language.
            base.OnUILoadLanguage();

            #region Server General
            tabServerGeneral.Text = LanguagePack.Instance.Translate("ServerGeneral_Config_GeneralTab");
            // Field labels get a trailing colon added to the translated text. Check box captions,
            // button texts, tab titles and unit labels such as rows or days are used without one.
            lblVirtualName.Text = LanguagePack.Instance.Translate("ServerGeneral_Config_VirtualName") + ":";
            #endregion

            #region Server Data
            tabData.Text = LanguagePack.Instance.Translate("ServerData_Config_DataTab"); 
            lblComponentsFolder.Text = LanguagePack.Instance.Translate("ServerData_Config_ComponentsFolder") + ":";
            #endregion

            #region Server Database
            tabServerDatabase.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_DatabaseTab");
            lblEnableDatabaseMaintenance.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_EnableDatabaseMaintenance") + ":";
            lblReindex.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_Reindex") + ":";
            lblTruncateLog.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_TruncateLog") + ":";
            lblShrinkDatabase.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_ShrinkDatabase") + ":";
            lblShrinkLog.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_ShrinkLog") + ":";
            lblRemoteNullRows.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_RemoveNullRows") + ":";
            #endregion

            #region Server Database Logger
            tabLogger.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_LoggerTab");
            lblEnableShrinkLogger.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_EnableLoggerShrink") + ":";
            lblShrinkLoggerByTime.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_ShrinkLoggerByTime") + ":";
            lblLimitLoggerByTimeInterval.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_LoggerShrinkInterval");
            lblShrinkLoggerByRows.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_ShrinkLoggerByRows") + ":";
            lblLimitLoggerByRows.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_UnitRows");
            lblLimitLoggerByTimeDays.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_UnitDays");
            lblLimitLoggerByRowsInterval.Text = LanguagePack.Instance.Translate("ServerDatabase_Config_ShrinkLoggerByTimeLimit");
            #endregion

            #region Server Email
            tabEmail.Text = LanguagePack.Instance.Translate("ServerEmail_Config_EmailTab");
            grpEmailSettings.Text = LanguagePack.Instance.Translate("ServerEmail_Config_Group_EmailSettings");
            lblSMTPGateway.Text = LanguagePack.Instance.Translate("ServerEmail_Config_SMTPGateway") + ":";
            lblDefaultSenderEmail.Text = LanguagePack.Instance.Translate("ServerEmail_Config_DefaultServerEmail") + ":";
            lblUsername.Text = LanguagePack.Instance.Translate("ServerEmail_Config_Username") + ":";
            lblPassword.Text = LanguagePack.Instance.Translate("ServerEmail_Config_Password") + ":";
            lblAllowAttachments.Text = LanguagePack.Instance.Translate("ServerEmail_Config_Checkbox_AllowAttachments");
            grpProxy.Text = LanguagePack.Instance.Translate("ServerEmail_Config_Group_Proxy");
            lblProxy.Text = LanguagePack.Instance.Translate("ServerEmail_Config_ProxyAddress") + ":";
            lblProxyUsername.Text = LanguagePack.Instance.Translate("ServerEmail_Config_ProxyUsername") + ":";
            lblProxyPassword.Text = LanguagePack.Instance.Translate("ServerEmail_Config_ProxyPassword") + ":";
            grpTestSettings.Text = LanguagePack.Instance.Translate("ServerEmail_Config_Group_TestSettings");
            lblEmailTestAddress.Text = LanguagePack.Instance.Translate("ServerEmail_Config_TargetEmailAddress") + ":";
            cmdTestEmail.Text = LanguagePack.Instance.Translate("ServerEmail_Config_Cmd_TestEmail");
            #endregion

            #region Server Security
            tabSecurity.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_SecurityTab");
            lblEnableSecurity.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_CheckBox_EnableSecurity");
            lblAdminPassword.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_AdminPassword") + ":";
            lblInstruction.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_SecurityServerInst");
            lblLocal.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_RadioButton_Local");
            lblRemote.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_RadioButton_Remote");
            lblVerifyPassword.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_VerifyAdminPassword") + ":";
            lblRemoteServerAdminPassword.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_RemoteAdminPassword") + ":";
            lblEnableSecurityPassword.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_EnablePasswordSecurity");
            lblSecurityMsg.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_SecurityMsg");
            cmdTestRemoteAdminPassword.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_Cmd_Test");
            // The red color is set here, next to the text, so the warning keeps its look each time
            // the language is loaded.
            lblSecurityMsg.ForeColor = System.Drawing.Color.Red;
            cmdRemoteServers.Text = LanguagePack.Instance.Translate("ServerSecurity_Config_RadioButton_Cmd_RemoteServers");
            #endregion

            #region Server SMS
            tabSMS.Text = LanguagePack.Instance.Translate("ServerSMS_Config_SMSTab");
            grpModemSettings.Text = LanguagePack.Instance.Translate("ServerSMS_Config_Group_ModemSettings");
            lblPorts.Text = LanguagePack.Instance.Translate("ServerSMS_Config_ModemPort") + ":";
            lblBaudRate.Text = LanguagePack.Instance.Translate("ServerSMS_Config_BaudRate") + ":";
            lblDataBits.Text = LanguagePack.Instance.Translate("ServerSMS_Config_Databits") + ":";
            lblParity.Text = LanguagePack.Instance.Translate("ServerSMS_Config_Parity") + ":";
            lblStopBits.Text = LanguagePack.Instance.Translate("ServerSMS_Config_Stopbits") + ":";
            lblFlowControl.Text = LanguagePack.Instance.Translate("ServerSMS_Config_FlowControl") + ":";
            lblTestConnection.Text = LanguagePack.Instance.Translate("ServerSMS_Config_TestConnection") + ":";
            lblSMSSendReattempts.Text = LanguagePack.Instance.Translate("ServerSMS_Config_SendReattempts") + ":";
            cmdTestConnection.Text = LanguagePack.Instance.Translate("ServerSMS_Config_Cmd_Connect");
            grpTestSMSSettings.Text = LanguagePack.Instance.Translate("ServerSMS_Config_Group_TestSettings");
            lblTestSMS.Text = LanguagePack.Instance.Translate("ServerSMS_Config_TargetSMSPhone") + ":";
            cmdTestSMS.Text = LanguagePack.Instance.Translate("ServerSMS_Config_Cmd_TestSMS");
            #endregion

            #region Reset Buttons
            // All six reset buttons share one translation key, so they always show the same
            // caption.
            cmdDataReset.Text = LanguagePack.Instance.Translate("General_Config_Cmd_DefaultSettings");
            cmdDatabaseReset.Text = LanguagePack.Instance.Translate("General_Config_Cmd_DefaultSettings");
            cmdEmailReset.Text = LanguagePack.Instance.Translate("General_Config_Cmd_DefaultSettings");
            cmdGeneralReset.Text = LanguagePack.Instance.Translate("General_Config_Cmd_DefaultSettings");
            cmdSMSReset.Text = LanguagePack.Instance.Translate("General_Config_Cmd_DefaultSettings");
            cmdLoggerReset.Text = LanguagePack.Instance.Translate("General_Config_Cmd_DefaultSettings");
            #endregion
        }

        /// <summary>
        /// Loads the server's configuration settings
        /// </summary>
        /// <param name="Progress"></param>
        /// <param name="Components"></param>
        /// <returns></returns>
        protected override object OnGetData(Progress Progress, List<SolsaVelRecord> Components)
        {
            // Configuration of each server, by its physical name
            var serverConfigs = new Dictionary<string, Dictionary<ServerParameter, object>>();

            // All fields that will show on the configuration screen
            List<ServerParameter> parameters = new List<ServerParameter>();
            // Every parameter in this list is requested from each server in a single
            // GetServerConfig call. The returned dictionary is what SetFieldsValues reads to fill
            // the controls.
            parameters.Add(ServerParameter.VirtualName);
            parameters.Add(ServerParameter.Security_AdminPassword);
            parameters.Add(ServerParameter.AlwaysSecurityOn);
            parameters.Add(ServerParameter.SecurityOn);
            parameters.Add(ServerParameter.RootSolsaVelsFolder);
            parameters.Add(ServerParameter.DumpFolder);
            parameters.Add(ServerParameter.Email_SMTPGateway);
            parameters.Add(ServerParameter.EmailServerEmail);
            parameters.Add(ServerParameter.Email_Username);
            parameters.Add(ServerParameter.Email_Password);
            parameters.Add(ServerParameter.EmailProxy);
            parameters.Add(ServerParameter.Email_Proxy_Username);
            parameters.Add(ServerParameter.Email_Proxy_Password);
            parameters.Add(ServerParameter.SecurityEmailAttachmentsOn);
            parameters.Add(ServerParameter.SMSCommunicationPort);
            parameters.Add(ServerParameter.SMS_BaudRate);
            parameters.Add(ServerParameter.SMSModemBaud_Rate);
            parameters.Add(ServerParameter.SMS_DataBits);
            parameters.Add(ServerParameter.Email_Proxy_Password);
            parameters.Add(ServerParameter.SMS_StopBits);
            parameters.Add(ServerParameter.SMS_Parity);
            parameters.Add(ServerParameter.SMS_FlowControl);
            parameters.Add(ServerParameter.SMSCommunicationPort);
            parameters.Add(ServerParameter.SMS_SendReattempts);
            parameters.Add(ServerParameter.EmailProxyOn);

            //Database Maintenance
            parameters.Add(ServerParameter.EnableDatabaseMaintenance);
            parameters.Add(ServerParameter.TruncateLog);
            parameters.Add(ServerParameter.Reindex);
            parameters.Add(ServerParameter.ShrinkDatabase);
            parameters.Add(ServerParameter.ShrinkLog);
            parameters.Add(ServerParameter.RemoveNullRows);
            
            //Database Logger
            parameters.Add(ServerParameter.EnableLoggerShrink);
            parameters.Add(ServerParameter.ShrinkLoggerByRows);
            parameters.Add(ServerParameter.ShrinkLoggerByTime);
            parameters.Add(ServerParameter.LimitLoggerByRows);
            parameters.Add(ServerParameter.LimitLoggerByTime);
            parameters.Add(ServerParameter.LimitLoggerByRowsInterval);
            parameters.Add(ServerParameter.LimitLoggerByTimeInterval);
            parameters.Add(ServerParameter.LoggerShrinkInterval);

            parameters.Add(ServerParameter.SecurityPasswordOn);
            parameters.Add(ServerParameter.Binding);
            parameters.Add(ServerParameter.AdminPassword);
            parameters.Add(ServerParameter.RemoteAdminPassword);
            parameters.Add(ServerParameter.ServerURL);
            parameters.Add(ServerParameter.SecurityMode);
            parameters.Add(ServerParameter.PromoteAnonymousUser);
            parameters.Add(ServerParameter.ServerCertificate);
            parameters.Add(ServerParameter.ClientCertificate);
            parameters.Add(ServerParameter.ServerAuthorityCertificate);
            parameters.Add(ServerParameter.ClientAuthorityCertificate);
            parameters.Add(ServerParameter.CertificatePassword);
            parameters.Add(ServerParameter.RemoteServers);
            parameters.Add(ServerParameter.ServerVersion);
            parameters.Add(ServerParameter.EnableRemoteSecurity);


            // Servers are queried one after another. Each GetServerConfig call is given a
            // 30-second TimeSpan, so several slow servers add up. If two records share a
            // PhysicalName, Dictionary.Add throws ArgumentException on the second one.
            foreach (SolsaVelRecord serverRecord in Components)
            {
                // The 'as' cast gives null for any record that is not a server record, and does
                // not throw.
                var server = serverRecord as SolsaVelServerRecord;
                // A non-server record ends the loop at once and returns only the configs gathered
                // so far. For example, with Components [serverA, other, serverB], only serverA's
                // entry is returned.
                if (server == null)
                    return serverConfigs;

                // After the loop, _Server holds the first server record processed, the one that is
                // displayed. OnUILoadData relies on it for the binding, machine and credential checks.
                if (serverConfigs.Count == 0)
                    _Server = server;

                //Get all congurations for the server's record
                var sc = server.GetServerConfig(parameters, TimeSpan.FromSeconds(30));

                //Add the dictionary from the server record to the dictionary used to store each server's file
                serverConfigs.Add(serverRecord.PhysicalName, sc);
            }

            // The return value is a dictionary keyed by physical name, which matches the second
            // branch in OnUILoadData. For example, servers A and B give { A: configA, B: configB
            // }, and _Server holds A.
            return serverConfigs;
        }

        /// <summary>
        /// Sets the UI Interface's values from the loaded configuration
        /// </summary>
        /// <param name="Progress"></param>
        /// <param name="DataObj"></param>
        /// <param name="Components"></param>
        protected override void OnUILoadData(Progress Progress, object DataObj, List<SolsaVelRecord> Components)
        {
            //Show a single component
            if (DataObj is Dictionary<ServerParameter, object>)
            {
                // A single configuration dictionary is applied directly, with no server lookup.
                var xlocalConfig = (Dictionary<ServerParameter, object>)DataObj;
                SetFieldsValues(xlocalConfig);
            }
            //Show multiple components
            else if (DataObj is Dictionary<string, Dictionary<ServerParameter, object>>)
            {
                // For several servers, only the entry for Components[0] is shown. The other
                // servers' configurations are fetched but not displayed.
                var xserverConfigs = (Dictionary<string, Dictionary<ServerParameter, object>>)DataObj;

                //Get the dictionary of all local configs from the server file specified
                if (!xserverConfigs.ContainsKey(Components[0].PhysicalName))
                    return;

                // The key was checked just above, so this indexer cannot throw. When the key is
                // missing, the method returns early and _IsDataLoading stays true.
                var localConfig = xserverConfigs[Components[0].PhysicalName];
                SetFieldsValues(localConfig);
            }
            else
            {
                // Any other data type leaves the fields, change tracking and security state
                // untouched.
                return;
            }

            // Runs after SetFieldsValues so that filling the fields is not counted as a user edit;
            // otherwise the freshly loaded screen would look modified.
            ClearChangedFields();
            IsLocallyChanged = false;
            // Cleared only after the fields are filled, so changes made during binding are still
            // seen as loading.
            _IsDataLoading = false;

            // Compares the server's addresses with this machine's addresses to decide whether
            // client and server run on the same host.
            bool isSameMachine = _Server.CheckIfServerAndClientOnSameMachine(Globals.GetAllLocalMachineAddresses(false));

            //Local configuration is not allowed to be changed from a remote session. If there is a username and password present then the user is in a remote session with the server's binding set to anything but NamedPipe
            //this should avoid the case where the remote user is by-passing using the Remote options and trying to change the Local server configurations as admin 
            //On the server's machine, only the admin user may change the security settings
            string username;
            // Filled through out parameters from the repository's stored credentials for this
            // server's physical name.
            string password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(_Server.PhysicalName, out username, out password);

            // With no stored username, no restriction is applied and the security settings stay as
            // OnLoad left them.
            if (!string.IsNullOrEmpty(username))
            {
                // Example cases: an HTTP or TCP binding from another machine is locked. NamedPipes
                // from another machine is not locked. On the same machine, user "admin" may edit,
                // and any other user is locked.
                if ((_Server.Binding != FENROBEXProxyFactory.Bindings.NamedPipes && !isSameMachine) || (isSameMachine && username != "admin"))
                {
                    // The warning, the disabled enable-security check box and the disabled
                    // security settings are applied together, so the user sees why the page cannot
                    // be edited.
                    lblSecurityMsg.Visible = true;
                    chkEnableSecurity.Enabled = false;
                    EnableSecuritySettings(false);
                }
            }
        }
        
    }

}
