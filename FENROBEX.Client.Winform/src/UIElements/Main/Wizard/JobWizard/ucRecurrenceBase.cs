// Written from their callers (the job trigger and effective schedule pages, ucRecurrenceWeekly/Monthly,
// ucRecurrenceEffectiveScheduleMonthly, JobScheduleTrigger; the original files are not in the sources): the
// recurrence editors of the job wizard. Each one takes its values through SetValues, gives them back through
// GetValues and reports each change as (occurrence type, key, value) through eNotifyValueChanged.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public class ucRecurrenceBase : ucBase
    {
        public enum OccurrenceType
        {
            Fixed,
            Daily,
            Weekly,
            Monthly
        }

        public delegate void NotifyValueChanged__delegate(OccurrenceType type, params object[] parameters);
        public event NotifyValueChanged__delegate eNotifyValueChanged;

        protected void NotifyValueChanged(OccurrenceType type, params object[] parameters)
        {
            if (eNotifyValueChanged != null)
                eNotifyValueChanged(type, parameters);
        }

        public virtual void SetValues(params object[] parameters)
        {
        }

        public virtual Dictionary<string, object> GetValues()
        {
            return new Dictionary<string, object>();
        }

        public virtual bool ValidateData()
        {
            return true;
        }
    }

    /// <summary>
    /// A recurrence with a start date and a start time above its own panel.
    /// </summary>
    public class ucRecurrenceTimeBase : ucRecurrenceBase
    {
        protected LabelControl lblTitle;
        protected DateEdit deStartDate;
        protected TimeEdit teStartTime;
        protected PanelControl pnlRecurrenceFill;

        public ucRecurrenceTimeBase()
        {
            // Direct children: the derived pages' designers place them and set their order.
            lblTitle = new LabelControl();
            lblTitle.Location = new System.Drawing.Point(3, 8);
            deStartDate = new DateEdit();
            deStartDate.Location = new System.Drawing.Point(40, 4);
            deStartDate.Width = 100;
            teStartTime = new TimeEdit();
            teStartTime.Location = new System.Drawing.Point(146, 4);
            teStartTime.Width = 80;
            pnlRecurrenceFill = new PanelControl();
            pnlRecurrenceFill.Location = new System.Drawing.Point(0, 30);
            pnlRecurrenceFill.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(lblTitle);
            Controls.Add(deStartDate);
            Controls.Add(teStartTime);
            Controls.Add(pnlRecurrenceFill);
        }

        protected override void OnUILoadLanguage()
        {
            lblTitle.Text = LanguageManager.Translate("WizardJob_PageJobTrigger_StartTime") + ":";
        }
    }

    /// <summary>
    /// An effective schedule: a start and an end time above its own panel.
    /// </summary>
    public class ucRecurrenceEffectiveScheduleTimeBase : ucRecurrenceBase
    {
        protected LabelControl lblStartTime;
        protected TimeEdit teStartTime;
        protected LabelControl lblEndTime;
        protected TimeEdit teEndTime;
        protected PanelControl pnlRecurrenceFill;

        public ucRecurrenceEffectiveScheduleTimeBase()
        {
            // Direct children: the derived pages' designers place them and set their order.
            lblStartTime = new LabelControl();
            lblStartTime.Location = new System.Drawing.Point(3, 8);
            teStartTime = new TimeEdit();
            teStartTime.Location = new System.Drawing.Point(80, 4);
            teStartTime.Width = 80;
            lblEndTime = new LabelControl();
            lblEndTime.Location = new System.Drawing.Point(170, 8);
            teEndTime = new TimeEdit();
            teEndTime.Location = new System.Drawing.Point(250, 4);
            teEndTime.Width = 80;
            pnlRecurrenceFill = new PanelControl();
            pnlRecurrenceFill.Location = new System.Drawing.Point(0, 60);
            pnlRecurrenceFill.Size = new System.Drawing.Size(337, 60);
            pnlRecurrenceFill.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(lblStartTime);
            Controls.Add(teStartTime);
            Controls.Add(lblEndTime);
            Controls.Add(teEndTime);
            Controls.Add(pnlRecurrenceFill);
        }

        protected override void OnUILoadLanguage()
        {
            lblStartTime.Text = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_StartTime") + ":";
            lblEndTime.Text = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_EndTime") + ":";
        }
    }

    /// <summary>
    /// A fixed schedule: the job's data is taken as it comes, with no time window to set.
    /// </summary>
    public class ucRecurrenceEffectiveScheduleFixed : ucRecurrenceBase
    {
    }

    /// <summary>
    /// A daily window: from the start time to the end time of today or of yesterday. SetValues takes
    /// start ticks, end ticks and the EffectiveSchedule.
    /// </summary>
    public class ucRecurrenceEffectiveScheduleDaily : ucRecurrenceEffectiveScheduleTimeBase
    {
        protected RadioGroup rgDay;

        public ucRecurrenceEffectiveScheduleDaily()
        {
            rgDay = new RadioGroup();
            rgDay.Dock = DockStyle.Fill;
            rgDay.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem("today", "Today"));
            rgDay.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem("yesterday", "Yesterday"));
            rgDay.SelectedIndex = 0;
            pnlRecurrenceFill.Controls.Add(rgDay);
            rgDay.SelectedIndexChanged += (s, e) => NotifyValueChanged(OccurrenceType.Daily, rgDay.SelectedIndex == 0 ? "today" : "yesterday");
            teStartTime.EditValueChanged += (s, e) => NotifyValueChanged(OccurrenceType.Daily, "startTime", teStartTime.Time.TimeOfDay.Ticks);
            teEndTime.EditValueChanged += (s, e) => NotifyValueChanged(OccurrenceType.Daily, "endTime", teEndTime.Time.TimeOfDay.Ticks);
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            rgDay.Properties.Items[0].Description = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_Today");
            rgDay.Properties.Items[1].Description = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_Yesterday");
        }

        public override void SetValues(params object[] parameters)
        {
            teStartTime.Time = DateTime.Today.AddTicks((long)parameters[0]);
            teEndTime.Time = DateTime.Today.AddTicks((long)parameters[1]);
            rgDay.SelectedIndex = (JobScheduleTrigger.EffectiveSchedule)parameters[2] == JobScheduleTrigger.EffectiveSchedule.Yesterday ? 1 : 0;
        }

        public override Dictionary<string, object> GetValues()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("startTime", teStartTime.Time.TimeOfDay.Ticks);
            dict.Add("endTime", teEndTime.Time.TimeOfDay.Ticks);
            dict.Add("effectiveSchedule", rgDay.SelectedIndex == 1 ? JobScheduleTrigger.EffectiveSchedule.Yesterday : JobScheduleTrigger.EffectiveSchedule.Today);
            return dict;
        }
    }

    /// <summary>
    /// A weekly window: from a start day and time to an end day and time of this week or of the last.
    /// SetValues takes start ticks, end ticks, start DayOfWeek, end DayOfWeek and the EffectiveSchedule.
    /// </summary>
    public class ucRecurrenceEffectiveScheduleWeekly : ucRecurrenceEffectiveScheduleTimeBase
    {
        protected ComboBox cboStartDay;
        protected ComboBox cboEndDay;
        protected RadioGroup rgWeek;

        public ucRecurrenceEffectiveScheduleWeekly()
        {
            FlowLayoutPanel days = new FlowLayoutPanel();
            days.Dock = DockStyle.Top;
            days.Height = 28;
            cboStartDay = new ComboBox();
            cboEndDay = new ComboBox();
            cboStartDay.DropDownStyle = cboEndDay.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (string day in Enum.GetNames(typeof(DayOfWeek)))
            {
                cboStartDay.Items.Add(day);
                cboEndDay.Items.Add(day);
            }
            cboStartDay.SelectedIndex = (int)DayOfWeek.Monday;
            cboEndDay.SelectedIndex = (int)DayOfWeek.Sunday;
            days.Controls.Add(cboStartDay);
            days.Controls.Add(cboEndDay);

            rgWeek = new RadioGroup();
            rgWeek.Dock = DockStyle.Fill;
            rgWeek.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem("thisWeek", "This week"));
            rgWeek.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem("lastWeek", "Last week"));
            rgWeek.SelectedIndex = 0;

            pnlRecurrenceFill.Controls.Add(rgWeek);
            pnlRecurrenceFill.Controls.Add(days);

            cboStartDay.SelectedIndexChanged += (s, e) => NotifyValueChanged(OccurrenceType.Weekly, "startDay", (string)cboStartDay.SelectedItem);
            cboEndDay.SelectedIndexChanged += (s, e) => NotifyValueChanged(OccurrenceType.Weekly, "endDay", (string)cboEndDay.SelectedItem);
            rgWeek.SelectedIndexChanged += (s, e) => NotifyValueChanged(OccurrenceType.Weekly, rgWeek.SelectedIndex == 0 ? "thisWeek" : "lastWeek");
            teStartTime.EditValueChanged += (s, e) => NotifyValueChanged(OccurrenceType.Weekly, "startTime", teStartTime.Time.TimeOfDay.Ticks);
            teEndTime.EditValueChanged += (s, e) => NotifyValueChanged(OccurrenceType.Weekly, "endTime", teEndTime.Time.TimeOfDay.Ticks);
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            rgWeek.Properties.Items[0].Description = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ThisWeek");
            rgWeek.Properties.Items[1].Description = LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_LastWeek");
        }

        public override void SetValues(params object[] parameters)
        {
            teStartTime.Time = DateTime.Today.AddTicks((long)parameters[0]);
            teEndTime.Time = DateTime.Today.AddTicks((long)parameters[1]);
            cboStartDay.SelectedIndex = (int)(DayOfWeek)parameters[2];
            cboEndDay.SelectedIndex = (int)(DayOfWeek)parameters[3];
            rgWeek.SelectedIndex = (JobScheduleTrigger.EffectiveSchedule)parameters[4] == JobScheduleTrigger.EffectiveSchedule.NextWeek ? 1 : 0;
        }

        public override Dictionary<string, object> GetValues()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("startTime", teStartTime.Time.TimeOfDay.Ticks);
            dict.Add("endTime", teEndTime.Time.TimeOfDay.Ticks);
            dict.Add("startDay", (DayOfWeek)cboStartDay.SelectedIndex);
            dict.Add("endDay", (DayOfWeek)cboEndDay.SelectedIndex);
            dict.Add("effectiveSchedule", rgWeek.SelectedIndex == 1 ? JobScheduleTrigger.EffectiveSchedule.NextWeek : JobScheduleTrigger.EffectiveSchedule.ThisWeek);
            return dict;
        }
    }
}
