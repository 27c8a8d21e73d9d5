/*
 * Async service for energy data: PF and billing intervals, real-time values, supported feeder
 * parameters, measurement values and billing maps. Components are dictionaries from a server key
 * to lists of (Guid, uint) pairs. All results except the first two methods come wrapped in
 * FENROBEXResultStatusPair.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Client.EnergyModule.Data.Enums;
using TelroLor;
using FENROBEX.Client.Infrastructers.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.EnergyModule.Services
{
    public interface IEnergyService
    {
        Task<ConsumptionRawData> GetPFAndBillingIntervalsData(Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComponents, EnergyRequestSettings settings, CancellationToken token);
        /// <summary>
        /// componentIntervals gives one interval per (server key, Guid) pair; aggregateBy picks
        /// which quantity is returned.
        /// </summary>
        Task<RTResponse> GetRTData(Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> components, Dictionary<Tuple<ServerCompositeKey, Guid>, EnergyIntervalEnum> componentIntervals, ResolutionObject resolution, RTAggregationType aggregateBy);

        /// <summary>
        /// Feeders are (string, Guid, uint) triples, and the query is bounded by startTime and
        /// endTime.
        /// </summary>
        Task<FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>>> GetFeederSupportedParameters(
            List<Tuple<string, Guid, uint>> selectedServerComponentFeeders, PQZDateTime startTime, PQZDateTime endTime);

        /// <summary>
        /// Serves a single feeder; timeRange packs start, end, an int and an interval, and the
        /// result pairs parameter values with a list of PQZDateTime values.
        /// </summary>
        Task<FENROBEXResultStatusPair<Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>>> 
            GetMeasurementParameterAndValues(Tuple<string, Guid, uint> selectedFeeder, 
            List<MeasurementParameterBase> parameters,
            Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange);
        /// <summary>
        /// Returns the same map type as GetBillingMap, but takes ServerCompositeKey-keyed
        /// components instead of string-keyed ones.
        /// </summary>
        Task<FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>> GetServerAndFeederBillingMap(Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComponents);
        /// <summary>
        /// Intervals are keyed by (string, Guid), one element shorter than the (string, Guid, uint)
        /// feeder keys of the billing maps.
        /// </summary>
        Task<FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid>, EnergyIntervalEnum>>> GetBillingInterval(Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComponents);
        /// <summary>
        /// requestPerFeeder lets each (Guid, uint) feeder carry its own list of request settings;
        /// results are grouped per FeederIdObject.
        /// </summary>
        Task<FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>> GetEnergyMeasurements(Dictionary<string, List<Tuple<Guid, uint>>> selectedComponents, 
            List<MeasurementParameterBase> parameters, 
            Dictionary<Tuple<Guid, uint>, 
            List<EnergyRequestSettings>> requestPerFeeder,
            CancellationToken token);
        Task<FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>> GetBillingMap(Dictionary<string, List<Tuple<Guid, uint>>> selectedComponents);
    }


}
