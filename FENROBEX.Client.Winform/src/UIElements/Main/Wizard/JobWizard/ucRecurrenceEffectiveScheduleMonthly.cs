/*
 * Monthly recurrence editor for the job wizard: it hides the inherited end-time fields, loads and
 * returns a start time in ticks and a day of month, and reports each day or start-time change to
 * the base class tagged as Monthly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public partial class ucRecurrenceEffectiveScheduleMonthly : ucRecurrenceEffectiveScheduleTimeBase
    {
        public ucRecurrenceEffectiveScheduleMonthly()
        {
            InitializeComponent();

            lblEndTime.Visible = false;
            teEndTime.Visible = false;
        }

        protected override void OnUILoadLanguage()
        {
            lblMonthDay.Text = 
                LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceMontly_MonthDay") + ":";
            lblStartTime.Text = 
                LanguagePack.Instance.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceMontly_StartTime") + ":";
        }

        #region ucRecurrenceBase 实现
        /// <summary>
        /// parameters[0] must be a boxed long tick count and parameters[1] the day of month,
        /// because unboxing another type throws.
        /// </summary>
        public override void SetValues(params object[] parameters)
        {
            teStartTime.Time = new DateTime((long)parameters[0]);
            seMonthDays.EditValue = parameters[1];
        }

        public override Dictionary<string, object> GetValues()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("monthDay", seMonthDays.EditValue);
            // These are the full DateTime ticks, unlike the change notification, which sends only
            // the time of day.
            dict.Add("startTime", teStartTime.Time.Ticks);

            return dict;
        }

        public override bool ValidateData()
        {
            return true;
        }

        #endregion ucRecurrenceBase 实现

        private void seMonthDays_EditValueChanged(object sender, EventArgs e)
        {
            this.NotifyValueChanged(OccurrenceType.Monthly, "monthDay", seMonthDays.EditValue);
        }

        private void teStartTime_EditValueChanged(object sender, EventArgs e)
        {
            // A start of 08:30, for example, is sent as 8.5 × 36,000,000,000 = 306,000,000,000
            // ticks.
            NotifyValueChanged(OccurrenceType.Monthly, "startTime", teStartTime.Time.TimeOfDay.Ticks);
        }

        private void seMonthDays_Leave(object sender, EventArgs e)
        {
            decimal value = seMonthDays.Value;

            // The limit of 27 matches the spinner's MaxValue. The warning does not change or reset
            // the value.
            if (int.Parse(value.ToString()) > 27)
            {
                MessageBox.Show(this,
                    LanguageManager.Translate("WizardJob_PageJobEffectiveScheduler_ucRecurrenceMontly_ErrorMsg"),
                    null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
