/*
 * Produces localized status text for the overview from an OverviewStatus value, with the parameter
 * choosing the message family. Each text is looked up through TranslationManager with an English
 * default. A null or unrecognized parameter, or a status the chosen family does not handle, gives
 * an empty string.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Translator;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.OverviewModule.Converters
{
    class OverviewStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return string.Empty;
            }

            // The parameter is matched exactly and is case-sensitive, so "system" falls through to
            // the empty result.
            string type = parameter as string;
            // Unboxing happens before the parameter is examined, so a null value, or one that is
            // not a status, throws here even for the "Web" family.
            OverviewStatus status = (OverviewStatus)value;

            if (type == "System")
            {
                switch (status)
                {
                    case OverviewStatus.Valid:
                        return TranslationManager.Instance.TranslateOrSetDefault("Overview_Valid_System_Status", "System status : OK");

                    case OverviewStatus.ValidAndRecording:
                        return TranslationManager.Instance.TranslateOrSetDefault("Overview_ValidAndRecording_System_Status", "System status : Recording data");

                    case OverviewStatus.Invalid:
                        return TranslationManager.Instance.TranslateOrSetDefault("Overview_Invalid_System_Status", "System status : Error. (Refer to component log for more information)");

                    default:
                        return string.Empty;
                }
            }

            // The compliance family has no recording case, so ValidAndRecording gives an empty
            // string.
            if (type == "Compliance")
            {
                switch (status)
                {
                    case OverviewStatus.Valid:
                        return TranslationManager.Instance.TranslateOrSetDefault("Overview_Valid_Compliance_Status", "Power quality status : OK");

                    case OverviewStatus.Invalid:
                        return TranslationManager.Instance.TranslateOrSetDefault("Overview_Invalid_Compliance_Status", "Power quality error (Refer to power quality for more information)");

                    default:
                        return string.Empty;
                }
            }

            // The web text does not depend on the status value.
            if (type == "Web")
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Overview_Web_Status", "Open device website");
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
