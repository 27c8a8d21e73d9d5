/*
 * Defines a Prism event, published through the event aggregator, that carries component locations
 * for refreshing the components tree. The argument constructor keeps the given components as a
 * list. It also indexes them in LocationMap by server key and then component id, so subscribers
 * can look up a component's location directly.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.OverviewModule.Events
{

    public class RefreshTreeComponentsHasLocationArgs : EventArgs
    {
        /// <summary>
        /// With null coords, ListOfComponets stays null and LocationMap is empty; an omitted line
        /// diagram id is Guid.Empty. The input is enumerated twice, once for the copy and once for
        /// the map.
        /// </summary>
        public RefreshTreeComponentsHasLocationArgs(OverviewElementType et, IEnumerable<ComponentDropArgs> coords, TreeViewModel tree, Guid selectedLineDiagramID = new Guid())
        {
            if(coords != null)
                ListOfComponets = new List<ComponentDropArgs>(coords);
            ElementType = et;
            ComponentsTree = tree;
            SelectedLineDiagramID = selectedLineDiagramID;
            LocationMap = new Dictionary<ServerCompositeKey, Dictionary<Guid, ComponentLocation>>();
            if(coords != null)
                foreach (var c in coords)
                {
                    Dictionary<Guid, ComponentLocation> dic;
                    if(!LocationMap.TryGetValue(c.ServerKey,out dic))
                    {
                        dic = new Dictionary<Guid, ComponentLocation>();
                        LocationMap[c.ServerKey] = dic;
                    }
                    // When a server key and component id repeat, the location of the last
                    // occurrence is kept.
                    dic[c.ComponentID] = c.Location;
                }            
        }
        public TreeViewModel ComponentsTree { get; set; }
        public IEnumerable<ComponentDropArgs> ListOfComponets { get; set; }
        public Guid SelectedLineDiagramID { get; set; }
        public OverviewElementType ElementType { get; set; }
        public Dictionary<ServerCompositeKey, Dictionary<Guid, ComponentLocation>> LocationMap { get; private set; }
    }
    public class RefreshTreeComponentsHasLocationEvent : CompositePresentationEvent<RefreshTreeComponentsHasLocationArgs>
    {

    }
}
