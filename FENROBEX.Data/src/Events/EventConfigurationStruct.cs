/*
 * Stores an event configuration's numeric ID and name together with the measurement parameters it
 * requires. The properties cannot be reassigned from outside, but the list is kept as the same
 * reference that was passed in.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Data.Events {
    public class EventConfigurationStruct {
        public EventConfigurationStruct(uint id, string name, List<MeasurementParameterBase> requiredParameters) {
            ID = id;
            Name = name;
            RequiredParameters = requiredParameters;
        }

        public uint ID { get; private set; }
        public string Name { get; private set; }
        public List<MeasurementParameterBase> RequiredParameters { get; private set; }
    }
}
