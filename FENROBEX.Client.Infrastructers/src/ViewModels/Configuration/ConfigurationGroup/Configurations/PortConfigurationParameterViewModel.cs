/*
 * Validates a string-typed configuration value as a port number. It layers an integer parse and a
 * 0–65535 range check on top of the base validation, then sets the invalid flag from the outcome.
 */
using System;
using FENROBEX.Translator;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations
{
    public class PortConfigurationParameterViewModel : ConfigurationParameterViewModel
    {
        /// <summary>
        /// Highest TCP/UDP port number. The check is inclusive, so 65535 passes and 65536 fails.
        /// </summary>
        private const int MAX_VALID_PORT = 65535;

        public PortConfigurationParameterViewModel(Client.Infrastructers.Data.Configurations.IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false)
            : base(paramValue, shouldChangedBeIgnored)
        {
   
        }


        protected override string ValidateInput(string columnName)
        {
            string errorStatus = base.ValidateInput(columnName);

            // A base error wins and is returned unchanged, before IsInvalid is touched here.
            if (!String.IsNullOrEmpty(errorStatus))
            {
                return errorStatus;
            }

            if (VALUE_FIELD_NAME == columnName)
            {
                // Values of any other type pass this check untouched.
                if (this._value != null && _value.Type == FENROBEXType.STRING)
                {
                    FENROBEXValue<string> tmpValue = this._value as FENROBEXValue<string>;
                    int iport;
                    // Empty text is skipped only when null values are allowed; otherwise empty
                    // text fails the parse and gets the numeric message.
                    if (!this.AllowNullValues || !string.IsNullOrEmpty(tmpValue.Value))
                    {
                        bool conversionStatus = Int32.TryParse(tmpValue.Value, out iport);
                        if (conversionStatus)
                        {
                            // For example, "-1" gets the greater-than-zero message, "70000" the
                            // range message and "abc" the numeric one, while "0" passes.
                            if (iport < 0)
                            {
                                errorStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                            }
                            else
                            {
                                if (iport < 0 || MAX_VALID_PORT < iport)
                                {
                                    errorStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueIsNotInRange", "Value isn't in the valid range");
                                }
                            }
                        }
                        else
                        {
                            errorStatus = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric",
                                "Value should be numeric");
                        }
                    }
                }

            }
            // This runs for every column, so a passing check on another column also clears the
            // flag.
            this.IsInvalid = !string.IsNullOrEmpty(errorStatus);
            return errorStatus;
        }

    }
}
