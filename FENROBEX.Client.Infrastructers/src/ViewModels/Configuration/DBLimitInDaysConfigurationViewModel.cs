/*
 * Edits a day-count limit together with a checkbox, where a stored value of zero means the limit
 * is off. Checking the box when the text is empty seeds the value 1. Unchecking clears the text,
 * and an empty text is parsed as 0. Validation accepts zero only while the box is unchecked. Any
 * other value must be non-negative when only positives are allowed and must fall inside the
 * parameter's bounds.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using System;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric;
using static FENROBEX.CommonUI.Utils.UILoggerUtils;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class DBLimitInDaysConfigurationViewModel : IntConfigurationViewModel
    {
        private bool _isChecked;
        /// <summary>
        /// The box starts checked only when the stored value is an int and is non-zero; a value of
        /// any other type leaves it unchecked.
        /// </summary>
        public DBLimitInDaysConfigurationViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false)
            : base(paramValue, shouldChangedBeIgnored, true)
        {
            if (paramValue.ConfigurationValue is FENROBEXValue<int>)
            {
                if ((paramValue.ConfigurationValue as FENROBEXValue<int>).Value != 0)
                    IsChecked = true;
                else
                    IsChecked = false;
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (!value)
                {
                    // Clearing the text makes ParseNumericValue store 0, which is how switching
                    // off persists the "no limit" value.
                    NumericValue = "";
                }
                else if (value && this.NumericValue == "")
                {
                    SetNewValue(new FENROBEXValue<int>(1, this.Parameter.ParameterType));
                }
                _isChecked = value;
                // Both properties are notified because either branch above may have changed the
                // displayed number.
                RaisePropertyChanged("IsChecked","NumericValue");
            }
        }
        protected override string ValidateNumericInput(string numericValue)
        {
            int tmpValue = 0;
            if (int.TryParse(numericValue,
                System.Globalization.NumberStyles.Any,
                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out tmpValue))
            {
                // Zero is an error only while checked; for example, typing 0 with the box ticked
                // yields the out-of-range message.
                if (tmpValue == 0 && IsChecked)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueIsNotInRange",
                        "Value isn't in the valid range");
                }
                else if (tmpValue == 0 && !IsChecked)
                {
                    return null;
                }
                else if (tmpValue < 0 && AllowOnlyPositiveValues)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                }
                else if (!ValidateIfValueInRange(tmpValue))
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueIsNotInRange",
                        "Value isn't in the valid range");
                else
                    return null;
            }
            else
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            }

        }

        protected override void ParseNumericValue(string numericValue)
        {
            // Maps the empty text left by unchecking to 0, so the base parser never receives an
            // empty string.
            if (numericValue == "") { 
                    base.ParseNumericValue("0");
                return;
            }
            base.ParseNumericValue(numericValue);
        }

        protected override bool ValidateIfValueInRange(int value)
        {
            // With no details, or with neither bound given, no range is enforced.
            if (Parameter.Details is null || (Parameter.Details.MinValue is null && Parameter.Details.MaxValue is null))
            {
                return true;
            }
            try
            {
                FENROBEXValue<int> minValue = this.Parameter.Details.MinValue as FENROBEXValue<int>;
                // The minimum applies only to a non-zero value while checked; for example, with a
                // minimum of 5, the value 3 fails but 0 passes. The maximum below is checked
                // unconditionally.
                if (minValue != null && minValue.Value > value && value != 0 && IsChecked)
                {
                    return false;
                }
                FENROBEXValue<int> maxValue = this.Parameter.Details.MaxValue as FENROBEXValue<int>;
                if (maxValue != null && maxValue.Value < value)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A failure while reading the bounds is logged and the value is then treated as in
                // range.
                LogException(ex);
            }
            if (NumericValue == "0")
            {
                if (IsChecked)
                {
                    return true;
                }
            }

            return true;
        }
    }
}
