/*
 * Builds the plain-text summary for a PQDIF job wizard by overriding the summary page's
 * OnPrintJobData hook. The override takes a JobRecord and lists its selected template names. It
 * then adds lines from the job's parameters: the data context (for scheduled jobs only), the file
 * name prefix, the data root directory, and any chosen mail, SMS or popup notification. Labels
 * come from translation lookups by key, while the prefix, directory, addresses and phone numbers
 * are written as stored. The text is built in one StringBuilder and returned whole, or null when
 * there is no record or no job data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobPQDIFWizard
{
    public class ucJobPagePQDIFSummary : ucJobSummaryPage
    {
        /// <summary>
        /// Created by InitializeComponent and disposed with the control when Dispose is called with
        /// disposing true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
        /// <summary>
        /// Parameterless overload; the other one passes the page's index and name on to the base
        /// summary page.
        /// </summary>
        public ucJobPagePQDIFSummary()
            : base()
        {
            InitializeComponent();
        }

        public ucJobPagePQDIFSummary(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
        }

        protected override string OnPrintJobData(object obj)
        {
            // Anything that is not a JobRecord, including null, makes the method return null.
            JobRecord record = obj as JobRecord;
            if (record == null)
            {
                return null;
            }

            StringBuilder dataString = new StringBuilder();
            dataString.AppendLine();
            dataString.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_SelectedTemplates") + ": ");
            // Only the value (the template name) of each pair is printed, one per line, in the
            // collection's enumeration order.
            foreach (KeyValuePair<int, string> pair in record.Job.Templates)
            {
                dataString.AppendLine(pair.Value);
            }

            // This cast runs outside the try block, and returning null here drops the template
            // lines already built.
            JobParametersBase pqdifParams = (JobParametersBase)record.Job.JobData;
            if (pqdifParams == null)
            {
                return null;
            }

            try
            {
                if (record.Job.TrigType == JobBase.TriggerType.Scheduled)
                {
                    if (!string.IsNullOrEmpty(pqdifParams.DataContext))
                    {
                        // The blank line is written for any non-empty context, so a value other
                        // than the three known strings leaves a blank line with no label.
                        dataString.AppendLine();
                        if (pqdifParams.DataContext == "WholeTimePeriod")
                        {
                            dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_DataContext") + ": "
                                + LanguageManager.Translate("WizardJobPQDIF_DataContext_WholeTimePeriod"));
                        }
                        else if (pqdifParams.DataContext == "EventsOnly")
                        {
                            dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_DataContext") + ": "
                                + LanguageManager.Translate("WizardJobPQDIF_DataContext_EventsOnly"));
                        }
                        else if (pqdifParams.DataContext == "WholeTimePeriodAndEvents")
                        {
                            dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_DataContext") + ": "
                                + LanguageManager.Translate("WizardJobPQDIF_DataContext_WholeTimePeriodAndEvents"));
                        }
                    }
                }

                if (!string.IsNullOrEmpty(pqdifParams.Prefix))
                {
                    dataString.AppendLine();
                    dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_FileNamePrefix") + ": "
                        + pqdifParams.Prefix);
                }

                if (!string.IsNullOrEmpty(pqdifParams.DataRootDirectory))
                {
                    dataString.AppendLine();
                    dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_DataRootDirectory") + ": "
                        + pqdifParams.DataRootDirectory);
                }

                dataString.AppendLine();
                // A blank line precedes this point in every case, and the notification header
                // appears once only when at least one of mail, SMS or popup is on.
                if (pqdifParams.isMail || pqdifParams.isSMS || pqdifParams.isPopup)
                {
                    dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_NotificationSettings")
                        + ":");
                    dataString.AppendLine();
                }

                if (pqdifParams.isMail)
                {
                    dataString.AppendLine();
                    dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_EmailMethod") + ":");
                    // Each address gets a leading comma and space, and Substring(2) strips the
                    // first pair, so addresses a and b become "a, b". With no addresses,
                    // Substring(2) throws, and the catch below logs it.
                    string mailList = string.Empty;
                    foreach (string mil in pqdifParams.MailAddresses)
                    {
                        mailList += ", " + mil;
                    }
                    mailList = mailList.Substring(2);
                    dataString.AppendLine(mailList);
                }

                if (pqdifParams.isSMS)
                {
                    dataString.AppendLine();
                    dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_SMSMethod") + ":");
                    // Same join as the mail list, applied to the SMS phone numbers.
                    string smsList = string.Empty;
                    foreach (string mil in pqdifParams.SMSPhones)
                    {
                        smsList += ", " + mil;
                    }
                    smsList = smsList.Substring(2);
                    dataString.AppendLine(smsList);
                }

                if (pqdifParams.isPopup)
                {
                    dataString.AppendLine();
                    dataString.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_PopupSelected"));
                }
            }
            catch
            {
                // Any exception in the block is logged and swallowed, and the method then returns
                // whatever lines were appended before it.
                Globals.Log.Report(LogType.Error, "An unknown error occurred in PQDIF wizard while trying to write summary.", "system");
            }

            return dataString.ToString();
        }

    }
}
