/*
 * Keeps a voltage ratio and a current ratio both as typed text and as parsed double values, and
 * validates the text with one shared parser that accepts only positive numbers in the configured
 * culture. Each text edit reparses the text, replaces the parsed value only on success, sets one
 * IsInvalid flag that both ratios share, and raises ValueChanged with the edited parameter as
 * sender. The old values form a baseline. IsChanged compares the current values against it,
 * ApplyNewValues moves it to the current values, and LoadOldValues restores the current values
 * from it. SetIValue and SetVValue replace a value and its text without validating or raising
 * ValueChanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.QuerySettings
{
    /// <summary>
    /// Holds a voltage and a current ratio as text plus parsed values, and tracks whether either
    /// differs from the last applied pair.
    /// </summary>
    public class VToIRationConfigurationViewModel : NotificationObject, IConfigurationElement, IDataErrorInfo
    {
        /// <summary>
        /// Text is stored apart from the parsed values, so rejected input stays on screen while the
        /// parsed value keeps the last good number.
        /// </summary>
        private string _sVvalue;
        private string _sIValue;
        /// <summary>
        /// Baseline values that IsChanged compares against and LoadOldValues restores.
        /// </summary>
        private BaseValue _oldIValue;
        private BaseValue _oldVValue;
        private bool _isEditable;

        public VToIRationConfigurationViewModel(ConfigurationParameterBase iCconf, BaseValue iValue, ConfigurationParameterBase vCconf, BaseValue vValue, bool isEditable)
        {
            IsEditable = isEditable;
            IConfiguration = iCconf;
            VConfiguration = vCconf;
            // A null argument leaves both the current value and the baseline null. If both
            // arguments are null, IsChanged reads false.
            if (iValue != null)
            {
                IValue = iValue;
                _oldIValue = iValue;
            }
            if (vValue != null)
            {
                VValue = vValue;
                _oldVValue = vValue;
            }
            // Text mirrors the old values; a null input leaves its text null.
            this._sVvalue = _oldVValue?.ToString();
            this._sIValue = _oldIValue?.ToString();
        }

        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                _isEditable = value;
                RaisePropertyChanged("IsEditable");
            }
        }

        public ConfigurationParameterBase IConfiguration { get; set; }

        public ConfigurationParameterBase VConfiguration { get; set; }

        public event EventHandler ValueChanged;

        public BaseValue IValue { get; set; }

        public BaseValue VValue { get; set; }

        public string VStringValue
        {
            get
            {
                return this._sVvalue;
            }
            set
            {
                this._sVvalue = value;
                double v;
                string errorString;
                if(this.TryParseValue(value, out v, out errorString))
                {
                    // An unparsable entry keeps the previous parsed value but marks the pair
                    // invalid.
                    this.VValue = new FENROBEXValue<double>(v, FENROBEXType.REAL8);
                    // One flag covers both ratios. If the current text is "abc" (invalid), a later
                    // valid voltage entry such as "2" clears the flag even though the current text
                    // is still bad.
                    this.IsInvalid = false;
                }
                else
                {
                    this.IsInvalid = true;
                }
                // Listeners receive the voltage parameter as sender so they can tell which ratio
                // changed.
                this.FireChange(this.VConfiguration);
                this.RaisePropertyChanged("IsChanged");
                this.RaisePropertyChanged("IsInvalid");
            }
        }

        public string IStringValue
        {
            get
            {
                return this._sIValue;
            }
            set
            {
                this._sIValue = value;
                double v;
                string errorString;
                if (this.TryParseValue(value, out v, out errorString))
                {
                    this.IValue = new FENROBEXValue<double>(v, FENROBEXType.REAL8);
                    this.IsInvalid = false;
                }
                else
                {
                    this.IsInvalid = true;
                }
                // Unlike the voltage setter, this raises no IsChanged or IsInvalid notice.
                this.FireChange(this.IConfiguration);
            }
        }

        public bool IsChanged
        {
            get
            {
                // Both sides missing counts as unchanged; exactly one missing counts as changed.
                if (_oldIValue == null && _oldVValue == null)
                {
                    return false;
                }
                if ((_oldIValue != null && _oldVValue == null) ||
                    (_oldIValue == null && _oldVValue != null))
                {
                    return true;
                }
                
                // Reached only when both old values are set.
                return !_oldIValue.Equals(IValue) || !_oldVValue.Equals(VValue);
               
            }
        }

        public bool IsInvalid { get; set; }

        /// <summary>The error.</summary>
        public string Error
        {
            get
            {
                // There is no object-level error; all messages come from the per-column indexer.
                return null;
            }
        }

        /// <summary>
        /// Validation also refreshes IsInvalid, so the flag tracks whichever column was checked
        /// last.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string errorString = null;
                switch (columnName)
                {
                    case "VStringValue":
                        double parsedVvalue;
                        // The text is parsed again only for the message and the flag; the parsed
                        // number is discarded and VValue is left as it is.
                        bool tmp = this.TryParseValue(this.VStringValue, out parsedVvalue, out errorString);
                        if (tmp)
                        {
                            this.IsInvalid = false;
                        }
                        else
                        {
                            this.IsInvalid = true;
                        }
                        this.RaisePropertyChanged("IsInvalid");
                        break;
                    case "IStringValue":
                        double parsedIvalue;
                        bool tmp2 = this.TryParseValue(this.IStringValue, out parsedIvalue, out errorString);
                        if(tmp2)
                        {
                            this.IsInvalid = false;
                        }
                        else
                        {
                            this.IsInvalid = true;
                        }
                        this.RaisePropertyChanged("IsInvalid");
                        break;
                }
                // Columns other than the two text properties return null and leave IsInvalid
                // untouched.
                return errorString;
            }
        }

        /// <summary>
        /// Accepts only numbers above zero in the configured culture; empty, zero, negative or
        /// non-numeric input fails with a translated message.
        /// </summary>
        private bool TryParseValue(string value, out double parsedVal, out string errorMessage)
        {
            errorMessage = string.Empty;
            // On failure the output stays NaN, and callers ignore it when the result is false.
            parsedVal = double.NaN;
            if (string.IsNullOrEmpty(value))
            {
                errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                return false;
            }

            // NumberStyles.Any also accepts thousands separators, currency symbols, exponents and
            // parentheses. For example, "1,5" in a culture with a comma decimal separator gives
            // 1.5.
            if (double.TryParse(value, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out parsedVal))
            {
                // Zero is rejected along with negatives, so "0" returns "Value should be greater
                // than 0".
                if (parsedVal <= 0)
                {
                    errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                    return false;
                }
                return true;
            }
            errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            return false;
        }

        private void FireChange(ConfigurationParameterBase p)
        {
            // The sender is the parameter that changed, not this view model.
            ValueChanged?.Invoke(p, EventArgs.Empty);
        }


        /// <summary>
        /// Makes the current values the new baseline so IsChanged reads false until the next edit.
        /// </summary>
        internal void ApplyNewValues()
        {
            try
            {
                this._oldIValue = this.IValue;
                this._oldVValue = this.VValue;
                this.RaisePropertyChanged("IsChanged");
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Goes through the string setters, which reparse and fire ValueChanged for both
        /// parameters.
        /// </summary>
        internal void LoadOldValues()
        {
            // The string setters below reparse the restored text. A baseline that was null gives
            // null text, which fails parsing and sets IsInvalid. The current ratio is set last, so
            // its text decides the final flag.
            IValue = this._oldIValue;
            VValue = this._oldVValue;
            VStringValue = VValue?.ToString();
            IStringValue = IValue?.ToString();
            // The string setters do not raise their own property notices, so these explicit raises
            // refresh the bound text.
            RaisePropertyChanged("VStringValue");
            RaisePropertyChanged("IStringValue");
        }

        internal void SetIValue(BaseValue value)
        {
            IValue = value;
            // Writing the field bypasses the setter, so there is no parse, no IsInvalid change and
            // no ValueChanged. The baseline is untouched, so IsChanged may read true afterwards. A
            // null value throws on ToString.
            _sIValue = value.ToString();
            RaisePropertyChanged("IStringValue");
        }
         internal void SetVValue(BaseValue value)
        {
            VValue = value;
            _sVvalue = value.ToString();
            RaisePropertyChanged("VStringValue");
        }
    }
}
