// Written from their callers (the job wizards: COMTRADE, PQDIF, PQZIP, notification, report, energy and device
// update jobs; the original pages are not in the sources): the job wizard pages that the wizards share. Each page
// takes the job's current values through InitializePage, gives them back through its properties and checks
// them in ValidateData.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    /// <summary>
    /// What a job's data covers: the names the site's export jobs parse (DataContextEnum).
    /// </summary>
    public enum JobDataContext
    {
        WholeTimePeriod = 0,
        EventsOnly = 1,
        WholeTimePeriodAndEvents = 2,
        EventBasedJob = 3
    }

    /// <summary>
    /// The base of the pages below: a title and rows of a label and an editor.
    /// </summary>
    public class ucJobPageFieldsBase : ucWizardPageBase
    {
        protected LabelControl lblDescription;
        private TableLayoutPanel tblFields;

        public ucJobPageFieldsBase()
        {
            lblDescription = new LabelControl();
            lblDescription.Dock = DockStyle.Top;
            tblFields = new TableLayoutPanel();
            tblFields.Dock = DockStyle.Fill;
            tblFields.ColumnCount = 2;
            tblFields.AutoScroll = true;
            pnlFill.Controls.Add(tblFields);
            pnlFill.Controls.Add(lblDescription);
        }

        protected LabelControl AddField(Control editor)
        {
            LabelControl label = new LabelControl();
            editor.Dock = DockStyle.Fill;
            tblFields.Controls.Add(label, 0, tblFields.RowCount);
            tblFields.Controls.Add(editor, 1, tblFields.RowCount);
            tblFields.RowCount++;
            return label;
        }

        protected bool ShowError(string key)
        {
            MessageBox.Show(this, LanguageManager.Translate(key), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }

    /// <summary>
    /// The job's name and type. The type is picked only for a new job (the job type selector).
    /// </summary>
    public class ucJobPageJobTypeAndName : ucJobPageFieldsBase
    {
        private TextEdit txtJobName;
        private ComboBox cboJobType;
        private LabelControl lblJobName;
        private LabelControl lblJobType;
        private SolsaVelRecord _Component;

        public ucJobPageJobTypeAndName()
        {
            txtJobName = new TextEdit();
            txtJobName.EditValueChanged += (s, e) => NotifyChangeMade(JobName);
            cboJobType = new ComboBox();
            cboJobType.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (JobType type in Enum.GetValues(typeof(JobType)))
                cboJobType.Items.Add(type);
            lblJobName = AddField(txtJobName);
            lblJobType = AddField(cboJobType);
        }

        public string JobName
        {
            get { return (txtJobName.Text ?? string.Empty).Trim(); }
        }

        public JobType? JobEnumType
        {
            get { return cboJobType.SelectedItem as JobType?; }
        }

        /// <summary>The component the job is made on.</summary>
        public void LoadData(SolsaVelRecord component)
        {
            _Component = component;
        }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardJob_CommonPages_JobTypeAndName");
            lblJobName.Text = LanguageManager.Translate("WizardJob_PageJobTypeAndName_JobName") + ":";
            lblJobType.Text = LanguageManager.Translate("WizardJob_PageJobTypeAndName_JobType") + ":";
        }

        /// <summary>[0] the job's name, [1] its JobType; the type can no longer be changed.</summary>
        public override void InitializePage(params object[] parameters)
        {
            txtJobName.Text = (string)parameters[0];
            if (parameters.Length > 1 && parameters[1] is JobType)
                cboJobType.SelectedItem = (JobType)parameters[1];
            cboJobType.Enabled = false;
        }

        public override bool ValidateData()
        {
            if (JobName.Length == 0)
                return ShowError("WizardJob_PageJobTypeAndName_NameErrorMsg");
            if (JobEnumType == null)
                return ShowError("WizardJob_PageJobTypeAndName_TypeErrorMsg");
            return true;
        }
    }

    /// <summary>
    /// Who the job notifies (e-mail addresses and phone numbers, one a line) and how.
    /// </summary>
    public class ucJobPageNotification : ucJobPageFieldsBase
    {
        private CheckEdit chkEmail;
        private CheckEdit chkSMS;
        private CheckEdit chkPopup;
        private MemoEdit meEmails;
        private MemoEdit mePhones;
        private LabelControl lblEmails;
        private LabelControl lblPhones;

        public ucJobPageNotification()
        {
            chkEmail = new CheckEdit();
            chkSMS = new CheckEdit();
            chkPopup = new CheckEdit();
            meEmails = new MemoEdit();
            mePhones = new MemoEdit();
            AddField(chkEmail);
            lblEmails = AddField(meEmails);
            AddField(chkSMS);
            lblPhones = AddField(mePhones);
            AddField(chkPopup);
        }

        /// <summary>When true, at least one way of notifying must be chosen.</summary>
        public bool IsNotificationMandatory { get; set; }

        public bool IsEmailEnabled { get { return chkEmail.Checked; } }
        public bool IsSMSEnabled { get { return chkSMS.Checked; } }
        public bool IsPopupEnabled { get { return chkPopup.Checked; } }

        public List<string> Emails { get { return Lines(meEmails); } }
        public List<string> Phones { get { return Lines(mePhones); } }

        private static List<string> Lines(MemoEdit memo)
        {
            List<string> lines = new List<string>();
            foreach (string line in (memo.Text ?? string.Empty).Split(new[] { '\r', '\n', ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                if (line.Trim().Length > 0) lines.Add(line.Trim());
            return lines;
        }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardJob_CommonPages_JobNotification");
            chkEmail.Text = LanguageManager.Translate("WizardJob_PageNotification_CheckBox_Email");
            chkSMS.Text = LanguageManager.Translate("WizardJob_PageNotification_CheckBox_SMS");
            chkPopup.Text = LanguageManager.Translate("WizardJob_PageNotification_CheckBox_Popup");
            lblEmails.Text = LanguageManager.Translate("WizardJob_PageNotification_Emails") + ":";
            lblPhones.Text = LanguageManager.Translate("WizardJob_PageNotification_Phones") + ":";
        }

        /// <summary>[0] the job's parameters (JobParametersBase), or null.</summary>
        public override void InitializePage(params object[] parameters)
        {
            JobParametersBase data = parameters.Length > 0 ? parameters[0] as JobParametersBase : null;
            if (data == null) return;

            chkEmail.Checked = data.isMail;
            chkSMS.Checked = data.isSMS;
            chkPopup.Checked = data.isPopup;
            meEmails.Text = string.Join(Environment.NewLine, data.MailAddresses);
            mePhones.Text = string.Join(Environment.NewLine, data.SMSPhones);
        }

        public override bool ValidateData()
        {
            if (IsNotificationMandatory && !IsEmailEnabled && !IsSMSEnabled && !IsPopupEnabled)
                return ShowError("WizardJob_PageNotification_NoNotificationErrorMsg");
            if (IsEmailEnabled && Emails.Count == 0)
                return ShowError("WizardJob_PageNotification_EmailErrorMsg");
            if (IsSMSEnabled && Phones.Count == 0)
                return ShowError("WizardJob_PageNotification_PhoneErrorMsg");
            return true;
        }
    }

    /// <summary>
    /// Where a job writes its files: the folder and the files' name prefix.
    /// </summary>
    public class ucJobPageOutputPath : ucJobPageFieldsBase
    {
        private TextEdit txtPrefix;
        private TextEdit txtRootDirectory;
        private LabelControl lblPrefix;
        private LabelControl lblRootDirectory;
        private string _ComponentPhysicalName;

        public ucJobPageOutputPath()
        {
            txtPrefix = new TextEdit();
            txtRootDirectory = new TextEdit();
            lblPrefix = AddField(txtPrefix);
            lblRootDirectory = AddField(txtRootDirectory);
        }

        /// <summary>The component the job is made on.</summary>
        public SolsaVelRecord Component { get; set; }

        public string FileNamePrefix
        {
            get { return (txtPrefix.Text ?? string.Empty).Trim(); }
            set { txtPrefix.Text = value; }
        }

        public string DataRootDirectory
        {
            get { return (txtRootDirectory.Text ?? string.Empty).Trim(); }
            set { txtRootDirectory.Text = value; }
        }

        /// <summary>The page is shown for the job's component (its physical name).</summary>
        public void SetPageControls(string componentPhysicalName)
        {
            _ComponentPhysicalName = componentPhysicalName;
        }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardJob_CommonPages_JobOutputPath");
            lblPrefix.Text = LanguageManager.Translate("WizardJob_PageOutputPath_Prefix") + ":";
            lblRootDirectory.Text = LanguageManager.Translate("WizardJob_PageOutputPath_RootDirectory") + ":";
        }

        /// <summary>
        /// [0] the job's parameters (JobParametersBase), or a dictionary with "Prefix" (and
        /// "DataRootDirectory").
        /// </summary>
        public override void InitializePage(params object[] parameters)
        {
            if (parameters.Length == 0) return;

            JobParametersBase data = parameters[0] as JobParametersBase;
            if (data != null)
            {
                FileNamePrefix = data.Prefix;
                DataRootDirectory = data.DataRootDirectory;
                return;
            }

            Dictionary<string, string> values = parameters[0] as Dictionary<string, string>;
            if (values == null) return;
            string value;
            if (values.TryGetValue("Prefix", out value)) FileNamePrefix = value;
            if (values.TryGetValue("DataRootDirectory", out value)) DataRootDirectory = value;
        }

        public override bool ValidateData()
        {
            if (DataRootDirectory.Length == 0)
                return ShowError("WizardJob_PageOutputPath_PathErrorMsg");
            return true;
        }
    }

    /// <summary>
    /// The output of an export job (PQDIF, COMTRADE): its folder, prefix and what its data covers.
    /// </summary>
    public class ucJobPageExportDataBase : ucJobPageOutputPath
    {
        private ComboBox cboDataContext;
        private LabelControl lblDataContext;

        public ucJobPageExportDataBase()
        {
            cboDataContext = new ComboBox();
            cboDataContext.DropDownStyle = ComboBoxStyle.DropDownList;
            lblDataContext = AddField(cboDataContext);
            IsDataContextAvailable = false;
        }

        /// <summary>
        /// Event-triggered jobs export around their events: the data context is theirs to choose;
        /// other jobs export the whole time period.
        /// </summary>
        public bool IsDataContextAvailable
        {
            get { return cboDataContext.Enabled; }
            set
            {
                JobDataContext current = ReportDataContext;
                cboDataContext.Items.Clear();
                if (value)
                {
                    cboDataContext.Items.Add(JobDataContext.EventBasedJob);
                    cboDataContext.Items.Add(JobDataContext.WholeTimePeriod);
                }
                else
                {
                    cboDataContext.Items.Add(JobDataContext.WholeTimePeriod);
                    cboDataContext.Items.Add(JobDataContext.EventsOnly);
                    cboDataContext.Items.Add(JobDataContext.WholeTimePeriodAndEvents);
                }
                cboDataContext.SelectedItem = cboDataContext.Items.Contains(current) ? (object)current : cboDataContext.Items[0];
                cboDataContext.Enabled = value || cboDataContext.Items.Count > 1;
            }
        }

        public JobDataContext ReportDataContext
        {
            get { return cboDataContext.SelectedItem is JobDataContext ? (JobDataContext)cboDataContext.SelectedItem : JobDataContext.WholeTimePeriod; }
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            lblDataContext.Text = LanguageManager.Translate("WizardJob_PageData_DataContext") + ":";
        }

        public override void InitializePage(params object[] parameters)
        {
            base.InitializePage(parameters);
            JobParametersBase data = parameters.Length > 0 ? parameters[0] as JobParametersBase : null;
            JobDataContext context;
            if (data != null && Enum.TryParse(data.DataContext, out context))
            {
                if (!cboDataContext.Items.Contains(context)) cboDataContext.Items.Add(context);
                cboDataContext.SelectedItem = context;
            }
        }
    }

    public class ucJobPagePQDIFData : ucJobPageExportDataBase
    {
        private CheckEdit chkPQViewCompatibility;

        public ucJobPagePQDIFData()
        {
            chkPQViewCompatibility = new CheckEdit();
            chkPQViewCompatibility.Checked = true;
            AddField(chkPQViewCompatibility);
        }

        public bool EnablePQViewCompatability { get { return chkPQViewCompatibility.Checked; } }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            chkPQViewCompatibility.Text = LanguageManager.Translate("WizardJob_PagePQDIFData_CheckBox_PQViewCompatibility");
        }

        public override void InitializePage(params object[] parameters)
        {
            base.InitializePage(parameters);
            JobPQDifParameters data = parameters.Length > 0 ? parameters[0] as JobPQDifParameters : null;
            if (data != null) chkPQViewCompatibility.Checked = data.PQViewCompatibility;
        }
    }

    public class ucJobPageCOMTRADEData : ucJobPageExportDataBase
    {
    }

    /// <summary>
    /// A manual job's fixed time frame (start and end date and time), and for a report whether it
    /// waits for the data.
    /// </summary>
    public class ucJobPageManualSchedule : ucJobPageFieldsBase
    {
        private DateEdit deStart;
        private DateEdit deEnd;
        private CheckEdit chkWaitForData;
        private LabelControl lblStart;
        private LabelControl lblEnd;

        public ucJobPageManualSchedule()
        {
            deStart = new DateEdit();
            deEnd = new DateEdit();
            deStart.DateTime = DateTime.Today.AddDays(-1);
            deEnd.DateTime = DateTime.Today;
            chkWaitForData = new CheckEdit();
            lblStart = AddField(deStart);
            lblEnd = AddField(deEnd);
            AddField(chkWaitForData);
            chkWaitForData.Visible = false;
        }

        public ucRecurrenceBase.OccurrenceType EffectiveOccurenceType { get { return ucRecurrenceBase.OccurrenceType.Fixed; } }
        public DateTime StartDateAndTime { get { return deStart.DateTime; } }
        public DateTime EndDateAndTime { get { return deEnd.DateTime; } }
        public bool WaitForData { get { return chkWaitForData.Checked; } }

        public bool IsWaitForDataVisible
        {
            get { return chkWaitForData.Visible; }
            set { chkWaitForData.Visible = value; }
        }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardJob_CommonPages_JobManualSchedule");
            lblStart.Text = LanguageManager.Translate("WizardJob_PageManualSchedule_Start") + ":";
            lblEnd.Text = LanguageManager.Translate("WizardJob_PageManualSchedule_End") + ":";
            chkWaitForData.Text = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_Checkbox_WaitForData");
        }

        /// <summary>[0] start ticks, [1] end ticks, [2] (reports) wait for data.</summary>
        public override void InitializePage(params object[] parameters)
        {
            if (parameters.Length > 0 && parameters[0] is long && (long)parameters[0] > 0)
                deStart.DateTime = new DateTime((long)parameters[0]);
            if (parameters.Length > 1 && parameters[1] is long && (long)parameters[1] > 0)
                deEnd.DateTime = new DateTime((long)parameters[1]);
            if (parameters.Length > 2 && parameters[2] is bool)
                chkWaitForData.Checked = (bool)parameters[2];
        }

        public override bool ValidateData()
        {
            if (EndDateAndTime <= StartDateAndTime)
                return ShowError("WizardJob_PageManualSchedule_DatesErrorMsg");
            return true;
        }
    }
}
