/*
 * Chooses the Visibility of wizard step shapes from the step's PageStepType and the shape named by
 * the converter parameter. First shows "right" and "middleLeft", Last shows "left" and
 * "middleRight", and Middle shows everything except the three "middle" names. An unknown parameter
 * name collapses on First and Last but shows on Middle through its default branch. The conversion
 * works in one direction only.
 */
namespace FENROBEX.CommonUI.Converters
{
    using FENROBEX.CommonUI.ViewModels.Wizard;
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class WizardStepPageShapeVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is PageStepType)
            {
                var pageStep = (PageStepType)value;
                if (parameter != null)
                {
                    switch (pageStep)
                    {
                        case PageStepType.First:
                            switch (parameter.ToString())
                            {
                                case "right":
                                    return Visibility.Visible;
                                case "left":
                                    return Visibility.Collapsed;
                                case "middle":
                                    return Visibility.Collapsed;
                                case "middleRight":
                                    return Visibility.Collapsed;
                                case "middleLeft":
                                    return Visibility.Visible;
                                case "horizontalMiddle":
                                    return Visibility.Collapsed;
                            }
                            break;

                        case PageStepType.Last:
                            switch (parameter.ToString())
                            {
                                case "right":
                                    return Visibility.Collapsed;
                                case "left":
                                    return Visibility.Visible;
                                case "middle":
                                    return Visibility.Collapsed;
                                case "middleRight":
                                    return Visibility.Visible;
                                case "middleLeft":
                                    return Visibility.Collapsed;
                                case "horizontalMiddle":
                                    return Visibility.Collapsed;
                            }
                            break;

                        case PageStepType.Middle:
                            switch (parameter.ToString())
                            {
                                // With any non-null parameter, "middle" collapses on all three
                                // handled step types.
                                case "middle":
                                    return Visibility.Collapsed;
                                case "middleRight":
                                    return Visibility.Collapsed;
                                case "middleLeft":
                                    return Visibility.Collapsed;
                                // Covers "right", "left", "horizontalMiddle" and any unrecognised
                                // name.
                                default:
                                    return Visibility.Visible;
                            }
                    }
                }
                else if (pageStep == PageStepType.Middle)
                {
                    // Without a parameter only a Middle step shows; First and Last reach the final
                    // Collapsed.
                    return Visibility.Visible;
                }
            }

            // Reached for a value that is not a PageStepType, for a First or Last parameter that
            // is not listed, for a null parameter on First or Last, and for any step value outside
            // the three handled cases.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws on every call, so a binding that uses this converter can only flow from
            // source to target.
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
