/*
 * Edits a one-byte configuration value. The constructor seeds the editable text from a stored
 * byte. ValidateNumericInput turns typed text into a translated message, or null when the text is
 * acceptable. ParseNumericValue turns the same text into a UINT1 value, or clears Value and flags
 * the editor. Both paths parse with byte.TryParse under the current thread culture, so text
 * outside 0 to 255, such as "256" or "-1", is reported as non-numeric. The constructor passes true
 * where the sibling editors pass their zero flag.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric
{
    public class ByteConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        public ByteConfigurationViewModel(
            IClientConfigurationParameterAndValue paramValue,
            bool shouldChangedBeIgnored = false)
            : base(paramValue, shouldChangedBeIgnored, true)
        {
            // Only a stored byte wrapper seeds the text; any other value type leaves NumericValue
            // untouched here.
            if (paramValue.ConfigurationValue is FENROBEXValue<byte> numeric)
            {
                NumericValue = numeric.Value.ToString();
            }
        }

        protected override string ValidateNumericInput(string numericValue)
        {
            if (byte.TryParse(numericValue, out byte tempValue))
            {
                // A zero is refused only when AllowZero is false; otherwise 0 passes like any
                // other byte.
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

                // Null signals acceptable text; this method makes no check against the bounds in
                // Parameter.Details.
                return null;
            }
            else
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeNumeric",
                    "Value should be numeric");
            }
        }

        protected override void ParseNumericValue(string numericValue)
        {
            if (byte.TryParse(numericValue, out byte tempValue))
            {
                if (tempValue == 0 && !AllowZero)
                {
                    // A refused zero clears Value, sets IsInvalid and then calls
                    // FireErrorUpdateValue with null before returning, so no UINT1 value is built.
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

                Value = new FENROBEXValue<byte>(tempValue, FENROBEXType.UINT1);

            }
            else
            {
                // Text that is not a byte (empty, letters, or outside 0 to 255) clears Value as
                // well; here the error update fires before IsInvalid is set.
                Value = null;
                FireErrorUpdateValue(null);
                IsInvalid = true;
            }
        }

        /// <summary>
        /// Returns true when Details or either bound is null. Otherwise it reports whether the
        /// value lies between MinValue and MaxValue, inclusive at both ends: with bounds 10 and
        /// 200, 200 gives true and 201 gives false. If a bound or the value is not a byte wrapper,
        /// the as-cast yields null, the dereference throws, the exception is logged and false is
        /// returned.
        /// </summary>
        protected bool ValidateIfValueInRange(BaseValue value)
        {
            bool found = false;

            if (Parameter.Details != null && Parameter.Details.MinValue != null && Parameter.Details.MaxValue != null)
            {
                try
                {
                    var mininumValue = Parameter.Details.MinValue as FENROBEXValue<byte>;
                    var maxValue = Parameter.Details.MaxValue as FENROBEXValue<byte>;

                    var number = value as FENROBEXValue<byte>;

                    found = number.Value >= mininumValue.Value &&
                            !(number.Value > maxValue.Value);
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
