/*
 * Chooses the template for a compliance entry by whether its Configurations collection holds any
 * items, and looks up both template keys in the container's resources.
 */
#region

using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;

#endregion

namespace FENROBEX.Client.Infrastructers.StyleSelectors
{
    public class PQConfigurationComplianceTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The container is cast directly, so it must be a FrameworkElement for the resource
            // lookups below.
            var context = (FrameworkElement)container;

            var configuration = item as ComplianceSelectableItem;

            // Items of any other type get no template.
            if (configuration == null)
            {
                return null;
            }

            if (configuration.Configurations.Count == 0)
            {
                return (DataTemplate)context.FindResource("PQConfigurationComplianceWithoutParametersTemplate");
            }

            return (DataTemplate)context.FindResource("PQConfigurationComplianceWithParametersTemplate");
        }
    }
}
