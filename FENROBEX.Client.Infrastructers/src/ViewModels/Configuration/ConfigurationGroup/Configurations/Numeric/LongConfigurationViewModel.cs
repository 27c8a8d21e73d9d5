/*
 * Edits a 64-bit signed configuration parameter as text. ValidateNumericInput turns the text into
 * a translated message, or null when it is acceptable, and ParseNumericValue turns the same text
 * into Value. Both read the text with the configured culture and NumberStyles.Number and apply the
 * zero, sign and range rules in the same order, so text that validates parses to the same long.
 * ValidateIfValueInRange is the limit check they share.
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
    /// <summary>
    /// Editor for 64-bit signed parameters; limits are checked in validation and when parsing.
    /// </summary>
    public class LongConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        public LongConfigurationViewModel(
            IClientConfigurationParameterAndValue paramValue,
            bool shouldChangedBeIgnored = false,
            bool alowsZeros = true)
            : base(paramValue, shouldChangedBeIgnored, alowsZeros)
        {
            // When the configuration value is not a long value, NumericValue is not set here.
            if (paramValue.ConfigurationValue is FENROBEXValue<long> numeric)
            {
                // ToString without a culture argument uses the current thread culture, not the
                // configured number format that validation and parsing read with.
                NumericValue = numeric.Value.ToString();
            }
        }

        protected override string ValidateNumericInput(string numericValue)
        {
            long tempValue;
            // The culture is read again on every call, so a change to the configured number format
            // applies to the next validation.
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // NumberStyles.Number allows sign, thousands separators and a decimal point, but not
            // exponents or currency symbols.
            if (!long.TryParse(numericValue, NumberStyles.Number, culture, out tempValue))
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric",
                    "Value should be numeric");
            }

            // The first failing rule wins; for example "0" with AllowZero false gets the zero
            // message and the range check is never reached.
            if (tempValue == 0 && !AllowZero)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero",
                        "Value should be greater than 0");
            }

            // For example "-5" with AllowOnlyPositiveValues true gets the same message as zero;
            // with it false, -5 goes on to the range check.
            if (tempValue < 0 && AllowOnlyPositiveValues)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero",
                        "Value should be greater than 0");
            }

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
            long tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // Same style and culture as validation, so "1,000" in a culture that uses a comma as
            // group separator gives 1000 in both.
            if (long.TryParse(numericValue, NumberStyles.Number, culture, out tempValue))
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

                // Out-of-range input clears Value and raises the error update, as for the zero and
                // sign rules.
                if (!ValidateIfValueInRange(tempValue))
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                // This is the only path that leaves Value non-null; every rejection above sets it
                // to null.
                Value = new FENROBEXValue<long>(tempValue, FENROBEXType.INT8);
            }
            else
            {
                // A parse failure marks the model invalid without raising the error update.
                Value = null;
                IsInvalid = true;
            }
        }

        protected bool ValidateIfValueInRange(long value)
        {
            // Starts false so that an exception during the comparison makes the method return
            // false rather than true.
            bool found = false;

            // Range checking only applies when both limits are set; otherwise every value passes.
            if (Parameter.Details != null && Parameter.Details.MinValue != null && Parameter.Details.MaxValue != null)
            {
                try
                {
                    // For example MinValue 10 and MaxValue 20 accept 10 through 20 and reject 9
                    // and 21.
                    var mininumValue = Parameter.Details.MinValue as FENROBEXValue<long>;
                    var maxValue = Parameter.Details.MaxValue as FENROBEXValue<long>;

                    // Both ends are inclusive; a limit that is not a long value is logged and the
                    // value fails the check.
                    found = value >= mininumValue.Value && 
                            !(value > maxValue.Value);
                }
                catch (Exception exc)
                {
                    // The exception is logged and not rethrown; the caller only sees false.
                    CommonUI.Utils.UILoggerUtils.LogException(exc);
                }

                return found;
            }

            // For example, with only a MaxValue of 5 set and no MinValue, 1000 still passes.
            return true;
        }
    }
}
