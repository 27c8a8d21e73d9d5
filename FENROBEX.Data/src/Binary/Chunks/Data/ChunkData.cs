/*
 * Holds one data chunk: its time span, cycle count, header fields and two views of its channels, a
 * raw base container and a formatted container built from it. The synchronizer channel, a 32-bit
 * analogue channel made of runs that each pair a cycle count with an amplitude, drives all timing:
 * each amplitude gives a cycle period, and summing periods gives durations for splitting, trimming
 * and drift checks. FragmentChunk first calls AdjustFrequency, which rescales those amplitudes
 * when the drift is within 5% so that their summed duration matches EndTime minus StartTime. It
 * then asks GetPartChunkDurationAndCycles for each minute-aligned part and cuts it off with
 * SplitDataChunk. The trim and timing methods read the formatted container and cache the
 * synchronizer key in SyncronizationChannelNummber, so they throw unless that container holds the
 * synchronizer channel.
 */
namespace FENROBEX.Data.Binary.Chunks.Data
{
    using FENROBEX.Data.Binary.Chunks.Data.Channels;
    using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
    using FENROBEX.Data.Binary.Chunks.Preset;
    using FENROBEX.Data.Binary.Enums;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.FileProcess;
    using TelroLor;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class ChunkData
    {
        /// <summary>
        /// Minimum Time Duration in nano seconds to know if it gonna be separeted to chunk of 1 min.
        /// </summary>
        public static readonly long MINIMUM_TIME_TO_FRAGMENT_CHUNK = PQZTimeSpan.FromSeconds(62).TicksTelroLor; // nano sec

        /// <summary>
        /// Equals 2^31 - 1, the amplitude that maps to 100 Hz. The period is ONE_HUNDRED_HERTZ /
        /// amplitude / 100 * 10^9; for example, amplitude 1073741824 (about half scale) gives
        /// roughly 50 Hz and a period of about 20,000,000.
        /// </summary>
        private const double ONE_HUNDRED_HERTZ = 2147483647.0;
        /// <summary>
        /// Hz per amplitude unit, 100 / (2^31 - 1). GetDurationFromFrequency uses 10^9 / (amplitude
        /// * FREQUENCY_FACTOR), which is the same period formula as the one built on
        /// ONE_HUNDRED_HERTZ.
        /// </summary>
        private readonly double FREQUENCY_FACTOR = 100.0 / (Math.Pow(2, 31) - 1);

        private ChannelBaseDataContainer _channelBaseDataContainer = null;
        private ChannelFormatedDataContainer _channelFormatedDataContainer = null;

        /// <summary>
        /// Cached result of GetSizeInBytes. It is filled on the first call and returned unchanged
        /// afterwards, even if channels are later added, trimmed or merged.
        /// </summary>
        private long? _size = null;

        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }
        public uint NumOfCycles { get; set; }
        public DataChunkSyncQuality SyncQuality { get; set; }
        public uint? ConfigurationID { get; set; }
        public uint? A2DNormalizationFactor { get; set; }
        /// <summary>
        /// Key (channel number, Guid) of the synchronizer channel. The trim and timing methods look
        /// it up once when it is null and keep it for later calls.
        /// </summary>
        public Tuple<uint, Guid> SyncronizationChannelNummber { get; set; } = null;

        public ChannelBaseDataContainer ChannelBaseDataContainer { get { return _channelBaseDataContainer; } }
        public ChannelFormatedDataContainer ChannelFormatedDataContainer { get { return _channelFormatedDataContainer; } }

        /// <summary>
        /// The validity of time duration. Legal data might prkduce time difference
        /// </summary>
        public bool IsDurationDeviation { get; private set; } = false;
        public bool IsGeneratedByServer { get; set; } = false;

        public PresetCodes PresetCodes { get; set; } = null;

        public bool IsSummaryExistsInFile { get; set; } = false;

        public long Duration
        {
            // Plain tick difference. AdjustFrequency compares it directly with the sum of the
            // frequency-derived periods, so both are on the same scale.
            get { return EndTime.TicksTelroLor - StartTime.TicksTelroLor; } // Ticks
        }

        public PQZTimeSpan DurationTS
        {
            get
            {
                return EndTime - StartTime;
            }
        }

        #region .C'TOR

        public ChunkData()
        {
            // A fresh chunk gets empty containers. SplitDataChunk and CloneWithBasicData rely on
            // this and then add base channels themselves.
            _channelBaseDataContainer = new ChannelBaseDataContainer();
            _channelFormatedDataContainer = new ChannelFormatedDataContainer();
        }

        public ChunkData(ChannelBaseDataContainer container)
        {
            // The formatted container is built from the newly made base container, so both views
            // start with the same channels.
            _channelBaseDataContainer = new ChannelBaseDataContainer(container);
            _channelFormatedDataContainer = new ChannelFormatedDataContainer(_channelBaseDataContainer);
        }

        #endregion

        #region HELP METHODS

        /// <summary>
        /// Returns the data size tht taaken in bytes, from the chunk header till the last channel data.
        /// </summary>
        /// <returns></returns>
        public long GetSizeInBytes()
        {
            // The size is computed only once; see _size.
            if (_size == null)
            {
                // Besides the channel data, the fixed fields below add 203 bytes: two 32-byte time
                // blocks, 4+1+4+4+1+1+4 bytes of scalars, two 8-byte values and a 104-byte bit
                // array.
                _size = 0;

                // Data
                _size += _channelFormatedDataContainer.GetSizeInBytes(); // from all channels

                // Start Time
                _size += 4 * sizeof(Int64);

                _size += 4 * sizeof(Int64);

                // Number Of Cycles
                _size += sizeof(UInt32);

                // SyncQuality
                _size += sizeof(byte);

                _size += sizeof(UInt32);

                _size += sizeof(UInt32);

                _size += sizeof(byte);

                _size += sizeof(byte);

                _size += sizeof(UInt32);

                _size += sizeof(UInt64);

                _size += sizeof(UInt64);

                _size += 104; //bitarray
            }

            return _size.Value;
        }

        /// <summary>
        /// Return The Maximum number of harmonics.
        /// </summary>
        /// <returns></returns>
        public int GetMaxHarmonic()
        {
            int Max = 0;

            if (_channelFormatedDataContainer != null)
            {
                // Only harmonic-average formatted channels are considered. Without any, the result
                // stays 0; a harmonic channel with no indexes makes LINQ Max() throw.
                foreach (var item in _channelFormatedDataContainer.GetChannels().Where(c => c is FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage.ChannelHarmonicsAverageXYFormatedData))
                {
                    int tmp = ((FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage.ChannelHarmonicsAverageXYFormatedData)item).GetHarmonicsIndexes().Max();
                    if (Max < tmp)
                        Max = tmp;
                }
            }
            return Max;
        }

        #endregion

        #region CLONE METHODS

        /// <summary>
        /// Returns a deep Clone from this chunk.
        /// </summary>
        public ChunkData Clone()
        {
            var result = CloneWithBasicData();

            // Each base channel is cloned through its own Clone and re-added under the same
            // (number, Guid) key, so the copy does not share channel objects with this chunk's
            // base container.
            foreach (var currentChannel in _channelBaseDataContainer.GetChannelsDataAndIndexes())
            {
                var clonedChannel = (ChannelDataBase)currentChannel.Value.Clone();
                result.ChannelBaseDataContainer.AddChannel(currentChannel.Key.Item1, currentChannel.Key.Item2, clonedChannel);
            }

            // The clone gets a rebuilt formatted container only when this chunk has formatted
            // channels; otherwise it keeps the empty one made by its constructor.
            if (_channelFormatedDataContainer.NumOfChannels > 0)
                result._channelFormatedDataContainer = new ChannelFormatedDataContainer(_channelBaseDataContainer);

            return result;
        }

        /// <summary>
        /// Returns a Clone from this chunk with no channels.
        /// </summary>
        public ChunkData CloneWithBasicData()
        {
            var result = new ChunkData();

            result.StartTime = this.StartTime;
            result.EndTime = this.EndTime;
            result.NumOfCycles = this.NumOfCycles;
            result.SyncQuality = this.SyncQuality;
            result.ConfigurationID = this.ConfigurationID;
            result.A2DNormalizationFactor = this.A2DNormalizationFactor;
            // Tuple is immutable, so sharing the same instance between both chunks is harmless.
            result.SyncronizationChannelNummber = this.SyncronizationChannelNummber;
            result.IsGeneratedByServer = this.IsGeneratedByServer;
            result.IsDurationDeviation = this.IsDurationDeviation;
            result.IsSummaryExistsInFile = this.IsSummaryExistsInFile;

            if (PresetCodes != null)
            {
                // PresetCodes is rebuilt field by field rather than shared, and the last
                // constructor argument is passed as false instead of being copied.
                result.PresetCodes = new PresetCodes(PresetCodes.ChannelsCode, PresetCodes.VoltageNominalCode, PresetCodes.CurrentNominalCode,
                    PresetCodes.FrequencyNominal, PresetCodes.FrequencyChannel, PresetCodes.ShowPresetWindow, false);
            }

            return result;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Duration must be raised in 1 min per chunk.
        /// Takes the Chunk From the server and return list of chunk seperated to 1 min for each one.
        /// Adjust frequency to remove duration devitaion.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public List<ChunkData> FragmentChunk(ref ReadRecordStatus status)
        {
            var chunkList = new List<ChunkData>();
            var currentChunk = this;
            // This runs on this very chunk: it may replace the synchronizer channel in the base
            // container, or, on drift above 5%, move EndTime and set status. The chunk is changed
            // even when no fragmenting follows.
            currentChunk.AdjustFrequency(ref status);

            // A short chunk is returned as the only list item, which is this same instance and not
            // a copy.
            if (currentChunk.Duration <= ChunkData.MINIMUM_TIME_TO_FRAGMENT_CHUNK)
            {
                chunkList.Add(currentChunk);
                return chunkList;
            }
            else
            {
                // Read after AdjustFrequency, so the runs are already rescaled. The same FreqData
                // and its run cursor fCycleIndexes span every part, because each split shifts only
                // the channel data, not this list of runs.
                ChannelSimpleAnalogue32FormatedData FreqData = GetFreqData();

                // counters
                long TotalDurationCounter = 0; // cycle time summary
                int fCycleIndexes = 0;
                double period = 0;
                int entireNumOfCycles = 0;
                long currentPartDuration;
                int currentNumOfCycles;

                // compute time till 1st min 
                var MinuteFromStart = new PQZDateTime(currentChunk.StartTime.Year, currentChunk.StartTime.Month, currentChunk.StartTime.Day, currentChunk.StartTime.Hour, currentChunk.StartTime.Minute, 0);
                // The first part ends at the next whole minute. For example, a start at 10:00:40.5
                // gives 10:01:00 and a first part of 19.5 s, while a start at exactly 10:00:00
                // gives a full 60 s first part.
                MinuteFromStart = MinuteFromStart.AddMinutes(1);
                long FirstPartDuration = MinuteFromStart.TicksTelroLor - currentChunk.StartTime.TicksTelroLor;

                // The loop runs while the remainder is longer than 62 s, so the last piece added
                // after it can be up to 62 s long.
                while (currentChunk.Duration > ChunkData.MINIMUM_TIME_TO_FRAGMENT_CHUNK)
                {
                    // Adds whole runs until the counter reaches FirstPartDuration, then drops
                    // single cycles from the end to fit. The ref counters keep whatever went past
                    // the part boundary.
                    GetPartChunkDurationAndCycles(FreqData, ref TotalDurationCounter, ref fCycleIndexes, ref period, ref entireNumOfCycles, FirstPartDuration, out currentPartDuration, out currentNumOfCycles);

                    ChunkData partChunk;
                    // The returned chunk is the remainder, which becomes the next currentChunk;
                    // partChunk covers currentNumOfCycles cycles from its start.
                    currentChunk = currentChunk.SplitDataChunk(currentNumOfCycles, currentPartDuration, out partChunk);

                    chunkList.Add(partChunk);

                    // reset for next loop     
                    TotalDurationCounter -= currentPartDuration;
                    // Subtracting only what this part consumed carries the overshoot into the next
                    // part. For example, if 60.04e9 over 3002 cycles was summed and the part took
                    // 60.02e9 over 3001 cycles, the next part starts from 0.02e9 and 1 cycle.
                    entireNumOfCycles -= currentNumOfCycles;
                    // From here on every part aims at exactly one minute, because the first part
                    // already aligned the boundary.
                    FirstPartDuration = PQZTimeSpan.FromMinutes(1).TicksTelroLor; // from now all parts are 1 min        
                }

                // add to list (Remaining)
                chunkList.Add(currentChunk);
            }

            return chunkList;
        }

        /// <summary>
        /// Returns the Frequency Channel from the chunk (if there is one).
        /// </summary>
        public ChannelSimpleAnalogue32FormatedData GetFreqData()
        {
            // Uses the first base channel flagged as synchronizer. It throws KeyNotFoundException
            // if there is none, and NullReferenceException if that channel is not a 32-bit simple
            // analogue channel or gives no matching formatted data.
            ChannelDataBase FreqChannel = ChannelBaseDataContainer.GetChannels().Find(c => c.IsChannelSynchronizer == true);

            if (FreqChannel == null) throw new System.Collections.Generic.KeyNotFoundException("Frequency Channel not found");
            var ch = FreqChannel as ChannelSimpleAnalogue32;

            if (ch == null) throw new System.NullReferenceException("ChannelSimpleAnalogue32 is null");
            var FreqData = ch.GetFormatedData() as ChannelSimpleAnalogue32FormatedData;
            if (FreqData == null)
                throw new System.NullReferenceException("ChannelSimpleAnalogue32FormatedData");

            return FreqData;
        }

        /// <summary>
        /// Format the byted dataL.
        /// </summary>
        public void FormatChunkData()
        {
            this._channelFormatedDataContainer = new ChannelFormatedDataContainer(_channelBaseDataContainer);
        }

        public void UnionChunk(ChunkData newChunk)
        {
            // The formatted data is merged first, with both cycle counts passed in. newChunk is
            // treated as the later chunk: the merged chunk ends at newChunk.EndTime.
            this._channelFormatedDataContainer.UnionData(newChunk.ChannelFormatedDataContainer, NumOfCycles, newChunk.NumOfCycles);

            // The base container is rebuilt from the merged formatted channels so that raw bytes
            // and formatted data match again.
            var tmpBaseDataContainer = new ChannelBaseDataContainer();

            foreach (var chFormatData in _channelFormatedDataContainer.GetChannelsAndData())
            {
                byte[] newByte = chFormatData.Value.GetRawData();
                FENROBEX.Data.Binary.Chunks.Data.Channels.ChannelDataBase tmpRes = null;

                if (chFormatData.Value is FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage.ChannelHarmonicsAverageXYFormatedData)
                {
                    ChannelDataBase tmpChannel;
                    // Channel settings come from this chunk's base channel with the same key, or
                    // else from newChunk's, so a channel present in only one chunk still keeps its
                    // settings.
                    if (!_channelBaseDataContainer.TryGetChannel(chFormatData.Key.Item1, out tmpChannel, chFormatData.Key.Item2))
                        newChunk._channelBaseDataContainer.TryGetChannel(chFormatData.Key.Item1, out tmpChannel, chFormatData.Key.Item2);

                    // A merged channel with no base channel in either chunk is left out of the
                    // rebuilt container.
                    if (tmpChannel == null) continue;

                    tmpRes = new FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage.ChannelHarmonicsAverage(tmpChannel.IsChannelSynchronizer, tmpChannel.ToleranceAmp,
                        tmpChannel.TolerancePhase, tmpChannel.SyncronizationChannelNummber, tmpChannel.MultFactor, tmpChannel.DcOffset, null, null);

                    tmpRes.MultFactorVI = tmpChannel.MultFactorVI;
                }
                else if (chFormatData.Value is ChannelSimpleAnalogue16FormatedData)
                {
                    ChannelDataBase tmpChannel;
                    if (!_channelBaseDataContainer.TryGetChannel(chFormatData.Key.Item1, out tmpChannel, chFormatData.Key.Item2))
                        newChunk._channelBaseDataContainer.TryGetChannel(chFormatData.Key.Item1, out tmpChannel, chFormatData.Key.Item2);

                    if (tmpChannel == null) continue;

                    tmpRes = new ChannelSimpleAnalogue16(tmpChannel.IsChannelSynchronizer, tmpChannel.ToleranceAmp,
                        tmpChannel.TolerancePhase, tmpChannel.SyncronizationChannelNummber, tmpChannel.MultFactor, tmpChannel.DcOffset, tmpChannel.MultFactorVI);
                }
                else if (chFormatData.Value is ChannelSimpleAnalogue32FormatedData)
                {
                    ChannelDataBase tmpChannel;
                    if (!_channelBaseDataContainer.TryGetChannel(chFormatData.Key.Item1, out tmpChannel, chFormatData.Key.Item2))
                        newChunk._channelBaseDataContainer.TryGetChannel(chFormatData.Key.Item1, out tmpChannel, chFormatData.Key.Item2);

                    if (tmpChannel == null) continue;

                    tmpRes = new ChannelSimpleAnalogue32(tmpChannel.IsChannelSynchronizer, tmpChannel.ToleranceAmp,
                        tmpChannel.TolerancePhase, tmpChannel.SyncronizationChannelNummber, tmpChannel.MultFactor, tmpChannel.DcOffset, tmpChannel.MultFactorVI);
                }
                else if (chFormatData.Value is FENROBEX.Data.Binary.Chunks.Data.Channels.Digital.ChannelDigitalFormatedData)
                {
                    ChannelDataBase tmpChannel;
                    if (!_channelBaseDataContainer.TryGetChannel(chFormatData.Key.Item1, out tmpChannel, chFormatData.Key.Item2))
                        newChunk._channelBaseDataContainer.TryGetChannel(chFormatData.Key.Item1, out tmpChannel, chFormatData.Key.Item2);

                    if (tmpChannel == null) continue;
                    tmpRes = new FENROBEX.Data.Binary.Chunks.Data.Channels.Digital.ChannelDigital(tmpChannel.IsChannelSynchronizer, tmpChannel.ToleranceAmp,
                        tmpChannel.TolerancePhase, tmpChannel.SyncronizationChannelNummber, tmpChannel.MultFactor, tmpChannel.DcOffset);
                    tmpRes.MultFactorVI = tmpChannel.MultFactorVI;
                }

                // Formatted types other than harmonic average, 16-bit, 32-bit and digital give no
                // base channel and are dropped here.
                if (tmpRes == null) continue;

                // The new base channel takes the merged raw bytes produced by the formatted
                // channel.
                tmpRes.Data = newByte;
                tmpBaseDataContainer.AddChannel(chFormatData.Key.Item1, chFormatData.Key.Item2, tmpRes);
            }

            // Header fields are updated only after the channels are rebuilt; StartTime and the
            // other header fields keep this chunk's values.
            this.EndTime = newChunk.EndTime;
            this.NumOfCycles += newChunk.NumOfCycles;
            this._channelBaseDataContainer = tmpBaseDataContainer;
        }

        /// <summary>
        /// Loops over the cycles untill reaching the Entire Part Duration parameter, The reached time and number of cycles are returned as out param.
        /// </summary>
        /// <param name="freqData"></param>
        /// <param name="totalDuration"></param>
        /// <param name="index"></param>
        /// <param name="period"></param>
        /// <param name="totalCycles"></param>
        /// <param name="EntirePartDuration"></param>
        /// <param name="currentChunkDuration"></param>
        /// <param name="currentChunkCycles"></param>
        public void GetPartChunkDurationAndCycles(ChannelSimpleAnalogue32FormatedData freqData, ref long totalDuration, ref int index, ref double period, ref int totalCycles, long EntirePartDuration, out long currentChunkDuration, out int currentChunkCycles, bool isInclodeOverrideCycle = true)
        {
            // add duration part to counter
            while (totalDuration < EntirePartDuration && index < freqData.Cycles.Count)
            {
                // Period of the current run, using the formula described at ONE_HUNDRED_HERTZ. It
                // is kept in the ref parameter, so the cycle trimming below, and the next call,
                // use the last run's period.
                period = ONE_HUNDRED_HERTZ / freqData.Amplitude[index] / 100.0 * 1000000000;

                // A run adds count times its period. Whole runs are added, so totalDuration can
                // pass EntirePartDuration by nearly a full run.
                long tmpDuration = (long)(freqData.Cycles[index] * period);
                int tmpCycle = freqData.Cycles[index];
                totalDuration += tmpDuration;
                totalCycles += tmpCycle;
                index++;
            }
            // set params
            currentChunkDuration = totalDuration;
            // The counters themselves are not reduced here; the caller subtracts the part it used.
            currentChunkCycles = totalCycles;
            double periodDown = 0;
            // With isInclodeOverrideCycle true, the part may end up to one period past the target,
            // keeping the cycle that crosses it; with false it ends at or before the target.
            if (isInclodeOverrideCycle)
                periodDown = period;
            // Worked example with target 60e9, period 20e6 and a sum of 60.04e9 over 3002 cycles:
            // with the crossing cycle kept, the loop stops at 60.02e9 and 3001 cycles; without it,
            // the loop stops at 60.00e9 and 3000 cycles. Each removed cycle uses the last run's
            // period.
            while (currentChunkDuration - periodDown > EntirePartDuration)
            {
                currentChunkDuration -= (long)period;
                currentChunkCycles--;
            }
        }

        /// <summary>
        /// Adjust frequency to remove duration deviation.
        /// </summary>
        /// <param name="status"></param>
        public void AdjustFrequency(ref ReadRecordStatus status)
        {
            ChannelDataBase channel = null;
            Tuple<uint, Guid> index = new Tuple<uint, Guid>(0, Guid.Empty);
            // Takes the first base channel flagged as synchronizer and remembers its key, so the
            // replacement at the end goes into the same slot.
            foreach (var channelIndex in ChannelBaseDataContainer.GetChannelIndexes())
            {
                ChannelBaseDataContainer.TryGetChannel(channelIndex.Item1, out channel, channelIndex.Item2);

                if (channel.IsChannelSynchronizer)
                {
                    index = channelIndex;
                    break;
                }
                channel = null;
            }

            // Without a synchronizer channel, or when it is not a 32-bit simple analogue channel
            // with formatted data, the method throws before anything changes.
            if (channel == null) throw new System.Collections.Generic.KeyNotFoundException("Frequency Channel not found");

            var freqChannel = channel as ChannelSimpleAnalogue32;
            if (freqChannel == null) throw new System.NullReferenceException("ChannelSimpleAnalogue32 is null");

            var FreqData = freqChannel.GetFormatedData() as ChannelSimpleAnalogue32FormatedData;
            if (FreqData == null)
                throw new System.NullReferenceException("ChannelSimpleAnalogue32FormatedData");

            double DurationFromServer = Duration;
            // Sum over all runs of count times period; this is what the frequency data claims the
            // chunk lasts.
            double AfterChangeDuration = GetDurationFromFrequency(FreqData);

            double devitation = Math.Abs(DurationFromServer - AfterChangeDuration);
            // An exact match needs no change, and status is left untouched.
            if (devitation == 0)
                return;

            // Relative drift above 5% of the stored duration is treated as partial failure. For
            // example, stored 60e9 against derived 63.5e9 gives about 5.8%.
            if (devitation / DurationFromServer > 0.05)
            {
                status = new ReadRecordStatus();
                status.Status = RecordCode.PartlyFail;
                status.AddMessage("Time drift ratio bigger then maximum. start time in UTC : " + StartTime.ToString());

                // In that case the frequency data is kept and EndTime is moved to fit it instead,
                // so Duration then equals the derived duration.
                this.EndTime = this.StartTime + PQZTimeSpan.FromPQZTicks((long)AfterChangeDuration);
                return;
            }

            // Period is inversely proportional to amplitude, so dividing every amplitude by this
            // ratio multiplies every period by it. For example, stored 60.3e9 against derived
            // 60.0e9 gives 1.005, and the rescaled sum comes close to 60.3e9.
            double ratio = DurationFromServer / AfterChangeDuration;

            var FreqDataRaw = freqChannel.Data;
            // Only the amplitude words in the raw bytes are rewritten; control words, and with
            // them the run structure, stay as they were.
            byte[] newFreqData = AdjustFrequencyData(FreqDataRaw, ratio);

            var newFeftchannel = new ChannelSimpleAnalogue32(freqChannel.IsChannelSynchronizer, freqChannel.ToleranceAmp, freqChannel.TolerancePhase,
                freqChannel.SyncronizationChannelNummber, freqChannel.MultFactor, freqChannel.DcOffset, freqChannel.MultFactorVI);

            newFeftchannel.Data = newFreqData;

            // The channel is replaced in the base container only. GetFreqData reads from there, so
            // FragmentChunk sees the rescaled data; the formatted container is not rebuilt here.
            ChannelBaseDataContainer.RemoveChannel(index.Item1, index.Item2);
            ChannelBaseDataContainer.AddChannel(index.Item1, index.Item2, newFeftchannel);
        }

        /// <summary>
        /// Remove the channels that don't hold any data.
        /// </summary>
        public void RemoveChaneelsWithNoData()
        {
            // Only the base container is pruned; the formatted container keeps its channels until
            // FormatChunkData rebuilds it.
            this._channelBaseDataContainer.RemoveChaneelsWithNoData();
        }

        /// <summary>
        /// Remove number of cycles from the begining of the chunk.
        /// </summary>
        public void TrimDataAccordingToCycles(uint numOfCyclesToRemoveFromStart)
        {
            // 1) Get Max Channel
            if (SyncronizationChannelNummber == null)
            {
                // The synchronizer key is looked up once and cached; if none exists, the method
                // throws.
                bool found = _channelBaseDataContainer.TryGetSynchronizeChannel(out Tuple<uint, Guid> sync);
                SyncronizationChannelNummber = sync;
                if (!found)
                    throw new Exception("Must hold frequency channel number");
            }

            // The formatted container must hold the synchronizer channel too, or the method
            // throws.
            if (!_channelFormatedDataContainer.TryGetChannel(SyncronizationChannelNummber.Item1, out IFormatedData tmpData, SyncronizationChannelNummber.Item2))
                throw new Exception("Must hold frequency channel number");

            var FreqData = tmpData as ChannelSimpleAnalogue32FormatedData;

            int numOfCyclesinChunk = FreqData.GetNumberOfCycles();

            long dataSourceEndTime = StartTime.TicksTelroLor;
            int channelCycleIndex = 1, channelCycleCounter = 0;

            for (int i = 0; i < numOfCyclesToRemoveFromStart; i++)
            {
                // Advances the start time by the duration of each removed cycle, walking the runs
                // one cycle at a time from the first run.
                long dur = GetCycleDurationFromFrequency(FreqData, ref channelCycleCounter, ref channelCycleIndex);
                dataSourceEndTime += dur;
            }

            // set the new start time in the chunk
            if (numOfCyclesToRemoveFromStart > 0)
                StartTime = new PQZDateTime(dataSourceEndTime);

            // The last cycle index is taken from NumOfCycles before it is reduced.
            // numOfCyclesToRemoveFromStart must not exceed NumOfCycles, since the uint subtraction
            // below cannot go negative.
            int toCycle = (int)NumOfCycles - 1;
            this.NumOfCycles = this.NumOfCycles - numOfCyclesToRemoveFromStart;

            // Only formatted channels are trimmed; the base container keeps its full data.
            foreach (var channel in ChannelFormatedDataContainer.GetChannels())
            {
                channel.TrimData((int)numOfCyclesToRemoveFromStart, toCycle);
            }
        }

        /// <summary>
        /// Gets the times of the start of the frequency cycles in the chunk.
        /// </summary>
        /// <param name="startFirstCycle"></param>
        /// <param name="endFirstCycle"></param>
        /// <param name="startLastCycle"></param>
        /// <param name="endLastCycle"></param>
        public void GetTimesOfStartAndEndCycles(out long startFirstCycle, out long endFirstCycle, out long startLastCycle, out long endLastCycle)
        {
            // The outer bounds are the chunk's own times; only the inner two are derived from the
            // first and last run periods.
            startFirstCycle = StartTime.TicksTelroLor;
            endLastCycle = EndTime.TicksTelroLor;

            // 1) Get Max Channel
            if (SyncronizationChannelNummber == null)
            {
                bool found = _channelBaseDataContainer.TryGetSynchronizeChannel(out Tuple<uint, Guid> sync);
                SyncronizationChannelNummber = sync;
                if (!found)
                    throw new Exception("Must hold frequency channel number");
            }

            if (!_channelFormatedDataContainer.TryGetChannel(SyncronizationChannelNummber.Item1, out IFormatedData tmpData, SyncronizationChannelNummber.Item2))
                throw new Exception("Must hold frequency channel number");

            var FreqData = tmpData as ChannelSimpleAnalogue32FormatedData;
            double currentPeriod = (double)FreqData.Amplitude.First();

            // Example: a first run at about 50 Hz gives a period of 20,000,000, so endFirstCycle
            // is StartTime plus 20,000,000.
            long currentChunkCycleDuration = (long)(ONE_HUNDRED_HERTZ / currentPeriod / 100.0 * 1000000000);
            endFirstCycle = startFirstCycle + currentChunkCycleDuration;

            currentPeriod = (double)FreqData.Amplitude.Last();
            currentChunkCycleDuration = (long)(ONE_HUNDRED_HERTZ / currentPeriod / 100.0 * 1000000000);
            // The last cycle is measured back from EndTime using the last run's period.
            startLastCycle = endLastCycle - currentChunkCycleDuration;
        }

        /// <summary>
        /// Returns the last cycle duration in nano seconds.
        /// </summary>
        public long GetLastCycleDuarion()
        {
            // 1) Get Max Channel
            if (SyncronizationChannelNummber == null)
            {
                bool found = _channelBaseDataContainer.TryGetSynchronizeChannel(out Tuple<uint, Guid> sync);
                SyncronizationChannelNummber = sync;
                if (!found)
                    throw new Exception("Must hold frequency channel number");
            }

            if (!_channelFormatedDataContainer.TryGetChannel(SyncronizationChannelNummber.Item1, out IFormatedData tmpData, SyncronizationChannelNummber.Item2))
                throw new Exception("Must hold frequency channel number");

            var FreqData = tmpData as ChannelSimpleAnalogue32FormatedData;

            // Uses the last run's amplitude, which gives the period of the chunk's final cycle.
            double currentPeriod = (double)FreqData.Amplitude.Last();

            return (long)(ONE_HUNDRED_HERTZ / currentPeriod / 100.0 * 1000000000);
        }

        /// <summary>
        /// Gets the duration of the chunk from the 1'st cycle to the numOfCycles cycle.
        /// </summary>
        /// <param name="numOfCycles"></param>
        /// <returns></returns>
        public long GetDuration(int numOfCycles)
        {
            // 1) Get Max Channel
            if (SyncronizationChannelNummber == null)
            {
                bool found = _channelBaseDataContainer.TryGetSynchronizeChannel(out Tuple<uint, Guid> sync);
                SyncronizationChannelNummber = sync;
                if (!found)
                    throw new Exception("Must hold frequency channel number");
            }

            if (!_channelFormatedDataContainer.TryGetChannel(SyncronizationChannelNummber.Item1, out IFormatedData tmpData, SyncronizationChannelNummber.Item2))
                throw new Exception("Must hold frequency channel number");

            var FreqData = tmpData as ChannelSimpleAnalogue32FormatedData;

            long dataDuration = 0;

            int channelCycleIndex = 1, channelCycleCounter = 0;
            // Sums the first numOfCycles cycle periods across runs; 0 gives 0. Asking for more
            // cycles than the runs hold makes the run cursor step past the last run.
            for (int cycle = 0; cycle < numOfCycles; cycle++)
            {
                long cycleDur = GetCycleDurationFromFrequency(FreqData, ref channelCycleCounter, ref channelCycleIndex);
                dataDuration += cycleDur;
            }

            return dataDuration;
        }

        /// <summary>
        /// Trim the data acording to the needed time period.
        /// </summary>
        /// <param name="wantedStartTime"></param>
        /// <param name="wantedEndTime"></param>
        public void TrimData(long wantedStartTime, long wantedEndTime, bool doMargine = true)
        {
            // 1) Get Max Channel
            if (SyncronizationChannelNummber == null)
            {
                bool found = _channelBaseDataContainer.TryGetSynchronizeChannel(out Tuple<uint, Guid> sync);
                SyncronizationChannelNummber = sync;
                if (!found)
                    throw new Exception("Must hold frequency channel number");
            }

            if (!_channelFormatedDataContainer.TryGetChannel(SyncronizationChannelNummber.Item1, out IFormatedData tmpData, SyncronizationChannelNummber.Item2))
                throw new Exception("Must hold frequency channel number");

            var FreqData = tmpData as ChannelSimpleAnalogue32FormatedData;

            // The cycle count comes from the synchronizer data, not from NumOfCycles.
            int numOfCyclesinChunk = FreqData.GetNumberOfCycles();

            long dataSourceStartTime = StartTime.TicksTelroLor;
            // Holds the start of the last cycle that lies wholly before wantedStartTime, used as
            // the one-cycle leading margin.
            long dataSourceStartFirstCycleTime = StartTime.TicksTelroLor;
            long dataSourceEndTime = EndTime.TicksTelroLor;
            // Holds the end of the last cycle that lies wholly before wantedStartTime, which is
            // the start of the first cycle inside the window.
            long dataSourcePrevEndTime = StartTime.TicksTelroLor;

            // Default bounds keep every cycle; the loop narrows them.
            int fromCycle = 0/*Starts from 0. (1st cycle)*/, toCycle = numOfCyclesinChunk - 1/*Last Cycle*/;

            int channelCycleIndex = 1, channelCycleCounter = 0;
            long tmpSumOfDuration = 0;
            for (int i = 0; i < numOfCyclesinChunk; i++)
            {
                long cycleDur = GetCycleDurationFromFrequency(FreqData, ref channelCycleCounter, ref channelCycleIndex);

                // Compute cycles duration
                long end = dataSourceStartTime + tmpSumOfDuration;

                long endTimeAfterAdd = end + cycleDur;
                tmpSumOfDuration += cycleDur;

                // A cycle that ends at or before wantedStartTime lies wholly before the window, so
                // it is counted as dropped from the front.
                if (endTimeAfterAdd <= wantedStartTime)
                {
                    fromCycle++;
                    dataSourceStartFirstCycleTime = dataSourcePrevEndTime;
                    dataSourcePrevEndTime = dataSourceStartTime + tmpSumOfDuration;
                }
                else if (end > wantedEndTime)
                {

                    // The first cycle that starts after wantedEndTime stops the scan. With margin
                    // it is kept as a trailing cycle; without, the window ends at its start.
                    if (doMargine)
                    {
                        toCycle = i;
                        dataSourceEndTime = dataSourceStartTime + tmpSumOfDuration;
                        break;
                    }
                    else
                    {
                        // Example with 20,000,000-tick cycles from S, window S+50e6 to S+110e6:
                        // cycle 6 starts at S+120e6. Without margin the kept cycles are 2 to 5,
                        // covering S+40e6 to S+120e6; with margin they are 1 to 6, covering S+20e6
                        // to S+140e6.
                        toCycle = i - 1;
                        dataSourceEndTime = dataSourceStartTime + tmpSumOfDuration - cycleDur;
                        break;
                    }
                }
            }

            // The start time changes only when some cycles were dropped from the front.
            if (fromCycle > 0)
            {
                if (doMargine)
                {
                    // In the same example, fromCycle goes from 2 back to 1, and the start becomes
                    // S+20e6, the start of cycle 1.
                    fromCycle--; // keep one cycle before the wanted start as margin
                    dataSourceStartTime = dataSourceStartFirstCycleTime; // Update Time
                }
                else
                {
                    dataSourceStartTime = dataSourcePrevEndTime;
                }
            }

            // A window that lies before every cycle could leave fromCycle past toCycle; clamping
            // keeps at least one cycle.
            if (fromCycle > toCycle)
                fromCycle = toCycle;

            // 3) Trim data
            if (fromCycle > 0 || toCycle < numOfCyclesinChunk - 1)
            {
                // Times change only on the side that was trimmed, so an untouched end keeps its
                // stored value rather than a recomputed one.
                if (fromCycle > 0)
                    StartTime = new PQZDateTime(dataSourceStartTime);

                if (toCycle < numOfCyclesinChunk - 1)
                    EndTime = new PQZDateTime(dataSourceEndTime);

                // Both bounds are inclusive, so the kept count is toCycle - fromCycle + 1.
                NumOfCycles = (uint)(toCycle - fromCycle + 1);

                // As in TrimDataAccordingToCycles, only formatted channels are trimmed; the base
                // container is left as it was.
                foreach (var i in ChannelFormatedDataContainer.GetChannels())
                {
                    i.TrimData(fromCycle, toCycle);
                }
            }
        }

        /// <summary>
        /// Replaces the guid in the channels. Used for useless data chunk type.
        /// </summary>
        /// <param name="compID"></param>
        public void UpdateCompIDInChannels(Guid compID)
        {
            // Builds a new formatted container whose keys keep the channel number but take compID
            // as the Guid. The data objects are reused, and the base container keeps its old keys.
            var tmpContainer = new ChannelFormatedDataContainer();
            foreach (var item in _channelFormatedDataContainer.GetChannelsAndData())
            {
                Tuple<uint, Guid> tmpTuple = new Tuple<uint, Guid>(item.Key.Item1, compID);
                tmpContainer.AddChannel(tmpTuple, item.Value);
            }
            this._channelFormatedDataContainer = tmpContainer;
        }

        #endregion

        #region HELP METHODS

        private long GetDurationFromFrequency(ChannelSimpleAnalogue32FormatedData FreqData)
        {
            long AfterChangeDuration = 0;

            // 3) sum all cycles
            for (int i = 0; i < FreqData.Cycles.Count; i++)
            {
                // Same period as the ONE_HUNDRED_HERTZ formula. Each run is truncated to whole
                // ticks separately, so the sum can differ slightly from one computed on exact
                // values.
                double period = 1 / (FreqData.Amplitude[i] * FREQUENCY_FACTOR) * 1000000000;
                AfterChangeDuration += (long)(FreqData.Cycles[i] * period);
            }

            return AfterChangeDuration;
        }

        /// <summary>
        /// Steps a cursor through the runs one cycle per call. frequencyCycleCounter is the run
        /// index and frequencyCycleIndex is the 1-based position in that run; callers start at 0
        /// and 1. With Cycles [3, 2], calls 1 to 3 use run 0, and on call 4 the position 4 exceeds
        /// 3, so the cursor moves to run 1.
        /// </summary>
        private long GetCycleDurationFromFrequency(ChannelSimpleAnalogue32FormatedData FreqData, ref int frequencyCycleCounter, ref int frequencyCycleIndex)
        {
            // check if to get new index, or to stay on the old one
            if (FreqData.Cycles[frequencyCycleCounter] < frequencyCycleIndex)
            {
                // Moves at most one run per call, then restarts the position at the first cycle of
                // the new run.
                frequencyCycleCounter++;
                frequencyCycleIndex = 1;
            }

            // compute cycle duration
            var value = FreqData.Amplitude[frequencyCycleCounter];
            // The period of the current run, from the same formula as ONE_HUNDRED_HERTZ.
            long dur = (long)(ONE_HUNDRED_HERTZ / FreqData.Amplitude[frequencyCycleCounter] / 100.0 * 1000000000);

            // update counter
            frequencyCycleIndex++; // after use add for next loop use
            return dur;
        }

        /// <summary>
        /// Walks the raw frequency stream record by record and copies each control word as is.
        /// Records with an amplitude are 6 bytes: a 2-byte control word and a 4-byte Int32. Records
        /// without one are 2 bytes.
        /// </summary>
        private byte[] AdjustFrequencyData(byte[] Data, double DurationRatio)
        {
            ushort tmp;
            // The running shift factor persists across records, just as in the stream format:
            // increase and decrease records change it by one, and new-factor records replace it.
            ushort factor = 0;

            byte[] result = new byte[Data.Length];

            for (int i = 0; i < Data.Length; )
            {
                Array.Copy(Data, i, result, i, 2);
                tmp = BitConverter.ToUInt16(Data, i);

                // The top 3 bits of the control word select the record type; an unknown type
                // throws NotSupportedException.
                switch ((ChannelControlBitsType)(tmp >> 13)/* get first 3 bits*/)
                {
                    case ChannelControlBitsType.SameFactor:
                        // The stored value shifted left by the factor is the full amplitude; it is
                        // divided by the ratio, rounded and shifted back. For example, stored 1000
                        // with factor 2 and ratio 1.005 gives 4000 / 1.005 ≈ 3980, and 3980 >> 2 =
                        // 995.
                        Array.Copy(BitConverter.GetBytes((int)Math.Round((BitConverter.ToInt32(Data, i + 2) << factor) / DurationRatio) >> factor), 0, result, i + 2, 4);
                        i += 6;
                        break;
                    case ChannelControlBitsType.FactorIncreased:
                        factor++;
                        Array.Copy(BitConverter.GetBytes((int)Math.Round((BitConverter.ToInt32(Data, i + 2) << factor) / DurationRatio) >> factor), 0, result, i + 2, 4);
                        i += 6;
                        break;
                    case ChannelControlBitsType.FactorDecreased:
                        factor--;
                        Array.Copy(BitConverter.GetBytes((int)Math.Round((BitConverter.ToInt32(Data, i + 2) << factor) / DurationRatio) >> factor), 0, result, i + 2, 4);
                        i += 6;
                        break;
                    case ChannelControlBitsType.NewFactorWithAmplitude:
                        // The new factor is read from bits 9 to 12 of the control word, so it
                        // ranges from 0 to 15.
                        factor = (ushort)((tmp & 0x1E00) >> 9);
                        Array.Copy(BitConverter.GetBytes((int)Math.Round((BitConverter.ToInt32(Data, i + 2) << factor) / DurationRatio) >> factor), 0, result, i + 2, 4);
                        i += 6;
                        break;
                    case ChannelControlBitsType.ZeroAmplitude:
                        // A zero amplitude stays zero under any ratio, so only its control word is
                        // copied.
                        i += 2;
                        break;
                    case ChannelControlBitsType.NewFactorWithOutAmplitude:
                        factor = (ushort)((tmp & 0x1E00) >> 9);
                        i += 2;
                        break;
                    default:
                        throw new System.NotSupportedException("Unknown Channel Simple Analog Amplitude 32 Component Control Bits Type");
                }
            }

            return result;
        }

        /// <summary>
        /// Split the chunkdata to 1 minute chunkdatas. Return also the Part chunkData.
        /// </summary>
        /// <param name="cyclesInPart"></param>
        /// <param name="partChunk"></param>
        /// <returns></returns>
        public ChunkData SplitDataChunk(int cyclesInPart, long partDuration, out ChunkData partChunk)
        {
            // Both results start as header-only clones, so their formatted containers come only
            // from the default constructor; FormatChunkData builds one from the split base
            // channels.
            partChunk = this.CloneWithBasicData();
            // The part keeps this chunk's StartTime and ends partDuration later.
            partChunk.EndTime = new PQZDateTime(partChunk.StartTime.TicksTelroLor + partDuration);
            partChunk.NumOfCycles = (uint)cyclesInPart;

            var currentChunk = this.CloneWithBasicData();
            // The remainder starts one tick after the part ends and keeps this chunk's EndTime, so
            // the two pieces do not share a boundary tick.
            currentChunk.StartTime = new PQZDateTime(partChunk.EndTime.TicksTelroLor + 1);
            // cyclesInPart must not exceed NumOfCycles, since this is unsigned subtraction.
            currentChunk.NumOfCycles = this.NumOfCycles - (uint)cyclesInPart;

            ChannelDataBase channel = null, fromChannel = null, toChannel = null;
            foreach (Tuple<uint, Guid> chIndex in ChannelBaseDataContainer.GetChannelIndexes())
            {
                if (!ChannelBaseDataContainer.TryGetChannel(chIndex.Item1, out channel, chIndex.Item2))
                    throw new InvalidDataException("Invalid channel index");

                // Each channel type has its own SplitChannel. It returns the remainder and gives
                // the first cyclesInPart cycles through the out parameter.
                switch (channel.GetChannelDataType())
                {
                    case ChannelPQZTypeEnum.SimpleAnalogue32:
                        toChannel = ((ChannelSimpleAnalogue32)channel).SplitChannel(cyclesInPart, out fromChannel);
                        break;
                    case ChannelPQZTypeEnum.SimpleAnalogue16:
                        toChannel = ((ChannelSimpleAnalogue16)channel).SplitChannel(cyclesInPart, out fromChannel);
                        break;
                    case ChannelPQZTypeEnum.Digital:
                        toChannel = ((Channels.Digital.ChannelDigital)channel).SplitChannel(cyclesInPart, out fromChannel);
                        break;
                    case ChannelPQZTypeEnum.ElectricalHarmonicsXY:
                        toChannel = ((Channels.HarmonicAverage.ChannelHarmonicsAverage)channel).SplitChannel(cyclesInPart, out fromChannel);
                        break;
                }

                // Both halves are stored under the original (number, Guid) key, so channel
                // identity is kept across the split.
                partChunk.ChannelBaseDataContainer.AddChannel(chIndex.Item1, chIndex.Item2, fromChannel);
                currentChunk.ChannelBaseDataContainer.AddChannel(chIndex.Item1, chIndex.Item2, toChannel);
            }

            // Returns the remainder, which FragmentChunk keeps splitting; the first part goes to
            // the caller through partChunk.
            return currentChunk;
        }

        #endregion
    }
}
