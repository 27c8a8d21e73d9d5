/*
 * A wizard page that collects one free-text job data value. InitializePage seeds the text box.
 * Each edit copies the text into the cached JobData value and reports it to the wizard through
 * NotifyChangeMade. ValidateData blocks moving on while the box is empty.
 */
using FENROBEX.Server.Common;
using System;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public partial class ucJobDataPage : ucWizardPageBase
    {
        /// <summary>
        /// Assigned only by the edit handler, so JobData stays null until the text first changes.
        /// </summary>
        string _JobData;

        public string JobData
        {
            get { return _JobData; }
        }

        public ucJobDataPage()
        {
            InitializeComponent();
            _PageIndex = 6;
            _PageName = "JobDataPage";
        }

        public ucJobDataPage(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
        }

        public override void InitializePage(params object[] parameters)
        {
            string jobData = (string)parameters[0];

            teJobData.Text = jobData;
        }

        public override bool ValidateData()
        {
            bool returnVal = true;

            if (string.IsNullOrEmpty(teJobData.Text))
            {
                MessageBox.Show(this, "Please enter job data", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                returnVal = false;
            }

            return returnVal;
        }

        private void teJobData_EditValueChanged(object sender, EventArgs e)
        {
            _JobData = teJobData.Text;

            NotifyChangeMade(_PageIndex, _JobData);
        }
    }
}
