/*
 * Converts one parsed PQDIF record into a container of PQZ records: data records holding measured
 * series, configuration records, waveform records built from sampled channels, and an events
 * record. For each data source, the method picks a monitor and an observation record. It groups
 * the observation's channel instances into blocks by their time-stamp vectors, and fills per-block
 * data, configuration and waveform records keyed by the index of the block's data record. After
 * all data sources, a second scan removes empty records, merges waveform and configuration records
 * that start within 20 ms of each other, and trims data records so stamps and values line up.
 * Magnitude-duration channels of the first data source then become events, and the shared
 * configuration record built along the way is added last when any feeder or frequency was
 * configured.
 */
using MathNet.Numerics;
using FENROBEX.Data.Binary.Chunks;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Protocols;
using FENROBEX.Data.Protocols.PQDIF; 
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQDIFEngine.Common.Data;
using FENROBEX.PQDIFEngine.Common.Enum;
using FENROBEX.PQDIFEngine.Common.Public;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        /// <summary>
        /// Returns the filled container. recordInfo collects the name, the overall start and end
        /// ticks, the measurement parameters and the events flag. logError collects messages for
        /// channel instances skipped for having too few series or no time vector. Exceptions inside
        /// one channel instance are swallowed and that instance is skipped, so a partly unreadable
        /// observation still yields the channels that could be read.
        /// </summary>
        private FENROBEXRecordsContainer ConvertPQDIFRecordToPQZReord(PQDIFRecord pqdifRecord, int recordCounter, ref List<double> syncTimeIntervals, out PQDifRecordInfo recordInfo, out List<string> logError)
        {
            recordInfo = new PQDifRecordInfo();
            logError = new List<string>();
            FENROBEXRecordsContainer fenrobexContainer = new FENROBEXRecordsContainer();
            // This container is shared by every data source in the record. It is placed under
            // PQZDateTime.MinValue in outputRecord below, so every configuration later written
            // into it through a ref parameter ends up inside outputRecord, which joins the
            // container only at the very end.
            ConfigurationParameterAndValueContainer confParamValContainer = new ConfigurationParameterAndValueContainer();
            Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> confContainerDic = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            confContainerDic.Add(PQZDateTime.MinValue, confParamValContainer);
            BaseConfigurationRecord outputRecord = new BaseConfigurationRecord(null, PQZDateTime.MinValue, PQZDateTime.MaxValue, confContainerDic);
            // Holds the feeder numbers already configured in the shared container, plus
            // FREQUENCY_CHANNEL once a frequency configuration has been added. Each feeder is
            // therefore configured once, however many channels measure it. A non-empty set at the
            // end is also what causes outputRecord to be added.
            HashSet<uint> feedersOfCurrentsAndVoltages = new HashSet<uint>();
            // These stay false and SINGLE_LN unless some monitor record reports a topology other
            // than None. With several data sources the last such monitor wins, and ChangeTopology
            // later receives both values.
            bool isTopologySetInThePQZProgram = false;
            TopologyEnum topology = TopologyEnum.SINGLE_LN;


            // True when the container record's author contains PQUBE_NAME. It is used only to keep
            // phasor channels from such files out of the waveform test below.
            bool isWraidePQSoftware = pqdifRecord.ContainerRecord.Author.Contains(PQUBE_NAME) ? true : false;
            foreach (PQDIFDataSourceRecord dsr in pqdifRecord.DataSourceRecords)
            {
                // The defaults are positions 0 and 1 in the data source's inner list. For records
                // that are not new data sources, counter r selects the pair 2r and 2r+1; for
                // example, r = 3 reads the monitor at 6 and the observation at 7.
                int monitorRecordNumber = 0, obserVationRecordNumber = 1;
                if (!pqdifRecord.IsNewDataSourceRecords)
                {
                    monitorRecordNumber = recordCounter * 2;
                    obserVationRecordNumber = recordCounter * 2 + 1;
                }
                else
                {
                    // Resets the class-level counter field when this record starts new data source
                    // records.
                    _recordCounter = 0;
                }
                // The as casts give null when the entry at that position is another record type.
                // In that case the monitor's topology and nominal frequency are not used, or the
                // observation is skipped entirely.
                PQDIFMonitorRecord mReocrd = dsr.InnerDataSourceDataAndInfo[monitorRecordNumber] as PQDIFMonitorRecord;
                PQDIFObservationRecord oReocrd = dsr.InnerDataSourceDataAndInfo[obserVationRecordNumber] as PQDIFObservationRecord;
                if (mReocrd != null && mReocrd.Topology != PQDIFTopologyEnum.None)
                {
                    isTopologySetInThePQZProgram = true;
                    topology = ConvertPqdifTopologyToPQZTopoloyg(mReocrd.Topology);
                }
                if (oReocrd != null)
                {
                    // The dictionaries below are keyed by the index of the data record in
                    // fenrobexContainer. The configuration and waveform records built for the same
                    // block are stored under that same key.
                    Dictionary<int, List<double>> baseTimeStamps = new Dictionary<int, List<double>>();
                    Dictionary<int, Tuple<SyncInterval, double>> syncintervals = new Dictionary<int, Tuple<SyncInterval, double>>();
                    Dictionary<int, BaseConfigurationRecord> configRecordDic = new Dictionary<int, BaseConfigurationRecord>();
                    Dictionary<int, BasePQZRecord> baseRecordDic = new Dictionary<int, BasePQZRecord>();
                    List<PQDIFOneChannelInstanceWithInfo> allChannelInstances = new List<PQDIFOneChannelInstanceWithInfo>();
                    Dictionary<int, List<PQDIFOneChannelInstanceWithInfo>> waveformsOfPqz = new Dictionary<int, List<PQDIFOneChannelInstanceWithInfo>>();
                    PQDIFOneSeriesInstance refrence = null;
                    bool isWaveformInRecord = false;
                    // Each observation overwrites the name, so the last observation processed
                    // names the record.
                    recordInfo.Name = oReocrd.ObservationName;
                    // the name of the observation record in pqdif booth in Dranetz and PQ files and containes is a reference, that and the channel not have a seperated name.
                    if (String.IsNullOrEmpty(recordInfo.Name))
                    {
                        recordInfo.Name = dsr.NameDS;
                    }
                    // All relative time series of this observation are offsets in seconds from
                    // this start time.
                    PQZDateTime timeStart = oReocrd.TimeStart;
                    foreach (PQDIFOneChannelInstance chanelInstance in oReocrd.ChannelInstancesCollection)
                    {
                        try
                        {
                            uint channelDefnIdx = chanelInstance.ChannelDefnIdx;
                            bool currnetFoundInChannel = false;
                            // Series 0 is left out of the waveform test. The channel counts as a
                            // waveform channel (currnetFoundInChannel) when a later series is a
                            // waveform parameter, the channel has a phase, the series holds more
                            // than MIN_NUMBER_FOR_SAMPLE_WAVEFORM values, and the channel is not a
                            // phasor channel from a PQUBE_NAME-authored file. The first hit stops
                            // the scan.
                            for (int k = 1; k < chanelInstance.ElmementSeriesInstaces.Count; k++)
                            {
                                PQDIFOneChannelDefinition channelDefinition = dsr.ChannelDefinitions[(int)channelDefnIdx];
                                if (CheckIfParameterIsWaveform(channelDefinition.SeriesDefinitions[k]))
                                {
                                    if (channelDefinition.Phase != PhaseID.ID_PHASE_NONE && chanelInstance.ElmementSeriesInstaces[k].SeriesValues.Count > MIN_NUMBER_FOR_SAMPLE_WAVEFORM)
                                    {
                                        if (!(channelDefinition.QuantityTypeID == QuantityTypeTag.ID_QT_PHASOR && isWraidePQSoftware))
                                        {
                                            currnetFoundInChannel = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // timeVector holds absolute times and timeStampVector holds the raw
                            // stamp values. Blocks are matched by the stamp vector, while the
                            // absolute times become the data record's time stamps.
                            List<PQZDateTime> timeVector = new List<PQZDateTime>();
                            List<double> timeStampVector = new List<double>();

                            // A channel needs a time series plus at least one data series. With
                            // fewer, the instance is logged and skipped before any record is
                            // created for it.
                            if (chanelInstance.ElmementSeriesInstaces.Count < 2)
                            {
                                logError.Add("Channel instance with channel definition number " + channelDefnIdx + " must have at least one time and one data vector");
                                continue;
                            }

                            // syncTime is the first series definition's sync data. It is passed
                            // unchanged to the series readers below, alongside the block's own
                            // sync interval.
                            SyncInterval syncTime = dsr.ChannelDefinitions[(int)channelDefnIdx].SeriesDefinitions.First().SyncData;
                            // The returned index is where the time series sits in the definition;
                            // -1 marks a definition without one and is handled in the
                            // relative-time branch.
                            int timeSeriseIndex = FindTimeVectorInChannelDefinition(dsr.ChannelDefinitions[(int)channelDefnIdx]);


                            // Response channels get no time axis of their own. They get a single
                            // time, the data source's effective time, with the stamp value 1.
                            if (dsr.ChannelDefinitions[(int)channelDefnIdx].QuantityTypeID == QuantityTypeTag.ID_QT_RESPONSE)
                            {
                                timeVector.Add(new PQZDateTime(dsr.Effective));
                                timeStampVector.Add(1);
                            }
                            else
                            {
                                // Absolute stamps are decoded by GetDateAndTimeFromTimeStampPQDIF.
                                // One case that reaches it is a time series exactly twelve times
                                // as long as the series after it, for example 120 time values next
                                // to 10 data values.
                                if ((dsr.ChannelDefinitions[(int)channelDefnIdx].SeriesDefinitions[timeSeriseIndex].QuantityUnits == QuantityUnitsID.ID_QU_TIMESTAMP && chanelInstance.ElmementSeriesInstaces[timeSeriseIndex].SeriesValues.Count < 0 && chanelInstance.ElmementSeriesInstaces[timeSeriseIndex].SeriesValues[0].Type != FENROBEXType.REAL8) ||
                                    (chanelInstance.ElmementSeriesInstaces.Count > timeSeriseIndex + 1 && chanelInstance.ElmementSeriesInstaces[timeSeriseIndex].SeriesValues.Count == chanelInstance.ElmementSeriesInstaces[timeSeriseIndex + 1].SeriesValues.Count * 12))
                                {
                                    GetDateAndTimeFromTimeStampPQDIF(chanelInstance.ElmementSeriesInstaces[timeSeriseIndex].SeriesValues, out timeVector, out timeStampVector);
                                }
                                else
                                {

                                    // The instance is logged and skipped because no time series
                                    // was found for its definition.
                                    if (timeSeriseIndex == -1)
                                    {
                                        logError.Add("Channel instance with channel definition number " + channelDefnIdx + " doesnt have a time vector.(Skipped)");
                                        continue;
                                    }
                                    //the function must recive a valid record start time (it going to calculate the timestamps from start time vector)
                                    //it is incoded to work with cycles and msec vector.
                                    // the cycles vector is used to for new standart file 
                                    //the msec is for old one with teh start time
                                    PQZDateTime timeOfSample = new PQZDateTime(timeStart.TicksTelroLor);
                                    PQDIFOneSeriesDefinition sd = dsr.ChannelDefinitions[(int)channelDefnIdx].SeriesDefinitions[timeSeriseIndex];
                                    PQDIFOneSeriesInstance osi = chanelInstance.ElmementSeriesInstaces[timeSeriseIndex];
                                    // GetValuesFromSeriesAccordingToType turns the time series
                                    // into doubles according to its definition.
                                    List<double> timeSeries = GetValuesFromSeriesAccordingToType(sd, osi);

                                    // Each relative value is added as seconds to the observation
                                    // start: stamps 0, 0.5 and 1.0 give start, start + 0.5 s and
                                    // start + 1 s. The raw values are kept unchanged in
                                    // timeStampVector.
                                    for (int i = 0; i < timeSeries.Count; i++)
                                    {
                                        timeStampVector.Add(timeSeries[i]);
                                        timeOfSample = timeStart.AddSeconds(timeSeries[i]);
                                        timeVector.Add(timeOfSample);
                                    }
                                }
                            }
                            // When no times were produced, the instance borrows the stamp vector
                            // of an earlier block whose length equals series 1's value count. The
                            // first match is taken; without a match the instance is dropped with
                            // no log entry.
                            if (timeVector.Count == 0)
                            {
                                bool isFoundrefrenceTime = false;
                                if (chanelInstance.ElmementSeriesInstaces.Count > 1)// if the time vector doesnt exist in the pqdif file we seach for the matching time array.(every time array represent Time stamps)
                                {
                                    foreach (List<double> timeSampleVector in baseTimeStamps.Values)
                                    {
                                        if (chanelInstance.ElmementSeriesInstaces[1].SeriesValues.Count == timeSampleVector.Count)
                                        {
                                            // The stored list itself is reused, not a copy, so the
                                            // block search below compares it with the very vector
                                            // it came from.
                                            timeStampVector = timeSampleVector;
                                            isFoundrefrenceTime = true;
                                            break;
                                        }
                                    }
                                }
                                if (!isFoundrefrenceTime)
                                    continue;
                            }
                            // Block-lookup state for this instance. These stay null, false or -1
                            // unless the search or the creation step fills them. chunkdata,
                            // confParamContainer and waveformsWithRefrences are filled only for
                            // waveform channels.
                            bool isContainsWaveformInTime = false;
                            bool isOverlapingdataBlockFound = false;
                            bool isSeriesTimeIsOverlap = false;
                            SyncInterval si = null;
                            double syncTimeInterval = 0;
                            MeasurementParameterAndValuesContainer customMeasContainer = null;
                            BasePQZRecord bpqz = null;
                            BaseConfigurationRecord baseConfigurationRecord = null;
                            ConfigurationParameterAndValueContainer confParamContainer = null;
                            ChunkData chunkdata = null;
                            List<PQDIFOneChannelInstanceWithInfo> waveformsWithRefrences = null;
                            int dataRecordKey = -1;
                            // Instances with matching stamp vectors share one data record.
                            // Waveform instances also share that block's configuration and
                            // waveform records, but only when a waveform record exists for the
                            // key. If it does not, the first waveform instance of the block
                            // creates them below.
                            foreach (KeyValuePair<int, List<double>> t in baseTimeStamps)
                            {
                                // On a match the instance joins that block. It takes the block's
                                // measurement container and sync interval, and replaces its own
                                // absolute times with the data record's stamps, so all channels of
                                // a block share one time list. The search does not stop at the
                                // first match, so a later matching block would overwrite these
                                // values.
                                if (CompareTimeStampsVectors(t.Value, timeStampVector))
                                {
                                    isOverlapingdataBlockFound = true;
                                    FENROBEXRecordBase record = fenrobexContainer.GetRecord(t.Key);
                                    customMeasContainer = ((BaseDataRecord)record).MeasurementContainer;
                                    si = syncintervals[t.Key].Item1;
                                    syncTimeInterval = syncintervals[t.Key].Item2;
                                    timeVector = ((BaseDataRecord)record).DataTimeStamps;
                                    dataRecordKey = t.Key;
                                    if (currnetFoundInChannel && baseRecordDic.ContainsKey(t.Key))
                                    {
                                        bpqz = baseRecordDic[t.Key];
                                        chunkdata = bpqz.Chunks[0];
                                        baseConfigurationRecord = configRecordDic[t.Key];
                                        confParamContainer = baseConfigurationRecord.TimeToConfigurationContainerDictionary.Values.First();
                                        isContainsWaveformInTime = true;
                                        waveformsWithRefrences = waveformsOfPqz[t.Key];
                                    }
                                }
                                if (!isSeriesTimeIsOverlap && t.Value.First() < timeStampVector.Last() && t.Value.Last() > timeStampVector.First())
                                {
                                    isSeriesTimeIsOverlap = true;
                                }
                            }
                            // A new block is keyed by RecordsCount before the add, which is the
                            // data record's index. For example, with 4 records the data record
                            // lands at 4; for a waveform channel the configuration and waveform
                            // records then land at 5 and 6, all under key 4.
                            if (!isOverlapingdataBlockFound)
                            {
                                List<PQZDateTime> timeDateVector = timeVector;
                                // The sync interval and its value are derived once from the stamp
                                // vector. They are stored under the block key, so later instances
                                // of the block reuse them instead of recomputing.
                                BuildSyncIntervalFromTimes(timeStampVector, currnetFoundInChannel, out si, out syncTimeInterval);
                                baseTimeStamps.Add(fenrobexContainer.RecordsCount, timeStampVector);
                                customMeasContainer = new MeasurementParameterAndValuesContainer();
                                PQZDateTime starTime = timeVector.First();
                                PQZDateTime endTime = timeVector.Last();
                                // Start and end are the first and last entries of the time list. A
                                // one-point block would have equal start and end, so the end is
                                // pushed out by one second.
                                if (starTime == endTime)
                                    endTime = endTime.AddSeconds(1);
                                // The data record keeps timeDateVector, the same list object as
                                // timeVector, as its time stamps.
                                FENROBEXRecordBase dataRecord = new BaseDataRecord(Guid.Empty, PQZStatus.OK, starTime, endTime, PQZDateTime.MinValue, PQZDateTime.MinValue,
                                    timeDateVector, customMeasContainer);
                                fenrobexContainer.AddRecord(dataRecord);
                                syncintervals.Add(fenrobexContainer.RecordsCount - 1, new Tuple<SyncInterval, double>(si, syncTimeInterval));
                                dataRecordKey = fenrobexContainer.RecordsCount - 1;
                            }

                            // The first waveform channel of a block creates the configuration
                            // record and then the waveform record. Both are keyed by the block's
                            // data record index.
                            if (!isContainsWaveformInTime)
                            {
                                if (currnetFoundInChannel)
                                {
                                    // The block's configuration record spans the channel's first
                                    // to last time and holds one container under the first time.
                                    // That container is where the later pass writes configurations
                                    // for this block's waveform channels.
                                    baseConfigurationRecord = new BaseConfigurationRecord(null, timeVector.First(), timeVector.Last());
                                    confParamContainer = new ConfigurationParameterAndValueContainer();
                                    baseConfigurationRecord.AddConfigurations(timeVector.First(), confParamContainer);

                                    fenrobexContainer.AddRecord(baseConfigurationRecord);
                                    configRecordDic.Add(dataRecordKey, baseConfigurationRecord);
                                    ///waveform record


                                    bpqz = new BasePQZRecord(null);
                                    chunkdata = new ChunkData();
                                    bpqz.Chunks = new List<ChunkData>();
                                    bpqz.Chunks.Add(chunkdata);
                                    fenrobexContainer.AddRecord(bpqz);
                                    baseRecordDic.Add(dataRecordKey, bpqz);
                                    waveformsWithRefrences = new List<PQDIFOneChannelInstanceWithInfo>();
                                    waveformsOfPqz.Add(dataRecordKey, waveformsWithRefrences);
                                }

                            }
                            // Widens the record's overall span to cover this channel, then
                            // stretches a zero-length span by one second. For example, a single
                            // response time T gives start T and end T + 1 s.
                            if (recordInfo.StartTime > timeVector.First().TicksTelroLor)
                            {
                                recordInfo.StartTime = timeVector.First().TicksTelroLor;
                            }
                            if (recordInfo.EndTime < timeVector.Last().TicksTelroLor)
                            {
                                recordInfo.EndTime = timeVector.Last().TicksTelroLor;
                            }
                            if (recordInfo.StartTime == recordInfo.EndTime)
                            {
                                recordInfo.EndTime += PQZTimeSpan.FromSeconds(1).TicksTelroLor;
                            }
                            PQDIFOneChannelDefinition cd = dsr.ChannelDefinitions[(int)channelDefnIdx];
                            // The wrapper carries the channel together with its block's
                            // measurement container, times, waveform chunk and configuration
                            // container. The last two are null for non-waveform channels.
                            PQDIFOneChannelInstanceWithInfo pqdifChanelInstance = new PQDIFOneChannelInstanceWithInfo(chanelInstance, cd, customMeasContainer, timeVector, chunkdata, confParamContainer);
                            // Falls back to DEFAULT_NOMINAL_FREQUENCY only when there is no
                            // monitor record; a monitor's value is used as it is.
                            double freqNominal = DEFAULT_NOMINAL_FREQUENCY;
                            if (mReocrd != null)
                            {
                                freqNominal = mReocrd.NominalFrequency;
                            }
                            // Counts repeated custom group codes within this one channel instance.
                            // It is created per instance, so numbering restarts for each channel.
                            Dictionary<string, int> specialParamCounter = new Dictionary<string, int>();
                            // For non-response channels, each series from 1 on adds exactly one
                            // entry, which is null for status series and for unreadable series.
                            // Entry k - 1 therefore stays paired with series k, and the later
                            // configuration pass relies on that pairing. Magnitude-duration
                            // channels add nothing here and are handled only in the event pass.
                            for (int k = 1; k < pqdifChanelInstance.ChannelInstance.ElmementSeriesInstaces.Count; k++)
                            {
                                if (cd.SeriesDefinitions[k].QuantityCharacteristicID == QuantityCharacteristicsTag.ID_QC_STATUS)
                                {
                                    pqdifChanelInstance.AddParamAndVaue(null);
                                    continue;
                                }

                                PQDIFOneSeriesInstance series = chanelInstance.ElmementSeriesInstaces[k];
                                if (cd.QuantityTypeID == QuantityTypeTag.ID_QT_RESPONSE)
                                {
                                    // Series 0 serves as the response reference when its length
                                    // matches the data series. Otherwise the last matching
                                    // reference seen in this observation is reused, which is null
                                    // if none has matched yet.
                                    PQDIFOneSeriesInstance refrenceSeries = chanelInstance.ElmementSeriesInstaces[0];
                                    if (refrenceSeries.SeriesValues.Count == series.SeriesValues.Count)
                                    {
                                        refrence = refrenceSeries;
                                    }
                                    else
                                    {
                                        refrenceSeries = refrence;
                                    }
                                    // The harmonic reader can return several parameters for one
                                    // series, and each is appended. A response channel's list is
                                    // therefore not paired with its series by index.
                                    foreach (MeasurementParameterAndValues mpv in GetDataFromOneSeriesInstanceForHarmonics(pqdifRecord, cd, cd.SeriesDefinitions[k], series,
                                        refrenceSeries, si, syncTime, syncTimeInterval, chanelInstance.ChannelGroupID, k, chanelInstance.FrequencyHarmonicValue, freqNominal, ref recordInfo))
                                    {
                                        pqdifChanelInstance.AddParamAndVaue(mpv);
                                    }
                                }
                                else
                                {
                                    if (cd.QuantityTypeID != QuantityTypeTag.ID_QT_MAGDURTIME)
                                    {

                                        MeasurementParameterAndValues mpv = GetDataFromOneSeriesInstance(pqdifRecord, cd, cd.SeriesDefinitions[k], series, si, syncTime, syncTimeInterval, chanelInstance.ChannelGroupID, k,
                                                                    chanelInstance.FrequencyHarmonicValue, freqNominal, ref recordInfo);
                                        if (mpv == null)
                                        {
                                            pqdifChanelInstance.AddParamAndVaue(null);
                                            continue;
                                        }

                                        // A custom parameter already in recordInfo.Parameters is
                                        // renamed when it repeats within this channel. Its first
                                        // occurrence only records count 1. The next occurrence
                                        // becomes Group + ".1" and the count becomes 2, and the
                                        // one after becomes ".2". Each renamed parameter is added
                                        // to recordInfo.Parameters.
                                        if (mpv.MeasurementParameter is CustomMeasurementParameter && recordInfo.Parameters.Contains(mpv.MeasurementParameter))
                                        {
                                            int counter;
                                            if (!specialParamCounter.TryGetValue(mpv.MeasurementParameter.GroupCode, out counter))
                                            {
                                                specialParamCounter.Add(mpv.MeasurementParameter.GroupCode, 1);
                                            }
                                            else
                                            {
                                                specialParamCounter[mpv.MeasurementParameter.GroupCode]++;
                                                mpv.MeasurementParameter = new CustomMeasurementParameter(((CustomMeasurementParameter)mpv.MeasurementParameter).Group + "." + counter
                                                    , ((CustomMeasurementParameter)mpv.MeasurementParameter).Type, mpv.MeasurementParameter.SyncInterval,
                                                    mpv.MeasurementParameter.CalcultionBase, mpv.MeasurementParameter.Quantity, mpv.MeasurementParameter.AvgType,
                                                    mpv.MeasurementParameter.HarmonicNum, null, mpv.MeasurementParameter.Details);
                                                recordInfo.Parameters.Add(mpv.MeasurementParameter);
                                            }
                                        }
                                        // Values are fitted to the block's time count. For
                                        // example, 98 values against 100 stamps gain two NaN
                                        // entries flagged CalculationWarning, and 102 values lose
                                        // their last two.
                                        if (mpv.MeasurementValues.Count != timeVector.Count)
                                        {
                                            if (mpv.MeasurementValues.Count > timeVector.Count)
                                                mpv.MeasurementValues.RemoveRange(timeVector.Count, mpv.MeasurementValues.Count - timeVector.Count);
                                            else
                                                for (int i = mpv.MeasurementValues.Count; i < timeVector.Count; i++)
                                                {
                                                    mpv.MeasurementValues.Add(new BaseDataValue<float>(Single.NaN, FENROBEXType.FENROBEX_DATA_ARRAY_FLOAT, DataValueStatus.CalculationWarning));
                                                }
                                        }
                                        if (currnetFoundInChannel)
                                        {
                                            // For waveform channels the converted values become
                                            // the channel's sample data. With several series, the
                                            // last non-null one is kept.
                                            pqdifChanelInstance.Data = ConvertBaseValueToListFload(mpv.MeasurementValues);
                                        }
                                        // A Uavg series on phase BN or CN becomes the channel
                                        // parameter Ua on channel 2 or 3. FREQ parameters of
                                        // earlier phase AN instances of this observation are then
                                        // replaced by Ua on channel 1, using this series' sync
                                        // interval and quantity. Instances processed after this
                                        // one are not touched.
                                        if (mpv.MeasurementParameter is StandardMeasurementParameter &&
                                            ((StandardMeasurementParameter)mpv.MeasurementParameter).Group == FENROBEX.Data.Measurements.Enums.Group.Uavg)
                                        {
                                            if (cd.Phase == PhaseID.ID_PHASE_BN || cd.Phase == PhaseID.ID_PHASE_CN)
                                            {
                                                mpv.MeasurementParameter = new ChannelMeasurementParameter(1, FENROBEX.Data.Measurements.Enums.Group.Ua, mpv.MeasurementParameter.SyncInterval, FENROBEX.Data.Measurements.Enums.CalculationBase.BasedOnChannel,
                                                    mpv.MeasurementParameter.Quantity, AvgCalculationType.Arithmetic);

                                                if (cd.Phase == PhaseID.ID_PHASE_BN)
                                                {
                                                    ((ChannelMeasurementParameter)mpv.MeasurementParameter).ChannelNumber = 2;
                                                }
                                                if (cd.Phase == PhaseID.ID_PHASE_CN)
                                                    ((ChannelMeasurementParameter)mpv.MeasurementParameter).ChannelNumber = 3;
                                                recordInfo.Parameters.Add(mpv.MeasurementParameter);
                                                foreach (var item in allChannelInstances)
                                                {
                                                    if (item.ParameterAndValue != null && item.ParameterAndValue.Count > 0 && item.ParameterAndValue.First() != null && item.ParameterAndValue.First().MeasurementParameter.GroupCode == "FREQ")
                                                    {
                                                        if (item.ChannelDefinition.Phase == PhaseID.ID_PHASE_AN)
                                                        {
                                                            item.ParameterAndValue.First().MeasurementParameter = new ChannelMeasurementParameter(1, FENROBEX.Data.Measurements.Enums.Group.Ua, mpv.MeasurementParameter.SyncInterval, FENROBEX.Data.Measurements.Enums.CalculationBase.BasedOnChannel,
                                                                mpv.MeasurementParameter.Quantity, AvgCalculationType.Arithmetic);
                                                            recordInfo.Parameters.Add(item.ParameterAndValue.First().MeasurementParameter);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        pqdifChanelInstance.AddParamAndVaue(mpv);
                                    }
                                }
                            }
                            // Every processed instance goes into allChannelInstances. Waveform
                            // instances also go into their block's list, which the sample-rate
                            // pass uses.
                            allChannelInstances.Add(pqdifChanelInstance);
                            if (currnetFoundInChannel)
                            {
                                waveformsWithRefrences.Add(pqdifChanelInstance);
                            }
                        }
                        catch
                        {
                            // An exception while processing this instance drops it without a log
                            // entry. Records already added for it, such as a new block's data
                            // record, stay in the container.
                            continue;
                        }
                    }
                    #region calculate sampleRate and Frequncy

                    // For each waveform block, the reference channels from GetRefrenseChannel are
                    // tried in order until one yields a frequency strictly between 30 and 75. That
                    // channel's sample rate, cycle count and frequency are then copied to every
                    // waveform instance in the block.
                    foreach (KeyValuePair<int, List<PQDIFOneChannelInstanceWithInfo>> waveformswithReferences in waveformsOfPqz)
                    {
                        bool isWaveformBlockWithReferenceFound = false;
                        int sampleRate = 0;
                        uint cycle;
                        double freq = 0;
                        int counter = 0;
                        List<PQDIFOneChannelInstanceWithInfo> referenceChannels = GetRefrenseChannel(waveformswithReferences.Value);
                        if (referenceChannels.Count > 0)
                        {
                            while (counter < referenceChannels.Count && !isWaveformBlockWithReferenceFound)
                            {
                                PQDIFOneChannelInstanceWithInfo channel = referenceChannels[counter];
                                GetFrequencyAndSampleRate(channel.Data, channel.Timestamps, out freq, out sampleRate, out cycle);
                                if (freq > 30 && freq < 75)
                                {
                                    foreach (PQDIFOneChannelInstanceWithInfo waveformAndRefrence in waveformswithReferences.Value)
                                    {
                                        waveformAndRefrence.SampleRate = sampleRate;
                                        waveformAndRefrence.NumberOfCycles = cycle;
                                        waveformAndRefrence.FrequencyNominal = freq;
                                        // Instances with exactly one parameter get a sync interval
                                        // from the samples per cycle. The listed powers of two
                                        // from 16 to 1024 map to their fixed intervals. Any other
                                        // rate gets 1 / (sampleRate * freq); for example, 200
                                        // samples at 50 gives 0.0001.
                                        if (waveformAndRefrence.ParameterAndValue.Count == 1)
                                        {
                                            MeasurementParameterAndValues mpv = waveformAndRefrence.ParameterAndValue.First();
                                            switch (sampleRate)
                                            {
                                                case 16:
                                                    {
                                                        mpv.MeasurementParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS16PC);
                                                    }
                                                    break;
                                                case 32:
                                                    {
                                                        mpv.MeasurementParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS32PC);
                                                    }
                                                    break;
                                                case 64:
                                                    {
                                                        mpv.MeasurementParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS64PC);
                                                    }
                                                    break;
                                                case 128:
                                                    {
                                                        mpv.MeasurementParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS128PC);
                                                    }
                                                    break;
                                                case 256:
                                                    {
                                                        mpv.MeasurementParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS256PC);
                                                    }
                                                    break;
                                                case 512:
                                                    {
                                                        mpv.MeasurementParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS512PC);
                                                    }
                                                    break;
                                                case 1024:
                                                    {
                                                        mpv.MeasurementParameter.SyncInterval = new SyncInterval(IntervalSynchronized.IS1024PC);
                                                    }
                                                    break;
                                                default:
                                                    mpv.MeasurementParameter.SyncInterval = new SyncInterval((1d / (sampleRate * freq)));
                                                    break;
                                            }
                                        }
                                    }
                                    isWaveformBlockWithReferenceFound = true;
                                }
                                counter++;
                            }

                            // The block's end is cut to a whole number of cycles. With 1000 stamps
                            // and 256 samples per cycle, the cut is at index 1000 - 232 - 1 = 767.
                            // If no channel had a frequency in range, sampleRate is 0 here and the
                            // block's times are left as they are.
                            if (sampleRate != 0)
                            {
                                int cutIndex = referenceChannels[0].Timestamps.Count - (referenceChannels[0].Timestamps.Count % sampleRate) - 1;
                                // The record and its first chunk take the same span, from the
                                // first stamp to the cut stamp. The stamps come from the first
                                // channel in the reference list, which need not be the channel
                                // that supplied the frequency.
                                baseRecordDic[waveformswithReferences.Key].StartTime = referenceChannels[0].Timestamps.First();
                                baseRecordDic[waveformswithReferences.Key].EndTime = referenceChannels[0].Timestamps[cutIndex];
                                baseRecordDic[waveformswithReferences.Key].Chunks.First().StartTime = referenceChannels[0].Timestamps.First();
                                baseRecordDic[waveformswithReferences.Key].Chunks.First().EndTime = referenceChannels[0].Timestamps[cutIndex];
                            }
                        }
                    }
                    #endregion
                    #region add Custum Parameters Groups
                    // This second pass over the observation's channels builds configurations and
                    // fills each instance's BaseData. Magnitude-duration channels are left to the
                    // event pass.
                    foreach (PQDIFOneChannelInstanceWithInfo pqdifChanelInstance in allChannelInstances)
                    {
                        if (pqdifChanelInstance.ChannelDefinition.QuantityTypeID != QuantityTypeTag.ID_QT_MAGDURTIME)
                        {
                            ConfigurationParameterAndValueContainer conf = pqdifChanelInstance.Configurations;
                            MeasurementParameterBase measParam = null;
                            // measParam is the instance's first parameter, or null. It is passed
                            // to TryGetTagAndChannelNumberFromIdentifier, which returns the
                            // channel numbers, feeders, tags and channel types used for
                            // configuration.
                            if (pqdifChanelInstance.ParameterAndValue != null
                                && pqdifChanelInstance.ParameterAndValue.Count > 0
                                && pqdifChanelInstance.ParameterAndValue.First() != null)
                            {
                                measParam = pqdifChanelInstance.ParameterAndValue.First().MeasurementParameter;
                            }
                            bool isResponseBaseDataAdded = false;
                            // Entry k - 1 belongs to series k, and null entries for status or
                            // unreadable series are skipped. An exception on one series is
                            // swallowed so the remaining series still run.
                            for (int k = 1; k < pqdifChanelInstance.ChannelInstance.ElmementSeriesInstaces.Count; k++)
                            {
                                try
                                {
                                    if (pqdifChanelInstance.ParameterAndValue[k - 1] != null)
                                    {
                                        // For a response channel, all of the instance's entries
                                        // are copied to BaseData once, and the flag prevents a
                                        // second copy. Then each feeder not yet in
                                        // feedersOfCurrentsAndVoltages gets a configuration in the
                                        // shared container, with nominal 5 for current tags and
                                        // DEFAULT_NOMINAL_VOLTAGE otherwise.
                                        if (pqdifChanelInstance.ChannelDefinition.QuantityTypeID == QuantityTypeTag.ID_QT_RESPONSE)
                                        {
                                            for (int i = 0; !isResponseBaseDataAdded && i < pqdifChanelInstance.ParameterAndValue.Count; i++)
                                            {
                                                pqdifChanelInstance.BaseData.Add(pqdifChanelInstance.ParameterAndValue[i]);
                                            }
                                            isResponseBaseDataAdded = true;
                                            if (TryGetTagAndChannelNumberFromIdentifier(pqdifChanelInstance.ChannelDefinition.Phase.Value, pqdifChanelInstance.ChannelDefinition.QuantityMeasured.Value, measParam, out List<uint> channelNumberList, out List<uint> feederNumber, out List<TagConfigEnum> tag, out List<ChannelTypeEnum> channelType))
                                            {
                                                for (int i = 0; i < feederNumber.Count; i++)
                                                {
                                                    if (!feedersOfCurrentsAndVoltages.Contains(feederNumber[i]))
                                                    {
                                                        double nominal = DEFAULT_NOMINAL_VOLTAGE;
                                                        if (IsCurrentPhase(tag[i]))
                                                        {
                                                            nominal = 5;
                                                        }
                                                        BuildCurrentVoltageConfiguration(ref confParamValContainer, channelNumberList[i], 1, feederNumber[i], tag[i], channelType[i], nominal);
                                                        feedersOfCurrentsAndVoltages.Add(feederNumber[i]);
                                                    }

                                                }
                                            }
                                        }
                                        else if (pqdifChanelInstance.ChannelDefinition.QuantityTypeID != QuantityTypeTag.ID_QT_MAGDURTIME && pqdifChanelInstance.ParameterAndValue[k - 1].MeasurementParameter is StandardMeasurementParameter && ((StandardMeasurementParameter)pqdifChanelInstance.ParameterAndValue[k - 1].MeasurementParameter).Group == FENROBEX.Data.Measurements.Enums.Group.CUSTOM
                                           && pqdifChanelInstance.ParameterAndValue[k - 1].MeasurementValues.Count > MIN_NUMBER_FOR_SAMPLE_WAVEFORM
                                           && pqdifChanelInstance.ChannelDefinition.Phase != PhaseID.ID_PHASE_NONE && pqdifChanelInstance.FrequencyNominal != 0)
                                        {
                                            // This branch covers sampled CUSTOM-group series on a
                                            // phased channel with a frequency found in the
                                            // sample-rate pass. They become harmonic channels in
                                            // the block's waveform record, and their
                                            // configurations go to the block's own container, not
                                            // the shared one.
                                            pqdifChanelInstance.BaseData.Add(pqdifChanelInstance.ParameterAndValue[k - 1]);
                                            try
                                            {
                                                // The monitor's nominal frequency replaces the
                                                // frequency found from the samples when it is set
                                                // and non-zero.
                                                if (mReocrd != null && !double.IsNaN(mReocrd.NominalFrequency) && mReocrd.NominalFrequency != 0)
                                                {
                                                    pqdifChanelInstance.FrequencyNominal = mReocrd.NominalFrequency;
                                                }
                                                // BuildChannelHarmonics works on the sample data
                                                // stored in the first pass. A null result leaves the
                                                // channel out of the waveform record, although the
                                                // series stays in BaseData.
                                                ChannelHarmonicsAverage chunkHarmonic = BuildChannelHarmonics(pqdifChanelInstance.Data, pqdifChanelInstance.FrequencyNominal, pqdifChanelInstance.SampleRate, out float val, out double nominal);
                                                if (chunkHarmonic != null)
                                                {
                                                    // The frequency channel is added once per chunk by
                                                    // the block's first waveform channel, together with
                                                    // its frequency configuration and the chunk's cycle
                                                    // count. Setting isWaveformInRecord stops the
                                                    // default nominal-frequency entry at the end of this
                                                    // observation.
                                                    if (!pqdifChanelInstance.Chunk.ChannelBaseDataContainer.IsChannelExist(FREQUENCY_CHANNEL))
                                                    {
                                                        BuildFrequencyConfigurations(ref conf, pqdifChanelInstance.FrequencyNominal);
                                                        isWaveformInRecord = true;
                                                        ChannelSimpleAnalogue32 waveformFrequency = BuildFrequencyChannel(pqdifChanelInstance.NumberOfCycles, pqdifChanelInstance.FrequencyNominal, pqdifChanelInstance.Chunk.Duration);
                                                        pqdifChanelInstance.Chunk.ChannelBaseDataContainer.AddChannel(FREQUENCY_CHANNEL, Guid.Empty, waveformFrequency);
                                                        pqdifChanelInstance.Chunk.NumOfCycles = pqdifChanelInstance.NumberOfCycles;
                                                    }
                                                    // The configured nominal is the series definition's
                                                    // nominal quantity if set, else the channel
                                                    // instance's nominal, else the value returned by
                                                    // BuildChannelHarmonics.
                                                    if (!double.IsNaN(pqdifChanelInstance.ChannelDefinition.SeriesDefinitions[k].SeriesNominalQuantity))
                                                        nominal = pqdifChanelInstance.ChannelDefinition.SeriesDefinitions[k].SeriesNominalQuantity;
                                                    else if (!double.IsNaN(pqdifChanelInstance.ChannelInstance.Nominal))
                                                        nominal = pqdifChanelInstance.ChannelInstance.Nominal;
                                                    TryGetTagAndChannelNumberFromIdentifier(pqdifChanelInstance.ChannelDefinition.Phase.Value, pqdifChanelInstance.ChannelDefinition.QuantityMeasured.Value, measParam, out List<uint> channelNumberList, out List<uint> channelId, out List<TagConfigEnum> tag, out List<ChannelTypeEnum> channelType);
                                                    // Each returned channel number gets a voltage or
                                                    // current configuration with scale 1, and the same
                                                    // harmonic chunk object is added under that channel
                                                    // number.
                                                    for (int i = 0; i < channelId.Count; i++)
                                                    {
                                                        val = 1;
                                                        BuildCurrentVoltageConfiguration(ref conf, channelNumberList[i], val, channelId[i], tag[i], channelType[i], nominal);
                                                        pqdifChanelInstance.Chunk.ChannelBaseDataContainer.AddChannel(channelNumberList[i], Guid.Empty, chunkHarmonic);
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                        else
                                        {
                                            // Upp parameters are relabelled as CUSTOM before being
                                            // added to BaseData.
                                            if (pqdifChanelInstance.ParameterAndValue[k - 1].MeasurementParameter is StandardMeasurementParameter &&
                                                 ((StandardMeasurementParameter)pqdifChanelInstance.ParameterAndValue[k - 1].MeasurementParameter).Group == FENROBEX.Data.Measurements.Enums.Group.Upp)
                                            {
                                                ((StandardMeasurementParameter)pqdifChanelInstance.ParameterAndValue[k - 1].MeasurementParameter).Group = FENROBEX.Data.Measurements.Enums.Group.CUSTOM;
                                            }
                                            pqdifChanelInstance.BaseData.Add(pqdifChanelInstance.ParameterAndValue[k - 1]);
                                            // A frequency series sets the nominal frequency in the
                                            // shared container. The value comes from the monitor
                                            // when set, else from series 0's base quantity when
                                            // set, else from the average of the measured values.
                                            // FREQUENCY_CHANNEL is then marked as configured.
                                            if (pqdifChanelInstance.ParameterAndValue[k - 1].MeasurementParameter.GroupCode.ToUpper().Equals("FREQ"))
                                            {
                                                double value;
                                                if (mReocrd != null && mReocrd.NominalFrequency != 0 && !double.IsNaN(mReocrd.NominalFrequency))
                                                {
                                                    value = mReocrd.NominalFrequency;
                                                }
                                                else if (pqdifChanelInstance.ChannelInstance.ElmementSeriesInstaces.Count > 0 && !double.IsNaN(pqdifChanelInstance.ChannelInstance.ElmementSeriesInstaces[0].SeriesBaseQuantity) && pqdifChanelInstance.ChannelInstance.ElmementSeriesInstaces[0].SeriesBaseQuantity != 0)
                                                {
                                                    value = pqdifChanelInstance.ChannelInstance.ElmementSeriesInstaces[0].SeriesBaseQuantity;
                                                }
                                                else
                                                {
                                                    value = BuildAvg(pqdifChanelInstance.ParameterAndValue[k - 1].MeasurementValues);
                                                }
                                                BuildFrequencyConfigurations(ref confParamValContainer, value);
                                                isWaveformInRecord = true;
                                                feedersOfCurrentsAndVoltages.Add(FREQUENCY_CHANNEL);
                                            }
                                            else
                                            {
                                                // Other series configure each feeder once in the
                                                // shared container, with the same nominals as for
                                                // response channels.
                                                if (TryGetTagAndChannelNumberFromIdentifier(pqdifChanelInstance.ChannelDefinition.Phase.Value, pqdifChanelInstance.ChannelDefinition.QuantityMeasured, measParam, out List<uint> channelNumberList, out List<uint> feederNumber, out List<TagConfigEnum> tag, out List<ChannelTypeEnum> channelType))
                                                {
                                                    for (int i = 0; i < feederNumber.Count; i++)
                                                    {
                                                        if (!feedersOfCurrentsAndVoltages.Contains(feederNumber[i]))
                                                        {
                                                            double nominal = DEFAULT_NOMINAL_VOLTAGE;
                                                            if (IsCurrentPhase(tag[i]))
                                                            {
                                                                nominal = 5;
                                                            }
                                                            BuildCurrentVoltageConfiguration(ref confParamValContainer, channelNumberList[i], 1, feederNumber[i], tag[i], channelType[i], nominal);
                                                            feedersOfCurrentsAndVoltages.Add(feederNumber[i]);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                    }
                    #endregion
                    // If this observation added no frequency configuration, the shared container
                    // gets a STD_NOMINAL_FREQUENCY entry. It uses the monitor's value when
                    // non-zero, else DEFAULT_NOMINAL_FREQUENCY.
                    if (!isWaveformInRecord)
                    {
                        double freqNominal = DEFAULT_NOMINAL_FREQUENCY;
                        if (mReocrd != null && mReocrd.NominalFrequency != 0)
                        {
                            freqNominal = mReocrd.NominalFrequency;
                        }
                        StandardConfiguration nominalFreq = new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL8);
                        FENROBEXValue<double> baseVal = new FENROBEXValue<double>(freqNominal, FENROBEXType.REAL8);
                        confParamValContainer.Add(nominalFreq, baseVal);
                    }
                }
            }


            #region allowEmptyConfigurations
            // Indexes to remove are gathered during the scan and sorted before removal, so the scan's
            // indexes stay valid. An index can be added twice, once through item.Item1 and once
            // directly, and that would remove a wrong record.
            List<int> recordForRemove = new List<int>();
            // ec collects events, bpqzWaveformList holds waveform records kept so far, and
            // configurationList holds kept configuration records with their container index.
            EventsContainer ec = new EventsContainer();
            List<BasePQZRecord> bpqzWaveformList = new List<BasePQZRecord>();
            List<Tuple<int, BaseConfigurationRecord>> configurationList = new List<Tuple<int, BaseConfigurationRecord>>();
            // Records are visited in container order, so each record is compared only with earlier
            // records that were kept.
            for (int i = 0; i < fenrobexContainer.RecordsCount; i++)
            {
                FENROBEXRecordBase r = fenrobexContainer.GetRecord(i);
                BasePQZRecord bpqz = r as BasePQZRecord;
                if (bpqz != null)
                {
                    bool isFoundOverAppingBlock = false;
                    // A waveform record whose first chunk has no channels is removed. This is the
                    // case for blocks where no harmonic channel was built.
                    if (bpqz.Chunks.First().ChannelBaseDataContainer.NumOfChannels == 0)
                    {
                        recordForRemove.Add(i);
                        continue;
                    }
                    ReadRecordStatus readStatus = null;
                    // FragmentChunk splits the single chunk, and the resulting chunk list replaces
                    // the original before comparison.
                    bpqz.Chunks = bpqz.Chunks.First().FragmentChunk(ref readStatus);
                    if (bpqzWaveformList.Count > 0)
                    {
                        foreach (BasePQZRecord bpqzWaveform in bpqzWaveformList)
                        {
                            // Two waveform records are merged when both their starts and their
                            // ends are less than 20 ms apart and their chunk counts match. In each
                            // chunk pair with equal cycle counts, channels missing from the kept
                            // record are copied over, and this record is queued for removal.
                            // Channel ids already present are not overwritten.
                            if (Math.Abs((bpqzWaveform.StartTime - bpqz.StartTime).TotalMilliseconds) < 20)
                            {
                                if (Math.Abs((bpqzWaveform.EndTime - bpqz.EndTime).TotalMilliseconds) < 20 && bpqzWaveform.Chunks.Count == bpqz.Chunks.Count)
                                {
                                    for (int j = 0; j < bpqzWaveform.Chunks.Count; j++)
                                    {
                                        if (bpqzWaveform.Chunks[j].NumOfCycles == bpqz.Chunks[j].NumOfCycles)
                                        {
                                            foreach (var channelAndIndex in bpqz.Chunks[j].ChannelBaseDataContainer.GetChannelsDataAndIndexes())
                                            {
                                                if (!bpqzWaveform.Chunks[j].ChannelBaseDataContainer.IsChannelExist(channelAndIndex.Key.Item1))
                                                {

                                                    bpqzWaveform.Chunks[j].ChannelBaseDataContainer.AddChannel(channelAndIndex.Key.Item1, channelAndIndex.Key.Item2, channelAndIndex.Value);
                                                }
                                            }
                                        }
                                    }
                                    recordForRemove.Add(i);
                                    isFoundOverAppingBlock = true;
                                }
                            }

                        }
                    }
                    if (!isFoundOverAppingBlock)
                    {
                        bpqzWaveformList.Add(bpqz);
                    }
                }
                else
                {
                    BaseConfigurationRecord baseConfigurationRecord = r as BaseConfigurationRecord;
                    if (baseConfigurationRecord != null)
                    {
                        bool isOverlaping = false;
                        // A configuration record whose first container is empty is removed.
                        // outputRecord is not in the container yet, so it is never checked here.
                        if (baseConfigurationRecord.TimeToConfigurationContainerDictionary.First().Value.Count == 0)
                        {
                            recordForRemove.Add(i);
                            continue;
                        }
                        if (configurationList.Count > 0)
                        {

                            foreach (Tuple<int, BaseConfigurationRecord> item in configurationList)
                            {
                                // Records whose first keys are less than 20 ms apart are treated
                                // as one moment. If only one of the two holds current
                                // configurations only, that one is merged into the other by
                                // MergeConfigurationsAndChangeFeederIDAndTopology and queued for
                                // removal. When both are of the same kind, the new record stays in
                                // the container but is neither added to the kept list nor passed
                                // to ChangeTopology.
                                PQZTimeSpan difTimeBetweenStart = baseConfigurationRecord.TimeToConfigurationContainerDictionary.First().Key - item.Item2.TimeToConfigurationContainerDictionary.First().Key;
                                if (Math.Abs(difTimeBetweenStart.TotalMilliseconds) < 20)
                                {
                                    if (IsOnlyCurrentConfigurations(baseConfigurationRecord.TimeToConfigurationContainerDictionary.First().Value))
                                    {
                                        if (!IsOnlyCurrentConfigurations(item.Item2.TimeToConfigurationContainerDictionary.First().Value))
                                        {
                                            MergeConfigurationsAndChangeFeederIDAndTopology(baseConfigurationRecord.TimeToConfigurationContainerDictionary.First().Value, item.Item2.TimeToConfigurationContainerDictionary.First().Value);
                                            recordForRemove.Add(i);
                                            isOverlaping = true;
                                            // continue moves on to the next kept record, so a
                                            // current-only record can be merged into more than one
                                            // record.
                                            continue;
                                        }
                                    }
                                    if (!IsOnlyCurrentConfigurations(baseConfigurationRecord.TimeToConfigurationContainerDictionary.First().Value))
                                    {
                                        if (IsOnlyCurrentConfigurations(item.Item2.TimeToConfigurationContainerDictionary.First().Value))
                                        {
                                            MergeConfigurationsAndChangeFeederIDAndTopology(item.Item2.TimeToConfigurationContainerDictionary.First().Value, baseConfigurationRecord.TimeToConfigurationContainerDictionary.First().Value);
                                            // Here the earlier kept record is the current-only
                                            // one. Its configurations go into the new record and
                                            // the earlier record's index is queued; the new record
                                            // is still not added to the kept list.
                                            recordForRemove.Add(item.Item1);
                                        }
                                    }
                                    isOverlaping = true;
                                }
                            }
                        }
                        if (!isOverlaping)
                        {
                            // Only records with no match near their start get the monitor topology
                            // applied here. The shared container gets it separately at the end.
                            ChangeTopology(baseConfigurationRecord.TimeToConfigurationContainerDictionary.First().Value, isTopologySetInThePQZProgram, topology, ref recordInfo);
                            configurationList.Add(new Tuple<int, BaseConfigurationRecord>(i, baseConfigurationRecord));
                        }
                    }
                    else
                    {
                        BaseDataRecord dataRecord = r as BaseDataRecord;
                        // Data records are trimmed so the stamp count equals the first parameter's
                        // value count. With more stamps, trailing stamps are dropped; for example,
                        // 103 stamps and 100 values loses three stamps. With more values, each
                        // round drops the last value of every parameter until the first parameter
                        // matches, so the other parameters shrink by the same number whatever
                        // their own length.
                        if (dataRecord != null && dataRecord.MeasurementContainer.Count > 0)
                        {
                            //if there is a custom parameter or something that with the wrong length 
                            if (dataRecord.DataTimeStamps.Count != dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().First().MeasurementValues.Count)
                            {
                                if (dataRecord.DataTimeStamps.Count > dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().First().MeasurementValues.Count)
                                {
                                    while (dataRecord.DataTimeStamps.Count != dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().First().MeasurementValues.Count)
                                    {
                                        dataRecord.DataTimeStamps.RemoveAt(dataRecord.DataTimeStamps.Count - 1);
                                    }
                                }
                                else
                                {
                                    while (dataRecord.DataTimeStamps.Count != dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().First().MeasurementValues.Count)
                                    {
                                        foreach (MeasurementParameterAndValues item in dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues())
                                        {
                                            item.MeasurementValues.RemoveAt(item.MeasurementValues.Count - 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            recordForRemove.Sort();
            int removedIndex = 0;
            // The indexes are sorted, and each removal shifts later records down by one, so the
            // k-th removal subtracts k. For example, queued indexes 2, 5 and 7 remove positions 2,
            // 4 and 5.
            foreach (int removeIndex in recordForRemove)
            {
                fenrobexContainer.RemoveRecord(removeIndex - removedIndex);
                removedIndex++;
            }
            #endregion

            // Any exception in the event pass is swallowed, and events gathered before it are
            // still added below.
            try
            {
                // Events come only from the first data source, and only from its last observation
                // record, whichever observation the loop above processed.
                if (pqdifRecord != null && pqdifRecord.DataSourceRecords != null && pqdifRecord.DataSourceRecords.Count > 0)
                {
                    var dataSource = pqdifRecord.DataSourceRecords.FirstOrDefault();
                    // The search continues only when that source defines at least one
                    // magnitude-duration channel.
                    var channelDefinition = dataSource.ChannelDefinitions.Where(x => x.QuantityTypeID == QuantityTypeTag.ID_QT_MAGDURTIME).ToList();
                    if (channelDefinition != null && channelDefinition.Count > 0 && dataSource != null && dataSource.ChannelDefinitions.Count > 0 && dataSource.InnerDataSourceDataAndInfo != null)
                    {
                        var observationRecord = dataSource.InnerDataSourceDataAndInfo.LastOrDefault(x => x is FENROBEX.PQDif.Common.Public.PQDIFObservationRecord) as PQDIFObservationRecord;
                        if (observationRecord != null && observationRecord.ChannelInstancesCollection != null && observationRecord.ChannelInstancesCollection.Count > 0)
                        {
                            for (int i = 0; i < observationRecord.ChannelInstancesCollection.Count; i++)
                            {
                                var cd = dataSource.ChannelDefinitions[(int)observationRecord.ChannelInstancesCollection[i].ChannelDefnIdx];
                                if (cd.QuantityTypeID == QuantityTypeTag.ID_QT_MAGDURTIME)
                                {
                                    double value = 0;
                                    double relativeTime = 0;
                                    double duration = 0;
                                    double nominalVoltage = DEFAULT_NOMINAL_VOLTAGE;
                                    bool isSWEL = false;
                                    bool isSAG = false;
                                    bool isDUR = false;
                                    bool isPQDIFV4 = false;
                                    bool isHaveNominalVoltage = false;
                                    double nominalFreq = DEFAULT_NOMINAL_FREQUENCY;
                                    // Only definitions with exactly three series are read. Fewer
                                    // are skipped, and more leave the channel without an event.
                                    if (cd.SeriesDefinitions != null && cd.SeriesDefinitions.Count < 3)
                                    {
                                        continue;
                                    }
                                    else if (cd.SeriesDefinitions.Count == 3)
                                    {
                                        // The flags come from the series definitions. RMS clears
                                        // both rapid-change flags, delta Umax sets isSAG and delta
                                        // Uss sets isSWEL, with a later series overriding an
                                        // earlier one. A value series in percent sets isPQDIFV4, a
                                        // duration series in cycles sets isDUR, and any non-NaN
                                        // nominal quantity replaces the default nominal voltage.
                                        foreach (var sd in cd.SeriesDefinitions)
                                        {
                                            if (sd.QuantityCharacteristicID == QuantityCharacteristicsTag.ID_QC_RMS)
                                            {
                                                isSWEL = false;
                                                isSAG = false;
                                            }
                                            else if (sd.QuantityCharacteristicID == QuantityCharacteristicsTag.ID_QC_RVC_DELTA_UMAX)
                                            {
                                                isSAG = true;
                                                isSWEL = false;
                                            }
                                            else if (sd.QuantityCharacteristicID == QuantityCharacteristicsTag.ID_QC_RVC_DELTA_USS)
                                            {
                                                isSAG = false;
                                                isSWEL = true;
                                            }

                                            if (!double.IsNaN(sd.SeriesNominalQuantity))
                                            {
                                                nominalVoltage = sd.SeriesNominalQuantity;
                                                isHaveNominalVoltage = true;
                                            }
                                            if (sd.ValueTypeID == SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL)
                                            {
                                                if (sd.QuantityUnits == QuantityUnitsID.ID_QU_PERCENT)
                                                {
                                                    isPQDIFV4 = true;
                                                }
                                            }
                                            if (sd.ValueTypeID == SeriesValueTypeID.ID_SERIES_VALUE_TYPE_DURATION)
                                            {
                                                if (sd.QuantityUnits == QuantityUnitsID.ID_QU_CYCLES)
                                                {
                                                    isDUR = true;
                                                }
                                            }
                                        }
                                        var channelInstance = observationRecord.ChannelInstancesCollection[i];
                                        if (channelInstance.ElmementSeriesInstaces != null && channelInstance.ElmementSeriesInstaces.Count > 0)
                                        {
                                            for (int j = 0; j < channelInstance.ElmementSeriesInstaces.Count; j++)
                                            {
                                                var valueType = dataSource.ChannelDefinitions[(int)observationRecord.ChannelInstancesCollection[i].ChannelDefnIdx].SeriesDefinitions[j].ValueTypeID;

                                                if (valueType.HasValue)
                                                {
                                                    switch (valueType.Value)
                                                    {
                                                        case SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL:
                                                            {
                                                                var val = channelInstance.ElmementSeriesInstaces[j].SeriesValues.FirstOrDefault() as FENROBEXValue<double>;
                                                                if (val == null)
                                                                {
                                                                    continue;
                                                                }
                                                                value = val.Value;
                                                            }
                                                            break;
                                                        case SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TIME:
                                                            {
                                                                var rt = channelInstance.ElmementSeriesInstaces[j].SeriesValues.FirstOrDefault() as FENROBEXValue<double>;

                                                                if (rt == null || pqdifRecord.ContainerRecord.Copyright.Contains(QUALITROL_NAME))
                                                                {
                                                                    continue;
                                                                }
                                                                relativeTime = rt.Value;
                                                            }
                                                            break;
                                                        case SeriesValueTypeID.ID_SERIES_VALUE_TYPE_DURATION:
                                                            {
                                                                var dur = channelInstance.ElmementSeriesInstaces[j].SeriesValues.FirstOrDefault() as FENROBEXValue<double>;
                                                                if (dur != null)
                                                                {
                                                                    duration = dur.Value;
                                                                }
                                                            }
                                                            break;
                                                        default:
                                                            continue;
                                                    }
                                                }
                                            }
                                            // nominalFreq is taken from the instance's frequency
                                            // value when that is not NaN. It is used only to
                                            // choose the cycle divisor below.
                                            if (!double.IsNaN(channelInstance.FrequencyHarmonicValue))
                                            {
                                                nominalFreq = channelInstance.FrequencyHarmonicValue;
                                            }

                                            var CurrentPhase = PQDIFPhaseToEventPhase(dataSource.ChannelDefinitions[(int)observationRecord.ChannelInstancesCollection[i].ChannelDefnIdx].Phase.ToString());
                                            EventBase pqev = null;
                                            EventClass eventClass = EventClass.NoInterruption;
                                            // Without percent units, the magnitude is the value as
                                            // a percent of the nominal voltage; for example, 207
                                            // on a nominal of 230 gives 90. With isPQDIFV4 the
                                            // value is already a percent and is used as it is.
                                            float RMSMagnitude = (float)((float)value / nominalVoltage) * 100;
                                            if (isPQDIFV4)
                                            {
                                                RMSMagnitude = (float)value;
                                            }
                                            byte sevirity;
                                            try
                                            {
                                                // Severity is computed from the magnitude and from
                                                // the duration as read, before the conversion from
                                                // cycles below. If CalculateSevirity throws,
                                                // severity 1 is used.
                                                sevirity = PQEvent.CalculateSevirity(PQZTimeSpan.FromSeconds(duration), RMSMagnitude, null);
                                            }
                                            catch (Exception)
                                            {
                                                sevirity = 1;
                                            }
                                            // The rapid-voltage-change flags take precedence.
                                            // Otherwise a value above the nominal voltage is a
                                            // swell and a value below it is a dip; a value equal
                                            // to it stays NoInterruption and produces no event.
                                            // For percent values the thresholds decide instead:
                                            // above FREQ_MULTIPLY_FACTOR is a swell, above 5 is a
                                            // dip, and anything else is a momentary interruption.
                                            if (isSAG)
                                            {
                                                eventClass = EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_UMAX;
                                            }
                                            else if (isSWEL)
                                            {
                                                eventClass = EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_USS;
                                            }
                                            else
                                            {
                                                if (value > nominalVoltage)
                                                {
                                                    eventClass = EventClass.EVENT_CLASSIFICATION_SWELL;
                                                }
                                                else if (value < nominalVoltage)
                                                {
                                                    eventClass = EventClass.EVENT_CLASSIFICATION_DIP;
                                                }
                                                if (isPQDIFV4)
                                                {
                                                    if (value > FREQ_MULTIPLY_FACTOR)
                                                    {
                                                        eventClass = EventClass.EVENT_CLASSIFICATION_SWELL;
                                                    }
                                                    else if (value > 5)
                                                    {
                                                        eventClass = EventClass.EVENT_CLASSIFICATION_DIP;
                                                    }
                                                    else
                                                    {
                                                        eventClass = EventClass.MomentryInteruption;
                                                    }
                                                }
                                            }
                                            // Durations in cycles are turned into seconds. They
                                            // are divided by 60 when the instance frequency is
                                            // above DEFAULT_NOMINAL_FREQUENCY, and by
                                            // DEFAULT_NOMINAL_FREQUENCY otherwise; for example, 30
                                            // cycles in the first case gives 0.5 seconds.
                                            if (isDUR)
                                            {
                                                if (nominalFreq > DEFAULT_NOMINAL_FREQUENCY)
                                                {
                                                    duration /= 60;//pqdif file save the duration as a part of cycle,  
                                                }
                                                else
                                                {
                                                    duration /= DEFAULT_NOMINAL_FREQUENCY;
                                                }
                                                //pqz save the duration as seconds//
                                            }
                                            if (eventClass != EventClass.NoInterruption)
                                            {
                                                // The feeder id is the phase's channel number from
                                                // ConvertPhaseIDToChannelNumber, or 0 when the
                                                // definition has no phase.
                                                int currentPhase = 0;
                                                if (dataSource.ChannelDefinitions[(int)observationRecord.ChannelInstancesCollection[i].ChannelDefnIdx].Phase.HasValue)
                                                {
                                                    currentPhase = ConvertPhaseIDToChannelNumber(dataSource.ChannelDefinitions[(int)observationRecord.ChannelInstancesCollection[i].ChannelDefnIdx].Phase.Value);
                                                }
                                                // The event starts relativeTime seconds after the
                                                // observation start and ends duration seconds later.
                                                // For example, a start at 1.5 s with a 0.2 s
                                                // duration ends at 1.7 s.
                                                var startDt = observationRecord.TimeStart;
                                                startDt = startDt.AddSeconds(relativeTime);
                                                PQZDateTime startTime = new PQZDateTime(startDt.TicksTelroLor);
                                                startDt = observationRecord.TimeStart;
                                                startDt = startDt.AddSeconds(relativeTime + duration);
                                                PQZDateTime endTime = new PQZDateTime(startDt.TicksTelroLor);
                                                PQZTimeSpan duration2 = PQZTimeSpan.FromSeconds(duration);
                                                PQZTimeSpan durationPQZTime = new PQZTimeSpan(duration2.TicksTelroLor);
                                                EventClass pqdiffventType = eventClass;
                                                byte sevirityEvent = sevirity;
                                                int currentNum = 1;
                                                int voltageNum = 1;
                                                // The current magnitude is the raw value and the
                                                // voltage magnitude is the percent; voltage id 0 and
                                                // current id 1 are fixed.
                                                float rmsCurrentMagnitude = (float)value;
                                                float rmsVoltageMagnitude = RMSMagnitude;
                                                List<int> feederId = new List<int>() { currentPhase };
                                                List<uint> voltageId = new List<uint>() { 0 };
                                                List<uint> currnetId = new List<uint>() { 1 };
                                                EventPhases phase = new EventPhases(new HashSet<EventsPhasesEnum>() { CurrentPhase });
                                                pqev = new PQEvent(startTime, endTime, durationPQZTime, pqdiffventType, sevirityEvent, (byte)currentNum, voltageNum, rmsCurrentMagnitude, rmsVoltageMagnitude, feederId, voltageId, currnetId, phase, string.Empty);
                                                // For percent values when no series gave a nominal
                                                // quantity, the event is rebuilt with the same
                                                // times, class and severity but a NaN current
                                                // magnitude, so the raw percent is not reported as a
                                                // current magnitude.
                                                if (isPQDIFV4 && !isHaveNominalVoltage)
                                                {
                                                    startDt = observationRecord.TimeStart;
                                                    startDt = startDt.AddSeconds(relativeTime);
                                                    PQZDateTime startTime2 = new PQZDateTime(startDt.TicksTelroLor);
                                                    startDt = observationRecord.TimeStart;
                                                    startDt = startDt.AddSeconds(relativeTime + duration);
                                                    PQZDateTime endTime2 = new PQZDateTime(startDt.TicksTelroLor);
                                                    PQZTimeSpan duration3 = PQZTimeSpan.FromSeconds(duration);
                                                    PQZTimeSpan durationPQZTime2 = new PQZTimeSpan(duration3.TicksTelroLor);
                                                    EventClass pqdiffventType2 = eventClass;
                                                    byte sevirityEvent2 = sevirity;
                                                    int currentNum2 = 1;
                                                    int voltageNum2 = 1;
                                                    float rmsCurrentMagnitude2 = float.NaN;
                                                    float rmsVoltageMagnitude2 = RMSMagnitude;
                                                    List<int> feederId2 = new List<int>() { currentPhase };
                                                    List<uint> voltageId2 = new List<uint>() { 0 };
                                                    List<uint> currnetId2 = new List<uint>() { 1 };
                                                    EventPhases phase2 = new EventPhases(new HashSet<EventsPhasesEnum>() { CurrentPhase });
                                                    pqev = new PQEvent(startTime2, endTime2, durationPQZTime2, pqdiffventType2, sevirityEvent2, (byte)currentNum2, voltageNum2, rmsCurrentMagnitude2, rmsVoltageMagnitude2, feederId2, voltageId2, currnetId2, phase2, string.Empty);
                                                }
                                            }
                                            if (pqev != null)
                                            {
                                                ec.AddEvent(pqev);
                                            }


                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
            // All events of the record go into one events record, appended after the data,
            // configuration and waveform records.
            if (ec.Count > 0)
            {
                recordInfo.IsContainsEvents = true;
                fenrobexContainer.AddRecord(new EventsRecord(null, PQZStatus.OK, 0, 0, EventRequestTypeEnum.OnlyEvents, (uint)ec.Count, ec));
            }

            // The shared configuration record is added only when some feeder or frequency was
            // configured. Its topology is set first, and it is added through
            // AddRecordWithPriorityToConfigurationRecord rather than AddRecord.
            if (feedersOfCurrentsAndVoltages.Count > 0)
            {
                ChangeTopology(confParamValContainer, isTopologySetInThePQZProgram, topology, ref recordInfo);
                fenrobexContainer.AddRecordWithPriorityToConfigurationRecord(outputRecord);
            }
            return fenrobexContainer;
        }

    }
}
