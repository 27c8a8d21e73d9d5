/*
 * Edits a 32-bit unsigned integer configuration value. The constructor seeds the text from a
 * stored uint. ValidateNumericInput returns the first failing message among the parse, zero, sign
 * and range checks. ParseNumericValue applies the zero and range rules again before storing a
 * UINT4 value. Text that fails as uint is parsed again as int only to choose a clearer message for
 * negative numbers. Both paths share NumberStyles.Any and the configured culture, so they agree on
 * which text is a number.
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
    public class UIntConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        public UIntConfigurationViewModel(
            IClientConfigurationParameterAndValue paramValue,
            bool shouldChangedBeIgnored = false,
            bool allowsZeros = true)
            : base(paramValue, shouldChangedBeIgnored, allowsZeros)
        {
            if (paramValue.ConfigurationValue is FENROBEXValue<uint> numeric)
            {
                NumericValue = numeric.Value.ToString();
            }
        }

        protected override string ValidateNumericInput(string numericValue)
        {
            uint tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            if (!uint.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
            {
                // check if there is a negative number in the field
                int intTestValue;
                // For example, "-5" fails as uint but parses as int -5 and gets the non-negative
                // message, while "-5000000000" lies beyond int and falls through to the numeric
                // message.
                if (int.TryParse(numericValue, NumberStyles.Any, culture, out intTestValue))
                {
                    if (intTestValue < 0)
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_GreaterThanZeroMsg", "The value should non-negative");
                    }
                }
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric",
                    "Value should be numeric");
            }

            // Zero is refused only when AllowZero is false; the range check still follows for a
            // permitted zero.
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

            // The range check comes last, so a refused zero reports the zero message first.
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
            uint tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // The same style and culture as validation apply, so "-5" fails here and takes the
            // else branch.
            if (uint.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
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

                // An out-of-range number is refused here too, clearing Value and raising the error
                // update.
                if (!ValidateIfValueInRange(tempValue))
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                Value = new FENROBEXValue<uint>(tempValue, FENROBEXType.UINT4);
            }
            else
            {
                // Unparsable text, including a negative number, clears Value and sets IsInvalid
                // without FireErrorUpdateValue.
                Value = null;
                IsInvalid = true;
            }
        }

        /// <summary>
        /// Both bounds must be present for any check; otherwise the result is true. With bounds 1
        /// and 60, 60 passes because only value &gt; max fails, and 0 fails the min test. A
        /// non-uint bound makes the as-cast null, the dereference throws, the exception is logged
        /// and false is returned.
        /// </summary>
        protected bool ValidateIfValueInRange(uint value)
        {
            bool found = false;

            if (Parameter.Details != null && Parameter.Details.MinValue != null && Parameter.Details.MaxValue != null)
            {
                try
                {
                    var mininumValue = Parameter.Details.MinValue as FENROBEXValue<uint>;
                    var maxValue = Parameter.Details.MaxValue as FENROBEXValue<uint>;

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
