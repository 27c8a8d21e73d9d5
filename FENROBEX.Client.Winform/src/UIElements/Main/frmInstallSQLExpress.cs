/*
 * Modal dialog around the ucInstallSQLExpress control. Install stays disabled until the control
 * reports a path change. Clicking Install disables both buttons, runs the control's installation
 * and closes the form. The control's installation-finished notification is passed on through this
 * form's own event, and OnLoad translates the captions before the form shows.
 */
using System;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class frmInstallSQLExpress : frmModalFormBase
    {
        #region embeded classes

        public delegate void NotifyInstallationFinished__delegate();

        #endregion


        #region events

        public event NotifyInstallationFinished__delegate eNotifyInstallationFinished;

        /// <summary>
        /// Raises eNotifyInstallationFinished; with no subscribers the call does nothing.
        /// </summary>
        private void NotifyInstallationFinished()
        {
            if (eNotifyInstallationFinished != null)
            {
                eNotifyInstallationFinished();
            }
        }

        #endregion


        #region constructor

        public frmInstallSQLExpress()
        {
            InitializeComponent();
            ucInstallSQLExpress.eNotifyInstallationFinished += new ucInstallSQLExpress.NotifyInstallationFinished__delegate(ucInstallSQLExpress_eNotifyInstallationFinished);
            // Install stays off until ucInstallSQLExpress_eNotifyPathChanged enables it, and
            // nothing in this form disables it again before a click.
            cmdInstall.Enabled = false;
        }

        #endregion


        #region overridden methods

        protected override void OnLoad(EventArgs e)
        {
            cmdCancel.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("SQLExpress_Cmd_Cancel");
            cmdInstall.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("SQLExpress_Cmd_Install");
            this.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("SQLExpress_Title");

            // The control's own captions are translated before base.OnLoad raises Load, so Load
            // handlers already see translated text.
            ucInstallSQLExpress.LoadLanguage();
            base.OnLoad(e);
        }

        #endregion


        #region private methods

        #endregion


        #region even handlers

        private void cmdInstall_TextChanged(object sender, EventArgs e)
        {
            // The designer hooks this handler after setting the initial caption, so it first runs
            // when OnLoad assigns a different, translated caption; the Install and Cancel buttons
            // are then passed to Globals.ResizeAndMoveButtonControl.
            DevExpress.XtraEditors.SimpleButton button = sender as DevExpress.XtraEditors.SimpleButton;

            Globals.ResizeAndMoveButtonControl(button, cmdCancel);
        }

        private void ucInstallSQLExpress_eNotifyInstallationFinished()
        {
            NotifyInstallationFinished();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void cmdInstall_Click(object sender, EventArgs e)
        {
            // Both buttons are disabled before the install call so neither can be clicked again
            // while it runs; the form closes once InstallSQLExpress returns.
            cmdCancel.Enabled = false;
            cmdInstall.Enabled = false;

            ucInstallSQLExpress.InstallSQLExpress();

            Close();
        }

        private void ucInstallSQLExpress_eNotifyPathChanged()
        {
            cmdInstall.Enabled = true;
        }

        #endregion
    }
}
