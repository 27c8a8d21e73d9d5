/*
 * Declares a Prism event with no payload; subscribers receive a plain EventArgs.
 */
using Microsoft.Practices.Prism.Events;
using System;


namespace FENROBEX.Client.OverviewModule.Events
{
    public class SaveChangesOnServerEvent : CompositePresentationEvent<EventArgs> { }
}
