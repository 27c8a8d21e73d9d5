/*
 * A Prism aggregator event whose payload is an untyped object. It adds no members of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events
{
    public class ApplicationExitEvent : CompositePresentationEvent<object>
    {
    }
}
