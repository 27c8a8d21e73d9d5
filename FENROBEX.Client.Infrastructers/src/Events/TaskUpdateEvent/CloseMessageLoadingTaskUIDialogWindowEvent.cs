/*
 * A Prism aggregator event whose payload is the empty
 * CloseMessageLoadingTaskUIDialogWindowEventArgs type. It declares no members of its own.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.TaskUpdateEvent
{
    public class CloseMessageLoadingTaskUIDialogWindowEvent :
    CompositePresentationEvent<CloseMessageLoadingTaskUIDialogWindowEventArgs>
    {
    }
}
