/*
 * Reduces one measurement data object's raw channel data to summary values for a component's I/O
 * channels and merges them into the historical sync data. When isCalcDigitalIO is set, digital
 * input, output and relay channels are first scanned byte by byte into 0/1 minimum and maximum
 * flags. Analog input, analog output and custom channels are always scaled to engineering values
 * and reduced to a minimum, a maximum and a cycle-weighted average. Every requested parameter gets
 * one value, which SynchronizeUtils.SyncDataOverlapCase aligns to the group start and end lists
 * and writes into that parameter's list in historicalSyncData, the state all blocks share.
 */
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.MathProcessor;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Managers.HistoryCalc
{
    public partial class FENROBEXHistoryCalcManager
    {
        /// <summary>
        /// Each parameter dictionary maps a channel key to the parameters wanted for that channel.
        /// group1MinFinalStartTimeList and group1MinFinalEndTimeList are passed together to every
        /// sync call, and the start list's count is passed when a parameter's list is fetched. A
        /// quantity that a block doesn't handle throws NotSupportedException partway through.
        /// Parameters handled before the throw have already been written into historicalSyncData.
        /// </summary>
        internal void CalculateSummariesIO(
            FENROBEXPhysicalComponent comp, 
            ref Dictionary<StandardMeasurementParameter, List<SyncValue>> historicalSyncData, 
            List<long> group1MinFinalStartTimeList, 
            List<long> group1MinFinalEndTimeList, 
            Dictionary<uint, List<StandardMeasurementParameter>> digitalInputParams,
            Dictionary<uint, List<StandardMeasurementParameter>> digitalOutputParams,
            Dictionary<uint, List<StandardMeasurementParameter>> analogInputParams,
            Dictionary<uint, List<StandardMeasurementParameter>> analogOuptputParams,
            Dictionary<uint, List<StandardMeasurementParameter>> relayParams,
            Dictionary<uint,List<StandardMeasurementParameter>> customParams,
            List<MathProcessorDataObject> dataObjectList,
            int dataObjectIndex,
            MathProcessorDataObject dataObject,
            bool isCalcDigitalIO)
        {
            // s1 and s2 hold a single interval, the data object's start and end, so each summary
            // value is overlapped with the group intervals as one span covering the whole object.
            List<long> s1 = new List<long> { dataObject.StartTime };
            List<long> s2 = new List<long> { dataObject.EndTime };
            // Every channel lookup below reads from this one container, passing the channel key
            // together with comp.CompGuid.
            ChannelFormatedDataContainer cfdc = dataObject.RawData.ChannelFormatedDataContainer;
            // Digital inputs, outputs and relays are summarised only on request; the analog and
            // custom blocks below run whatever this flag is.
            if (isCalcDigitalIO)
            {
                bool digitalInputSyncFlag = false;
                foreach (var kv in digitalInputParams)
                {
                    // A key with no channel, or with a channel that isn't
                    // ChannelDigitalFormatedData, is skipped, and nothing is written for its
                    // parameters.
                    if (cfdc.TryGetChannel(kv.Key, out IFormatedData cfg, comp.CompGuid))
                    {
                        var cfg2 = cfg as ChannelDigitalFormatedData;
                        if (cfg2 != null)
                        {
                            // find0 is the reported minimum and starts at 1, find1 the reported
                            // maximum and starts at 0. A byte can only lower find0 or raise find1,
                            // so a moved flag stays moved. With no bytes at all the channel
                            // reports minimum 1 and maximum 0.
                            byte find0 = 1, find1 = 0;
                            foreach (byte[] bytes in cfg2.Data)
                            {
                                foreach (byte b in bytes)
                                {
                                    // 0xFF sets only find1 and 0x00 clears only find0. Any other
                                    // byte holds both set and clear bits, so it moves both flags.
                                    // Example: FF FF gives min 1, max 1; 00 00 gives min 0, max 0;
                                    // FF 00 or a lone 0x0F gives min 0, max 1.
                                    if (b == byte.MaxValue)
                                        find1 = 1;
                                    else if (b == byte.MinValue)
                                        find0 = 0;
                                    else
                                    {
                                        find0 = 0;
                                        find1 = 1;
                                    }
                                }
                            }

                            // Each parameter gets its own fresh one-element list, so QMIN and QMAX
                            // parameters on the same key are synced separately from the same two
                            // flags.
                            foreach (var param in kv.Value)
                            {
                                List<BaseValue> bvList = new List<BaseValue>();
                                switch (param.Quantity)
                                {
                                    case QuantityEnum.QMIN:
                                        // The flags are stored as valid REAL8 doubles, so a
                                        // digital minimum reads 0.0 or 1.0.
                                        bvList.Add(new BaseDataValue<double>(find0, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    case QuantityEnum.QMAX:
                                        bvList.Add(new BaseDataValue<double>(find1, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    default:
                                        // Digital channels support only QMIN and QMAX; any other
                                        // quantity throws here, after earlier parameters were
                                        // already synced.
                                        throw new NotSupportedException();
                                }

                                // historicalSyncData goes by ref so the helper can change the
                                // dictionary itself, and the group interval count is passed along
                                // with the parameter.
                                var syncValueList = CreateOrGetHistoricalSyncData(ref historicalSyncData, param, group1MinFinalStartTimeList.Count);
                                // The single value covering s1 to s2 is overlapped with the group
                                // start/end lists into syncValueList. Every call in this method
                                // passes the same span of 60L * 1000000000. The out flag is
                                // overwritten by each call.
                                SynchronizeUtils.SyncDataOverlapCase(bvList, s1, s2, new PQZTimeSpan(60L * 1000000000), group1MinFinalStartTimeList, group1MinFinalEndTimeList, ref syncValueList, out digitalInputSyncFlag);
                            }
                        }
                    }
                }

                // Digital outputs go through the same byte scan and sync as digital inputs, with
                // their own out flag.
                bool digitalOutputSyncFlag = false;
                foreach (var kv in digitalOutputParams)
                {
                    if (cfdc.TryGetChannel(kv.Key, out IFormatedData cfg, comp.CompGuid))
                    {
                        var cfg2 = cfg as ChannelDigitalFormatedData;
                        if (cfg2 != null)
                        {
                            // Same rule as for inputs: only all-0xFF data keeps the minimum at 1,
                            // and only all-0x00 data keeps the maximum at 0.
                            byte find0 = 1, find1 = 0;
                            foreach(byte[] bytes in cfg2.Data)
                            {
                                foreach(byte b in bytes)
                                {
                                    if (b == byte.MaxValue)
                                        find1 = 1;
                                    else if (b == byte.MinValue)
                                        find0 = 0;
                                    else
                                    {
                                        find0 = 0;
                                        find1 = 1;
                                    }
                                }
                            }

                            // Each output parameter again gets a one-element list of its matching
                            // flag.
                            foreach (var param in kv.Value)
                            {
                                List<BaseValue> bvList = new List<BaseValue>();
                                switch (param.Quantity)
                                {
                                    case QuantityEnum.QMIN:
                                        bvList.Add(new BaseDataValue<double>(find0, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    case QuantityEnum.QMAX:
                                        bvList.Add(new BaseDataValue<double>(find1, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    default:
                                        // As for inputs, only QMIN and QMAX are accepted.
                                        throw new NotSupportedException();
                                }

                                // The output's value lands in the same historicalSyncData
                                // dictionary, keyed by its own parameter.
                                var syncValueList = CreateOrGetHistoricalSyncData(ref historicalSyncData, param, group1MinFinalStartTimeList.Count);
                                SynchronizeUtils.SyncDataOverlapCase(bvList, s1, s2, new PQZTimeSpan(60L * 1000000000), group1MinFinalStartTimeList, group1MinFinalEndTimeList, ref syncValueList, out digitalOutputSyncFlag);
                            }
                        }
                    }
                }

                // Relay channels use the same digital scan, and like the other digital blocks they
                // run only when isCalcDigitalIO is true.
                bool relaySyncFlag = false;
                foreach (var kv in relayParams)
                {
                    if (cfdc.TryGetChannel(kv.Key, out IFormatedData cfg, comp.CompGuid))
                    {
                        var cfg2 = cfg as ChannelDigitalFormatedData;
                        if (cfg2 != null)
                        {
                            // Example for relay data [00, FF]: the 0x00 clears find0 and the 0xFF
                            // sets find1, giving min 0 and max 1.
                            byte find0 = 1, find1 = 0;
                            foreach (byte[] bytes in cfg2.Data)
                            {
                                foreach (byte b in bytes)
                                {
                                    if (b == byte.MaxValue)
                                        find1 = 1;
                                    else if (b == byte.MinValue)
                                        find0 = 0;
                                    else
                                    {
                                        find0 = 0;
                                        find1 = 1;
                                    }
                                }
                            }

                            foreach (var param in kv.Value)
                            {
                                List<BaseValue> bvList = new List<BaseValue>();
                                switch (param.Quantity)
                                {
                                    case QuantityEnum.QMIN:
                                        bvList.Add(new BaseDataValue<double>(find0, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    case QuantityEnum.QMAX:
                                        bvList.Add(new BaseDataValue<double>(find1, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    default:
                                        // Relays accept only QMIN and QMAX as well.
                                        throw new NotSupportedException();
                                }

                                var syncValueList = CreateOrGetHistoricalSyncData(ref historicalSyncData, param, group1MinFinalStartTimeList.Count);
                                // Relay values are synced over the same single data-object
                                // interval.
                                SynchronizeUtils.SyncDataOverlapCase(bvList, s1, s2, new PQZTimeSpan(60L * 1000000000), group1MinFinalStartTimeList, group1MinFinalEndTimeList, ref syncValueList, out relaySyncFlag);
                            }
                        }
                    }
                }
            }

            // Analog inputs turn each amplitude into a scaled value and reduce the channel to
            // extremes and a weighted average.
            bool analogInputSyncFlag = false;
            foreach (var kv in analogInputParams)
            {
                IFormatedData cfg;
                ChannelSimpleAnalogue32FormatedData cfg32;
                // vMaxVI starts at double.MaxValue and is lowered by every smaller value, so it
                // ends as the smallest scaled value. vMinVI starts at double.MinValue, the most
                // negative double, and ends as the largest. The QMIN and QMAX cases read them that
                // way round.
                double vMaxVI = double.MaxValue;
                double vMinVI = double.MinValue;
                double vAvgVI = 0;

                int count = 0;
                // hasData becomes true only when the channel exists in one of the two analogue
                // formats; otherwise the key produces no values.
                bool hasData = false;
                if (cfdc.TryGetChannel(kv.Key, out  cfg, comp.CompGuid))
                {
                    cfg32 = cfg as ChannelSimpleAnalogue32FormatedData;

                    if (cfg32 != null)
                    {
                        hasData = true;
                        // The channel type comes from the component's CHANNEL_TYPE configuration
                        // for kv.Key over the window of dataObjectList[dataObjectIndex]. The code
                        // takes the last returned entry and reads its byte value.
                        var type = ((FENROBEXValue<byte>)comp.GetConfigurationByTime(new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT8, kv.Key),
                                dataObjectList[dataObjectIndex].StartTime, dataObjectList[dataObjectIndex].EndTime).Last().Value).Value;

                        float offset = 0;
                        float valueA = 1;
                        // The gain depends on the type: current-sensor types use MultFactor and
                        // voltage-sensor types use MultFactorVI. Any other type, or an absent
                        // factor, leaves the gain at 1.
                        if (type == (byte)ChannelTypeEnum.InlineCurrentSensor || type == (byte)ChannelTypeEnum.CurrentTransformator)
                        {
                            if (cfg32.MultFactor.HasValue)
                                valueA = cfg32.MultFactor.Value;
                        }
                        else if (type == (byte)ChannelTypeEnum.InlineVoltageSensor || type == (byte)ChannelTypeEnum.DividedByResistorDiv)
                        {
                            if (cfg32.MultFactorVI.HasValue)
                                valueA = cfg32.MultFactorVI.Value;
                        }

                        // DCOffset applies to every channel type and defaults to 0.
                        if (cfg32.DCOffset.HasValue)
                        {
                            offset = cfg32.DCOffset.Value;
                        }

                        // A PMU channel forces gain 100 and offset 0 whatever factors are stored;
                        // only this 32-bit analog input path has that case.
                        if (type == (byte)ChannelTypeEnum.PMU)
                        {
                            valueA = 100;
                            offset = 0;
                        }

                        // Cycles and Amplitude are read with the same index, so Amplitude needs at
                        // least Cycles.Count entries. Entry i pairs one amplitude with a cycle
                        // count that serves as its weight.
                        for (int i = 0; i < cfg32.Cycles.Count; i++)
                        {
                            int sampleValue = cfg32.Amplitude[i];
                            int length = cfg32.Cycles[i];

                            double newValue = sampleValue;
                            // The raw amplitude is divided by 2^31 − 1 = 2147483647, then scaled
                            // and shifted. Example: amplitude 1073741824 with gain 10 and offset
                            // 0.2 gives about 0.5 × 10 + 0.2 = 5.2.
                            newValue /= (Math.Pow(2, 31) - 1);
                            newValue *= valueA;
                            newValue += offset;

                            if (vMaxVI > newValue)
                                vMaxVI = newValue;
                            if (vMinVI < newValue)
                                vMinVI = newValue;
                            // The average is weighted by cycle count. Example: 1.0 over 3 cycles
                            // plus 2.0 over 1 cycle sums to 5.0 over 4 cycles, so QAVG is 1.25.
                            vAvgVI += newValue * length;
                            count += length;
                        }
                    }
                    else
                    {
                        // A channel that isn't 32-bit is tried as 16-bit; any other format leaves
                        // hasData false.
                        ChannelSimpleAnalogue16FormatedData cfg16 = cfg as ChannelSimpleAnalogue16FormatedData;
                        if (cfg16 != null)
                        {
                            hasData = true;
                            // Same configuration lookup and type-dependent gain as the 32-bit
                            // path, without the PMU case.
                            var type = ((FENROBEXValue<byte>)comp.GetConfigurationByTime(new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT8, kv.Key),
                                dataObjectList[dataObjectIndex].StartTime, dataObjectList[dataObjectIndex].EndTime).Last().Value).Value;

                            float offset = 0;
                            float valueA = 1;
                            if (type == (byte)ChannelTypeEnum.InlineCurrentSensor || type == (byte)ChannelTypeEnum.CurrentTransformator)
                            {
                                if (cfg16.MultFactor.HasValue)
                                    valueA = cfg16.MultFactor.Value;
                            }
                            else if (type == (byte)ChannelTypeEnum.InlineVoltageSensor || type == (byte)ChannelTypeEnum.DividedByResistorDiv)
                            {
                                if (cfg16.MultFactorVI.HasValue)
                                    valueA = cfg16.MultFactorVI.Value;
                            }

                            if (cfg16.DCOffset.HasValue)
                            {
                                offset = cfg16.DCOffset.Value;
                            }

                            for (int i = 0; i < cfg16.Cycles.Count; i++)
                            {
                                short sampleValue = cfg16.Amplitude[i];
                                int length = cfg16.Cycles[i];

                                double newValue = sampleValue;
                                // 16-bit amplitudes are divided by 2^15 − 1 = 32767. Example:
                                // amplitude 16384 with gain 2 and no offset gives about 1.00003.
                                newValue /= (Math.Pow(2, 15) - 1);
                                newValue *= valueA;
                                newValue += offset;

                                if (vMaxVI > newValue)
                                    vMaxVI = newValue;
                                if (vMinVI < newValue)
                                    vMinVI = newValue;
                                vAvgVI += newValue * length;
                                count += length;
                            }
                        }
                    }
                }

                if (hasData)
                {
                    {
                        // count is an int sum of cycle lengths. If Cycles is empty it stays 0,
                        // 0.0/0 makes the average NaN, and min and max keep their starting
                        // extremes.
                        vAvgVI /= count;
                        foreach (var param in kv.Value)
                        {
                            List<BaseValue> bvList = new List<BaseValue>();

                            switch (param.Quantity)
                            {
                                case QuantityEnum.QMIN:
                                    // QMIN takes vMaxVI, which holds the smallest value seen, and
                                    // QMAX takes vMinVI, which holds the largest.
                                    bvList.Add(new BaseDataValue<double>(vMaxVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                case QuantityEnum.QMAX:
                                    bvList.Add(new BaseDataValue<double>(vMinVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                case QuantityEnum.QAVG:
                                    bvList.Add(new BaseDataValue<double>(vAvgVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                default:
                                    // Analog channels accept QMIN, QMAX and QAVG; anything else
                                    // throws.
                                    throw new NotSupportedException();
                            }

                            var syncValueList = CreateOrGetHistoricalSyncData(ref historicalSyncData, param, group1MinFinalStartTimeList.Count);
                            // Each analog input parameter is synced over the data object's single
                            // interval, like the digital values.
                            SynchronizeUtils.SyncDataOverlapCase(bvList, s1, s2, new PQZTimeSpan(60L * 1000000000), group1MinFinalStartTimeList, group1MinFinalEndTimeList, ref syncValueList, out analogInputSyncFlag);
                        }
                    }
                }
            }

            // Analog outputs use the same scaling and reduction as analog inputs, including the
            // type-dependent gain, but neither format has a PMU case.
            bool analogOutputSyncFlag = false;
            foreach (var kv in analogOuptputParams)
            {
                IFormatedData cfg;
                ChannelSimpleAnalogue32FormatedData cfg32;
                // These accumulators are reset for every key, so each output channel is reduced on
                // its own.
                double vMaxVI = double.MaxValue;
                double vMinVI = double.MinValue;
                double vAvgVI = 0;

                int count = 0;
                bool hasData = false;
                if (cfdc.TryGetChannel(kv.Key, out cfg, comp.CompGuid))
                {
                    cfg32 = cfg as ChannelSimpleAnalogue32FormatedData;

                    if (cfg32 != null)
                    {
                        hasData = true;
                        // The type is read over the same dataObjectList[dataObjectIndex] window as
                        // for inputs.
                        var type = ((FENROBEXValue<byte>)comp.GetConfigurationByTime(new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT8, kv.Key),
                                dataObjectList[dataObjectIndex].StartTime, dataObjectList[dataObjectIndex].EndTime).Last().Value).Value;

                        float offset = 0;
                        float valueA = 1;
                        if (type == (byte)ChannelTypeEnum.InlineCurrentSensor || type == (byte)ChannelTypeEnum.CurrentTransformator)
                        {
                            if (cfg32.MultFactor.HasValue)
                                valueA = cfg32.MultFactor.Value;
                        }
                        else if (type == (byte)ChannelTypeEnum.InlineVoltageSensor || type == (byte)ChannelTypeEnum.DividedByResistorDiv)
                        {
                            if (cfg32.MultFactorVI.HasValue)
                                valueA = cfg32.MultFactorVI.Value;
                        }

                        if (cfg32.DCOffset.HasValue)
                        {
                            offset = cfg32.DCOffset.Value;
                        }

                        for (int i = 0; i < cfg32.Cycles.Count; i++)
                        {
                            int sampleValue = cfg32.Amplitude[i];
                            int length = cfg32.Cycles[i];

                            double newValue = sampleValue;
                            // Example: amplitude −2147483647 with gain 1 and offset 0 gives −1.0,
                            // which becomes the new smallest value unless a lower one was already
                            // seen.
                            newValue /= (Math.Pow(2, 31) - 1);
                            newValue *= valueA;
                            newValue += offset;

                            if (vMaxVI > newValue)
                                vMaxVI = newValue;
                            if (vMinVI < newValue)
                                vMinVI = newValue;
                            vAvgVI += newValue * length;
                            count += length;
                        }
                    }
                    else
                    {
                        ChannelSimpleAnalogue16FormatedData cfg16 = cfg as ChannelSimpleAnalogue16FormatedData;
                        if (cfg16 != null)
                        {
                            hasData = true;
                            // The 16-bit output path reads the channel type in the same way.
                            var type = ((FENROBEXValue<byte>)comp.GetConfigurationByTime(new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT8, kv.Key),
                                dataObjectList[dataObjectIndex].StartTime, dataObjectList[dataObjectIndex].EndTime).Last().Value).Value;

                            float offset = 0;
                            float valueA = 1;
                            if (type == (byte)ChannelTypeEnum.InlineCurrentSensor || type == (byte)ChannelTypeEnum.CurrentTransformator)
                            {
                                if (cfg16.MultFactor.HasValue)
                                    valueA = cfg16.MultFactor.Value;
                            }
                            else if (type == (byte)ChannelTypeEnum.InlineVoltageSensor || type == (byte)ChannelTypeEnum.DividedByResistorDiv)
                            {
                                if (cfg16.MultFactorVI.HasValue)
                                    valueA = cfg16.MultFactorVI.Value;
                            }

                            if (cfg16.DCOffset.HasValue)
                            {
                                offset = cfg16.DCOffset.Value;
                            }

                            for (int i = 0; i < cfg16.Cycles.Count; i++)
                            {
                                short sampleValue = cfg16.Amplitude[i];
                                int length = cfg16.Cycles[i];

                                double newValue = sampleValue;
                                // Example: amplitude −32767 gives −1.0; with gain 5 and offset 1
                                // it becomes −4.0.
                                newValue /= (Math.Pow(2, 15) - 1);
                                newValue *= valueA;
                                newValue += offset;

                                if (vMaxVI > newValue)
                                    vMaxVI = newValue;
                                if (vMinVI < newValue)
                                    vMinVI = newValue;
                                vAvgVI += newValue * length;
                                count += length;
                            }
                        }
                    }
                }

                if (hasData)
                {
                    {
                        // The same empty-Cycles case applies here: a zero count gives a NaN
                        // average.
                        vAvgVI /= count;
                        foreach (var param in kv.Value)
                        {
                            List<BaseValue> bvList = new List<BaseValue>();

                            switch (param.Quantity)
                            {
                                case QuantityEnum.QMIN:
                                    // As for inputs, the smallest value is reported as QMIN and
                                    // the largest as QMAX.
                                    bvList.Add(new BaseDataValue<double>(vMaxVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                case QuantityEnum.QMAX:
                                    bvList.Add(new BaseDataValue<double>(vMinVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                case QuantityEnum.QAVG:
                                    bvList.Add(new BaseDataValue<double>(vAvgVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }

                            var syncValueList = CreateOrGetHistoricalSyncData(ref historicalSyncData, param, group1MinFinalStartTimeList.Count);
                            // Output values go into historicalSyncData under each output
                            // parameter.
                            SynchronizeUtils.SyncDataOverlapCase(bvList, s1, s2, new PQZTimeSpan(60L * 1000000000), group1MinFinalStartTimeList, group1MinFinalEndTimeList, ref syncValueList, out analogOutputSyncFlag);
                        }
                    }
                }
            }

            // Custom channels differ from the analog blocks: there is no hasData flag, and each
            // format averages and syncs inside its own branch. custom32SyncFlag and
            // custom16SyncFlag take the out flag of the 32-bit and 16-bit paths.
            bool custom32SyncFlag = false;
            bool custom16SyncFlag = false;
            foreach (var kv in customParams)
            {
                IFormatedData cfg;
                ChannelSimpleAnalogue32FormatedData cfg32;
                double vMaxVI = double.MaxValue;
                double vMinVI = double.MinValue;
                double vAvgVI = 0;

                int count = 0;
                if (cfdc.TryGetChannel(kv.Key, out cfg, comp.CompGuid))
                {
                    cfg32 = cfg as ChannelSimpleAnalogue32FormatedData;
                    if (cfg32 != null)
                    {
                        // The channel type is looked up and cast here as in the other blocks,
                        // though the scaling below doesn't refer to it.
                        var type = ((FENROBEXValue<byte>)comp.GetConfigurationByTime(new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT8, kv.Key),
                                dataObjectList[dataObjectIndex].StartTime, dataObjectList[dataObjectIndex].EndTime).Last().Value).Value;

                        float offset = 0;
                        float valueA = 1;
                        // Unlike the analog blocks, the gain comes only from MultFactor, with no
                        // voltage/current split and no PMU case. An absent factor means gain 1.
                        if (cfg32.MultFactor.HasValue)
                            valueA = cfg32.MultFactor.Value;

                        if (cfg32.DCOffset.HasValue)
                        {
                            offset = cfg32.DCOffset.Value;
                        }

                        for (int i = 0; i < cfg32.Cycles.Count; i++)
                        {
                            int sampleValue = cfg32.Amplitude[i];
                            int length = cfg32.Cycles[i];

                            double newValue = sampleValue;
                            // Example: amplitude 2147483647 with MultFactor 4 and DCOffset 0 gives
                            // 4.0.
                            newValue /= (Math.Pow(2, 31) - 1);
                            newValue *= valueA;
                            newValue += offset;

                            if (vMaxVI > newValue)
                                vMaxVI = newValue;
                            if (vMinVI < newValue)
                                vMinVI = newValue;
                            vAvgVI += newValue * length;
                            count += length;
                        }

                        // The average is taken inside this branch; with no cycles it is 0.0/0,
                        // NaN.
                        vAvgVI /= count;

                        foreach (var param in kv.Value)
                        {
                            List<BaseValue> bvList = new List<BaseValue>();

                            switch (param.Quantity)
                            {
                                case QuantityEnum.QMIN:
                                    // QMIN again reads vMaxVI, the smallest value, and QMAX reads
                                    // vMinVI, the largest.
                                    bvList.Add(new BaseDataValue<double>(vMaxVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                case QuantityEnum.QMAX:
                                    bvList.Add(new BaseDataValue<double>(vMinVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                case QuantityEnum.QAVG:
                                    bvList.Add(new BaseDataValue<double>(vAvgVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }

                            var syncValueList = CreateOrGetHistoricalSyncData(ref historicalSyncData, param, group1MinFinalStartTimeList.Count);
                            // Each custom 32-bit parameter is synced over the single data-object
                            // interval.
                            SynchronizeUtils.SyncDataOverlapCase(bvList, s1, s2, new PQZTimeSpan(60L * 1000000000), group1MinFinalStartTimeList, group1MinFinalEndTimeList, ref syncValueList, out custom32SyncFlag);
                        }
                    }
                    else
                    {
                        // The 16-bit format is tried only when the channel isn't 32-bit; any other
                        // format writes nothing for this key.
                        ChannelSimpleAnalogue16FormatedData cfg16 = cfg as ChannelSimpleAnalogue16FormatedData;
                        if (cfg16 != null)
                        {
                            var type = ((FENROBEXValue<byte>)comp.GetConfigurationByTime(new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT8, kv.Key),
                                dataObjectList[dataObjectIndex].StartTime, dataObjectList[dataObjectIndex].EndTime).Last().Value).Value;

                            float offset = 0;
                            float valueA = 1;
                            // Gain again comes only from MultFactor, whatever the channel type.
                            if (cfg16.MultFactor.HasValue)
                                valueA = cfg16.MultFactor.Value;

                            if (cfg16.DCOffset.HasValue)
                            {
                                offset = cfg16.DCOffset.Value;
                            }

                            for (int i = 0; i < cfg16.Cycles.Count; i++)
                            {
                                short sampleValue = cfg16.Amplitude[i];
                                int length = cfg16.Cycles[i];

                                double newValue = sampleValue;
                                // Example: amplitude 32767 with MultFactor 3 and DCOffset −0.5
                                // gives 1.0 × 3 − 0.5 = 2.5.
                                newValue /= (Math.Pow(2, 15) - 1);
                                newValue *= valueA;
                                newValue += offset;

                                if (vMaxVI > newValue)
                                    vMaxVI = newValue;
                                if (vMinVI < newValue)
                                    vMinVI = newValue;
                                vAvgVI += newValue * length;
                                count += length;
                            }

                            // The 16-bit branch averages on its own count, with the same NaN
                            // result when Cycles is empty.
                            vAvgVI /= count;

                            foreach (var param in kv.Value)
                            {
                                List<BaseValue> bvList = new List<BaseValue>();

                                switch (param.Quantity)
                                {
                                    case QuantityEnum.QMIN:
                                        bvList.Add(new BaseDataValue<double>(vMaxVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    case QuantityEnum.QMAX:
                                        bvList.Add(new BaseDataValue<double>(vMinVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    case QuantityEnum.QAVG:
                                        bvList.Add(new BaseDataValue<double>(vAvgVI, FENROBEXType.REAL8, DataValueStatus.Valid));
                                        break;
                                    default:
                                        // Custom channels accept QMIN, QMAX and QAVG; anything
                                        // else throws.
                                        throw new NotSupportedException();
                                }

                                var syncValueList = CreateOrGetHistoricalSyncData(ref historicalSyncData, param, group1MinFinalStartTimeList.Count);
                                // This last sync writes the custom 16-bit value into
                                // historicalSyncData, which the caller sees through the ref
                                // parameter.
                                SynchronizeUtils.SyncDataOverlapCase(bvList, s1, s2, new PQZTimeSpan(60L * 1000000000), group1MinFinalStartTimeList, group1MinFinalEndTimeList, ref syncValueList, out custom16SyncFlag);
                            }
                        }
                    }
                }
            }
        }
    }
}
