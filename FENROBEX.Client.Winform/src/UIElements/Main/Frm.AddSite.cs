using System; 
using System.ComponentModel; 
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// Represents a form inside which the ucAddSite UI component can be placed
    /// </summary>
    public partial class frmAddSite : frmModalFormBase
    {
        /// <summary>
        /// (Constructor) Initializes a new instance of the frmAddSite class
        /// </summary>
        public frmAddSite()
        {
            // Initialize the UI controls
            InitializeComponent();

            // Disable the save button
            this.cmdAddSite.Enabled = false;

            // Register to the need events
            this.ucAddSite1.eDBEngineFieldsAreFilled += new ucAddSite.NotifyDBEngineFieldsAreFilled__delegate (ucAddSite1_eDBEngineFieldsAreFilled);
            // The embedded component raises this when help is asked for inside it, so it opens the
            // same help entry as the form.
            this.ucAddSite1.eHelpActivated += new ucAddSite.NotifyHelpActivated__delegate (ucAddSite1_eHelpActivated);
            this.HelpButtonClicked += new CancelEventHandler(frmAddSite_HelpButtonClicked);
        }

        /// <summary>
        /// (Constructor) Initializes a new instance of the frmAddSite class based on a parent component
        /// </summary>
        /// <param name="ParentComponent">The parent component</param>
        public frmAddSite(SolsaVelRecord ParentComponent) : this()
        {
            // Set after this() so the component is already built and its events are wired before
            // it gets the parent.
            this.ucAddSite1.ParentComponent = ParentComponent;
        }

        /// <summary>
        /// The base OnLoad is not called, so anything the base form does on load is skipped for
        /// this form.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            hpAddSite.HelpNamespace = Globals.HelpNamespace;
            hpAddSite.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpAddSite.SetHelpKeyword(this, "Add Site");
            
        }

        /// <summary>
        /// Called when the UI should load its UI language
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            // Set form controls
            this.cmdCancel.Text = LanguagePack.Instance.Translate("Server_AddSite_Cmd_Cancel");
            // The add button is translated before the title, so its TextChanged handler resizes it
            // against Cancel as soon as its caption changes.
            this.cmdAddSite.Text = LanguagePack.Instance.Translate("Server_AddSite_Cmd_AddSite");

            // Set form's title
            this.Text = LanguagePack.Instance.Translate("Server_AddSite_Title");

            // Load language of the UI element
            this.ucAddSite1.LoadLanguage();
        }

        /// <summary>
        /// Event indicating when help was activated
        /// </summary>
        /// <param name="sender">The control that sender the event</param>
        /// <param name="hlpevent">contains parameters relevant to the HelpRequested event</param>
        private void ucAddSite1_eHelpActivated(object sender, HelpEventArgs hlpevent)
        {
            // The help namespace comes from the provider set in OnLoad, so this handler only works
            // after the form has loaded.
            Help.ShowHelp(this, hpAddSite.HelpNamespace, HelpNavigator.KeywordIndex, "Add Site");            
        }

        /// <summary>
        /// Show help page
        /// </summary>
        private void frmAddSite_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help.ShowHelp(this, hpAddSite.HelpNamespace, HelpNavigator.KeywordIndex, "Add Site"); 
        }

        /// <summary>
        /// Enables the add button only when the DBEngine fields are filled in
        /// </summary>
        /// <param name="areFilled">True if the DBEngine fields are filled in, otherwise false</param>
        private void ucAddSite1_eDBEngineFieldsAreFilled (bool areFilled)
        {
            // The add button follows the component's report each time, so clearing a field turns
            // the button off again.
            this.cmdAddSite.Enabled = areFilled;
        }

        /// <summary>
        /// Cancel closing the window
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Canceled = true;
            this.Close();
        }

        /// <summary>
        /// Add the site and close the form
        /// </summary>
        private void cmdAddSite_Click(object sender, EventArgs e)
        {
            // Attempt to add the Site'
            if (!this.ucAddSite1.AddSite()) return;
            // AddSite returning false means it did not start, and the form stays open. Otherwise
            // the progress dialog runs modally over this form until the work ends.
            frmProgressStatus frm = new frmProgressStatus((ucBase)this.ucAddSite1, LanguageManager.Translate("Server_AddSite_AddingSite"), frmProgressStatus.StatusIcon.NoIcon);
            frm.eFormClosed += new frmProgressStatus.NotifyFormClosed__delegate(frm_eFormClosed);
            frm.ShowDialog(this.FindForm());
            
        }
        /// <summary>
        /// Called when the progress dialog closes. The form then closes as not canceled, whatever
        /// the outcome of the add.
        /// </summary>
        private void frm_eFormClosed()
        {
            this.Canceled = false;
            this.Close();  // Close the windows
        }
        /// <summary>
        /// Called when the progress process is finished
        /// </summary>
        /// <param name="Sender">The progress report component</param>
        private void progress_eFinished(Progress Sender)
        {
            // Unregister from eFinished event
            Sender.eFinished -= new Progress.FinishedHandler(progress_eFinished);

            // A null ResultValue counts as failure; any other value must be a bool or the cast
            // throws.
            bool result = (Sender.ResultValue == null ? false : (bool)Sender.ResultValue);
            // Invoke the UI's thread
            if (InvokeRequired)
                Invoke(new AddSiteFinished__delegate(AddSiteFinished), new object[] { result });
            else
                AddSiteFinished(result);
        }

        /// <summary>
        /// Start the common finishing actions of the add process
        /// </summary>
        /// <param name="Result">True - success, False - an error occurred</param>
        private void AddSiteFinished(bool Result)
        {
            // On failure nothing happens, so the form stays open with its buttons as they were.
            if (Result) // success
            {
                this.Canceled = false;
                this.Close();  // Close the windows
            }
        }
        #region Positioning Methods

        /// <summary>
        /// Resize and Move btnAddSite button on Text Changed
        /// </summary>
        private void cmdAddSite_TextChanged(object sender, EventArgs e)
        {
            // The cast assumes this handler is wired only to a DevExpress SimpleButton.
            DevExpress.XtraEditors.SimpleButton btn = (DevExpress.XtraEditors.SimpleButton)sender;
            Globals.ResizeAndMoveButtonControl(btn, this.cmdCancel);
        }

        #endregion

        /// <summary>
        /// KeyPreview on the form lets this see keys pressed inside child controls.
        /// </summary>
        private void frmAddSite_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Ctrl+Alt+F10 fills the user fields; the ControlKey check drops the key-up of
            // Ctrl itself.
            if (e.Alt && e.Control && e.KeyCode.ToString() != "ControlKey" && e.KeyCode == Keys.F10)
            {
                this.ucAddSite1.FillUpUserFields();
            }
        }
    }
}
