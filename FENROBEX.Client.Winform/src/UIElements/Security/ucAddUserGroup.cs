// Written from its caller (frmAddUserGroup; the original control is not in the sources): the name and the
// description of a new user group, added on the server by AddUserGroup, whose result comes back through
// eAddUserGroupFinished.
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Security
{
    public class ucAddUserGroup : ucBase
    {
        public delegate void NotifyAddUserGroupFinished__delegate(bool success);
        public event NotifyAddUserGroupFinished__delegate eAddUserGroupFinished;

        public delegate void NotifyUserInputChanged__delegate();
        public event NotifyUserInputChanged__delegate eUserInputChanged;

        private LabelControl lblName;
        private TextEdit txtName;
        private LabelControl lblDescription;
        private TextEdit txtDescription;

        public SolsaVelServerRecord Server { get; set; }

        public ucAddUserGroup()
        {
            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            lblName = new LabelControl();
            txtName = new TextEdit();
            txtName.Dock = DockStyle.Fill;
            lblDescription = new LabelControl();
            txtDescription = new TextEdit();
            txtDescription.Dock = DockStyle.Fill;
            table.Controls.Add(lblName, 0, 0);
            table.Controls.Add(txtName, 1, 0);
            table.Controls.Add(lblDescription, 0, 1);
            table.Controls.Add(txtDescription, 1, 1);
            Controls.Add(table);

            txtName.EditValueChanged += (s, e) => NotifyUserInputChanged();
            txtDescription.EditValueChanged += (s, e) => NotifyUserInputChanged();
        }

        protected override void OnUILoadLanguage()
        {
            lblName.Text = LanguageManager.Translate("Security_AddUserGroup_Name") + ":";
            lblDescription.Text = LanguageManager.Translate("Security_AddUserGroup_Description") + ":";
        }

        public void AddUserGroup()
        {
            bool success = false;
            string name = (txtName.Text ?? string.Empty).Trim();
            if (Server != null && name.Length > 0)
                success = Server.AddUserGroup(name, txtDescription.Text);
            if (eAddUserGroupFinished != null)
                eAddUserGroupFinished(success);
        }

        private void NotifyUserInputChanged()
        {
            if (eUserInputChanged != null)
                eUserInputChanged();
        }
    }
}
