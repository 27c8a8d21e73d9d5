using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.ClassACalculation.GroupBuilder;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;

namespace FENROBEX.Node.MathTools.ClassACalculation.Collections
{
    /// <summary>
    /// Turns incoming signal cycles into synchronized cycle groups, wraps each group as a
    /// SignalsGroup and hands it to SignalGroupsCollection for calculation and aggregation.
    /// </summary>
    public class SignalClassACollection
    {
        #region variabels
        /// <summary>
        /// Defaults per nominal frequency: 50 Hz uses 1024 samples with a 2560 maximum, and 60 Hz
        /// uses 2048 with 5120. Both pairs keep the maximum at 2.5 times the sample count.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_SAMPLES_50_HZ = 1024;
        private const int DEFAULT_NUMBER_OF_SAMPLES_60_HZ = 2048;
        private const int DEFAULT_FREQUENCY_MAXIMUM_50_HZ = 2560;
        private const int DEFAULT_FREQUENCY_MAXIMUM_60_HZ = 5120;

        private readonly PQZTimeSpan ONE_MIN_SYNC = PQZTimeSpan.FromMinutes(1);///< One Minute for Sync Diff For DST
        private CycleSelector _selector;
        private CycleGroup _groupManyHarmonicCase;
        private SignalGroupsCollection _groupCollection;
        private HashSet<SignalIdentifier> _neededVirtualChannelSignalsClassA;
        private HashSet<SignalIdentifier> _neededNetFeedSignalsBasedOnVirtualChannelsClassA;
        private Dictionary<SignalIdentifier, VirtualSignalInfo> _virtualSignalsInfoClassA;
        private List<uint> _curretnChannels;
        private Dictionary<System.UInt32, TopologyEnum> _topologyCollection;

        private long _groupsStartTime;
        private long _groupsEndTime;
        private double _groupDurationInSeconds;
        private BaseFrequencyEnum _systemFrequency;
        private int _numberOfSamples;
        private double _frequencyMaximum;
        private bool _isPhasorNeeded;
        private bool _isGroupValid;
        private bool _isReadyToCalculateGroup;

        private TaskScheduler _scheduler;
        #endregion

        #region Ctor
        /// <summary>
        /// The group collection has to exist before Initiate runs, because Initiate calls Clear and
        /// sets Frequency on it.
        /// </summary>
        public SignalClassACollection(BaseFrequencyEnum frequencyNominal, TaskScheduler scheduler, PQZTimeSpan synchronizationTime, Action<EventClass, EventSeverity, string> log)
        {
            _scheduler = scheduler;
            // create groups collection class
            _groupCollection = new SignalGroupsCollection(scheduler, frequencyNominal);

            // set the log
            Log = log;
            // The group collection gets the same log action. Replacing Log later does not update
            // it.
            _groupCollection.Log = log;

            // initiate values without calculate entity
            Initiate(frequencyNominal, synchronizationTime);
        }
        #endregion

        #region Properties
        public bool IsReadyToCalculateGroup
        {
            get { return _isReadyToCalculateGroup; }
        }

        public CycleGroup GroupManyHarmonicsCase
        {
            get { return _groupManyHarmonicCase; }
        }

        public bool IsSynchronize
        {
            get { return _selector.IsSynchronize; }
        }

        public long GroupsStartTime
        {
            // Returns -1 until the most recent group attempt produced a valid group. The end time
            // and duration follow the same rule.
            get { return _isGroupValid ? _groupsStartTime : -1; }
        }

        public long GroupsEndTime
        {
            get { return _isGroupValid ? _groupsEndTime : -1; }
        }

        public double GroupsDurationInSeconds
        {
            get { return _isGroupValid ? _groupDurationInSeconds : -1; }
        }

        public long CurrentGroupStartTime
        {
            get { return _selector.SyncGroupStartTime; }
        }

        public long LastStartTime
        {
            get
            {
                // Returns 0 when there is no selector or no last cycle, and also when reading it
                // throws, so callers never get an exception from this getter.
                try
                {
                    if (_selector == null || _selector.LastCycle == null)
                        return 0;

                    return _selector.LastCycle.StartTime;
                }
                catch
                {
                    return 0;
                }
            }
        }

        public bool IsPhasorNeeded
        {
            set { _isPhasorNeeded = value; }
            get { return _isPhasorNeeded; }
        }

        public BaseFrequencyEnum BaseFrequency
        {
            get { return _systemFrequency; }
        }

        public SignalGroupsCollection GroupCollection
        {
            get { return _groupCollection; }
        }



        // action to pass outside log
        public Action<EventClass, EventSeverity, string> Log { get; set; }

        #endregion

        public void WriteLog(EventClass eventClass, EventSeverity sevirity, string message)
        {
            Log?.Invoke(eventClass, sevirity, message);
        }

        /// <summary>
        /// initiate values, and create synchronization
        /// </summary>
        /// <param name="frequencyNominal"></param>
        /// <param name="synchronizationTime"></param>
        public void Initiate(BaseFrequencyEnum frequencyNominal, PQZTimeSpan synchronizationTime)
        {
            // A new selector drops any synchronization reached so far. This overload also clears
            // all groups and the signal info, unlike InitiateGapCase.
            _selector = new CycleSelector(frequencyNominal, synchronizationTime);
            // set the Group Collections
            _groupCollection.Clear();
            _groupCollection.Frequency = frequencyNominal;

            // init neede math core Signals info for class A
            _neededVirtualChannelSignalsClassA = new HashSet<SignalIdentifier>();
            _neededNetFeedSignalsBasedOnVirtualChannelsClassA = new HashSet<SignalIdentifier>();
            _virtualSignalsInfoClassA = new Dictionary<SignalIdentifier, VirtualSignalInfo>();
            _curretnChannels = new List<uint>();

            // set the value
            _groupsStartTime = -1;
            _groupsEndTime = -1;
            _groupDurationInSeconds = -1;
            _systemFrequency = frequencyNominal;
            _isGroupValid = false;
            _isReadyToCalculateGroup = false;
            _isPhasorNeeded = false;
            _groupManyHarmonicCase = null;
            // set data to needed values (1024 default)
            if (_systemFrequency == BaseFrequencyEnum.Base50Freq)
            {
                _numberOfSamples = DEFAULT_NUMBER_OF_SAMPLES_50_HZ;
                _frequencyMaximum = DEFAULT_FREQUENCY_MAXIMUM_50_HZ;
            }
            else if (_systemFrequency == BaseFrequencyEnum.Base60Freq)
            {
                _numberOfSamples = DEFAULT_NUMBER_OF_SAMPLES_60_HZ;
                _frequencyMaximum = DEFAULT_FREQUENCY_MAXIMUM_60_HZ;
            }
        }

        public void InitiateGapCase(BaseFrequencyEnum frequencyNominal, PQZTimeSpan synchronizationTime)
        {
            // Gap handling: resets synchronization and group state but keeps the group collection
            // and the needed-signals info, so aggregations can continue after the gap.
            _selector = new CycleSelector(frequencyNominal, synchronizationTime);
            // set the value
            _groupsStartTime = -1;
            _groupsEndTime = -1;
            _groupDurationInSeconds = -1;
            _systemFrequency = frequencyNominal;
            _isGroupValid = false;
            _isReadyToCalculateGroup = false;
            _isPhasorNeeded = false;
            _groupManyHarmonicCase = null;
            // set data to needed values (1024 default)
            if (_systemFrequency == BaseFrequencyEnum.Base50Freq)
            {
                _numberOfSamples = DEFAULT_NUMBER_OF_SAMPLES_50_HZ;
                _frequencyMaximum = DEFAULT_FREQUENCY_MAXIMUM_50_HZ;
            }
            else if (_systemFrequency == BaseFrequencyEnum.Base60Freq)
            {
                _numberOfSamples = DEFAULT_NUMBER_OF_SAMPLES_60_HZ;
                _frequencyMaximum = DEFAULT_FREQUENCY_MAXIMUM_60_HZ;
            }
        }
        /// <summary>
        /// inits the needed signals info.
        /// </summary>
        /// <param name="virtualChannelSignals">The virtual channel signals.</param>
        /// <param name="netFeedBasedOnVirtualChannelSignals">The net feed based on virtual channel signals.</param>
        /// <param name="virtualSignalsInfoClassA">The virtual signals information class a.</param>
        public void initNeededSignalsInfo(HashSet<SignalIdentifier> virtualChannelSignals, HashSet<SignalIdentifier> netFeedBasedOnVirtualChannelSignals, Dictionary<SignalIdentifier, VirtualSignalInfo> virtualSignalsInfoClassA, List<uint> currentChannels)
        {
            // The collections are stored by reference, so later changes the caller makes to them
            // are seen by groups built afterwards.
            _neededVirtualChannelSignalsClassA = virtualChannelSignals;
            _neededNetFeedSignalsBasedOnVirtualChannelsClassA = netFeedBasedOnVirtualChannelSignals;
            _virtualSignalsInfoClassA = virtualSignalsInfoClassA;
            _curretnChannels = currentChannels;
        }

        /// <summary>
        /// initializes the collection..
        /// </summary>
        /// <param name="clearCycleGroups">if set to <c>true</c> [clear cycle groups].</param>
        public void InitializeCollection(bool clearCycleGroups)
        {
            if (clearCycleGroups)
                _groupCollection.Clear();
        }

        /// <summary>
        /// Initiates the cycles and summaries of all group signals
        /// </summary>
        public void InitiateCyclesAndSummaries()
        {
            _groupCollection.ResetGroups();
            _groupCollection.ResetSummaries();
        }

        /// <summary>
        /// Initiates the topology.
        /// </summary>
        /// <param name="topologyCollection">The topology collection.</param>
        public void InitiateTopology(Dictionary<uint, TopologyEnum> topologyCollection)
        {
            _topologyCollection = topologyCollection;
        }

        /// <summary>
        /// Resets the aggregations time vectors.
        /// </summary>
        public void ResetAggregationsTimeVectors()
        {
            _groupCollection.ResetAggregationsTimeVectors();
        }

        /// <summary>
        /// An external sync time is used only while not yet synchronized. A value of 0 means no
        /// external sync time was given.
        /// </summary>
        public void AddCycles(SignalsCycle signalsCycles, Dictionary<SignalIdentifier, CalculateParameters> parametersPerSignal, long chunkSyncTime, Dictionary<uint, Tuple<uint, Guid>> feedersToV1ChannelNeededFundamentalAngle, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID,uint? freqChannel)
        {
            // set sync time from other source
            // if not syncronic from previous data, then sync now
            if (!IsSynchronize && chunkSyncTime != 0)
            {
                // Aligns only when the sync point lies inside this chunk. For example, a chunk
                // start of 1000 and a sync time of 1400 set a 400-tick offset. Otherwise the
                // cycles are added unaligned so calculation can continue.
                if (chunkSyncTime >= signalsCycles.StartTime && chunkSyncTime <= signalsCycles.EndTime)
                {
                    var diffInTicks = chunkSyncTime - signalsCycles.StartTime;
                    _selector.SetStartTimeDifferenceAndResetSynchronizeGroup(diffInTicks);
                    // make the normal Add Process
                    AddCycles(signalsCycles, parametersPerSignal, feedersToV1ChannelNeededFundamentalAngle, channelSignalIDToNetFeedSignalID, freqChannel);
                }
                    // send all the data, so the calc can continue calculation
                else
                {
                    AddCycles(signalsCycles, parametersPerSignal, feedersToV1ChannelNeededFundamentalAngle, channelSignalIDToNetFeedSignalID, freqChannel);
                }
            }
            else
            {
                AddCycles(signalsCycles, parametersPerSignal, feedersToV1ChannelNeededFundamentalAngle, channelSignalIDToNetFeedSignalID, freqChannel);
            }
        }


        /// <summary>
        /// Adds the cycles.
        /// </summary>
        /// <param name="signalsCycle">The signals cycle.</param>
        /// <param name="ParametersPerSignal">The parameters per signal.</param>
        public void AddCycles(SignalsCycle signalsCycle, Dictionary<SignalIdentifier, CalculateParameters> ParametersPerSignal, Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngle, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID, uint? freqChannel)
        {
            // add the signal cycle to the collection
            _selector.AddCycle(signalsCycle);
            // With no parameters the ready group is still taken from the selector, but only its
            // times are recorded. Nothing is calculated, and the valid flag is not changed.
            if (ParametersPerSignal.Count > 0)
            {
                AddGroup(ParametersPerSignal, feederToReferenceChannelNeededFundamentalAngle, channelSignalIDToNetFeedSignalID, freqChannel);
            }
            else
            {
                // check to see if the group is ready
                CycleGroup cycleGroup = _selector.GetNextFullGroup();

                // new group is ready
                if (cycleGroup != null)
                {
                    _groupsStartTime = cycleGroup.StartTime;
                    _groupsEndTime = cycleGroup.EndTime;
                }
            }
        }

        /// <summary>
        /// Adds the cycles many harmonics case.
        /// </summary>
        /// <param name="signalsCycle">The signals cycle.</param>
        /// <param name="ParametersPerSignal">The parameters per signal.</param>
        /// <param name="feederToReferenceChannelNeededFundamentalAngle">The feeder to reference channel needed fundamental angle.</param>
        public void AddCyclesManyHarmonicsCase(SignalsCycle signalsCycle, Dictionary<SignalIdentifier, CalculateParameters> ParametersPerSignal, Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngle, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID, uint? freqChannel)
        {
            // add the signal cycle to the collection
            _selector.AddCycle(signalsCycle);
            if (ParametersPerSignal.Count > 0)
            {
                AddGroupManyHarmonicsCase(ParametersPerSignal, feederToReferenceChannelNeededFundamentalAngle, channelSignalIDToNetFeedSignalID, freqChannel);
            }
            else
            {
                // check to see if the group is ready
                CycleGroup cycleGroup = _selector.GetNextFullGroup();

                // new group is ready
                if (cycleGroup != null)
                {
                    _groupsStartTime = cycleGroup.StartTime;
                    _groupsEndTime = cycleGroup.EndTime;
                }
            }
        }

        /// <summary>
        /// Calculates the and summs up binaries.
        /// </summary>
        public void CalculateAndSummupBinaries()
        {
            _groupCollection.CalulateAndSummupBinaries();
        }

        public void CheckForOpenAggregationsWhenThereIsNoGroup(bool doFlush,bool isResetValuesNeeded)
        {
            _groupCollection.CheckForOpenAggregationsWhenThereIsNoGroup(doFlush, isResetValuesNeeded);
        }

        /// <summary>
        /// Calculates the and summs up summaries.
        /// </summary>
        public void CalculateAndSummupSummaries(List<CalculatedDataTimeStamp> calculatedDataTimeStamps, bool doFlush)
        {
            _groupCollection.CalculateAndSummupSummaries(calculatedDataTimeStamps, doFlush);
        }

        /// <summary>
        /// Calculates the asynchronous.
        /// </summary>
        /// <param name="isRunAsynchronic">if set to <c>true</c> [is run asynchronic].</param>
        public async Task CalculateAsync(bool isRunAsynchronic,bool create1012Groups)
        {
            // The async path awaits without returning to the captured context. The sync path
            // calculates inline.
            if (isRunAsynchronic)
            {
                await _groupCollection.CalculateAsync(create1012Groups).ConfigureAwait(false);
            }
            else
            {
                _groupCollection.Calculate();
            }
        }

        /// <summary>
        /// Calculates the specified is run asynchronic.
        /// </summary>
        /// <param name="isRunAsynchronic">if set to <c>true</c> [is run asynchronic].</param>
        public void Calculate(bool isRunAsynchronic)
        {
            if (isRunAsynchronic)
            {
                // Blocks the caller until the parallel calculation finishes.
                _groupCollection.CalculateAsyncAndWait();
            }
            else
            {
                _groupCollection.Calculate();
            }
        }


        /// <summary>
        /// Sums up binaries grous signal.
        /// </summary>
        public void SummUpBinariesGrousSignal()
        {
            _groupCollection.SummUpBinaries();
        }

        /// <summary>
        /// Sums up summaries groups signal.
        /// </summary>
        public void SummUpSummariesGroupsSignal(List<CalculatedDataTimeStamp> calculatedDataTimeStamps, bool doFlush)
        {
            _groupCollection.SummUpSummaries(calculatedDataTimeStamps, doFlush);
        }

        /// <summary>
        /// Gets the time vector.
        /// </summary>
        public List<long> SummUpSummariesAndGetSyncTime(List<CalculatedDataTimeStamp> calculatedDataTimeStamps, bool doFlush)
        {
            return _groupCollection.SummUpSummariesAndGetSyncTime(calculatedDataTimeStamps, doFlush);
        }

        public void SummUpInSuppressMode(List<CalculatedDataTimeStamp> calculatedDataTimeStamps, bool doFlush)
        {
            _groupCollection.SummUpInSuppressMode(calculatedDataTimeStamps, doFlush);
        }
        #region Private

        /// <summary>
        /// Adds the many harmonics calculate group.
        /// </summary>
        /// <param name="parametersPerSignal">The parameters per signal.</param>
        /// <param name="feederToReferenceChannelNeededFundamentalAngle">The feeder to reference channel needed fundamental angle.</param>
        private void AddGroupManyHarmonicsCase(Dictionary<SignalIdentifier, CalculateParameters> parametersPerSignal, Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngle, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID, uint? freqChannel)
        {
            // check to see if the group is ready
            CycleGroup cycleGroup = _selector.GetNextFullGroup();

            // Both flags are cleared first, so a call that finds no full group reports no valid
            // group and nothing ready to calculate.
            _isGroupValid = false;
            _isReadyToCalculateGroup = false;

            // new group is ready
            if (cycleGroup != null)
            {
                SignalsGroup signalsGroup = new SignalsGroup(cycleGroup, _systemFrequency, _frequencyMaximum,
                    _numberOfSamples,
                    _isPhasorNeeded, _topologyCollection, feederToReferenceChannelNeededFundamentalAngle, channelSignalIDToNetFeedSignalID, _virtualSignalsInfoClassA, _curretnChannels);
                signalsGroup.InitiateSignals(_neededVirtualChannelSignalsClassA, _neededNetFeedSignalsBasedOnVirtualChannelsClassA, parametersPerSignal, freqChannel);

                _groupCollection.AddManyHarmonicsCase(signalsGroup);

                _groupsStartTime = cycleGroup.StartTime;
                _groupsEndTime = cycleGroup.EndTime;
                _groupDurationInSeconds = cycleGroup.DurationInSeconds;
                _isGroupValid = true;
                // Readiness comes from the group collection after the add, not from this group
                // alone.
                _isReadyToCalculateGroup = _groupCollection.IsReadyToCalculateGroup;
            }

            // Set even when null, so GroupManyHarmonicsCase always reflects the latest attempt.
            _groupManyHarmonicCase = cycleGroup;
        }

        /// <summary>
        /// Adds the group.
        /// </summary>
        /// <param name="parametersPerSignal">The parameters per signal.</param>
        /// <param name="feederToReferenceChannelNeededFundamentalAngle">The feeder to reference channel needed fundamental angle.</param>
        private void AddGroup(Dictionary<SignalIdentifier, CalculateParameters> parametersPerSignal, Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngle, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID, uint? freqChannel)
        {
            // check to see if the group is ready
            CycleGroup cycleGroup = _selector.GetNextFullGroup();

            // Only validity is reset here. The ready-to-calculate flag keeps its earlier value on
            // this path.
            _isGroupValid = false;

            // new group is ready
            if (cycleGroup != null)
            {
                SignalsGroup signalsGroup = new SignalsGroup(cycleGroup, _systemFrequency, _frequencyMaximum,
                    _numberOfSamples,
                    _isPhasorNeeded, _topologyCollection, feederToReferenceChannelNeededFundamentalAngle, channelSignalIDToNetFeedSignalID, _virtualSignalsInfoClassA, _curretnChannels);
                signalsGroup.InitiateSignals(_neededVirtualChannelSignalsClassA, _neededNetFeedSignalsBasedOnVirtualChannelsClassA, parametersPerSignal, freqChannel);
                _groupCollection.Add(signalsGroup);
                _groupsStartTime = cycleGroup.StartTime;
                _groupsEndTime = cycleGroup.EndTime;
                _groupDurationInSeconds = cycleGroup.DurationInSeconds;
                _isGroupValid = true;
            }
        }
        #endregion
    }
}
