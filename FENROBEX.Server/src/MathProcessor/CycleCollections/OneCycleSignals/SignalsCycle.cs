/*
 * Holds every signal computed for one measurement cycle window, running from the start tick to the
 * start tick plus the duration, with each kind of signal kept in its own dictionary. Physical
 * channels are keyed by channel number and unit guid, and there is a single frequency signal,
 * full-cycle virtual, power and triple maps, and four half-cycle maps. Callers fill the collection
 * through the Add methods and then call Calculate, which runs Calculate on each stored signal.
 * Lookups go through GetSignal, which throws, or TryGetSignal, which returns false; both search
 * the maps in a fixed order chosen by IsHalfCycle.
 * RemoveSignalsOfHalfCycleThatNotExistsInNewDataObject prunes half-cycle entries that are missing
 * from a new identifier list.
 */
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals
{
    /// <summary>
    /// Collection of one cycle signals (if calculated signal is less that one cycle (duration of the cycle) than we create one cycle with that values).
    /// </summary>
    public class SignalsCycle
    {
        //first calculated signal (it's fundamental frequency signal)
        SignalCycleFrequency _freqSignal;

        //Collection of physical cycles of one signal
        //item tuple store channel number and physical unit
        Dictionary<Tuple<uint, Guid>, PhysicalCycleSignal> _physicalChannels;

        /// <summary>
        /// Each entry wraps the virtual channel that GetSignal and TryGetSignal hand out through
        /// SignalCycleWithFreq.SignalCycleVirtualChannel. In the full-cycle branch this map is
        /// searched first.
        /// </summary>
        Dictionary<SignalIdentifier, SignalCycleVirtualChannelWithFreqAndTime> _simpleVirtualSignals;
        /// <summary>
        /// Searched second in the full-cycle branch, after the simple virtual map.
        /// </summary>
        Dictionary<SignalIdentifier, SignalCyclePower> _powerSingleSignals;

        /// <summary>
        /// Searched last among the computed full-cycle maps, after the triple voltage/current map
        /// and before the physical channels.
        /// </summary>
        Dictionary<SignalIdentifier, SignalCyclePowerTriple> _powerTripleSignals;

        /// <summary>
        /// Searched third in the full-cycle branch, between the power single map and the power
        /// triple map.
        /// </summary>
        Dictionary<SignalIdentifier, SignalCycleTriple> _tripleVoltageCurrentSignals;

        /// <summary>
        /// Last stop of GetSignal's half-cycle branch for non-channel identifiers. It is read
        /// through the indexer there, so a missing key throws KeyNotFoundException.
        /// </summary>
        Dictionary<SignalIdentifier, SignalHalfCycleTriple> _halfCycleTripleVoltageCurrentSignals;
        /// <summary>
        /// In both lookup methods, half-cycle channel identifiers are resolved only against this
        /// map. GetSignal checks the frequency channel first.
        /// </summary>
        Dictionary<SignalIdentifier, SignalHalfCycle> _halfCycleVoltageCurrentSignals;

        /// <summary>
        /// For non-channel half-cycle identifiers, this map is searched before the half-cycle power
        /// triple map.
        /// </summary>
        Dictionary<SignalIdentifier, SignalHalfCyclePower> _halfCyclePowerSignals;
        Dictionary<SignalIdentifier, SignalHalfCyclePowerTriple> _halfCyclePowerTripleSignals;

        /// <summary>
        /// Nominal frequency given at construction and only exposed read-only through
        /// FrequencyNominal.
        /// </summary>
        BaseFrequencyEnum _frequencyNominal;

        /// <summary>
        /// Key of the frequency channel. Both AddPhysicalSignalCycle overloads set it, so the
        /// latest call wins. Tuple equality compares the item values, so a lookup matches by
        /// channel number and guid rather than by reference.
        /// </summary>
        Tuple<uint, Guid> _freqChannel;

        /// <summary>
        /// Only the frequency overload of AddPhysicalSignalCycle sets this to true. The
        /// physical-channel overload records _freqChannel but leaves this flag alone, so Calculate
        /// skips _freqSignal in that case.
        /// </summary>
        bool _isExistsFreqChannel;

        //Internal cycle frequency (if frequency channel don't exists)
        double _frequency;

        /// <summary>
        /// _endTime is always derived as _startTime + _duration, both in the constructor and in the
        /// StartTime setter.
        /// </summary>
        long _startTime;
        long _endTime;
        long _duration;
        /// <summary>
        /// Duration in seconds is stored as given and is not checked against the tick duration.
        /// </summary>
        double _durationInSecodes;
        /// <summary>
        /// Set by callers through CalcOnlyHalfCycleSignals; starts false.
        /// </summary>
        bool _calcOnlyHalfCycleSignals;

        bool _isLastCycleInLastDataObject;

        /// <summary>
        /// Example: startTime = 1,000,000 ticks and currCycleDurationTicks = 200,000 (20 ms at 1e7
        /// ticks per second) give _endTime = 1,200,000. All maps start empty.
        /// </summary>
        public SignalsCycle(long startTime, long currCycleDurationTicks, double currDurationInSec, double frequency, BaseFrequencyEnum frequencyNominal, bool isLastCycleInLastDataObject)
        {
            _startTime = startTime;
            _frequency = frequency;
            _frequencyNominal = frequencyNominal;
            _durationInSecodes = currDurationInSec;
            _duration = currCycleDurationTicks;
            _endTime = startTime + _duration;

            // Stays null until the frequency overload of AddPhysicalSignalCycle runs, so
            // FrequencyCycleSignal returns null before then.
            _freqSignal = null;

            _physicalChannels = new Dictionary<Tuple<uint, Guid>, PhysicalCycleSignal>();
            _simpleVirtualSignals = new Dictionary<SignalIdentifier, SignalCycleVirtualChannelWithFreqAndTime>();
            _powerSingleSignals = new Dictionary<SignalIdentifier, SignalCyclePower>();
            _powerTripleSignals = new Dictionary<SignalIdentifier, SignalCyclePowerTriple>();
            _tripleVoltageCurrentSignals = new Dictionary<SignalIdentifier, SignalCycleTriple>();

            _halfCycleTripleVoltageCurrentSignals = new Dictionary<SignalIdentifier, SignalHalfCycleTriple>();
            _halfCycleVoltageCurrentSignals = new Dictionary<SignalIdentifier, SignalHalfCycle>();
            _halfCyclePowerSignals = new Dictionary<SignalIdentifier, SignalHalfCyclePower>();
            _halfCyclePowerTripleSignals = new Dictionary<SignalIdentifier, SignalHalfCyclePowerTriple>();

            _isExistsFreqChannel = false;
            _calcOnlyHalfCycleSignals = false;

            _isLastCycleInLastDataObject = isLastCycleInLastDataObject;
        }

        #region Getters

        /// <summary>
        /// These getters return the live dictionary instances, so a caller's changes go straight
        /// into this cycle's data.
        /// </summary>
        public Dictionary<SignalIdentifier, SignalCycleVirtualChannelWithFreqAndTime> SimpleVirtualSignals { get { return _simpleVirtualSignals; } }
        public bool CalcOnlyHalfCycleSignals { get => _calcOnlyHalfCycleSignals; set => _calcOnlyHalfCycleSignals = value; }

        public Dictionary<SignalIdentifier, SignalHalfCycleTriple> HalfCycleTripleSignals { get { return _halfCycleTripleVoltageCurrentSignals; } }
        public Dictionary<SignalIdentifier, SignalHalfCycle> HalfCycleVoltageCurrentSignals { get { return _halfCycleVoltageCurrentSignals; } }

        public Dictionary<SignalIdentifier, SignalHalfCyclePower> HalfCyclePowerSignals { get { return _halfCyclePowerSignals; } }
        public Dictionary<SignalIdentifier, SignalHalfCyclePowerTriple> HalfCyclePowerTripleSignals { get { return _halfCyclePowerTripleSignals; } }

        //timestamp data in tics (1 s=1e7 ticks)
        public long StartTime
        {
            get { return _startTime; }
            set
            {
                // The end is recomputed from the new start and the unchanged duration. Moving the
                // start by +200,000 ticks moves the end by +200,000 too. Virtual signals added
                // earlier already received the old window through InitTimes, and this setter does
                // not call it again.
                _startTime = value;
                _endTime = StartTime + _duration;
            }
        }

        public long EndTime { get { return _endTime; } }
        //Start time as date time version of start time
        public PQZDateTime StartTimeDT { get { return new PQZDateTime(_startTime); } }
        /// <summary>
        /// Each read of StartTimeDT or EndTimeDT builds a new PQZDateTime from the current tick
        /// value.
        /// </summary>
        public PQZDateTime EndTimeDT { get { return new PQZDateTime(_endTime); } }
        //Duration of current cycle in tics (1s=1e7 ticks)
        public long Duration { get { return _duration; } }

        public double DurationInSeconds { get { return _durationInSecodes; } }

        //frequency of the current cycle
        //This frequency value is only till the frequency value isn't archived in the freq signal.
        public double Frequency { get { return _frequency; } }

        //FrequencyCycleSignal (raw data channel)
        //It is needeed if we need to process frequency signal (store it and write into csv/mdb) but cannot process.
        public SignalCycleFrequency FrequencyCycleSignal { get { return _freqSignal; } }

        /// <summary>
        /// Nominal base frequency as passed to the constructor.
        /// </summary>
        public BaseFrequencyEnum FrequencyNominal { get { return _frequencyNominal; } }

        #endregion

        #region Methods

        /// <summary>
        /// Add RawCycle into the collection of signals of on cycle
        /// </summary>
        /// <param name="freqChannel"></param>
        /// <param name="cycleData"></param>
        public void AddPhysicalSignalCycle(Tuple<uint, Guid> freqChannel, SignalCycleFrequency cycleData)
        {
            // Replaces any earlier frequency signal and marks it for calculation in Calculate.
            _freqSignal = cycleData;
            _freqChannel = freqChannel;
            _isExistsFreqChannel = true;
        }

        /// <summary>
        /// Add RawCycle into the collection of signals of on cycle
        /// </summary>
        /// <param name="cycleData"></param>
        public void AddPhysicalSignalCycle(Tuple<uint, Guid> channelID, PhysicalCycleSignal cycleData, Tuple<uint, Guid> freqChannel)
        {
            // Dictionary.Add throws ArgumentException if this channel key is already present, so
            // each channel can be added only once per cycle.
            _physicalChannels.Add(channelID, cycleData);
            // Recording the frequency channel lets both lookup methods fall back to _freqSignal
            // for a channel key that is not in _physicalChannels.
            _freqChannel = freqChannel;
        }

        public void AddSimpleVirtualSignal(SignalIdentifier signalConfig, SignalCycleVirtualChannelWithFreqAndTime cycleData)
        {
            // The window is taken from the current _startTime and _endTime, so StartTime must
            // already hold its final value before virtual signals are added.
            cycleData.InitTimes(_startTime, _endTime);
            _simpleVirtualSignals.Add(signalConfig, cycleData);
        }

        public void AddPowerSingleSignal(SignalIdentifier signalConfig, SignalCyclePower cycleData)
        {
            // Like the other Add methods, this throws ArgumentException on a duplicate key in its
            // own map. No method here checks the other maps, so an identifier present in several
            // maps resolves to whichever map GetSignal searches first.
            _powerSingleSignals.Add(signalConfig, cycleData);
        }

        public void AddPowerTripleSignal(SignalIdentifier signalConfig, SignalCyclePowerTriple cycleData)
        {
            _powerTripleSignals.Add(signalConfig, cycleData);
        }

        public void AddTripleVoltageCurrentSignal(SignalIdentifier signalConfig, SignalCycleTriple cycleData)
        {
            _tripleVoltageCurrentSignals.Add(signalConfig, cycleData);
        }

        public void AddHalfCycleTripleSignal(SignalIdentifier signalConfig, SignalHalfCycleTriple cycleData)
        {
            _halfCycleTripleVoltageCurrentSignals.Add(signalConfig, cycleData);
        }

        public void AddHalfCycleSingleSignal(SignalIdentifier signalConfig, SignalHalfCycle cycleData)
        {
            _halfCycleVoltageCurrentSignals.Add(signalConfig, cycleData);
        }

        public void AddHalfCyclePowerSignal(SignalIdentifier signalConfig, SignalHalfCyclePower cycleData)
        {
            _halfCyclePowerSignals.Add(signalConfig, cycleData);
        }

        public void AddHalfCyclePowerTripleSignal(SignalIdentifier signalConfig, SignalHalfCyclePowerTriple cycleData)
        {
            _halfCyclePowerTripleSignals.Add(signalConfig, cycleData);
        }

        /// <summary>
        /// Get RawCycle based on the given signal identifier type.
        /// </summary>
        /// <param name="signalIdentifier"></param>
        /// <returns></returns>
        public ICycleSignal GetSignal(SignalIdentifier signalIdentifier)
        {
            // IsHalfCycle decides which family of maps is searched. Full-cycle and half-cycle
            // lookups never cross into each other's maps.
            if (signalIdentifier.IsHalfCycle)
            {
                // The as cast yields null for identifiers that are not channel identifiers, and
                // those fall through to the power and triple maps.
                var channelID = signalIdentifier as ChannelSignalIdentifiear;
                if (channelID != null)
                {
                    // The frequency channel is tested before the half-cycle single map, so it wins
                    // even if that map also holds the key. Otherwise the indexer throws
                    // KeyNotFoundException when the key is missing.
                    if (channelID.Channel.Equals(_freqChannel))
                        return _freqSignal;
                    else
                    {
                        return _halfCycleVoltageCurrentSignals[signalIdentifier];
                    }

                }
                // For non-channel half-cycle identifiers, the search order is half-cycle power,
                // then half-cycle power triple, then the half-cycle triple indexer.
                var halfCyclePowerSignalConfig = signalIdentifier;
                SignalHalfCyclePower halfCyclePowerChannel;
                if (_halfCyclePowerSignals.TryGetValue(halfCyclePowerSignalConfig, out halfCyclePowerChannel))
                {
                    return halfCyclePowerChannel;
                }

                SignalHalfCyclePowerTriple halfCyclePowerTripleChannel;
                if (_halfCyclePowerTripleSignals.TryGetValue(halfCyclePowerSignalConfig, out halfCyclePowerTripleChannel))
                {
                    return halfCyclePowerTripleChannel;
                }

                return _halfCycleTripleVoltageCurrentSignals[signalIdentifier];
            }
            else
            {
                SignalCycleVirtualChannelWithFreqAndTime simpleVirtualSignal;

                // Full-cycle search order is simple virtual, power single, triple voltage/current,
                // power triple, then physical channel, then the frequency channel. A channel
                // identifier for the frequency channel that is absent from _physicalChannels
                // therefore returns _freqSignal.
                if (_simpleVirtualSignals.TryGetValue(signalIdentifier, out simpleVirtualSignal))
                {
                    // Returns the inner virtual channel, two levels below the stored wrapper.
                    // GetSimpleVirtualSignal returns the level in between.
                    return simpleVirtualSignal.SignalCycleWithFreq.SignalCycleVirtualChannel;
                }

                var powerSingle = signalIdentifier;
                SignalCyclePower powerSingleChannel;
                if (_powerSingleSignals.TryGetValue(powerSingle, out powerSingleChannel))
                {
                    return powerSingleChannel;
                }
                var tripleVoltage = signalIdentifier;
                SignalCycleTriple tripleVoltageCurrentSignal;
                if (_tripleVoltageCurrentSignals.TryGetValue(tripleVoltage, out tripleVoltageCurrentSignal))
                {
                    return tripleVoltageCurrentSignal;
                }
                SignalCyclePowerTriple powerTripleChannel;
                if (_powerTripleSignals.TryGetValue(signalIdentifier, out powerTripleChannel))
                {
                    return powerTripleChannel;
                }
                // Only channel identifiers can reach physical or frequency data. Any other
                // identifier that matched none of the maps above ends in the "Can't find signal"
                // exception.
                var channellSignalIdentifiear = signalIdentifier as ChannelSignalIdentifiear;
                if (channellSignalIdentifiear != null)
                {
                    var channelID = channellSignalIdentifiear.Channel;
                    PhysicalCycleSignal physicalChannel;
                    if (_physicalChannels.TryGetValue(channelID, out physicalChannel))
                    {
                        return physicalChannel;
                    }
                    else
                    {
                        if (channelID.Equals(_freqChannel))
                            return _freqSignal;
                        // Reached when the channel is neither a stored physical channel nor the
                        // frequency channel.
                        throw new Exception("Can't find channel data for channel-" + channelID?.ToString());
                    }
                }
                throw new Exception("Can't find signal");
            }
        }


        public SignalCycleVirtualChannelWithFreq GetSimpleVirtualSignal(SignalIdentifier signalConfig)
        {
            // The indexer throws KeyNotFoundException when the identifier was never added through
            // AddSimpleVirtualSignal.
            return _simpleVirtualSignals[signalConfig].SignalCycleWithFreq;
        }

        public SignalHalfCycleTriple GetHalfCycleTripleVoltageCurrentSignal(SignalIdentifier signalConfig)
        {
            // Direct indexer lookups like this one throw KeyNotFoundException when the key is
            // missing. Unlike GetSignal, they do no routing by identifier type.
            return _halfCycleTripleVoltageCurrentSignals[signalConfig];
        }

        public SignalHalfCycle GetHalfCycleVoltageCurrentSignal(SignalIdentifier signalConfig)
        {
            return _halfCycleVoltageCurrentSignals[signalConfig];
        }

        /// <summary>
        /// Reads only the physical map. The frequency channel is not consulted, and a channel that
        /// is not stored throws KeyNotFoundException from the indexer.
        /// </summary>
        public SignalCycleData GetSignalCycleData(SignalIdentifier signalID)
        {
            var channelID = signalID as ChannelSignalIdentifiear;
            if (channelID != null)
            {
                return _physicalChannels[channelID.Channel].CycleData;
            }
            throw new Exception("Con't find channel data. Need to build it first.");
        }

        /// <summary>
        /// Non-throwing counterpart of GetSignal. Unlike GetSignal, the half-cycle branch never
        /// checks the frequency channel. A half-cycle channel
        /// identifier that is missing from the single map returns false without trying the triple
        /// map.
        /// </summary>
        public bool TryGetSignal(SignalIdentifier signalIdentifier, out ICycleSignal signal)
        {
            // Every path that returns false leaves signal as null.
            signal = null;
            PhysicalCycleSignal physicalChannel;

            if (signalIdentifier.IsHalfCycle)
            {
                var chanelSINGLE = signalIdentifier as ChannelSignalIdentifiear;
                if (chanelSINGLE != null)
                {
                    SignalHalfCycle halfCycle;
                    if (_halfCycleVoltageCurrentSignals.TryGetValue(signalIdentifier, out halfCycle))
                    {
                        signal = halfCycle;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                // Same order as GetSignal for non-channel half-cycle identifiers, but a final miss
                // in the triple map returns false instead of throwing.
                SignalHalfCyclePower halfCyclePowerChannel;
                if (_halfCyclePowerSignals.TryGetValue(signalIdentifier, out halfCyclePowerChannel))
                {
                    signal = halfCyclePowerChannel;
                    return true;
                }
                SignalHalfCyclePowerTriple halfCyclePowerTripleChannel;
                if (_halfCyclePowerTripleSignals.TryGetValue(signalIdentifier, out halfCyclePowerTripleChannel))
                {
                    signal = halfCyclePowerTripleChannel;
                    return true;
                }
                SignalHalfCycleTriple halfCycleTripleSignal;
                if (_halfCycleTripleVoltageCurrentSignals.TryGetValue(signalIdentifier, out halfCycleTripleSignal))
                {
                    signal = halfCycleTripleSignal;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Same full-cycle search order as GetSignal, ending with the physical map and then
                // the frequency channel.
                SignalCycleVirtualChannelWithFreqAndTime simpleVirtualSignal;
                if (_simpleVirtualSignals.TryGetValue(signalIdentifier, out simpleVirtualSignal))
                {
                    signal = simpleVirtualSignal.SignalCycleWithFreq.SignalCycleVirtualChannel;
                    return true;
                }
                SignalCyclePower powerSingleChannel;
                if (_powerSingleSignals.TryGetValue(signalIdentifier, out powerSingleChannel))
                {
                    signal = powerSingleChannel;
                    return true;
                }
                SignalCycleTriple tripleSignal;
                if (_tripleVoltageCurrentSignals.TryGetValue(signalIdentifier, out tripleSignal))
                {
                    signal = tripleSignal;
                    return true;
                }
                SignalCyclePowerTriple powerTripleChannel;
                if (_powerTripleSignals.TryGetValue(signalIdentifier, out powerTripleChannel))
                {
                    signal = powerTripleChannel;
                    return true;
                }



                var channellSignalIdentifiear = signalIdentifier as ChannelSignalIdentifiear;
                if (channellSignalIdentifiear != null)
                {
                    var channelID = channellSignalIdentifiear.Channel;
                    if (_physicalChannels.TryGetValue(channelID, out physicalChannel))
                    {
                        signal = physicalChannel;
                        return true;
                    }
                    else
                    {
                        // Frequency fallback mirrors GetSignal. Only an exact key match with the
                        // recorded frequency channel succeeds.
                        if (channelID.Equals(_freqChannel))
                        {
                            signal = _freqSignal;
                            return true;
                        }
                        return false;
                    }
                }
                // Non-channel identifiers that are not found in any computed full-cycle map end
                // here.
                return false;
            }
        }

        public bool TryGetHalfCycleVoltageCurrentSignal(SignalIdentifier signalConfig, out SignalHalfCycle signal)
        {
            // These TryGet helpers look at a single map each and never fall back to other maps or
            // to the frequency channel.
            return _halfCycleVoltageCurrentSignals.TryGetValue(signalConfig, out signal);
        }

        public bool TryGetHalfCycleTripleVoltageCurrentSignal(SignalIdentifier signalConfig, out SignalHalfCycleTriple signal)
        {
            return _halfCycleTripleVoltageCurrentSignals.TryGetValue(signalConfig, out signal);
        }

        public bool TryGetHalfCyclePowerSignal(SignalIdentifier signalConfig, out SignalHalfCyclePower signal)
        {
            return _halfCyclePowerSignals.TryGetValue(signalConfig, out signal);
        }

        public bool TryGetHalfCyclePowerTripleSignal(SignalIdentifier signalConfig, out SignalHalfCyclePowerTriple signal)
        {
            return _halfCyclePowerTripleSignals.TryGetValue(signalConfig, out signal);
        }

        /// <summary>
        /// Meant to run after all Add calls for this cycle. Order: frequency signal, simple
        /// virtual, power single, power triple, triple voltage/current, half-cycle single,
        /// half-cycle triple, half-cycle power, half-cycle power triple. The physical channel map
        /// is not calculated here.
        /// </summary>
        public void Calculate()
        {
            //Force calculation of private variables after all values are in SignalsCycle!
            if (_isExistsFreqChannel)
            {
                // Guarded by _isExistsFreqChannel, so this runs only after the frequency overload
                // of AddPhysicalSignalCycle has stored a signal.
                _freqSignal.Calculate();
            }

            foreach (var short_timeVirtualChannel in _simpleVirtualSignals.Values)
            {
                // Calculates the innermost virtual channel, the same object that GetSignal returns
                // for this identifier.
                short_timeVirtualChannel.SignalCycleWithFreq.SignalCycleVirtualChannel.Calculate();
            }

            // Calculate is reached through ICycleSignal. The cast makes the call resolve to the
            // interface member whether it is implemented implicitly or explicitly.
            foreach (var powerSignal in _powerSingleSignals.Values)
            {
                ((ICycleSignal)powerSignal).Calculate();
            }
            foreach (var powerSignal in _powerTripleSignals.Values)
            {
                ((ICycleSignal)powerSignal).Calculate();
            }
            foreach (var triple_VoltageCurrent in _tripleVoltageCurrentSignals.Values)
            {
                ((ICycleSignal)triple_VoltageCurrent).Calculate();
            }

            // The half-cycle maps are calculated after all full-cycle maps.
            foreach (var halfCycleVoltageCurrentSignal in _halfCycleVoltageCurrentSignals.Values)
            {
                ((ICycleSignal)halfCycleVoltageCurrentSignal).Calculate();
            }
            foreach (var halfCycleTripleSignal in _halfCycleTripleVoltageCurrentSignals.Values)
            {
                ((ICycleSignal)halfCycleTripleSignal).Calculate();
            }

            foreach (var signal in _halfCyclePowerSignals.Values)
            {
                ((ICycleSignal)signal).Calculate();
            }
            foreach (var signal in _halfCyclePowerTripleSignals.Values)
            {
                ((ICycleSignal)signal).Calculate();
            }
        }

        /// <summary>
        /// Keeps only half-cycle entries whose identifier appears in halfCycleSignals. Full-cycle
        /// maps and physical channels are untouched. Example: list {A}, single map {A, B}, power
        /// map {C} gives toRemove {B, C}, leaving the single map with {A} and the power map empty.
        /// </summary>
        internal void RemoveSignalsOfHalfCycleThatNotExistsInNewDataObject(IEnumerable<SignalIdentifier> halfCycleSignals)
        {
            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            HashSet<SignalIdentifier> toRemove = new HashSet<SignalIdentifier>();

            foreach (var signal in _halfCycleVoltageCurrentSignals)
            {
                // Contains on an IEnumerable may scan the sequence for each key, so the cost grows
                // with the list length times the map sizes.
                if (!halfCycleSignals.Contains(signal.Key))
                {
                    toRemove.Add(signal.Key);
                }
            }

            foreach (var signal in _halfCyclePowerSignals)
            {
                if (!halfCycleSignals.Contains(signal.Key))
                {
                    toRemove.Add(signal.Key);
                }
            }

            // Each collected key is removed from both maps of the pair. Dictionary.Remove just
            // returns false for an absent key, so pooling the keys is harmless.
            foreach (var signal in toRemove)
            {
                _halfCycleVoltageCurrentSignals.Remove(signal);
                _halfCyclePowerSignals.Remove(signal);
            }
            // Clearing keeps the first pass's keys out of the second pass's removals. Those
            // removals would be redundant anyway, since the keys are already known to be absent
            // from the list.
            toRemove.Clear();

            // Second pass does the same for the triple voltage/current and power triple half-cycle
            // maps.
            foreach (var signal in _halfCycleTripleVoltageCurrentSignals)
            {
                if (!halfCycleSignals.Contains(signal.Key))
                {
                    toRemove.Add(signal.Key);
                }
            }

            foreach (var signal in _halfCyclePowerTripleSignals)
            {
                if (!halfCycleSignals.Contains(signal.Key))
                {
                    toRemove.Add(signal.Key);
                }
            }

            // Removes the pooled keys from both triple-style half-cycle maps. As in the first
            // pass, an absent key is simply skipped.
            foreach (var signal in toRemove)
            {
                _halfCycleTripleVoltageCurrentSignals.Remove(signal);
                _halfCyclePowerTripleSignals.Remove(signal);
            }
        }

        #endregion
    }
}
