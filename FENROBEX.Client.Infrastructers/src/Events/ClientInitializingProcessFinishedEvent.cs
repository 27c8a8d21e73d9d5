/*
 * A Prism aggregator event with a plain EventArgs payload. It declares no members of its own.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events
{
    public class ClientInitializingProcessFinishedEvent : CompositePresentationEvent<EventArgs> { }
}
