/*
 * Maps a connection state to a solid brush for display: gray when not defined, a fixed hex colour
 * when logged in, red for connection, authentication and licence failures, and orange when a
 * server upgrade is required. Anything else passes through unchanged, and conversion back is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ConnectionStateToColorConverter : IValueConverter
    {
        #region [Public Methods]

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ConnectionState)
            {
                ConnectionState state = (ConnectionState)value;
                switch (state)
                {
                    case ConnectionState.NotDefined:
                        return new SolidColorBrush(Colors.Gray);
                    case ConnectionState.LoggedIn:
                        // The hex string is parsed through ColorConverter on every call, so each
                        // conversion builds a new brush.
                        return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#295266"));
                    case ConnectionState.FailToConnect:
                    case ConnectionState.AuthenticationRequired:
                    case ConnectionState.LicenceRequired:
                    case ConnectionState.LicenseExpired:
                    case ConnectionState.LicenseInvalid:
                    case ConnectionState.LicenseUpgradeNeeded:
                        return new SolidColorBrush(Colors.Red);
                    case ConnectionState.ServerUpgradeRequiered:
                        return new SolidColorBrush(Colors.Orange);
                    default:
                        break;
                }
            }
            // Non-ConnectionState inputs and states without a case, including those reaching
            // default, are returned as they came in rather than as a brush, so the binding target
            // receives the raw value.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //Public Methods
    }
}
