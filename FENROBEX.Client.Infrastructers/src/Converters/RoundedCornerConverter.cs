/*
 * Shapes a toolbar button by its position in the bar. By default it returns a CornerRadius that
 * rounds only the outer ends of the bar; with the parameter "margins" it returns a Thickness for
 * the button's spacing instead. Values that are not a ToolBarLocation, or locations without a
 * case, give null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class RoundedCornerConverter : IValueConverter
    {
        #region [Public Methods]

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ToolBarLocation)
            {
                ToolBarLocation loc = (ToolBarLocation)value;
                if (parameter == null || parameter.ToString() != "margins")
                {
                    // CornerRadius takes top-left, top-right, bottom-right, bottom-left, so Left
                    // rounds its two left corners by 6 and Right its two right corners, while None
                    // and Center stay square.
                    switch (loc)
                    {
                        case ToolBarLocation.None:
                            return new CornerRadius(0, 0, 0, 0);
                        case ToolBarLocation.Left:
                            return new CornerRadius(6, 0, 0, 6);
                        case ToolBarLocation.Center:
                            return new CornerRadius(0, 0, 0, 0);
                        case ToolBarLocation.Right:
                            return new CornerRadius(0, 6, 6, 0);
                    }
                }
                else if (parameter.ToString() == "margins")
                {
                    // Thickness takes left, top, right, bottom: Left gets a 10 left margin, and
                    // Left, Center and Right all get a 6 bottom margin, while None gets none.
                    switch (loc)
                    {
                        case ToolBarLocation.None:
                            return new Thickness(0);
                        case ToolBarLocation.Left:
                            return new Thickness(10, 0, 0, 6);
                        case ToolBarLocation.Center:
                        case ToolBarLocation.Right:
                            return new Thickness(0, 0, 0, 6);
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //Public Methods
    }
}
