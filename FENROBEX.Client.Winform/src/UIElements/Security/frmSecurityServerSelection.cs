// Written from its caller (ucServerConfig's security server button; the original form is not in the sources):
// picks the security server for a server among the other security-enabled servers (ucSelectSecurityServer)
// and reports it through eSecurityServerSelected.
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Security
{
    public class frmSecurityServerSelection : frmModalFormBase
    {
        public delegate void NotifySecurityServerSelected__delegate(SolsaVelServerRecord Server);
        public event NotifySecurityServerSelected__delegate eSecurityServerSelected;

        private ucSelectSecurityServer ucSelectSecurityServer1;
        private SimpleButton cmdSelect;
        private SimpleButton cmdCancel;

        public frmSecurityServerSelection()
        {
            ucSelectSecurityServer1 = new ucSelectSecurityServer();
            ucSelectSecurityServer1.Dock = DockStyle.Fill;
            pnlFormFill.Controls.Add(ucSelectSecurityServer1);

            cmdCancel = new SimpleButton();
            cmdCancel.Dock = DockStyle.Right;
            cmdCancel.Click += (s, e) => Close();
            cmdSelect = new SimpleButton();
            cmdSelect.Dock = DockStyle.Right;
            cmdSelect.Click += new EventHandler(cmdSelect_Click);
            grpButtons.Controls.Add(cmdSelect);
            grpButtons.Controls.Add(cmdCancel);
        }

        /// <summary>The physical name of the server whose security server is picked.</summary>
        public string InitiatingServer
        {
            get { return ucSelectSecurityServer1.InitiatingServer; }
            set { ucSelectSecurityServer1.InitiatingServer = value; }
        }

        protected override void OnUILoadLanguage()
        {
            Text = LanguageManager.Translate("SecurityServerSelection_Title");
            cmdSelect.Text = LanguageManager.Translate("SecurityServerSelection_Cmd_Select");
            cmdCancel.Text = LanguageManager.Translate("SecurityServerSelection_Cmd_Cancel");
            ucSelectSecurityServer1.LoadLanguage();
        }

        private void cmdSelect_Click(object sender, EventArgs e)
        {
            SolsaVelServerRecord server = ucSelectSecurityServer1.SelectedSecurityServer;
            if (server == null) return;

            if (eSecurityServerSelected != null)
                eSecurityServerSelected(server);
            Close();
        }
    }
}
