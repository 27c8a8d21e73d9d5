/*
 * Empty UserControl subclass whose name, inside this namespace, takes precedence over
 * System.Windows.UIElement.
 */
using System.Windows.Controls;

namespace FENROBEX.AddOn.TaskUI.HostView
{
    public class UIElement : UserControl
    {
        public UIElement()
        {
        }
    }
}
