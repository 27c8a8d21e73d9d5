/*
 * Prism event with plain EventArgs that signals a grid resize and carries no data.
 */
using Microsoft.Practices.Prism.Events;
using System;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents.DualPane
{
    public class GridResizedEvent : CompositePresentationEvent<EventArgs>
    {
    }
}
