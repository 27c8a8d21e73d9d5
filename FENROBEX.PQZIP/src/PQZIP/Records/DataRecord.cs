/*
 * Holds one time span of measurement signals, each stored under its BinaryParameter key, together
 * with the span's start and end ticks, clock offsets and an InfoRecord that describes the layout.
 * Signals enter through AddBinarySignal. Clone cuts out a range of cycles, Join merges two
 * adjacent records, and Compress and UnCompress act on every stored signal. SetSignalDescriptors
 * walks the info record's DescriptorTypes, builds one descriptor per parameter from the matching
 * signal, and writes the list and its byte total back to the info record.
 * GetTotalSignalRecordsLength then sums the compressed sizes in that same header order. The
 * Frequency signal sets the cycle count, the timing of clones and the nominal frequency.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.PQZIP.SignalDescriptors;
using static FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations;
using System.Linq;

namespace FENROBEX.PQZIP.Records
{
    /// <summary>
    /// A Record whose public constructor sets _RecordType to 7. The signal dictionary is keyed by
    /// parameter, so a record holds at most one signal per parameter, because Dictionary.Add
    /// rejects a second one.
    /// </summary>
    public class DataRecord : Record
    {

        #region Constants

        /// <summary>
        /// Equals the literal 7 that the public constructor writes into _RecordType, so a change to
        /// one has to be made to the other as well.
        /// </summary>
        public const int RECORD_TYPE = 7;
        public const int TYPE1_TOTAL_HEADER_LENGTH = 22;
        public const int TYPE2_TOTAL_HEADER_LENGTH = 39;

        /// <summary>
        /// 300000 ticks is 30 ms, since one tick is 100 ns. Join rejects a pair only when the
        /// other record's start is more than this far past the end of this record.
        /// </summary>
        private const long   MAX_TICKS_GAP_FOR_JOINING = 300000L;

        #endregion
        #region Private Fields

        /// <summary>
        /// Read by the Nominal setter, SetSignalDescriptors, GetTotalSignalRecordsLength and
        /// CreateSignalDescriptorsHeaders, so those members throw NullReferenceException while it
        /// is unset. Clone and Join assign this same value to the records they build.
        /// </summary>
        InfoRecord _InfoRecord;        
        /// <summary>
        /// Set in two places: the Nominal setter, which only stores it when the info record is
        /// version 3, and CalculateFrequencyNominalValue, which writes it directly with no version
        /// check.
        /// </summary>
        float _Nominal = 0.0f;
        /// <summary>
        /// Set by AddBinarySignal from a Frequency or LfWaveform signal, so whichever of the two is
        /// added last decides the value. Join sets it to the sum of both records' counts.
        /// </summary>
        int _NumberOfCycles = 0;
        /// <summary>
        /// Ticks in DateTime units of 100 ns, since StartTime and EndTime wrap these values in a
        /// DateTime. DurationTicks is end minus start.
        /// </summary>
        long _StartTimeTicks = 0;
        long _EndTimeTicks = 0;
        /// <summary>
        /// Reachable only through their properties. OffsetDriftTicks subtracts the start offset
        /// from the end offset: 1,000 at the start and 1,500 at the end give a drift of 500 ticks,
        /// or 50 µs.
        /// </summary>
        long _StartTimeOffsetTicks = 0;
        long _EndTimeOffsetTicks = 0;
        long _SyncTime = 0;
        /// <summary>
        /// Copied as is by both Clone and Join, so a derived record reports the same quality as the
        /// record it came from.
        /// </summary>
        byte _TimeQuality = 0;
         
        #endregion
        #region Protected Fields

        /// <summary>
        /// Protected, so subclasses can reach the signals directly. Writing to it directly skips
        /// the cycle-count update that AddBinarySignal makes.
        /// </summary>
        protected Dictionary<BinaryParameter, BinarySignal> _BinaryData;

        #endregion
        #region Public Properties

        public InfoRecord InfoRecord 
        { 
            get { return _InfoRecord; } 
            set { _InfoRecord = value; }
        }

        /// <summary>
        /// Nominal Power System Frequency
        /// </summary>
        public float Nominal
        {
            // Assignments are silently dropped unless InfoRecordVersion is 3, and with no
            // InfoRecord set the check throws NullReferenceException. Join assigns through this
            // setter, so a joined record under any other version keeps a Nominal of 0.
            set { if (_InfoRecord.InfoRecordVersion == 3)
                      _Nominal = value; }
            get { return _Nominal; }
        }
  
        /// <summary>
        /// Returns the live dictionary, not a snapshot. Adding a Frequency or LfWaveform signal
        /// through it leaves NumberOfCycles unchanged.
        /// </summary>
        public Dictionary<BinaryParameter, BinarySignal> BinaryData { get { return _BinaryData; } }

        /// <summary>
        /// Dictionary.Keys is a view, so it reflects signals added or removed after it is read.
        /// </summary>
        public ICollection<BinaryParameter> Parameters { get { return _BinaryData.Keys; } }

        /// <summary>
        /// Tries to get the signal of the specified parameter
        /// </summary>
        public bool TryGetSignal<T>(BinaryParameter Parameter, out T Signal) where T : BinarySignal
        {
            // Returns true whenever the key is present. Because the value is cast with "as", a
            // stored signal of another type comes back as a null Signal with a true result, so
            // callers that name a specific T must check Signal too.
            if (_BinaryData.ContainsKey(Parameter))
            {
                Signal = _BinaryData[Parameter] as T;
                return true;
            }
            // For a reference type T, default(T) is null.
            Signal = default(T);
            return false;
        }

        /// <summary>
        /// Stored as given, with no check against EndTimeTicks, so DurationTicks is negative if the
        /// start is set past the end.
        /// </summary>
        public long StartTimeTicks { get { return _StartTimeTicks; } set { _StartTimeTicks = value; } }

        /// <summary>
        /// new DateTime(ticks) gives a Kind of Unspecified and throws ArgumentOutOfRangeException
        /// for negative ticks or ticks above DateTime.MaxValue.
        /// </summary>
        public DateTime StartTime { get { return new DateTime(_StartTimeTicks); } }

        public long StartTimeOffsetTicks { get { return _StartTimeOffsetTicks; } set { _StartTimeOffsetTicks = value; } }

        public long EndTimeTicks { get { return _EndTimeTicks; } set { _EndTimeTicks = value; } }

        public DateTime EndTime { get { return new DateTime(_EndTimeTicks); } }

        public long EndTimeOffsetTicks { get { return _EndTimeOffsetTicks; } set { _EndTimeOffsetTicks = value; } }

        /// <summary>
        /// Positive when the end offset is larger than the start offset. It is computed on each
        /// read, so it follows later changes to either offset.
        /// </summary>
        public long OffsetDriftTicks { get { return _EndTimeOffsetTicks - _StartTimeOffsetTicks; } }

        public long SyncTime { get { return _SyncTime; } set { _SyncTime = value; } }

        /// <summary>
        /// Read only. The value comes from AddBinarySignal or Join and cannot be set from outside.
        /// </summary>
        public int NumberOfCycles { get { return _NumberOfCycles; } }

        /// <summary>
        /// Start 1,000,000 and end 1,200,000 give 200,000 ticks, which is 20 ms. The value is
        /// computed on each read from the two fields.
        /// </summary>
        public long DurationTicks { get { return _EndTimeTicks - _StartTimeTicks; } }
        
        public byte TimeQuality { get { return _TimeQuality; } set { _TimeQuality = value; } }

        /// <summary>
        /// Number of the info record the reader read this record under; Clone and Join keep it.
        /// </summary>
        public int InfoRecordID { get; set; }
#endregion

        /// <summary>
        /// Used by Clone, which sets the times, InfoRecord and InfoRecordID afterwards. The 9 is
        /// only an initial capacity and does not limit the dictionary. _RecordType is not assigned
        /// here.
        /// </summary>
        internal DataRecord() 
        {
            _BinaryData = new Dictionary<BinaryParameter, BinarySignal>(9);
        }



        /// <param name="StartTime">Start time in ticks</param>
        /// <param name="EndTime">End time in ticks</param>
        public DataRecord(long StartTime, long EndTime, InfoRecord Info)
        {
            // Stores the times exactly as passed, without comparing them. It starts with an empty
            // signal dictionary and marks the record as type 7.
            _InfoRecord = Info;
            _BinaryData = new Dictionary<BinaryParameter, BinarySignal>();
            _StartTimeTicks = StartTime;
            _EndTimeTicks = EndTime;
            _RecordType = 7;
        }

        #region Public Methods
        /// <summary>
        /// Set the descriptor info blocks for the info record from the data objects.
        /// </summary>
        public void SetSignalDescriptors()
        {
            // Rebuilds the header list and replaces whatever the info record held before. It also
            // has side effects on the signals: the Frequency signal's mean becomes this record's
            // _Nominal, and the digital and flag signals are left uncompressed, with their
            // compressed bytes kept.
            int test;
            _InfoRecord.SignalDescriptorsHeaders = CreateSignalDescriptorsHeaders(out test);
            _InfoRecord.SignalDesciptorsLength = test;
        }

        /// <summary>
        /// Get the length of all the compressed binary signal data including both channels
        /// </summary>
        /// <returns></returns>
        public int GetTotalSignalRecordsLength()
        {
            // Walks the info record's headers instead of the dictionary so the total follows the
            // written order. SetSignalDescriptors, or some other source of headers, must run
            // first. Every header's parameter must be a key here, or the indexer throws
            // KeyNotFoundException.
            int totalSignalLength = 0;
            // Iterate through the signal descriptors to ensure the data is always returned in the same order.
            for (int i = 0; i < _InfoRecord.SignalDescriptorsHeaders.Count; i++ )
            {
                SignalDescriptor desc = _InfoRecord.SignalDescriptorsHeaders[i];
                // A signal that has not been compressed has null CompressedData and adds nothing,
                // so call Compress first if the total is to include every signal.
                byte[] compressedData = _BinaryData[desc.Paramater].CompressedData;
                
                // Each compressed array counts at two bytes less than its length: arrays of 102
                // and 52 bytes give 100 + 50 = 150.
                if (compressedData != null)
                    totalSignalLength += compressedData.Length - 2;
            }
            return totalSignalLength;
        }

        /// <summary>
        /// Get the the compressed binary signal data for one channel block
        /// </summary>
        /// <param name="prmParameter">The paramater to return the signal for</param>
        /// <exception cref="SignalNotFoundExcpetion"> occurs when no paramater is not contained in the dictionary </exception>
        /// <returns></returns>
        public BinarySignal GetSignal(BinaryParameter prmParameter)
        {
            // Unlike the indexer, which throws KeyNotFoundException, this throws
            // SignalNotFoundExcpetion, and the message holds the parameter's name.
            if (!_BinaryData.ContainsKey(prmParameter))
            {
                throw new SignalNotFoundExcpetion(prmParameter.ToString());
            }
            return _BinaryData[prmParameter];
        }

        /// <summary>
        /// Determines whether a signal is stored in the dictionary of signals
        /// </summary>
        /// <param name="Parameter">Parameter that represents the signal being checked for</param>
        /// <returns>True if the signal is stored in the recrod false if it is not</returns>
        public bool ContainsSignal(BinaryParameter Parameter)
        {
            return _BinaryData.ContainsKey(Parameter);
        }


        /// <param name="Parameter"></param>
        /// <returns>the enumeration of the signal type</returns>
        public SignalBaseType? GetSignalType(BinaryParameter Parameter)
        {
            // Returns null instead of throwing when the parameter is absent, so callers can test
            // for presence and read the type in one call.
            if (_BinaryData.ContainsKey(Parameter))
                return _BinaryData[Parameter].SignalType;
            else
                return null;
        }

        public void AddBinarySignal(BinaryParameter Parameter, BinarySignal Sig)
        {
            // Checked before anything is stored, so a null argument leaves the dictionary and the
            // cycle count untouched.
            if (Sig == null)
            {
                throw new ArgumentNullException("Sig");

            }
            // Dictionary.Add throws ArgumentException for a parameter that is already present.
            // That happens before the cycle count line, so a duplicate changes nothing.
            _BinaryData.Add(Parameter, Sig);
            // Only these two parameters set the record's cycle count. Adding any other signal
            // leaves NumberOfCycles as it was.
            if (Parameter == BinaryParameter.Frequency || Parameter == BinaryParameter.LfWaveform)
            {
                _NumberOfCycles = Sig.NumberOfCycles;
            }
        }

        public void RemoveBinarySignal(BinaryParameter Parameter)
        {
            // A missing parameter is ignored. Removing the Frequency or LfWaveform signal does not
            // reset NumberOfCycles.
            _BinaryData.Remove(Parameter);
        }

        /// <summary>
        /// Creates a copy of this record covering the given cycles.
        /// </summary>
        public DataRecord Clone( int StartCycle, int NumberOfCycles )
        {
            // Both checks run before any copying. Without a Frequency signal, and without one
            // whose durations are adjusted, the clone's start and end times cannot be computed
            // below.
            if (!_BinaryData.ContainsKey(BinaryParameter.Frequency))
            {
                throw new PQBinaryRecord.BinaryParameterMissingException(BinaryParameter.Frequency);
            }
            if (!((BinaryFrequencySignal)_BinaryData[BinaryParameter.Frequency]).IsDurationAdjusted)
            {
                throw new PQBinaryRecord.FrequenctSignalNotAdjustedException();
            }

            // Uses the internal constructor. Offsets, SyncTime and _Nominal are never set on the
            // copy, so they stay 0.
            DataRecord Clone = new DataRecord();
            foreach (var sig in _BinaryData)
            {
                // Every signal is cut to the same cycle range. Going through AddBinarySignal lets
                // the cloned Frequency or LfWaveform signal set the copy's NumberOfCycles.
                var sigClone = sig.Value.Clone(StartCycle, NumberOfCycles);
                Clone.AddBinarySignal(sig.Key, sigClone);
            }

            long StartDurationTicksOffset;
            long EndDurationTicksOffset;
            // StartCycle is 1-based. For cycles after the first, the offset is the duration of
            // cycles 1 to StartCycle−1. For example, StartCycle 4 clones cycles 1 to 3, and if
            // those last 600,000 ticks the copy starts 60 ms after this record.
            if (StartCycle == 1)
                StartDurationTicksOffset = 0;
            else
            {
                var temp = (_BinaryData[BinaryParameter.Frequency].Clone(1, StartCycle - 1) as BinaryFrequencySignal);
                StartDurationTicksOffset = temp.DurationInTicks();
            }
            // The new start is this record's start plus the length of the skipped cycles, so the
            // copy stays on the same time base.
            Clone._StartTimeTicks = (_StartTimeTicks + StartDurationTicksOffset);

            // The end comes from the cloned Frequency signal's own duration, not from this
            // record's end time, so it matches the cycles that were kept.
            var durationTicks = ((BinaryFrequencySignal)Clone._BinaryData[BinaryParameter.Frequency]).DurationInTicks();
            Clone._EndTimeTicks = (Clone._StartTimeTicks + durationTicks);
            // Only time quality, InfoRecordID and InfoRecord are carried over from this record.
            Clone._TimeQuality = _TimeQuality;
            Clone.InfoRecordID = InfoRecordID;
            Clone.InfoRecord = _InfoRecord;

            return Clone;
        }

        /// <summary>
        /// Joins the Record to this record
        /// </summary>
        public DataRecord Join(DataRecord Record)
        {
            // Checked first, so a null argument never reaches the gap test or the signal loop.
            if (Record == null)
            {
                throw new ArgumentNullException("Record");
            }

            // The difference is start of the other record minus end of this one. An overlap gives a
            // negative value, which passes. Only a gap of more than 30 ms throws.
            if (Record._StartTimeTicks - _EndTimeTicks > MAX_TICKS_GAP_FOR_JOINING)
            {
                // If this record ends at 5,000,000 ticks, a record starting at 5,300,000 passes
                // because the gap is exactly 300,000, while one starting at 5,300,001 throws. The
                // exception carries both times as DateTime values.
                throw new PQBinaryRecord.BinaryRecordsNotSequentialException(new DateTime(_EndTimeTicks), new DateTime(Record._StartTimeTicks));
            }

            // The joined span runs from this record's start to the other record's end, so with an
            // overlap the shared stretch is counted once in the times but in both signals.
            DataRecord Joined = new DataRecord(StartTimeTicks, Record._EndTimeTicks, this.InfoRecord);
            // Set directly because the signals below go straight into the dictionary, bypassing
            // AddBinarySignal. For example, 10 cycles plus 5 cycles gives 15.
            Joined._NumberOfCycles = _NumberOfCycles + Record._NumberOfCycles;

            // Keeps only the parameters present in both records. A signal held by just one of them
            // is dropped from the result.
            foreach (var sig in _BinaryData)
            {
                if (Record._BinaryData.ContainsKey(sig.Key))
                {
                    // This record's signal is the receiver and the other record's signal is the
                    // argument, which puts the earlier data first.
                    var sigJoined = sig.Value.Join(Record._BinaryData[sig.Key]);
                    Joined._BinaryData.Add(sig.Key, sigJoined);
                }
            }

            Joined.InfoRecord = _InfoRecord;

            // Goes through the version-checked setter, so the other record's Nominal is only taken
            // when the info record is version 3.
            Joined.Nominal = Record.Nominal;
            // Quality and InfoRecordID come from this record, the earlier one, not from the record
            // being joined.
            Joined.TimeQuality = _TimeQuality;
            Joined.InfoRecordID = InfoRecordID;

            return Joined;
        }

        /// <summary>
        /// Indexer into binary signal objects
        /// </summary>
        /// <param name="Paramater"></param>
        /// <returns></returns>
        public BinarySignal this[BinaryParameter Paramater]
        {
            // The dictionary indexer throws KeyNotFoundException for a missing parameter.
            // GetSignal or TryGetSignal avoid that.
            get { return _BinaryData[Paramater]; }
        }

        /// <summary>
        /// Compress all the signals in the binary record
        /// </summary>
        /// <param name="DiscardData">True to discard the uncompressed signal</param>
        public void Compress(bool DiscardData)
        {
            // Passes the same flag to every signal. With true, the uncompressed samples are
            // dropped, so methods that read Values will need UnCompress again.
            foreach (BinarySignal sig in _BinaryData.Values)
            {
                sig.Compress(DiscardData);
            }
        }

        /// <summary>
        /// uncompresses all the signals in the record
        /// </summary>
        /// <param name="DiscardCompressedData">flag indicating whether to discard the compressesd data</param>
        public void UnCompress(bool DiscardCompressedData)
        {
            // Passes the same flag to every signal. With true, CompressedData is dropped, and
            // GetTotalSignalRecordsLength then counts those signals as zero until they are
            // compressed again.
            foreach (BinarySignal sig in _BinaryData.Values)
            {
                sig.UnCompress(DiscardCompressedData);
            }
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Creates the signal descriptor info blocks for this record
        /// </summary>
        /// <param name="descriptorsLengthInBytes"></param>
        /// <returns></returns>
        private List<SignalDescriptor> CreateSignalDescriptorsHeaders(out int descriptorsLengthInBytes)
        {
            // Keeps two totals. descriptorsLengthInBytes adds up every field of every descriptor.
            // remainderLength, per descriptor, adds up only the fields that follow its
            // remainder-length field and starts from 1.
            descriptorsLengthInBytes = 0;
            List<SignalDescriptor> headers = new List<SignalDescriptor>();
            // Shared across iterations, but each case that fills a descriptor resets it to 1
            // before adding to it, so no value carries over from the previous descriptor.
            ushort remainderLength = 0;

            // Headers come out in DescriptorTypes order, and GetTotalSignalRecordsLength relies on
            // that order later.
            foreach (BinaryParameter param in _InfoRecord.DescriptorTypes)
            {
                SignalDescriptor packet = null;
                // Each case reads this._BinaryData[param], which throws KeyNotFoundException if
                // DescriptorTypes names a parameter this record has no signal for.
                switch (param)
                {
                    case BinaryParameter.Lf1Current:
                        // If the stored signal is not a BinaryCurrentVoltageSignal, the cast
                        // yields null. The descriptor is still added, with only Paramater set and
                        // no bytes counted.
                        BinaryCurrentVoltageSignal Lf1Current = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1Current != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            // Each field's byte length is added to the running total as the field
                            // is set. The descriptor type and parameter code go only to the total,
                            // not to the remainder.
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9003;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1Current.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            // The remainder covers the nominal, multiplier and tolerance lengths
                            // on top of the starting 1. The harmonics count and the
                            // remainder-length field itself are counted only in the total.
                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1Current.Nominal;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1Current.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1Current.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // Same layout and byte counting as the Lf1Current case. Only the parameter
                    // code written differs.
                    case BinaryParameter.Lf1Voltage:
                        BinaryCurrentVoltageSignal Lf1Voltage = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1Voltage != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9004;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1Voltage.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1Voltage.Nominal; ;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1Voltage.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1Voltage.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // Same layout as the Lf1Current case, with its own parameter code.
                    case BinaryParameter.Lf1CurrentFundamental:
                        BinaryCurrentVoltageSignal Lf1CurrentFundamental = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1CurrentFundamental != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9005;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1CurrentFundamental.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1CurrentFundamental.Nominal;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1CurrentFundamental.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1CurrentFundamental.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // Same layout as the Lf1Current case, with its own parameter code.
                    case BinaryParameter.Lf1VoltageFundamental:
                        BinaryCurrentVoltageSignal Lf1VoltageFundamental = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1VoltageFundamental != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9009;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1VoltageFundamental.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1VoltageFundamental.Nominal;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1VoltageFundamental.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1VoltageFundamental.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // Same layout as the Lf1Current case, with its own parameter code.
                    case BinaryParameter.Lf1ResidualCurrent:
                        BinaryCurrentVoltageSignal Lf1ResidualCurrent = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1ResidualCurrent != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9015;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1ResidualCurrent.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1ResidualCurrent.Nominal;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1ResidualCurrent.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1ResidualCurrent.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // Same layout as the Lf1Current case, with its own parameter code.
                    case BinaryParameter.Lf1ResidualVoltage:
                        BinaryCurrentVoltageSignal Lf1ResidualVoltage = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1ResidualVoltage != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9000;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1ResidualVoltage.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1ResidualVoltage.Nominal;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1ResidualVoltage.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1ResidualVoltage.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // Same layout as the Lf1Current case, with its own parameter code.
                    case BinaryParameter.Lf1PositiveSequenceCurrent:
                        BinaryCurrentVoltageSignal Lf1PositiveSequenceCurrent = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1PositiveSequenceCurrent != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9001;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1PositiveSequenceCurrent.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1PositiveSequenceCurrent.Nominal;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1PositiveSequenceCurrent.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1PositiveSequenceCurrent.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // Same layout as the Lf1Current case, with its own parameter code.
                    case BinaryParameter.Lf1PositiveSequenceVoltage:
                        BinaryCurrentVoltageSignal Lf1PositiveSequenceVoltage = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1PositiveSequenceVoltage != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9002;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1PositiveSequenceVoltage.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1PositiveSequenceVoltage.Nominal;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1PositiveSequenceVoltage.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1PositiveSequenceVoltage.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // Same layout as the Lf1Current case, with its own parameter code.
                    case BinaryParameter.Lf1ZeroSequenceCurrent:
                        BinaryCurrentVoltageSignal Lf1ZeroSequenceCurrent = this._BinaryData[param] as BinaryCurrentVoltageSignal;
                        packet = new HarmonicDescriptor();

                        if (Lf1ZeroSequenceCurrent != null)
                        {
                            ((HarmonicDescriptor)packet).DescType = DescriptorType.Harmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((HarmonicDescriptor)packet).ParameterCode = 9012;
                            descriptorsLengthInBytes += HarmonicDescriptor.PARAMETER_CODE_LENGTH;

                            ((HarmonicDescriptor)packet).NumberOfHarmonics = (ushort)Lf1ZeroSequenceCurrent.NumberOfHarmonics;
                            descriptorsLengthInBytes += HarmonicDescriptor.NUMBER_OF_HARMONICS_LENGTH;

                            remainderLength = 1;

                            ((HarmonicDescriptor)packet).Nominal = Lf1ZeroSequenceCurrent.Nominal;
                            descriptorsLengthInBytes += HarmonicDescriptor.NOMINAL_LENGTH;
                            remainderLength += HarmonicDescriptor.NOMINAL_LENGTH;

                            ((HarmonicDescriptor)packet).Multiplier = Lf1ZeroSequenceCurrent.Multiplier;
                            descriptorsLengthInBytes += HarmonicDescriptor.MULTIPLIER_LENGTH;
                            remainderLength += HarmonicDescriptor.MULTIPLIER_LENGTH;

                            ((HarmonicDescriptor)packet).Tolerance = Lf1ZeroSequenceCurrent.Tolerance;
                            descriptorsLengthInBytes += HarmonicDescriptor.TOLERANCE_LENGTH;
                            remainderLength += HarmonicDescriptor.TOLERANCE_LENGTH;

                            ((HarmonicDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += HarmonicDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;
                    // The Frequency descriptor has no multiplier or harmonics count. Its remainder
                    // is 1 plus the nominal and tolerance lengths.
                    case BinaryParameter.Frequency:
                        packet = new FrequencyDescriptor();

                        BinaryFrequencySignal LfFrequency = this._BinaryData[param] as BinaryFrequencySignal;

                        if (LfFrequency != null)
                        {
                            ((FrequencyDescriptor)packet).DescType = DescriptorType.Frequency;
                            descriptorsLengthInBytes += FrequencyDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((FrequencyDescriptor)packet).ParameterCode = 6000;
                            descriptorsLengthInBytes += FrequencyDescriptor.PARAMETER_CODE_LENGTH;

                            // The call below sets this record's _Nominal from the signal's mean
                            // and bypasses the version-3 guard in the Nominal setter. A signal
                            // averaging 49.97 gives 50.
                            remainderLength = 1;

                            // Calculate Nominal Frequency
                            this.CalculateFrequencyNominalValue(LfFrequency);

                            ((FrequencyDescriptor)packet).Nominal = this._Nominal;
                            // The descriptor gets the nominal value that was just computed, not
                            // the signal's own Nominal field as in the harmonic cases.
                            descriptorsLengthInBytes += FrequencyDescriptor.NOMINAL_LENGTH;
                            remainderLength += FrequencyDescriptor.NOMINAL_LENGTH;

                            ((FrequencyDescriptor)packet).Tolerance = LfFrequency.Tolerance;
                            descriptorsLengthInBytes += FrequencyDescriptor.TOLERANCE_LENGTH;
                            remainderLength += FrequencyDescriptor.TOLERANCE_LENGTH;

                            ((FrequencyDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                            descriptorsLengthInBytes += FrequencyDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                        }
                        packet.Paramater = param;
                        break;

                    // Digital inputs, input relays and trigger event flags share one descriptor
                    // class and the DigitalInput type. They are told apart only by parameter code.
                    case BinaryParameter.LfDigitalIO:
                        packet = new DigitalIOAndRelayDescriptor();

                        BinaryIODigitalSignal LfDigitalIO = this._BinaryData[param] as BinaryIODigitalSignal;
                        
                        // UnCompress(false) fills Channels and keeps the compressed bytes. A zero
                        // channel count leads to continue, which skips headers.Add, so no
                        // descriptor and no bytes are produced. A signal of another type still
                        // gets a bare descriptor.
                        if (LfDigitalIO != null)
                        {
                            // Ensure the Channels are populated 
                            LfDigitalIO.UnCompress(false);

                            // Dont show a digital IO header if there are no channels
                            if (LfDigitalIO.Channels.Count == 0)
                                continue;

                            ((DigitalIOAndRelayDescriptor)packet).DescType = DescriptorType.DigitalInput;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((DigitalIOAndRelayDescriptor)packet).ParameterCode = 6001;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.PARAMETER_CODE_LENGTH;

                            // The length of the channel-count field is added to the total here,
                            // while its value is assigned a few lines further down.
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.DIGITAL_IO_INPUT_CHANNELS_LENGTH;

                            remainderLength = 1;

                            ((DigitalIOAndRelayDescriptor)packet).NumberOfDigitalInputChannels = (ushort)LfDigitalIO.Channels.Count;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                            remainderLength += DigitalIOAndRelayDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                            ((DigitalIOAndRelayDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                        }
                        packet.Paramater = param;
                        break;
                    // Same handling as the digital input case, including the DigitalInput type,
                    // with a different parameter code.
                    case BinaryParameter.LfInputRelays:
                        packet = new DigitalIOAndRelayDescriptor();

                        BinaryIODigitalSignal LfInputRelays = this._BinaryData[param] as BinaryIODigitalSignal;
                        
                        if (LfInputRelays != null)
                        {
                            // Ensure the Channels are populated 
                            LfInputRelays.UnCompress(false);

                            // Dont show a relay output header if there are no channels
                            if (LfInputRelays.Channels.Count == 0)
                                continue;

                            ((DigitalIOAndRelayDescriptor)packet).DescType = DescriptorType.DigitalInput;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((DigitalIOAndRelayDescriptor)packet).ParameterCode = 6003;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.PARAMETER_CODE_LENGTH;

                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.DIGITAL_IO_INPUT_CHANNELS_LENGTH;

                            remainderLength = 1;

                            ((DigitalIOAndRelayDescriptor)packet).NumberOfDigitalInputChannels = (ushort)LfInputRelays.Channels.Count;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                            remainderLength += DigitalIOAndRelayDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                            ((DigitalIOAndRelayDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;
                        }
                        packet.Paramater = param;
                        break;

                    // Same handling as the digital input case, with a different parameter code.
                    case BinaryParameter.TriggerEventFlagsFlags:
                        packet = new DigitalIOAndRelayDescriptor();
                        BinaryIODigitalSignal TriggerEventFlagsFlags = this._BinaryData[param] as BinaryIODigitalSignal;

                        if (TriggerEventFlagsFlags != null)
                        {
                            // Ensure the Channels are populated 
                            TriggerEventFlagsFlags.UnCompress(false);

                            // Dont show a input flag header if there are no channels
                            if (TriggerEventFlagsFlags.Channels.Count == 0)
                                continue;

                            ((DigitalIOAndRelayDescriptor)packet).DescType = DescriptorType.DigitalInput;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((DigitalIOAndRelayDescriptor)packet).ParameterCode = 6004;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.PARAMETER_CODE_LENGTH;

                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.DIGITAL_IO_INPUT_CHANNELS_LENGTH;

                            remainderLength = 1;

                            ((DigitalIOAndRelayDescriptor)packet).NumberOfDigitalInputChannels = (ushort)TriggerEventFlagsFlags.Channels.Count;
                            descriptorsLengthInBytes += DigitalIOAndRelayDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                            remainderLength += DigitalIOAndRelayDescriptor.LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH;

                            ((DigitalIOAndRelayDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;

                        }
                        packet.Paramater = param;
                        break;

                    // The four simple-parameter cases write one Undefined type entry for every
                    // channel index from 0 up to the highest channel used. Missing indices are
                    // filled in, so the entries stay contiguous.
                    case BinaryParameter.TriggerOccurrencesFlags:
                        packet = new SimpleParameterDescriptor();
                        BinarySimpleParameterSignal triggerOccurences = this._BinaryData[param] as BinarySimpleParameterSignal;

                        if (triggerOccurences != null)
                        {
                            // Ensure the Channels are populated 
                            triggerOccurences.UnCompress(false);

                            // Dont show a simple param if there are no channels
                            if (triggerOccurences.Channels.Count == 0)
                                continue;

                            // SignalType is set on the descriptor as well as DescType, and only in
                            // the simple-parameter cases.
                            packet.SignalType = SignalBaseType.SimpleParameters;
                            ((SimpleParameterDescriptor)packet).DescType = DescriptorType.SimpleParameters;

                            descriptorsLengthInBytes += SimpleParameterDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((SimpleParameterDescriptor)packet).ParameterCode = 6005;
                            descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_CODE_LENGTH;

                            remainderLength = 1;

                            // Get the number of parameters
                            descriptorsLengthInBytes += SimpleParameterDescriptor.NUMBER_OF_PARAMETERS_LENGTH;
                            remainderLength += SimpleParameterDescriptor.NUMBER_OF_PARAMETERS_LENGTH;


                            // Channels are copied and sorted so the gaps can be found by comparing
                            // each channel with the one before it.
                            List<int> sortedChannels = triggerOccurences.Channels.ToList();

                            sortedChannels.Sort();

                            // For channels {2, 5}: the first pass adds 0 and 1 as fillers and then
                            // 2, and the second adds 3 and 4 and then 5. That gives 6 entries,
                            // each counted in both totals. NumberOfParameters is then set to
                            // Channels.Count, which is 2, cast to byte, and a count above 255
                            // wraps in the default unchecked context.
                            for (int channel = 0; channel < sortedChannels.Count; channel++)
                            {
                                int nextChannel = sortedChannels[channel];
                                int startingChannel = 0;

                                if (channel > 0)
                                    startingChannel = sortedChannels[channel - 1] + 1;

                                // Fills indices between the previous channel and this one. For the
                                // first channel the filling starts at index 0.
                                while (startingChannel < nextChannel)
                                {
                                    ((SimpleParameterDescriptor)packet).ParameterTypes.Add(startingChannel, SimpleParameterType.Undefined);
                                    descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                    remainderLength += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                    startingChannel++;
                                }

                                ((SimpleParameterDescriptor)packet).ParameterTypes.Add(nextChannel, SimpleParameterType.Undefined);
                                descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                remainderLength += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                            }

                            ((SimpleParameterDescriptor)packet).NumberOfParameters = (byte)triggerOccurences.Channels.Count;

                            // Get the length of remainder
                            ((SimpleParameterDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;

                        }
                        packet.Paramater = param;
                        break;

                    // Same handling as the trigger occurrences case, with a different parameter
                    // code.
                    case BinaryParameter.EventFlags:
                        packet = new SimpleParameterDescriptor();
                        BinarySimpleParameterSignal eventFlags = this._BinaryData[param] as BinarySimpleParameterSignal;

                        if (eventFlags != null)
                        {
                            // Ensure the Channels are populated 
                            eventFlags.UnCompress(false);

                            // Dont show a simple param if there are no channels
                            if (eventFlags.Channels.Count == 0)
                                continue;

                            packet.SignalType = SignalBaseType.SimpleParameters;
                            ((SimpleParameterDescriptor)packet).DescType = DescriptorType.SimpleParameters;

                            descriptorsLengthInBytes += SimpleParameterDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((SimpleParameterDescriptor)packet).ParameterCode = 6006;
                            descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_CODE_LENGTH;

                            remainderLength = 1;

                            // Get the number of parameters
                            descriptorsLengthInBytes += SimpleParameterDescriptor.NUMBER_OF_PARAMETERS_LENGTH;
                            remainderLength += SimpleParameterDescriptor.NUMBER_OF_PARAMETERS_LENGTH;

                            List<int> sortedChannels = eventFlags.Channels.ToList();

                            sortedChannels.Sort();

                            for (int channel = 0; channel < sortedChannels.Count; channel++)
                            {
                                int nextChannel = sortedChannels[channel];
                                int startingChannel = 0;

                                if (channel > 0)
                                    startingChannel = sortedChannels[channel - 1] + 1;

                                while (startingChannel < nextChannel)
                                {
                                    ((SimpleParameterDescriptor)packet).ParameterTypes.Add(startingChannel, SimpleParameterType.Undefined);
                                    descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                    remainderLength += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                    startingChannel++;
                                }

                                ((SimpleParameterDescriptor)packet).ParameterTypes.Add(nextChannel, SimpleParameterType.Undefined);

                                descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                remainderLength += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                            }
                            
                            ((SimpleParameterDescriptor)packet).NumberOfParameters = (byte)eventFlags.Channels.Count;

                            // Get the length of remainder
                            ((SimpleParameterDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;

                        }
                        packet.Paramater = param;
                        break;

                    // Fills gaps like the other simple-parameter cases. Here NumberOfParameters is
                    // the count of all entries added, fillers included, cast to ushort. Channels
                    // {1, 3} give entries 0 to 3 and a count of 4.
                    case BinaryParameter.AlarmFlagsFlags:
                        packet = new SimpleParameterDescriptor();
                        BinarySimpleParameterSignal AlarmFlagsFlags = this._BinaryData[param] as BinarySimpleParameterSignal;

                        if (AlarmFlagsFlags != null)
                        {
                            // Ensure the Channels are populated 
                            AlarmFlagsFlags.UnCompress(false);

                            // Dont show a simple param if there are no channels
                            if (AlarmFlagsFlags.Channels.Count == 0)
                                continue;

                            packet.SignalType = SignalBaseType.SimpleParameters;
                            ((SimpleParameterDescriptor)packet).DescType = DescriptorType.SimpleParameters;

                            descriptorsLengthInBytes += SimpleParameterDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((SimpleParameterDescriptor)packet).ParameterCode = 6007;
                            descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_CODE_LENGTH;

                            remainderLength = 1;

                            // Get the number of parameters
                            descriptorsLengthInBytes += SimpleParameterDescriptor.NUMBER_OF_PARAMETERS_LENGTH;
                            remainderLength += SimpleParameterDescriptor.NUMBER_OF_PARAMETERS_LENGTH;

                            List<int> sortedChannels = AlarmFlagsFlags.Channels.ToList();

                            sortedChannels.Sort();
                            // Goes up once per entry, whether it is a filler from the inner loop
                            // or a listed channel.
                            int count = 0;
                            for (int channel = 0; channel < sortedChannels.Count; channel++)
                            {
                                int nextChannel = sortedChannels[channel];
                                int startingChannel = 0;

                                if (channel > 0)
                                    startingChannel = sortedChannels[channel - 1] + 1;

                                while (startingChannel < nextChannel)
                                {
                                    ((SimpleParameterDescriptor)packet).ParameterTypes.Add(startingChannel, SimpleParameterType.Undefined);
                                    descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                    remainderLength += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                    startingChannel++;
                                    count++;
                                }

                                ((SimpleParameterDescriptor)packet).ParameterTypes.Add(nextChannel, SimpleParameterType.Undefined);

                                descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                remainderLength += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                count++;
                            }

                            ((SimpleParameterDescriptor)packet).NumberOfParameters = (ushort)count;

                            // Get the length of remainder
                            ((SimpleParameterDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;

                        }
                        packet.Paramater = param;
                        break;

                    // Fills gaps like the other simple-parameter cases, with its own parameter
                    // code. NumberOfParameters is Channels.Count cast to byte.
                    case BinaryParameter.AlarmOccurrencesFlags:
                        packet = new SimpleParameterDescriptor();
                        BinarySimpleParameterSignal AlarmOccurrencesFlags = this._BinaryData[param] as BinarySimpleParameterSignal;

                        if (AlarmOccurrencesFlags != null)
                        {
                            // Ensure the Channels are populated 
                            AlarmOccurrencesFlags.UnCompress(false);

                            // Dont show a simple param if there are no channels
                            if (AlarmOccurrencesFlags.Channels.Count == 0)
                                continue;

                            packet.SignalType = SignalBaseType.SimpleParameters;
                            ((SimpleParameterDescriptor)packet).DescType = DescriptorType.SimpleParameters;

                            descriptorsLengthInBytes += SimpleParameterDescriptor.DESCRIPTOR_TYPE_LENGTH;

                            ((SimpleParameterDescriptor)packet).ParameterCode = 6008;
                            descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_CODE_LENGTH;

                            descriptorsLengthInBytes += 1;

                            remainderLength = 1;

                            // Get the number of parameters
                            descriptorsLengthInBytes += SimpleParameterDescriptor.NUMBER_OF_PARAMETERS_LENGTH;
                            remainderLength += SimpleParameterDescriptor.NUMBER_OF_PARAMETERS_LENGTH;

                            List<int> sortedChannels = AlarmOccurrencesFlags.Channels.ToList();

                            sortedChannels.Sort();

                            for (int channel = 0; channel < sortedChannels.Count; channel++)
                            {
                                int nextChannel = sortedChannels[channel];
                                int startingChannel = 0;

                                if (channel > 0)
                                    startingChannel = sortedChannels[channel - 1] + 1;

                                while (startingChannel < nextChannel)
                                {
                                    ((SimpleParameterDescriptor)packet).ParameterTypes.Add(startingChannel, SimpleParameterType.Undefined);
                                    descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                    remainderLength += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                    startingChannel++;
                                }

                                ((SimpleParameterDescriptor)packet).ParameterTypes.Add(nextChannel, SimpleParameterType.Undefined);

                                descriptorsLengthInBytes += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;
                                remainderLength += SimpleParameterDescriptor.PARAMETER_TYPE_LENGTH;

                            }

                            ((SimpleParameterDescriptor)packet).NumberOfParameters = (byte)AlarmOccurrencesFlags.Channels.Count;

                            // Get the length of remainder
                            ((SimpleParameterDescriptor)packet).LengthOfRemainderOfDescriptor = remainderLength;

                        }
                        packet.Paramater = param;
                        break;
                }

                // Each case that reaches this line adds exactly one header. The continue paths for
                // zero-channel signals skip it.
                headers.Add(packet);

            }
            return headers;
        }

        /// <summary>
        /// Takes the average of the signal then tests that against 50 and 60
        /// to determine which the frequency should be rounded to.
        /// </summary>
        /// <param name="signal"></param>
        /// <returns>the frequency that the data record will be rounded to based
        /// upon the average of the signal.  </returns>
        private float CalculateFrequencyNominalValue(BinaryFrequencySignal signal)
        {
            // Uncompresses the frequency signal, averages its samples, snaps the result to 50 or
            // 60 when it is near one of them, stores it in _Nominal, then compresses again. The
            // caller uses _Nominal, not the return value.
            double avg;
            double total = 0.0;

            // Ensures data is uncompressed.
            signal.UnCompress(false);

            // Get the average my summing all the samples and dividing them by the total number of samples.
            for (int i = 0; i < signal.Values.Length; i++)
            {
                total += signal.Values[i];
            }
            // Math.Round defaults to rounding half to even, so an average of 50.5 gives 50 and
            // 51.5 gives 52. With no samples, 0.0 / 0 is NaN, none of the tests below match, and
            // _Nominal becomes NaN.
            avg = Math.Round(total / (double) signal.Values.Length);

            // Both tests are strict, so a rounded average of exactly 45, 55 or 65, or any value
            // outside 45 to 65, is kept unchanged. For example, 58 becomes 60 and 70 stays 70.
            if (avg < 55 && avg > 45) 
                avg = 50;
            if (avg < 65 && avg > 55) 
                avg = 60;

            // Writes the field directly, so the result is stored whatever the info record's
            // version.
            this._Nominal = (float)avg;

            // Compress(false) keeps the uncompressed Values along with the freshly compressed
            // bytes.
            signal.Compress(false);
            return (float)avg;
        }

        /// <summary>
        /// Debugging...
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows only the time of day, with colons between every part and no date. For example:
            // "Start: Start Time: 13:05:09:042  EndTime: End Time: 13:05:09:242".
            DateTime startTime = new DateTime(_StartTimeTicks);
            DateTime endTime = new DateTime(_EndTimeTicks);
            string strStartTime = "Start Time: " + startTime.Hour.ToString("D2") + ":"
                  + startTime.Minute.ToString("D2") + ":" + startTime.Second.ToString("D2") + ":"
                  + startTime.Millisecond.ToString("D3");
            string strEndTime = "End Time: " + endTime.Hour.ToString("D2") + ":"
                  + endTime.Minute.ToString("D2") + ":" + endTime.Second.ToString("D2") + ":"
                  + endTime.Millisecond.ToString("D3");
            return "Start: " + strStartTime + "  EndTime: " + strEndTime;
        }

        #endregion
        #region Exception Classes
        /// <summary>
        /// The exception carries the two times that were compared and the allowed gap, which lets a
        /// handler report how far apart the records were.
        /// </summary>
        public class BinaryRecordsNotSequentialException : Exception
        {
            public readonly DateTime Time1;
            public readonly DateTime Time2;
            public readonly long MaxTicksGap;

            public BinaryRecordsNotSequentialException(DateTime Time1, DateTime Time2)
            {
                this.Time1 = Time1;
                this.Time2 = Time2;
                // Always the 300,000-tick (30 ms) limit, whatever gap was actually found.
                this.MaxTicksGap = MAX_TICKS_GAP_FOR_JOINING;
            }
        }

        /// <summary>
        /// Carries the parameter whose signal was required but absent. No message is passed to the
        /// base Exception.
        /// </summary>
        public class BinaryParameterMissingException : Exception
        {
            public readonly BinaryParameter Parameter;

            public BinaryParameterMissingException(BinaryParameter Parameter)
            {
                this.Parameter = Parameter;
            }
        }

        /// <summary>
        /// this exception is thrown signifying that frequency has not been normalized.
        /// </summary>
        public class FrequenctSignalNotAdjustedException : Exception
        {
            /// <summary>
            /// Takes no arguments and carries no data beyond its type.
            /// </summary>
            public FrequenctSignalNotAdjustedException()
            {
            }
        }
        #endregion

    }
}
