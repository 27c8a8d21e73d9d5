using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using FENROBEX.CommonUI.ExportWizard.Enums;
namespace FENROBEX.CommonUI.ExportWizard.Converters
{
    /// <summary>
    /// Converter class
    /// Used to convert between left,right,center toolbar location, to corner radius of a border
    /// Also to convert to margin
    /// </summary>
    public class RoundedCornerConverter : IValueConverter
    {
        /// <summary>
        /// Convert method
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without "margins" as the parameter this returns a CornerRadius; with it, a
            // Thickness, so the target property must match.
            if (value is ToolBarLocation)
            {
                // Get the location enum
                ToolBarLocation location = (ToolBarLocation)value;

                // A null parameter also takes the corner-radius branch.
                if (parameter == null || parameter.ToString() != "margins")
                {
                    switch (location)
                    {
                        case ToolBarLocation.None:
                            return new CornerRadius(0, 0, 0, 0);

                        case ToolBarLocation.Left:
                            // Only the outer corners are rounded, so Left, Center and Right pieces
                            // join into one pill shape.
                            return new CornerRadius(6, 0, 0, 6);

                        case ToolBarLocation.Center:
                            return new CornerRadius(0, 0, 0, 0);

                        case ToolBarLocation.Right:
                            return new CornerRadius(0, 6, 6, 0);

                    }
                }
                else if (parameter.ToString() == "margins")
                {
                    switch (location)
                    {
                        // default margins
                        case ToolBarLocation.None:
                            return new Thickness(0);

                        // left to the drag handle
                        case ToolBarLocation.Left:
                            // Left gets an extra 10 on its left edge, and every non-None location
                            // gets 6 at the bottom.
                            return new Thickness(10, 0, 0, 6);
                        case ToolBarLocation.Center:
                        case ToolBarLocation.Right:
                            return new Thickness(0, 0, 0, 6);
                    }
                }
            }
            // A value that isn't a ToolBarLocation, or one not listed in either switch, gives
            // null.
            return null;
        }

        /// <summary>
        /// Convert back: NotImplemented
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
