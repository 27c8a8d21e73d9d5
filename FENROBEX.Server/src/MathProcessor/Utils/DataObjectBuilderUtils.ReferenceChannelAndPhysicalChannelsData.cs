/*
 * Builds the time-sliced channel lists and binary data chunks that feed a data-object builder.
 * GetPhisycalChannelsDataFromDB runs the main flow. It gets a query window and the channel slices
 * over time, then reads each component's binary data per slice. It drops chunks that overlap ones
 * already taken, merges chunks from several components, and emits one configuration per chunk with
 * the parameters whose channels are present. The reference-channel helpers pair phase slices with
 * a baseline channel chosen by wiring topology. GetChannelsWithOverlapTimes and GetValidDataTime
 * cut two time-ordered channel lists into slices where both sides have data.
 */
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Server.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using FENROBEX.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.Managers.Components;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public static partial class DataObjectBuilderUtils
    {
        /// <summary>
        /// Appends reference channel slices for one feeder to ans. For each of the feeder's
        /// topology periods that overlaps the window, it clips the period to the window, looks up
        /// the baseline channel that matches the wiring, and intersects it in time with the phase
        /// slices in ansPhase. The feeder number must be a key of topologiesCollection, otherwise
        /// the indexer throws. When the parameter's network number is 0, it is set to the first
        /// nonzero last network found. This changes the parameter object for the caller, and later
        /// periods reuse that network.
        /// </summary>
        private static void InitReferenceChannel(FENROBEXLocalComponentDAL localCompDal, Guid compID, NetworkFeederMeasurementParameter electricalParamToBuild,
            long startTime, long endTime,
            Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection, ref List<ChannelsWithStartEndTime> ans, List<ChannelsWithStartEndTime> ansPhase)
        {
            // With no phase slices there is nothing to overlap, so ans stays unchanged.
            if (ansPhase.Count == 0)
            {
                return;
            }
            else
            {
                foreach (TopologyAndStartEndTime item in topologiesCollection[electricalParamToBuild.FeederNumber])
                {
                    // The comparisons are strict, so a period that only touches the window edge,
                    // such as one ending exactly at startTime, is skipped.
                    if (item.EndTime > startTime && item.StartTime < endTime)
                    {
                        
                        // Clipping works on a copy, so the period stored in the shared collection
                        // keeps its own times. Example: a period [50,300) in window [100,200)
                        // becomes [100,200).
                        TopologyAndStartEndTime topologyInCurrParam = new TopologyAndStartEndTime(item.Topology, item.StartTime, item.EndTime);
                        if (topologyInCurrParam.StartTime < startTime)
                        {
                            topologyInCurrParam.StartTime = startTime;
                        }
                        if (topologyInCurrParam.EndTime > endTime)
                        {
                            topologyInCurrParam.EndTime = endTime;
                        }
                        // Network 0 means no network was given, so the last network the feeder had
                        // within the clipped period is looked up instead.
                        if (electricalParamToBuild.NetworkNumber == 0)
                        {
                            uint lastNetwork = localCompDal.GetLastNetworkForFeeder(topologyInCurrParam.StartTime, topologyInCurrParam.EndTime, electricalParamToBuild.FeederNumber);

                            // A feeder with no network in this period contributes nothing for it,
                            // and later periods are still tried.
                            if (lastNetwork == 0)
                            {
                                continue;
                            }
                            electricalParamToBuild.NetworkNumber = lastNetwork;
                        }
                        List<ChannelsWithStartEndTime> angelAndFreqList = new List<ChannelsWithStartEndTime>();

                        // Topologies not listed leave the list empty, so those periods add
                        // nothing.
                        switch (topologyInCurrParam.Topology)
                        {
                            // Four-wire wirings reference the phase 1 baseline tag.
                            case TopologyEnum.FourWire:
                            case TopologyEnum.RogoswskiFourWire:
                            case TopologyEnum.VT_4Wires:

                                List<ChannelsWithStartEndTime> baseChannelFor4W = GetBaseChannelFromLocalComponent(localCompDal, compID, electricalParamToBuild, TagConfigEnum.PH1Baseline, topologyInCurrParam.StartTime, topologyInCurrParam.EndTime);
                                angelAndFreqList = GetChannelsWithOverlapTimes(ansPhase, baseChannelFor4W);
                                break;
                            // Line-to-line wiring and the 4-wire VT with an L2-L3 base reference
                            // the PH1_PH3 baseline tag.
                            case TopologyEnum.LL:
                            case TopologyEnum.VT_4WiresBaseVL2L3:

                                List<ChannelsWithStartEndTime> baseChannelForLL = GetBaseChannelFromLocalComponent(localCompDal, compID, electricalParamToBuild, TagConfigEnum.PH1_PH3Baseline, topologyInCurrParam.StartTime, topologyInCurrParam.EndTime);
                                angelAndFreqList = GetChannelsWithOverlapTimes(ansPhase, baseChannelForLL);

                                break;
                        }
                        // ans is only appended to, so slices from several periods accumulate in
                        // period order.
                        ans.AddRange(angelAndFreqList);

                    }
                }
            }



        }


        /// <summary>
        /// Wraps every system frequency channel of the component, looked up with network 0 and
        /// feeder 0, as a slice carrying the component's GUID and that channel's own start and end
        /// time inside the window.
        /// </summary>
        private static List<ChannelsWithStartEndTime> GetFrequencyChannels(FENROBEXLocalComponent localComp, long startTime, long endTime)
        {
            List<IDAndStartEndTimes> systemFreqChannels = localComp.GetChannelsAccordingToElectricalConfiguration(0, 0, TagConfigEnum.FREQUENCY, startTime, endTime);
            List<ChannelsWithStartEndTime> ans = new List<ChannelsWithStartEndTime>();
                
            foreach (IDAndStartEndTimes item in systemFreqChannels)
            {
                
                ChannelsWithStartEndTime data = new ChannelsWithStartEndTime(item.ID, localComp.CompGuid, item.StartTime, item.EndTime);
                ans.Add(data);   
            }

            return ans;
        }

        /// <summary>
        /// Returns the channels with the given tag for the parameter's network and feeder, sorted
        /// by the default ordering of IDAndStartEndTimes and tagged with compID. Any exception from
        /// the lookup, the sort or the wrapping is caught, and the list built so far (usually
        /// empty) is returned. Callers therefore see a failure as having no baseline channel.
        /// </summary>
        private static List<ChannelsWithStartEndTime> GetBaseChannelFromLocalComponent(FENROBEXLocalComponentDAL localCompDal, Guid compID, NetworkFeederMeasurementParameter electricalParamToBuild, TagConfigEnum tag, long startTime, long endTime)
        {
            List<ChannelsWithStartEndTime> ans = new List<ChannelsWithStartEndTime>();
            try
            {
                // The network number used here may be the one InitReferenceChannel has just filled
                // in.
                List<IDAndStartEndTimes> systemBaseChannels = localCompDal.GetChannelsAccordingToElectricalConfiguration(electricalParamToBuild.NetworkNumber, electricalParamToBuild.FeederNumber, tag, startTime, endTime);
                // Sorting matters because GetChannelsWithOverlapTimes reads the second list as a
                // time-ordered range of indexes.
                systemBaseChannels.Sort();
                for (int i = 0; i < systemBaseChannels.Count; i++)
                {
                    IDAndStartEndTimes item = systemBaseChannels[i];
                    ChannelsWithStartEndTime data = new ChannelsWithStartEndTime(item.ID, compID, item.StartTime, item.EndTime);
                    ans.Add(data);
                }
            }
            catch
            {

            }
            return ans;
        }
        
        /// <summary>
        /// Intersects two slice lists in time. For each first-list item, the overlap helper gives
        /// the range of second-list indexes it overlaps, and GetValidDataTime cuts that range into
        /// slices carrying both sides' channels. The second list is expected to be sorted by time,
        /// since it is read as a contiguous index range. If either list is empty, the result is
        /// empty.
        /// </summary>
        internal static List<ChannelsWithStartEndTime> GetChannelsWithOverlapTimes(List<ChannelsWithStartEndTime> phase1Items, List<ChannelsWithStartEndTime> phase2Items)
        {
            List<ChannelsWithStartEndTime> validTimeOfData = new List<ChannelsWithStartEndTime>();

            if (phase1Items.Count == 0 || phase2Items.Count == 0)
            {
                return validTimeOfData;
            }
            for (int iPlus = 0; iPlus < phase1Items.Count; iPlus++)
            {
                // Each first-list item is passed alone, so the helper result holds one entry and
                // the inner loop runs once, with j equal to 0.
                List<ElementWithStartEndTime> phase1ItemsSingleItem = new List<ElementWithStartEndTime>();
                phase1ItemsSingleItem.Add(phase1Items[iPlus]);
                // The StartTime and EndTime of each result element carry the first and last
                // overlapping index into phase2Items, not times.
                List<ElementWithStartEndTime> startEndPhase2Index = UnionDataListsByTimeUtil.FindOverlapTimeAndGetStartEndIndexes(phase1ItemsSingleItem, phase2Items.Cast<ElementWithStartEndTime>().ToList());
                
                for (int j = 0; j < phase1ItemsSingleItem.Count; j++)
                {
                    // A StartTime of -1 marks an item with no overlapping second-list element, and
                    // such an item adds no slice.
                    if (startEndPhase2Index[j].StartTime != -1)
                    {
                        int startIndex = (int)startEndPhase2Index[j].StartTime;
                        int endIndex = (int)startEndPhase2Index[j].EndTime;
                        GetValidDataTime(ref validTimeOfData, phase1ItemsSingleItem[j] as ChannelsWithStartEndTime, phase2Items, startIndex, endIndex);
                    }
                }
            }
            return validTimeOfData;
        }

        /// <summary>
        /// Appends the slices where the plus item and the minus items from minusStartIndex to
        /// minusEndIndex both have data. It starts at the later of the two starts and walks the
        /// minus items, keeping the end of the previous one. Each time the next minus item starts
        /// after that end, it closes a slice, so gaps between minus items are left out. Example:
        /// plus [0,100) with minus [10,40) and [50,120). startTime is 10; at the second item, 50
        /// &gt; 40 closes [10,40) with the first item's channels; the final slice is [50,100) with
        /// the second item's channels.
        /// </summary>
        private static void GetValidDataTime(ref List<ChannelsWithStartEndTime> validTimeOfData, ChannelsWithStartEndTime pluseItem, List<ChannelsWithStartEndTime> minusPhaseItems, int minusStartIndex,
                                            int minusEndIndex)
        {
            // Takes the later of the two starts, since the first minus item can begin before or
            // after the plus item.
            long startTime = pluseItem.StartTime >= minusPhaseItems[minusStartIndex].StartTime ? pluseItem.StartTime : minusPhaseItems[minusStartIndex].StartTime;
            long tempStartTime = startTime;
            int index = 0;
            // The loop is bounded by both minusEndIndex and the list size, so an end index past
            // the list does not read out of range here.
            for (; minusStartIndex + index <= minusEndIndex && minusStartIndex + index < minusPhaseItems.Count; index++)
            {
                // On the first pass tempStartTime is at least the first minus item's start, so
                // this test is false there and index - 1 below never goes below minusStartIndex.
                if (minusPhaseItems[minusStartIndex + index].StartTime > tempStartTime)
                {
                    // The slice is built from two times only; its channels come from the plus item
                    // and from the minus item that ended the covered stretch.
                    ChannelsWithStartEndTime diVal = new ChannelsWithStartEndTime(startTime, tempStartTime);
                    diVal.AddChannels(pluseItem.ChannelsToParameters);
                    diVal.AddChannels(minusPhaseItems[minusStartIndex + index - 1].ChannelsToParameters);
                    validTimeOfData.Add(diVal);
                    // The next slice begins where the minus data resumes after the gap.
                    startTime = minusPhaseItems[minusStartIndex + index].StartTime;
                }
                // Minus items that touch with no gap do not close a slice; the covered stretch
                // just extends to the newer end.
                tempStartTime = minusPhaseItems[minusStartIndex + index].EndTime;
            }
            // minusEndIndex is read directly here, so it must be a valid index into
            // minusPhaseItems.
            long endTime = pluseItem.EndTime <= minusPhaseItems[minusEndIndex].EndTime ? pluseItem.EndTime : minusPhaseItems[minusEndIndex].EndTime;
            // The last slice ends at the earlier of the plus item's end and the end of the last
            // minus item visited.
            ChannelsWithStartEndTime di = new ChannelsWithStartEndTime(startTime, endTime);

            di.AddChannels(pluseItem.ChannelsToParameters);
            di.AddChannels(minusPhaseItems[minusEndIndex].ChannelsToParameters);
            validTimeOfData.Add(di);
        }

        /// <summary>
        /// the function get a list of item the contain start and end time. should be sorted list or will be shorted.
        /// the function "walk" on the list and check if all the time period are there from start time to end time
        /// </summary>
        /// <param name="listToCheck">list should be sorted or will be sorted</param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="missingTime"> return the list that run from start to end time (with not missing time) meauning there should be on list with continues time</param>
        /// <returns></returns>

        private static bool GetListOfMissingTime(List<ChannelsWithStartEndTime> listToCheck, long startTime, long endTime, out List<IDAndStartEndTimes> missingTime)
        {
            // A null list throws instead of being treated as empty.
            if (listToCheck == null)
            {
                throw new ArgumentNullException();
            }
            missingTime = new List<IDAndStartEndTimes>();
            // The caller's list is sorted in place, so its order changes after the call.
            listToCheck.Sort();

            // tempStartTime marks the end of the covered stretch so far, starting at the requested
            // start.
            long tempStartTime = startTime;
            ChannelsWithStartEndTime item;
            for (int i = 0; i < listToCheck.Count; i++)
            {
                item = listToCheck[i];
                long missingTimeAmount = 0;
                long temp = item.EndTime - item.StartTime;

                // An item whose start differs from the covered end records a missing interval,
                // with ID 0, from that end to the item's start.
                if (item.StartTime != tempStartTime)
                {
                    missingTime.Add(new IDAndStartEndTimes(0,tempStartTime, item.StartTime));
                    missingTimeAmount = item.StartTime - tempStartTime;
                }

                // The sum always lands on the item's end. With a gap it is temp + (start - temp) +
                // (end - start); without a gap, start equals temp. Example: window [0,100) with
                // items [0,30) and [50,80). After the first item the mark is 30; the second
                // records [30,50) and moves the mark to 80.
                tempStartTime = tempStartTime + missingTimeAmount + temp;
            }
            // Continuing the example, the mark 80 is before 100, so [80,100) is recorded too. An
            // empty list records the whole window when start is before end.
            if (tempStartTime < endTime)
            {
                missingTime.Add(new IDAndStartEndTimes(0, tempStartTime, endTime));
            }
            // True means at least one missing interval was found, not that the window is fully
            // covered.
            if (missingTime.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds one ConfigurationsForDataObjectBuilder per data chunk across the channel slices
        /// of the window. Through out parameters it also reports the union of channels used, the
        /// earliest chunk start and latest chunk end seen, the frequency channel and its component,
        /// and a chunk index limit for parameters that may go uncalculated. Components are read
        /// slice by slice. Chunk times already taken per component are remembered across slices for
        /// the overlap removal.
        /// </summary>
        private static List<ConfigurationsForDataObjectBuilder> GetPhisycalChannelsDataFromDB(long startTime, long endTime, List<StandardMeasurementParameter> parameters,
            bool getIOChannels, FENROBEXLocalComponent localComp, FENROBEXPhysicalComponent masterComponent, Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection, bool allowExpandStartTime, bool allowExpandEndTime,
            Dictionary<StandardMeasurementParameter, bool> posibleNotToCalculateParameters, out HashSet<Tuple<uint, Guid>> finalPhisicalAndVirtualChannelsList, out long minStartTime, out long maxEndTime,
            out int limitNoCalculateParamsIndexCunckData, out uint freqChannel, out Guid freqCompID)
        {
            List<ConfigurationsForDataObjectBuilder> ConfigurationsForDataObjectBuilderList = new List<ConfigurationsForDataObjectBuilder>();
            finalPhisicalAndVirtualChannelsList = new HashSet<Tuple<uint, Guid>>();
            // Starting at the extremes lets the first slice with chunks set both values. If no
            // chunk is read, they stay at long.MaxValue and long.MinValue.
            minStartTime = long.MaxValue;
            maxEndTime = long.MinValue;
            // -1 means no limit index has been set.
            limitNoCalculateParamsIndexCunckData = -1;

            long startTimeToQuery, endTimeToQuery;
            // The returned flag marks the data as not healthy and decides below whether the chunk
            // index limit is reported. The query window comes back separately; the original
            // startTime and endTime are still used for IO channels and the limit index.
            bool considerDataAsNotHealthy = FindStartTimeAndEndTime(parameters, startTime, endTime, allowExpandStartTime, allowExpandEndTime, posibleNotToCalculateParameters, out startTimeToQuery, out endTimeToQuery);
            List<ParametersWithStartEndTimes> parameterWithStartAndEndTime;
            HashSet<Tuple<uint, Guid>> analogChannels;
            List<VirtualToPhysicalChannelsMappingWithStartEndTime> virtualToPhysicalChannelsMappingWithStartAndEndTime;
            List<NetworkFeederMeasurementParameter> freqParametersOfNetFeedType;

            //return all the virtaul channels and the relvant  phisical channels per time
            List<ChannelsWithStartEndTime> validTimeOfData = GetListOfNeededChannels(localComp, masterComponent, parameters, startTimeToQuery, endTimeToQuery, topologiesCollection,
                out parameterWithStartAndEndTime, out analogChannels, out virtualToPhysicalChannelsMappingWithStartAndEndTime, out freqChannel, out freqCompID, out freqParametersOfNetFeedType);

            Dictionary<uint, List<StandardMeasurementParameter>> digitalSummaryRelayChannelsToParameters, digitalSummaryRelayChannelsToDestinationParameters,
                digitalTCPRelayChannelsToParameters, digitalTCPRelayChannelsToDestinationParameters, analogInputChannelsToParameters, analogInputChannelsToDestinationParameters;
            // IOChannels stays empty unless IO channels are requested and the component is
            // physical, so the later checks against it find nothing otherwise.
            List<uint> IOChannels = new List<uint>();
            if (getIOChannels)
            {
                // Only a physical component can build IO channels; for any other component the
                // request has no effect.
                FENROBEXPhysicalComponent physicalComp = localComp as FENROBEXPhysicalComponent;
                if (physicalComp != null)
                {
                    // This call uses the original startTime and endTime, not the query window.
                    physicalComp.BuildDigitalRelayAndAnalogParameters(startTime, endTime, new SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.RecurrentCounters), out digitalSummaryRelayChannelsToParameters,
                        out digitalSummaryRelayChannelsToDestinationParameters, out digitalTCPRelayChannelsToParameters, out digitalTCPRelayChannelsToDestinationParameters,
                        out analogInputChannelsToParameters, out analogInputChannelsToDestinationParameters, out IOChannels);
                }
            }

            // Maps each component to the start and end ticks of chunks already taken from it. It
            // outlives a single slice and is passed to RemoveChuncksThatOverlap on every read.
            Dictionary<Guid, HashSet<Tuple<long, long>>> compsToExsitedTimesInChunk = new Dictionary<Guid, HashSet<Tuple<long, long>>>();

            // validTimeOfData, parameterWithStartAndEndTime and the mapping list are all read with
            // index i, so they must line up slice for slice.
            for (int i = 0; i < validTimeOfData.Count; i++)
            {
                ChannelsWithStartEndTime temp = validTimeOfData[i];
                long validStartTime = temp.StartTime;
                long validEndTime = temp.EndTime;

                //start time and end time validation
                if (validStartTime <= endTimeToQuery && validStartTime <= endTimeToQuery)
                {
                    // The first and last slices are stretched to the query window edges, so the
                    // reads cover the whole window. Example: query window [0,1000) with slices
                    // [100,400) and [400,900) reads [0,400) and [400,1000).
                    if (i == 0)
                    {
                        validStartTime = startTimeToQuery;
                    }
                    if (i == validTimeOfData.Count - 1)
                    {
                        validEndTime = endTimeToQuery;
                    }
                    // This is a per-slice copy, because parameters are removed from it when their
                    // channels turn out to be missing.
                    List<StandardMeasurementParameter> parametersTest = new List<StandardMeasurementParameter>(parameterWithStartAndEndTime[i].Parameters.ToList());
                    List<long> currStartTimesList = new List<long>();
                    List<long> currEndtimesList = new List<long>();
                    List<ChunkData> chunkDataList = new List<ChunkData>(); // each item in this list represent one chunck

                    //Read each physical componenet  its correct part according to start and end time
                    foreach (var componentAndChannels in temp.ComponentToPhysicalChannels)
                    {
                        Dictionary<Tuple<uint, Guid>, List<ChannelDataBase>> physicalChannelsDBData = new Dictionary<Tuple<uint, Guid>, List<ChannelDataBase>>();
                        FENROBEXLocalComponent currentComponent;
                        // Components that cannot be found are skipped, and their channels
                        // contribute no data to this slice.
                        if (SolsaVelsManager.Instance.TryGetLocalComponent(componentAndChannels.Key, out currentComponent))
                        {
                            // A copy of the slice's channel list is used, so adding IO channels
                            // does not change the slice.
                            List<uint> analogInputChannelsList = new List<uint>(componentAndChannels.Value);
                            if (getIOChannels)
                            {
                                analogInputChannelsList.AddRange(IOChannels);
                            }
                            // Takes a snapshot of the slice's channel keys before any pruning.
                            List<Tuple<uint, Guid>> channelsToParameters = temp.ChannelsToParameters.Keys.ToList();

                            List<long> currStartTimes, currEndTimes;
                            long compRetStartTime, compRetEndtime;
                            // Returns data keyed by channel number, plus the start and end tick of
                            // each chunk in the read.
                            Dictionary<uint, List<ChannelDataBase>> channelsData = currentComponent.GetBinaryData(validStartTime, validEndTime, analogInputChannelsList, out currStartTimes, out currEndTimes, out compRetStartTime, out compRetEndtime);

                            foreach (var channelData in channelsData)
                            {
                                // Pairing the channel number with the component GUID keeps keys
                                // unique across components.
                                Tuple<uint, Guid> channelAndCompID = new Tuple<uint, Guid>(channelData.Key, currentComponent.CompGuid);
                                physicalChannelsDBData[channelAndCompID] = channelData.Value;
                            }


                            // need to remove chuncksthat are overlap and "less" valid - if there are more than one algo that create the same data for the same time period 
                            // for example if there are two algo that run in paralle to get LL data from phase and nertual calculation in this episode we old remove on of the algo and take the one with more data.
                            RemoveChuncksThatOverlap(componentAndChannels.Key, compsToExsitedTimesInChunk, currStartTimes, currEndTimes, channelsData);
                            // A read left with no channel data adds no chunks and no channels for
                            // this component.
                            if (channelsData.Count > 0)
                            {
                                // A count mismatch means some requested channels returned no data,
                                // so the parameters that rely on them are pruned from
                                // parametersTest.
                                if (channelsData.Count != analogInputChannelsList.Count)
                                {
                                    RemoveParametersWithNotValidChannel(channelsData, virtualToPhysicalChannelsMappingWithStartAndEndTime[i],
                                        channelsToParameters, temp, analogChannels, parametersTest, freqParametersOfNetFeedType, currentComponent.CompGuid, freqChannel);
                                }

                                foreach (Tuple<uint, Guid> channelAndCompID in channelsToParameters)
                                {
                                    finalPhisicalAndVirtualChannelsList.Add(channelAndCompID);
                                }

                                List<List<uint>> missingChannelsList;
                                List<ChunkData> chunkDataTempList = ConvertDBDataToChunkData(physicalChannelsDBData, currStartTimes, currEndTimes, out missingChannelsList);

                                HashSet<Tuple<long, long>> existedTimeInChunk;
                                // The times are recorded after conversion, so the overlap check in
                                // the next slice sees them.
                                if (!compsToExsitedTimesInChunk.TryGetValue(componentAndChannels.Key, out existedTimeInChunk))
                                {
                                    existedTimeInChunk = new HashSet<Tuple<long, long>>();
                                    compsToExsitedTimesInChunk[componentAndChannels.Key] = existedTimeInChunk;
                                }

                                for (int j = 0; j < chunkDataTempList.Count; j++)
                                {
                                    existedTimeInChunk.Add(new Tuple<long, long>(chunkDataTempList[j].StartTime.TicksTelroLor, chunkDataTempList[j].EndTime.TicksTelroLor));
                                }

                                // chunkDataList is passed by ref because the merge can replace it
                                // with a new ordered list.
                                MergeChuncksFromMultipleComponents(chunkDataTempList, currentComponent.CompGuid, ref chunkDataList);
                                channelsData.Clear();
                                channelsData = null;
                            }
                        }
                    }
                    // Ends as the highest index whose chunk ends before the original startTime, or
                    // -1 if none does.
                    int iChunkDataTemp = -1;
                    for (int j = 0; j < chunkDataList.Count; j++)
                    {
                        currStartTimesList.Add(chunkDataList[j].StartTime.TicksTelroLor);
                        currEndtimesList.Add(chunkDataList[j].EndTime.TicksTelroLor);
                        if (chunkDataList[j].EndTime.TicksTelroLor < startTime)
                        {
                            iChunkDataTemp = j;
                        }
                    }

                    // Each slice that reaches this point overwrites the limit, so the value from
                    // the last such slice remains.
                    if (considerDataAsNotHealthy)
                    {
                        limitNoCalculateParamsIndexCunckData = iChunkDataTemp;
                    }


                    // Taking the first start and the last end relies on chunkDataList being
                    // ordered by time.
                    if (currStartTimesList.Count > 0)
                    {
                        long tempStartTime = currStartTimesList.First();
                        long tempEndtime = currEndtimesList.Last();

                        if (tempStartTime < minStartTime)
                        {
                            minStartTime = tempStartTime;
                        }
                        if (tempEndtime > maxEndTime)
                        {
                            maxEndTime = tempEndtime;
                        }
                    }
                    for (int j = 0; j < chunkDataList.Count; j++)
                    {
                        // The raw channel data is dropped; only the formatted data container is
                        // checked below.
                        chunkDataList[j].ChannelBaseDataContainer.Clear();
                        VirtualToPhysicalChannelsMappingWithStartEndTime tempVirtualToPhysicalChannelsMappingWithStartEndTime;
                        List<NetworkFeederMeasurementParameter> networkFeederParameters = null;

                        //check if there are physcial channel that not exis in data s
                        //only channels that contain voltage or current are valid.
                        List<Tuple<uint, Guid>> notValidChannels = FindNotValidPhysicalChannels(virtualToPhysicalChannelsMappingWithStartAndEndTime[i], chunkDataList[j]);
                        List<StandardMeasurementParameter> currValidParameters;
                        if (notValidChannels.Count != 0)
                        {
                            // The mapping is cloned so that pruning for this chunk does not change
                            // the shared slice mapping used by the other chunks.
                            tempVirtualToPhysicalChannelsMappingWithStartEndTime = virtualToPhysicalChannelsMappingWithStartAndEndTime[i].Clone() as VirtualToPhysicalChannelsMappingWithStartEndTime;
                            currValidParameters = new List<StandardMeasurementParameter>(parametersTest);
                            foreach (Tuple<uint, Guid> notValidChannel in notValidChannels)
                            {
                                // IO channels are exempt from pruning.
                                if (!IOChannels.Contains(notValidChannel.Item1))
                                {
                                    tempVirtualToPhysicalChannelsMappingWithStartEndTime.RemoveAllVirtualChMappingThatContainsPhyCh(notValidChannel);
                                    // Every missing channel must be a key of the slice's
                                    // ChannelsToParameters, otherwise the indexer throws.
                                    foreach (StandardMeasurementParameter param in temp.ChannelsToParameters[notValidChannel])
                                    {
                                        currValidParameters.Remove(param);
                                    }
                                    // Only the channel number is compared with freqChannel, not
                                    // the component GUID.
                                    if (notValidChannel.Item1 == freqChannel) // if the channel is frequency should remove all net feeder parameters
                                    {
                                        networkFeederParameters = new List<NetworkFeederMeasurementParameter>();
                                    }
                                }
                            }
                            // If no frequency channel is missing, the frequency parameters stay as
                            // built for the slice.
                            if (networkFeederParameters == null)
                            {
                                networkFeederParameters = freqParametersOfNetFeedType;
                            }

                        }
                        else
                        {
                            // With no channels missing, the shared slice objects are used
                            // directly.
                            tempVirtualToPhysicalChannelsMappingWithStartEndTime = virtualToPhysicalChannelsMappingWithStartAndEndTime[i];
                            networkFeederParameters = freqParametersOfNetFeedType;
                            currValidParameters = parametersTest;
                        }

                        ConfigurationsForDataObjectBuilder temp1 = new ConfigurationsForDataObjectBuilder();
                        temp1.ChunkData = chunkDataList[j];
                        temp1.virtualToPhisicalMapping = tempVirtualToPhysicalChannelsMappingWithStartEndTime;
                        // The parameter list is copied into each configuration, so configurations
                        // do not share one list.
                        temp1.finalValidParameters = new List<StandardMeasurementParameter>(currValidParameters);
                        temp1.freqParametersOfNetFeedType = networkFeederParameters;
                        ConfigurationsForDataObjectBuilderList.Add(temp1);
                    }
                }
            }
            // Analog channels found for the window are added even if their slices produced no
            // data.
            foreach (Tuple<uint, Guid> item in analogChannels)
            {
                finalPhisicalAndVirtualChannelsList.Add(item);
            }

            return ConfigurationsForDataObjectBuilderList;
        }

        /// <summary>
        /// Lists each physical channel of the mapping, as a channel number and component GUID pair,
        /// that the chunk's formatted data does not hold. An empty result means the chunk covers
        /// every mapped channel.
        /// </summary>
        private static List<Tuple<uint, Guid>> FindNotValidPhysicalChannels(VirtualToPhysicalChannelsMappingWithStartEndTime virtualToPhysicalChannelsMappingWithStartEndTime, ChunkData chunkData)
        {
            List<Tuple<uint, Guid>> ans = new List<Tuple<uint, Guid>>();
            List<Tuple<uint, Guid>> allPhysicalChannels = virtualToPhysicalChannelsMappingWithStartEndTime.GetAllPhysicalChannels();
            foreach (Tuple<uint,Guid> item in allPhysicalChannels)
            {
                if (!chunkData.ChannelFormatedDataContainer.IsChannelExist(new Tuple<uint, Guid>(item.Item1, item.Item2)))
                {
                    ans.Add(item);
                }
            }

            return ans;
        }

        /// <summary>
        /// Folds the chunks read from one component into the running chunk list. A chunk that
        /// overlaps nothing is inserted in start order. An overlapping chunk is joined into the
        /// first overlapping final chunk with the same number of cycles. If the cycle counts
        /// differ, only the last current chunk is trimmed against the final chunks.
        /// </summary>
        private static void MergeChuncksFromMultipleComponents(List<ChunkData> currChunkDataList, Guid cuurCompID, ref List<ChunkData> finalChunkList)
        {
            // The first component's chunks become the list as they are.
            if (finalChunkList.Count == 0)
            {
                finalChunkList.AddRange(currChunkDataList);
                return;
            }

            MuchChunksToHaveTheSameNumOfCycles(ref finalChunkList, ref currChunkDataList); // for same time we can have some chuncks with less cycles and some with more
            // in this case - it means that the calc for this time was calculated twice, in the paralle algo and then the default, and there are some differences between them. 
            // we should take chuncks that have less data and remove it.

            // for each time extract data.
            long prevChunkDataEndTimeCycle = 0;
            // prevChunkDataEndTimeCycle holds the end tick of the last final chunk joined. The
            // next current chunk skips final chunks ending at or before it, so no final chunk is
            // joined twice from this component.
            for (int i = 0; i < currChunkDataList.Count; i++)
            {
                ChunkData currChunkDataToAdd = currChunkDataList[i];
                int startIndex, endIndex;
                FindOverlapsChunks(currChunkDataToAdd, finalChunkList, out startIndex, out endIndex);
                // -1 means no final chunk overlaps this one.
                if (startIndex == -1)
                {
                    finalChunkList.Add(currChunkDataToAdd);
                    // OrderBy builds a new list, which is why finalChunkList is passed by ref.
                    finalChunkList = finalChunkList.OrderBy(p => p.StartTime).ToList();
                }
                else
                {
                    for (int j = startIndex; j <= endIndex; j++)
                    {
                        if (prevChunkDataEndTimeCycle < finalChunkList[j].EndTime.TicksTelroLor)
                        {
                            // The union works on a clone, which leaves the current chunk itself
                            // intact for the trim path.
                            ChunkData currChunkDataToAddTemp = currChunkDataToAdd.Clone();
                            if (currChunkDataToAddTemp.NumOfCycles == finalChunkList[j].NumOfCycles)
                            {
                                // Equal cycle counts mean the chunks cover the same cycles, so
                                // this component's channels are added to the final chunk and no
                                // other final chunk is tried.
                                UnionChunkChannels(currChunkDataToAddTemp, finalChunkList[j], cuurCompID);
                                prevChunkDataEndTimeCycle = finalChunkList[j].EndTime.TicksTelroLor;
                                break;
                            }
                            else
                            {
                                if (i != currChunkDataList.Count - 1) //only last chunk in the currChunkDataList can be in diff time
                                {
                                    break;
                                }
                                uint numberOfCyclesToAdd;
                                // TrimChunks can move j and change finalChunkList. Its out count
                                // tells how many cycles of the current chunk remain to be added.
                                if (TrimChunks(currChunkDataToAddTemp, ref finalChunkList, ref j, cuurCompID, out numberOfCyclesToAdd))
                                {
                                    // If that count covers the whole chunk, nothing is trimmed and
                                    // the loop stops. Otherwise the chunk is cut to that many
                                    // cycles and the next overlapping final chunk is tried.
                                    if (numberOfCyclesToAdd >= currChunkDataToAdd.NumOfCycles)
                                    {
                                        break;
                                    }
                                    currChunkDataToAdd.TrimDataAccordingToCycles(numberOfCyclesToAdd);
                                }
                            }
                        }
                    }
                    // After each overlapping chunk is handled, the list is replaced by the result
                    // of UnionChunksWithSameChannelsAndMinute.
                    finalChunkList = UnionChunksWithSameChannelsAndMinute(finalChunkList);
                }
            }
        }

    }
}
