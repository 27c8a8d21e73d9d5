/*
 * Builds the plain-text summary shown on the last page of the energy-meter job wizard, extending
 * the generic job summary page. The override receives a job record, takes its energy-meter
 * parameters and appends one translated label and value per line: data context, template and TOU
 * paths, GMT offset, record duration, prefix, data root directory and notification settings. Label
 * texts come from the LanguagePack singleton. Any exception while building the text is logged, and
 * the lines built so far are still returned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Logger;
namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobEnergyWizard
{
    /// <summary>
    /// Only the summary text differs from the base page; layout and page handling come from
    /// ucJobSummaryPage.
    /// </summary>
    public  class ucJobPageEnergySummaryPage : ucJobSummaryPage
    {
        /// <summary>
        /// Designer container, created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;
        // Summary page with additional info related to jobs
        public ucJobPageEnergySummaryPage():base()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The page index and name are passed to the base page unchanged; InitializeComponent then
        /// runs after the base constructor.
        /// </summary>
        public ucJobPageEnergySummaryPage(int pageIndex,string pageName)
            :base(pageIndex,pageName)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when the argument is not a JobRecord or its job data is not energy-meter
        /// parameters; otherwise returns the built text, possibly partial if a step threw.
        /// </summary>
        protected override string OnPrintJobData(object obj)
        {
            JobRecord jobRecord = obj as JobRecord;
            if (jobRecord == null)
            {
                return(null);
            }

            JobEnergyMeterParameters jobParameters = jobRecord.Job.JobData as JobEnergyMeterParameters;

            StringBuilder sb = new StringBuilder();

            if (jobParameters == null)
            {
                    return(null);
            }

            try
            {        
                // The data context line is written only for scheduled jobs that have a non-empty
                // context.
                if((jobRecord.Job.TrigType  == JobBase.TriggerType.Scheduled) && !string.IsNullOrEmpty(jobParameters.DataContext))
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQZIP_SummaryPage_DataContext")+": "+ jobParameters.DataContext);
                    }
                    sb.AppendLine();
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQZIP_SummaryPage_PathToExcel")+": "+ jobParameters.TemplatePath);

                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQZIP_SummaryPage_PathToTOU") + ": " + jobParameters.TOUPath);

                    
                    // GMTOffset is read as ticks of 100 ns, so 36000000000 becomes a TimeSpan that
                    // prints as 01:00:00.
                    Int64 timeSpan=jobParameters.GMTOffset;
                    TimeSpan tm = new TimeSpan(timeSpan); 

                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQZIP_SummaryPage_GMTOffset") + ": " + tm.ToString());
                    
                    // Also ticks; 9000000000 ticks is 15 minutes and prints as 15, and the long
                    // cast drops any fraction of a minute.
                    TimeSpan ts = new TimeSpan(jobParameters.EnergyRecordDuration);
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQZIP_SummaryPage_RecordDuration") + ": "+ (long)ts.TotalMinutes);

                    if(!string.IsNullOrEmpty(jobParameters.Prefix))
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQZIP_SummaryPage_Prefix") + ": "+ jobParameters.Prefix);
                    }

                    if(!string.IsNullOrEmpty(jobParameters.DataRootDirectory))
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQZIP_SummaryPage_DataRootDirectory") + ": "+ jobParameters.DataRootDirectory);
                    }


                    // The heading appears once if any of the three notification methods is
                    // enabled.
                    if(jobParameters.isMail || jobParameters.isSMS || jobParameters.isPopup)
                    {
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_NotificationSettings")+":");
                        sb.AppendLine();
                    }

                    if(jobParameters.isMail)
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_EmailMethod") + ":");
                        // Each address is prefixed with ", " and Substring(2) strips the first
                        // separator, so a and b become "a, b". With an empty list, Substring(2)
                        // throws, and the catch below ends the summary there.
                        string emailsArray = string.Empty;
                        foreach (string email in jobParameters.MailAddresses)
                            emailsArray += ", " + email;
                        emailsArray = emailsArray.Substring(2);
                        sb.AppendLine(emailsArray);
                    }
                    if(jobParameters.isSMS)
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_SMSMethod") + ":");
                        // Same joining as for e-mail; an empty phone list also throws and stops
                        // the text at this point.
                        string phonesArray = string.Empty;
                        foreach (string phone in jobParameters.SMSPhones)
                            phonesArray += ", " + phone;
                        phonesArray = phonesArray.Substring(2);
                        sb.AppendLine(phonesArray);
                    }
                    if(jobParameters.isPopup)
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_PopupSelected"));
                    }
                
            }
            catch
            {
                // The exception is not rethrown, so the caller still gets the StringBuilder
                // contents gathered before the failure.
                Globals.Log.Report(LogType.Error, "An unexpected error occurred in Energy report wizard while trying to write summary.", "system");
            }
            return(sb.ToString());
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not from a
            // finalizer, before the base page cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
