/*
 * Groups requested measurement parameters under normalized base parameters and marks which event
 * indexes touch each base, so values at those indexes can be re-flagged.
 * GetBaseParametersForEventsFlaggedData runs first and builds lookup tables whose tuples pair a
 * set of event indexes (Item1) with the original requested parameters (Item2).
 * AddEventAccordingToPhase fills Item1 of the electrical table through the phase map.
 * UpdateStatusesOfParameters then walks those tuples and changes the status of the requested
 * parameters' values at the collected indexes.
 */
using FENROBEX.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// Adds eventIndexes to the Item1 set of every electrical base parameter that the phase map
        /// links to the event's phases for the given voltage/current kind. It relies on phasesMap
        /// and the electrical table produced by GetBaseParametersForEventsFlaggedData.
        /// </summary>
        private void AddEventAccordingToPhase(Dictionary<NetworkFeederMeasurementParameter, Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>> electricalParamTypeToEventIndexesAndParameters,
           Dictionary<Tuple<bool, EventsPhasesEnum>, HashSet<NetworkFeederMeasurementParameter>> phasesMap, HashSet<EventsPhasesEnum> phases, bool isVoltage, HashSet<uint> feedersOfEvent, HashSet<int> eventIndexes)
        {
            foreach (EventsPhasesEnum phase in phases)
            {
                // The lookup key pairs the voltage flag with the phase. For example, isVoltage
                // true and phases {A, B} read the entries (true, A) and (true, B); a pair with no
                // entry adds nothing.
                Tuple<bool, EventsPhasesEnum> voltageAndPhase = new Tuple<bool, EventsPhasesEnum>(isVoltage, phase);
                HashSet<NetworkFeederMeasurementParameter> paramSet;
                if (phasesMap.TryGetValue(voltageAndPhase, out paramSet))
                {
                    foreach (NetworkFeederMeasurementParameter networkParam in paramSet)
                    {
                        // System-phase parameters take every event regardless of feeder, while
                        // per-phase parameters take it only when their feeder is among the event's
                        // feeders.
                        if (networkParam.Phase == PhaseMeasurementEnum.System ||
                            feedersOfEvent.Contains(networkParam.FeederNumber))
                        {
                            Tuple<HashSet<int>, HashSet<MeasurementParameterBase>> eventIndxesAndParams;
                            // Parameters in the phase map that have no entry in the electrical
                            // table are skipped, not added.
                            if (electricalParamTypeToEventIndexesAndParameters.TryGetValue(networkParam, out eventIndxesAndParams))
                            {
                                // UnionWith ignores duplicates, so adding {3, 7} to an existing
                                // {7} leaves {3, 7}, and repeated events cannot inflate the set.
                                eventIndxesAndParams.Item1.UnionWith(eventIndexes);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// For each tuple, changes the status of each requested parameter's value at each collected
        /// event index. Item1 values are used directly as positions in MeasurementValues, so they
        /// must lie within that list's range.
        /// </summary>
        private static void UpdateStatusesOfParameters(MeasurementParameterAndValuesContainer parmatersContainer, IEnumerable<Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>> eventIndexesAndParameters)
        {
            foreach (Tuple<HashSet<int>, HashSet<MeasurementParameterBase>> eventIndexesAndParams in eventIndexesAndParameters)
            {
                foreach (MeasurementParameterBase param in eventIndexesAndParams.Item2)
                {
                    MeasurementParameterAndValues paramValues = parmatersContainer.GetMeasurementValue(param);
                    // Parameters whose container status is not OK are left untouched, and their
                    // values are not read.
                    if (paramValues.Status == PQZStatus.OK)
                    {
                        List<BaseValue> measurementValues =  paramValues.MeasurementValues;
                        foreach (int eventIndex in eventIndexesAndParams.Item1)
                        {
                            // Every value at an event index must implement IValueStatus, since the
                            // result of the cast is dereferenced without a null check.
                            IValueStatus baseValueWithStatus = measurementValues[eventIndex] as IValueStatus;
                            // Only values whose status is not already OK are changed to FlaggedRC;
                            // values marked OK keep their status.
                            if (baseValueWithStatus.Status != DataValueStatus.OK)
                            {
                                baseValueWithStatus.Status = DataValueStatus.FlaggedRC;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the lookup tables that the two methods above use. Every output is created fresh,
        /// so an empty request list yields empty collections rather than null. Only parameters that
        /// clone to StandardMeasurementParameter are normalized and grouped; any other parameter
        /// goes into customParameters. The flagging approach chooses which structure is filled:
        /// feederToBaseParameters for ByFeeder, phasesMap for every other approach.
        /// </summary>
        private void GetBaseParametersForEventsFlaggedData(IEnumerable<MeasurementParameterBase> requestParameters, FlaggingApproachEnum flaggingApproach, FENROBEXLocalComponent comp, long startTime, long endTime,
            out Dictionary<ChannelMeasurementParameter, Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>> channelParamTypeToParameters,
            out Dictionary<NetworkFeederMeasurementParameter, Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>> electricalParamTypeToTimesAndParameters,
            out HashSet<MeasurementParameterBase> customParameters, out Dictionary<uint, HashSet<NetworkFeederMeasurementParameter>> feederToBaseParameters,
            out HashSet<NetworkFeederMeasurementParameter> freqParametersPhase, out Dictionary<Tuple<bool, EventsPhasesEnum>, HashSet<NetworkFeederMeasurementParameter>> phasesMap)
        {
            channelParamTypeToParameters = new Dictionary<ChannelMeasurementParameter, Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>>();
            electricalParamTypeToTimesAndParameters = new Dictionary<NetworkFeederMeasurementParameter, Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>>();
            customParameters = new HashSet<MeasurementParameterBase>();
            phasesMap = new Dictionary<Tuple<bool, EventsPhasesEnum>, HashSet<NetworkFeederMeasurementParameter>>();
            feederToBaseParameters = new Dictionary<uint, HashSet<NetworkFeederMeasurementParameter>>();
            freqParametersPhase = new HashSet<NetworkFeederMeasurementParameter>();
            // This map of feeder topologies is shared across all parameters in this call and
            // passed by ref to GetMappingToPhaseComposite.
            Dictionary<uint, TopologyEnum> feederTopologies = new Dictionary<uint, TopologyEnum>();
            foreach (MeasurementParameterBase param in requestParameters)
            {
                // The clone is changed in place, so the caller's parameter keeps its own settings
                // and can be stored in Item2 as requested.
                StandardMeasurementParameter paramClone = param.Clone() as StandardMeasurementParameter;
                if (paramClone != null)
                {
                    // These assignments reset grouping, calculation, interval, quantity and
                    // harmonic settings to fixed values. The tables are keyed by the clone, so
                    // requests that compare equal after this reset share one entry.
                    paramClone.Group = Group.Standard;
                    paramClone.CalcultionBase = CalculationBase.RMS;
                    paramClone.SyncInterval = new SyncInterval(IntervalSynchronized.Harmonic);
                    paramClone.Quantity = QuantityEnum.Default;
                    paramClone.MaximumHarmonicNum = null;
                    paramClone.MinimumHarmonicNum = null;
                    paramClone.HarmonicNum = null;
                    paramClone.IsHarmonicParameter = false;
                    // The type test uses the original parameter, but the clone becomes the key, so
                    // channel requests are grouped by their normalized form.
                    if (param as ChannelMeasurementParameter != null)
                    {
                        ChannelMeasurementParameter channelParam = paramClone as ChannelMeasurementParameter;
                        Tuple<HashSet<int>, HashSet<MeasurementParameterBase>> eventIndxesAndParams;
                        
                            if (!channelParamTypeToParameters.TryGetValue(channelParam, out eventIndxesAndParams))
                            {
                                eventIndxesAndParams = new Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>(new HashSet<int>(), new HashSet<MeasurementParameterBase>());
                                channelParamTypeToParameters[channelParam] = eventIndxesAndParams;
                            }
                        
                        // Item2 collects the original requests, not the clones, because those are
                        // the parameters whose values get flagged later.
                        eventIndxesAndParams.Item2.Add(param);
                    }
                    else
                    {
                        NetworkFeederMeasurementParameter networkParam = param as NetworkFeederMeasurementParameter;
                        if (networkParam != null)
                        {
                            // The normalized clone keys the electrical table and fills every
                            // auxiliary set, so all of them refer to the same base objects.
                            NetworkFeederMeasurementParameter requestedParamWithPhase = paramClone as NetworkFeederMeasurementParameter;
                            Tuple<HashSet<int>, HashSet<MeasurementParameterBase>> eventIndxesAndParams;
                            if (!electricalParamTypeToTimesAndParameters.TryGetValue(requestedParamWithPhase, out eventIndxesAndParams))
                            {
                                eventIndxesAndParams = new Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>(new HashSet<int>(), new HashSet<MeasurementParameterBase>());
                                electricalParamTypeToTimesAndParameters[requestedParamWithPhase] = eventIndxesAndParams;
                            }
                            eventIndxesAndParams.Item2.Add(param);
                            // System-phase parameters are also kept in a separate set, which
                            // AddEventAccordingToPhase matches without checking the feeder.
                            if (networkParam.Phase == PhaseMeasurementEnum.System)
                            {
                                freqParametersPhase.Add(requestedParamWithPhase);
                            }

                            // Under ByFeeder, base parameters are indexed by feeder number. Any
                            // other approach instead adds the parameter to phasesMap through
                            // GetMappingToPhaseComposite for the requested time range.
                            if (flaggingApproach == FlaggingApproachEnum.ByFeeder)
                            {
                                // FlaggingApproach.ByFeeder                                    
                                if (networkParam.FeederNumber != 0)
                                {
                                    // Feeder number 0 is excluded by the check above, so
                                    // parameters with that number never appear in
                                    // feederToBaseParameters.
                                    HashSet<NetworkFeederMeasurementParameter> paramSet;
                                    if (!feederToBaseParameters.TryGetValue(networkParam.FeederNumber, out paramSet))
                                    {
                                        paramSet = new HashSet<NetworkFeederMeasurementParameter>();
                                        feederToBaseParameters[networkParam.FeederNumber] = paramSet;
                                    }
                                    paramSet.Add(requestedParamWithPhase);
                                }
                            }
                            else
                            {
                                // FlaggingApproach.ByPhase
                                GetMappingToPhaseComposite(requestedParamWithPhase, comp, startTime, endTime, ref phasesMap, ref feederTopologies);
                            }
                        }
                    }
                }
                else
                {
                    // Parameters whose clone is not a StandardMeasurementParameter skip
                    // normalization and are returned unchanged in this set.
                    customParameters.Add(param);
                }
            }
        }
    }
}
