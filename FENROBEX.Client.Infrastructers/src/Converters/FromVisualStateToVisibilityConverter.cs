/*
 * Gives the visibility of one part of a message window for the current visual state. The
 * ConverterParameter text names the part: "Message", "Grid", "Wheel" or "Workspace". A state and
 * part pair that no case handles falls through to Visible. This includes any value that is not a
 * MessageWindowVisualState. Hidden is returned rather than Collapsed, so hidden parts still take
 * up layout space.
 */
using FENROBEX.Client.Infrastructers.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class FromVisualStateToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is MessageWindowVisualState)
            {
                var visualState = (MessageWindowVisualState)value;
                // parameter.ToString() throws when the parameter is null. The part names are
                // compared case-sensitively.
                var visibilityFor = parameter.ToString();

                switch (visualState)
                {
                    // Only Message is hidden in this state. Every other part falls through to
                    // Visible.
                    case MessageWindowVisualState.NotificationsHidden:
                        if (visibilityFor == "Message")
                        {
                            return Visibility.Hidden;
                        }
                        break;

                    // While data loads, the message, grid and wheel show, and the workspace is
                    // hidden.
                    case MessageWindowVisualState.LoadingData:
                        if (visibilityFor == "Message")
                        {
                            return Visibility.Visible;
                        }
                        if (visibilityFor == "Grid")
                        {
                            return Visibility.Visible;
                        }
                        if (visibilityFor == "Wheel")
                        {
                            return Visibility.Visible;
                        }
                        if (visibilityFor == "Workspace")
                        {
                            return Visibility.Hidden;
                        }
                        break;

                    // Both success states show only Workspace. Every other part name, unknown ones
                    // included, gets Hidden.
                    case MessageWindowVisualState.Success:
                    case MessageWindowVisualState.SuccessfulFinish:
                        if (visibilityFor == "Workspace")
                        {
                            return Visibility.Visible;
                        }

                        return Visibility.Hidden;

                    // On failure the wheel is hidden and the message and grid show. Workspace and
                    // any other name fall through to Visible.
                    case MessageWindowVisualState.Fail:
                        if (visibilityFor == "Message")
                        {
                            return Visibility.Visible;
                        }
                        if (visibilityFor == "Grid")
                        {
                            return Visibility.Visible;
                        }
                        if (visibilityFor == "Wheel")
                        {
                            return Visibility.Hidden;
                        }
                        break;
                }
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
