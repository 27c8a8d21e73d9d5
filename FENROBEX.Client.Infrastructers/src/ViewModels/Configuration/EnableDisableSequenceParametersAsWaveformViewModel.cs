/*
 * A checkbox-style configuration element that remembers the state it was created with and reports
 * whether the current state differs from it. The constructor seeds both Value and InitValue with
 * the same flag, and each IsChecked set recomputes IsChanged against InitValue before storing the
 * new value.
 */
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class EnableDisableSequenceParametersAsWaveformViewModel : IConfigurationElement
    {
        public bool Value;
        public bool InitValue;

        public EnableDisableSequenceParametersAsWaveformViewModel(bool initValue)
        {
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Configuration_Plot_Checkbox_SequencesAsWaveform", "");
            this.Value = initValue;
            this.InitValue = initValue;
        }

        #region IConfigurationElement interface

        public string DisplayName { get; set; }
        public bool IsChecked
        {
            get { return this.Value; }
            set
            {
                try
                {
                    // IsChanged compares only against the starting state, not the previous one, so
                    // toggling back undoes it: with InitValue false, setting true gives IsChanged
                    // true, then setting false gives false again.
                    if (InitValue != value)
                    {
                        IsChanged = true;
                    }
                    else
                    {
                        IsChanged = false;
                    }
                }
                catch (Exception)
                {
                }
                this.Value = value;
            }
        }

        public bool IsInvalid { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsChanged { get; set; }

        #endregion //IConfigurationElement interface
    }
}
