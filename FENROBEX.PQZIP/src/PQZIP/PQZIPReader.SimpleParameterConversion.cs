/*
 * Converts one decoded simple-parameter signal, a binary parameter paired with per-channel
 * run-length data, into a list of channel data chunks, a configuration container and a base data
 * record. User-value signals are expanded cycle by cycle into custom measurement parameters, with
 * one timestamp per nominal-frequency cycle, and stored in the record. Other signals become one
 * chunk per existing channel. A Vdc signal becomes a harmonic-average chunk at harmonic 0 with
 * virtual voltage channel configuration. Analogue inputs and outputs become scaled 16- or 32-bit
 * amplitude chunks, chosen by is16ChRec, with name, unit and range configuration. Channel numbers
 * run consecutively from channelNumber, and the Vdc path also advances the reader's
 * _lastVoltageChannel counter.
 */
using FENROBEX.Data.Binary.Chunks;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Data.Common;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Binary.Enums;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.PQZIP;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.BinaryAPI;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Common.Units;
using System.IO;


namespace FENROBEX.PQZIP
{
    public partial class PQZIPReader : BinaryReaderAPI
    {
        #region Private Methods

        /// <summary>
        /// Converts one signal into its outputs. channelNumber is the first channel number this
        /// call assigns, the PQZ times bound the record, and frequencyNominal sets the timestamp
        /// step between cycles. result pairs the chunk list with the configuration entries.
        /// baseDataRec carries timestamps and measurements only for UserValues signals. An
        /// unsupported signal key throws NotSupportedException, so no result is produced for it.
        /// </summary>
        private void ConvertBinarySimpleParameter(KeyValuePair<BinaryParameter, BinarySignal> signal,
      uint channelNumber, NetworkTopology topology, PQZDateTime recordStartTimePQZ,
      PQZDateTime recordENdTimePQZ, int frequencyNominal, out Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer> result, out BaseDataRecord baseDataRec)
        {
            // Both collections are filled in channel order and returned together in result at the
            // end: the chunk list as Item1 and every configuration key/value pair as Item2.
            var channelConfig = new ConfigurationParameterAndValueContainer();
            var chunkDataList = new List<ChannelDataBase>();
            // The record is created first with OK status and the record times, so the out
            // parameter is assigned on every path. Only the UserValues branch adds timestamps and
            // measurements to it.
            baseDataRec = new BaseDataRecord(null, PQZStatus.OK, recordStartTimePQZ, recordENdTimePQZ);

            // The signal value is used as a BinarySimpleParameterSignal, and it is uncompressed
            // once here before Channels or any channel container is read below.
            var binarySimpleParameterSignal = signal.Value as BinarySimpleParameterSignal;
            binarySimpleParameterSignal.UnCompress(true);
            var channels = binarySimpleParameterSignal.Channels;
            // Full-scale value 20 - 0.001 = 19.999. It divides the 16- and 32-bit amplitudes and
            // is stored as each simple analogue chunk's MultFactor.
            float maxDataPoint = 20 - (1 / 1000f);
            // Counts the channels emitted by this call. It is added to channelNumber for numbers
            // and names, and each branch increments it only when it emits a channel.
            uint index = 0;
            bool is16ChRec = false;

            // User values are not written as chunks. Each channel becomes a custom measurement
            // parameter holding one float per cycle.
            if (signal.Key == BinaryParameter.UserValues)
            {
                #region Collecting Custom Measuerement Container

                MeasurementParameterAndValuesContainer customerMeasurementContainer = new MeasurementParameterAndValuesContainer();
                // Per channel key, these map to the parameter whose value list is being filled and
                // to a two-element counter: [current run index, cycles already consumed from that
                // run].
                var channelIndexValuesCounter = new Dictionary<int, MeasurementParameterAndValues>();
                var channelParameterIndexCounter = new Dictionary<int, List<int>>();
                foreach (var channelKey in channels)
                {
                    // The name is CHANNEL_NAME followed by the sum channelNumber + index. For
                    // example, channelNumber 4 and index 1 give CHANNEL_NAME followed by "5".
                    // Every listed channel gets a parameter here, even one for which ChannelExists
                    // later returns false.
                    var cusotmParam = new CustomMeasurementParameter(CHANNEL_NAME + (channelNumber + index), FENROBEXType.REAL4, new SyncInterval(IntervalSynchronized.ISN),
                                     CalculationBase.Instant, QuantityEnum.NONE, AvgCalculationType.Instantaneous);
                    cusotmParam.Details = new MeasurmentsParameterDetails(unit: new StandartUnits(UnitsEnum.Boolean), displayName: "channelName");
                    cusotmParam.Details.SupportInstantParam = SupportInstantParameterEnum.NotSupported;
                    var measurmentVal = new MeasurementParameterAndValues(cusotmParam, PQZStatus.OK);
                    measurmentVal.MeasurementValues = new List<BaseValue>();
                    customerMeasurementContainer.Add(measurmentVal);
                    // Dictionary.Add throws ArgumentException if Channels yields the same key
                    // twice.
                    channelIndexValuesCounter.Add(channelKey, measurmentVal);
                    // Each channel starts at run 0 with zero cycles consumed.
                    channelParameterIndexCounter.Add(channelKey, new List<int>() { 0, 0 });
                    index++;
                }

                #endregion

                #region Building Custom Measurement Parameters + Values

                // The seconds per cycle, for example 1.0 / 50 = 0.02 s. The 1.0 makes this double
                // division, so a zero frequency yields infinity instead of throwing.
                var dtfrq = 1.0 / frequencyNominal;
                var recTime = recordStartTimePQZ;
                // One iteration per signal cycle. Each existing channel receives exactly one value
                // per cycle, so all filled value lists end up the same length as the timestamp
                // list.
                for (int i = 0; i < signal.Value.NumberOfCycles; i++)
                {
                    // The timestamp is recorded before advancing, so cycle i is stamped start + i
                    // * dtfrq. The first cycle sits exactly at the record start.
                    baseDataRec.DataTimeStamps.Add(recTime);
                    recTime = recTime.AddSeconds(dtfrq);
                    foreach (var channelKey in channels)
                    {
                        // A listed channel that does not exist gets no values, and its parameter
                        // keeps an empty list.
                        if (binarySimpleParameterSignal.ChannelExists(channelKey))
                        {
                            //channel container
                            var channelCnt = binarySimpleParameterSignal[channelKey];
                            //user value parameter container values ref
                            var measurmentVal = channelIndexValuesCounter[channelKey];
                            //channel index
                            var channelIndex = channelParameterIndexCounter[channelKey][0];
                            var channelVcycleIndex = channelParameterIndexCounter[channelKey][1];
                            // Run-length expansion: Cycles[k] says how many cycles Values[k]
                            // covers. With Cycles {2,3} and Values {a,b}, cycles 0 and 1 read a.
                            // At cycle 2 the consumed count equals 2, so the counter moves to run
                            // 1, and cycles 2 to 4 read b. The runs must cover NumberOfCycles, or
                            // the indexers run past the end.
                            if (channelVcycleIndex == channelCnt.Cycles[channelIndex])
                            {
                                channelIndex++;
                                channelParameterIndexCounter[channelKey][0] = channelIndex;
                                channelParameterIndexCounter[channelKey][1] = 0;
                            }
                            var value = channelCnt.Values[channelIndex];
                            // The stored value is narrowed to float (REAL4) with OK status.
                            measurmentVal.MeasurementValues.Add(new BaseDataValue<float>((float)value, FENROBEXType.REAL4, DataValueStatus.OK));
                            // The consumed count is raised after the read, so the comparison above
                            // sees how many cycles the current run has already supplied.
                            channelParameterIndexCounter[channelKey][1] = channelParameterIndexCounter[channelKey][1] + 1;
                        }
                    }
                }

                #endregion

                // The filled container is attached to the record once, after all cycles are
                // expanded.
                baseDataRec.AddMeasurementsToContainer(customerMeasurementContainer);
            }
            else //samples stream
            {
                if (is16ChRec)
                {
                    foreach (var channelKey in channels)
                    {
                        if (binarySimpleParameterSignal.ChannelExists(channelKey))
                        {
                            #region 16-Bit Chunk

                            var channelCnt = binarySimpleParameterSignal[channelKey];
                            var data = new ChannelSimpleAnalogue16FormatedData();

                            // Analogue input and output values are divided by 1000 before scaling.
                            // All other signals use them as they are.
                            double divdFactor = 1;
                            if (signal.Key == BinaryParameter.IOAnalogInput || signal.Key == BinaryParameter.IOAnalogOutput)
                            {
                                divdFactor = 1000;
                            }
                            // Run lengths are copied unchanged, so the chunk keeps one amplitude
                            // per run rather than one per cycle.
                            for (int i = 0; i < channelCnt.Cycles.Count(); i++)
                            {
                                data.Cycles.Add(channelCnt.Cycles[i]);
                                // Scales to the signed 16-bit range, with truncation by the cast.
                                // For example, an input value of 5000 gives 5000 / 1000 = 5, and 5
                                // * 32767 / 19.999 ≈ 8192.
                                var byteAmp = (short)(channelCnt.Values[i] / divdFactor * (Math.Pow(2d, 15d) - 1) / maxDataPoint);
                                data.Amplitude.Add(byteAmp);
                            }
                            var chunkData = new ChannelSimpleAnalogue16();
                            chunkData.Data = data.GetRawData();
                            // The scale divisor is stored with the chunk next to its serialized
                            // cycles and amplitudes.
                            chunkData.MultFactor = maxDataPoint;
                            var channelInd = string.Empty;
                            // This key, numbered channelNumber + index, receives the measurement
                            // type chosen by the signal key below.
                            var chConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelBinaryRecorded, FENROBEXType.UINT1, channelNumber + index);
                            if (signal.Key == BinaryParameter.IOAnalogInput)
                            {
                                channelConfig.Add(chConfig, new FENROBEXValue<byte>((byte)SimpleChannelMeasurementType.AnalogInput, FENROBEXType.UINT1));
                                // Analogue names use the one-based index + 1, while channel
                                // numbers use channelNumber + index.
                                channelInd = ANALOG_INPUT + (index + 1);
                            }
                            else if (signal.Key == BinaryParameter.IOAnalogOutput)
                            {
                                channelConfig.Add(chConfig, new FENROBEXValue<byte>((byte)SimpleChannelMeasurementType.AnalogOutput, FENROBEXType.UINT1));
                                channelInd = ANALOG_OUTPUT + (index + 1);
                            }
                            else if (signal.Key == BinaryParameter.UserValues)
                            {
                                channelConfig.Add(chConfig, new FENROBEXValue<byte>((byte)SimpleChannelMeasurementType.CustomParameter, FENROBEXType.UINT1));
                                channelInd = CHANNEL_NAME + (channelNumber + index);
                            }
                            else
                            {
                                // Any other key stops the whole conversion. Chunks and
                                // configuration built for earlier channels in this call are not
                                // returned.
                                throw new NotSupportedException("not supported channel type : " + signal.Key.ToString());
                            }
                            var sigNameConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelBinarySignal, FENROBEXType.STRING, channelNumber + index);
                            var channleName = new FENROBEXValue<string>(channelInd, FENROBEXType.STRING);

                            //signal name reciorded param
                            channelConfig.Add(sigNameConfig, channleName);
                            var uniConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelUnitsRecorded, FENROBEXType.STRING, channelNumber + index);
                            // The recorded unit is the STD_VOLT name for every signal kind on this
                            // path.
                            var unitName = new FENROBEXValue<string>(UnitsEnum.STD_VOLT.ToString(), FENROBEXType.STRING);
                            channelConfig.Add(uniConfig, unitName);

                            // The data range and the recording range below both use the MIN_VALUE
                            // and MAX_VALUE constants.
                            var minConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMinimumData, FENROBEXType.REAL4, channelNumber + index);
                            var minValue = new FENROBEXValue<float>(MIN_VALUE, FENROBEXType.REAL4);
                            channelConfig.Add(minConfig, minValue);

                            var maxConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMaximumData, FENROBEXType.REAL4, channelNumber + index);
                            var maxValue = new FENROBEXValue<float>(MAX_VALUE, FENROBEXType.REAL4);
                            channelConfig.Add(maxConfig, maxValue);

                            var minrecConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMinimumRecording, FENROBEXType.REAL4, channelNumber + index);
                            var minrecValue = new FENROBEXValue<float>(MIN_VALUE, FENROBEXType.REAL4);
                            channelConfig.Add(minrecConfig, minrecValue);

                            var maxrecConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMaximumRecording, FENROBEXType.REAL4, channelNumber + index);
                            var maxrecValue = new FENROBEXValue<float>(MAX_VALUE, FENROBEXType.REAL4);
                            channelConfig.Add(maxrecConfig, maxrecValue);

                            var chNoConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelRecorded, FENROBEXType.UINT2, channelNumber + index);
                            // The channel number is narrowed to ushort for the UINT2 value, so the
                            // number must stay below 65536.
                            var chNoValue = new FENROBEXValue<ushort>((ushort)(channelNumber + index), FENROBEXType.UINT2);
                            channelConfig.Add(chNoConfig, chNoValue);

                            chunkDataList.Add(chunkData);
                            index++;

                            #endregion
                        }
                    }
                }
                else //8ch limited record - no userValues +fake vdc
                {
                    // This path handles either a Vdc signal, written as a harmonic chunk, or
                    // analogue inputs and outputs, written as 32-bit chunks.
                    foreach (var channelKey in channels)
                    {
                        if (binarySimpleParameterSignal.ChannelExists(channelKey))
                        {
                            //channel container
                            var channelCnt = binarySimpleParameterSignal[channelKey];
                            if (signal.Key == BinaryParameter.Vdc)
                            {

                                #region 32Fake Harmonic-dcEvltg chunk

                                // The scale comes from the data itself: the larger absolute
                                // extreme, times 10. For example, a minimum of -3 and a maximum of
                                // 12 give maxAmplitudeEx 12 and maxDataPointEx 120.
                                double maxV = channelCnt.Values.Max();
                                var maxAmplitudeEx = (float)Math.Max(Math.Abs(channelCnt.Values.Min()), Math.Abs(maxV));
                                var maxDataPointEx = maxAmplitudeEx * 10;

                                var data2ExData = new ChannelHarmonicsAverageXYFormatedData();
                                var harmonicsaEx = new HarmonicData();
                                for (int i = 0; i < channelCnt.Cycles.Count(); i++)
                                {
                                    harmonicsaEx.Cycles.Add(channelCnt.Cycles[i]);
                                    // Each value becomes value * √2 * (2^23 - 1) / maxDataPointEx.
                                    // With the example above, 12 maps to about 1,186,300, about
                                    // 0.141 of the 24-bit full scale of 8,388,607. When every
                                    // value is zero, the guard writes 0 instead of dividing by
                                    // zero.
                                    if (maxDataPointEx != 0)
                                        harmonicsaEx.XParams.Add((int)(channelCnt.Values[i] * Math.Sqrt(2) * (Math.Pow(2d, 23d) - 1) / maxDataPointEx));
                                    else
                                        harmonicsaEx.XParams.Add(0);
                                    // Only the X component carries data, and Y is always 0.
                                    harmonicsaEx.YParams.Add(0);
                                }

                                // All runs are stored under harmonic 0.
                                data2ExData.AddHarmonic(0, harmonicsaEx);

                                var chunkData2Ex = new ChannelHarmonicsAverage();
                                chunkData2Ex.Data = data2ExData.GetRawData();
                                // The data-derived divisor becomes the MultFactor, with no DC
                                // offset.
                                chunkData2Ex.MultFactor = maxDataPointEx;
                                chunkData2Ex.DcOffset = 0f;
                                chunkDataList.Add(chunkData2Ex);

                                // The physical recorded entries use channelNumber itself, not
                                // channelNumber + index.
                                var chRecConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelRecorded, FENROBEXType.UINT2, channelNumber);
                                var chRecValue = new FENROBEXValue<ushort>((ushort)(channelNumber), FENROBEXType.UINT2);
                                channelConfig.Add(chRecConfig, chRecValue);

                                // Advances the reader-level voltage channel counter once per Vdc
                                // channel converted. This state is shared with other reader
                                // methods.
                                _lastVoltageChannel = _lastVoltageChannel + 1;
                                var sigNameConfig = new FENROBEXValue<string>("Physical voltage DC", FENROBEXType.STRING);
                                var channelNameConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelBinarySignal, FENROBEXType.STRING, channelNumber);

                                channelConfig.Add(channelNameConfig, sigNameConfig);
                                var log = new ChannelConfiguration(StandardConfigurationEnum.ChannelBinaryRecorded, FENROBEXType.UINT1, channelNumber);
                                channelConfig.Add(log, new FENROBEXValue<byte>((byte)0, FENROBEXType.UINT1));
                                var logFrqEvltg = new ChannelConfiguration(StandardConfigurationEnum.ChannelLogDataFrequentEvents, FENROBEXType.UINT1, channelNumber);
                                channelConfig.Add(logFrqEvltg, new FENROBEXValue<byte>((byte)0, FENROBEXType.UINT1));

                                TopologyEnum topologyEnum = ConvertDataRecTopologyToTopologyType(topology);
                                // The following configuration entries are keyed on a virtual
                                // channel number derived from the signal key rather than on
                                // channelNumber.
                                var voltageChannelNumber = ConvertBinaryParameterToVirtualChannelNumber(signal.Key);
                                var visualNameConfig1 = new ChannelConfiguration(StandardConfigurationEnum.ChannelBinarySignal, FENROBEXType.STRING, voltageChannelNumber);
                                // The virtual channel's signal name is the D1 tag name.
                                var diNameValue1 = new FENROBEXValue<string>((TagConfigEnum.D1).ToString(), FENROBEXType.STRING);
                                channelConfig.Add(visualNameConfig1, diNameValue1);

                                var isVirtualChannelConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelVirtualChannel, FENROBEXType.BOOL, voltageChannelNumber);
                                var isVirtualChannelValue = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
                                channelConfig.Add(isVirtualChannelConfig, isVirtualChannelValue);

                                var chTypeConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMeasurementType, FENROBEXType.UINT1, voltageChannelNumber);
                                var chTypeValue = new FENROBEXValue<byte>((byte)SimpleChannelMeasurementType.LowVoltageDC, FENROBEXType.UINT1);
                                channelConfig.Add(chTypeConfig, chTypeValue);

                                var chSensorConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelSensitivity, FENROBEXType.REAL8, voltageChannelNumber);
                                // The sensitivity is the data-derived peak magnitude
                                // maxAmplitudeEx, widened to double.
                                var chSensorValue = new FENROBEXValue<double>((double)maxAmplitudeEx, FENROBEXType.REAL8);
                                channelConfig.Add(chSensorConfig, chSensorValue);

                                var chMultConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelDataSummationFactor, FENROBEXType.UINT4, voltageChannelNumber);
                                // The summation factor is fixed at 1.
                                var chMultValue = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
                                channelConfig.Add(chMultConfig, chMultValue);

                                var connectionTypeConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelSensorConnectionType, FENROBEXType.UINT1, voltageChannelNumber);
                                // The connection type comes from the record topology converted at
                                // the start of this block.
                                var connectionTypeValue = new FENROBEXValue<byte>((byte)topologyEnum, FENROBEXType.UINT1);
                                channelConfig.Add(connectionTypeConfig, connectionTypeValue);

                                var chLogConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelBinaryRecorded, FENROBEXType.UINT1, voltageChannelNumber);
                                var chLogValue = new FENROBEXValue<byte>((byte)0, FENROBEXType.UINT1);
                                channelConfig.Add(chLogConfig, chLogValue);

                                //voltage meas parmaters
                                var upConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalVln, FENROBEXType.UINT4, voltageChannelNumber);
                                // The nominal Vdc is written as 1.0, and the nominal line value
                                // holds channelNumber.
                                var uc = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalVdc, FENROBEXType.REAL4, voltageChannelNumber);
                                var upValue = new FENROBEXValue<uint>(channelNumber, FENROBEXType.UINT4);

                                var udcvalue = new FENROBEXValue<float>((float)1, FENROBEXType.REAL4);
                                channelConfig.Add(upConfig, upValue);
                                channelConfig.Add(uc, udcvalue);

                                var ul1Config = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalVl1, FENROBEXType.UINT4, voltageChannelNumber);
                                var up1Config = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalVl2, FENROBEXType.UINT4, voltageChannelNumber);
                                var upc1Config = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalVl3, FENROBEXType.UINT4, voltageChannelNumber);
                                var udc1Config = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalVl1R, FENROBEXType.REAL4, voltageChannelNumber);
                                var udc2Config = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalVl2R, FENROBEXType.REAL4, voltageChannelNumber);
                                var udc3Config = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalVl3R, FENROBEXType.REAL4, voltageChannelNumber);

                                // The per-line nominals and their REAL4 counterparts are all
                                // written as zero.
                                var upValue1 = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                                var upValue2 = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                                var upValue3 = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                                var udc1Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                                var udc2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                                var udc3Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                                channelConfig.Add(ul1Config, upValue1);
                                channelConfig.Add(up1Config, upValue2);
                                channelConfig.Add(upc1Config, upValue3);
                                channelConfig.Add(udc1Config, udc1Value);
                                channelConfig.Add(udc2Config, udc2Value);
                                channelConfig.Add(udc3Config, udc3Value);

                                chunkDataList.Add(chunkData2Ex);
                                index++;

                                #endregion
                            }
                            else
                            {
                                #region 32-Bit Chunk

                                // Same layout as the 16-bit path, but with int amplitudes on a
                                // 2^31 - 1 scale.
                                var data = new ChannelSimpleAnalogue32FormatedData();
                                double divdFactor = 1;
                                if (signal.Key == BinaryParameter.IOAnalogInput || signal.Key == BinaryParameter.IOAnalogOutput)
                                {
                                    divdFactor = 1000;
                                }
                                for (int i = 0; i < channelCnt.Cycles.Count(); i++)
                                {
                                    data.Cycles.Add(channelCnt.Cycles[i]);
                                    // For example, a non-IO value of 10 gives 10 * 2147483647 /
                                    // 19.999 ≈ 1,073,795,500. A value whose magnitude after the
                                    // divide exceeds 19.999 would not fit the 31-bit range.
                                    var byteAmp = (int)(channelCnt.Values[i] / divdFactor * (Math.Pow(2d, 31d) - 1) / maxDataPoint);
                                    data.Amplitude.Add(byteAmp);
                                }
                                var chunkData = new ChannelSimpleAnalogue32();
                                chunkData.Data = data.GetRawData();
                                chunkData.MultFactor = maxDataPoint;
                                var channelInd = string.Empty;
                                var chConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelBinaryRecorded, FENROBEXType.UINT1, channelNumber + index);
                                if (signal.Key == BinaryParameter.IOAnalogInput)
                                {
                                    channelConfig.Add(chConfig, new FENROBEXValue<byte>((byte)SimpleChannelMeasurementType.AnalogInput, FENROBEXType.UINT1));
                                    channelInd = ANALOG_INPUT + (index + 1);
                                }
                                else if (signal.Key == BinaryParameter.IOAnalogOutput)
                                {
                                    channelConfig.Add(chConfig, new FENROBEXValue<byte>((byte)SimpleChannelMeasurementType.AnalogOutput, FENROBEXType.UINT1));
                                    channelInd = ANALOG_OUTPUT + (index + 1);
                                }
                                else if (signal.Key == BinaryParameter.UserValues)
                                {
                                    // On this path the UserValues case yields the CustomParameter
                                    // type and a CHANNEL_NAME-based name, matching the naming used
                                    // by the custom parameters above.
                                    channelConfig.Add(chConfig, new FENROBEXValue<byte>((byte)SimpleChannelMeasurementType.CustomParameter, FENROBEXType.UINT1));
                                    channelInd = CHANNEL_NAME + (channelNumber + index);
                                }
                                else
                                {
                                    // An unsupported key, such as any key other than Vdc or an
                                    // analogue input or output, aborts the conversion with
                                    // NotSupportedException.
                                    throw new NotSupportedException("not supported channel type : " + signal.Key.ToString());
                                }

                                // Names, units and ranges match the 16-bit path, but this path
                                // adds no ChannelRecorded entry.
                                var sigNameConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelBinarySignal, FENROBEXType.STRING, channelNumber + index);
                                var channleName = new FENROBEXValue<string>(channelInd, FENROBEXType.STRING);

                                //signal name reciorded param
                                channelConfig.Add(sigNameConfig, channleName);
                                var uniConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelUnitsRecorded, FENROBEXType.STRING, channelNumber + index);
                                var unitName = new FENROBEXValue<string>(UnitsEnum.STD_VOLT.ToString(), FENROBEXType.STRING);
                                channelConfig.Add(uniConfig, unitName);

                                var minConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMinimumData, FENROBEXType.REAL4, channelNumber + index);
                                var minValue = new FENROBEXValue<float>(MIN_VALUE, FENROBEXType.REAL4);
                                channelConfig.Add(minConfig, minValue);

                                var maxConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMaximumData, FENROBEXType.REAL4, channelNumber + index);
                                var maxValue = new FENROBEXValue<float>(MAX_VALUE, FENROBEXType.REAL4);
                                channelConfig.Add(maxConfig, maxValue);

                                var minrecConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMinimumRecording, FENROBEXType.REAL4, channelNumber + index);
                                var minrecValue = new FENROBEXValue<float>(MIN_VALUE, FENROBEXType.REAL4);
                                channelConfig.Add(minrecConfig, minrecValue);

                                var maxrecConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelMaximumRecording, FENROBEXType.REAL4, channelNumber + index);
                                var maxrecValue = new FENROBEXValue<float>(MAX_VALUE, FENROBEXType.REAL4);
                                channelConfig.Add(maxrecConfig, maxrecValue);

                                // The chunk is appended after its configuration, and index
                                // advances so the next channel takes the next number.
                                chunkDataList.Add(chunkData);
                                index++;

                                #endregion
                            }
                        }
                    }
                }
            }
            // The result is built only when no exception occurred. Item1 holds the chunks in
            // emission order, and Item2 holds all the configuration entries.
            result = Tuple.Create(chunkDataList, channelConfig);

        }

        #endregion 
    }
}
