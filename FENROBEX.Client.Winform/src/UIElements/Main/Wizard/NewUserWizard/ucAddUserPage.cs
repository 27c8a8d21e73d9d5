// Written from its caller (frmNewUserWizard; the original page is not in the sources): the new user's name,
// password (typed twice), first and last name, e-mail and phone.
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.NewUserWizard
{
    public class ucAddUserPage : ucJobPageFieldsBase
    {
        private TextEdit txtUserName;
        private TextEdit txtPassword;
        private TextEdit txtVerifyPassword;
        private TextEdit txtFirstName;
        private TextEdit txtLastName;
        private TextEdit txtEmail;
        private TextEdit txtPhone;
        private LabelControl lblUserName, lblPassword, lblVerifyPassword, lblFirstName, lblLastName, lblEmail, lblPhone;

        public ucAddUserPage()
        {
            lblUserName = AddField(txtUserName = new TextEdit());
            lblPassword = AddField(txtPassword = new TextEdit());
            lblVerifyPassword = AddField(txtVerifyPassword = new TextEdit());
            lblFirstName = AddField(txtFirstName = new TextEdit());
            lblLastName = AddField(txtLastName = new TextEdit());
            lblEmail = AddField(txtEmail = new TextEdit());
            lblPhone = AddField(txtPhone = new TextEdit());
            txtPassword.Properties.PasswordChar = '*';
            txtVerifyPassword.Properties.PasswordChar = '*';
        }

        /// <summary>The server the user is added on.</summary>
        public SolsaVelServerRecord Server { get; set; }

        public string UserName { get { return (txtUserName.Text ?? string.Empty).Trim(); } }
        public string Password { get { return txtPassword.Text ?? string.Empty; } }
        public string FirstName { get { return txtFirstName.Text; } }
        public string LastName { get { return txtLastName.Text; } }
        public string Email { get { return txtEmail.Text; } }
        public string Phone { get { return txtPhone.Text; } }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardNewUser_PageAddUser_Description");
            lblUserName.Text = LanguageManager.Translate("WizardNewUser_PageAddUser_UserName") + ":";
            lblPassword.Text = LanguageManager.Translate("WizardNewUser_PageAddUser_Password") + ":";
            lblVerifyPassword.Text = LanguageManager.Translate("WizardNewUser_PageAddUser_VerifyPassword") + ":";
            lblFirstName.Text = LanguageManager.Translate("WizardNewUser_PageAddUser_Firstname") + ":";
            lblLastName.Text = LanguageManager.Translate("WizardNewUser_PageAddUser_Lastname") + ":";
            lblEmail.Text = LanguageManager.Translate("WizardNewUser_PageAddUser_Email") + ":";
            lblPhone.Text = LanguageManager.Translate("WizardNewUser_PageAddUser_Phone") + ":";
        }

        /// <summary>Clears the fields.</summary>
        public override void InitializePage(params object[] parameters)
        {
            foreach (TextEdit edit in new[] { txtUserName, txtPassword, txtVerifyPassword, txtFirstName, txtLastName, txtEmail, txtPhone })
                edit.Text = string.Empty;
        }

        public override bool ValidateData()
        {
            if (UserName.Length == 0)
                return ShowError("WizardNewUser_PageAddUser_UserNameErrorMsg");
            if (Password.Length == 0 || Password != txtVerifyPassword.Text)
                return ShowError("WizardNewUser_PageAddUser_PasswordErrorMsg");
            return true;
        }
    }
}
