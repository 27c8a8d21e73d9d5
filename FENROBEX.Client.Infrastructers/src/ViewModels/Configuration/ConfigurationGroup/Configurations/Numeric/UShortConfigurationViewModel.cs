/*
 * Edits a configuration value of type ushort as text. ValidateNumericInput returns a translated
 * error message, or null when the text is acceptable. ParseNumericValue applies the same checks to
 * set Value and marks the input invalid when any check fails. Both reject text with a comma, zero
 * when AllowZero is false, and numbers outside the parameter's ushort minimum and maximum, which
 * ValidateIfValueInRange checks.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Globalization;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric
{
    public class UShortConfigurationViewModel : NumericConfigurationParameterViewModel
    {
        public UShortConfigurationViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool allowsZeros = true)
            : base(paramValue, shouldChangedBeIgnored, allowsZeros)
        {
            var ushortValue = paramValue.ConfigurationValue as FENROBEXValue<ushort>;
            if (null != ushortValue)
            {
                NumericValue = ushortValue.Value.ToString();
            }
        }
        protected override string ValidateNumericInput(string numericValue)
        {
            // Under NumberStyles.Any, a culture whose group separator is a comma would read
            // "1,000" as 1000. Checking for a comma first rejects such text outright.
            if (numericValue.Contains(","))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            }
            ushort uValue;
            // Parsing uses the culture from the localization settings.
            if (ushort.TryParse(numericValue, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out uValue))
            {
                if ((uValue == 0) && (!AllowZero))
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                }
                if ((uValue < 0) && (AllowOnlyPositiveValues))
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                }

                if (!ValidateIfValueInRange(uValue))
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueIsNotInRange", "Value isn't in the valid range");
                }

                return null;
            }
            

            short iValue;
            // Text that isn't a ushort gets its own message when it parses as a negative short.
            // For example, "-5" gives the non-negative message, while "-40000" or "abc" fall
            // through to the numeric message.
            if (short.TryParse(numericValue, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out iValue) && iValue < 0)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_GreaterThanZeroMsg", "The value should non-negative");
            }
            return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
        }
        /// <summary>
        /// Every rejected case clears Value and sets IsInvalid. All but the final unparsable case
        /// also call FireErrorUpdateValue with null.
        /// </summary>
        protected override void ParseNumericValue(string numericValue)
        {
            if (numericValue.Contains(","))
            {
                Value = null;
                IsInvalid = true;
                FireErrorUpdateValue(null);
                return;
            }
            ushort uValue;
            if (ushort.TryParse(numericValue, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out uValue))
            {
                if ((uValue == 0) && (!AllowZero))
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }
                if ((uValue < 0) && (AllowOnlyPositiveValues))
                {

                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                if (!ValidateIfValueInRange(uValue))
                {
                    Value = null;
                    IsInvalid = true;
                    FireErrorUpdateValue(null);
                    return;
                }

                // An accepted number is wrapped as a FENROBEXValue<ushort> tagged UINT2.
                Value = new FENROBEXValue<ushort>(uValue, FENROBEXType.UINT2);
                return;
            }
            Value = null;
            IsInvalid = true;
        }

        /// <summary>
        /// Returns true when the parameter has no details, lacks a minimum or a maximum, or has a
        /// bound that isn't a FENROBEXValue&lt;ushort&gt;. Otherwise both bounds are inclusive:
        /// with 1 to 10, the value 10 passes and 11 fails.
        /// </summary>
        protected bool ValidateIfValueInRange(ushort value)
        {
            var inRange = true;
            try
            {
                //first check from parameter settings whether values are defined.
                if (Parameter.Details == null ||
                    Parameter.Details.MinValue == null ||
                    Parameter.Details.MaxValue == null)
                {
                    return true;
                }

                var minVal = Parameter.Details.MinValue as FENROBEXValue<ushort>;
                var maxVal = Parameter.Details.MaxValue as FENROBEXValue<ushort>;
                if ((minVal != null) && (maxVal != null))
                {
                    inRange = ((value >= minVal.Value) && ((value <= maxVal.Value)));
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and the value counts as in range, because inRange keeps
                // its initial true.
                UILoggerUtils.LogException(ex, false);
            }

            return inRange;
        }
    }
}
