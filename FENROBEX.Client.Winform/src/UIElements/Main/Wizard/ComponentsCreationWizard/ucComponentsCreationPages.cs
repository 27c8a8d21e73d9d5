// Written from their caller (frmComponentsCreationWizard; the original pages are not in the sources): the
// database engine of the components to create (ucDBEngineDetails tests it), and the new server's, site's and
// node's names, the node's IP address and GMT offset.
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard;
using FENROBEX.Client.Winform.UIElements.Preferences.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard
{
    public class ucDefineDBEngine : ucWizardPageBase
    {
        public delegate void NotifyDBengineIsTested__delegate(bool isTested);
        public event NotifyDBengineIsTested__delegate eDBengineIsTested;

        private ucDBEngineDetails ucDBEngineDetails1;

        public ucDefineDBEngine()
        {
            ucDBEngineDetails1 = new ucDBEngineDetails();
            ucDBEngineDetails1.Dock = DockStyle.Fill;
            ucDBEngineDetails1.eDBengineIsTested += (isTested) => { if (eDBengineIsTested != null) eDBengineIsTested(isTested); };
            pnlFill.Controls.Add(ucDBEngineDetails1);
        }

        /// <summary>The server the components are created on.</summary>
        public SolsaVelServerRecord Server
        {
            get { return ucDBEngineDetails1.ParentComponent as SolsaVelServerRecord; }
            set { ucDBEngineDetails1.ParentComponent = value; }
        }

        public string ServerEngine { get { return ucDBEngineDetails1.ServerEngine; } }
        public string Username { get { return ucDBEngineDetails1.Username; } }
        public string Password { get { return ucDBEngineDetails1.Password; } }

        protected override void OnUILoadLanguage()
        {
            ucDBEngineDetails1.LoadLanguage();
        }

        /// <summary>Fills in the default engine details (F10).</summary>
        public void FillDBDetails()
        {
            ucDBEngineDetails1.FillUpUserFields();
        }

        public override bool ValidateData()
        {
            return ucDBEngineDetails1.ValidateUserFields();
        }
    }

    public class ucDefineComponentsDetails : ucJobPageFieldsBase
    {
        private TextEdit txtServerName, txtSiteName, txtNodeName, txtIPAddress;
        private LabelControl lblServerName, lblSiteName, lblNodeName, lblIPAddress;

        public ucDefineComponentsDetails()
        {
            lblServerName = AddField(txtServerName = new TextEdit());
            lblSiteName = AddField(txtSiteName = new TextEdit());
            lblNodeName = AddField(txtNodeName = new TextEdit());
            lblIPAddress = AddField(txtIPAddress = new TextEdit());
        }

        /// <summary>The server the components are created on.</summary>
        public SolsaVelServerRecord Server { get; set; }

        public string ServerName { get { return (txtServerName.Text ?? string.Empty).Trim(); } }
        public string SiteName { get { return (txtSiteName.Text ?? string.Empty).Trim(); } }
        public string NodeName { get { return (txtNodeName.Text ?? string.Empty).Trim(); } }
        public string IPAddress { get { return txtIPAddress.Text ?? string.Empty; } }

        /// <summary>The user's offset from GMT (ticks), as the preferences set it.</summary>
        public long GMTOffset { get { return Globals.GetGMTOffset().Ticks; } }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardComponentsCreation_PageComponentsDetails_Description");
            lblServerName.Text = LanguageManager.Translate("WizardComponentsCreation_PageComponentsDetails_ServerName") + ":";
            lblSiteName.Text = LanguageManager.Translate("WizardComponentsCreation_PageComponentsDetails_SiteName") + ":";
            lblNodeName.Text = LanguageManager.Translate("WizardComponentsCreation_PageComponentsDetails_NodeName") + ":";
            lblIPAddress.Text = LanguageManager.Translate("WizardComponentsCreation_PageComponentsDetails_IPAddress") + ":";
        }

        public override bool ValidateData()
        {
            System.Net.IPAddress address;
            if (ServerName.Length == 0 || SiteName.Length == 0 || NodeName.Length == 0)
                return ShowError("WizardComponentsCreation_PageComponentsDetails_NameErrorMsg");
            if (!System.Net.IPAddress.TryParse(IPAddress.Trim(), out address))
                return ShowError("WizardComponentsCreation_PageComponentsDetails_IPErrorMsg");
            return true;
        }
    }
}
