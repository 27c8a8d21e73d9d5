/*
 * Edits a 64-bit unsigned integer configuration value. The stored ulong seeds the text. Validation
 * returns the first failing message among the parse, zero, sign and range checks, and parsing
 * repeats the zero and range rules before storing a UINT8 value. When text is not a ulong, a
 * second parse as long tells a negative number apart from non-numeric text. Both paths use
 * NumberStyles.Any with the culture from LocalizationSettings.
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
    public class ULongConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        public ULongConfigurationViewModel(
            IClientConfigurationParameterAndValue paramValue,
            bool shouldChangedBeIgnored = false,
            bool alowsZeros = true)
            : base(paramValue, shouldChangedBeIgnored, alowsZeros)
        {
            if (paramValue.ConfigurationValue is FENROBEXValue<ulong> numeric)
            {
                // The text is formatted with the current thread culture, while both text paths
                // parse with the configured culture.
                NumericValue = numeric.Value.ToString();
            }
        }

        protected override string ValidateNumericInput(string numericValue)
        {
            ulong tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            if (!ulong.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
            {
                // check if there is a negative number in the field
                long longTestValue;
                // For example, "-5" parses as long -5 and gets the non-negative message, while
                // "-10000000000000000000" lies beyond long and gets the numeric message.
                if (long.TryParse(numericValue, NumberStyles.Any, culture, out longTestValue))
                {
                    if (longTestValue < 0)
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_GreaterThanZeroMsg", "The value should non-negative");
                    }
                }

                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric",
                    "Value should be numeric");
            }

            // Zero is refused only when AllowZero is false.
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

            // This runs after the zero check, so a refused zero never reaches the range message.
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
            ulong tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // Thousands separators are accepted, so "1,000" in en-US is read as 1000.
            if (ulong.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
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

                // The bounds are applied again here, so an out-of-range number clears Value and
                // raises the error update.
                if (!ValidateIfValueInRange(tempValue))
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                // Reached only after the zero, sign and range checks have passed.
                Value = new FENROBEXValue<ulong>(tempValue, FENROBEXType.UINT8);
            }
            else
            {
                // Unparsable text clears Value and sets IsInvalid without FireErrorUpdateValue.
                Value = null;
                IsInvalid = true;
            }
        }

        /// <summary>
        /// Returns true unless Details and both bounds are present; then the value must lie between
        /// MinValue and MaxValue, inclusive at both ends. With bounds 10 and 20, 20 passes and 21
        /// fails. A bound that is not a ulong wrapper throws on dereference, the exception is
        /// logged and false is returned.
        /// </summary>
        protected bool ValidateIfValueInRange(ulong value)
        {
            bool found = false;

            if (Parameter.Details != null && Parameter.Details.MinValue != null && Parameter.Details.MaxValue != null)
            {
                try
                {
                    var mininumValue = Parameter.Details.MinValue as FENROBEXValue<ulong>;
                    var maxValue = Parameter.Details.MaxValue as FENROBEXValue<ulong>;

                    found = value >= mininumValue.Value &&
                            !(value > maxValue.Value);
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
