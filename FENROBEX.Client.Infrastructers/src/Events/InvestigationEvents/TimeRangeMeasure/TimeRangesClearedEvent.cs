/*
 * Prism event with plain EventArgs that signals that time ranges were cleared.
 */
using Microsoft.Practices.Prism.Events;
using System;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure
{
    public class TimeRangesClearedEvent : CompositePresentationEvent<EventArgs>
    {
    }
}
