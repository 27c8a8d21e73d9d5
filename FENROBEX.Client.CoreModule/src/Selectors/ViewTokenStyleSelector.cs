/*
 * Chooses toolbar list box item styles by token view model type, resolving named styles through
 * the container's resource lookup; the multi-option check runs first, and any other item falls
 * back to the base selector's style.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Infrastructers.ViewModels.ViewTokens;

namespace FENROBEX.Client.CoreModule.Selectors
{
    public class ViewTokenStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var _frameworkelement = (FrameworkElement)container;
            if (_frameworkelement == null)
                return base.SelectStyle(item, container);

            if (item is MultiOptionTokenViewModel)
                return _frameworkelement.FindResource("MultOptionToolbarListBoxItemStyle") as Style;
            if (item is ViewTokenViewModel)
                return _frameworkelement.FindResource("ToolbarListBoxItemStyle") as Style;

            return base.SelectStyle(item, container);
        }
    }
}
