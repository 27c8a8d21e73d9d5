/*
 * Builds the plain-text summary shown for a report job in the job wizard by overriding the summary
 * hook of ucJobSummaryPage. OnPrintJobData takes a JobRecord and writes its selected templates. It
 * then writes the report type and each report parameter value, followed by the data context, file
 * prefix, root directory, output format and notification settings from the job's
 * JobReportParameters. Text is collected in one StringBuilder, so any section that throws inside
 * the try block leaves the earlier sections in the returned string. The remaining members are the
 * usual designer constructor, disposal and component setup.
 */
using System;
using System.Text;
using System.Collections.Generic;
using FENROBEX.Common;
using FENROBEX.Server.Common;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Reports;
namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobReportWizard
{
	public class ucJobPageReportSummaryPage : ucJobSummaryPage
	{
        #region Constants
        const string REPORT_PREFIX = "Report";
        const string REPORT_PARAMETER_PREFIX = "ReportParameter";
        #endregion

        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Parameterless constructor, as the Windows Forms designer expects; it leaves the page
		/// index and name to the base class defaults.
		/// </summary>
		public ucJobPageReportSummaryPage()
		{
			InitializeComponent();
		}
        /// <summary>
        /// Passes the wizard position and page name to the base page before building the designer
        /// components.
        /// </summary>
        public ucJobPageReportSummaryPage(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns null when obj is not a JobRecord or the job has no report parameters; otherwise
        /// returns the summary text, even if part of it failed.
        /// </summary>
        protected override string OnPrintJobData(object obj)
        {
            JobRecord jobRec = obj as JobRecord;
            if (jobRec == null)
                return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine(LanguageManager.Translate("WizardJob_SummaryPage_SelectedTemplates") + ": ");
            foreach (KeyValuePair<int, String> entry in jobRec.Job.Templates)
            {
                sb.AppendLine(entry.Value);
            }
          
            // Templates are written before this check, so a null JobData discards that text and
            // returns null rather than a partial summary.
            JobReportParameters parameters = (JobReportParameters)jobRec.Job.JobData;
            if (parameters == null)
                return null;

                // Any exception from here on is logged and swallowed, and the method still returns
                // whatever lines were appended before it.
                try
                {
                    sb.AppendLine();
                    // Spaces in the report code become underscores, e.g. "A B C" is shown as
                    // "A_B_C".
                    string reportType = ReplaceSpacesWithUnderscore(parameters.ReportInformation.Code);
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobReport_SummaryPage_ReportType") + ":" + reportType);
                    sb.AppendLine();
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobReport_SummaryPage_ReportParameters") + ":");
                    sb.AppendLine(LanguagePack.Instance.Translate("WizardJobReport_SummaryPage_ReportParametersValues"));
                    sb.AppendLine("===========================");

                    foreach (ReportParamValue paramValue in parameters.ParameterValues)
                    {
                        string addedValue = string.Empty;
                        // Parameter names are matched exactly and case-sensitively; any name not
                        // listed here falls through to its ToString value.
                        if (paramValue.Name == "UTC_OFFSET")
                        {
                            TimeSpan value = (TimeSpan)paramValue.Value;
                            // The offset is shown as two-digit hours and minutes, e.g. a TimeSpan
                            // of 5 hours 30 minutes prints "05:30".
                            addedValue = value.Hours.ToString("D2") + ":" + value.Minutes.ToString("D2");
                        }
                        else if (paramValue.Name == "COMPONENT_PHYSICAL_NAMES_LIST")
                            continue;
                        else if (paramValue.Name == "COMPONENT_VIRTUAL_NAMES_LIST")
                        {
                            addedValue = string.Empty;
                            // A value that is not a List<string> is treated like a missing list,
                            // and the whole parameter line is skipped.
                            List<string> names = paramValue.Value as List<string>;
                            if (names == null)
                                continue;
                            foreach (string str in names)
                            {
                                addedValue += str + ",";
                            }
                            // Joins with a trailing comma that is then trimmed, e.g. ["A","B"]
                            // builds "A,B," and becomes "A,B".
                            addedValue = addedValue.Trim(new[] { ',' });
                        }
                        else
                            addedValue = paramValue.Value.ToString();

                        // The label comes from the translation key "ReportParameter_" plus the
                        // parameter name, e.g. "ReportParameter_UTC_OFFSET", followed by two tabs
                        // and the value.
                        string paramLine = LanguagePack.Instance.Translate(REPORT_PARAMETER_PREFIX + "_" + paramValue.Name) + "\t\t" + addedValue;
                        sb.AppendLine(paramLine);
                    }

                    // The data context is only shown for scheduled jobs; a value other than the
                    // two known ones adds just a blank line.
                    if ((jobRec.Job.TrigType == JobBase.TriggerType.Scheduled) && (!string.IsNullOrEmpty(parameters.DataContext)))
                    {
                        sb.AppendLine();
                        if (parameters.DataContext == "WholeTimePeriod")
                            sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_DataContext") + ": " + LanguageManager.Translate("WizardJobCOMTRADE_COMTRADEDataPage_DataContext_WholeTimePeriod"));
                        else if (parameters.DataContext == "EventsOnly")
                            sb.AppendLine(LanguagePack.Instance.Translate("WizardJobPQDIF_SummaryPage_DataContext") + ": " + LanguageManager.Translate("WizardJobCOMTRADE_COMTRADEDataPage_DataContext_EventsOnly"));
                    }

                    if (!string.IsNullOrEmpty(parameters.Prefix))
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobCOMTRADE_SummaryPage_FileNamePrefix") + ": " + parameters.Prefix);
                    }

                    if (!string.IsNullOrEmpty(parameters.DataRootDirectory))
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobCOMTRADE_SummaryPage_DataRootDirectory") + ": " + parameters.DataRootDirectory);
                    }

                    // Add Outut Format
                    if (!string.IsNullOrEmpty(parameters.ReportOutputFormat))
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobReport_SummaryPage_OutputFormat") + ": " + parameters.ReportOutputFormat);
                    }

                    // The notification heading is written once if any of the three methods is
                    // enabled, ahead of the per-method sections.
                    if ((parameters.isMail) || (parameters.isSMS) || (parameters.isPopup))
                    {
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_NotificationSettings") + ":");
                        sb.AppendLine();
                    }

                    if (parameters.isMail)
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_EmailMethod") + ":");
                        string mailStr = string.Empty;
                        foreach (string mail in parameters.MailAddresses)
                        {
                            // Each address is prefixed with ", ", so ["a","b"] builds ", a, b" and
                            // the Substring(2) below cuts it to "a, b".
                            mailStr = mailStr + ", " + mail;
                        }
                        mailStr = mailStr.Substring(2);
                        sb.AppendLine(mailStr);
                    }

                    if (parameters.isSMS)
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_SMSMethod") + ":");
                        string smsStr = string.Empty;
                        foreach (string sms in parameters.SMSPhones)
                        {
                            // Built the same way as the mail list, e.g. ["1","2"] becomes "1, 2".
                            smsStr = smsStr + ", " + sms;
                        }
                        smsStr = smsStr.Substring(2);
                        sb.AppendLine(smsStr);
                    }

                    if (parameters.isPopup)
                    {
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("WizardJobNotification_PageNotificationSummary_PopupSelected"));
                    }

                }
                catch
                {
                    Globals.Log.Report(LogType.Error, "An error occurred in Report wizard while trying to write summary", "system");
                }


                return sb.ToString();
            }

        /// <summary>
        /// Used only for the report type line; other parameter text is shown unchanged.
        /// </summary>
        private string ReplaceSpacesWithUnderscore(string source)
        {
             string result = source.Replace(" ", "_");
             return result;
        }

        /// <summary>
        /// Standard designer disposal: components is disposed only on an explicit Dispose call,
        /// then the base control cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both constructors call this, so components is always created before the page is shown or
        /// disposed.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
	
}
