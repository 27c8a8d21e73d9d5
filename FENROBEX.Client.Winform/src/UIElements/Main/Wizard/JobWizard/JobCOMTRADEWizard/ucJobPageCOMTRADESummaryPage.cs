/*
 * Builds the text for a job wizard summary page from a JobRecord. It lists the selected templates,
 * then reads the job's parameters for the data context of scheduled jobs, the file name prefix,
 * the data root directory and the notification settings. Both constructors only run
 * InitializeComponent, which creates the container that Dispose releases. An exception while
 * writing the parameter part is logged, and the text built so far is still returned.
 */
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using System.Text;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobCOMTRADEWizard {
    public class ucJobPageCOMTRADESummaryPage : ucJobSummaryPage {

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Releases the container made in InitializeComponent before the base page disposes its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        public ucJobPageCOMTRADESummaryPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the page position and name to the base summary page.
        /// </summary>
        public ucJobPageCOMTRADESummaryPage(int pageIndex, string pageName) :
            base(pageIndex, pageName) {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when obj is not a JobRecord, or when the job has no parameters; in that
        /// second case the template lines already built are dropped.
        /// </summary>
        protected override string OnPrintJobData(object obj) {
            JobRecord r = obj as JobRecord;
            if (r == null)
                return null;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_SelectedTemplates") + ": ");
            foreach (var template in r.Job.Templates) {
                sb.AppendLine(template.Value);
            }

            // This cast sits outside the try, so JobData of another type raises an exception to
            // the caller instead of being logged.
            var param = (JobParametersBase)r.Job.JobData;
            if (param == null)
                return null;

            try {
                // The data context line is written only for scheduled jobs; any value other than
                // the two recognised strings adds a blank line and nothing more.
                if (r.Job.TrigType == JobBase.TriggerType.Scheduled &&
                    !string.IsNullOrEmpty(param.DataContext)) {

                    sb.AppendLine();

                    if (param.DataContext == "WholeTimePeriod") {
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_DataContext") + ": " +
                            LanguageManager.Translate("WizardJobCOMTRADE_COMTRADEDataPage_DataContext_WholeTimePeriod"));
                    } else if (param.DataContext == "EventsOnly") {
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_DataContext") + ": " +
                            LanguageManager.Translate("WizardJobCOMTRADE_COMTRADEDataPage_DataContext_EventsOnly"));
                    }
                }

                if (!string.IsNullOrEmpty(param.Prefix)) {
                    sb.AppendLine();
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobCOMTRADE_SummaryPage_FileNamePrefix") + ": " +
                        param.Prefix);
                }
                if (!string.IsNullOrEmpty(param.DataRootDirectory)) {
                    sb.AppendLine();
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobCOMTRADE_SummaryPage_DataRootDirectory") + ": " +
                        param.DataRootDirectory);
                }

                sb.AppendLine();
                // The heading appears only when at least one notification method is on.
                if (param.isMail || param.isSMS || param.isPopup) {
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_NotificationSettings") + ":");
                    sb.AppendLine();
                }
                if (param.isMail) {
                    sb.AppendLine();
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_EmailMethod") + ":");
                    string mailAddress = string.Empty;
                    foreach (string address in param.MailAddresses) {
                        mailAddress = mailAddress + ", " + address;
                    }
                    // The loop puts ", " before every entry, so dropping two characters trims the
                    // leading one: {"a","b"} gives ", a, b", then "a, b". With no entries the
                    // string is empty, Substring throws, and the catch logs it.
                    mailAddress = mailAddress.Substring(2);
                    sb.AppendLine(mailAddress);
                }
                if (param.isSMS) {
                    sb.AppendLine();
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_SMSMethod") + ":");
                    string SMSPhone = string.Empty;
                    foreach (string phone in param.SMSPhones) {
                        SMSPhone = SMSPhone + ", " + phone;
                    }
                    // Same trimming as for the mail addresses.
                    SMSPhone = SMSPhone.Substring(2);
                    sb.AppendLine(SMSPhone);
                }
                if (param.isPopup) {
                    sb.AppendLine();
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_PopupSelected"));
                }
            } catch {
                // The error is reported as critical, and the summary returned holds only the lines
                // appended before the failure.
                Globals.Log.Report(FENROBEX.Logger.LogType.CRITICAL, "An error occurred in COMTRADE wizard while trying to write summary", "system");
            }
            return sb.ToString();
        }
    }
}
