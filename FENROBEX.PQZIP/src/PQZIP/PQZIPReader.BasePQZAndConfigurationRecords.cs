/*
 * Converts buffered binary measurement records into base PQZ records, configuration records and
 * data records, all stored in `_records`. `BuildBasePQZAndConfigurationRecords` walks
 * `_infroRecordToDataRecord`: each key's list of `DataRecord`s becomes one `BasePQZRecord` holding
 * one `ChunkData` per record. A configuration record is emitted only when the signal-derived
 * configuration differs from the previous one, and each one gets device, site and fixed network
 * and feeder names. `ConvertPQBinaryRecord` runs the same per-signal conversion for a single
 * `PQBinaryRecord` and returns the results through out parameters. Both paths share `_records` and
 * the `_lastVoltageChannel` and `_lastCurrentChannel` counters, and reset those counters to 0.
 */
using FENROBEX.Data.BinaryAPI;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;
using System.Collections.Generic;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Configurations.Enums;
using System.Linq;
using FENROBEX.Compression;
using FENROBEX.PQZIP.Records;
using TelroLor;
using System;

namespace FENROBEX.PQZIP
{
    public partial class PQZIPReader : BinaryReaderAPI
    {
        /// <summary>
        /// Rebuilds records from the buffered data. With `doFlush` true, the buffered lists are
        /// emptied but their keys are kept; with `doFlush` false, the whole map is cleared.
        /// `errorMsgsList` collects the messages returned by frequency conversion; while it holds
        /// any message, no `BasePQZRecord` is added to `_records`.
        /// </summary>
        private void BuildBasePQZAndConfigurationRecords(bool doFlush, out List<string> errorMsgsList)
        {
            // Holds the signal-derived configuration of the last emitted configuration record. It
            // starts empty, so the first record with a non-empty configuration normally emits one.
            var lastConfigurationContainer = new ConfigurationParameterAndValueContainer();
            BaseConfigurationRecord lastConfigurationRecord = null;
            // One list serves every key in the map. A message raised for an earlier key therefore
            // also keeps the `BasePQZRecord` of every later key out of `_records`.
            errorMsgsList = new List<string>();
            if (_infroRecordToDataRecord.Count > 0)
            {
                // Base PQZ records already in `_records` are dropped before the rebuild. This
                // happens only when there is buffered data to rebuild from.
                _records.RemoveBasePQZRecords();
                // Each key owns a list of data records, and all of them are merged into one
                // `BasePQZRecord` (`quarterPQZRecord`), one chunk per record.
                foreach (var infoDataRecord in _infroRecordToDataRecord)
                {
                    var superRecords = infoDataRecord.Value;
                    var quarterPQZRecord = new BasePQZRecord(null);

                    quarterPQZRecord.Chunks = new List<FENROBEX.Data.Binary.Chunks.Data.ChunkData>();
                    foreach (DataRecord superRecord in superRecords)
                    {
                        // The channel counters restart at 0 for every data record, so each
                        // record's signals are converted from a fresh count.
                        _lastVoltageChannel = 0;
                        _lastCurrentChannel = 0;

                        var superRecordStart = new PQZDateTime(superRecord.StartTime);
                        var superRecordEnd = new PQZDateTime(superRecord.EndTime);

                        // The configuration times are cut to whole minutes. Seconds are passed as
                        // 0 and finer parts are not passed at all, so a start of 10:17:42 gives
                        // 10:17:00. The chunk itself keeps the untruncated `superRecordStart` and
                        // `superRecordEnd`.
                        var currentRecordingStartTime = new PQZDateTime(superRecordStart.Year, superRecordStart.Month,
                            superRecordStart.Day, superRecordStart.Hour, superRecordStart.Minute, 0);
                        var currentRecordingEndTime = new PQZDateTime(superRecordEnd.Year, superRecordEnd.Month,
                            superRecordEnd.Day, superRecordEnd.Hour, superRecordEnd.Minute, 0);

                        var configurationRecord = new BaseConfigurationRecord(null, currentRecordingStartTime,
                            currentRecordingEndTime);

                        // Created fresh per record and passed by `ref` to every current/voltage
                        // conversion of that record, so those calls share it.
                        MeasurementParameterAndValuesContainer chunkInfo = new MeasurementParameterAndValuesContainer();
                        var channelsContainer = new ChannelBaseDataContainer();


                        // Gathers only the configuration entries returned by the signal
                        // converters, plus the topology-based disable entries. The device metadata
                        // is added later, to a separate container `cc`.
                        var currentConfiguration = new ConfigurationParameterAndValueContainer();

                        Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer> returnValues = null;
                        int numberOfCycles = 0;
                        foreach (KeyValuePair<BinaryParameter, BinarySignal> binarySignalAndType in superRecord.BinaryData)
                        {
                            // Overwritten on each signal, so the chunk gets the cycle count of the
                            // last signal enumerated; with no signals it stays 0.
                            numberOfCycles = binarySignalAndType.Value.NumberOfCycles;
                            uint dataChannel = ConvertBinaryParameterToPhysicalChannelNumber(binarySignalAndType.Key);

                            if (binarySignalAndType.Value is BinaryCurrentVoltageSignal)
                            {
                                // The converter receives every parameter key of the record as well
                                // as the topology, so its result can depend on which other signals
                                // are present.
                                returnValues = ConvertBinaryCurrentVoltageSignal(binarySignalAndType, dataChannel,
                                    superRecord.InfoRecord.Topology, superRecord.BinaryData.Keys, ref chunkInfo);
                            }
                            else if (binarySignalAndType.Value is BinaryFrequencySignal)
                            {
                                returnValues = ConvertBinaryFrequencySignal(binarySignalAndType, dataChannel,
                                    superRecord.InfoRecord.Topology, superRecord.InfoRecord.NetworkNominal, out string msg);
                                // A non-empty message is kept in `errorMsgsList`, and that blocks
                                // the addition of the `BasePQZRecord` at the end of the key's
                                // loop.
                                if (!string.IsNullOrEmpty(msg))
                                {
                                    errorMsgsList.Add(msg);
                                }
                            }
                            else if (binarySignalAndType.Value is BinaryIODigitalSignal)
                            {
                                returnValues = ConvertBinaryIODigital(binarySignalAndType, dataChannel);
                            }
                            else if (binarySignalAndType.Value is BinarySimpleParameterSignal)
                            {
                                // Simple parameters yield, besides the channel and configuration
                                // tuple, a separate `BaseDataRecord` spanning the record's
                                // untruncated start and end.
                                ConvertBinarySimpleParameter(binarySignalAndType, dataChannel,
                                                            superRecord.InfoRecord.Topology,
                                                            superRecordStart, superRecordEnd, superRecord.InfoRecord.NetworkNominal,
                                                            out returnValues, out BaseDataRecord baseDataRecord);


                                // The data record is stored only if it has at least one timestamp;
                                // an empty one is dropped.
                                if (baseDataRecord.DataTimeStamps.Count > 0)
                                {
                                    _records.AddRecordWithPriorityToConfigurationRecord(baseDataRecord);
                                }
                            }

                            // Item1 holds the converted channels. A single channel goes on
                            // `dataChannel` itself; several go on consecutive numbers. For
                            // example, `dataChannel` 4 with three channels fills 4, 5 and 6.
                            if (null != returnValues.Item1)
                            {
                                if (returnValues.Item1.Count == 1)
                                {
                                    channelsContainer.AddChannel(dataChannel, Guid.Empty, returnValues.Item1[0]);
                                }
                                else
                                {
                                    for (int i = 0; i < returnValues.Item1.Count; i++)
                                    {
                                        channelsContainer.AddChannel(dataChannel, Guid.Empty, returnValues.Item1[i]);
                                        dataChannel++;
                                    }
                                }
                            }

                            if (returnValues.Item2 != null)
                            {
                                // The returned entries are merged into `currentConfiguration`, so
                                // the configuration of one record accumulates over all its
                                // signals.
                                foreach (ConfigurationParameterAndValue configurationParameterAndValue in new List<ConfigurationParameterAndValue>(returnValues.Item2.GetAllConfigurationsParameterAndValues()))
                                {
                                    currentConfiguration.Add(configurationParameterAndValue);
                                }

                                // Runs after every signal that returned configuration entries. It
                                // adds voltage-disable entries for the channels listed for the
                                // record's topology.
                                DisabelNotNeededChannels(superRecord.InfoRecord.Topology, ref currentConfiguration);
                            }
                        }

                        // A new configuration record is emitted only if the record produced
                        // configuration entries and they differ from the last emitted set. Equal
                        // consecutive configurations reuse the previous record.
                        if (currentConfiguration.Count > 0 && !lastConfigurationContainer.Equals(currentConfiguration))
                        {
                            // The comparison state is `currentConfiguration`. The device and
                            // network entries below are added to `cc` only, so they never take
                            // part in the `Equals` check.
                            lastConfigurationContainer = currentConfiguration;
                            var cc = new ConfigurationParameterAndValueContainer(currentConfiguration);

                            //Device
                            StandardConfiguration confParam = new StandardConfiguration(StandardConfigurationEnum.STD_PRODUCT_NAME, FENROBEXType.STRING);
                            // The product name is stored as the analyzer product name, an
                            // underscore, then the technology's `ToString()` text.
                            BaseValue vCSConfVal = new FENROBEXValue<string>(superRecord.InfoRecord.AnalyzerProductName + "_" + superRecord.InfoRecord.Technology.ToString(), FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            confParam = new StandardConfiguration(StandardConfigurationEnum.STD_SITE_NAME, FENROBEXType.STRING);
                            vCSConfVal = new FENROBEXValue<string>(superRecord.InfoRecord.SiteName, FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            confParam = new StandardConfiguration(StandardConfigurationEnum.RECORDING_CONNECTION_POINT, FENROBEXType.STRING);
                            vCSConfVal = new FENROBEXValue<string>(superRecord.InfoRecord.ConnectionPoint, FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            confParam = new StandardConfiguration(StandardConfigurationEnum.STD_HW_VERSION, FENROBEXType.STRING);
                            vCSConfVal = new FENROBEXValue<string>(superRecord.InfoRecord.AnalyzerHWVersion, FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            confParam = new StandardConfiguration(StandardConfigurationEnum.FIRMWARE_VERSION, FENROBEXType.STRING);
                            vCSConfVal = new FENROBEXValue<string>(superRecord.InfoRecord.AnalyzerSWVersion, FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            confParam = new StandardConfiguration(StandardConfigurationEnum.DEVICE_SERIAL_NUMBER, FENROBEXType.STRING);
                            vCSConfVal = new FENROBEXValue<string>(superRecord.InfoRecord.AnalyzerDeviceSerialNumber, FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            confParam = new StandardConfiguration(StandardConfigurationEnum.STD_OPERATOR_NAME, FENROBEXType.STRING);
                            vCSConfVal = new FENROBEXValue<string>(superRecord.InfoRecord.UserName, FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            confParam = new StandardConfiguration(StandardConfigurationEnum.STD_COMPANY_NAME, FENROBEXType.STRING);
                            vCSConfVal = new FENROBEXValue<string>(superRecord.InfoRecord.CompanyName, FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            //Network
                            confParam = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, true);
                            // Network and feeder both use `STD_NAME` with index 1. The last
                            // constructor argument is true under the Network heading and false
                            // under Feeder, and the names are fixed strings.
                            vCSConfVal = new FENROBEXValue<string>("Network 1", FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            //Feeder
                            confParam = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, false);
                            vCSConfVal = new FENROBEXValue<string>("Feeder 1", FENROBEXType.STRING);
                            cc.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                            // The full container is keyed by the minute-truncated start of the
                            // record that introduced it.
                            configurationRecord.AddConfigurations(currentRecordingStartTime, cc);

                            // It is remembered so that later records with the same configuration
                            // can move its start time earlier.
                            lastConfigurationRecord = configurationRecord;
                            _records.AddRecordWithPriorityToConfigurationRecord(configurationRecord);
                            // The `BasePQZRecord` span is set to this record's untruncated times
                            // whenever a new configuration starts. The widening checks below can
                            // extend it again.
                            quarterPQZRecord.StartTime = superRecordStart;
                            quarterPQZRecord.EndTime = superRecordEnd;

                        }
                        else if (currentConfiguration.Count > 0 && lastConfigurationRecord.StartTime > currentRecordingStartTime)
                        {
                            lastConfigurationRecord.StartTime = currentRecordingStartTime;
                            lastConfigurationRecord.EndTime = currentRecordingEndTime;
                            // The first container is read before the dictionary is cleared, and it
                            // is the only one carried over.
                            var existingConfigContainer = lastConfigurationRecord.TimeToConfigurationContainerDictionary.Values.First();
                            lastConfigurationRecord.TimeToConfigurationContainerDictionary.Clear();
                            lastConfigurationRecord.AddConfigurations(currentRecordingStartTime, existingConfigContainer);
                        }

                        var chunkData = new ChunkData(channelsContainer);

                        // Widens the `BasePQZRecord` so that its start is the earliest and its end
                        // the latest of all chunks added so far.
                        if (quarterPQZRecord.StartTime > superRecordStart)
                        {
                            quarterPQZRecord.StartTime = superRecordStart;
                        }

                        if (quarterPQZRecord.EndTime < superRecordEnd)
                        {
                            quarterPQZRecord.EndTime = superRecordEnd;
                        }

                        chunkData.StartTime = superRecordStart;
                        chunkData.EndTime = superRecordEnd;
                        // The signed cycle count is cast to `uint`.
                        chunkData.NumOfCycles = (uint)numberOfCycles;
                        chunkData.A2DNormalizationFactor = A2DFACTOR;

                        // The record's time quality is converted into the chunk's sync quality.
                        // `ConvertPQBinaryRecord` does not set this field.
                        chunkData.SyncQuality = ConvertTimeQuality(superRecord.TimeQuality);
                        quarterPQZRecord.Chunks.Add(chunkData);

                        // Each converted data record is removed from `_RecordBuffer` once its
                        // chunk is built.
                        _RecordBuffer.Remove(superRecord);
                    }

                    // The buffer index returns to 0 after each key, since the records just
                    // processed were removed from `_RecordBuffer`.
                    _CurrentBufferIndex = 0;
                    if (errorMsgsList.Count == 0)
                    {
                        _records.AddRecordWithPriorityToConfigurationRecord(quarterPQZRecord);
                    }
                }
            }
            // Runs whether or not there was buffered data.
            if (doFlush)
            {
                foreach (var infoDataRecord in _infroRecordToDataRecord)
                {
                    infoDataRecord.Value.Clear();
                }
            }
            else
                _infroRecordToDataRecord.Clear();
        }

        /// <summary>
        /// Chooses a channel list by topology and adds `CHANNEL_ORIGIN_VOLTAGE_ENABLED` = false for
        /// each channel in it. Topologies not listed in the switch keep the empty list, so nothing
        /// is added for them.
        /// </summary>
        private void DisabelNotNeededChannels(NetworkTopology topology, ref ConfigurationParameterAndValueContainer configurationContainer)
        {
            List<uint> channelDisableList = new List<uint>();
            switch (topology)
            { 
                // The lists are referenced as they are, not copied, and this method only reads
                // them.
                case NetworkTopology.SingleLN: channelDisableList = DISABLE_CHANNELS_LN; break;
                case NetworkTopology.SingleLL: channelDisableList = DISABLE_CHANNELS_LL; break;
                case NetworkTopology.Delta: channelDisableList = DISABLE_CHANNELS_DELTA; break;
                case NetworkTopology.Wye: channelDisableList = DISABLE_CHANNELS_WYE; break;
                case NetworkTopology.Two_Phase_TR: channelDisableList = DISABLE_CHANNELS_2PHASETR; break;
            }

            foreach(uint channelId in channelDisableList)
            {
                ChannelConfiguration confParam = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_ORIGIN_VOLTAGE_ENABLED, FENROBEXType.BOOL, (uint)channelId);
                FENROBEXValue<bool> vCSConfVal = new FENROBEXValue<bool>(false, FENROBEXType.BOOL);
                configurationContainer.Add(confParam, vCSConfVal);
            }
        }

        /// <summary>
        /// Converts one binary record into a `BasePQZRecord` with a single chunk and a
        /// configuration container, both returned through out parameters. `_records` is cleared
        /// first, so afterwards it holds only the simple-parameter data records produced here. A
        /// null `binaryRec` leaves both outputs null.
        /// </summary>
        public void ConvertPQBinaryRecord(PQBinaryRecord binaryRec, out BasePQZRecord pqzRecord, out ConfigurationParameterAndValueContainer configurationContainer)
        {
            pqzRecord = null;
            configurationContainer = null;
            _records.ClearRecords();

            if (binaryRec != null && binaryRec != null)
            {
                // The untruncated times go to the `BasePQZRecord` and its chunk. The
                // minute-truncated copies are used only to build `configurationRecord`.
                var startRecordingTime = new PQZDateTime(binaryRec.StartTime);
                var endRecordingTime = new PQZDateTime(binaryRec.EndTime);
                var currentRecordingStartTime = new PQZDateTime(startRecordingTime.Year, startRecordingTime.Month,
                    startRecordingTime.Day, startRecordingTime.Hour, startRecordingTime.Minute, 0);
                var currentRecordingEndTime = new PQZDateTime(endRecordingTime.Year, endRecordingTime.Month,
                    endRecordingTime.Day, endRecordingTime.Hour, endRecordingTime.Minute, 0);

                pqzRecord = new BasePQZRecord(null);
                var configurationRecord = new BaseConfigurationRecord(null, currentRecordingStartTime,
                    currentRecordingEndTime);

                MeasurementParameterAndValuesContainer chunkInfo = new MeasurementParameterAndValuesContainer();
                var channelsContainer = new ChannelBaseDataContainer();

                // Unlike the buffered path, this container gets no topology-based disable entries,
                // and it is returned even when it is unchanged from a previous call.
                configurationContainer = new ConfigurationParameterAndValueContainer();

                Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer> returnValues = null;
                // As in the buffered path, the last signal enumerated decides the chunk's cycle
                // count.
                int numberOfCycles = 0;
                foreach (KeyValuePair<BinaryParameter, BinarySignal> binarySignalAndType in binaryRec.BinaryData)
                {
                    numberOfCycles = binarySignalAndType.Value.NumberOfCycles;
                    uint dataChannel = ConvertBinaryParameterToPhysicalChannelNumber(binarySignalAndType.Key);

                    if (binarySignalAndType.Value is BinaryCurrentVoltageSignal)
                    {
                        // Current/voltage signals with a NaN nominal are skipped entirely. They
                        // add no channel and no configuration entries, and they leave
                        // `returnValues` as it was.
                        if(float.IsNaN((binarySignalAndType.Value as BinaryCurrentVoltageSignal).Nominal))  //Ignore NaN nominals
                        {
                            continue;
                        }
                        returnValues = ConvertBinaryCurrentVoltageSignal(binarySignalAndType, dataChannel,
                                binaryRec.Device.NetworkTopology, binaryRec.BinaryData.Keys, ref chunkInfo);
                    }
                    else if (binarySignalAndType.Value is BinaryFrequencySignal)
                    {
                        // Any message from the frequency converter is not collected on this path.
                        returnValues = ConvertBinaryFrequencySignal(binarySignalAndType, dataChannel,
                            binaryRec.Device.NetworkTopology, binaryRec.Device.NetworkNominal, out string msg);
                    }
                    else if (binarySignalAndType.Value is BinaryIODigitalSignal)
                    {
                        returnValues = ConvertBinaryIODigital(binarySignalAndType, dataChannel);
                    }
                    else if (binarySignalAndType.Value is BinarySimpleParameterSignal)
                    {
                        ConvertBinarySimpleParameter(binarySignalAndType, dataChannel,
                                                   binaryRec.Device.NetworkTopology,
                                                   startRecordingTime, endRecordingTime, binaryRec.Device.NetworkNominal,
                                                   out returnValues, out BaseDataRecord baseDataRecord);


                        // A simple-parameter data record is added to `_records` only when it has
                        // timestamps.
                        if (baseDataRecord.DataTimeStamps.Count>0)
                        {
                            _records.AddRecordWithPriorityToConfigurationRecord( baseDataRecord);
                        }
                    }

                    // Channel numbering follows the same rule as the buffered path: one channel
                    // sits on `dataChannel`, and several sit on consecutive numbers.
                    if (null != returnValues.Item1)
                    {
                        if (returnValues.Item1.Count == 1)
                        {
                            channelsContainer.AddChannel(dataChannel, Guid.Empty, returnValues.Item1[0]);
                        }
                        else
                        {
                            for (int i = 0; i < returnValues.Item1.Count; i++)
                            {
                                channelsContainer.AddChannel(dataChannel, Guid.Empty, returnValues.Item1[i]);
                                dataChannel++;
                            }
                        }
                    }

                    if (returnValues.Item2 != null)
                    {
                        foreach (ConfigurationParameterAndValue configurationParameterAndValue in new List<ConfigurationParameterAndValue>(returnValues.Item2.GetAllConfigurationsParameterAndValues()))
                        {
                            configurationContainer.Add(configurationParameterAndValue);
                        }
                    }
                }
                //Device
                StandardConfiguration confParam = new StandardConfiguration(StandardConfigurationEnum.STD_PRODUCT_NAME, FENROBEXType.STRING);
                // The device metadata comes from `binaryRec.Device` and uses the same keys and
                // product-name format as the buffered path.
                BaseValue vCSConfVal = new FENROBEXValue<string>(binaryRec.Device.AnalyzerProductName + "_" + binaryRec.Device.Technology.ToString(), FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                confParam = new StandardConfiguration(StandardConfigurationEnum.STD_SITE_NAME, FENROBEXType.STRING);
                vCSConfVal = new FENROBEXValue<string>(binaryRec.Device.SiteName, FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                confParam = new StandardConfiguration(StandardConfigurationEnum.RECORDING_CONNECTION_POINT, FENROBEXType.STRING);
                vCSConfVal = new FENROBEXValue<string>(binaryRec.Device.ConnectionPoint, FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                confParam = new StandardConfiguration(StandardConfigurationEnum.STD_HW_VERSION, FENROBEXType.STRING);
                vCSConfVal = new FENROBEXValue<string>(binaryRec.Device.AnalyzerHardwareVersion, FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                confParam = new StandardConfiguration(StandardConfigurationEnum.FIRMWARE_VERSION, FENROBEXType.STRING);
                vCSConfVal = new FENROBEXValue<string>(binaryRec.Device.AnalyzerSoftwareVersion, FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                confParam = new StandardConfiguration(StandardConfigurationEnum.DEVICE_SERIAL_NUMBER, FENROBEXType.STRING);
                vCSConfVal = new FENROBEXValue<string>(binaryRec.Device.AnalyzerDeviceSerialNumber, FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                confParam = new StandardConfiguration(StandardConfigurationEnum.STD_OPERATOR_NAME, FENROBEXType.STRING);
                vCSConfVal = new FENROBEXValue<string>(binaryRec.Device.UserName, FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                confParam = new StandardConfiguration(StandardConfigurationEnum.STD_COMPANY_NAME, FENROBEXType.STRING);
                vCSConfVal = new FENROBEXValue<string>(binaryRec.Device.CompanyName, FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                //Network
                confParam = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, true);
                vCSConfVal = new FENROBEXValue<string>("Network 1", FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                //Feeder
                confParam = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, 1, false);
                vCSConfVal = new FENROBEXValue<string>("Feeder 1", FENROBEXType.STRING);
                configurationContainer.Add(new ConfigurationParameterAndValue(confParam, vCSConfVal));

                // The record's technology is kept in `_lastTechnology`, which the buffered path
                // does not set.
                _lastTechnology = binaryRec.Device.Technology;

                var chunkData = new ChunkData(channelsContainer);

                // The record's span and its only chunk both take the untruncated start and end of
                // the binary record.
                pqzRecord.Chunks = new List<FENROBEX.Data.Binary.Chunks.Data.ChunkData>();
                pqzRecord.StartTime = startRecordingTime;
                pqzRecord.EndTime = endRecordingTime;

                chunkData.StartTime = startRecordingTime;
                chunkData.EndTime = endRecordingTime;
                chunkData.NumOfCycles = (uint)numberOfCycles;
                chunkData.A2DNormalizationFactor = A2DFACTOR;

                pqzRecord.Chunks.Add(chunkData);
            }

            // The channel counters are reset only after the conversion, and this runs even when
            // `binaryRec` is null.
            _lastVoltageChannel = 0;
            _lastCurrentChannel = 0;
        }
    }
}
