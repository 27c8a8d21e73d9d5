/*
 * Picks a DevExpress grid cell template from the type of view model held in
 * EditGridCellData.Value. Simple configuration values, progress values and connection status each
 * map to their own resource key, which FindResource looks up from the container element. Any other
 * value type, or a container that is not a FrameworkElement in the first two branches, gives null.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.SystemModule.ViewModules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Selectors
{
    public class DynamicConfigurationTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // An exception inside the lookup, such as a key FindResource cannot locate or an item
            // that is not EditGridCellData, is caught and becomes a null template.
            try
            {
                FrameworkElement frameworkElement = container as FrameworkElement;
                EditGridCellData fooItem = item as EditGridCellData;

                if (fooItem.Value is SimpleConfigurationValueViewModel)
                {
                    if (frameworkElement != null)
                        return frameworkElement.FindResource("SystemDynamic_SimpleConfigurationValueTemplate") as DataTemplate;
                }
                else if (fooItem.Value is BaseProgressValueViewModel)
                {
                    if (frameworkElement != null)
                        return frameworkElement.FindResource("SystemDynamic_BaseProgressValueValueTemplate") as DataTemplate;
                }
                else if (fooItem.Value is ConnectionStatusViewModel)
                {
                    return frameworkElement.FindResource("SystemDynamic_ConnectivityDataTemplate") as DataTemplate;
                }
            }
            catch (Exception ex)
            {

            }
            return null;
        }
    }
}
