/*
 * Edits a float whose display is scaled by parameter code. When the code starts with G3_ACTPWR,
 * G3_REAPWR or G3_APPPWR, the stored number is divided by 1000, and every value is rounded to
 * three decimals for display. The constructor and SetValue both apply this scaling, and SetValue
 * passes the scaled wrapper to the base before rewriting NumericValue itself. Description prefers
 * a translation of a CustomConfiguration's text. Validation and parsing follow the float rules
 * with the configured culture, and ParseNumericValue stores the typed number as REAL4 as it
 * stands.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Globalization;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric
{
    public class G3PQMeasurementConfigurationViewModel : FloatConfigurationViewModel
    {
        /// <summary>
        /// Unlike the float base, shouldChangedBeIgnored defaults to true here.
        /// </summary>
        public G3PQMeasurementConfigurationViewModel(
                        IClientConfigurationParameterAndValue paramValue,
                        bool shouldChangedBeIgnored = true, bool alowsZeros = true) : base(paramValue, shouldChangedBeIgnored, alowsZeros)
        {
            var _cultureTableFormat = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            if (paramValue.ConfigurationValue is FENROBEXValue<float> numeric)
            {
                // Only these three prefixes are scaled: a stored 12345 under such a code is shown
                // as 12.345, while any other code shows 12345.
                if (Parameter.ParameterCode.StartsWith("G3_ACTPWR") || Parameter.ParameterCode.StartsWith("G3_REAPWR") || Parameter.ParameterCode.StartsWith("G3_APPPWR"))
                {
                    // The division writes into the wrapper taken from
                    // paramValue.ConfigurationValue, so that object itself now holds the divided
                    // number.
                    numeric.Value = numeric.Value / 1000;
                }
                // Math.Round takes the double overload here, so 1.23456 becomes 1.235 before it is
                // formatted with the configured culture.
                NumericValue = Math.Round(numeric.Value, 3).ToString(_cultureTableFormat);
            }
        }

        public override string Description
        {
            get
            {
                // The text starts as Parameter.ToString(); a CustomConfiguration's text is then
                // used as both translation key and fallback, so an untranslated key is shown as
                // is.
                var description = Parameter.ToString();

                var custom = Parameter as CustomConfiguration;
                if (custom != null)
                {
                    description = TranslationManager.Instance.TranslateOrSetDefault(custom.ToString(), custom.ToString());
                }

                return description;
            }
        }

        protected override string ValidateNumericInput(string numericValue)
        {
            float tempValue;
            var culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            if (!float.TryParse(numericValue, NumberStyles.Any, culture, out tempValue))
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

            if (tempValue < 0 && AllowOnlyPositiveValues)
            {
                return TranslationManager.Instance.TranslateOrSetDefault(
                    "Inf_InputValidation_ValueShouldBeGreateThanZero",
                    "Value should be greater than 0");
            }

            // This calls the class's own float range check, which hides the base method of the
            // same signature; the typed number is compared directly with the Details bounds.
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
            // Parsing uses NumberStyles.Number while validation uses Any, so text with an exponent
            // can validate yet land in the else branch here.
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

                // The typed text is stored unscaled: for a scaled code, typing 12.345 stores
                // 12.345.
                Value = new FENROBEXValue<float>(tempValue, FENROBEXType.REAL4);
            }
            else
            {
                // Unparsable text clears Value and sets IsInvalid without FireErrorUpdateValue,
                // unlike the zero and sign branches.
                Value = null;
                IsInvalid = true;
            }
        }

        public bool IsIgnoredConf { get; set; }

        public bool IsModelMTranslation { get; set; }

        /// <summary>
        /// Only a float wrapper is handled; any other BaseValue is ignored, with neither
        /// base.SetValue nor a text update. The scaling changes the passed wrapper before
        /// base.SetValue receives it, so the caller's object holds the divided number afterwards.
        /// </summary>
        public override void SetValue(BaseValue value, bool setAsChanged)
        {
            var _cultureTableFormat = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            if (value is FENROBEXValue<float> numeric)
            {
                if (Parameter.ParameterCode.StartsWith("G3_ACTPWR") || Parameter.ParameterCode.StartsWith("G3_REAPWR") || Parameter.ParameterCode.StartsWith("G3_APPPWR"))
                {
                    numeric.Value = numeric.Value / 1000;
                }
                base.SetValue(numeric, setAsChanged);

                // The text is rebuilt after base.SetValue and announced by name. IsChanged is
                // assigned last, so it ends equal to setAsChanged whatever the earlier setters
                // did.
                NumericValue = Math.Round(numeric.Value, 3).ToString(_cultureTableFormat);

                RaisePropertyChanged("NumericValue");
                IsChanged = setAsChanged;
            }
        }

        /// <summary>
        /// Returns true when Details or either bound is null; otherwise it checks inclusively
        /// between MinValue and MaxValue. A non-float bound throws on dereference, the exception is
        /// logged and false is returned.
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
