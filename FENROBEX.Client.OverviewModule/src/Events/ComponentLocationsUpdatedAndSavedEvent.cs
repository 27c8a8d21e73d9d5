/*
 * Prism event with a plain EventArgs payload that carries no data.
 */
using Microsoft.Practices.Prism.Events;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ComponentLocationsUpdatedAndSavedEvent : CompositePresentationEvent<EventArgs>
    {
    }
}
