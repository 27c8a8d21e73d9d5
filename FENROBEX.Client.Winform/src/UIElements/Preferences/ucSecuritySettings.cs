/*
 * A preferences panel for choosing one of three SSL security levels, held as the radio group
 * values 0, 1 and 2, with the Low, Medium and High labels beside them. OnUILoadData reads the
 * stored level from application settings and resets change tracking. Changing the selection asks
 * for confirmation once per load, and a cancel reverts the choice. OnUIGetDataToApply packs the
 * changed level into a dictionary. OnApplyData saves that level, sets Globals.SecurityMode and
 * flags a restart. OnUIUpdateApplyResults marks the label as applied and raises
 * eSecurityLevelChanged with the level.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    public partial class ucSecuritySettings : ucPrefConfigBase
    {
        /// <summary>
        /// Control's Constructor
        /// </summary>
        public ucSecuritySettings()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Load UI data from Configuration
            LoadData();
        }

        /// <summary>
        /// Loads UI language
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            // Security Settings
            grpSecurity.Text = LanguageManager.Translate("Preferences_SecuritySettings_Group_Security");
            // The translated text does not carry the trailing colon, so it is appended here,
            // matching the designer's default caption.
            lblDescription.Text = LanguageManager.Translate("Preferences_SecuritySettings_Description") + ":";
            
            // Level
            lblLow.Text = LanguageManager.Translate("Preferences_SecuritySettings_RadioButton_Low");
            lblMedium.Text = LanguageManager.Translate("Preferences_SecuritySettings_RadioButton_Medium");
            lblHigh.Text = LanguageManager.Translate("Preferences_SecuritySettings_RadioButton_High");
        }

        /// <summary>
        /// Gets UI data and translates it to a type appopiriate for use in "Get" worker method
        /// </summary>
        /// <param name="Parameters"></param>
        protected override void OnUIBeforeGetData(Progress Progress, params object[] Parameters)
        {
        }

        /// <summary>
        /// Gets the configuration data managers manage
        /// </summary>
        /// <param name="Parameters"></param>
        /// <returns>Any</returns>
        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            // Whatever the base returns is passed on unchanged; OnUILoadData ignores it and reads
            // the settings directly.
            return base.OnGetData(Progress, Parameters);
        }

        /// <summary>
        /// Translates data gets from data managers to what UI can manage
        /// </summary>
        /// <param name="Parameters"></param>
        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            // Load data into the parameters where possible
            rgSecurityLevel.EditValue = FENROBEX.Client.Winform.Properties.Settings.Default.SecurityLevel;

            // Any stored value other than 0 or 1 is treated as High; for example, 5 selects the
            // High label.
            if ((int)rgSecurityLevel.EditValue == 0)
            {
                SetLabelStatus(lblLow, ucConfigBase.LabelStatus.Default);
            }
            else if ((int)rgSecurityLevel.EditValue == 1)
            {
                SetLabelStatus(lblMedium, ucConfigBase.LabelStatus.Default);
            }
            else
            {
                SetLabelStatus(lblHigh, ucConfigBase.LabelStatus.Default);
            }

            // The assignment above may have registered as a user change, so tracking is cleared
            // and the panel starts unmodified.
            ClearChangedFields();
            IsLocallyChanged = false;

            // Arms the confirmation prompt only now; the field starts true, so no prompt appears
            // before data has been loaded.
            _DisplayedWarningMsg = false;
        }

        /// <summary>
        /// Validates UI data and gets it in a type appopiriate for Apply worker method
        /// </summary>
        /// <returns>Dictionary<object, object>(Key/Value)</returns>
        protected override Dictionary<object, object> OnUIGetDataToApply()
        {
            // Only fields flagged through SetFieldChanged appear here; with no changes the
            // returned dictionary is empty.
            ICollection<string> changedFields = GetChangedFields();
            Dictionary<object, object> retValues = new Dictionary<object, object>();

            foreach (string field in changedFields)
            {
                switch (field)
                {
                    // SecurityLevel is the only field this panel handles; any other name is
                    // skipped.
                    case "SecurityLevel":

                        retValues.Add("SecurityLevel", rgSecurityLevel.EditValue);
                        break;
                }
            }

            return retValues;
        }

        /// <summary>
        /// Applies data
        /// </summary>
        /// <param name="DataToApply"></param>
        protected override Dictionary<object, object> OnApplyData(Dictionary<object, object> DataToApply)
        {
            // A null input returns null without saving settings, changing the security mode or
            // flagging a restart.
            if (DataToApply == null)
            {
                return null;
            }

            // Enumerate the Dictionary
            foreach (KeyValuePair<object, object> pair in DataToApply)
            {
                // The informed Data will be our key on a switch
                switch ((string)pair.Key)
                {
                    case "SecurityLevel":

                        // If the value cannot be converted to an int, the exception is swallowed
                        // and the previous setting stays in place, but Save and the mode mapping
                        // below still run.
                        try
                        {
                            FENROBEX.Client.Winform.Properties.Settings.Default["SecurityLevel"] = Convert.ToInt32(pair.Value);
                        }
                        catch
                        { }
                        break;
                }
            }

            // Commit changes
            FENROBEX.Client.Winform.Properties.Settings.Default.Save();

            // Mirrors the radio group ordering: 0 gives Low, 1 gives Medium, and anything else
            // gives High.
            if (FENROBEX.Client.Winform.Properties.Settings.Default.SecurityLevel == 0)
                Globals.SecurityMode = FENROBEX.Server.Common.Security.SecurityMode.Low;
            else if (FENROBEX.Client.Winform.Properties.Settings.Default.SecurityLevel == 1)
                Globals.SecurityMode = FENROBEX.Server.Common.Security.SecurityMode.Medium;
            else
                Globals.SecurityMode = FENROBEX.Server.Common.Security.SecurityMode.High;

            // The new mode is stored globally but is not applied to the running session here, so a
            // restart is flagged.
            Globals.RestartRequired = true;

            return DataToApply;
        }

        /// <summary>
        /// Processes the results of the Apply method converting it to UI style (labels)
        /// </summary>
        /// <param name="AppliedOk"></param>
        /// <param name="Errors"></param>
        protected override void OnUIUpdateApplyResults(List<object> AppliedOk, List<object> Errors)
        {
            // Enumerate our applied fields
            foreach (string field in AppliedOk)
            {
                // Switch on these fields
                switch (field)
                {
                    case "SecurityLevel":

                        // The same 0/1/other split as at load time picks the label and the level
                        // number reported to subscribers.
                        if ((int)rgSecurityLevel.EditValue == 0)
                        {
                            SetFielApplied("SecurityLevel", lblLow);
                            NotifySecurityLevelChanged(0);
                        }
                        else if ((int)rgSecurityLevel.EditValue == 1)
                        {
                            SetFielApplied("SecurityLevel", lblMedium);
                            NotifySecurityLevelChanged(1);
                        }
                        else
                        {
                            SetFielApplied("SecurityLevel", lblHigh);
                            NotifySecurityLevelChanged(2);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Starts true so that no prompt can appear before OnUILoadData resets it to false.
        /// </summary>
        private bool _DisplayedWarningMsg = true;

        private void rgSecurityLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes made while data is being loaded, so they are not recorded
            // as user edits.
            if (IsLoadingData)
            {
                return;
            }

            if (!_DisplayedWarningMsg)
            {
                // The translated message uses '$' as a line separator, and each piece becomes its
                // own line in the dialog.
                string[] msg = LanguageManager.Translate("Preferences_SecuritySettings_SecurityModeChangedMsg").Split('$');
                StringBuilder messageBuilder = new StringBuilder();

                for (var i = 0; i < msg.Length; i++)
                {
                    messageBuilder.AppendLine(msg[i]);
                }

                // Cancel is the default button, so pressing Enter reverts the change.
                DialogResult msgResult = MessageBox.Show(this,
                messageBuilder.ToString(),
                String.Empty,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2);

                if (msgResult == DialogResult.Cancel)
                {
                    // The handler is detached while the old value is restored, so the revert does
                    // not re-enter this method and prompt again. Removal works with a new delegate
                    // instance because delegates compare equal by target and method.
                    this.rgSecurityLevel.SelectedIndexChanged -= new EventHandler(rgSecurityLevel_SelectedIndexChanged);
                    rgSecurityLevel.EditValue = rgSecurityLevel.OldEditValue;
                    this.rgSecurityLevel.SelectedIndexChanged += new EventHandler(rgSecurityLevel_SelectedIndexChanged);

                    return;
                }

                // After one confirmation, later changes are not prompted again until the next data
                // load resets the flag.
                _DisplayedWarningMsg = true;
            }

            // Records the change against the label for the newly selected level, so apply can pick
            // it up.
            if ((int)rgSecurityLevel.EditValue == 0)
            {
                SetFieldChanged("SecurityLevel", lblLow);
            }
            else if ((int)rgSecurityLevel.EditValue == 1)
            {
                SetFieldChanged("SecurityLevel", lblMedium);
            }
            else
            {
                SetFieldChanged("SecurityLevel", lblHigh);
            }
        }

        public delegate void NotifySecurityLevelChanged__delegate(int level);
        public event NotifySecurityLevelChanged__delegate eSecurityLevelChanged;

        /// <summary>
        /// Raising the event with no subscribers would throw, hence the null check.
        /// </summary>
        private void NotifySecurityLevelChanged(int level)
        {
            // Check if subscribers has a method bound 
            if (eSecurityLevelChanged != null)
            {
                // Execute delegates
                eSecurityLevelChanged(level);
            }
        }
    }
}
