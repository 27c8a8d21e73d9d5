/*
 * Builds display text for a combined connection and license state. A logged-in connection with an
 * expired license gets the state description plus a translated expiry notice; any other state gets
 * only the description from EnumHelper.Description. Other non-null input is shown through
 * ToString, and null shows the literal "no value".
 */
using System;
using System.Windows.Data;

using FENROBEX.Client.Infrastructers.Enums;

using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    /// <summary>
    /// Converts the overal state value (<see cref="ConnectionStateAndLicenseStatus"/>) to it's user-friendly string representation.
    /// </summary>
    public class OverallConnectionStateToTranslatedStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This text is returned only when value is null.
            string rv = "no value";

            if (value is ConnectionStateAndLicenseStatus)
            {
                ConnectionStateAndLicenseStatus overallState = value as ConnectionStateAndLicenseStatus;

                if (overallState.ConnectionState == ConnectionState.LoggedIn)
                {
                    if (overallState.IsExpired)
                    {
                        // The ". " separator joins the two parts. If no translation exists for the
                        // key, the result is the state description followed by ". License
                        // expired".
                        rv = EnumHelper.Description(overallState.ConnectionState) + ". ";
                        rv += Translator.TranslationManager.Instance.TranslateOrSetDefault("Inf_LicenseExpiredMsg", "License expired");
                    }
                    else
                    {
                        rv = EnumHelper.Description(overallState.ConnectionState);
                    }
                }
                else
                {
                    // Expiry is checked only when logged in, so in every other state the text
                    // never mentions the license.
                    rv = EnumHelper.Description(overallState.ConnectionState);
                }               
            }
            else if (value != null)
            {
                // A value of another type still produces text instead of null.
                rv = value.ToString();
            }

            return rv;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();         
        }
    }
}
