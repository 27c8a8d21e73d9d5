using System;
using System.ComponentModel;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// Represents a form inside which the ucRemoveLocalNode UI component can be placed
    /// </summary>
    public partial class frmRemoveLocalNode : frmModalFormBase
    {
        /// <summary>
        /// (Constructor) Initializes a new instance of the frmRemoveLocalNode class
        /// </summary>
        public frmRemoveLocalNode()
        {
            // Initialize the UI controls
            InitializeComponent();

            // Both completion events end in RemoveNodeFinished, so success closes the form and
            // failure re-enables the buttons that cmdRemoveNode_Click turned off.
            this.ucRemoveNode1.eProgressComplete += new ucBase.NotifyProgressComplete__delegate(ucRemoveNode1_eProgressComplete);
            this.ucRemoveNode1.eErrorOccurred += new ucCompStatusBase.ErrorOccurredHandler(ucRemoveNode1_eErrorOccurred);
            this.HelpButtonClicked += new CancelEventHandler(frmRemoveLocalNode_HelpButtonClicked);
        }

        /// <summary>
        /// Error occurred event handler
        /// </summary>
        /// <param name="Sender">The control that sender the event</param>
        private void ucRemoveNode1_eErrorOccurred(object Sender)
        {
            // An error always counts as failure, so the buttons come back and the user can retry
            // or cancel.
            RemoveNodeFinished(false);  // Start the finishing of the remove process
        }

        /// <summary>
        /// Progress complete event handler
        /// </summary>
        /// <param name="Result">Process's result</param>
        /// <param name="IsCancelled">Indicates whether the initialization was cancelled</param>
        /// <param name="Error">The exception which was caught</param>
        /// <param name="Message">The finish message</param>
        private void ucRemoveNode1_eProgressComplete(object Result, bool IsCancelled, Exception Error, string Message)
        {
            // Result is cast straight to bool, so the component must raise this event with a
            // boolean; a null or other type throws here.
            RemoveNodeFinished((bool)Result);// Start the finishing of the remove process
        }
        

        #region Control events

        /// <summary>
        /// The base OnLoad is called first, so the base form's load setup runs before the help
        /// settings of this form.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            hpRemoveNode.HelpNamespace = Globals.HelpNamespace;
            hpRemoveNode.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            // This keyword must match the one passed to Help.ShowHelp below, or F1 and the help
            // button open different entries.
            hpRemoveNode.SetHelpKeyword(this, "Remove Node");
        }

        /// <summary>
        /// Called when the UI should load its UI language
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            // Set form's title
            this.Text = LanguagePack.Instance.Translate("Server_RemoveNode_Title");

            // Set form controls
            this.cmdCancel.Text = LanguagePack.Instance.Translate("Server_RemoveNode_Cmd_Cancel");
            this.cmdRemoveNode.Text = LanguagePack.Instance.Translate("Server_RemoveNode_Cmd_RemoveNode");

            // The embedded component translates its own captions; the form only handles its title
            // and buttons.
            this.ucRemoveNode1.LoadLanguage();
        }

        /// <summary>
        /// Loads the given data into the UI
        /// </summary>
        /// <param name="Component">Component node to be removed</param>
        public void LoadData(SolsaVelNodeRecord Component)
        {
            this.ucRemoveNode1.LoadData(Component);
        }
        #endregion

        private void frmRemoveLocalNode_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // The help button raises this event; the keyword is repeated here because
            // GetHelpNavigator returns only the navigator, not the keyword.
            Help.ShowHelp(this, this.hpRemoveNode.HelpNamespace, this.hpRemoveNode.GetHelpNavigator(this), "Remove Node");
        }
        
        #region helpers

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Canceled tells the caller the node was not removed.
            this.Canceled = true;
            this.Close();
        }

        private void cmdRemoveNode_Click(object sender, EventArgs e)
        {
            // Both buttons stay off while removal runs, so it cannot start twice and the dialog
            // cannot be closed from the buttons halfway through.
            this.cmdRemoveNode.Enabled = false;
            this.cmdCancel.Enabled = false;
            ucRemoveNode1.RemoveNode();
        }

        /// <summary>
        /// Start the common finishing actions of the remove process
        /// </summary>
        /// <param name="Result">True - success, False - an error occurred</param>
        private void RemoveNodeFinished(bool Result)
        {
            if (Result) // success
            {
                // Canceled is cleared only on success, so the caller sees the removal as done.
                this.Canceled = false;
                this.Close();
            }
            else  // Failure
            {
                // On failure the form stays open, and turning both buttons back on lets the user
                // try again or leave.
                this.cmdRemoveNode.Enabled = true;
                this.cmdCancel.Enabled = true;
            }
        }
        #endregion

        #region Positioning Method

        /// <summary>
        /// Translated captions can be longer than the designer text, so the button is resized and
        /// moved relative to Cancel whenever its text changes.
        /// </summary>
        private void cmdRemoveNode_TextChanged(object sender, EventArgs e)
        {
            DevExpress.XtraEditors.SimpleButton btn = (DevExpress.XtraEditors.SimpleButton)sender;
            Globals.ResizeAndMoveButtonControl(btn, this.cmdCancel);
        }

        #endregion
    }
}
