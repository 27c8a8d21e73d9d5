/*
 * Turns a request for measurement parameters over a time range into the per-window channel sets
 * and parameter sets that the math processor reads, and chooses per-feeder reference voltage
 * channels for the fundamental angle. GetListOfNeededChannels first calls GetVirtualChannels,
 * which maps each parameter to virtual channels by time and pulls frequency parameters aside. It
 * then calls GetPhysicalChannels, which resolves those channels through the local component's
 * time-dependent channel mapping, and it finally adds frequency channels to every window.
 * InitParametersCollections filters a parameter list and checks channel parameters against one
 * virtual-to-physical mapping.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public static partial class DataObjectBuilderUtils
    {
        /// <summary>
        /// preforms necesary initializations: find CBC required parameters and the reference channels needing fundamental angle
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        private static void InitParametersCollections(long startTime,
            long endTime,
            List<StandardMeasurementParameter> parametersList,
            FENROBEXLocalComponent localComp,
            Dictionary<uint, TopologyEnum> topologies,
            Dictionary<uint, uint> feederToNetwork,
            VirtualToPhysicalChannelsMappingWithStartEndTime virtualToPhysicalMapping,
            double freqNominal,
            uint freqChannel,
            out bool needToTrimData,
            out Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleCBC,
            out Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleClassA,
            out List<StandardMeasurementParameter> finalParametersList)
        {
            // Keyed by feeder number. A later voltage parameter of the same feeder overwrites the
            // earlier entry, so each feeder keeps the last reference channel found.
            feederToReferenceChannelNeededFundamentalAngleCBC = new Dictionary<uint, Tuple<uint, Guid>>();
            feederToReferenceChannelNeededFundamentalAngleClassA = new Dictionary<uint, Tuple<uint, Guid>>();

            // Key is (feeder, (channel, component)) and value is whether any parameter on that
            // pair needs the angle. System.Tuple compares by value, so repeated pairs land on the
            // same entry.
            Dictionary<Tuple<uint, Tuple<uint, Guid>>, bool> feederToReferenceChannelClassAAndNeedAngle = new Dictionary<Tuple<uint, Tuple<uint, Guid>>, bool>();

            finalParametersList = new List<StandardMeasurementParameter>();

            // Starts as true and is only ever cleared inside the loop, never set back.
            needToTrimData = true;

            // Once a midrange voltage parameter is seen, this stays true. Every later iteration
            // then clears needToTrimData as well.
            bool isVoltageParameterExists = false;


            // Each kept parameter is appended to finalParametersList in input order. Mutated
            // parameters are the same instances as in parametersList, not copies.
            for (int i = 0; i < parametersList.Count; i++)
            {
                // Unless the nominal frequency is 400 Hz, these 400 Hz calculation bases are skipped completely. They
                // are not added to finalParametersList, and they can neither clear needToTrimData
                // nor register a reference channel.
                if ((freqNominal != 400) &&
                    ((parametersList[i].CalcultionBase == CalculationBase.Rms10NoRegister_400Hz) ||
                    (parametersList[i].CalcultionBase == CalculationBase.Rms10_400Hz) ||
                    (parametersList[i].CalcultionBase == CalculationBase.Rms12_400Hz) ||
                    (parametersList[i].CalcultionBase == CalculationBase.RmsHalfCycle400HzNoRegister)))
                {
                    continue;
                }

                // The result is null for any parameter that is not a network/feeder parameter. The
                // branches below handle that case.
                NetworkFeederMeasurementParameter netFeedPar = parametersList[i] as NetworkFeederMeasurementParameter;

                // Voltage groups on a network/feeder need a reference voltage channel found
                // through the feeder's electrical configuration.
                if ((netFeedPar != null) && ((netFeedPar.Group == Group.Voltage_PN) || (netFeedPar.Group == Group.Voltage_PP) || (netFeedPar.Group == Group.Voltage_NG)
                    || netFeedPar.Group == Group.Voltage_NG_HalfCycle || (netFeedPar.Group == Group.VoltageHalfCycle_PN)))
                {
                    // Built with the final argument false, which is used only to look up topology
                    // and network ID.
                    NetFeedSignalIdentifier netFeedId = new NetFeedSignalIdentifier(netFeedPar.NetworkNumber, netFeedPar.FeederNumber, netFeedPar.Phase, false);
                    TopologyEnum topology = DataObjectBuilderUtils.GetTopology(netFeedId, topologies);
                    uint netID = DataObjectBuilderUtils.GetNetworkID(netFeedId, feederToNetwork);

                    TagConfigEnum tagConfig;
                    // Phase-to-neutral topologies (LN3/LN4/LN5) read the reference through Tag1,
                    // and LL2/SI1 through Tag8. Any other topology throws NotSupportedException,
                    // which aborts the whole initialization.
                    switch (topology)
                    {
                        case TopologyEnum.LN3:
                        case TopologyEnum.LN4:
                        case TopologyEnum.LN5:
                            tagConfig = TagConfigEnum.Tag1;
                            break;
                        case TopologyEnum.LL2:
                        case TopologyEnum.SI1:
                            {
                                tagConfig = TagConfigEnum.Tag8;
                                break;
                            }
                        default:
                            throw new NotSupportedException(topology.ToString());
                    }

                    // Looked up for the whole request window. When the result is null, no
                    // reference is registered, but the parameter is still added at the end of this
                    // branch.
                    List<IDAndStartEndTimes> idsForVoltageChannel = localComp.GetChannelsAccordingToElectricalConfiguration(netID, 0, tagConfig, startTime, endTime);
                    if (idsForVoltageChannel != null)
                    {
                        // Only the first returned channel is used, paired with the local
                        // component's GUID.
                        Tuple<uint, Guid> voltageChannelIdentifier = new Tuple<uint, Guid>(idsForVoltageChannel.First().ID, localComp.CompGuid);
                        feederToReferenceChannelNeededFundamentalAngleCBC[netFeedPar.FeederNumber] = voltageChannelIdentifier;
                        // The angle is needed only for the three 400 Hz bases and RmsHalfHarmonic.
                        // When the nominal frequency is not 400, the 400 Hz parameters were
                        // already skipped, so only RmsHalfHarmonic can set this.
                        bool needAngle = false;
                        if (parametersList[i].CalcultionBase == CalculationBase.Rms10_400Hz ||
                            parametersList[i].CalcultionBase == CalculationBase.Rms10NoRegister_400Hz ||
                            parametersList[i].CalcultionBase == CalculationBase.Rms12_400Hz ||
                            parametersList[i].CalcultionBase == CalculationBase.RmsHalfHarmonic)
                        {
                            needAngle = true;
                        }

                        bool oldNeedAngle;
                        Tuple<uint, Tuple<uint, Guid>> feederToReferenceChannelClassA = new Tuple<uint, Tuple<uint, Guid>>(netFeedPar.FeederNumber, voltageChannelIdentifier);
                        // The flag is OR-ed across parameters. Example: feeder 3 first has an
                        // Rms10 parameter (false) and then an RmsHalfHarmonic one (true). The
                        // stored value becomes true and does not drop back for later false
                        // parameters.
                        if (feederToReferenceChannelClassAAndNeedAngle.TryGetValue(feederToReferenceChannelClassA, out oldNeedAngle))
                        {
                            needAngle |= oldNeedAngle;
                        }

                        feederToReferenceChannelClassAAndNeedAngle[feederToReferenceChannelClassA] = needAngle;

                    }

                    finalParametersList.Add(parametersList[i]);
                }
                else if (netFeedPar != null && netFeedPar.Group == Group.VoltageMidRange)
                {
                    // Midrange voltage parameters have their calculation base overwritten in place
                    // on the caller's object, so the caller's list sees the change too.
                    netFeedPar.CalcultionBase = CalculationBase.Midrange;
                    finalParametersList.Add(netFeedPar);
                    isVoltageParameterExists = true;
                }
                else
                {
                    // Reached both for channel parameters and for network/feeder parameters of
                    // non-voltage groups. For the latter, chMeasurePar is null.
                    ChannelMeasurementParameter chMeasurePar = parametersList[i] as ChannelMeasurementParameter;

                    if (chMeasurePar != null && chMeasurePar.Group == Group.VoltageMidRange)
                    {
                        chMeasurePar.CalcultionBase = CalculationBase.Midrange;
                        isVoltageParameterExists = true;
                        finalParametersList.Add(chMeasurePar);
                    }
                    else
                    {
                        if (parametersList[i].IsHarmonicParameter)
                        {
                            int? harmonicNumber = parametersList[i].HarmonicNum;
                            // A null HarmonicNum makes the comparison false, so the parameter is
                            // kept. Voltage harmonic, sub-harmonic and phase-angle parameters
                            // above the class A limit on a 400 Hz base are dropped. The continue
                            // also skips the needToTrimData check below.
                            if ((harmonicNumber > MAX_NUMBER_FOR_CLASS_A_EDITION_3) &&
                                (parametersList[i].CalcultionBase == CalculationBase.Rms10NoRegister_400Hz || parametersList[i].CalcultionBase == CalculationBase.Rms10_400Hz || parametersList[i].CalcultionBase == CalculationBase.Rms12_400Hz) &&
                                (parametersList[i].Group == Group.VoltageCycHarmonics || parametersList[i].Group == Group.VoltageCycHarmonicsPhaseAngle || parametersList[i].Group == Group.VoltageHalfCycleHarmonics ||
                                parametersList[i].Group == Group.VoltageHalfCycleHarmonicsPhaseAngle || parametersList[i].Group == Group.VoltageSubHarmonics || parametersList[i].Group == Group.VoltageSubHarmonicsPhaseAngle))
                            {
                                continue;
                            }
                        }

                        // Channel parameters other than raw voltage are kept only if their channel
                        // (on the local component) is a virtual channel in the given mapping. Raw
                        // voltage channel parameters and all non-channel parameters are kept
                        // unconditionally.
                        if (chMeasurePar != null && (chMeasurePar.Group != Group.VoltageRawHalfCycle) && (chMeasurePar.Group != Group.VoltageRaw))
                        {
                            Tuple<uint, Guid> chIdentifier = new Tuple<uint, Guid>(chMeasurePar.ChannelNumber, localComp.CompGuid);
                            if (virtualToPhysicalMapping.IsVirtualChannelExists(chIdentifier))
                            {
                                finalParametersList.Add(parametersList[i]);
                            }
                        }
                        else
                        {
                            finalParametersList.Add(parametersList[i]);
                        }
                    }
                }

                // Checked for every parameter that reaches here, including ones the mapping check
                // just dropped. A 400 Hz base alone, or any earlier midrange voltage parameter, is
                // enough to turn trimming off.
                if (isVoltageParameterExists || parametersList[i].CalcultionBase == CalculationBase.Rms10_400Hz || parametersList[i].CalcultionBase == CalculationBase.Rms10NoRegister_400Hz || parametersList[i].CalcultionBase == CalculationBase.Rms12_400Hz)
                {
                    needToTrimData = false;
                }
            }

            // Only pairs whose flag ended up true go into the class A map, keyed by feeder. If one
            // feeder had several channel pairs marked true, one of them overwrites the others.
            foreach (var item in feederToReferenceChannelClassAAndNeedAngle)
            {
                if (item.Value == true)
                {

                    feederToReferenceChannelNeededFundamentalAngleClassA[item.Key.Item1] = item.Key.Item2;
                }
            }
        }

        /// <summary>
        /// Returns one ChannelsWithStartEndTime per time window. The out lists
        /// updatedParametersListByTime and virtualToPhisicalMappingList hold one entry per window
        /// in the same order, and every window also carries the selected frequency channel.
        /// </summary>
        private static List<ChannelsWithStartEndTime> GetListOfNeededChannels(FENROBEXLocalComponent localComp, FENROBEXPhysicalComponent masterComponent, List<StandardMeasurementParameter> parametersList, long startTime, long endTime, Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection, out List<ParametersWithStartEndTimes> updatedParametersListByTime, out HashSet<Tuple<uint, Guid>> virtualChannelsList, out List<VirtualToPhysicalChannelsMappingWithStartEndTime> virtualToPhisicalMappingList, out uint freqChannel, out Guid freqCompID, out List<NetworkFeederMeasurementParameter> freqParametersOfNetFeedType)
        {
            virtualChannelsList = new HashSet<Tuple<uint, Guid>>();

            bool isFreqParameterExists;
            HashSet<StandardMeasurementParameter> allFreqParametersList;
            List<StandardMeasurementParameter> updatedParametersList;
            uint freqMasterChannel;
            // Frequency parameters are kept out of the per-window virtual channels here. They come
            // back as allFreqParametersList and are added to every window below.
            List<ChannelsWithStartEndTime> virtualChannelsByTime = DataObjectBuilderUtils.GetVirtualChannels(localComp, masterComponent, parametersList, startTime, endTime, topologiesCollection, out updatedParametersList, out freqMasterChannel, out isFreqParameterExists, out freqParametersOfNetFeedType, out allFreqParametersList);

            // freqCompID and freqChannel start as the master component's frequency channel and are
            // replaced only when GetPhysicalChannels finds all physical channels on a single other
            // component.
            List<ChannelsWithStartEndTime> physicalChannels = DataObjectBuilderUtils.GetPhysicalChannels(startTime, endTime, virtualChannelsByTime, localComp, masterComponent.CompGuid, freqMasterChannel, updatedParametersList, out virtualToPhisicalMappingList, out updatedParametersListByTime, out freqCompID, out freqChannel);

            if (physicalChannels.Count == 0)
            {
                // only frequency parameters were requested
                ChannelsWithStartEndTime freqTimeAndChannels = new ChannelsWithStartEndTime(startTime, endTime);
                freqTimeAndChannels.AddChannel(freqChannel, freqCompID, allFreqParametersList);
                physicalChannels.Add(freqTimeAndChannels);
                // An empty mapping and a single parameter window over the whole request keep the
                // three lists the same length (one entry each) as the single frequency-only
                // window.
                virtualToPhisicalMappingList.Add(new VirtualToPhysicalChannelsMappingWithStartEndTime());

                updatedParametersListByTime = new List<ParametersWithStartEndTimes>();
                ParametersWithStartEndTimes freqParameters = new ParametersWithStartEndTimes(startTime, endTime);
                freqParameters.AddParameters(allFreqParametersList);
                updatedParametersListByTime.Add(freqParameters);
            }
            else
            {
                // Each local component (other than the frequency component) that supplies physical
                // channels in a window also gets its own frequency channel. It has an empty
                // parameter set, so nothing is computed from it.
                foreach (ChannelsWithStartEndTime timeAndChannels in physicalChannels)
                {
                    foreach (Guid compID in timeAndChannels.ComponentToPhysicalChannels.Keys)
                    {
                        FENROBEXLocalComponent otherComp;
                        if (compID != freqCompID && SolsaVelsManager.Instance.TryGetLocalComponent(compID, out otherComp))
                        {
                            // Takes the first channel of the first frequency window over this
                            // window's times. It relies on GetFrequencyChannels returning at least
                            // one window with one channel.
                            uint otherCompFreqChannel = GetFrequencyChannels(otherComp, timeAndChannels.StartTime, timeAndChannels.EndTime).First().GetChannels().First().Item1;
                            timeAndChannels.AddChannel(otherCompFreqChannel, compID, new HashSet<StandardMeasurementParameter>());
                        }
                    }

                    // The selected frequency channel carries every frequency parameter in every
                    // window.
                    timeAndChannels.AddChannel(freqChannel, freqCompID, allFreqParametersList);
                }

                // Every window's parameter set is given the frequency parameters, matching the
                // channel sets built just above.
                foreach (ParametersWithStartEndTimes parameters in updatedParametersListByTime)
                {
                    parameters.AddParameters(allFreqParametersList);
                }
            }

            // Collects the distinct (channel, component) virtual channels used across all mapping
            // windows. The HashSet drops duplicates across windows.
            foreach (VirtualToPhysicalChannelsMappingWithStartEndTime mapping in virtualToPhisicalMappingList)
            {
                foreach (Tuple<uint, Guid> virtualChannel in mapping.GetVirtualChannels())
                {
                    virtualChannelsList.Add(virtualChannel);
                }
            }

            return physicalChannels;
        }

        /// <summary>
        /// Returns the physical channels per time window. Windows come from merging the mapping
        /// intervals of every virtual channel, and then windows outside the request are dropped.
        /// The two out lists hold one entry per returned window, in the same order.
        /// </summary>
        private static List<ChannelsWithStartEndTime> GetPhysicalChannels(
            long requestStartTime,
            long requestEndTime,
            List<ChannelsWithStartEndTime> virtualChannelsByTime,
            FENROBEXLocalComponent localComp,
            Guid masterCompID,
            uint freqChannelMaster,
            List<StandardMeasurementParameter> parametersList,
            out List<VirtualToPhysicalChannelsMappingWithStartEndTime> virtualToPhysicalMappingListFinal,
            out List<ParametersWithStartEndTimes> updatedParametersListByTime,
            out Guid finalFreqCompGuid,
            out uint finalFreqChannel)
        {
            // Collects every component that supplies a physical channel. It decides below whether
            // the frequency should come from a component other than the master.
            HashSet<Guid> physicalComps = new HashSet<Guid>();

            // These defaults hold unless exactly one foreign component supplies all the physical
            // channels.
            finalFreqCompGuid = masterCompID;
            finalFreqChannel = freqChannelMaster;
            List<ElementWithStartEndTime> virtualToPhysicalMappingList = new List<ElementWithStartEndTime>();
            // Virtual channels from every window and every mapping interval are merged into one
            // time-ordered list by UnionDataListsByTimeUtil.
            for (int j = 0; j < virtualChannelsByTime.Count; j++)
            {
                // for every time we found data
                ChannelsWithStartEndTime timeAndChannels = virtualChannelsByTime[j];
                foreach (Tuple<uint, Guid> virtualChannel in timeAndChannels.GetChannels()) // for every channel
                {

                    List<VirtualToPhysicalChannelsMappingWithStartEndTime> channelAndPColelctionsByTime = new List<VirtualToPhysicalChannelsMappingWithStartEndTime>();




                    ChannelMappingSortedByTime mappingSortedByTime;
                    // The return value is not checked. A failed lookup relies on
                    // mappingSortedByTime still being usable on the next line.
                    localComp.TryGetChannelMappingByTime(timeAndChannels.StartTime,timeAndChannels.EndTime,virtualChannel.Item1,out mappingSortedByTime);


                    List<ChannelMappingStartEndTime> mappingByTimeList = mappingSortedByTime.ChannelsAndFactorsByTimeList;
                    HashSet<StandardMeasurementParameter> parametersNeeded = timeAndChannels.ChannelsToParameters[virtualChannel];
                    // A virtual channel with no mapping interval adds no windows and so
                    // contributes no physical channels.
                    if (mappingByTimeList.Count != 0)
                        {
                            for (int i = 0; i < mappingByTimeList.Count; i++)
                            {

                                ChannelMappingStartEndTime mappingByTime = mappingByTimeList[i];



                                VirtualToPhysicalChannelsMappingWithStartEndTime collectionByTime = new VirtualToPhysicalChannelsMappingWithStartEndTime(mappingByTime.StartTime, mappingByTime.EndTime);

                                HashSet<ChannelMappingData> dataList = mappingByTime.GetPhisicalChannelAndFactorList();

                                // Each interval records the virtual channel together with its
                                // physical channels and factors, so the virtual channel can later
                                // be rebuilt from them.
                                collectionByTime.AddVirtualChannelData(virtualChannel, localComp.CompGuid, dataList);

                                foreach (ChannelMappingData data in dataList)
                                {
                                    Guid compID = data.CompGuid;
                                    // An empty component GUID in the mapping means the physical
                                    // channel is on the local component itself.
                                    if (data.CompGuid.Equals(Guid.Empty))
                                    {
                                        compID = localComp.CompGuid;
                                    }
                                    collectionByTime.AddPhysicalChannelParametersData(data.PhysicalChannel, compID, parametersNeeded);
                                }


                                channelAndPColelctionsByTime.Add(collectionByTime);

                            }
                            List<ElementWithStartEndTime> currentChannelAndPColelctionsByTime = channelAndPColelctionsByTime.Cast<ElementWithStartEndTime>().ToList();
                            // Merges this channel's intervals into the accumulated list. The list
                            // is passed by ref, so the merge may replace it.
                            UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref virtualToPhysicalMappingList, currentChannelAndPColelctionsByTime);
                        }
                    
                }
            }



            //find the times in virtualToPhysicalMappingList that are not in request times, and remove them.

            List<int> outRequestTimes = new List<int>();
            // Indices are gathered in ascending order. A window that ends exactly at the request
            // start is kept, and one that starts exactly at the request end is dropped.
            for (int i = 0; i < virtualToPhysicalMappingList.Count; i++)
            {
                if ((virtualToPhysicalMappingList[i].EndTime < requestStartTime) || (virtualToPhysicalMappingList[i].StartTime >= requestEndTime))
                {
                    outRequestTimes.Add(i);
                }

            }

            // Each removal shifts the later indices down by one. Example: marked [1, 3] removes
            // index 1, then 3 becomes 2 and index 2 is removed.
            for (int i = 0; i < outRequestTimes.Count; i++)
            {
                virtualToPhysicalMappingList.RemoveAt(outRequestTimes[i]);
                for (int j = i + 1; j < outRequestTimes.Count; j++)
                {
                    outRequestTimes[j]--;
                }
            }




            // Each kept mapping window gives one channel set and one parameter set. Each physical
            // channel carries only the parameters of the virtual channels that use it.
            virtualToPhysicalMappingListFinal = virtualToPhysicalMappingList.Cast<VirtualToPhysicalChannelsMappingWithStartEndTime>().ToList();
            List<ChannelsWithStartEndTime> collectionByTimeList = new List<ChannelsWithStartEndTime>();
            updatedParametersListByTime = new List<ParametersWithStartEndTimes>();
            foreach (VirtualToPhysicalChannelsMappingWithStartEndTime mapping in virtualToPhysicalMappingListFinal)
            {
                List<Tuple<uint, Guid>> physicalChannelPerTime = mapping.GetPhysicalChannels();

                ChannelsWithStartEndTime timeAndChannels = new ChannelsWithStartEndTime(mapping.StartTime, mapping.EndTime);
                foreach (Tuple<uint, Guid> physicalChannel in physicalChannelPerTime)
                {
                    timeAndChannels.AddChannel(physicalChannel.Item1, physicalChannel.Item2, mapping.GetNeededParameters(physicalChannel));
                    physicalComps.Add(physicalChannel.Item2);
                }

                collectionByTimeList.Add(timeAndChannels);

                ParametersWithStartEndTimes parameters = new ParametersWithStartEndTimes(mapping.StartTime, mapping.EndTime);
                parameters.AddParameters(mapping.GetAllNeededParameters());
                updatedParametersListByTime.Add(parameters);
            }

            // Applies only when every physical channel in every window comes from one component.
            // With physical channels on several components, the master's frequency channel is
            // kept.
            if ( physicalComps.Count==1)
            {
                Guid possibleFreqCommpID = physicalComps.First();
                if (possibleFreqCommpID != Guid.Empty && possibleFreqCommpID != localComp.CompGuid)
                {

                    finalFreqCompGuid = possibleFreqCommpID;
                    FENROBEXLocalComponent localCompWithFreq;
                    // If the component is not a known local component, the GUID has already been
                    // switched but the channel number stays the master's.
                    if (SolsaVelsManager.Instance.TryGetLocalComponent(possibleFreqCommpID,out localCompWithFreq))
                    {
                        ChannelsWithStartEndTime freqChannels = GetFrequencyChannels(localCompWithFreq, requestStartTime, requestEndTime).First();
                        finalFreqChannel = freqChannels.GetChannels().First().Item1;
                    }
                    
                }
            }
            return collectionByTimeList;
        }

        /// <summary>
        /// Returns the virtual channels per time window, merged across all parameters. Frequency
        /// parameters are not placed in any window. They come back through allFreqParametersList,
        /// and network/feeder ones also as clones in freqParametersOfNetFeedType.
        /// </summary>
        private static List<ChannelsWithStartEndTime> GetVirtualChannels(FENROBEXLocalComponent localComp, FENROBEXPhysicalComponent masterComponent, List<StandardMeasurementParameter> parametersList, long startTime, long endTime, Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection, out List<StandardMeasurementParameter> updatedParametersList,out uint freqMasterChannel,out bool isFreqParameterExists, out List<NetworkFeederMeasurementParameter> freqParametersOfNetFeedType,out HashSet<StandardMeasurementParameter> allFreqParametersList)
        {

            List<ElementWithStartEndTime> virtualToPhysicalMappingList = new List<ElementWithStartEndTime>();
            freqParametersOfNetFeedType = new List<NetworkFeederMeasurementParameter>();
            updatedParametersList= new List<StandardMeasurementParameter>();
            isFreqParameterExists = false;
            allFreqParametersList = new HashSet<StandardMeasurementParameter>();

            // The master's frequency channel is the first channel of the first frequency window
            // over the request. Channel parameters are matched against it below by channel number
            // only.
            ChannelsWithStartEndTime freqChannel = GetFrequencyChannels(masterComponent, startTime, endTime).First();
             freqMasterChannel = freqChannel.GetChannels().First().Item1;

            foreach (StandardMeasurementParameter par in parametersList)
            {
                List<ElementWithStartEndTime> currentChannelsByTime;
                if (par is ChannelMeasurementParameter)
                {
                    ChannelMeasurementParameter channelParameterLocal = (ChannelMeasurementParameter)par;
                    // A channel parameter on the master frequency channel number is treated as a
                    // frequency parameter and gets no virtual-channel window.
                    if (channelParameterLocal.ChannelNumber == freqMasterChannel)
                    {
                        updatedParametersList.Add(channelParameterLocal);
                        allFreqParametersList.Add(channelParameterLocal);
                        isFreqParameterExists = true;
                        continue;
                    }

                    currentChannelsByTime = new List<ElementWithStartEndTime>();
                    ChannelsWithStartEndTime timeAndChannels = new ChannelsWithStartEndTime(channelParameterLocal.ChannelNumber, localComp.CompGuid, par, startTime, endTime);
                    updatedParametersList.Add(channelParameterLocal);
                    currentChannelsByTime.Add(timeAndChannels);
                }
                else
                {
                    // The clone is used for the channel lookup and for the frequency list. The
                    // original instance goes into updatedParametersList and the channel windows.
                    NetworkFeederMeasurementParameter netFeederPar = par.Clone() as NetworkFeederMeasurementParameter;
                    // Frequency-channel network/feeder parameters are listed as parameters, but
                    // get no channels of their own.
                    if (netFeederPar.Phase == PhaseMeasurementEnum.FrequencyChannel)
                    {

                        updatedParametersList.Add(par);

                        isFreqParameterExists = true;
                            freqParametersOfNetFeedType.Add(netFeederPar);
                            allFreqParametersList.Add(par);
                        continue;
                    }

                    // A null result means the parameter is dropped entirely. It is not added to
                    // updatedParametersList and contributes no channels.
                    List<ChannelsWithStartEndTime> channelsByTime = GetChannelsForOneParameter(localComp.DAL, localComp.CompGuid, netFeederPar, startTime, endTime, topologiesCollection);
                    if (channelsByTime == null)
                    {
                        continue;
                    }

                    // An empty result also leaves the parameter out of updatedParametersList. The
                    // merge below then receives an empty list and adds nothing.
                    currentChannelsByTime = channelsByTime.Cast<ElementWithStartEndTime>().ToList();
                    if (currentChannelsByTime.Count > 0)
                    {

                        updatedParametersList.Add(par);
                        foreach (ElementWithStartEndTime channelAndTimesList in currentChannelsByTime)
                        {
                            ((ChannelsWithStartEndTime)channelAndTimesList).AddParameterToAllChannels(par);
                        }
                    }
                }
                // Channel parameters always add one window spanning the whole request.
                // Network/feeder parameters add the windows their topology history yields.
                UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref virtualToPhysicalMappingList, currentChannelsByTime);
            }
            // Every merged element is cast back to ChannelsWithStartEndTime. The code relies on
            // the union utility keeping that element type.
            return virtualToPhysicalMappingList.Cast<ChannelsWithStartEndTime>().ToList();

        }
    }
}
