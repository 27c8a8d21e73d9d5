/*
 * Turns an item of an ItemsControl into something displayable elsewhere: a TabItem's Tag when it
 * has one, otherwise a rectangle painted with a live VisualBrush of the item's element.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows;

namespace FENROBEX.Client.InvestigationModule.CustomControls
{
    class WrapVisualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // The parameter must be an ItemsControl or the member access throws; when no container
            // exists, the value itself is used if it is a FrameworkElement.
            FrameworkElement visual = (parameter as ItemsControl).ItemContainerGenerator
                      .ContainerFromItem(value) as FrameworkElement ?? value as FrameworkElement ;

            if(visual != null)
            {
                TabItem tabItem = visual as TabItem;
                if (tabItem != null && tabItem.Tag != null)
                    return tabItem.Tag;

                // Sized to the element's current rendered size; Stretch None draws the visual at
                // its own scale instead of fitting it.
                var rectangle = new Rectangle
                {
                    Width = visual.ActualWidth,
                    Height = visual.ActualHeight,
                    Fill = new VisualBrush(visual) { Stretch = Stretch.None },
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                };
                return rectangle;
            }
            // Values that are not elements pass through unchanged.
            return value;
        }
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // The conversion is one-way only.
            throw new NotSupportedException();
        }
    }
}
