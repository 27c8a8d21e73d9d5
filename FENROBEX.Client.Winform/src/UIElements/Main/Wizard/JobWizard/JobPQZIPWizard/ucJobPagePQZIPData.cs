/*
 * Collects an export folder and a set of data keys on one wizard page. The folder lives in the
 * path text box, filled by typing or through the folder dialog, and is read back through
 * JobFilePath. Each check box's change handler adds or removes a fixed key in one shared list
 * exposed by Parameters, so the list changes only when a box's CheckedChanged fires. ValidateData
 * reads the boxes' Checked state, not that list, and shows a translated error when the page is
 * incomplete.
 */
using System;
using System.Windows.Forms;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobPQZIPWizard
{
    public partial class ucJobPagePQZIPData : ucWizardPageBase
    {
        /// <summary>
        /// Holds the selected keys in the order they were added, with no duplicates. It starts
        /// empty in the constructor, and only SetParameter and RemoveParameter change it.
        /// </summary>
        private System.Collections.Generic.List<string> _Parameters;

        /// <summary>
        /// Returns the text exactly as it stands: a folder picked through the dialog ends in a
        /// backslash, while typed text is kept unchanged.
        /// </summary>
        public string JobFilePath
        {
            get { return this.txtPQZIPExportPath.Text; }
        }

        /// <summary>
        /// Hands out the live list itself, so callers see later check box changes and any change
        /// they make alters this page's list.
        /// </summary>
        public System.Collections.Generic.List<string> Parameters
        { get { return _Parameters; } }
        
        public ucJobPagePQZIPData()
        {
            this.InitializeComponent();
            // Created after InitializeComponent, so the list does not depend on what the designer
            // code sets up.
            _Parameters = new System.Collections.Generic.List<string>();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Records this page's position and name in fields inherited from ucWizardPageBase.
            this._PageIndex = 6;
            this._PageName = "PagePQZIPData";
        }

        protected override void OnUILoadLanguage()
        {
            this.lblDescription.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_Title");
            this.grpParameters.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_Group_Parameters");
            this.grpEvents.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_Group_Events");
            // The colon is added here, so the translated text should not end with one.
            this.lblPath.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_ExportPath") + ":";
            
            this.chkSystemEvents.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_SystemEvents");
            this.chkParameterI1.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_Parameter_I1");
            this.chkParameterI2.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_Parameter_I2");
            this.chkParameterI3.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_Parameter_I3");
            this.chkParameterIN.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_Parameter_IN");
            this.chkParameterV1.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_Parameter_V1");
            this.chkParameterV2.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_Parameter_V2");
            this.chkParameterV3.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_Parameter_V3");
            this.chkParameterVN.Text = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_CheckBox_Parameter_VN");
            this.chkParameterDigitalIO.Text = LanguagePack.Instance.Translate("NodePQZIPExport_CheckBox_Parameter_DigitalIO");
            this.chkEnergy.Text = LanguagePack.Instance.Translate("NodePQZIPExport_CheckBox_EnergyEvents");
            this.chkFlickering.Text = LanguagePack.Instance.Translate("NodePQZIPExport_CheckBox_FlickeringEvents");
            this.chkTemperature.Text = LanguagePack.Instance.Translate("NodePQZIPExport_CheckBox_TemperatureEvents");
            this.chkCompliance.Text = LanguagePack.Instance.Translate("NodePQZIPExport_CheckBox_ComplianceEvents");

        }

        public override bool ValidateData()
        {
            bool isOk = true;
            string errorMsg = string.Empty;

            // Only null or empty text is rejected; a path of spaces passes this check.
            if (string.IsNullOrEmpty(this.txtPQZIPExportPath.Text))
            {
                errorMsg = LanguagePack.Instance.Translate("WizardJob_PagePQZIPData_PathErrorMsg");
                isOk = false;
            }
            else if (!this.chkParameterDigitalIO.Checked
                && !this.chkParameterI1.Checked
                && !this.chkParameterI2.Checked
                && !this.chkParameterI3.Checked
                && !this.chkParameterIN.Checked
                && !this.chkParameterV1.Checked
                && !this.chkParameterV2.Checked
                && !this.chkParameterV3.Checked
                && !this.chkParameterVN.Checked
                && !this.chkPQEvents.Checked
                && !this.chkSystemEvents.Checked
                )
            {
                errorMsg = LanguagePack.Instance.Translate("NodePQZIPExport_ParameterErrorMsg");
                isOk = false;
            }

            // One message is shown even when both conditions fail, because the else-if stops after
            // the empty path error.
            if (!isOk)
            {
                MessageBox.Show(this, errorMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return isOk;
        }

        /// <summary>
        /// Adds the key only if it is missing, so a repeated Checked event cannot add a second
        /// copy.
        /// </summary>
        private void SetParameter(string parameter)
        {
            if (!this._Parameters.Contains(parameter))
            {
                this._Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Does nothing when the key is absent. Because SetParameter never adds duplicates, one
        /// Remove clears the key completely.
        /// </summary>
        private void RemoveParameter(string parameter)
        {
            if (this._Parameters.Contains(parameter))
            {
                this._Parameters.Remove(parameter);
            }
        }

        private void cmdBrowse_Click(object sender, EventArgs e)
        {
            // Any result other than Cancel is taken as a chosen folder.
            DialogResult result = this.folderBrowserDialog1.ShowDialog();

            if (result == DialogResult.Cancel)
                return;

            // Ensures the path ends in a separator so a file name can be appended later. For
            // example, "C:\Data" becomes "C:\Data\", while "C:\" is kept as it is.
            if (!this.folderBrowserDialog1.SelectedPath.EndsWith(@"\"))
                this.txtPQZIPExportPath.Text = this.folderBrowserDialog1.SelectedPath + @"\";
            else
                this.txtPQZIPExportPath.Text = this.folderBrowserDialog1.SelectedPath;
        }

        /// <summary>
        /// Each handler below maps one check box to a fixed key. The key is added or removed
        /// according to the state of the box each handler tests.
        /// </summary>
        private void chkParameterV1_CheckedChanged(object sender, EventArgs e)
        {
            // Unticking and then ticking again moves the key to the end: with V1 and V2 set,
            // clearing and setting V1 gives V2, V1.
            if (this.chkParameterV1.Checked)
                this.SetParameter("V1");
            else
                this.RemoveParameter("V1");
        }

        private void chkParameterV2_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkParameterV2.Checked)
                this.SetParameter("V2");
            else
                this.RemoveParameter("V2");
        }

        private void chkParameterV3_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkParameterV3.Checked)
                this.SetParameter("V3");
            else
                this.RemoveParameter("V3");
        }

        private void chkParameterVN_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkParameterVN.Checked)
                this.SetParameter("VN");
            else
                this.RemoveParameter("VN");
        }

        private void chkParameterI1_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkParameterI1.Checked)
                this.SetParameter("I1");
            else
                this.RemoveParameter("I1");
        }

        private void chkParameterI2_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkParameterI2.Checked)
                this.SetParameter("I2");
            else
                this.RemoveParameter("I2");
        }

        private void chkParameterI3_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkParameterI3.Checked)
                this.SetParameter("I3");
            else
                this.RemoveParameter("I3");
        }

        private void chkParameterIN_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkParameterIN.Checked)
                this.SetParameter("IN");
            else
                this.RemoveParameter("IN");
        }

        /// <summary>
        /// This box maps to the key "IO", not "DigitalIO".
        /// </summary>
        private void chkParameterDigitalIO_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkParameterDigitalIO.Checked)
                this.SetParameter("IO");
            else
                this.RemoveParameter("IO");
        }

        /// <summary>
        /// These next four keys are kept in the list like the others, even though ValidateData
        /// ignores their boxes.
        /// </summary>
        private void chkEnergy_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkEnergy.Checked)
                this.SetParameter("Energy");
            else
                this.RemoveParameter("Energy");
        }

        private void chkFlickering_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkFlickering.Checked)
                this.SetParameter("Flickering");
            else
                this.RemoveParameter("Flickering");
        }

        private void chkTemperature_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkTemperature.Checked)
                this.SetParameter("Temperature");
            else
                this.RemoveParameter("Temperature");
        }

        private void chkCompliance_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkCompliance.Checked)
                this.SetParameter("Compliance");
            else
                this.RemoveParameter("Compliance");
        }

        /// <summary>
        /// The system events box maps to the plain key "Events", which is separate from the
        /// "PQEvents" key below.
        /// </summary>
        private void chkSystemEvents_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkSystemEvents.Checked)
                this.SetParameter("Events");
            else
                this.RemoveParameter("Events");
        }

        private void chkPQEvents_CheckedChanged(object sender, EventArgs e)
        {
            // Together with the system events box, this is one of the two event boxes that can
            // satisfy ValidateData on their own.
            if (this.chkPQEvents.Checked)
                this.SetParameter("PQEvents");
            else
                this.RemoveParameter("PQEvents");
        }

    }
}
