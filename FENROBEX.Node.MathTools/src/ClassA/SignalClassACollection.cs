/*
 * Manages one measurement's Class A signal calculators. Each input channel has a cycle selector
 * that collects incoming cycles. A fetch pulls one full group from every selector, gives it to the
 * matching registered base voltage or current signal, and then advances the pair and power signals
 * built on those base signals. The Initialize methods build signals once and in dependency order:
 * base phases first, then pairs, then powers and triples. AddSignalToCalculateSignals separately
 * decides which signals each calculation stage runs. Calculate, CalculateInSuppressMode, SummUp
 * and SummUpInSuppressMode do nothing unless the last fetch set IsNextGroupValid; each stage's
 * work runs as tasks on the shared scheduler, with a wait between stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Parallel;
using Tasksss = System.Threading.Tasks.Task;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;
namespace FENROBEX.Node.MathTools.ClassA
{
  /// <summary>
  /// State carries over between calls. The selector dictionary survives InitializeCollection, the
  /// named signal fields are built once and then reused, and the per-phase validity flags are
  /// cleared at the end of every fetch, so each round starts with all flags false.
  /// </summary>
  public  class SignalClassACollection
    {
        /// <summary>
        /// Limit for every timed WaitAll: 600000 ms is 600 s. A stage that runs past it is logged
        /// as an error and then ends in an exception. Some waits below pass no limit and block
        /// until their tasks finish.
        /// </summary>
        private const int MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS = 600000;

        #region Members

        /// <summary>
        /// ResetSynchronizeGroup or AddCycle creates a selector the first time a channel is seen.
        /// SetSynchronazation and SetStrstTimeDiffrence throw for a channel that has no selector
        /// yet, so one of those two calls must come first.
        /// </summary>
        private Dictionary<BinaryParameter, CycleSelector> _SelectorsDict; //V1 V2 V3 VN I1 I2 I3 IN
        /// <summary>
        /// Receives every signal that an Initialize method creates or activates again. It is a set,
        /// so activating a signal twice leaves a single entry.
        /// </summary>
        private HashSet<ISIgnalBaseClassA> _ActivateSignals;
        /// <summary>
        /// The four calculation sets are filled only through AddSignalToCalculateSignals. They
        /// decide which signals the calculate, SummUp and flush methods touch, and in which stage,
        /// always in the order base, delta, power, triple.
        /// </summary>
        private HashSet<ISIgnalBaseClassA> _CalculateBaseSignals;
        private HashSet<ISIgnalBaseClassA> _CalculateDeltaSignals;
        private HashSet<ISIgnalBaseClassA> _CalculatePowerSignals;
        private HashSet<ISIgnalBaseClassA> _CalculateTripelSignals;

        /// <summary>
        /// Base signals indexed by the integer value of their CodeSignals code, so every registered
        /// base code must be below 11. A slot is filled only when AddSignalToPhaseDictionary
        /// registers that phase for the first time; other slots stay null.
        /// </summary>
        private SignalDataBaseClassA[] _BaseSignals;
        /// <summary>
        /// Runs parallel to _BaseSignals. A fetch task sets the slot for its phase when that phase
        /// received a group. The fetch then folds the flags of all registered phases into
        /// _IsNextGroupValid and sets each of them back to false.
        /// </summary>
        private bool[] _IsNextGroupValidArray;
        /// <summary>
        /// Registered base phase codes, in the order they were first initialised. The first entry
        /// supplies the group timing in GetGroups and the value of CurrentCycleStartTime.
        /// </summary>
        private List<CodeSignals> _CodeSignals;
        /// <summary>
        /// Every power signal made by the Initialize methods: per-phase, pair, three-phase and the
        /// single-signal variants. Both fetch methods call NextGroup on each of them after a valid
        /// round, after the pair signals.
        /// </summary>
        private HashSet<ISIgnalPowerClassA> _PowerSignals;
        /// <summary>
        /// Pair signals that each valid fetch advances with NextGroup or NextGroupNoSample. They
        /// advance after the base signals have their group and before the power signals.
        /// </summary>
        private HashSet<SignalDataDeltaClassA> _DeltaSignals;
        /// <summary>
        /// Passed to a signal only when that signal is first constructed, so InitiateTopology must
        /// run before the Initialize methods if the signals are to carry it. Calculate and
        /// CalculateInSuppressMode also read it to choose the reference for the phase angle.
        /// </summary>
        private NetworkTopology _Topology;

        /// <summary>
        /// Timing of the latest valid group, copied from a base signal. The public getters return
        /// -1 instead whenever the group is not valid.
        /// </summary>
        private long _GroupsStartTime;
        private long _GroupsEndTime;
        private double _GroupDurationInSeconds;
        private BaseFrequency _SystemFrequency;
        private bool _IsNextGroupValid;
        /// <summary>
        /// Volatile. GetGroupsWithNoSample writes it from inside scheduler tasks, and the
        /// NumOfCyclesInGroup getter reads it.
        /// </summary>
        volatile private int _NumOfCyclesInGroup;
        /// <summary>
        /// Synchronised start time of the latest fetch. It is read from a selector, not from the
        /// base signals, so a fetch sets it even when the round turns out invalid.
        /// </summary>
        private long _CurrentGroupStartTime;
        private PQTaskScheduler _Scheduler;
        private SolsaVelLog _Logger;
        /// <summary>
        /// Set from outside through the IsPhasorNeeded setter. When true, Calculate first computes
        /// a reference fundamental angle and hands it to each base and pair signal.
        /// </summary>
        private bool _IsPhasorNeeded;

        //**************************************************************************
        private SignalDataBaseClassA _V1;
        /// <summary>
        /// Each named base field is created at most once by InitializePhase. A repeated call for
        /// the same code registers the existing object again instead of replacing it.
        /// </summary>
        private SignalDataBaseClassA _V2;
        private SignalDataBaseClassA _V3;
        private SignalDataBaseClassA _VN;
        private SignalDataBaseClassA _I1;
        private SignalDataBaseClassA _I2;
        private SignalDataBaseClassA _I3;
        private SignalDataBaseClassA _IN;

        /// <summary>
        /// Each pair signal is built from two base signals and needs both to exist first. V12 is
        /// the angle reference for topologies other than Delta and Wye.
        /// </summary>
        private SignalDataDeltaClassA _V12;
        private SignalDataDeltaClassA _V23;
        private SignalDataDeltaClassA _V31;
        private SignalDataDeltaClassA _I12;
        private SignalDataDeltaClassA _I23;
        private SignalDataDeltaClassA _I31;

        /// <summary>
        /// Three-phase signals built over three base signals or three pair signals. The two
        /// WithoutAllPhases fields each wrap one given base signal instead.
        /// </summary>
        private SignalDataTripleClassA _V123;
        private SignalDataTripleClassA _I123;
        private SignalDataTripleClassA _V123Delta;
        private SignalDataTripleClassA _I123Delta;
        private SignalDataTripleClassA _V123WithoutAllPhases;
        private SignalDataTripleClassA _I123WithoutAllPhases;

        /// <summary>
        /// Each power signal pairs a voltage signal with a current signal, either per phase or per
        /// pair. P123 and P123Delta each combine three of these power signals.
        /// </summary>
        private SignalDataPowerClassA _P1;
        private SignalDataPowerClassA _P2;
        private SignalDataPowerClassA _P3;
        private SignalDataPowerClassA _PN;
        private SignalDataPowerClassA _P12;
        private SignalDataPowerClassA _P23;
        private SignalDataPowerClassA _P31;
        private SignalDataPowerTripleClassA _P123;
        private SignalDataPowerTripleClassA _P123Delta;
        private SignalDataPowerClassA _PowerWithoutAllPhases;

        /// <summary>
        /// Built from one power signal by InitializePowerAlwaysZero, and added to both the active
        /// set and the power set.
        /// </summary>
        private SignalDataPowerTripleClassA _PowerAlwaysZero;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates only empty containers and stores the nominal frequency, scheduler and logger. No
        /// signal exists yet, so fetches store nothing until InitializePhase registers phases. The
        /// topology keeps its default value until InitiateTopology is called.
        /// </summary>
        public SignalClassACollection(BaseFrequency FrequencyNominal, PQTaskScheduler Scheduler, SolsaVelLog Logger)
        {
            _SelectorsDict = new Dictionary<BinaryParameter, CycleSelector>();
            _ActivateSignals = new HashSet<ISIgnalBaseClassA>();
            _CalculateBaseSignals = new HashSet<ISIgnalBaseClassA>();
            _CalculateDeltaSignals = new HashSet<ISIgnalBaseClassA>();
            _CalculatePowerSignals = new HashSet<ISIgnalBaseClassA>();
            _CalculateTripelSignals = new HashSet<ISIgnalBaseClassA>();
            _BaseSignals = new SignalDataBaseClassA[11];
            _IsNextGroupValidArray = new bool[11];
            _CodeSignals = new List<CodeSignals>();
            _DeltaSignals = new HashSet<SignalDataDeltaClassA>();
            _PowerSignals = new HashSet<ISIgnalPowerClassA>();

            // -1 marks that no valid group has been seen yet, the same sentinel the public getters
            // return.
            _GroupsStartTime = -1;
            _GroupsEndTime = -1;
            _GroupDurationInSeconds = -1;
            _SystemFrequency = FrequencyNominal;
            _IsNextGroupValid = false;
            _CurrentGroupStartTime = 0;
            _Scheduler = Scheduler;
            _Logger = Logger;
            _IsPhasorNeeded = false;
        }
        #endregion 

        #region Methods

        /// <summary>
        /// Reset the synchronization
        /// </summary>
        public void ResetSynchronizeGroup(BinaryParameter Parameter)
        {
            // A new channel gets a selector on the nominal system frequency here, so a reset also
            // registers the channel.
            if (!_SelectorsDict.ContainsKey(Parameter))
            {
                _SelectorsDict[Parameter] = new CycleSelector(_SystemFrequency);
            }
            // Reset is forwarded to the channel's own selector only; other channels keep their
            // state.
            _SelectorsDict[Parameter].ResetSynchronizeGroup();
        }

        /// <summary>
        /// Add new cycle
        /// </summary>
        public void AddCycle(BinaryParameter Parameter, CycleBase NewCycle)
        {
            // Creates the selector on first use in the same way as ResetSynchronizeGroup, so the
            // first cycle of a new channel still reaches a selector.
            if (!_SelectorsDict.ContainsKey(Parameter))
            {
                _SelectorsDict[Parameter] = new CycleSelector(_SystemFrequency);
            }
            _SelectorsDict[Parameter].AddCycle(NewCycle);
        }
         /// <summary>
         /// Turns on synchronisation for one already registered channel. Unlike AddCycle it never
         /// creates a selector; an unknown channel throws.
         /// </summary>
         public void SetSynchronazation(BinaryParameter Parameter)
         {
             if (_SelectorsDict.ContainsKey(Parameter))
             {
                 _SelectorsDict[Parameter].Synchronize = true;
             }
             else
             {
                 throw new Exception("Must insert parameter to Dictionary");
             }
         }

         /// <summary>
         /// Stores the offset on the channel's existing selector. The same registration rule as
         /// SetSynchronazation applies.
         /// </summary>
         public void SetStrstTimeDiffrence(BinaryParameter Parameter, long StartTimeDifference)
         {
             if (_SelectorsDict.ContainsKey(Parameter))
             {
                 _SelectorsDict[Parameter].StartTimeDifference = StartTimeDifference;
             }
             else
             {
                 throw new Exception("Must insert parameter to Dictionary");
             }
         }

         /// <summary>
         /// Reads the flag of the first selector in dictionary order and consults no other
         /// selector. Returns false while no selector exists.
         /// </summary>
         public bool IsSynchronize
         {
             get
             {
                 if (_SelectorsDict.Keys.Count > 0)
                 {
                     return _SelectorsDict.First().Value.Synchronize;
                 }

                 return false;
             }
         }

        /// <summary>
        /// Fetches one round of groups with sampling. It takes one task per selector, waits for all
        /// of them, and decides whether every registered phase received a group. Only then does it
        /// copy the timing and advance pair signals, followed by power signals, each stage in
        /// parallel. Any timeout is logged and then thrown.
        /// </summary>
        public void GetGroups()
        {
            // Cleared first, so if a wait below throws the round is left marked invalid.
            _IsNextGroupValid = false;
            List<Tasksss> tasks = new List<Tasksss>(_SelectorsDict.Count);
            ParameterPerCelector par;
            foreach (var c in _SelectorsDict)
            {
                // Key and selector are passed to the task as state, so each task works on its own
                // pair.
                par = new ParameterPerCelector(c.Key, c.Value);
                                Tasksss T = PQTask.PQFactory.StartNew((Argument) =>
                    {
                        // State arrives typed as object; a failed cast throws inside the task, and
                        // WaitAll then reports it as an AggregateException.
                        ParameterPerCelector p = Argument as ParameterPerCelector;
                        if (p == null)
                        {
                            throw new Exception("Wrong type");
                        }
                        // Null means the selector has no full group for this channel in this
                        // round, so the channel's validity flag stays false.
                        CycleGroup Group = p.Celector.GetNextFullGroup();
                        if (Group != null)
                        {
                            // Throws ArgumentException for a channel with no mapping, which
                            // likewise surfaces from WaitAll.
                            CodeSignals PhaseCode = BinaryParameterToCodeSignals(p.Parameter);
                            int PhaseInt = (int)PhaseCode;
                            // Checked before the array is indexed. A channel that has a selector
                            // but no registered phase is skipped, and its group is stored nowhere.
                            if (_CodeSignals.Contains(PhaseCode))
                            {
                                VoltageCurrent Type = _BaseSignals[PhaseInt].VoltageCurrent;
                                ClassABaseData GroupWrapper = new ClassABaseData(Group, Type);

                                // Each task writes only the slot of its own phase, so tasks for
                                // different channels never write the same array element.
                                _BaseSignals[PhaseInt].SetNextGroup(GroupWrapper);

                                _IsNextGroupValidArray[PhaseInt] = true;
                            }
                        }
                    }, par, _Scheduler, 0);
                tasks.Add(T);
            }
            // Timed wait: if any selector task is still running after 600 s, the method logs,
            // throws, and leaves the round invalid.
            if (!Tasksss.WaitAll(tasks.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
            {
                _Logger.Report(LogType.Error, "Time out while waiting for tasks GetGroups to finished", "system");
                throw new Exception("Eror while sapaling class a groups");
            }
            // The first selector in dictionary order supplies the synchronised start time, whether
            // or not the round turns out valid.
            if (_SelectorsDict != null && _SelectorsDict.Count > 0)
            {
                _CurrentGroupStartTime = _SelectorsDict.Values.First().SyncGroupStartTime;
            }
            // Example: V1 and I1 are registered, the V1 task stored a group, but I1's selector
            // returned null. The I1 flag is false, so the round is invalid. Both flags are reset
            // either way, ready for the next call.
            _IsNextGroupValid = true;
            foreach (CodeSignals PhaseCode in _CodeSignals)
            {
                int PhaseInt = (int)PhaseCode;
                if (!_IsNextGroupValidArray[PhaseInt])
                {
                    _IsNextGroupValid = false;
                }
                _IsNextGroupValidArray[PhaseInt] = false;
            }
            // With no registered phase the flag above stays true, but no timing is copied and
            // nothing is advanced.
            if (_IsNextGroupValid && _CodeSignals.Count > 0)
            {
                //---------------------------------------
                CodeSignals ExmampleCode = _CodeSignals[0];
                int ExmampleCodeInt = (int)ExmampleCode;
                // Only the first registered phase is read; the timing of the other phases is not
                // compared against it.
                _GroupsStartTime = _BaseSignals[ExmampleCodeInt].BaseData.StartTime;
                _GroupsEndTime = _BaseSignals[ExmampleCodeInt].BaseData.EndTime;
                _GroupDurationInSeconds = _BaseSignals[ExmampleCodeInt].BaseData.DurationInSeconds;
                _NumOfCyclesInGroup = _BaseSignals[ExmampleCodeInt].BaseData.Group.Count;
                //---------------------------------------
                List<Tasksss> taskt = new List<Tasksss>(_DeltaSignals.Count);
                // Pair signals advance only after every base signal has its new group, since each
                // pair was built from two base signals.
                foreach (var s in _DeltaSignals)
                {
                    var T = PQTask.PQFactory.StartNew((Sig) =>
                        {
                            SignalDataDeltaClassA Deltasig = Sig as SignalDataDeltaClassA;
                            if (Deltasig == null)
                            {
                                throw new Exception("Wrong type");
                            }
                            Deltasig.NextGroup();
                        }, s, _Scheduler, 0);
                    taskt.Add(T);
                }
                // Same 600 s limit and failure path as the first wait.
                if (!Tasksss.WaitAll(taskt.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                {
                    _Logger.Report(LogType.Error, "Time out while waiting for tasks GetGroups to finished", "system");
                    throw new Exception("Eror while sapaling class a groups");
                }
                //---------------------------------------
                List<Tasksss> taskp = new List<Tasksss>(_DeltaSignals.Count);
                // Powers advance last, because some of them were built on pair signals that the
                // previous stage has just advanced.
                foreach (var s in _PowerSignals)
                {
                    var T = PQTask.PQFactory.StartNew((Sig) =>
                        {
                            ISIgnalPowerClassA PowerSig = Sig as ISIgnalPowerClassA;
                            if (PowerSig == null)
                            {
                                throw new Exception("Wrong type");
                            }
                            PowerSig.NextGroup();
                        }, s, _Scheduler, 0);
                    taskp.Add(T);
                }
                // A power task that has not finished within the limit ends the fetch with an
                // exception, after the base and pair signals have already moved on.
                if (!Tasksss.WaitAll(taskp.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                {
                    _Logger.Report(LogType.Error, "Time out while waiting for tasks GetGroups to finished", "system");
                    throw new Exception("Eror while sapaling class a groups");
                }
            }
        }
       /// <summary>
       /// converts a binary code to signal code
       /// </summary>
        static CodeSignals BinaryParameterToCodeSignals(BinaryParameter Binary)
        {
           
            // Maps each channel to the CodeSignals value of the same name. Any other value throws
            // ArgumentException with the value in the message.
            switch (Binary)
            {
                case BinaryParameter.V1:
                    {
                        return CodeSignals.V1;
                    }

                case BinaryParameter.V2:
                    {
                        return CodeSignals.V2;
                    }

                case BinaryParameter.V3:
                    {
                        return CodeSignals.V3;
                    }

                case BinaryParameter.VN:
                    {
                        return CodeSignals.VN;
                    }

                case BinaryParameter.I1:
                    {
                        return CodeSignals.I1;
                    }

                case BinaryParameter.I2:
                    {
                        return CodeSignals.I2;
                    }

                case BinaryParameter.I3:
                    {
                        return CodeSignals.I3;
                    }

                case BinaryParameter.IN:
                    {
                        return CodeSignals.IN;
                    }
                // I5 has a mapping, but InitializePhase never registers I5, so the Contains check
                // in the fetch methods always skips its groups.
                case BinaryParameter.I5:
                    {
                        return CodeSignals.I5;
                    }
                default:
                    {
                        throw new ArgumentException("Ilegal binaey parameter " + Binary);
                    }
            }
        }

        /// <summary>
        /// Like GetGroups, but hands groups to base signals with SetNextGroupNoSample and pair
        /// signals with NextGroupNoSample. Every wait here is untimed. The timing fields are
        /// written inside each phase task rather than copied from the first registered phase after
        /// the wait.
        /// </summary>
        public void GetGroupsWithNoSample()
        {
            _IsNextGroupValid = false;

            List<Tasksss> tasks = new List<Tasksss>(_SelectorsDict.Count);

            foreach (var Pair in _SelectorsDict)
            {
                ParameterPerCelector par = new ParameterPerCelector(Pair.Key, Pair.Value);
                // One task per selector, with the same state passing and cast check as in
                // GetGroups.
                var T = PQTask.PQFactory.StartNew((Argument) =>
                    {
                        ParameterPerCelector p = Argument as ParameterPerCelector;
                        if (p == null)
                        {
                            throw new Exception("Wrong type");
                        }
                        CycleGroup Group = p.Celector.GetNextFullGroup();

                        if (Group != null)
                        {
                            CodeSignals PhaseCode = BinaryParameterToCodeSignals(p.Parameter);
                            int PhaseInt = (int)PhaseCode;
                            if (_CodeSignals.Contains(PhaseCode))
                            {
                                VoltageCurrent Type = _BaseSignals[PhaseInt].VoltageCurrent;
                                ClassABaseData GroupWrapper = new ClassABaseData(Group, Type);

                                // Each registered phase's task writes the shared timing fields, so
                                // after the wait they hold the values of whichever task wrote
                                // last.
                                _BaseSignals[PhaseInt].SetNextGroupNoSample(GroupWrapper);
                                //---------------------------------------
                                _GroupsStartTime = GroupWrapper.StartTime;
                                _GroupsEndTime = GroupWrapper.EndTime;
                                _GroupDurationInSeconds = GroupWrapper.DurationInSeconds;
                                _NumOfCyclesInGroup = GroupWrapper.Group.Count;
                                _IsNextGroupValidArray[PhaseInt] = true;
                            }
                        }
                        // Runs for every selector, whether or not it returned a group, so the
                        // stored value comes from the last task to reach this line.
                        this._CurrentGroupStartTime = Pair.Value.SyncGroupStartTime;

                    } , par, _Scheduler, 0);
                tasks.Add(T);
            }

            // Blocks until every selector task has ended, with no time limit.
            Tasksss.WaitAll(tasks.ToArray());

            // With no registered phase the round is invalid here, while GetGroups would leave the
            // flag true.
            _IsNextGroupValid = _CodeSignals.Count > 0;
            foreach (CodeSignals PhaseCode in _CodeSignals)
            {
                int PhaseInt = (int)PhaseCode;
                if (!_IsNextGroupValidArray[PhaseInt])
                {
                    _IsNextGroupValid = false;
                }
                // Flags are cleared for every registered phase, valid or not, so stale flags never
                // carry into the next call.
                _IsNextGroupValidArray[PhaseInt] = false;
            }

            if (_IsNextGroupValid)
            {
                //---------------------------------------
                List<Tasksss> taskt = new List<Tasksss>(_DeltaSignals.Count);
                // Pair signals advance after every base signal has its group, using the no-sample
                // call.
                foreach (var s in _DeltaSignals)
                {
                     var T = PQTask.PQFactory.StartNew((Sig) =>
                        {
                            SignalDataDeltaClassA Deltasig = Sig as SignalDataDeltaClassA;
                            if (Deltasig == null)
                            {
                                throw new Exception("Wrong type");
                            }
                            Deltasig.NextGroupNoSample();

                        } , s, _Scheduler, 0);
                    taskt.Add(T);
                }

                Tasksss.WaitAll(taskt.ToArray());

                //---------------------------------------
                List<Tasksss> taskp = new List<Tasksss>(_DeltaSignals.Count);

                // Power signals are advanced with NextGroup, the same call GetGroups uses.
                foreach (var s in _PowerSignals)
                {
                     var T = PQTask.PQFactory.StartNew((Sig) =>
                        {
                            ISIgnalPowerClassA PowerSig = Sig as ISIgnalPowerClassA;
                            if (PowerSig == null)
                            {
                                throw new Exception("Wrong type");
                            }
                            PowerSig.NextGroup();

                        } , s, _Scheduler, 0);
                    taskp.Add(T);
                }
                Tasksss.WaitAll(taskp.ToArray());
            }
        }

        /// <summary>
        /// Calculates the signals given its values
        /// </summary>
        public void Calculate()
        {
            // The whole calculation is skipped unless the last fetch produced a valid group.
            if (_IsNextGroupValid)
            {
                // The phasor branch first finds a reference angle on the caller's thread, then
                // runs the base and pair stages with that angle assigned to each signal.
                if (_IsPhasorNeeded)
                {
                    // Stays NaN if no reference signal is in the calculation sets, and every
                    // signal is then given NaN as FundamentalAngleV1.
                    double RelativeAngle = double.NaN;
                    // Delta and Wye take V1 from the base set as the reference; any other topology
                    // takes V12 from the delta set. The reference angle is calculated before any
                    // task starts, so every task reads the same value.
                    if ((_Topology == NetworkTopology.Delta) || (_Topology == NetworkTopology.Wye))
                    {
                        foreach (var Signal in _CalculateBaseSignals)
                        {
                            // The first match ends the search. A signal that was initialised but
                            // never added to the calculation set cannot serve as the reference.
                            if (Signal is SignalDataBaseClassA && ((SignalDataBaseClassA)Signal).Phase == BinaryBasedBasicCodesType.V1)
                            {
                                ((SignalDataBaseClassA)Signal).CalculateFundamentalAngle();
                                RelativeAngle = ((SignalDataBaseClassA)Signal).FundamentalAngle;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var Signal in _CalculateDeltaSignals)
                        {
                            if (Signal is SignalDataBaseClassA && ((SignalDataBaseClassA)Signal).Phase == BinaryBasedBasicCodesType.V12)
                            {
                                ((SignalDataBaseClassA)Signal).CalculateFundamentalAngle();
                                RelativeAngle = ((SignalDataBaseClassA)Signal).FundamentalAngle;
                                break;
                            }
                        }
                    }

                    // Every base signal gets the reference angle and then calculates; all of them
                    // run in parallel.
                    List<Tasksss> tasks = new List<Tasksss>(_CalculateBaseSignals.Count);

                    foreach (var Signal in _CalculateBaseSignals)
                    {
                        var t = PQTask.PQFactory.StartNew((Sig) =>
                            {
                                ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                                if (SigTask == null)
                                {
                                    throw new Exception("Wrong type");
                                }

                                if (SigTask is SignalDataBaseClassA)
                                {
                                    ((SignalDataBaseClassA)SigTask).FundamentalAngleV1 = RelativeAngle;
                                }
                                SigTask.Calculate();

                            } , Signal, _Scheduler, 0);
                        tasks.Add(t);
                    }

                    //This waits for the base signals to done calculating
                    Tasksss.WaitAll(tasks.ToArray());

                    // The pair stage starts only after every base calculation has ended, since
                    // each pair reads two base signals.
                    List<Tasksss> taskst = new List<Tasksss>(_CalculateDeltaSignals.Count);

                    foreach (var Signal in _CalculateDeltaSignals)
                    {
                        var t = PQTask.PQFactory.StartNew((Sig) =>
                            {
                                ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                                if (SigTask == null)
                                {
                                    throw new Exception("Wrong type");
                                }
                                if (SigTask is SignalDataBaseClassA)
                                {
                                    ((SignalDataBaseClassA)SigTask).FundamentalAngleV1 = RelativeAngle;
                                }
                                SigTask.Calculate();
                            } , Signal, _Scheduler, 0);
                        taskst.Add(t);
                    }
                    //This waits for the delta signals to done calculating
                    if (!Tasksss.WaitAll(taskst.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                    {
                        // Only this pair stage is timed in the phasor branch; the base stage above
                        // waits without a limit.
                        _Logger.Report(LogType.Error, "Time out while waiting for tasks Calculation to finished", "system");
                        throw new Exception("Eror while sapaling class a groups");
                    }
                }
                else
                {
                // Without phasors the same base-then-pair order runs, but no reference angle is
                // set on any signal.
                List<Tasksss> tempTasks = new List<Tasksss>(_CalculateBaseSignals.Count);
                foreach (var Signal in _CalculateBaseSignals)
                {
                    var t = PQTask.PQFactory.StartNew((Sig) =>
                        {
                            ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                            if (Signal == null)
                            {
                                throw new Exception("Wrong type");
                            }
                            SigTask.Calculate();
                        }, Signal, _Scheduler, 0);
                    tempTasks.Add(t);
                }

                //This waits for the base signals to done calculating
                Tasksss.WaitAll(tempTasks.ToArray());


                List<Tasksss> tempTaskst = new List<Tasksss>(_CalculateDeltaSignals.Count);

                foreach (var Signal in _CalculateDeltaSignals)
                {
                    var t = PQTask.PQFactory.StartNew((Sig) =>
                        {
                            ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                            if (Signal == null)
                            {
                                throw new Exception("Wrong type");
                            }
                            SigTask.Calculate();
                        }, Signal, _Scheduler, 0);
                    tempTaskst.Add(t);
                }
                //This waits for the delta signals to done calculating
                if (!Tasksss.WaitAll(tempTaskst.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                {
                    _Logger.Report(LogType.Error, "Time out while waiting for tasks Calculation to finished", "system");
                    throw new Exception("Eror while sapaling class a groups");
                }
                }
                    {

                        // The power and triple stages follow either branch, with a timed wait
                        // after each: powers first, then triples.
                        List<Tasksss> taskspt = new List<Tasksss>(_CalculatePowerSignals.Count);

                        foreach (var Signal in _CalculatePowerSignals)
                        {
                            var t = PQTask.PQFactory.StartNew((Sig) =>
                                {
                                    ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                                    if (Signal == null)
                                    {
                                        throw new Exception("Wrong type");
                                    }
                                    SigTask.Calculate();

                                }, Signal, _Scheduler, 0);
                            taskspt.Add(t);
                        }

                        if (!Tasksss.WaitAll(taskspt.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                        {
                            _Logger.Report(LogType.Error, "Time out while waiting for tasks Calculation to finished", "system");
                            throw new Exception("Eror while sapaling class a groups");
                        }
                        // The triple stage runs last, after every power calculation has finished.
                        List<Tasksss> tasksptt = new List<Tasksss>(_CalculateTripelSignals.Count);

                        foreach (var Signal in _CalculateTripelSignals)
                        {
                            var t = PQTask.PQFactory.StartNew((Sig) =>
                                {
                                    ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                                    if (Signal == null)
                                    {
                                        throw new Exception("Wrong type");
                                    }
                                    SigTask.Calculate();
                                }, Signal, _Scheduler, 0);
                            tasksptt.Add(t);
                        }

                        if (!Tasksss.WaitAll(tasksptt.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                        {
                            _Logger.Report(LogType.Error, "Time out while waiting for tasks Calculation to finished", "system");

                            throw new Exception("Eror while sapaling class a groups");
                        }
                    }
            }
        }

        /// <summary>
        /// Changes the summation from observation to finelize if necessary
        /// </summary>
        public void SummUp()
        {
            // Runs on the caller's thread in the same stage order as Calculate, and only for a
            // valid group.
            if (_IsNextGroupValid)
            {
                foreach (var Signal in _CalculateBaseSignals)
                {
                    Signal.SummUp();
                }

                foreach (var Signal in _CalculateDeltaSignals)
                {
                    Signal.SummUp();
                }

                foreach (var Signal in _CalculatePowerSignals)
                {
                    Signal.SummUp();
                }

                foreach (var Signal in _CalculateTripelSignals)
                {
                    Signal.SummUp();
                }
            }
        }

        public void CalculateInSuppressMode()
        {
            // Same gating, staging and waits as Calculate, but every signal runs
            // CalculateInSuppressMode.
            if (_IsNextGroupValid)
            {
                if (_IsPhasorNeeded)
                {
                    // In this method the reference signal's own fundamental angle is calculated,
                    // but no FundamentalAngleV1 is assigned to the other signals.
                    if ((_Topology == NetworkTopology.Delta) || (_Topology == NetworkTopology.Wye))
                    {
                        double RelativeAngle;
                        foreach (var Signal in _CalculateBaseSignals)
                        {
                            if (Signal is SignalDataBaseClassA && ((SignalDataBaseClassA)Signal).Phase == BinaryBasedBasicCodesType.V1)
                            {
                                ((SignalDataBaseClassA)Signal).CalculateFundamentalAngle();
                                RelativeAngle = ((SignalDataBaseClassA)Signal).FundamentalAngle;
                                break;
                            }
                        }
                    }
                    else
                    {
                        double RelativeAngle;
                        foreach (var Signal in _CalculateDeltaSignals)
                        {
                            if (Signal is SignalDataBaseClassA && ((SignalDataBaseClassA)Signal).Phase == BinaryBasedBasicCodesType.V12)
                            {
                                ((SignalDataBaseClassA)Signal).CalculateFundamentalAngle();
                                RelativeAngle = ((SignalDataBaseClassA)Signal).FundamentalAngle;
                                break;
                            }
                        }
                    }

                    List<Tasksss> tasks = new List<Tasksss>(_CalculateBaseSignals.Count);
                     
                    // The base stage waits without a limit; the pair, power and triple stages
                    // below use the 600 s limit.
                    foreach (var Signal in _CalculateBaseSignals)
                    {
                        var t = PQTask.PQFactory.StartNew((Sig) =>
                            {
                                ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                                if (SigTask == null)
                                {
                                    throw new Exception("Wrong type");
                                }
                                SigTask.CalculateInSuppressMode();

                            }, Signal, _Scheduler, 0);
                        tasks.Add(t);
                    }

                    //This waits for the base signals to done calculating
                    Tasksss.WaitAll(tasks.ToArray());

                    List<Tasksss> taskst = new List<Tasksss>(_CalculateDeltaSignals.Count);

                    foreach (var Signal in _CalculateDeltaSignals)
                    {
                        var t = PQTask.PQFactory.StartNew((Sig) =>
                            {
                                ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                                if (SigTask == null)
                                {
                                    throw new Exception("Wrong type");
                                }
                                SigTask.CalculateInSuppressMode();

                            }, Signal, _Scheduler, 0);
                        taskst.Add(t);
                    }
                    //This waits for the delta signals to done calculating
                    if (!Tasksss.WaitAll(taskst.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                    {
                        _Logger.Report(LogType.Error, "Time out while waiting for tasks Calculation to finished", "system");
                        throw new Exception("Eror while sapaling class a groups");
                    }
                }
                else
                {
                // The branch without phasors differs from the phasor branch only in skipping the
                // reference search.
                List<Tasksss> tempTasks = new List<Tasksss>(_CalculateBaseSignals.Count);

                foreach (var Signal in _CalculateBaseSignals)
                {
                    var t = PQTask.PQFactory.StartNew((Sig) =>
                        {
                            ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                            if (Signal == null)
                            {
                                throw new Exception("Wrong type");
                            }
                            SigTask.CalculateInSuppressMode();

                        }, Signal, _Scheduler, 0);
                    tempTasks.Add(t);
                }

                //This waits for the base signals to done calculating
               Tasksss.WaitAll(tempTasks.ToArray());


               List<Tasksss> tempTaskst = new List<Tasksss>(_CalculateDeltaSignals.Count);

                foreach (var Signal in _CalculateDeltaSignals)
                {
                    var t = PQTask.PQFactory.StartNew((Sig) =>
                        {
                            ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                            if (Signal == null)
                            {
                                throw new Exception("Wrong type");
                            }
                            SigTask.CalculateInSuppressMode();

                        }, Signal, _Scheduler, 0);
                    tempTaskst.Add(t);
                }
                //This waits for the delta signals to done calculating
                if (!Tasksss.WaitAll(tempTaskst.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                {
                    _Logger.Report(LogType.Error, "Time out while waiting for tasks Calculation to finished", "system");
                    throw new Exception("Eror while sapaling class a groups");
                }
                }
                    

                    {
                        // Power and triple stages follow either branch in the same order as
                        // Calculate.
                        List<Tasksss> taskspt = new List<Tasksss>(_CalculatePowerSignals.Count);

                        foreach (var Signal in _CalculatePowerSignals)
                        {
                            var t = PQTask.PQFactory.StartNew((Sig) =>
                                {
                                    ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                                    if (Signal == null)
                                    {
                                        throw new Exception("Wrong type");
                                    }
                                    SigTask.CalculateInSuppressMode();

                                }, Signal, _Scheduler, 0);
                            taskspt.Add(t);
                        }

                        if (!Tasksss.WaitAll(taskspt.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                        {
                            _Logger.Report(LogType.Error, "Time out while waiting for tasks Calculation to finished", "system");
                            throw new Exception("Eror while sapaling class a groups");
                        }
                        List<Tasksss> tasksptt = new List<Tasksss>(_CalculateTripelSignals.Count);

                        foreach (var Signal in _CalculateTripelSignals)
                        {
                            var t = PQTask.PQFactory.StartNew((Sig) =>
                                {
                                    ISIgnalBaseClassA SigTask = Sig as ISIgnalBaseClassA;
                                    if (Signal == null)
                                    {
                                        throw new Exception("Wrong type");
                                    }
                                    SigTask.CalculateInSuppressMode();

                                }, Signal, _Scheduler, 0);
                            tasksptt.Add(t);
                        }

                        if (!Tasksss.WaitAll(tasksptt.ToArray(), MAX_TIME_WAIT_FOR_TASK_TO_FINISH_IN_MS))
                        {
                            _Logger.Report(LogType.Error, "Time out while waiting for tasks Calculation to finished", "system");
                            throw new Exception("Eror while sapaling class a groups");
                        }
                    }
            }
        }
       /// <summary>
       /// Summarize the signal in suppress mode
       /// </summary>
        public void SummUpInSuppressMode()
        {
            // Sequential and gated in the same way as SummUp, calling the suppress-mode summary on
            // each signal.
            if (_IsNextGroupValid)
            {
                foreach (var Signal in _CalculateBaseSignals)
                {
                    Signal.SummUpInSuppressMode();
                }

                foreach (var Signal in _CalculateDeltaSignals)
                {
                    Signal.SummUpInSuppressMode();
                }

                foreach (var Signal in _CalculatePowerSignals)
                {
                    Signal.SummUpInSuppressMode();
                }

                foreach (var Signal in _CalculateTripelSignals)
                {
                    Signal.SummUpInSuppressMode();
                }
            }
        }

       /// <summary>
        /// Summarize the signal, and flushs the current signals
       /// </summary>
        public void SummUpFlush()
        {
            // No validity check, so this also runs after an invalid round or before any fetch.
            foreach (var Signal in _CalculateBaseSignals)
            {
                Signal.SummUpFlush();
            }

            foreach (var Signal in _CalculateDeltaSignals)
            {
                Signal.SummUpFlush();
            }

            foreach (var Signal in _CalculatePowerSignals)
            {
                Signal.SummUpFlush();
            }

            foreach (var Signal in _CalculateTripelSignals)
            {
                Signal.SummUpFlush();
            }
        }
        
        /// <summary>
        /// Initializes a phase signal type. no need to create twice
        /// </summary>
        public void InitializePhase(CodeSignals SignalCode)
        {
            // Builds or reactivates one signal. Derived codes throw unless their inputs already
            // exist, so callers must initialise base phases first, then pairs, then powers and
            // triples. A code with no case here, such as I5, changes nothing.
            switch (SignalCode)
            {
                case CodeSignals.V1:
                    {
                        if (_V1 == null)
                        {
                            // The frequency and topology are fixed when the signal is built.
                            // Calling InitiateTopology later does not rebuild a signal that
                            // already exists.
                            _V1 = new SignalDataBaseClassAVoltage(_SystemFrequency, _Topology, BinaryBasedBasicCodesType.V1);
                        }
                        // Only base phases go into the phase table that fetches fill, and the
                        // table ignores a code that is already registered.
                        AddSignalToActiveSignals(_V1);
                        AddSignalToPhaseDictionary(CodeSignals.V1, _V1);
                        break;
                    }

                case CodeSignals.V2:
                    {
                        if (_V2 == null)
                        {
                            _V2 = new SignalDataBaseClassAVoltage(_SystemFrequency, _Topology, BinaryBasedBasicCodesType.V2);
                        }
                        AddSignalToActiveSignals(_V2);
                        AddSignalToPhaseDictionary(CodeSignals.V2, _V2);
                        break;
                    }

                case CodeSignals.V3:
                    {
                        if (_V3 == null)
                        {
                            _V3 = new SignalDataBaseClassAVoltage(_SystemFrequency, _Topology, BinaryBasedBasicCodesType.V3);
                        }
                        AddSignalToActiveSignals(_V3);
                        AddSignalToPhaseDictionary(CodeSignals.V3, _V3);
                        break;
                    }

                case CodeSignals.VN:
                    {
                        if (_VN == null)
                        {
                            _VN = new SignalDataBaseClassAVoltage(_SystemFrequency, _Topology, BinaryBasedBasicCodesType.VN);
                        }
                        AddSignalToActiveSignals(_VN);
                        AddSignalToPhaseDictionary(CodeSignals.VN, _VN);

                        break;
                    }

                case CodeSignals.I1:
                    {
                        if (_I1 == null)
                        {
                            _I1 = new SignalDataBaseClassACurrent(_SystemFrequency, _Topology, BinaryBasedBasicCodesType.I1);
                        }
                        AddSignalToActiveSignals(_I1);
                        AddSignalToPhaseDictionary(CodeSignals.I1, _I1);
                        break;
                    }

                case CodeSignals.I2:
                    {
                        if (_I2 == null)
                        {
                            _I2 = new SignalDataBaseClassACurrent(_SystemFrequency, _Topology, BinaryBasedBasicCodesType.I2);
                        }
                        AddSignalToActiveSignals(_I2);
                        AddSignalToPhaseDictionary(CodeSignals.I2, _I2);
                        break;
                    }

                case CodeSignals.I3:
                    {
                        if (_I3 == null)
                        {
                            _I3 = new SignalDataBaseClassACurrent(_SystemFrequency, _Topology, BinaryBasedBasicCodesType.I3);
                        }
                        AddSignalToActiveSignals(_I3);
                        AddSignalToPhaseDictionary(CodeSignals.I3, _I3);

                        break;
                    }

                case CodeSignals.IN:
                    {
                        if (_IN == null)
                        {
                            _IN = new SignalDataBaseClassACurrent(_SystemFrequency, _Topology, BinaryBasedBasicCodesType.IN);
                        }
                        AddSignalToActiveSignals(_IN);
                        AddSignalToPhaseDictionary(CodeSignals.IN, _IN);

                        break;
                    }

                case CodeSignals.P1:
                    {
                        // Powers need both of their inputs already built; if either is missing,
                        // the exception names the pair that must come first.
                        if (_V1 != null && _I1 != null)
                        {
                            if (_P1 == null)
                            {
                                _P1 = new SignalDataPowerClassA(_V1, _I1);
                            }
                            AddSignalToActiveSignals(_P1);
                            AddSignalToPowerSignals(_P1);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V1 and I1 First");
                        }
                        break;
                    }

                case CodeSignals.P2:
                    {
                        if (_V2 != null && _I2 != null)
                        {
                            if (_P2 == null)
                            {
                                _P2 = new SignalDataPowerClassA(_V2, _I2);
                            }
                            AddSignalToActiveSignals(_P2);
                            AddSignalToPowerSignals(_P2);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V2 and I2 First");
                        }
                        break;
                    }

                case CodeSignals.P3:
                    {
                        if (_V3 != null && _I3 != null)
                        {
                            if (_P3 == null)
                            {
                                _P3 = new SignalDataPowerClassA(_V3, _I3);
                            }
                            AddSignalToActiveSignals(_P3);
                            AddSignalToPowerSignals(_P3);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V3 and I3 First");
                        }
                        break;
                    }

                case CodeSignals.PN:
                    {
                        if (_VN != null && _IN != null)
                        {
                            if (_PN == null)
                            {
                                _PN = new SignalDataPowerClassA(_VN, _IN);
                            }
                            AddSignalToActiveSignals(_PN);
                            AddSignalToPowerSignals(_PN);
                        }
                        else
                        {
                            throw new Exception("Must Initialize VN and IN First");
                        }
                        break;
                    }

                case CodeSignals.V12:
                    {
                        // Pair signals join the delta set, so every valid fetch advances them
                        // after the base signals.
                        if (_V1 != null && _V2 != null)
                        {
                            if (_V12 == null)
                            {
                                _V12 = new SignalDataDeltaClassA(_V1, _V2, _Topology, BinaryBasedBasicCodesType.V12);
                            }
                            AddSignalToActiveSignals(_V12);
                            AddSignalToDeltaSignals(_V12);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V1 and V2 First");
                        }
                        break;
                    }

                case CodeSignals.V23:
                    {
                        if (_V2 != null && _V3 != null)
                        {
                            if (_V23 == null)
                            {
                                _V23 = new SignalDataDeltaClassA(_V2, _V3, _Topology, BinaryBasedBasicCodesType.V23);
                            }
                            AddSignalToActiveSignals(_V23);
                            AddSignalToDeltaSignals(_V23);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V2 and V3 First");
                        }
                        break;
                    }

                case CodeSignals.V31:
                    {
                        if (_V3 != null && _V1 != null)
                        {
                            if (_V31 == null)
                            {
                                _V31 = new SignalDataDeltaClassA(_V3, _V1, _Topology, BinaryBasedBasicCodesType.V31);
                            }
                            AddSignalToActiveSignals(_V31);
                            AddSignalToDeltaSignals(_V31);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V3 and V1 First");
                        }
                        break;
                    }

                case CodeSignals.I12:
                    {
                        if (_I1 != null && _I2 != null)
                        {
                            if (_I12 == null)
                            {
                                _I12 = new SignalDataDeltaClassA(_I1, _I2, _Topology, BinaryBasedBasicCodesType.I12);
                            }
                            AddSignalToActiveSignals(_I12);
                            AddSignalToDeltaSignals(_I12);
                        }
                        else
                        {
                            throw new Exception("Must Initialize I1 and I2 First");
                        }
                        break;
                    }

                case CodeSignals.I23:
                    {
                        if (_I2 != null && _I3 != null)
                        {
                            if (_I23 == null)
                            {
                                _I23 = new SignalDataDeltaClassA(_I2, _I3, _Topology, BinaryBasedBasicCodesType.I23);
                            }
                            AddSignalToActiveSignals(_I23);
                            AddSignalToDeltaSignals(_I23);
                        }
                        else
                        {
                            throw new Exception("Must Initialize I2 and I3 First");
                        }
                        break;
                    }

                case CodeSignals.I31:
                    {
                        if (_I3 != null && _I1 != null)
                        {
                            if (_I31 == null)
                            {
                                _I31 = new SignalDataDeltaClassA(_I3, _I1, _Topology, BinaryBasedBasicCodesType.I31);
                            }
                            AddSignalToActiveSignals(_I31);
                            AddSignalToDeltaSignals(_I31);
                        }
                        else
                        {
                            throw new Exception("Must Initialize I3 and I1 First");
                        }
                        break;
                    }

                case CodeSignals.P12:
                    {
                        // Pair powers depend on pair signals, so V12 and I12 must exist first,
                        // which in turn needs V1, V2, I1 and I2.
                        if (_V12 != null && _I12 != null)
                        {
                            if (_P12 == null)
                            {
                                _P12 = new SignalDataPowerClassA(_V12, _I12);
                            }
                            AddSignalToActiveSignals(_P12);
                            AddSignalToPowerSignals(_P12);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V12 and I12 First");
                        }
                        break;
                    }

                case CodeSignals.P23:
                    {
                        if (_V23 != null && _I23 != null)
                        {
                            if (_P23 == null)
                            {
                                _P23 = new SignalDataPowerClassA(_V23, _I23);
                            }
                            AddSignalToActiveSignals(_P23);
                            AddSignalToPowerSignals(_P23);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V23 and I23 First");
                        }
                        break;
                    }

                case CodeSignals.P31:
                    {
                        if (_V31 != null && _I31 != null)
                        {
                            if (_P31 == null)
                            {
                                _P31 = new SignalDataPowerClassA(_V31, _I31);
                            }
                            AddSignalToActiveSignals(_P31);
                            AddSignalToPowerSignals(_P31);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V31 and I31 First");
                        }
                        break;
                    }

                case CodeSignals.V123:
                    {
                        // Triples are only activated; they join no set that a fetch advances, and
                        // they are calculated only if AddSignalToCalculateSignals adds them.
                        if (_V1 != null && _V2 != null && _V3 != null)
                        {
                            if (_V123 == null)
                            {
                                _V123 = new SignalDataTripleClassA(_V1, _V2, _V3, _Topology, BinaryBasedBasicCodesType.V123);
                            }
                            AddSignalToActiveSignals(_V123);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V1 , V2 and V3 First");
                        }
                        break;
                    }

                case CodeSignals.V123Delta:
                    {
                        if (_V12 != null && _V23 != null && _V31 != null)
                        {
                            if (_V123Delta == null)
                            {
                                // Built over the three pair signals, with the same V123 phase type
                                // as the triple over the base signals.
                                _V123Delta = new SignalDataTripleClassA(_V12, _V23, _V31, _Topology, BinaryBasedBasicCodesType.V123);
                            }
                            AddSignalToActiveSignals(_V123Delta);
                        }
                        else
                        {
                            throw new Exception("Must Initialize V12 , V23 and V31 First");
                        }
                        break;
                    }

                case CodeSignals.I123:
                    {
                        if (_I1 != null && _I2 != null && _I3 != null)
                        {
                            if (_I123 == null)
                            {
                                _I123 = new SignalDataTripleClassA(_I1, _I2, _I3, _Topology, BinaryBasedBasicCodesType.I123);
                            }
                            AddSignalToActiveSignals(_I123);
                        }
                        else
                        {
                            throw new Exception("Must Initialize I1 , I2 and I3 First");
                        }
                        break;
                    }

                case CodeSignals.I123Delta:
                    {
                        if (_I12 != null && _I23 != null && _I31 != null)
                        {
                            if (_I123Delta == null)
                            {
                                _I123Delta = new SignalDataTripleClassA(_I12, _I23, _I31, _Topology, BinaryBasedBasicCodesType.I123);
                            }
                            AddSignalToActiveSignals(_I123Delta);
                        }
                        else
                        {
                            throw new Exception("Must Initialize I12 , I23 and I31 First");
                        }
                        break;
                    }

                case CodeSignals.P123:
                    {
                        // Three-phase powers join the power set, so fetches call NextGroup on them
                        // along with the per-phase powers.
                        if (_P1 != null && _P2 != null && _P3 != null)
                        {
                            if (_P123 == null)
                            {
                                _P123 = new SignalDataPowerTripleClassA(_P1, _P2, _P3);
                            }
                            AddSignalToActiveSignals(_P123);
                            AddSignalToPowerSignals(_P123);
                        }
                        else
                        {
                            throw new Exception("Must Initialize P1 , P2 and P3 First");
                        }
                        break;
                    }

                case CodeSignals.P123Delta:
                    {
                        if (_P12 != null && _P23 != null && _P31 != null)
                        {
                            if (_P123Delta == null)
                            {
                                _P123Delta = new SignalDataPowerTripleClassA(_P12, _P23, _P31);
                            }
                            AddSignalToActiveSignals(_P123Delta);
                            AddSignalToPowerSignals(_P123Delta);
                        }
                        else
                        {
                            throw new Exception("Must Initialize P12 , P23 and P31 First");
                        }
                        break;
                    }
            }
        }

        public void InitializeTripleDataVoltageWithoutAllPhases(SignalDataBaseClassA Signal , BinaryBasedBasicCodesType Phase)
        {
            // The first call builds the signal. A later call with a different signal keeps the
            // first object and only activates it again.
            if (Signal != null)
            {
                if (_V123WithoutAllPhases == null)
                {
                    _V123WithoutAllPhases = new SignalDataTripleClassA(Signal, _Topology , Phase);
                }
                AddSignalToActiveSignals(_V123WithoutAllPhases);
            }
            else
            {
                throw new Exception("Must Initialize Signal First");
            }
        }

        public void InitializeTripleDataCurrentWithoutAllPhases(SignalDataBaseClassA Signal, BinaryBasedBasicCodesType Phase)
        {
            if (Signal != null)
            {

                if (_I123WithoutAllPhases == null)
                {
                    _I123WithoutAllPhases = new SignalDataTripleClassA(Signal, _Topology, Phase);
                }
                AddSignalToActiveSignals(_I123WithoutAllPhases);
            }
            else
            {
                throw new Exception("Must Initialize Signal First");
            }
        }

        public void InitializePowerWithoutAllPhases(SignalDataBaseClassA VSignal, SignalDataBaseClassA ISignal)
        {
            // Both signals must be given; the power object is built once and kept for later calls.
            if (VSignal != null && ISignal != null)
            {

                if (_PowerWithoutAllPhases == null)
                {
                    _PowerWithoutAllPhases = new SignalDataPowerClassA(VSignal, ISignal);
                }
                AddSignalToActiveSignals(_PowerWithoutAllPhases);
                AddSignalToPowerSignals(_PowerWithoutAllPhases);
            }
            else
            {
                throw new Exception("Must Initialize Signal First");
            }
        }

        public void InitializePowerAlwaysZero(SignalDataPowerClassA Signal)
        {
            // Wraps a single power signal; like the other Initialize methods it keeps the first
            // object it built.
            if (Signal != null)
            {
                if (_PowerAlwaysZero == null)
                {
                    _PowerAlwaysZero = new SignalDataPowerTripleClassA(Signal);
                }
                AddSignalToActiveSignals(_PowerAlwaysZero);
                AddSignalToPowerSignals(_PowerAlwaysZero);
            }
            else
            {
                throw new Exception("Must Initialize Signal First");
            }
        }

        /// <summary>
        /// Independent of the Initialize methods: a signal is calculated and summarised only if it
        /// is added here, and Type decides its stage. Adding the same signal twice has no effect,
        /// since these are sets.
        /// </summary>
        public void AddSignalToCalculateSignals(ISIgnalBaseClassA CalcSignal, PhaseType Type)
        {
            if (CalcSignal == null)
            {
                throw new ArgumentNullException("Signal can't be null");
            }
            switch (Type)
            {
                case PhaseType.Base:
                    {
                        _CalculateBaseSignals.Add(CalcSignal);
                        break;
                    }
                case PhaseType.Delta:
                    {
                        _CalculateDeltaSignals.Add(CalcSignal);
                        break;
                    }
                case PhaseType.Power:
                    {
                        _CalculatePowerSignals.Add(CalcSignal);
                        break;
                    }
                case PhaseType.Triple:
                    {
                        _CalculateTripelSignals.Add(CalcSignal);
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException("Not supported phae type");
                    }
            }
        }

        private void AddSignalToActiveSignals(ISIgnalBaseClassA BaseSignal)
        {
            _ActivateSignals.Add(BaseSignal);
        }

        private void AddSignalToDeltaSignals(SignalDataDeltaClassA DeltaSignal)
        {
            _DeltaSignals.Add(DeltaSignal);
        }

        private void AddSignalToPhaseDictionary(CodeSignals PhaseKey, SignalDataBaseClassA BaseSignal)
        {
            // Only the first registration of a code fills its array slot and clears its flag; a
            // later call with a different object for the same code is ignored.
            if (!_CodeSignals.Contains(PhaseKey))
            {
                _CodeSignals.Add(PhaseKey);
                int PhaseInt = (int)PhaseKey;
                _BaseSignals[PhaseInt] = BaseSignal;
                _IsNextGroupValidArray[PhaseInt] = false;
            }
        }



        private void AddSignalToPowerSignals(ISIgnalPowerClassA PowerSignal)
        {
            _PowerSignals.Add(PowerSignal);
        }
        #region Props


        /// <summary>
        /// These getters return null until the matching Initialize call has built the signal.
        /// </summary>
        public SignalDataBaseClassA V1
        {
            get
            {
                return _V1;
            }
        }

        public SignalDataBaseClassA V2
        {
            get
            {
                return _V2;
            }
        }

        public SignalDataBaseClassA V3
        {
            get
            {
                return _V3;
            }
        }

        public SignalDataBaseClassA VN
        {
            get
            {
                return _VN;
            }
        }

        public SignalDataBaseClassA I1
        {
            get
            {
                return _I1;
            }
        }

        public SignalDataBaseClassA I2
        {
            get
            {
                return _I2;
            }
        }

        public SignalDataBaseClassA I3
        {
            get
            {
                return _I3;
            }
        }

        public SignalDataBaseClassA IN
        {
            get
            {
                return _IN;
            }
        }

        /// <summary>
        /// Pair signals are exposed through the base signal type.
        /// </summary>
        public SignalDataBaseClassA V12
        {
            get
            {
                return _V12;
            }
        }

        public SignalDataBaseClassA V23
        {
            get
            {
                return _V23;
            }
        }

        public SignalDataBaseClassA V31
        {
            get
            {
                return _V31;
            }
        }

        public SignalDataBaseClassA I12
        {
            get
            {
                return _I12;
            }
        }

        public SignalDataBaseClassA I23
        {
            get
            {
                return _I23;
            }
        }

        public SignalDataBaseClassA I31
        {
            get
            {
                return _I31;
            }
        }

        public SignalDataTripleClassA V123
        {
            get
            {
                return _V123;
            }
        }

        public SignalDataTripleClassA I123
        {
            get
            {
                return _I123;
            }
        }

        public SignalDataTripleClassA V123Delta
        {
            get
            {
                return _V123Delta;
            }
        }

        public SignalDataTripleClassA I123Delta
        {
            get
            {
                return _I123Delta;
            }
        }

        public SignalDataTripleClassA V123WithoutAllPhases
        {
            get
            {
                return _V123WithoutAllPhases;
            }
        }

        public SignalDataTripleClassA I123WithoutAllPhases
        {
            get
            {
                return _I123WithoutAllPhases;
            }
        }

        public SignalDataPowerClassA P1
        {
            get
            {
                return _P1;
            }
        }

        public SignalDataPowerClassA P2
        {
            get
            {
                return _P2;
            }
        }

        public SignalDataPowerClassA P3
        {
            get
            {
                return _P3;
            }
        }

        public SignalDataPowerClassA PN
        {
            get
            {
                return _PN;
            }
        }

        public SignalDataPowerClassA P12
        {
            get
            {
                return _P12;
            }
        }

        public SignalDataPowerClassA P23
        {
            get
            {
                return _P23;
            }
        }

        public SignalDataPowerClassA P31
        {
            get
            {
                return _P31;
            }
        }

        public SignalDataPowerTripleClassA P123
        {
            get
            {
                return _P123;
            }
        }

        public SignalDataPowerTripleClassA P123Delta
        {
            get
            {
                return _P123Delta;
            }
        }

        public SignalDataPowerClassA PowerWithoutAllPhases
        {
            get
            {
                return _PowerWithoutAllPhases;
            }
        }

        public SignalDataPowerTripleClassA PowerAlwaysZero
        {
            get
            {
                return _PowerAlwaysZero;
            }
        }
        #endregion

        /// <summary>
        /// Init the dictionary , needed when initialzing from file and we want to reset everything
        /// </summary>
        public void InitializeCollection()
        {
            // Clears the registrations and calculation sets and allocates fresh 11-slot arrays.
            // The selectors, the power signal set, the named signal fields, the timing values and
            // the topology are kept, so a later InitializePhase reuses the existing signal
            // objects.
            _ActivateSignals.Clear();
            _CalculateBaseSignals.Clear();
            _CalculateDeltaSignals.Clear();
            _CalculatePowerSignals.Clear();
            _CalculateTripelSignals.Clear();
            _BaseSignals = new SignalDataBaseClassA[11];
            _IsNextGroupValidArray = new bool[11];
            _CodeSignals.Clear();
            _DeltaSignals.Clear();
            _IsPhasorNeeded = false;
        }
       
       /// <summary>
       /// return the current start time if group is valid
       /// </summary>
        public long GroupsStartTime
        {
            get
            {
                // Returns -1 while the latest round is invalid, whatever value the field still
                // holds.
                if (_IsNextGroupValid)
                {
                    return _GroupsStartTime;
                }

                return -1;
            }
        }

        public long CurrentCycleStartTime
        {
            get
            {
                // Looks only at the first registered code. It returns the start time of the first
                // cycle in that phase's current group, or 0 when the phase has no data or nothing
                // is registered.
                if (_CodeSignals.Count > 0)
                {
                    foreach (CodeSignals ExampleCode in _CodeSignals)
                    {

                        int ExampleCodeInt = (int)ExampleCode;

                        if (_BaseSignals[ExampleCodeInt] != null && _BaseSignals[ExampleCodeInt].BaseData != null &&
                            _BaseSignals[ExampleCodeInt].BaseData.Group.CycleList.Count > 0)
                        {
                            return _BaseSignals[ExampleCodeInt].BaseData.Group.CycleList[0].StartTime;
                        }

                        return 0;
                    }
                }
                return 0;
            }
        }

        public long GroupsEndTime
        {
            get
            {
                // -1 when the latest round is invalid, matching GroupsStartTime.
                if (_IsNextGroupValid)
                {
                    return _GroupsEndTime;
                }
                return -1;
            }
        }

        public double GroupsDurationInSeconds
        {
            get
            {
                // Duration of the latest valid group in seconds, or -1 when the round is invalid.
                if (_IsNextGroupValid)
                {
                    return _GroupDurationInSeconds;
                }
                return -1;
            }
        }

        public BaseFrequency FrequencyBominal
        {
            get
            {
                return _SystemFrequency;
            }
        }

        public int NumOfCyclesInGroup
        {
            get
            {
                // Cycle count of the last group copied into the field. An invalid round does not
                // change it, and there is no -1 sentinel here.
                return _NumOfCyclesInGroup;
            }
        }
       /// <summary>
       /// Check if the next group is valid, i.e., all the group of the current time exists
       /// </summary>
        public bool IsNextGroupValid
        {
            get
            {
                // True only when every registered phase received a group in the last fetch.
                // GetGroups also leaves it true when no phase is registered.
                return _IsNextGroupValid;
            }
        }

        public long CurrentGroupStartTime
        {
            get
            {
                // Not gated by validity: it reflects the selector read during the last fetch, even
                // if that round was invalid.
                return _CurrentGroupStartTime;
            }
        }

        /// <summary>
        /// Write-only. It takes effect at the next Calculate call, and InitializeCollection resets
        /// it to false.
        /// </summary>
        public bool IsPhasorNeeded
        {
            set
            {
                _IsPhasorNeeded = value;
            }
        }

        public void InitiateTopology(NetworkTopology Topology)
        {
            // Affects only signals built after this call and the reference choice in the calculate
            // methods.
            _Topology = Topology;
        }

        #endregion
        /// <summary>
        /// Task state pairing a channel with its selector, so a fetch task receives both through
        /// one object argument.
        /// </summary>
        private class ParameterPerCelector
        {
            public BinaryParameter Parameter;
            public CycleSelector Celector;

            public ParameterPerCelector(BinaryParameter _Parameter, CycleSelector _Celector)
            {
                Parameter = _Parameter;
                Celector = _Celector;
            }
        }   
    }
}
