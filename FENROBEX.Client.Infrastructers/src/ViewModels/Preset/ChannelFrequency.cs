/*
 * Holds one frequency setting and its edit text for a bound view, reporting errors through
 * IDataErrorInfo. Setting FrequencyStr parses it in the current culture and updates Frequency only
 * for a positive number. It then raises UpdateValueEvent with a ConfigurationUpdateArgs for the
 * FREQUENCY parameter, marked invalid unless the text is a positive number. IsInvalid, GetError
 * and the indexer apply the same three checks in the same order: empty, non-numeric, not above
 * zero.
 */
using System;
using System.ComponentModel;

using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Preset
{
    public class ChannelFrequency : BaseNamedViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Text as last typed; the constructor fills it from the initial frequency.
        /// </summary>
        string _strFrequency = string.Empty;

        public event EventHandler<ConfigurationUpdateArgs> UpdateValueEvent;

        /// <summary>
        /// The text is built with ToString in the current culture, the same culture the setter
        /// parses with.
        /// </summary>
        public ChannelFrequency(double frequecy) : base(StandardConfigurationEnum.FREQUENCY.Description())
        {
            this.Frequency = frequecy;
            this._strFrequency = this.Frequency.ToString();
        }

        /// <summary>
        /// Holds the last valid positive frequency; invalid text leaves it unchanged.
        /// </summary>
        public double Frequency { get; set; }

        public string FrequencyStr
        {
            get
            {
                return _strFrequency;
            }
            set
            {
                // Identical text raises no event.
                if (_strFrequency == value)
                {
                    return;
                }

                _strFrequency = value;

                double d_frequency = double.NaN;
                bool isInValid = true;

                if (string.IsNullOrEmpty(value))
                {
                    isInValid = true;
                }

                // On failure TryParse sets d_frequency to 0, so the event for "abc" carries 0; "0"
                // or "-5" parse but stay invalid and leave Frequency as it was.
                if (double.TryParse(_strFrequency, out d_frequency))
                {
                    if (d_frequency <= 0 )
                    {
                        isInValid = true;
                    }
                    else
                    {
                        isInValid = false;
                        Frequency = d_frequency;
                    }
                }

                // Raised only when a handler is subscribed, and raised for invalid text too, with
                // IsInvalid telling the receiver; the value is sent as REAL8.
                if (UpdateValueEvent != null)
                {
                    UpdateValueEvent.Invoke(this,
                        new ConfigurationUpdateArgs(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FREQUENCY),
                        new FENROBEXValue<double>(d_frequency, FENROBEXType.REAL8), false) { IsInvalid =  isInValid });
                }
            }
        }

        internal bool IsInvalid()
        {
            if (string.IsNullOrEmpty(_strFrequency))
                return true;

            double freq;

            if (!double.TryParse(_strFrequency, out freq))
                return true;

            if (freq <= 0)
                return true;

            return false;
        }


        /// <summary>
        /// Runs the same checks as IsInvalid and returns the translated message for the first that
        /// fails, or empty when the text is valid.
        /// </summary>
        internal string GetError()
        {
            if (string.IsNullOrEmpty(_strFrequency))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
            }

            double freq;
            if (!double.TryParse(_strFrequency, out freq))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            }

            if (freq <= 0)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
            }

            return string.Empty;
        }

        /// <summary>
        /// No object-level error is reported; only the per-property indexer gives messages.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Only FrequencyStr is validated; any other name gets an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "FrequencyStr")
                {
                    if (string.IsNullOrEmpty(_strFrequency))
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                    }

                    double freq;
                    if (!double.TryParse(_strFrequency, out freq))
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
                    }

                    if (freq <= 0)
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                    }
                }

                return string.Empty;
            }
        }
    }
}
