using System;

namespace FENROBEX.Client.Infrastructers.Events.TaskUpdateEvent
{
    /// <summary>
    /// The EventArgs class added to the 'CloseMessageLoadingTaskUIDialogWindowEvent' event.
    /// </summary>
    public class CloseMessageLoadingTaskUIDialogWindowEventArgs : EventArgs
    {
    }
}
