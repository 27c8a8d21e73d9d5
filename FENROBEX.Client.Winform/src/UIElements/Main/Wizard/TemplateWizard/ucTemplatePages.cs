// Written from their caller (frmTemplateWizard; the original pages are not in the sources): the event
// template's name, which events' durations trigger it, and its recording properties (high and low resolution
// in samples per second, pre- and post-trigger margins).
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.TemplateWizard
{
    public class ucTemplatePageTempName : ucJobPageFieldsBase
    {
        private TextEdit txtTemplateName;
        private LabelControl lblTemplateName;

        public ucTemplatePageTempName()
        {
            txtTemplateName = new TextEdit();
            txtTemplateName.EditValueChanged += (s, e) => NotifyChangeMade(TemplateName);
            lblTemplateName = AddField(txtTemplateName);
        }

        public string TemplateName { get { return (txtTemplateName.Text ?? string.Empty).Trim(); } }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardTemplate_PageTempName_Title");
            lblTemplateName.Text = LanguageManager.Translate("WizardTemplate_PageTempName_TemplateName") + ":";
        }

        /// <summary>[0] the template's name.</summary>
        public override void InitializePage(params object[] parameters)
        {
            txtTemplateName.Text = (string)parameters[0];
        }

        public override bool ValidateData()
        {
            if (TemplateName.Length == 0)
                return ShowError("WizardTemplate_PageTempName_ErrorMsg");
            return true;
        }
    }

    public class ucTemplatePageEventTriggersSelection : ucJobPageFieldsBase
    {
        private RadioGroup rgDuration;

        public ucTemplatePageEventTriggersSelection()
        {
            rgDuration = new RadioGroup();
            rgDuration.Height = 90;
            foreach (EventDurationLimitation limitation in Enum.GetValues(typeof(EventDurationLimitation)))
                rgDuration.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem(limitation, limitation.ToString()));
            rgDuration.EditValue = EventDurationLimitation.ZeroDuraionAndNonZeroDuration;
            AddField(rgDuration);
        }

        public EventDurationLimitation EventTrigger
        {
            get { return rgDuration.EditValue is EventDurationLimitation ? (EventDurationLimitation)rgDuration.EditValue : EventDurationLimitation.ZeroDuraionAndNonZeroDuration; }
        }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardTemplate_PageEventTriggers_Title");
            foreach (DevExpress.XtraEditors.Controls.RadioGroupItem item in rgDuration.Properties.Items)
                item.Description = LanguageManager.Translate("WizardTemplate_PageEventTriggers_" + item.Value);
        }

        /// <summary>[0] the template's EventDurationLimitation.</summary>
        public override void InitializePage(params object[] parameters)
        {
            rgDuration.EditValue = (EventDurationLimitation)parameters[0];
        }
    }

    public class ucTemplatePageProperties : ucJobPageFieldsBase
    {
        private SpinEdit seHighResolution;
        private SpinEdit seLowResolution;
        private TimeEdit tePreTriggerMargin;
        private TimeEdit tePostTriggerMargin;
        private LabelControl lblHighResolution;
        private LabelControl lblLowResolution;
        private LabelControl lblPreTriggerMargin;
        private LabelControl lblPostTriggerMargin;

        public ucTemplatePageProperties()
        {
            seHighResolution = new SpinEdit();
            seLowResolution = new SpinEdit();
            tePreTriggerMargin = new TimeEdit();
            tePostTriggerMargin = new TimeEdit();
            tePreTriggerMargin.Time = DateTime.Today;
            tePostTriggerMargin.Time = DateTime.Today;
            lblHighResolution = AddField(seHighResolution);
            lblLowResolution = AddField(seLowResolution);
            lblPreTriggerMargin = AddField(tePreTriggerMargin);
            lblPostTriggerMargin = AddField(tePostTriggerMargin);
        }

        public double HighResolution { get { return (double)seHighResolution.Value; } }
        public double LowResolution { get { return (double)seLowResolution.Value; } }
        public TimeSpan PreTriggerMargin { get { return tePreTriggerMargin.Time.TimeOfDay; } }
        public TimeSpan PostTriggerMargin { get { return tePostTriggerMargin.Time.TimeOfDay; } }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardTemplate_PageProperties_Title");
            lblHighResolution.Text = LanguageManager.Translate("WizardTemplate_PageProperties_HighResolution") + ":";
            lblLowResolution.Text = LanguageManager.Translate("WizardTemplate_PageProperties_LowResolution") + ":";
            lblPreTriggerMargin.Text = LanguageManager.Translate("WizardTemplate_PageProperties_PreTriggerMargin") + ":";
            lblPostTriggerMargin.Text = LanguageManager.Translate("WizardTemplate_PageProperties_PostTriggerMargin") + ":";
        }

        /// <summary>[0] high resolution, [1] low resolution, [2] pre-trigger and [3] post-trigger margin.</summary>
        public override void InitializePage(params object[] parameters)
        {
            seHighResolution.Value = Convert.ToDecimal(parameters[0]);
            seLowResolution.Value = Convert.ToDecimal(parameters[1]);
            tePreTriggerMargin.Time = DateTime.Today + (TimeSpan)parameters[2];
            tePostTriggerMargin.Time = DateTime.Today + (TimeSpan)parameters[3];
        }
    }
}
