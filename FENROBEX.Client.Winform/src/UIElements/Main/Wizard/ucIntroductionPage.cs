// Written from its callers (the new user and components creation wizards; the original page is not in the
// sources): a wizard's first page, the text that says what the wizard does.
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard
{
    public class ucIntroductionPage : ucWizardPageBase
    {
        private LabelControl lblIntroduction;

        public ucIntroductionPage()
        {
            lblIntroduction = new LabelControl();
            lblIntroduction.Dock = DockStyle.Fill;
            pnlFill.Controls.Add(lblIntroduction);
        }

        /// <summary>The text shown.</summary>
        public string IntroductionText
        {
            get { return lblIntroduction.Text; }
            set { lblIntroduction.Text = value; }
        }
    }
}
