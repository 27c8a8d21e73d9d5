using System;
using System.Collections.Generic;

using Microsoft.Practices.Prism.Events;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Client.Infrastructers.Events.RealtimeEvents
{
    /// <summary>
    /// Two separate events share one payload type, so a subscriber to one does not receive the
    /// other.
    /// </summary>
    public class RealtimeEvent : CompositePresentationEvent<RealtimeEventArgs>{}
    public class RealtimeEventElectrical : CompositePresentationEvent<RealtimeEventArgs>{}

    /// <summary>
    /// Realtime measurement values of one server, keyed by component ID.
    /// </summary>
    public class RealtimeEventArgs :EventArgs
    {
        /// <summary>
        /// Fields are readonly, but the dictionary they point to is stored as given and can still
        /// be changed.
        /// </summary>
        public readonly ServerCompositeKey ServerKey;
        public readonly Dictionary<Guid, MeasurementParameterAndValueContainer> RealTimeParametersByComponent;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="serverKey">server information that triggers the event</param>
        /// <param name="rtData">Real Time data identified by component ID</param>
        /// <param name="alreadyUpdatedMap">
        /// Contains list of components that have been refreshed in Eyeshot component tree (by component.ID).
        /// When argument is supplied, no refresh componentTree is required.
        /// </param>
        /// <param name="allIsEmpty">
        /// If true, empty display will be shown.
        /// This is the case when server gone offline, for example.
        /// </param>
        public RealtimeEventArgs(
            ServerCompositeKey serverKey, 
            Dictionary<Guid, MeasurementParameterAndValueContainer> rtData,
            HashSet<Guid> alreadyUpdatedMap,
            bool allIsEmpty = false)
        {
            // Nothing is copied here; rtData and alreadyUpdatedMap stay shared with the publisher.
            ServerKey = serverKey;
            RealTimeParametersByComponent = rtData;
            // May be null, which per the constructor docs means the component tree still needs a
            // refresh.
            AlreadyUpdatedComponents = alreadyUpdatedMap;
            AllIsEmpty = allIsEmpty;
        }

        public HashSet<Guid> AlreadyUpdatedComponents { get; set; }

        /// <summary>
        /// When true, handlers show an empty display whatever the dictionary holds.
        /// </summary>
        public bool AllIsEmpty { get; set; }
    }
}
