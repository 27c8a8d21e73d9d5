/*
 * Lets a double-click on a header border open or close the Expander that contains it. OnAttached
 * looks up the attached Border's enclosing Expander and subscribes to its MouseDoubleClick. The
 * double-click handler toggles IsExpanded only when the click came from inside a Border named
 * "expanderHeaderBorder". OnDetaching removes both the Loaded and the double-click subscriptions.
 */
using FENROBEX.CommonUI.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.ParametersSelection.Behaviors
{
    public class ExpanderHeaderBehavior : Behavior<Border>
    {
        private Expander _expander;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Only the nearest enclosing Expander is hooked; if none is found yet, the lookup is
            // repeated once the border has loaded.
            _expander = FENROBEX.CommonUI.Utils.Common.FindVisualParent<Expander>(base.AssociatedObject);
            if (_expander != null)
            {
                _expander.MouseDoubleClick += new MouseButtonEventHandler(Expander_MouseDoubleClick);
            }
            else
            {
                base.AssociatedObject.Loaded += AssociatedObject_Loaded;
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the lookup run once. If Loaded fired again while still
            // subscribed, a second double-click handler would be added, and two toggles per
            // double-click would cancel out.
            base.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            _expander = FENROBEX.CommonUI.Utils.Common.FindVisualParent<Expander>(base.AssociatedObject);
            if (_expander != null)
            {
                _expander.MouseDoubleClick += new MouseButtonEventHandler(Expander_MouseDoubleClick);
            }
        }

        private void Expander_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var eventSrc = e.OriginalSource as DependencyObject;
            if (eventSrc == null) { return; }

            // The click source may be a child element such as header text. In that case the
            // enclosing Border is looked up, and only that one Border's name is compared.
            var item = eventSrc as Border;
            if (item == null)
                item = FENROBEX.CommonUI.Utils.Common.FindVisualParent<Border>(eventSrc);

            // An Expander's MouseDoubleClick also fires for double-clicks in its content area. The
            // name check limits toggling to the header.
            if (item != null && item.Name == "expanderHeaderBorder")
            {
                var view = sender as Expander;

                if (view == null)
                    { return; }

                if (view != null)
                {
                    var isExpanded = view.IsExpanded;
                    view.IsExpanded = !isExpanded;
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (base.AssociatedObject != null)
            {
                base.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            }
            if (_expander != null)
            {
                // Removing a freshly created delegate still works, because delegate equality
                // compares target and method.
                _expander.MouseDoubleClick -= new MouseButtonEventHandler(Expander_MouseDoubleClick);
            }
        }
    }
}
