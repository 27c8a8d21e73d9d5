/*
 * Picks a translated caption for a parameter selector. It gives Charge when the bound value parses
 * as EnergyParameterType.Charges, Phase for any other parsed value, and a combined Phase/Charge
 * caption otherwise. Each text has an English fallback.
 */
using FENROBEX.Data.EnergyModule;
using FENROBEX.Translator;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.EnergyModule.Converters
{
    public class SelectredParameterToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Default kept when the value is null or does not parse.
            String Result = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_Widget_ChargesOrPhases", "Phase/Charge");
            if (value != null)
            {
                EnergyParameterType energyParameterType;
                // Parsing the ToString text accepts the enum itself or its name. A numeric string
                // such as "7" also parses even if undefined, and so yields Phase.
                if (Enum.TryParse(value.ToString(), out energyParameterType))
                {
                    if (energyParameterType == EnergyParameterType.Charges)
                    {
                        Result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Charge", "Charge");
                    }
                    else
                    {
                        Result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_PhaseCaption", "Phase");
                    }
                }
            }
            return Result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
