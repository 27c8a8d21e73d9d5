/*
 * Closes a DXWindow in two ways: on an Escape key press, or on a RequestClose event from an
 * ICloseViewModel set as its DataContext. On Escape with such a view model, Cancel runs first and
 * the window closes only if CanClose is true afterwards. Without one, the window closes at once.
 */
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using DevExpress.Xpf.Core;
    using FENROBEX.CommonUI.ViewModels;

    public class CloseFormBehavior : Behavior<DXWindow>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            // PreviewKeyDown tunnels from the window down, so the window sees Escape before
            // focused child controls can handle it.
            AssociatedObject.PreviewKeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (AssociatedObject.DataContext is ICloseViewModel viewModel)
                {
                    viewModel.Cancel();
                    if (viewModel.CanClose)
                    {
                        AssociatedObject.Close();
                    }
                }
                else
                {
                    AssociatedObject.Close();
                }
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            base.OnDetaching();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedObject.DataContext is ICloseViewModel viewModel)
            {
                // Removing the handler before adding it keeps a repeated DataContext change from
                // doubling it.
                viewModel.RequestClose -= OnWizardClose;
                viewModel.RequestClose += OnWizardClose;
            }
        }

        private void OnWizardClose(object sender, EventArgs e)
        {
            if (AssociatedObject.DataContext is ICloseViewModel viewModel)
            {
                // The handler is removed before closing, so a later RequestClose on the same view
                // model no longer reaches this window.
                viewModel.RequestClose -= OnWizardClose;
            }

            this.AssociatedObject.Close();
        }
    }
}
