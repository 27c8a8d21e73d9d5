/*
 * Stores and reads the binary channel data of a physical component, and measures how much of a
 * time range that data covers. Inserts compress each channel's raw bytes with Deflate and keep a
 * cached earliest and latest binary time. They then hand the rows to the data access layer, and
 * for chunk batches they raise a recalculation event with the chunk times. Reads either ask the
 * device gateway when the database is external, or decompress rows from the local store and parse
 * them back into channel objects. Coverage comes either from cycle counts or from the summed
 * duration of stored rows, and both results are capped at 100 percent.
 */
using FENROBEX.Compression;
using FENROBEX.Compression.Zlib;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Binary.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PQZBinary;
using FENROBEX.Server.Managers.Events;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FENROBEX.Server.Components
{
    /// <summary>
    /// The internal server component
    /// </summary>
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        /// <summary>
        /// Hands the request straight to the data access layer, which builds the per-parameter
        /// value history.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetAllConfigurationUntillTimeStamp(long endTimestamp)
        {
            return _DAL.GetAllConfigurationUntillTimeStamp(endTimestamp);
        }

        /// <summary>
        /// Builds a one-item list holding this component's own id as a string value, spanning
        /// exactly the requested start and end time. The component therefore reports itself as its
        /// only master for any range.
        /// </summary>
        public override List<ConfigurationValueAndTimes<BaseValue>> GetMasterComponentsByTime(long startTime, long endTime)
        {
            List<ConfigurationValueAndTimes<BaseValue>> masterComponents = new List<ConfigurationValueAndTimes<BaseValue>>();

            FENROBEXValue<string> local = new FENROBEXValue<string>(_compID.ToString(), FENROBEXType.STRING);
            masterComponents.Add(new ConfigurationValueAndTimes<BaseValue>(local, startTime, endTime));

            return masterComponents;
        }

        public Version GetDeviceVersion()
        {
            try
            {
                // Reads the last product version the gateway reports and records it in this
                // component's configuration before parsing it.
                if(DeviceGateway != null)
                {
                    ConfigurationParameterAndValue DeviceVersion = DeviceGateway.GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PRODUCT_VERSION));
                    ConfigurationParameterAndValueContainer parametersContainer = new ConfigurationParameterAndValueContainer();
                    parametersContainer.Add(DeviceVersion);
                    bool dummyBool;
                    // Stamped with the current UTC time; the out flag is not used.
                    SetConfigurationWithoutIsValidChange(parametersContainer, PQZDateTime.UtcNowTelroLor, out dummyBool);
                    Version ver;
                    FENROBEXValue<string> value = DeviceVersion.ConfigurationValue as FENROBEXValue<string>;
                    // A value that is not a string, or a string that Version.TryParse rejects,
                    // gives an empty Version (0.0) rather than an error.
                    if (value != null && Version.TryParse(value.Value, out ver))
                        return ver;
                    else
                        return new Version();
                }
                // With no gateway, and on any exception from the fetch or the store, the result is
                // also the empty Version 0.0.
                return new Version();
            }
            catch
            {
                return new Version();
            }
        }

        /// <summary>
        /// Remove the configuration from DB
        /// </summary>
        /// <param name="confName"></param>
        public override void RemoveConfiguration(ConfigurationParameterBase confName)
        {
            _DAL.RemoveConfiguration(confName);
        }

        /// <summary>
        /// Remove all configuration that wasn't validate yet
        /// </summary>
        public override void RemoveAllNotValidConfigurations()
        {
            _DAL.RemoveAllNotValidConfigurations();
        }

        /// <summary>
        /// Remove All Configurations From the Server.
        /// </summary>
        public override void RemoveAllConfigurations()
        {
            _DAL.RemoveAllConfigurations();
        }


        #region Binary Specific
        /// <summary>
        /// Inserts one already-split row of channel data.
        /// </summary>
        public void InsertBinaryData(long startTime, long endTime, string quality, int numberOfCycles, List<uint> channelIndexList, List<ChannelDataBase> channelDataBaseList, bool isSummaryExists)
        {
            var start = new PQZDateTime(startTime);
            var end = new PQZDateTime(endTime);

            // The cached earliest time is loaded lazily from the store when unset or still at the
            // MaxValue sentinel, and after that it only moves earlier. The end time mirrors this
            // with MinValue and only moves later. For example, a cached range of 10..50 and a row
            // of 5..40 leave the cache at 5..50.
            if (_binaryStartTime == null || _binaryStartTime.Value == PQZDateTime.MaxValue)
            {
                _binaryStartTime = _DAL.GetBinaryDataStartTime();
            }

            if (_binaryEndTime == null || _binaryEndTime.Value == PQZDateTime.MinValue)
            {
                _binaryEndTime = _DAL.GetBinaryDataEndTime();
            }

            if (_binaryStartTime > start)
            {
                _binaryStartTime = start;
            }

            if (_binaryEndTime < end)
            {
                _binaryEndTime = end;
            }

            // Read with no fallback, unlike the batch insert, which treats a missing setting as
            // low resolution.
            bool isLowResolutinMode = this.GetLastConfiguration<bool>(StandardConfigurationEnum.IsLowResolutionMode);
            List<byte[]> data = new List<byte[]>();

            foreach (var channelData in channelDataBaseList)
            {
                // Each channel is compressed separately, so data stays in the order of
                // channelDataBaseList and aligned by position with channelIndexList.
                byte[] rawData = CompressDeflat.Compress(channelData.GetRawData());
                data.Add(rawData);
            }

            // Properties cannot be passed by ref, so both are copied into locals, possibly updated
            // by the store, and written back afterwards.
            bool isNewInTimeCalcRecordExist = IsNewInTimeCalcRecordExist;
            long lastCalcRecordTime = LastCalcRecordTime;
            _DAL.InsertBinaries(startTime, endTime, quality, numberOfCycles, channelIndexList, data, isLowResolutinMode, isSummaryExists, ref isNewInTimeCalcRecordExist, ref lastCalcRecordTime);
            IsNewInTimeCalcRecordExist = isNewInTimeCalcRecordExist;
            LastCalcRecordTime = lastCalcRecordTime;
            // Set to this row's end time regardless of earlier inserts, unlike the cached range,
            // which only widens.
            LastBinaryEndTime = endTime;
        }

        /// <summary>
        /// Inserts a batch of chunks with a single store call. The loop turns the chunks into
        /// parallel per-chunk lists of times, quality and cycle counts. It also builds a
        /// per-channel table whose entries line up with chunk positions, with null where a chunk
        /// lacks that channel.
        /// </summary>
        public void InsertBinaryData(List<ChunkData> chunks)
        {
            List<long> startTimeList = new List<long>();
            List<long> endTimeList = new List<long>();
            List<string> qualityList = new List<string>();
            List<int> numberOfCyclesList = new List<int>();
            Dictionary<uint, List<byte[]>> channelToDataListMap = new Dictionary<uint, List<byte[]>>();

            bool isChannelsOfAllChunksAreSame = true;
            bool isSummarysExist = true;
            bool isGeneratedByServer = true;
            for (int i = 0; i < chunks.Count; i++)
            {
                ChunkData chunk = chunks[i];

                // The batch counts as having summaries only if every chunk has one and the server
                // is not set to calculate parameters itself. A single failing chunk clears the
                // flag for the whole batch.
                if (!chunk.IsSummaryExistsInFile || IsServerNeedsToCalculateParameters)
                {
                    isSummarysExist = false;
                }

                // Likewise, one chunk not generated by the server clears this flag for the batch.
                if (!chunk.IsGeneratedByServer)
                {
                    isGeneratedByServer = false;
                }

                long start = chunk.StartTime.TicksTelroLor;
                long end = chunk.EndTime.TicksTelroLor;
                DataChunkSyncQuality q = chunk.SyncQuality;
                int nof = (int)chunk.NumOfCycles;

                // Only the index half of each tuple is kept.
                List<Tuple<uint, Guid>> ids = chunk.ChannelBaseDataContainer.GetChannelIndexes();
                List<uint> channelIndexList = new List<uint>();
                ids.ForEach(p => channelIndexList.Add(p.Item1));

                List<ChannelDataBase> channelDataBaseList = chunk.ChannelBaseDataContainer.GetChannels();

                // The same lazy load and widening of the cached binary range as in the single-row
                // insert, applied to each chunk in turn.
                if (_binaryStartTime == null || _binaryStartTime.Value == PQZDateTime.MaxValue)
                {
                    _binaryStartTime = _DAL.GetBinaryDataStartTime();
                }

                if (_binaryEndTime == null || _binaryEndTime.Value == PQZDateTime.MinValue)
                {
                    _binaryEndTime = _DAL.GetBinaryDataEndTime();
                }

                if (_binaryStartTime > chunk.StartTime)
                {
                    _binaryStartTime = chunk.StartTime;
                }

                if (_binaryEndTime < chunk.EndTime)
                {
                    _binaryEndTime = chunk.EndTime;
                }

                ConfigurationParameterAndValueContainer chunkConfigurations;

                // Passing i as the position lets the helper pad a channel first seen in this chunk
                // with i leading nulls.
                PrepareBinaryRowDataBeforeInsert(start, end, q.ToString(), nof, i, channelDataBaseList, channelIndexList, chunk.A2DNormalizationFactor, ref startTimeList, ref endTimeList, ref qualityList, ref numberOfCyclesList, ref channelToDataListMap, ref isChannelsOfAllChunksAreSame, out chunkConfigurations);

                // The helper fills this container only with the A2D normalization factor, when the
                // chunk carries one. It is stored stamped with the chunk's start time.
                if (chunkConfigurations.Count > 0)
                {
                    bool dummy;
                    SetConfigurationWithoutIsValidChange(chunkConfigurations, new PQZDateTime(start), out dummy);
                }
            }

            bool isLowResolutionMode;
            // A missing low-resolution setting counts as low resolution.
            if (!this.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IsLowResolutionMode, out isLowResolutionMode))
                isLowResolutionMode = true;

            List<uint> channels = new List<uint>();
            List<List<byte[]>> dataList = new List<List<byte[]>>();
            foreach (var item in channelToDataListMap)
            {
                uint channel = item.Key;
                List<byte[]> data = item.Value;
                channels.Add(channel);

                // Pads each channel list to the chunk count so every list has exactly one entry
                // per chunk. The helper already appends nulls for absent channels, so this fills
                // only lists that are still short.
                for (int i = data.Count; i < chunks.Count; i++)
                {
                    data.Add(null);
                }

                dataList.Add(data);
            }
            bool isNewInTimeCalcRecordExist = IsNewInTimeCalcRecordExist;
            long lastCalcRecordTime = LastCalcRecordTime;
            _DAL.InsertBinaries(startTimeList, endTimeList, qualityList, numberOfCyclesList, channels, dataList, isLowResolutionMode, isChannelsOfAllChunksAreSame, isSummarysExist, isGeneratedByServer, ref isNewInTimeCalcRecordExist, ref lastCalcRecordTime);
            IsNewInTimeCalcRecordExist = isNewInTimeCalcRecordExist;
            LastCalcRecordTime = lastCalcRecordTime;
            // Last() throws on an empty list, so the batch needs at least one chunk. The stored
            // value is the last chunk's end as given, not the largest end.
            LastBinaryEndTime = endTimeList.Last();

            // Runs after the store call, so the event describes rows already inserted.
            UpdateVirtualComponentToRecalcData(startTimeList, endTimeList, isSummarysExist, isGeneratedByServer);
        }

        /// <summary>
        /// Packs the batch's start and end time lists and its two flags into configuration values
        /// and raises a CalcBinary system event for this component, timestamped now. StoreEventToDB
        /// is set to false before the event is handed to the event manager.
        /// </summary>
        private void UpdateVirtualComponentToRecalcData(List<long> stratTimeList, List<long> endTimeList, bool isSummaryExists, bool isGeneratedByServer)
        {
            ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
            ListValuesContainer<long> binarysStartTimes = new ListValuesContainer<long>(stratTimeList);
            ListValuesContainer<long> binarysEndTimes = new ListValuesContainer<long>(endTimeList);
            parameters.Add(StandardConfigurationEnum.STD_HISTORICAL_DATA_START_TIME_LIST, new FENROBEXValue<ListValuesContainer<long>>(binarysStartTimes, FENROBEXType.VINT8));
            parameters.Add(StandardConfigurationEnum.STD_HISTORICAL_DATA_END_TIME_LIST, new FENROBEXValue<ListValuesContainer<long>>(binarysEndTimes, FENROBEXType.VINT8));
            parameters.Add(StandardConfigurationEnum.STD_IS_SUMMARY_EXISTS, new FENROBEXValue<bool>(isSummaryExists, FENROBEXType.BOOL));
            parameters.Add(StandardConfigurationEnum.STD_IS_GENERATED_BY_SERVER, new FENROBEXValue<bool>(isGeneratedByServer, FENROBEXType.BOOL));
            SystemEvent systemEventResendParameters = new SystemEvent(_compID, EventClass.CalcBinary,
                          PQZDateTime.UtcNowTelroLor, parameters, 30, String.Empty, String.Empty, String.Empty, String.Empty, EventStatusEnum.NONE);
            systemEventResendParameters.StoreEventToDB = false;
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEventResendParameters);
        }

        /// <summary>
        /// Adds one chunk to the running batch that the caller builds. channelIndexList and
        /// channelDataBaseList are read in step by position, so the data list needs at least as
        /// many items as the index list. For example, chunk 0 with channels {1,2} and then chunk 1
        /// with {2,3} leaves 1:[a,null], 2:[b,c], 3:[null,d], and clears
        /// isChannelsOfAllChunksAreSame.
        /// </summary>
        public void PrepareBinaryRowDataBeforeInsert(long startTime, long endTime, string quality, int numberOfCycles, int recNumInGroup, 
            List<ChannelDataBase> channelDataBaseList, List<uint> channelIndexList, uint? A2DFactor,
            ref List<long> startTimeList , ref List<long> endTimeList , ref List<string> qualityList, ref List<int> numberOfCyclesList, ref Dictionary<uint, List<byte[]>> channelToDataListMap, ref bool isChannelsOfAllChunksAreSame, out ConfigurationParameterAndValueContainer chunkConfigurations)
        {
            chunkConfigurations = new ConfigurationParameterAndValueContainer();
            int recordLength = channelIndexList.Count;

            // Only a non-null factor is added, so the caller stores configuration for a chunk only
            // when it has one.
            if (A2DFactor != null)
            {
                chunkConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_PQZ_A2D_NORM_FACTOR, A2DFactor.Value);
            }

            for (int j = 0; j < recordLength; j++)
            {
                byte[] channelRawData;
                uint channelIndex = channelIndexList[j];
                ChannelDataBase channelDataBase = channelDataBaseList[j];

                channelRawData = channelDataBase.GetRawData();

                // Channels of these two types with no Data get a trailer appended to their raw
                // bytes before compression. Other channel types, and channels that do have Data,
                // are compressed unchanged.
                if (channelDataBase.Data == null)
                {
                    if (channelDataBase is ChannelHarmonicsAverage)
                    {
                        // Harmonics trailer: the bytes 1 and 0, the HarmonicsNumOfCycles header
                        // id, the two low bytes of numberOfCycles from BitConverter, and then four
                        // zero bytes, nine bytes in all. Cycle counts above 65535 lose their upper
                        // bytes here.
                        List<Byte> rawData = new List<byte>();
                        rawData.AddRange(channelRawData);
                        rawData.Add(1); //Headers length
                        rawData.Add(0); //Headers length

                        rawData.Add((byte)PacketRawMessageHeaders.HarmonicsNumOfCycles);

                        byte[] numOfCycles = BitConverter.GetBytes(numberOfCycles);
                        rawData.Add(numOfCycles[0]);
                        rawData.Add(numOfCycles[1]);
                        rawData.Add(0);
                        rawData.Add(0);
                        rawData.Add(0);
                        rawData.Add(0);

                        channelRawData = rawData.ToArray();
                    }
                    else if (channelDataBase is ChannelSimpleAnalogue32)
                    {
                        // The 32-bit simple analogue trailer has no header bytes: just the two low
                        // bytes of numberOfCycles and four zero bytes, six bytes in all.
                        List<Byte> rawData = new List<byte>();
                        rawData.AddRange(channelRawData);
                        byte[] numOfCycles = BitConverter.GetBytes(numberOfCycles);
                        rawData.Add(numOfCycles[0]);
                        rawData.Add(numOfCycles[1]);
                        rawData.Add(0);
                        rawData.Add(0);
                        rawData.Add(0);
                        rawData.Add(0);

                        channelRawData = rawData.ToArray();
                    }
                }

                List<byte[]> dataList;
                // A channel first seen at position recNumInGroup gets that many leading nulls so
                // its entries line up with earlier chunks. Any first sighting after position 0
                // marks the batch as not sharing one channel set.
                if (!channelToDataListMap.TryGetValue(channelIndex, out dataList))
                {
                    dataList = new List<byte[]>();
                    channelToDataListMap.Add(channelIndex, dataList);
                    if (0 < recNumInGroup)
                    {
                        isChannelsOfAllChunksAreSame = false;
                    }
                    for (int i = 0; i < recNumInGroup; i++)
                    {
                        dataList.Add(null);
                    }
                }

                byte[] cData = CompressDeflat.Compress(channelRawData);
                dataList.Add(cData);
            }

            // Channels already in the table but missing from this chunk get a null at this
            // position. This keeps every list at one entry per chunk processed so far.
            foreach (var key in channelToDataListMap.Keys)
            {
                if (!channelIndexList.Contains(key))
                {
                    channelToDataListMap[key].Add(null);
                }
            }

            // Appended last, so the four lists grow by exactly one entry per call, in chunk order.
            startTimeList.Add(startTime);
            endTimeList.Add(endTime);
            qualityList.Add(quality);
            numberOfCyclesList.Add(numberOfCycles);
        }

        /// <summary>
        /// Get Binary data from server.
        /// </summary>
        /// <param name="startTime">time in TelroLor</param>
        /// <param name="endTime">time in TelroLor</param>
        /// <param name="parameters">list of binay parameters</param>
        /// <param name="startTimeList">out param, list of chunks Start Times</param>
        /// <param name="endTimeList">out param, list of chunks End Times</param>
        /// <returns>data of chhanels chunks index by channel index.</returns>
        public override Dictionary<UInt32, List<ChannelDataBase>> GetBinaryData(long startTime, long endTime, List<uint> parameters,
            out List<long> startTimeList, out List<long> endTimeList, out long minStartTime, out long maxEndTime)
        {

            Dictionary<UInt32, List<ChannelDataBase>> binaryDataByChannel = new Dictionary<UInt32, List<ChannelDataBase>>();

            // With an external database, the data comes from the device gateway as parsed chunks,
            // which are sorted by start time. Only channels listed in parameters are kept. A chunk
            // lacking a channel adds nothing, so unlike the local path, list positions need not
            // match chunk positions.
            if(_isExternalDB)
            {
                startTimeList = new List<long>();
                endTimeList = new List<long>();
                // The min and max outputs start at the widest sentinel values. When the gateway
                // returns no chunks, they come back unchanged, with empty time lists.
                minStartTime = PQZDateTime.MinValue.TicksTelroLor;
                maxEndTime = PQZDateTime.MaxValue.TicksTelroLor;
                BasePQZRecord record = DeviceGateway.GetBasePQZData(startTime, endTime, parameters);
                if(record.Chunks.Count == 0)
                {
                    return binaryDataByChannel;
                }
                List<ChunkData> chunkList = record.Chunks.OrderBy(o => o.StartTime).ToList();
                ChunkData chunk;
                ChannelDataBase channelDataBase = null;
                for (int i = 0; i < chunkList.Count; i++)
                {
                    chunk = chunkList[i];
                    startTimeList.Add(chunk.StartTime.TicksTelroLor);
                    endTimeList.Add(chunk.EndTime.TicksTelroLor);

                    List<Tuple<uint, Guid>> ids = chunkList[i].ChannelBaseDataContainer.GetChannelIndexes();
                    List<uint> channelIndexList = new List<uint>();
                    ids.ForEach(p => channelIndexList.Add(p.Item1));

                    foreach (var channelIndex in channelIndexList)
                    {
                        if (parameters.Contains(channelIndex))
                        {
                            chunkList[i].ChannelBaseDataContainer.TryGetChannel(channelIndex, out channelDataBase);
                            List<ChannelDataBase> channelList;
                            if (!binaryDataByChannel.TryGetValue(channelIndex, out channelList))
                            {
                                channelList = new List<ChannelDataBase>();
                                binaryDataByChannel.Add(channelIndex, channelList);
                            }
                            channelList.Add(channelDataBase);
                        }
                    }
                }
                // minStartTime is the start of the first sorted chunk; maxEndTime is the end of
                // the last chunk in start order, not necessarily the largest end.
                minStartTime = startTimeList[0];
                maxEndTime = endTimeList[endTimeList.Count - 1];
                return binaryDataByChannel;
            }

            // The request still runs; the warning only states the requested span in hours.
            if(endTime - startTime > DURATION_TO_TEST_FOR_BINARY_REQUEST)
            {
                OnLog(PQZTimeSpan.FromPQZTicks((endTime - startTime)).TotalHours.ToString() + " hours were requested in binary.", EventLogEntryType.Warning);
            }

            Dictionary<uint, List<byte[]>> compressedBinaryData = _DAL.GetBinaryData(startTime, endTime, parameters,
                out startTimeList, out endTimeList, out minStartTime, out maxEndTime);


            // A null result from the store gives an empty dictionary, with the time outputs as the
            // store set them.
            if (compressedBinaryData != null)
            {
                foreach (var channelPairs in compressedBinaryData)
                {
                    List<ChannelDataBase> channelList = new List<ChannelDataBase>();
                    for (int i = 0; i < channelPairs.Value.Count; i++)
                    {
                        ChannelDataBase channelDataBase = null;
                        byte[] channelRawData = channelPairs.Value[i];
                        // Null entries are added as null, so each output list has the same length
                        // and order as the stored list for that channel.
                        if (channelRawData != null)
                        {
                            byte[] decompressedData;
                            // Each row is first read as Deflate. If that throws for any reason,
                            // the same bytes are read as zlib instead, and a failure there
                            // propagates to the caller.
                            try
                            {
                                decompressedData = CompressDeflat.Decompress(channelRawData);
                            }
                            catch
                            {
                                decompressedData = ZLibWrapper.Uncompress(channelRawData);
                            }
                            channelDataBase = PQZBinaryReader.GetDataChannel(decompressedData);
                        }
                        channelList.Add(channelDataBase);
                    }
                    binaryDataByChannel.Add(channelPairs.Key, channelList);
                }
                // Cleared once every channel has been parsed into channel objects.
                compressedBinaryData.Clear();
            }

            return binaryDataByChannel;
        }

        /// <summary>
        /// Binary data for pc instruments
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="startTimeList"></param>
        /// <param name="endTimeList"></param>
        /// <returns></returns>
        public Dictionary<UInt32, List<ChannelDataBase>> GetAllBinaryData(long startTime, long endTime,
            out List<long> startTimeList, out List<long> endTimeList, out List<string> qualityList, out long minStartTime, out long maxEndTime)
        {
            // The same decode path as the local branch of GetBinaryData, but for every stored
            // channel and with a per-chunk quality list as well. It has no external-database
            // branch.
            Dictionary<UInt32, List<ChannelDataBase>> binaryDataByChannel = new Dictionary<UInt32, List<ChannelDataBase>>();
            ChannelDataBase channelDataBase = null;

            Dictionary<uint, List<byte[]>> compressedBinaryData = _DAL.GetAllBinaryData(startTime, endTime, out startTimeList, out endTimeList, out qualityList, out minStartTime, out maxEndTime);

            if (compressedBinaryData != null)
            {
                foreach (var channelPairs in compressedBinaryData)
                {
                    List<ChannelDataBase> channelList = new List<ChannelDataBase>();
                    foreach (byte[] channelRawData in channelPairs.Value)
                    {
                        if (channelRawData != null)
                        {
                            byte[] decompressedData;
                            try
                            {
                                decompressedData = CompressDeflat.Decompress(channelRawData);
                            }
                            catch
                            {
                                decompressedData = ZLibWrapper.Uncompress(channelRawData);
                            }
                            channelDataBase = PQZBinaryReader.GetDataChannel(decompressedData);
                        }
                        channelList.Add(channelDataBase);
                        // Reset after each add because the variable is shared across the loop.
                        // Without the reset, a null entry would repeat the previous channel
                        // object.
                        channelDataBase = null;
                    }
                    binaryDataByChannel.Add(channelPairs.Key, channelList);
                }

            }
            return binaryDataByChannel;
        }
        #endregion

        /// <summary>
        /// Get the TimeID of the lowest Start Time in the Binary Infex Table.
        /// </summary>
        /// <returns></returns>
        public long GetLowestTimeIDInBinaryTable()
        {
            return _DAL.GetLowestTimeIDInBinaryTable();
        }

        /// <summary>
        /// Return the Number Of Records at binaryIndex table.
        /// </summary>
        /// <returns></returns>
        public long GetTotalNumOfRecordsInBinaryIndex()
        {
            return _DAL.GetTotalNumOfRecordsInBinaryIndex();
        }

        /// <summary>
        /// Remove Binaries in time range.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="isDeleteOverlapBinaries"></param>
        public void RemoveBinaryData(long startTime, long endTime, bool isDeleteOverlapBinaries = false, bool isDeleteOnlyValidBinaries = true)
        {
            // isDeleteOverlapBinaries defaults to false and isDeleteOnlyValidBinaries to true;
            // both are forwarded unchanged.
            _DAL.RemoveBinariesData(startTime, endTime, isDeleteOverlapBinaries, isDeleteOnlyValidBinaries);
        }

        /// <summary>
        /// Remove Binaries From BinaryBase Table, BaseIndex Table and Configurtion table.
        /// </summary>
        /// <param name="maxTimeIDToDeleteFromBaseTable"></param>
        public void RemoveBinariesData(long maxTimeIDToDeleteFromBaseTable)
        {
            _DAL.RemoveBinariesData(maxTimeIDToDeleteFromBaseTable);
        }

        /// <summary>
        /// Check if there are data in time range
        /// </summary>
        /// <param name="startTime">UTC time in PQZDateTime format</param>
        /// <param name="endTime">UTC time in PQZDateTime format</param>
        /// <returns></returns>
        public bool CheckIfDataExistInTimeRange(long startTime, long endTime)
        {
            return _DAL.CheckIfDataExistInTimeRange(startTime, endTime);
        }


        public int GetNumOfBinaryRowsInTimeRange(long startTime, long endTime)
        {
            return _DAL.GetNumOfBinaryRowsInTimeRange(startTime, endTime);
        }

        /// <summary>
        /// threshold is compared with the 0 to 100 percentage from GetDataPercentageTimeRange.
        /// isExistData is true for any coverage above zero, even when the coverage falls below
        /// threshold.
        /// </summary>
        public override bool IsEnoughBinaryData(long startTime, long endTime, double threshold, out bool isExistData)
        {
            var percentage = GetDataPercentageTimeRange(startTime, endTime);
            isExistData = percentage > 0;
            return percentage >= threshold;
        }

        public override double GetDataPercentageTimeRange(long startTime, long endTime)
        {
            double result = 0;
            // With an external database, the percentage is requested from the device gateway for
            // the given range and returned without the local cap.
            if (_isExternalDB)
            {
                ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
                parameters.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.STD_OPERATION_START_TIME, new PQZDateTime(startTime));
                parameters.AddParamWithValue(StandardConfigurationEnum.STD_OPERATION_END_TIME, new PQZDateTime(endTime));
                var configContainer = DeviceGateway.OperationRequest(OperationType.GetDataAvalibaltyOfRemoteDB, parameters, true);
                configContainer.TryGetConfigurationValue<double>(StandardConfigurationEnum.STD_DB_PERCENTAGE_FOR_DAT_AVAILABILITY, out result);
                return result;
            }


            double minNumber = 0;
            // Falls back to 50 when MinNumOfCyclesPerSecond is not configured.
            if (!this.TryGetLastConfiguration<double>(StandardConfigurationEnum.MinNumOfCyclesPerSecond, out minNumber))
            {
                minNumber = 50;
            }
            // The stored cycle count is divided by minNumber and then by 60. The second quotient
            // is compared with the range length in minutes, rounded up. For example, 6000 cycles
            // with minNumber 50 give 120 and then 2; over a two-minute range that is 2 / 2 * 100 =
            // 100 percent.
            var numOfCycles = _DAL.GetNumberOfCyclesInTimeRange(startTime, endTime) / minNumber;

            double totalSeconds = numOfCycles / 60;


            PQZDateTime start = new PQZDateTime(startTime);
            PQZDateTime end = new PQZDateTime(endTime);

            double ceilingTime = Math.Ceiling((end - start).TotalMinutes);

            // Ranges longer than zero and up to one minute round up to 1. They use the first
            // quotient against whole seconds, rounded up. For example, 1500 cycles with minNumber
            // 50 over 30 seconds give 30 / 30 * 100 = 100 percent.
            if (ceilingTime == 1)
            {
                double seconds = Math.Ceiling((end - start).TotalSeconds);
                result = (numOfCycles / seconds) * 100;
            }
            else
            {
                result = totalSeconds / ceilingTime * 100;
            }

            // Counts above what the range can hold would give more than 100; the result is capped.
            if (result > 100)
            {
                result = 100;
            }
            return result;
        }

        /// <summary>
        /// Sums how long the stored binary rows cover the range and returns that as a percentage of
        /// the range length, capped at 100. The range is queried in windows of
        /// MAX_DURATION_FOR_1_QUERY_IN_DATA_AVILABILITY, with the last window clipped to endTime.
        /// Each window's rows are clipped to that window.
        /// </summary>
        public override double GetDataAvilabiltyInTimeRange(long startTime, long endTime)
        {
            long totaltime = endTime - startTime;

            // The number of windows, rounded up. For example, a range 2.5 windows long takes 3
            // passes, the last covering half a window.
            int numOfCicle = (int)Math.Ceiling((double)totaltime / (double)MAX_DURATION_FOR_1_QUERY_IN_DATA_AVILABILITY);

            long curEndTime = startTime + MAX_DURATION_FOR_1_QUERY_IN_DATA_AVILABILITY;


            long totalOfRecoedInTicks = 0;
            long curStartTime = startTime;

            for (int i = 0; i < numOfCicle; i++)
            {
                if (curEndTime > endTime)
                {
                    curEndTime = endTime;
                }

                var tuplesList = _DAL.GetNumOfBinaryStartAndEndTimesInTimeRange(curStartTime, curEndTime);
                if (tuplesList.Count > 0)
                {
                    int startIndex = 0;
                    int endIndex = tuplesList.Count;
                    // The front walk runs only when the first row starts before the window. It
                    // stops at the first row starting inside the window, so it counts early rows
                    // only while they come first in the list.
                    if (tuplesList[0].Item1 < curStartTime)
                    {
                        // In each pass, records that start before the pass start count only their
                        // part after it. For example, with a range starting at 0, a record
                        // from -10 to 20 counts 20.
                        while (startIndex < tuplesList.Count)
                        {
                            var tuple = tuplesList[startIndex];
                            if (tuple.Item1 >= curStartTime)
                            {
                                break;
                            }
                            if (tuple.Item2 > curStartTime)
                            {
                                totalOfRecoedInTicks += (Math.Min(tuple.Item2, curEndTime) - curStartTime);
                            }

                            startIndex++;
                        }
                    }

                    // The back walk stops at startIndex, so a row already counted by the front
                    // walk is never counted again.
                    if (tuplesList[tuplesList.Count - 1].Item2 > curEndTime)
                    {
                        // In each pass, records that end after the pass end are walked from the
                        // back. Each one counts only its part up to the pass end.
                        while (endIndex > startIndex)
                        {
                            var tuple = tuplesList[endIndex - 1];
                            if (tuple.Item2 <= curEndTime)
                            {
                                break;
                            }
                            totalOfRecoedInTicks += (curEndTime - tuple.Item1);

                            endIndex--;
                        }
                    }


                    
                    // Rows left between the two walks lie inside the window and count in full. For
                    // example, a window 0..100 with rows -10..20, 30..50 and 90..120 adds 20, 20
                    // and 10, giving 50.
                    for (int j = startIndex; j < endIndex; j++)
                    {
                        var tuple = tuplesList[j];
                        totalOfRecoedInTicks += (tuple.Item2 - tuple.Item1);
                    }
                }

                // The next window starts exactly where this one ended, so windows neither overlap
                // nor leave gaps.
                curStartTime = curEndTime;
                curEndTime = curEndTime + MAX_DURATION_FOR_1_QUERY_IN_DATA_AVILABILITY;
            }

            if (totalOfRecoedInTicks == 0)
            {
                return 0;
            }
            // Overlapping rows are each counted, so the sum can exceed the range length; the cap
            // keeps the result at 100.
            double result = (double)totalOfRecoedInTicks / (double)totaltime * 100;
            if (result > 100)
            {
                result = 100;
            }

            return result;
        }
        public List<Tuple<long, long>> GetNumOfBinaryStartAndEndTimesInTimeRange(long startTime, long endTime)
        {
           return _DAL.GetNumOfBinaryStartAndEndTimesInTimeRange(startTime, endTime);
        }
        public void GetBinaryTimeInTicks(long minTimeID, out long startTimeInTicks)
        {
            _DAL.GetBinaryTimeInTicks(minTimeID, out startTimeInTicks);
        }

        public void GetBinaryTimeInTicks(long minTimeID, long maxTimeID,
            out long startTimeInTicks, out long endTimeInTicks)
        {
            _DAL.GetBinaryTimeInTicks(minTimeID, maxTimeID, out startTimeInTicks,
                 out endTimeInTicks);
        }

        public override PQZDateTime? GetBinaryDataStartTime()
        {
            return _DAL.GetBinaryDataStartTime();
        }

        public override PQZDateTime? GetBinaryDataEndTime()
        {
            return _DAL.GetBinaryDataEndTime();
        }

        /// <summary>
        /// Clears the cached range so the next insert reloads both ends from the store before
        /// widening them.
        /// </summary>
        public void CleareBinaryTime()
        {
            _binaryStartTime = null;
            _binaryEndTime = null;
        }
    }
}
