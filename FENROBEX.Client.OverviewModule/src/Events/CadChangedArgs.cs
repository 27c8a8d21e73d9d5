/*
 * Payload naming the map view model that raised the change, optionally with a Guid; the
 * one-argument constructor leaves ID at Guid.Empty.
 */
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class CadChangedArgs : EventArgs
    {
        public readonly MapViewModel Source;
        public readonly Guid ID;
        public CadChangedArgs(MapViewModel source)
        {
            Source= source;
        }
        public CadChangedArgs(MapViewModel source, Guid iD):this(source)
        {
            ID = iD;
        }
    }
}
