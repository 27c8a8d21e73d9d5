/*
 * A modal form hosts a multi-server progress control and lets the user reset the components
 * checked in it. The constructor subscribes to the control's events. Reset is enabled only while
 * the control reports a selection. Clicking Reset disables both buttons and starts
 * DeleteManagerFiles. When the control signals completion, only Close is re-enabled, through a
 * helper that moves the change onto the UI thread.
 */
using System;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class frmMultiProgressServers : frmModalFormBase
    {
        public frmMultiProgressServers()
        {
            InitializeComponent();
            ucMultiProgressServers1.eCondifurationDeletionFinished += new ucMultiProgressServers.NotifyCondifurationDeletionFinished__delegate(ucMultiProgressServers1_eCondifurationDeletionFinished);
            ucMultiProgressServers1.eSelectionChanged += new ucMultiProgressServers.NotifySelectionChanged__delegate(ucMultiProgressServers1_eSelectionChanged);
            ucMultiProgressServers1.eProgressComplete += new ucBase.NotifyProgressComplete__delegate(ucMultiProgressServers1_eProgressComplete);
            ucMultiProgressServers1.eProgressChanged += new ucBase.NotifyProgressChanged__delegate(ucMultiProgressServers1_eProgressChanged);
            // Reset stays off until the control raises eSelectionChanged with true, so nothing can
            // be reset before a component is checked.
            cmdReset.Enabled = false;
        }

        protected override void OnUILoadLanguage()
        {
            this.Text = LanguageManager.Translate("MultipleServersReset_Title");
            cmdReset.Text = LanguageManager.Translate("MultipleServersReset_Cmd_Reset");
            cmdClose.Text = LanguageManager.Translate("MultipleServersReset_Cmd_Close");
            ucMultiProgressServers1.LoadLanguage();
        }

        public void LoadData()
        {
            ucMultiProgressServers1.LoadData();
        }

        void ucMultiProgressServers1_eProgressChanged(int progress, string message)
        {
        }

        void ucMultiProgressServers1_eProgressComplete(object Result, bool IsCancelled, Exception Error, string Message)
        {
            // This handler may run on the control's worker thread, which is why Close is
            // re-enabled through EnableCancelButton and not set directly.
            Canceled = false;

            EnableCancelButton(true);
        }

        void ucMultiProgressServers1_eSelectionChanged(bool isAnySelected)
        {
            if (isAnySelected)
                cmdReset.Enabled = true;
            else
                cmdReset.Enabled = false;
        }

        void ucMultiProgressServers1_eCondifurationDeletionFinished()
        {

        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cmdReset_Click(object sender, EventArgs e)
        {
            // Disabling both buttons stops a second Reset or a close while the deletion runs;
            // Reset stays off afterwards until the selection changes again.
            cmdReset.Enabled = false;
            cmdClose.Enabled = false;

            ucMultiProgressServers1.DeleteManagerFiles();
        }

        delegate void EnableCancelButton__delegate(Boolean enable);
        void EnableCancelButton(Boolean enable)
        {
            // Invoke blocks the calling thread until the UI thread has run
            // EnableCancelButton__thread, so the button state is updated when this returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new EnableCancelButton__delegate(EnableCancelButton__thread), new object[] { enable });
                return;
            }
            EnableCancelButton__thread(enable);
        }
        void EnableCancelButton__thread(Boolean enable)
        {
            cmdClose.Enabled = enable;
        }
    }
}
