/*
 * Turns one timed block of raw channel samples into computed measurement signals, and carries
 * cycle, half-cycle and Class A group state from one block to the next. CalculateParametersAsync
 * drives each call. It maps requested parameters to the internal parameters that are actually
 * calculated, and resets state when the critical configuration changes or a time gap appears. It
 * then counts cycles from the frequency channel, builds cycle signals and feeds them to the Class
 * A collection, calculates and sums them, and packs the outputs. Fields keep state between calls,
 * so the order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Server.MathProcessor.Utils;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using TelroLor;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Server.MathProcessor
{
    /// <summary>
    /// Works through two collections. _signalCollection builds and calculates per-cycle signals,
    /// while _signalClassACollection gathers those cycles into groups and aggregations. Tasks
    /// started here on the scheduler are each waited on before the next one starts, so they run one
    /// after another.
    /// </summary>
    public class MathProcessor
    {
        protected const double TWOPI = 2 * Math.PI;
        private const double ONE_SECOND_IN_PQZ_TICKS_DOUBLE = 1e9;
        /// <summary>
        /// Replaced on each call by dataObject.NumberOfSamplesForWavePerCycle, and used as the
        /// point count of every WaveformTimeStamp that UpdateTimeStamp builds.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_POINTS_IN_WAVEFORM = 1024;
        /// <summary>
        /// Chunk size for the many-harmonics path. Ranges are inclusive at both ends, so each full
        /// chunk covers this value plus one cycles, that is 1001.
        /// </summary>
        private const int NUMBER_OF_CYCLES_IN_CALCULATION_GROUP_MANY_HARMONICS = 1000;
        //**************   Member Params   ***************//
        private readonly PQZTimeSpan MINUTES_TO_SYNC = new PQZTimeSpan(600000000000L);
        /// <summary>
        /// A block follows a gap when its start lies strictly more than 15 ms after the previous
        /// block's end. For example, a previous end of 1000 ms and a new start of 1020 ms gives 20
        /// ms, which is a gap. A new start of 1015 ms gives exactly 15 ms, which is not a gap.
        /// </summary>
        public static readonly long MIN_DURATION_FOR_GAP = PQZTimeSpan.FromMilliseconds(15).TicksTelroLor;
        /// <summary>
        /// long.MinValue marks that no block has been processed yet, and that turns the gap test
        /// off on the first call.
        /// </summary>
        private long _lastDataObjectEndTime = long.MinValue;
        private long _lastDataObjectStartTime = long.MaxValue;
        private SignalClassACollection _signalClassACollection;
        private SignalGroupsCollection _groupCollection;
        private CalculatedParametersCollections _calculateParametersCollections;
        private SignalCollection _signalCollection;
        /// <summary>
        /// Channel keys and topology saved at the end of the last call.
        /// CheckPrevCriticalConfigurationsWithNewConfigurations compares the next block against
        /// them, and it treats both being empty as a match.
        /// </summary>
        private Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> _prevChannelsConfigurations;
        private Dictionary<uint, TopologyEnum> _prevTopologyDictionary;
        private int _numberOfPointsInWaveform;
        private bool _isRunAsynchronic;
        /// <summary>
        /// These flags are set through ref arguments by
        /// ParameterBuilderUtils.BuildCalculatedParametersAccordingToGroup. Each one decides
        /// whether InitializeCyclesTimeVectors prepares, and UpdateTimeStamp fills, the matching
        /// time list.
        /// </summary>
        private bool _isCycleWaveformTimeIntervalNeeded;
        private bool _isGroupWaveformTimeIntervalNeeded;
        private bool _isCBCTimeIntervalNeeded;
        private bool _isHalfCycleParametersTimeIntervalNeeded;
        private bool _isGroupTimeIntervalNeeded;
        private bool _isRMSRWTimeIntervalNeeded;
        /// <summary>
        /// Cycle count of the previous block. It is used for the extra result span that is recorded
        /// when a gap is detected.
        /// </summary>
        private uint _lastNumOfCycles;
        /// <summary>
        /// Per-cycle start and end ticks for the current block. They are attached by reference to
        /// outputs that have one value per cycle.
        /// </summary>
        private List<long> _cycleStartTime;
        private List<long> _cycleEndTime;
        private List<WaveformTimeStamp> _cycleWaveformAttributeTimeStamp;
        private List<long> _groupStartTime;
        private List<long> _groupEndTime;
        private List<WaveformTimeStamp> _groupWaveformAttributeTimeStamp;
        private List<WaveformTimeStamp> _trueParametersTimeStamp;
        /// <summary>
        /// Half-cycle time axis. It alternates cycle stamps with midpoints between consecutive
        /// cycles, and keeps its last entry from one block to the next so the series continues.
        /// </summary>
        private List<long> _halfCycleParametersStartTime;
        private List<long> _halfCycleParametersEndTime;
        private List<WaveformTimeStamp> _RMSRWParameterTime;
        /// <summary>
        /// Sum of DurationInSeconds over the block's cycles. _groupDuration is the matching sum for
        /// groups and skips durations reported as -1.
        /// </summary>
        private double _RMSCyclesDuration;
        private double _groupDuration;
        /// <summary>
        /// One entry per result span. Normally there is one per block, and a second is added when a
        /// gap is detected. Entries stay in the list when a call has no valid parameter, because
        /// the list is only cleared after results are built. The ComputeID of each computed signal
        /// indexes both this list and the output list built from it.
        /// </summary>
        private List<CalculatedDataTimeStamp> _calculationsTimeStamp;
        /// <summary>
        /// Runs the many-harmonics chunk tasks, and is also handed to both collections.
        /// </summary>
        private TaskScheduler _scheduler;
        private bool _create1012Groups;

        public delegate void LogHandler(EventClass eventClass, EventSeverity sevirity, string message);

        public event LogHandler Log;

        /// <summary>
        /// Raises Log when a handler is attached and does nothing otherwise. The method is also
        /// passed as the log callback of the Class A collection, so that collection's messages
        /// arrive through the same event.
        /// </summary>
        public void OnLog(EventClass eventClass, EventSeverity sevirity, string message)
        {
            this.Log?.Invoke(eventClass, sevirity, message);
        }



        /// <summary>
        /// The scheduler is stored before Initialize runs, because Initialize hands it to the Class
        /// A collection it creates.
        /// </summary>
        public MathProcessor(TaskScheduler scheduler, bool create1012Groups, bool runAsynchronic)
        {
            this._scheduler = scheduler;
            this._create1012Groups = create1012Groups;
            this._isRunAsynchronic = runAsynchronic;
            Initialize();
        }

        /// <summary>
        /// Resets processing to a 50 Hz default; each call later applies the block's real nominal
        /// frequency. The signal collection is rebuilt every time. The Class A collection is built
        /// only once and re-initiated after that, so it keeps the scheduler and log callback given
        /// at construction. The previous-configuration dictionaries are emptied, which makes the
        /// next configuration check pass.
        /// </summary>
        public void Initialize()
        {
            this._signalCollection = new SignalCollection(BaseFrequencyEnum.Base50Freq);
            if (this._signalClassACollection == null)
            {
                this._signalClassACollection = new SignalClassACollection(BaseFrequencyEnum.Base50Freq, this._scheduler, this.MINUTES_TO_SYNC, OnLog);  
            }
            else
            {
                this._signalClassACollection.Initiate(BaseFrequencyEnum.Base50Freq, this.MINUTES_TO_SYNC);
            }
            this._numberOfPointsInWaveform = DEFAULT_NUMBER_OF_POINTS_IN_WAVEFORM;
            this._isCycleWaveformTimeIntervalNeeded = false;
            this._isCBCTimeIntervalNeeded = false;
            this._isRMSRWTimeIntervalNeeded = false;
            this._isHalfCycleParametersTimeIntervalNeeded = false;
            this._calculationsTimeStamp = new List<CalculatedDataTimeStamp>();
            this._prevChannelsConfigurations = new Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel>();
            this._prevTopologyDictionary = new Dictionary<uint, TopologyEnum>();
        }

        /// <summary>
        /// Processes one block and returns a pair. Item1 is true when state was reset for this
        /// block, either because the critical configuration changed or because a gap was found.
        /// Item2 holds one dictionary of outputs per result span, keyed by the parameters as the
        /// caller requested them rather than by the internal parameters actually calculated. When
        /// no parameter turns out valid, nothing is calculated and Item2 is empty.
        /// </summary>
        public async Task<Tuple<bool, List<Dictionary<StandardMeasurementParameter, IComputedSignal>>>> CalculateParametersAsync(MathProcessorDataObject dataObject)
        {
            bool isCiticalInitialize = false;
            HashSet<StandardMeasurementParameter> validParameters = new HashSet<StandardMeasurementParameter>();
            HashSet<StandardMeasurementParameter> notValidParameters = new HashSet<StandardMeasurementParameter>();
            Dictionary<StandardMeasurementParameter, ICalculatedData> calculatedParameters = new Dictionary<StandardMeasurementParameter, ICalculatedData>();
            List<Dictionary<StandardMeasurementParameter, IComputedSignal>> calculationsResult = new List<Dictionary<StandardMeasurementParameter, IComputedSignal>>(this._calculationsTimeStamp.Count);
            Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID;
            ChannelFormatedDataContainer dataObjectBaseSignalsContainer = dataObject.RawData.ChannelFormatedDataContainer;
            List<StandardMeasurementParameter> requestedCalculations = dataObject.RequestedCalculations;
            PQZDateTime stratTimeData = dataObject.RawData.StartTime;
            PQZDateTime endTimeData = dataObject.RawData.EndTime;
            long stratTimeDataTicks = stratTimeData.TicksTelroLor;
            long endTimeDataTicks = endTimeData.TicksTelroLor;
            this._numberOfPointsInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
            Dictionary<SignalIdentifier, Tuple<uint, Guid>> netfeedToChannels = dataObject.NetFeedToChannels;
            Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigurations = dataObject.ChannelsConfigurations;
            BaseFrequencyEnum freqNominalEnum = dataObject.FreqNominalEnum;
            ConfigurationsOfChannel frequencyChannel = dataObject.FrequencyChannelConfiguration;
            Dictionary<StandardMeasurementParameter, List<StandardMeasurementParameter>> parametersMap;
            // Must run first. It fills parametersMap, whose keys are the internal parameters, and
            // the channel-to-net/feeder map that the signal collection needs. It also rekeys
            // dataObject.InitCollectionsBeforeCalculations from requested to internal parameters.
            InitParametersMapAndChannelSigIDToNetFeedSigID(requestedCalculations, dataObject, dataObject.NumberOfPoints, out parametersMap, out channelSignalIDToNetFeedSignalID);

            // A new channel key or a changed topology forces a full reset. The half-cycle and
            // RMSRW lists are nulled first, so InitializeCyclesTimeVectors starts them empty
            // instead of carrying their last entry into the new configuration.
            if (!this.CheckPrevCriticalConfigurationsWithNewConfigurations(dataObject.ChannelsConfigurations, dataObject.TopologyDictionary))
            {
                this._halfCycleParametersStartTime = null;
                this._halfCycleParametersEndTime = null;
                this._RMSRWParameterTime = null;
                this.Initialize();
                isCiticalInitialize = true;
            }
            // Primed on every call with this block's time range, nominal frequency and builders.
            // It runs after any reset above, so it works on the collection that Initialize may
            // just have created.
            this._signalCollection.InitializeColleaction(freqNominalEnum, stratTimeDataTicks, endTimeDataTicks, true, dataObject.FeederToReferenceChannelNeededFundamentalAngleCBC, channelSignalIDToNetFeedSignalID, dataObject.Builders, dataObject.CalculateParametersCollections, dataObject.IsManyHarmonics, dataObject.RequestStartTime, dataObject.RequestEndTime, dataObject.IsFirstDataObject, dataObject.IsLastDataObject, dataObject.IsBinaryComputedSignalNeeded);
            if (this._signalClassACollection.BaseFrequency != freqNominalEnum)
            {
                this._signalClassACollection.Initiate(freqNominalEnum, this.MINUTES_TO_SYNC);
            }
            // Topology and needed-signal info are refreshed on every call. _groupCollection is
            // read again afterwards, so this class uses the instance the Class A collection
            // currently holds.
            this._signalClassACollection.InitiateTopology(dataObject.TopologyDictionary);
            this._signalClassACollection.initNeededSignalsInfo(dataObject.VirtualChannelSignalsClassA, dataObject.NetFeedBasedOnVirtualChannelsSignalsClassA, dataObject.NetFeedSignalsInfoClassA, dataObject.CurrenttChannels);
            this._groupCollection = this._signalClassACollection.GroupCollection;

            // Gap handling, which needs a known previous block and more than MIN_DURATION_FOR_GAP
            // between its end and this start. It breaks half-cycle and RMSRW continuity, resets
            // cycles for the gap case, checks open Class A aggregations and then re-initiates
            // Class A for the gap. An extra result span is added with this block's times and the
            // previous cycle count, so the returned list gets one more slot.
            if (this._lastDataObjectEndTime != long.MinValue && (dataObject.StartTime - this._lastDataObjectEndTime) > MIN_DURATION_FOR_GAP)
            {
                this._halfCycleParametersStartTime = null;
                this._halfCycleParametersEndTime = null;
                this._RMSRWParameterTime = null;
                this._signalCollection.SignalsCycle.ResetCyclesGapCase();
                this._signalClassACollection.CheckForOpenAggregationsWhenThereIsNoGroup(true, false);
                this._signalClassACollection.InitiateGapCase(freqNominalEnum, this.MINUTES_TO_SYNC);
                this._calculationsTimeStamp.Add(new CalculatedDataTimeStamp(stratTimeDataTicks, endTimeDataTicks, this._lastNumOfCycles));
                isCiticalInitialize = true;
            }
            // Stored before any calculation runs, so a failing calculation still moves the
            // reference point for the next gap test.
            this._lastDataObjectEndTime = dataObject.EndTime;
            this._lastDataObjectStartTime = dataObject.StartTime;

            // The cycle count for the whole block comes from the frequency channel, and this call
            // also loads the frequency signal into the signal collection.
            uint numberOfCycles = this.SetFrequencySignalAndNumOfCycles(dataObjectBaseSignalsContainer, frequencyChannel.ChannelID, dataObject.FreqCompID, dataObject.MinRangeFreqChannel, dataObject.MaxRangeFreqChannel);
            this._lastNumOfCycles = numberOfCycles;

            // This block's own result span. ComputeID values produced by this calculation index
            // into _calculationsTimeStamp, including this entry and any gap entry before it.
            this._calculationsTimeStamp.Add(new CalculatedDataTimeStamp(stratTimeDataTicks, endTimeDataTicks, numberOfCycles));
            // Splits the internal parameters into valid and not valid, creates calculated data for
            // each one, and sets the time-interval flags. It therefore has to run before
            // InitializeCyclesTimeVectors.
            calculatedParameters = this.CheckParametersAndInitCollections(requestedCalculations, dataObject, ref validParameters, ref notValidParameters, (int)numberOfCycles, dataObject.NumberOfPoints, parametersMap, freqNominalEnum);
            // With no valid parameter, nothing is built or calculated for this block and the
            // returned list stays empty, while the time-stamp entries of this call remain for the
            // next one.
            if (validParameters.Count > 0)
            {
                try
                {
                    // The time lists are prepared once the flags are known and before any cycle is
                    // built, because UpdateTimeStamp appends to them for every cycle.
                    this.InitializeCyclesTimeVectors();

                    await this.DoCaclulationAsync(
                        stratTimeDataTicks,
                        numberOfCycles,
                        dataObject.IsBinaryComputedSignalNeeded,
                        dataObject.IsExistsClassAParameter,
                        dataObject.FeederToReferenceChannelNeededFundamentalAngleClassA,
                        channelSignalIDToNetFeedSignalID,
                        channelsConfigurations,
                        dataObject.IsForceHalfCycleWaveformCalculation,
                        dataObject.DoFlash,
                        dataObject.FreqChannel,
                        dataObject.IsManyHarmonics,
                        dataObject).ConfigureAwait(false);
                    
                    // _calculationsTimeStamp is cleared only after BuildResult has used it; if
                    // anything above throws, its entries stay.
                    calculationsResult = this.BuildResult(dataObject.IsBinaryComputedSignalNeeded, validParameters, notValidParameters, parametersMap, calculatedParameters, dataObject.DoFlash);
                    this._calculationsTimeStamp.Clear();
                }
                catch (Exception f)
                {
                    // Logs a critical event that includes the block start time, then rethrows so
                    // the caller still sees the failure.
                    this.OnLog(EventClass.MathCalculationError, EventSeverity.Critical, "Calculation Failed File Start time : " + stratTimeData.ToString() + "   " + f.Message);
                    throw f;
                }
            }
            // Saved even when no parameter was valid, so the next call compares against this
            // block's configuration.
            this._prevTopologyDictionary = dataObject.TopologyDictionary;
            this._prevChannelsConfigurations = dataObject.ChannelsConfigurations;
            var retVal = new Tuple<bool, List<Dictionary<StandardMeasurementParameter, IComputedSignal>>>(isCiticalInitialize, calculationsResult);
            return retVal;
        }

        /// <summary>
        /// Returns true when nothing has been stored yet. Otherwise it returns false when a channel
        /// key of the new block is absent from the previous keys, or when a topology key is new or
        /// maps to a different value. Keys dropped by the new block never cause false, and channel
        /// configuration values are not compared, only their keys. For example, with the same
        /// channels, a previous topology holding only key 1 and a new one holding keys 1 and 2
        /// gives false.
        /// </summary>
        private bool CheckPrevCriticalConfigurationsWithNewConfigurations(Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> newChannelsConfigurations, Dictionary<uint, TopologyEnum> newTopologyDictionary)
        {
            if (this._prevChannelsConfigurations.Count == 0 && this._prevTopologyDictionary.Count == 0)
            {
                return true;
            }

            foreach (var confChannelsIdentifier in newChannelsConfigurations.Keys)
            {
                if (!this._prevChannelsConfigurations.ContainsKey(confChannelsIdentifier))
                {
                    return false;
                }
            }
            foreach (var topologyData in newTopologyDictionary)
            {
                TopologyEnum newVal;
                if (!this._prevTopologyDictionary.TryGetValue(topologyData.Key, out newVal))
                {
                    return false;
                }
                if (newVal != topologyData.Value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Looks up the frequency channel by channel id and component id, and throws
        /// NotSupportedException when it is absent, because no cycle can be formed without it. The
        /// min and max range go to the signal collection together with the frequency data.
        /// </summary>
        private uint SetFrequencySignalAndNumOfCycles(ChannelFormatedDataContainer dataObjectBaseSignalsContainer, uint frequencyChannel, Guid freqCompID, float minRange, float maxRange)
        {
            IFormatedData channelFormatedData;
            if (!dataObjectBaseSignalsContainer.TryGetChannel(frequencyChannel, out channelFormatedData, freqCompID))
            {
                throw new NotSupportedException("No Frequency!!!");
            }

            ChannelSimpleAnalogue32FormatedData frq = channelFormatedData as ChannelSimpleAnalogue32FormatedData;
            int numberOfCycles = frq.GetNumberOfCycles();

            this._signalCollection.InitializeFrequency(frq, frequencyChannel, freqCompID, minRange, maxRange);
            return (uint)numberOfCycles;
        }

        /// <summary>
        /// Runs each internal parameter, meaning the keys of parametersMap rather than the raw
        /// request list, through BuildCalculatedParametersAccordingToGroup. That call adds the
        /// parameter's calculated data to calParameters, and it may change the time-interval flags
        /// and the shared collections passed by ref. A false return marks the parameter not valid.
        /// Previous-data setup for frequency by phase and for flicker runs once, after every
        /// parameter is registered.
        /// </summary>
        private Dictionary<StandardMeasurementParameter, ICalculatedData> CheckParametersAndInitCollections(List<StandardMeasurementParameter> requestedCalculations,
            MathProcessorDataObject dataObject,
            ref HashSet<StandardMeasurementParameter> ValidParameters,
            ref HashSet<StandardMeasurementParameter> NotValidParameters,
            int numberOfCycles,
            int numOfSamples,
            Dictionary<StandardMeasurementParameter, List<StandardMeasurementParameter>> parametersMap,
            BaseFrequencyEnum freqSystemNominal)
        {
            Dictionary<StandardMeasurementParameter, ICalculatedData> calParameters = new Dictionary<StandardMeasurementParameter, ICalculatedData>();
            // Taken from this block. Its ClassAParametersPerSignal is passed to the Class A
            // collection with every cycle.
            this._calculateParametersCollections = dataObject.CalculateParametersCollections;
            foreach (var parameter in parametersMap.Keys)
            {
                bool validParameter = true;
                bool validCalculatedParameter = true;
                var signalIdentifier = SignalBuiderUtils.BuildSignalIdentifierFromParameter(parameter, dataObject.CurrComponentID);
                bool isParameterNeedDc = ParameterBuilderUtils.IsParameterNeedDcInCalculation(parameter, dataObject.CurrComponentID, dataObject.ChannelsConfigurations);
                validCalculatedParameter = ParameterBuilderUtils.BuildCalculatedParametersAccordingToGroup(new BuildParameterFunctionContainer(dataObject, calParameters, signalIdentifier, parameter, isParameterNeedDc, freqSystemNominal), ref this._calculateParametersCollections, ref this._signalCollection, ref this._groupCollection, numberOfCycles, this._signalCollection.IsExistsLastCycleFromPrevDataObject, ref this._isCycleWaveformTimeIntervalNeeded, ref this._isCBCTimeIntervalNeeded, ref this._isGroupTimeIntervalNeeded, ref this._isGroupWaveformTimeIntervalNeeded, ref this._isHalfCycleParametersTimeIntervalNeeded, ref this._isRMSRWTimeIntervalNeeded);

                if (validParameter && validCalculatedParameter)
                {
                    ValidParameters.Add(parameter);
                }
                else
                {
                    NotValidParameters.Add(parameter);
                }
            }
            this._signalCollection.SignalsCycle.InitFreqByPhasePrevData();
            this._signalCollection.SignalsCycle.InitFlickerPrevData();

            return calParameters;
        }

        /// <summary>
        /// Both maps are built from scratch on each call. Requests are adjusted in list order, and
        /// later requests that resolve to an internal parameter already seen join that parameter's
        /// list.
        /// </summary>
        private static void InitParametersMapAndChannelSigIDToNetFeedSigID(List<StandardMeasurementParameter> requestedCalculations,
            MathProcessorDataObject dataObject, int numOfSamples,
            out Dictionary<StandardMeasurementParameter, List<StandardMeasurementParameter>> parametersMap, 
            out Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID)

        {
            channelSignalIDToNetFeedSignalID = new Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier>();
            parametersMap = new Dictionary<StandardMeasurementParameter, List<StandardMeasurementParameter>>();
            for (int i = 0; i < requestedCalculations.Count; i++)
            {
                AdjustParameter(dataObject, numOfSamples, requestedCalculations[i], ref parametersMap, ref channelSignalIDToNetFeedSignalID);
            }
        }

        /// <summary>
        /// Resolves one requested parameter to the internal parameter that is actually calculated,
        /// and records the requested form under that internal key. The requested form is
        /// cloneOutput, an unchanged clone. Several requests can share one key, so one calculation
        /// serves all of them. For example, a FundamentalVoltageAngleConvertedCompRef AGGREGATED
        /// request is calculated as FundamentalVoltage with quantity Binary, yet its output is
        /// still keyed by the requested clone.
        /// </summary>
        private static void AdjustParameter(MathProcessorDataObject dataObject, int numOfSamples, StandardMeasurementParameter parameter,
            ref Dictionary<StandardMeasurementParameter, List<StandardMeasurementParameter>> parametersMap,
            ref Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID)
        {
         

            StandardMeasurementParameter cloneStandradParam = parameter.Clone() as StandardMeasurementParameter;
            StandardMeasurementParameter cloneOutput = parameter.Clone() as StandardMeasurementParameter;
            bool isBasichMeasurementNeeded = false;
            // The internal parameter becomes a Binary quantity in two cases. The first is when
            // binary output is requested, except for a harmonic parameter synchronised to
            // Cycle10Min when numOfSamples is 1. The second is when one of the listed fundamental,
            // reactive-power or active-power groups is requested as AGGREGATED.
            if ((dataObject.IsBinaryComputedSignalNeeded && (!parameter.IsHarmonicParameter || !(parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.Cycle10Min && numOfSamples == 1)))
                ||
            (parameter.Group == Group.FundamentalVoltage && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
            (parameter.Group == Group.FundamentalVoltageAngleConvertedCompRef && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
             (parameter.Group == Group.ReactivePowerActive && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
            (parameter.Group == Group.ReactivePowerReactive && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
            (parameter.Group == Group.ReactivePowerApparent && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
            (parameter.Group == Group.PowerActiveHarmonicActive && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
            (parameter.Group == Group.PowerActiveBasicActive && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
            (parameter.Group == Group.PowerActiveSubharmonicActive && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
            (parameter.Group == Group.PowerActiveEvenActive && parameter.Quantity == QuantityEnum.AGGREGATED)
            ||
            (int)parameter.Group == (int)Group.PowerActiveInterharmonicCenterActive && parameter.Quantity == QuantityEnum.AGGREGATED
            ||
    (int)parameter.Group == (int)Group.PowerActiveDisplacementActive && parameter.Quantity == QuantityEnum.AGGREGATED
            ||
    (int)parameter.Group == (int)Group.PowerActiveDistortionActive && parameter.Quantity == QuantityEnum.AGGREGATED
            )
            {
                isBasichMeasurementNeeded = true;
                ///Caution!!! Do not change the phase the calculated parameters with the cycles may dependent on it!
                cloneStandradParam.Quantity = QuantityEnum.Binary;
                if (parameter.Group == Group.FundamentalVoltageAngleConvertedCompRef)
                {
                    cloneStandradParam.Group = Group.FundamentalVoltage;
                }
                else if (parameter.Group == Group.ReactivePowerReactive || 
                    (int)parameter.Group == (int)Group.PowerActiveDisplacementActive)
                {
                    cloneStandradParam.Group = parameter.Group;
                }
            }

            // InitCollectionsBeforeCalculations is keyed by parameter, so its flag moves from the
            // requested key to the new internal key; the parameter that is calculated can then
            // still find it.
            if (isBasichMeasurementNeeded)
            {
                var flag = dataObject.InitCollectionsBeforeCalculations[parameter];
                dataObject.InitCollectionsBeforeCalculations.Remove(parameter);
                dataObject.InitCollectionsBeforeCalculations[cloneStandradParam] = flag;
                parameter = cloneStandradParam;
            }
            // A net/feeder parameter is redirected to a physical channel when NetFeedToChannels
            // holds one for it. For a non-zero feeder with one of the listed phases, the lookup
            // happens at network level: the network comes from FeederToNetwork and the feeder
            // becomes 0. For example, feeder 3 on LL12 with FeederToNetwork[3] = 1 is looked up as
            // network 1, feeder 0.
            NetworkFeederMeasurementParameter mParameter = parameter as NetworkFeederMeasurementParameter;
            if (mParameter != null)
            {
                Dictionary<SignalIdentifier, Tuple<uint, Guid>> netfeedToChannels = dataObject.NetFeedToChannels;
                NetFeedSignalIdentifier convertedNetFeefSignalIndentifier;

                //feeder is not 0
                if (mParameter.FeederNumber != 0)
                {
                    uint netNumber = mParameter.NetworkNumber;
                    uint feederNumber = mParameter.FeederNumber;
                    PhaseMeasurementEnum phase = mParameter.Phase;
                    if (phase == PhaseMeasurementEnum.LN1
                        || phase == PhaseMeasurementEnum.LN2
                        || phase == PhaseMeasurementEnum.LN3
                        || phase == PhaseMeasurementEnum.FundamentalALL
                        || phase == PhaseMeasurementEnum.FundamentalAPhase
                        || phase == PhaseMeasurementEnum.FundamentalBPhase
                        || phase == PhaseMeasurementEnum.FundamentalCPhase
                        || phase == PhaseMeasurementEnum.LL12
                        || phase == PhaseMeasurementEnum.LL23
                        || phase == PhaseMeasurementEnum.LL31
                        || phase == PhaseMeasurementEnum.FundamentalThreePhase
                        || phase == PhaseMeasurementEnum.FundamentalASeq)
                    {
                        netNumber = dataObject.FeederToNetwork[mParameter.FeederNumber];
                        feederNumber = 0;
                    }
                    convertedNetFeefSignalIndentifier = new NetFeedSignalIdentifier(netNumber, feederNumber, mParameter.Phase, false);
                }
                else //feeder is 0
                {
                    convertedNetFeefSignalIndentifier = new NetFeedSignalIdentifier(mParameter.NetworkNumber, mParameter.FeederNumber, mParameter.Phase, false);
                }

                Tuple<uint, Guid> childChannelSignalIdentifier;
                // When a channel is found, the internal parameter becomes a
                // ChannelMeasurementParameter on that channel. It keeps the group, interval, base,
                // quantity, averaging and harmonic, and its init flag is moved again. The channel
                // signal is mapped back to the requested network and feeder number, not the
                // converted ones. This is skipped when the channel already has a mapping or the
                // phase is NA, so the first mapping for a channel wins.
                if (netfeedToChannels.TryGetValue(convertedNetFeefSignalIndentifier, out childChannelSignalIdentifier))
                {
                    var flag = dataObject.InitCollectionsBeforeCalculations[parameter];
                    dataObject.InitCollectionsBeforeCalculations.Remove(parameter);
                    parameter = new ChannelMeasurementParameter(childChannelSignalIdentifier.Item1, parameter.Group, parameter.SyncInterval, parameter.CalcultionBase, parameter.Quantity, parameter.AvgType, parameter.HarmonicNum, null);
                    dataObject.InitCollectionsBeforeCalculations[parameter] = flag;
                    ChannelSignalIdentifiear sigId = new ChannelSignalIdentifiear(childChannelSignalIdentifier, false);
                    NetFeedSignalIdentifier parentNetFeebSignalIdentifier;
                    if (!channelSignalIDToNetFeedSignalID.TryGetValue(sigId, out parentNetFeebSignalIdentifier) && mParameter.Phase != PhaseMeasurementEnum.NA)
                    {
                        parentNetFeebSignalIdentifier = new NetFeedSignalIdentifier(mParameter.NetworkNumber, mParameter.FeederNumber, mParameter.Phase, false);
                        channelSignalIDToNetFeedSignalID.Add(sigId, parentNetFeebSignalIdentifier);
                    }
                }
            }
            // Creating the list on first sight lets requests that resolve to the same internal
            // parameter collect under one key.
            List<StandardMeasurementParameter> parameterList;
            if (!parametersMap.TryGetValue(parameter, out parameterList))
            {
                parameterList = new List<StandardMeasurementParameter>();
                parametersMap[parameter] = parameterList;
            }

            parameterList.Add(cloneOutput);
        }

        /// <summary>
        /// Chooses between two paths. The many-harmonics path builds and calculates in chunks of
        /// cycles. The other path first builds every cycle of the block, then updates the Class A
        /// group count, and only then calculates all cycles and groups together.
        /// </summary>
        private async Task DoCaclulationAsync(
            long stratTimeDataTicks,
            uint numberOfCycles,
            bool isBinaryComputedSignalNeeded,
            bool isClassANeeded,
            Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleClassA,
            Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID,
            Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigurations,
            bool forceHalfCycleWaveformCalc,
            bool doFlash,
            uint? freqChannel,
            bool isManyHarmonics,
            MathProcessorDataObject dataObject)
        {
            if (isManyHarmonics)
            {
                this.BuildAndCalculate(stratTimeDataTicks, numberOfCycles, isClassANeeded, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, ref channelsConfigurations, isBinaryComputedSignalNeeded, doFlash);
            }
            else
            {
                this.BuildSignalsCollections(stratTimeDataTicks, numberOfCycles, isClassANeeded, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, ref channelsConfigurations);
                this.UpdateNumOfGroupsInClassASignals();
                await this.CalculateTheParametersAsync(isBinaryComputedSignalNeeded, isClassANeeded, doFlash).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each range from GetCyclesIndexForGroupsManyHarmonics runs as a task on _scheduler and is
        /// waited on before the next starts, so cycles are handled strictly in order. Inside a
        /// range, each cycle is built, handed to Class A where needed, and calculated and summed at
        /// once. A Class A group is calculated as soon as one is ready. An exception thrown in a
        /// task comes back from Wait wrapped in an AggregateException.
        /// </summary>
        private void BuildAndCalculate(
            long stratTimeDataTicks,
            uint numberOfCycles,
            bool isClassANeeded,
            Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleClassA,
            Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID,
            bool forceHalfCycleWaveformCalc,
            uint? freqChannel,
            ref Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigurations,
            bool isBinaryComputedSignalNeeded,
            bool doFlash)
        {
            /*
            To avoid memory pressure we are doing calculation for many harmonics with defenite number of cycles,
            after we calculate the groups.
            */
            bool isValidToClaculateCBC;
            // The last cycle index is passed because the final cycle is handled separately by the
            // last-cycle builders, which do not start a next cycle.
            var groupsIndexes = this.GetCyclesIndexForGroupsManyHarmonics((int)numberOfCycles - 1);
            TaskFactory taskFactory = new TaskFactory(this._scheduler);

            if (isClassANeeded)
            {
                // Binary output accumulates cycle by cycle through
                // CalculateCyclesAndSummUpBinarys. The summary branch below instead passes the
                // cycle index, scheduler and doFlash to CaluclateCyclesAndSummupSummaries, and
                // sums groups against _calculationsTimeStamp.
                if (isBinaryComputedSignalNeeded)
                {
                    for (int i = 0; i < groupsIndexes.Count; i++)
                    {
                        var startEndCycle = groupsIndexes[i];
                        taskFactory.StartNew((groupsObj) =>
                        {
                            for (int j = startEndCycle.Item1; j <= startEndCycle.Item2; j++)
                            {
                                this.BuildCycleWithClassAWithouLastCycle(stratTimeDataTicks, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, j, out isValidToClaculateCBC);
                                if (isValidToClaculateCBC)
                                {
                                    this._signalCollection.CalculateCyclesAndSummUpBinarys();
                                }

                                if (this._signalClassACollection.IsReadyToCalculateGroup)
                                {
                                    this._signalClassACollection.CalculateAndSummupBinaries();
                                }
                            }
                        }, null).Wait();
                    }
                    // Closing task for the last cycle. After that cycle's own cycle and group
                    // steps, Class A is calculated once more and open aggregations are checked
                    // with doFlash. InitiateCyclesAndSummaries sits in finally, so Class A cycle
                    // state is reset even if that throws. Group counts are then updated, and the
                    // cycle calculation is called one final time.
                    taskFactory.StartNew((groupsObj) =>
                    {
                        this.BuildCycleWithClassALastCycle(stratTimeDataTicks, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, (int)numberOfCycles - 1, out isValidToClaculateCBC);
                        if (isValidToClaculateCBC)
                        {
                            this._signalCollection.CalculateCyclesAndSummUpBinarys();
                        }
                        if (this._signalClassACollection.IsReadyToCalculateGroup)
                        {
                            this._signalClassACollection.CalculateAndSummupBinaries();
                        }

                        try
                        {
                            this._signalClassACollection.CalculateAndSummupBinaries();
                            this._signalClassACollection.CheckForOpenAggregationsWhenThereIsNoGroup(doFlash, true);
                        }
                        finally
                        {
                            this._signalClassACollection.InitiateCyclesAndSummaries();
                        }
                        this._groupCollection.UpdateNumOfGroupsInCalculations();
                        this._signalCollection.CalculateCyclesAndSummUpBinarys();
                    }, null).Wait();
                    // Physical channel data is released only after the closing task has been
                    // waited on.
                    this._signalCollection.FreePhysicalChannels();
                }
                else
                {
                    for (int i = 0; i < groupsIndexes.Count; i++)
                    {
                        var startEndCycle = groupsIndexes[i];
                        taskFactory.StartNew((groupsObj) =>
                        {
                            for (int j = startEndCycle.Item1; j <= startEndCycle.Item2; j++)
                            {
                                this.BuildCycleWithClassAWithouLastCycle(stratTimeDataTicks, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, j, out isValidToClaculateCBC);
                               
                                if (isValidToClaculateCBC)
                                {
                                    this._signalCollection.CaluclateCyclesAndSummupSummaries(j, this._scheduler, doFlash);
                                }

                                if (this._signalClassACollection.IsReadyToCalculateGroup)
                                {
                                    this._signalClassACollection.CalculateAndSummupSummaries(this._calculationsTimeStamp, doFlash);
                                }
                            }
                        }, null).Wait();
                    }

                    // Same closing sequence as in the binary branch, but using summary
                    // calculations indexed by the last cycle.
                    taskFactory.StartNew((groupsObj) =>
                    {
                        this.BuildCycleWithClassALastCycle(stratTimeDataTicks, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, (int)numberOfCycles - 1, out isValidToClaculateCBC);
                        if (isValidToClaculateCBC)
                        {
                            this._signalCollection.CaluclateCyclesAndSummupSummaries((int)numberOfCycles - 1, this._scheduler, doFlash);
                        }
                        if (this._signalClassACollection.IsReadyToCalculateGroup)
                        {
                            this._signalClassACollection.CalculateAndSummupSummaries(this._calculationsTimeStamp, doFlash);
                        }
                        try
                        {
                            this._signalClassACollection.CalculateAndSummupSummaries(this._calculationsTimeStamp, doFlash);
                            this._signalClassACollection.CheckForOpenAggregationsWhenThereIsNoGroup(doFlash, true);
                        }
                        finally
                        {
                            this._signalClassACollection.InitiateCyclesAndSummaries();
                        }
                        this._groupCollection.UpdateNumOfGroupsInCalculations();
                        this._signalCollection.CaluclateCyclesAndSummupSummaries((int)numberOfCycles - 1, this._scheduler, doFlash);
                    }, null).Wait();
                    this._signalCollection.FreePhysicalChannels();
                }
            }
            else //if class A is not needed
            {
                // Without Class A only cycle results are built. The closing task calculates the
                // last cycle when it is valid and then calls the cycle calculation once more
                // unconditionally.
                if (isBinaryComputedSignalNeeded)
                {
                    for (int i = 0; i < groupsIndexes.Count; i++)
                    {
                        var startEndCycle = groupsIndexes[i];
                        taskFactory.StartNew((groupsObj) =>
                        {
                            for (int j = startEndCycle.Item1; j <= startEndCycle.Item2; j++)
                            {
                                this.BuildCycleOnlyCBCWithoutLastCycle(stratTimeDataTicks, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, j, out isValidToClaculateCBC);
                                
                                if (isValidToClaculateCBC)
                                {
                                    this._signalCollection.CalculateCyclesAndSummUpBinarys();
                                }
                            }
                        }, null).Wait();
                    }

                    taskFactory.StartNew((groupsObj) =>
                    {
                        this.BuildOnlyCBCLastCycle(stratTimeDataTicks, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, (int)numberOfCycles - 1, out isValidToClaculateCBC);
                        if (isValidToClaculateCBC)
                        {
                            this._signalCollection.CalculateCyclesAndSummUpBinarys();
                        }
                        this._signalCollection.CalculateCyclesAndSummUpBinarys();
                    }, null).Wait();
                }
                else
                {
                    for (int i = 0; i < groupsIndexes.Count; i++)
                    {
                        var startEndCycle = groupsIndexes[i];
                        taskFactory.StartNew((groupsObj) =>
                        {
                            for (int j = startEndCycle.Item1; j <= startEndCycle.Item2; j++)
                            {
                                this.BuildCycleOnlyCBCWithoutLastCycle(stratTimeDataTicks, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, j, out isValidToClaculateCBC);
                                if (isValidToClaculateCBC)
                                {
                                    this._signalCollection.CaluclateCyclesAndSummupSummaries(j, this._scheduler, doFlash);
                                }
                            }
                        }, null).Wait();
                    }

                    taskFactory.StartNew((groupsObj) =>
                    {
                        this.BuildOnlyCBCLastCycle(stratTimeDataTicks, channelSignalIDToNetFeedSignalID, forceHalfCycleWaveformCalc, freqChannel, (int)numberOfCycles - 1, out isValidToClaculateCBC);
                        if (isValidToClaculateCBC)
                        {
                            this._signalCollection.CaluclateCyclesAndSummupSummaries((int)numberOfCycles - 1, this._scheduler, doFlash);
                        }
                        this._signalCollection.CaluclateCyclesAndSummupSummaries((int)numberOfCycles - 1, this._scheduler, doFlash);
                    }, null).Wait();
                }
            }

            // Cycle state of the signal collection is reset once every chunk and the closing task
            // have finished.
            this._signalCollection.InitiateCyclesAndCalculations();
        }

        /// <summary>
        /// Splits cycle indexes into inclusive ranges of 1001 cycles each. The argument is the
        /// index of the last cycle, which no range includes; the final range ends just before it.
        /// For example, 2500 cycles gives argument 2499 and ranges (0,1000), (1001,2001) and
        /// (2002,2498), which leaves 2499 for the last-cycle step. With one cycle the argument is
        /// 0, and the single range (0,-1) makes the loop body never run.
        /// </summary>
        private List<Tuple<int, int>> GetCyclesIndexForGroupsManyHarmonics(int numberOfCycles)
        {
            List<Tuple<int, int>> retVal = new List<Tuple<int, int>>();
            int i = 0;
            while (i + NUMBER_OF_CYCLES_IN_CALCULATION_GROUP_MANY_HARMONICS < numberOfCycles)
            {
                Tuple<int, int> startEnd = new Tuple<int, int>(i, i + NUMBER_OF_CYCLES_IN_CALCULATION_GROUP_MANY_HARMONICS);
                retVal.Add(startEnd);
                i = i + NUMBER_OF_CYCLES_IN_CALCULATION_GROUP_MANY_HARMONICS + 1;
            }
            var lastStartEnd = new Tuple<int, int>(i, numberOfCycles - 1);
            retVal.Add(lastStartEnd);
            return retVal;
        }

        /// <summary>
        /// Builds the block's final cycle without InitNextCycle, reports through
        /// isValidToClaculateCBC whether it can be calculated, and records its time stamps.
        /// </summary>
        private void BuildOnlyCBCLastCycle(long stratTimeDataTicks, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID, bool forceHalfCycleWaveformCalc, uint? freqChannel, int cyclesCounter, out bool isValidToClaculateCBC)
        {
            SignalsCycle newSignalsCycles;
            isValidToClaculateCBC = this._signalCollection.BuildCurrCycleSignalsManyHarmonicsCaseLastCycle(out newSignalsCycles);
            this.UpdateTimeStamp(newSignalsCycles);
        }

        /// <summary>
        /// Builds the current cycle, then calls InitNextCycle, then records time stamps; this is
        /// the same order that BuildSignalsCollections uses for every cycle except the last.
        /// </summary>
        private void BuildCycleOnlyCBCWithoutLastCycle(long stratTimeDataTicks, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID, bool forceHalfCycleWaveformCalc, uint? freqChannel, int cyclesCounter, out bool isValidToClaculateCBC)
        {
            SignalsCycle newSignalsCycles;
            isValidToClaculateCBC = this._signalCollection.BuildCurrCycleSignalsManyHarmonicsCase(out newSignalsCycles);
            this._signalCollection.InitNextCycle();
            this.UpdateTimeStamp(newSignalsCycles);
        }

        /// <summary>
        /// Like BuildOnlyCBCLastCycle, but the cycle is also handed to the Class A collection
        /// before UpdateTimeStamp. UpdateTimeStamp therefore reads group times as they stand after
        /// this cycle was added.
        /// </summary>
        private void BuildCycleWithClassALastCycle(long stratTimeDataTicks, Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleClassA, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID, bool forceHalfCycleWaveformCalc, uint? freqChannel, int cyclesCounter, out bool isValidToClaculateCBC)
        {
            SignalsCycle newSignalsCycles;
            isValidToClaculateCBC = this._signalCollection.BuildCurrCycleSignalsManyHarmonicsCaseLastCycle(out newSignalsCycles);
            this._signalClassACollection.AddCyclesManyHarmonicsCase(newSignalsCycles, this._calculateParametersCollections.ClassAParametersPerSignal, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, freqChannel);
            this.UpdateTimeStamp(newSignalsCycles);
        }

        /// <summary>
        /// Like BuildCycleOnlyCBCWithoutLastCycle, with the Class A hand-off placed between
        /// InitNextCycle and UpdateTimeStamp.
        /// </summary>
        private void BuildCycleWithClassAWithouLastCycle(long stratTimeDataTicks, Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleClassA, Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID, bool forceHalfCycleWaveformCalc, uint? freqChannel, int cyclesCounter, out bool isValidToClaculateCBC)
        {
            SignalsCycle newSignalsCycles;
            isValidToClaculateCBC = this._signalCollection.BuildCurrCycleSignalsManyHarmonicsCase(out newSignalsCycles);
            this._signalCollection.InitNextCycle();
            this._signalClassACollection.AddCyclesManyHarmonicsCase(newSignalsCycles, this._calculateParametersCollections.ClassAParametersPerSignal, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, freqChannel);
            this.UpdateTimeStamp(newSignalsCycles);
        }

        /// <summary>
        /// Called after all cycles are built and before CalculateTheParametersAsync, so the group
        /// count covers every cycle added in BuildSignalsCollections.
        /// </summary>
        private void UpdateNumOfGroupsInClassASignals()
        {
            // GET NUM OF GROUPS 
            this._groupCollection.UpdateNumOfGroupsInCalculations();
        }

        /// <summary>
        /// Calculates all cycles built for the block, then sums them either as binaries or as
        /// summaries against _calculationsTimeStamp. The finally resets cycle state even when
        /// calculating or summing throws. Class A groups follow, only when Class A parameters
        /// exist, in the same pattern and with their own reset in finally.
        /// </summary>
        private async Task CalculateTheParametersAsync(bool isBinaryComputedSignalNeeded, bool isClassANeeded, bool doFlash)
        {
            try
            {
                // CALCULATE THE CYCLES
                await this._signalCollection.CalculateCyclesSignalAsync(this._isRunAsynchronic, this._scheduler, 4).ConfigureAwait(false);
                if (isBinaryComputedSignalNeeded)
                {
                    // SUMM THE CYCLES 
                    this._signalCollection.SummUpBinariesCyclesSignal(this._calculationsTimeStamp);
                }
                else
                {
                    this._signalCollection.SummUpSummariesCyclesSignal(this._calculationsTimeStamp, doFlash);
                }
            }
            finally
            {
                this._signalCollection.InitiateCyclesAndCalculations();
            }
            // CALCULATE THE GROUPS
            if (isClassANeeded)
            {
                try
                {
                    await this._signalClassACollection.CalculateAsync(this._isRunAsynchronic, this._create1012Groups).ConfigureAwait(false);
                    if (isBinaryComputedSignalNeeded)
                    {
                        this._signalClassACollection.SummUpBinariesGrousSignal();
                    }
                    else
                    {
                        this._signalClassACollection.SummUpSummariesGroupsSignal(this._calculationsTimeStamp, doFlash);
                    }
                }
                finally
                {
                    this._signalClassACollection.InitiateCyclesAndSummaries();
                }

            }
        }

        /// <summary>
        /// Synchronous form of CalculateTheParametersAsync, in the same order: cycles first and
        /// then Class A groups, each followed by its reset in finally.
        /// </summary>
        private void CalculateTheParameters(
            bool isManyHarmonics,
            bool isBinaryComputedSignalNeeded,
            bool isClassANeeded,
            bool doFlash)
        {
            try
            {
                // CALCULATE THE CYCLES
                this._signalCollection.CalculateCyclesSignal(this._isRunAsynchronic, this._scheduler, 4);
                if (isBinaryComputedSignalNeeded)
                {
                    // SUMM THE CYCLES 
                    this._signalCollection.SummUpBinariesCyclesSignal(this._calculationsTimeStamp);
                }
                else
                {
                    this._signalCollection.SummUpSummariesCyclesSignal(this._calculationsTimeStamp, doFlash);
                }
            }
            finally
            {
                this._signalCollection.InitiateCyclesAndCalculations();
            }

            // CALCULATE THE GROUPS
            if (isClassANeeded)
            {
                try
                {
                    this._signalClassACollection.Calculate(this._isRunAsynchronic);
                    if (isBinaryComputedSignalNeeded)
                    {
                        this._signalClassACollection.SummUpBinariesGrousSignal();
                    }
                    else
                    {
                        this._signalClassACollection.SummUpSummariesGroupsSignal(this._calculationsTimeStamp, doFlash);
                    }
                }
                finally
                {
                    this._signalClassACollection.InitiateCyclesAndSummaries();
                }

            }
        }

        /// <summary>
        /// Builds every cycle of the block before any calculation. The first numberOfCycles - 1
        /// cycles are each followed by InitNextCycle, and the last is built by
        /// BuildCurrentCycleSignalsLastCycle, which starts no next cycle. With Class A, each cycle
        /// is added to that collection before UpdateTimeStamp, so group times are current. For
        /// example, 3 cycles gives two loop passes, for cycles 0 and 1, and then the last-cycle
        /// build for cycle 2.
        /// </summary>
        private void BuildSignalsCollections(
            long stratTimeDataTicks,
            uint numberOfCycles,
            bool isClassANeeded,
            Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngleClassA,
            Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID,
            bool forceHalfCycleWaveformCalc,
            uint? freqChannel,
            ref Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigurations)
        {
            int i = 0;
            if (isClassANeeded)
            {
                while (i < numberOfCycles - 1)
                {
                    SignalsCycle newSignalsCycles = this._signalCollection.BuildCurrentCycleSignals();

                    this._signalCollection.InitNextCycle();
                    this._signalClassACollection.AddCycles(newSignalsCycles, this._calculateParametersCollections.ClassAParametersPerSignal, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, freqChannel);

                    this.UpdateTimeStamp(newSignalsCycles);

                    i++;
                }

                // lat cycle does not initialize next cycle
                SignalsCycle newSignalsCyclesLasttCycle = this._signalCollection.BuildCurrentCycleSignalsLastCycle();
                this._signalClassACollection.AddCycles(newSignalsCyclesLasttCycle, this._calculateParametersCollections.ClassAParametersPerSignal, feederToReferenceChannelNeededFundamentalAngleClassA, channelSignalIDToNetFeedSignalID, freqChannel);

                this.UpdateTimeStamp(newSignalsCyclesLasttCycle);
                // Physical channel data is released only once every cycle of the block has been
                // built.
                this._signalCollection.FreePhysicalChannels();
            }
            else
            {
                while (i < numberOfCycles - 1)
                {
                    SignalsCycle newSignalsCycles = this._signalCollection.BuildCurrentCycleSignals();

                    this._signalCollection.InitNextCycle();

                    this.UpdateTimeStamp(newSignalsCycles);

                    i++;
                }
                var cyc = this._signalCollection.BuildCurrentCycleSignalsLastCycle();
                this.UpdateTimeStamp(cyc);
                this._signalCollection.FreePhysicalChannels();
            }

        }

        /// <summary>
        /// Prepares only the lists whose flags are set. Cycle and group lists are replaced with new
        /// lists, so lists handed out with the previous block's results keep their contents.
        /// Half-cycle and RMSRW lists keep only their last entry, so the first cycle of this block
        /// gets a midpoint with the previous block's last cycle. After a reset or a gap those lists
        /// are null and start empty.
        /// </summary>
        private void InitializeCyclesTimeVectors()
        {
            if (this._isCycleWaveformTimeIntervalNeeded)
            {
                this._cycleWaveformAttributeTimeStamp = new List<WaveformTimeStamp>();
            }
            if (this._isCBCTimeIntervalNeeded)
            {
                this._cycleStartTime = new List<long>();
                this._cycleEndTime = new List<long>();
                this._RMSCyclesDuration = 0;
            }
            if (this._isHalfCycleParametersTimeIntervalNeeded)
            {
                if (this._halfCycleParametersStartTime != null)
                {
                    // For example, if the previous block's starts ended [..., 980, 990, 1000],
                    // only 1000 is kept; the next cycle starting at 1020 then adds 1010 and 1020.
                    var lastStartTime = this._halfCycleParametersStartTime[this._halfCycleParametersStartTime.Count - 1];
                    var lastEndTime = this._halfCycleParametersEndTime[this._halfCycleParametersEndTime.Count - 1];
                    this._halfCycleParametersStartTime.Clear();
                    this._halfCycleParametersEndTime.Clear();
                    this._halfCycleParametersStartTime.Add(lastStartTime);
                    this._halfCycleParametersEndTime.Add(lastEndTime);
                }
                else
                {
                    this._halfCycleParametersStartTime = new List<long>();
                    this._halfCycleParametersEndTime = new List<long>();
                }

            }
            if (this._isRMSRWTimeIntervalNeeded)
            {
                if (this._RMSRWParameterTime != null)
                {
                    var lastTimeStamp = this._RMSRWParameterTime[this._RMSRWParameterTime.Count - 1];
                    this._RMSRWParameterTime.Clear();
                    this._RMSRWParameterTime.Add(lastTimeStamp);
                }
                else
                {
                    this._RMSRWParameterTime = new List<WaveformTimeStamp>();
                }

            }
            if (this._isGroupTimeIntervalNeeded)
            {
                this._groupStartTime = new List<long>();
                this._groupEndTime = new List<long>();
                this._groupDuration = 0;
            }
            if (this._isGroupWaveformTimeIntervalNeeded)
            {
                this._groupWaveformAttributeTimeStamp = new List<WaveformTimeStamp>();
            }
        }

        /// <summary>
        /// Appends the cycle's times to each list whose flag is set. It must be called once per
        /// built cycle and in time order, because the half-cycle and RMSRW series take midpoints
        /// with the previous entry.
        /// </summary>
        private void UpdateTimeStamp(SignalsCycle newSignalsCycles)
        {
            long cycleStartTime = newSignalsCycles.StartTime;
            long cycleEndTime = newSignalsCycles.EndTime;
            double cycleDuration = newSignalsCycles.DurationInSeconds;

            if (this._isCBCTimeIntervalNeeded)
            {
                this._cycleStartTime.Add(cycleStartTime);
                this._cycleEndTime.Add(cycleEndTime);
                this._RMSCyclesDuration += cycleDuration;
            }
            if (this._isCycleWaveformTimeIntervalNeeded)
            {
                WaveformTimeStamp waveTimeStamp = new WaveformTimeStamp(cycleStartTime, cycleEndTime, this._numberOfPointsInWaveform);
                this._cycleWaveformAttributeTimeStamp.Add(waveTimeStamp);
            }
            if (this._isHalfCycleParametersTimeIntervalNeeded)
            {
                // The first cycle is stored as it is. Each later cycle first adds the midpoint
                // between the previous entry and itself, then the cycle itself. For example, cycle
                // (0, 20) followed by (20, 40) gives starts [0, 10, 20] and ends [20, 30, 40].
                // Integer division truncates odd sums.
                if (this._halfCycleParametersStartTime.Count == 0)
                {
                    this._halfCycleParametersStartTime.Add(cycleStartTime);
                    this._halfCycleParametersEndTime.Add(cycleEndTime);
                }
                else
                {

                    var prevCycleStartTime = this._halfCycleParametersStartTime.Last();
                    var prevCycleEndTime = this._halfCycleParametersEndTime.Last();

                    var halfCycleStartTime = (prevCycleStartTime + cycleStartTime) / 2;
                    var halfCycleEndTime = (prevCycleEndTime + cycleEndTime) / 2;

                    this._halfCycleParametersStartTime.Add(halfCycleStartTime);
                    this._halfCycleParametersEndTime.Add(halfCycleEndTime);

                    this._halfCycleParametersStartTime.Add(cycleStartTime);
                    this._halfCycleParametersEndTime.Add(cycleEndTime);
                }
            }
            // Same midpoint pattern as the half-cycle lists, but stored as WaveformTimeStamp
            // values built from the previous stamp's FirstStartTime and LastEndTime and from the
            // current point count.
            if (this._isRMSRWTimeIntervalNeeded)
            {
                if (this._RMSRWParameterTime.Count == 0)
                {
                    WaveformTimeStamp waveTimeStamp = new WaveformTimeStamp(cycleStartTime, cycleEndTime, this._numberOfPointsInWaveform);
                    this._RMSRWParameterTime.Add(waveTimeStamp);
                }
                else
                {
                    var prevTimeStamp = this._RMSRWParameterTime.Last();
                    var prevTimeStampStartTime = prevTimeStamp.FirstStartTime;
                    var prevTimeStampEndime = prevTimeStamp.LastEndTime;

                    var halfCycleStartTime = (prevTimeStampStartTime + cycleStartTime) / 2;
                    var halfCycleEndTime = (prevTimeStampEndime + cycleEndTime) / 2;

                    this._RMSRWParameterTime.Add(new WaveformTimeStamp(halfCycleStartTime, halfCycleEndTime, this._numberOfPointsInWaveform));
                    this._RMSRWParameterTime.Add(new WaveformTimeStamp(cycleStartTime, cycleEndTime, this._numberOfPointsInWaveform));

                }
            }
            // A value of -1 from the Class A collection marks a value that is not available.
            // Start, end and duration are each checked on their own before being added.
            if (this._isGroupTimeIntervalNeeded)
            {
                var groupStartTime = this._signalClassACollection.GroupsStartTime;
                if (groupStartTime != -1)
                {
                    this._groupStartTime.Add(groupStartTime);
                }
                var groupEndTime = this._signalClassACollection.GroupsEndTime;
                if (groupEndTime != -1)
                {
                    this._groupEndTime.Add(groupEndTime);
                }
                var groupDuration = this._signalClassACollection.GroupsDurationInSeconds;
                if (groupDuration != -1)
                {
                    this._groupDuration += groupDuration;
                }
            }
            // A group waveform stamp needs both ends, so it is added only when both the start and
            // the end are known.
            if (this._isGroupWaveformTimeIntervalNeeded)
            {
                var groupStartTime = this._signalClassACollection.GroupsStartTime;
                var groupEndTime = this._signalClassACollection.GroupsEndTime;

                if (groupStartTime != -1 && groupEndTime != -1)
                {
                    WaveformTimeStamp waveTimeStamp = new WaveformTimeStamp(groupStartTime, groupEndTime, this._numberOfPointsInWaveform);
                    this._groupWaveformAttributeTimeStamp.Add(waveTimeStamp);
                }
            }
        }

        /// <summary>
        /// Binary output yields a single dictionary. Summary output yields one dictionary per
        /// _calculationsTimeStamp entry, plus one more when doFlash is set.
        /// </summary>
        private List<Dictionary<StandardMeasurementParameter, IComputedSignal>> BuildResult(
            bool isBinary,
            HashSet<StandardMeasurementParameter> ValidParameters,
            HashSet<StandardMeasurementParameter> NotValidParameters,
            Dictionary<StandardMeasurementParameter, List<StandardMeasurementParameter>> parametersMap,
            Dictionary<StandardMeasurementParameter, ICalculatedData> calculatedParameters,
            bool doFlash)
        {
            List<Dictionary<StandardMeasurementParameter, IComputedSignal>> computedParameters = new List<Dictionary<StandardMeasurementParameter, IComputedSignal>>();
            if (isBinary)
            {
                this.BuildBinaryComputedSignals(ValidParameters, parametersMap, calculatedParameters, ref computedParameters);
            }
            else
            {
                this.BuildSummaryComputedSignals(ValidParameters, NotValidParameters, parametersMap, calculatedParameters, ref computedParameters, doFlash);
            }

            return computedParameters;
        }

        /// <summary>
        /// Copies each valid parameter's summary signals into the dictionary chosen by each
        /// signal's ComputeID, once for every requested parameter mapped to it. An existing key is
        /// never overwritten, so the first value stored for a key wins. Aggregation data read here
        /// is reset at the end, so the next block starts from new aggregations.
        /// </summary>
        private void BuildSummaryComputedSignals(HashSet<StandardMeasurementParameter> validParameters,
                                                HashSet<StandardMeasurementParameter> notValidParameters,
                                              Dictionary<StandardMeasurementParameter, List<StandardMeasurementParameter>> parametersMap,
                                            Dictionary<StandardMeasurementParameter, ICalculatedData> calculatedParameters,
                                            ref List<Dictionary<StandardMeasurementParameter, IComputedSignal>> computedParameters,
                                            bool doFlash)
        {
            // UPDATE COMPUTED SIGNALS
            for(int i = 0; i < this._calculationsTimeStamp.Count; i++)
            {
                computedParameters.Add(new Dictionary<StandardMeasurementParameter, IComputedSignal>(300));
            }
            // The extra dictionary sits at index _calculationsTimeStamp.Count, one past the last
            // time-stamp entry.
            if (doFlash)
            {
                computedParameters.Add(new Dictionary<StandardMeasurementParameter, IComputedSignal>(300));
            }

            HashSet<ICalculatedData> aggregationsResult = new HashSet<ICalculatedData>();
            foreach (var parameter in validParameters)
            {
                try
                {
                    ICalculatedData calculatedData;
                    if (calculatedParameters.TryGetValue(parameter, out calculatedData))
                    {
                        bool istTimeStampCalculationBase = false;
                        // For these bases, the all-harmonics and default branches below take each
                        // output's start and end from the _calculationsTimeStamp entry at its
                        // ComputeID.
                        if (parameter.CalcultionBase == CalculationBase.Time || parameter.CalcultionBase == CalculationBase.TimestampDifference || parameter.CalcultionBase == CalculationBase.HalfCycleRMS || parameter.CalcultionBase == CalculationBase.GroundComponentRMS)
                        {
                            istTimeStampCalculationBase = true;
                        }
                        // Angle results always go to dictionary 0, with the half-cycle or cycle
                        // time lists attached by reference. A result whose list is null or empty
                        // is not output, but its data is still queued for reset.
                        if (parameter.Group == Group.FundamentalVoltage || parameter.Group == Group.ReactivePowerActive || parameter.Group == Group.ReactivePowerApparent
                             || parameter.Group == Group.PowerActiveInterharmonicCenterActive || parameter.Group == Group.PowerActiveDistortionActive)
                        {
                            var angleSignalsList = calculatedData.GetAngleComputedSignalSummary(parameter);

                            foreach (var resultAngle in angleSignalsList)
                            {
                                if (parameter.CalcultionBase == CalculationBase.HalfCycleRMS)
                                {
                                    resultAngle.AttributeStartTime = this._halfCycleParametersStartTime;
                                    resultAngle.AttributeEndTime = this._halfCycleParametersEndTime;
                                }
                                else
                                {
                                    resultAngle.AttributeStartTime = this._cycleStartTime;
                                    resultAngle.AttributeEndTime = this._cycleEndTime;
                                }
                                if (resultAngle.AttributeStartTime != null && resultAngle.AttributeStartTime.Count != 0)
                                {
                                    foreach (var adjutedParameter in parametersMap[parameter])
                                    {
                                        AngleComputedSignal toInsert = new AngleComputedSignal(resultAngle);
                                        toInsert.Parameter = adjutedParameter;
                                        if (!computedParameters[0].ContainsKey(adjutedParameter))
                                        {
                                            computedParameters[0].Add(adjutedParameter, toInsert);
                                        }
                                    }
                                }
                                aggregationsResult.Add(calculatedData);
                            }
                        }
                        else if (parameter.HarmonicNum != null && parameter.HarmonicNum == -1)
                        {
                            var resultList = calculatedData.GetSummaryComputedSignalAllHarmonics(parameter);
                            if (resultList.Count > 0)
                            {
                                foreach (var result in resultList)
                                {
                                    foreach (var adjutedParameter in parametersMap[parameter])
                                    {
                                        SummaryComputedSignal toInsert = new SummaryComputedSignal(result);

                                        if (istTimeStampCalculationBase)
                                        {
                                            var calculationData = this._calculationsTimeStamp[toInsert.ComputeID];
                                            toInsert.StartTime = calculationData.StartTime;
                                            toInsert.EndTime = calculationData.EndTime;
                                        }
                                        if (!parameter.IsHarmonicParameter)
                                        {
                                            toInsert.Parameter = adjutedParameter;
                                        }
                                        else
                                        {
                                            var adjutedHarmonicParamter = adjutedParameter.CloneWithDiffrentHarmonic(toInsert.Parameter.HarmonicNum) as MeasurementParameterBase;
                                            toInsert.Parameter = adjutedHarmonicParamter;
                                        }
                                        if (calculatedData.StatusList[toInsert.ComputeID] == CalculatedStatus.NotInSync && !this._signalClassACollection.IsSynchronize)
                                        {
                                            toInsert.Status = CalculatedStatus.NoSync;
                                        }
                                        else
                                        {
                                            toInsert.Status = calculatedData.StatusList[toInsert.ComputeID];
                                        }
                                        if (toInsert.StartTime != 0 || toInsert.Parameter.Quantity == QuantityEnum.Binary)
                                        {
                                            StandardMeasurementParameter currParameter = toInsert.Parameter as StandardMeasurementParameter;
                                            if (!computedParameters[toInsert.ComputeID].ContainsKey(currParameter))
                                            {
                                                computedParameters[toInsert.ComputeID].Add(currParameter, toInsert);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no result at all, each span gets a NaN output marked NoSync
                                // for every requested parameter; AbsoluteError and VectorError
                                // bases get nothing. A requested HarmonicNum of -1 is set to 0 on
                                // the requested parameter itself before it serves as the key.
                                for (int i = 0; i < this._calculationsTimeStamp.Count; i++)
                                {
                                    //HANDLE CASE WHEN NO RESULT (NO SYNC)
                                    if (parameter.CalcultionBase != CalculationBase.AbsoluteError && parameter.CalcultionBase != CalculationBase.VectorError)
                                    {
                                        CalculatedDataTimeStamp calculationData = this._calculationsTimeStamp[i];

                                        foreach (var adjutedParameter in parametersMap[parameter])
                                        {
                                            if (adjutedParameter.HarmonicNum != null && adjutedParameter.HarmonicNum == -1)
                                            {
                                                adjutedParameter.HarmonicNum = 0;
                                            }
                                            SummaryComputedSignal toInsert = new SummaryComputedSignal(adjutedParameter, double.NaN);
                                            toInsert.StartTime = calculationData.StartTime;
                                            toInsert.EndTime = calculationData.EndTime;
                                            toInsert.Status = CalculatedStatus.NoSync;

                                            if (!computedParameters[i].ContainsKey(adjutedParameter))
                                            {
                                                computedParameters[i].Add(adjutedParameter, toInsert);
                                            }
                                        }
                                    }
                                }
                            }
                            // Only the all-harmonics aggregation type is queued for reset in this
                            // branch.
                            if (calculatedData is CalculatedDataAggregationAllHarmonic)
                            {
                                aggregationsResult.Add(calculatedData as CalculatedDataAggregationAllHarmonic);
                            }

                            continue;
                        }
                        else if (parameter.Group == Group.WaveCycStatDeviation)
                        {
                            // Written to dictionary 0, and only when at least one attribute start
                            // time exists. The data is queued for reset either way.
                            var result = calculatedData.GetSummaryWaveFormCycleStatisticsComputedSignal(parameter);
                            if (result.AttributeStartTimeList.Count > 0)
                            {
                                foreach (var adjutedParameter in parametersMap[parameter])
                                {
                                    WaveformCycleStatisticsComputedSignal toInsert = new WaveformCycleStatisticsComputedSignal(result);
                                    toInsert.Parameter = adjutedParameter;
                                    if (!computedParameters[0].ContainsKey(adjutedParameter))
                                    {
                                        computedParameters[0].Add(adjutedParameter, toInsert);
                                    }
                                }
                            }
                            aggregationsResult.Add(calculatedData);
                        }
                        else if (parameter.Group == Group.HarmonicEvenValue || parameter.Group == Group.HarmonicOddValue)
                        {
                            // Even and odd harmonic values get no status mapping, time replacement
                            // or reset queueing here, unlike the default branch below.
                            var result = calculatedData.GetSummaryComputedSignal(parameter);

                            foreach (var resSignals in result)
                            {
                                foreach (var adjutedParameter in parametersMap[parameter])
                                {
                                    SummaryComputedSignal toInsert = new SummaryComputedSignal(resSignals);
                                    toInsert.Parameter = adjutedParameter;
                                    if (!computedParameters[toInsert.ComputeID].ContainsKey(adjutedParameter))
                                    {
                                        computedParameters[toInsert.ComputeID].Add(adjutedParameter, toInsert);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Times are written onto the result before it is copied, so every copy
                            // carries them. Copies are stored only when StatusList has entries,
                            // using the same NotInSync-to-NoSync rule. Only
                            // CalculatedDataAggregation and CalculatedDataAggregationWaveCycStat
                            // data is queued for reset.
                            var result = calculatedData.GetSummaryComputedSignal(parameter);

                            foreach (var resSignals in result)
                            {
                                if (istTimeStampCalculationBase)
                                {
                                    CalculatedDataTimeStamp calculationData = this._calculationsTimeStamp[resSignals.ComputeID];
                                    resSignals.StartTime = calculationData.StartTime;
                                    resSignals.EndTime = calculationData.EndTime;
                                }
                                foreach (var adjutedParameter in parametersMap[parameter])
                                {
                                    SummaryComputedSignal toInsert = new SummaryComputedSignal(resSignals);
                                    if (calculatedData.StatusList.Count > 0)
                                    {
                                        if (calculatedData.StatusList[toInsert.ComputeID] == CalculatedStatus.NotInSync && !this._signalClassACollection.IsSynchronize)
                                        {
                                            toInsert.Status = CalculatedStatus.NoSync;
                                        }
                                        else
                                        {
                                            toInsert.Status = calculatedData.StatusList[toInsert.ComputeID];
                                        }
                                        toInsert.Parameter = adjutedParameter;
                                        if (!computedParameters[toInsert.ComputeID].ContainsKey(adjutedParameter))
                                        {
                                            computedParameters[toInsert.ComputeID].Add(adjutedParameter, toInsert);
                                        }
                                    }

                                }
                            }
                            if (calculatedData is CalculatedDataAggregation || calculatedData is CalculatedDataAggregationWaveCycStat)
                            {
                                aggregationsResult.Add(calculatedData);
                            }

                        }
                    }
                }
                catch (Exception)
                {

                }
            }

            // Resets run only after every parameter has been read, so one calculated-data object
            // can serve several parameters in this call. The HashSet makes sure each object is
            // reset once.
            foreach (var aggregation in aggregationsResult)
            {
                aggregation.Reset();
            }

            // Both collections clear their aggregation time vectors once the summary outputs are
            // built.
            this._signalCollection.ResetAggregationsTimeVectors();
            this._signalClassACollection.ResetAggregationsTimeVectors();

            // Invalid parameters produce no output, except those with the TimestampDifference
            // base. These get a NaN output for each span, carrying that span's start and end.
            foreach (var notValidParam in notValidParameters)
            {
                if (notValidParam.CalcultionBase == CalculationBase.TimestampDifference)
                {
                    // RETURN NO SYNC FOR ALL TIME STAMEDIFFERENCE
                    for (int i = 0; i < this._calculationsTimeStamp.Count; i++)
                    {
                        CalculatedDataTimeStamp calculationDataTimeStamp = this._calculationsTimeStamp[i];
                        long startTime = calculationDataTimeStamp.StartTime;
                        long endTime = calculationDataTimeStamp.EndTime;
                        foreach (var adjutedParameter in parametersMap[notValidParam])
                        {
                            SummaryComputedSignal nosync = new SummaryComputedSignal(adjutedParameter, startTime, endTime, double.NaN);
                            if (!computedParameters[i].ContainsKey(adjutedParameter))
                            {
                                computedParameters[i].Add(adjutedParameter, nosync);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Binary output goes to the single dictionary at index 0. Each valid signal gets the time
        /// axis that fits its base and group: group lists for GroundComponentRMS, half-cycle lists
        /// for HalfCycleRMS, or cycle lists otherwise. Harmonic-type and rapid voltage deviation
        /// results get waveform stamps instead. A signal with no time axis is not output, and the
        /// first value stored for a key wins.
        /// </summary>
        private void BuildBinaryComputedSignals(HashSet<StandardMeasurementParameter> validParameters,
                                     Dictionary<StandardMeasurementParameter, List<StandardMeasurementParameter>> parametersMap,
                                   Dictionary<StandardMeasurementParameter, ICalculatedData> calculatedParameters,
                                   ref List<Dictionary<StandardMeasurementParameter, IComputedSignal>> computedParameters)
        {
            computedParameters.Add(new Dictionary<StandardMeasurementParameter, IComputedSignal>());

            // UPDATE COMPUTED SIGNALS
            foreach (var parameter in validParameters)
            {
                // All-harmonics results are requested per requested parameter, not per internal
                // one. Non-harmonic parameters are relabelled with the requested parameter, while
                // harmonic ones keep the per-harmonic parameter on each result.
                if (parameter.HarmonicNum != null && parameter.HarmonicNum == -1)
                {
                    foreach (var adjutedParameter in parametersMap[parameter])
                    {
                        ICalculatedData calculatedData;
                        if (calculatedParameters.TryGetValue(parameter, out calculatedData))
                        {
                            if (parameter.Group == Group.PowerActiveActive || parameter.Group == Group.PowerActiveOddActive)
                            {
                                var angleSignalsList = calculatedData.GetBinaryAngleComputedSignalsAllHarmonics(adjutedParameter);
                                foreach (var resultAngle in angleSignalsList)
                                {
                                    // Only GroundComponentRMS Binary angles get group times here.
                                    // Other angle results keep the times they already carry.
                                    if (parameter.Quantity == QuantityEnum.Binary && parameter.CalcultionBase == CalculationBase.GroundComponentRMS)
                                    {
                                        resultAngle.AttributeStartTime = this._groupStartTime;
                                        resultAngle.AttributeEndTime = this._groupEndTime;
                                    }
                                    if (resultAngle.AttributeStartTime != null && resultAngle.AttributeStartTime.Count != 0)
                                    {
                                        var prmAux = resultAngle.Parameter as StandardMeasurementParameter;
                                        if (!computedParameters[0].ContainsKey(prmAux))
                                        {
                                            computedParameters[0].Add(prmAux, resultAngle);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                var result = calculatedData.GetBinaryComputedSignalsAllHarmonics(adjutedParameter);

                                foreach (var resSignals in result)
                                {
                                    // Durations are attached only for the group and whole-cycle
                                    // axes; the half-cycle axis gets its time lists without a
                                    // duration.
                                    if (parameter.Quantity == QuantityEnum.Binary)
                                    {
                                        if (parameter.CalcultionBase == CalculationBase.GroundComponentRMS)
                                        {
                                            resSignals.AttributeStartTime = this._groupStartTime;
                                            resSignals.AttributeEndTime = this._groupEndTime;
                                            resSignals.DurationInSeconds = this._groupDuration;
                                        }
                                        else if (parameter.CalcultionBase == CalculationBase.HalfCycleRMS)
                                        {
                                            resSignals.AttributeStartTime = this._halfCycleParametersStartTime;
                                            resSignals.AttributeEndTime = this._halfCycleParametersEndTime;
                                        }
                                        else
                                        {
                                            resSignals.AttributeStartTime = this._cycleStartTime;
                                            resSignals.AttributeEndTime = this._cycleEndTime;
                                            resSignals.DurationInSeconds = this._RMSCyclesDuration;
                                        }

                                    }
                                    if ((resSignals.AttributeStartTime != null && resSignals.AttributeStartTime.Count != 0) || resSignals.WaveformAttributeTimeStamp != null)
                                    {
                                        if (!parameter.IsHarmonicParameter)
                                        {
                                            resSignals.Parameter = adjutedParameter;
                                        }

                                        var prmAux = resSignals.Parameter as StandardMeasurementParameter;
                                        if (!computedParameters[0].ContainsKey(prmAux))
                                        {
                                            computedParameters[0].Add(prmAux, resSignals);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    continue;
                }

                // For angle-type groups, the time lists are attached by reference to one shared
                // result, and each requested parameter then gets its own copy of it.
                if (parameter.Group == Group.FundamentalVoltage || parameter.Group == Group.ReactivePowerReactive || parameter.Group == Group.PowerActiveDisplacementActive
                    || parameter.Group == Group.PowerActiveInterharmonicCenterActive || parameter.Group == Group.PowerActiveDistortionActive 
                    || parameter.Group == Group.FundamentalAngle
                    || parameter.Group == Group.ReactivePowerActive || parameter.Group == Group.ReactivePowerApparent
                    || parameter.Group == Group.PowerActiveActive || parameter.Group == Group.PowerActiveFundamentalActive || parameter.Group == Group.PowerActiveOddActive)
                {
                    ICalculatedData calculatedData;
                    if (calculatedParameters.TryGetValue(parameter, out calculatedData))
                    {
                        var angleComputedSignal = calculatedData.GetAngleComputedSignalBinary(parameter);
                        if (parameter.CalcultionBase == CalculationBase.HalfCycleRMS)
                        {
                            angleComputedSignal.AttributeStartTime = this._halfCycleParametersStartTime;
                            angleComputedSignal.AttributeEndTime = this._halfCycleParametersEndTime;
                        }
                        else if (parameter.CalcultionBase == CalculationBase.GroundComponentRMS)
                        {
                            angleComputedSignal.AttributeStartTime = this._groupStartTime;
                            angleComputedSignal.AttributeEndTime = this._groupEndTime;
                        }
                        else
                        {
                            angleComputedSignal.AttributeStartTime = this._cycleStartTime;
                            angleComputedSignal.AttributeEndTime = this._cycleEndTime;
                        }
                        if (angleComputedSignal.AttributeStartTime != null && angleComputedSignal.AttributeStartTime.Count != 0)
                        {
                            foreach (var adjutedParameter in parametersMap[parameter])
                            {
                                AngleComputedSignal toInsert = new AngleComputedSignal(angleComputedSignal);
                                toInsert.Parameter = adjutedParameter;
                                if (!computedParameters[0].ContainsKey(adjutedParameter))
                                {
                                    computedParameters[0].Add(adjutedParameter, toInsert);
                                }
                            }

                        }
                    }


                }
                else if (parameter.Group == Group.WaveCycStatDeviation)
                {
                    ICalculatedData calculatedData;
                    if (calculatedParameters.TryGetValue(parameter, out calculatedData))
                    {
                        var result = calculatedData.GetBinaryWaveFormCycleStatisticsComputedSignal(parameter);
                        {
                            if (result.AttributeStartTimeList.Count > 0)
                            {
                                foreach (var adjutedParameter in parametersMap[parameter])
                                {
                                    WaveformCycleStatisticsComputedSignal toInsert = new WaveformCycleStatisticsComputedSignal(result);
                                    toInsert.Parameter = adjutedParameter;
                                    if (!computedParameters[0].ContainsKey(adjutedParameter))
                                    {
                                        computedParameters[0].Add(adjutedParameter, toInsert);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    ICalculatedData calculatedData;
                    if (calculatedParameters.TryGetValue(parameter, out calculatedData))
                    {
                        var result = calculatedData.GetBinaryComputedSignal(parameter);
                        // The internal parameter is set first, and each copy below is then
                        // relabelled with a requested parameter.
                        result.Parameter = parameter;
                        // Harmonic, interharmonic and subharmonic values use waveform stamps:
                        // per-cycle stamps for the listed bases and group stamps for every other
                        // base. A non-null WaveformAttributeTimeStamp is enough to pass the check
                        // below, even without start-time lists.
                        if (parameter.Group == Group.HarmonicValue ||
                            parameter.Group == Group.InterharmonicCentredValue ||
                            parameter.Group == Group.SubharmonicValue)
                        {
                            if (parameter.CalcultionBase == CalculationBase.TimestampDifference ||
                                parameter.CalcultionBase == CalculationBase.RMS ||
                                parameter.CalcultionBase == CalculationBase.AbsoluteError ||
                                parameter.CalcultionBase == CalculationBase.MinimumValue ||
                                parameter.CalcultionBase == CalculationBase.Average ||
                                parameter.CalcultionBase == CalculationBase.PositiveValue ||
                                parameter.CalcultionBase == CalculationBase.NegativeValue ||
                                parameter.CalcultionBase == CalculationBase.PositiveRMS)
                            {
                                result.WaveformAttributeTimeStamp = this._cycleWaveformAttributeTimeStamp;
                            }
                            else
                            {
                                result.WaveformAttributeTimeStamp = this._groupWaveformAttributeTimeStamp;
                            }
                        }
                        else if (parameter.Group == Group.RapidVoltageDeviation)
                        {
                            result.WaveformAttributeTimeStamp = this._RMSRWParameterTime;
                        }
                        else if (parameter.CalcultionBase == CalculationBase.HalfCycleRMS && parameter.Group != Group.FrequencyPhasePrevData)
                        {
                            result.AttributeStartTime = this._halfCycleParametersStartTime;
                            result.AttributeEndTime = this._halfCycleParametersEndTime;
                        }
                        else if (parameter.CalcultionBase == CalculationBase.GroundComponentRMS)
                        {
                            result.AttributeStartTime = this._groupStartTime;
                            result.AttributeEndTime = this._groupEndTime;
                            result.DurationInSeconds = this._groupDuration;
                        }
                        else
                        {
                            result.AttributeStartTime = this._cycleStartTime;
                            result.AttributeEndTime = this._cycleEndTime;
                            result.DurationInSeconds = this._RMSCyclesDuration;
                        }

                        if ((result.AttributeStartTime != null && result.AttributeStartTime.Count != 0) || result.WaveformAttributeTimeStamp != null)
                        {
                            foreach (var adjutedParameter in parametersMap[parameter])
                            {
                                BinaryComputedSignal toInsert = new BinaryComputedSignal(result);
                                toInsert.Parameter = adjutedParameter;
                                if (!computedParameters[0].ContainsKey(adjutedParameter))
                                {
                                    computedParameters[0].Add(adjutedParameter, toInsert);
                                }
                            }
                        }
                    }
                }
            }
            // Binary output resets only the Class A aggregation time vectors; the signal
            // collection's vectors are reset in the summary path.
            if (this._signalClassACollection != null)
            {
                this._signalClassACollection.ResetAggregationsTimeVectors();
            }
        }

    }
}
