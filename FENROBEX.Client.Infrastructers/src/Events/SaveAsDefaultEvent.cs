/*
 * A Prism aggregator event with a plain EventArgs payload and no members.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events
{
    public class SaveAsDefaultEvent : CompositePresentationEvent<EventArgs> { }
}
