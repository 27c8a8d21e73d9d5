using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.Utils.CycleBuild;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Server.MathProcessor.CycleCollections.Collections
{
    /// <summary>
    ///     Container for cycleSignals
    /// </summary>
    public class SignalCollection
    {
        private CycleBuilder _cycleBuilder;
        //---------------------------------
        //Other all cycles
        //---------------------------------
        /// <summary>
        ///     Container that holds all cycles for current feeder
        /// </summary>
        private SignalsCyclesCollection _signalsCycles;

        //---------------------------------
        //current times
        //---------------------------------

        /// <summary>
        ///     Start time for the cycle we were following.
        ///     Obtain from last call to buildNewCycle
        /// </summary>
        private long _currentChunkStartTime;

        /// <summary>
        ///     Start time of the next cycle
        /// </summary>
        private long _currentChunkEndTime;

        private long _lastChunkEndTime;//needed to make sure we dont have cycle in the past.

        /// <summary>
        /// Used with MILLISECONDS_IN_ONE_SECOND for converting between tick values and seconds.
        /// </summary>
        private static readonly long TICKS_PER_MILLISECOND = 1000000L;
        private static readonly double MILLISECONDS_IN_ONE_SECOND = 1000.0;

        /// <summary>
        /// Duration since begining of data object,in 100 nanoesecond units
        /// </summary>
        private long _durationTillCurrentCycle;

        private BaseFrequencyEnum _systemFrequencyMode;

        //--------------------------------------

        private SignalFrequencyData _signalDataFrequency;

        //---------------------------------------------------------------------------------
        // make function
        //---------------------------------------------------------------------------------

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="baseFreq">Base Frequencey</param>
        public SignalCollection(BaseFrequencyEnum baseFreq)
        {
            _systemFrequencyMode = baseFreq;
            InitiateCollections();
        }

        public SignalCollection(BaseFrequencyEnum baseFreq, long startTime, long endTime)
        {
            _systemFrequencyMode = baseFreq;
            _currentChunkStartTime = startTime;
            _currentChunkEndTime = endTime;
            InitiateCollections();
        }

        public bool IsExistsLastCycleFromPrevDataObject
        {
            get { return _signalsCycles.IsExistsLastCycleFromPrevDataObject; }
        }

        public SignalFrequencyData Frequency
        {
            get { return _signalDataFrequency; }
        }

        public SignalsCyclesCollection SignalsCycle
        {
            get { return _signalsCycles; }
        }

        //---------------------------------------------------------------------------------
        // Member Functions
        //---------------------------------------------------------------------------------

        /// <summary>
        ///     Occures at the beggining of the class creation phase
        ///     Variables are set to default values.
        /// </summary>
        public void InitiateCollections()
        {
            _signalsCycles = new SignalsCyclesCollection();
            // -1 marks "no block seen yet"; after the first InitializeColleaction the previous end
            // time is still -1.
            _currentChunkStartTime = -1;
            _currentChunkEndTime = -1;
            _lastChunkEndTime = -1;
            _durationTillCurrentCycle = 0;
            _cycleBuilder = new CycleBuilder();
        }

        /// <summary>
        /// Same reset as InitiateCollections, except the new cycles collection is also told not to
        /// keep statistics. This must come after the new collection is created, because the setting
        /// is held by that instance.
        /// </summary>
        public void InitiateCollectionsWithoutStatistics()
        {
            _signalsCycles = new SignalsCyclesCollection();
            _currentChunkStartTime = -1;
            _currentChunkEndTime = -1;
            _lastChunkEndTime = -1;
            _durationTillCurrentCycle = 0;
            _signalsCycles.InitiateWithoutStatistics();
            _cycleBuilder = new CycleBuilder();
        }

        /// <summary>
        ///     Function is called everytime there's a new data object for the feeder
        /// </summary>
        /// <param name="systemFreq">Current system freq</param>
        /// <param name="startTime">Start time for specific data object</param>
        /// <param name="endTime">End time for specific data object</param>
        /// <param name="channelSignalIDToNetFeedSignalID">
        ///     Map from off- feeder signal (Channel Signal ID consist of componnent ID+ physical channel ID)
        ///     to NetFeed Signal ID(signalType+SourceReferenceID).
        /// </param>
        /// <param name="builders">The builders collection.</param>
        /// <param name="clearCycleGroups">Whether to clear cycle groups.</param>
        /// <param name="feederToReferenceChannelNeededFundamentalAngle">
        /// A map from feeder reference channel physicalChannelId to the componnet ID that holds the fundamental angle includes the fundamental angle
        /// </param>
        /// <param name="calculateParametersCollection">
        /// The calculate parameters collections that holds all the parameters that we need to do calculations
        /// </param>
        /// <param name="isManyHarmonics">
        /// whether to do many harmonics case or not
        /// </param>
        /// <param name="requestStartTime">
        /// the cycle request start time
        /// </param>
        /// <param name="requestEndTime">
        /// the cycle request end time
        /// </param>
        public void InitializeColleaction(BaseFrequencyEnum systemFreq,
			long startTime, 
			long endTime,
			bool clearCycleGroups,
			Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngle,
			Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID,
			BuildersCollections builders,
			CalculatedParametersCollections calculateParametersCollection,
			bool isManyHarmonics,
			long requestStartTime,
			long requestEndTime,
            bool isFirstDataObject,
            bool isLastDataObject, 
            bool isBinaryResulotion
            )
        {
            // The previous block's end time is kept before being overwritten, so a new cycle can
            // be checked against it and none is placed before the end of the earlier block.
            _lastChunkEndTime = _currentChunkEndTime;
            _currentChunkStartTime = startTime;
            _currentChunkEndTime = endTime;
            // The offset restarts at zero for every block, because it is measured from that
            // block's start time, not from the start of the whole request.
            _durationTillCurrentCycle = 0;

            // The stored mode must still be the old one here; the 10-second frequency aggregation
            // is dropped only when the base frequency actually changes, and the mode is updated
            // just after.
            if (systemFreq != _systemFrequencyMode)
            {
                _signalsCycles.ClearFreq10SecAggregation();
            }

            _systemFrequencyMode = systemFreq;
            // Clearing has to come before the half-cycle check below, otherwise signals left from
            // the previous block would be trimmed and then thrown away anyway.
            if (clearCycleGroups)
            {
                _signalsCycles.Clear();
            }
            // A cycle carried over from the previous block may hold signals that have no
            // half-cycle builder in this block; they are removed so the carried cycle only
            // continues signals the new block can extend.
            if (_signalsCycles.IsExistsLastCycleFromPrevDataObject)
            {
                _signalsCycles.RemoveSignalsOfHalfCycleThatNotExistsInNewDataObject(builders.Stage6HalfCycleBuilders.Keys);
            }

            // The frequency object belongs to the previous block and is cleared until
            // InitializeFrequency is called for this one; Frequency returns null in the meantime.
            _signalDataFrequency = null;

            // The builder gets the block and request bounds before any cycle is built;
            // BuildNewCycle and InitNextCycle depend on this call having been made for the current
            // block.
            _cycleBuilder.InitializeColleaction(systemFreq,
				startTime,
				endTime,
				feederToReferenceChannelNeededFundamentalAngle,
				channelSignalIDToNetFeedSignalID,
				builders,
				calculateParametersCollection,
				requestStartTime,
				requestEndTime,
                isFirstDataObject,
                isLastDataObject,
                isBinaryResulotion
                );

            // Runs last so the per-block calculation state is prepared after the cycle groups have
            // been cleared or trimmed above.
            _signalsCycles.initBeforeCalculations(isManyHarmonics);
        }

        /// <summary>
        /// Clears the built cycles and their results but keeps the collection itself and the timing
        /// fields.
        /// </summary>
        public void InitiateCyclesAndCalculations()
        {
            // Cycles are reset before calculations so no calculation still refers to a cycle from
            // the previous run.
            _signalsCycles.ResetCycles();
            _signalsCycles.ResetCalculations();
        }

        /// <summary>
        ///     Initializes frequency object.
        ///     Does Not Calculates
        /// </summary>
        /// <param name="freqChannelData">Data from frequency channel</param>
        /// <param name="frequencyChannel">frequency Channel physicaladdress</param>
        /// <param name="freqCompID"> frequency Component ID</param>
        /// <param name="minRange">Minimum of input range</param>
        /// <param name="maxRange">Maximum of input range</param>
        public void InitializeFrequency(ChannelSimpleAnalogue32FormatedData freqChannelData,
            uint frequencyChannel, Guid freqCompID, float minRange, float maxRange)
        {
            _signalDataFrequency = _cycleBuilder.InitializeFrequency(freqChannelData, frequencyChannel, freqCompID,
                minRange, maxRange);
        }

        /// <summary>
        /// We calculate the cycles and then summup the binaries.
        /// </summary>
        public void CalculateCyclesAndSummUpBinarys()
        {
            _signalsCycles.CalculateCycleAndSummupBinaries();
        }
        public void CaluclateCyclesAndSummupSummaries(int index, TaskScheduler scheduler, bool doFlush)
        {
            _signalsCycles.ClaulateCycleAndSummupSummaries(index, scheduler, doFlush);
        }

        /// <summary>
        /// taskPriorty is not used here. When isRunAsynchronic is false the work runs synchronously
        /// on the caller's thread and the returned task is already complete.
        /// </summary>
        public async Task CalculateCyclesSignalAsync(bool isRunAsynchronic, TaskScheduler scheduler ,int taskPriorty)
        {
            if(isRunAsynchronic)
            {
                // ConfigureAwait(false) lets the rest of the method run without returning to the
                // caller's synchronization context.
                await _signalsCycles.CalculateAsync(scheduler).ConfigureAwait(false);
            }
            else
            {
                _signalsCycles.Calculate();
            }
         
        }

        /// <summary>
        /// Blocking counterpart of CalculateCyclesSignalAsync. Either way, the calculation has
        /// finished when this returns.
        /// </summary>
        public void CalculateCyclesSignal(bool isRunAsynchronic, TaskScheduler scheduler, int taskPriorty)
        {
            if (isRunAsynchronic)
            {
                _signalsCycles.CalculateAsyncAndWait(scheduler);
            }
            else
            {
                _signalsCycles.Calculate();
            }

        }



        public void SummUpBinariesCyclesSignal(List<CalculatedDataTimeStamp> calculationsTimeStampList)
        {
            _signalsCycles.SummUpBinaries(calculationsTimeStampList);
        }

        public void SummUpSummariesCyclesSignal(List<CalculatedDataTimeStamp> calculationsTimeStampList, bool doFlush)
        {
            _signalsCycles.SummUpSummaries(calculationsTimeStampList, doFlush);
        }

        /// <summary>
        ///     Builds the cycle.
        ///     Used for bianary output and many harmonics cycle
        /// </summary>
        /// <returns>True if is flush event.</returns>
        public bool BuildCurrCycleSignalsManyHarmonicsCase(out SignalsCycle newSignalsCycles)
        {
            newSignalsCycles = _cycleBuilder.BuildNewCycle(_signalsCycles.CycleToInitFollow);
            // The returned flag comes from the collection and tells whether adding this cycle
            // raised a flush event.
            return _signalsCycles.AddManyHarmonicsCase(newSignalsCycles);
        }

        /// <summary>
        /// Same as BuildCurrCycleSignalsManyHarmonicsCase, but lets the builder close the final
        /// cycle of the block.
        /// </summary>
        public bool BuildCurrCycleSignalsManyHarmonicsCaseLastCycle(out SignalsCycle newSignalsCycles)
        {
            newSignalsCycles = _cycleBuilder.BuildNewCycleLastCycle(_signalsCycles.CycleToInitFollow);
            return _signalsCycles.AddManyHarmonicsCase(newSignalsCycles);
        }

        /// <summary>
        /// Adds the cycle to the collection before returning it, so the next call follows on from
        /// this one.
        /// </summary>
        public SignalsCycle BuildCurrentCycleSignals()
        {
            var newSignalsCycles = _cycleBuilder.BuildNewCycle(_signalsCycles.CycleToInitFollow);
            _signalsCycles.Add(newSignalsCycles);
            return newSignalsCycles;
        }

        /// <summary>
        /// Variant for the final cycle of the current block.
        /// </summary>
        public SignalsCycle BuildCurrentCycleSignalsLastCycle()
        {
            var newSignalsCycles = _cycleBuilder.BuildNewCycleLastCycle(_signalsCycles.CycleToInitFollow);
            _signalsCycles.Add(newSignalsCycles);
            return newSignalsCycles;
        }

        /// <summary>
        ///     Goes to next Cycle needed to follow.
        ///     Allcs relevant initialization in private container
        /// </summary>
        public void InitNextCycle()
        {
            _cycleBuilder.InitNextCycle();
        }

        public void FreePhysicalChannels()
        {
            _cycleBuilder.FreePhysicalChannels();
        }

        /// <summary>
        /// calculates the cycle start Time
        /// </summary>
        /// <returns></returns>
        private long CalculateCycleStartTime()
        {
            return _currentChunkStartTime + _durationTillCurrentCycle;
        }

        internal void ResetAggregationsTimeVectors()
        {
            _signalsCycles.ResetAggregationsTimeVectors();
        }
    }
}
