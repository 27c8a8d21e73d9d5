/*
 * Converts a parsed COMTRADE configuration and sample set into a records container holding three
 * records: a configuration record, a data record with one time stamp per sample and one value list
 * per analogue and digital channel, and a waveform record whose chunks carry per-cycle channel
 * data. Channels are configured first and their scaled samples are stored. The reference frequency
 * is then estimated, and analogue samples may be resampled so each cycle spans a whole number of
 * samples before being cut into minute-aligned chunks. One ConfigurationParameterAndValueContainer
 * is filled throughout, including after it is attached to the configuration record. Instance maps
 * and flags drive feeder tags, channel numbering and topology.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.ComtradeEngine.Emuns;
using TelroLor;
using FENROBEX.PQZxml;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;

namespace FENROBEX.ComtradeEngine
{
    public partial class FENROBEXComtradeEngine
    {

        /// <summary>
        /// Returns the filled container. A failure during frequency estimation or resampling is
        /// rethrown as ErrorException with ERROR_PARSING_FILE. A failure while building one
        /// channel's configuration or its minute-chunk data only marks that channel skipped.
        /// </summary>
        private FENROBEXRecordsContainer ConvertCOMTRADEConfAndDataToRecordsContainer(COMTRADEParsedConfAndData configurationAndData)
        {

            FENROBEXRecordsContainer container = new FENROBEXRecordsContainer();

            // Stays 0 when there are neither analogue nor digital channels; it is passed to the
            // frequency estimator as the sample duration.
            double geClockInUs = 0.0;

            //Gets clock of recording
            if (configurationAndData.NumberOfAnalogueChannels > 0)
            {
                int numOfSamples = (int)configurationAndData.AnalogueSignals.First().Data.Count;
                // Sample duration is the recording span divided by the first analogue channel's
                // sample count, e.g. a 1 s span with 3200 samples gives 312.5 µs.
                geClockInUs = (double)(configurationAndData.EndTime - configurationAndData.StartTime).TotalMicroseconds / numOfSamples;
            }
            else
            {
                // Digital-only recordings take the clock from the first digital channel instead.
                if (configurationAndData.DigitalSignals.Count > 0)
                {
                    int numOfSamples = (int)configurationAndData.DigitalSignals.First().Data.Count;
                    geClockInUs = (double)(configurationAndData.EndTime - configurationAndData.StartTime).TotalMicroseconds / numOfSamples;
                }
            }

            //Create configuration paramters
            BaseConfigurationRecord configurationRecord = new BaseConfigurationRecord(null, configurationAndData.StartTime, configurationAndData.EndTime+ MARGINE_FOR_CONFIGURATION);
            // Collects every configuration for this conversion; later steps keep adding to it
            // after AddConfigurations below, and the binary-only option at the end rebuilds the
            // record's content from it.
            ConfigurationParameterAndValueContainer configurationAndValueContainer = new ConfigurationParameterAndValueContainer();
            //Add File time stamP config long
            long localUTCTicks = configurationAndData.UTCOffset.TicksTelroLor;
            // A zero UTC offset falls back to the local offset, so the stored time stamp uses the
            // UTC offset first and the local one only when UTC is zero.
            if (localUTCTicks == 0)
                localUTCTicks = configurationAndData.LocalOffset.TicksTelroLor;
            configurationAndValueContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_TIME_STAMP, localUTCTicks); 

            //Build Configurations

            //Analogue Channels
            foreach (ComtradeAnalogueSignal analogue in configurationAndData.AnalogueSignals)
            {
                try
                {
                    // Frequency channels get no per-channel configuration here because a dedicated
                    // frequency channel is configured below under FREQUENCY_CHANNNEL.
                    if (!analogue.SkipChannel && (analogue.ChannelIdentifier!=ComtradeSignalsTags.Freq&& analogue.ChannelIdentifier != ComtradeSignalsTags.Frequency))
                    {
                        analogue.BuildChannelConfiguration(ref configurationAndValueContainer);
                    }
                }
                catch
                {
                    // A channel whose configuration throws is relabelled Unknown and marked
                    // skipped; Unknown channels are later stored as custom measurement parameters
                    // rather than wave channels, and skipped channels are left out of resampling
                    // and harmonic chunk data.
                    analogue.ChannelIdentifier = ComtradeSignalsTags.Unknown;
                    analogue.SkipChannel = true;
                }

            }

            //Add Frequency channel configuration
            uint frequencyChannel = FREQUENCY_CHANNNEL;
            // Configures the frequency channel that every waveform chunk carries: vector RMS
            // aggregation, vectors on, electrical-frequency type, the FREQUENCY tag, and below it
            // the nominal frequency and a 360-degree phase-angle range.
            ChannelConfiguration channelRmsAggregationType = new ChannelConfiguration(StandardConfigurationEnum.STD_RMS_AGGREGATION_TYPE, FENROBEXType.INT1,
            frequencyChannel);
            BaseValue channelRmsAggregationTypeValue = new FENROBEXValue<byte>((byte)RmsAggregationEnum.VECTOR, FENROBEXType.INT1);
            configurationAndValueContainer.Add(channelRmsAggregationType,channelRmsAggregationTypeValue);

            ChannelConfiguration channelChannelVectorsOnOff = new ChannelConfiguration(StandardConfigurationEnum.STD_CHANNEL_VECTORS, FENROBEXType.BOOL,
            frequencyChannel);
            BaseValue channelChannelVectorsOnOffValue = new FENROBEXValue<bool>((bool)true, FENROBEXType.BOOL);
            configurationAndValueContainer.Add(channelChannelVectorsOnOff, channelChannelVectorsOnOffValue);

            ChannelConfiguration channelType = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1,
            frequencyChannel);
            BaseValue channelTypeValue = new FENROBEXValue<byte>((byte)ChannelTypeEnum.ElectricalFrequency, FENROBEXType.INT1);
            configurationAndValueContainer.Add(channelType, channelTypeValue);

            ChannelConfiguration tagsChannel = new ChannelConfiguration(StandardConfigurationEnum.STD_TAGS_LIST, FENROBEXType.INT1,
            frequencyChannel);
            BaseValue tagsChannelValue = new FENROBEXValue<string>(TagConfigEnum.FREQUENCY.ToString(), FENROBEXType.STRING);
            configurationAndValueContainer.Add(tagsChannel, tagsChannelValue);




            //Frequency
            StandardConfiguration frequencyNominal = new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL8);
            // The nominal frequency is the line frequency read from the file, not the estimate
            // computed further down.
            BaseValue frequencyNominalValue = new FENROBEXValue<double>((double)configurationAndData.Frequency, FENROBEXType.REAL8);
            configurationAndValueContainer.Add(frequencyNominal, frequencyNominalValue);

            //Phase
            ChannelConfiguration channelRmsPhaseAngle = new ChannelConfiguration(StandardConfigurationEnum.STD_RMS_PHASE_ANGLE, FENROBEXType.INT1,
            frequencyChannel);
            BaseValue channelRmsPhaseAngleValue = new FENROBEXValue<byte>((byte)FENROBEX.Data.Configurations.Enums.PhaseAngleEnum.ANGLE_360, FENROBEXType.INT1);
            configurationAndValueContainer.Add(channelRmsPhaseAngle, channelRmsPhaseAngleValue);

            //Phase Deegrees
            ChannelConfiguration channelPhaseDegrees = new ChannelConfiguration(StandardConfigurationEnum.STD_PHASE_DEGREES, FENROBEXType.UINT2,
            frequencyChannel);
            BaseValue channelPhaseDegreesValue = new FENROBEXValue<UInt16>((UInt16)frequencyChannel, FENROBEXType.UINT2);
            configurationAndValueContainer.Add(channelPhaseDegrees, channelPhaseDegreesValue);

            //Network ID
           
            if(_feederNetworkNameToID.Count>0)
            {
                // Each feeder entry adds two tag-list configurations: one keyed by its Feeder
                // value with the flag false, holding FeederName, and one keyed by its Network
                // value with the flag true, holding NetworkName.
                foreach (KeyValuePair<string, NetworkFeeder> kp in _feederNetworkNameToID)
                {
                    NetworkFeederConfiguration feederId = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_TAGS_LIST, FENROBEXType.STRING,kp.Value.Feeder,false);
                    BaseValue feederIdValue = new FENROBEXValue<string>((string)kp.Value.FeederName.ToString(), FENROBEXType.STRING);
                    configurationAndValueContainer.Add(feederId, feederIdValue);

                    NetworkFeederConfiguration networkId = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_TAGS_LIST, FENROBEXType.STRING,kp.Value.Network,true);
                    BaseValue networkIdValue = new FENROBEXValue<string>((string)kp.Value.NetworkName.ToString(), FENROBEXType.STRING);
                    configurationAndValueContainer.Add(networkId, networkIdValue);
                }
            }
            

            // The configuration is stamped at the recording start; the record itself spans to
            // EndTime plus MARGINE_FOR_CONFIGURATION.
            configurationRecord.AddConfigurations(configurationAndData.StartTime, configurationAndValueContainer);
            container.AddRecord(configurationRecord);

            string xmlStr = null;

            List<PQZDateTime> recordTimeList = new List<PQZDateTime>();
            PQZDateTime loopDatetime = configurationAndData.StartTime;
            // The step is the TicksTelroLor span divided by the data file's sample count, e.g. a
            // span of 10,000,000 over 4000 samples gives 2500; the fraction is dropped when it
            // becomes a PQZTimeSpan.
            double inUsStep = (double)(configurationAndData.EndTime.TicksTelroLor - configurationAndData.StartTime.TicksTelroLor) / (double)configurationAndData.NumOfSamplesCounterInDataFile;
            PQZTimeSpan ptsStep = new PQZTimeSpan((long)inUsStep);
            for (int i = 0; i < configurationAndData.NumOfSamplesCounterInDataFile; i++)
            {
                recordTimeList.Add(loopDatetime);
                loopDatetime += ptsStep;
            }

            MeasurementParameterAndValuesContainer valuesContainer = new MeasurementParameterAndValuesContainer();


            //Get query parameters
            CalculationBase cb;
            SyncInterval si;


            // Derives the calculation base and sync interval from nominal frequency and sample
            // rate; they are used only for the custom parameters built for frequency and Unknown
            // channels.
            GetParametersCalculationBaseAndSync(configurationAndData.Frequency, configurationAndData.SampleRatePerSec, out cb, out si);


            //Get manually build pqdif records
            PQDifRecordIfoContainer recordsContainer = null;
            PQDifRecordInfo bodyContainer = null;

            //Add analogue channels values to container
            foreach (ComtradeAnalogueSignal analogue in configurationAndData.AnalogueSignals)
            {
                // Every analogue channel, skipped ones included, gets a value list here, so the
                // data record holds one entry per analogue signal.
                List<BaseValue> valueList = new List<BaseValue>(configurationAndData.NumberOfSamples);
                foreach (double value in analogue.GetDataInDouble())
                {
                    float factorrr = 1;
                    // The primary/secondary ratio applies only when both factors are non-zero;
                    // otherwise the factor stays 1.
                    if (analogue.PrimaryFactor != 0 && analogue.SecondaryFactor != 0)
                    {
                        factorrr = analogue.PrimaryFactor / analogue.SecondaryFactor;
                    }


                    // Scaled value is (raw × ChannelMult × UnitMult + ChannelOffset) × ratio, e.g.
                    // raw 100, multipliers 0.5 and 1, offset 2, primary 1000 and secondary 1 give
                    // (50 + 2) × 1000 = 52000, stored as a float.
                    valueList.Add(new BaseDataValue<float>((float)((value * analogue.ChannelMult * analogue.UnitMult + analogue.ChannelOffset) * factorrr), FENROBEXType.REAL4, DataValueStatus.OK)); 
                }

                MeasurementParameterBase parameter;

                // Frequency and Unknown channels have no fixed channel slot, so they become named
                // custom parameters and are also listed in a PQDIF record description that is
                // serialized to XML after this loop.
                if (analogue.ChannelIdentifier == ComtradeSignalsTags.Freq || analogue.ChannelIdentifier == ComtradeSignalsTags.Frequency || analogue.ChannelIdentifier == ComtradeSignalsTags.Unknown)
                {
                    string name = analogue.ChannelName.Replace(" ", ".");
                    name = name.Replace("_", ".");
                    name = name.Replace("-", ".");
                    name = name.Replace("(", "");
                    name = name.Replace(")", ".");
                    // Leading digits are moved to the end after a dot, e.g. "12-Freq" becomes
                    // "12.Freq", then "12.Freq.", then ".Freq.12"; the appended dot makes the loop
                    // stop even for an all-digit name such as "123", which ends as ".123".
                    if(char.IsDigit(name[0]))
                    { 
                        name += "."; 
                        while(char.IsDigit(name[0]))
                        {
                            name += name[0].ToString();
                            name = name.Remove(0, 1);
                        }
                    }
                 

                    parameter = new CustomMeasurementParameter(name, FENROBEXType.REAL4,si,cb,  QuantityEnum.NONE, AvgCalculationType.None, null, null, 
                        new MeasurmentsParameterDetails(new CustomUnit(analogue.ChannelUnits),name));

                    // A single PQDifRecordInfo spanning the whole recording is created for the
                    // first custom parameter and shared by all later ones.
                    if (recordsContainer == null)
                    {
                        recordsContainer = new PQDifRecordIfoContainer();
                        bodyContainer = new PQDifRecordInfo();
                        recordsContainer.Add(bodyContainer);
                        bodyContainer.StartTime = configurationAndData.StartTime.TicksTelroLor;
                        bodyContainer.EndTime = configurationAndData.EndTime.TicksTelroLor;
                    }
                    bodyContainer.Parameters.Add(parameter);
                }
                else
                {
                    // The channel number starts as the virtual channel number and is replaced by a
                    // virtual key from the electrical map when that map links this physical
                    // channel.
                    uint chanNumber = analogue.VirtualChannelNumber;

                    
                    if(_systemElectricalMap!=null && _systemElectricalMap.VirtualToPhysicals.Count>0)
                    {
                        foreach (KeyValuePair<uint, ChannelMappingSortedByTime> kvp in _systemElectricalMap.VirtualToPhysicals)
                        {
                            foreach(ChannelMappingStartEndTime cmset in kvp.Value.ChannelsAndFactorsByTimeList)
                            {
                                // The break leaves only the inner loop, so the outer loop keeps
                                // scanning and the last virtual key whose mapping names this
                                // physical channel is the one kept.
                                if(cmset.ChannelMappingDataA.PhysicalChannel== analogue.PhysicalChannelNumber)
                                {
                                   chanNumber = kvp.Key;
                                   break;
                                }

                            }
                        }
                       
                    }
                    // Regular analogue channels are stored as WAVE group parameters with a
                    // cycle-synchronized interval and the 60 Hz window base, whatever the
                    // recording's frequency.
                    parameter = new ChannelMeasurementParameter(chanNumber, Group.WAVE, new SyncInterval(IntervalSynchronized.ISCYC), CalculationBase.CALC_60HZ_WINDOW, QuantityEnum.NONE, AvgCalculationType.None);
                }


                MeasurementParameterAndValues parameterAndValues = new MeasurementParameterAndValues(parameter, valueList);
                valuesContainer.Add(parameterAndValues);
               
            }

         

            // The XML is added only when at least one custom parameter exists.
            if (recordsContainer != null)
            {
                xmlStr = PQZxmlWriter.PQDIFRecordsToXML(recordsContainer);
                configurationAndValueContainer.AddParamWithValue(StandardConfigurationEnum.STD_PQDIF_RECORDS_INFO, xmlStr);
            }
            //Digital
            uint digNum = 1001;

           // Digital channels are numbered consecutively from 1001 in file order, so the third
           // digital signal becomes channel 1003.
           foreach (ComtradeDigitalSignal digital in configurationAndData.DigitalSignals)
           {
                string pref=null;
                // The phase identifier is preferred as the configuration prefix; the channel
                // identifier is used when it is null or empty.
                if(!string.IsNullOrEmpty(digital.PhaseIdentifier))

                {
                    pref = digital.PhaseIdentifier;

                }
                else
                {
                  pref = digital.ChannelIdentifier;
                }

                // BuildDigitalConfigurations adds this channel's configuration and reports its
                // channel type, which selects the data group below.
                BuildDigitalConfigurations(ref configurationAndValueContainer, pref, digNum, out ChannelTypeEnum cte);
           

                List<BaseValue> valueList = new List<BaseValue>(configurationAndData.NumberOfSamples);
                foreach (byte value in digital.OriginalData)
                {
                    valueList.Add(new BaseDataValue<byte>(value, FENROBEXType.INT1, DataValueStatus.OK)); 
                }
                // Communication status bits and counters get their own groups; status bits and any
                // other type use the raw data group.
                Group g = Group.CHANNEL_RAW_DATA_GROUPE;
                switch (cte)
                {
                    case ChannelTypeEnum.STATUS_BIT://DIgital
                        g = Group.CHANNEL_RAW_DATA_GROUPE;
                        break;
                    case ChannelTypeEnum.COMMUNICATION_STATUS_BIT:
                        g = Group.CHANNEL_RAW_STATUS_GROUPE;
                        break;
                    case ChannelTypeEnum.COUNTER:
                        g = Group.COUNTERS_GROUPE;
                        break;
                }
              

                MeasurementParameterAndValues parameterAndValues = new MeasurementParameterAndValues(new ChannelMeasurementParameter(digNum, g, new SyncInterval(IntervalSynchronized.ISCYC), CalculationBase.CALC_60HZ_WINDOW, QuantityEnum.NONE, AvgCalculationType.None), valueList);
                valuesContainer.Add(parameterAndValues);

                digNum++;
            }

            BaseDataRecord dataRecord = new BaseDataRecord(null,PQZStatus.OK,configurationAndData.StartTime,
                configurationAndData.EndTime, configurationAndData.StartTime,
               configurationAndData.EndTime, recordTimeList, valuesContainer);
            container.AddRecord(dataRecord);

            // The waveform record starts with an empty chunk list; chunks are appended below and
            // each one moves the record's EndTime forward.
            BasePQZRecord recordWaveform1 = new BasePQZRecord(null);
            recordWaveform1.Chunks = new List<ChunkData>();
            container.AddRecord(recordWaveform1);

        

            recordWaveform1.StartTime = configurationAndData.StartTime;

            double freq = 0;
            int numCycles = 0;
            int standardSampleRate = 0;
            int totalNumOfSamples = 0;
            try
            {
                bool valideFrequency = false;
                // GetReferenceSignal may return null; then the nominal frequency is used, and the
                // first analogue channel serves as the reference for resampling.
                var refSignal = GetReferenceSignal(configurationAndData.AnalogueSignals);


                // The frequency tracker option skips estimation and uses the nominal frequency
                // directly.
                if ((refSignal != null) && (!_useFrequenctTracker))
                {
                    freq = (float)BinaryEngine.FindFrequencyFromSampleDuration(refSignal.GetDataInDouble(), geClockInUs, configurationAndData.Frequency, 10);
                }
                else
                {
                    freq = configurationAndData.Frequency;
                }


               
                // The estimate is accepted when strictly inside ±MINIMUM_PERCENTAGE_FOR_REQUENCY
                // percent of nominal, e.g. nominal 50 with 5 percent accepts values between 47.5
                // and 52.5, exclusive.
                if ((configurationAndData.Frequency - (configurationAndData.Frequency*MINIMUM_PERCENTAGE_FOR_REQUENCY / 100.0)<freq) && (configurationAndData.Frequency + (configurationAndData.Frequency * MINIMUM_PERCENTAGE_FOR_REQUENCY / 100.0) > freq))
                {

                    valideFrequency = true;
                }
                else
                {
                    // Otherwise each other nominal in OPTIONAL_FREQUENCY_NOMINAL is tried in
                    // order, re-estimating from the multiplied samples around that nominal; the
                    // first estimate inside its own band is kept, and if none fits, the file's
                    // nominal frequency is used.
                    for (int i = 0; !valideFrequency && i < OPTIONAL_FREQUENCY_NOMINAL.Count; i++)
                    {
                        double optionalfreq = OPTIONAL_FREQUENCY_NOMINAL[i];
                        if (optionalfreq != configurationAndData.Frequency)
                        {


                            freq = (float)BinaryEngine.FindFrequencyFromSampleDuration(refSignal.GetDataInDoubleWithMult(), geClockInUs, optionalfreq, 10);

                            if ((optionalfreq - (optionalfreq * MINIMUM_PERCENTAGE_FOR_REQUENCY / 100.0) < freq) && (optionalfreq + (optionalfreq * MINIMUM_PERCENTAGE_FOR_REQUENCY / 100.0) > freq))

                            {
                                valideFrequency = true;
                            }
                        }
                    }

                    if (!valideFrequency)
                    {
                        freq = configurationAndData.Frequency;
                    }

                }
                
               

                // Resampling needs at least one analogue channel; digital-only recordings take the
                // else branch and keep their original sample count.
                if ((refSignal != null) || (configurationAndData.AnalogueSignals.Count > 0))
                {
                    if(refSignal == null)
                    {
                        refSignal = configurationAndData.AnalogueSignals.First();
                    }

                    // numCycles is set to the samples per cycle at the estimated frequency,
                    // rounded up, e.g. 3200 samples/s at 49.8 Hz gives ceil(64.26) = 65.
                    numCycles = (int)(Math.Ceiling(configurationAndData.SampleRatePerSec / freq));

                    // standardSampleRate is set to the number of nominal-frequency cycles the
                    // reference signal spans, truncated, e.g. 6400 samples at 3200 samples/s and
                    // 50 Hz gives 100.
                    standardSampleRate = (int)(refSignal.GetDataInDouble().Count / (configurationAndData.SampleRatePerSec) * configurationAndData.Frequency);


                    // Resizing to cycles × samples per cycle makes each cycle a whole number of
                    // samples, e.g. 100 × 65 = 6500, so every non-skipped analogue channel is
                    // resampled from 6400 to 6500 samples.
                    int newNumOfSamples = numCycles * standardSampleRate;

                    // No resampling is needed when the sizes already match, e.g. an estimate of
                    // exactly 50 Hz gives 64 × 100 = 6400.
                    if (newNumOfSamples != refSignal.Data.Count)
                    {
                        foreach (ComtradeAnalogueSignal analogue in configurationAndData.AnalogueSignals)
                        {
                            if (!analogue.SkipChannel)
                            {
                                analogue.SetDataInDouble(BinaryEngine.SimpleResample(analogue.GetDataInDouble(), newNumOfSamples));
                            }
                        }
                    }
                    totalNumOfSamples = newNumOfSamples;
                }
                else
                {
                    // Without analogue channels numCycles stays 0, and standardSampleRate is
                    // derived from the data file's sample counter instead, e.g. 6400 samples at 64
                    // samples per cycle gives 100 cycles.
                    standardSampleRate = (int)Math.Floor(configurationAndData.NumOfSamplesCounterInDataFile / Math.Ceiling((double)(configurationAndData.SampleRatePerSec / freq)));
                    totalNumOfSamples = (int)(configurationAndData.NumOfSamplesCounterInDataFile);

                }
            }
            catch (Exception ex)
            {
                // Any failure during estimation or resampling is reported as a generic parse
                // error, and the original exception is not passed on.
                throw new ErrorException(PQZStatus.ERROR_PARSING_FILE, ParseErrorEnum.PARSE_COMMON_FORMAT_ERROR.ToString());
            }

            // Cycles in one minute at the estimated frequency, truncated, e.g. 3000 at 50 Hz; each
            // chunk after the leading one covers at most this many cycles.
            int numOfSamplesInSecondChuncks = (int)(60*freq);

            // Time from StartTime to the next whole minute; a start exactly on a minute boundary
            // gives a full 60 seconds.
            PQZTimeSpan nextMinute = new PQZDateTime(configurationAndData.StartTime.Year, configurationAndData.StartTime.Month, configurationAndData.StartTime.Day,
                configurationAndData.StartTime.Hour, configurationAndData.StartTime.Minute, 0)  + PQZTimeSpan.FromMinutes(1) -  configurationAndData.StartTime;

            // Cycles needed to reach that boundary, rounded up, e.g. a start 14.5 s before the
            // minute at 50 Hz gives 725.
            int numberToFormkX =  (int)Math.Ceiling(nextMinute.TotalSeconds * freq);

            PQZDateTime chunkStartTime = configurationAndData.StartTime;
            int sumCyclesInSecondChunk = 0;
            double nominal = 0;
            // A leading partial chunk is written only when the recording holds more cycles than it
            // takes to reach the minute boundary; otherwise all cycles go through the minute loop,
            // starting at StartTime.
            if (standardSampleRate > numberToFormkX)
            {
                // Sample count of the leading chunk, read from index 0, e.g. 725 cycles × 64
                // samples per cycle = 46400.
                int samples = numberToFormkX * numCycles;
                int startIndex = 0;

                ChannelBaseDataContainer chunkData = new ChannelBaseDataContainer();
                ChannelSimpleAnalogue32 frequencyChannel32 = BinaryEngine.BuildFrequencyChannel(freq, numberToFormkX);
                // Each chunk carries a frequency channel built from the estimated frequency and
                // the chunk's cycle count, alongside the channel data.
                chunkData.AddChannel(FREQUENCY_CHANNNEL, Guid.Empty, frequencyChannel32);

                foreach (ComtradeAnalogueSignal analogue in configurationAndData.AnalogueSignals)
                {
                    if (!analogue.SkipChannel)
                    {
                        // VDC channels are stored as plain 32-bit analogue channels; other
                        // non-frequency channels become per-cycle harmonic averages built with
                        // their multipliers and offset, and an exception here is not caught per
                        // channel.
                        if (analogue.ChannelIdentifier == ComtradeSignalsTags.VDC)
                        {
                            ChannelSimpleAnalogue32 VDCChannel32 = analogue.BuildAnalog32Channel((float)freq, numberToFormkX);
                            chunkData.AddChannel(analogue.PhysicalChannelNumber, Guid.Empty, VDCChannel32);
                        }
                        else
                        {

                            if (analogue.ChannelIdentifier != ComtradeSignalsTags.Freq && analogue.ChannelIdentifier != ComtradeSignalsTags.Frequency)
                            {

                                ChannelHarmonicsAverage analogueChannelAverage = BinaryEngine.BuildChannelHarmonicDataWithMultFactor(analogue.GetDataInDouble(startIndex, samples), numCycles,
                                    analogue.GetMultFactor(), out nominal, (analogue.ChannelMult * analogue.UnitMult), analogue.ChannelOffset);

                                // The nominal returned by the harmonic builder is scaled by the
                                // primary/secondary ratio when both are non-zero; every chunk
                                // overwrites ChannelNominal, so the last chunk's value is the one
                                // kept.
                                analogue.ChannelNominal = nominal * ((analogue.PrimaryFactor != 0 && analogue.SecondaryFactor != 0) ? analogue.PrimaryFactor / analogue.SecondaryFactor : 1);

                                chunkData.AddChannel(analogue.PhysicalChannelNumber, Guid.Empty, analogueChannelAverage);
                            }
                        }
                    }
                }




                ChunkData chunkRast = new FENROBEX.Data.Binary.Chunks.Data.ChunkData(chunkData);
                chunkRast.StartTime = chunkStartTime;
                // The chunk ends numberToFormkX cycles after its start, e.g. 725 / 50 Hz = 14.5 s,
                // which lands on the minute boundary.
                chunkRast.EndTime = chunkRast.StartTime + PQZTimeSpan.FromSeconds(1 / freq * (numberToFormkX));

                recordWaveform1.EndTime = chunkRast.EndTime;
                chunkRast.NumOfCycles = (uint)numberToFormkX;
                chunkRast.A2DNormalizationFactor = 2;
                recordWaveform1.Chunks.Add(chunkRast);

                // Minute chunks start where this leading chunk ends.
                chunkStartTime = configurationAndData.StartTime + PQZTimeSpan.FromSeconds(1 / freq * (numberToFormkX));

                // The remaining cycle count and the sample offset carry the leading chunk into the
                // minute loop; sumCyclesInSecondChunk holds samples, that is cycles × samples per
                // cycle.
                standardSampleRate -= numberToFormkX;
                sumCyclesInSecondChunk += (numberToFormkX * numCycles);
            }   
           
            // Number of minute chunks, rounded up, e.g. 3275 remaining cycles at 3000 per minute
            // gives 2 chunks, of 3000 and 275 cycles.
            int minCount = (int)Math.Ceiling((double)standardSampleRate / numOfSamplesInSecondChuncks);
            double chunkNominal = 0;
           
            //Skips indexes from first chunk
            for (int i = 0; i < minCount; i++)
            {
                int numCycleToClac = numOfSamplesInSecondChuncks;
                // The last chunk takes whatever cycles remain once no more than one minute's worth
                // is left.
                if (standardSampleRate - numOfSamplesInSecondChuncks <= 0)
                {
                    numCycleToClac = standardSampleRate;
                }
                standardSampleRate -= numCycleToClac;
                int totalSamplesForChunk = numCycleToClac * numCycles;

               // Chunk i starts i minutes' worth of samples after the leading chunk's samples,
               // e.g. with 725 leading cycles at 64 samples per cycle, chunk 1 starts at 3000 × 64
               // + 46400 = 238400.
               int startIndex = i* numOfSamplesInSecondChuncks * numCycles + sumCyclesInSecondChunk;
                // The sample count is clipped so the read stays within totalNumOfSamples.
                if (startIndex + totalSamplesForChunk > totalNumOfSamples)
                    totalSamplesForChunk = totalNumOfSamples - startIndex;



                ChannelBaseDataContainer chunkData = new ChannelBaseDataContainer();
                ChannelSimpleAnalogue32 frequencyChannel32 = BinaryEngine.BuildFrequencyChannel(freq, numCycleToClac);
                chunkData.AddChannel(FREQUENCY_CHANNNEL, Guid.Empty, frequencyChannel32);

                foreach (ComtradeAnalogueSignal analogue in configurationAndData.AnalogueSignals)
                {
                    try
                    {
                        // Here the skip check applies only to non-VDC channels, and an exception
                        // marks the channel skipped, leaving its harmonic data out of this chunk
                        // and later ones.
                        if (analogue.ChannelIdentifier == ComtradeSignalsTags.VDC)
                        {
                            ChannelSimpleAnalogue32 VDCChannel32 = analogue.BuildAnalog32Channel((float)freq, numCycleToClac);
                            chunkData.AddChannel(analogue.PhysicalChannelNumber, Guid.Empty, VDCChannel32);
                        }
                        else
                        {
                            if (analogue.ChannelIdentifier != ComtradeSignalsTags.Freq && analogue.ChannelIdentifier != ComtradeSignalsTags.Frequency && !analogue.SkipChannel)
                            {
                                ChannelHarmonicsAverage analogueChannelAverage = BinaryEngine.BuildChannelHarmonicDataWithMultFactor(analogue.GetDataInDouble(startIndex, totalSamplesForChunk), numCycles,
                                analogue.GetMultFactor(), out chunkNominal, (analogue.ChannelMult * analogue.UnitMult), analogue.ChannelOffset);
                                analogue.ChannelNominal = chunkNominal * ((analogue.PrimaryFactor != 0 && analogue.SecondaryFactor != 0) ? analogue.PrimaryFactor / analogue.SecondaryFactor : 1);

                                chunkData.AddChannel(analogue.PhysicalChannelNumber, Guid.Empty, analogueChannelAverage);
                            }
                        }
                    }
                    catch
                    {
                        analogue.SkipChannel = true;
                    }
                }
                

               

                ChunkData chunk1 = new FENROBEX.Data.Binary.Chunks.Data.ChunkData(chunkData);
                // Chunk i starts i full minutes after chunkStartTime, since 3000 cycles at 50 Hz
                // make 60 s.
                chunk1.StartTime = chunkStartTime + PQZTimeSpan.FromSeconds(1 / freq * (numOfSamplesInSecondChuncks * i));
                chunk1.EndTime = chunk1.StartTime + PQZTimeSpan.FromSeconds(1 / freq * (numCycleToClac));

                recordWaveform1.EndTime = chunk1.EndTime;
                chunk1.NumOfCycles = (uint)numCycleToClac;
                chunk1.A2DNormalizationFactor = 2;
                recordWaveform1.Chunks.Add(chunk1);




            }

            // Runs after the chunk loops, which assign ChannelNominal for each processed channel.
            foreach (ComtradeAnalogueSignal analogue in configurationAndData.AnalogueSignals)
            {
                analogue.BuildMultFactorAndNominalConfiguration(ref configurationAndValueContainer);
            }
            


            // Topology changes only for these three flag combinations; in any other case _topology
            // keeps its current value, which each analogue channel then writes into its
            // configuration.
            if (!_isSinglePhaseExists && _isDeltaPhaseExists)
            {
                _topology = TopologyEnum.DELTA;
            }
            else if (!_isSinglePhaseExists && !_isDeltaPhaseExists && _isL1Exissts)
            {
                _topology = TopologyEnum.SINGLE_LN;
            }
            else if (!_isSinglePhaseExists && !_isDeltaPhaseExists && _isL12Exissts)
            {
                _topology = TopologyEnum.SINGLE_LL;
            }

            foreach (ComtradeAnalogueSignal analogue in configurationAndData.AnalogueSignals)
            {
                analogue.BuildTopologyConfiguration(_topology, ref configurationAndValueContainer);
            }

            // The binary-only option keeps only trigger time, XML INI and device clock resolution
            // in each configuration record; every other configuration, including the channel,
            // frequency, feeder and file time-stamp settings added above, is dropped.
            if(_isSaveOnlyBinaryConfigurations)
            {
                var containerRecord = container.GetRecords();
                List<StandardConfigurationEnum> listOfConfToLeave = new List<StandardConfigurationEnum>{ StandardConfigurationEnum.STD_TRIGGER_TIME,
                                                                                                         StandardConfigurationEnum.STD_XML_INI,
                                                                                                         StandardConfigurationEnum.STD_DEVICE_CLOCK_RESOLUTION
                };
                foreach (FENROBEXRecordBase x in containerRecord)
                {
                    var recordBase = x as BaseConfigurationRecord;
                    if (recordBase != null)
                    {


                        // Only the first time entry is read; Clear below discards any others, and
                        // the reduced container is stored under the same time key.
                        var cc = recordBase.TimeToConfigurationContainerDictionary.First().Value;
                        ConfigurationParameterAndValueContainer newConfigurationContainer = new ConfigurationParameterAndValueContainer();

                        foreach (ConfigurationParameterAndValue cPandV in cc.GetAllConfigurationsParameterAndValues())
                        {
                            if (cPandV.ConfigurationParameter is StandardConfiguration)
                            {
                                StandardConfiguration standardC = cPandV.ConfigurationParameter as StandardConfiguration;
                                if (listOfConfToLeave.Contains(standardC.ParameterEnum))
                                {
                                    newConfigurationContainer.Add(cPandV);
                                }
                            }  
                        }
                    PQZDateTime date  = recordBase.TimeToConfigurationContainerDictionary.First().Key;
                    recordBase.TimeToConfigurationContainerDictionary.Clear();
                    recordBase.TimeToConfigurationContainerDictionary.Add(date, newConfigurationContainer);
                    }
                }
            } 

            return container;
        }
    }

}
