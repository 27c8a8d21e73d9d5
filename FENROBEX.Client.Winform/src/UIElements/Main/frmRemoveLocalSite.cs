/*
 * Hosts the ucRemoveLocalSite control in a modal dialog and runs a site removal through it. The
 * caller hands a site record to LoadData, which forwards it to the control. Clicking Remove site
 * disables both buttons and asks the control to remove the site. When the control raises its
 * progress-complete event with true, the dialog is marked not canceled and closes; with false, the
 * buttons are enabled again so the user can retry or cancel.
 */
using System;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main {
    public partial class frmRemoveLocalSite : frmModalFormBase {
        public frmRemoveLocalSite() {
            InitializeComponent();
            // The handler casts Result straight to bool, so the control must pass a bool in that
            // argument.
            ucRemoveSite1.eProgressComplete += new ucBase.NotifyProgressComplete__delegate(ucRemoveSite1_eProgressComplete);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmRemoveLocalSite_HelpButtonClicked);
        }

        void ucRemoveSite1_eProgressComplete(object Result, bool IsCancelled, Exception Error, string Message) {
            RemoveSiteFinished((bool)Result);
        }

        protected override void OnLoad(EventArgs e) {
            hpRemoveSite.HelpNamespace = Globals.HelpNamespace;
            hpRemoveSite.SetHelpNavigator((Control)this, HelpNavigator.KeywordIndex);
            hpRemoveSite.SetHelpKeyword((Control)this, "Remove Site");
        } //OnLoad

        protected override void OnUILoadLanguage() {
            this.Text = LanguagePack.Instance.Translate("Server_RemoveSite_Title");
            cmdCancel.Text = LanguagePack.Instance.Translate("Server_RemoveSite_Cmd_Cancel");
            cmdRemoveSite.Text = LanguagePack.Instance.Translate("Server_RemoveSite_Cmd_RemoveSite");
            ucRemoveSite1.LoadLanguage();
        }

        public void LoadData(FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord ComponentDesc) {
            ucRemoveSite1.LoadData(ComponentDesc);
        }

        private void frmRemoveLocalSite_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e) {
            Help.ShowHelp((Control)this, hpRemoveSite.HelpNamespace, hpRemoveSite.GetHelpNavigator((Control)this), "Remove Site");
        } //frmRemoveLocalSite_HelpButtonClicked

        private void cmdCancel_Click(object sender, EventArgs e) {
            Canceled = true;
            this.Close();
        } //cmdCancel_Click

        private void cmdRemoveSite_Click(object sender, EventArgs e) {
            // Both buttons stay disabled until RemoveSiteFinished runs, so neither can be clicked
            // again while a removal is in progress.
            cmdRemoveSite.Enabled = false;
            cmdCancel.Enabled = false;
            ucRemoveSite1.RemoveSite();
        } //cmdRemoveSite_Click

        private void RemoveSiteFinished(bool Result) {
            if (Result == true) {
                Canceled = false;
                this.Close();
            } else {
                cmdRemoveSite.Enabled = true;
                cmdCancel.Enabled = true;
            } //if
        } //RemoveSiteFinished

        private void cmdRemoveSite_TextChanged(object sender, EventArgs e) {
            SimpleButton btn = (SimpleButton)sender;
            // This runs on every caption change, including when OnUILoadLanguage sets the
            // translated text.
            Globals.ResizeAndMoveButtonControl(btn, cmdCancel);
        }

    } //frmRemoveLocalSite
}
