/*
 * Presents a string configuration parameter whose values are time-zone ids, each paired with the
 * display name TimeZoneInfo reports for it. CreateOptionalValues builds the option list from the
 * parameter details. TrySetValue and SetValue wrap the current value the same way, so it carries
 * the readable name. TranslateTimeZone does the lookup and falls back to the raw id.
 * SetUnsetDefaultValueIsRequred fills an empty value with the local zone, or the first option,
 * when a value is required, and clears it otherwise.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup
{
    /// <summary>
    /// Represents TimeZone settings .
    /// </summary>
    public class TimeZoneConfigurationViewModel : ConfigurationParameterViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeZoneConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="paramValue">The configuration input parameter.</param>
        public TimeZoneConfigurationViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false)
            : base(paramValue, shouldChangedBeIgnored, false)
        {
        }

        /// <summary>
        /// Creates the optional values.
        /// </summary>
        protected override void CreateOptionalValues(bool ignoreSort)
        {
            if (Parameter.Details != null)
            {
                if (Parameter.Details != null)
                {
                    // Each entry is handled in its own try. A value that is not a
                    // FENROBEXValue<string> makes the cast null and throws. That entry is logged
                    // and skipped while the others are still added.
                    foreach (var value in Parameter.Details.Values)
                    {
                        try
                        {
                            var timeZoneCode = value as FENROBEXValue<string>;
                            var timeZoneDisplayFormat = this.TranslateTimeZone(timeZoneCode.Value);
                            var timeZone = new FENROBEXValueWithDisplayName<string>(timeZoneCode.Value, timeZoneCode.Type, timeZoneDisplayFormat);

                            OptionalValues.Add(timeZone);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Try to set the value of the configuration parameter.
        /// </summary>
        /// <param name="paramValue">The parameter value.</param>
        /// <param name="onInit">if set to <c>true</c> [on init].</param>
        protected override void TrySetValue(IClientConfigurationParameterAndValue paramValue, bool onInit)
        {
            // A value is taken only if it exists, its type matches the parameter type, and it is
            // not the string NoValue. Otherwise _value keeps what it had.
            if (paramValue.ConfigurationValue != null
                && paramValue.ConfigurationValue.Type == paramValue.ConfigurationParameter.ParameterType
                && !paramValue.ConfigurationValue.Equals(new NoValue(FENROBEXType.STRING)))
            {
                var value = paramValue.ConfigurationValue as FENROBEXValue<string>;
                var timezoneDisplayFormat = this.TranslateTimeZone(value.Value);
                _value = new FENROBEXValueWithDisplayName<string>(value.Value, value.Type, timezoneDisplayFormat);

            }
         
        }

        protected override void SetValue(BaseValue value)
        {
            // After the base stores the value, it is rebuilt so its display name always comes from
            // TranslateTimeZone, whatever name the caller passed. A value that is not a
            // FENROBEXValue<string>, including null, is left as the base stored it.
            base.SetValue(value);
            var timeZoneValue = _value as FENROBEXValue<string>;
            if (timeZoneValue != null)
            {
                var translatedTimeZone = TranslateTimeZone(timeZoneValue.Value);
                _value = new FENROBEXValueWithDisplayName<string>(timeZoneValue.Value, timeZoneValue.Type, translatedTimeZone);
            }
        }

        private string TranslateTimeZone(string timeZoneCode)
        {
            try
            {
                // FindSystemTimeZoneById throws for unknown or null ids. The exception is logged
                // and the id itself is returned, so an unknown id such as "X" displays as "X".
                var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneCode);
                if (timeZoneInfo != null)
                {
                    return timeZoneInfo.DisplayName;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return timeZoneCode;
        }

        internal override void SetUnsetDefaultValueIsRequred(bool set)
        {
            try
            {
                if (set)
                {
                    // A default is applied only when there is no value or the value is the string
                    // NoValue. An existing choice is never overwritten.
                    if (_value == null || _value.Equals(new NoValue(FENROBEXType.STRING)))
                    {
                        TimeZoneInfo zone = TimeZoneInfo.Local;
                        FENROBEXValueWithDisplayName<string> valueToSet = new FENROBEXValueWithDisplayName<string>(zone.Id, FENROBEXType.STRING, zone.DisplayName);

                        if (OptionalValues.Count > 0)
                        {
                            // If no option equals the local zone, the first option is used. With
                            // no options at all, nothing is set.
                            int idx = OptionalValues.IndexOf(valueToSet);
                            if (idx < 0)
                            {
                                idx = 0;
                            }
                            SetNewValue(OptionalValues[idx]);
                        }
                    }
                }
                else
                {
                    // When a value is no longer required, it is cleared through SetNewValue(null).
                    SetNewValue(null);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

    }
}
