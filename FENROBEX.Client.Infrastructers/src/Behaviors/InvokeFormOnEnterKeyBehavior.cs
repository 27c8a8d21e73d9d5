/*
 * Runs a view model's action when Enter is pressed in a DXWindow. On PreviewKeyDown with
 * Key.Return, Invoke is called on an IInvokeFormOnEnterKeyViewModel DataContext, but only if its
 * CanInvoke is true.
 */
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using DevExpress.Xpf.Core;
    using FENROBEX.CommonUI.ViewModels;

    public class InvokeFormOnEnterKeyBehavior : Behavior<DXWindow>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Any exception from CanInvoke or Invoke is caught and dropped without logging.
                // e.Handled is never set, so the key still reaches child controls.
                try
                {
                    if (AssociatedObject.DataContext is IInvokeFormOnEnterKeyViewModel viewModel)
                    {
                        if (viewModel.CanInvoke)
                        {
                            viewModel.Invoke();
                        }
                    }
                }
                catch (Exception )
                {
                    //silence exception..
                }
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= OnKeyDown;
            base.OnDetaching();
        }
    }
}
