/*
 * A wizard page where the user picks a job's trigger from three radio items: 0 for manual, 1 for
 * schedule and 2 for event. InitializePage selects the given value and, when the job's data is
 * already loaded, disables the items it may not switch to. Each selection change shows a matching
 * description and reports the value to the wizard under the key "trigger". ValidateData only
 * checks that some value is selected.
 */
using static FENROBEX.Client.Winform.Utils.JobBase;
using FENROBEX.Server.Common;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    /*
     * This class's objective is to capture the user's preference for the type of trigger.
     */
    public partial class ucJobPageJobTrigger : ucWizardPageBase
    {
        #region Private variables

        /// <summary>
        /// Set only by the three-argument constructor; the page's current selection is held by
        /// rgTriggerType.
        /// </summary>
        private TriggerType _TriggerType;

        #endregion

        #region Constructors

        /// <summary>
        /// Without index and name arguments the page takes index 2 and a fixed name.
        /// </summary>
        public ucJobPageJobTrigger()
        {
            InitializeComponent();
            rgTriggerType.Focus();
            _PageIndex = 2;
            _PageName = "JobTriggerPage";
        }

        public ucJobPageJobTrigger(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
            rgTriggerType.Focus();
        }

        public ucJobPageJobTrigger(TriggerType triggerType, int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
            rgTriggerType.Focus();
            _TriggerType = triggerType;
        }

        #endregion

        #region Language Translation

        /// <summary>
        /// Captions are replaced by position, so indexes 0, 1 and 2 must stay in the designer's
        /// item order of manual, schedule and event.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguagePack.Instance.Translate("WizardJob_PageJobTrigger_Description");

            rgTriggerType.Properties.Items[0].Description = LanguagePack.Instance.Translate("WizardJob_PageJobTrigger_RadioGroup_Manual");
            rgTriggerType.Properties.Items[1].Description = LanguagePack.Instance.Translate("WizardJob_PageJobTrigger_RadioGroup_Schedule");
            rgTriggerType.Properties.Items[2].Description = LanguagePack.Instance.Translate("WizardJob_PageJobTrigger_RadioGroup_Event");
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Expects parameters[0] to be a boxed int trigger value and parameters[1] to be a bool;
        /// other types make the casts throw.
        /// </summary>
        public override void InitializePage(params object[] parameters)
        {
            // Data bind individual fields
            int triggerType = (int)parameters[0];
            rgTriggerType.EditValue = triggerType;

            bool isDataLoaded = (bool)parameters[1];

            // For loaded data the choice is narrowed: a value of 1 disables only item 2 and shows
            // the schedule text, while 2 disables items 0 and 1; with no loaded data every item
            // stays enabled.
            if (isDataLoaded)
            {
                if (triggerType == 1 || triggerType == 0)
                {
                    rgTriggerType.Properties.Items[2].Enabled = false;
                    if (triggerType == 1)
                        txtTriggerDescription.Text = LanguageManager.Translate("WizardJob_PageJobTrigger_ScheduleDescription");
                    else
                        txtTriggerDescription.Text = LanguageManager.Translate("WizardJob_PageJobTrigger_ManualDescription");
                }
                else if (triggerType == 2)
                {
                    // Event based jobs don't have the option to run on schedule or adhoc.
                    rgTriggerType.Properties.Items[0].Enabled = false;
                    rgTriggerType.Properties.Items[1].Enabled = false;
                    txtTriggerDescription.Text = LanguageManager.Translate("WizardJob_PageJobTrigger_EventDescription");
                }
            }
        }

        /// <summary>
        /// The designer starts EditValue at 0, so this check fails only if the value has been
        /// cleared to null.
        /// </summary>
        public override bool ValidateData()
        {
            bool returnVal = true;

            // Check trigger type
            if (rgTriggerType.EditValue == null)
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("WizardJob_PageJobTrigger_ErrorMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                returnVal = false;
            }

            return returnVal;
        }

        #endregion

        #region Event handlers

        private void rgTriggerType_SelectedIndexChanged(object sender, EventArgs e)
        {
            int triggerTypeIndex = (int)rgTriggerType.EditValue;

            // Values outside 0 to 2 clear the description rather than leaving the previous one
            // showing.
            if (triggerTypeIndex == 2)
                txtTriggerDescription.Text = LanguageManager.Translate("WizardJob_PageJobTrigger_EventDescription");
            else if (triggerTypeIndex == 0)
                txtTriggerDescription.Text = LanguageManager.Translate("WizardJob_PageJobTrigger_ManualDescription");
            else if (triggerTypeIndex == 1)
                txtTriggerDescription.Text = LanguageManager.Translate("WizardJob_PageJobTrigger_ScheduleDescription");
            else
                txtTriggerDescription.Text = string.Empty;

            // Unlike the job data page, the change is reported under the string key "trigger"
            // instead of the page index.
            NotifyChangeMade("trigger", triggerTypeIndex);
        }

        #endregion
    }
}
