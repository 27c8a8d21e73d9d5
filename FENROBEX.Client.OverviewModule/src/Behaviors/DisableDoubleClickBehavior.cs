/*
 * Blocks repeated clicks on a button. Any mouse press that WPF counts as the second or later click
 * of a sequence is marked handled in the preview phase, so the button never receives it. The press
 * handler is wired on Loaded, not on attach.
 */
using FENROBEX.CommonUI.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace FENROBEX.Client.OverviewModule.Behaviors
{
    class DisableDoubleClickBehavior : Behavior<Button>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps a single subscription when Loaded fires
            // more than once, for example after the button re-enters the visual tree.
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount > 1)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

        }
    }
}
