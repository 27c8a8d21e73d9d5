/*
 * Edits a double-valued configuration parameter as text. The constructor shows the stored double
 * using the number-format culture, and both parsing paths use that same culture.
 * ValidateNumericInput turns typed text into a translated error message, or null when the text is
 * acceptable. ParseNumericValue turns the same text into a REAL8 value, or clears the value and
 * sets IsInvalid. Both run the same checks in the same order: zero when zeros are disallowed, then
 * negatives when only positives are allowed, then the min/max range, so the message shown and the
 * value stored agree.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Globalization;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup
{
    /// <summary>
    /// Represents a double configuration.
    /// </summary>
    public class DoubleConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="paramValue">The configuration input parameter.</param>
        public DoubleConfigurationViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool alowsZeros = true)
            : base(paramValue, shouldChangedBeIgnored, alowsZeros)
        {
            // Check if the value is Double
            var value = paramValue.ConfigurationValue as FENROBEXValue<double>;
            if (value != null)
            {
                // Formatted with the culture from the number-format settings, the same culture
                // used when parsing, so the decimal separator agrees.
                NumericValue = value.Value.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            }
        }

        /// <summary>
        /// Validates the numeric input.
        /// </summary>
        /// <param name="numericValue">The numeric value.</param>
        /// <returns>Validation error message</returns>
        protected override string ValidateNumericInput(string numericValue)
        {
            double parsedParamValue;
            // NumberStyles.Any also accepts group separators, currency symbols, exponents,
            // parentheses and surrounding spaces. For example, "1,5" parses as 1.5 in a culture
            // whose decimal separator is a comma.
            if (double.TryParse(numericValue, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out parsedParamValue))
            {
                // The zero check runs before the range check, so 0 gets the greater-than-zero
                // message even when 0 lies inside min/max. The negative case reuses the same
                // message key.
                if (parsedParamValue == 0 && !AllowZero)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                }

                if (parsedParamValue < 0 && AllowOnlyPositiveValues)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                }

                if (!ValidateIfValueInRange(parsedParamValue))
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueIsNotInRange", "Value isn't in the valid range");
                }
            }
            else
            {
                // Any text that fails to parse lands here, including an empty string.
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            }

            // Null means the input passed every check.
            return null;
        }

        /// <summary>
        /// Parses the numeric value.
        /// </summary>
        /// <param name="numericValue">The numeric value.</param>
        protected override void ParseNumericValue(string numericValue)
        {
            double parsedParamValue;
            if (double.TryParse(numericValue, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out parsedParamValue))
            {
                // These checks mirror ValidateNumericInput in the same order. Each rejection
                // clears Value, sets IsInvalid and reports the error through
                // FireErrorUpdateValue(null).
                if (parsedParamValue == 0 && !AllowZero)
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                if (parsedParamValue < 0 && AllowOnlyPositiveValues)
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                if (!ValidateIfValueInRange(parsedParamValue))
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }
                // Set new value
                Value = new FENROBEXValue<double>(parsedParamValue, FENROBEXType.REAL8);
            }
            else
            {
                // Unparseable text also clears Value and sets IsInvalid, but it does not call
                // FireErrorUpdateValue as the rejections above do.
                Value = null;
                IsInvalid = true;
            }
        }

        /// <summary>
        /// The bounds are inclusive. With min 0 and max 10, 10 passes and 10.5 fails. If a bound is
        /// not a FENROBEXValue&lt;double&gt;, the cast yields null and reading it throws. The
        /// exception is logged, result stays false, and the value is rejected.
        /// </summary>
        protected bool ValidateIfValueInRange(double value)
        {
            bool result = false;

            // If either bound is missing, no range check is done at all, even when the other bound
            // is set.
            if (Parameter.Details == null || Parameter.Details.MinValue == null || Parameter.Details.MaxValue == null)
            {
                return true;
            }

            try
            {
                var minValue = Parameter.Details.MinValue as FENROBEXValue<double>;
                var maxValue = Parameter.Details.MaxValue as FENROBEXValue<double>;

                result = value >= minValue.Value && value <= maxValue.Value;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return result;
        }

    }
}
