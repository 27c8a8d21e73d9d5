/*
 * Turns a configuration XML string and a container of PQZ records into a parsed COMTRADE
 * configuration-and-data object, and turns that object back into a configuration container of
 * COMTRADE settings. CreateComtradeConfAndDataFromPQZRecordsContainer drives the main path. It
 * first reads the XML through AddConfigurationFromConfXML, which sets the time window, the
 * requested signal tags and the requested digital channel numbers. It then builds analogue and
 * digital signals from the first configuration record with ConvertPQZConfRecToComtradeConf. Next
 * it fills min/max values from a measurement record, and finally passes the PQZ records that
 * overlap the time window on for data conversion. BuildConfigurations and
 * CreateEmptyConfigurationAndData work separately on an already parsed object or on raw XML, and
 * read the shared _feederNetworkNameToID map.
 */
namespace FENROBEX.ComtradeEngine
{
    using FENROBEX.ComtradeEngine.Data;
    using FENROBEX.ComtradeEngine.Emuns;
    using FENROBEX.ComtradeEngine.Utils;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.ElectricalMapping;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Configurations.SystemElectricalMapping;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.Data.Measurements.Utils;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using FENROBEX.PQZxml;
    using TelroLor;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Represents FENROBEX comtrade engine.
    /// </summary>
    public partial class FENROBEXComtradeEngine
    {
        /// <summary>
        /// Emits a channel and multiplier/nominal configuration for each analogue signal except
        /// frequency signals. It then adds COMTRADE-wide settings, each keyed by a
        /// ChannelConfiguration whose channel number is the derived total, plus the nominal
        /// frequency as a StandardConfiguration. Last, it adds one feeder and one network entry for
        /// each item in _feederNetworkNameToID.
        /// </summary>
        private FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer BuildConfigurations(COMTRADEParsedConfAndData configurationAndData)
        {
            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();

            foreach (ComtradeAnalogueSignal signal in configurationAndData.AnalogueSignals)
            {
                // Signals tagged Freq or Frequency get no channel or multiplier configuration;
                // only their frequency reaches the result, through the nominal-frequency entry
                // added below.
                if (signal.ChannelIdentifier != ComtradeSignalsTags.Freq && signal.ChannelIdentifier != ComtradeSignalsTags.Frequency)
                {
                    signal.BuildChannelConfiguration(ref result);
                    signal.BuildMultFactorAndNominalConfiguration(ref result);
                }
            }

            // The total is five times the parsed channel count; for example, 3 analogue plus 2
            // digital channels give 25. The same value is the channel key of every
            // ChannelConfiguration below and the stored total-channel count.
            uint totalNumberOfChannels = (uint)(configurationAndData.NumberOfChannels * 5);
            
            var filesCountConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_NUMBER_OF_DATA_FILES, FENROBEXType.INT1, totalNumberOfChannels);
            var filesCountValue = new FENROBEXValue<byte>(4, FENROBEXType.INT1);
            result.Add(filesCountConfig, filesCountValue);

            var isTimeStampMultipliedConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_IS_TIME_STAMPS_MULTIPLIED, FENROBEXType.BOOL, totalNumberOfChannels);
            var isTimeStampMultipliedValue = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
            result.Add(isTimeStampMultipliedConfig, isTimeStampMultipliedValue);

            var delimiterConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_DELIMITER, FENROBEXType.INT1, totalNumberOfChannels);
            var delimiterValue = new FENROBEXValue<byte>(19, FENROBEXType.INT1);
            result.Add(delimiterConfig, delimiterValue);

            var dataFileCreationMethodConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_DATA_FILE_CREATION_METHOD, FENROBEXType.INT1, totalNumberOfChannels);
            // The configuration type is INT1 while the value is the string name of
            // TagConfigEnum.idle, so readers of this entry must expect a string value.
            var dataFileCreationMethodValue = new FENROBEXValue<string>(TagConfigEnum.idle.ToString(), FENROBEXType.STRING);
            result.Add(dataFileCreationMethodConfig, dataFileCreationMethodValue);

            // The frequency comes from the parsed object, which AddConfigurationFromConfXML fills
            // from STD_NOMINAL_FREQUENCY as a float; here it is widened back to double.
            var frequenceConfig = new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL8);
            var frequenceValue = new FENROBEXValue<double>(configurationAndData.Frequency, FENROBEXType.REAL8);
            result.Add(frequenceConfig, frequenceValue);

            var timeMultiplierConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_TIME_STAMP_MULTIPLICATION_FACTOR, FENROBEXType.INT1, totalNumberOfChannels);
            var timeMultiplierValue = new FENROBEXValue<byte>(3, FENROBEXType.INT1);
            result.Add(timeMultiplierConfig, timeMultiplierValue);

            var conversionFactorMultiplierConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_A_CONVERSION_FACTOR_MULTIPLIER, FENROBEXType.INT1, totalNumberOfChannels);
            var conversionFactorMultiplierValue = new FENROBEXValue<byte>(2, FENROBEXType.INT1);
            result.Add(conversionFactorMultiplierConfig, conversionFactorMultiplierValue);

            var totalChannelNumberConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_TOTAL_NUMBER_OF_CHANNELS, FENROBEXType.UINT2, totalNumberOfChannels);
            // The cast to ushort keeps only the low 16 bits in an unchecked context, so a total
            // above 65535 would wrap around.
            var totalChannelNumberValue = new FENROBEXValue<ushort>((ushort)totalNumberOfChannels, FENROBEXType.UINT2);
            result.Add(totalChannelNumberConfig, totalChannelNumberValue);

            if(_feederNetworkNameToID.Count >0)
                foreach(var kvp in _feederNetworkNameToID)
                {
                    // Each map entry adds two NetworkFeederConfiguration items. The final bool
                    // tells them apart: false for the feeder id carrying FeederName, and true for
                    // the network id carrying NetworkName.
                    var feederIdConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_COMTRADE_DATA_FILE_CREATION_METHOD, FENROBEXType.STRING, kvp.Value.Feeder, false);
                    var feederIdValue = new FENROBEXValue<string>(kvp.Value.FeederName.ToString(), FENROBEXType.STRING);
                    result.Add(feederIdConfig, feederIdValue);

                    var networkIdConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_COMTRADE_DATA_FILE_CREATION_METHOD, FENROBEXType.STRING, kvp.Value.Network, true);
                    var networkIdValue = new FENROBEXValue<string>(kvp.Value.NetworkName.ToString(), FENROBEXType.STRING);
                    result.Add(networkIdConfig, networkIdValue);
                }

            return result;
        }

        /// <summary>
        /// Builds an empty parsed object that carries only the sample rate and the start and end
        /// times read from the XML. Unlike AddConfigurationFromConfXML, it does not subtract the
        /// UTC offset from those times.
        /// </summary>
        private COMTRADEParsedConfAndData CreateEmptyConfigurationAndData(string comtradeConfiguration)
        {
            ConfigurationParameterAndValueContainer configParameterAndValuesList = PQZxmlReader.ReadConfigurationAndValueContainer(comtradeConfiguration);

            var samplesPerSecondConfigurationParameter = new CustomConfiguration(CustomConfigurationEnum.TaskSampleRate.ToString(), FENROBEXType.INT4);
            int sampleRatePerSec = configParameterAndValuesList.GetConfigurationValue<int>(samplesPerSecondConfigurationParameter);

            PQZDateTime startTime = configParameterAndValuesList.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_COMTRADE_EVENT_START_TIME);
            PQZDateTime endTime = configParameterAndValuesList.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_COMTRADE_EVENT_END_TIME);

            return COMTRADEParsedConfAndData.CreateEmptyInstance(sampleRatePerSec, startTime, endTime);
        }

        /// <summary>
        /// The order of the steps matters. The XML step must run first because it sets StartTime,
        /// EndTime and RequestedSignalsTags. ConvertPQZConfRecToComtradeConf needs those tags to
        /// choose signals, and the data-record filter needs the time window. The stream is passed
        /// by ref to the data conversion at the end.
        /// </summary>
        private COMTRADEParsedConfAndData CreateComtradeConfAndDataFromPQZRecordsContainer(string comtradeConfiguration, SystemElectricalMappingByTime channelsMappingByTime, FENROBEXRecordsContainer PQZrecords, ref Stream dataFromPQZ)
        {
            COMTRADEParsedConfAndData result = new COMTRADEParsedConfAndData();
            // Any failure while reading or converting the XML is replaced by a ParsingException
            // with a fixed message, so callers cannot see the underlying exception type.
            try
            {
                AddConfigurationFromConfXML(comtradeConfiguration, ref result);
            }
            catch
            {
                throw new ParsingException("Unable to parse configuration XML file");
            }


            // Only the first BaseConfigurationRecord in container order is used; any later
            // configuration records are ignored.
            BaseConfigurationRecord configurationRecord = (BaseConfigurationRecord)PQZrecords.GetRecords().FirstOrDefault(r => r is BaseConfigurationRecord);

            if (configurationRecord == null)
            {
                throw new ArgumentException("PQZ must contain at least one configuration record");
            }

            ConvertPQZConfRecToComtradeConf(configurationRecord, channelsMappingByTime, ref result);

            // Find Data Records, Create list of relevant Data Records, find Data Record with measurments(if any)
            List<BasePQZRecord> dataRecordList = new List<BasePQZRecord>();

            // If several BaseDataRecord instances exist, the last one met in the loop wins,
            // because each match overwrites this variable.
            BaseDataRecord dataRecordWithMeasurements = null;

            foreach (FENROBEXRecordBase record in PQZrecords.GetRecords())
            {
                if (record is BasePQZRecord)
                {
                    BasePQZRecord dataRecord = record as BasePQZRecord;

                    // A PQZ record is kept only if its span overlaps the XML time window; records
                    // entirely outside it are dropped before data conversion.
                    if (CheckIfDataRecInComtradeTimeInterval(dataRecord, result))
                    {
                        dataRecordList.Add(dataRecord);
                    }

                }
                else if (record is BaseDataRecord)
                {
                    BaseDataRecord dataRec = record as BaseDataRecord;

                    if (dataRec != null)
                    {
                        dataRecordWithMeasurements = dataRec;
                    }
                }
            }

            // An empty list here means no PQZ record overlapped the window, even when PQZ records
            // exist; this raises ArgumentException.
            if (dataRecordList == null || dataRecordList.Count == 0)
            {
                throw new ArgumentException("PQZ must contain at list one data record");
            }

            #region Check Max and Min values


            // Min/max values are filled only when a measurement record was found; otherwise each
            // signal keeps whatever MaxSample and MinSample it already had.
            if (dataRecordWithMeasurements != null)
            {
                foreach (ComtradeAnalogueSignal analogSignal in result.AnalogueSignals)
                {
                    TagConfigEnum requestedTag;
                    // Signals whose identifier cannot be mapped back to a TagConfigEnum are
                    // skipped and get no min/max values.
                    if (TryGetTagFromIdentifier(analogSignal.ChannelIdentifier, out requestedTag))
                    {
                        foreach (MeasurementParameterAndValues measurementParaAndValues in dataRecordWithMeasurements.MeasurementContainer.GetAllMeasurementsParameterAndValues())
                        {
                            NetworkFeederMeasurementParameter networkFeederPara = measurementParaAndValues.MeasurementParameter as NetworkFeederMeasurementParameter;

                            // A measurement matches a signal when it is a network/feeder
                            // measurement whose phase converts to the same tag as the signal.
                            if (networkFeederPara != null && TagPhaseUtils.ConvertPhaseToTag(networkFeederPara.Phase) == requestedTag)
                            {
                                // A matching measurement with null values clears both MaxSample
                                // and MinSample. A later matching QMAX or QMIN measurement in the
                                // same loop can set them again.
                                if (measurementParaAndValues.MeasurementValues != null)
                                {
                                    if (measurementParaAndValues.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX)
                                    {
                                        // Precondition: the value list must be non-empty and its
                                        // first item must be a FENROBEXValue<float>; otherwise
                                        // First() or the cast throws.
                                        analogSignal.MaxSample = ((FENROBEXValue<float>)measurementParaAndValues.MeasurementValues.First()).Value;
                                    }

                                    if (measurementParaAndValues.MeasurementParameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.QMIN)
                                    {
                                        analogSignal.MinSample = ((FENROBEXValue<float>)measurementParaAndValues.MeasurementValues.First()).Value;
                                    }

                                }
                                else
                                {
                                    analogSignal.MaxSample = null;
                                    analogSignal.MinSample = null;
                                }

                            }
                        }

                        // Converts the stored extreme from primary to secondary scale by dividing
                        // by the primary/secondary ratio. For example, a MaxSample of 11000 with
                        // PrimaryFactor 11000 and SecondaryFactor 110 gives a ratio of 100 and a
                        // stored value of 110.
                        if (analogSignal.MaxSample != null)
                        {
                            analogSignal.MaxSample /= (analogSignal.PrimaryFactor / analogSignal.SecondaryFactor);
                        }

                        if (analogSignal.MinSample != null)
                        {
                            analogSignal.MinSample /= (analogSignal.PrimaryFactor / analogSignal.SecondaryFactor);
                        }
                    }
                }
            }

            #endregion


            // Only the records that overlap the time window are converted, and their samples go
            // into the stream passed by ref.
            ConvertPQZDataRecToComtradeData(dataRecordList, ref result, ref dataFromPQZ);


            return result;
        }

        /// <summary>
        /// Tests whether two time spans overlap, with both ends inclusive. A record ending exactly
        /// at the window start, or starting exactly at the window end, counts as inside.
        /// </summary>
        private bool CheckIfDataRecInComtradeTimeInterval(BasePQZRecord dataRecord, COMTRADEParsedConfAndData configurationAndData)
        {
            // For example, with a window from 10:00 to 10:05, a record from 09:50 to 09:59 fails
            // the first test and is excluded. A record from 10:04 to 10:20 passes both tests and
            // is kept.
            if (dataRecord.EndTime < configurationAndData.StartTime || dataRecord.StartTime > configurationAndData.EndTime)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies settings from the XML into the parsed object: the sample rate, the nominal
        /// frequency, the requested signal tags, the requested digital channel numbers, the UTC
        /// offset and the event window.
        /// </summary>
        private void AddConfigurationFromConfXML(string configurationXML, ref COMTRADEParsedConfAndData configurationAndData)
        {
            ConfigurationParameterAndValueContainer configParameterAndValuesList = PQZxmlReader.ReadConfigurationAndValueContainer(configurationXML);

            var samplesPerSecondConfigurationParameter = new CustomConfiguration(CustomConfigurationEnum.TaskSampleRate.ToString(), FENROBEXType.INT4);
            int sampleRatePerSec = configParameterAndValuesList.GetConfigurationValue<int>(samplesPerSecondConfigurationParameter);

            configurationAndData.Frequency = (float)configParameterAndValuesList.GetConfigurationValue<double>(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY);

            PQZDateTime startTime = configParameterAndValuesList.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_COMTRADE_EVENT_START_TIME);
            PQZDateTime endTime = configParameterAndValuesList.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_COMTRADE_EVENT_END_TIME);

            // The offset is read as a long and wrapped in a PQZTimeSpan, so it uses whatever unit
            // PQZTimeSpan expects for its constructor argument.
            long utcOffset = configParameterAndValuesList.GetConfigurationValue<long>(StandardConfigurationEnum.STD_UTC_OFFSET);
            PQZTimeSpan utcOffset_asTimeSpan = new PQZTimeSpan(utcOffset);

            CustomConfiguration signalsRequested = new CustomConfiguration(CustomConfigurationEnum.ComtradeTaskRequestedSignals.ToString(), FENROBEXType.STRING);
            string signalsRequestedStr = configParameterAndValuesList.GetConfigurationValue<string>(signalsRequested);
            // Parsing throws ArgumentException if any listed tag is not a TagConfigEnum name, so
            // one bad entry makes the whole XML step fail.
            List<ComtradeSignalsTags> requestedSignalsTagsList = ConvertStringToRequestedTags(signalsRequestedStr);

            CustomConfiguration digitalChannelsRequested = new CustomConfiguration(CustomConfigurationEnum.ComtradeTaskRequestedChannels.ToString(), FENROBEXType.STRING);
            string digitalChannelsRequestedStr = configParameterAndValuesList.GetConfigurationValue<string>(digitalChannelsRequested);

            configurationAndData.RequestedDigitalChannels = ConvertChannelsStringToChannelsNumbers(digitalChannelsRequestedStr);

            configurationAndData.RequestedSignalsTags = requestedSignalsTagsList;
            // The event times are shifted by subtracting the offset. For example, a start of 12:00
            // with an offset worth two hours becomes 10:00. The unshifted offset is also kept in
            // UTCOffset.
            configurationAndData.StartTime = startTime - utcOffset_asTimeSpan;
            configurationAndData.EndTime = endTime - utcOffset_asTimeSpan;
            configurationAndData.UTCOffset = utcOffset_asTimeSpan;

            configurationAndData.SampleRatePerSec = sampleRatePerSec;

        }

        /// <summary>
        /// Parses a comma-separated list of TagConfigEnum names into COMTRADE signal tags, keeping
        /// their order and any duplicates.
        /// </summary>
        private List<ComtradeSignalsTags> ConvertStringToRequestedTags(string requestedSignals)
        {
            List<ComtradeSignalsTags> resultTagsList = new List<ComtradeSignalsTags>();

            // A null or empty string yields an empty list, which means no analogue signal is
            // requested later.
            if (requestedSignals != null && requestedSignals.Length > 0)
            {
                string[] tagsArray = requestedSignals.Split(',');

                foreach (var tag in tagsArray)
                {
                    TagConfigEnum enumResult;

                    // Each piece is parsed as written. An empty piece, as in "A,,B", fails to
                    // parse and throws.
                    if (Enum.TryParse<TagConfigEnum>(tag, out enumResult))
                    {
                        ComtradeSignalsTags comtradeSignalTag = ConvertTagConfigToComtradeTag(enumResult);
                        resultTagsList.Add(comtradeSignalTag);
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Comtrade signal tag");
                    }
                }
            }

            return resultTagsList;
        }

        /// <summary>
        /// Parses a comma-separated list of digital channel numbers, for example "1,2,5" into [1,
        /// 2, 5], keeping duplicates and order.
        /// </summary>
        private List<uint> ConvertChannelsStringToChannelsNumbers(string requestedChannels)
        {
            List<uint> result = new List<uint>();

            // A null or empty string returns an empty list, so no digital channels are built.
            if (string.IsNullOrEmpty(requestedChannels))
            {
                return result;
            }

            string[] channelsArray = requestedChannels.Split(',');

            foreach (var channel in channelsArray)
            {
                uint channelNumber;

                // uint.TryParse with default styles allows surrounding spaces. A negative value, a
                // non-numeric value or an empty piece fails and raises ArgumentException.
                if (!uint.TryParse(channel, out channelNumber))
                {
                    throw new ArgumentException("Invalid Comtrade channel number");
                }

                result.Add(channelNumber);
            }

            return result;
        }

        /// <summary>
        /// Reads the configuration record's time-stamped containers in ascending time order. It
        /// collects the per-physical-channel multiplier, DC offset, phase shift and
        /// primary/secondary ratios, plus the station-level values. From these it builds an
        /// analogue signal for each requested non-idle tag and a digital signal for each requested
        /// channel that has a type mapping.
        /// </summary>
        private void ConvertPQZConfRecToComtradeConf(BaseConfigurationRecord configurationRecord, SystemElectricalMappingByTime channelsMappingByTime, ref COMTRADEParsedConfAndData configurationAndData)
        {
            DateTime startTimeDateTime = new DateTime(configurationRecord.StartTime.TicksDateTimeFormat);
            PQZDateTime startTime = new PQZDateTime(startTimeDateTime);

            DateTime endTimeDateTime = new DateTime(configurationRecord.EndTime.TicksDateTimeFormat);
            PQZDateTime endTime = new PQZDateTime(endTimeDateTime);



            // An empty configuration container raises a plain Exception before any signal is
            // built.
            if (configurationRecord.TimeToConfigurationContainerDictionary.Count == 0)
            {
                throw new Exception("PQZ Configuration must include records");
            }

            // Sorting the times makes the factor lists below grow in ascending time order. It also
            // makes later entries win for the primary and secondary ratios.
            List<PQZDateTime> timesList = configurationRecord.TimeToConfigurationContainerDictionary.Keys.ToList();
            timesList.Sort();

            // Go over Configuration Container in time ascending order to find virtual channels and all the configurations 
            Dictionary<TagConfigEnum, List<SignalChannelNum>> analogSignalsAndChannelsDictionary = new Dictionary<TagConfigEnum, List<SignalChannelNum>>();

            Dictionary<uint, List<SignalChannelMultFactor>> physicalChannelToMulFactorListDictionary = new Dictionary<uint, List<SignalChannelMultFactor>>();
            Dictionary<uint, List<SignalChannelDCOffset>> physicalChannelToDCOffsetListDictionary = new Dictionary<uint, List<SignalChannelDCOffset>>();
            Dictionary<uint, List<SignalChannelPhaseShift>> physicalChannelToPhaseShiftListDictionary = new Dictionary<uint, List<SignalChannelPhaseShift>>();

            Dictionary<uint, float> physicalChannelToPrimaryFactor = new Dictionary<uint, float>();
            Dictionary<uint, float> physicalChannelToSecondaryFactor = new Dictionary<uint, float>();

            foreach (PQZDateTime time in timesList)
            {
                foreach (ConfigurationParameterAndValue configParaAndVal in configurationRecord.TimeToConfigurationContainerDictionary[time])
                {
                    // Add all configuration except for channel, try and add regular analog signals
                    if (configParaAndVal.ConfigurationParameter is ChannelConfiguration)
                    {
                        ChannelConfiguration channelConfig = configParaAndVal.ConfigurationParameter as ChannelConfiguration;

                        // AddAnalogSignalToConfRecord returns the dictionary, which is reassigned
                        // here; it records which virtual channels carry which tag at each time.
                        analogSignalsAndChannelsDictionary = AddAnalogSignalToConfRecord(time, analogSignalsAndChannelsDictionary, configParaAndVal, channelConfig);

                        if (channelConfig.ParameterEnum == StandardConfigurationEnum.STD_PQZ_MULT_FACTOR)
                        {
                            // Precondition: the value must be a FENROBEXValue<float>; otherwise
                            // the as-cast yields null and reading Value throws
                            // NullReferenceException. The same holds for the other float settings
                            // below.
                            float multValue = (configParaAndVal.ConfigurationValue as FENROBEXValue<float>).Value;
                            SignalChannelMultFactor mulChannelMultFact = new SignalChannelMultFactor(time, multValue);

                            // Each physical channel gets one list that collects its multipliers
                            // across all configuration times; the first entry creates the list.
                            if (!physicalChannelToMulFactorListDictionary.ContainsKey(channelConfig.Channel))
                            {
                                var mulFactorList = new List<SignalChannelMultFactor>();
                                mulFactorList.Add(mulChannelMultFact);
                                physicalChannelToMulFactorListDictionary.Add(channelConfig.Channel, mulFactorList);
                            }
                            else
                            {
                                physicalChannelToMulFactorListDictionary[channelConfig.Channel].Add(mulChannelMultFact);
                            }
                        }
                        else if (channelConfig.ParameterEnum == StandardConfigurationEnum.STD_COMTRADE_DC_OFFSET)
                        {
                            float dcOffsetValue = (configParaAndVal.ConfigurationValue as FENROBEXValue<float>).Value;
                            SignalChannelDCOffset dcOffsetChannel = new SignalChannelDCOffset(time, dcOffsetValue);

                            if (!physicalChannelToDCOffsetListDictionary.ContainsKey(channelConfig.Channel))
                            {
                                var dcOffsetList = new List<SignalChannelDCOffset>();
                                dcOffsetList.Add(dcOffsetChannel);
                                physicalChannelToDCOffsetListDictionary.Add(channelConfig.Channel, dcOffsetList);
                            }
                            else
                            {
                                physicalChannelToDCOffsetListDictionary[channelConfig.Channel].Add(dcOffsetChannel);
                            }
                        }
                        else if (channelConfig.ParameterEnum == StandardConfigurationEnum.STD_PHASE_SHIFT)
                        {
                            float phaseShiftValue = (configParaAndVal.ConfigurationValue as FENROBEXValue<float>).Value;
                            SignalChannelPhaseShift phaseShiftChannel = new SignalChannelPhaseShift(time, phaseShiftValue);

                            if (!physicalChannelToPhaseShiftListDictionary.ContainsKey(channelConfig.Channel))
                            {
                                var phaseShiftList = new List<SignalChannelPhaseShift>();
                                phaseShiftList.Add(phaseShiftChannel);
                                physicalChannelToPhaseShiftListDictionary.Add(channelConfig.Channel, phaseShiftList);
                            }
                            else
                            {
                                physicalChannelToPhaseShiftListDictionary[channelConfig.Channel].Add(phaseShiftChannel);
                            }
                        }
                        else if (channelConfig.ParameterEnum == StandardConfigurationEnum.STD_MAIN_RATIO_PRI)
                        {
                            // The primary and secondary ratios keep only one value per physical
                            // channel, so the value from the latest configuration time overwrites
                            // earlier ones.
                            float primaryValue = (configParaAndVal.ConfigurationValue as FENROBEXValue<float>).Value;
                            physicalChannelToPrimaryFactor[channelConfig.Channel] = primaryValue;
                        }
                        else if (channelConfig.ParameterEnum == StandardConfigurationEnum.STD_MAIN_RATIO_SEC)
                        {
                            float secondaryValue = (configParaAndVal.ConfigurationValue as FENROBEXValue<float>).Value;
                            physicalChannelToSecondaryFactor[channelConfig.Channel] = secondaryValue;
                        }
                    }

                    // add A2d factor
                    else if (configParaAndVal.ConfigurationParameter is StandardConfiguration)
                    {
                        StandardConfiguration standardConfig = configParaAndVal.ConfigurationParameter as StandardConfiguration;

                        if (standardConfig.ParameterEnum == StandardConfigurationEnum.STD_COMTRADE_STATION_NAME)
                        {
                            FENROBEXValue<string> stationNameValue = configParaAndVal.ConfigurationValue as FENROBEXValue<string>;
                            configurationAndData.StationName = stationNameValue.Value;
                        }
                        else if (standardConfig.ParameterEnum == StandardConfigurationEnum.STD_COMTRADE_RECORDING_DEVICE_ID)
                        {
                            FENROBEXValue<string> recorderIdValue = configParaAndVal.ConfigurationValue as FENROBEXValue<string>;
                            // A device id equal to "NOVALUE" is ignored, leaving RecDevID at its
                            // previous value.
                            if (recorderIdValue.Value != "NOVALUE")
                            {
                                configurationAndData.RecDevID = recorderIdValue.Value;
                            }
                        }
                        else if (standardConfig.ParameterEnum == StandardConfigurationEnum.STD_PQZ_A2D_NORM_FACTOR)
                        {
                            // A2D factors are appended with their time, so several configuration
                            // times give several entries in ascending order.
                            FENROBEXValue<uint> a2dFactorValue = configParaAndVal.ConfigurationValue as FENROBEXValue<uint>;
                            configurationAndData.A2DFactor.Add(new A2dFactorByTime(time, a2dFactorValue.Value));
                        }
                    }
                }
            }

            // This first count includes every tag found, idle included. It is replaced below once
            // any non-idle tag is processed, and then reflects only the signals actually created.
            configurationAndData.NumberOfAnalogueChannels = analogSignalsAndChannelsDictionary.Count;

            // The index counts only signals that are created, so ChannelIndex values run 1, 2, 3
            // without gaps. For example, with the tags VA, idle, VB and IA and only VA and IA
            // requested, VA gets 1 and IA gets 2.
            var index = 0;
            foreach (var channelsList in analogSignalsAndChannelsDictionary)
            {
                // Handle Non-recorded channels
                if(channelsList.Key != TagConfigEnum.idle)
                { 
                    var currentTag = ConvertTagConfigToComtradeTag(channelsList.Key);

                    // Tags found in the configuration but not listed in the XML request are
                    // skipped.
                    if (configurationAndData.RequestedSignalsTags.Contains(currentTag))
                    {
                        // Create comtrade channel and set its parameters
                        index++;
                        ComtradeAnalogueSignal analogChannel = new ComtradeAnalogueSignal();
                        analogChannel.ChannelIdentifier = currentTag;
                        analogChannel.ChannelUnits = ConvertTagConfigToChannelUnit(channelsList.Key);
                        analogChannel.SingnalVirtualChannelsNum = channelsList.Value;

                        analogChannel.ChannelIndex = index;



                        foreach (SignalChannelNum signalChNum in channelsList.Value)
                        {
                            ChannelMappingSortedByTime physicalsByTime;
                            // Virtual channel numbers are looked up in the system electrical
                            // mapping; a missing or null mapping leaves the signal without
                            // physical factors for that channel.
                            if (!channelsMappingByTime.VirtualToPhysicals.TryGetValue(signalChNum.ChannelNum, out physicalsByTime) || physicalsByTime == null)
                            {
                                continue;
                            }

                            // Each virtual channel overwrites PhysicalsByTime, so a signal made of
                            // several virtual channels keeps only the last mapping. A virtual
                            // channel with no mapping is skipped.
                            analogChannel.PhysicalsByTime = physicalsByTime;

                            // Go over sorted list and add in order DC offset, phase shift and multi factor for each virtual cahnnel

                            foreach (ChannelMappingStartEndTime time in physicalsByTime.ChannelsAndFactorsByTimeList)
                            {
                                // Each time segment can map up to four physical channels, A to D.
                                // Each one present adds its time-ordered factors to the signal
                                // through AddPhysicalConfigurations.
                                if (time.IsExistsChannelMappingA)
                                {
                                    AddPhysicalConfigurations(physicalChannelToMulFactorListDictionary, physicalChannelToDCOffsetListDictionary, physicalChannelToPhaseShiftListDictionary,
                                        physicalChannelToPrimaryFactor, physicalChannelToSecondaryFactor, analogChannel, time.ChannelMappingDataA.PhysicalChannel);
                                }

                                if (time.IsExistsChannelMappingB)
                                {
                                    AddPhysicalConfigurations(physicalChannelToMulFactorListDictionary, physicalChannelToDCOffsetListDictionary, physicalChannelToPhaseShiftListDictionary,
                                        physicalChannelToPrimaryFactor, physicalChannelToSecondaryFactor, analogChannel, time.ChannelMappingDataB.PhysicalChannel);
                                }

                                if (time.IsExistsChannelMappingC)
                                {
                                    AddPhysicalConfigurations(physicalChannelToMulFactorListDictionary, physicalChannelToDCOffsetListDictionary, physicalChannelToPhaseShiftListDictionary,
                                        physicalChannelToPrimaryFactor, physicalChannelToSecondaryFactor, analogChannel, time.ChannelMappingDataC.PhysicalChannel);
                                }

                                if (time.IsExistsChannelMappingD)
                                {
                                    AddPhysicalConfigurations(physicalChannelToMulFactorListDictionary, physicalChannelToDCOffsetListDictionary, physicalChannelToPhaseShiftListDictionary,
                                        physicalChannelToPrimaryFactor, physicalChannelToSecondaryFactor, analogChannel, time.ChannelMappingDataD.PhysicalChannel);
                                }
                            }
                        }

                        // The signal is added even when none of its virtual channels had a
                        // mapping.
                        configurationAndData.AnalogueSignals.Add(analogChannel);
                    }
                    configurationAndData.NumberOfAnalogueChannels = configurationAndData.AnalogueSignals.Count;
                    // Both counts are refreshed after each non-idle tag. After the digital loop,
                    // NumberOfChannels equals the analogue signal count plus the digital signal
                    // count.
                    configurationAndData.NumberOfChannels = configurationAndData.AnalogueSignals.Count + configurationAndData.DigitalSignals.Count;
                }
            }

            // Add digital channels
            // Create Digital channels from bit channels
            var counter = 1;
            // Digital signals follow the order of the requested numbers. A number with no
            // channel-type mapping is skipped and does not use up a ChannelIndex.
            foreach (uint bitChannelNumber in configurationAndData.RequestedDigitalChannels)
            {
                ChannelTypesSortedByTime channelType;
                if (channelsMappingByTime.ChannelTypeMapping.TryGetValue(bitChannelNumber, out channelType))
                {
                    var digitalChannel = new ComtradeDigitalSignal() { PhaseIdentifier = "0", ChannelIndex = counter, RequestedChannelNumber = bitChannelNumber };
                    NameSortedByTime name;

                    // A configured name, taken from the first entry of its sorted list, takes
                    // priority over the generic identifier based on the channel type.
                    if (channelsMappingByTime.ChannelToName.TryGetValue(bitChannelNumber, out name))
                    {
                        digitalChannel.ChannelIdentifier = name.SortedList.First().Name;
                    }
                    else
                    {
                        // The type comes from the first entry of the sorted list. Types other than
                        // digital input or output leave ChannelIdentifier unset.
                        switch (channelType.SortedList.First().Type)
                        {
                            case ChannelTypeEnum.DigitalInput:
                                digitalChannel.ChannelIdentifier = CHANNEL_DIGITAL_INPUT;
                                break;
                            case ChannelTypeEnum.DigitalOutput:
                                digitalChannel.ChannelIdentifier = CHANNEL_DIGITAL_OUTPUT;
                                break;
                            default:
                                break;
                        }
                    }

                    configurationAndData.DigitalSignals.Add(digitalChannel);
                    // The digital count is raised by one for each created signal, and the total
                    // channel count is recomputed from both signal lists.
                    configurationAndData.NumberOfDigitalChannels++;
                    configurationAndData.NumberOfChannels = configurationAndData.AnalogueSignals.Count + configurationAndData.DigitalSignals.Count;

                    counter++;
                }


            }
        }
    }
}
