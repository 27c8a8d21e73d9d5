/*
 * Sorts feeder measurement parameters into groups keyed by a flag and an event phase, and builds
 * the event list for a component filtered by class and by who generated each event.
 * GetMappingToPhaseComposite works out which keys a parameter's phase belongs to and adds the
 * parameter to the caller's phasesMap. For phases whose key depends on wiring, it asks
 * GetLastTopology, which caches one topology per feeder in the caller's feederToLastTopology
 * dictionary. The caller should pass the same two dictionaries for every parameter of one pass so
 * the map and cache build up together. GetEvents asks the event detection manager how each class
 * is generated, fetches matching events with grouped filters, and keeps compliance events only for
 * the configurations listed for their class.
 */
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {
        #region Feeders Computing

        /// <summary>
        /// Adds param to every phasesMap entry whose key matches its phase, creating the entry if
        /// it does not exist yet. The key's bool is the flag that VAN to VCN set to true and IA to
        /// IC set to false. Phases that depend on wiring get their keys from the feeder's last
        /// topology in the startTime to endTime window. A phase that adds no key leaves phasesMap
        /// unchanged. This covers every case that only breaks, any enum value not listed, and
        /// topology cases with no matching branch.
        /// </summary>
        private void GetMappingToPhaseComposite(NetworkFeederMeasurementParameter param, FENROBEXLocalComponent physicalComp, long startTime, long endTime, ref Dictionary<Tuple<bool, EventsPhasesEnum>, HashSet<NetworkFeederMeasurementParameter>> phasesMap, ref Dictionary<uint, TopologyEnum> feederToLastTopology)
        {
            // A HashSet, and Tuple compares by value, so a key added twice still adds param to
            // that entry only once.
            HashSet<Tuple<bool, EventsPhasesEnum>> calungTypes = new HashSet<Tuple<bool, EventsPhasesEnum>>();

            switch (param.Phase)
            {
                case PhaseMeasurementEnum.Ground:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.G));
                    break;
                case PhaseMeasurementEnum.A:
                case PhaseMeasurementEnum.A_NG:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.A));
                    break;
                case PhaseMeasurementEnum.B:
                case PhaseMeasurementEnum.B_NG:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.B));
                    break;
                case PhaseMeasurementEnum.C:
                case PhaseMeasurementEnum.C_NG:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.C));
                    break;
                // Several neutral-related phases share the (true, N) key, so their parameters end
                // up in the same group.
                case PhaseMeasurementEnum.N:
                case PhaseMeasurementEnum.S123_NG:
                case PhaseMeasurementEnum.N1_NG:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.N));
                    break;
                case PhaseMeasurementEnum.VAN:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.AN));
                    break;
                case PhaseMeasurementEnum.VBN:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.BN));
                    break;
                case PhaseMeasurementEnum.VCN:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.CN));
                    break;
                case PhaseMeasurementEnum.IA:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.A));
                    break;
                case PhaseMeasurementEnum.IB:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.B));
                    break;
                case PhaseMeasurementEnum.IC:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.C));
                    break;
                // Unknown is mapped like IN, to (false, N), rather than being skipped.
                case PhaseMeasurementEnum.IN:
                case PhaseMeasurementEnum.N_NG:
                case PhaseMeasurementEnum.SumNG:
                case PhaseMeasurementEnum.SumNG1:
                case PhaseMeasurementEnum.N2_NG:
                case PhaseMeasurementEnum.Unknown:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.N));
                    break;
                case PhaseMeasurementEnum.A_N:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.AN));
                    break;
                case PhaseMeasurementEnum.B_N:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.BN));
                    break;
                case PhaseMeasurementEnum.C_N:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.CN));
                    break;
                case PhaseMeasurementEnum.AvaragePhaseToGround:
                case PhaseMeasurementEnum.V1:
                case PhaseMeasurementEnum.SIG_A:
                case PhaseMeasurementEnum.L1_F:
                    // The lastTopology variable declared here is reused by the later cases in this
                    // switch, since they all share the switch's scope.
                    TopologyEnum lastTopology = GetLastTopology(param.FeederNumber, physicalComp, startTime, endTime, ref feederToLastTopology);
                    // For wiring without a neutral, the first-phase parameter goes under A with
                    // both flag values. With ThreeP4Wire or Net3PWYE it goes under AN instead.
                    // Example: V1 on a ThreeP4Wire feeder adds (true, AN) and (false, AN).
                    if (lastTopology == TopologyEnum.OneP2Wire ||
                        lastTopology == TopologyEnum.TwoP3Wire ||
                        lastTopology == TopologyEnum.ThreeP3Wire)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.A));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.A));
                    }
                    else if (lastTopology == TopologyEnum.ThreeP4Wire ||
                       lastTopology == TopologyEnum.Net3PWYE)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.AN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.AN));
                    }
                    break;
                case PhaseMeasurementEnum.BvaragePhaseToGround:
                case PhaseMeasurementEnum.V2:
                case PhaseMeasurementEnum.SIG_B:
                case PhaseMeasurementEnum.L2_F:
                    lastTopology = GetLastTopology(param.FeederNumber, physicalComp, startTime, endTime, ref feederToLastTopology);
                    if (lastTopology == TopologyEnum.OneP2Wire ||
                        lastTopology == TopologyEnum.TwoP3Wire ||
                        lastTopology == TopologyEnum.ThreeP3Wire)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.B));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.B));
                    }
                    else if (lastTopology == TopologyEnum.ThreeP4Wire ||
                       lastTopology == TopologyEnum.Net3PWYE)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.BN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.BN));
                    }
                    break;
                case PhaseMeasurementEnum.CvaragePhaseToGround:
                case PhaseMeasurementEnum.V3:
                case PhaseMeasurementEnum.SIG_C:
                case PhaseMeasurementEnum.L3_F:
                    lastTopology = GetLastTopology(param.FeederNumber, physicalComp, startTime, endTime, ref feederToLastTopology);
                    if (lastTopology == TopologyEnum.OneP2Wire ||
                        lastTopology == TopologyEnum.TwoP3Wire ||
                        lastTopology == TopologyEnum.ThreeP3Wire)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.C));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.C));
                    }
                    else if (lastTopology == TopologyEnum.ThreeP4Wire ||
                       lastTopology == TopologyEnum.Net3PWYE)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.CN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.CN));
                    }
                    break;
                // Neutral combined phases go under N with both flag values, with no topology
                // lookup.
                case PhaseMeasurementEnum.NvaragePhaseToGround:
                case PhaseMeasurementEnum.SIG_N:
                case PhaseMeasurementEnum.N_NEW:
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.N));
                    calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.N));
                    break;
                // Sum fans out to all three phases with the true flag, but only for ThreeP3Wire
                // (A, B, C) or Net3PWYE (AN, BN, CN). Example: Sum on a ThreeP4Wire or OneP2Wire
                // feeder adds nothing.
                case PhaseMeasurementEnum.Sum:
                    lastTopology = GetLastTopology(param.FeederNumber, physicalComp, startTime, endTime, ref feederToLastTopology);

                    if (lastTopology == TopologyEnum.ThreeP3Wire)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.A));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.B));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.C));
                    }
                    else if (lastTopology == TopologyEnum.Net3PWYE)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.AN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.BN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.CN));
                    }
                    break;
                // B3NN mirrors Sum, but with the false flag.
                case PhaseMeasurementEnum.B3NN:
                    lastTopology = GetLastTopology(param.FeederNumber, physicalComp, startTime, endTime, ref feederToLastTopology);
                    if (lastTopology == TopologyEnum.ThreeP3Wire)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.A));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.B));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.C));
                    }
                    else if (lastTopology == TopologyEnum.Net3PWYE)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.AN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.BN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.CN));
                    }
                    break;
                // These two phases go under all three phases with both flags, giving six keys for
                // ThreeP3Wire or Net3PWYE and none for other topologies.
                case PhaseMeasurementEnum.Net_Foherence:
                case PhaseMeasurementEnum.Net_Frequency:
                    lastTopology = GetLastTopology(param.FeederNumber, physicalComp, startTime, endTime, ref feederToLastTopology);

                    if (lastTopology == TopologyEnum.ThreeP3Wire)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.A));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.B));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.C));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.A));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.B));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.C));
                    }
                    else if (lastTopology == TopologyEnum.Net3PWYE)
                    {
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.AN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.BN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(true, EventsPhasesEnum.CN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.AN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.BN));
                        calungTypes.Add(new Tuple<bool, EventsPhasesEnum>(false, EventsPhasesEnum.CN));
                    }
                    break;
                // These phases and the ones below map to no key, so the parameter is not grouped
                // at all.
                case PhaseMeasurementEnum.Cg:
                    break;
                case PhaseMeasurementEnum.Clc:
                    break;
                case PhaseMeasurementEnum.CD_F:
                    break;
                case PhaseMeasurementEnum.CN:
                    break;
                case PhaseMeasurementEnum.CPC:
                    break;
                case PhaseMeasurementEnum.Cx:
                    break;
                case PhaseMeasurementEnum.D:
                    break;
                case PhaseMeasurementEnum.DF:
                    break;
                case PhaseMeasurementEnum.Dg:
                    break;
                case PhaseMeasurementEnum.Dp:
                    break;
                case PhaseMeasurementEnum.Dt:
                    break;
                case PhaseMeasurementEnum.Dxc:
                    break;
                case PhaseMeasurementEnum.E:
                    break;
                case PhaseMeasurementEnum.Eg:
                    break;
                case PhaseMeasurementEnum.Del:
                    break;
                case PhaseMeasurementEnum.FeederPtIndex:
                    break;
                case PhaseMeasurementEnum.FOHERENCE_NET:
                    break;
                case PhaseMeasurementEnum.FOHERENCE_TEST:
                    break;
                case PhaseMeasurementEnum.FREQUENCY_NET:
                    break;
                case PhaseMeasurementEnum.FREQUENCY_TEST:
                    break;
                case PhaseMeasurementEnum.G_2U0:
                    break;
                case PhaseMeasurementEnum.G_60R0:
                    break;
                case PhaseMeasurementEnum.I:
                    break;
                case PhaseMeasurementEnum.K:
                    break;
                case PhaseMeasurementEnum.L1_DXC:
                    break;
                case PhaseMeasurementEnum.L3_DXC:
                    break;
                case PhaseMeasurementEnum.Lk:
                    break;
                case PhaseMeasurementEnum.M:
                    break;
                case PhaseMeasurementEnum.Mg:
                    break;
                case PhaseMeasurementEnum.Mp:
                    break;
                case PhaseMeasurementEnum.MTD:
                    break;
                case PhaseMeasurementEnum.Ng:
                    break;
                case PhaseMeasurementEnum.P:
                    break;
                case PhaseMeasurementEnum.Pg:
                    break;
                case PhaseMeasurementEnum.Q:
                    break;
                case PhaseMeasurementEnum.R:
                    break;
                case PhaseMeasurementEnum.Rg:
                    break;
                case PhaseMeasurementEnum.S:
                    break;
                case PhaseMeasurementEnum.S_NEUTRAL:
                    break;
            }

            // Every collected key receives the same param.
            foreach (Tuple<bool, EventsPhasesEnum> calungType in calungTypes)
            {
                HashSet<NetworkFeederMeasurementParameter> values;
                // The first time a key is seen, an empty set is created and stored, so later
                // parameters with the same key join the same set.
                if (!phasesMap.TryGetValue(calungType, out values))
                {
                    values = new HashSet<NetworkFeederMeasurementParameter>();
                    phasesMap[calungType] = values;
                }
                // The set ignores a parameter it already holds, according to that type's equality.
                values.Add(param);
            }
        }

        /// <summary>
        /// Returns the topology for feederID, reading the component only on a cache miss. Once a
        /// feeder is cached, later calls return the stored value whatever startTime and endTime
        /// they pass.
        /// </summary>
        private TopologyEnum GetLastTopology(uint feederID, FENROBEXLocalComponent physicalComp, long startTime, long endTime, ref Dictionary<uint, TopologyEnum> feederToLastTopology)
        {
            TopologyEnum lastTopology;
            if (!feederToLastTopology.TryGetValue(feederID, out lastTopology))
            {
                // The component's topology list for the feeder within the time window is read only
                // here, on a cache miss.
                List<TopologyAndStartEndTime> topologiesList = physicalComp.GetTopologiesListAcoordingToFeederID(feederID, startTime, endTime);
                if (topologiesList.Count > 0)
                {
                    // The last element of the list is taken as the current topology. Example: a
                    // list of ThreeP3Wire then Net3PWYE yields Net3PWYE.
                    lastTopology = topologiesList.Last().Topology;
                }
                else
                {
                    // With no topology in the window, ThreeP3Wire is assumed. Sum, B3NN and the
                    // frequency cases then pick the A, B, C keys.
                    lastTopology = TopologyEnum.ThreeP3Wire;
                }
                // The result is cached, including the default, so an empty lookup is not repeated
                // for this feeder.
                feederToLastTopology[feederID] = lastTopology;
            }
            return lastTopology;
        }

        #endregion

        #region Events Calculations – Single events list
        /// <summary>
        /// Looks up the physical component for the request's object ID and returns GetEventsTimes
        /// for it. The ID is read with .Value, so it must be set.
        /// </summary>
        private List<Tuple<PQZDateTime, PQZDateTime>> GetEventsTimesForStatistics(long startTime, long endTime, GetStatisticsRecord requestRecord, ClassFilter filter = null)
        {
            List<Tuple<PQZDateTime, PQZDateTime>> result = new List<Tuple<PQZDateTime, PQZDateTime>>();
            FENROBEXPhysicalComponent physicalComp;
            // If no component is registered for the ID, the empty list created above is returned.
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent(requestRecord.ObjectID.Value, out physicalComp))
            {
                result = GetEventsTimes(startTime, endTime, physicalComp, filter);
            }
         
            return result;
        }

        /// <summary>
        /// Builds a new container holding the events of copm between startTime and endTime. Only
        /// the classes chosen by the filter, or all known classes when there is no filter, are
        /// included. Events from classes mapped to Compliance are kept only for listed
        /// configuration IDs. Events from other classes are kept only if they were not generated by
        /// Compliance.
        /// </summary>
        private EventsContainer GetEvents(long startTime, long endTime, FENROBEXLocalComponent copm, ClassFilter filter = null)
        {
            EventsContainer eventContainer = new EventsContainer();
            List<EventClass> requiredClasses;
            // A null filter and a filter with no values mean the same thing: use every class in
            // _eventClasses.
            if (filter == null || filter.ValueList.Count==0)
            {
                requiredClasses = _eventClasses;
            }
            else
            {
                // The filter's values must all be EventClass instances, or Cast throws
                // InvalidCastException.
                requiredClasses = filter.ValueList.Cast<EventClass>().ToList();
            }
            bool calcAll;
            Dictionary<EventClass, List<uint>> complianceObjects;
            // classesGeneratedByMapping gives each class its generator. complianceObjects lists,
            // per class, the configuration IDs whose compliance events count. Both are used below
            // to select events.
            Dictionary<EventClass, GeneratedByEnum> classesGeneratedByMapping = FENROBEXEventDetectionManager.Instance.GetComplianceEventGeneratedBy(copm, requiredClasses, out calcAll, out complianceObjects);
            FiltersGroupContainer filtersGroupContainer = new FiltersGroupContainer();
            // One filter group per class: a class filter, plus a GeneratedBy filter for classes
            // mapped to Compliance.
            foreach (KeyValuePair<EventClass, GeneratedByEnum> complianceEventClassRow in classesGeneratedByMapping)//add filter on class and generatedBy(only for COMPluance)
            {
                FiltersGroup filtersGroup = new FiltersGroup();
                ClassFilter classFilter = new ClassFilter();
                classFilter.AddSingleValue(complianceEventClassRow.Key);
                filtersGroup.AddFilter(classFilter);
                // The GeneratedBy filter is matched against the enum name string, so it relies on
                // Compliance.ToString() matching how events store it.
                if (complianceEventClassRow.Value == GeneratedByEnum.Compliance)
                {
                    GeneratedByFilter generatedByFilter = new GeneratedByFilter();
                    generatedByFilter.AddSingleValue(complianceEventClassRow.Value.ToString());
                    filtersGroup.AddFilter(generatedByFilter);
                }
                filtersGroupContainer.AddFilterGroup(filtersGroup);
            }
          
            uint totalCount;
            // Requests a plain list of at most 10000 events, with the Latest limit type and no
            // segmentation, using the grouped filters built above.
            EventsContainer eventsContainer = copm.GetEvents(startTime, endTime, EventRequestTypeEnum.List, filtersGroupContainer, 10000, LimitTypeEnum.Latest, SegmentationTypeEnum.None, true, out totalCount);
            {
                // ToList makes a snapshot, so the loop walks a fixed list while the separate
                // result container is filled.
                foreach (EventBase curEvent in eventsContainer.ToList())
                {
                    PQEvent pqEvent = curEvent as PQEvent;

                    // Each event is treated as a PQEvent, and its class is looked up in the
                    // generator mapping to choose a branch.
                    if (classesGeneratedByMapping[pqEvent.Class] == GeneratedByEnum.Compliance)
                    {
                        uint configurationID = (uint)pqEvent.ConfigurationID;
                        // A compliance event is kept only when its configuration ID is among the
                        // IDs listed for its class. Example: with IDs {4, 7}, an event from
                        // configuration 5 is dropped.
                        if (complianceObjects[pqEvent.Class].Contains(configurationID))
                        {
                            eventContainer.AddEvent(curEvent);
                        }
                    }
                    else if (!pqEvent.GeneratedBy.ToString().Equals(GeneratedByEnum.Compliance.ToString()))//if it's not compliance
                    {
                        eventContainer.AddEvent(curEvent);
                    }
                }
            }
            // The returned container holds only the events that passed the checks above, not the
            // full fetched set.
            return eventContainer;
        }
        #endregion
    }
}
