/*
 * An empty EventArgs subtype that serves as the payload type of the matching open event.
 */
using System;

namespace FENROBEX.Client.Infrastructers.Events.TaskUpdateEvent
{
    public class OpenMessageLoadingTaskUIDialogWindowEventArgs : EventArgs
    {
    }
}
