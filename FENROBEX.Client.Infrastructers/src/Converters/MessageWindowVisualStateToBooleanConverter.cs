/*
 * Gives a message window button's enabled state from the window's visual state, with the button
 * name passed as the converter parameter; a null value or an unmatched state leaves the button
 * enabled.
 */
using System;
using System.Windows;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Converters
{
    /// <summary>
    /// Converts the visual state of a message window to a <see cref="bool"/> value, indicating
    /// whether a button of the window should be enabled.
    /// </summary>
    internal class MessageWindowVisualStateToBooleanConverter : IValueConverter
    {
        #region [Public Methods]

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retVal = true;
            string param = (string)parameter;
            if (value != null)
            {
                // While data loads, every button is disabled, whatever the parameter.
                if (value.ToString() == MessageWindowVisualState.LoadingData.ToString())
                {
                    retVal = false;
                }
                else if ((value.ToString() == MessageWindowVisualState.SuccessfulFinish.ToString() && param != null && param != "NoCancelButton" && param != "OkButton") ||
                    (value.ToString() == MessageWindowVisualState.Fail.ToString() && param != null && param != "NoCancelButton" && param != "OkButton"))
                {
                    // After a successful finish or a failure, only NoCancelButton, OkButton and a
                    // null parameter stay enabled, so a named button such as YesOkButton is
                    // disabled.
                    retVal = false;
                }
            }
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //[Public Methods]
    }
}
