using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using System;

namespace FENROBEX.AddOn.TaskUI.AddOnView
{
    /// <summary>
    /// A wizard a task UI add-in returns: its view, and the event by which it tells the host that the user
    /// finished or cancelled it.
    /// </summary>
    public interface IUIElementWrapper : IDisposable
    {
        UIElementView FrameworkElement { get; }

        event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;
    }
}
