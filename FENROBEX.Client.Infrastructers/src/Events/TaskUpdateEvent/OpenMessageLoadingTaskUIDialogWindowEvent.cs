/*
 * A Prism aggregator event carrying the empty OpenMessageLoadingTaskUIDialogWindowEventArgs
 * payload, with no members of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.TaskUpdateEvent
{
    public class OpenMessageLoadingTaskUIDialogWindowEvent :
        CompositePresentationEvent<OpenMessageLoadingTaskUIDialogWindowEventArgs>
    {
    }
}
