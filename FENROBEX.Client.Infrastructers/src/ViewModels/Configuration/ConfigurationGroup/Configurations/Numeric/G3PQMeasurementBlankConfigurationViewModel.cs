// IEC 61207-7 Ed. 1, Table 6 (Measurement ranges) allows 0 to be the minimum value for measurand. In this situation it is considered that this parameters should accept some input values.
// Also, for evaluation purposes, some parameters of G3P Measurement related configuration should allow blank values.

using System;
using System.Globalization;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric
{
    /// <summary>
    /// Numeric view model for G3P measurement parameters. It parses and validates float input in
    /// the configured number culture, rejects zero or negative values according to the base class
    /// flags, and checks the value against the parameter's min/max details.
    /// </summary>
    public class G3PQMeasurementBlankConfigurationViewModel : G3PQMeasurementConfigurationViewModel
    {
        /// <summary>
        /// Zeros are allowed by default, and that flag is passed on to the base. When the stored
        /// value isn't a float, the shown text is left as the base set it.
        /// </summary>
        public G3PQMeasurementBlankConfigurationViewModel(Client.Infrastructers.Data.Configurations.IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false, bool alowsZeros = true)
            : base(paramValue, shouldChangedBeIgnored, alowsZeros)
        {
            // Initialize for VTR
            FENROBEXValue<float> val = paramValue.ConfigurationValue as FENROBEXValue<float>;

            if (val != null)
            {
                // The float is shown with the configured number culture, which parsing also uses.
                NumericValue = val.Value.ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
            }
        }

        /// <summary>
        /// Returns null when the text is acceptable, otherwise a translated message. The checks run
        /// in the order zero, negative, range, so with zero disallowed an input of 0 reports the
        /// zero message even if 0 is also out of range.
        /// </summary>
        protected override string ValidateNumericInput(string numericValue)
        {
            float parsedValue;
            bool parsingResult;
            string errorMessage;
            // NumberStyles.Any admits signs, group separators, currency symbols and exponents in
            // the culture's format.
            parsingResult = float.TryParse(numericValue, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out parsedValue);
            if (parsingResult)
            {
                if (parsedValue == 0 && !this.AllowZero)
                {
                    errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                    return errorMessage;
                }
                // For example, -5 fails here only when only positive values are allowed; otherwise
                // it must still pass the range check.
                if (parsedValue < 0 && this.AllowOnlyPositiveValues)
                {
                    errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                    return errorMessage;
                }

                // With min 0 and max 100, the value 100 passes and 100.5 fails, since both bounds
                // are inclusive.
                if (!this.ValidateIfValueInRange(parsedValue))
                {
                    errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueIsNotInRange", "Value isn't in the valid range");
                    return errorMessage;
                }

                return null;
            }
            else
            {
                errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
                return errorMessage;
            }
        }

        /// <summary>
        /// Stores the parsed text as a REAL4 value, or clears Value and marks the input invalid.
        /// Rejections for zero or negative values also fire the error update with null; unparsable
        /// text only clears the value and marks it invalid.
        /// </summary>
        protected override void ParseNumericValue(string numericValue)
        {
            float parsedValue;
            bool parsingResult;
            // NumberStyles.Number accepts signs, a decimal point and group separators, but not
            // currency symbols or exponents.
            parsingResult = float.TryParse(numericValue, NumberStyles.Number, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out parsedValue);
            if (parsingResult)
            {
                if (parsedValue == 0 && !this.AllowZero)
                {
                    this.Value = null;
                    this.IsInvalid = true;
                    this.FireErrorUpdateValue(null);
                    return;
                }
                if (parsedValue < 0 && this.AllowOnlyPositiveValues)
                {
                    this.Value = null;
                    this.IsInvalid = true;
                    this.FireErrorUpdateValue(null);
                    return;
                }
                // Range checking is left to ValidateNumericInput.
                this.Value = new FENROBEXValue<float>(parsedValue, FENROBEXType.REAL4);
                return;
            }
            else
            {
                this.Value = null;
                this.IsInvalid = true;
                return;
            }
        }


        /// <summary>
        /// True when the value lies within the parameter's inclusive min/max, or when the details
        /// or either bound is missing.
        /// </summary>
        protected bool ValidateIfValueInRange(float value)
        {
            bool inRange = false;
            if (Parameter.Details != null && Parameter.Details.MinValue != null && Parameter.Details.MaxValue != null)
            {
                try
                {
                    FENROBEXValue<float> min = Parameter.Details.MinValue as FENROBEXValue<float>;
                    FENROBEXValue<float> max = Parameter.Details.MaxValue as FENROBEXValue<float>;
                    // If either bound isn't a float value, the cast yields null and reading it
                    // throws; the catch then logs the exception and the method reports out of
                    // range.
                    inRange = value >= min.Value && value <= max.Value;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                    return inRange;
                }
            }
            else
            {
                // With no limits defined, any parsed value counts as in range.
                inRange = true;
            }

            return inRange;
        }
    }
}
