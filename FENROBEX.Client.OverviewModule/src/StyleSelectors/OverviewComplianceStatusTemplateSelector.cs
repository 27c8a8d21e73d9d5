/*
 * Grid template selector that gives component rows of the overview list the compliance column
 * template from resources and leaves other rows to the base selector, which returns null.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.StyleSelectors
{
    public class OverviewComplianceStatusTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
        
            // item must be a DevExpress GridCellData; otherwise cell is null and the next line
            // throws.
            var cell = item as DevExpress.Xpf.Grid.GridCellData;
            var row = cell.RowData.Row;

            if (row is ViewModels.Overview.List.OverviewListComponentTreeItemViewModel)
            {
                return element.FindResource("OverviewComponentsList_ComplianceColumnTemplate_Component") as DataTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    
    }
}
