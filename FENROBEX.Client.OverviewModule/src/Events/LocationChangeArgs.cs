/*
 * Payload holding one map view model, which only the constructor can set.
 */
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class LocationChangeArgs : EventArgs
    {
        public LocationChangeArgs(MapViewModel vm)
        {
            Map = vm;
        }
        public MapViewModel Map { get; private set; }
    }
}
