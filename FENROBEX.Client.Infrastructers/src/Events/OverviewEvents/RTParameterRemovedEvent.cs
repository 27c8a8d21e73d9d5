using FENROBEX.Client.Infrastructers.Data;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Events.OverviewEvents
{
    /// <summary>
    /// Names real-time parameters removed for one component of one server.
    /// </summary>
    public class RTParameterRemovedArgs: EventArgs
    {
        public readonly Guid ComponentID;
        public readonly ServerCompositeKey ServerKey;

        /// <summary>
        /// When null, all parameters will be discarded
        /// for the specific component  of current selected server
        /// </summary>
        public readonly IEnumerable<MeasurementParameterBase> Parameters;

        public RTParameterRemovedArgs(Guid componentID, ServerCompositeKey serverKey, IEnumerable<MeasurementParameterBase> parameter)
        {
            ComponentID = componentID;
            ServerKey = serverKey;
            // Null is kept as null, the marker for dropping all parameters; any other sequence is
            // copied, so an empty one removes nothing.
            Parameters = parameter == null ? null : new List<MeasurementParameterBase>(parameter);
        }
    }
    /// <summary>
    /// Raised when RT param is removed from a map
    /// </summary>
    public class RTParameterRemovedEvent: CompositePresentationEvent<RTParameterRemovedArgs>
    {
    }
}
