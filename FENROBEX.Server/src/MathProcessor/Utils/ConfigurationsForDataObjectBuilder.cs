/*
 * Carries the chunk data, the virtual-to-physical channel mapping, the valid standard parameters
 * and the feeder frequency parameters together as one object. The constructor sets nothing, so
 * every property stays null until it is assigned.
 */
using FENROBEX.Data.Binary.Chunks.Data;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public class ConfigurationsForDataObjectBuilder
    {
       
        public ConfigurationsForDataObjectBuilder()
        {

        }

        public ChunkData ChunkData { get; set; }

        public VirtualToPhysicalChannelsMappingWithStartEndTime virtualToPhisicalMapping { get; set; }

        public List<StandardMeasurementParameter> finalValidParameters {get; set;}

        public List<NetworkFeederMeasurementParameter> freqParametersOfNetFeedType { get; set; }

    }
}
