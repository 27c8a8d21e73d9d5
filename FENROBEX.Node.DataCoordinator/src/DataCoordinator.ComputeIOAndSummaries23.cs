/*
 * Turns the IO, user-value and pulse channels of a binary record into computed signals keyed by
 * parameter code, queues summary 2 or 3 recalculation requests, and rewrites stored binary
 * records. ComputeIO and ComputeUserValues follow one pattern: they return on a null record,
 * create the caller's dictionary through ref when it is null, and pick known parameters out of the
 * record's BinaryData. Digital channels are reduced to one On, Off or OnOff status. Analog-style
 * channels are folded into a SummaryData, which yields a Max and a Min signal.
 * DoCalculateSummaries23 and DoRecompressBinaries each write through _DAL and then remove the
 * recalc entry for their time range, but only when the write succeeded or there was nothing to
 * write.
 */
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.DAL;
using FENROBEX.Node.DAL.Database;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Node.DataCoordinator;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Node.MathTools;
using FENROBEX.Node.MathTools.CycleByCycle;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace FENROBEX.Node.DataCoordinator
{
    public partial class DataCoordinator : BackgroundServiceHandler
    {
        /// <summary>
        /// Computing Digital IO, Digital, relay, Analog and Analog Out that are within the binary data and store them in ComputedSignals dictionary.
        /// </summary>
        /// <param name="ComputedSignals"></param>
        /// <param name="BinaryRecord">Binary record contains the data for processing</param>
        private void ComputeIO(ref Dictionary<ParameterCode, IComputedSignal> ComputedSignals, PQBinaryRecord BinaryRecord)
        {
            // A null record adds nothing and leaves ComputedSignals untouched, even when it is
            // null.
            if (BinaryRecord == null)
                return;

            // ComputedSignals is passed by ref so that a dictionary created here reaches the
            // caller.
            if (ComputedSignals == null)
                ComputedSignals = new Dictionary<ParameterCode, IComputedSignal>();

            // Every signal below is read from this map and stamped with the record's start and end
            // ticks, so all outputs share the record's time span.
            Dictionary<BinaryParameter, BinarySignal> BinarySignals = BinaryRecord.BinaryData;
            long StartTime = BinaryRecord.StartTimeTicks;
            long EndTime = BinaryRecord.EndTimeTicks;

            // obtain the IO data
            BinaryIODigitalSignal DI = null;
            // Each signal reference below stays null unless its parameter is present, and the flag
            // next to it guards every later use.
            BinaryIODigitalSignal DO = null;
            BinaryIODigitalSignal Relays = null;
            BinarySimpleParameterSignal AI = null;
            BinarySimpleParameterSignal AO = null;
            BinarySimpleParameterSignal PulsesCount = null;

            bool DigitalIOAvailable = false;
            bool DigitalOut = false;
            bool RelayOut = false;
            bool AnalogIOAvailable = false;
            bool AnalogOut = false;
            bool PulsesCountAvailable = false;

            // check if Digital IO is accessible
            if (BinarySignals.ContainsKey(BinaryParameter.IODigitalInput))
            {
                DigitalIOAvailable = true;
                // A direct cast is used, so an entry stored under this key with another signal
                // type throws InvalidCastException instead of being skipped.
                DI = (BinaryIODigitalSignal)BinarySignals[BinaryParameter.IODigitalInput];
            }
            // check if Digital Out is accessible
            if (BinarySignals.ContainsKey(BinaryParameter.IODigitalOutput))
            {
                DigitalOut = true;
                DO = (BinaryIODigitalSignal)BinarySignals[BinaryParameter.IODigitalOutput];
            }

            // check if Relay Out is accessible
            if (BinarySignals.ContainsKey(BinaryParameter.IORelay))
            {
                RelayOut = true;
                Relays = (BinaryIODigitalSignal)BinarySignals[BinaryParameter.IORelay];
            }

            // check if the Analog IO is accessible
            if (BinarySignals.ContainsKey(BinaryParameter.IOAnalogInput))
            {
                AnalogIOAvailable = true;
                AI = (BinarySimpleParameterSignal)BinarySignals[BinaryParameter.IOAnalogInput];
            }
            // check if the Analog Out is accessible
            if (BinarySignals.ContainsKey(BinaryParameter.IOAnalogOutput))
            {
                AnalogOut = true;
                AO = (BinarySimpleParameterSignal)BinarySignals[BinaryParameter.IOAnalogOutput];
            }

            // check if the Pulses we accessible
            if (BinarySignals.ContainsKey(BinaryParameter.Vdc))
            {
                PulsesCountAvailable = true;
                // The pulse count is read from the entry stored under BinaryParameter.Vdc and is
                // cast like the others.
                PulsesCount = (BinarySimpleParameterSignal)BinarySignals[BinaryParameter.Vdc];
            }

            #region Digital IO

            // A digital channel yields one signal with no min or max, taken from the mix of high
            // and low values in its flattened sections.
            if (DigitalIOAvailable)
                foreach (int Channel in DI.Channels)
                {
                    // create code for each channel of digital IO
                    IOCode CodeDigital = new IOCode("IO_DIGITALINPUT_" + Channel, CodesGroup.DigitalInput, BinaryBasedBasicCodesType.IODigitalInput,
                        CodesAttribute.Base, CodesQuantityUnit.NoUnit, CodesComputationType.IO,
                        CodeIOType.DigitalInput, Channel, AvgCalculationType.Arithmetic);

                    // FlatSections returns the channel's per-section values as bools, and only the
                    // presence of true and false is checked below, not their counts or order.
                    List<bool> CycleAvgValueSections = DI[Channel].FlatSections();
                    bool HasHigh = CycleAvgValueSections.Contains(true);
                    bool HasLow = CycleAvgValueSections.Contains(false);
                    // The three ifs combine to give: only true gives On, only false gives Off,
                    // both give OnOff, and an empty list stays Off. For example, [true, true]
                    // gives On and [true, false, true] gives OnOff.
                    DigitalStatus OverallStatus = DigitalStatus.Off;
                    if (HasHigh)
                        OverallStatus = DigitalStatus.On;
                    if (HasLow)
                        OverallStatus = DigitalStatus.Off;
                    if (HasHigh)
                        if (HasLow)
                            OverallStatus = DigitalStatus.OnOff;

                    DigitalComputedSignal Dignal = new DigitalComputedSignal(CodeDigital, StartTime, EndTime, OverallStatus);
                    // Add is used rather than the indexer, so a code that compares equal to a key
                    // already in the dictionary throws ArgumentException instead of overwriting
                    // it.
                    ComputedSignals.Add(CodeDigital, Dignal);
                }
            #endregion

            #region Digital Out
            // Digital outputs use the same status rule as digital inputs, but with their own code
            // name, group and IO type.
            if (DigitalOut)
                foreach (int Channel in DO.Channels)
                {
                    // create code for each channel of digital IO
                    IOCode CodeDigital = new IOCode("IO_DIGITALOUTPUT_" + Channel, CodesGroup.DigitalOutput, BinaryBasedBasicCodesType.IODigitalOutput,
                        CodesAttribute.Base, CodesQuantityUnit.NoUnit, CodesComputationType.IO,
                        CodeIOType.DigitalOutput, Channel, AvgCalculationType.Arithmetic);

                    // Same rule as above: an empty section list leaves the status Off.
                    List<bool> CycleAvgValueSections = DO[Channel].FlatSections();
                    bool HasHigh = CycleAvgValueSections.Contains(true);
                    bool HasLow = CycleAvgValueSections.Contains(false);
                    DigitalStatus OverallStatus = DigitalStatus.Off;
                    if (HasHigh)
                        OverallStatus = DigitalStatus.On;
                    if (HasLow)
                        OverallStatus = DigitalStatus.Off;
                    if (HasHigh)
                        if (HasLow)
                            OverallStatus = DigitalStatus.OnOff;

                    DigitalComputedSignal Dignal = new DigitalComputedSignal(CodeDigital, StartTime, EndTime, OverallStatus);
                    ComputedSignals.Add(CodeDigital, Dignal);
                }
            #endregion

            #region Relays

            // Relay channels follow the same reduction to On, Off or OnOff, keyed by IO_RELAY_
            // codes.
            if (RelayOut)
                foreach (int Channel in Relays.Channels)
                {
                    // create code for each channel of digital IO
                    IOCode CodeDigital = new IOCode("IO_RELAY_" + Channel, CodesGroup.Relay, BinaryBasedBasicCodesType.IORelay,
                        CodesAttribute.Base, CodesQuantityUnit.NoUnit, CodesComputationType.IO,
                        CodeIOType.Relay, Channel, AvgCalculationType.Arithmetic);

                    // The list gets its own name here, but the HasHigh and HasLow logic is the
                    // same as for digital IO.
                    List<bool> RelaysCycleAvgValueSections = Relays[Channel].FlatSections();
                    bool HasHigh = RelaysCycleAvgValueSections.Contains(true);
                    bool HasLow = RelaysCycleAvgValueSections.Contains(false);
                    DigitalStatus OverallStatus = DigitalStatus.Off;
                    if (HasHigh)
                        OverallStatus = DigitalStatus.On;
                    if (HasLow)
                        OverallStatus = DigitalStatus.Off;
                    if (HasHigh)
                        if (HasLow)
                            OverallStatus = DigitalStatus.OnOff;

                    // The status signal spans the whole record, from StartTime to EndTime.
                    DigitalComputedSignal Dignal = new DigitalComputedSignal(CodeDigital, StartTime, EndTime, OverallStatus);
                    ComputedSignals.Add(CodeDigital, Dignal);
                }
            #endregion

            #region Analog

            // Each analog input channel produces two signals, Max and Min, and no Base signal is
            // added for the channel itself.
            if (AnalogIOAvailable)
                foreach (int Channel in AI.Channels)
                {

                    // create code for each channel of analog IO
                    IOCode CodeAnalogIO = new IOCode("IO_ANALOGINPUT_" + Channel, CodesGroup.AnalogueInput, BinaryBasedBasicCodesType.IOAnalogInput,
                        CodesAttribute.Base, CodesQuantityUnit.NoUnit, CodesComputationType.IO,
                        CodeIOType.AnalogueInput, Channel, AvgCalculationType.Arithmetic);

                    // NaN is passed as the average input and AvgCalculationType.Arithmetic is used, so
                    // only min and max are tracked. Each channel gets a fresh SummaryData so that
                    // channels do not mix.
                    SummaryData ValuesData = new SummaryData(AI.NumberOfChannels, AvgCalculationType.Arithmetic);
                    // Every raw value of the channel goes into the accumulator, so a channel with
                    // an empty Values array still yields Max and Min signals from an untouched
                    // SummaryData.
                    for (int Index = 0; Index < AI[Channel].Values.Length; Index++)
                    {
                        double Value = AI[Channel].Values[Index];
                        // add value, but don't compute avg (this is channel data)
                        ValuesData.SummUpMinMax(Value, Double.NaN);
                    }
                    // max
                    IOCode CodeAnalogIO_Max = (IOCode)CodeAnalogIO.Clone();
                    // The attribute is set on a clone, not on CodeAnalogIO, so the Min clone made
                    // below starts again from the Base code and the two keys differ only in
                    // attribute.
                    CodeAnalogIO_Max.ParameterAttribute = CodesAttribute.Max;
                    SummaryComputedSignal SignalMax = ValuesData.GetSummaryComputedSignal(CodeAnalogIO_Max);
                    // The record's span overrides whatever times GetSummaryComputedSignal put on
                    // the signal.
                    SignalMax.StartTime = StartTime;
                    SignalMax.EndTime = EndTime;
                    ComputedSignals.Add(CodeAnalogIO_Max, SignalMax);

                    // min
                    IOCode CodeAnalogIO_Min = (IOCode)CodeAnalogIO.Clone();
                    CodeAnalogIO_Min.ParameterAttribute = CodesAttribute.Min;
                    SummaryComputedSignal SignalMin = ValuesData.GetSummaryComputedSignal(CodeAnalogIO_Min);
                    SignalMin.StartTime = StartTime;
                    SignalMin.EndTime = EndTime;
                    ComputedSignals.Add(CodeAnalogIO_Min, SignalMin);
                }
            #endregion

            #region Analog Out

            // Analog outputs repeat the analog input handling, producing Max and Min per channel
            // under IO_ANALOGOUTPUT_ codes.
            if (AnalogOut)
                foreach (int Channel in AO.Channels)
                {

                    // create code for each channel of analog IO
                    IOCode CodeAnalogIO = new IOCode("IO_ANALOGOUTPUT_" + Channel, CodesGroup.AnalogueOutput, BinaryBasedBasicCodesType.IOAnalogOutput,
                        CodesAttribute.Base, CodesQuantityUnit.NoUnit, CodesComputationType.IO,
                        CodeIOType.AnalogueOutput, Channel, AvgCalculationType.Arithmetic);

                    // A fresh SummaryData per channel keeps one channel's extremes out of the
                    // next.
                    SummaryData ValuesData = new SummaryData(AO.NumberOfChannels, AvgCalculationType.Arithmetic);
                    // The loop runs over the output channel's values, with NaN passed as the
                    // average input as for inputs.
                    for (int Index = 0; Index < AO[Channel].Values.Length; Index++)
                    {
                        double Value = AO[Channel].Values[Index];
                        // add value, but don't compute avg (this is channel data)
                        ValuesData.SummUpMinMax(Value, Double.NaN);
                    }
                    // max
                    IOCode CodeAnalogIO_Max = (IOCode)CodeAnalogIO.Clone();
                    // The Max clone is keyed apart from the Min clone only by ParameterAttribute.
                    CodeAnalogIO_Max.ParameterAttribute = CodesAttribute.Max;
                    SummaryComputedSignal SignalMax = ValuesData.GetSummaryComputedSignal(CodeAnalogIO_Max);
                    SignalMax.StartTime = StartTime;
                    SignalMax.EndTime = EndTime;
                    ComputedSignals.Add(CodeAnalogIO_Max, SignalMax);

                    // min
                    IOCode CodeAnalogIO_Min = (IOCode)CodeAnalogIO.Clone();
                    // The same accumulator now gives the Min signal for this output channel.
                    CodeAnalogIO_Min.ParameterAttribute = CodesAttribute.Min;
                    SummaryComputedSignal SignalMin = ValuesData.GetSummaryComputedSignal(CodeAnalogIO_Min);
                    SignalMin.StartTime = StartTime;
                    SignalMin.EndTime = EndTime;
                    ComputedSignals.Add(CodeAnalogIO_Min, SignalMin);
                }
            #endregion

            #region Special RMS Code

            // The Channels.Count check skips a present but empty Vdc entry, because the loop below
            // indexes channel 0 directly.
            if (PulsesCountAvailable && PulsesCount.Channels.Count > 0)
            {
                // create code for each channel of analog IO
                IOCode CodePulses = new IOCode("RMS_V5", CodesGroup.Vdc, BinaryBasedBasicCodesType.V5,
                    CodesAttribute.Base, CodesQuantityUnit.NoUnit, CodesComputationType.IO,
                    CodeIOType.Vdc, 0, AvgCalculationType.Arithmetic);

                SummaryData ValuesData = new SummaryData(PulsesCount.NumberOfChannels, AvgCalculationType.Arithmetic);
                // Only the values at index 0 are read, and any other channels in PulsesCount are
                // ignored.
                for (int Index = 0; Index < PulsesCount[0].Values.Length; Index++)
                {
                    double Value = PulsesCount[0].Values[Index];
                    // add value, but don't compute avg (this is channel data)
                    ValuesData.SummUpMinMax(Value, Double.NaN);
                }
                // max
                IOCode CodePulsesMax = (IOCode)CodePulses.Clone();
                // As with the IO channels, Max and Min are clones that differ only in attribute.
                CodePulsesMax.ParameterAttribute = CodesAttribute.Max;
                SummaryComputedSignal SignalMax = ValuesData.GetSummaryComputedSignal(CodePulsesMax);
                SignalMax.StartTime = StartTime;
                SignalMax.EndTime = EndTime;
                ComputedSignals.Add(CodePulsesMax, SignalMax);

                // min
                IOCode CodePulsesMin = (IOCode)CodePulses.Clone();
                CodePulsesMin.ParameterAttribute = CodesAttribute.Min;
                SummaryComputedSignal SignalMin = ValuesData.GetSummaryComputedSignal(CodePulsesMin);
                SignalMin.StartTime = StartTime;
                SignalMin.EndTime = EndTime;
                // This pair lands in the same dictionary as the IO signals, so an equal key from
                // another step would make Add throw.
                ComputedSignals.Add(CodePulsesMin, SignalMin);

            }
            #endregion
        }


        /// <summary>
        /// Retrieving user value information from the binary data and store them in ComputedSignals dictionary.
        /// </summary>
        /// <param name="ComputedSignals"></param>
        /// <param name="BinaryRecord"></param>
        private static void ComputeUserValues(ref Dictionary<ParameterCode, IComputedSignal> ComputedSignals, PQBinaryRecord BinaryRecord)
        {
            // Static and independent of instance state; it gets everything it needs from the
            // record and the ref dictionary.
            if (BinaryRecord == null)
                return;

            if (ComputedSignals == null)
                ComputedSignals = new Dictionary<ParameterCode, IComputedSignal>();

            Dictionary<BinaryParameter, BinarySignal> BinarySignals = BinaryRecord.BinaryData;
            long StartTime = BinaryRecord.StartTimeTicks;
            long EndTime = BinaryRecord.EndTimeTicks;
            // obtain the user value data
            BinarySimpleParameterSignal UserValue = null;

            // A record without user values returns before anything is added, but the dictionary
            // may already have been created above.
            if (BinarySignals.ContainsKey(BinaryParameter.UserValues))
                UserValue = (BinarySimpleParameterSignal)BinarySignals[BinaryParameter.UserValues];
            else
                return;

            // The signal is uncompressed before its channel count is read, so the count and the
            // per-channel Values below come from the uncompressed data.
            UserValue.UnCompress(true);
            if (UserValue.NumberOfChannels == 0)
                return;

            // uservalue can't have multipliers
            BinaryBasedBasicCodesType Type = BinaryBasedBasicCodesType.UserValues;

            // Each user-value channel produces a Max and a Min signal under a USERVALUE_ code, and
            // no Base signal.
            foreach (int Channel in UserValue.Channels)
            {

                // create code for each channel of user value
                UserValueCode UserValueCode = new UserValueCode("USERVALUE_" + Channel, CodesGroup.UserValues, Type,
                    CodesAttribute.Base, CodesQuantityUnit.NoUnit, CodesComputationType.UserValue, Channel, AvgCalculationType.Arithmetic);

                // Here the accumulator is sized from the channel's NumOfCycles, whereas the IO
                // sections pass the signal's NumberOfChannels.
                SummaryData ValuesData = new SummaryData(UserValue[Channel].NumOfCycles, AvgCalculationType.Arithmetic);
                // Values are added one by one with a NaN average input, so only the extremes are
                // tracked.
                for (int Index = 0; Index < UserValue[Channel].Values.Length; Index++)
                {
                    double Value = UserValue[Channel].Values[Index];
                    // add value, but don't compute avg (this is channel data)
                    ValuesData.SummUpMinMax(Value, Double.NaN);
                }
                // max
                UserValueCode UserValueMax = (UserValueCode)UserValueCode.Clone();
                // Setting the attribute on a clone keeps UserValueCode at Base for the Min clone
                // below.
                UserValueMax.ParameterAttribute = CodesAttribute.Max;
                SummaryComputedSignal SignalMax = ValuesData.GetSummaryComputedSignal(UserValueMax);
                SignalMax.StartTime = StartTime;
                SignalMax.EndTime = EndTime;
                // Max and Min both carry the record's full time span.
                ComputedSignals.Add(UserValueMax, SignalMax);

                // min
                UserValueCode UserValueMin = (UserValueCode)UserValueCode.Clone();
                UserValueMin.ParameterAttribute = CodesAttribute.Min;
                SummaryComputedSignal SignalMin = ValuesData.GetSummaryComputedSignal(UserValueMin);
                SignalMin.StartTime = StartTime;
                SignalMin.EndTime = EndTime;
                ComputedSignals.Add(UserValueMin, SignalMin);
            }
        }

        /// <summary>
        /// Process summary2 or summary3 calculations
        /// </summary>
        /// <param name="prmRecalcStartTime"></param>
        /// <param name="prmRecalcEndTime"></param>
        /// <param name="prmCodesToRecalc">null == recalculate all codes</param>
        /// <param name="Resolution"></param>
        private void DoCalculateSummaries23(long prmRecalcStartTime, long prmRecalcEndTime, ICollection<ParameterCode> prmCodesToRecalc, SummaryResolution Resolution)
{
    // Any other resolution is rejected before any work or status change.
    if (Resolution != SummaryResolution.Summary2 && Resolution != SummaryResolution.Summary3)
        throw new ArgumentException("Supports only summary 2 & 3");

    // The stopwatch covers building the request, the database insert and the recalc removal, and
    // the performance ratio below is based on it.
    Stopwatch ExecTime = new Stopwatch();
    ExecTime.Start();

    // declarations
    Package Pack = new Package();
    // This method computes nothing itself: it packages a SummaryCalcRecord for the range and hands
    // it to _DAL.InsertData.
    SummaryCalcRecord DataCalcRequest = null;
    // A null or empty code collection both take the all-codes constructor, so passing an empty
    // list recalculates every code.
    if (prmCodesToRecalc != null && prmCodesToRecalc.Count > 0)
        DataCalcRequest = new SummaryCalcRecord(prmRecalcStartTime, prmRecalcEndTime, Resolution, prmCodesToRecalc, true);
    else
        DataCalcRequest = new SummaryCalcRecord(prmRecalcStartTime, prmRecalcEndTime, Resolution, true);

    Pack.Add(DataCalcRequest);

    // start outputing data
    if (ServiceStatus != BackgroundServiceStatus.Running)
    {
        // On stop or pause this returns before any insert, so the recalc entry is not removed and
        // the range is still pending.
        _Logger.Report(LogType.Debug, "Canceling File parsing due to service stop\\pause.", SolsaVelLog.TagList(LogTag.StartupAndShutdown, LogTag.DataCoordinator), "system");
        return;
    }

    Package ProcessedPackage = new Package();
    ProcessedPackage.Add(Pack);

    // The status field reports which stage is running, and it is moved on again before the recalc
    // entry is removed.
    _DataCoordinatorCurrentStatus = DataCoordinatorStatus.RecalcSummaries_WriteDataToDatabase;
    bool InsertDone = false;
    // insert processed data to DB for future requests
    if (ProcessedPackage.Items.Count > 0)
    {
        // InsertDataException gets one immediate retry, and any other exception type escapes this
        // method.
        try
        {
            DALErrors ErrorNr = new DALErrors();
            _DAL.InsertData(ProcessedPackage, new InsertDataArgs(), out ErrorNr);
            InsertDone = true;
        }
        catch (DbNodeDAL.InsertDataException)
        {
            try
            {
                // This is the second and final attempt; there is no delay or further retry after
                // it.
                DALErrors ErrorNr2 = new DALErrors();
                _DAL.InsertData(ProcessedPackage, new InsertDataArgs(), out ErrorNr2);
                InsertDone = true;
            }
            catch (DbNodeDAL.InsertDataException e)
            {
                // After two failures InsertDone stays false, so the recalc entry below is kept and
                // the range stays pending.
                _Logger.Report(LogType.Info, "Inserting recalculated summary data to the DB failed", SolsaVelLog.TagList(LogTag.StartupAndShutdown, LogTag.DataCoordinator, LogTag.SummariesProcess), e, "system");
                InsertDone = false;
            }
        }
    }


    // The recalc entry is removed only after a successful insert, or when there was nothing to
    // insert.
    if (InsertDone || ProcessedPackage.Items.Count == 0)
    {
        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.RecalcSummaries_RemoveRecalcRecord;
        try
        {
            // The entry is removed by resolution and the exact start and end ticks this call was
            // given.
            _DAL.Summaries.RemoveRecalc(Resolution,
                prmRecalcStartTime, prmRecalcEndTime);
        }
        catch (Exception DataExc)
        {
            _Logger.Report(LogType.Info, "Could not remove recalc information", SolsaVelLog.TagList(LogTag.StartupAndShutdown, LogTag.DataCoordinator, LogTag.SummariesProcess), DataExc, "system");
            // If removal fails, this returns before the performance figures are recorded or the
            // timing is logged.
            return;
        }
    }

    ExecTime.Stop();
    // The ratio is the covered time span divided by the processing time: a 600 second range
    // handled in 2 seconds gives 300. A zero elapsed time gives a division by zero in double
    // arithmetic, which produces infinity rather than an exception.
    double PerfRatio = TimeSpan.FromTicks(prmRecalcEndTime - prmRecalcStartTime).TotalSeconds / ExecTime.Elapsed.TotalSeconds;
    // The ratio is filed under the resolution that was processed; anything not Summary2 here must
    // be Summary3 because of the check at the top.
    if (Resolution == SummaryResolution.Summary2)
        _Performance.AddRecalculatePerformanceRatioDataSummary2(PerfRatio);
    else
        _Performance.AddRecalculatePerformanceRatioDataSummary3(PerfRatio);

    // This line is reached even when the insert failed, so a logged duration does not mean the
    // recalc entry was removed.
    _Logger.Report(LogType.Debug, "Computing  " + Resolution.ToString() + " took " + ExecTime.Elapsed.TotalMilliseconds.ToString() + "ms", SolsaVelLog.TagList(LogTag.StartupAndShutdown, LogTag.DataCoordinator), "system");
}

        /// <summary>
        /// Reads the stored binary records in the given range and writes each one back as a rebuilt
        /// record, then removes the Binary-resolution recalc entry for that range.
        /// </summary>
        private void DoRecompressBinaries(long prmRecalcStartTime, long prmRecalcEndTime)
        {
            // The status shown during recompression is RecalcSummaries_ComputeSummaries.
            _DataCoordinatorCurrentStatus = DataCoordinatorStatus.RecalcSummaries_ComputeSummaries;
            BinaryRequest Request = new BinaryRequest();
            // The tick values are turned straight into DateTime bounds for the request.
            Request.StartTime = new DateTime(prmRecalcStartTime);
            Request.EndTime = new DateTime(prmRecalcEndTime);

            // Only these nine parameters plus IODigitalInput are requested, so only they can reach
            // the rebuilt records below.
            Request.AddParameter(BinaryParameter.I1);
            Request.AddParameter(BinaryParameter.V1);
            Request.AddParameter(BinaryParameter.I2);
            Request.AddParameter(BinaryParameter.V2);
            Request.AddParameter(BinaryParameter.Frequency);
            Request.AddParameter(BinaryParameter.I3);
            Request.AddParameter(BinaryParameter.V3);
            Request.AddParameter(BinaryParameter.IN);
            Request.AddParameter(BinaryParameter.VN);
            Request.AddParameter(BinaryParameter.IODigitalInput);

            // Multipliers and network topology are fetched; nominal, tolerance and digital IO
            // descriptors are not.
            Request.FetchMultiplier = true;
            Request.FetchNominal = false;
            Request.FetchTolerance = false;
            Request.FetchDigitalIODescriptors = false;

            Request.FetchNetworkTopology = true;

            DALErrors ErrorNr;
            List<PQBinaryRecord> BinaryData = null;

            try
            {
                // The DAL error code returned in ErrorNr is not inspected, so only the exception
                // path counts as failure.
                BinaryData = _DAL.Binaries.GetBinary(Request, out ErrorNr);
            }
            catch (FENROBEX.Node.DAL.Database.Binaries.GetBinaryException e)
            {
                // A failed read returns and leaves the recalc entry in place.
                _Logger.Report(LogType.Info, "Could not retrieve binary information for recompression", SolsaVelLog.TagList(LogTag.StartupAndShutdown, LogTag.DataCoordinator, LogTag.SummariesProcess), e, "system");
                return;
            }

            // With no records in range this also returns early, so the Binary recalc entry is not
            // removed in that case.
            if (BinaryData.Count == 0)
                return;

            Package UpdatePackage = new Package();

            for (int Index = 0; Index < BinaryData.Count; Index++)
            {
                Dictionary<BinaryParameter, BinarySignal> OBinData = BinaryData[Index].BinaryData;

                // Each rebuilt record keeps the original start, end and cycle count, and it is
                // given the same signal objects that were fetched.
                PQBinaryRecord r = new PQBinaryRecord(BinaryData[Index].StartTimeTicks,
                    BinaryData[Index].EndTimeTicks, BinaryData[Index].NumberOfCycles);

                // All fetched signals are copied across by key, whatever parameters the DAL
                // returned.
                foreach (KeyValuePair<BinaryParameter, BinarySignal> kvp in OBinData)
                    r.AddBinarySignal(kvp.Key, kvp.Value);

                // The package collects every rebuilt record so they are written in a single
                // UpdateBinaryData call.
                UpdatePackage.Add(r);
            }

            bool UpdateDone = false;
            // send to DB
            try
            {
                // Only UpdateBinariesException is caught, and any other exception type escapes
                // this method.
                _DAL.Binaries.UpdateBinaryData(UpdatePackage);
                UpdateDone = true;
            }
            catch (FENROBEX.Node.DAL.Database.Binaries.UpdateBinariesException e)
            {
                _Logger.Report(LogType.Info, "Could not update binary recompressed data", SolsaVelLog.TagList(LogTag.StartupAndShutdown, LogTag.DataCoordinator, LogTag.SummariesProcess), e, "system");
                // A failed update keeps the recalc entry, unless the package turns out to be
                // empty.
                UpdateDone = false;
            }

            // This mirrors DoCalculateSummaries23: the entry is removed after a successful write,
            // or when there was nothing to write.
            if (UpdateDone || UpdatePackage.Items.Count == 0)
            {
                try
                {
                    // delete from _RECALC table
                    _DAL.Summaries.RemoveRecalc(SummaryResolution.Binary,
                        prmRecalcStartTime, prmRecalcEndTime);
                }
                catch (Exception DataExc)
                {
                    // A failed removal is logged and the method returns; the binary update already
                    // made is kept.
                    _Logger.Report(LogType.Info, "Could not remove recalc information", SolsaVelLog.TagList(LogTag.StartupAndShutdown, LogTag.DataCoordinator, LogTag.SummariesProcess), DataExc, "system");
                    return;
                }
            }
        }
    }
}
