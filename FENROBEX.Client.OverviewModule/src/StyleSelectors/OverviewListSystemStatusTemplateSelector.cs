/*
 * Selects the system status column template for overview list grid rows, with separate resource
 * keys for component and server rows and the base result, null, for anything else.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.StyleSelectors
{
    public class OverviewListSystemStatusTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;

            var cell = item as DevExpress.Xpf.Grid.GridCellData;
            var row = cell.RowData.Row;

            if (row is ViewModels.Overview.List.OverviewListComponentTreeItemViewModel)
            {
                return element.FindResource("OverviewComponentsList_SystemStatusColumnTemplate_Component") as DataTemplate;
            }
            // Server rows get a template here, unlike in the parameters and compliance selectors,
            // which leave them to the base.
            if (row is ViewModels.Overview.List.OverviewListServerTreeItemViewModel)
            {
                return element.FindResource("OverviewComponentsList_SystemStatusColumnTemplate_Server") as DataTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
