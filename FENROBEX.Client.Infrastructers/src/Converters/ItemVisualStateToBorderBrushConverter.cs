/*
 * Gives a border brush for an item's edit state: red for Deleted, white for None, and green for
 * both Added and Changed. Each call builds a new SolidColorBrush from a color name parsed by
 * ColorConverter. Null, a non-ItemVisualState value or an unlisted state leaves the result null,
 * so the border gets no brush.
 */
using System;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Enums;
using System.Reflection.Emit;
using System.Windows.Media;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ItemVisualStateToBorderBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays null unless a case below assigns it; that null is returned for all unmatched
            // input.
            SolidColorBrush returnBrush = null;

            if (value != null && value is ItemVisualState)
            {
                switch ((ItemVisualState)value)
                {
                    case FENROBEX.Client.Infrastructers.Enums.ItemVisualState.Deleted:
                        // ColorConverter.ConvertFromString returns an object, so it is unboxed to
                        // Color before the brush is built; a known color name such as "Red" parses
                        // to that Color.
                        returnBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Red"));
                        break;

                    case FENROBEX.Client.Infrastructers.Enums.ItemVisualState.None:
                        returnBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("White"));
                        break;
                    case FENROBEX.Client.Infrastructers.Enums.ItemVisualState.Added:
                        returnBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Green"));
                        break;
                    case FENROBEX.Client.Infrastructers.Enums.ItemVisualState.Changed:
                        returnBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Green"));
                        break;
                    default:
                        break;
                }
            }
            return returnBrush;
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting a brush back throws.
            throw new NotImplementedException();
        }
    }
}
