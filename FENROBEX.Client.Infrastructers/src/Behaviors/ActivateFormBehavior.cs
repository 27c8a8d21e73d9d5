/*
 * Lets a view model bring its DXWindow to the front. When the window's DataContext becomes an
 * IActivateViewModel, the behavior subscribes to its RequestAcviate event. On that event it
 * unsubscribes and calls Activate, so each subscription serves one activation.
 */
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Interactivity;
    using DevExpress.Xpf.Core;
    using FENROBEX.CommonUI.ViewModels;

    public class ActivateFormBehavior : Behavior<DXWindow>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedObject.DataContext is IActivateViewModel viewModel)
            {
                // Removing the handler before adding it keeps a repeated DataContext change from
                // subscribing twice.
                viewModel.RequestAcviate -= OnWizardActivate;
                viewModel.RequestAcviate += OnWizardActivate;
            }
        }

        private void OnWizardActivate(object sender, EventArgs e)
        {
            if (AssociatedObject.DataContext is IActivateViewModel viewModel)
            {
                viewModel.RequestAcviate -= OnWizardActivate;
            }

            AssociatedObject.Activate();
        }
    }
}
