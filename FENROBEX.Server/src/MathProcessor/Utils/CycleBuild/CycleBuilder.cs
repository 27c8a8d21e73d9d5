/*
 * Builds measurement cycles one at a time for a chunk of data, producing a SignalsCycle for each.
 * It runs a fixed pipeline: first the frequency builder, then physical channels fed with that
 * cycle's frequency, then three stages of IBuilders, and finally half-cycle builders.
 * InitializeColleaction must run for each chunk, and InitializeFrequency must run before the first
 * build. Together they set the chunk window, the builder dictionaries and the frequency source
 * that every build reads. A cycle starts at the chunk start plus the durations already used, and
 * the last cycle is cut to end exactly at the chunk end. After a cycle is built, the previous
 * cycle's half-cycle signals are linked to it, and InitNextCycle advances every builder before the
 * next build.
 */
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCollections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public class CycleBuilder
    {
        /// <summary>
        /// Start and end of the chunk now being split into cycles; -1 means no chunk has been set
        /// yet.
        /// </summary>
        private long _currentChunkStartTime;
        private long _currentChunkEndTime;
        /// <summary>
        /// The end of the previous chunk, copied from _currentChunkEndTime each time a new chunk is
        /// set.
        /// </summary>
        private long _lastChunkEndTime; 
        /// <summary>
        /// Ticks already used by cycles of the current chunk, so the next cycle starts at
        /// _currentChunkStartTime plus this value.
        /// </summary>
        private long _durationTillCurrentCycle;
        private BaseFrequencyEnum _systemFrequencyMode;

        /// <summary>
        /// Feeders whose signals need a fundamental V1 angle, each mapped to the reference channel
        /// and component the angle is taken from; a non-empty map selects the angle-setting build
        /// path.
        /// </summary>
        private Dictionary<uint, Tuple<uint, Guid>> _feederToReferenceChannelNeededFundamentalAngle;
        /// <summary>
        /// Maps each channel signal to its network feed signal, whose FeederID picks the angle to
        /// copy in InitFundamentalAngle.
        /// </summary>
        Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> _channelSignalIDToNetFeedSignalID;
        private FrequencySignalBuilder _freqSignalBuilder;
        /// <summary>
        /// These stage dictionaries refer to the same instances held by the BuildersCollections
        /// passed to InitializeColleaction, so clearing them here empties those too.
        /// </summary>
        Dictionary<Tuple<uint, Guid>, PhysicalSignalBuilder> _stage2PhysicalBuildersDic;
        Dictionary<SignalIdentifier, IBuilder> _stage3VirtualChannelBuildersDic;
        Dictionary<SignalIdentifier, IBuilder> _stage4BuildersDic;
        Dictionary<SignalIdentifier, IBuilder> _stage5BuildersDic;
        Dictionary<SignalIdentifier, IBuilderHalfCycle> _stage6HalfCycleBuildersDic;
        private CalculatedParametersCollections _calculatedParametersCollections;

        /// <summary>
        /// Request window handed to every half-cycle builder before it builds.
        /// </summary>
        long _requestEndTime;
        long _requestStartTime;
        /// <summary>
        /// First/last flags passed to the previous cycle when it is linked to the next one.
        /// </summary>
        bool _isLastCycleInLastDataObject;
        bool _isFirstCycleInFirstDataObject;


        /// <summary>
        /// Only resets timing; delegates and builders stay null until InitializeColleaction, so a
        /// build before that throws NullReferenceException.
        /// </summary>
        public CycleBuilder()
        {
            InitiateCollections();
        }

        /// <summary>
        /// Resets the chunk times to the -1 "no chunk" marker and clears offsets; the flags and
        /// builder references are left as they are.
        /// </summary>
        public void InitiateCollections()
        {
            _currentChunkStartTime = -1;
            _currentChunkEndTime = -1;
            _lastChunkEndTime = -1;
            _durationTillCurrentCycle = 0;
            _requestEndTime = 0;
            _requestStartTime = 0;

        }

        /// <summary>
        /// Call once per chunk before its cycles are built. It keeps the previous chunk end,
        /// restarts the cycle offset at zero and chooses the build path for the whole chunk.
        /// </summary>
        public void InitializeColleaction(BaseFrequencyEnum systemFreq, long startTime, long endTime,
                                          Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngle,
                                          Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID,
                                          BuildersCollections builders, CalculatedParametersCollections calculatedParametersCollections,
                                          long requestStartTime, long requestEndTime, bool isFirstDataObject, bool isLastDataObject, bool isbinaryResulotion)
        {
            _requestEndTime = requestEndTime;
            _requestStartTime = requestStartTime;
            _isLastDataObject = isLastDataObject;
            _isBinaryResulotion = isbinaryResulotion;
            // Only the first data object may flag its first cycle; the flag is cleared once the
            // first previous cycle has been linked.
            if (isFirstDataObject)
            {
                _isFirstCycleInFirstDataObject = true;
            }
            else
            {
                _isFirstCycleInFirstDataObject = false;
            }
            // Reset per chunk; only the last-cycle build path sets it again.
            _isLastCycleInLastDataObject = false;
            _lastChunkEndTime = _currentChunkEndTime;
            _currentChunkStartTime = startTime;
            _currentChunkEndTime = endTime;

            _durationTillCurrentCycle = 0;

            _systemFrequencyMode = systemFreq;
            _feederToReferenceChannelNeededFundamentalAngle = feederToReferenceChannelNeededFundamentalAngle;
            // The path is chosen here once per chunk rather than checked on each cycle.
            if (_feederToReferenceChannelNeededFundamentalAngle.Count > 0)
            {
                Delgate_Build = BuildNewCycleWithInitFundamentalAngle;
                Delgate_BuildLastCycle = BuildNewCycleWithInitFundamentalAngleLastCycle;

            }
            else
            {
                Delgate_Build = BuildNewCycleWithoutInitFundamentalAngle;
                Delgate_BuildLastCycle = BuildNewCycleWithoutInitFundamentalAngleLastCycle;

            }
            _channelSignalIDToNetFeedSignalID = channelSignalIDToNetFeedSignalID;
            _stage2PhysicalBuildersDic = builders.Stage2PhysicalBuilders;
            _stage3VirtualChannelBuildersDic = builders.Stage3VirtualChannelBuilders;
            _stage4BuildersDic = builders.Stage4Builders;
            _stage5BuildersDic = builders.Stage5Builders;
            _stage6HalfCycleBuildersDic = builders.Stage6HalfCycleBuilders;
            _calculatedParametersCollections = calculatedParametersCollections;

        }

        /// <summary>
        /// With no frequency data it returns null and keeps any earlier frequency builder, which
        /// BuildSignals and the cycle timing still read.
        /// </summary>
        public SignalFrequencyData InitializeFrequency(ChannelSimpleAnalogue32FormatedData freqChannelData, uint frequencyChannel, Guid freqCompID, float minRange, float maxRange)
        {
            if (freqChannelData != null)
            {
                _freqSignalBuilder = new FrequencySignalBuilder(frequencyChannel, freqCompID, freqChannelData, minRange, maxRange);
                return _freqSignalBuilder.SignalFeqData;
            }
            else
                return null;

        }

        private delegate SignalsCycle delegate_Build(SignalsCycle prevSignalsCycle);
        private delegate_Build Delgate_Build;
        private delegate_Build Delgate_BuildLastCycle;
        private bool _isLastDataObject;
        private bool _isBinaryResulotion;

        /// <summary>
        /// Dispatches to the plain or the angle-setting path chosen in InitializeColleaction.
        /// </summary>
        public SignalsCycle BuildNewCycle(SignalsCycle prevSignalsCycle)
        {
            return Delgate_Build(prevSignalsCycle);
        }
        public SignalsCycle BuildNewCycleLastCycle(SignalsCycle prevSignalsCycle)
        {
            return Delgate_BuildLastCycle(prevSignalsCycle);
        }

        /// <summary>
        /// Signals are built before linking because SetFollowSignal hands the previous cycle the
        /// current signals of the builders, which BuildSignals has just updated for this cycle.
        /// </summary>
        SignalsCycle BuildNewCycleWithoutInitFundamentalAngle(SignalsCycle prevSignalsCycle)
        {
            SignalsCycle newSignalsCycle = CreateNewSignalsCycle();

            BuildSignals(newSignalsCycle);

            if(prevSignalsCycle!= null)
            {
                SetFollowSignal(ref prevSignalsCycle);
                // Cleared after the link, so only the first previous cycle linked receives true.
                _isFirstCycleInFirstDataObject = false;
            }

            return newSignalsCycle;
        }

        /// <summary>
        /// The last-cycle flag is set before the cycle is created, so both the new SignalsCycle and
        /// the linked previous cycle get it. The first flag is cleared beforehand, so a previous
        /// cycle linked here is never flagged as first.
        /// </summary>
        SignalsCycle BuildNewCycleWithoutInitFundamentalAngleLastCycle(SignalsCycle prevSignalsCycle)
        {
            _isLastCycleInLastDataObject = _isLastDataObject ;
            _isFirstCycleInFirstDataObject = false;

            SignalsCycle newSignalsCycle = CreateLastSignalsCycle();

            BuildSignals(newSignalsCycle);

            if (prevSignalsCycle != null)
            {
                SetFollowSignal(ref prevSignalsCycle);
                _isFirstCycleInFirstDataObject = false;
            }

            return newSignalsCycle;
        }

        /// <summary>
        /// Builds exactly as the plain last-cycle path, then overwrites the fundamental angles.
        /// </summary>
        SignalsCycle BuildNewCycleWithInitFundamentalAngleLastCycle(SignalsCycle prevSignalsCycle)
        {
            SignalsCycle newSignalsCycle = BuildNewCycleWithoutInitFundamentalAngleLastCycle(prevSignalsCycle);
            InitFundamentalAngle(newSignalsCycle);
            return newSignalsCycle;
        }

        SignalsCycle BuildNewCycleWithInitFundamentalAngle(SignalsCycle prevSignalsCycle)
        {
            SignalsCycle newSignalsCycle = BuildNewCycleWithoutInitFundamentalAngle(prevSignalsCycle);
            InitFundamentalAngle(newSignalsCycle);
            return newSignalsCycle;
        }
        /// <summary>
        /// Computes one V1 angle per feeder from this cycle's virtual signals and copies it onto
        /// every mapped signal. Each FeederID in the map must be a key of the returned dictionary,
        /// or the lookup throws KeyNotFoundException.
        /// </summary>
        void InitFundamentalAngle(SignalsCycle newSignalsCycle)
        {
            Dictionary<uint, double> feederToReferenceChannelFundamentalAngleV1Dic = GetFundamentalAngleUtil.GetFundamentalAngle(_feederToReferenceChannelNeededFundamentalAngle,
                                                                                                                            newSignalsCycle.SimpleVirtualSignals);
            foreach (KeyValuePair<ChannelSignalIdentifiear, NetFeedSignalIdentifier> item in _channelSignalIDToNetFeedSignalID)
            {
                double fundmentalV1AngleOfCurrSignal = feederToReferenceChannelFundamentalAngleV1Dic[item.Value.FeederID];
                newSignalsCycle.SimpleVirtualSignals[(SignalIdentifier)item.Key].SignalCycleWithFreq.FundamentalAngleV1 = fundmentalV1AngleOfCurrSignal;
            }
        }


        /// <summary>
        /// Frequency runs first because stage 2 takes its CurrentCycleFrequency. Later stages read
        /// what the earlier stages stored on their builders, such as the power builder reading the
        /// voltage and current builders.
        /// </summary>
        private void BuildSignals(SignalsCycle newSignalsCycle)
        {
            //freq
            _freqSignalBuilder.Build(_calculatedParametersCollections, ref newSignalsCycle);

            //stage2
            foreach (PhysicalSignalBuilder item in _stage2PhysicalBuildersDic.Values)
            {
                item.Build(_freqSignalBuilder.CurrentCycleFrequency, ref newSignalsCycle);
            }

            //stage3
            foreach (IBuilder item in _stage3VirtualChannelBuildersDic.Values)
            {
                item.Build(_calculatedParametersCollections, ref newSignalsCycle);
            }

            //stage4
            foreach (IBuilder item in _stage4BuildersDic.Values)
            {
                item.Build(_calculatedParametersCollections, ref newSignalsCycle);
            }

            //stage5
            foreach (IBuilder item in _stage5BuildersDic.Values)
            {
                item.Build(_calculatedParametersCollections, ref newSignalsCycle);
            }

            //stage6
            foreach (IBuilderHalfCycle item in _stage6HalfCycleBuildersDic.Values)
            {
                // The request window is pushed on every cycle, so a change made by
                // InitializeColleaction takes effect for the next cycle.
                item.SetHalfCycleMembers(_requestStartTime, _requestEndTime);
                item.Build(_calculatedParametersCollections, ref newSignalsCycle);
            }
        }

        /// <summary>
        /// Only half-cycle builders need the following cycle, so only stage 6 is linked.
        /// </summary>
        private void SetFollowSignal(ref SignalsCycle prevSignalsCycle)
        {

            //stage6
            foreach (IBuilderHalfCycle item in _stage6HalfCycleBuildersDic.Values)
            {
                item.SetFollowCycleSignal(ref prevSignalsCycle, _isFirstCycleInFirstDataObject, _isLastCycleInLastDataObject, _isBinaryResulotion);
            }
        }
        /// <summary>
        /// Example: chunk start 1000, offset 0, frequency duration 200 gives a cycle at 1000
        /// lasting 200 and moves the offset to 200, so the next cycle starts at 1200.
        /// </summary>
        SignalsCycle CreateNewSignalsCycle()
        {
            long startTime = _currentChunkStartTime + _durationTillCurrentCycle;
            long cycleDurationInTicks = _freqSignalBuilder.CurrentCycleDurationInTicks;
            _durationTillCurrentCycle += cycleDurationInTicks;

            return new SignalsCycle(startTime, cycleDurationInTicks, _freqSignalBuilder.CurrentCycleDurationInSeconds, _freqSignalBuilder.CurrentCycleFrequency,
                                    _systemFrequencyMode, _isLastCycleInLastDataObject);
        }
        /// <summary>
        /// Example: chunk 1000 to 5000 with 3200 ticks already used gives a last cycle at 4200
        /// lasting 800, whatever the frequency duration is; the seconds and frequency still come
        /// from the frequency builder.
        /// </summary>
        SignalsCycle CreateLastSignalsCycle()
        {
            long startTime = _currentChunkStartTime + _durationTillCurrentCycle;
            long cycleDurationInTicks = _currentChunkEndTime - startTime;
            _durationTillCurrentCycle += cycleDurationInTicks;

            return new SignalsCycle(startTime, cycleDurationInTicks, _freqSignalBuilder.CurrentCycleDurationInSeconds, _freqSignalBuilder.CurrentCycleFrequency,
                                    _systemFrequencyMode, _isLastCycleInLastDataObject);
        }

        /// <summary>
        /// Advances the stages from last to first and ends with the frequency source, which sets
        /// the duration of the next cycle.
        /// </summary>
        public void InitNextCycle()
        {
            foreach (IBuilderHalfCycle item in _stage6HalfCycleBuildersDic.Values)
            {
                item.InitNextCycle();
            }
            foreach (IBuilder item in _stage5BuildersDic.Values)
            {
                item.InitNextCycle();
            }
            foreach (IBuilder item in _stage4BuildersDic.Values)
            {
                item.InitNextCycle();
            }
            foreach (IBuilder item in _stage3VirtualChannelBuildersDic.Values)
            {
                item.InitNextCycle();
            }
            foreach (PhysicalSignalBuilder item in _stage2PhysicalBuildersDic.Values)
            {
                item.InitNextCycle();
            }
            _freqSignalBuilder.InitNextCycle();
        }

        /// <summary>
        /// Clears and drops stages 2 and 3. After this, BuildSignals and InitNextCycle throw until
        /// InitializeColleaction supplies new dictionaries.
        /// </summary>
        public void FreePhysicalChannels()
        {
            
            _stage2PhysicalBuildersDic.Clear();
            _stage3VirtualChannelBuildersDic.Clear();
            _stage2PhysicalBuildersDic = null;
            _stage3VirtualChannelBuildersDic = null;


        }


    }
}
