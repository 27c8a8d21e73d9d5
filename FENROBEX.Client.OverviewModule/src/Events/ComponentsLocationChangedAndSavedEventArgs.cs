/*
 * Payload that copies dropped components and indexes their geographic locations by server key and
 * component ID, along with the element type and the selected line diagram.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ComponentsLocationChangedAndSavedEventArgs : EventArgs
    {
        public ComponentsLocationChangedAndSavedEventArgs(OverviewElementType et, IEnumerable<ComponentDropArgs> coords, Guid selectedLineDiagramID = default(Guid))
        {
            // The copy fixes ListOfComponets at construction; the loop reads coords again, so
            // coords must be enumerable twice.
            ListOfComponets = new List<ComponentDropArgs>(coords);
            ElementType = et;
            SelectedLineDiagramID = selectedLineDiagramID;
            LocationMap = new Dictionary<ServerCompositeKey, Dictionary<Guid, ComponentLocation>>();

            // Groups entries by ServerKey. For keys S1, S1, S2 it creates two inner dictionaries,
            // and the S1 dictionary holds two components.
            foreach (var component in coords)
            {
                Dictionary<Guid, ComponentLocation> components;
                if (!LocationMap.TryGetValue(component.ServerKey, out components))
                {
                    components = new Dictionary<Guid, ComponentLocation>();
                    LocationMap[component.ServerKey] = components;
                }

                // Later entries with the same server key and component ID replace earlier ones, so
                // there is one location per component.
                components[component.ComponentID] = component.Location;
            }
        }

        public IEnumerable<ComponentDropArgs> ListOfComponets { get; set; }
        public Guid SelectedLineDiagramID { get; set; }
        public OverviewElementType ElementType { get; set; }

        public Dictionary<ServerCompositeKey, Dictionary<Guid, ComponentLocation>> LocationMap { get; private set; }
    }
}
