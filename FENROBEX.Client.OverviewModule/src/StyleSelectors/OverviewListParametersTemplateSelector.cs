/*
 * Returns the parameters column template for component rows of the overview list grid. Every other
 * row, including server rows, gets the base result, which is null.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.StyleSelectors
{
    public class OverviewListParametersTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;


            // item must be a DevExpress GridCellData, otherwise the next line dereferences null.
            var cell = item as DevExpress.Xpf.Grid.GridCellData;
            var row = cell.RowData.Row;

            if (row is ViewModels.Overview.List.OverviewListComponentTreeItemViewModel)
            {
                return element.FindResource("OverviewComponentsList_ParametersColumnTemplate_Component") as DataTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
