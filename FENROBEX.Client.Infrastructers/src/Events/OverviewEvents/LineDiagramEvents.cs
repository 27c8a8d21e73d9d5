/*
 * Defines Prism events for the overview map and line diagrams. One announces a new GMap.NET map
 * provider. Two events, one for location changes and one for saving coordinates, share a list
 * payload of changed component locations. A refresh event carries only a server key. Every payload
 * value is set in its constructor.
 */
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using Microsoft.Practices.Prism.Events;
using FENROBEX.CommonUI.Enums;
using System;
using GMap.NET.MapProviders;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.OverviewEvents
{
    public class MapProviderChangedArgs:EventArgs
    {
        public readonly GMapProvider NewProvider;

        public MapProviderChangedArgs(GMapProvider  newProvider)
        {
            NewProvider = newProvider;
        }
    }

    public class MapProviderChangedEvent: CompositePresentationEvent<MapProviderChangedArgs>
    {
    }

    /// <summary>
    /// Unlike the other payloads here it does not derive from EventArgs; each tuple holds a
    /// component ID, its location and its server key, so one list can hold components from several
    /// servers.
    /// </summary>
    public class ComponentsLocationChangedArgs
    {
        public ComponentsLocationChangedArgs(List<Tuple<Guid, ComponentLocation, ServerCompositeKey >> componentsWithChangedLocation)
        {
            // The list is stored by reference, so entries added or removed later by the publisher
            // are seen by subscribers.
            ComponentsWithChangedLocation = componentsWithChangedLocation;
        }

        public List<Tuple<Guid, ComponentLocation, ServerCompositeKey>> ComponentsWithChangedLocation { get; private set; }
    }

    public class ComponentsLocationChangedEvent : CompositePresentationEvent<ComponentsLocationChangedArgs>
    {
    }

    /// <summary>
    /// Carries the same ComponentsLocationChangedArgs as ComponentsLocationChangedEvent; which one
    /// is published decides whether subscribers treat the list as a change or as coordinates to
    /// save.
    /// </summary>
    public class SaveComponentCoordinatesEvent: CompositePresentationEvent<ComponentsLocationChangedArgs>
    {
    }

    /// <summary>
    /// Only the server key travels with a refresh; subscribers fetch whatever else they need
    /// themselves.
    /// </summary>
    public class RefreshLineDiagramEventsArgs : EventArgs
    {
        public RefreshLineDiagramEventsArgs(ServerCompositeKey key)
        {
            ServerKey = key;
        }
        
        public ServerCompositeKey ServerKey { get; private set; }
    }

    /// <summary>
    /// Event raised when the horizontal and/or vertical
    /// line diagram layout changes
    /// (and if to use the vert. line or regular)
    /// </summary>
    public class RefreshLineDiagramsListEvent: CompositePresentationEvent<RefreshLineDiagramEventsArgs>
    {
    }
}
