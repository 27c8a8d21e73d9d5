/*
 * Declares a Prism aggregator event whose payload is an untyped object.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.SetupModule.Events
{
    public class ComponentConfigurationChanged : CompositePresentationEvent<object>
    {
    }
}
