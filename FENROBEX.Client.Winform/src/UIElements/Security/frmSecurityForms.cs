// Written from their callers (frmMain's security commands; the original forms are not in the sources): log in to
// a server, manage its users, and give a user group actions.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Security
{
    /// <summary>
    /// The form's area above its buttons: rows of a label and an editor.
    /// </summary>
    public class frmSecurityFormBase : frmModalFormBase
    {
        private TableLayoutPanel tblFields;
        protected SimpleButton cmdOK;
        protected SimpleButton cmdCancel;

        public frmSecurityFormBase()
        {
            tblFields = new TableLayoutPanel();
            tblFields.Dock = DockStyle.Fill;
            tblFields.ColumnCount = 2;
            pnlFormFill.Controls.Add(tblFields);
            cmdCancel = new SimpleButton();
            cmdCancel.Dock = DockStyle.Right;
            cmdCancel.Click += (s, e) => Close();
            cmdOK = new SimpleButton();
            cmdOK.Dock = DockStyle.Right;
            cmdOK.Click += (s, e) => OnOK();
            grpButtons.Controls.Add(cmdOK);
            grpButtons.Controls.Add(cmdCancel);
            AcceptButton = cmdOK;
        }

        public SolsaVelServerRecord Server { get; set; }

        protected LabelControl AddField(Control editor)
        {
            LabelControl label = new LabelControl();
            editor.Dock = DockStyle.Fill;
            tblFields.Controls.Add(label, 0, tblFields.RowCount);
            tblFields.Controls.Add(editor, 1, tblFields.RowCount);
            tblFields.RowCount++;
            return label;
        }

        protected virtual void OnOK()
        {
        }
    }

    /// <summary>
    /// Logs the user in to the server; the credentials are kept in the server's configuration.
    /// </summary>
    public class frmUserLogIn : frmSecurityFormBase
    {
        public delegate void NotifyLoginResult__delegate(string physicalName, bool success);
        public event NotifyLoginResult__delegate eLoginResult;

        private TextEdit txtUserName;
        private TextEdit txtPassword;
        private LabelControl lblUserName;
        private LabelControl lblPassword;

        public frmUserLogIn()
        {
            lblUserName = AddField(txtUserName = new TextEdit());
            lblPassword = AddField(txtPassword = new TextEdit());
            txtPassword.Properties.PasswordChar = '*';
        }

        protected override void OnUILoadLanguage()
        {
            Text = LanguageManager.Translate("Security_LogIn_Title");
            lblUserName.Text = LanguageManager.Translate("Security_LogIn_UserName") + ":";
            lblPassword.Text = LanguageManager.Translate("Security_LogIn_Password") + ":";
            cmdOK.Text = LanguageManager.Translate("Security_LogIn_Cmd_LogIn");
            cmdCancel.Text = LanguageManager.Translate("Security_LogIn_Cmd_Cancel");
        }

        protected override void OnOK()
        {
            if (Server == null) return;

            string userName = (txtUserName.Text ?? string.Empty).Trim();
            string password = txtPassword.Text ?? string.Empty;
            AuthenticationCode code = Server.AuthenticateUser(Server.PhysicalName, userName, password);
            bool success = code == AuthenticationCode.NoError;
            if (success)
            {
                FENROBEXRepository.Instance.UpdateServerConfiguration(Server.PhysicalName, userName, password);
            }
            else
            {
                MessageBox.Show(this, LanguageManager.Translate("Security_LogIn_FailedMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (eLoginResult != null)
                eLoginResult(Server.PhysicalName, success);
            if (success)
                Close();
        }
    }

    /// <summary>
    /// The users defined on the server.
    /// </summary>
    public class frmUserManager : frmModalFormBase
    {
        private ucUserManager ucUserManager1;

        public frmUserManager()
        {
            ucUserManager1 = new ucUserManager();
            ucUserManager1.Dock = DockStyle.Fill;
            pnlFormFill.Controls.Add(ucUserManager1);
        }

        public SolsaVelServerRecord Server
        {
            get { return ucUserManager1.PrimarySecurityServer; }
            set { ucUserManager1.PrimarySecurityServer = value; }
        }

        protected override void OnUILoadLanguage()
        {
            Text = LanguageManager.Translate("UserManager_Title");
            ucUserManager1.Title = LanguageManager.Translate("UserManager_GridTitle");
            ucUserManager1.LoadLanguage();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Server != null)
                ucUserManager1.Modifier = Server.GetUserLoggedInData();
            ucUserManager1.RefreshUsers();
        }
    }

    /// <summary>
    /// Gives one of the server's user groups the checked actions.
    /// </summary>
    public class frmAddAction : frmSecurityFormBase
    {
        private ComboBox cboUserGroup;
        private CheckedListBox lstActions;
        private LabelControl lblUserGroup;
        private LabelControl lblActions;

        public frmAddAction()
        {
            cboUserGroup = new ComboBox();
            cboUserGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            cboUserGroup.DisplayMember = "Value";
            lstActions = new CheckedListBox();
            lstActions.Height = 220;
            foreach (ServerOperation operation in Enum.GetValues(typeof(ServerOperation)))
                lstActions.Items.Add(operation);
            lblUserGroup = AddField(cboUserGroup);
            lblActions = AddField(lstActions);
        }

        protected override void OnUILoadLanguage()
        {
            Text = LanguageManager.Translate("Security_AddAction_Title");
            lblUserGroup.Text = LanguageManager.Translate("Security_AddAction_UserGroup") + ":";
            lblActions.Text = LanguageManager.Translate("Security_AddAction_Actions") + ":";
            cmdOK.Text = LanguageManager.Translate("Security_AddAction_Cmd_Add");
            cmdCancel.Text = LanguageManager.Translate("Security_AddAction_Cmd_Cancel");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadLanguage();
            if (Server == null) return;
            foreach (KeyValuePair<int, string> group in Server.GetUserGroups())
                cboUserGroup.Items.Add(group);
            if (cboUserGroup.Items.Count > 0) cboUserGroup.SelectedIndex = 0;
        }

        protected override void OnOK()
        {
            if (Server == null || !(cboUserGroup.SelectedItem is KeyValuePair<int, string>)) return;

            List<ServerOperation> actions = new List<ServerOperation>();
            foreach (object item in lstActions.CheckedItems)
                actions.Add((ServerOperation)item);
            if (actions.Count == 0) return;

            if (Server.AddAction(actions, ((KeyValuePair<int, string>)cboUserGroup.SelectedItem).Key))
                Close();
            else
                MessageBox.Show(this, LanguageManager.Translate("Security_AddAction_FailedMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
