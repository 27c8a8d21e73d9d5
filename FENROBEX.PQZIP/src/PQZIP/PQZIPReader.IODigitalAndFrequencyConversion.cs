/*
 * Turns decompressed I/O digital and frequency signals into PQZ channel data, plus a container of
 * per-channel configuration entries. The digital conversion walks every runtime channel of the
 * signal and builds a ChannelDigital for each one that exists. It numbers those channels one after
 * another from the given start number, and the signal's key picks the type code and tag prefix.
 * The frequency conversion yields exactly one 32-bit analogue channel whose samples are scaled
 * against MAX_FREQUENCY, and it reports values above that limit through an error string instead of
 * throwing. Both methods decompress the signal in place before reading it and return the channel
 * list and container as a tuple.
 */
using FENROBEX.Compression;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.PQZIP
{
    /// <summary>
    ///該類負責讀取及處理 PQZIP 提供的二進位資料。
    /// This class is responsible for reading and processing binary data provided by PQZIP.
    /// </summary>
    public partial class PQZIPReader : Data.BinaryAPI.BinaryReaderAPI
    {
        /// <summary>
        /// 將所 PQZIP 內部使用的 Binary Signal 轉成 PQZIP 內部使用的 Data 格式再轉成最終的 ChannelData 格式。
        /// Converts the Binary Signal used internally by PQZIP into the Data format used within PQZIP and then to the final ChannelData format.
        /// </summary>
        /// <param name="signal">PQZIP 內部使用的 Binary Signal。 Binary Signal used internally by PQZIP.</param>
        /// <param name="channelNumber">將要轉成的 PQZ 的 Channel 編號。 The channel number to be converted to PQZ.</param>
        private Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer> ConvertBinaryIODigital(KeyValuePair<BinaryParameter, BinarySignal> signal, uint channelNumber)
        {
            List<ChannelDataBase> result = new List<ChannelDataBase>();
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            // The cast yields null for any other signal type, so the UnCompress call below needs
            // an IO digital signal; decompression has to happen before Channels and GetChannel are
            // read.
            BinaryIODigitalSignal binarySignal = signal.Value as BinaryIODigitalSignal;
            ChannelDigitalFormatedData channelDigitalFormatedData = null;
            binarySignal.UnCompress(true);
            var Channels = binarySignal.Channels;

            // 初始化結果列表，根據信號通道數量添加 null 值
            // Initialize the result list and add null values based on the number of signal channels
            for (int i = 0; i < Channels.Count; i++)
                result.Add(null);

            // Counts the channels converted so far. It offsets the PQZ channel number and gives
            // the 1-based tag suffix, so channels that are skipped use up no number.
            uint newChannelsCount = 0;

            // 遍歷該 BinryDigitalSignal 內儲存的各個通道，並根據運行時期 BinaryData 的通道號碼，將需要轉換成 PQZ 包含的通道的 BinaryData 進行轉換
            // Iterate through each channel stored in the BinaryDigitalSignal and convert the needed channels' BinaryData to those in the PQZ contains
            int numberOfCycles = 0;
            foreach (var channelNumberAtRuntime in Channels)
            {

                // Runtime numbers for which ChannelExists is false produce neither channel data
                // nor configuration entries, and their result slot stays null.
                if (binarySignal.ChannelExists(channelNumberAtRuntime))
                {
                    // 取得內容物進行轉換計算。
                    // Get content for conversion calculation.
                    var channel = binarySignal.GetChannel(channelNumberAtRuntime);

                    // 將原本的二進位資料轉成可支持 PQ 資料中心的二進位格式。
                    // Convert the original binary data into a binary format that supports the PQ data center.
                    GetFormatedDataFromIODigitalChannel(channel.Data, out List<ushort> cycles, out List<byte[]> rawData);
                    channelDigitalFormatedData = new ChannelDigitalFormatedData(cycles, rawData);

                    var channelData = new ChannelDigital();

                    // 取得新的 PQZ 通道編號的 ChannelData
                    // Get ChannelData with the new PQZ channel number
                    channelData.Data = channelDigitalFormatedData.GetRawData();
                    channelData.TryGetNumberOfCycles(out numberOfCycles);
                    // Every configuration entry for this channel is keyed by channelNumber +
                    // newChannelsCount. For example, with channelNumber 10 and three existing
                    // channels, the entries go to PQZ channels 10, 11 and 12; the level count is
                    // fixed at 2.
                    var channelNumberOfLevel = new ChannelConfiguration(StandardConfigurationEnum.ChannelNumberOfLevelsNO, FENROBEXType.UINT1, channelNumber + newChannelsCount);
                    var channelValueOfLevel = new FENROBEXValue<byte>(2, FENROBEXType.UINT1);
                    container.Add(channelNumberOfLevel, channelValueOfLevel);

                    var channelType = new ChannelConfiguration(StandardConfigurationEnum.ChannelTypeNULL, FENROBEXType.UINT1, channelNumber + newChannelsCount);
                    FENROBEXValue<byte> channelValueType;
                    string channelName = string.Empty;

                    // The signal key picks the channel type code (3 for input, 4 for output, 7 for
                    // relay) and the tag prefix. The suffix is the 1-based position among
                    // converted channels, so the second converted input is tagged DIGITAL_INPUT
                    // followed by "2".
                    if (signal.Key == BinaryParameter.IODigitalInput)
                    {
                        channelValueType = new FENROBEXValue<byte>(3, FENROBEXType.UINT1);
                        channelName = DIGITAL_INPUT + (newChannelsCount + 1).ToString();
                    }
                    else if (signal.Key == BinaryParameter.IODigitalOutput)
                    {
                        channelValueType = new FENROBEXValue<byte>(4, FENROBEXType.UINT1);
                        channelName = DIGITAL_OUTPUT + (newChannelsCount + 1).ToString();
                    }
                    else if (signal.Key == BinaryParameter.IORelay)
                    {
                        channelValueType = new FENROBEXValue<byte>(7, FENROBEXType.UINT1);
                        channelName = RELAY + (newChannelsCount + 1).ToString();
                    }
                    else
                    {
                        // This is reached only when at least one channel exists; the partly filled
                        // container is then never returned.
                        throw new NotSupportedException("not supported channel type : " + signal.Key.ToString());
                    }
                    
                    container.Add(channelType, channelValueType);
                    var channelTag = new ChannelConfiguration(StandardConfigurationEnum.ChannelTagName, FENROBEXType.STRING, channelNumber + newChannelsCount);
                    var channelValueTag = new FENROBEXValue<string>(channelName, FENROBEXType.STRING);
                    container.Add(channelTag, channelValueTag);
                    var channelIndex = new ChannelConfiguration(StandardConfigurationEnum.ChannelNumberIO, FENROBEXType.UINT2, channelNumber + newChannelsCount);
                    // ChannelNumberIO repeats the PQZ channel number as a UINT2, and the ushort
                    // cast keeps only the low 16 bits of channelNumber + newChannelsCount.
                    var channelValueIndex = new FENROBEXValue<ushort>((ushort)(channelNumber + newChannelsCount), FENROBEXType.UINT2);
                    container.Add(channelIndex, channelValueIndex);

                    // Data is stored at the runtime channel number, not at the PQZ number, so each
                    // runtime number has to be below Channels.Count or the list indexer throws
                    // ArgumentOutOfRangeException.
                    result[channelNumberAtRuntime] = channelData;

                    newChannelsCount++;
                }
            }

            return new Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer>(result, container);
        }
        /// <summary>
        /// Converts a frequency signal into a single ChannelSimpleAnalogue32 at channelNumber and
        /// fills entries for tag type, measure flag, nominal frequency, topology location, channel
        /// type and IO number. errorMsg stays empty unless some sample exceeds MAX_FREQUENCY.
        /// </summary>
        private Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer> ConvertBinaryFrequencySignal(KeyValuePair<BinaryParameter, BinarySignal> signal, uint channelNumber, NetworkTopology topology, int freqNominal, out string errorMsg)
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            ChannelDataBase result;

            // FENROBEX.PQZIP 與 fenrobex.data 1.6.2.0 以上版本使用 32 bit，超過此值會 overflow
            float maxValue = (float)MAX_FREQUENCY;
            errorMsg = string.Empty;

            ChannelSimpleAnalogue32FormatedData formatedData = new ChannelSimpleAnalogue32FormatedData();
            BinaryFrequencySignal binarySignal = signal.Value as BinaryFrequencySignal;
            binarySignal.UnCompress(true);

            // Cycles and Values are read at the same index, so Values needs at least as many items
            // as CycleVector.
            for (int i = 0; i < binarySignal.CycleVector.Count(); i++)
            {
                formatedData.Cycles.Add(binarySignal.CycleVector[i]);
                double value = binarySignal.Values[i];

                // An out-of-range sample only sets errorMsg. It is still scaled and stored, and
                // later in-range samples do not clear the message.
                if(value > MAX_FREQUENCY)
                {
                    errorMsg = "Frequency can not be bigger than 100hz";
                }

                // Scales linearly, so a value equal to MAX_FREQUENCY maps to TWO31 - 1 and 0 maps
                // to 0. Half of MAX_FREQUENCY gives about half of TWO31 - 1, and the int cast
                // truncates the fraction toward zero.
                int maxInt32Value = (int)(value * (TWO31 - 1) / maxValue);
                formatedData.Amplitude.Add(maxInt32Value);
            }

            result = new ChannelSimpleAnalogue32();
            result.Data = formatedData.GetRawData();
            // MultFactor records the same full-scale value the samples were divided by, so it goes
            // with the stored integers.
            result.MultFactor = maxValue;

            {
                // Frequency channels declare 4 levels, where digital channels use 2.
                var configType = new ChannelConfiguration(StandardConfigurationEnum.ChannelNumberOfLevelsNO, FENROBEXType.UINT1, channelNumber);
                var valueType = new FENROBEXValue<byte>(4, FENROBEXType.UINT1);
                container.Add(configType, valueType);
            }

            {
                // One tag type supplies both the tag name text and, cast to a byte, the
                // ChannelTypeIDNO value, so the two entries stay consistent.
                TagConfigEnum type = ConvertSignalParamToTagType(signal.Key);
                var configType = new ChannelConfiguration(StandardConfigurationEnum.ChannelTagName, FENROBEXType.STRING, channelNumber);
                var valueType = new FENROBEXValue<string>(type.ToString(), FENROBEXType.STRING);
                container.Add(configType, valueType);

                var config2Type = new ChannelConfiguration(StandardConfigurationEnum.MeasureType, FENROBEXType.BOOL, channelNumber);
                var value2Type = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
                container.Add(config2Type, value2Type);

                var config3Type = new ChannelConfiguration(StandardConfigurationEnum.ChannelTypeIDNO, FENROBEXType.UINT1, channelNumber);
                var value3Type = new FENROBEXValue<byte>((byte)type, FENROBEXType.UINT1);
                container.Add(config3Type, value3Type);
            }

            // freq_nominal
            {
                // Unlike the entries around it, the nominal frequency is a StandardConfiguration
                // with no channel number, and the integer freqNominal is stored as REAL4.
                var nominalConfigType = new StandardConfiguration(StandardConfigurationEnum.NominalValue, FENROBEXType.REAL4);
                var nominalValueType = new FENROBEXValue<double>(freqNominal, FENROBEXType.REAL4);
                container.Add(nominalConfigType, nominalValueType);
            }
            {
                // The topology is mapped through ConvertDataRecTopologyToTopologyType and stored
                // as a one-byte location code.
                var configType = new ChannelConfiguration(StandardConfigurationEnum.TopoLocation, FENROBEXType.UINT1, channelNumber);
                var valueType = new FENROBEXValue<byte>((byte)ConvertDataRecTopologyToTopologyType(topology), FENROBEXType.UINT1);
                container.Add(configType, valueType);
            }
            {
                // Type code 2 here sets the frequency channel apart from the digital channels,
                // which use 3, 4 or 7.
                var configType = new ChannelConfiguration(StandardConfigurationEnum.ChannelTypeNULL, FENROBEXType.UINT1, channelNumber);
                var valueType = new FENROBEXValue<byte>((byte)2, FENROBEXType.UINT1);
                container.Add(configType, valueType);
            }

            {
                var configType = new ChannelConfiguration(StandardConfigurationEnum.ChannelNumberIO, FENROBEXType.UINT2, channelNumber);
                var valueType = new FENROBEXValue<ushort>((ushort)channelNumber, FENROBEXType.UINT2);
                container.Add(configType, valueType);
            }
            // The list always holds exactly one channel; in the digital path, the list length
            // follows the signal's channel count.
            return new Tuple<List<ChannelDataBase>, ConfigurationParameterAndValueContainer>(new List<ChannelDataBase>() { result }, container);
        }
    }
}
