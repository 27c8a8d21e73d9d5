/*
 * Prism event that carries a selected time range to its subscribers.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.PQModule.Events
{
    public class SelectTimeRangeEvent : CompositePresentationEvent<SelectTimeRangeArgs>
    {

    }
}
