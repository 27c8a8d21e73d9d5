/*
 * A modal dialog that hosts the prerequisites-check control and waits for it to report a result
 * through eErrorInPrerequisites. With no error the form closes itself. With an error the Close
 * button is enabled, and the user must dismiss the dialog. Afterwards callers read IsClosed,
 * HasPrerequisites and PrerequisitesHaveErrors.
 */
using System.Windows.Forms;

using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class frmCheckInstallPrerequisites : frmModalFormBase
    {
        /// <summary>
        /// Set only by the Close button, so it stays false when the form closes itself after a
        /// check with no errors.
        /// </summary>
        private bool _IsClosed=false;
        public bool IsClosed
        {
            get { return _IsClosed; }
        }

        public bool HasPrerequisites
        {
            get
            {
                return ucCheckInstallPrerequisites1.HasPrerequisites;
            }
        }

        public bool PrerequisitesHaveErrors
        {
            get
            {
                return ucCheckInstallPrerequisites1.IsOneOrMorePrequisitesFailed;
            }
        }


        public frmCheckInstallPrerequisites()
        {
            InitializeComponent();
            // Close stays disabled until the control reports an error, so the user cannot leave
            // while the check is still running.
            this.cmdClose.Enabled = false;
            this.ucCheckInstallPrerequisites1.eErrorInPrerequisites += new ucCheckInstallPrerequisites.NotifyErrorInPrerequisites__delegate(ucCheckInstallPrerequisites1_eErrorInPrerequisites);
        }

        protected override void OnUILoadLanguage()
        {
            this.ucCheckInstallPrerequisites1.LoadLanguage();
            this.cmdClose.Text = LanguageManager.Translate("SQLPrerequisitesCheck_Cmd_Close");
        }

        void ucCheckInstallPrerequisites1_eErrorInPrerequisites(bool hasError)
        {
            if (hasError == true)
            {
                this.cmdClose.Enabled = true;
            }
            else
            {
                this.Close();
            }
        }

        #region Event Handlers

        private void cmdClose_Click(object sender, System.EventArgs e)
        {
            _IsClosed = true;
            this.Close();
        }

        #endregion
    }
}
