/*
 * Maps an OverviewElementType to an icon from the application-wide resources, choosing the
 * selected variant when the converter parameter is the string "Selected". The static constructor
 * runs once before first use. It merges the shared styles dictionary into
 * Application.Current.Resources when "geographicMapIcon" cannot be found, so the keys looked up in
 * Convert can resolve. If that load fails, the error is logged and swallowed, and the later
 * lookups may return null. Unknown element types and values that are not the enum give null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.OverviewModule.Converters
{
    public class MapTypeToImageConverter : IValueConverter
    {
        static MapTypeToImageConverter()
        {
            try
            {
                // Only this one key is probed; its presence stops the dictionary from being merged
                // a second time, and the other icon keys are not checked.
                if (Application.Current.Resources["geographicMapIcon"] == null)
                {
                    LoadResources();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is OverviewElementType)
            {
                bool selected = false;

                // Any other parameter, including null or a string such as "selected" in lower
                // case, leaves the unselected icon.
                if (parameter != null)
                {
                    string stringParam = parameter as string;
                    if (stringParam != null && stringParam == "Selected")
                    {
                        selected = true;
                    }
                }

                switch ((OverviewElementType)value)
                {
                    case OverviewElementType.Geographic:
                        if (selected)
                        {
                            return Application.Current.Resources["geographicMapSelectedIcon"];
                        }
                        return Application.Current.Resources["geographicMapIcon"];

                    case OverviewElementType.ElectricalSchema:
                        if (selected)
                            return Application.Current.Resources["electricalSchemaSelectedIcon"];
                        return Application.Current.Resources["electricalSchemaIcon"];

                    case OverviewElementType.ListOfComponents:
                        if (selected)
                            return Application.Current.Resources["listOfComponentsSelectedIcon"];
                        return Application.Current.Resources["listOfComponentsIcon"];

                    case OverviewElementType.LineDiagram:
                        if (selected)
                            return Application.Current.Resources["lineDiagramSelectedIcon"];
                        return Application.Current.Resources["lineDiagramIcon"];

                    case OverviewElementType.CompensationSystem:
                        if (selected)
                            return Application.Current.Resources["compensationSystemSelectedIcon"];
                        return Application.Current.Resources["compensationSystemIcon"];

                    // An unlisted element type falls through to the null return below.
                    default:
                        break;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Setting Source loads the XAML named by the pack-relative URI in the infrastructure
        /// assembly, and it can throw if that file cannot be read. The static constructor catches
        /// such an exception. Adding the dictionary to MergedDictionaries makes its keys reachable
        /// through the Application.Current.Resources indexer.
        /// </summary>
        private static void LoadResources()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            Uri resourceLocater = new Uri("/FENROBEX.Client.Infrastructers;component/Resources_FENROBEX.Client.Infrastructers/Styles/Styles.xaml", UriKind.Relative);
            resourceDictionary.Source = resourceLocater;
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }
    }
}
