/*
 * Holds the builder lookups for each stage of cycle building: physical-channel builders keyed by
 * channel number and component id, and virtual-channel, stage 4, stage 5 and half-cycle builders
 * keyed by signal identifier. FreePhysicals empties only the stage 2 and stage 3 maps and leaves
 * the later stages in place.
 */
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public class BuildersCollections
    {
        public Dictionary<Tuple<uint, Guid>, PhysicalSignalBuilder> Stage2PhysicalBuilders;
        public Dictionary<SignalIdentifier, IBuilder> Stage3VirtualChannelBuilders;
        public Dictionary<SignalIdentifier, IBuilder> Stage4Builders;
        public Dictionary<SignalIdentifier, IBuilder> Stage5Builders;
        public Dictionary<SignalIdentifier, IBuilderHalfCycle> Stage6HalfCycleBuilders;

        public BuildersCollections()
        {
            Stage2PhysicalBuilders = new Dictionary<Tuple<uint, Guid>, PhysicalSignalBuilder>();
            Stage3VirtualChannelBuilders = new Dictionary<SignalIdentifier, IBuilder>();
            Stage4Builders = new Dictionary<SignalIdentifier, IBuilder>();
            Stage5Builders = new Dictionary<SignalIdentifier, IBuilder>();
            Stage6HalfCycleBuilders = new Dictionary<SignalIdentifier, IBuilderHalfCycle>();
        }

        /// <summary>
        /// Stages 4 to 6 are left untouched, so call this only once nothing still needs to look up
        /// a physical or virtual-channel builder by key.
        /// </summary>
        public void FreePhysicals()
        {
            Stage2PhysicalBuilders.Clear();
            Stage3VirtualChannelBuilders.Clear();
        }
    }
}
