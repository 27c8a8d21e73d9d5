// Written from its callers (frmMain's users page; the original control is not in the sources): the users
// defined on the primary security server, with Add and Delete.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Server.Common.Security;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Security
{
    public class ucUserManager : ucBase
    {
        public delegate void NotifyAddUser__delegate();
        public event NotifyAddUser__delegate eAddUser;

        public delegate void NotifyDeleteUser__delegate();
        public event NotifyDeleteUser__delegate eDeleteUser;

        private LabelControl lblTitle;
        private ListBox lstUsers;
        private SimpleButton cmdAdd;
        private SimpleButton cmdDelete;

        /// <summary>The user who is logged in and manages the users.</summary>
        public UserData Modifier { get; set; }

        public SolsaVelServerRecord PrimarySecurityServer { get; set; }

        /// <summary>The title's format: {0} the server's name, {1} its address.</summary>
        public string Title { get; set; }

        public ucUserManager()
        {
            lblTitle = new LabelControl();
            lblTitle.Dock = DockStyle.Top;
            lstUsers = new ListBox();
            lstUsers.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 32;
            cmdAdd = new SimpleButton();
            cmdAdd.Click += (s, e) => { if (eAddUser != null) eAddUser(); };
            cmdDelete = new SimpleButton();
            cmdDelete.Click += (s, e) => { if (eDeleteUser != null) eDeleteUser(); };
            buttons.Controls.Add(cmdAdd);
            buttons.Controls.Add(cmdDelete);
            Controls.Add(lstUsers);
            Controls.Add(lblTitle);
            Controls.Add(buttons);
        }

        protected override void OnUILoadLanguage()
        {
            cmdAdd.Text = LanguageManager.Translate("UserManager_Cmd_AddUser");
            cmdDelete.Text = LanguageManager.Translate("UserManager_Cmd_DeleteUser");
        }

        /// <summary>
        /// Shows the users of the primary security server.
        /// </summary>
        public void RefreshUsers()
        {
            lstUsers.Items.Clear();
            SolsaVelServerRecord server = PrimarySecurityServer;
            if (server == null)
            {
                lblTitle.Text = string.Empty;
                return;
            }

            lblTitle.Text = string.Format(Title ?? "{0}", server.VirtualName, server.ServerURL);
            string userName = Modifier != null ? Modifier.UserName : string.Empty;
            string password = Modifier != null ? Modifier.Password : string.Empty;
            foreach (UserData user in server.GetUsers(server.PhysicalName, userName, password))
                lstUsers.Items.Add(user.UserName);
        }
    }
}
