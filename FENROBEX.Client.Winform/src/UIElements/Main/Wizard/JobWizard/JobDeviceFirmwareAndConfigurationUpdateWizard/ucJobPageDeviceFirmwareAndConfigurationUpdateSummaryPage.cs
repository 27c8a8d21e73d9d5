/*
 * Builds the multi-line text for the summary page of the device firmware and configuration update
 * job wizard, from the JobRecord handed to the OnPrintJobData hook. The text is built only when
 * the record carries JobDeviceAndConfigurationParameters; otherwise the method returns null. Each
 * section is added only when its setting is active and is preceded by a blank line, with labels
 * translated through LanguagePack. Notification channels come last. If anything throws while the
 * text is built, the error is logged and the text gathered so far is returned.
 */
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobDeviceFirmwareAndConfigurationUpdateWizard
{
    /// <summary>
    /// Summary page for this job type; apart from the designer plumbing, it only overrides the
    /// text-building hook of ucJobSummaryPage.
    /// </summary>
    public class ucJobPageDeviceFirmwareAndConfigurationUpdateSummaryPage : ucJobSummaryPage
    {

        #region "Constructors"

        public ucJobPageDeviceFirmwareAndConfigurationUpdateSummaryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the page position and name to ucJobSummaryPage before the designer components are
        /// built.
        /// </summary>
        public ucJobPageDeviceFirmwareAndConfigurationUpdateSummaryPage(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Returns null when obj is not a JobRecord or its job data is another parameter type, so
        /// callers must handle a null summary as well as a string.
        /// </summary>
        protected override string OnPrintJobData(object obj)
        {
            JobRecord record = obj as JobRecord;
            if (record == null)
            {
                return null;
            }

            // The as-cast yields null for any other job data type, which the check below turns
            // into a null result.
            JobDeviceAndConfigurationParameters lFW = record.Job.JobData as JobDeviceAndConfigurationParameters;

            StringBuilder multiLineQualitySummary = new StringBuilder();
            if (lFW == null)
            {
                return null;
            }

            try
            {
                // The data context line is printed only when the job is event-triggered and the
                // context is non-empty; other trigger types skip it even if a context is set.
                if (record.Job.TrigType == JobBase.TriggerType.EventTriggered // data context only if trig is data driven
                    && !string.IsNullOrEmpty(lFW.DataContext))
                {
                    multiLineQualitySummary.AppendLine();
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobPQZIP_SummaryPage_DataContext") + ": " + lFW.DataContext);
                }

                if (lFW.IsConfigurationUpdateNeeded)
                {
                    multiLineQualitySummary.AppendLine();
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_SummaryPage_ConfigurationName") + ": " + lFW.ConfigurationName);
                }
                
                if (lFW.IsFirmwareUpgradeNeeded)
                {
                    multiLineQualitySummary.AppendLine();
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_SummaryPage_FirmwareName") + ": " + lFW.FirmwareName);
                    // The downgrade flag is printed through bool's ToString, so it appears as
                    // "True" or "False" and is not translated.
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_SummaryPage_EnableDowngrade") + ": " + lFW.IsDowngradeEnabled);
                }

                if (!string.IsNullOrEmpty(lFW.Prefix))
                {
                    multiLineQualitySummary.AppendLine();
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_SummaryPage_Prefix") + ": " + lFW.Prefix);
                }

                if (!string.IsNullOrEmpty(lFW.DataRootDirectory))
                {
                    multiLineQualitySummary.AppendLine();
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_SummaryPage_DataRootDirectory") + ": " + lFW.DataRootDirectory);
                }

                // The heading is written once if any channel is on. It ends with a blank line, and
                // each channel below adds its own blank line, so two blank lines come before the
                // first channel.
                if (lFW.isMail || lFW.isSMS || lFW.isPopup)
                {
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_NotificationSettings") + ":");
                    multiLineQualitySummary.AppendLine();
                }
                if (lFW.isMail)
                {
                    multiLineQualitySummary.AppendLine();
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_EmailMethod") + ":");
                    string addressTeam = string.Empty;
                    // Each address is prefixed with ", "; for a@x and b@y this gives ", a@x, b@y",
                    // and Substring(2) below strips the leading separator to give "a@x, b@y".
                    foreach (string mail in lFW.MailAddresses)
                    {
                        addressTeam = addressTeam + ", " + mail;
                    }

                    // With an empty address list, addressTeam is still empty, so Substring(2)
                    // throws and the catch ends the summary at this point.
                    addressTeam = addressTeam.Substring(2);
                    multiLineQualitySummary.AppendLine(addressTeam);
                }

                if (lFW.isSMS)
                {
                    multiLineQualitySummary.AppendLine();
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_SMSMethod") + ":");
                    string addressTeam = string.Empty;
                    // Same joining as for mail addresses: ", p1, p2" becomes "p1, p2", and an
                    // empty phone list throws in Substring.
                    foreach (string phone in lFW.SMSPhones)
                    {
                        addressTeam = addressTeam + ", " + phone;
                    }

                    addressTeam = addressTeam.Substring(2);
                    multiLineQualitySummary.AppendLine(addressTeam);
                }

                if (lFW.isPopup)
                {
                    multiLineQualitySummary.AppendLine();
                    multiLineQualitySummary.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_PopupSelected"));
                }
            }
            catch
            {
                // Logged as a fatal error under "system". The exception is not rethrown, so the
                // lines appended before the failure are still returned below.
                Globals.Log.Report(FENROBEX.Logger.LogType.FatalError, "An unexpected error occurred in PQZIP wizard while trying to write summary.", "system");
            }

            return multiLineQualitySummary.ToString();
        }

        #endregion

        #region " Windows Form Designer generated code "

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required by the Windows Form Designer
        private IContainer components;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
