/*
 * Payload that copies a set of ComponentDropArgs and indexes their line diagram locations by
 * server key and then by component ID. It also carries the owning server key and the selected line
 * diagram.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.OverviewModule.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ComponentsImageLocationChangedAndSavedEventArgs : EventArgs
    {
        public readonly ServerCompositeKey Server;
        public ComponentsImageLocationChangedAndSavedEventArgs(OverviewElementType et, IEnumerable<ComponentDropArgs> coords, ServerCompositeKey serverKey, Guid selectedLineDiagramID = default(Guid))
        {
            // Copying fixes ListOfComponets at construction; coords is then enumerated a second
            // time by the loop below, so it must be enumerable twice.
            ListOfComponets = new List<ComponentDropArgs>(coords);
            SelectedLineDiagramID = selectedLineDiagramID;
            Server = serverKey;

            LocationLineDiagram = new Dictionary<ServerCompositeKey, Dictionary<Guid, LineDiagramLocation>>();

            foreach (var component in coords)
            {
                Dictionary<Guid, LineDiagramLocation> lineDiagObj;
                if (!LocationLineDiagram.TryGetValue(component.ServerKey, out lineDiagObj))
                {
                    lineDiagObj = new Dictionary<Guid, LineDiagramLocation>();
                    LocationLineDiagram[component.ServerKey] = lineDiagObj;
                }

                // A repeated component ID under the same server key replaces the earlier entry.
                // For example, two drops of component A keep only the second location.
                lineDiagObj[component.ComponentID] = component.LineDiagramLocation;
            }
        }

        public IEnumerable<ComponentDropArgs> ListOfComponets { get; set; }
        public Guid SelectedLineDiagramID { get; set; }
        public Dictionary<ServerCompositeKey, Dictionary<Guid, LineDiagramLocation>> LocationLineDiagram { get; private set; }
    }
}
