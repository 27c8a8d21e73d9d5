/*
 * Works out nominal values and scaling factors for electrical measurements from the time-ranged
 * channel, topology and configuration data in the cache. FindNominalAndFactor maps a measurement's
 * phase to a configuration tag, finds the channels behind it and picks a factor of 1 or √3.
 * FindPowerNominalByTime looks up a voltage nominal and a current nominal for each needed phase
 * pair. It then merges them over time with UnionDataListsByTimeUtil and turns each interval into a
 * product of the two, or a sum of such products for the total.
 * TryGetMostUpdatedNominalConfigOfNetwork reads the newest TriNominal value of a network and
 * scales it by the feeder's latest topology.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ConfigurationValues;
using System.Data;
using FENROBEX.FTP;
using FENROBEX.Data.Common.Values;

using FENROBEX.Data;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Compression;

namespace FENROBEX.Server.DataBase.Data
{
    public abstract partial class ComponentConfigurationCache : ConfigurationCacheBase, IDisposable
    {
        /// <summary>
        /// Finds the channels and time ranges for electricalParam's phase between startTime and
        /// endTime, and the factor its nominal needs. The phase's own tag is tried first; only if
        /// that fails is a fallback tag chosen by phase. Returns false for an unmappable phase, a
        /// phase with no fallback, failed lookups or any exception thrown by a fallback lookup.
        /// </summary>
        private bool FindNominalAndFactor(
            long startTime, long endTime,
            NetworkFeederMeasurementParameter electricalParam,
            out double factor,
            out List<IDAndStartEndTimes> channelsAndTimes)
        {
            // Stays 1 when the phase's own tag is found and when the A, B or C fallbacks are used;
            // only the AB, BC, CA, N, G and X fallbacks change it.
            factor = 1;

            // Both Unknown and NONE mean the phase has no tag, and the else branch then returns
            // false without any lookup.
            TagConfigEnum tag = TagPhaseUtils.ConvertPhaseToTag(electricalParam.Phase);
            // Created here so the out parameter holds an empty list on the early false return;
            // each later lookup assigns its own list through out.
            channelsAndTimes = new List<IDAndStartEndTimes>();
            if (tag != TagConfigEnum.Unknown && tag != TagConfigEnum.NONE)
            {

                // On success the tag's channels are kept, the fallback switch is skipped and the
                // method returns true with factor 1.
                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                       electricalParam.FeederNumber, tag, startTime, endTime, out channelsAndTimes))
                {
                    // The catch covers only the fallback lookups; an exception from the first
                    // lookup is not caught here.
                    try
                    {
                        // Each case tries one or two alternative tags; a case that finds nothing
                        // returns false at once.
                        switch (tag)
                        {
                            // Phases A, B and C fall back to the matching Input2 tag and keep
                            // factor 1.
                            case TagConfigEnum.A:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                 electricalParam.FeederNumber, TagConfigEnum.Input2A2, startTime, endTime, out channelsAndTimes))
                                {
                                    return false;
                                }
                                break;
                            case TagConfigEnum.B:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                 electricalParam.FeederNumber, TagConfigEnum.Input2B2, startTime, endTime, out channelsAndTimes))
                                {
                                    return false;
                                }
                                break;
                            case TagConfigEnum.C:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                 electricalParam.FeederNumber, TagConfigEnum.Input2C2, startTime, endTime, out channelsAndTimes))
                                {
                                    return false;
                                }
                                break;
                            // The && short-circuits: Input2A2 is tried only when Input1A2 fails,
                            // and each call overwrites channelsAndTimes, so the list comes from
                            // whichever call ran last. Either success sets the factor to √3, about
                            // 1.732.
                            case TagConfigEnum.AB:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                 electricalParam.FeederNumber, TagConfigEnum.Input1A2, startTime, endTime, out channelsAndTimes)
                                 &&
                                 !GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                 electricalParam.FeederNumber, TagConfigEnum.Input2A2, startTime, endTime, out channelsAndTimes)
                                 )
                                {
                                    return false;
                                }
                                // Reached only after a fallback tag was found, so a direct AB
                                // match never gets this factor.
                                factor = Math.Sqrt(3);
                                break;
                            case TagConfigEnum.BC:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                   electricalParam.FeederNumber, TagConfigEnum.Input1B2, startTime, endTime, out channelsAndTimes)
                                   &&
                                   !GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                   electricalParam.FeederNumber, TagConfigEnum.Input2B2, startTime, endTime, out channelsAndTimes)
                                   )
                                {
                                    return false;
                                }
                                factor = Math.Sqrt(3);
                                break;
                            case TagConfigEnum.CA:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                  electricalParam.FeederNumber, TagConfigEnum.Input1C2, startTime, endTime, out channelsAndTimes)
                                  &&
                                  !GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                  electricalParam.FeederNumber, TagConfigEnum.Input2C2, startTime, endTime, out channelsAndTimes)
                                  )
                                {
                                    return false;
                                }
                                factor = Math.Sqrt(3);
                                break;
                            // N, G and X each have a single Input1 fallback and, once it is found,
                            // also take the √3 factor.
                            case TagConfigEnum.N:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                 electricalParam.FeederNumber, TagConfigEnum.Input1N, startTime, endTime, out channelsAndTimes))
                                {
                                    return false;
                                }
                                factor = Math.Sqrt(3);
                                break;

                            case TagConfigEnum.G:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                               electricalParam.FeederNumber, TagConfigEnum.Input1G, startTime, endTime, out channelsAndTimes))
                                {
                                    return false;
                                }
                                factor = Math.Sqrt(3);
                                break;

                            case TagConfigEnum.X:
                                if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber,
                                  electricalParam.FeederNumber, TagConfigEnum.Input1X, startTime, endTime, out channelsAndTimes))
                                {
                                    return false;
                                }
                                factor = Math.Sqrt(3);
                                break;
                            // Any other tag has no fallback, so failing the first lookup ends in
                            // false.
                            default:
                                {
                                    return false;
                                }
                        }
                    }
                    catch
                    {
                        return false;
                    }


                }
            }
            else
            {
                return false;
            }

            // Reached after either the first lookup or a fallback lookup succeeded.
            return true;
        }





        /// <summary>
        /// Builds time-ranged power nominal values for electricalParam's phase under the given
        /// topology, as three parallel output lists. For each phase pair it needs, it looks up a
        /// voltage-phase nominal and a current-phase nominal over time and multiplies them per
        /// merged interval. Total1Pr sums the three pairs. A false return always leaves the outputs
        /// empty, because they are appended only after every lookup has succeeded.
        /// </summary>
        private bool FindPowerNominalByTime(
            long startTime, long endTime,
            NetworkFeederMeasurementParameter electricalParam,
            TopologyEnum topology,
            out List<long> startTimeList,
            out List<long> endTimeList,
            out List<float> nominalValueList)
        {
            // The output lists are only appended to. If the topology matches no inner case, they
            // stay empty and the method still returns true.
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            nominalValueList = new List<float>();

            List<long> voltageStartTimeList = null;
            List<long> voltageEndTimeList = null;
            List<float> voltageNominalValueList = null;

            List<long> currentStartTimeList = null;
            List<long> currentEndTimeList = null;
            List<float> currentNominalValueList = null;

            // Only the object returned by Clone has its Phase changed below, so electricalParam
            // itself is never written to.
            NetworkFeederMeasurementParameter electricalParam2 = electricalParam.Clone() as NetworkFeederMeasurementParameter;

            // The outer switch picks which phase pair or pairs to look up; the inner switches pick
            // the pair's form by topology.
            PhaseMeasurementEnum mainPhase = electricalParam.Phase;


            switch (mainPhase)
            {
                case PhaseMeasurementEnum.P4LN:
                case PhaseMeasurementEnum.Pt4LN:
                    {
                        // The Delta2Measure and OpenDelta topologies use a single phase with its
                        // "1" current phase. The SimpleDelta ones use a line pair with its "2"
                        // current phase.
                        switch (topology)
                        {
                            case TopologyEnum.ThreePhase3wireDelta2Measure:
                            case TopologyEnum.ThreePhase3wireOpenDelta2Measure:
                            case TopologyEnum.ThreePhase3wireOpenDelta3Measure:
                                {
                                    // The voltage lookup must run before Phase is changed to A1,
                                    // because both lookups share the one cloned parameter.
                                    electricalParam2.Phase = PhaseMeasurementEnum.A;
                                    // Returning false here leaves all three output lists empty.
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.A1;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    // Appends one product per merged interval where both a voltage
                                    // and a current value are present.
                                    FindPowerNominalAndTime(
                                        startTimeList, endTimeList, nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);

                                }
                                break;
                            case TopologyEnum.ThreePhase3wireSimpleDelta3Measure:
                            case TopologyEnum.ThreePhase3wireSimpleOpenDelta3Measure:
                                {
                                    // In the SimpleDelta topologies the voltage nominal comes from
                                    // the line pair AB and the current from A2.
                                    electricalParam2.Phase = PhaseMeasurementEnum.AB;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.A2;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    FindPowerNominalAndTime(
                                        startTimeList, endTimeList, nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                }
                                break;

                        }

                    }


                    break;
                // Same as the P4LN branch, but for the B phase (B/B1 or BC/B2).
                case PhaseMeasurementEnum.P4Ln:
                case PhaseMeasurementEnum.Pt4Ln:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.ThreePhase3wireDelta2Measure:
                            case TopologyEnum.ThreePhase3wireOpenDelta2Measure:
                            case TopologyEnum.ThreePhase3wireOpenDelta3Measure:
                                {
                                    electricalParam2.Phase = PhaseMeasurementEnum.B;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.B1;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    FindPowerNominalAndTime(
                                        startTimeList, endTimeList, nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);

                                }
                                break;
                            case TopologyEnum.ThreePhase3wireSimpleDelta3Measure:
                            case TopologyEnum.ThreePhase3wireSimpleOpenDelta3Measure:
                                {
                                    electricalParam2.Phase = PhaseMeasurementEnum.BC;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.B2;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    FindPowerNominalAndTime(
                                        startTimeList, endTimeList, nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                }
                                break;

                        }

                    }


                    break;
                // Same as the P4LN branch, but for the C phase (C/C1 or CA/C2).
                case PhaseMeasurementEnum.P4lN:
                case PhaseMeasurementEnum.Pt4lN:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.ThreePhase3wireDelta2Measure:
                            case TopologyEnum.ThreePhase3wireOpenDelta2Measure:
                            case TopologyEnum.ThreePhase3wireOpenDelta3Measure:
                                {
                                    electricalParam2.Phase = PhaseMeasurementEnum.C;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.C1;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    FindPowerNominalAndTime(
                                        startTimeList, endTimeList, nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);

                                }
                                break;
                            case TopologyEnum.ThreePhase3wireSimpleDelta3Measure:
                            case TopologyEnum.ThreePhase3wireSimpleOpenDelta3Measure:
                                {
                                    electricalParam2.Phase = PhaseMeasurementEnum.CA;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.C2;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    FindPowerNominalAndTime(
                                        startTimeList, endTimeList, nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                }
                                break;

                        }

                    }


                    break;

                // G3 does not look at the topology: it always pairs X with XN.
                case PhaseMeasurementEnum.G3:

                    electricalParam2.Phase = PhaseMeasurementEnum.X;
                    if (!FindNominalForBasePhasesByTime(
                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                    {
                        return false;
                    }
                    electricalParam2.Phase = PhaseMeasurementEnum.XN;
                    if (!FindNominalForBasePhasesByTime(
                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                    {
                        return false;
                    }
                    FindPowerNominalAndTime(
                        startTimeList, endTimeList, nominalValueList,
                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                        currentStartTimeList, currentEndTimeList, currentNominalValueList);
                    break;
                // Total1Pr looks up all three phase pairs and sums their products interval by
                // interval. Any failed lookup returns false before anything is appended.
                case PhaseMeasurementEnum.Total1Pr:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.ThreePhase3wireDelta2Measure:
                            case TopologyEnum.ThreePhase3wireOpenDelta2Measure:
                            case TopologyEnum.ThreePhase3wireOpenDelta3Measure:
                                {
                                    electricalParam2.Phase = PhaseMeasurementEnum.A;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.A1;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    // Records of the first pair are keyed with id 1, so that after
                                    // merging each interval keeps this pair's values apart from
                                    // the others.
                                    List<ElementWithStartEndTime> id1List = FindTotalPowerNominalAndTime(
                                        startTimeList, endTimeList, 1,
                                        nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                    electricalParam2.Phase = PhaseMeasurementEnum.B;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.B1;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    // Reusing the voltage and current variables is fine, since
                                    // id1List was already built from their earlier values.
                                    List<ElementWithStartEndTime> id2List = FindTotalPowerNominalAndTime(
                                        startTimeList, endTimeList, 2,
                                        nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                    electricalParam2.Phase = PhaseMeasurementEnum.C;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.C1;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    // Third pair, keyed with id 3.
                                    List<ElementWithStartEndTime> id3List = FindTotalPowerNominalAndTime(
                                       startTimeList, endTimeList, 3,
                                       nominalValueList,
                                       voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                       currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                    // Merges the id 2 and id 3 intervals into id1List. Each
                                    // resulting interval then maps each id present to the set of
                                    // values that cover it.
                                    UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref id1List, id2List);
                                    UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref id1List, id3List);
                                    // Adds up voltage times current over the pairs that are
                                    // complete in each interval.
                                    foreach (ElementWithStartEndTime item in id1List)
                                    {
                                        float sum = 0;
                                        DataWithStartEndTimes data = item as DataWithStartEndTimes;
                                        bool isVaild = false;
                                        // The id keys 1, 2 and 3 separate the three phase pairs
                                        // inside one merged interval.
                                        foreach (KeyValuePair<int, HashSet<float>> paire in data.IDToDataSetMap)
                                        {
                                            float temp = 1;

                                            // Only a set with exactly two values counts. As a
                                            // HashSet it holds each float value at most once, so
                                            // two equal values count as one and that id adds
                                            // nothing.
                                            if (paire.Value.Count == 2)
                                            {
                                                foreach (float value in paire.Value)
                                                {
                                                    temp = temp * value;
                                                }
                                                isVaild = true;
                                                // Example: id 1 holds {230, 5} and id 2 holds {231,
                                                // 5}, so the sum is 1150 + 1155 = 2305. An id with a
                                                // single value is left out.
                                                sum = sum + temp;
                                            }

                                        }
                                        // An interval is kept only when at least one pair was
                                        // complete; otherwise no entry is added for it.
                                        if (isVaild)
                                        {
                                            nominalValueList.Add(sum);
                                            startTimeList.Add(data.StartTime);
                                            endTimeList.Add(data.EndTime);
                                        }
                                    }


                                }
                                break;
                            // The SimpleDelta form of the total uses the line pairs AB, BC and CA
                            // with the currents A2, B2 and C2, summed in the same way.
                            case TopologyEnum.ThreePhase3wireSimpleDelta3Measure:
                            case TopologyEnum.ThreePhase3wireSimpleOpenDelta3Measure:
                                {
                                    electricalParam2.Phase = PhaseMeasurementEnum.AB;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.A2;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    List<ElementWithStartEndTime> id1List = FindTotalPowerNominalAndTime(
                                        startTimeList, endTimeList, 1,
                                        nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                    electricalParam2.Phase = PhaseMeasurementEnum.BC;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.B2;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    List<ElementWithStartEndTime> id2List = FindTotalPowerNominalAndTime(
                                        startTimeList, endTimeList, 2,
                                        nominalValueList,
                                        voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                        currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                    electricalParam2.Phase = PhaseMeasurementEnum.CA;
                                    if (!FindNominalForBasePhasesByTime(
                                       startTime, endTime, electricalParam2, out voltageStartTimeList, out voltageEndTimeList, out voltageNominalValueList))
                                    {
                                        return false;
                                    }
                                    electricalParam2.Phase = PhaseMeasurementEnum.C2;
                                    if (!FindNominalForBasePhasesByTime(
                                        startTime, endTime, electricalParam2, out currentStartTimeList, out currentEndTimeList, out currentNominalValueList))
                                    {
                                        return false;
                                    }
                                    List<ElementWithStartEndTime> id3List = FindTotalPowerNominalAndTime(
                                       startTimeList, endTimeList, 3,
                                       nominalValueList,
                                       voltageStartTimeList, voltageEndTimeList, voltageNominalValueList,
                                       currentStartTimeList, currentEndTimeList, currentNominalValueList);
                                    // Same merge and per-interval summing as in the branch above.
                                    UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref id1List, id2List);
                                    UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref id1List, id3List);
                                    foreach (ElementWithStartEndTime item in id1List)
                                    {
                                        float sum = 0;
                                        DataWithStartEndTimes data = item as DataWithStartEndTimes;
                                        bool isVaild = false;
                                        foreach (KeyValuePair<int, HashSet<float>> paire in data.IDToDataSetMap)
                                        {
                                            float temp = 1;

                                            if (paire.Value.Count == 2)
                                            {
                                                foreach (float value in paire.Value)
                                                {
                                                    temp = temp * value;
                                                }
                                                isVaild = true;
                                                sum = sum + temp;
                                            }

                                        }
                                        if (isVaild)
                                        {
                                            nominalValueList.Add(sum);
                                            startTimeList.Add(data.StartTime);
                                            endTimeList.Add(data.EndTime);
                                        }
                                    }
                                }
                                break;

                        }

                    }


                    break;
                // Any phase not listed is not a power phase handled here.
                default:
                    return false;

            }
            return true;
        }



        /// <summary>
        /// Multiplies one voltage nominal by one current nominal per merged time interval and
        /// appends the results to the three output lists. Each input triple of lists is parallel:
        /// index i is one interval's start, end and value. The value and end lists must be at least
        /// as long as the start list.
        /// </summary>
        private static void FindPowerNominalAndTime(
            List<long> startTimeList, List<long> endTimeList, List<float> nominalValueList,
            List<long> voltageStartTimeList, List<long> voltageEndTimeList, List<float> voltageNominalValueList,
            List<long> currentStartTimeList, List<long> currentEndTimeList, List<float> currentNominalValueList)
        {
            List<DataWithStartEndTimes> voltageRecordList = new List<DataWithStartEndTimes>();
            for (int i = 0; i < voltageStartTimeList.Count; i++)
            {
                // Voltage and current records both use id 1, so after merging their values end up
                // in the same set.
                DataWithStartEndTimes temp =
                   new DataWithStartEndTimes(new Tuple<int, float>(1, voltageNominalValueList[i]), voltageStartTimeList[i], voltageEndTimeList[i]);
                voltageRecordList.Add(temp);
            }
            List<DataWithStartEndTimes> currentRecordList = new List<DataWithStartEndTimes>();
            for (int i = 0; i < currentStartTimeList.Count; i++)
            {
                DataWithStartEndTimes temp =
                   new DataWithStartEndTimes(new Tuple<int, float>(1, currentNominalValueList[i]), currentStartTimeList[i], currentEndTimeList[i]);
                currentRecordList.Add(temp);
            }
            List<ElementWithStartEndTime> testingList = voltageRecordList.Cast<ElementWithStartEndTime>().ToList();
            List<ElementWithStartEndTime> controlList = currentRecordList.Cast<ElementWithStartEndTime>().ToList();

            // After the merge, testingList holds the merged intervals, each with its id-to-values
            // map.
            UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref testingList, controlList);
            for (int i = 0; i < testingList.Count; i++)
            {
                var data = testingList[i] as DataWithStartEndTimes;
                // A running product, so it starts at 1 rather than 0.
                float sum = 1;
                bool isFull = true;
                foreach (KeyValuePair<int, HashSet<float>> paire in data.IDToDataSetMap)
                {
                    // A set that does not hold exactly two values rejects the whole interval, with
                    // no entry appended for it.
                    if (paire.Value.Count != 2)
                    {
                        isFull = false;
                        break;
                    }
                    foreach (float value in paire.Value)
                    {
                        sum = sum * value;
                    }
                }
                // Example: voltage 230 and current 5 both covering [0, 100] give the set {230, 5},
                // so 1150 is appended with start 0 and end 100.
                if (isFull)
                {
                    nominalValueList.Add(sum);
                    startTimeList.Add(data.StartTime);
                    endTimeList.Add(data.EndTime);
                }

            }

        }
        /// <summary>
        /// Wraps one phase pair's voltage and current nominal lists as records keyed with idNum,
        /// merges them by time and returns the merged list without multiplying. The caller merges
        /// three such lists and computes the sum of products itself.
        /// </summary>
        private static List<ElementWithStartEndTime> FindTotalPowerNominalAndTime(
           List<long> startTimeList, List<long> endTimeList, int idNum, List<float> nominalValueList,
           List<long> voltageStartTimeList, List<long> voltageEndTimeList, List<float> voltageNominalValueList,
           List<long> currentStartTimeList, List<long> currentEndTimeList, List<float> currentNominalValueList)
        {
            List<DataWithStartEndTimes> voltageRecordList = new List<DataWithStartEndTimes>();
            for (int i = 0; i < voltageStartTimeList.Count; i++)
            {
                // idNum tags both voltage and current records, so the caller can tell which pair
                // each value set belongs to once the lists are merged together.
                DataWithStartEndTimes temp =
                   new DataWithStartEndTimes(new Tuple<int, float>(idNum, voltageNominalValueList[i]), voltageStartTimeList[i], voltageEndTimeList[i]);
                voltageRecordList.Add(temp);
            }
            List<DataWithStartEndTimes> currentRecordList = new List<DataWithStartEndTimes>();
            for (int i = 0; i < currentStartTimeList.Count; i++)
            {
                DataWithStartEndTimes temp =
                   new DataWithStartEndTimes(new Tuple<int, float>(idNum, currentNominalValueList[i]), currentStartTimeList[i], currentEndTimeList[i]);
                currentRecordList.Add(temp);
            }
            List<ElementWithStartEndTime> testingList = voltageRecordList.Cast<ElementWithStartEndTime>().ToList();
            List<ElementWithStartEndTime> controlList = currentRecordList.Cast<ElementWithStartEndTime>().ToList();

            // After the merge, testingList holds the merged intervals for this one pair.
            UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref testingList, controlList);

            return testingList;


        }


        /// <summary>
        /// Gives the network's most recent TriNominal value, scaled to match the feeder's latest
        /// topology, in nominalNework. Any failure, including a thrown or caught exception, gives
        /// NaN and false.
        /// </summary>
        public virtual bool TryGetMostUpdatedNominalConfigOfNetwork(uint networkID, uint feederID, out double nominalNework)
        {
            // Becomes true when no Input tag is found and the line-pair tags AB, BC or CA are used
            // instead. It decides which direction the scaling factor goes.
            bool isSingle = false;
            try
            {
                uint mainDevice;
                long startTime;
                long endTime;
                // Tries Input1A2, Input2A2, Input1B2, Input2B2, Input1C2 and Input2C2 in that
                // order, with feeder 0, and stops at the first success. Every call assigns the out
                // values, so mainDevice and the times come from the last call made.
                if (!GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                  networkID,
                  0,
                  TagConfigEnum.Input1A2,
                   out mainDevice, out startTime, out endTime)
                  && !GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                  networkID,
                  0,
                  TagConfigEnum.Input2A2,
                   out mainDevice, out startTime, out endTime)

                    && !GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                  networkID,
                  0,
                  TagConfigEnum.Input1B2,
                   out mainDevice, out startTime, out endTime)
                  && !GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                  networkID,
                 0,
                 TagConfigEnum.Input2B2,
                  out mainDevice, out startTime, out endTime)

                    && !GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                 networkID,
                 0,
                 TagConfigEnum.Input1C2,
                  out mainDevice, out startTime, out endTime)
                 && !GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                 networkID,
                0,
                TagConfigEnum.Input2C2,
                 out mainDevice, out startTime, out endTime))
                {
                    // No Input tag was found for this network, so the line-pair tags are tried
                    // next.
                    isSingle = true;
                    if (!GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                        networkID,
                        0,
                       TagConfigEnum.AB,
                        out mainDevice, out startTime, out endTime)
                       && !GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                         networkID,
                        0,
                       TagConfigEnum.BC,
                        out mainDevice, out startTime, out endTime)
                          && !GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(
                        networkID,
                        0,
                       TagConfigEnum.CA,
                        out mainDevice, out startTime, out endTime))
                    {
                        // Caught below, so the caller sees false and NaN rather than an exception.
                        throw new Exception("cont find reference channel");
                    }
                }
                List<TopologyAndStartEndTime> topologies;

                // The topology comes from feederID over the found channel's time window, while the
                // channel lookups above always use feeder 0.
                TryGetTopologiesAccordingToFeederIDByTime(feederID, startTime, endTime, out topologies);
                if (topologies == null || topologies.Count == 0)
                {
                    throw new Exception("cont find topology");
                }
                // Only the latest topology entry is used, both for the factor and for the window
                // of the nominal lookup.
                TopologyAndStartEndTime last = topologies.Last();
                TopologyEnum topology = last.Topology;


                // Reads the TriNominal setting of the device that owns the found channel, as a
                // REAL8 value.
                ChannelConfiguration channelConfg = new ChannelConfiguration(StandardConfigurationEnum.TriNominal, FENROBEXType.REAL8, mainDevice);


                // Narrows the window to where the channel range and the last topology range
                // overlap. Example: channel [100, 500] and topology [300, 900] give start 300 and
                // end 500.
                long start = last.StartTime;
                long end = last.EndTime;

                if (startTime >= last.StartTime)
                {
                    start = startTime;
                }
                if (endTime <= last.EndTime)
                {
                    end = endTime;
                }

                IDConfigurationsSortedByTime<BaseValue> configs =
                  GetConfiguration(channelConfg, start, end);
                if (configs == null || configs.Count == 0)
                {
                    throw new Exception("cont find nominal");
                }

                // Of the values in that window, only the last item is used.
                ConfigurationValueAndTimes<BaseValue> val = configs.GetLastItem();

                // The factor stays 1 unless the tag kind and the topology are one of the two
                // pairings below.
                double factor = 1;
                if (!isSingle)
                {
                    // An Input tag under a SimpleDelta topology scales up by √3. Example: 230
                    // becomes about 398.4.
                    if (topology == TopologyEnum.ThreePhase3wireSimpleDelta3Measure
                        || topology == TopologyEnum.ThreePhase3wireSimpleOpenDelta3Measure)
                    {
                        factor = Math.Sqrt(3);
                    }

                }
                else
                {
                    // A line-pair tag under a Delta2Measure or OpenDelta topology scales down by
                    // √3. Example: 400 becomes about 230.9.
                    if (topology == TopologyEnum.ThreePhase3wireDelta2Measure
                        || topology == TopologyEnum.ThreePhase3wireOpenDelta2Measure
                        || topology == TopologyEnum.ThreePhase3wireOpenDelta3Measure)
                    {
                        factor = 1.0 / Math.Sqrt(3);
                    }

                }

                // If the configured value is not an FENROBEXValue<double>, the cast gives null. The
                // exception that follows is caught and returns false.
                FENROBEXValue<double> nominal = val.Value as FENROBEXValue<double>;
                nominalNework = nominal.Value;
                nominalNework = nominalNework * factor;
                return true;
            }
            catch
            {
                // NaN marks that there is no value; callers should check the returned bool before
                // using it.
                nominalNework = double.NaN;
                return false;
            }
        }
    }
}
