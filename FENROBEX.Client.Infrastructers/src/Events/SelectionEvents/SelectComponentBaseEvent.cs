/*
 * A Prism aggregator event carrying SelectComponentArgs, with no members of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.SelectionEvents
{
    public class SelectComponentBaseEvent : CompositePresentationEvent<SelectComponentArgs>
    {
    }
}
