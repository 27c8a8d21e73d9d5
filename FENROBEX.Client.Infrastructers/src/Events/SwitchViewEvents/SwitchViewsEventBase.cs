/*
 * Prism event publishing the base SwitchViewArgs type, so any derived switch payload can travel on
 * it.
 */
using FENROBEX.Client.Infrastructers.Enums;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class SwitchViewsEventBase : CompositePresentationEvent<SwitchViewArgs> { }
}
