/*
 * Edits a 32-bit signed integer configuration value. The constructor seeds the text from a stored
 * int, and SetNewValue refreshes the text after the base replaces Value. ValidateNumericInput and
 * ParseNumericValue both parse with NumberStyles.Any and the configured culture and apply the same
 * zero, sign and range rules. Parsing stores an INT4 value, or clears Value, sets IsInvalid and
 * calls FireErrorUpdateValue on each failing branch. The range check is virtual, so a subclass can
 * change the bounds rule used by both paths.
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
    public class IntConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        public IntConfigurationViewModel(
            IClientConfigurationParameterAndValue paramValue,
            bool shouldChangedBeIgnored = false, 
            bool alowsZeros = true
            )
            : base(paramValue, shouldChangedBeIgnored, alowsZeros)
        {
            if (paramValue.ConfigurationValue is FENROBEXValue<int> numeric)
            {
                // The text is formatted with the current thread culture, not the configured
                // culture used when parsing.
                NumericValue = numeric.Value.ToString();
            }
        }

        /// <summary>
        /// The base runs first. If the resulting Value is an int wrapper, NumericValue is rewritten
        /// from it; a null or other Value leaves the previous text in place.
        /// </summary>
        public override void SetNewValue(BaseValue value)
        {
            base.SetNewValue(value);
            if (Value != null && Value is FENROBEXValue<int>)
            {
                var _value = Value as FENROBEXValue<int>;
                NumericValue = ((int)_value.Value).ToString();
            }
        }

        protected override string ValidateNumericInput(string numericValue)
        {
            int tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            // NumberStyles.Any permits thousands separators and a decimal point, but int.TryParse
            // still refuses a nonzero fraction: in en-US, "1,000" gives 1000, "1.0" gives 1 and
            // "1.5" fails.
            if (!int.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric",
                    "Value should be numeric");
            }

            if (tempValue == 0 && !AllowZero)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero",
                        "Value should be greater than 0");
            }

            // Under NumberStyles.Any, parentheses act as a minus sign, so "(5)" reaches this check
            // as -5.
            if (tempValue < 0 && AllowOnlyPositiveValues)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_InputValidation_ValueShouldBeGreateThanZero",
                        "Value should be greater than 0");
            }

            // The range check runs only after the zero and sign checks, so those messages take
            // precedence.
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
            int tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            if (int.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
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

                // Parsing repeats the range check itself, so an out-of-range number clears Value
                // just as a refused zero does.
                if (!ValidateIfValueInRange(tempValue))
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                Value = new FENROBEXValue<int>(tempValue, FENROBEXType.INT4);
            }
            else
            {
                Value = null;
                IsInvalid = true;
                FireErrorUpdateValue(null);
            }
        }

        /// <summary>
        /// Each bound is optional here, unlike in the sibling editors that need both. With only
        /// MaxValue set, max 100 lets 100 pass and refuses 101, and a non-int max lets everything
        /// pass. Otherwise a missing or non-int MinValue or MaxValue simply skips that side. No
        /// Details, or a logged exception, yields true.
        /// </summary>
        protected virtual bool ValidateIfValueInRange(int value)
        {
            if (Parameter.Details != null)
            {
                // A MaxValue without a MinValue is checked on its own.
                if( Parameter.Details.MinValue == null && Parameter.Details.MaxValue != null)
                {
                    var onlyMaxValue = Parameter.Details.MaxValue as FENROBEXValue<int>;
                    return onlyMaxValue == null || onlyMaxValue.Value >= value;
                }
                try
                {
                    var mininumValue = Parameter.Details.MinValue as FENROBEXValue<int>;
                    if (mininumValue != null)
                    {
                        if (mininumValue.Value > value)
                            return false;
                    }

                    var maxValue = Parameter.Details.MaxValue as FENROBEXValue<int>;
                    if (maxValue != null)
                    {
                        if (maxValue.Value < value)
                            return false;
                    }
                }
                catch (Exception exc)
                {
                    CommonUI.Utils.UILoggerUtils.LogException(exc);
                }
            }
            return true;
        }
    }
}
