/*
 * Turns one CycleGroup of sampled cycles into calculated signals for an interval. InitiateSignals
 * runs first. It creates a SignalClassABase per channel signal and a SignalClassATriple per
 * three-phase net-feed signal, then hands each one its CalculateParameters. Triples are wired to
 * three phase signals only for DELTA and ThreeWire topologies. Calculate then resamples every
 * channel signal from the cycle group and finds one fundamental reference angle per feeder. It
 * calculates each channel signal with its feeder's angle, and last the three-phase triples, which
 * read those channel signals' fundamentals. Results come back through GetCycleSignal and
 * GetSignalNominal, and FreeAllSamplesInterval releases the sample buffers.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.MathProcessor.FFT;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.MathProcessor.ClassACalculation.GroupBuilder;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;
using System.Diagnostics;


namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public class SignalsGroup
    {
        #region Core data

        /// <summary>
        /// Length of the array GetHarmonics returns, independent of _numberOfPoints.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_SAMPLES = 1024;

        private Dictionary<SignalIdentifier, ICycleSignal> _virtualChannelSignals;                                // contain all the basic signals collected from cycle collection
        private Dictionary<SignalIdentifier, ICycleSignal> _netFeedSignalBasedOnVirtualChannelSignals;            // contain all the basic signals collected from cycle collection
        private Dictionary<SignalIdentifier, VirtualSignalInfo> _virtualSignalsInfo;                              // contain the information down to channel blocks to create virtull channle.
        private Dictionary<uint, TopologyEnum> _topologyCollection;                                     // hold data on the topology of the feeder
        private Dictionary<uint, Tuple<uint, Guid>> _feederToReferenceChannelNeededFundamentalAngle;    // pick one reference channel per feeder
        private Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> _channelSignalIDToNetFeedSignalID;
        private CycleGroup _groupOfSignalCycles;                                                        // group all the data signal cycles
        private BaseFrequencyEnum _frequencyNominal;
        private uint? _freqChannel;                                                                     // indicate wich block have frequency, null if there are no frequency

        private int _numberOfPoints;
        private double _maximumFrequency;
        private List<uint> _currentChannels;
        /// <summary>
        /// Filled by the first signal resampled in BuildVirtualChannelSignal and then shared by
        /// every signal of the group.
        /// </summary>
        private long[] _timeVector;

        private long _groupStartTime;
        private long _groupEndTime;

        /// <summary>
        /// Only set from outside through its property; nothing in this class reads it.
        /// </summary>
        private bool _is10MinSyncFound;
        private bool _isPhasorNeeded;

        #endregion

        /// <summary>
        /// Stores the given dictionaries and list by reference and caches the group's start and end
        /// times for passing to each signal.
        /// </summary>
        public SignalsGroup(CycleGroup Group, BaseFrequencyEnum FrequencyNominal, double maximumFrequency, int numberOfPoints, bool IsPhasorNeeded,
            Dictionary<uint, TopologyEnum> topologyCollection, Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngle,
            Dictionary<ChannelSignalIdentifiear, NetFeedSignalIdentifier> channelSignalIDToNetFeedSignalID,
            Dictionary<SignalIdentifier, VirtualSignalInfo> virtualSignalsInfo, List<uint> currentChannels)
        {
            _netFeedSignalBasedOnVirtualChannelSignals = new Dictionary<SignalIdentifier, ICycleSignal>();
            _virtualChannelSignals = new Dictionary<SignalIdentifier, ICycleSignal>();
            _topologyCollection = topologyCollection;
            _feederToReferenceChannelNeededFundamentalAngle = feederToReferenceChannelNeededFundamentalAngle;
            _channelSignalIDToNetFeedSignalID = channelSignalIDToNetFeedSignalID;
            _virtualSignalsInfo = virtualSignalsInfo;

            _groupOfSignalCycles = Group;
            _frequencyNominal = FrequencyNominal;
            _numberOfPoints = numberOfPoints;
            _maximumFrequency = maximumFrequency;

            _groupStartTime = _groupOfSignalCycles.StartTime;
            _groupEndTime = _groupOfSignalCycles.EndTime;

            _isPhasorNeeded = IsPhasorNeeded;
            _currentChannels = currentChannels;
        }

        public CycleGroup CycleGroup { get { return _groupOfSignalCycles; } }

        public double DurationInSeconds { get { return _groupOfSignalCycles.DurationInSeconds; } }

        public long StartTime { get { return _groupOfSignalCycles.StartTime; } }

        public long EndTime { get { return _groupOfSignalCycles.EndTime; } }

        public bool Is10MinSyncFound { get { return _is10MinSyncFound; } set { _is10MinSyncFound = value; } }

        public bool IsStartAt10Min { get { return _groupOfSignalCycles.IsStartAt10Min; } }

        public bool IsSynchronize { get { return _groupOfSignalCycles.IsSynchronize; } }

        /// <summary>
        /// Signals must be created before parameters are assigned, because InitParametersInSignals
        /// throws for any key it cannot find, unless that key is the frequency channel.
        /// </summary>
        public void InitiateSignals(HashSet<SignalIdentifier> virtualChannelSignals, HashSet<SignalIdentifier> netFeedBasedOnVirtualChannelSignals,
                Dictionary<SignalIdentifier, CalculateParameters> parametersPerSignal, uint? freqChannel)
        {
            InitSignals(virtualChannelSignals, netFeedBasedOnVirtualChannelSignals, freqChannel, parametersPerSignal);

            InitParametersInSignals(parametersPerSignal);
        }

        /// <summary>
        /// The order matters. Resampling fills each signal's samples, the reference angles need
        /// those samples, and the triples need the calculated channel signals.
        /// </summary>
        public void Calculate()
        {
            foreach (var signalID in _virtualChannelSignals.Keys)
            {
                BuildVirtualChannelSignal(signalID);
            }

            var fundAngles = GetFundamentalAngle();     // build all referance angels
            foreach (var signalID in _virtualChannelSignals.Keys)
            {
                var signal = _virtualChannelSignals[signalID] as SignalClassABase;
                double angle;
                NetFeedSignalIdentifier electrical;
                var channelid = signalID as ChannelSignalIdentifiear;
                // A signal gets a reference angle only if it maps to a net-feed signal whose
                // feeder has a reference channel; otherwise FundamentalAngleV1 is left as it was.
                if (channelid != null && _channelSignalIDToNetFeedSignalID.TryGetValue(channelid, out electrical))
                {
                    if (fundAngles.TryGetValue(electrical.FeederID, out angle))
                        signal.FundamentalAngleV1 = angle;
                }
                signal.Calculate();

            }

            //calc triple virtual channle
            foreach (NetFeedSignalIdentifier singnalID in _netFeedSignalBasedOnVirtualChannelSignals.Keys)
            {
                // Only three-phase entries are calculated; any other phase in this collection is
                // skipped.
                var ph = singnalID.Phase;
                if (ph == PhaseMeasurementEnum.THREE_PHASE_VOLTAGE || ph == PhaseMeasurementEnum.THREE_PHASE_CURRENT)
                {
                    _netFeedSignalBasedOnVirtualChannelSignals[singnalID].Calculate();
                }
            }

        }

        /// <summary>
        /// Looks in the channel signals first and then the net-feed signals; returns null when the
        /// ID is in neither.
        /// </summary>
        public ICycleSignal GetCycleSignal(SignalIdentifier signalID)
        {
            ICycleSignal signal;
            if (_virtualChannelSignals.TryGetValue(signalID, out signal) ||
                _netFeedSignalBasedOnVirtualChannelSignals.TryGetValue(signalID, out signal))
                return signal;
            return null;
        }

        /// <summary>
        /// Releases the group's cycle data and each channel signal's sample buffer; entries that
        /// are not SignalClassABase are skipped.
        /// </summary>
        public void FreeAllSamplesInterval()
        {
            _groupOfSignalCycles.FreeCycleData();

            foreach (var signal in _virtualChannelSignals.Values)
            {
                var xcp = signal as SignalClassABase;
                if (xcp != null)
                    xcp.FreeSampleInterval();
            }
        }

        /// <summary>
        /// Throws NotSupportedException for a net-feed signal that is not three-phase, and a
        /// general Exception for an unknown ID.
        /// </summary>
        public double GetSignalNominal(SignalIdentifier signalID)
        {
            ICycleSignal signal;
            if (_virtualChannelSignals.TryGetValue(signalID, out signal))
            {
                return (signal as SignalClassABase).Nominal;
            }
            else if (_netFeedSignalBasedOnVirtualChannelSignals.TryGetValue(signalID, out signal))
            {
                var ph = (signalID as NetFeedSignalIdentifier).Phase;
                if (ph == PhaseMeasurementEnum.THREE_PHASE_VOLTAGE || ph == PhaseMeasurementEnum.THREE_PHASE_CURRENT)
                {
                    return (signal as SignalClassATriple).Nominal;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }

            throw new Exception("cant find signal");

        }


        #region private methods
        private void InitSignals(HashSet<SignalIdentifier> virtualChannelsSignals, HashSet<SignalIdentifier> netFeedBasedOnVirtualChannelSignals,
                uint? freqChannel, Dictionary<SignalIdentifier, CalculateParameters> parametersPerSignal)
        {
            // A null frequency channel leaves any earlier value in place.
            if (freqChannel != null)
                _freqChannel = freqChannel;

            foreach (SignalIdentifier config in virtualChannelsSignals)
            {
                bool isDataSignal = false;
                var signal = config as ChannelSignalIdentifiear;
                // A channel counts as a data signal when the first item of its channel tuple is
                // listed in _currentChannels.
                if (signal != null && _currentChannels.Contains(signal.Channel.Item1))
                    isDataSignal = true;
                // pass if it is data signal (not harmonic signal)
                InitVirtualChannelSignal(config, new SignalClassABase(_frequencyNominal, isDataSignal));
            }

            foreach (SignalIdentifier signal in netFeedBasedOnVirtualChannelSignals)
            {
                var sID = signal as NetFeedSignalIdentifier;
                var feeder = sID.FeederID;
                switch (sID.Phase)
                {
                    case PhaseMeasurementEnum.THREE_PHASE_VOLTAGE:
                        // Feeder 0 defaults to DELTA without a lookup. Any other feeder must be in
                        // _topologyCollection, or the indexer throws KeyNotFoundException.
                        var top = TopologyEnum.DELTA;
                        if (feeder != 0)
                            top = _topologyCollection[feeder];

                        // Star, IdStar and Open create a triple without phases, which calculates
                        // to zeros. Topologies not listed create no triple at all.
                        switch (top)
                        {
                            case TopologyEnum.Star:
                            case TopologyEnum.IdStar:
                            case TopologyEnum.Open:
                                InitNetFeedSignalBasedOnVirtualChannelSignal(signal, new SignalClassATriple(top, true));
                                break;
                            case TopologyEnum.DELTA:
                            case TopologyEnum.ThreeWire:
                                // Expects an entry in _virtualSignalsInfo with at least three
                                // needed signals, in L1, L2, L3 order.
                                var prms = _virtualSignalsInfo[signal];
                                var l1 = prms.NeededSignalsToBuildVirtualSignal[0];
                                var l2 = prms.NeededSignalsToBuildVirtualSignal[1];
                                var l3 = prms.NeededSignalsToBuildVirtualSignal[2];

                                // The phases are looked up among the signals already created
                                // above, so the channel loop must run first. An ID found nowhere
                                // gives null, and the triple then throws when it calculates.
                                var vl1 = GetSignal(l1);
                                var vl2 = GetSignal(l2);
                                var vl3 = GetSignal(l3);

                                InitNetFeedSignalBasedOnVirtualChannelSignal(signal, new SignalClassATriple(vl1, vl2, vl3, top, true));
                                break;
                        }
                        break;
                    case PhaseMeasurementEnum.THREE_PHASE_CURRENT:
                        // The current branch has no feeder-0 default, so the feeder must always be
                        // in _topologyCollection.
                        var topc = _topologyCollection[feeder];
                        switch (topc)
                        {
                            case TopologyEnum.Star:
                            case TopologyEnum.IdStar:
                            case TopologyEnum.Open:
                                InitNetFeedSignalBasedOnVirtualChannelSignal(signal, new SignalClassATriple(topc, false));
                                break;
                            case TopologyEnum.DELTA:
                            case TopologyEnum.ThreeWire:
                                var prms = _virtualSignalsInfo[signal];
                                var l1 = prms.NeededSignalsToBuildVirtualSignal[0];
                                var l2 = prms.NeededSignalsToBuildVirtualSignal[1];
                                var l3 = prms.NeededSignalsToBuildVirtualSignal[2];

                                var vl1 = GetSignal(l1);
                                var vl2 = GetSignal(l2);
                                var vl3 = GetSignal(l3);

                                InitNetFeedSignalBasedOnVirtualChannelSignal(signal, new SignalClassATriple(vl1, vl2, vl3, topc, false));
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Rejects duplicate IDs with an exception instead of overwriting the signal already
        /// registered.
        /// </summary>
        private void InitVirtualChannelSignal(SignalIdentifier config, ICycleSignal signal)
        {
            if (_virtualChannelSignals.ContainsKey(config))
                throw new Exception("The channel already exists in the collection.");

            _virtualChannelSignals.Add(config, signal);
        }

        private void InitNetFeedSignalBasedOnVirtualChannelSignal(SignalIdentifier electricalConfig, ICycleSignal signal)
        {
            if (_netFeedSignalBasedOnVirtualChannelSignals.ContainsKey(electricalConfig))
                throw new Exception("The channel already exists in the collection.");

            _netFeedSignalBasedOnVirtualChannelSignals.Add(electricalConfig, signal);
        }

        /// <summary>
        /// Each parameter set goes to the channel signal with that key, otherwise to the net-feed
        /// signal. A key matching neither throws, unless it names the frequency channel; for
        /// example, with _freqChannel 7, any channel ID whose first item is 7 is skipped.
        /// </summary>
        private void InitParametersInSignals(Dictionary<SignalIdentifier, CalculateParameters> parametersPerSignal)
        {
            foreach (var signalChannelConfigPerCalcPrams in parametersPerSignal)
            {
                if (_virtualChannelSignals.ContainsKey(signalChannelConfigPerCalcPrams.Key))
                {
                    _virtualChannelSignals[signalChannelConfigPerCalcPrams.Key].CheckParameters(signalChannelConfigPerCalcPrams.Value);
                    continue;
                }
                if (_netFeedSignalBasedOnVirtualChannelSignals.ContainsKey(signalChannelConfigPerCalcPrams.Key))
                {
                    _netFeedSignalBasedOnVirtualChannelSignals[signalChannelConfigPerCalcPrams.Key].CheckParameters(signalChannelConfigPerCalcPrams.Value);
                    continue;
                }
                bool isFreqChannel = false;
                var x = signalChannelConfigPerCalcPrams.Key as ChannelSignalIdentifiear;
                if ((_freqChannel != null) && (x != null) && (x.Channel.Item1 == _freqChannel.Value))
                    isFreqChannel = true;
                if (!isFreqChannel)
                    throw new Exception("Con't find channel data for channel. Need to build it first.");
            }
        }


        /// <summary>
        /// Net-feed entries are triples, not SignalClassABase, so the second lookup yields null for
        /// them.
        /// </summary>
        private SignalClassABase GetSignal(SignalIdentifier signalID)
        {
            if (_virtualChannelSignals.ContainsKey(signalID))
                return _virtualChannelSignals[signalID] as SignalClassABase;
            if (_netFeedSignalBasedOnVirtualChannelSignals.ContainsKey(signalID))
                return _netFeedSignalBasedOnVirtualChannelSignals[signalID] as SignalClassABase;
            return null;
        }

        /// <summary>
        /// Resamples one channel signal from the cycle group through the sampler chosen by
        /// UseIntelMKL. It passes a clone of the ID, so the key in _virtualChannelSignals is not
        /// the object handed to the sampler.
        /// </summary>
        private void BuildVirtualChannelSignal(SignalIdentifier classASignalID)
        {
            float[] fundamentalInterval = null;
            float[] intervalValues;
            float fundCorFactor = float.NaN;
            float fundPhasor = float.NaN;
            long[] timeVector;

            var signal = classASignalID.Clone();
            if (FENROBEXGlobalConfigurations.Instance.UseIntelMKL)
            {
                // Only the first call passes true and writes the time vector into _timeVector.
                // Later calls receive theirs in a local that is dropped, so every signal gets the
                // first signal's time vector.
                if (_timeVector == null)
                    SampleGroup.SampleIntelQuickBuild(_groupOfSignalCycles, signal, _numberOfPoints, _maximumFrequency, true, out intervalValues, out _timeVector, out fundCorFactor, out fundPhasor);
                else
                    SampleGroup.SampleIntelQuickBuild(_groupOfSignalCycles, signal, _numberOfPoints, _maximumFrequency, false, out intervalValues, out timeVector, out fundCorFactor, out fundPhasor);
            }
            else
            {
                if (_timeVector == null)
                    SampleGroup.BasicSampleIntel(_groupOfSignalCycles, signal, _numberOfPoints, _maximumFrequency, true, out intervalValues, out _timeVector, out fundCorFactor, out fundPhasor);
                else
                    SampleGroup.BasicSampleIntel(_groupOfSignalCycles, signal, _numberOfPoints, _maximumFrequency, false, out intervalValues, out timeVector, out fundCorFactor, out fundPhasor);
            }

            // fundamentalInterval is still null at this point and is handed to the signal as such.
            double nominal = _groupOfSignalCycles.GetNominal(signal);
            (_virtualChannelSignals[classASignalID] as SignalClassABase).InitiateData(intervalValues, fundamentalInterval, fundCorFactor,
                fundPhasor, _timeVector, nominal, _groupStartTime, _groupEndTime);
        }

        private void BuildFreqSignal()
        {
        }

        private float[] GetBaseSignalSampleVector(SignalIdentifier electricalConig)
        {
            return (_virtualChannelSignals[electricalConig] as SignalClassABase).SampleInterval;
        }
        #endregion

        #region HarmonicsMethods

        /// <summary>
        /// Transforms the samples with IntelFFT and scales every output value by √2/1024. The first
        /// FFT value goes to index 0 and the last to index 1; each value k from 1 up to length-2
        /// moves to index k+1. A 1024-point transform fills the array exactly, while a longer one
        /// would index past its end.
        /// </summary>
        public float[] GetHarmonics(float[] sampleVector)
        {
            float[] samples = new float[DEFAULT_NUMBER_OF_SAMPLES];
            float c = (float)Math.Sqrt(2) / samples.Length;

            Stopwatch ss = new Stopwatch();
            ss.Start();
            sampleVector = IntelFFT.Instance.FFT(sampleVector);
            samples[0] = (float)sampleVector[0] * c;
            samples[1] = (float)sampleVector[sampleVector.Length - 1] * c;
            for (int i = 1; i < sampleVector.Length - 1; i += 2)
            {
                samples[i + 1] = (float)sampleVector[i] * c;
                samples[i + 2] = (float)sampleVector[i + 1] * c;
            }
            ss.Stop();

            return samples;
        }

        #endregion

        #region PhasorMethods

        /// <summary>
        /// Builds a map from each feeder ID to the fundamental angle of its reference channel. The
        /// reference ID built from the tuple must be a key in _virtualChannelSignals, or the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<uint, double> GetFundamentalAngle()
        {
            // the fund angle of every feeder is relative to its reference channel
            Dictionary<uint, double> fundamentalAngles = new Dictionary<uint, double>();
            foreach (var item in _feederToReferenceChannelNeededFundamentalAngle)
            {
                SignalIdentifier refSignalID = new ChannelSignalIdentifiear(item.Value, false);
                CalcFundamentalAngle(ref fundamentalAngles, item.Key, _virtualChannelSignals[refSignalID]);
            }
            return fundamentalAngles;
        }

        /// <summary>
        /// Calculates the angle on the reference signal itself before reading it. Adding a feeder
        /// ID twice would throw, but the source dictionary's keys are unique.
        /// </summary>
        private void CalcFundamentalAngle(ref Dictionary<uint, double> fundamentalAngles, uint feederID, ICycleSignal signal)
        {
            var fundSignal = signal as SignalClassABase;
            fundSignal.CalculateFundamentalAngle();
            fundamentalAngles.Add(feederID, fundSignal.FundamentalAngle);
        }

        #endregion
    }
}
