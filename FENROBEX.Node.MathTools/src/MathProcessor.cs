/*
 * Turns each incoming data block into a block with computed signals and queues it for reading in
 * arrival order. Write copies the block, calls Initialize again when the base frequency or a
 * current/voltage nominal differs from the remembered value, and then runs CalculateParameters on
 * the copy before adding it to the queue. Read hands out the oldest queued block. Flush forwards
 * to the class A collection's SummUpFlush, and Write calls it when nominals change.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.MathTools.CycleByCycle;
using FENROBEX.Node.MathTools.ClassA;
using FENROBEX.Server.Common;
using FENROBEX.Node.Common;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Parallel;

namespace FENROBEX.Node.MathTools
{
    public partial class MathProcessor
    {

        #region Constants
        private const int DEFAULT_NUMBER_OF_POINTS_IN_WAVEFORM = 1024;
        private const int MAX_NUMBER_OF_HARMONICS = 512;
        private const int MAX_BLOCKS_DISTANCE_IN_TICKS = 250;
        protected  const double TWOPI = 2.00 * Math.PI;

        private const int INDEX_OF_FUNDAMENTAL_50_HZ = 10;
        private const int INDEX_OF_FUNDAMENTAL_60_HZ = 12;
        #endregion

        #region Private fields

        private SignalCollection _SignalCollection;
        private SignalClassACollection _SignalClassACollection;

        private int _LastSignalCollectionIndex;
        private List<MathProcessorDataObject> _DataStreaQueue;


        private MathProcessorDataObject _CurrentDataObject;
        private StatisticsSteps _CurrentStatisticsSteps;
        private Dictionary<BinaryParameter, CycleBase> _CurrentCycles;

        private int _NumberOfPointsInWaveform;
        private int _NumberOfPointsInStatisticWaveform;


        /// <summary>
        /// Starts at 50 Hz, and Write compares each block's BaseFrequency with it to decide whether
        /// Initialize must run again.
        /// </summary>
        private BaseFrequency _SystemFrequency = BaseFrequency.Freq50Hz;
        /// <summary>
        /// Holds the first nominal seen for each current/voltage parameter; CheckNominals compares
        /// later blocks against these values and never overwrites them.
        /// </summary>
        private Dictionary<BinaryParameter, double> _LastNominals;

        private long _LastBlockEndTime;
        private long _LastBlockStartTime;

        private double _DurationTillCurrentCycle;


        private bool _IsRMSTimeIntervalNeeded;
        private bool _IsCycleWaveformTimeIntervalNeeded;
        private bool _IsStatisticWaveformTimeIntervalNeeded;
        private bool _IsGroupTimeIntervalNeeded;
        private bool _IsGroupWaveformTimeIntervalNeeded;
        private bool _IsStatisticCalculated;

        PQTaskScheduler _Scheduler;

        SolsaVelLog _Logger;
        string _UserName;
        #endregion

        #region Constructor
        public MathProcessor(SolsaVelLog Logger, PQTaskScheduler Scheduler, string UserName = null)
        {
            _Scheduler = Scheduler;
            _Logger = Logger;
            _UserName = UserName;
            Initialize();
        }
        #endregion

        #region Public methods

        public void Write(MathProcessorDataObject _DataStream)
        {
            // From here on, the new object built from the caller's block is the one used for the
            // calculation and the one that gets queued.
            MathProcessorDataObject DataStreamTemp = new MathProcessorDataObject(_DataStream);

            _CurrentDataObject = DataStreamTemp;

            _CurrentStatisticsSteps = _CurrentDataObject.StatisticsSteps;

            // A frequency change is handled before the nominal check, so a block that changes both
            // makes Initialize run twice, with Flush in between.
            if (_DataStream.BaseFrequency != _SystemFrequency)
            {
                _SystemFrequency  = _DataStream.BaseFrequency;
                Initialize();
            }

            // Flush runs before Initialize, so the class A summaries are closed out while the
            // state from before the nominal change is still in place.
            if (!CheckNominals(_DataStream.BinarySignals))
            {
                Flush(); 
                Initialize();
            }

            // Runs for every block, after any reinitialisation above.
            InitializeFlags();

            _LastBlockStartTime = _DataStream.StartTime;
            _LastBlockEndTime = _DataStream.EndTime;

            _NumberOfPointsInWaveform = _CurrentDataObject.NumberOfSamplesForWavePerCycle;
            _NumberOfPointsInStatisticWaveform = _CurrentDataObject.NumberOfSamplesForStatisticsWaveform;
            try
            {
                DataStreamTemp.ComputedSignals = CalculateParameters(DataStreamTemp.BinarySignals,
                    DataStreamTemp.Codes,
                    DataStreamTemp.SuppressCycleByCycleCalculation,
                    DataStreamTemp.TenMinSyncTime,
                    DataStreamTemp.BaseFrequency); 
            }
            catch (Exception ex)
            {
                // On failure the block is not queued, but the current object and the block start
                // and end times have already been set from it.
                throw new Exception("Fail calculate with Math Processor", ex);
            }
           
            // Only ever sets the marker to true here; a block is never marked false by this step.
            if (_IsStatisticCalculated)
            {
                DataStreamTemp.IsContaineStatisticData = true;
            }

            _DataStreaQueue.Add(DataStreamTemp);
        }

        /// <summary>
        /// Returns false at the first current/voltage signal whose nominal differs from the stored
        /// one, skipping I5. For example, if U1 was first 230 and now arrives as 400, the result is
        /// false. A new key is stored and is not treated as a change. An early return leaves any
        /// later new keys unstored.
        /// </summary>
        private bool CheckNominals(Dictionary<BinaryParameter, BinarySignal> BinarySignals)
        {
            foreach (var KeyValue in BinarySignals)
            {
                if (KeyValue.Value is BinaryCurrentVoltageSignal)
                {
                    Double NominalDouble = ((BinaryCurrentVoltageSignal)KeyValue.Value).NominalDouble;
                    if (!_LastNominals.ContainsKey(KeyValue.Key))
                    {
                        _LastNominals.Add(KeyValue.Key, NominalDouble);
                    }
                    else if (_LastNominals[KeyValue.Key] != NominalDouble && KeyValue.Key != BinaryParameter.I5)
                    {   
                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Returns the oldest block, or null if the queue is empty. When
        /// DoRemoveDataStreamFromQueue is false it only peeks, so repeated calls return the same
        /// block.
        /// </summary>
        public MathProcessorDataObject Read(bool DoRemoveDataStreamFromQueue)
        {
            if (_DataStreaQueue.Count > 0)
            {
                MathProcessorDataObject ToReturn = _DataStreaQueue[0];
                if (DoRemoveDataStreamFromQueue)
                    _DataStreaQueue.Remove(ToReturn);

                return ToReturn;
            }
            return null;
        }

        public void Flush()
        {
            _SignalClassACollection.SummUpFlush();
        }


        #endregion
    }
}
