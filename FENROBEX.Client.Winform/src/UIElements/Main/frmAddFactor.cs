/*
 * Hosts the add-factor user control in a modal dialog and links the dialog's buttons to it. The
 * control reports selection changes through its event, and the handler enables or disables the Add
 * Factor button to match. Pressing Add Factor asks the control to add the factor and then closes
 * the dialog. Help is bound to a keyword when the form loads and can also be opened from the
 * title-bar help button.
 */
using System;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// Summary description for frmAddFactors.
    /// </summary>
    public partial class frmAddFactor : frmModalFormBase
    {
		/// <summary>
		/// Constructor
		/// </summary>
		public frmAddFactor()
		{
			InitializeComponent();

            // The button starts enabled and stays usable until the control raises its first
            // selection event.
            this.cmdAddFactor.Enabled = true;

            //Here it has to link it with the user controls
            this.ucAddFactor1.eSelectionChanged += new ucAddFactor.NotifySelectionChanged__delegate(ucAddFactor1_eSelectionChanged);
            // The designer turns on HelpButton, so this handler opens help from the title-bar
            // button.
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmAddFactor_HelpButtonClicked);
        }


		#region BoilerPlate Code

		#region UI Display

		protected override void OnLoad(EventArgs e)
		{
			this.hpAddFactor.HelpNamespace = Globals.HelpNamespace;
			// Registering the keyword with the provider makes F1 on the form open the help index
			// at this keyword.
			this.hpAddFactor.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
			this.hpAddFactor.SetHelpKeyword(this, "Add Factor Parameters");
			base.OnLoad(e);
		}

		#region Multi Language Support

        protected override void OnUILoadLanguage()
		{
            this.Text = LanguageManager.Translate("AddFactorToParameters_Title");
            this.cmdClose.Text = LanguageManager.Translate("AddFactorToParameters_Cmd_Cancel");
            this.cmdAddFactor.Text = LanguageManager.Translate("AddFactorToParameters_Cmd_AddFactor");

            // The hosted control translates its own captions, so the dialog must call it here to
            // fully switch language.
            this.ucAddFactor1.LoadLanguage();                   //Load the language of the user control
		}

		#endregion

		#endregion

		#region Help Manual & Tip of the day

        private void frmAddFactor_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Help.ShowHelp(this, hpAddFactor.HelpNamespace, HelpNavigator.KeywordIndex, "Add Factor to Parameters");			

		}

		#endregion

		#endregion

        #region Action Methods

        /// <summary>
        /// The Add Factor button mirrors the control's report of whether any node is selected.
        /// </summary>
        private void ucAddFactor1_eSelectionChanged(bool isAnySelected)
        {
            //If it has selected any node then the add button will show up
            if (isAnySelected == true)
            {
                this.cmdAddFactor.Enabled = true;
            }
            else
            {
                this.cmdAddFactor.Enabled = false;
            }
        }

        private void cmdClose_Click(object sender, System.EventArgs e)

		{
			this.Close();
		}

        private void cmdAddFactor_Click(object sender, System.EventArgs e)
        {
            // AddFactor is called before Close, while the control and its selection are still in
            // place.
            ucAddFactor1.AddFactor();

            this.Close();
        }

		#endregion

    }
}
