/*
 * Displays a device IP configuration value as text, replacing an absent or empty value with the
 * translated "Not defined" label.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class DeviceIPValueViewModel : SimpleConfigurationValueViewModel
    {
        #region Construction

        public DeviceIPValueViewModel(ConfigurationParameterAndValue value) : base(value)
        {
        }

        #endregion

        #region StringValue Property

        /// <summary>
        /// The string value of the device IP.
        /// </summary>
        public override string StringValue
        {
            get
            {
                // A null value object yields the "Not defined" label without calling ToString on
                // anything.
                if (_val.ConfigurationValue == null)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.Common_NotDefined.ToString(),
                        "Not defined");
                }
                else
                {
                    if (_val.ConfigurationValue is NoValue)
                    {
                        TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.Common_NotDefined.ToString(),
                            "Not defined");
                    }

                    var customName = _val.ConfigurationValue.ToString();
                    return customName == "NoValue" || string.IsNullOrEmpty(customName) ? TranslationManager.Instance.TranslateOrSetDefault(StandardTranslationConstants.Common_NotDefined.ToString(),
                            "Not defined") : _val.ConfigurationValue.ToString();
                }
            }
        }
        #endregion
    }
}
