/*
 * Declares a Prism aggregator event whose subscribers receive a CurrentVorkspaceChangedArgs
 * payload.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.SetupModule.ViewModels.Components.Component_tree_items;

namespace FENROBEX.Client.SetupModule.Events
{
    public class CurrentWorkspaceChangedEvent : CompositePresentationEvent<CurrentVorkspaceChangedArgs>
    {
    }
}
