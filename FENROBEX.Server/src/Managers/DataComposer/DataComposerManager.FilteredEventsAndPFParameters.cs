/*
 * Collects events for a time range from a local component and narrows the event query by event
 * class. A single configuration-ID filter narrows it by the configuration-to-class mapping
 * instead, and the returned events are then filtered by configuration ID and generated-by mode.
 * GetEventsTimes reduces those events to start and end pairs. ZeroSyncDataList walks measured
 * cycles against synchronized slots in time order and resets every slot that a valid cycle covers.
 * RemoveInternalCalculationParameters drops parameters the request did not ask for, and
 * BuildPFParameters turns a power-factor parameter into its active, reactive and apparent power
 * parameters, plus THD parameters for the network groups.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.DataComposer
{
    /// <summary>
    /// Data Composer Manager class
    /// </summary>
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// Returns the events between startTime and endTime for comp. Only a single CONFIG_ID or
        /// CLASS filter narrows the query. No filter, an empty group, more than one filter, or any
        /// other single filter type all fall back to the class list in _eventClasses, so the extra
        /// filters of a larger group are not applied here.
        /// </summary>
        private EventsContainer GetEvents(long startTime, long endTime, FENROBEXLocalComponent comp, 
            FiltersGroup filter = null)
        {
            EventsContainer foundedEvents = new EventsContainer();
            ///Because geting all events is DB is heavy, create somme optimization:
            ///* First, look if there is a class filter:
            ///  If there is just one class => add query to get just from that class events from db.
            ///  If there more then one class => add query to get just this classe events from db.
            if (null == filter || 0 == filter.FiltersCount)
            {
                foundedEvents = GetFilteredByClassEvents(startTime, endTime, comp, _eventClasses);
                return foundedEvents;
            }
            else if (1 == filter.FiltersCount)
            {
                // FiltersCount is 1 here, so First() takes the only filter, and its FilterType
                // picks how the query is built.
                FilterBase foundedFilter = filter.GetAllFilters().First();
                switch (foundedFilter.FilterType)
                {
                    case FilterTypeEnum.CONFIG_ID:
                        // filters gets one filter group per configuration ID. mappedConfIDs holds
                        // the IDs listed in the component's last TRAND_TO_EVENT_CLASS_MAPPING
                        // configuration. It stays empty when that configuration is missing or its
                        // value is not a list of uint.
                        var filters = new FiltersGroupContainer();
                        var config = comp.GetLastConfiguration(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.TRAND_TO_EVENT_CLASS_MAPPING);
                        HashSet<EventClass> classesToGet = new HashSet<EventClass>();
                        HashSet<uint> mappedConfIDs = new HashSet<uint>();
                        HashSet<uint> manualConfIDs = new HashSet<uint>();
                        HashSet<uint> classConfIDs = new HashSet<uint>();
                        if (null != config && null != config.ConfigurationValue
                            && config.ConfigurationValue is FENROBEXValue<ListValuesContainer<uint>> mappingValue)
                        {
                            mappedConfIDs = new HashSet<uint>(mappingValue.Value);
                        }
                        var configFilter = foundedFilter as ConfigIDFilter;
                        // The filter's values are cast to uint and passed to the detection
                        // manager, which returns pairs of configuration ID (Key) and event class
                        // (Value).
                        var eventGeneratedBy = FENROBEXEventDetectionManager.Instance.GetEventsClassMappingByConfID(configFilter
                            .ValueList.Select(e => ((uint)e)));
                        foreach (var item in eventGeneratedBy)
                        {
                            FiltersGroup filterGroup = new FiltersGroup();
                            // IDs listed in the mapping configuration are matched later by
                            // configuration ID alone and get no class filter. Every other ID adds
                            // its class to the query and to classesToGet. Example: pairs {5→X,
                            // 7→Y} with mappedConfIDs {5} give manualConfIDs {5}, classesToGet {Y}
                            // and classConfIDs {7}.
                            if (mappedConfIDs.Contains(item.Key))
                            {
                                manualConfIDs.Add(item.Key);
                                filters.AddFilterGroup(filterGroup);
                                filters.AddFilterGroup(filterGroup);
                            }
                            else
                            {
                                classesToGet.Add(item.Value);
                                classConfIDs.Add(item.Key);
                                ClassFilter classFilter = new ClassFilter();
                                classFilter.AddSingleValue(item.Value);
                                filterGroup.AddFilter(classFilter);
                                filters.AddFilterGroup(filterGroup);
                            }
                        }
                        uint count = 0;
                        // One visual query is made over all groups, with a MaximalCount limit of
                        // 10000. The out count is not read afterwards.
                        foreach (var evt in comp.GetEvents(startTime, endTime, EventRequestTypeEnum.Visual,
                            filters, 10000, LimitTypeEnum.MaximalCount, SegmentationTypeEnum.StillAtRange, true,
                            out count))
                        {
                            // Only PQ events are kept. Continuing the example: an event with
                            // configuration 5 is kept whatever its class, and a class Y event with
                            // configuration 9 is kept. A class Y event with configuration 7 is
                            // dropped because 7 is in classConfIDs.
                            if (evt is PQEvent pqEvent)
                            {
                                if (manualConfIDs.Contains((uint)pqEvent.ConfigurationID))
                                {
                                    foundedEvents.AddEvent(pqEvent);
                                }
                                else if (classesToGet.Contains(pqEvent.Class)
                                    && !classConfIDs.Contains((uint)pqEvent.ConfigurationID))
                                {
                                    foundedEvents.AddEvent(pqEvent);
                                }
                            }
                        }
                        return foundedEvents;
                    case FilterTypeEnum.CLASS:
                        // For a class filter, the requested classes take the place of
                        // _eventClasses in the class-based query.
                        var neededEventClassList = (foundedFilter as ClassFilter).GetAllEventClassed().ToList();
                        foundedEvents = GetFilteredByClassEvents(startTime, endTime, comp, neededEventClassList);
                        return foundedEvents;
                    default:
                        foundedEvents = GetFilteredByClassEvents(startTime, endTime, comp, _eventClasses);
                        return foundedEvents;
                }
            }
            else
            {
                foundedEvents = GetFilteredByClassEvents(startTime, endTime, comp, _eventClasses);
                return foundedEvents;
            }
        }

        /// <summary>
        /// Queries events for the given classes, with one filter group per class built from the
        /// generated-by mode the detection manager reports, then filters the results per class.
        /// Every returned PQ event whose class is not MeasurementsLimitsExceeding is looked up by
        /// indexer in eventGeneratedByMode. Events of Manual classes are also looked up in
        /// wantedConfIDsDictionary, so their classes must be keys there.
        /// </summary>
        private EventsContainer GetFilteredByClassEvents(long startTime, long endTime, FENROBEXLocalComponent comp, 
            List<EventClass> neededEventClassList)
        {
            EventsContainer foundedEvents = new EventsContainer();

            var filters = new FiltersGroupContainer();
            var eventClassesMap = comp.GetLastConfiguration(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.TRAND_TO_EVENT_CLASS_MAPPING);

            ///* than look if there is the sub class in the relvant class, and make query for each class 
            ///  requested, with the relevant class filter.
            var eventGeneratedByMode = FENROBEXEventDetectionManager.Instance.GetComplianceEventGeneratedBy(
                comp, neededEventClassList, out bool isCheckParameterInfo, out Dictionary<EventClass, List<uint>> wantedConfIDsDictionary);
            List<EventClass> classNeededToGetByID = new List<EventClass>();
            // Each class gets a class filter. Only a class in Manual mode also gets a generated-by
            // filter, whose value is the enum's name.
            foreach (var eventGenMode in eventGeneratedByMode)
            {
                FiltersGroup filterGroup = new FiltersGroup();
                ClassFilter clsFilter = new ClassFilter();
                clsFilter.AddSingleValue(eventGenMode.Key);

                GeneratedByFilter genFilter = new GeneratedByFilter();
                genFilter.AddSingleValue(eventGenMode.Value.ToString());

                filterGroup.AddFilter(clsFilter);
                if (eventGenMode.Value == GeneratedByEnum.Manual)
                {
                    /// In manual mode need subclasses.
                    filterGroup.AddFilter(genFilter);
                }
                else
                {
                    /// In automatic mode there is no need to filter just in higher class and limit result in the end.
                    classNeededToGetByID.Add(eventGenMode.Key);
                }
                filters.AddFilterGroup(filterGroup);
            }
            uint count = 1;
            foreach (var evt in comp.GetEvents(startTime, endTime, EventRequestTypeEnum.Visual, 
                filters, 10000, LimitTypeEnum.MaximalCount, SegmentationTypeEnum.StillAtRange, true, 
                out count).ToList())
            {
                // Events that are not PQ events, and events of class MeasurementsLimitsExceeding,
                // skip every check and are added.
                if (evt is PQEvent pq && pq.Class != EventClass.MeasurementsLimitsExceeding)
                {
                    // For a Manual-mode class, an event is kept only when its configuration ID is
                    // in that class's list in wantedConfIDsDictionary.
                    if (eventGeneratedByMode[pq.Class] == GeneratedByEnum.Manual)
                    {
                        uint key = (uint)pq.ConfigurationID;
                        bool isWantedEvent = wantedConfIDsDictionary[pq.Class].Contains(key);
                        if (!isWantedEvent)
                        {
                            continue;
                        }
                        else
                        {
                            foundedEvents.AddEvent(evt);
                        }
                    }
                    else
                    {
                        // For any other mode, GeneratedBy is compared in string form with the name
                        // of GeneratedByEnum.Manual, so manually generated events of
                        // automatic-mode classes are dropped.
                        if (!pq.GeneratedBy.ToString().Equals(GeneratedByEnum.Manual.ToString()))
                        {
                            foundedEvents.AddEvent(evt);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    foundedEvents.AddEvent(evt);
                }
            }
            return foundedEvents;
        }

        /// <summary>
        /// Reduces the events returned by GetEvents to (StartTime, EndTime) pairs, in the
        /// container's iteration order. copm goes through a cast to FENROBEXLocalComponent, so it
        /// must be one. filter is passed on as GetEvents' filter group.
        /// </summary>
        private List<Tuple<PQZDateTime, PQZDateTime>> GetEventsTimes(long startTime, long endTime, 
            FENROBEXPhysicalComponent copm, ClassFilter filter = null)
        {
            List<Tuple<PQZDateTime, PQZDateTime>> eventsTimeList = new List<Tuple<PQZDateTime, PQZDateTime>>();
            foreach (var item in GetEvents(startTime, endTime, (FENROBEXLocalComponent)copm, filter))
            {
                eventsTimeList.Add(new Tuple<PQZDateTime, PQZDateTime>(item.StartTime, item.EndTime));
            }
            return eventsTimeList;
        }

        /// <summary>
        /// startTime, endTime and data run in parallel, one entry per cycle. syncStartTime,
        /// syncEndTime and syncDataList run in parallel, one entry per slot. Both sets must be in
        /// ascending time order, since the slot index only moves forward across all cycles.
        /// Shortened cycle ends are written back into endTime, so the caller sees them.
        /// </summary>
        private void ZeroSyncDataList(List<long> startTime, List<long> endTime, List<float> data, 
            List<long> syncStartTime, List<long> syncEndTime, ref List<SyncValue> syncDataList)
        {
            // counter is the first slot that may still overlap a cycle. It is shared by all cycles
            // and never moves back.
            int counter = 0;

            for (int i = 0; i < startTime.Count; i++)
            {
                long cycleDuration = (long)(endTime[i] - startTime[i]);
                // Stays 0 for the first cycle, which turns the gap check off for it.
                long cycleDurationBefore = 0;
                if (i > 0)
                {
                    cycleDurationBefore = (long)(endTime[i - 1] - startTime[i - 1]);
                }

                // To handle gap effect.
                if (float.IsNaN(data[i])
                    || (cycleDurationBefore != 0 && cycleDurationBefore * 2 < cycleDuration))
                {
                    if (float.IsNaN(data[i]))
                    {
                        continue;
                    }

                    endTime[i] = startTime[i] + cycleDurationBefore;
                }

                bool found = false;
                // Slots that do not overlap the current cycle are passed over by advancing
                // counter. The search stops at the first overlap or when the slots run out.
                while (!found && counter < syncStartTime.Count)
                {
                    /// Either as start inside the range or end inside the range
                    /// or the range start and end are inside the compared range.
                    if ((startTime[i] < syncEndTime[counter]) && (endTime[i] > syncStartTime[counter]))
                    {
                        // From the first overlapping slot, each following slot that still overlaps
                        // is reset. Both breaks leave counter on the slot, so the next cycle
                        // starts there and may reset it again. Example: cycle [0,10] with slots
                        // [0,5], [5,10] and [10,15] resets the first two and stops at index 2,
                        // because 10 <= 10.
                        for (; counter < syncStartTime.Count; counter++)
                        {
                            if ((startTime[i] >= syncEndTime[counter]) || (endTime[i] <= syncStartTime[counter]))
                            {
                                break;
                            }

                            ///* setting the result to NaN indecate
                            ///  that the data point is not valid.
                            syncDataList[counter].Reset();
                            if (endTime[i] < syncEndTime[counter])
                                break;
                        }
                        // Set even when the for loop ran past the last slot, which ends the search
                        // for this cycle.
                        found = true;
                    }
                    else
                    {
                        counter++;
                    }
                }
            }
        }

        /// <summary>
        /// Removes parameterToCheck from both parmatersContainer and wantedParameters when the
        /// request did not ask for it. A non-harmonic parameter must be in requestRecord.Parameters
        /// by that type's equality. A harmonic one is kept if any requested parameter has the same
        /// code once BuidCodeWithoutHarmonicFromParameter drops the harmonic part, whichever
        /// harmonic that requested parameter names.
        /// </summary>
        private static void RemoveInternalCalculationParameters(GetBaseDataRecord requestRecord, 
            MeasurementParameterAndValuesContainer parmatersContainer, List<MeasurementParameterBase> wantedParameters, 
            MeasurementParameterBase parameterToCheck)
        {
            ///* Eliminate internal calculation parameters failed
            ///* For example, if need RMS and direct not requeted,
            ///* but needed direct for RMS calculation, and RMS failed,
            ///* remove the internal direct from results.
            if (!parameterToCheck.IsHarmonicParameter)
            {
                if (!requestRecord.Parameters.Contains(parameterToCheck))
                {
                    parmatersContainer.Remove(parameterToCheck);
                    wantedParameters.Remove(parameterToCheck);
                }
            }
            else
            {
                bool need = false;
                string codeWithoutHarmoic = parameterToCheck.BuidCodeWithoutHarmonicFromParameter();
                foreach (var parameter in requestRecord.Parameters)
                {
                    string codeWithoutHarmoicToCheck =
                        parameter.BuidCodeWithoutHarmonicFromParameter();
                    if (codeWithoutHarmoic.Equals(codeWithoutHarmoicToCheck))
                    {
                        need = true;
                        break;
                    }
                }
                if (need == false)
                {
                    parmatersContainer.Remove(parameterToCheck);
                    wantedParameters.Remove(parameterToCheck);
                }
            }
        }

        /// <summary>
        /// Makes three clones of stdParam and regroups them as active, reactive and apparent power,
        /// then packs them into a PowerFactorParameters. Only Group is changed on those clones. The
        /// network groups also get a THD list, and any group not listed below throws
        /// NotSupportedException.
        /// </summary>
        private PowerFactorParameters BuildPFParameters(StandardMeasurementParameter stdParam,
            FENROBEXLocalComponent localComponent, long reuqestStart, long requestEnd)
        {
            StandardMeasurementParameter pQParameter = stdParam.Clone() as StandardMeasurementParameter;
            StandardMeasurementParameter pfQParameter = stdParam.Clone() as StandardMeasurementParameter;
            StandardMeasurementParameter pfSParameter = stdParam.Clone() as StandardMeasurementParameter;
            List<MeasurementParameterBase> thdParams = null;
            switch (stdParam.Group)
            {
                case Group.PF_Lag:
                case Group.PF_Lead:
                    pQParameter.Group = Group.TotalActivePower;
                    pfQParameter.Group = Group.TotalReactivePower;
                    pfSParameter.Group = Group.TotalApparentPower;
                    break;
                case Group.PF_BlankCoil_1:
                case Group.PF_Worst_1:
                    pQParameter.Group = Group.TotalActivePower_BlankCoil;
                    pfQParameter.Group = Group.TotalReactivePower_BlankCoil;
                    pfSParameter.Group = Group.TotalApparentPower_BlankCoil;
                    break;
                // The network groups mix sources: active and apparent power use the BlankCoil
                // groups, while reactive power uses the plain total. Here stdParam must be a
                // NetworkFeederMeasurementParameter, because both as casts below are dereferenced
                // without a null check.
                case Group.PF_NetworkBlanking:
                case Group.PF_NetworkWorst:
                    pQParameter.Group = Group.TotalActivePower_BlankCoil;
                    pfQParameter.Group = Group.TotalReactivePower;
                    pfSParameter.Group = Group.TotalApparentPower_BlankCoil;
                    NetworkFeederMeasurementParameter cleantpQParameter
                        = (stdParam.Clone() as NetworkFeederMeasurementParameter);
                    // The THD parameter starts as THD_fund on an RMS base. The phase switch below
                    // sets its phase and, for all phases, regroups it.
                    cleantpQParameter.Group = Group.THD_fund;
                    cleantpQParameter.CalcultionBase = CalculationBase.RMS;

                    thdParams = new List<MeasurementParameterBase>();
                    var networkFeederMeasurementParameter = (stdParam as NetworkFeederMeasurementParameter);
                    // The topology comes from the first entry returned for the feeder over the
                    // request range. First() throws InvalidOperationException when the list is
                    // empty.
                    var feederwithoutBlankCoil
                        = localComponent.GetTopologiesListAcoordingToFeederID(
                            cleantpQParameter.FeederNumber,
                            reuqestStart, requestEnd).First().Topology;

                    // A single phase A, B or C yields one THD_fund parameter. It is line-to-line
                    // (AB, BC or CA) for SplitPhase, MONOPHASE or TWO_PHASE feeders, and
                    // line-to-neutral (A_N, B_N or C_N) otherwise. Any other phase value leaves
                    // thdParams an empty list, which is still assigned to THD.
                    switch (networkFeederMeasurementParameter.Phase)
                    {
                        case PhaseMeasurementEnum.A:
                            if (feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase
                                || feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.MONOPHASE
                                || feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.TWO_PHASE)
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.AB;
                            }
                            else
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.A_N;
                            }
                            thdParams.Add(cleantpQParameter);
                            break;
                        case PhaseMeasurementEnum.B:
                            if (feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase
                                || feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.MONOPHASE
                                || feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.TWO_PHASE)
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.BC;
                            }
                            else
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.B_N;
                            }
                            thdParams.Add(cleantpQParameter);
                            break;
                        case PhaseMeasurementEnum.C:
                            if (feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase
                                || feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.MONOPHASE
                                || feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.TWO_PHASE)
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.CA;
                            }
                            else
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.C_N;
                            }
                            thdParams.Add(cleantpQParameter);
                            break;
                        // For all phases, the list gets six entries: three THD_THUD parameters,
                        // one per phase, then three THD_RMS1 copies of them in the same phase
                        // order.
                        case PhaseMeasurementEnum.all:
                            if (feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase
                                || feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.MONOPHASE
                                || feederwithoutBlankCoil == FENROBEX.Data.Configurations.Enums.TopologyEnum.TWO_PHASE)
                            {
                                cleantpQParameter.Group = Group.THD_THUD;
                                cleantpQParameter.CalcultionBase = CalculationBase.RMS;
                                // The clones are made after Group and CalcultionBase are set, so
                                // they carry THD_THUD on an RMS base. Phases are set after
                                // cloning: the original gets AB, the first clone BC and the second
                                // CA.
                                NetworkFeederMeasurementParameter aBphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter bCphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                cleantpQParameter.Phase = PhaseMeasurementEnum.AB;
                                aBphaseTempParam.Phase = PhaseMeasurementEnum.BC;
                                bCphaseTempParam.Phase = PhaseMeasurementEnum.CA;
                                thdParams.Add(cleantpQParameter);
                                thdParams.Add(aBphaseTempParam);
                                thdParams.Add(bCphaseTempParam);

                                // The RMS clones are made after the phases are assigned, so they
                                // take AB, BC and CA from their sources, and only their group
                                // changes to THD_RMS1.
                                NetworkFeederMeasurementParameter aRmsphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter bRmsphaseTempParam
                                    = aBphaseTempParam.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter cRmsphaseTempParam
                                    = bCphaseTempParam.Clone() as NetworkFeederMeasurementParameter;
                                aRmsphaseTempParam.Group = Group.THD_RMS1;
                                bRmsphaseTempParam.Group = Group.THD_RMS1;
                                cRmsphaseTempParam.Group = Group.THD_RMS1;
                                thdParams.Add(aRmsphaseTempParam);
                                thdParams.Add(bRmsphaseTempParam);
                                thdParams.Add(cRmsphaseTempParam);
                            }
                            else
                            {
                                // Same six-entry layout for other topologies, using the
                                // line-to-neutral phases A_N, B_N and C_N.
                                cleantpQParameter.Group = Group.THD_THUD;
                                cleantpQParameter.CalcultionBase = CalculationBase.RMS;
                                NetworkFeederMeasurementParameter aNphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter bNphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                cleantpQParameter.Phase = PhaseMeasurementEnum.A_N;
                                aNphaseTempParam.Phase = PhaseMeasurementEnum.B_N;
                                bNphaseTempParam.Phase = PhaseMeasurementEnum.C_N;
                                thdParams.Add(cleantpQParameter);
                                thdParams.Add(aNphaseTempParam);
                                thdParams.Add(bNphaseTempParam);
                                NetworkFeederMeasurementParameter aNRmsphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter bNRmsphaseTempParam
                                    = aNphaseTempParam.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter cNRmsphaseTempParam
                                    = bNphaseTempParam.Clone() as NetworkFeederMeasurementParameter;
                                aNRmsphaseTempParam.Group = Group.THD_RMS1;
                                bNRmsphaseTempParam.Group = Group.THD_RMS1;
                                cNRmsphaseTempParam.Group = Group.THD_RMS1;
                                thdParams.Add(aNRmsphaseTempParam);
                                thdParams.Add(bNRmsphaseTempParam);
                                thdParams.Add(cNRmsphaseTempParam);
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                // The all-feeder groups read the AllFeeders totals, and the high-resolution groups
                // below read the PQZHIP totals. Neither builds a THD list.
                case Group.PF_AllFeedersAlarm1:
                case Group.PF_AllFeedersScorecard:
                    pQParameter.Group = Group.TotalActivePower_AllFeeders;
                    pfQParameter.Group = Group.TotalReactivePower_AllFeeders;
                    pfSParameter.Group = Group.TotalApparentPower_AllFeeders;
                    break;
                case Group.PF_HighResALL:
                case Group.PF_HighResIssue:
                    pQParameter.Group = Group.TotalActivePower_PQZHIP;
                    pfQParameter.Group = Group.TotalReactivePower_PQZHIP;
                    pfSParameter.Group = Group.TotalApparentPower_PQZHIP;
                    break;
                default:
                    throw new NotSupportedException();
            }

            PowerFactorParameters powerFactorParameter = new PowerFactorParameters();
            powerFactorParameter.ActivePower = pQParameter;
            powerFactorParameter.ReactivePower = pfQParameter;
            powerFactorParameter.ApparentPower = pfSParameter;
            // THD is only assigned for the network groups. For every other group,
            // PowerFactorParameters keeps the THD value it was created with.
            if (null != thdParams)
            {
                powerFactorParameter.THD = thdParams;
            }

            return powerFactorParameter;
        }
    }
}
