/*
 * Turns time-ordered PQZ data records into COMTRADE analog and digital sample streams and writes
 * them out one chunk at a time. ConvertPQZDataRecToComtradeData flattens and sorts the record
 * chunks and trims them to the requested window. For each chunk it rebuilds analog waveforms from
 * harmonic data through PhysicalData and VirtualCycleProvider, expands digital bit runs, appends
 * sample numbers and time stamps, and hands the buffered samples to WriteComtradeData. The helpers
 * map configuration tag bytes to COMTRADE tags and units and group channel numbers by tag.
 * Per-channel factor lists copied onto a signal by AddPhysicalConfigurations are read later by
 * CreatePhysicalChannel. The COMTRADEParsedConfAndData passed by ref is shared state, and its
 * signal buffers must be cleared after every chunk's write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FENROBEX.Data;
using TelroLor;
using FENROBEX.Data.Binary;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.ComtradeEngine.Data;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.ComtradeEngine
{
    public partial class FENROBEXComtradeEngine
    {

        #region private methods

        /// <summary>
        /// Copies the configuration of one physical channel from the lookup dictionaries onto the
        /// analog signal. If a dictionary has no entry for the channel, that property of the signal
        /// keeps its current value. The lists are stored keyed by physical channel, so one signal
        /// can hold factor histories for several channels.
        /// </summary>
        private static void AddPhysicalConfigurations(Dictionary<uint, List<SignalChannelMultFactor>> signalsChannelMultFactor,
            Dictionary<uint, List<SignalChannelDCOffset>> signalsChannelDCOffset, Dictionary<uint, List<SignalChannelPhaseShift>> signalsChannelPhaseShift,
            Dictionary<uint, float> signalsChannelPrimary, Dictionary<uint, float> signalsChannelSeoncdary, ComtradeAnalogueSignal analogChannel, uint physicalChannel)
        {
            // TryGetValue replaces this new list with the stored list, or with null when nothing
            // is stored. Only a found list is assigned to the signal.
            List<SignalChannelMultFactor> mfList = new List<SignalChannelMultFactor>();
            if (signalsChannelMultFactor.TryGetValue(physicalChannel, out mfList))
                analogChannel.SignalChannelMultFactor[physicalChannel] = mfList;

            List<SignalChannelDCOffset> dcList = new List<SignalChannelDCOffset>();
            if (signalsChannelDCOffset.TryGetValue(physicalChannel, out dcList))
                analogChannel.SignalChannelDCOffset[physicalChannel] = dcList;

            List<SignalChannelPhaseShift> psList = new List<SignalChannelPhaseShift>();
            if (signalsChannelPhaseShift.TryGetValue(physicalChannel, out psList))
                analogChannel.SignalChannelPhaseShift[physicalChannel] = psList;

            // Primary and secondary factors are one value per channel, not time-ordered lists. The
            // last call for a signal therefore sets them.
            float primaryFc;
            if (signalsChannelPrimary.TryGetValue(physicalChannel, out primaryFc))
                analogChannel.PrimaryFactor = primaryFc;

            float secondeFc;
            if (signalsChannelSeoncdary.TryGetValue(physicalChannel, out secondeFc))
                analogChannel.SecondaryFactor = secondeFc;
        }


        /// <summary>
        /// Only STD_TAG parameters are used; any other parameter returns the dictionary unchanged.
        /// Each tag collects the channel numbers that carried it, with their configuration time.
        /// The first occurrence of a tag creates its list and later ones append, in call order. The
        /// method returns the same dictionary it was given.
        /// </summary>
        private Dictionary<TagConfigEnum, List<SignalChannelNum>> AddAnalogSignalToConfRecord(PQZDateTime confTime, Dictionary<TagConfigEnum, List<SignalChannelNum>> signalsChannelNum,
            ConfigurationParameterAndValue configurationContainer, ChannelConfiguration channelConfiguration)
        {
            if (channelConfiguration.ParameterEnum == StandardConfigurationEnum.STD_TAG)
            {
                // The tag value must be stored as a byte. The byte is cast straight to
                // TagConfigEnum.
                FENROBEXValue<Byte> pqValue = configurationContainer.ConfigurationValue as FENROBEXValue<Byte>;
                TagConfigEnum signalTag = (TagConfigEnum)pqValue.Value;

                // This check is needed because CreateSignalChannelData uses Dictionary.Add, which
                // throws on an existing key. AddChannelDataToSignal uses the indexer, which throws
                // on a missing key.
                if (!signalsChannelNum.ContainsKey(signalTag))
                {
                    CreateSignalChannelData(channelConfiguration.Channel, confTime, pqValue, ref signalsChannelNum);
                }
                else
                {
                    AddChannelDataToSignal(channelConfiguration.Channel, confTime, pqValue, ref signalsChannelNum);
                }
            }

            return signalsChannelNum;
        }

        /// <summary>
        /// Ground-referenced and neutral-referenced phase voltages share one phase-to-earth tag;
        /// for example, V1G and V1N both give UL1E. The NotMap voltage, phase-to-phase and current
        /// tags fall back to VN, UL31, IN and IL31. Any other tag throws ArgumentException.
        /// </summary>
        private ComtradeSignalsTags ConvertTagConfigToComtradeTag(TagConfigEnum signalTag)
        {

            switch (signalTag)
            {
                case TagConfigEnum.V1G:
                case TagConfigEnum.V1N:
                    return ComtradeSignalsTags.UL1E;

                case TagConfigEnum.V2G:
                case TagConfigEnum.V2N:
                    return ComtradeSignalsTags.UL2E;

                case TagConfigEnum.V3G:
                case TagConfigEnum.V3N:
                    return ComtradeSignalsTags.UL3E;

                case TagConfigEnum.NotMapVoltageSignal:
                    return ComtradeSignalsTags.VN;

                case TagConfigEnum.V12:
                    return ComtradeSignalsTags.UL12;

                case TagConfigEnum.V23:
                    return ComtradeSignalsTags.UL23;

                case TagConfigEnum.NotMapVoltagePPSignal:
                    return ComtradeSignalsTags.UL31;

                case TagConfigEnum.I1:
                    return ComtradeSignalsTags.IL1;

                case TagConfigEnum.I2:
                    return ComtradeSignalsTags.IL2;

                case TagConfigEnum.I3:
                    return ComtradeSignalsTags.IL3;

                case TagConfigEnum.IN:
                case TagConfigEnum.NotMapCurrentSignal:
                    return ComtradeSignalsTags.IN;


                case TagConfigEnum.I12:
                    return ComtradeSignalsTags.IL12;

                case TagConfigEnum.I23:
                    return ComtradeSignalsTags.IL23;

                case TagConfigEnum.NotMapCurrentPPSignal:
                    return ComtradeSignalsTags.IL31;


                default:
                    throw new ArgumentException("Unknown Channel identifier");
            }
        }

        /// <summary>
        /// Covers the same tags as ConvertTagConfigToComtradeTag, so both methods accept the same
        /// inputs and throw for the same unknown tags.
        /// </summary>
        private string ConvertTagConfigToChannelUnit(TagConfigEnum signalTag)
        {
            switch (signalTag)
            {

                case TagConfigEnum.V1G:
                case TagConfigEnum.V1N:
                case TagConfigEnum.V2G:
                case TagConfigEnum.V2N:
                case TagConfigEnum.V3G:
                case TagConfigEnum.V3N:
                case TagConfigEnum.NotMapVoltageSignal:
                case TagConfigEnum.V12:
                case TagConfigEnum.V23:
                case TagConfigEnum.NotMapVoltagePPSignal:
                    return "V";


                case TagConfigEnum.I1:
                case TagConfigEnum.I2:
                case TagConfigEnum.I3:
                case TagConfigEnum.IN:
                case TagConfigEnum.NotMapCurrentSignal:
                case TagConfigEnum.I12:
                case TagConfigEnum.I23:
                case TagConfigEnum.NotMapCurrentPPSignal:
                    return "A";

                default:
                    throw new ArgumentException("Unknown Channel identifier");
            }
        }

        /// <summary>
        /// Starts the list for a tag that is not yet in the dictionary. The caller must check for
        /// the key first, because Add throws if the tag is already present.
        /// </summary>
        private void CreateSignalChannelData(uint channelNum, PQZDateTime startTime, FENROBEXValue<Byte> tagFENROBEXVal, ref Dictionary<TagConfigEnum, List<SignalChannelNum>> signalsChannelNum)
        {
            TagConfigEnum tag = (TagConfigEnum)tagFENROBEXVal.Value;
            List<SignalChannelNum> nums = new List<SignalChannelNum>();
            SignalChannelNum num = new SignalChannelNum(startTime, channelNum);
            nums.Add(num);

            signalsChannelNum.Add(tag, nums);
        }

        /// <summary>
        /// The tag must already be present; otherwise the indexer throws KeyNotFoundException.
        /// Entries are appended in call order, so a list is in time order only if the callers
        /// supply configurations in time order.
        /// </summary>
        private void AddChannelDataToSignal(uint channelNum, PQZDateTime startTime, FENROBEXValue<Byte> tagFENROBEXVal, ref Dictionary<TagConfigEnum, List<SignalChannelNum>> signalsChannelNum)
        {
            TagConfigEnum tag = (TagConfigEnum)tagFENROBEXVal.Value;
            SignalChannelNum num = new SignalChannelNum(startTime, channelNum);

            signalsChannelNum[tag].Add(num);
        }


        /// <summary>
        /// Main conversion. It sorts and flattens the chunks and trims them to the configured
        /// window, which updates StartTime and EndTime. For each chunk with data it fills the
        /// signal buffers and calls WriteComtradeData, then clears the buffers. At the end it
        /// stores totals such as EndSample and TimeStampMultFactor in the configuration.
        /// </summary>
        private void ConvertPQZDataRecToComtradeData(List<BasePQZRecord> dataRecords, ref COMTRADEParsedConfAndData configurationAndData, ref Stream dataFromPQZ)
        {
            // Records are sorted in place by start time before flattening. Chunks then come out
            // ordered by their record's start, keeping their order within a record. The trimming
            // and the gap detection below depend on this order.
            dataRecords.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));

            List<ChunkData> sortedChunks = GetAllChunksFromAllDataRecords(dataRecords);

            // With no chunks the method returns before any of the configuration totals at the end
            // are set, and nothing is written.
            if (sortedChunks.Count == 0)
                return;

            List<ChunkWrapper> containers = new List<ChunkWrapper>();

            #region A2DFactor
            // The FFT length comes from the highest harmonic across all chunks. It is the power of
            // two strictly above twice that harmonic. For example, max harmonic 50 gives log2(100)
            // = 6.64, truncated to 6, plus 1 gives 7, so 128 points.
            int maxHarmonic = int.MinValue;
            foreach (var item in sortedChunks)
            {
                int temp1 = item.GetMaxHarmonic();
                maxHarmonic = temp1 > maxHarmonic ? temp1 : maxHarmonic;
            }
            int temp2 = (int)Math.Log(maxHarmonic * 2, 2) + 1;
            double fftSignalN = Math.Pow(2, temp2);


            /* These four rows are getting comtrade fft looking points in one cycle, in the power of two. */

            int temp3 = (int)(configurationAndData.SampleRatePerSec / configurationAndData.Frequency);
            // temp3 is the number of output samples per cycle and is reused below for gap filling
            // and resampling. For example, 6400 samples/s at 50 Hz gives 128, log2 is 7, plus 1
            // gives 256. fftN is the larger of this value and the harmonic-based length.
            int temp4 = (int)Math.Log(temp3, 2) + 1;
            double fftTimeN = Math.Pow(2, temp4);

            /*  End row comtrade part.    */

            int fftN = (int)(fftSignalN > fftTimeN ? fftSignalN : fftTimeN);
            #endregion A2DFactor

            //comtrade file support 4 bytes integer so
            // for very long of samples we can use time stamp factor only in this case we need to save the factor in cfg
            float timeStampMultFactor = 1;
            PQZTimeSpan tempSpan = PQZTimeSpan.FromSeconds(1d / configurationAndData.Frequency);
            // Microseconds per output sample. For example, 50 Hz gives a 20000 µs cycle, divided
            // by 128 samples per cycle gives 156.25.
            float timeFactorAverage = (float)tempSpan.TotalMicroseconds / temp3;

            tempSpan = configurationAndData.EndTime - configurationAndData.StartTime;
            // For example, a 10 s window at 6400 samples/s with 156.25 µs per sample gives
            // 10,000,000, which exceeds the limit. The multiplier then becomes 156.25 and every
            // stored time stamp reduces to its sample number. Below the limit the stamps stay in
            // microseconds.
            double comtradeLength = tempSpan.TotalSeconds * configurationAndData.SampleRatePerSec * timeFactorAverage;
            if (comtradeLength > 1000000) // 4bytes(int.MAXValue) / 1000 = 2147483 ~= 1000000(one million samples)
            {
                timeStampMultFactor = timeFactorAverage;
            }
            //comtrade file support 4 bytes integer so
            //for very long of samples we can use time stamp factor only in this case we need to save the factor in cfg
            #region trim Data

            long startMS = configurationAndData.StartTime.TicksTelroLor;
            // The window bounds are taken in TicksTelroLor, the same scale that TrimData and the
            // chunk times below use.
            long endMS = configurationAndData.EndTime.TicksTelroLor;


            // The two flags record whether a chunk supplied the new start or end time.
            // minStartTime and maxEndTime are the fallbacks used after the loop when a flag stays
            // false.
            bool startCompletedAfterTrimming = false;
            bool endCompletedAfterTrimming = false;
            long minStartTime = long.MaxValue;
            long maxEndTime = long.MinValue;
            foreach (ChunkData chunk in sortedChunks)
            {
                // Each chunk is trimmed to the window before its start and end times are read, so
                // the times below are the trimmed ones.
                chunk.TrimData(startMS, endMS);

                if (!startCompletedAfterTrimming)
                {
                    // The first chunk whose trimmed start still lies before the window start
                    // becomes the configuration start time. No later chunk can replace it.
                    if (chunk.StartTime.TicksTelroLor < startMS)
                    {
                        startCompletedAfterTrimming = true;
                        configurationAndData.StartTime = chunk.StartTime;
                    }
                }
                if (minStartTime > chunk.StartTime.TicksTelroLor)
                {
                    minStartTime = chunk.StartTime.TicksTelroLor;
                }

                if (!endCompletedAfterTrimming)
                {
                    // maxEndTime starts at long.MinValue, so the flag is set by the first chunk
                    // whose end time is above that value.
                    if (chunk.EndTime.TicksTelroLor > maxEndTime)
                    {
                        endCompletedAfterTrimming = true;
                    }
                }
                if (minStartTime < chunk.StartTime.TicksTelroLor)
                {
                    maxEndTime = chunk.EndTime.TicksTelroLor;
                }

                // EndTime is overwritten on every pass, so after the loop it holds the last
                // chunk's end time unless the fallback below replaces it.
                configurationAndData.EndTime = chunk.EndTime;

                // A chunk left with no duration after trimming still affects the start and end
                // times, but it gets no wrapper and so produces no samples.
                if (chunk.Duration <= 0)
                {
                    continue;
                }

                ChunkWrapper container = new ChunkWrapper(chunk);

                // For each requested tag, the analog signal with that identifier looks up the
                // physical channel number in force at the chunk's start. The tick value is passed
                // through System.DateTime to build the PQZDateTime it expects.
                foreach (ComtradeSignalsTags item in configurationAndData.RequestedSignalsTags)
                {
                    foreach (ComtradeAnalogueSignal analogSignal in configurationAndData.AnalogueSignals)
                    {
                        if (analogSignal.ChannelIdentifier == item)
                        {
                            System.DateTime utcDateTime = new System.DateTime(chunk.StartTime.TicksDateTimeFormat);
                            uint num = analogSignal.GetChannelNum(new PQZDateTime(utcDateTime));
                            container.SignalsChannel.Add(item, num);
                        }
                    }
                }

                containers.Add(container);
            }

            // Fallbacks for when no chunk set a start or end time inside the loop.
            if (!startCompletedAfterTrimming)
            {
                configurationAndData.StartTime = new PQZDateTime(minStartTime);
            }
            if (!endCompletedAfterTrimming)
            {
                configurationAndData.EndTime = new PQZDateTime(maxEndTime);
            }

            // The UTC offset is added only after trimming, so trimming compared unshifted times.
            configurationAndData.StartTime = configurationAndData.StartTime + configurationAndData.UTCOffset;
            configurationAndData.EndTime = configurationAndData.EndTime + configurationAndData.UTCOffset;

            #endregion

            // ms is the running sample count across chunks. It is the base for the sample numbers
            // and time stamps of the next chunk.
            int ms = 0;

            // This holds the previous chunk's end time, set after each write. It starts at
            // MaxValue, so for the first chunk the difference is not positive and no gap is
            // filled.
            PQZDateTime prevStartTime = PQZDateTime.MaxValue;

            // Cumulative counts of samples already written for the first analog and the first
            // digital signal. They give the starting sample index passed to WriteComtradeData.
            int sampleIndexForAnalogSignals = 0;
            int sampleIndexForDigitalSignals = 0;

            int chunksCounter = 0;

            foreach (ChunkWrapper chunkWrapper in containers)
            {
                // After the loop, TimeQuality holds the lowest SyncQuality of all written chunks
                // and of its starting value.
                if (chunkWrapper.Chunk.SyncQuality < configurationAndData.TimeQuality)
                {
                    configurationAndData.TimeQuality = chunkWrapper.Chunk.SyncQuality;
                }

                // Counts the sample rows of this chunk. The flag turns off after the first signal
                // that produces data, so rows are counted once and not once per channel. Once an
                // analog signal has run, digital samples are not counted.
                int samplesNumberDataFile = 0;
                bool samplesNumberDataFileFirstTime = true;

                chunksCounter++;

                int timeDistInGaps = 0;

                // A gap longer than one cycle is filled with whole cycles of NaN. For example, at
                // 50 Hz a 0.07 s gap is 3.5 cycles, truncated to 3. That adds 3 × temp3 NaN
                // samples to each analog signal before the chunk's data.
                if ((chunkWrapper.Chunk.StartTime - prevStartTime).TotalSeconds > 1d / configurationAndData.Frequency)
                {
                    timeDistInGaps = (int)((chunkWrapper.Chunk.StartTime - prevStartTime).TotalSeconds / (1d / configurationAndData.Frequency));
                }

                uint a2dFactor = configurationAndData.GetA2dFactor(chunkWrapper.Chunk.EndTime);
                BaseFrequencyEnum nominalFreqEnum = CalculationUtils.GetFreqNominalEnum(configurationAndData.Frequency);

                #region Analog Channels
                // For each analog signal, only the first mapping period that overlaps the chunk is
                // used, because of the break after its cycles are emitted. Overlap means the
                // period starts before the chunk ends and ends after the chunk starts.
                foreach (ComtradeAnalogueSignal analogSignal in configurationAndData.AnalogueSignals)
                {
                    foreach (ChannelMappingStartEndTime item in analogSignal.PhysicalsByTime.ChannelsAndFactorsByTimeList)
                    {
                        if (item.StartTime < chunkWrapper.Chunk.EndTime.TicksTelroLor && item.EndTime > chunkWrapper.Chunk.StartTime.TicksTelroLor)
                        {

                            PhysicalData phA = null;
                            PhysicalData phB = null;
                            PhysicalData phC = null;

                            float factorPhA = float.NaN;
                            float factorPhB = float.NaN;
                            float factorPhC = float.NaN;

                            if (item.IsExistsChannelMappingA)
                            {
                                phA = CreatePhysicalChannel(chunkWrapper, item.ChannelMappingDataA.PhysicalChannel, analogSignal, a2dFactor, nominalFreqEnum);
                                factorPhA = item.ChannelMappingDataA.Factor;
                            }

                            if (item.IsExistsChannelMappingB)
                            {
                                phB = CreatePhysicalChannel(chunkWrapper, item.ChannelMappingDataB.PhysicalChannel, analogSignal, a2dFactor, nominalFreqEnum);
                                factorPhB = item.ChannelMappingDataB.Factor;
                            }

                            if (item.IsExistsChannelMappingC)
                            {
                                phC = CreatePhysicalChannel(chunkWrapper, item.ChannelMappingDataC.PhysicalChannel, analogSignal, a2dFactor, nominalFreqEnum);
                                factorPhC = item.ChannelMappingDataC.Factor;
                            }

                            if (item.IsExistsChannelMappingD)
                            {
                                CreatePhysicalChannel(chunkWrapper, item.ChannelMappingDataD.PhysicalChannel, analogSignal, a2dFactor, nominalFreqEnum);
                            }

                            #region Virtual Channel

                            VirtualChannelHarmonicsStruct vChannleFactor;
                            VirtualCycleProvider virtualChannel;
                            // Phase A is required. A+B+C builds a three-phase virtual channel and
                            // A+B a two-phase one. A+C without B falls to the single-phase branch
                            // using A alone. No phase A throws NotSupportedException.
                            if (phA != null && phB != null && phC != null)
                            {
                                vChannleFactor = new VirtualChannelHarmonicsStruct(phA, phB, phC, factorPhA, factorPhB, factorPhC);
                                virtualChannel = new VirtualCycleProvider(phA, phB, phC, vChannleFactor);
                            }
                            else if (phA != null && phB != null)
                            {
                                vChannleFactor = new VirtualChannelHarmonicsStruct(phA, phB, factorPhA, factorPhB);
                                virtualChannel = new VirtualCycleProvider(phA, phB, vChannleFactor);
                            }
                            else if (phA != null)
                            {
                                vChannleFactor = new VirtualChannelHarmonicsStruct(phA, factorPhA);
                                virtualChannel = new VirtualCycleProvider(phA, vChannleFactor);
                            }
                            else
                            {
                                throw new NotSupportedException();
                            }
                            #endregion Virtual Channel

                            if (timeDistInGaps > 0)
                            {
                                for (int j = 0; j < timeDistInGaps; j++)
                                {
                                    for (int k = 0; k < temp3; k++)
                                    {
                                        analogSignal.DataInFloats.Add(float.NaN);
                                    }
                                }
                                // count actual number of samples
                                if (samplesNumberDataFileFirstTime)
                                    samplesNumberDataFile += (timeDistInGaps * temp3);
                            }

                            // Cycle 0 is built first. Its harmonic data becomes fftN time samples,
                            // which are resampled to temp3 per cycle and converted to float.
                            virtualChannel.BuildSpecificCycle(0);

                            List<float> values = BinaryEngine.SimpleResample(BinaryEngine.ConvertToComtradeSamples(virtualChannel.CurrentCycleHarmonicsData, fftN), temp3).Select((e) => (float)e).ToList();
                            analogSignal.DataInFloats.AddRange(values);

                            // count actual number of samples
                            if (samplesNumberDataFileFirstTime)
                                samplesNumberDataFile += values.Count;

                            List<float> valuesTemp = values;
                            // The rest of the chunk's cycles follow. When the provider reports no
                            // change of cycle content, the previous cycle's samples are appended
                            // again instead of recomputed.
                            for (int i = 1; i < chunkWrapper.Chunk.NumOfCycles; ++i)
                            {
                                virtualChannel.NextCycle();

                                if (virtualChannel.IsCycleChange)
                                {
                                    valuesTemp = BinaryEngine.SimpleResample(BinaryEngine.ConvertToComtradeSamples(virtualChannel.CurrentCycleHarmonicsData, fftN), temp3).Select((e) => (float)e).ToList();
                                    analogSignal.DataInFloats.AddRange(valuesTemp);
                                    // count actual number of samples
                                    if (samplesNumberDataFileFirstTime)
                                        samplesNumberDataFile += valuesTemp.Count;

                                }
                                else
                                {
                                    analogSignal.DataInFloats.AddRange(valuesTemp);
                                    // count actual number of samples
                                    if (samplesNumberDataFileFirstTime)
                                        samplesNumberDataFile += valuesTemp.Count;
                                }
                            }

                            // From here on, later analog and digital signals of this chunk no
                            // longer add to the row count.
                            samplesNumberDataFileFirstTime = false;

                            break;
                        }
                    }
                }
                #endregion

                #region Digital Channels
                // For each digital signal whose requested channel exists in the chunk, each stored
                // byte block is resampled to temp3 bits. The block is then appended once for each
                // cycle it covers; for example, Cycles[j] = 4 appends the same list four times.
                foreach (ComtradeDigitalSignal digitalSignal in configurationAndData.DigitalSignals)
                {

                    /*
                   * COMTRADE D-Channels - Write to file only one Time
                   * this means that if there are a few channels
                   * that the chunk has but the comtrade does not need. write those channels only one time.
                   * 
                   * example; 
                   * 
                   * chuck has channel 2,3.
                   * 
                   * comtrade need Channel 2 only.
                   * 
                   * in this case we need to write the info of channel 2 one time 
                   * and not write the info of channel 3
                   *   
                   */
                    if (chunkWrapper.Chunk.ChannelFormatedDataContainer.TryGetChannel(digitalSignal.RequestedChannelNumber, out IFormatedData container))
                    {
                        ChannelDigitalFormatedData ChunkDigitalChannel = container as ChannelDigitalFormatedData;
                        for (int j = 0; j < ChunkDigitalChannel.Data.Count; j++)
                        {
                            List<bool> values = BinaryEngine.ResampleBytes(ChunkDigitalChannel.Data[j], temp3);
                            for (int k = 0; k < ChunkDigitalChannel.Cycles[j]; k++)
                            {
                                digitalSignal.DataInBool.AddRange(values);

                                // count actual number of samples
                                if (samplesNumberDataFileFirstTime)
                                    samplesNumberDataFile += values.Count;
                            }
                        }
                        samplesNumberDataFileFirstTime = false;
                    }
                }
                #endregion Digital

                #region Time Stamps

                // Sample numbers continue from ms. For example, with ms = 256, 156.25 µs per
                // sample and a multiplier of 1, the first row gets number 257 and time stamp 257 ×
                // 156.25 = 40156.25, truncated to 40156.
                for (int i = 1; i <= samplesNumberDataFile; ++i)
                {
                    // this time stamp and continues from the beginning of each chunk
                    int timeStamp = (int)((double)(ms + i) * timeFactorAverage / timeStampMultFactor);

                    configurationAndData.TimeStampsDataFile.Add(timeStamp);
                    configurationAndData.SamplesNumberDataFile.Add(ms + i);
                }

                ms += samplesNumberDataFile;
                // Storing the end time here makes the next gap test measure from this chunk's end
                // to the next chunk's start.
                prevStartTime = chunkWrapper.Chunk.EndTime;

                #endregion

                // Float buffers are converted to integer samples before writing; signals with no
                // data this chunk are skipped.
                foreach (var analogBinaryChannel in configurationAndData.AnalogueSignals)
                {
                    if (analogBinaryChannel.DataInFloats.Count > 0)
                    {
                        analogBinaryChannel.ConvertDataFromFloatToInt();
                    }
                }
                #region Write to File

                // samples counter and samples number for pqz file
                int fileSampleNum = 0;
                // This value is read before the counters are increased below, so it is the number
                // of samples written before this chunk; the first chunk passes 0. The analog count
                // is used when present, otherwise the digital count.
                if (sampleIndexForAnalogSignals > 0)
                {
                    fileSampleNum = sampleIndexForAnalogSignals;
                }
                else if (sampleIndexForDigitalSignals > 0)
                {
                    fileSampleNum = sampleIndexForDigitalSignals;
                }

                // samples number per cycle mark
                int requestedChannelNumberOfSamples = 0;
                // The chunk's row count is taken from the first analog signal, or from the first
                // digital signal when there is no analog data.
                if(configurationAndData.AnalogueSignals.Count > 0)
                {
                    sampleIndexForAnalogSignals += configurationAndData.AnalogueSignals.First().DataInFloats.Count;
                    requestedChannelNumberOfSamples = configurationAndData.AnalogueSignals.First().DataInFloats.Count;
                }
                if (configurationAndData.DigitalSignals.Count > 0)
                {
                    sampleIndexForDigitalSignals += configurationAndData.DigitalSignals.First().DataInBool.Count;
                    if(requestedChannelNumberOfSamples == 0)
                        requestedChannelNumberOfSamples = configurationAndData.DigitalSignals.First().DataInBool.Count;
                }


                // The last argument is true only for the final wrapper.
                WriteComtradeData(ref dataFromPQZ, configurationAndData, fileSampleNum, requestedChannelNumberOfSamples, chunksCounter == containers.Count);

                // Buffers are cleared after each write so the next chunk writes only its own
                // samples. SamplesNumberDataFile is not cleared here and keeps growing across
                // chunks.
                foreach (ComtradeAnalogueSignal analogSignal in configurationAndData.AnalogueSignals)
                {
                    analogSignal.DataInFloats.Clear();
                    analogSignal.Data.Clear();
                }

                foreach (ComtradeDigitalSignal digitalSignal in configurationAndData.DigitalSignals)
                {
                    digitalSignal.DataInBool.Clear();
                    digitalSignal.Data.Clear();
                }

                configurationAndData.TimeStampsDataFile.Clear();

                #endregion
            }



            #region ConfigurationFileAddings
            // These configuration fields are set once, after all chunks are written.
            configurationAndData.NumberOfSamples = 1;

            configurationAndData.revYear = "2001";

            // we need to recognize hdr file number of samples with actual number of samples in data
            int realNumberOfSamples = 0;
            
            // The total sample count comes from the analog counter, or from the digital counter
            // when no analog samples were written; with neither, EndSample is 0.
            if(sampleIndexForAnalogSignals > 0 || sampleIndexForDigitalSignals > 0)
            {
                if (sampleIndexForAnalogSignals > 0)
                {
                    realNumberOfSamples = sampleIndexForAnalogSignals;
                }
                else if (sampleIndexForDigitalSignals > 0)
                {
                    realNumberOfSamples = sampleIndexForDigitalSignals;
                }

                configurationAndData.EndSample = realNumberOfSamples;
            }
            else
            {
                configurationAndData.EndSample = 0;
            }
            

            configurationAndData.NumOfSamplesCounterInDataFile = realNumberOfSamples;

            // The multiplier chosen above is stored so the time stamps can be scaled back by
            // whoever reads the configuration.
            configurationAndData.TimeStampMultFactor = timeStampMultFactor;

            // A null RecDevID becomes an empty string; an empty station name gets a default value.
            if (string.IsNullOrEmpty(configurationAndData.RecDevID))
            {
                configurationAndData.RecDevID = "";
            }

            if (string.IsNullOrEmpty(configurationAndData.StationName))
            {
                configurationAndData.StationName = "FENROBEX_COMPONENT";
            }
            #endregion
        }

        /// <summary>
        /// Builds the PhysicalData for one physical channel of a chunk and throws ArgumentException
        /// if the chunk lacks that channel. Mult factor, DC offset and phase shift each take the
        /// last list entry that starts before the chunk's end. For example, with entries starting
        /// at t1 &lt; t2 &lt; t3 and the chunk ending between t2 and t3, the entry at t2 is used.
        /// </summary>
        private static PhysicalData CreatePhysicalChannel(ChunkWrapper chunkWrapper, uint physicalChannelID, ComtradeAnalogueSignal analogSignal, uint a2dFactor, BaseFrequencyEnum nominalFreqEnum)
        {
            if (!chunkWrapper.Chunk.ChannelFormatedDataContainer.TryGetChannel(physicalChannelID, out IFormatedData channelFormated))
            {
                throw new ArgumentException("Channel index not exist in chunk");
            }

            ChannelHarmonicsAverageXYFormatedData channel = channelFormated as ChannelHarmonicsAverageXYFormatedData;

            // PhysicalData receives this new instance built from the chunk's channel, while the
            // fallback factors below are read from the chunk's own channel.
            var channel2 = new ChannelHarmonicsAverageXYFormatedData(channel);

            float multFactor;
            List<SignalChannelMultFactor> mfList = new List<SignalChannelMultFactor>();

            if (analogSignal.SignalChannelMultFactor.TryGetValue(physicalChannelID, out mfList))
            {
                int i = 0;
                SignalChannelMultFactor tempSignChanlFactor = null;
                // Takes the last multiplier entry that starts before the chunk's end. This assumes
                // the list is in time order. If the first entry starts after the chunk's end,
                // the chunk's own multiplier is used.
                for (; i < mfList.Count && mfList[i].StartTime < chunkWrapper.Chunk.EndTime; i++)
                {
                    tempSignChanlFactor = mfList[i];
                }

                multFactor = tempSignChanlFactor != null ? tempSignChanlFactor.MultFactor : (float)channel.MultFactor.Value;
            }
            else
            {
                multFactor = (float)channel.MultFactor.Value;
            }

            List<SignalChannelDCOffset> dcList = new List<SignalChannelDCOffset>();
            List<SignalChannelPhaseShift> psList = new List<SignalChannelPhaseShift>();

            float dcOffset;
            float phaseShift = 0;

            // The DC offset uses the same selection rule as the mult factor, falling back to the
            // chunk channel's own offset.
            if (analogSignal.SignalChannelDCOffset.TryGetValue(physicalChannelID, out dcList))
            {
                int i = 0;
                SignalChannelDCOffset tempSignChanlDCOffset = null;
                for (; i < dcList.Count && dcList[i].StartTime < chunkWrapper.Chunk.EndTime; i++)
                {
                    tempSignChanlDCOffset = dcList[i];
                }

                dcOffset = tempSignChanlDCOffset != null ? tempSignChanlDCOffset.DCOffset : (float)channel.DCOffset.Value;
            }
            else
            {
                dcOffset = (float)channel.DCOffset.Value;
            }

            // When there is no phase-shift list, or no entry starts before the chunk's end, the
            // shift stays 0.
            if (analogSignal.SignalChannelPhaseShift.TryGetValue(physicalChannelID, out psList))
            {
                int i = 0;
                SignalChannelPhaseShift tempSignChanlPhaseShift = null;
                for (; i < psList.Count && psList[i].StartTime < chunkWrapper.Chunk.EndTime; i++)
                {
                    tempSignChanlPhaseShift = psList[i];
                }

                if (tempSignChanlPhaseShift != null)
                {
                    phaseShift = tempSignChanlPhaseShift.PhaseShift;
                }
                else
                {
                    phaseShift = 0;
                }
            }

            // The selected factor, offset and shift go to PhysicalData together with the a2d
            // factor and nominal frequency for this chunk.
            PhysicalData result = new PhysicalData(channel2, multFactor, 1, 1, 1, 1, dcOffset, nominalFreqEnum, a2dFactor, phaseShift, 0, false);

            return result;
        }

        private float FindMultFactorInChannel(ChunkWrapper chunkWrapper, uint channIndex, COMTRADEParsedConfAndData confAndData)
        {
            throw new ArgumentException("Analog signal must have mult factor");
        }

        /// <summary>
        /// Finds the first and last cycle indexes of a chunk that overlap a COMTRADE window, with
        /// chunk times shifted by the local UTC offset. A chunk entirely outside the window gets
        /// null for both. A chunk entirely inside gets 0 and NumOfCycles - 1. Otherwise it walks
        /// the cycles of the synchronizer channel.
        /// </summary>
        private void SetCyclesIndexesInChunk(PQZDateTime comtradeStartTime, PQZDateTime comtradeEndTime, ChunkData chunk, out int? cycleStartIndex, out int? cycleEndIndex)
        {
            cycleStartIndex = null;
            cycleEndIndex = null;
            System.DateTime utcDateTime = new System.DateTime(chunk.StartTime.TicksDateTimeFormat);
            utcDateTime += TimeZoneInfo.Local.GetUtcOffset(utcDateTime);
            PQZDateTime chunkStartTime = new PQZDateTime(utcDateTime);
            utcDateTime = new System.DateTime(chunk.EndTime.TicksDateTimeFormat);
            utcDateTime += TimeZoneInfo.Local.GetUtcOffset(utcDateTime);
            PQZDateTime chunkEndTime = new PQZDateTime(utcDateTime);

            if (chunkStartTime > comtradeEndTime)
            {
                cycleStartIndex = null;
                cycleEndIndex = null;
                return;
            }

            if (chunkEndTime < comtradeStartTime)
            {
                cycleStartIndex = null;
                cycleEndIndex = null;
                return;
            }

            if (chunkStartTime >= comtradeStartTime && chunkEndTime <= comtradeEndTime)
            {
                cycleStartIndex = 0;
                cycleEndIndex = (int)chunk.NumOfCycles - 1;
                return;
            }

            ChannelSimpleAnalogue32FormatedData channelFrequency;
            try
            {
                // First() throws when no channel is marked as synchronizer. The catch reports
                // that, or any other failure here, as ArgumentException.
                channelFrequency = chunk.ChannelBaseDataContainer.GetChannels().Where(p => p.IsChannelSynchronizer == true).First().GetFormatedData() as ChannelSimpleAnalogue32FormatedData;
            }
            catch
            {
                throw new ArgumentException("Chunk must have a frequency signal");
            }

            int cyclesCounter = 0;
            long currentTime = chunkStartTime.TicksTelroLor;
            long finishCycleTime = 0;

            bool isFinishFindCycleStartEnd = false;

            // Amplitude[i] is repeated for Cycles[i] consecutive cycles. Each cycle's length comes
            // from the frequency, obtained by scaling the amplitude by 100 and dividing by TWOIN31
            // - 1.
            for (int i = 0; i < channelFrequency.Cycles.Count; ++i)
            {
                for (int j = 0; j < channelFrequency.Cycles[i]; ++j)
                {
                    if (isFinishFindCycleStartEnd)
                    {
                        break;
                    }
                    double freq = (double)channelFrequency.Amplitude[i] * 100;
                    freq /= TWOIN31 - 1;

                    long oneCycle = PQZTimeSpan.FromSeconds(1 / freq).TicksTelroLor;

                    finishCycleTime = currentTime + oneCycle;

                    if (!cycleStartIndex.HasValue)
                    {
                        // For example, with 20 ms cycles from chunk start and a window of 30–70
                        // ms, cycle 1 (20–40 ms) is the first to overlap, so the start index is 1.
                        // Cycle 3 (60–80 ms) is the first to end at or after 70 ms, so the end
                        // index is 3 and the scan stops.
                        if (currentTime < comtradeEndTime.TicksTelroLor && finishCycleTime > comtradeStartTime.TicksTelroLor)
                        {
                            cycleStartIndex = cyclesCounter;
                        }
                    }

                    if (!cycleEndIndex.HasValue)
                    {
                        if (finishCycleTime >= comtradeEndTime.TicksTelroLor)
                        {
                            cycleEndIndex = cyclesCounter;
                            isFinishFindCycleStartEnd = true;
                        }
                    }

                    currentTime = finishCycleTime;
                    cyclesCounter++;
                }
            }

            // If the scan never reached the window end, the end index is the chunk's last cycle.
            if (!isFinishFindCycleStartEnd)
            {
                cycleEndIndex = (int)chunk.NumOfCycles - 1;
            }
        }

        /// <summary>
        /// Flattens the chunks of all records, keeping record order and then chunk order within
        /// each record.
        /// </summary>
        private List<ChunkData> GetAllChunksFromAllDataRecords(List<BasePQZRecord> dataRecords)
        {
            List<ChunkData> result = new List<ChunkData>();
            foreach (BasePQZRecord record in dataRecords)
            {
                foreach (ChunkData chunk in record.Chunks)
                {
                    result.Add(chunk);
                }
            }
            return result;
        }
        #endregion

    }
}
