/*
 * Groups the statistic parameter tables that the cycle builders read each cycle: one dictionary
 * per signal kind, keyed by SignalIdentifier, plus a single frequency entry.
 * VirtualChannelSignalBuilder, TripleVoltageCurrentBuilder and PowerTripleSignalBuilder read their
 * entries from SimpleVirtualParameters, TripleSignalParameters and PowerTripleParameters with the
 * dictionary indexer. The indexer throws KeyNotFoundException for an ID that is not present, so
 * each of those builders' signal IDs must be added before Build runs. The constructor creates
 * every dictionary empty.
 */
namespace FENROBEX.Server.MathProcessor.Data {
    using System.Collections.Generic;


    /// <summary>
    /// This class holds the statistic parameters of all signal kinds.
    /// This class is decalred in order to Build(params) once per cycle and not each time by cyclebuilder
    /// </summary>
    public class CalculatedParametersCollections {
        /// <summary>
        /// VirtualChannelSignalBuilder.Build reads this for the statistics check whenever a virtual
        /// channel's harmonics change.
        /// </summary>
        public Dictionary<SignalIdentifier, CalculateParameters> SimpleVirtualParameters { get; set; }

        /// <summary>
        /// TripleVoltageCurrentBuilder reads this only for three-phase star or delta topologies.
        /// </summary>
        public Dictionary<SignalIdentifier, CalculateParameters> TripleSignalParameters { get; set; }

        public Dictionary<SignalIdentifier, CalculateParameters> PowerSingleParameters { get; set; }

        /// <summary>
        /// PowerTripleSignalBuilder reads this only when its topology is three-phase; for other
        /// topologies it builds an empty cycle and does no lookup.
        /// </summary>
        public Dictionary<SignalIdentifier, CalculateParameters> PowerTripleParameters { get; set; }

        public Dictionary<SignalIdentifier, CalculateParameters> HalfCyclePowerParameters { get; set; }

        public Dictionary<SignalIdentifier, CalculateParameters> HalfCyclePowerTripleParameters { get; set; }

        public Dictionary<SignalIdentifier, CalculateParameters> HalfCycleSingleParameters { get; set; }

        public Dictionary<SignalIdentifier, CalculateParameters> HalfCycleTripleParameters { get; set; }


        //This parameters should be only one (we don't want triple frequency...)
        public KeyValuePair<SignalIdentifier, CalculateParameters> FreqParameters { get; set; }

        public Dictionary<SignalIdentifier, CalculateParameters> ClassAParametersPerSignal { get; set; }

        /// <summary>
        /// Every property has a public setter, so callers can also replace whole dictionaries.
        /// FreqParameters is a struct that this constructor does not set, so it keeps its default
        /// pair until it is assigned.
        /// </summary>
        public CalculatedParametersCollections()
        {
            SimpleVirtualParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            TripleSignalParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            PowerSingleParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            PowerTripleParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            HalfCycleSingleParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            HalfCycleSingleParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            HalfCycleTripleParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            HalfCyclePowerParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            HalfCyclePowerTripleParameters = new Dictionary<SignalIdentifier, CalculateParameters>();
            ClassAParametersPerSignal = new Dictionary<SignalIdentifier, CalculateParameters>();
        }
    }
}
