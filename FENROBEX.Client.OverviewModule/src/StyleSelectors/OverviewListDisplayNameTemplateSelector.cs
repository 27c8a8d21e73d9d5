/*
 * Chooses the display name column template for overview list grid rows. Component rows and server
 * rows each get their own resource template. Any other row falls back to the base selector, which
 * returns null.
 */
using FENROBEX.Client.Infrastructers.Converters;
using FENROBEX.CommonUI.Converters;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.StyleSelectors
{
    public class OverviewListDisplayNameTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // container must be a FrameworkElement so that FindResource can search up its resource
            // tree; FindResource throws if the key is not found.
            var element = container as FrameworkElement;

            var cell = item as DevExpress.Xpf.Grid.GridCellData;
            var row = cell.RowData.Row;

            var thread = System.Threading.Thread.CurrentThread;

            // The type checks use "is", so subclasses of these view model types also match; the
            // component check runs first.
            if (row is ViewModels.Overview.List.OverviewListComponentTreeItemViewModel)
            {
                return element.FindResource("OverviewComponentsList_ComponentsColumnTemplate_Component") as DataTemplate;
            }
            if (row is ViewModels.Overview.List.OverviewListServerTreeItemViewModel)
            {
                return element.FindResource("OverviewComponentsList_ComponentsColumnTemplate_Server") as DataTemplate;
            }
            return base.SelectTemplate(item, container);
        }
        private static ComponentDBStateToColorConverter _stateToColorComponentConverter = new ComponentDBStateToColorConverter();
        private static ConnectionStateToColorConverter _stateToColorServerConverter = new ConnectionStateToColorConverter();
    }

   
}
