/*
 * Chooses a WPF template for each dashboard tab item. A HomeDashboardViewModel gets
 * HomeItemTemplate, and any other item, null included, gets ItemTemplate; the templates are
 * supplied through the selector's properties.
 */
using FENROBEX.Client.EnergyModule.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.EnergyModule.Selectors
{
    public class DashboardTabTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HomeItemTemplate { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public DataTemplate AddNewItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is HomeDashboardViewModel)
            {
                return HomeItemTemplate;
            }

            return ItemTemplate;
        }
    }

}
