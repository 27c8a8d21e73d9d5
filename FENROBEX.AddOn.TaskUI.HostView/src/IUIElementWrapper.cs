/*
 * Exposes a hosted control plus an event reporting whether its wizard finished or was canceled.
 */
using FENROBEX.AddOn.TaskUI.HostView.Events;
using System;
using System.Windows;

namespace FENROBEX.AddOn.TaskUI.HostView
{
    public interface IUIElementWrapper : IDisposable
    {
        UIElement FrameworkElement { get; }
        event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;
    }
}
