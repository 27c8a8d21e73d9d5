/*
 * Immutable record of one component placed on an overview surface: its ID, geographic and line
 * diagram locations, owning server key, target line diagram, element type, container and map.
 * Several Prism events use it as their payload. The two saved-location payload classes take lists
 * of it and group them by ServerKey.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ComponentDropArgs : EventArgs
    {
        public readonly Guid ComponentID;
        public readonly ComponentLocation Location;
        public readonly LineDiagramLocation LineDiagramLocation;
        public readonly ServerCompositeKey ServerKey;
        public readonly Guid LineDiagramID;
        public readonly OverviewElementType ElementType;
        public readonly OverviewMainContainerViewModel Container;
        public readonly MapViewModel Map;

        /// <summary>
        /// If the last two arguments are omitted, LineDiagramID is Guid.Empty and
        /// LineDiagramLocation is default(LineDiagramLocation).
        /// </summary>
        public ComponentDropArgs(OverviewMainContainerViewModel cntr, MapViewModel map, OverviewElementType elementType, Guid componentID, ComponentLocation location, ServerCompositeKey serverKey, Guid lineDiagramID = default(Guid), LineDiagramLocation lineLocation = default(LineDiagramLocation))
        {
            ComponentID = componentID;
            Location = location;
            ServerKey = serverKey;
            LineDiagramID = lineDiagramID;
            ElementType = elementType;
            Container = cntr;
            LineDiagramLocation = lineLocation;
            Map = map;
        }
    }
}
