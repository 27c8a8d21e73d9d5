/*
 * Edits a single-precision float configuration value. The constructor formats the stored float
 * with the culture from LocalizationSettings, and both text paths parse with that same culture, so
 * the decimal and group separators match what was shown. ValidateNumericInput checks number form,
 * zero, sign and the Details range in that order, returning the first failing message or null.
 * ParseNumericValue stores a REAL4 value, or clears Value and sets IsInvalid. The caller's zero
 * flag defaults to true and goes straight to the base.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Globalization;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric
{
    public class FloatConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        public FloatConfigurationViewModel(
            IClientConfigurationParameterAndValue paramValue,
            bool shouldChangedBeIgnored = false,
            bool alowsZeros = true) 
            : base(paramValue, shouldChangedBeIgnored, alowsZeros)
        {
            if (paramValue.ConfigurationValue is FENROBEXValue<float> numeric)
            {
                // The starting text uses the configured number format.
                NumericValue = numeric.Value.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            }
        }

        protected override string ValidateNumericInput(string numericValue)
        {
            float tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // NumberStyles.Any accepts white space, currency symbols, exponents and parentheses;
            // with a culture whose decimal separator is a comma, "1,5" parses as 1.5.
            if (!float.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric", 
                    "Value should be numeric");
            }

            // This is an exact comparison, so a small value such as 0.0001 is not treated as zero.
            if (tempValue == 0 && !AllowZero)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero",
                        "Value should be greater than 0");
            }

            if (tempValue < 0 && AllowOnlyPositiveValues)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero",
                        "Value should be greater than 0");
            }

            // The range check runs last, so a zero refused by AllowZero reports the zero message
            // rather than the range message.
            if (!ValidateIfValueInRange(tempValue))
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueIsNotInRange",
                        "Value isn't in the valid range");
            }

            return null;
        }

        protected override void ParseNumericValue(string numericValue)
        {
            float tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // NumberStyles.Number allows a sign, a decimal point, thousands separators and white
            // space, but not an exponent or a currency symbol, so "1e3" does not parse here.
            if (float.TryParse(numericValue, NumberStyles.Number, culture, out tempValue))
            {
                if (tempValue == 0 && !AllowZero)
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                if (tempValue < 0 && AllowOnlyPositiveValues)
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                Value = new FENROBEXValue<float>(tempValue, FENROBEXType.REAL4);
            }
            else
            {
                // Unparsable text clears Value and sets IsInvalid without calling
                // FireErrorUpdateValue.
                Value = null;
                IsInvalid = true;
            }
        }

        /// <summary>
        /// Returns true when Details or either bound is null; otherwise min &lt;= value &lt;= max,
        /// inclusive at both ends. With bounds 0.5 and 10, 10 passes and 10.01 fails, and NaN fails
        /// both comparisons. A bound that is not a float wrapper becomes null, its dereference
        /// throws, the exception is logged and false comes back, so the input is refused.
        /// </summary>
        protected bool ValidateIfValueInRange(float value)
        {
            bool found = false;

            if (Parameter.Details != null && Parameter.Details.MinValue != null && Parameter.Details.MaxValue != null)
            {
                try
                {
                    var mininumValue = Parameter.Details.MinValue as FENROBEXValue<float>;
                    var maxValue = Parameter.Details.MaxValue as FENROBEXValue<float>;
                    
                    found = value >= mininumValue.Value &&
                            value <= maxValue.Value;
                }
                catch (Exception exc)
                {
                    CommonUI.Utils.UILoggerUtils.LogException(exc);
                }
                
                return found;
            }

            return true;
        }
    }
}
