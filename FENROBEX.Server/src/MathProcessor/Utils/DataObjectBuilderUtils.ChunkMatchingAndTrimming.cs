using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Data.Measurements.StandardParameter;
using TelroLor;

namespace FENROBEX.Server.MathProcessor.Utils
{
    /// <summary>
    /// This task union chunks that arrived from different sources (by time recieved) and organize them to chunks that are unioned by minutes.
    /// It is for situtuations when there is more than one data source (chunks are arrived from different agents). 
    /// </summary>
    public static partial class DataObjectBuilderUtils
    {
        /// <summary>
        /// Extra margin added around a widened query range so the edge cycles are complete when
        /// data is read from the DB. With one tick per nanosecond, as the scaling further down
        /// uses, this is 40 ms.
        /// </summary>
        private const long MARGIN_TICKS_TO_EXTRACT_DATA_FROM_DB = 40000000;

        /// <summary>
        /// Make all chunks in both lists to be with the same number of cycles
        /// </summary>
        /// <param name="oldChunkList"></param>
        /// <param name="newChunkDataList"></param>
        private static void MuchChunksToHaveTheSameNumOfCycles(ref List<ChunkData> oldChunkList, ref List<ChunkData> newChunkDataList)
        {
            List<ChunkData> areaOfCalculationChunkList = new List<ChunkData>();
            List<ChunkData> areaOfCheckForCalculationChunkList = new List<ChunkData>();

            //find time edges and indexes for list1
            List<Tuple<int, int>> startEndIndexes1;
            List<ElementWithStartEndTime> defs1 = FindBlockTimeAndIndexesInchunkList(oldChunkList, out startEndIndexes1);

            //find time edges and indexes for list 2, and find duration of overlaps with list1 - return them in list of range with start and end index
            List<Tuple<int, int>> startEndIndexes2;
            List<ElementWithStartEndTime> overlapList = UnionDataListsByTimeUtil.FindOverlapTimeAndGetStartEndIndexes(FindBlockTimeAndIndexesInchunkList(newChunkDataList, out startEndIndexes2), defs1);

            //now from each overlap tuple (start + end) we'll want to create block of chunks with the same edges of time
            for (int i = 0; i < overlapList.Count; i++)
            {
                List<ChunkData> currBlockOldChunkList = new List<ChunkData>();
                List<ChunkData> currNewChunkDataList = new List<ChunkData>();
                // A StartTime of -1 marks a new block that overlaps nothing in the old list, and
                // that block is dropped. Otherwise StartTime and EndTime are indexes into the old
                // block list, not times.
                if (overlapList[i].StartTime != -1)
                {
                    for (int j = (int)overlapList[i].StartTime; j <= overlapList[i].EndTime; j++)
                    {
                        int firstIndex = startEndIndexes1[j].Item1;
                        int lastIndex = startEndIndexes1[j].Item2;
                        currBlockOldChunkList.AddRange(oldChunkList.GetRange(firstIndex, lastIndex - firstIndex + 1));
                    }
                    // Overlap entries are read by the same position as the new blocks, so
                    // overlapList must hold exactly one entry per new block.
                    int firstIndex2 = startEndIndexes2[i].Item1;
                    int lastIndex2 = startEndIndexes2[i].Item2;
                    currNewChunkDataList.AddRange(newChunkDataList.GetRange(firstIndex2, lastIndex2 - firstIndex2 + 1));

                    //do some maintanence -> cut the chunk datas to cutr from the edges the extra data that is left not covered by time
                    //this situation is typical, most of the time
                    CutExtraChunksFromEdges(currBlockOldChunkList, currNewChunkDataList, out currBlockOldChunkList, out currNewChunkDataList);

                    //now call the method that make the chunks to be with the same number of cycles inside  a block
                    MuchBlockOfChunksToHaveTheSameNumOfCycles(ref currBlockOldChunkList, ref currNewChunkDataList);

                    areaOfCalculationChunkList.AddRange(currBlockOldChunkList);
                    areaOfCheckForCalculationChunkList.AddRange(currNewChunkDataList);
                }
            }

            // Only chunks inside overlapping blocks survive. Data with no counterpart in the other
            // list is discarded from both.
            oldChunkList = areaOfCalculationChunkList;
            newChunkDataList = areaOfCheckForCalculationChunkList;
        }

        /// <summary>
        /// Cut extra chunks from edges
        /// Most time there may be the situation that one chunk will be cutted by 2, but the source chunk may cut by 3 (2 edges)
        /// </summary>
        /// <param name="currBlockOldChunkList"></param>
        /// <param name="newChunkDataList"></param>
        /// <param name="resultOldChunkList"></param>
        /// <param name="resultNewChunkDataList"></param>
        private static void CutExtraChunksFromEdges(List<ChunkData> currBlockOldChunkList, List<ChunkData> newChunkDataList,
            out List<ChunkData> resultOldChunkList, out List<ChunkData> resultNewChunkDataList)
        {
            resultOldChunkList = new List<ChunkData>();
            resultNewChunkDataList = new List<ChunkData>();
            HashSet<int> oldChunkIndexes = new HashSet<int>();

            // Both lists must be non-empty. If no new chunk intersects the old block's span,
            // resultNewChunkDataList is empty and the [0] access below throws.
            ChunkData startChunk = currBlockOldChunkList[0];
            ChunkData endChunk = currBlockOldChunkList.Last();

            //find chunks for new result chunk list
            for (int i = 0; i < newChunkDataList.Count; i++)
            {
                // Strict comparisons mean chunks that only touch at an edge do not count as
                // overlapping.
                if (startChunk.StartTime < newChunkDataList[i].EndTime && endChunk.EndTime > newChunkDataList[i].StartTime)
                {
                    oldChunkIndexes.Add(i);
                }
            }

            // HashSet enumeration order is not guaranteed to follow insertion order, so the first
            // and last entries taken below assume it does.
            foreach (var index in oldChunkIndexes)
            {
                resultNewChunkDataList.Add(newChunkDataList[index]);
            }

            //find chunks for old chunk list
            HashSet<int> newChunkIndexes = new HashSet<int>();

            // The old list is then filtered against the span of the filtered new list, so both
            // sides end up trimmed to their shared time range.
            ChunkData newStartChunk = resultNewChunkDataList[0];
            ChunkData newEndChunk = resultNewChunkDataList.Last();

            for (int j = 0; j < currBlockOldChunkList.Count; j++)
            {
                if (newStartChunk.StartTime < currBlockOldChunkList[j].EndTime && newEndChunk.EndTime > currBlockOldChunkList[j].StartTime)
                {
                    newChunkIndexes.Add(j);
                }
            }

            foreach (var index in newChunkIndexes)
            {
                resultOldChunkList.Add(currBlockOldChunkList[index]);
            }
        }

        /// <summary>
        /// Find edges of block (chunks that one after another there hasn't be a gap greater from 20 ms between them). 
        /// Return list of ranges that represents defined times and  indexes in original list.
        /// </summary>
        /// <param name="chunkList"></param>
        /// <param name="startEndIndexes"></param>
        /// <returns></returns>
        private static List<ElementWithStartEndTime> FindBlockTimeAndIndexesInchunkList(List<ChunkData> chunkList, out List<Tuple<int, int>> startEndIndexes)
        {
            startEndIndexes = new List<Tuple<int, int>>();
            List<ElementWithStartEndTime> result = new List<ElementWithStartEndTime>();

            // Throws on an empty list. Callers must pass at least one chunk.
            long currStartTime = chunkList[0].StartTime.TicksTelroLor;
            // The running end starts equal to the first start, so the first chunk always joins the
            // first block and no empty block is emitted.
            long currEndTime = currStartTime;
            int firstIndex = 0;
            int lastIndex = 0;
            for (int i = 0; i < chunkList.Count; i++)
            {
                long currStart = chunkList[i].StartTime.TicksTelroLor;
                // A new block starts when the gap to the previous end is more than 20 ms. Math.Abs
                // also splits on overlaps larger than 20 ms.
                if (Math.Abs(currStart - currEndTime) > PQZTimeSpan.FromMilliseconds(20).TicksTelroLor)
                {
                    result.Add(new ElementWithStartEndTime(currStartTime, currEndTime));
                    startEndIndexes.Add(new Tuple<int, int>(firstIndex, lastIndex));
                    currStartTime = currStart;
                    currEndTime = chunkList[i].EndTime.TicksTelroLor;
                    firstIndex = i;
                    lastIndex = i;
                }
                else
                {
                    currEndTime = chunkList[i].EndTime.TicksTelroLor;
                    lastIndex = i;
                }
            }

            // The last open block is flushed here, so the result always holds at least one block.
            // Each entry in result has a matching index range in startEndIndexes.
            result.Add(new ElementWithStartEndTime(currStartTime, currEndTime));
            startEndIndexes.Add(new Tuple<int, int>(firstIndex, lastIndex));

            return result;
        }

        private static void MuchBlockOfChunksToHaveTheSameNumOfCycles(ref List<ChunkData> oldChunkList, ref List<ChunkData> newChunkDataList)
        {
            int i = 0;
            int j = 0;
            // First the leading chunks are aligned by trimming the longer one to start where the
            // other starts.
            int res = (int)oldChunkList[0].NumOfCycles - (int)newChunkDataList[0].NumOfCycles;
            if (res > 0)
            {
                oldChunkList[0].TrimData(newChunkDataList[0].StartTime.TicksTelroLor, oldChunkList[0].EndTime.TicksTelroLor, false);
            }
            else if (res < 0)
            {
                newChunkDataList[0].TrimData(oldChunkList[0].StartTime.TicksTelroLor, newChunkDataList[0].EndTime.TicksTelroLor, false);
            }


            // Chunks are paired by position. When a pair differs in cycle count, the longer chunk
            // is cut to the shorter one's count and its remainder is merged into its successor, so
            // the next pair starts at the same point. The last chunk in a list is never split.
            while (i < oldChunkList.Count && j < newChunkDataList.Count)
            {
                int diff = (int)oldChunkList[i].NumOfCycles - (int)newChunkDataList[j].NumOfCycles;
                if (diff > 0)
                {
                    int numOfCyclesForPart1 = (int)oldChunkList[i].NumOfCycles - diff;
                    if (i < oldChunkList.Count - 1)
                    {
                        SplitAndUnionWithNext(ref oldChunkList, i, numOfCyclesForPart1);
                    }
                }
                else if (diff < 0)
                {
                    int numOfCyclesForPart1 = (int)newChunkDataList[j].NumOfCycles - Math.Abs(diff);
                    if (j < newChunkDataList.Count - 1)
                    {
                        SplitAndUnionWithNext(ref newChunkDataList, j, numOfCyclesForPart1);
                    }
                }

                j++;
                i++;
            }
        }

        private static void SplitAndUnionWithNext(ref List<ChunkData> dataList, int index, int numOfCyclesForPart1)
        {
            ChunkData chunkTosplit = dataList[index];
            // The chunk is removed before reading dataList[index], so that index now points at the
            // following chunk. When the split chunk was the last one in the list, this read is out
            // of range.
            dataList.RemoveAt(index);
            ChunkData part1;
            ChunkData part2;
            SplitChunk(chunkTosplit, numOfCyclesForPart1, out part1, out part2);

            if (dataList.Count > 0)
            {
                ChunkData nextChunk = dataList[index];
                dataList.RemoveAt(index);
                part2.UnionChunk(nextChunk);
            }

            dataList.Add(part1);
            dataList.Add(part2);

            // Sorting puts part1 and part2 back into time order, since they were appended at the
            // end. A new list is assigned, which is why the list is passed by ref.
            dataList = dataList.OrderBy(p => p.StartTime).ToList();
        }


        private static void SplitChunk(ChunkData chunkToSplit, int numOfCyclesForPart1, out ChunkData part1, out ChunkData part2)
        {
            // The split point is given both as a cycle count and as its duration, and both parts
            // are re-formatted after the split.
            long duration = chunkToSplit.GetDuration(numOfCyclesForPart1);
            part2 = chunkToSplit.SplitDataChunk(numOfCyclesForPart1, duration, out part1);
            part1.FormatChunkData();
            part2.FormatChunkData();
        }

        /// <summary>
        /// Union chunks with the same channels and within same minute
        /// </summary>
        /// <param name="chunkList"></param>
        /// <returns></returns>
        private static List<ChunkData> UnionChunksWithSameChannelsAndMinute(List<ChunkData> chunkList)
        {
            if (chunkList.Count < 2)
            {
                return chunkList;
            }

            List<ChunkData> newChunksList = new List<ChunkData>();
            bool wasUnion = true;
            bool done = true;

            for (int i = 0; i < chunkList.Count - 1; i++)
            {
                ChunkData chunk = chunkList[i];
                ChunkData nextChunk = chunkList[i + 1];


                // Chunks that fall entirely inside the current chunk are skipped. If the skipping
                // reaches the end of the list, the current chunk is added and the outer loop
                // stops.
                while (chunk.StartTime <= nextChunk.StartTime && chunk.EndTime >= nextChunk.EndTime && i < chunkList.Count)
                {
                    if (i < chunkList.Count - 2)
                    {
                        nextChunk = chunkList[i + 2];
                        i++;
                    }
                    else
                    {
                        //add it now and don't go to after the loop
                        newChunksList.Add(chunk);
                        done = false;
                        break;
                    }
                }

                if (!done)
                {
                    break;
                }

                // A partial overlap is removed by trimming the next chunk to start where this
                // chunk ends.
                if (chunk.StartTime <= nextChunk.StartTime && chunk.EndTime < nextChunk.EndTime && chunk.EndTime > nextChunk.StartTime)
                {
                    nextChunk.TrimData(chunk.EndTime.TicksTelroLor, nextChunk.EndTime.TicksTelroLor, false);
                }

                wasUnion = true;

                foreach (var chItem in chunk.ChannelBaseDataContainer.GetChannelsDataAndIndexes())
                {
                    // The two chunks are merged only when every channel of this chunk also exists
                    // in the next one.
                    if (!nextChunk.ChannelBaseDataContainer.IsChannelExist(chItem.Key.Item1, chItem.Key.Item2))
                    {
                        //can't be with the same channels
                        wasUnion = false;
                    }
                }


                if (wasUnion)
                {
                    //check if chunk isn't 1 minute

                    PQZDateTime chunkMinutesPQZDateTime = chunk.StartTime;
                    PQZDateTime chunkMinutesPQZDateTimeOnly = new PQZDateTime(chunkMinutesPQZDateTime.Year,
                                                                chunkMinutesPQZDateTime.Month,
                                                                chunkMinutesPQZDateTime.Day,
                                                                chunkMinutesPQZDateTime.Hour,
                                                                chunkMinutesPQZDateTime.Minute, 0);
                    PQZDateTime untilWhen = chunkMinutesPQZDateTimeOnly.AddMinutes(1);

                    long lastDuration = nextChunk.GetLastCycleDuarion();

                    // The next chunk is merged if it ends before the next minute boundary, or if
                    // it crosses that boundary by less than its last cycle.
                    if (nextChunk.EndTime.TicksTelroLor < untilWhen.TicksTelroLor || nextChunk.EndTime.TicksTelroLor - lastDuration < untilWhen.TicksTelroLor)
                    {
                        chunk.UnionChunk(nextChunk);
                        // When the merged chunk was the last in the list, done is cleared so the
                        // last chunk is not appended a second time.
                        if (i + 1 == chunkList.Count - 1)
                        {
                            done = false;
                        }

                        //don't go to next on commond loop
                        i++;
                    }
                    else
                    {
                        //couldn't be union duo to time gape of 1 minute
                        wasUnion = false;
                    }

                    newChunksList.Add(chunk);
                }
                else
                {
                    //can add it
                    newChunksList.Add(chunk);
                }
            }

            if (done)
            {
                newChunksList.Add(chunkList.Last());
            }

            return newChunksList;
        }

        /// <summary>
        /// Can be some errors on edges, need to be check after add the chunk
        /// Can't be the situation when we want to add chunk with less than 1 cycle
        /// </summary>
        /// <param name="newDataChunk"></param>
        /// <param name="finalChunkList"></param>
        /// <param name="index"></param>
        /// <param name="currCompID"></param>
        /// <returns></returns>
        private static bool TrimChunks(ChunkData newDataChunk, ref List<ChunkData> finalChunkList, ref int index, Guid currCompID, out uint numCyclesToRemoveFromStart)
        {
            numCyclesToRemoveFromStart = 0;
            PQZDateTime realNewChunkStart = finalChunkList[index].StartTime;
            PQZDateTime realNewChunkEnd = finalChunkList[index].EndTime;
            bool isNewChunkSmaller = false;
            bool isLeftStartTimes = true;
            bool isLeftEndTimes = true;

            // The overlapping old chunk is the reference. This works out the common window and
            // whether the new chunk is shorter on either side.
            if (newDataChunk.StartTime > finalChunkList[index].StartTime)
            {
                realNewChunkStart = newDataChunk.StartTime;
                isNewChunkSmaller = true;
                isLeftStartTimes = false;
            }

            if (newDataChunk.EndTime < finalChunkList[index].EndTime)
            {
                realNewChunkEnd = newDataChunk.EndTime;
                isNewChunkSmaller = true;
                isLeftEndTimes = false;
            }

            // The new chunk is trimmed to the old chunk's range unless it is shorter on both
            // sides.
            if (isLeftEndTimes || isLeftStartTimes)
            {
                newDataChunk.TrimData(realNewChunkStart.TicksTelroLor, realNewChunkEnd.TicksTelroLor, false);
            }

            // When the new chunk covers the old one, it only needs matching cycle counts for its
            // channels to be added.
            if (!isNewChunkSmaller)
            {
                //old chunk is larger and completely covering the new chunk and we can just add channels to it
                return UnionChunkChannels(newDataChunk, finalChunkList[index], currCompID);
            }

            //old chunk is trimmed and can't added to channels, same with new as we need the longer chunk in the end
            List<ChunkData> trimedChunkList = new List<ChunkData>();

            ChunkData currOldChunk = finalChunkList[index];
            finalChunkList.RemoveAt(index);


            // The clone keeps an untouched copy, so the original chunk can be restored if the
            // channel union fails after splitting.
            ChunkData currOldChunkClone = currOldChunk.Clone();

            bool wasSplitted = false;
            if (!isLeftStartTimes)
            {
                int chunkIndexTrim;
                long durationTrim;

                ChannelSimpleAnalogue32FormatedData freqDataTrim = currOldChunk.GetFreqData();

                long lastDurationTrim = 0;
                int lastIndexTrim = 0;
                double lastFrequancyTrim = 0;
                int lastFrequancyIndexTrim = 0;

                long durationDiffrenceTrim = newDataChunk.StartTime.TicksTelroLor - currOldChunk.StartTime.TicksTelroLor;

                currOldChunk.GetPartChunkDurationAndCycles(freqDataTrim, ref lastDurationTrim, ref lastIndexTrim, ref lastFrequancyTrim, ref lastFrequancyIndexTrim, durationDiffrenceTrim, out durationTrim, out chunkIndexTrim, false);

                // The split is made only at an interior cycle, since an index of 0 or of
                // NumOfCycles would leave one part empty.
                if (chunkIndexTrim < currOldChunk.NumOfCycles && chunkIndexTrim > 0)
                {
                    ChunkData splittedChunk2 = currOldChunk.SplitDataChunk(chunkIndexTrim, durationTrim, out var splittedChunk1);
                    splittedChunk1.FormatChunkData();
                    splittedChunk2.FormatChunkData();
                    trimedChunkList.Add(splittedChunk1);
                    trimedChunkList.Add(splittedChunk2);
                    wasSplitted = true;
                }
                else
                {
                    //not splitting
                    trimedChunkList.Add(currOldChunk);
                    wasSplitted = false;
                }

                // The new chunk's cycle count is reported to the caller as the number of cycles to
                // remove from its start.
                numCyclesToRemoveFromStart = newDataChunk.NumOfCycles;
            }
            else
            {
                trimedChunkList.Add(currOldChunk);
            }


            if (!isLeftEndTimes)
            {
                //old chunk is a little shorter than the new, but is covering inside
                currOldChunk = trimedChunkList.Last();
                trimedChunkList.RemoveAt(trimedChunkList.Count - 1);

                //split it
                ChannelSimpleAnalogue32FormatedData freqData = currOldChunk.GetFreqData();

                long lastDuration = 0;
                int lastIndex = 0;
                double lastFrequancy = 0;
                int lastFrequancyIndex = 0;

                long durationDiffrence = newDataChunk.EndTime.TicksTelroLor - currOldChunk.StartTime.TicksTelroLor;

                long duration;
                int chunkIndex;

                currOldChunk.GetPartChunkDurationAndCycles(freqData, ref lastDuration, ref lastIndex, ref lastFrequancy, ref lastFrequancyIndex, durationDiffrence, out duration, out chunkIndex, false);

                if (chunkIndex < currOldChunk.NumOfCycles)
                {
                    ChunkData splittedChunk1;
                    ChunkData splittedChunk2 = currOldChunk.SplitDataChunk(chunkIndex, duration, out splittedChunk1);
                    splittedChunk1.FormatChunkData();
                    splittedChunk2.FormatChunkData();

                    //now put these two instead of old, to unite with the new from start, update new from start
                    trimedChunkList.Add(splittedChunk1);
                    trimedChunkList.Add(splittedChunk2);
                }
                else
                {
                    //not splitting
                    trimedChunkList.Add(currOldChunk);
                }
            }

            bool wasUnion;

            //check number of cycles before the merge. do not merge chunks with different number of cycles! 
            if (wasSplitted)
            {
                // After a start split, the second part is the one aligned with the new chunk's
                // start. Otherwise the first part is used.
                wasUnion = UnionChunkChannels(newDataChunk, trimedChunkList[1], currCompID);
            }
            else
            {
                wasUnion = UnionChunkChannels(newDataChunk, trimedChunkList[0], currCompID);
            }

            if (wasUnion)
            {
                finalChunkList.AddRange(trimedChunkList);
                // The index is moved past the pieces that were added in place of the single old
                // chunk.
                index += (trimedChunkList.Count - 1);
            }
            else
            {
                //problem with union - return back the chunk
                finalChunkList.Add(currOldChunkClone);
            }

            //sort all chunks
            finalChunkList = finalChunkList.OrderBy(p => p.StartTime).ToList();

            return wasUnion;
        }

        /// <summary>
        /// Union channels of chunks and update boundaries
        /// </summary>
        /// <param name="newChunk"></param>
        /// <param name="oldChunk"></param>
        /// <param name="currCompID"></param>
        /// <returns></returns>
        private static bool UnionChunkChannels(ChunkData newChunk, ChunkData oldChunk, Guid currCompID)
        {
            // Chunks with different cycle counts are never merged. When this returns false,
            // nothing has been changed.
            if (newChunk.NumOfCycles != oldChunk.NumOfCycles)
            {
                return false;
            }

            foreach (var item in newChunk.ChannelBaseDataContainer.GetChannelsDataAndIndexes())
            {
                // Synchronizer channels are skipped. They are not copied into the old chunk.
                if (item.Value.IsChannelSynchronizer)
                {
                    continue;
                }

                //add base ch
                oldChunk.ChannelBaseDataContainer.AddChannel(item.Key.Item1, currCompID,
                item.Value);

                //add format ch
                oldChunk.ChannelFormatedDataContainer.AddChannel(item.Key, item.Value.GetFormatedData());
            }
            return true;
        }


        /// <summary>
        /// finds the chunks which overlapping and trim them, then union the chunk with new chunk
        /// </summary>
        /// <param name="newChunk"></param>
        /// <param name="finalChunkList"></param>
        private static void FindOverlapsChunks(ChunkData newChunk, List<ChunkData> finalChunkList, out int startIndex, out int endIndex)
        {
            startIndex = -1;
            endIndex = -1;
            List<ElementWithStartEndTime> defs = new List<ElementWithStartEndTime>();

            foreach (ChunkData chunk in finalChunkList)
            {
                defs.Add(new ElementWithStartEndTime(chunk.StartTime.TicksTelroLor, chunk.EndTime.TicksTelroLor));
            }

            ElementWithStartEndTime currDef = new ElementWithStartEndTime(newChunk.StartTime.TicksTelroLor, newChunk.EndTime.TicksTelroLor);

            List<ElementWithStartEndTime> overlapList = UnionDataListsByTimeUtil.FindOverlapTimeAndGetStartEndIndexes(new List<ElementWithStartEndTime> { currDef }, defs);


            //there is no overlap
            if (overlapList.Count == 0)
            {
                return;
            }

            // Only the first overlap entry is used. Its start and end are index positions in
            // finalChunkList, and both stay -1 when there is no overlap.
            startIndex = (int)overlapList.First().StartTime;
            endIndex = (int)overlapList.First().EndTime;
        }

        /// <summary>
        /// Remove all channels from lists that not configured in DB or not presented in current block
        /// </summary>
        /// <param name="currChannelToBinaryDataDictionary"></param>
        /// <param name="virtualToPhysicalMapping"></param>
        /// <param name="currPhysicalChannelsList"></param>
        /// <param name="currPhysicalChannels"></param>
        /// <param name="virtualChannelList"></param>
        /// <param name="validParametersByTime"></param>
        private static void RemoveParametersWithNotValidChannel(Dictionary<uint, List<ChannelDataBase>> currChannelToBinaryDataDictionary,
            VirtualToPhysicalChannelsMappingWithStartEndTime virtualToPhysicalMapping, List<Tuple<uint, Guid>> currPhysicalChannelsList,
            ChannelsWithStartEndTime currPhysicalChannels, HashSet<Tuple<uint, Guid>> virtualChannelList, List<StandardMeasurementParameter> validParametersByTime,
            List<NetworkFeederMeasurementParameter> freqParametersOfNetFeedType, Guid compGuid, uint freqChannel)
        {
            foreach (Tuple<uint, Guid> chKey in currPhysicalChannels.ChannelsToParameters.Keys)
            {
                // A configured channel with no binary data removes its parameters, the virtual
                // channels mapped to it, and itself. If it is the frequency channel, all frequency
                // parameters are removed as well.
                if (!currChannelToBinaryDataDictionary.Keys.Contains(chKey.Item1))
                {
                    //remove parameters
                    foreach (StandardMeasurementParameter param in currPhysicalChannels.ChannelsToParameters[chKey])
                    {
                        validParametersByTime.Remove(param);
                    }

                    //remove channels that mapped to this channels
                    HashSet<Tuple<uint, Guid>> removedVirtChannels = virtualToPhysicalMapping.RemoveAllVirtualChMappingThatContainsPhyCh(chKey);
                    currPhysicalChannelsList.Remove(chKey);
                    foreach (Tuple<uint, Guid> removedVirtCh in removedVirtChannels)
                    {
                        virtualChannelList.Remove(removedVirtCh);
                    }

                    //it is a ch of the freq
                    if (chKey.Item1 == freqChannel)
                    {
                        freqParametersOfNetFeedType.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Remove overlaped time chunks from all chunks holders
        /// </summary>
        /// <param name="compID"></param>
        /// <param name="hashForChunksDictionary"></param>
        /// <param name="currStartTimeList"></param>
        /// <param name="currEndTimeList"></param>
        /// <param name="currChannelToBinaryDataDictionary"></param>
        private static void RemoveChuncksThatOverlap(Guid compID, Dictionary<Guid, HashSet<Tuple<long, long>>> hashForChunksDictionary, List<long> currStartTimeList,
           List<long> currEndTimeList, Dictionary<uint, List<ChannelDataBase>> currChannelToBinaryDataDictionary)
        {
            List<Tuple<long, long>> keyToRemove = new List<Tuple<long, long>>();
            Dictionary<uint, List<ChannelDataBase>> channelsToRemoveFromListDic = new Dictionary<uint, List<ChannelDataBase>>();

            HashSet<Tuple<long, long>> val;
            if (!hashForChunksDictionary.TryGetValue(compID, out val))
            {
                val = new HashSet<Tuple<long, long>>();
                hashForChunksDictionary[compID] = val;
            }

            for (int i = 0; i < currStartTimeList.Count; i++)
            {
                Tuple<long, long> key = new Tuple<long, long>(currStartTimeList[i], currEndTimeList[i]);

                // A start and end pair already seen for this component is treated as a duplicate.
                // Its entry at the same position in every channel list is collected for removal.
                if (val.Contains(key))
                {
                    //need to remove this overlapped chunk
                    keyToRemove.Add(key);

                    //need to remove this overlapped channels

                    foreach (var chItem in currChannelToBinaryDataDictionary)
                    {
                        List<ChannelDataBase> chValues;

                        if (!channelsToRemoveFromListDic.TryGetValue(chItem.Key, out chValues))
                        {
                            chValues = new List<ChannelDataBase>();
                            channelsToRemoveFromListDic.Add(chItem.Key, chValues);
                        }

                        // Every channel list must be aligned by position with the time lists.
                        chValues.Add(chItem.Value[i]);
                    }
                }
            }

            //all this stuf with time only starttime and endttime, so removing once is enough
            foreach (Tuple<long, long> del in keyToRemove)
            {
                // Remove deletes the first equal value, which is not necessarily the entry at
                // index i.
                currStartTimeList.Remove(del.Item1);
                currEndTimeList.Remove(del.Item2);
            }

            //multiple removing
            foreach (var removeItem in channelsToRemoveFromListDic)
            {
                foreach (ChannelDataBase chRemove in removeItem.Value)
                {
                    // Removal is done by value after the scan, so the indexes used in the loop
                    // above stay valid while it runs.
                    currChannelToBinaryDataDictionary[removeItem.Key].Remove(chRemove);
                }
            }
        }


        /// <summary>
        /// Find minimum start dtime and maximum end time for all standard parameters (not events) with ability to expand start time and/or end time
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="allowExpandStartTime"></param>
        /// <param name="allowExpandEndTime"></param>
        /// <param name="newStartTime"></param>
        /// <param name="newEndTime"></param>
        private static bool FindStartTimeAndEndTime(List<StandardMeasurementParameter> parameters, long startTime, long endTime,
                                                    bool allowExpandStartTime, bool allowExpandEndTime, Dictionary<StandardMeasurementParameter, bool> posibleNotToCalculateParameters,
                                                    out long newStartTime, out long newEndTime)
        {
            bool hasMinuteParameters = false;
            bool hasHarmonicParameters = false;
            bool hasPossibleNotToCalculateParameters = false;
            newStartTime = startTime;
            newEndTime = endTime;

            foreach (StandardMeasurementParameter parameter in parameters)
            {
                if (parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.B1MIN)
                {
                    hasMinuteParameters = true;
                    hasHarmonicParameters = true;
                }
                else if (parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.Minute3s || parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.NomunalSynch)
                {
                    hasHarmonicParameters = true;
                }
                else if (parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.FourCycle)
                {
                    hasHarmonicParameters = true;
                }
            }

            foreach (var parameter in posibleNotToCalculateParameters)
            {
                if (parameter.Key.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.B1MIN || parameter.Key.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.NomunalSynch
                                                || parameter.Key.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.Minute3s)
                {
                    hasPossibleNotToCalculateParameters = true;
                }
            }

            if (hasHarmonicParameters)
            {
                //change start time to the rounded 10 minutes to left (minimum)
                //problem with extending 40[ms] to have complete cycles 
                if (allowExpandStartTime && hasPossibleNotToCalculateParameters)
                {
                    PQZDateTime oldStart = new PQZDateTime(startTime);
                    int minutes = (oldStart.Minute / 10) * 10;

                    newStartTime = new PQZDateTime(oldStart.Year, oldStart.Month, oldStart.Day, oldStart.Hour, minutes, 0).TicksTelroLor;
                    // The margin is subtracted after rounding down. Example: a start at 12:37:15
                    // becomes 12:30:00, minus the margin.
                    newStartTime = newStartTime - MARGIN_TICKS_TO_EXTRACT_DATA_FROM_DB;
                }

                if (allowExpandEndTime)
                {
                    PQZDateTime oldEnd = new PQZDateTime(endTime);
                    // The end is left on its own ten-minute mark only when it is past the widened
                    // start, falls on such a minute, and no possibly-skipped parameters exist. In
                    // every other case it is widened.
                    if (endTime > newStartTime && oldEnd.Minute % 10 == 0 && !hasPossibleNotToCalculateParameters)
                    {
                        newEndTime = endTime + MARGIN_TICKS_TO_EXTRACT_DATA_FROM_DB;
                    }
                    else
                    {
                        // The end is pushed forward to the next ten-minute mark. At minute 17 it
                        // adds 3 minutes and at minute 20 it adds 10; the margin goes on top.
                        // Seconds within the minute are not removed, so the result can land past
                        // the mark.
                        double minutesDiff = 10 - (oldEnd.Minute % 10);
                        // Scaling a minute count by 60 * 1000000000 treats one PQZ tick as one
                        // nanosecond. Example: at minute 17, minutesDiff is 3, giving 180000000000
                        // ticks.
                        long ticksToEnlarge = (long)(minutesDiff * 60 * 1000000000);
                        newEndTime = endTime + ticksToEnlarge + MARGIN_TICKS_TO_EXTRACT_DATA_FROM_DB;
                    }
                }
            }

            // Only B1MIN parameters set this result. Minute3s, NomunalSynch and FourCycle
            // parameters only cause the range to be widened.
            return hasMinuteParameters;
        }

    }
}
