/*
 * Hosts a job-progress grid in a modal dialog where the user checks tasks to delete. The
 * constructor passes an operation and a component map to the embedded control. Pressing the remove
 * button locks both buttons, subscribes to the control's completion event and starts DeleteJobs.
 * When completion fires, the Cancel button is relabelled as a close button and re-enabled through
 * helpers that marshal onto the UI thread whenever InvokeRequired is true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class frmMultiProgressJobs : frmModalFormBase
    {
        public frmMultiProgressJobs()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Chains to the parameterless constructor so the designer controls exist before the
        /// operation and components are handed to the grid control.
        /// </summary>
        public frmMultiProgressJobs(ucMutliProgressBase.Operation operation, Dictionary<Object, Object> components)
            : this()
        {            
            this.ucMultiProgressJobs1.SetOperation = operation;            
            this.ucMultiProgressJobs1.Components = components;
        }

        /// <summary>
        /// Setting cmdRemoveJobs.Text here raises its TextChanged handler, which re-sizes and
        /// re-positions that button next to Cancel.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            this.Text = LanguageManager.Translate("Server_RemoveMultipleJobs_Title");
            this.cmdCancel.Text = LanguageManager.Translate("Server_RemoveMultipleJobs_Cmd_Cancel");
            this.cmdRemoveJobs.Text = LanguageManager.Translate("Server_RemoveMultipleJobs_Cmd_DeleteJobs");
            this.ucMultiProgressJobs1.GridCaption = LanguageManager.Translate("Server_RemoveMultipleJobs_GridCaption");

            this.ucMultiProgressJobs1.LoadLanguage();            
        }

        #region set operation
        public void SetOperation(ucMutliProgressBase.Operation operation)
        {
            ucMultiProgressJobs1.SetOperation = operation;
        }
        #endregion
        
        #region user control events
        
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Both buttons are disabled so nothing can close the dialog or restart deletion mid-run.
        /// The handler is attached before DeleteJobs so a completion raised during the call is not
        /// missed.
        /// </summary>
        private void cmdRemoveJobs_Click(object sender, EventArgs e)
        {
            this.cmdRemoveJobs.Enabled = false;
            this.cmdCancel.Enabled = false;
            this.ucMultiProgressJobs1.eProgressComplete += new ucBase.NotifyProgressComplete__delegate(ucMultiProgressJobs1_eProgressComplete);
            this.ucMultiProgressJobs1.DeleteJobs();
        }

        /// <summary>
        /// Cancel is relabelled as Close, Canceled is reset to false and Cancel is re-enabled.
        /// Remove jobs stays disabled.
        /// </summary>
        void ucMultiProgressJobs1_eProgressComplete(object Result, bool IsCancelled, Exception Error, string Message)
        {
            this.UpdateButtonText(FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_RemoveMultipleJobs_Cmd_Close"));            
            this.Canceled = false;
            this.EnableCancelButton(true);
        }
        #endregion

        private void cmdRemoveNode_TextChanged(object sender, EventArgs e)
        {
            DevExpress.XtraEditors.SimpleButton cmdButton = sender as DevExpress.XtraEditors.SimpleButton;
            Globals.ResizeAndMoveButtonControl(cmdButton, this.cmdCancel);
        }

        #region Cross-Thread level
        private delegate void UpdateButtonText__delegate(string text);
        /// <summary>
        /// Invoke blocks the calling thread until the UI thread has applied the text.
        /// </summary>
        private void UpdateButtonText(string text)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateButtonText__delegate(this.UpdateButtonText__thread), new object[] { text });
            }
            else
                UpdateButtonText__thread(text);       
        }
        private void UpdateButtonText__thread(string text)
        {
            this.cmdCancel.Text = text;
        }

        private delegate void EnableCancelButton__delegate(bool enable);
        private void EnableCancelButton(bool enable)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EnableCancelButton__delegate(this.EnableCancelButton__thread), new object[] { enable });
            }
            else
                EnableCancelButton__thread(enable);            
        }
        private void EnableCancelButton__thread(bool enable)
        {
            this.cmdCancel.Enabled = enable;
        }
        #endregion
    }
}
