/*
 * Decides whether a message window button is shown, given the window's button type as the value
 * and the button's name as the converter parameter; every case not matched below yields Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class MessageWindowButtonTypeVisibilityConverter : IValueConverter
    {
        #region [Public Methods]

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility retval = Visibility.Collapsed;
            // The parameter must be a string or null; any other type makes this cast throw.
            string param = (string)parameter;
            if (value != null)
            {
                // Values are compared by their ToString text, so a bound string such as "YesNo"
                // matches as well as the enum value; YesNo and OKCancel both show YesOkButton and
                // NoCancelButton, and any other non-null type shows only OkButton.
                if (value.ToString() == MessageWindowButtonType.YesNo.ToString())
                {
                    if (param == "YesOkButton" || param == "NoCancelButton")
                    {
                        retval = Visibility.Visible;
                    }
                }
                else if (value.ToString() == MessageWindowButtonType.OKCancel.ToString())
                {
                    if (param == "YesOkButton" || param == "NoCancelButton")
                    {
                        retval = Visibility.Visible;
                    }
                }
                else if (param == "OkButton")
                {
                    retval = Visibility.Visible;
                }
            }
            return retval;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //[Public Methods]
    }
}
