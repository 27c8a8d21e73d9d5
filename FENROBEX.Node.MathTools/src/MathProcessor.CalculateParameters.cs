/*
 * Builds the computed results for one block of recorded samples and returns them keyed by
 * parameter code. CalculateParameters first turns each voltage/current code into the phase signals
 * it needs in the shared cycle-by-cycle collection and, for class A computation types, in the
 * class A collection. It then creates a summary for the code's group and aggregation and registers
 * one signal for calculation. After that it steps both collections through every cycle of the
 * block while collecting time stamps. Finally it converts each summary into a binary computed
 * signal or a summary computed signal, and codes that failed setup go to a not-done set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.MathTools.ClassA;
using FENROBEX.Node.MathTools.CycleByCycle;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Logger;

namespace FENROBEX.Node.MathTools
{
    /// <summary>
    /// Processes mathematic functions on every cycle of a wave form
    /// </summary>
    public partial class MathProcessor
    {
        
        /// <summary>
        /// Performs The Calculations for the object of the Data Manager
        /// </summary>
        private Dictionary<ParameterCode, IComputedSignal> CalculateParameters(Dictionary<BinaryParameter,BinarySignal > BinarySignals, HashSet < ParameterCode > Parameters,bool SuppressCalculation,long ChunkSyncTime,BaseFrequency FrequencyNominal)
        {

            // These locals cache the block's network topology and its time bounds. The topology
            // drives every phase choice below: it decides how L123TopologyDependent codes are
            // resolved, whether a line-to-line pair can give a current, and whether three-phase
            // results come from one channel or from all three.
            NetworkTopology _NetworkTopology;
            long _StartTimeOfCurrentBlock;
            long _EndTimeOfCurrentBlock;

            // The values are read from _CurrentDataObject, which must already hold the block being
            // processed, because nothing here assigns it. Every parameter handled in one call is
            // therefore resolved against the same layout and the same start and end time.
            _NetworkTopology = _CurrentDataObject.Topology;
            _StartTimeOfCurrentBlock = _CurrentDataObject.StartTime;
            _EndTimeOfCurrentBlock = _CurrentDataObject.EndTime;

            // Both collections receive the topology before they are initialized, and the
            // cycle-by-cycle collection also receives the block start and end. This has to happen
            // before any InitializeSinglePhase, InitializePhase or InitializePower call in the
            // parameter loop, because those calls fill slots in these collections one code at a
            // time.
            _SignalCollection.InitiateTopology(_NetworkTopology);
            _SignalClassACollection.InitiateTopology(_NetworkTopology);

            _SignalCollection.InitializeColleaction(_NetworkTopology, _StartTimeOfCurrentBlock, _EndTimeOfCurrentBlock);
            // The class A collection is initialized without block times. The class A signals built
            // later get their timing from the cycle lists that AddParameterToCycleList fills and
            // that InsertCurrentCyclesToQueues feeds during the calculation loop.
            _SignalClassACollection.InitializeCollection();

            // _LastSignalCollectionIndex is a field that goes up by one on each call.
            // _CurrentCycles is cleared before any code is processed, so cycle state left by the
            // previous block is not visible while this block's signals are set up.
            _LastSignalCollectionIndex++;
            _CurrentCycles = null;

            //  Initialize
            Dictionary<ParameterCode, ISummaryData> _CurrentResults=new Dictionary<ParameterCode,ISummaryData>();
            // _Result is the dictionary returned to the caller. It stays empty in several cases:
            // when no code passes setup, when SuppressCalculation is true, or when the calculation
            // throws before the first entry is added.
            Dictionary<ParameterCode, IComputedSignal> _Result = new Dictionary<ParameterCode, IComputedSignal>();
            // Each requested code ends in exactly one of these two sets. A code is done only when
            // both phase setup and summary setup succeeded; otherwise it is not done. Done codes
            // are converted into results. Among not-done codes, only the cycle-based ones get a
            // NaN result, in the summary path.
            HashSet<VoltageCurrentCode> _ParametersDone = new HashSet<VoltageCurrentCode>();
            HashSet<VoltageCurrentCode> _ParametersNotDone = new HashSet<VoltageCurrentCode>();
            // This count is filled from the frequency signal right after that signal is
            // initialized. It is the number of passes of every per-cycle loop in the calculation
            // stage, whichever of the three loops runs.
            int _NumberOfCycles = 0;
            // The flag is set when any code has a class A computation type, and it is never
            // cleared inside the loop. One class A code is therefore enough to run class A
            // grouping, class A calculation and the flush step for the whole block.
            bool _CalculateTenMinutesGroup = false;
            // The flag is declared outside the loop but set again at the start of each iteration,
            // because it describes only the code being processed at that moment.
            bool _Statistics = false;
            
            //  We must have 50 Hz signal
            if (BinarySignals[BinaryParameter.Frequency] == null)
            {
                // The Dictionary indexer throws KeyNotFoundException when the Frequency key is
                // absent, and this line throws when the key is present but holds null. Both happen
                // outside any try, so the whole call ends before any parameter is examined or any
                // result is created.
                throw new NotSupportedException("No Frequency!!!");
            }
            //  Frequency must be InitializeFirst
            _SignalCollection.InitializeFrequency((BinaryFrequencySignal)BinarySignals[BinaryParameter.Frequency]);

            // The frequency signal must be initialized before any phase signal because the cycle
            // count used for every loop comes from it. For example, a block whose frequency signal
            // holds 150 cycles gives _NumberOfCycles = 150, and so 150 passes of whichever
            // calculation loop runs.
            _NumberOfCycles = _SignalCollection.Frequency.NumberOfCycles;
            //  Go through thr binary signal and initialize each binary signal to the processing
            foreach (ParameterCode _ParameterSerialized in Parameters)
            {
                //  Parameter must be VC Code
                VoltageCurrentCode _Parameter = _ParameterSerialized as VoltageCurrentCode;

                // Every entry in Parameters must be a VoltageCurrentCode. The as-cast above gives
                // null for anything else, and reading its properties here throws
                // NullReferenceException. That happens before either try block of the iteration,
                // so it ends the whole call.
                CodesVoltageCurrentType _VoltageCurrentType = _Parameter.VoltageCurrentType;
                CodesComputationType _ComputationType = _Parameter.ComputationType;
                CodesPhase _Phase = _Parameter.Phase;
                CodesGroup _Group = _Parameter.Group;
                CodesAggregationType _AggregationType = _Parameter.AggregationType;
                // The harmonic setting is read here but is used only by the power groups. There it
                // chooses among the fundamental-only summary, the all-except-first-harmonic
                // summary and the total summary.
                CodeHarmonicsInCalculation _HarmonicsInCalculation = _Parameter.HarmonicsInCalculation;
                AvgCalculationType _AvgType = _Parameter.AvgType;
                // _PhaseType starts as Base and is overwritten by each phase step it reaches. Its
                // final value is passed with the signal when that signal is registered for
                // calculation. The values used are Base for one channel, Delta for a line-to-line
                // pair, Triple for three phases and Power for power signals.
                PhaseType _PhaseType = PhaseType.Base;
                // The code text is captured before both try blocks so that the error log of the
                // group step can name the code even when setup has failed.
                string _ParameterString = _Parameter.ToString();
                bool _IsClassCalculationNeeded = false;
                
                // Only the three class A computation types turn on class A processing. For every
                // other type, the class A signal references stay null, and any aggregation other
                // than Base that reads them fails in the group step.
                switch (_ComputationType)
                {
                    case CodesComputationType.BinaryClassABased:
                    case CodesComputationType.BinaryWaveBasedClassA:
                    case CodesComputationType.BinaryClassABasedHarmonic:
                        _IsClassCalculationNeeded = true;
                        // This assignment is the only place in the loop that sets the ten-minute
                        // flag. Once any class A code has been seen, the class A path of the
                        // calculation stage is used for the whole block.
                        _CalculateTenMinutesGroup = true;
                        break;
                }

                //  If we need for binary waveform in future the we can give up on the attribute here
                CodesAttribute _AttributeInUse;
                // When the data object asks for binary computed signals, every summary is built
                // with the Base attribute, whatever attribute the code carries. Otherwise the
                // code's own attribute is used. A MinMaxAvg attribute, for example, later produces
                // one summary signal per attribute.
                if (_CurrentDataObject.IsBinaryComputedSignalNeeded == true)
                {
                    _AttributeInUse = CodesAttribute.Base;
                }
                else
                {
                    _AttributeInUse = _Parameter.ParameterAttribute;
                }

                // A code can fill up to four signal references. The group switch reads the base or
                // class A signal, plain or power, according to aggregation type and group. The
                // registration step after it prefers the power signal over the plain one and the
                // class A signal over the base one.
                SignalDataBase _OneSignal = null;
                ISignalPowerBase _OneSignalPower = null;
                
                //  Class A properties
                SignalDataBaseClassA _OneSignalClassA = null;
                ISIgnalPowerClassA _OneSignalPowerClassA = null;
                

                _Statistics = false;
                // StatisticsCode instances take separate branches in the RMS, THD, power,
                // frequency and FFT-frequency groups. In the result stage their summaries are read
                // as SummaryDataStatistics and are handled before every other code.
                if (_ParameterSerialized is StatisticsCode)
                {
                    _Statistics = true;
                }

                // _Success records whether the phase signals could be built, and
                // _GoodForStatistics records whether the summary step accepted the code. Both must
                // be true for the code to enter the done set, whatever the code's kind.
                bool _Success = true;
                bool _GoodForStatistics = true;


                //  A phase set is resolved by the network topology
                if (_Parameter.Phase == CodesPhase.L123TopologyDependent)
                {
                    // Only the local _Phase changes here; the code object keeps
                    // L123TopologyDependent. SingleLN and Two_Phase_TR resolve to L123Delta, while
                    // SingleLL, Delta and every other topology resolve to L123. For example, a
                    // SingleLN block takes the L123Delta case, where V1 and V2 build V12 and a
                    // three-phase signal is made from it.
                    switch (_NetworkTopology)
                    {
                        case NetworkTopology.SingleLN:
                        case NetworkTopology.Two_Phase_TR:
                            _Phase = CodesPhase.L123Delta;

                            break;
                        case NetworkTopology.SingleLL:
                        case NetworkTopology.Delta:
                            _Phase = CodesPhase.L123;
                            
                            break;

                        default:
                            _Phase = CodesPhase.L123;
                            break;

                    }
                   
                }
                // This try covers phase setup only. Typical failures are a failed cast of a binary
                // signal, a missing key read without a ContainsKey test, or the fifth-channel
                // NotSupportedException. Each one is caught, logged with the phase and turned into
                // a failed code, and the loop continues with the next code.
                try
                {
                    // Each phase case runs in the same order: a voltage step, then a current step,
                    // then a power step. The power step runs only for VoltageAndCurrent codes
                    // whose earlier steps both succeeded. For such codes the current step replaces
                    // _OneSignal, so the power signal is the one registered. A phase value without
                    // a case leaves every signal reference null.
                    switch (_Phase)
                    {
                        //  One Phase
                        case CodesPhase.L1:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // ContainsKey guards the cast that follows. A missing V1 is logged
                                // and marks the code as failed instead of throwing, so the catch
                                // below is not reached on this path.
                                if (BinarySignals.ContainsKey(BinaryParameter.V1) == true)
                                {
                                    // InitializeSinglePhase fills the V1 slot of the collection
                                    // from the binary samples. The slot is then read back as the
                                    // signal the summary will be attached to.
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                    _OneSignal = _SignalCollection.V1;

                                    // For class A codes the same phase is also created in the
                                    // class A collection. The binary parameter is added to the
                                    // cycle list so that its samples are queued for class A
                                    // grouping in every pass of the calculation loop.
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                        _OneSignalClassA = _SignalClassACollection.V1;

                                    }
                                }
                                else
                                {
                                    // Logging and clearing _Success do not stop the case. The
                                    // current step is still evaluated, and the power step is
                                    // skipped because _Success is false, so a VoltageAndCurrent
                                    // code gets no power signal.
                                    _Logger.Report(LogType.Error, "Phase 1 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;

                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // This step runs for Current and VoltageAndCurrent codes. For
                                // VoltageAndCurrent it runs after the voltage step and replaces
                                // _OneSignal with I1, while V1 stays in the collection for the
                                // power step.
                                if (BinarySignals.ContainsKey(BinaryParameter.I1) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                    _OneSignal = _SignalCollection.I1;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                        _OneSignalClassA = _SignalClassACollection.I1;
                                    }
                                }
                                else
                                {
                                    // A missing I1 fails the code even when V1 was found. For a
                                    // VoltageAndCurrent code this also prevents P1 from being
                                    // created.
                                    _Logger.Report(LogType.Error, "Phase 1 Current was not found", SolsaVelLog.TagList ( LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;
                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // Power needs both V1 and I1 to have been found. If either step
                                // logged a failure, no power signal is built and _PhaseType keeps
                                // the Base value set by the current step.
                                if (_Success == true)
                                {
                                    // InitializePower receives only the signal code, so it is
                                    // called after V1 and I1 have been placed in the collection.
                                    // Class A gets the matching P1 phase only when class A
                                    // processing is on.
                                    _SignalCollection.InitializePower(CodeSignals.P1);
                                    _OneSignalPower = _SignalCollection.P1;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.P1);
                                        _OneSignalPowerClassA = _SignalClassACollection.P1;
                                    }
                                    // _PhaseType becomes Power, and that value is passed with the
                                    // power signal when it is registered for calculation after the
                                    // group step.
                                    _PhaseType = PhaseType.Power;
                                }
                            }
                            break;

                        //  Two Phase
                        case CodesPhase.L2:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // The second channel follows the same three steps as L1, using V2,
                                // I2 and P2. Each channel is checked with ContainsKey before its
                                // cast.
                                if (BinarySignals.ContainsKey(BinaryParameter.V2) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V2]);
                                    _OneSignal = _SignalCollection.V2;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.V2);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V2);
                                        _OneSignalClassA = _SignalClassACollection.V2;
                                    }
                                   
                                }
                                else
                                {
                                    // A missing V2 fails the code, but the current step still
                                    // runs. For a Current-only code this branch is not entered at
                                    // all.
                                    _Logger.Report(LogType.Error, "Phase 2 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;
                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (BinarySignals.ContainsKey(BinaryParameter.I2) == true)
                                {
                                    // For VoltageAndCurrent codes I2 replaces V2 in _OneSignal. V2
                                    // stays initialized in the collection so that P2 can be built
                                    // from both channels.
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.I2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I2]);
                                    _OneSignal = _SignalCollection.I2;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.I2);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.I2);
                                        _OneSignalClassA = _SignalClassACollection.I2;
                                    }
                                   
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 2 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;
                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (_Success == true)
                                {
                                    // P2 is created only after both V2 and I2 were initialized
                                    // without a failure, and the class A copy only for class A
                                    // codes.
                                    _SignalCollection.InitializePower(CodeSignals.P2);
                                    _OneSignalPower = _SignalCollection.P2;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.P2);
                                        _OneSignalPowerClassA = _SignalClassACollection.P2;
                                    }
                                    _PhaseType = PhaseType.Power;
                                }
                            }
                            break;

                        //  Phase 3
                        case CodesPhase.L3:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // The third channel repeats the pattern with V3, I3 and P3. Class
                                // A phases and cycle-list entries are added only when class A
                                // processing is on for this code.
                                if (BinarySignals.ContainsKey(BinaryParameter.V3) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V3]);
                                    _OneSignal = _SignalCollection.V3;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.V3);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V3);
                                        _OneSignalClassA = _SignalClassACollection.V3;
                                    }
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 3 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;
                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (BinarySignals.ContainsKey(BinaryParameter.I3) == true)
                                {
                                    // The current step for L3 mirrors L1 and L2. A missing I3 is
                                    // logged and fails the code, and the power step is then
                                    // skipped.
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.I3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I3]);
                                    _OneSignal = _SignalCollection.I3;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.I3);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.I3);
                                        _OneSignalClassA = _SignalClassACollection.I3;
                                    }
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 3 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;
                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (_Success == true)
                                {
                                    // P3 is the power signal registered for this code, and its
                                    // _PhaseType is Power, in the same way as for the other single
                                    // phases.
                                    _SignalCollection.InitializePower(CodeSignals.P3);
                                    _OneSignalPower = _SignalCollection.P3;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.P3);
                                        _OneSignalPowerClassA = _SignalClassACollection.P3;
                                    }
                                    _PhaseType = PhaseType.Power;
                                }
                            }
                            break;

                        //  Neutral
                        case CodesPhase.LN:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // The neutral channel uses VN, IN and PN with the same checks. The
                                // code's topology is not consulted for single channels.
                                if (BinarySignals.ContainsKey(BinaryParameter.VN) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.VN, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.VN]);
                                    _OneSignal = _SignalCollection.VN;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.VN);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.VN);
                                        _OneSignalClassA = _SignalClassACollection.VN;
                                    }
                                }
                                else
                                {
                                    // A neutral failure follows the same rule as the other single
                                    // phases: the code lands in the not-done set and any power
                                    // step is skipped.
                                    _Logger.Report(LogType.Error, "Phase N Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;
                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (BinarySignals.ContainsKey(BinaryParameter.IN) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.IN, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.IN]);
                                    _OneSignal = _SignalCollection.IN;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.IN);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.IN);
                                        _OneSignalClassA = _SignalClassACollection.IN;
                                    }
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase N Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;
                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (_Success == true)
                                {
                                    // PN is created only after VN and IN were both found, so a
                                    // neutral power code needs both neutral channels in
                                    // BinarySignals.
                                    _SignalCollection.InitializePower(CodeSignals.PN);
                                    _OneSignalPower = _SignalCollection.PN;
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.PN);
                                        _OneSignalPowerClassA = _SignalClassACollection.PN;
                                    }
                                    _PhaseType = PhaseType.Power;
                                }
                            }
                            break;

                        //  Fifth channel
                        case CodesPhase.L5:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // The fifth channel has no voltage. Any Voltage or
                                // VoltageAndCurrent code on L5 throws here, and the catch below
                                // logs a problem in phase L5 and marks the code failed. As a
                                // result, only Current codes reach the next step.
                                throw new NotSupportedException("V5 is not supported for voltage");
                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // I5 is built only in the cycle-by-cycle collection. No class A
                                // phase and no cycle-list entry are created, so a class A code on
                                // L5 keeps _OneSignalClassA null and fails in the group step.
                                if (BinarySignals.ContainsKey(BinaryParameter.I5) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.I5, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I5]);
                                    _OneSignal = _SignalCollection.I5;
                                }
                                else
                                {
                                    // A missing I5 marks the code as failed without writing a log
                                    // entry, unlike the other channels.
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Base;
                            }
                            // Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (_Success == true)
                                {
                                    throw new NotSupportedException("P5 is not supported for voltage");
                                }
                            }
                            break;

                        //  One + Two
                        case CodesPhase.L12:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // V12 needs both V1 and V2. The two single phases are initialized
                                // before InitializeDualPhase, which receives only the dual
                                // signal's code, so both must already be in the collection.
                                if (BinarySignals.ContainsKey(BinaryParameter.V1) == true && BinarySignals.ContainsKey(BinaryParameter.V2) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V2]);
                                    _SignalCollection.InitializeDualPhase(CodeSignals.V12);
                                    _OneSignal = _SignalCollection.V12;

                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        // For class A the two single phases and the pair are all
                                        // created. Both binary channels join the cycle list, so
                                        // their samples reach the class A groups.
                                        _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                        _SignalClassACollection.InitializePhase(CodeSignals.V2);
                                        _SignalClassACollection.InitializePhase(CodeSignals.V12);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V2);
                                        _OneSignalClassA = _SignalClassACollection.V12;
                                    }
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 12 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                // _PhaseType is Delta for a line-to-line pair. It is set even when
                                // a channel is missing, but in that case the code has already
                                // failed and is not registered.
                                _PhaseType = PhaseType.Delta;
                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                _PhaseType = PhaseType.Delta;
                                // In Delta or SingleLL topology no current signal is produced for
                                // L12. When class A is needed, I1, I2 and I12 are prepared in the
                                // class A collection. In every case _Success is then set false, so
                                // the code lands in the not-done set and a VoltageAndCurrent code
                                // gets no power signal.
                                if (_NetworkTopology == NetworkTopology.Delta || _NetworkTopology == NetworkTopology.SingleLL)
                                {
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        if (BinarySignals.ContainsKey(BinaryParameter.I2) == true && BinarySignals.ContainsKey(BinaryParameter.I1) == true)
                                        {
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I2]);
                                            _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                            _SignalClassACollection.InitializePhase(CodeSignals.I2);
                                            _SignalClassACollection.InitializePhase(CodeSignals.I12);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.I2);
                                        }
                                        else
                                        {
                                            _Logger.Report(LogType.Error, "Phase 1 and 2 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                        }
                                    }
                                    _Success = false;
                                }
                                else
                                {
                                    // In other topologies I1 must be present. SingleLN uses I1
                                    // alone as the L12 current and switches _PhaseType back to
                                    // Base. Any other topology also needs I2 and forms I12,
                                    // keeping _PhaseType Delta.
                                    if (BinarySignals.ContainsKey(BinaryParameter.I1) == true)
                                    {
                                        if (_NetworkTopology == NetworkTopology.SingleLN)
                                        {
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                            _OneSignal = _SignalCollection.I1;
                                            if (_IsClassCalculationNeeded == true)
                                            {
                                                _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                                _OneSignalClassA = _SignalClassACollection.I1;
                                            }

                                            _PhaseType = PhaseType.Base;
                                        }
                                        else if (BinarySignals.ContainsKey(BinaryParameter.I2) == true)
                                        {
                                            // Both single currents are initialized before the dual
                                            // current I12, matching the order used for the voltage
                                            // pair.
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I2]);
                                            _SignalCollection.InitializeDualPhase(CodeSignals.I12);
                                            _OneSignal = _SignalCollection.I12;
                                            if (_IsClassCalculationNeeded == true)
                                            {
                                                _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I2);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I12);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I2);
                                                _OneSignalClassA = _SignalClassACollection.I12;
                                            }
                                        }
                                        else
                                        {
                                            // In a non-SingleLN topology with I1 present but I2
                                            // absent, the code fails here, and the power step is
                                            // skipped.
                                            _Logger.Report(LogType.Error, "Phase 2 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                            _Success = false;
                                        }

                                        
                                    }
                                    else
                                    {
                                      
                                        _Logger.Report(LogType.Error, "Phase 1 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                        _Success = false;
                                    }
                                }
                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // In SingleLN the L12 power is built from the pair voltage V12 and
                                // the single current I1 through the power-without-all-phases
                                // signal. Every other topology that reaches this point uses P12
                                // from the collection.
                                if (_Success == true)
                                {
                                    if (_NetworkTopology == NetworkTopology.SingleLN)
                                    {
                                        // The signal objects are passed directly here, rather than
                                        // codes, so V12 and I1 must already have been created by
                                        // the steps above; that holds whenever _Success is still
                                        // true.
                                        _SignalCollection.InitializePowerWithoutAllPhases(_SignalCollection.V12, _SignalCollection.I1);
                                        _OneSignalPower = _SignalCollection.PowerWithoutAllPhases;

                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePowerWithoutAllPhases(_SignalClassACollection.V12,_SignalClassACollection.I1);
                                            _OneSignalPowerClassA = _SignalClassACollection.PowerWithoutAllPhases;

                                        }
                                      
                                    }
                                    else
                                    {
                                        _SignalCollection.InitializePower(CodeSignals.P12);
                                        _OneSignalPower = _SignalCollection.P12;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.P12);
                                            _OneSignalPowerClassA = _SignalClassACollection.P12;
                                        }
                                    }
                                    // _PhaseType is Power whichever of the two power signals was
                                    // built.
                                    _PhaseType = PhaseType.Power;
                                }
                            }
                            break;

                        //  Two + Three
                        case CodesPhase.L23:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // L23 mirrors L12 with channels 2 and 3. V2 and V3 must both be
                                // present before V23 can be formed, and the class A pair is added
                                // only for class A codes.
                                if (BinarySignals.ContainsKey(BinaryParameter.V2) == true && BinarySignals.ContainsKey(BinaryParameter.V3) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V2]);
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V3]);
                                    _SignalCollection.InitializeDualPhase(CodeSignals.V23);
                                    _OneSignal = _SignalCollection.V23;

                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.V2);
                                        _SignalClassACollection.InitializePhase(CodeSignals.V3);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V2);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V3);
                                        _SignalClassACollection.InitializePhase(CodeSignals.V23);
                                        _OneSignalClassA = _SignalClassACollection.V23;
                                    }
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 23 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Delta;
                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                _PhaseType = PhaseType.Delta;
                                // As for L12, Delta and SingleLL produce no L23 current signal.
                                // They prepare I2, I3 and I23 for class A when needed and then
                                // always mark the code as failed.
                                if (_NetworkTopology == NetworkTopology.Delta || _NetworkTopology == NetworkTopology.SingleLL)
                                {
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        if (BinarySignals.ContainsKey(BinaryParameter.I2) == true && BinarySignals.ContainsKey(BinaryParameter.I3) == true)
                                        {
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I2]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I3]);
                                            _SignalClassACollection.InitializePhase(CodeSignals.I2);
                                            _SignalClassACollection.InitializePhase(CodeSignals.I3);

                                            _SignalClassACollection.InitializePhase(CodeSignals.I23);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.I2);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.I3);
                                        }
                                        else
                                        {
                                            _Logger.Report(LogType.Error, "Phase 2 and 3 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                        }
                                    }
                                    _Success = false;
                                }
                                else
                                {
                                    // In other topologies I2 is required. SingleLN uses I2 alone
                                    // with _PhaseType Base, and other topologies also require I3
                                    // to form I23.
                                    if (BinarySignals.ContainsKey(BinaryParameter.I2) == true)
                                    {
                                        if (_NetworkTopology == NetworkTopology.SingleLN)
                                        {
                                            
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I2]);
                                            _OneSignal = _SignalCollection.I2;
                                            if (_IsClassCalculationNeeded == true)
                                            {
                                                _SignalClassACollection.InitializePhase(CodeSignals.I2);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I2);
                                                _OneSignalClassA = _SignalClassACollection.I2;
                                            }
                                            _PhaseType = PhaseType.Base;
                                        }
                                        else if (BinarySignals.ContainsKey(BinaryParameter.I3) == true)
                                        {
                                            // For the dual current, the single phases are created
                                            // first and then I23, and in class A the pair is added
                                            // after its two phases.
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I2]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I3]);
                                            _SignalCollection.InitializeDualPhase(CodeSignals.I23);
                                            _OneSignal = _SignalCollection.I23;
                                            if (_IsClassCalculationNeeded == true)
                                            {
                                                _SignalClassACollection.InitializePhase(CodeSignals.I2);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I3);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I23);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I2);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I3);
                                                _OneSignalClassA = _SignalClassACollection.I23;
                                            }
                                        }
                                        else
                                        {
                                            _Logger.Report(LogType.Error, "Phase 3 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                            _Success = false;
                                        }
                                       
                                    }
                                    else
                                    {
                                        // A missing I2 is logged and fails the code without I3
                                        // being examined.
                                        _Logger.Report(LogType.Error, "Phase 2 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                        _Success = false;
                                    }
                                   
                                }
                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (_Success == true)
                                {
                                    // In SingleLN the L23 power combines V23 with the single
                                    // current I2. Other topologies use P23, and class A gets the
                                    // matching signal when needed.
                                    if (_NetworkTopology == NetworkTopology.SingleLN)
                                    {
                                        _SignalCollection.InitializePowerWithoutAllPhases(_SignalCollection.V23, _SignalCollection.I2);
                                        _OneSignalPower = _SignalCollection.PowerWithoutAllPhases;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePowerWithoutAllPhases(_SignalClassACollection.V23, _SignalClassACollection.I2);
                                            _OneSignalPowerClassA = _SignalClassACollection.PowerWithoutAllPhases;
                                        }
                                    }
                                    else
                                    {
                                        _SignalCollection.InitializePower(CodeSignals.P23);
                                        _OneSignalPower = _SignalCollection.P23;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.P23);
                                            _OneSignalPowerClassA = _SignalClassACollection.P23;
                                        }
                                    }
                                    _PhaseType = PhaseType.Power;
                                }
                            }
                            break;

                        //  One + Three
                        case CodesPhase.L31:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // L31 reads V3 first and V1 second, matching the order in the V31
                                // name. Both must be present.
                                if (BinarySignals.ContainsKey(BinaryParameter.V3) == true && BinarySignals.ContainsKey(BinaryParameter.V1) == true)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V3]);
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                    _SignalCollection.InitializeDualPhase(CodeSignals.V31);
                                    _OneSignal = _SignalCollection.V31;

                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        _SignalClassACollection.InitializePhase(CodeSignals.V3);
                                        _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                        _SignalClassACollection.InitializePhase(CodeSignals.V31);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V3);
                                        _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                        _OneSignalClassA = _SignalClassACollection.V31;
                                    }
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 31 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                _PhaseType = PhaseType.Delta;
                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                _PhaseType = PhaseType.Delta;
                                // Delta and SingleLL again leave L31 current without a signal and
                                // mark the code as failed after any class A preparation of I3, I1
                                // and I31.
                                if (_NetworkTopology == NetworkTopology.Delta || _NetworkTopology == NetworkTopology.SingleLL)
                                {
                                    if (_IsClassCalculationNeeded == true)
                                    {
                                        if (BinarySignals.ContainsKey(BinaryParameter.I3) == true && BinarySignals.ContainsKey(BinaryParameter.I1) == true)
                                        {
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I3]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                            _SignalClassACollection.InitializePhase(CodeSignals.I3);
                                            _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                            _SignalClassACollection.InitializePhase(CodeSignals.I31);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.I3);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                        }
                                        else
                                        {
                                            _Logger.Report(LogType.Error, "Phase 3 and 1 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                            
                                        }
                                    }
                                    _Success = false;
                                }
                                else
                                {
                                    // In other topologies I3 is the required channel. SingleLN
                                    // uses it alone, and other topologies pair it with I1 to form
                                    // I31.
                                    if (BinarySignals.ContainsKey(BinaryParameter.I3) == true)
                                    {
                                        if (_NetworkTopology == NetworkTopology.SingleLN)
                                        {
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I3]);
                                            _OneSignal = _SignalCollection.I3;
                                            if (_IsClassCalculationNeeded == true)
                                            {
                                                _SignalClassACollection.InitializePhase(CodeSignals.I3);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I3);
                                                _OneSignalClassA = _SignalClassACollection.I3;
                                            }
                                           
                                            _PhaseType = PhaseType.Base;
                                        }
                                        else if (BinarySignals.ContainsKey(BinaryParameter.I1) == true)
                                        {
                                            // I3 and I1 are initialized before I31, so the dual
                                            // current always finds both single phases in the
                                            // collection.
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I3]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                            _SignalCollection.InitializeDualPhase(CodeSignals.I31);
                                            _OneSignal = _SignalCollection.I31;
                                            if (_IsClassCalculationNeeded == true)
                                            {
                                                _SignalClassACollection.InitializePhase(CodeSignals.I3);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I31);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I3);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                                _OneSignalClassA = _SignalClassACollection.I31;
                                            }
                                        }
                                        else
                                        {
                                            _Logger.Report(LogType.Error, "Phase 1 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                            _Success = false;
                                        }

                                        
                                    }
                                    else
                                    {
                                        _Logger.Report(LogType.Error, "Phase 3 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                        _Success = false;
                                    }
                                }
                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (_Success == true)
                                {
                                    // In SingleLN the L31 power is V31 with I3. Otherwise P31 is
                                    // used, with the class A copy for class A codes.
                                    if (_NetworkTopology == NetworkTopology.SingleLN)
                                    {
                                        _SignalCollection.InitializePowerWithoutAllPhases(_SignalCollection.V31, _SignalCollection.I3);
                                        _OneSignalPower = _SignalCollection.PowerWithoutAllPhases;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePowerWithoutAllPhases(_SignalClassACollection.V31, _SignalClassACollection.I3);
                                            _OneSignalPowerClassA = _SignalClassACollection.PowerWithoutAllPhases;
                                        }
                                    }
                                    else
                                    {
                                        _SignalCollection.InitializePower(CodeSignals.P31);
                                        _OneSignalPower = _SignalCollection.P31;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.P31);
                                            _OneSignalPowerClassA = _SignalClassACollection.P31;
                                        }
                                    }
                                    _PhaseType = PhaseType.Power;
                                }
                            }
                            break;

                        //  Three Phase
                        case CodesPhase.L123:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // V1 is required in every topology. SingleLN, SingleLL and
                                // LowVoltageRadial build the three-phase voltage from V1 alone,
                                // with _PhaseType Base. Other topologies also need V2 and V3,
                                // build V123 and set Triple.
                                if (BinarySignals.ContainsKey(BinaryParameter.V1) == true)
                                {
                                    if (_NetworkTopology == NetworkTopology.SingleLN || _NetworkTopology == NetworkTopology.SingleLL || _NetworkTopology == NetworkTopology.LowVoltageRadial)
                                    {
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                        // The three-phase signal is made from the V1 object
                                        // already in the collection. That is why V1 is initialized
                                        // on the line above.
                                        _SignalCollection.InitializeTripleDataVoltageWithoutAllPhases(_SignalCollection.V1);
                                        _OneSignal = _SignalCollection.V123WithoutAllPhases;

                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                            // The class A variant receives the V123 code type
                                            // along with V1. Its result, V123WithoutAllPhases,
                                            // becomes the class A signal for this code.
                                            _SignalClassACollection.InitializeTripleDataVoltageWithoutAllPhases(_SignalClassACollection.V1,BinaryBasedBasicCodesType.V123);
                                            _OneSignalClassA = _SignalClassACollection.V123WithoutAllPhases;
                                        }

                                        _PhaseType = PhaseType.Base;
                                    }
                                    else if (BinarySignals.ContainsKey(BinaryParameter.V2) == true && BinarySignals.ContainsKey(BinaryParameter.V3) == true)
                                    {
                                        // All three single phases are initialized before
                                        // InitializeTriplePhase, which receives only the V123
                                        // code.
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V2]);
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V3]);
                                        _SignalCollection.InitializeTriplePhase(CodeSignals.V123);
                                        _OneSignal = _SignalCollection.V123;

                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            // Class A needs the three single phases plus V123, and
                                            // all three binary channels join the cycle list.
                                            _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V2);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V3);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V123);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V2);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V3);
                                            _OneSignalClassA = _SignalClassACollection.V123;
                                        }

                                        _PhaseType = PhaseType.Triple;
                                    }
                                    else
                                    {
                                        // With V1 present but V2 or V3 missing outside the single
                                        // topologies, the code fails here.
                                        _Logger.Report(LogType.Error, "Phase 2 && Phase 3 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                        _Success = false;
                                    }
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 1 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }
                                
                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // The current step follows the voltage logic. I1 is always
                                // required, the three single topologies build I123WithoutAllPhases
                                // from I1 with Base, and others require I2 and I3 for I123 with
                                // Triple.
                                if (BinarySignals.ContainsKey(BinaryParameter.I1) == true  )
                                {
                                    if (_NetworkTopology == NetworkTopology.SingleLN || _NetworkTopology == NetworkTopology.SingleLL || _NetworkTopology == NetworkTopology.LowVoltageRadial)
                                    {
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                        _SignalCollection.InitializeTripleDataCurrentWithoutAllPhases(_SignalCollection.I1);
                                        _OneSignal = _SignalCollection.I123WithoutAllPhases;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                            // The class A three-phase current is built from the
                                            // class A I1 with the I123 code type, and I1 is queued
                                            // in the cycle list.
                                            _SignalClassACollection.InitializeTripleDataCurrentWithoutAllPhases(_SignalClassACollection.I1, BinaryBasedBasicCodesType.I123);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                            _OneSignalClassA = _SignalClassACollection.I123WithoutAllPhases;
                                        }
                                       
                                        _PhaseType = PhaseType.Base;
                                    }
                                    else
                                    {
                                        if ( BinarySignals.ContainsKey(BinaryParameter.I2) == true && BinarySignals.ContainsKey(BinaryParameter.I3) == true)
                                        {
                                            // Each current is initialized before I123, and in
                                            // class A the three phases are created and queued
                                            // before I123 itself.
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I2]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I3]);
                                            _SignalCollection.InitializeTriplePhase(CodeSignals.I123);
                                            _OneSignal = _SignalCollection.I123;
                                            if (_IsClassCalculationNeeded == true)
                                            {
                                                _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I2);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I3);

                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I2);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I3);

                                                _SignalClassACollection.InitializePhase(CodeSignals.I123);
                                                _OneSignalClassA = _SignalClassACollection.I123;
                                            }

                                            _PhaseType = PhaseType.Triple;
                                        }
                                        else
                                        {
                                            // Missing I2 or I3 outside the single topologies fails
                                            // the code, and a VoltageAndCurrent code then gets no
                                            // power.
                                            _Logger.Report(LogType.Error, "Phase 2 and Phase 3 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                            
                                            _Success = false;
                                        }
                                    }
                                   
                                   
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 1 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }


                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // Power uses three layouts. SingleLN and SingleLL use P1 alone.
                                // LowVoltageRadial wraps P1 in the always-zero power signal. Every
                                // other topology builds P1, P2 and P3 and then P123.
                                if (_Success == true)
                                {
                                    if (_NetworkTopology == NetworkTopology.SingleLN || _NetworkTopology == NetworkTopology.SingleLL)
                                    {
                                        // In single topologies, P1 is the power signal registered,
                                        // with _PhaseType Power.
                                        _SignalCollection.InitializePower(CodeSignals.P1);
                                        _OneSignalPower = _SignalCollection.P1;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.P1);
                                            _OneSignalPowerClassA = _SignalClassACollection.P1;
                                        }
                                        _PhaseType = PhaseType.Power;
                                    }
                                    else if (_NetworkTopology == NetworkTopology.LowVoltageRadial)
                                    {
                                        // In LowVoltageRadial, P1 is created and then handed to
                                        // InitializeAlwaysZeroPower. The resulting PowerAlwaysZero
                                        // object is registered, with _PhaseType Triple rather than
                                        // Power.
                                        _SignalCollection.InitializePower(CodeSignals.P1);
                                        _SignalCollection.InitializeAlwaysZeroPower(_SignalCollection.P1);

                                        _OneSignalPower = _SignalCollection.PowerAlwaysZero;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            // The class A side creates its own P1 and wraps it
                                            // through InitializePowerAlwaysZero.
                                            _SignalClassACollection.InitializePhase(CodeSignals.P1);
                                            _SignalClassACollection.InitializePowerAlwaysZero(_SignalClassACollection.P1);
                                            _OneSignalPowerClassA = _SignalClassACollection.PowerAlwaysZero;
                                        }

                                        _PhaseType = PhaseType.Triple;
                                    }
                                    else
                                    {
                                        // Each per-phase power is created before P123, so all
                                        // three exist when the total is initialized from its code
                                        // alone.
                                        _SignalCollection.InitializePower(CodeSignals.P1);
                                        _SignalCollection.InitializePower(CodeSignals.P2);
                                        _SignalCollection.InitializePower(CodeSignals.P3);
                                        _SignalCollection.InitializePower(CodeSignals.P123);

                                        _OneSignalPower = _SignalCollection.P123;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            // For class A codes the same four power phases are
                                            // created in the class A collection, and P123 becomes
                                            // the class A power signal.
                                            _SignalClassACollection.InitializePhase(CodeSignals.P1);
                                            _SignalClassACollection.InitializePhase(CodeSignals.P2);
                                            _SignalClassACollection.InitializePhase(CodeSignals.P3);
                                            _SignalClassACollection.InitializePhase(CodeSignals.P123);
                                            _OneSignalPowerClassA = _SignalClassACollection.P123;
                                        }
                                        _PhaseType = PhaseType.Triple;
                                    }
                                    
                                }
                            }
                            break;

                        //  Three Phase 
                        //  Change Triple + Delta Triple
                        case CodesPhase.L123Delta:
                            //  Voltage
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Voltage || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // L123Delta needs V1 and V2 in every topology. The three single
                                // topologies build V12 and derive the three-phase line-to-line
                                // voltage from it. Other topologies also need V3 and build all
                                // three pairs before V123Delta.
                                if (BinarySignals.ContainsKey(BinaryParameter.V1) == true && BinarySignals.ContainsKey(BinaryParameter.V2) == true)
                                {
                                    if (_NetworkTopology == NetworkTopology.SingleLN || _NetworkTopology == NetworkTopology.SingleLL || _NetworkTopology == NetworkTopology.LowVoltageRadial)
                                    {
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V2]);
                                        _SignalCollection.InitializeDualPhase(CodeSignals.V12);
                                        // The three-phase voltage here is made from the pair V12,
                                        // not from V1 as in L123. The pair must therefore be
                                        // initialized first.
                                        _SignalCollection.InitializeTripleDataVoltageWithoutAllPhases(_SignalCollection.V12);
                                        _OneSignal = _SignalCollection.V123WithoutAllPhases;

                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V2);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V12);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V2);
                                            // The class A variant is built from the class A V12
                                            // with the V123 code type, after V1, V2 and V12 exist
                                            // in the class A collection.
                                            _SignalClassACollection.InitializeTripleDataVoltageWithoutAllPhases(_SignalClassACollection.V12, BinaryBasedBasicCodesType.V123);
                                            _OneSignalClassA = _SignalClassACollection.V123WithoutAllPhases;
                                        }

                                        // Unlike L123, the single-topology voltage branch here
                                        // sets _PhaseType to Triple.
                                        _PhaseType = PhaseType.Triple;
                                    }
                                    else if (BinarySignals.ContainsKey(BinaryParameter.V3) == true)
                                    {
                                        // All three single phases and all three pairs are
                                        // initialized before V123Delta, so the delta signal finds
                                        // every pair in the collection.
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V2]);
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.V3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V3]);
                                        _SignalCollection.InitializeDualPhase(CodeSignals.V12);
                                        _SignalCollection.InitializeDualPhase(CodeSignals.V23);
                                        _SignalCollection.InitializeDualPhase(CodeSignals.V31);
                                        _SignalCollection.InitializeTriplePhase(CodeSignals.V123Delta);
                                        _OneSignal = _SignalCollection.V123Delta;

                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            // Class A mirrors the full set: three phases, three
                                            // pairs and V123Delta, with the three binary channels
                                            // queued.
                                            _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V2);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V3);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V12);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V23);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V31);
                                            _SignalClassACollection.InitializePhase(CodeSignals.V123Delta);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V2);
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.V3);
                                            _OneSignalClassA = _SignalClassACollection.V123Delta;
                                        }

                                        _PhaseType = PhaseType.Triple;
                                    }
                                    else
                                    {
                                        // With V1 and V2 present but V3 missing outside the single
                                        // topologies, the code fails here.
                                        _Logger.Report(LogType.Error, "Phase 3 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                        _Success = false;
                                    }
                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 1 and Phase 2 Voltage was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }

                            }
                            //  Current
                            if (_VoltageCurrentType == CodesVoltageCurrentType.Current || _VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                // Current on L123Delta starts from I1. The three single topologies
                                // build I123WithoutAllPhases from I1 with _PhaseType Base, and
                                // other topologies build all pairs and I123Delta with Triple.
                                if (BinarySignals.ContainsKey(BinaryParameter.I1) == true)
                                {
                                    if (_NetworkTopology == NetworkTopology.SingleLN || _NetworkTopology == NetworkTopology.SingleLL || _NetworkTopology == NetworkTopology.LowVoltageRadial)
                                    {
                                        _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                        _SignalCollection.InitializeTripleDataCurrentWithoutAllPhases(_SignalCollection.I1);
                                        _OneSignal = _SignalCollection.I123WithoutAllPhases;
                                        
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                            _SignalClassACollection.InitializeTripleDataCurrentWithoutAllPhases(_SignalClassACollection.I1, BinaryBasedBasicCodesType.I123);
                                            _OneSignalClassA = _SignalClassACollection.I123WithoutAllPhases;
                                            _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                        }
                                       
                                        _PhaseType = PhaseType.Base;
                                    }
                                    else
                                    {
                                        // Only I1 and I3 are tested, so I2 must also be present.
                                        // Its indexer read throws KeyNotFoundException when it is
                                        // absent, and the catch below turns that into a failed
                                        // code.
                                        if (BinarySignals.ContainsKey(BinaryParameter.I3) == true)
                                        {
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I1]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I2]);
                                            _SignalCollection.InitializeSinglePhase(CodeSignals.I3, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.I3]);
                                            _SignalCollection.InitializeDualPhase(CodeSignals.I12);
                                            _SignalCollection.InitializeDualPhase(CodeSignals.I23);
                                            _SignalCollection.InitializeDualPhase(CodeSignals.I31);
                                            // The three pair currents are created before
                                            // I123Delta, in the same order as the voltage pairs.
                                            _SignalCollection.InitializeTriplePhase(CodeSignals.I123Delta);
                                            _OneSignal = _SignalCollection.I123Delta;

                                            if (_IsClassCalculationNeeded == true)
                                            {
                                                // Class A gets every phase and pair plus I123Delta,
                                                // and all three binary currents are queued in the
                                                // cycle list.
                                                _SignalClassACollection.InitializePhase(CodeSignals.I1);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I2);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I3);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I12);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I23);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I31);
                                                _SignalClassACollection.InitializePhase(CodeSignals.I123Delta);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I1);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I2);
                                                _SignalCollection.AddParameterToCycleList(BinaryParameter.I3);
                                                _OneSignalClassA = _SignalClassACollection.I123Delta;
                                            }

                                            _PhaseType = PhaseType.Triple;
                                        }
                                        else
                                        {
                                            _Logger.Report(LogType.Error, "Phase 3 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                            _Success = false;
                                        }

                                    }


                                }
                                else
                                {
                                    _Logger.Report(LogType.Error, "Phase 1 and Phase 2 Current was not found", SolsaVelLog.TagList(LogTag.MathProcessor), _UserName);
                                    _Success = false;
                                }


                            }
                            //  Power
                            if (_VoltageCurrentType == CodesVoltageCurrentType.VoltageAndCurrent)
                            {
                                if (_Success == true)
                                {
                                    // In SingleLN or SingleLL the L123Delta power is built from
                                    // V12 and I1 with _PhaseType Power. Both signal objects exist
                                    // because the single-topology voltage and current steps
                                    // created them.
                                    if (_NetworkTopology == NetworkTopology.SingleLN || _NetworkTopology == NetworkTopology.SingleLL)
                                    {
                                        _SignalCollection.InitializePowerWithoutAllPhases(_SignalCollection.V12, _SignalCollection.I1);
                                        _OneSignalPower = _SignalCollection.PowerWithoutAllPhases;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePowerWithoutAllPhases(_SignalClassACollection.V12, _SignalClassACollection.I1);
                                            _OneSignalPowerClassA = _SignalClassACollection.PowerWithoutAllPhases;
                                        }
                                        _PhaseType = PhaseType.Power;
                                    }
                                    else if (_NetworkTopology == NetworkTopology.LowVoltageRadial)
                                    {
                                        // In LowVoltageRadial, P12 is created and wrapped in the
                                        // always-zero power signal. Here _PhaseType is Power,
                                        // unlike the Triple used by L123.
                                        _SignalCollection.InitializePower(CodeSignals.P12);
                                        _SignalCollection.InitializeAlwaysZeroPower(_SignalCollection.P12);

                                        _OneSignalPower = _SignalCollection.PowerAlwaysZero;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.P12);
                                            _SignalClassACollection.InitializePowerAlwaysZero(_SignalClassACollection.P12);
                                            _OneSignalPowerClassA = _SignalClassACollection.PowerAlwaysZero;
                                        }

                                        _PhaseType = PhaseType.Power;
                                    }
                                    else
                                    {
                                        // Other topologies create the three pair powers and then
                                        // P123Delta, which becomes the registered power signal
                                        // with _PhaseType Triple.
                                        _SignalCollection.InitializePower(CodeSignals.P12);
                                        _SignalCollection.InitializePower(CodeSignals.P23);
                                        _SignalCollection.InitializePower(CodeSignals.P31);
                                        _SignalCollection.InitializePower(CodeSignals.P123Delta);

                                        _OneSignalPower = _SignalCollection.P123Delta;
                                        if (_IsClassCalculationNeeded == true)
                                        {
                                            _SignalClassACollection.InitializePhase(CodeSignals.P12);
                                            _SignalClassACollection.InitializePhase(CodeSignals.P23);
                                            _SignalClassACollection.InitializePhase(CodeSignals.P31);
                                            _SignalClassACollection.InitializePhase(CodeSignals.P123Delta);
                                            _OneSignalPowerClassA = _SignalClassACollection.P123Delta;
                                        }
                                        _PhaseType = PhaseType.Triple;
                                    }

                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The log names the resolved phase, not the code's own phase. Clearing
                    // _Success stops the group step from running and sends the code to the
                    // not-done set.
                    _Logger.Report(LogType.Error, "Problem in Phase " + _Phase.ToString(), SolsaVelLog.TagList( LogTag.MathProcessor), ex, _UserName);
                    _Success = false;

                }




                // A second try isolates summary setup. Any exception here is logged with the code
                // and clears _GoodForStatistics. That includes null signal references, invalid
                // casts to triple or power types, and the explicit NotSupportedException for an
                // unsupported aggregation.
                try
                {

                    // The group step runs only for codes whose phase signals were built. Codes
                    // failed in phase setup skip both the summary and the registration.
                    if (_Success == true)
                    {

                       // The group selects which summary to create, and the aggregation type
                       // selects the signal that holds it. Base uses the cycle-by-cycle signal,
                       // while BaseClassA, ThreeSeconds and TenMinutes use the class A signal,
                       // which is null unless the code is class A. Most Base and BaseClassA
                       // branches also raise a time-interval flag that decides which time lists
                       // get allocated.
                       switch (_Group)
                        {
                            //  Wave Form
                            case CodesGroup.Wave:
                            case CodesGroup.WaveBase:
                                // Wave and WaveBase share this switch. Only Base and BaseClassA
                                // are accepted, and any other aggregation throws
                                // NotSupportedException and marks the code not done.
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        // A value of -1 means no override, and the signal keeps
                                        // its own samples-per-cycle setting. Any other value from
                                        // the data object replaces it before the waveform summary
                                        // is created.
                                        if (_CurrentDataObject.NumberOfSamplesForWavePerCycle != -1)
                                        {
                                            _OneSignal.NumberOfSamplesForWavePerCycle = _CurrentDataObject.NumberOfSamplesForWavePerCycle;
                                        }
                                        _OneSignal.InitializeSummaryWaveform();
                                        // Each summary is stored under its code so the result
                                        // stage can look it up. A second Add of the same key would
                                        // throw, but Parameters is a set, so each code reaches
                                        // this point only once.
                                        _CurrentResults.Add(_Parameter, _OneSignal.SummaryWaveform);
                                        // Like the other time flags, this one is a field that is
                                        // only ever set to true here. It makes the calculation
                                        // stage allocate the cycle waveform time-stamp list.
                                        _IsCycleWaveformTimeIntervalNeeded = true;
                                        break;
                                    //  Class A  aggregation
                                    case CodesAggregationType.BaseClassA:
                                        // The class A waveform summary takes the attribute in use
                                        // and raises the group waveform flag, which allocates the
                                        // class A waveform list.
                                        _OneSignalClassA.InitializeSummaryWaveform(_AttributeInUse);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryWaveform);
                                        _IsGroupWaveformTimeIntervalNeeded = true;
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // The fundamental waveform uses the same samples-per-cycle override as
                            // the base waveform and needs the cycle waveform time list. It has no
                            // aggregation switch.
                            case CodesGroup.WaveFundamental:
                                //  100x50 Harmonic
                                if (_CurrentDataObject.NumberOfSamplesForWavePerCycle != -1)
                                {
                                    _OneSignal.NumberOfSamplesForWavePerCycle = _CurrentDataObject.NumberOfSamplesForWavePerCycle;
                                }
                                _OneSignal.InitializeSummaryWaveformFundamental();
                                _CurrentResults.Add(_Parameter, _OneSignal.SummaryWaveformFundamental);
                                _IsCycleWaveformTimeIntervalNeeded = true;
                                break;

                            // Filtered waveforms exist only for class A and raise no time flag. In
                            // the binary path they take the class A waveform list, which is
                            // allocated only if some other code raised the group waveform flag.
                            case CodesGroup.WaveWithFilter:
                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryWaveformWithFilter(_AttributeInUse);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryWaveformWithFilter);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // The digitally filtered waveform is also class A only and is handled
                            // like the filtered waveform in the result stage.
                            case CodesGroup.WaveWithDigitalFilter:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryWaveformWithDigitalFilter(_AttributeInUse);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryWaveformWithDigitalFilter);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // For overlapping-FFT waveforms, a frequency data object is obtained
                            // for this phase and signal. It uses _LastBlockStartTime and
                            // _LastBlockEndTime, which are fields rather than the block bounds
                            // read at the start. The summary lives on that object, not on the
                            // signal.
                            case CodesGroup.WaveWithOverlapingFFTFilter:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        FrequencyData _FrequencyDataNeeded;
                                        // InitializeFrequency is passed the resolved phase and the
                                        // base signal. The summary is initialized on the returned
                                        // FrequencyData and read back from it.
                                        _FrequencyDataNeeded = _SignalCollection.InitializeFrequency(_Phase, _OneSignal, _LastBlockStartTime, _LastBlockEndTime);
                                        _FrequencyDataNeeded.InitializeSummaryWaveformWithOverlapingFFTFilter(_AttributeInUse);
                                        _CurrentResults.Add(_Parameter, _FrequencyDataNeeded.SummaryWaveformWithOverlapingFFTFilter);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;


                            // The separator waveform uses the same frequency data object as the
                            // overlapping-FFT waveform but asks it for the separator summary. The
                            // result stage gives neither one a time list.
                            case CodesGroup.WaveSeparator:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        FrequencyData _FrequencyDataNeeded;
                                        _FrequencyDataNeeded = _SignalCollection.InitializeFrequency(_Phase, _OneSignal, _LastBlockStartTime, _LastBlockEndTime);
                                        _FrequencyDataNeeded.InitializeSummaryWaveformSeparatorWithOverlapingFFTFilter(_AttributeInUse);
                                        _CurrentResults.Add(_Parameter, _FrequencyDataNeeded.SummaryWaveformSeparatorWithOverlapingFFTFilter);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;



                            // Peak and fundamental peak always use the base signal, whatever the
                            // aggregation type. They raise the RMS interval flag so that cycle
                            // start and end lists are allocated.
                            case CodesGroup.Peak:
                                _OneSignal.InitializeSummaryPeak(_AttributeInUse, _AvgType);
                                _CurrentResults.Add(_Parameter, _OneSignal.SummaryPeak);
                                _IsRMSTimeIntervalNeeded = true;
                                break;
                            case CodesGroup.PeakFundamental:
                                _OneSignal.InitializeSummaryPeakFundamental(_AttributeInUse, _AvgType);
                                _CurrentResults.Add(_Parameter, _OneSignal.SummaryPeakFundamental);
                                _IsRMSTimeIntervalNeeded = true;
                                break;

                            //  RMS
                            case CodesGroup.RMS:
                                //  Only in Statistis Mode
                                if (_Statistics == true)
                                {
                                    // In statistics mode, RMS supports only Base and BaseClassA,
                                    // and the three period aggregations throw. When
                                    // SuppressCalculation is true, no summary is created and the
                                    // code is just marked not done.
                                    if (SuppressCalculation == false)
                                    {
                                        switch (_AggregationType)
                                        {
                                            //  Base aggregation
                                            case CodesAggregationType.Base:
                                                // _CurrentStatisticsSteps is a field holding the RMS
                                                // statistics step. The base signal builds its
                                                // statistics summary with it, and no time flag is
                                                // raised because statistics results carry their own
                                                // times.
                                                _OneSignal.InitializeSummaryRMSStatistics(_CurrentStatisticsSteps.StatisticRMSStep);
                                                _CurrentResults.Add(_Parameter, _OneSignal.SummaryRMSStatistics);
                                                break;
                                            //  Class A aggregation
                                            case CodesAggregationType.BaseClassA:
                                                // The class A statistics summary takes no step
                                                // argument and raises the group flag, even though
                                                // the result stage reads statistics times from the
                                                // summary.
                                                _OneSignalClassA.InitializeSummaryRMSStatistics();
                                                _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryRMSStatistics);
                                                _IsGroupTimeIntervalNeeded = true;
                                                break;
                                            //  Class A CP95 aggregation
                                            case CodesAggregationType.ThreeSeconds:
                                                throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);

                                            //  Class A CP99 aggregation
                                            case CodesAggregationType.TenMinutes:
                                                throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                            //  Class A max aggregation
                                            case CodesAggregationType.TwoHours:
                                                throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                            //  Not supported
                                            default:
                                                throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                        }
                                    }
                                    else
                                    {
                                        _GoodForStatistics = false;
                                    }
                                }
                                else
                                {
                                    // Outside statistics mode, TwoHours is accepted without
                                    // creating a summary. Base and BaseClassA raise their time
                                    // flags, while ThreeSeconds and TenMinutes raise none.
                                    switch (_AggregationType)
                                    {
                                        //  Class A max aggregation
                                        case CodesAggregationType.TwoHours:
                                            break;
                                        //  Base aggregation
                                        case CodesAggregationType.Base:
                                            // The base RMS summary uses the attribute in use and
                                            // the averaging type from the code, and needs the
                                            // cycle start and end lists.
                                            _OneSignal.InitializeSummaryRMS(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignal.SummaryRMS);
                                            _IsRMSTimeIntervalNeeded = true;
                                            break;
                                        //  Class A aggregation
                                        case CodesAggregationType.BaseClassA:
                                            _OneSignalClassA.InitializeSummaryRMS(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryRMS);
                                            _IsGroupTimeIntervalNeeded = true;
                                            break;
                                        //  Class A CP95 aggregation
                                        case CodesAggregationType.ThreeSeconds:
                                            // The three-second and ten-minute RMS summaries live
                                            // on the class A signal. A code whose computation type
                                            // is not class A fails here because that signal is
                                            // null.
                                            _OneSignalClassA.InitializeSummaryRMS3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryRMS3SecAggregation);
                                            break;
                                        //  Class A CP99 aggregation
                                        case CodesAggregationType.TenMinutes:
                                            _OneSignalClassA.InitializeSummaryRMS10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryRMS10MinAggregation);
                                            break;
                                        //  Not supported
                                        default:
                                            throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                    }
                                }
                                break;
                            //  True RMS
                            case CodesGroup.TrueRMS:
                                // True RMS accepts only Base. It copies the statistics waveform
                                // sample count from the data object and raises both the cycle
                                // waveform flag and the statistics waveform flag.
                                if (_AggregationType == CodesAggregationType.Base)
                                {
                                    _OneSignal.NumberOfSamplesForStatisticWavePerCycle = _CurrentDataObject.NumberOfSamplesForStatisticsWaveform;
                                    _OneSignal.InitializeSummaryTrueRMS();
                                    _CurrentResults.Add(_Parameter, _OneSignal.SummaryTrueRMS);
                                    _IsCycleWaveformTimeIntervalNeeded = true;
                                    // The statistics waveform list allocated through this flag is
                                    // what the binary path assigns to TrueRMS codes.
                                    _IsStatisticWaveformTimeIntervalNeeded = true;
                                }
                                else
                                {
                                    throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            //  Harmonics RMS
                            case CodesGroup.HarmonicRMS:
                                // Harmonic RMS follows the usual split: Base on the cycle signal
                                // with the RMS flag, BaseClassA on the class A signal with the
                                // group flag, and the two period aggregations on the class A
                                // signal without a flag.
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        _OneSignal.InitializeSummaryRMSHarmonic(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignal.SummaryRMSHarmonic);
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    //  Class A aggregation
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryHRMS(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryHRMS);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    
                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        _OneSignalClassA.InitializeSummaryHRMS3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryHRMS3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        _OneSignalClassA.InitializeSummaryHRMS10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryHRMS10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // For THD, TwoHours is accepted without a summary. Base uses the
                            // statistics summary for statistics codes, or is skipped when
                            // suppressed. Every other accepted aggregation uses the class A
                            // signal.
                            case CodesGroup.THD:
                                switch (_AggregationType)
                                {
                                    //  Class A max aggregation
                                    case CodesAggregationType.TwoHours:
                                        break;
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        //  Statistics mode
                                        if (_Statistics == true)
                                        {
                                            // A suppressed statistics THD code creates nothing and
                                            // is marked not done, which keeps it out of the result
                                            // stage.
                                            if (SuppressCalculation == false)
                                            {
                                                _OneSignal.InitializeSummaryTHDStatistics(_CurrentStatisticsSteps.StatisticTHDStep);
                                                _CurrentResults.Add(_Parameter, _OneSignal.SummaryTHDStatistics);
                                            }
                                            else
                                            {
                                                _GoodForStatistics = false;
                                            }
                                        }
                                        else
                                        {
                                            // The plain THD summary raises the RMS flag. The
                                            // statistics THD branch above raises no flag.
                                            _OneSignal.InitializeSummaryTHD(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignal.SummaryTHD);
                                            _IsRMSTimeIntervalNeeded = true;
                                        }
                                        break;
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryTHD(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryTHD);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        _OneSignalClassA.InitializeSummaryTHD3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryTHD3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        _OneSignalClassA.InitializeSummaryTHD10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryTHD10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // K-factor follows the THD pattern without the statistics and TwoHours
                            // branches.
                            case CodesGroup.KFactor:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        _OneSignal.InitializeSummaryKFactor(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignal.SummaryKFactor);
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        // The class A K-factor and crest-factor initializers carry
                                        // the names InitializeSummaryKFcator and
                                        // InitializeSummaryCrestFcator. They are paired with the
                                        // SummaryKFactor and SummaryCrestFactor properties.
                                        _OneSignalClassA.InitializeSummaryKFcator(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryKFactor);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        _OneSignalClassA.InitializeSummaryKFactor3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryKFactor3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        _OneSignalClassA.InitializeSummaryKFactor10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryKFactor10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // Unbalance and sequence groups cast the signal to SignalDataTriple or
                            // SignalDataTripleClassA. A signal of another type throws
                            // InvalidCastException, which the catch below turns into a not-done
                            // code.
                            case CodesGroup.Negative_Unbalance:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        ((SignalDataTriple)_OneSignal).InitializeSummaryUnbalace(_AttributeInUse, _AvgType);
                                        // The base unbalance summary is read through the same cast
                                        // and needs the cycle start and end lists.
                                        _CurrentResults.Add(_Parameter, ((SignalDataTriple)_OneSignal).SummaryUnbalance);
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryUnbalace(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryUnbalance);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryUnbalance3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryUnbalance3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryUnbalance10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryUnbalance10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Zero unbalance uses the same casts. Its class A initializer name is
                            // spelled InitializeSummaryZeroUnbalance, while the base one is
                            // InitializeSummaryZeroUnbalace.
                            case CodesGroup.Zero_Unbalance:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        ((SignalDataTriple)_OneSignal).InitializeSummaryZeroUnbalace(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTriple)_OneSignal).SummaryZeroUnbalance);
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryZeroUnbalance(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryZeroUnbalance);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryZeroUnbalance3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryZeroUnbalance3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryZeroUnbalance10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryZeroUnbalance10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Positive sequence follows the same four aggregations and the same
                            // cast rule as the unbalance groups.
                            case CodesGroup.Positive_Sequence:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        ((SignalDataTriple)_OneSignal).InitializeSummaryPositiveSequence(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTriple)_OneSignal).SummaryPositiveSequence);
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryPositiveSequence(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryPositiveSequence);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryPositiveSequence3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryPositiveSequence3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryPositiveSequence10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryPositiveSequence10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Negative sequence repeats the pattern, and the three-phase cast
                            // decides whether the code can be done.
                            case CodesGroup.Negative_Sequence:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        ((SignalDataTriple)_OneSignal).InitializeSummaryNegativeSequence(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTriple)_OneSignal).SummaryNegativeSequence);
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryNegativeSequence(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryNegativeSequence);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryNegativeSequence3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryNegativeSequence3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryNegativeSequence10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryNegativeSequence10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Zero sequence is the last of the three-phase groups, with the same
                            // flags per aggregation.
                            case CodesGroup.Zero_Sequence:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        ((SignalDataTriple)_OneSignal).InitializeSummaryZeroSequence(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTriple)_OneSignal).SummaryZeroSequence);
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryZeroSequence(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryZeroSequence);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryZeroSequence3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryZeroSequence3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        ((SignalDataTripleClassA)_OneSignalClassA).InitializeSummaryZeroSequence10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, ((SignalDataTripleClassA)_OneSignalClassA).SummaryZeroSequence10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Crest factor uses the base signal for Base and the class A signal
                            // for every other accepted aggregation.
                            case CodesGroup.Crest:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.Base:
                                        _OneSignal.InitializeSummaryCrestFactor(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignal.SummaryCrestFactor);
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryCrestFcator(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryCrestFactor);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        _OneSignalClassA.InitializeSummaryCrestFactor3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryCrestFactor3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        _OneSignalClassA.InitializeSummaryCrestFactor10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryCrestFactor10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            
                            // Deviation groups exist only for class A codes. A code of another
                            // computation type is rejected with ArgumentException before its
                            // aggregation is examined, and Base aggregation is not offered.
                            case CodesGroup.UnderDeviation:
                                if (_IsClassCalculationNeeded == false)
                                {
                                    throw new System.ArgumentException("Parameter must be calculate with class A");
                                }
                                switch (_AggregationType)
                                {
                                    
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryUnderDeviation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryUnderDeviation);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        _OneSignalClassA.InitializeSummaryUnderDeviation3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryUnderDeviation3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        _OneSignalClassA.InitializeSummaryUnderDeviation10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryUnderDeviation10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Over deviation applies the same class A check and the same three
                            // accepted aggregations as under deviation.
                            case CodesGroup.OverDeviation:
                                if (_IsClassCalculationNeeded == false)
                                {
                                    throw new System.ArgumentException("Parameter must be calculate with class A");
                                }
                                switch (_AggregationType)
                                {

                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryOverDeviation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryOverDeviation);
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        _OneSignalClassA.InitializeSummaryOverDeviation3SecAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryOverDeviation3SecAggregation);
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        _OneSignalClassA.InitializeSummaryOverDeviation10MinAggregation(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryOverDeviation10MinAggregation);
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                                //  Power
                            case CodesGroup.ActivePower:
                                // Every power group reads the power signal, which exists only for
                                // VoltageAndCurrent codes whose phase steps all succeeded. A
                                // Voltage-only or Current-only code with a power group fails on
                                // the null reference.
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.Base:
                                        // The harmonic selection is tested before statistics mode.
                                        // A statistics code marked Fundamental or
                                        // AllExceptFirstHarmonic therefore gets the plain
                                        // fundamental or harmonic summary rather than a statistics
                                        // one.
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPower.InitializeSummaryActivePowerFundamental(_AttributeInUse, _AvgType);

                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryActivePowerFundamental);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPower.InitializeSummaryHarmonicsActivePower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryHarmonicsActivePower);
                                        }
                                        else if (_Statistics == true)
                                        {
                                            // The statistics active power summary uses its own
                                            // step from _CurrentStatisticsSteps. When suppressed,
                                            // no summary is created and the code is not done.
                                            if (SuppressCalculation == false)
                                            {
                                                _OneSignalPower.InitializeSummaryActivePowerStatistic(_CurrentStatisticsSteps.StatisticActivePowerStep);
                                                _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryActivePowerStatistics);
                                            }
                                            else
                                            {
                                                _GoodForStatistics = false;
                                            }
                                        }
                                        else
                                        {
                                            _OneSignalPower.InitializeSummaryActivePower(_AttributeInUse,_AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryActivePower);
                                        }
                                        
                                        // The RMS time flag is raised for every Base active power
                                        // code, including a suppressed statistics code that
                                        // created no summary.
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    // The class A power branches never look at statistics mode.
                                    // They choose fundamental, harmonics or total by the harmonic
                                    // setting alone.
                                    case CodesAggregationType.BaseClassA:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryActivePowerFundamental(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryActivePowerFundamental);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsActivePower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsActivePower);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryActivePower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryActivePower);
                                        }
                                        
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    // For the period aggregations, the same three-way harmonic
                                    // choice picks among the three-second summaries, and no time
                                    // flag is raised.
                                    case CodesAggregationType.ThreeSeconds:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryActivePowerFundamental3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryActivePowerFundamental3SecAggregation);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsActivePower3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsActivePower3SecAggregation);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryActivePower3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryActivePower3SecAggregation);
                                        }
                                        break;
                                    case CodesAggregationType.TenMinutes:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryActivePowerFundamental10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryActivePowerFundamental10MinAggregation);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsActivePower10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsActivePower10MinAggregation);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryActivePower10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryActivePower10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Reactive power mirrors active power branch for branch, including
                            // statistics handling on Base.
                            case CodesGroup.ReactivePower:
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.Base:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPower.InitializeSummaryReactivePowerFundamental(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryReActivePowerFundamental);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPower.InitializeSummaryHarmonicsReActivePower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryHarmonicsReActivePower);
                                        }
                                        else if (_Statistics == true)
                                        {
                                            if (SuppressCalculation == false)
                                            {
                                                _OneSignalPower.InitializeSummaryReactivePowerStatistic(_CurrentStatisticsSteps.StatisticReactivePowerStep);
                                                _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryReactivePowerStatistics);
                                            }
                                            else
                                            {
                                                _GoodForStatistics = false;
                                            }
                                        }
                                        else
                                        {
                                            _OneSignalPower.InitializeSummaryReactivePower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryReActivePower);
                                        }
                                        
                                        // As with active power, the RMS flag is set for every Base
                                        // reactive power code.
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    // The class A reactive summaries sit on the class A power
                                    // signal, which is set only when the phase step built one for
                                    // a class A code.
                                    case CodesAggregationType.BaseClassA:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryReactivePowerFundamental(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryReactivePowerFundamental);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsReactivePower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsReactivePower);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryReactivePower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryReactivePower);
                                        }
                                       
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    case CodesAggregationType.ThreeSeconds:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryReactivePowerFundamental3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryReactivePowerFundamental3SecAggregation);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsReactivePower3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsReactivePower3SecAggregation);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryReactivePower3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryReactivePower3SecAggregation);
                                        }
                                       
                                        break;
                                    case CodesAggregationType.TenMinutes:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryReactivePowerFundamental10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryReactivePowerFundamental10MinAggregation);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsReactivePower10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsReactivePower10MinAggregation);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryReactivePower10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryReactivePower10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Apparent power follows the same structure, with its own statistics
                            // step from _CurrentStatisticsSteps.
                            case CodesGroup.ApparentPower:
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.Base:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPower.InitializeSummaryApparentPowerFundamental(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryApparentPowerFundamental);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPower.InitializeSummaryHarmonicsApparentPower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryHarmonicsApparentPower);
                                        }
                                        else if (_Statistics == true)
                                        {
                                            if (SuppressCalculation == false)
                                            {
                                                _OneSignalPower.InitializeSummaryApparentPowerStatistic(_CurrentStatisticsSteps.StatisticApparentPowerStep);
                                                _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryApparentPowerStatistics);
                                                
                                            }
                                            else
                                            {
                                                _GoodForStatistics = false;
                                            }
                                        }
                                        else
                                        {
                                            _OneSignalPower.InitializeSummaryApparentPower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryApparentPower);
                                        }
                                        
                                        // The RMS interval flag is raised once at the end of the
                                        // Base branch, whichever of the four summaries was
                                        // created.
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    case CodesAggregationType.BaseClassA:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryApparentPowerFundamental(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryApparentPowerFundamental);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsApparentPower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsApparentPower);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryApparentPower(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryApparentPower);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    case CodesAggregationType.ThreeSeconds:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryApparentPowerFundamental3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryApparentPowerFundamental3SecAggregation);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsApparentPower3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsApparentPower3SecAggregation);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryApparentPower3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryApparentPower3SecAggregation);
                                        }
                                        break;
                                    case CodesAggregationType.TenMinutes:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryApparentPowerFundamental10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryApparentPowerFundamental10MinAggregation);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsApparentPower10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsApparentPower10MinAggregation);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryApparentPower10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryApparentPower10MinAggregation);
                                        }
                                        
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Power factor is the last power group and follows the same layout.
                            // Statistics codes use StatisticPowerFactorStep.
                            case CodesGroup.PowerFactor:
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.Base:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPower.InitializeSummaryPowerFactorFundamental(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryPowerFactorFundamental);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPower.InitializeSummaryHarmonicsPowerFactor(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryHarmonicsPowerFactor);
                                        }
                                        else if (_Statistics == true)
                                        {
                                            if (SuppressCalculation == false)
                                            {
                                                _OneSignalPower.InitializeSummaryPowerFactorStatistic(_CurrentStatisticsSteps.StatisticPowerFactorStep);
                                                _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryPowerFactorStatistics);
                                            }
                                            else
                                            {
                                                _GoodForStatistics = false;
                                            }
                                        }
                                        else
                                        {
                                            _OneSignalPower.InitializeSummaryPowerFactor(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPower.SummaryPowerFactor);
                                        }
                                        
                                        // A Base power factor code always leads to allocation of
                                        // the cycle start and end lists.
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    case CodesAggregationType.BaseClassA:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryPowerFactorFundamental(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryPowerFactorFundamental);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsPowerFactor(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsPowerFactor);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryPowerFactor(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryPowerFactor);
                                        }
                                        
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;

                                    case CodesAggregationType.ThreeSeconds:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryPowerFactorFundamental3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryPowerFactorFundamental3SecAggregation);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsPowerFactor3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsPowerFactor3SecAggregation);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryPowerFactor3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryPowerFactor3SecAggregation);
                                        }
                                        break;
                                    case CodesAggregationType.TenMinutes:
                                        if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.Fundamental)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryPowerFactorFundamental10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryPowerFactorFundamental10MinAggregation);
                                        }
                                        else if (_HarmonicsInCalculation == CodeHarmonicsInCalculation.AllExceptFirstHarmonic)
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryHarmonicsPowerFactor10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryHarmonicsPowerFactor10MinAggregation);
                                        }
                                        else
                                        {
                                            _OneSignalPowerClassA.InitializeSummaryPowerFactor10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalPowerClassA.SummaryPowerFactor10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // Single-harmonic RMS is cycle-by-cycle only, and class A codes throw.
                            // The code must be a SingleHarmonicCode or the cast below throws
                            // InvalidCastException. A harmonic number of -1 selects the summary
                            // over all harmonics instead of a single order.
                            case CodesGroup.RMSHarmonic:
                                if (_IsClassCalculationNeeded == true)
                                {
                                    throw new NotImplementedException("Class does'ny support simple harmonics");
                                }
                                int _NumberOfHarmonic = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                if (_NumberOfHarmonic != -1)
                                {
                                    // The summary for one order is read back through a method that
                                    // takes the same number, so both calls must get the same
                                    // value. For example, a code for harmonic 5 initializes and
                                    // reads the summary for order 5.
                                    _OneSignal.InitializeSummaryRMSSingleHarmonics(_NumberOfHarmonic, _AttributeInUse, _AvgType);
                                    _CurrentResults.Add(_Parameter, _OneSignal.SummaryRMSSingleHarmonics(_NumberOfHarmonic));
                                }
                                else 
                                {
                                    _OneSignal.InitializeSummaryRMSAllHarmonics(_AttributeInUse, _AvgType);
                                    _CurrentResults.Add(_Parameter, _OneSignal.SummaryRMSAllHarmonics);
                                }

                                _IsRMSTimeIntervalNeeded = true;
                                break;

                            // Harmonic groups are class A only, and Base aggregation throws. The
                            // number comes from the SingleHarmonicCode, with -1 meaning all
                            // groups.
                            case CodesGroup.RMSHarmonicGroup:
                                int _NumberOfHarmonicUsed = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        // Only BaseClassA raises the group time flag; the
                                        // three-second and ten-minute variants below raise none.
                                        if (_NumberOfHarmonicUsed != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryRMSSingleHarmonicGroup(_NumberOfHarmonicUsed, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataRMSSingleHarmonicGroup(_NumberOfHarmonicUsed));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryRMSAllHarmonicGroup(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataRMSAllHarmonicGroup);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        if (_NumberOfHarmonicUsed != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicGroupRMS3SecAggregation(_NumberOfHarmonicUsed, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicGroupRMS3SecAggregation(_NumberOfHarmonicUsed));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicGroupAllRMS3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicGroupAllRMS3SecAggregation);
                                        }
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfHarmonicUsed != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicGroupRMS10MinAggregation(_NumberOfHarmonicUsed, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicGroupRMS10MinAggregation(_NumberOfHarmonicUsed));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicGroupAllRMS10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicGroupAllRMS10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // Harmonic subgroups repeat the group logic on the subgroup summaries,
                            // with the same -1 rule and the same aggregation set.
                            case CodesGroup.RMSHarmonicSubGroup:
                                int _NumberOfHarmonicSubGroup = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfHarmonicSubGroup != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryRMSSingleHarmonicSubGroup(_NumberOfHarmonicSubGroup, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataRMSSingleHarmonicSubGroup(_NumberOfHarmonicSubGroup));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryRMSAllHarmonicSubGroup(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataRMSAllHarmonicSubGroup);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        if (_NumberOfHarmonicSubGroup != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicSubGroupRMS3SecAggregation(_NumberOfHarmonicSubGroup, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicSubGroupRMS3SecAggregation(_NumberOfHarmonicSubGroup));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicSubGroupAllRMS3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicSubGroupAllRMS3SecAggregation);
                                        }
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfHarmonicSubGroup != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicSubGroupRMS10MinAggregation(_NumberOfHarmonicSubGroup, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicSubGroupRMS10MinAggregation(_NumberOfHarmonicSubGroup));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicSubGroupAllRMS10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicSubGroupAllRMS10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // Harmonic percentage is cycle-by-cycle only, like harmonic RMS, and
                            // rejects class A codes before reading the harmonic number.
                            case CodesGroup.RMSHarmonicPercent:
                                if (_IsClassCalculationNeeded == true)
                                {
                                    throw new NotImplementedException("Class does'ny support simple harmonics");
                                }
                                int _NumberOfHarmonicPercentage = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                if (_NumberOfHarmonicPercentage != -1)
                                {
                                    _OneSignal.InitializeSummaryHarmonicsPrecentage(_NumberOfHarmonicPercentage, _AttributeInUse, _AvgType);
                                    _CurrentResults.Add(_Parameter, _OneSignal.SummaryHarmonicsPrecentage(_NumberOfHarmonicPercentage));
                                }
                                else 
                                {
                                     _OneSignal.InitializeSummaryRMSPrecentageAllHarmonics(_AttributeInUse, _AvgType);
                                     _CurrentResults.Add(_Parameter, _OneSignal.SummaryRMSPrecentageAllHarmonics);
                                }

                                _IsRMSTimeIntervalNeeded = true;
                                break;

                            // Percentage harmonic groups are class A only and accept BaseClassA,
                            // ThreeSeconds and TenMinutes.
                            case CodesGroup.RMSHarmonicPercentGroup:
                                int _NumberOfHarmonicUsedPercentage = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfHarmonicUsedPercentage != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryRMSPercentageSingleHarmonicGroup(_NumberOfHarmonicUsedPercentage, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataRMSPercentageSingleHarmonicGroup(_NumberOfHarmonicUsedPercentage));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryRMSPercentageAllHarmonicGroup(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataRMSPercentageAllHarmonicGroup);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:

                                        if (_NumberOfHarmonicUsedPercentage != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicGroupRMSPercentage3SecAggregation(_NumberOfHarmonicUsedPercentage, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicGroupRMSPercentage3SecAggregation(_NumberOfHarmonicUsedPercentage));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicGroupAllRMSPercentage3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation);
                                        }
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfHarmonicUsedPercentage != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicGroupRMSPercentage10MinAggregation(_NumberOfHarmonicUsedPercentage, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicGroupRMSPercentage10MinAggregation(_NumberOfHarmonicUsedPercentage));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicGroupAllRMSPercentage10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Percentage subgroups follow the percentage group pattern on the
                            // subgroup summaries.
                            case CodesGroup.RMSHarmonicPercentSubGroup:
                                int _NumberOfHarmonicSubGroupPercentage = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfHarmonicSubGroupPercentage != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryRMSPercentageSingleHarmonicSubGroup(_NumberOfHarmonicSubGroupPercentage, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataRMSPercentageSingleHarmonicSubGroup(_NumberOfHarmonicSubGroupPercentage));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryRMSPercentageAllHarmonicSubGroup(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataRMSPercentageAllHarmonicSubGroup);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        if (_NumberOfHarmonicSubGroupPercentage != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicSubGroupRMSPercentage3SecAggregation(_NumberOfHarmonicSubGroupPercentage, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation(_NumberOfHarmonicSubGroupPercentage));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicSubGroupAllRMSPercentage3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation);
                                        }
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfHarmonicSubGroupPercentage != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicSubGroupRMSPercentage10MinAggregation(_NumberOfHarmonicSubGroupPercentage, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation(_NumberOfHarmonicSubGroupPercentage));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryHarmonicSubGroupAllRMSPercentage10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // Harmonic active power casts the power signal to
                            // CycleByCycle.SignalDataPower for Base, or to
                            // ClassA.SignalDataPowerClassA for the class A aggregations. A power
                            // signal of another type fails the cast and the code goes to the
                            // not-done set.
                            case CodesGroup.ActivePowerHarmonic:
                                int _NumberOfSinglePhaseSingleHarmonicPower = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.Base:
                                        // A number of -1 selects the all-harmonics summary. Any
                                        // other number selects that single order, read back with
                                        // the same number.
                                        if (_NumberOfSinglePhaseSingleHarmonicPower != -1)
                                        {
                                            ((CycleByCycle.SignalDataPower)_OneSignalPower).InitializeSummaryActivePowerSingleHarmonic(_NumberOfSinglePhaseSingleHarmonicPower, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((CycleByCycle.SignalDataPower)_OneSignalPower).SummaryActivePowerSingleHarmonic(_NumberOfSinglePhaseSingleHarmonicPower));
                                        }
                                        else 
                                        {
                                            ((CycleByCycle.SignalDataPower)_OneSignalPower).InitializeSummaryActivePowerAllHarmonics(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((CycleByCycle.SignalDataPower)_OneSignalPower).SummaryActivePowerAllHarmonics);
                                        }
                                       
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    // The class A all-harmonics summary is read from
                                    // SummaryDataActivePowerAllHarmonic, while the base one is
                                    // read from SummaryActivePowerAllHarmonics.
                                    case CodesAggregationType.BaseClassA:
                                        
                                        if (_NumberOfSinglePhaseSingleHarmonicPower != -1)
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryActivePowerSingleHarmonic(_NumberOfSinglePhaseSingleHarmonicPower, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryActivePowerSingleHarmonic(_NumberOfSinglePhaseSingleHarmonicPower));
                                        }
                                        else 
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryActivePowerAllHarmonic(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataActivePowerAllHarmonic);
                                        }
                                        
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    case CodesAggregationType.ThreeSeconds:
                                        
                                        if (_NumberOfSinglePhaseSingleHarmonicPower != -1)
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryHarmonicActivePower3SecAggregation(_NumberOfSinglePhaseSingleHarmonicPower, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataHarmonicActivePower3SecAggregation(_NumberOfSinglePhaseSingleHarmonicPower));
                                        }
                                        else 
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryAllHarmonicActivePower3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataAllHarmonicActivePower3SecAggregation);
                                        }
                                        break;
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfSinglePhaseSingleHarmonicPower != -1)
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryHarmonicActivePower10MinAggregation(_NumberOfSinglePhaseSingleHarmonicPower, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataHarmonicActivePower10MinAggregation(_NumberOfSinglePhaseSingleHarmonicPower));
                                        }
                                        else 
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryAllHarmonicActivePower10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataAllHarmonicActivePower10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // Harmonic reactive power mirrors harmonic active power, including the
                            // casts and the -1 rule.
                            case CodesGroup.ReactivePowerHarmonic:
                                int _NumberOfSinglePhaseSingleHarmonicReactivePower = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.Base:
                                        if (_NumberOfSinglePhaseSingleHarmonicReactivePower != -1)
                                        {
                                            ((CycleByCycle.SignalDataPower)_OneSignalPower).InitializeSummaryReActivePowerSingleHarmonic(_NumberOfSinglePhaseSingleHarmonicReactivePower, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((CycleByCycle.SignalDataPower)_OneSignalPower).SummaryReActivePowerSingleHarmonic(_NumberOfSinglePhaseSingleHarmonicReactivePower));
                                        }
                                        else 
                                        {
                                            ((CycleByCycle.SignalDataPower)_OneSignalPower).InitializeSummaryReactivePowerAllHarmonics(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((CycleByCycle.SignalDataPower)_OneSignalPower).SummaryReactivePowerAllHarmonics);
                                        }
                                        
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfSinglePhaseSingleHarmonicReactivePower != -1)
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryReactivePowerSingleHarmonic(_NumberOfSinglePhaseSingleHarmonicReactivePower, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryReactivePowerSingleHarmonic(_NumberOfSinglePhaseSingleHarmonicReactivePower));
                                        }
                                        else 
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryReactivePowerAllHarmonic(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataReactivePowerAllHarmonic);
                                        }
                                        
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    case CodesAggregationType.ThreeSeconds:
                                        if (_NumberOfSinglePhaseSingleHarmonicReactivePower != -1)
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryHarmonicReactivePower3SecAggregation(_NumberOfSinglePhaseSingleHarmonicReactivePower, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataHarmonicReactivePower3SecAggregation(_NumberOfSinglePhaseSingleHarmonicReactivePower));
                                        }
                                        else
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryAllHarmonicReactivePower3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataAllHarmonicReactivePower3SecAggregation);
                                        }
                                        break;
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfSinglePhaseSingleHarmonicReactivePower != -1)
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryHarmonicReactivePower10MinAggregation(_NumberOfSinglePhaseSingleHarmonicReactivePower, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataHarmonicReactivePower10MinAggregation(_NumberOfSinglePhaseSingleHarmonicReactivePower));
                                        }
                                        else
                                        {
                                            ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).InitializeSummaryAllHarmonicReactivePower10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, ((ClassA.SignalDataPowerClassA)_OneSignalPowerClassA).SummaryDataAllHarmonicReactivePower10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // Frequency handling depends on the aggregation. Base uses the
                            // collection's own frequency signal, BaseClassA and TenSeconds use the
                            // class A signal of the phase, and any other aggregation just marks
                            // the code not done.
                            case CodesGroup.Frequency:
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.Base:
                                        // Base frequency registers the collection's frequency
                                        // signal directly with the current _PhaseType, so it needs
                                        // no phase signal. Because of that, a code whose phase
                                        // built nothing still works here.
                                        _SignalCollection.AddSignalToCalculateSignalsList(_SignalCollection.Frequency, _PhaseType);
                                        if (_Statistics == true)
                                        {
                                            if (SuppressCalculation == false)
                                            {
                                                // Statistics frequency uses the frequency statistics
                                                // step. When suppressed, the code is not done but
                                                // the frequency signal stays registered.
                                                _SignalCollection.Frequency.InitializeSummaryFrequencyStatistics(_CurrentStatisticsSteps.StatisticFrequencyStep);
                                                _CurrentResults.Add(_Parameter, _SignalCollection.Frequency.SummaryDataFrequencyStatistics);
                                            }
                                            else _GoodForStatistics = false;
                                        }
                                        else
                                        {
                                            _SignalCollection.Frequency.InitializeSummaryFrequency(_AttributeInUse);
                                            _CurrentResults.Add(_Parameter, _SignalCollection.Frequency.SummaryDataFrequency);
                                        }
                                        _IsRMSTimeIntervalNeeded = true;
                                        break;
                                    // BaseClassA and TenSeconds read the class A signal of the
                                    // code's phase, so they need a class A computation type and a
                                    // phase that was built. Neither raises a time flag.
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryFrequency(_AttributeInUse);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryFrequency);
                                        break;
                                    case CodesAggregationType.TenSeconds:
                                        _OneSignalClassA.InitializeSummaryFrequency10SecAvg(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryFrequency10SecAvg);
                                        break;

                                    //  Not supported
                                    default:
                                        // An unsupported aggregation is not treated as an
                                        // exception here. It only marks the code not done, so no
                                        // error is logged.
                                        _GoodForStatistics = false;
                                        break;
                                }
                                break;

                            //  Frequency
                            case CodesGroup.FrequencyWithFilter:
                                // Filtered frequency exists only as BaseClassA, and other
                                // aggregations quietly mark the code not done.
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryFrequencyWithFilter(_AttributeInUse);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryFrequencyWithFilter);
                                        break;
                                    default:
                                        _GoodForStatistics = false;
                                        break;

                                }
                                break;
                            // FIR-filtered frequency reads the class A digital-filter summary,
                            // with the same quiet rejection of other aggregations.
                            case CodesGroup.FrequencyWithFIRFilter:
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryFrequencyWithDigitalFilter(_AttributeInUse);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryFrequencyWithDigitalFilter);
                                        break;
                                    default:
                                        _GoodForStatistics = false;
                                        break;

                                }
                                break;
                            // FFT-filtered frequency is Base only and lives on the frequency data
                            // object obtained for this phase and signal over the last block's time
                            // fields.
                            case CodesGroup.FrequencyWithFFTFilter:
                                switch (_AggregationType)
                                {
                                    case CodesAggregationType.Base:
                                        FrequencyData _FrequencyDataFromOverlapping;
                                        // The same InitializeFrequency call serves the
                                        // overlapping-FFT waveform groups, so codes of either kind
                                        // on one phase work from frequency data for that phase.
                                        _FrequencyDataFromOverlapping = _SignalCollection.InitializeFrequency(_Phase, _OneSignal, _LastBlockStartTime, _LastBlockEndTime);
                                        if (_Statistics == true)
                                        {
                                            if (SuppressCalculation == false)
                                            {
                                                // In statistics mode the FFT frequency reads
                                                // FrequencyStatistic. Otherwise it reads the
                                                // digital-filter summary of the frequency data.
                                                _FrequencyDataFromOverlapping.InitializeSummaryFrequencyStatistics(_CurrentStatisticsSteps.StatisticFrequencyStep);
                                                _CurrentResults.Add(_Parameter, _FrequencyDataFromOverlapping.FrequencyStatistic);
                                            }
                                            else _GoodForStatistics = false;
                                        }
                                        else
                                        {
                                            _FrequencyDataFromOverlapping.InitializeSummaryFrequencyWithDigitalFilter(_AttributeInUse);
                                            _CurrentResults.Add(_Parameter, _FrequencyDataFromOverlapping.SummaryFrequencyWithDigitalFilter);
                                        }
                                        break;
                                    default:
                                        _GoodForStatistics = false;
                                        break;

                                }
                                break;


                            // Interharmonic amplitudes are class A only, with -1 selecting all of
                            // them. Only BaseClassA raises the group flag.
                            case CodesGroup.InterHarmonicAmplitude:
                                int _NumberOfInterHarmonicUsed = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfInterHarmonicUsed != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicAmplitude(_NumberOfInterHarmonicUsed, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicAmplitude(_NumberOfInterHarmonicUsed));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicAmplitudeAll(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicAmplitudeAll);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        if (_NumberOfInterHarmonicUsed != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonic3SecAggregation(_NumberOfInterHarmonicUsed, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonic3SecAggregation(_NumberOfInterHarmonicUsed));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicAll3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicAll3SecAggregation);
                                        }
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfInterHarmonicUsed != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonic10MinAggregation(_NumberOfInterHarmonicUsed, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonic10MinAggregation(_NumberOfInterHarmonicUsed));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicAll10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicAll10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // The interharmonic angle offers only BaseClassA and accepts a single
                            // number or -1 for all.
                            case CodesGroup.InterHarmonicAngle:
                                int _NumberOfInterHarmonicUsedAngle = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;
                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfInterHarmonicUsedAngle != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicAngle(_NumberOfInterHarmonicUsedAngle, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicAngle(_NumberOfInterHarmonicUsedAngle));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicAngleAll(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicAngleAll);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;
                            // The phasor angle also offers only BaseClassA. After the summary is
                            // set up it forces a reference voltage into both collections.
                            case CodesGroup.InterHarmonicPhasorsAngle:
                                int _NumberOfInterHarmonicUsedPhasorAngle = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;

                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfInterHarmonicUsedPhasorAngle != -1)
                                        {
                                            // The angle summary is initialized through
                                            // InitializeSummaryInterHarmonicAngle but read back as
                                            // the phasor-angle summary for the same number.
                                            _OneSignalClassA.InitializeSummaryInterHarmonicAngle(_NumberOfInterHarmonicUsedPhasorAngle, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicPhasorAngle(_NumberOfInterHarmonicUsedPhasorAngle));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicAngleAll(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicPhasorAngleAll);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                //  Fundamenatal 50 must be included, because we need it for the phasor 
                                if (_NetworkTopology == NetworkTopology.Delta || _NetworkTopology == NetworkTopology.SingleLL)
                                {
                                    // Phasor angles need a reference fundamental angle. Delta and
                                    // SingleLL take it from V1 registered as Base, and other
                                    // topologies take it from V12 registered as Delta. The
                                    // channels are read without ContainsKey, so a missing one
                                    // throws and the code is not done.
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                    _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                    _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);

                                    _SignalClassACollection.V1.InitializeFundamentalAngle();
                                    _SignalClassACollection.AddSignalToCalculateSignals(_SignalClassACollection.V1, PhaseType.Base);
                                }
                                else
                                {
                                    // Outside Delta and SingleLL both V1 and V2 are initialized
                                    // and queued so that V12 can be formed in both collections
                                    // before its angle is set up.
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V2]);
                                    _SignalCollection.InitializeDualPhase(CodeSignals.V12);
                                    _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                    _SignalClassACollection.InitializePhase(CodeSignals.V2);
                                    _SignalClassACollection.InitializePhase(CodeSignals.V12);
                                    _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                    _SignalCollection.AddParameterToCycleList(BinaryParameter.V2);

                                    _SignalClassACollection.AddSignalToCalculateSignals(_SignalClassACollection.V12, PhaseType.Delta);
                                    _SignalClassACollection.V12.InitializeFundamentalAngle();
                                }
                                // IsPhasorNeeded tells the class A collection that phasor data are
                                // wanted for this block. It is set only by the two phasor groups.
                                _SignalClassACollection.IsPhasorNeeded=true;
                                break;
                            // Interharmonic groups follow the amplitude pattern. The long local
                            // name holds only the harmonic number from the code.
                            case CodesGroup.InterHarmonicGroup:
                                int _NumberOfInterHarmonicUsedPhasorAngleFundamenatal50 = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;

                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50 != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicGroup(_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicGroup(_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicGroupAll(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicGroupAll);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        if (_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50 != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicGroup3SecAggregation(_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicGroup3SecAggregation(_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicGroupAll3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicGroupAllRMS3SecAggregation);
                                        }
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50 != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicGroup10MinAggregation(_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicGroup10MinAggregation(_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicGroupAll10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicGroupAllRMS10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            // Interharmonic subgroups use the subgroup summaries with the same -1
                            // rule and the same three aggregations.
                            case CodesGroup.InterHarmonicSubGroup:
                                int _NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50 = ((SingleHarmonicCode)_Parameter).SingleHarmonicNumber;

                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        if (_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50 != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicSubGroup(_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicSubGroup(_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicSubGroupAll(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicSubGroupAll);
                                        }
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Class A CP95 aggregation
                                    case CodesAggregationType.ThreeSeconds:
                                        if (_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50 != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicSubGroup3SecAggregation(_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicSubGroup3SecAggregation(_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicSubGroupAll3SecAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation);
                                        }
                                        break;
                                    //  Class A CP99 aggregation
                                    case CodesAggregationType.TenMinutes:
                                        if (_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50 != -1)
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicSubGroup10MinAggregation(_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50, _AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicSubGroup10MinAggregation(_NumberOfInterHarmonicSubGroupUsedPhasorAngleFundamenatal50));
                                        }
                                        else 
                                        {
                                            _OneSignalClassA.InitializeSummaryInterHarmonicSubGroupAll10MinAggregation(_AttributeInUse, _AvgType);
                                            _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation);
                                        }
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                break;

                            case CodesGroup.FundamentalPhasorAngle:
                                int _NumberOfInterHarmonicUsedPhasorAngleFundamenatal50Or60 = 0;
                                // The fundamental index comes from the nominal frequency argument,
                                // not from the code. It is INDEX_OF_FUNDAMENTAL_50_HZ or
                                // INDEX_OF_FUNDAMENTAL_60_HZ, and any other value throws
                                // NotSupportedException.
                                switch (FrequencyNominal)
                                {
                                    case BaseFrequency.Freq50Hz:
                                        _NumberOfInterHarmonicUsedPhasorAngleFundamenatal50Or60 = INDEX_OF_FUNDAMENTAL_50_HZ;
                                        break;
                                    case BaseFrequency.Freq60Hz:
                                        _NumberOfInterHarmonicUsedPhasorAngleFundamenatal50Or60 = INDEX_OF_FUNDAMENTAL_60_HZ;
                                        break;
                                    default:
                                        throw new NotSupportedException() ;
                                }
                                

                                switch (_AggregationType)
                                {
                                    //  Class A
                                    case CodesAggregationType.BaseClassA:
                                        // The fundamental phasor angle is an interharmonic angle
                                        // summary at that index, read back through the
                                        // phasor-angle accessor with the same index.
                                        _OneSignalClassA.InitializeSummaryInterHarmonicAngle(_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50Or60, _AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryDataInterHarmonicPhasorAngle(_NumberOfInterHarmonicUsedPhasorAngleFundamenatal50Or60));
                                        
                                        _IsGroupTimeIntervalNeeded = true;
                                        break;
                                    //  Not supported
                                    default:
                                        throw new System.NotSupportedException("Not supported aggregation " + _AggregationType);
                                }
                                
                                // The reference voltage setup is the same as for interharmonic
                                // phasor angles: V1 in Delta and SingleLL, V12 otherwise, with
                                // IsPhasorNeeded set afterwards.
                                if (_NetworkTopology == NetworkTopology.Delta || _NetworkTopology == NetworkTopology.SingleLL)
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                    _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                    _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);

                                    _SignalClassACollection.V1.InitializeFundamentalAngle();
                                    _SignalClassACollection.AddSignalToCalculateSignals(_SignalClassACollection.V1, PhaseType.Base);
                                }
                                else
                                {
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                                    _SignalCollection.InitializeSinglePhase(CodeSignals.V2, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V2]);
                                    _SignalCollection.InitializeDualPhase(CodeSignals.V12);
                                    _SignalClassACollection.InitializePhase(CodeSignals.V1);
                                    _SignalClassACollection.InitializePhase(CodeSignals.V2);
                                    _SignalClassACollection.InitializePhase(CodeSignals.V12);
                                    _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                                    _SignalCollection.AddParameterToCycleList(BinaryParameter.V2);

                                    _SignalClassACollection.AddSignalToCalculateSignals(_SignalClassACollection.V12, PhaseType.Delta);
                                    _SignalClassACollection.V12.InitializeFundamentalAngle();
                                }
                                _SignalClassACollection.IsPhasorNeeded=true;
                                break;
                            // Flagging exists only as BaseClassA on the class A signal. Other
                            // aggregations throw a plain Exception, which the catch below handles
                            // like the rest.
                            case CodesGroup.Flagging:
                                switch (_AggregationType)
                                {
                                    //  Base aggregation
                                    case CodesAggregationType.BaseClassA:
                                        _OneSignalClassA.InitializeSummaryFlagging(_AttributeInUse, _AvgType);
                                        _CurrentResults.Add(_Parameter, _OneSignalClassA.SummaryFlagging);
                                        _IsGroupTimeIntervalNeeded=true;
                                        break;
                                    default:
                                        throw new Exception("Flagging must be a base aggregation.");
                                }
                                break;
                        }

                        //  Register the signal for the calculation
                        if (_IsClassCalculationNeeded == true)
                        {
                            // Registration puts one signal per code into a calculation list. Class
                            // A codes register only in the class A collection and prefer the power
                            // signal. The two known power types are cast so the matching overload
                            // is called, and a class A code with neither signal throws.
                            if (_OneSignalPowerClassA != null)
                            {
                                // A class A power signal of another type throws, which marks the
                                // code not done even though its summary was already added to
                                // _CurrentResults.
                                if (_OneSignalPowerClassA is SignalDataPowerClassA)
                                {
                                    _SignalClassACollection.AddSignalToCalculateSignals((SignalDataPowerClassA)_OneSignalPowerClassA, _PhaseType);
                                }
                                else if (_OneSignalPowerClassA is SignalDataPowerTripleClassA)
                                {
                                    _SignalClassACollection.AddSignalToCalculateSignals((SignalDataPowerTripleClassA)_OneSignalPowerClassA, _PhaseType);
                                }
                                else
                                {
                                    throw new Exception("What  power signal class A are you?!");
                                }
                            }
                            else if (_OneSignalClassA != null)
                            {
                                // The plain class A signal is registered with the final
                                // _PhaseType, for example Triple for V123 or Delta for V12.
                                _SignalClassACollection.AddSignalToCalculateSignals(_OneSignalClassA, _PhaseType);
                            }
                            else
                            {
                                throw new Exception("One Signal must be Initialized");
                            }
                        }
                        else if (_OneSignalPower != null)
                        {
                            // Non-class-A codes register a base power signal when one exists,
                            // again cast to its concrete type so the matching list overload is
                            // used.
                            if (_OneSignalPower is SignalDataPower)
                            {
                                _SignalCollection.AddSignalToCalculateSignalsList((SignalDataPower)_OneSignalPower, _PhaseType);
                            }
                            else if (_OneSignalPower is SignalDataPowerTriple)
                            {
                                _SignalCollection.AddSignalToCalculateSignalsList((SignalDataPowerTriple)_OneSignalPower, _PhaseType);
                            }
                            else
                            {
                                throw new Exception("What  power signal are you?!");
                            }
                        }
                        else if (_OneSignal != null)
                        {
                            // Otherwise the plain base signal is registered. When both are null,
                            // as for Base frequency, nothing is registered here.
                            _SignalCollection.AddSignalToCalculateSignalsList(_OneSignal, _PhaseType);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the group step is logged with the code text captured earlier.
                    // Clearing _GoodForStatistics sends the code to the not-done set, even if its
                    // summary was already stored.
                    _Logger.Report(LogType.Error, "Problem In Code " + _ParameterString, SolsaVelLog.TagList(LogTag.MathProcessor), ex, "system");
                    _GoodForStatistics = false;
                }

                // A code counts as done only when phase setup and summary setup both passed;
                // _GoodForStatistics != false means the same as == true.
                if (_Success == true && _GoodForStatistics != false)
                {
                    _ParametersDone.Add(_Parameter);
                }
                else
                {
                    // Not-done codes are used again only in the summary path, where cycle-based
                    // ones receive a NaN result.
                    _ParametersNotDone.Add(_Parameter);
                }

            }
            //  Sync going to be used
            if (_CurrentDataObject.IsTenMinutesSyncTimeNeeded==true && _CalculateTenMinutesGroup==false)
            {
                // When the data object needs a ten-minute sync time but no code turned on class A
                // processing, V1 is registered in the class A collection so grouping still runs.
                // This block is outside any try, so BinarySignals must contain V1 here or the call
                // throws.
                _SignalCollection.InitializeSinglePhase(CodeSignals.V1, (BinaryCurrentVoltageSignal)BinarySignals[BinaryParameter.V1]);
                _SignalClassACollection.InitializePhase(CodeSignals.V1);
                _SignalCollection.AddParameterToCycleList(BinaryParameter.V1);
                
                _SignalClassACollection.AddSignalToCalculateSignals(_SignalClassACollection.V1, PhaseType.Base);
                // Setting the flag here routes the calculation through the class A loop, so the
                // registered V1 is grouped every cycle.
                _CalculateTenMinutesGroup = true;
            }

            #region Calculation


            #region Calculate Not Class A
            // Nothing is calculated unless at least one code was set up. With every code failed,
            // the method returns an empty dictionary, and the collections are left initialized but
            // not stepped.
            if (_ParametersDone.Count > 0)
            {
                // This try covers the whole calculation and result stage. On an exception it logs
                // a Fatal entry and returns whatever entries were already added to _Result.
                try
                {

                    //  
                    List<long> _StartTimeNeeded = null;
                    // Each time list is allocated only when some code raised the matching flag.
                    // The others stay null and are passed that way to UpdateTimeStamp, and the
                    // result stage assigns them as they are.
                    List<long> _EndTimeNeeded = null;
                    List<WaveformTimeStamp> _WaveformTimeNeeded = null;

                    List<long> _ClassAStartTimeNeeded = null;
                    List<long> _ClassAEndTimeNeeded = null;

                    List<WaveformTimeStamp> _ClassAWaveformTimeNeeded = null;
                    List<WaveformTimeStamp> _ClassAStatisticsTimeNeeded=null;
                    // Two durations accumulate. _DurationInSecond goes with the cycle start and
                    // end lists, and _DurationInSecondNotClassAParams goes with the class A lists,
                    // as the result stage assigns them.
                    double _DurationInSecond = 0.0;
                    double _DurationInSecondNotClassAParams = 0.0;

                    // The five flags are fields that are only ever set to true here, so these
                    // allocations reflect every code that raised them up to this point.
                    if (_IsRMSTimeIntervalNeeded == true)
                    {
                        _StartTimeNeeded = new List<long>();
                        _EndTimeNeeded = new List<long>();
                    }
                    if (_IsCycleWaveformTimeIntervalNeeded == true)
                    {
                        _WaveformTimeNeeded = new List<WaveformTimeStamp>();
                    }

                    if (_IsGroupTimeIntervalNeeded == true)
                    {
                        _ClassAStartTimeNeeded = new List<long>();
                        _ClassAEndTimeNeeded = new List<long>();
                    }
                    if (_IsGroupWaveformTimeIntervalNeeded == true)
                    {
                        _ClassAWaveformTimeNeeded = new List<WaveformTimeStamp>();
                    }
                    if (_IsStatisticWaveformTimeIntervalNeeded == true)
                    {
                        _ClassAStatisticsTimeNeeded = new List<WaveformTimeStamp>();
                    }

                    // In suppress mode every cycle is still stepped so class A grouping and
                    // summaries advance, but no time stamps are collected. No results are built
                    // either, so _Result stays empty for this block.
                    if (SuppressCalculation == true)
                    {
                        for (int i = 0; i < _NumberOfCycles;i++ )
                        {

                            // Order within a suppressed cycle: queue the current cycles, form
                            // class A groups, calculate and sum class A, then calculate and sum
                            // the cycle-by-cycle collection.
                            InsertCurrentCyclesToQueues(_SignalCollection);
                            _SignalClassACollection.GetGroups();
                            _SignalClassACollection.CalculateInSuppressMode();
                            _SignalClassACollection.SummUpInSuppressMode();
                            _SignalCollection.CalculateInSupressMode();
                            _SignalCollection.SummUpInSuppressMode();

                            // The cursor moves after every cycle except the last, so N cycles take
                            // N-1 moves. For example, with 3 cycles, cycles 0, 1 and 2 are
                            // processed, with moves after cycles 0 and 1 only.
                            if (i < _NumberOfCycles - 1)
                            {
                                _SignalCollection.NextCycleInSuppressMode();
                            }

                        }
                       
                        
                    }
                    else
                    {

                        // With class A processing, the cycle-by-cycle collection is calculated and
                        // summed first, and its cycle is queued afterwards. This is the opposite
                        // order to suppress mode.
                        if (_CalculateTenMinutesGroup==true)
                        {
                            for (int i = 0; i < _NumberOfCycles; i++)
                            {
                                _SignalCollection.Calculate();
                                _SignalCollection.SummUp();

                                InsertCurrentCyclesToQueues(_SignalCollection);
                                // Class A groups are formed from samples only when the data object
                                // asks for sample groups. Otherwise GetGroupsWithNoSample is
                                // called before the class A calculation.
                                if (_CurrentDataObject.IsSampleClassAGroupNeeded ==true)
                                {
                                    _SignalClassACollection.GetGroups();
                                   
                                }
                                else
                                {
                                    _SignalClassACollection.GetGroupsWithNoSample();
                                }
                                _SignalClassACollection.Calculate();
                                _SignalClassACollection.SummUp();

                                // UpdateTimeStamp runs once per cycle, after both collections have
                                // been calculated and summed. It receives all nine time lists and
                                // both durations by ref, so it can append to them or replace them.
                                UpdateTimeStamp(ref _StartTimeNeeded, ref _EndTimeNeeded, ref _DurationInSecond, ref _ClassAStartTimeNeeded, ref _ClassAEndTimeNeeded, ref _DurationInSecondNotClassAParams, ref _WaveformTimeNeeded, ref _ClassAWaveformTimeNeeded, ref _ClassAStatisticsTimeNeeded);

                                

                                // The same N-1 rule applies: the last cycle is processed without a
                                // NextCycle call.
                                if (i < _NumberOfCycles - 1)
                                {
                                    _SignalCollection.NextCycle();
                                }
                                
                            }


                            // Harmonics are calculated once per block after the cycle loop, not
                            // once per cycle, and the binary-computed-signal flag is passed on.
                            _SignalCollection.CalculateHarmonics(_CurrentDataObject.IsBinaryComputedSignalNeeded);
                            _SignalCollection.SummUpHarmonics();

                            // Flush summing of class A runs only when the data object asks for it,
                            // after the harmonics.
                            if (_CurrentDataObject.DoFlush == true)
                            {
                                _SignalClassACollection.SummUpFlush();
                            }

                            // When the chunk has no sync time and the class A collection is
                            // synchronized, a block too short to fill a group clears
                            // TenMinSyncTime. For example, 150 cycles with 200 per group gives 151
                            // < 200, so it is set to 0. With 199 cycles, 200 < 200 fails and the
                            // value is kept.
                            if (ChunkSyncTime == 0 && _SignalClassACollection.IsSynchronize)
                            {
                                if ((_NumberOfCycles + 1) < _SignalClassACollection.NumOfCyclesInGroup)
                                {
                                    _CurrentDataObject.TenMinSyncTime = 0;
                                }
                            }

                        } 
                        else
                        {
                            // _DurationTillCurrentCycle is a field that is reset only on this
                            // path, before its loop. The class A path leaves it untouched.
                            _DurationTillCurrentCycle = 0.0;
                            for (int i = 0; i < _NumberOfCycles; i++)
                            {
                                _SignalCollection.Calculate();
                                _SignalCollection.SummUp();

                                UpdateTimeStamp(ref _StartTimeNeeded, ref _EndTimeNeeded, ref _DurationInSecond, ref _ClassAStartTimeNeeded, ref _ClassAEndTimeNeeded, ref _DurationInSecondNotClassAParams, ref _WaveformTimeNeeded, ref _ClassAWaveformTimeNeeded, ref _ClassAStatisticsTimeNeeded);



                                if (i < _NumberOfCycles - 1)
                                {
                                    _SignalCollection.NextCycle();
                                }

                            }


                            // Without class A, the cycle loop has neither queuing nor grouping.
                            // Harmonics are still calculated and summed once after the loop.
                            _SignalCollection.CalculateHarmonics(_CurrentDataObject.IsBinaryComputedSignalNeeded);
                            _SignalCollection.SummUpHarmonics();

                           
                        }


                        // Results take one of two forms. Binary computed signals are built when
                        // the data object asks for them. Otherwise summary computed signals are
                        // built, in the Class A region below.
                        if (_CurrentDataObject.IsBinaryComputedSignalNeeded == true)
                        {
                            //  decorate this in case of single harmonic
                            HashSet<ISummaryData> _ToRemove = new HashSet<ISummaryData>();
                            foreach (VoltageCurrentCode _Param in _ParametersDone)
                            {
                                // A single-harmonic code over all harmonics expands into one
                                // binary signal per harmonic. Each signal carries its own
                                // Parameter, which becomes its key in the result.
                                if (_Param is SingleHarmonicCode && _Param.HarmonicsInCalculation == CodeHarmonicsInCalculation.All)
                                {
                                    List<BinaryComputedSignal> _Signals = _CurrentResults[_Param].GetBinaryComputedSignalAllHarmonics(_Param);
                                    foreach (BinaryComputedSignal _Binary in _Signals)
                                    {
                                        // Only Base-aggregated expanded signals get time lists
                                        // here. Class A harmonic codes take the class A lists and
                                        // duration, and the others take the cycle lists and
                                        // _DurationInSecond.
                                        if (((VoltageCurrentCode)_Binary.Parameter).AggregationType == CodesAggregationType.Base)
                                        {
                                            if (_Param.ComputationType == CodesComputationType.BinaryClassABasedHarmonic)
                                            {
                                                _Binary.AttributeStartTime = _ClassAStartTimeNeeded;
                                                _Binary.AttributeEndTime = _ClassAEndTimeNeeded;
                                                _Binary.DurationInSeconds = _DurationInSecondNotClassAParams;
                                            }
                                            else
                                            {
                                                _Binary.AttributeStartTime = _StartTimeNeeded;
                                                _Binary.AttributeEndTime = _EndTimeNeeded;
                                                _Binary.DurationInSeconds = _DurationInSecond;
                                            }
                                            
                                        }

                                        // A signal is returned only when it has at least one start
                                        // time or a waveform stamp, so a harmonic without interval
                                        // data is dropped.
                                        if ((_Binary.AttributeStartTime != null && _Binary.AttributeStartTime.Count > 0) || _Binary.WaveformAttributeTimeStamp != null)
                                        {

                                            _Result.Add(_Binary.Parameter, _Binary);
                                        }
                                    }
                                }
                                else if (_Param is StatisticsCode)
                                {
                                    // Statistics summaries receive the DoFlush flag before
                                    // conversion. The binary signal is added under the code even
                                    // when it is null, and only a non-null one marks the summary
                                    // for reset.
                                    SummaryDataStatistics _CurrentData = _CurrentResults[_Param] as SummaryDataStatistics;
                                    _CurrentData.DoFlush = _CurrentDataObject.DoFlush;
                                    BinaryComputedSignal _Binary = _CurrentData.GetBinaryComputedSignal(_Param);
                                    _Result.Add(_Param, _Binary);
                                    if (_Binary != null)
                                    {
                                        _ToRemove.Add(_CurrentData);

                                    }
                                }
                                else
                                {
                                    // For all other codes GetBinaryComputedSignal must return a
                                    // signal, since its Parameter is assigned without a null
                                    // check. A null result throws into the outer catch and ends
                                    // the result stage.
                                    ISummaryData _Data = _CurrentResults[_Param];

                                    BinaryComputedSignal _Binary = _Data.GetBinaryComputedSignal(_Param);
                                    _Binary.Parameter = _Param;
                                    // Time sources are assigned only to Base and BaseClassA codes.
                                    // FrequencyCode codes outside the Frequency group and the
                                    // overlapping-FFT and separator waveforms are skipped, and
                                    // they keep whatever times the summary already gave them.
                                    if (_Param.AggregationType == CodesAggregationType.Base || _Param.AggregationType == CodesAggregationType.BaseClassA)
                                    {
                                        if (!(_Param is FrequencyCode) || _Param.Group == CodesGroup.Frequency)
                                        {
                                            if (_Param.Group != CodesGroup.WaveWithOverlapingFFTFilter && _Param.Group != CodesGroup.WaveSeparator)
                                            {
                                                // Waveform groups and TrueRMS take waveform stamps.
                                                // BinaryWaveBased codes get the cycle waveform list,
                                                // TrueRMS the statistics waveform list, and the rest
                                                // the class A waveform list.
                                                if (_Param.Group == CodesGroup.Wave || _Param.Group == CodesGroup.WaveFundamental || _Param.Group == CodesGroup.WaveBase || _Param.Group == CodesGroup.WaveWithFilter || _Param.Group == CodesGroup.WaveWithDigitalFilter || _Param.Group == CodesGroup.TrueRMS)
                                                {
                                                    if (_Param.ComputationType == CodesComputationType.BinaryWaveBased)
                                                    {
                                                        _Binary.WaveformAttributeTimeStamp = _WaveformTimeNeeded;
                                                    }
                                                    else if (_Param.Group == CodesGroup.TrueRMS)
                                                    {
                                                        _Binary.WaveformAttributeTimeStamp = _ClassAStatisticsTimeNeeded;
                                                    }
                                                    else
                                                    {
                                                        _Binary.WaveformAttributeTimeStamp = _ClassAWaveformTimeNeeded;
                                                    }
                                                }
                                                else if (_Param.ComputationType == CodesComputationType.BinaryClassABased || _Param.ComputationType == CodesComputationType.BinaryClassABasedHarmonic)
                                                {
                                                    // Non-waveform class A codes take the class A start
                                                    // and end lists and the class A duration. Every
                                                    // other code takes the cycle lists and
                                                    // _DurationInSecond.
                                                    _Binary.AttributeStartTime = _ClassAStartTimeNeeded;
                                                    _Binary.AttributeEndTime = _ClassAEndTimeNeeded;
                                                    _Binary.DurationInSeconds = _DurationInSecondNotClassAParams;
                                                }
                                                else
                                                {
                                                    _Binary.AttributeStartTime = _StartTimeNeeded;
                                                    _Binary.AttributeEndTime = _EndTimeNeeded;
                                                    _Binary.DurationInSeconds = _DurationInSecond;
                                                }
                                            }
                                        }
                                        
                                    }


                                    // As with expanded harmonics, a binary signal without start
                                    // times and without waveform stamps is left out of the result.
                                    if ((_Binary.AttributeStartTime != null && _Binary.AttributeStartTime.Count > 0) || _Binary.WaveformAttributeTimeStamp != null)
                                    {

                                        _Result.Add(_Param, _Binary);
                                    }
                                }

                                
                            }
                            // Summaries are reset only after every code has been converted. A
                            // summary shared by several codes is therefore read by all of them
                            // first, and the HashSet resets each one only once.
                            foreach (ISummaryData _Data in _ToRemove)
                            {
                                _Data.Reset();
                            }
                        }

                    #endregion
                    #region Class A
                        else
                        {
                            // Without binary output, each done code becomes one or more
                            // SummaryComputedSignal objects with a single start and end time for
                            // the block.
                            HashSet<ISummaryData> _ToRemove = new HashSet<ISummaryData>();
                            foreach (VoltageCurrentCode _Param in _ParametersDone)
                            {
                                long _StartTime = 0;
                                long _EndTime = 0;

                                ISummaryData _Data = _CurrentResults[_Param];


                                // _BinaryCalc starts false, so codes with period aggregations keep
                                // the times their summary produced. Only Base and BaseClassA codes
                                // can switch it on.
                                bool _BinaryCalc = false;
                                bool _IsStatistics = (_Param is StatisticsCode);
                                if (_IsStatistics == true)
                                {
                                    
                                    SummaryDataStatistics _CurrentData = _Data as SummaryDataStatistics;
                                    _CurrentData.DoFlush = _CurrentDataObject.DoFlush;
                                    // A null statistics signal adds nothing and does not reset the
                                    // summary. Otherwise the times come from the summary itself,
                                    // any status other than Ok becomes PartialData, and the field
                                    // _IsStatisticCalculated is set.
                                    SummaryComputedSignal _ComputedSignal = _CurrentData.GetSummaryComputedSignal(_Param);
                                    if (_ComputedSignal !=null)
                                    {
                                        _ComputedSignal.StartTime = _CurrentData.StartTime;
                                        _ComputedSignal.EndTime = _CurrentData.EndTime;
                                    
                                        if (_CurrentData.Status == SummaryStatus.Ok)
                                        {
                                            _ComputedSignal.Status = SummaryStatus.Ok;
                                        }
                                        else
                                        {
                                            _ComputedSignal.Status = SummaryStatus.PartialData;
                                        }
                                        _Result.Add(_Param, _ComputedSignal);
                                        _ToRemove.Add(_Data);
                                        _IsStatisticCalculated = true;
                                    }
                                   
                                }
                                else
                                {
                                    // For Base and BaseClassA codes, _BinaryCalc decides whether
                                    // the start and end computed here overwrite the summary's own
                                    // times. Class A frequency and FFT-filtered frequency keep
                                    // their own times.
                                    if (_Param.AggregationType == CodesAggregationType.Base || _Param.AggregationType == CodesAggregationType.BaseClassA)
                                    {
                                        #region Data source type

                                        _BinaryCalc = true;
                                        if (_Param.Group == CodesGroup.Frequency && _Param.ComputationType == CodesComputationType.BinaryClassABased)
                                        {
                                            _BinaryCalc = false;
                                        }
                                        else if (_Param.Group == CodesGroup.FrequencyWithFFTFilter)
                                        {
                                            _BinaryCalc = false;
                                        }
                                        else if (_Param.ComputationType != CodesComputationType.BinaryClassABased && _Param.ComputationType != CodesComputationType.BinaryClassABasedHarmonic)
                                        {
                                            // Cycle-based codes use the first RMS start time and
                                            // the last RMS end time. For example, start list [t0,
                                            // t1, t2] and end list [e0, e1, e2] give StartTime t0
                                            // and EndTime e2. Only SummaryData,
                                            // SummaryDataHarmonic and SummaryDataPeak qualify, and
                                            // only the first two receive the duration.
                                            if (_Data is SummaryData || _Data is SummaryDataHarmonic || _Data is SummaryDataPeak)
                                            {
                                                // The cycle lists must exist and hold at least one
                                                // entry here. They are allocated only when some done
                                                // code raised the RMS interval flag.
                                                _StartTime = _StartTimeNeeded[0];
                                                _EndTime = _EndTimeNeeded[_EndTimeNeeded.Count - 1];


                                                if (_Data is SummaryData)
                                                {
                                                    ((SummaryData)_Data).DurationInSeconds = _DurationInSecond;
                                                }
                                                else if (_Data is SummaryDataHarmonic)
                                                {
                                                    ((SummaryDataHarmonic)_Data).DurationInSeconds = _DurationInSecond;
                                                }
                                            }
                                        }
                                        else if (_ClassAStartTimeNeeded.Count > 0)
                                        {

                                            // Class A codes take the first group start and the
                                            // last group end, plus the class A duration, set on
                                            // whichever of the four class A summary types the data
                                            // is. With an empty class A list no times are set and
                                            // _StartTime stays 0.
                                            _StartTime = _ClassAStartTimeNeeded[0];
                                            _EndTime = _ClassAEndTimeNeeded[_ClassAEndTimeNeeded.Count - 1];

                                            if (_Data is SummaryDataClassA)
                                            {
                                                ((SummaryDataClassA)_Data).DurationInSeconds = _DurationInSecondNotClassAParams;
                                            }
                                            else if (_Data is SummaryDataHarmonicClassA)
                                            {
                                                ((SummaryDataHarmonicClassA)_Data).DurationInSeconds = _DurationInSecondNotClassAParams;
                                            }
                                            else if (_Data is SummaryDataInterHarmonicBase)
                                            {
                                                ((SummaryDataInterHarmonicBase)_Data).DurationInSeconds = _DurationInSecondNotClassAParams;
                                            }
                                            else if (_Data is SummaryDataInterHarmonicAll)
                                            {
                                                ((SummaryDataInterHarmonicAll)_Data).DurationInSeconds = _DurationInSecondNotClassAParams;
                                            }
                                        }
                                        #endregion
                                    }

                                    
                                    // MinMaxAvg codes and single-harmonic codes over all harmonics
                                    // produce several signals. The attribute test is checked
                                    // first, so a MinMaxAvg single-harmonic code yields
                                    // per-attribute signals, not per-harmonic ones.
                                    if (_Param.ParameterAttribute == CodesAttribute.MinMaxAvg || (_Param is SingleHarmonicCode && _Param.HarmonicsInCalculation == CodeHarmonicsInCalculation.All))
                                    {
                                        
                                        List<SummaryComputedSignal> _TempSummary;
                                        if (_Param.ParameterAttribute != CodesAttribute.MinMaxAvg)
                                        {
                                            _TempSummary = _CurrentResults[_Param].GetSummaryComputedSignalAllHarmonics(_Param);
                                        }
                                        else
                                        {
                                            _TempSummary = _Data.GetSummaryComputedSignalAllAttributes(_Param);
                                        }

                                        if (_TempSummary.Count > 0)
                                        {


                                            foreach (SummaryComputedSignal _Summary in _TempSummary)
                                            {
                                                // Overwriting happens only when _BinaryCalc is set.
                                                // If its data type matched no branch above, the
                                                // start and end become 0 and the next check drops
                                                // the signal.
                                                if (_BinaryCalc == true)
                                                {
                                                    _Summary.StartTime = _StartTime;
                                                    _Summary.EndTime = _EndTime;
                                                }
                                                // An Ok summary is reported as NoSync while the
                                                // class A collection is not synchronized. Any other
                                                // status is copied unchanged.
                                                if (_Data.Status == SummaryStatus.Ok && _SignalClassACollection.IsSynchronize == false)
                                                {
                                                    _Summary.Status = SummaryStatus.NoSync;
                                                }
                                                else
                                                {
                                                    _Summary.Status = _Data.Status;
                                                }

                                                //  There was a presentage value so summary can't be 0
                                                if (_Summary.StartTime != 0)
                                                {
                                                    // A signal whose StartTime is still 0 is dropped.
                                                    // For example, a _BinaryCalc code whose data type
                                                    // matched no branch keeps _StartTime 0, overwrites
                                                    // the summary's start with 0 and is not returned.
                                                    _Result.Add(_Summary.Parameter, _Summary);
                                                    // Only aggregation summaries are queued for reset
                                                    // after use. Other summary types are not reset here.
                                                    if (_Data is SummaryDataAggregation)
                                                    {
                                                        _ToRemove.Add(_Data);
                                                    }
                                                }
                                            }
                                        }

                                        else if (_StartTime != 0 && _EndTime != 0)
                                        {
                                            // An empty list with both times known yields one NaN
                                            // signal marked NoSync, so the period still appears in
                                            // the result under the code.
                                            SummaryComputedSignal _InvalidSignal = new SummaryComputedSignal(_Param, double.NaN);
                                            _InvalidSignal.StartTime = _StartTime;
                                            _InvalidSignal.EndTime = _EndTime;
                                            _InvalidSignal.Status = SummaryStatus.NoSync;
                                            _Result.Add(_Param, _InvalidSignal);
                                        }
                                    }
                                    else
                                    {
                                        // Single-signal codes follow the same time, status and
                                        // zero-start rules as the list case, without the NaN
                                        // fallback.
                                        SummaryComputedSignal _Summary = _Data.GetSummaryComputedSignal(_Param);
                                        {
                                            if (_BinaryCalc == true)
                                            {
                                                _Summary.StartTime = _StartTime;
                                                _Summary.EndTime = _EndTime;

                                            }
                                            if (_Data.Status == SummaryStatus.Ok && _SignalClassACollection.IsSynchronize == false)
                                            {
                                                _Summary.Status = SummaryStatus.NoSync;
                                            }
                                            else
                                            {
                                                _Summary.Status = _Data.Status;
                                            }

                                            //  There was a presentage value so summary can't be 0
                                            if (_Summary.StartTime != 0)
                                            {
                                                _Result.Add(_Param, _Summary);
                                                if (_Data is SummaryDataAggregation)
                                                {
                                                    _ToRemove.Add(_Data);
                                                }
                                            }
                                        }
                                    }
                                }

                            }

                            // Resets happen after all conversions, so no code reads a summary that
                            // another code has already reset.
                            foreach (ISummaryData _Data in _ToRemove)
                            {
                                _Data.Reset();
                            }

                            // Failed non-statistics codes of the cycle-based computation types get
                            // a NaN result spanning the first RMS start to the last RMS end. This
                            // needs the RMS lists to exist, which holds only if some done code
                            // raised the RMS flag.
                            foreach (ParameterCode _Param in _ParametersNotDone)
                            {
                                if ((_Param is StatisticsCode) == false)
                                {
                                    VoltageCurrentCode _CurrentCode = _Param as VoltageCurrentCode;
                                    if (_CurrentCode.ComputationType == CodesComputationType.BinaryCycleBased || _CurrentCode.ComputationType == CodesComputationType.BinaryCycleBasedHarmonic || _CurrentCode.ComputationType == CodesComputationType.BinaryWaveBased)
                                    {
                                        long _StartTime = 0;
                                        long _EndTime = 0;

                                        _StartTime = _StartTimeNeeded[0];
                                        _EndTime = _EndTimeNeeded[_EndTimeNeeded.Count - 1];
                                        SummaryComputedSignal _ComputedSignal = new SummaryComputedSignal(_Param, _StartTime,_EndTime, double.NaN);   
                                        _Result.Add(_Param, _ComputedSignal);
                                    }
                                }
                                
                            }
                            
                            
                        }
                    #endregion
                    }
                    #endregion


                }
                catch (Exception ex)
                {
                    // DateTime.FromFileTime reads the block start as a Windows file time, in 100
                    // ns ticks since 1601 UTC, converted to local time. The failure is logged as
                    // Fatal, and any partial results are still returned.
                    _Logger.Report(LogType.Fatal, "Calculation Failed File Start Time : " + DateTime.FromFileTime(_CurrentDataObject.StartTime).ToLongTimeString(), SolsaVelLog.TagList(LogTag.MathProcessor), ex, _UserName);
                }

            }

            // The dictionary holds only codes that produced output. A done code can still be
            // missing when its signal had no time data or a zero start.
            return _Result;
        }
    }
}
