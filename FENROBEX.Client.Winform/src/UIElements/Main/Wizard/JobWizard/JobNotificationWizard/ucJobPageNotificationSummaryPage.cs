/*
 * Builds the plain-text summary for the notification wizard's last page: the selected template
 * names, then a section for each enabled notification method. A null result means nothing could be
 * printed. Errors in the notification part are logged, and the text built up to that point is
 * still returned.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors; 
using System.Text;
using FENROBEX.Client.Winform.Utils;
using DevExpress.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobNotificationWizard
{
    public partial class ucJobPageNotificationSummaryPage : ucJobSummaryPage
    {
        public ucJobPageNotificationSummaryPage()
        {
            InitializeComponent();
        }
        public ucJobPageNotificationSummaryPage(int pageIndex, string pageName):base(pageIndex,pageName)
        {
            InitializeComponent();            
        }      

        protected override string OnPrintJobData(object obj)
        {
            // Any object other than a JobRecord yields null rather than an exception.
            JobRecord jobRecord = obj as JobRecord;

            if (jobRecord == null)
                return null;

            StringBuilder builder = new StringBuilder();

            builder.AppendLine();
            builder.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_SelectedTemplates") + ": ");
            // Only the template names, the dictionary values, are printed; the integer keys are
            // ignored.
            foreach (KeyValuePair<int, string> templatePair in jobRecord.Job.Templates)
            {
                builder.AppendLine(templatePair.Value);
            }

            // This is checked after the templates are appended, so a null JobData discards that
            // text and returns null.
            var jobData = (JobNotificationParameters)jobRecord.Job.JobData;
            if (jobData == null)
                return null;

            string listPreString;

            try
            {
                builder.AppendLine();

                // The heading appears only when at least one method is enabled, so a job with none
                // gets just the template list.
                if (jobData.isMail || jobData.isSMS || jobData.isPopup)
                {
                    builder.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_NotificationSettings") + ":");
                    builder.AppendLine();
                }
                   

                if (jobData.isMail)
                {
                    builder.AppendLine();
                    builder.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_EmailMethod") + ":"); 

                    // Each address is prefixed with ", " and the first two characters are cut
                    // afterwards; for example, a@x and b@y give ", a@x, b@y" and then "a@x, b@y".
                    // An empty list leaves an empty string, so Substring(2) throws and control
                    // jumps to the catch.
                    listPreString = string.Empty;
                    foreach (string email in jobData.MailAddresses)
                    {
                        listPreString += ", " + email;                            
                    }

                    listPreString = listPreString.Substring(2);
                    builder.AppendLine(listPreString);
                }

                if (jobData.isSMS)
                {
                    builder.AppendLine();
                    builder.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_SMSMethod") + ":"); 

                    listPreString = string.Empty;
                    // This uses the same join as the mail list. The SMS section is skipped if the
                    // mail section has already thrown.
                    foreach (string phone in jobData.SMSPhones)
                    {
                        listPreString += ", " + phone;  
                    }

                    listPreString = listPreString.Substring(2);
                    builder.AppendLine(listPreString);
                }

                if (jobData.isPopup)
                {
                    builder.AppendLine();
                    builder.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_PopupSelected"));
                }   
            }
            catch
            {
                // Any failure in the notification part is swallowed here; the partial text is
                // still returned below.
                Globals.Log.Report(LogType.Error, "An error occurred in Notification wizard while trying to write summary", "system");
            }            

            return builder.ToString();
        }
    }
}
