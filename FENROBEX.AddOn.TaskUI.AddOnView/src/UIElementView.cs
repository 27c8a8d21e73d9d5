using System.Windows.Controls;

namespace FENROBEX.AddOn.TaskUI.AddOnView
{
    /// <summary>
    /// Base of the wizard controls of the task UI add-ins (their XAML root element); the pipeline hands it to
    /// the host, which shows it in the host view's UIElement.
    /// </summary>
    public class UIElementView : UserControl
    {
        public UIElementView()
        {
        }
    }
}
