/*
 * Toggles an Expander's IsExpanded on a double click inside its header border. Attached to a
 * Border, it finds the nearest Expander up the visual tree and listens to that expander's
 * MouseDoubleClick. A click counts only if its source, or the nearest Border above the source, is
 * named expanderHeaderBorder, compared without regard to case.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Utils;
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ExpanderHeaderBehavior : Behavior<System.Windows.Controls.Border>
    {
        #region Fields
        private readonly string BORDER_NAME = "expanderHeaderBorder";
        private  Expander _expander = null;
        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            // The lookup runs only once, at attach time, so no handler is added if no Expander is
            // found above the Border then.
            _expander = AssociatedObject.FindVisualParent<Expander>();
            if (_expander != null)
            {
                _expander.MouseDoubleClick += new MouseButtonEventHandler(Expander_MouseDoubleClick);
            }
        }

        private void Expander_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var dependencyObject = e.OriginalSource as System.Windows.DependencyObject;
            if (dependencyObject == null)
                return;

            // The source is used directly when it is a Border, otherwise its closest Border
            // ancestor; a double click whose nearest Border has another name leaves the expander
            // as it is.
            var border = dependencyObject as Border;
            if (border == null)
                border = dependencyObject.FindVisualParent<Border>();

            if (border != null && border.Name.ToLower() == BORDER_NAME.ToLower())
            {
                var expander = sender as Expander;

                if (expander == null)
                    return;

                if (expander != null)
                {
                    var value = expander.IsExpanded;
                    expander.IsExpanded = !value;
                }
            }
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (_expander != null)
            {
                _expander.MouseDoubleClick -= new MouseButtonEventHandler(Expander_MouseDoubleClick);
            }
        }
    }
}
