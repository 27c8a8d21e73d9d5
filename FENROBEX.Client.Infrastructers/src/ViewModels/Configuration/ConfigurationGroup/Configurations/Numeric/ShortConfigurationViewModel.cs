/*
 * Edits a 16-bit signed configuration parameter as text. ValidateNumericInput and
 * ParseNumericValue both read the text with the configured culture and NumberStyles.Any and apply
 * the zero, sign and range rules in the same order. Validation reports the first failing rule as a
 * translated message, or null when the text is acceptable. Parsing turns the same failures into a
 * null Value with IsInvalid set, and the rules share ValidateIfValueInRange as their limit check.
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
    /// Editor for 16-bit signed parameters; text beyond the range -32768 to 32767 fails to parse
    /// and is reported as not numeric.
    /// </summary>
    public class ShortConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        public ShortConfigurationViewModel(
            IClientConfigurationParameterAndValue paramValue,
            bool shouldChangedBeIgnored = false,
            bool allowsZeros = true)
        :base(paramValue, shouldChangedBeIgnored, allowsZeros)
        {
            // When the configuration value is not a short value, NumericValue is not set here.
            if(paramValue.ConfigurationValue is FENROBEXValue<short> numeric)
            {
                // ToString without a culture argument uses the current thread culture rather than
                // the configured number format used for reading input.
                NumericValue = numeric.Value.ToString();
            }
        }

        protected override string ValidateNumericInput(string numericValue)
        {
            short tempValue;
            // The culture is read again on every call, so a change to the configured number format
            // applies to the next validation.
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // NumberStyles.Any accepts a decimal point but not a fraction, so "3.0" passes while
            // "3.5" fails.
            if (!short.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric",
                    "Value should be numeric");
            }

            // The first failing rule wins; for example "0" with AllowZero false gets the zero
            // message before any limit is checked.
            if (tempValue == 0 && !AllowZero)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero",
                        "Value should be greater than 0");
            }

            // For example "-5" with AllowOnlyPositiveValues true is rejected with the
            // greater-than-zero message; with it false, -5 goes on to the range check.
            if (tempValue < 0 && AllowOnlyPositiveValues)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero",
                        "Value should be greater than 0");
            }

            // For example, with limits 1 and 100, "150" parses as a short but gets the range
            // message here.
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
            short tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // Uses the same style as validation, so "40000" fails both: validation reports it as
            // not numeric and parsing takes the else branch below.
            if (short.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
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

                // Limits are also enforced on parse, so Value only holds in-range numbers.
                if (!ValidateIfValueInRange(tempValue))
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                // This is the only path that leaves Value non-null; every rejection above sets it
                // to null.
                Value = new FENROBEXValue<short>(tempValue, FENROBEXType.INT2);
            }
            else
            {
                // A parse failure marks the model invalid without raising the error update.
                Value = null;
                IsInvalid = true;
            }
        }

        protected bool ValidateIfValueInRange(short value)
        {
            // Starts false so that an exception during the comparison makes the method return
            // false.
            bool found = false;

            // Range checking only applies when both limits are set; otherwise every value passes.
            if (Parameter.Details != null && Parameter.Details.MinValue != null && Parameter.Details.MaxValue != null)
            {
                try
                {
                    // For example MinValue -10 and MaxValue 10 accept -10 through 10 and reject
                    // -11 and 11.
                    var mininumValue = Parameter.Details.MinValue as FENROBEXValue<short>;
                    var maxValue = Parameter.Details.MaxValue as FENROBEXValue<short>;

                    // Both ends are inclusive; a limit of another type causes a logged exception
                    // and a failed check.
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
