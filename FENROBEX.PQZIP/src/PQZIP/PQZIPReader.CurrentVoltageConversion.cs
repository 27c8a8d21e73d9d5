/*
 * Turns one decoded current or voltage signal into channel data and configuration entries for the
 * reader's output model. The signal's harmonic table is sorted by order, filtered, and converted
 * one component at a time into a single ChannelHarmonicsAverage item scaled by ten times the
 * signal's nominal. Alongside it, the method builds configuration for the physical channel, whose
 * label number comes from per-reader running counters of current and voltage channels. It can also
 * add a single virtual channel, a dual channel and a ground channel, each enabled by helper checks
 * on the topology and the signals already present. The derived channels are described as matrix
 * weights over the physical channel and an auxiliary channel, and the last read info record
 * decides one flag per harmonic.
 */
using FENROBEX.Data.BinaryAPI;
using FENROBEX.Data.Configurations.Enums;
using System.Collections.Generic;
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Node.Common.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.PQZIP
{
    public partial class PQZIPReader : BinaryReaderAPI
    {

        /// <summary>
        /// Returns a pair holding the channel data list and the configuration container; on success
        /// the list has exactly one item, and when the signal's nominal is positive infinity both
        /// items are null instead. The signal value must be a BinaryCurrentVoltageSignal, since the
        /// as-cast below yields null for any other type and the Nominal read would then throw. Each
        /// successful call advances either the current or the voltage counter by one, so the order
        /// in which signals are converted decides the physical channel numbers that appear in the
        /// labels.
        /// </summary>
        private Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer> ConvertBinaryCurrentVoltageSignal(KeyValuePair<BinaryParameter, BinarySignal> signal, uint channelNumber, NetworkTopology topology, IEnumerable<BinaryParameter> existingSignals, ref MeasurementParameterAndValuesContainer measurementContainer)
        {
            // Collects every configuration entry built below; each key is a ChannelConfiguration
            // naming the parameter, its wire type and the channel it belongs to.
            ConfigurationParameterAndValueContainer configuration = new ConfigurationParameterAndValueContainer();
            ChannelDataBase channelHarmonicData;
            // Channel number used only by the single virtual channel block; it is computed for
            // every signal even when that block is skipped.
            uint virtualChannel = ConvertBinaryParameterToVirtualChannelNumber(signal.Key);
            // The tag type decides the current/voltage split for labels and counters, and is
            // written as the virtual channel's label text and function byte.
            TagConfigEnum type = ConvertSignalParamToTagType(signal.Key);

            ChannelHarmonicsAverageXYFormatedData harmonicAverageFormatData = new ChannelHarmonicsAverageXYFormatedData();

            BinaryCurrentVoltageSignal harmonics = signal.Value as BinaryCurrentVoltageSignal;

            // A positive-infinite nominal ends the conversion early: the return happens before
            // UnCompress and before either channel counter is incremented, so a skipped signal
            // consumes no physical channel number.
            if (float.IsPositiveInfinity(harmonics.Nominal) == true)
            {
                return new Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer>(null, null);
            }
            // The adjusted nominal is what the component conversion receives and what the virtual
            // channel records; a reported nominal of 0 reaches them as 1.
            float nominal = harmonics.Nominal;
            if (nominal == 0)
            {
                nominal = 1;
            }

            // multFactor is taken from the raw nominal, not the adjusted one: a nominal of 230
            // gives 2300, while a nominal of 0 gives 0 even though nominal became 1. A zero
            // multFactor changes which harmonic orders pass the filter in the loop and is stored
            // on the channel data as it is.
            float multFactor = harmonics.Nominal * 10;
            float tolerance = harmonics.Tolerance;
            // Called before Harmonics is read, so the key list below is taken from the table as it
            // stands after this call.
            harmonics.UnCompress(true);

            // Keys are copied and sorted ascending so orders 0 and 1 are visited before higher
            // orders; the filter depends on that order through metDefaultHarmonic.
            List<int> unsortedKeys = harmonics.Harmonics.Keys.ToList();
            unsortedKeys.Sort();

            // Becomes true once order 0 or 1 has been visited. It is set after that key's own
            // check, so the first of these keys is always evaluated while it is still false.
            bool metDefaultHarmonic = false;
            foreach (int key in unsortedKeys)
            {
                // Recomputed for each key; it can only become true for key 0 of I1, I2, I3 or IN
                // on a G4500 or G3500 unit, and stays false whenever no info record has been read.
                bool isG5FPGAHarmonic = false;

                if (this._LastInfoRecord != null)
                {
                    // Technology is read from the most recent info record held by the reader, so
                    // its value at the time of this call decides the flag for every key of this
                    // signal.
                    if (this._LastInfoRecord.Technology == PORTABLE_TECHNOLOGY_G4500 || this._LastInfoRecord.Technology == PORTABLE_TECHNOLOGY_G3500)
                    {
                        if (key == 0)
                        {
                            if (signal.Key == BinaryParameter.I1 || signal.Key == BinaryParameter.I2 || signal.Key == BinaryParameter.I3 || signal.Key == BinaryParameter.IN)
                            {
                                isG5FPGAHarmonic = true;
                            }
                        }
                    }
                }

                Harmonic harmonic;
                // Keys come from the same dictionary, so this lookup is expected to find every key
                // in the sorted list.
                if (harmonics.Harmonics.TryGetValue(key, out harmonic))
                {
                    // A component is kept if no order 0 or 1 has been seen yet, if its order is 0
                    // or 1, or if the flag is false and multFactor is non-zero. With keys 0, 1, 2,
                    // 3 and multFactor 2300 all four are kept; with multFactor 0 only 0 and 1
                    // remain, because order 2 fails every clause. Since the flag can only be true
                    // for key 0, which the order test already admits, the flag changes the
                    // conversion call but not which keys pass.
                    if (metDefaultHarmonic == false || key <= 1 || (isG5FPGAHarmonic == false && multFactor != 0))
                    {
                        // Each kept component is converted with the adjusted nominal and
                        // multFactor; the flag is passed through so the helper knows which key-0
                        // current components came from those two unit types.
                        HarmonicData harmonicFormatData = ConvertHarmonicComponentToChannelHarmonicAverage(harmonic, nominal, multFactor, isG5FPGAHarmonic);
                        // Components are added under their own key in ascending order, matching
                        // the sorted loop.
                        harmonicAverageFormatData.AddHarmonic(key, harmonicFormatData);
                    }
                }

                if (key == 0 || key == 1)
                {
                    metDefaultHarmonic = true;
                }
            }

            // Tolerance is given at construction, while raw data, multFactor and a DC offset of 0
            // are set afterwards on the single channel data item.
            channelHarmonicData = new ChannelHarmonicsAverage(false, tolerance);
            // Raw data is taken after the loop so it reflects every component that passed the
            // filter.
            channelHarmonicData.Data = harmonicAverageFormatData.GetRawData();
            channelHarmonicData.MultFactor = multFactor;
            channelHarmonicData.DcOffset = 0;

            List<ChannelDataBase> harmonicList = new List<ChannelDataBase>();
            harmonicList.Add(channelHarmonicData);

            // Sampling mode for the physical channel stores the channel number itself as a 16-bit
            // value; in an unchecked context the ushort cast keeps only the low 16 bits of numbers
            // above 65535.
            ChannelConfiguration samplingMode = new ChannelConfiguration(StandardConfigurationEnum.SAMPLING_MODE, FENROBEXType.UINT2, channelNumber);
            FENROBEXValue<ushort> samplingModeValue = new FENROBEXValue<ushort>((ushort)channelNumber, FENROBEXType.UINT2);
            configuration.Add(samplingMode, samplingModeValue);

            // The label starts as the voltage text and is switched to the current text only for
            // current-type tags.
            string label = "Physical voltage channel ";
            uint physicalChannelIndex;
            if (TagPhaseUtils.IsTagOfCurrentType(type) == true)
            {
                label = "Physical current channel ";
                // Pre-increment on a per-reader counter: if _lastCurrentChannel is 0 before the
                // call, this signal gets index 1 and the label "Physical current channel 1".
                // Current and voltage channels are numbered independently, so the next voltage
                // signal takes its index from _lastVoltageChannel instead.
                physicalChannelIndex = ++_lastCurrentChannel;
            }
            else
            {
                physicalChannelIndex = ++_lastVoltageChannel;
            }
            label += physicalChannelIndex;

            FENROBEXValue<string> labelValue = new FENROBEXValue<string>(label, FENROBEXType.STRING);
            ConfigurationParameterBase labelConfig = new ChannelConfiguration(StandardConfigurationEnum.USER_SIGNAL_LABEL, FENROBEXType.STRING, channelNumber);
            configuration.Add(labelConfig, labelValue);

            ConfigurationParameterBase signalTypeConfig = new ChannelConfiguration(StandardConfigurationEnum.SIGNAL_TYPE, FENROBEXType.UINT1, channelNumber);
            FENROBEXValue<byte> signalTypeValue;
            // Signal type is 0 for a voltage signal object or a Voltage_AC_IntervalAverages tag,
            // and 1 otherwise. The virtual, dual and ground blocks test only the object type, so a
            // non-voltage object with that tag gets 0 here but 1 on those channels.
            if (harmonics is BinaryVoltageSignal || type == TagConfigEnum.Voltage_AC_IntervalAverages)
            {
                signalTypeValue = new FENROBEXValue<byte>(0, FENROBEXType.UINT1);
            }
            else
            {
                signalTypeValue = new FENROBEXValue<byte>(1, FENROBEXType.UINT1);
            }
            configuration.Add(signalTypeConfig, signalTypeValue);

            // Option flags are written as 0 for every physical channel.
            ConfigurationParameterBase optionFlagsConfig = new ChannelConfiguration(StandardConfigurationEnum.OPTION_FLAGS, FENROBEXType.UINT1, channelNumber);
            FENROBEXValue<byte> optionFlagsValue;
            optionFlagsValue = new FENROBEXValue<byte>(0, FENROBEXType.UINT1);
            configuration.Add(optionFlagsConfig, optionFlagsValue);

            // Topology is converted once, and the same byte is written as CHANNEL_TOPOLOGY on each
            // derived channel below.
            TopologyEnum pqsibTopology = this.ConvertDataRecTopologyToTopologyType(topology);
            // Single virtual channel block: the virtual channel becomes a logic channel whose
            // label is the tag name, whose function byte is the tag's numeric value and whose
            // nominal is the adjusted nominal, so a reported 0 is stored as 1.
            if (this.IsSingleVirtualChannelNeeded(topology, type))
            {
                ConfigurationParameterBase labelConfig1 = new ChannelConfiguration(StandardConfigurationEnum.USER_SIGNAL_LABEL, FENROBEXType.STRING, virtualChannel);
                FENROBEXValue<string> labelValue1 = new FENROBEXValue<string>(type.ToString(), FENROBEXType.STRING);
                configuration.Add(labelConfig1, labelValue1);

                ConfigurationParameterBase labelConfig2 = new ChannelConfiguration(StandardConfigurationEnum.LOGIC_CHANNEL, FENROBEXType.BOOL, virtualChannel);
                FENROBEXValue<bool> labelValue2 = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
                configuration.Add(labelConfig2, labelValue2);

                ConfigurationParameterBase channelFunctionConfig = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_FUNCTION, FENROBEXType.UINT1, virtualChannel);
                FENROBEXValue<byte> channelFunctionValue = new FENROBEXValue<byte>((byte)type, FENROBEXType.UINT1);
                configuration.Add(channelFunctionConfig, channelFunctionValue);

                ConfigurationParameterBase nominalValue = new ChannelConfiguration(StandardConfigurationEnum.NOMINAL_VALUE, FENROBEXType.REAL8, virtualChannel);
                FENROBEXValue<double> nominalValueValue = new FENROBEXValue<double>(nominal, FENROBEXType.REAL8);
                configuration.Add(nominalValue, nominalValueValue);

                // Physical path is fixed at 1; current-type tags also get the auxiliary current
                // path set to 1.
                ConfigurationParameterBase inPath = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_PHYSICAL_PATH_PQ_SIBS, FENROBEXType.UINT4, virtualChannel);
                FENROBEXValue<uint> inPathValue = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
                configuration.Add(inPath, inPathValue);

                if (TagPhaseUtils.IsTagOfCurrentType(type))
                {
                    ConfigurationParameterBase inPathAux = new ChannelConfiguration(StandardConfigurationEnum.CURRENT_CHANNEL_PHYSICAL_PATH_PQ_SIBS_AUX, FENROBEXType.UINT4, virtualChannel);
                    FENROBEXValue<uint> inPathAuxValue = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
                    configuration.Add(inPathAux, inPathAuxValue);
                }

                ConfigurationParameterBase topologyConfig = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TOPOLOGY, FENROBEXType.UINT1, virtualChannel);
                FENROBEXValue<byte> topologyValue = new FENROBEXValue<byte>((byte)pqsibTopology, FENROBEXType.UINT1);
                configuration.Add(topologyConfig, topologyValue);

                ConfigurationParameterBase signalTypeConfigV = new ChannelConfiguration(StandardConfigurationEnum.SIGNAL_TYPE, FENROBEXType.UINT1, virtualChannel);
                FENROBEXValue<byte> signalTypeValueV;
                if (harmonics is BinaryVoltageSignal)
                {
                    signalTypeValueV = new FENROBEXValue<byte>(0, FENROBEXType.UINT1);
                }
                else
                {
                    signalTypeValueV = new FENROBEXValue<byte>(1, FENROBEXType.UINT1);
                }
                configuration.Add(signalTypeConfigV, signalTypeValueV);

                // Only the first column refers to a source channel, the physical channel with row
                // weight 1; the auxiliary and second-column pairs below are all written as 0.
                ConfigurationParameterBase collumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN, FENROBEXType.UINT4, virtualChannel);
                ChannelConfiguration row = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW, FENROBEXType.REAL4, virtualChannel);
                FENROBEXValue<uint> collumnValue = new FENROBEXValue<uint>(channelNumber, FENROBEXType.UINT4);
                FENROBEXValue<float> rowValue = new FENROBEXValue<float>(1, FENROBEXType.REAL4);
                configuration.Add(collumn, collumnValue);
                configuration.Add(row, rowValue);

                ChannelConfiguration collumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_AUX, FENROBEXType.UINT4, virtualChannel);
                ChannelConfiguration collumn3 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2, FENROBEXType.UINT4, virtualChannel);
                ChannelConfiguration collumn4 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2_AUX, FENROBEXType.UINT4, virtualChannel);
                ChannelConfiguration row2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_AUX, FENROBEXType.REAL4, virtualChannel);
                ChannelConfiguration row3 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2, FENROBEXType.REAL4, virtualChannel);
                ChannelConfiguration row4 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2_AUX, FENROBEXType.REAL4, virtualChannel);
                FENROBEXValue<uint> collumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                FENROBEXValue<uint> collumn3Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                FENROBEXValue<uint> collumn4Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                FENROBEXValue<float> row2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                FENROBEXValue<float> row3Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                FENROBEXValue<float> row4Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                configuration.Add(collumn2, collumn2Value);
                configuration.Add(collumn3, collumn3Value);
                configuration.Add(collumn4, collumn4Value);
                configuration.Add(row2, row2Value);
                configuration.Add(row3, row3Value);
                configuration.Add(row4, row4Value);
            }

            // Dual channel block: runs only when the helper returns true, and the helper supplies
            // the dual tag, its channel number and the auxiliary channel used in its matrix.
            TagConfigEnum dualTag;
            uint dualChannel;
            uint dualAuxChannel;
            if (this.ConvertBinaryParameterToVirtualDualChannelNumber(signal.Key, topology, existingSignals, out dualTag, out dualChannel, out dualAuxChannel))
            {
                ConfigurationParameterBase labelConfig1 = new ChannelConfiguration(StandardConfigurationEnum.USER_SIGNAL_LABEL, FENROBEXType.STRING, dualChannel);
                FENROBEXValue<string> labelValue1 = new FENROBEXValue<string>(dualTag.ToString(), FENROBEXType.STRING);
                configuration.Add(labelConfig1, labelValue1);

                ConfigurationParameterBase labelConfig2 = new ChannelConfiguration(StandardConfigurationEnum.LOGIC_CHANNEL, FENROBEXType.BOOL, dualChannel);
                FENROBEXValue<bool> labelValue2 = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
                configuration.Add(labelConfig2, labelValue2);

                ConfigurationParameterBase channelFunctionConfig = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_FUNCTION, FENROBEXType.UINT1, dualChannel);
                FENROBEXValue<byte> channelFunctionValue = new FENROBEXValue<byte>((byte)dualTag, FENROBEXType.UINT1);
                configuration.Add(channelFunctionConfig, channelFunctionValue);

                // Nominal is derived from the raw signal nominal by the square root of 3: divided
                // for a current-type dual tag, multiplied otherwise. A nominal of 230 gives about
                // 398.4, and 5 for a current tag gives about 2.887; a raw nominal of 0 stays 0
                // here, unlike the adjusted value used above.
                double nominalResValue;
                if (TagPhaseUtils.IsTagOfCurrentType(dualTag))
                {
                    nominalResValue = harmonics.Nominal / Math.Sqrt(3);
                }
                else
                {
                    nominalResValue = harmonics.Nominal * Math.Sqrt(3);
                }

                ConfigurationParameterBase nominalValue = new ChannelConfiguration(StandardConfigurationEnum.NOMINAL_VALUE, FENROBEXType.REAL8, dualChannel);
                FENROBEXValue<double> nominalValueValue = new FENROBEXValue<double>(nominalResValue, FENROBEXType.REAL8);
                configuration.Add(nominalValue, nominalValueValue);

                // Path entries follow the same rule as the virtual channel, but the auxiliary
                // current path is chosen by the dual tag's type, not by the signal's tag.
                ConfigurationParameterBase inPath = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_PHYSICAL_PATH_PQ_SIBS, FENROBEXType.UINT4, dualChannel);
                FENROBEXValue<uint> inPathValue = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
                configuration.Add(inPath, inPathValue);

                if (TagPhaseUtils.IsTagOfCurrentType(dualTag))
                {
                    ConfigurationParameterBase inPathAux = new ChannelConfiguration(StandardConfigurationEnum.CURRENT_CHANNEL_PHYSICAL_PATH_PQ_SIBS_AUX, FENROBEXType.UINT4, dualChannel);
                    FENROBEXValue<uint> inPathAuxValue = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
                    configuration.Add(inPathAux, inPathAuxValue);
                }

                ConfigurationParameterBase topologyConfig = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TOPOLOGY, FENROBEXType.UINT1, dualChannel);
                FENROBEXValue<byte> topologyValue = new FENROBEXValue<byte>((byte)pqsibTopology, FENROBEXType.UINT1);
                configuration.Add(topologyConfig, topologyValue);

                ConfigurationParameterBase signalTypeConfigV = new ChannelConfiguration(StandardConfigurationEnum.SIGNAL_TYPE, FENROBEXType.UINT1, dualChannel);
                FENROBEXValue<byte> signalTypeValueV;
                if (harmonics is BinaryVoltageSignal)
                {
                    signalTypeValueV = new FENROBEXValue<byte>(0, FENROBEXType.UINT1);
                }
                else
                {
                    signalTypeValueV = new FENROBEXValue<byte>(1, FENROBEXType.UINT1);
                }
                configuration.Add(signalTypeConfigV, signalTypeValueV);

                // Voltage signals combine the physical channel with weight 1 and the auxiliary
                // channel with weight -1; other signals use 1/3 and -1/3. Both branches write the
                // second-column pairs as 0.
                if (harmonics is BinaryVoltageSignal)
                {
                    ConfigurationParameterBase collumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN, FENROBEXType.UINT4, dualChannel);
                    ConfigurationParameterBase auxcollumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_AUX, FENROBEXType.UINT4, dualChannel);
                    ChannelConfiguration row = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW, FENROBEXType.REAL4, dualChannel);
                    ChannelConfiguration auxrow = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_AUX, FENROBEXType.REAL4, dualChannel);

                    FENROBEXValue<uint> collumnValue = new FENROBEXValue<uint>(channelNumber, FENROBEXType.UINT4);
                    FENROBEXValue<uint> auxcollumnValue = new FENROBEXValue<uint>(dualAuxChannel, FENROBEXType.UINT4);

                    FENROBEXValue<float> rowValue = new FENROBEXValue<float>(1, FENROBEXType.REAL4);
                    FENROBEXValue<float> auxrowValue = new FENROBEXValue<float>(-1, FENROBEXType.REAL4);

                    configuration.Add(collumn, collumnValue);
                    configuration.Add(auxcollumn, auxcollumnValue);
                    configuration.Add(row, rowValue);
                    configuration.Add(auxrow, auxrowValue);

                    ConfigurationParameterBase collumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2, FENROBEXType.UINT4, dualChannel);
                    ConfigurationParameterBase auxcollumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2_AUX, FENROBEXType.UINT4, dualChannel);
                    ChannelConfiguration row2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2, FENROBEXType.REAL4, dualChannel);
                    ChannelConfiguration auxrow2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2_AUX, FENROBEXType.REAL4, dualChannel);

                    FENROBEXValue<uint> collumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                    FENROBEXValue<uint> auxcollumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                    FENROBEXValue<float> row2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                    FENROBEXValue<float> auxrow2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                    configuration.Add(collumn2, collumn2Value);
                    configuration.Add(auxcollumn2, auxcollumn2Value);
                    configuration.Add(row2, row2Value);
                    configuration.Add(auxrow2, auxrow2Value);
                }
                else
                {
                    ConfigurationParameterBase collumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN, FENROBEXType.UINT4, dualChannel);
                    ConfigurationParameterBase auxcollumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_AUX, FENROBEXType.UINT4, dualChannel);
                    ChannelConfiguration row = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW, FENROBEXType.REAL4, dualChannel);
                    ChannelConfiguration auxrow = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_AUX, FENROBEXType.REAL4, dualChannel);

                    FENROBEXValue<uint> collumnValue = new FENROBEXValue<uint>(channelNumber, FENROBEXType.UINT4);
                    FENROBEXValue<uint> auxcollumnValue = new FENROBEXValue<uint>(dualAuxChannel, FENROBEXType.UINT4);

                    // (float)1.0 / 3 divides a float by an int, giving about 0.3333333 in single
                    // precision; the negative form gives about -0.3333333.
                    FENROBEXValue<float> rowValue = new FENROBEXValue<float>((float)1.0 / 3, FENROBEXType.REAL4);
                    FENROBEXValue<float> auxrowValue = new FENROBEXValue<float>((float)-1.0 / 3, FENROBEXType.REAL4);

                    configuration.Add(collumn, collumnValue);
                    configuration.Add(auxcollumn, auxcollumnValue);
                    configuration.Add(row, rowValue);
                    configuration.Add(auxrow, auxrowValue);

                    ConfigurationParameterBase collumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2, FENROBEXType.UINT4, dualChannel);
                    ConfigurationParameterBase auxcollumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2_AUX, FENROBEXType.UINT4, dualChannel);
                    ChannelConfiguration row2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2, FENROBEXType.REAL4, dualChannel);
                    ChannelConfiguration auxrow2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2_AUX, FENROBEXType.REAL4, dualChannel);

                    FENROBEXValue<uint> collumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                    FENROBEXValue<uint> auxcollumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                    FENROBEXValue<float> row2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                    FENROBEXValue<float> auxrow2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                    configuration.Add(collumn2, collumn2Value);
                    configuration.Add(auxcollumn2, auxcollumn2Value);
                    configuration.Add(row2, row2Value);
                    configuration.Add(auxrow2, auxrow2Value);
                }
            }

            // Ground channel block: built like the dual block, with the helper supplying the
            // ground tag, its channel number and the auxiliary channel.
            TagConfigEnum groundTag;
            uint groundChannel;
            uint groundAuxChannel;
            if (this.ConvertBinaryParameterToGroundChannelNumber(signal.Key, topology, existingSignals, out groundTag, out groundChannel, out groundAuxChannel))
            {
                ConfigurationParameterBase labelConfig1 = new ChannelConfiguration(StandardConfigurationEnum.USER_SIGNAL_LABEL, FENROBEXType.STRING, groundChannel);
                FENROBEXValue<string> labelValue1 = new FENROBEXValue<string>(groundTag.ToString(), FENROBEXType.STRING);
                configuration.Add(labelConfig1, labelValue1);

                ConfigurationParameterBase labelConfig2 = new ChannelConfiguration(StandardConfigurationEnum.LOGIC_CHANNEL, FENROBEXType.BOOL, groundChannel);
                FENROBEXValue<bool> labelValue2 = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
                configuration.Add(labelConfig2, labelValue2);

                ConfigurationParameterBase channelFunctionConfig = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_FUNCTION, FENROBEXType.UINT1, groundChannel);
                FENROBEXValue<byte> channelFunctionValue = new FENROBEXValue<byte>((byte)groundTag, FENROBEXType.UINT1);
                configuration.Add(channelFunctionConfig, channelFunctionValue);

                // Unlike the dual channel, the ground channel takes the raw nominal unchanged, so
                // 230 stays 230 and 0 stays 0.
                double nominalResValue = harmonics.Nominal;

                ConfigurationParameterBase nominalValue = new ChannelConfiguration(StandardConfigurationEnum.NOMINAL_VALUE, FENROBEXType.REAL8, groundChannel);
                FENROBEXValue<double> nominalValueValue = new FENROBEXValue<double>(nominalResValue, FENROBEXType.REAL8);
                configuration.Add(nominalValue, nominalValueValue);

                ConfigurationParameterBase inPath = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_PHYSICAL_PATH_PQ_SIBS, FENROBEXType.UINT4, groundChannel);
                FENROBEXValue<uint> inPathValue = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
                configuration.Add(inPath, inPathValue);

                if (TagPhaseUtils.IsTagOfCurrentType(groundTag))
                {
                    ConfigurationParameterBase inPathAux = new ChannelConfiguration(StandardConfigurationEnum.CURRENT_CHANNEL_PHYSICAL_PATH_PQ_SIBS_AUX, FENROBEXType.UINT4, groundChannel);
                    FENROBEXValue<uint> inPathAuxValue = new FENROBEXValue<uint>(1, FENROBEXType.UINT4);
                    configuration.Add(inPathAux, inPathAuxValue);
                }

                ConfigurationParameterBase topologyConfig = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TOPOLOGY, FENROBEXType.UINT1, groundChannel);
                FENROBEXValue<byte> topologyValue = new FENROBEXValue<byte>((byte)pqsibTopology, FENROBEXType.UINT1);
                configuration.Add(topologyConfig, topologyValue);

                ConfigurationParameterBase signalTypeConfigV = new ChannelConfiguration(StandardConfigurationEnum.SIGNAL_TYPE, FENROBEXType.UINT1, groundChannel);
                FENROBEXValue<byte> signalTypeValueV;
                if (harmonics is BinaryVoltageSignal)
                {
                    signalTypeValueV = new FENROBEXValue<byte>(0, FENROBEXType.UINT1);
                }
                else
                {
                    signalTypeValueV = new FENROBEXValue<byte>(1, FENROBEXType.UINT1);
                }
                configuration.Add(signalTypeConfigV, signalTypeValueV);

                // Matrix weights match the dual block: 1 and -1 for voltage signals, 1/3 and -1/3
                // for others, with groundAuxChannel as the auxiliary column.
                if (harmonics is BinaryVoltageSignal)
                {
                    ConfigurationParameterBase collumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN, FENROBEXType.UINT4, groundChannel);
                    ConfigurationParameterBase auxcollumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_AUX, FENROBEXType.UINT4, groundChannel);
                    ChannelConfiguration row = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW, FENROBEXType.REAL4, groundChannel);
                    ChannelConfiguration auxrow = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_AUX, FENROBEXType.REAL4, groundChannel);

                    FENROBEXValue<uint> collumnValue = new FENROBEXValue<uint>(channelNumber, FENROBEXType.UINT4);
                    FENROBEXValue<uint> auxcollumnValue = new FENROBEXValue<uint>(groundAuxChannel, FENROBEXType.UINT4);

                    FENROBEXValue<float> rowValue = new FENROBEXValue<float>(1, FENROBEXType.REAL4);
                    FENROBEXValue<float> auxrowValue = new FENROBEXValue<float>(-1, FENROBEXType.REAL4);

                    configuration.Add(collumn, collumnValue);
                    configuration.Add(auxcollumn, auxcollumnValue);
                    configuration.Add(row, rowValue);
                    configuration.Add(auxrow, auxrowValue);

                    ConfigurationParameterBase collumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2, FENROBEXType.UINT4, groundChannel);
                    ConfigurationParameterBase auxcollumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2_AUX, FENROBEXType.UINT4, groundChannel);
                    ChannelConfiguration row2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2, FENROBEXType.REAL4, groundChannel);
                    ChannelConfiguration auxrow2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2_AUX, FENROBEXType.REAL4, groundChannel);

                    FENROBEXValue<uint> collumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                    FENROBEXValue<uint> auxcollumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                    FENROBEXValue<float> row2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                    FENROBEXValue<float> auxrow2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                    configuration.Add(collumn2, collumn2Value);
                    configuration.Add(auxcollumn2, auxcollumn2Value);
                    configuration.Add(row2, row2Value);
                    configuration.Add(auxrow2, auxrow2Value);
                }
                else
                {
                    ConfigurationParameterBase collumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN, FENROBEXType.UINT4, groundChannel);
                    ConfigurationParameterBase auxcollumn = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_AUX, FENROBEXType.UINT4, groundChannel);
                    ChannelConfiguration row = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW, FENROBEXType.REAL4, groundChannel);
                    ChannelConfiguration auxrow = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_AUX, FENROBEXType.REAL4, groundChannel);

                    FENROBEXValue<uint> collumnValue = new FENROBEXValue<uint>(channelNumber, FENROBEXType.UINT4);
                    FENROBEXValue<uint> auxcollumnValue = new FENROBEXValue<uint>(groundAuxChannel, FENROBEXType.UINT4);

                    FENROBEXValue<float> rowValue = new FENROBEXValue<float>((float)1.0 / 3, FENROBEXType.REAL4);
                    FENROBEXValue<float> auxrowValue = new FENROBEXValue<float>((float)-1.0 / 3, FENROBEXType.REAL4);

                    configuration.Add(collumn, collumnValue);
                    configuration.Add(auxcollumn, auxcollumnValue);
                    configuration.Add(row, rowValue);
                    configuration.Add(auxrow, auxrowValue);

                    ConfigurationParameterBase collumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2, FENROBEXType.UINT4, groundChannel);
                    ConfigurationParameterBase auxcollumn2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_COLUMN_2_AUX, FENROBEXType.UINT4, groundChannel);
                    ChannelConfiguration row2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2, FENROBEXType.REAL4, groundChannel);
                    ChannelConfiguration auxrow2 = new ChannelConfiguration(StandardConfigurationEnum.MATRIX_ROW_2_AUX, FENROBEXType.REAL4, groundChannel);

                    FENROBEXValue<uint> collumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                    FENROBEXValue<uint> auxcollumn2Value = new FENROBEXValue<uint>(0, FENROBEXType.UINT4);
                    FENROBEXValue<float> row2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                    FENROBEXValue<float> auxrow2Value = new FENROBEXValue<float>(0, FENROBEXType.REAL4);
                    configuration.Add(collumn2, collumn2Value);
                    configuration.Add(auxcollumn2, auxcollumn2Value);
                    configuration.Add(row2, row2Value);
                    configuration.Add(auxrow2, auxrow2Value);
                }

            }

            // Success path: the one-item channel data list is returned together with every
            // configuration entry added for the physical channel and any derived channels.
            return new Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer>(harmonicList, configuration);
        }
    }
}
