/*
 * Carries one chunk of a binary record together with the parameter codes to compute, the results
 * gathered so far and the flags that steer processing. Both constructors end in
 * InitializeMembersFromBinaryRecord, which copies the record's signal dictionary and reads the
 * time span, ten-minute sync value, topology and nominal frequency from the record. The copying
 * constructor takes the codes, computed signals and flags from another object but rebuilds the
 * chunk and times from the shared record. Signals added through AddSignal, or a changed
 * TenMinSyncTime on the source, are therefore not carried over. Codes, computed signals and chunk
 * are exposed as live collections.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools
{
    /// <summary>
    /// Data Collection To Process (1)
    /// </summary>
    public class MathProcessorDataObject
    {
        #region Member

        /// <summary>
        /// Shared with any object built from this one through the copying constructor; the chunk,
        /// times, topology and frequency are all read from it.
        /// </summary>
        private PQBinaryRecord _BinaryRecord;

        private HashSet<ParameterCode> _CodeList;
        private Dictionary<ParameterCode, IComputedSignal> _ComputedSignals;

        /// <summary>
        /// A copy of the record's dictionary, so AddSignal extends this object without touching the
        /// record's BinaryData.
        /// </summary>
        private Dictionary<BinaryParameter, BinarySignal> _Chunk;

        private Int64 _TenMinSyncTime;
        private Int64 _StartTimeOfChunk;
        private Int64 _EndTimeOfChunk;

        private NetworkTopology _Topology;
        private BaseFrequency _Frequency;

        private Boolean _SuppressCycleByCycleCalculation;
        private Boolean _DoFlush;

        private Boolean _IsBinaryComputedSignalNeeded;

        private Boolean _IsTenMinutesSyncTimeNeeded;

        private Int32 _NumberOfSamplesForWavePerCycle;
        /// <summary>
        /// Not assigned by the code-list constructor, so it starts at 0 there; the copying
        /// constructor takes the source's value.
        /// </summary>
        private Int32 _NumberOfSamplesForStatisticsWaveform;

        private Boolean _IsContaineStatisticData;

        private Boolean _IsSampleClassAGroupNeeded;

        private StatisticsSteps _StatisticsSteps;

        #endregion

        #region CTOR

        public MathProcessorDataObject(MathProcessorDataObject DataStream)
        {
            _BinaryRecord = DataStream.BinaryRecord;

            // New collections, so codes or results added later to either object don't appear in
            // the other; the IComputedSignal entries themselves are the same objects in both.
            _CodeList = new HashSet<ParameterCode>(DataStream.Codes);
            _ComputedSignals = new Dictionary<ParameterCode, IComputedSignal>(DataStream.ComputedSignals);

            _SuppressCycleByCycleCalculation = DataStream.SuppressCycleByCycleCalculation;
            _IsBinaryComputedSignalNeeded = DataStream.IsBinaryComputedSignalNeeded;
            _DoFlush = DataStream.DoFlush;

            _IsTenMinutesSyncTimeNeeded = DataStream.IsTenMinutesSyncTimeNeeded;

            _NumberOfSamplesForWavePerCycle = DataStream.NumberOfSamplesForWavePerCycle;
            _NumberOfSamplesForStatisticsWaveform = DataStream.NumberOfSamplesForStatisticsWaveform;

            _IsContaineStatisticData = DataStream.IsContaineStatisticData;
            _IsSampleClassAGroupNeeded = DataStream.IsSampleClassAGroupNeeded;
            _StatisticsSteps = DataStream.StatisticsSteps;

            // Runs after the flags are copied and replaces the chunk and times with fresh values
            // from the record rather than the source's current ones.
            InitializeMembersFromBinaryRecord();
        }

        public MathProcessorDataObject(HashSet<ParameterCode> Codes
                                      ,PQBinaryRecord BinaryRecord
                                      ,Boolean SuppressCycleByCycleCalculation
                                      ,Boolean IsBinaryComputedSignalNeeded
                                      ,StatisticsSteps StatisticsStep)
        {
            _BinaryRecord = BinaryRecord;
            _ComputedSignals = new Dictionary<ParameterCode, IComputedSignal>();
            _CodeList = new HashSet<ParameterCode>(Codes);
            _SuppressCycleByCycleCalculation = SuppressCycleByCycleCalculation;
            _IsBinaryComputedSignalNeeded = IsBinaryComputedSignalNeeded;

            // Defaults for a fresh chunk are no flush, no ten-minute sync, no statistic data and
            // class A grouping needed; each can be changed later through its property.
            _DoFlush = false;

            _IsTenMinutesSyncTimeNeeded = false;

            _NumberOfSamplesForWavePerCycle = -1;

            _IsContaineStatisticData = false;
            _IsSampleClassAGroupNeeded = true;
            _StatisticsSteps = StatisticsStep;

            InitializeMembersFromBinaryRecord();
        }

        /// <summary>
        /// Initialize Global Chunk Attributes From Incoming Binary Recored
        /// </summary>
        private void InitializeMembersFromBinaryRecord()
        {
            _Chunk = new Dictionary<BinaryParameter, BinarySignal>(_BinaryRecord.BinaryData);

            _Topology = _BinaryRecord.Device.NetworkTopology;

            _StartTimeOfChunk = _BinaryRecord.StartTimeTicks;
            _EndTimeOfChunk = _BinaryRecord.EndTimeTicks;
            // Starts as the record's value; the TenMinSyncTime setter may replace it later.
            _TenMinSyncTime = _BinaryRecord.TenMinutesSync;

            // Only a nominal of exactly 60 gives 60 Hz; 50 and every other value, e.g. 400, fall
            // back to 50 Hz.
            if (_BinaryRecord.Device.NetworkNominal == 60)
                _Frequency = BaseFrequency.Freq60Hz;
            else
                _Frequency = BaseFrequency.Freq50Hz;
        }

        #endregion

        #region Codes Collection

        public void AddOneCode(VoltageCurrentCode Code)
        {
            // HashSet.Add ignores a code equal to one already held under the set's comparer, so
            // adding the same code twice keeps one entry.
            _CodeList.Add(Code);
        }

        public void AddListOfCodes(List<VoltageCurrentCode> Codes)
        {
            // A null list throws NullReferenceException before any code is added; otherwise codes
            // are added one by one, with duplicates ignored.
            foreach (VoltageCurrentCode Code in Codes)
                _CodeList.Add(Code);
        }

        #endregion

        #region Properties

        public PQBinaryRecord BinaryRecord
        {
            get
            {
                return _BinaryRecord;
            }
        }

        public NetworkTopology Topology
        {
            get
            {
                return _Topology;
            }
        }

        public BaseFrequency BaseFrequency
        {
            get
            {
                return _Frequency;
            }
        }

        /// <summary>
        /// Returns the live set, so callers adding to it change what this object will compute.
        /// </summary>
        public HashSet<ParameterCode> Codes
        {
            get
            {
                return _CodeList;
            }
        }

        public Dictionary<ParameterCode, IComputedSignal> ComputedSignals
        {
            get
            {
                return _ComputedSignals;
            }

            // Swaps the whole dictionary, so references obtained earlier from the getter no longer
            // reflect this object.
            set
            {
                _ComputedSignals = value;
            }
        }

        public Boolean IsComputedSignalExist(ParameterCode Code)
        {
            return _ComputedSignals.ContainsKey(Code);
        }

        /// <summary>
        /// Throws ArgumentException when the code is absent; IsComputedSignalExist lets a caller
        /// check first.
        /// </summary>
        public IComputedSignal GetComputedSignal(ParameterCode Code)
        {
            IComputedSignal _Signal = null;

            if (!_ComputedSignals.TryGetValue(Code, out _Signal))
                throw new ArgumentException("Code not found");

            return _Signal;
        }

        public void AddSignal(BinaryParameter _Parameter, BinarySignal _Signal)
        {
            // Dictionary.Add throws ArgumentException if the parameter is already in the chunk,
            // including parameters copied in from the record.
            _Chunk.Add(_Parameter, _Signal);
        }

        /// <summary>
        /// Returns the live chunk dictionary, so changes made through it are seen by every later
        /// reader of this object.
        /// </summary>
        public Dictionary<BinaryParameter, BinarySignal> BinarySignals
        {
            get
            {
                return _Chunk;
            }
        }

        public Int64 StartTime
        {
            get
            {
                return _StartTimeOfChunk;
            }
        }

        public Int64 EndTime
        {
            get
            {
                return _EndTimeOfChunk;
            }
        }

        public Boolean SuppressCycleByCycleCalculation
        {
            get
            {
                return _SuppressCycleByCycleCalculation;
            }

            set
            {
                _SuppressCycleByCycleCalculation = value;
            }
        }

        public Boolean DoFlush
        {
            get
            {
                return _DoFlush;
            }
            set
            {
                _DoFlush = value;
            }
        }

        public Int64 TenMinSyncTime
        {
            get
            {
                return _TenMinSyncTime;
            }

            set
            {
                _TenMinSyncTime = value;
            }
        }

        public Boolean IsBinaryComputedSignalNeeded
        {
            get
            {
                return _IsBinaryComputedSignalNeeded;
            }

            set
            {
                _IsBinaryComputedSignalNeeded = value;
            }
        }

        public Boolean IsTenMinutesSyncTimeNeeded
        {
            get
            {
                return _IsTenMinutesSyncTimeNeeded;
            }

            set
            {
                _IsTenMinutesSyncTimeNeeded = value;
            }
        }

        public Int32 NumberOfSamplesForWavePerCycle
        {
            get
            {
                return _NumberOfSamplesForWavePerCycle;
            }

            set
            {
                _NumberOfSamplesForWavePerCycle = value;
            }
        }

        public Int32 NumberOfSamplesForStatisticsWaveform
        {
            get
            {
                return _NumberOfSamplesForStatisticsWaveform;
            }

            set
            {
                _NumberOfSamplesForStatisticsWaveform = value;
            }
        }

        public Boolean IsContaineStatisticData
        {
            get
            {
                return _IsContaineStatisticData;
            }

            set
            {
                _IsContaineStatisticData = value;
            }
        }

        public Boolean IsSampleClassAGroupNeeded
        {
            get
            {
                return _IsSampleClassAGroupNeeded;
            }

            set
            {
                _IsSampleClassAGroupNeeded = value;
            }
        }

        /// <summary>
        /// Read-only and fixed by the constructors.
        /// </summary>
        public StatisticsSteps StatisticsSteps
        {
            get
            {
                return _StatisticsSteps;
            }
        }

        #endregion
    }
}
